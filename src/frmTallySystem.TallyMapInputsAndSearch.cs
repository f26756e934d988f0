/*
 * Handles events of the main tally-system form for its editing grids, with most of the code for
 * the tally-map input grid. Edits there flow from CellValueChanged into the current tally map's
 * control, its input axis overlay and the expressions of devices that refer to the edited input.
 * Expressions can also be set by dragging tree nodes onto a row or by double-clicking to open a
 * parameter dialog. The form KeyDown handler routes Ctrl+F and F3 to a grid text search, which
 * shares isSearchTextOnFocus and the grid's LastTextSearchString with the search box handlers.
 * Other methods set up default switcher bus destinations and tally areas, and find interface
 * devices to show GPI output status.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml.Serialization;

using DataGridViewRichTextBox;
using TallyConsoleApplication.Components;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Client size of the right-hand panel of the console split container; setting it resizes
        /// that panel directly.
        /// </summary>
        public Size RightContainerSize
        {
            get
            {
                return splitContainerConsole.Panel2.ClientSize;
            }
            set
            {
                splitContainerConsole.Panel2.ClientSize = value;
            }
        }

        public object TallySystem
        {
            get;
            private set;
        }

        /// <summary>
        /// Re-checks the whole row each time a cell is about to be validated; the proposed value in
        /// the event args is not examined here.
        /// </summary>
        private void macroEditorGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            RCPMacroDefnGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// A combo box cell counts as dirty as soon as an item is picked. Committing at once makes
        /// CellValueChanged fire on selection rather than only when the cell is left.
        /// </summary>
        private void macroEditorGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
            {
                macroEditorGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void macroEditorGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
        }

        private void validateConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ValidateSession();
        }

        /// <summary>
        /// When switcher bus creation is enabled and the object is a switcher with resource info,
        /// makes sure a destination exists for the chosen bus (PGM, PST or EXT) and links it into a
        /// tally area named after the switcher. The destination is named from the switcher and bus
        /// type: a switcher "SW1" on PGM gives "_SW1-PGM", with device output "SW1::" plus the
        /// device's default program bus. An existing destination saved on the switcher is reused
        /// and only its output is updated. A new one is added to the destination table and stored
        /// on the switcher, so later calls find it.
        /// </summary>
        private void CreateDefaultSwitcherOutputBus(TopologyObject switcher, SwitcherBusType busType)
        {
            if (Config.CreateSwitcherBus && switcher.GetDeviceType() == PortDeviceType.SWITCHER)
            {
                ResourceDeviceTemplate.ResourceDeviceInfo deviceInfo = switcher.GetResourceDeviceInfo();
                if (deviceInfo != null)
                {
                    IOSpec busSpec = null;
                    Destination busDestination = null;
                    string busOutput, busTypeName;
                    // Each bus type picks its own default bus name from the device info. If that
                    // name is empty, busSpec stays null and no destination is made, but the tally
                    // area and its entry below are still created.
                    if (busType == SwitcherBusType.PGM)
                    {
                        if (!string.IsNullOrEmpty(deviceInfo.DefaultProgramBus))
                        {
                            busSpec = new IOSpec(switcher.Name + "::" + deviceInfo.DefaultProgramBus);
                        }
                        busTypeName = "PGM";
                    }
                    else if (busType == SwitcherBusType.PST)
                    {
                        if (!string.IsNullOrEmpty(deviceInfo.DefaultPresetBus))
                        {
                            busSpec = new IOSpec(switcher.Name + "::" + deviceInfo.DefaultPresetBus);
                        }
                        busTypeName = "PST";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(deviceInfo.DefaultExternalBus))
                        {
                            busSpec = new IOSpec(switcher.Name + "::" + deviceInfo.DefaultExternalBus);
                        }
                        busTypeName = "EXT";
                    }

                    if (busSpec != null)
                    {
                        busOutput = busSpec.ToString();
                        string destinationName = "_" + switcher.Name + "-" + busTypeName;
                        if (busType == SwitcherBusType.PGM)
                        {
                            busDestination = switcher.DefaultProgramBusDestination;
                        }
                        else if (busType == SwitcherBusType.PST)
                        {
                            busDestination = switcher.DefaultPresetBusDestination;
                        }
                        else
                        {
                            busDestination = switcher.DefaultExternalBusDestination;
                        }

                        if (busDestination == null)
                        {
                            busDestination = new Destination();
                            busDestination.DeviceOutput = busOutput;
                            busDestination.Name = destinationName;
                            Tables.Add(Tables.destList, busDestination);
                            if (busType == SwitcherBusType.PGM)
                            {
                                switcher.DefaultProgramBusDestination = busDestination;
                            }
                            else if (busType == SwitcherBusType.PST)
                            {
                                switcher.DefaultPresetBusDestination = busDestination;
                            }
                            else
                            {
                                switcher.DefaultExternalBusDestination = busDestination;
                            }
                        }
                        else
                        {
                            busDestination.DeviceOutput = busOutput;
                        }
                    }

                    // One tally area per switcher, kept on the switcher and added to the multi-CR
                    // tally area table the first time.
                    TallyArea tallyArea = switcher.OutputBusTallyArea;
                    if (tallyArea == null)
                    {
                        tallyArea = new TallyArea();
                        tallyArea.Name = switcher.Name;
                        Tables.Add(Tables.multiCRTallyAreaList, tallyArea);
                        switcher.OutputBusTallyArea = tallyArea;
                    }

                    // Finds the largest destination list among entries with this bus type name.
                    // The bus destination is added to an existing entry only when this is zero, so
                    // an entry that already holds destinations keeps exactly those.
                    int maxDestinationCount = 0;
                    foreach (TallyAreaEntry entry in tallyArea._entryTable)
                    {
                        if (entry.TallyTypeName == busTypeName && entry._destinationList != null && entry._destinationList.Count > maxDestinationCount)
                        {
                            maxDestinationCount = entry._destinationList.Count;
                        }
                    }

                    TallyAreaEntry tallyAreaEntry = tallyArea.GetTallyType(busTypeName);
                    // With no entry for this type yet, the type is registered on the area and a
                    // new entry, holding the destination if there is one, goes into the entry
                    // table and both of the area's hash tables.
                    if (tallyAreaEntry == null)
                    {
                        TallyType tallyType = new TallyType(busTypeName);
                        tallyArea.AddTallyType(tallyType);
                        TallyAreaEntry newEntry = new TallyAreaEntry(busTypeName, tallyArea);
                        if (busDestination != null)
                        {
                            newEntry._destinationList.Add(busDestination);
                        }
                        Tables.Add(tallyArea._entryTable, tallyArea.pkTallyTypesHash, tallyArea.nameTallyTypesHash, newEntry);
                    }
                    else if (maxDestinationCount == 0 && busDestination != null && !tallyAreaEntry._destinationList.Contains(busDestination))
                    {
                        tallyAreaEntry._destinationList.Add(busDestination);
                    }

                    // Refreshes the tree lists so the new destination and tally area names show
                    // up.
                    UpdateTreeListDestinationNames();
                    UpdateTreeListMultiCRTallyAreaNames();
                }
            }
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-invokes itself through Invoke,
        /// which blocks until the UI thread has set Panel1Collapsed.
        /// </summary>
        public void CollapseLeftHandTreeView(bool collapse)
        {
            if (!InvokeRequired)
            {
                splitContainerConsole.Panel1Collapsed = collapse;
                return;
            }
            Invoke(new CollapseLeftHandTreeViewDelegate(CollapseLeftHandTreeView), new object[] { collapse });
        }

        /// <summary>
        /// Runs the form's resize handler with null event args, so that handler must not read its
        /// EventArgs.
        /// </summary>
        public void OnResize()
        {
            frmTallySystem_Resize(this, null);
        }

        private void RCPButtonGroupsGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
            {
                RCPButtonGroupsGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void RCPButtonGroupsGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            RCPButtonGroupsGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// Row index -1 is the header row and is ignored. Only renaming a group changes the tree
        /// lists, but every edit re-validates the row and marks the session modified.
        /// </summary>
        private void RCPButtonGroupsGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                if (e.ColumnIndex == RCPBtnGroupsNameColumn.Index)
                {
                    UpdateTreeListRCPButtonGroups();
                    UpdateTreeListRCPButtonGroupProperties();
                }
                RCPButtonGroupsGridView_PassiveValidation(sender, e.RowIndex);
                SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// Ends a group reorder in the RCP layout, whether it was accepted or not. Pending indexes
        /// are cleared while ReOrderGroup is still set, because the next steps drop that reference;
        /// it is only called while ReOrderGroupFlag is true.
        /// </summary>
        private void ClearReOrderGroup()
        {
            rcpLayoutControl.ReOrderGroup.ClearPendingOrderIndexes();
            rcpLayoutControl.ReOrderGroupFlag = false;
            rcpLayoutControl.ReOrderGroup = null;
            rcpLayoutControl.MouseOverGroup = null;
            rcpLayoutControl.MouseOverSelection = false;
            rcpLayoutControl.UnselectAll();
            rcpLayoutControl.Invalidate();
        }

        private void frmTallySystem_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab 20 holds the RCP layout: there Return applies the pending group order and Escape
            // discards it, and no other keys are handled. On all other tabs keys go to the search
            // and function-key handling.
            if (resourceTableTab.SelectedIndex == 20)
            {
                if (rcpLayoutControl.ReOrderGroupFlag)
                {
                    if (e.KeyCode == Keys.Return)
                    {
                        rcpLayoutControl.ReOrderGroup.ApplyPendingOrderIndexes();
                        ClearReOrderGroup();
                        return;
                    }
                    if (e.KeyCode == Keys.Escape)
                    {
                        ClearReOrderGroup();
                        return;
                    }
                }
            }
            else
            {
                // ModifierKeys must equal Control alone, so Ctrl+Shift+F or Ctrl+Alt+F does not
                // move focus to the search box.
                if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.F)
                {
                    SetTextSearchFocus();
                    // For Mono: its grid takes Ctrl+F, after this preview, as a letter that begins an edit of the current
                    // cell, whose editor takes the focus from the search box; the key is handled here.
                    e.Handled = true;
                    return;
                }
                // F3 repeats the search from the current cell, because the search text still
                // matches LastTextSearchString.
                if (e.KeyCode == Keys.F3)
                {
                    SearchGridViewForText();
                    return;
                }
                // Any other key is passed on for assignment to a function key.
                DisplayEditorAssignToFuncKey(e.KeyCode);
            }
        }

        private void tallyMapInputsGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            TallyMapInputsGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// True only when the parameter's associated input is a tally-map input object and it
        /// refers to this exact instance. Two inputs with the same name do not match. The object
        /// type is checked first so the cast only runs on tally-map input objects.
        /// </summary>
        private static bool ReferencesTallyMapInput(ParameterStructure parameter, TallyMapInput input)
        {
            return parameter.GetAssociatedInputParameter().objectType == "TallyMapInputs"
                && ReferenceEquals(((TallyMapInputParameterObject)parameter.GetAssociatedInputParameter().objectReference).TallyMapInput, input);
        }

        /// <summary>
        /// Handles edits to one tally-map input row. Renames can spread to every row with the old
        /// name, style changes set the input's output device type, and raw control changes rebuild
        /// the expressions of devices that use the input. Every path except a cancelled rename ends
        /// by re-validating the row and marking the session modified.
        /// </summary>
        private void tallyMapInputsGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            IList rows = (IList)((DynamicTableGridView)sender).DataSource;
            TallyMapInput input = (TallyMapInput)rows[e.RowIndex];
            ((BindingList<TallyMapInput>)tallyMapInputsGridView.DataSource)[e.RowIndex].TallyMap = currentTallyMap;

            // A non-empty original value means an existing name was changed; an empty one means
            // the input is being named for the first time.
            if (e.ColumnIndex == tallyMapNameColumn.Index)
            {
                if (tallyMapInputsGridView.OriginalValue != null && tallyMapInputsGridView.OriginalValue.ToString() != "")
                {
                    string oldName = tallyMapInputsGridView.OriginalValue.ToString();
                    string newName = input.Name;
                    // The name is put back to the old one for now, so the scan below also picks up
                    // the edited row. Renaming then runs for all matches or for this row alone. If
                    // the user cancels, the row keeps its old name.
                    input.Name = oldName;

                    List<TallyMapInput> renamedInputs = new List<TallyMapInput>();
                    for (int index = 0; index < rows.Count; index++)
                    {
                        TallyMapInput row = (TallyMapInput)rows[index];
                        if (row.Name == oldName)
                        {
                            renamedInputs.Add(row);
                        }
                    }

                    if (renamedInputs.Count > 0)
                    {
                        // Yes renames every row with the old name; No renames only the edited row;
                        // Cancel leaves everything unchanged and skips validation.
                        DialogResult answer = MessageBox.Show("All rows with input name \"" + oldName + "\" will be renamed to \"" + newName + "\".  Continue?", "Input Name Renaming", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                        if (answer == DialogResult.Cancel)
                        {
                            return;
                        }
                        if (answer == DialogResult.No)
                        {
                            renamedInputs.Clear();
                            renamedInputs.Add(input);
                        }
                        // Each renamed input gets a new GUID as its unique ID. The old key is
                        // removed and the new one added in both the tally map's hash and the
                        // grid's primary key table, so lookups by ID stay in step with the rows.
                        foreach (TallyMapInput renamed in renamedInputs)
                        {
                            renamed.Name = newName;
                            string oldID = renamed.UniqueID;
                            string newID = Guid.NewGuid().ToString();
                            currentTallyMap.pkTallyMapHash.Remove(oldID);
                            renamed.UniqueID = newID;
                            currentTallyMap.pkTallyMapHash[newID] = renamed;
                            tallyMapInputsGridView.primaryKeyHashTable.Remove(oldID);
                            tallyMapInputsGridView.primaryKeyHashTable[newID] = renamed;
                            currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().InputItemsChanged = true;
                        }
                        // The edited row is always among the renamed ones, so input.Name now holds
                        // the new name for the label rename.
                        currentTallyMap.GetTallyMapControl().RenameInputLabelItem(oldName, input.Name);
                    }
                }
                else
                {
                    // A newly named input adds a label to the input axis. The axis control is
                    // resized to the overlay (30 pixels wider), the grid dimensions and shape
                    // cache are rebuilt, the total size is updated and the axis freeze state is
                    // reapplied before repainting.
                    var tallyMapControl = currentTallyMap.GetTallyMapControl();
                    int overlayWidth = tallyMapControl.GetInputAxisOverlay().Width;
                    int overlayHeight = tallyMapControl.GetInputAxisOverlay().Height;
                    tallyMapControl.InputAxisControl.Width = overlayWidth + 30;
                    tallyMapControl.InputAxisControl.Height = overlayHeight;
                    tallyMapControl.GetGridOverlay().UpdateGridDimensions();
                    tallyMapControl.GetInputAxisOverlay().BuildShapeCache(true);
                    tallyMapControl.UpdateTotalControlSize();
                    tallyMapControl.FreezeAxis(tallyMapControl.FreezeAxisFlag);
                    tallyMapControl.Invalidate();
                    tallyMapControl.GetInputAxisOverlay().InputItemsChanged = true;
                }
                if (currentTallyMap != null)
                {
                    currentTallyMap.GetTallyMapControl().UpdateInputLabelingTable();
                    UpdateTreeListTallyMapInputs(currentTallyMap);
                }
            }
            else if (e.ColumnIndex == tallyMapControlStyleColumn.Index)
            {
                // A new control style rebuilds the raw expression. When the style has a name, it
                // also sets the output device type, which later chooses which device table is
                // searched after raw control edits.
                input.UpdateRawExpression();
                object styleValue = tallyMapInputsGridView[e.ColumnIndex, e.RowIndex].Value;
                if (styleValue != null && styleValue.ToString() != "")
                {
                    input.SetOutputDeviceType(AvailableTallyMapInputStyles.GetOutputDeviceType(styleValue.ToString()));
                }
                currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(input);
                tallyMapInputsGridView.Refresh();
            }
            else if (e.ColumnIndex == tallyMapRawControlColumn.Index)
            {
                // An emptied raw control cell clears the user-defined raw control rather than
                // keeping the last value.
                if (tallyMapInputsGridView[e.ColumnIndex, e.RowIndex].Value == null)
                {
                    input.UserDefinedRawControl = null;
                }
                currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(input);

                // Only the table matching the input's output device type is searched: UMD devices,
                // GPI outputs, control panel LEDs or destinations. Each device whose expression
                // refers to this input has its raw expression rebuilt. The break stops after the
                // first matching parameter of that device, and the search then goes on to the next
                // device.
                if (input.GetOutputDeviceType() == TallyMapInput.OPDeviceType.UMD_DEVICE)
                {
                    foreach (UMDDevice umdDevice in Tables.umdDeviceList)
                    {
                        foreach (ParameterStructure parameter in umdDevice.GetMonitorControl().GetExpressionLevelParameters().GetParameterList())
                        {
                            if (ReferencesTallyMapInput(parameter, input))
                            {
                                umdDevice.GetMonitorControl().GetExpressionLevelParameters().GetDescription();
                                umdDevice.UpdateRawExpression();
                                break;
                            }
                        }
                    }
                }
                else if (input.GetOutputDeviceType() == TallyMapInput.OPDeviceType.GPI_OUTPUT)
                {
                    currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(input);
                    foreach (GPIOutputUnit outputUnit in Tables.gpiOutList)
                    {
                        foreach (GPIOutput gpiOutput in outputUnit.GPIOutput)
                        {
                            foreach (ParameterStructure parameter in gpiOutput.GetMonitorControl().GetExpressionLevelParameters().GetParameterList())
                            {
                                if (ReferencesTallyMapInput(parameter, input))
                                {
                                    gpiOutput.GetMonitorControl().GetExpressionLevelParameters().GetDescription();
                                    gpiOutput.UpdateRawExpression();
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (input.GetOutputDeviceType() == TallyMapInput.OPDeviceType.LED_OUTPUT)
                {
                    currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(input);
                    foreach (CPanel controlPanel in Tables.controlPanelList)
                    {
                        foreach (CPanelLED panelLed in controlPanel.PanelLEDs)
                        {
                            foreach (ParameterStructure parameter in panelLed.GetMonitorControl().GetExpressionLevelParameters().GetParameterList())
                            {
                                if (ReferencesTallyMapInput(parameter, input))
                                {
                                    panelLed.GetMonitorControl().GetExpressionLevelParameters().GetDescription();
                                    panelLed.UpdateRawExpression();
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (input.GetOutputDeviceType() == TallyMapInput.OPDeviceType.OUTPUT_CTRL)
                {
                    currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(input);
                    foreach (Destination destination in Tables.destList)
                    {
                        foreach (ParameterStructure parameter in destination.GetMonitorControl().GetExpressionLevelParameters().GetParameterList())
                        {
                            if (ReferencesTallyMapInput(parameter, input))
                            {
                                destination.GetMonitorControl().GetExpressionLevelParameters().GetDescription();
                                destination.UpdateRawExpression();
                                break;
                            }
                        }
                    }
                }
                // Invalidate(true) also repaints child controls such as an open cell editor, so
                // rebuilt expressions are drawn at once.
                tallyMapInputsGridView.Invalidate(true);
            }

            TallyMapInputsGridView_PassiveValidation(sender, e.RowIndex);
            SetModifiedSession(true, false);
        }

        private void tallyMapInputsGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // LastRowDeleted holds the removed input. Its own tally map is refreshed, not the one
            // shown now; an input never edited (a blank row) has no map yet and nothing to refresh.
            if (tallyMapInputsGridView.LastRowDeleted != null)
            {
                TallyMapInput deletedInput = (TallyMapInput)tallyMapInputsGridView.LastRowDeleted;
                // The flag is set on the map shown now, while the tree and labeling table below
                // are refreshed for the deleted input's own map.
                currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().InputItemsChanged = true;
                UpdateTreeListTallyMapInputs(deletedInput.TallyMap);
                deletedInput.TallyMap?.GetTallyMapControl().UpdateInputLabelingTable();
            }
        }

        /// <summary>
        /// Drops are accepted only over the grid's drag-drop columns and only for the listed tree
        /// node formats; anywhere else the cursor shows no drop.
        /// </summary>
        private void tallyMapInputsGridView_DragOver(object sender, DragEventArgs e)
        {
            Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
            DataGridView.HitTestInfo hitInfo = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);
            if (((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitInfo.ColumnIndex))
            {
                DoDragAcceptance(ref e, new string[] { "ResourceItemOut", "ResourceItemIn", "InputDefinition", "Source", "Destination", "TallyType", "TallyArea", "GPIInput", "PortsSWR", "PortsRTR", "PortsCPanel", "PortsGPI", "GPIExpression", "UMDExpression", "RCPLEDExpression", "GlobalExpression" });
                return;
            }
            e.Effect = DragDropEffects.None;
        }

        private void tallyMapInputsGridView_DragDrop(object sender, DragEventArgs e)
        {
            // Hit-testing uses the current mouse position, converted from screen to grid
            // coordinates, to find the target cell.
            Point clientPoint = tallyMapInputsGridView.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hitInfo = tallyMapInputsGridView.HitTest(clientPoint.X, clientPoint.Y);
            string[] formats = e.Data.GetFormats();
            // Only the first data format is read, and its payload is expected to be the list of
            // dragged tree nodes.
            if (hitInfo.Type == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(formats[0], false))
            {
                List<TreeNode> nodes = (List<TreeNode>)e.Data.GetData(formats[0]);
                DragDropObject dragDropObject = BuildDragDropRequest(nodes);
                if (dragDropObject != null)
                {
                    // Read-only rows reject a drop on any column with a message. On writable rows
                    // only the objects column takes drops.
                    if (!((ITableEntry)((IList)((DataGridView)sender).DataSource)[hitInfo.RowIndex]).ReadOnly)
                    {
                        if (hitInfo.ColumnIndex == tallyMapInputObjectsColumn.Index)
                        {
                            TallyMapInput input = (TallyMapInput)((IList)((DynamicTableGridView)sender).DataSource)[hitInfo.RowIndex];
                            // One dragged object goes straight into the input's expression, but
                            // only when a control style is set, since the expression is built on
                            // that style. The parameter source comes from the node name, then the
                            // raw expression is rebuilt.
                            if (dragDropObject.ObjectCount == 1)
                            {
                                if (string.IsNullOrEmpty(input.ControlStyleName))
                                {
                                    MessageBox.Show("Unable to associate style with dragged object because no control expression was selected", "Set Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                    return;
                                }
                                NodeName.NodeNameStruct nodeName = NodeName.Read(nodes[0].Name);
                                input.GetMonitorControl().AddParameter(dragDropObject.Reference[0], nodeName.source);
                                input.UpdateRawExpression();
                                tallyMapInputsGridView.Refresh();
                                return;
                            }
                            // Several objects are kept with the target row, and the drop target
                            // menu opens at the drop point in screen coordinates to choose how to
                            // apply them.
                            dragDropNodes = new DragDropNodes(tallyMapInputsGridView.DataSource, nodes, hitInfo.RowIndex);
                            dropTargetMenu.Show(e.X, e.Y);
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only", "Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking the objects column opens the parameter manager on the input's
        /// expression. It opens read-only for read-only inputs.
        /// </summary>
        private void tallyMapInputsGridView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Point clientPoint = tallyMapInputsGridView.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hitInfo = tallyMapInputsGridView.HitTest(clientPoint.X, clientPoint.Y);
            if (hitInfo.ColumnIndex < 0 || hitInfo.RowIndex < 0)
            {
                return;
            }
            TallyMapInput input = (TallyMapInput)((IList)tallyMapInputsGridView.DataSource)[hitInfo.RowIndex];
            if (hitInfo.ColumnIndex == tallyMapInputObjectsColumn.Index)
            {
                DescriptiveExpression descriptiveExpression = input.GetMonitorControl().GetExpressionLevelParameters();
                ControlExpression controlExpression = input.GetMonitorControl().GetControlExpressionObject();
                frmDEParameterMgr parameterManager = new frmDEParameterMgr(input.ReadOnly);
                parameterManager.SetDescriptiveExpression(controlExpression, descriptiveExpression);
                // Changes are applied only when the dialog returns Yes. The row object is used
                // both as monitor control and raw expression: the control description is copied
                // from the control expression when there is one, the raw expression is rebuilt,
                // and the session is marked modified.
                if (parameterManager.ShowDialog() == DialogResult.Yes)
                {
                    IList rows = (IList)((DynamicTableGridView)sender).DataSource;
                    IMonitorControl monitorControl = (IMonitorControl)rows[hitInfo.RowIndex];
                    IRawExpression rawExpression = (IRawExpression)rows[hitInfo.RowIndex];
                    if (controlExpression != null)
                    {
                        monitorControl.ControlDescription = controlExpression.Description;
                    }
                    rawExpression.UpdateRawExpression();
                    SetModifiedSession(true, false);
                }
            }
        }

        private void layoutTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only right-clicks on direct children of the tally maps node get a menu. The node
            // text is kept in tempObject so the menu handler can look up the tally map by that
            // name.
            if (e.Button == MouseButtons.Right && e.Node.Parent != null && e.Node.Parent.Name == "tallyMapsNode")
            {
                ContextMenuStrip contextMenu = new ContextMenuStrip();
                contextMenu.Items.Add(new ToolStripMenuItem("&Properties", null, new EventHandler(ShowTallyMapProperties), Keys.None));
                tempObject = e.Node.Text;
                contextMenu.Show(layoutTree, e.Location);
            }
        }

        private void ShowTallyMapProperties(object sender, EventArgs e)
        {
            frmTallyMapProperties propertiesForm = new frmTallyMapProperties(Tables.GetTallyMap(tempObject.ToString()));
            propertiesForm.ShowDialog();
        }

        /// <summary>
        /// CurrentPageIndex is zero-based, so the first of three pages shows as "(1/3)".
        /// </summary>
        private void moreColumnsButton_Click(object sender, EventArgs e)
        {
            if (currentGridView != null)
            {
                currentGridView.SelectNextColumnPage();
                ShowGridViewPageStatus(currentGridView.CurrentPageIndex + 1, currentGridView.PageCount, true);
            }
        }

        public void ShowGridViewPageStatus(int currentPageNumber, int totalPages, bool enabled)
        {
            // A disabled status or zero pages shows "(0/0)" and disables the button.
            if (!enabled || totalPages <= 0)
            {
                moreColumnsButton.Text = "  More Columns (0/0) >";
                moreColumnsButton.Enabled = false;
                return;
            }
            moreColumnsButton.Text = string.Format("  More Columns ({0}/{1}) >", currentPageNumber, totalPages);
            moreColumnsButton.Enabled = true;
        }

        /// <summary>
        /// Moves keyboard focus from the search box to the current cell of the grid, if there is
        /// one. Clearing isSearchTextOnFocus means a later Return in the search box does not search
        /// again.
        /// </summary>
        public void SearchGridViewForTextSetFocus()
        {
            if (currentGridView == null)
            {
                return;
            }
            if (currentGridView.CurrentCell == null)
            {
                return;
            }
            currentGridView.CurrentCell.Selected = true;
            currentGridView.Focus();
            isSearchTextOnFocus = false;
        }

        /// <summary>
        /// Finds the next cell containing the search box text. Empty text clears the selection and
        /// the current cell. Text that differs from the last search starts from the top (a null
        /// start cell); the same text continues after the current cell, so F3 steps through the
        /// matches. The text is then saved as the last search string.
        /// </summary>
        public void SearchGridViewForText()
        {
            if (currentGridView == null || currentGridView.DataSource == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(searchBox.Text))
            {
                if (currentGridView.CurrentCell != null)
                {
                    currentGridView.CurrentCell.Selected = false;
                }
                currentGridView.CurrentCell = null;
                return;
            }
            DataGridViewCell foundCell = null;
            if (searchBox.Text != currentGridView.LastTextSearchString)
            {
                foundCell = currentGridView.FindNextTextOccurrence(null, searchBox.Text);
            }
            else
            {
                foundCell = currentGridView.FindNextTextOccurrence(currentGridView.CurrentCell, searchBox.Text);
            }
            currentGridView.LastTextSearchString = searchBox.Text;
            if (foundCell != null)
            {
                currentGridView.CurrentCell = foundCell;
            }
            else if (MessageBox.Show("Search reached bottom of table. No more matches found. Continue searching from the top?", "Text Search", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                currentGridView.CurrentCell = null;
                SearchGridViewForText();
            }
            isSearchTextOnFocus = false;
        }

        private void clearSearchButton_Click(object sender, EventArgs e)
        {
            // Setting the text to empty also raises TextChanged, which runs the search with empty
            // text.
            searchBox.Text = "";
            clearSearchButton.Visible = false;
            if (currentGridView != null)
            {
                if (currentGridView.CurrentCell != null)
                {
                    currentGridView.CurrentCell.Selected = false;
                }
                currentGridView.CurrentCell = null;
            }
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            SearchGridViewForTextSetFocus();
        }

        private void searchButtonEx_Click(object sender, EventArgs e)
        {
            SearchGridViewForTextSetFocus();
        }

        /// <summary>
        /// Return searches only if the box got focus through Ctrl+F. After typing, the TextChanged
        /// search has already cleared the flag, so Return just moves focus to the found cell
        /// instead of skipping to the next match.
        /// </summary>
        private void searchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (isSearchTextOnFocus)
                {
                    SearchGridViewForText();
                }
                SearchGridViewForTextSetFocus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Searches on every change of the text. A new string restarts from the top, so matches
        /// update as the user types.
        /// </summary>
        private void searchBox_TextChanged(object sender, EventArgs e)
        {
            clearSearchButton.Visible = !string.IsNullOrEmpty(searchBox.Text);
            SearchGridViewForText();
        }

        /// <summary>
        /// Sets the flag that lets the next Return in the search box run a search.
        /// </summary>
        public void SetTextSearchFocus()
        {
            searchBox.Focus();
            isSearchTextOnFocus = true;
        }

        /// <summary>
        /// Finds the interface device for a GPI output status report and passes it to
        /// LocateAndSetGPIOutputStatus. The TSI ID must be known, otherwise an error is logged and
        /// nothing else happens. A device matches by name, or for a virtual GPI by port name, and
        /// the first device that also fits the port rules is used.
        /// </summary>
        public void SetGPIOutputStatusInTreeView(string tsiID, string groupName, int commPortNumber, string gpiOutputName, string gpiOutputColor, bool result)
        {
            if (TSISystemList.GetTSISystemFromID(tsiID) == null)
            {
                Trace.LogError("Unable to parse Message. Invalid TSI");
                return;
            }
            IList[] deviceLists = new IList[]
            {
                Tables.interfaceDevice4211List,
                Tables.interfaceDevice4212List,
                Tables.interfaceDeviceRCPList,
                Tables.interfaceDeviceVGPIList,
                Tables.interfaceDeviceEmberPlusList,
                Tables.interfaceDeviceGrassValleyLDKList,
                Tables.interfaceDeviceModbusRtuList,
                Tables.interfaceDeviceModbusAsciiList,
                Tables.interfaceDeviceSmpte2110List,
                Tables.interfaceDeviceFutureList
            };
            foreach (IList deviceList in deviceLists)
            {
                foreach (ParallelInterfaceDevice device in deviceList)
                {
                    if (device.Name == groupName || (device.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI && device.PortName == groupName))
                    {
                        // Port numbers 0 to 11 stand for serial ports COM1 to COM12 (0 maps to
                        // "COM1"). The device must use its comm port and have that port as
                        // primary; if not, the search goes on to the next device.
                        if (commPortNumber >= 0 && commPortNumber <= 11)
                        {
                            if (!device.Port.PortUsage.UseComm)
                            {
                                continue;
                            }
                            if (device.Port.PrimaryCOMPort != "COM" + (commPortNumber + 1).ToString())
                            {
                                continue;
                            }
                            LocateAndSetGPIOutputStatus(device, gpiOutputName, gpiOutputColor, result);
                            return;
                        }
                        // Port numbers 12 and 13 match any device with that name, with no check of
                        // its port settings.
                        if (commPortNumber == 12 || commPortNumber == 13)
                        {
                            LocateAndSetGPIOutputStatus(device, gpiOutputName, gpiOutputColor, result);
                            return;
                        }
                        // Port numbers in the third-party range match only devices set to use
                        // TCP/IP. A named device whose port number fits none of these rules is
                        // skipped.
                        if (commPortNumber >= Constants.GPI_3RD_PARTY_DGDT_PORT_ID_MIN && commPortNumber <= Constants.GPI_3RD_PARTY_DGDT_PORT_ID_MAX && device.Port.PortUsage.UseTCPIP)
                        {
                            LocateAndSetGPIOutputStatus(device, gpiOutputName, gpiOutputColor, result);
                            return;
                        }
                    }
                }
            }
        }
    }
}
