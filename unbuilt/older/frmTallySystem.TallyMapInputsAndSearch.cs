/*
 * Holds part of the main tally console form. It builds default switcher output buses as
 * destinations and per-switcher tally areas. It handles edits, removals, drag-drops and
 * double-clicks in the tally map inputs grid, and the RCP button groups grid. It also covers
 * keyboard shortcuts, including committing or cancelling an RCP layout group reorder, and a text
 * search over whichever grid is current, with wrap-around. Other parts page the current grid's
 * columns and mark a GPI output status on the matching interface device. These handlers share form
 * fields (currentGridView, currentTallyMap, tempObject, dragDropNodes, isSearchTextOnFocus), and
 * the search methods depend on the order in which that flag is set and cleared.
 */
#region Using Directives
using BrightIdeasSoftware;
using Forms.CRImport;
using Glass;
using MiscUtil;
using Newtonsoft.Json;
using RelayPortInterfaceLib.Classes;
using RelayPortInterfaceLib.Enums;
using SharedMemory;
using SharedMemory.Communication;
using SharedMemory.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TallyConsoleApplication.Communication.NIOClient;
using TallyConsoleApplication.Forms;
using TallyConsoleApplication.Forms.DataEntry;
using TallyConsoleApplication.Forms.ImportExport;
using TallyConsoleApplication.Serial;
using TallyConsoleApplication.Utilities;

#endregion

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        public object TallySystem { get; private set; }

        /// <summary>
        /// Lets outside code rerun the form's resize layout by calling the Resize handler directly,
        /// passing this form as sender and null event args.
        /// </summary>
        public void OnResize()
        {
            frmTallySystem_Resize(this, null);
        }

        /// <summary>
        /// Menu entry that runs the session validation on demand.
        /// </summary>
        private void validateConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ValidateSession();
        }

        #region CreateDefaultSwitcherOutputBus()

        /// <summary>
        /// Does nothing unless Config.CreateSwitcherBus is set, the object is a switcher and it has
        /// device info. For the requested bus it builds an IOSpec from
        /// "&lt;switcher&gt;::&lt;default bus&gt;". It then reuses or creates a destination for it
        /// and makes sure the switcher's own tally area has an entry for the bus that holds that
        /// destination. For example, switcher "SW1" with default program bus "ME1" gives an IOSpec
        /// built from "SW1::ME1" and a destination named "_SW1-PGM", listed under the PGM entry of
        /// tally area "SW1".
        /// </summary>
        private void CreateDefaultSwitcherOutputBus(TopologyObject switcher, SwitcherBusType busType)
        {
            if (Config.CreateSwitcherBus && switcher.GetDeviceType() == ResourceDeviceType.SWITCHER)
            {
                var info = switcher.GetResourceDeviceInfo();

                if (info != null)
                {
                    // ioSpec stays null when the device info has no default bus of the requested
                    // kind. No destination is then made or updated, but the tally area and its bus
                    // entry are still created below.
                    IOSpec ioSpec = null;
                    Destination destination = null;
                    string busName;

                    // Any bus type other than PGM or PST is handled as EXT, both here and in the
                    // matching branches below.
                    if (busType == SwitcherBusType.PGM)
                    {
                        if (!string.IsNullOrEmpty(info.DefaultProgramBus))
                            ioSpec = new IOSpec(switcher.Name + "::" + info.DefaultProgramBus);
                        busName = "PGM";
                    }
                    else if (busType == SwitcherBusType.PST)
                    {
                        if (!string.IsNullOrEmpty(info.DefaultPresetBus))
                            ioSpec = new IOSpec(switcher.Name + "::" + info.DefaultPresetBus);
                        busName = "PST";
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(info.DefaultExternalBus))
                            ioSpec = new IOSpec(switcher.Name + "::" + info.DefaultExternalBus);
                        busName = "EXT";
                    }


                    if (ioSpec != null)
                    {
                        var deviceOutput = ioSpec.ToString();

                        // The name is only used when a new destination has to be created; an
                        // existing one keeps its name and only has its DeviceOutput refreshed.
                        var destName = "_" + switcher.Name + "-";
                        if (busType == SwitcherBusType.PGM)
                        {
                            destName += "PGM";
                            destination = switcher.DefaultProgramBusDestination;
                        }
                        else if (busType == SwitcherBusType.PST)
                        {
                            destName += "PST";
                            destination = switcher.DefaultPresetBusDestination;
                        }
                        else
                        {
                            destName += "EXT";
                            destination = switcher.DefaultExternalBusDestination;
                        }

                        // The switcher keeps one destination per bus kind, so calling this again
                        // reuses it instead of adding a duplicate row to destList.
                        if (destination == null)
                        {
                            destination = new Destination();
                            destination.DeviceOutput = deviceOutput;
                            destination.Name = destName;
                            // The new destination is added to the shared destination table first
                            // and then stored on the switcher, so later calls find it through the
                            // switcher property.
                            Tables.Add(Tables.destList, destination);

                            if (busType == SwitcherBusType.PGM)
                                switcher.DefaultProgramBusDestination = destination;
                            else if (busType == SwitcherBusType.PST)
                                switcher.DefaultPresetBusDestination = destination;
                            else
                                switcher.DefaultExternalBusDestination = destination;
                        }
                        else
                            destination.DeviceOutput = deviceOutput;
                    }

                    // Each switcher owns a single tally area, named after the switcher, which
                    // collects its PGM/PST/EXT entries. It is created and registered only the
                    // first time.
                    TallyArea multiCRTallyArea;
                    TallyAreaEntry entry = null;

                    multiCRTallyArea = null;
                    multiCRTallyArea = switcher.OutputBusTallyArea;
                    if (multiCRTallyArea == null)
                    {
                        multiCRTallyArea = new TallyArea();
                        multiCRTallyArea.Name = switcher.Name;
                        Tables.Add(Tables.multiCRTallyAreaList, multiCRTallyArea);
                        switcher.OutputBusTallyArea = multiCRTallyArea;
                    }

                    // Finds the largest destination list among this area's entries for the same
                    // bus name. For example, if an existing "PGM" entry already holds 2
                    // destinations, destListCount is 2 and the destination is not added below. It
                    // is added only when every such entry is empty.
                    var destListCount = 0;
                    foreach (TallyAreaEntry tallyAreaEntry in multiCRTallyArea._entryTable)
                    {
                        if (tallyAreaEntry.TallyTypeName == busName && tallyAreaEntry._destinationList != null &&
                            tallyAreaEntry._destinationList.Count > destListCount)
                            destListCount = tallyAreaEntry._destinationList.Count;
                    }

                    // With no entry for the bus yet, the tally type is registered on the area
                    // before its entry is built. The entry is added through Tables.Add together
                    // with the area's primary-key and name hashes, so all three stay in step.
                    entry = multiCRTallyArea.GetTallyType(busName);
                    if (entry == null)
                    {
                        var newTaleyType = new TallyType(busName);
                        multiCRTallyArea.AddTallyType(newTaleyType);

                        var newTallyAreaEntry = new TallyAreaEntry(busName, multiCRTallyArea);
                        if (destination != null)
                            newTallyAreaEntry._destinationList.Add(destination);
                        Tables.Add(multiCRTallyArea._entryTable, multiCRTallyArea.pkTallyTypesHash,
                            multiCRTallyArea.nameTallyTypesHash, newTallyAreaEntry);
                    }
                    else
                    {
                        if (destListCount == 0 && destination != null)
                        {
                            if (!entry._destinationList.Contains(destination))
                                entry._destinationList.Add(destination);
                        }
                    }

                    // Both tree lists are refreshed on every path through the switcher branch,
                    // since a destination or tally area may have been added or renamed.
                    UpdateTreeListDestinationNames();
                    UpdateTreeListMultiCRTallyAreaNames();
                }
            }
        }

        #endregion

        #region CollapseLeftHandTreeView()

        /// <summary>
        /// When called from a non-UI thread, it re-enters itself on the UI thread through Invoke,
        /// where InvokeRequired is false and the panel is actually collapsed or shown.
        /// </summary>
        public void CollapseLeftHandTreeView(bool collapse)
        {
            if (InvokeRequired == false)
                splitContainerConsole.Panel1Collapsed = collapse;
            else
                Invoke(new CollapseLeftHandTreeViewDelegate(CollapseLeftHandTreeView), collapse);
        }

        #endregion

        #region RightContainerSize

        /// <summary>
        /// Exposes the client size of the right-hand panel of the console split container; setting
        /// it resizes that panel directly.
        /// </summary>
        public Size RightContainerSize
        {
            get { return splitContainerConsole.Panel2.ClientSize; }
            set { splitContainerConsole.Panel2.ClientSize = value; }
        }

        #endregion

        #region RCPButtonGroupsGridView_CurrentCellDirtyStateChanged()

        /// <summary>
        /// Committing as soon as a combo box cell turns dirty makes CellValueChanged fire right
        /// when a new item is picked, rather than only after the cell loses focus.
        /// </summary>
        private void RCPButtonGroupsGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
                this.RCPButtonGroupsGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        #endregion

        #region RCPButtonGroupsGridView_CellValidating()

        /// <summary>
        /// Runs the row's passive validation while the cell is being validated; it never cancels
        /// the event, so the edit is always allowed to finish.
        /// </summary>
        private void RCPButtonGroupsGridView_CellValidating(object sender,
            DataGridViewCellValidatingEventArgs e)
        {
            RCPButtonGroupsGridView_PassiveValidation(sender, e.RowIndex);
        }

        #endregion

        #region RCPButtonGroupsGridView_CellValueChanged()

        /// <summary>
        /// Negative row indexes (header events) are ignored. A change in the name column also
        /// rebuilds the button group tree entries and their properties. Every handled change
        /// revalidates the row and marks the session modified.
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
                this.SetModifiedSession(true, false);
            }
        }

        #endregion

        #region frmTallySystem_KeyDown()

        /// <summary>
        /// Outside the RCP layout tab, Ctrl+F moves focus to the search box and F3 runs the search
        /// again for the next match. Any other key goes to DisplayEditorAssignToFuncKey.
        /// ModifierKeys must equal Control exactly, so Ctrl+Shift+F does not open the search.
        /// </summary>
        private void frmTallySystem_KeyDown(object sender, KeyEventArgs e)
        {
            if (resourceTableTab.SelectedIndex != RCP_LAYOUT_TAB)
            {
                if (ModifierKeys == Keys.Control && e.KeyCode == Keys.F)
                {
                    this.SetTextSearchFocus();
                }
                else if (e.KeyCode == Keys.F3)
                {
                    this.SearchGridViewForText();
                }
                else
                {
                    this.DisplayEditorAssignToFuncKey(e.KeyCode);
                }
            }
            else //RCP LAYOUT
            {
                // On the RCP layout tab, keys matter only while a group reorder is in progress:
                // Return applies the pending order and Escape drops it. Both then clear the
                // reorder, hover and selection state and repaint.
                if (rcpLayoutControl.ReOrderGroupFlag)
                {
                    if (e.KeyCode == Keys.Return)
                    {
                        // Pending indexes must be applied before they are cleared, and
                        // ReOrderGroup is nulled only after both calls, since they go through it.
                        rcpLayoutControl.ReOrderGroup.ApplyPendingOrderIndexes();
                        rcpLayoutControl.ReOrderGroup.ClearPendingOrderIndexes();
                        rcpLayoutControl.ReOrderGroupFlag = false;
                        rcpLayoutControl.ReOrderGroup = null;
                        rcpLayoutControl.MouseOverGroup = null;
                        rcpLayoutControl.MouseOverSelection = false;
                        rcpLayoutControl.UnselectAll();
                        rcpLayoutControl.Invalidate();
                    }
                    else if (e.KeyCode == Keys.Escape)
                    {
                        rcpLayoutControl.ReOrderGroup.ClearPendingOrderIndexes();
                        rcpLayoutControl.ReOrderGroupFlag = false;
                        rcpLayoutControl.ReOrderGroup = null;
                        rcpLayoutControl.MouseOverGroup = null;
                        rcpLayoutControl.MouseOverSelection = false;
                        rcpLayoutControl.UnselectAll();
                        rcpLayoutControl.Invalidate();
                    }
                }
            }
        }

        #endregion

        #region tallyMapInputsGridView_CellValidating()

        /// <summary>
        /// Same passive row validation as the button groups grid, run without cancelling the edit.
        /// </summary>
        private void tallyMapInputsGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            TallyMapInputsGridView_PassiveValidation(sender, e.RowIndex);
        }

        #endregion

        #region tallyMapInputsGridView_CellValueChanged()

        /// <summary>
        /// Reacts to an edited cell in the tally map inputs grid. It first ties the edited row's
        /// input to currentTallyMap. This cast assumes the grid's DataSource is a
        /// BindingList&lt;TallyMapInput&gt; in the same order as the sender's list. The rest
        /// depends on the column: name, control style or raw control.
        /// </summary>
        private void tallyMapInputsGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                string oldname;
                var tallyMapInput =
                    (TallyMapInput)((IList)((DynamicTableGridView)sender).DataSource)[e.RowIndex];
                ((BindingList<TallyMapInput>)tallyMapInputsGridView.DataSource)[e.RowIndex].TallyMap =
                    currentTallyMap;

                // A non-empty original value means an existing name was changed; an empty one
                // means the row has just been given its first name.
                if (e.ColumnIndex == tallyMapNameColumn.Index)
                {
                    if (tallyMapInputsGridView.OriginalValue != null &&
                        tallyMapInputsGridView.OriginalValue.ToString() != "")
                    {
                        // oldname receives the name just typed into the cell. The row is set back
                        // to its previous name so that the scan below counts it among the rows
                        // carrying that previous name.
                        oldname = tallyMapInput.Name;
                        tallyMapInput.Name = tallyMapInputsGridView.OriginalValue.ToString();

                        //check for multiple tallyMapInputs with oldname
                        List<TallyMapInput> tallyMapInputList = new List<TallyMapInput>();

                        // Collects every row whose name equals the previous name. For example,
                        // with rows named A, A, B and row 0 renamed from A to C, both A rows are
                        // collected.
                        for (int i = 0; i < ((IList)((DynamicTableGridView)sender).DataSource).Count; i++)
                        {
                            var tmp =
                                (TallyMapInput)((IList)((DynamicTableGridView)sender).DataSource)[i];
                            if (tmp.Name == tallyMapInputsGridView.OriginalValue.ToString())
                                tallyMapInputList.Add(tmp);
                        }

                        if (tallyMapInputList.Count > 0)
                        {
                            //see if user wants to rename all elements with oldname
                            var multiResult =
                                MessageBox.Show(
                                    "All rows with input name \"" + tallyMapInputsGridView.OriginalValue +
                                    "\" will be renamed to \"" + tallyMapInput.Name + "\".  Continue?",
                                    "Input Name Renaming", MessageBoxButtons.YesNoCancel,
                                    MessageBoxIcon.Exclamation);
                            // Cancel leaves the edited row with its previous name and returns
                            // before the row revalidation and modified-session marking at the end
                            // of this handler. No keeps only the edited row, so in the A, A, B
                            // example only row 0 becomes C.
                            if (multiResult == DialogResult.Cancel)
                                return;
                            if (multiResult == DialogResult.No)
                            {
                                tallyMapInputList.Clear();
                                tallyMapInputList.Add(tallyMapInput);
                            }

                            // Each renamed input gets the new name and a fresh GUID. The tally
                            // map's primary-key hash and the grid's primary-key table are both
                            // rekeyed, old ID removed and new ID added, so lookups by the old ID
                            // no longer find it.
                            foreach (TallyMapInput tmi in tallyMapInputList)
                            {
                                tmi.Name = oldname;
                                var oldID = tmi.UniqueID;
                                var newID = Guid.NewGuid().ToString();
                                //update TallyMap hash           
                                currentTallyMap.pkTallyMapHash.Remove(oldID);
                                tmi.UniqueID = newID;
                                currentTallyMap.pkTallyMapHash[newID] = tmi;
                                //update grid hash
                                tallyMapInputsGridView.primaryKeyHashTable.Remove(oldID);
                                tallyMapInputsGridView.primaryKeyHashTable[newID] = tmi;
                                //update tallymap to force update of inputItem label
                                currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().InputItemsChanged =
                                    true;
                            }

                            // After the loop, tallyMapInput.Name holds the new name again, so the
                            // axis label is renamed from the previous name to the new one.
                            currentTallyMap.GetTallyMapControl().RenameInputLabelItem(
                                tallyMapInputsGridView.OriginalValue.ToString(), tallyMapInput.Name);
                        }
                    }
                    else
                    {
                        // For a first-time name the input axis control is widened to the overlay's
                        // width plus 30 and keeps its height. Grid dimensions, the axis shape
                        // cache, the total control size and the freeze state are then recomputed
                        // in that order before repainting.
                        var oldWid = currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().Width;
                        var oldHgt = currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().Height;
                        currentTallyMap.GetTallyMapControl().InputAxisControl.Width = oldWid + 30;
                        currentTallyMap.GetTallyMapControl().InputAxisControl.Height = oldHgt;
                        currentTallyMap.GetTallyMapControl().GetGridOverlay().UpdateGridDimensions();
                        currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().BuildShapeCache(true);
                        currentTallyMap.GetTallyMapControl().UpdateTotalControlSize();
                        currentTallyMap.GetTallyMapControl()
                            .FreezeAxis(currentTallyMap.GetTallyMapControl().FreezeAxisFlag);
                        currentTallyMap.GetTallyMapControl().Invalidate();
                        currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().InputItemsChanged = true;
                    }

                    // Rebuilds the map's input labeling table and its tree entries so they show
                    // the renamed or newly named input.
                    if (currentTallyMap != null)
                    {
                        currentTallyMap.GetTallyMapControl().UpdateInputLabelingTable();
                        UpdateTreeListTallyMapInputs(currentTallyMap);
                    }
                }
                else if (e.ColumnIndex == tallyMapControlStyleColumn.Index)
                {
                    // A new control style first regenerates the raw expression. A non-empty style
                    // name then also sets the input's output device type from the style table.
                    // AddItem pushes the changed input to the axis overlay.
                    tallyMapInput.UpdateRawExpression();

                    if (tallyMapInputsGridView[e.ColumnIndex, e.RowIndex].Value != null &&
                        tallyMapInputsGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                        tallyMapInput.SetOutputDeviceType(AvailableTallyMapInputStyles.GetOutputDeviceType(
                            tallyMapInputsGridView[e.ColumnIndex, e.RowIndex].Value.ToString()));

                    currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(tallyMapInput);
                    tallyMapInputsGridView.Refresh();
                }
                else if (e.ColumnIndex == tallyMapRawControlColumn.Index)
                {
                    //empty textbox/drag drop
                    if (tallyMapInputsGridView[e.ColumnIndex, e.RowIndex].Value == null)
                        tallyMapInput.UserDefinedRawControl = null;

                    //trigger tallyMapInput to update slotnames
                    currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(tallyMapInput);

                    // Depending on the input's output device type, every UMD device, GPI output,
                    // panel LED or destination is searched. A device is updated when one of its
                    // expression parameters points at this TallyMapInput through a
                    // "TallyMapInputs" parameter object.
                    if (tallyMapInput.GetOutputDeviceType() == TallyMapInput.OPDeviceType.UMD_OUTPUT)
                    {
                        foreach (UMDDevice umdDev in Tables.umdDeviceList)
                        {
                            var slotNameObjType = umdDev.GetMonitorControl().GetExpressionLevelParameters().GetParameterList();

                            foreach (ParameterStructure param in slotNameObjType)
                            {
                                // The cast to TallyMapInputParameterObject is made only after
                                // objectType reads "TallyMapInputs". On the first matching
                                // parameter, break leaves just the parameter loop, so each device
                                // is updated at most once and the scan goes on to the next device.
                                if (param.GetAssociatedInputParameter().objectType == "TallyMapInputs" &&
                                    ((TallyMapInputParameterObject)param.GetAssociatedInputParameter()
                                        .objectReference).TallyMapInput == tallyMapInput)
                                {
                                    umdDev.GetMonitorControl().GetExpressionLevelParameters().GetDescription();
                                    umdDev.UpdateRawExpression();
                                    break;
                                }
                            }
                        }
                    }

                    else if (tallyMapInput.GetOutputDeviceType() ==
                             TallyMapInput.OPDeviceType.GPI_OUTPUT)
                    {
                        currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(tallyMapInput);
                        // GPI outputs are nested two levels deep, units and then their outputs, so
                        // each output's parameters are checked separately.
                        foreach (GPIOutputUnit gpiOutputUnit in Tables.gpiOutList)
                        {
                            foreach (GPIOutput gpiOut in gpiOutputUnit.GPIOutput)
                            {
                                var slotNameObjType =
                                    gpiOut.GetMonitorControl().GetExpressionLevelParameters()
                                        .GetParameterList();

                                foreach (ParameterStructure param in slotNameObjType)
                                {
                                    if (param.GetAssociatedInputParameter().objectType == "TallyMapInputs" &&
                                        ((TallyMapInputParameterObject)param.GetAssociatedInputParameter()
                                            .objectReference).TallyMapInput == tallyMapInput)
                                    {
                                        gpiOut.GetMonitorControl().GetExpressionLevelParameters()
                                            .GetDescription();
                                        gpiOut.UpdateRawExpression();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    else if (tallyMapInput.GetOutputDeviceType() ==
                             TallyMapInput.OPDeviceType.LED_OUTPUT)
                    {
                        currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(tallyMapInput);
                        // Panel LEDs are walked panel by panel, each LED having its own monitor
                        // control and parameter list.
                        foreach (CPanel cPanel in Tables.controlPanelList)
                        {
                            foreach (CPanelLED cpLED in cPanel.PanelLEDs)
                            {
                                var slotNameObjType =
                                    cpLED.GetMonitorControl().GetExpressionLevelParameters()
                                        .GetParameterList();

                                foreach (ParameterStructure param in slotNameObjType)
                                {
                                    if (param.GetAssociatedInputParameter().objectType == "TallyMapInputs" &&
                                        ((TallyMapInputParameterObject)param.GetAssociatedInputParameter()
                                            .objectReference).TallyMapInput == tallyMapInput)
                                    {
                                        cpLED.GetMonitorControl().GetExpressionLevelParameters()
                                            .GetDescription();
                                        cpLED.UpdateRawExpression();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    else if (tallyMapInput.GetOutputDeviceType() ==
                             TallyMapInput.OPDeviceType.OUTPUT_CTRL)
                    {
                        currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().AddItem(tallyMapInput);
                        // For output control inputs the referencing objects are destinations,
                        // scanned across the whole destination table.
                        foreach (Destination destination in Tables.destList)
                        {
                            var slotNameObjType =
                                destination.GetMonitorControl().GetExpressionLevelParameters()
                                    .GetParameterList();

                            foreach (ParameterStructure param in slotNameObjType)
                            {
                                if (param.GetAssociatedInputParameter().objectType == "TallyMapInputs" &&
                                    ((TallyMapInputParameterObject)param.GetAssociatedInputParameter()
                                        .objectReference).TallyMapInput == tallyMapInput)
                                {
                                    destination.GetMonitorControl().GetExpressionLevelParameters()
                                        .GetDescription();
                                    destination.UpdateRawExpression();
                                    break;
                                }
                            }
                        }
                    }

                    // Repaints the grid and its child controls so updated raw expressions and slot
                    // names show.
                    tallyMapInputsGridView.Invalidate(true);
                }

                // Reached for every handled column; only the Cancel path of the rename prompt
                // returns before this point.
                TallyMapInputsGridView_PassiveValidation(sender, e.RowIndex);
                this.SetModifiedSession(true, false);
            }
        }

        #endregion

        #region tallyMapInputsGridView_RowsRemoved()

        /// <summary>
        /// Acts only when the grid reports a last deleted row object. The overlay flag is set on
        /// the current tally map, while the tree and labeling table are rebuilt from the deleted
        /// input's own tally map.
        /// </summary>
        private void tallyMapInputsGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (tallyMapInputsGridView.LastRowDeleted != null)
            {
                var tallyMapInput = (TallyMapInput)tallyMapInputsGridView.LastRowDeleted;
                currentTallyMap.GetTallyMapControl().GetInputAxisOverlay().InputItemsChanged = true;
                UpdateTreeListTallyMapInputs(tallyMapInput.TallyMap);
                tallyMapInput.TallyMap.GetTallyMapControl().UpdateInputLabelingTable();
            }
        }

        #endregion

        #region tallyMapInputsGridView_DragOver()

        private void tallyMapInputsGridView_DragOver(object sender, DragEventArgs e)
        {
            // Drag coordinates arrive in screen space and are converted to grid client space
            // before the hit test.
            var point = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
            var hitInfo = ((DataGridView)sender).HitTest(point.X, point.Y);

            // Only columns listed in the grid's DragDropColumnIndexList can take a drop. For
            // those, DoDragAcceptance decides the effect from the listed kinds of dragged items;
            // every other column refuses the drag.
            if (((DynamicTableGridView)sender).DragDropColumnIndexList.Contains(hitInfo.ColumnIndex))
                DoDragAcceptance(ref e,
                    new[]
                    {
                        "ResourceItemOut", "ResourceItemIn", "InputDefinition", "Source", "Destination",
                        "TallyType", "TallyArea", "GPIInput", "PortsSWR", "PortsRTR",
                        "PortsCPanel", "PortsGPI", "GPIExpression", "UMDExpression", "RCPLEDExpression",
                        "GlobalExpression"
                    });
            else
                e.Effect = DragDropEffects.None;
        }

        #endregion

        #region tallyMapInputsGridView_DragDrop()

        private void tallyMapInputsGridView_DragDrop(object sender, DragEventArgs e)
        {
            // Uses the current mouse position, converted to client coordinates, to find the cell
            // under the drop.
            var point = tallyMapInputsGridView.PointToClient(Control.MousePosition);
            var hitInfo = tallyMapInputsGridView.HitTest(point.X, point.Y);
            var formats = e.Data.GetFormats();

            // Only drops on a cell are handled, and the payload is read from the first data format
            // as a list of tree nodes.
            if (hitInfo.Type == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(formats[0], false))
            {
                var sourceNodes = (List<TreeNode>)e.Data.GetData(formats[0]);
                var dragDropObject = BuildDragDropRequest(sourceNodes);

                if (dragDropObject != null)
                {
                    // Drops on read-only rows are refused with a warning. On writable rows only
                    // the objects column does anything.
                    if (((ITableEntry)((IList)((DataGridView)sender).DataSource)[hitInfo.RowIndex])
                        .ReadOnly == false)
                    {
                        if (hitInfo.ColumnIndex == tallyMapInputObjectsColumn.Index)
                        {
                            var tallyMapInput =
                                (TallyMapInput)((IList)((DynamicTableGridView)sender).DataSource)[hitInfo.RowIndex];

                            // A single object is added straight into the input's monitor control
                            // as a parameter, with the source parsed from the node name. This
                            // needs a control style, otherwise an error is shown and nothing is
                            // added.
                            if (dragDropObject.ObjectCount == 1)
                            {
                                if (string.IsNullOrEmpty(tallyMapInput.ControlStyleName))
                                {
                                    System.Windows.Forms.MessageBox.Show(
                                        "Unable to associate style with dragged object because no control expression was selected",
                                        "Set Expression Error",
                                        System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Error);
                                    return;
                                }

                                var nodeName = NodeName.Read(sourceNodes[0].Name);
                                tallyMapInput.GetMonitorControl()
                                    .AddParameter(dragDropObject.Reference[0], nodeName.source);

                                tallyMapInput.UpdateRawExpression();
                                tallyMapInputsGridView.Refresh();
                            }
                            else
                            {
                                // Several objects are held in dragDropNodes, with the grid's data
                                // source and target row, for the drop target menu to act on once
                                // the user picks an entry. The menu is shown where the drop
                                // happened.
                                dragDropNodes = new DragDropNodes(tallyMapInputsGridView.DataSource, sourceNodes,
                                    hitInfo.RowIndex);
                                dropTargetMenu.Show(e.X, e.Y);
                            }

                        }
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(
                            "Cannot assign/drop object(s) into a row that is read-only",
                            "Cannot Assign/Drop Object(s)",
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                }
            }
        }

        #endregion

        #region tallyMapInputsGridView_MouseDoubleClick()

        /// <summary>
        /// Double-clicks on headers or outside the cells, where a hit index is negative, are
        /// ignored. Only the objects column opens an editor.
        /// </summary>
        private void tallyMapInputsGridView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var point = tallyMapInputsGridView.PointToClient(Control.MousePosition);
            var hitInfo = tallyMapInputsGridView.HitTest(point.X, point.Y);

            if (hitInfo.ColumnIndex < 0 || hitInfo.RowIndex < 0)
                return;

            var tallyMapInput = (TallyMapInput)((IList)tallyMapInputsGridView.DataSource)[hitInfo.RowIndex];

            if (hitInfo.ColumnIndex == tallyMapInputObjectsColumn.Index)
            {
                var descriptiveExpression = tallyMapInput.GetMonitorControl().GetExpressionLevelParameters();
                var controlExpression = tallyMapInput.GetMonitorControl().GetControlExpressionObject();

                // The parameter manager opens read-only when the row is read-only, and edits the
                // input's descriptive and control expressions.
                var frmDEParameter = new frmDEParameterMgr(tallyMapInput.ReadOnly);
                frmDEParameter.SetDescriptiveExpression(controlExpression, descriptiveExpression);

                // Only a Yes result applies changes. The row object is cast to both
                // IMonitorControl and IRawExpression, so every row type in this grid must
                // implement both. The control description is copied only when a control expression
                // exists.
                if (frmDEParameter.ShowDialog() == DialogResult.Yes)
                {
                    var tableData = (IList)((DynamicTableGridView)sender).DataSource;
                    var monitorControl = (IMonitorControl)tableData[hitInfo.RowIndex];
                    var rawExpression = (IRawExpression)tableData[hitInfo.RowIndex];

                    if (controlExpression != null)
                        monitorControl.ControlDescription = controlExpression.Description;

                    rawExpression.UpdateRawExpression();
                    this.SetModifiedSession(true, false);
                }
            }
        }

        #endregion

        #region layoutTree_NodeMouseClick()

        private void layoutTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only a right-click on a direct child of the node named "tallyMapsNode" opens the
            // menu. A new context menu is built on each such click.
            if (e.Button == MouseButtons.Right &&
                e.Node.Parent != null &&
                e.Node.Parent.Name == "tallyMapsNode")
            {
                var treeContextMenu = new ContextMenuStrip();
                treeContextMenu.Items.Add(new ToolStripMenuItem("&Properties", null, ShowTallyMapProperties,
                    Keys.None));

                // The clicked node's text is kept in tempObject, which ShowTallyMapProperties
                // later uses to look up the tally map by name.
                tempObject = e.Node.Text;
                treeContextMenu.Show(layoutTree, e.Location);
            }
        }

        #endregion

        #region ShowTallyMapProperties()

        /// <summary>
        /// Looks up the tally map by the name saved in tempObject from the last tree right-click
        /// and shows its properties modally.
        /// </summary>
        private void ShowTallyMapProperties(object sender, EventArgs e)
        {
            var tallyMap = Tables.GetTallyMap(tempObject.ToString());
            var frmTallyMapProp = new frmTallyMapProperties(tallyMap);

            frmTallyMapProp.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Moves the current grid to its next column page and shows the page number one-based. For
        /// example, index 0 of 3 pages reads "More Columns (1/3) &gt;".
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
            // A disabled state or a page count of zero or less always shows "(0/0)" and disables
            // the button, whatever page number is passed.
            if (!enabled || totalPages <= 0)
            {
                moreColumnsButton.Text = "More Columns (0/0) >";
                moreColumnsButton.Enabled = false;
            }
            else
            {
                moreColumnsButton.Text = string.Format("More Columns ({0}/{1}) >", currentPageNumber, totalPages);
                moreColumnsButton.Enabled = true;
            }
        }

        /// <summary>
        /// Selects the current cell of the current grid and moves focus to the grid. Clearing
        /// isSearchTextOnFocus means a later Return in the search box no longer runs a search until
        /// Ctrl+F sets the flag again.
        /// </summary>
        public void SearchGridViewForTextSetFocus()
        {
            if (currentGridView == null)
                return;
            if (currentGridView.CurrentCell == null)
                return;

            currentGridView.CurrentCell.Selected = true;
            currentGridView.Focus();
            isSearchTextOnFocus = false;
        }

        /// <summary>
        /// Does nothing without a current grid, a data source or search text. A changed search
        /// string passes null as the start cell, and a repeated one passes the current cell so F3
        /// moves on from the last match. The string is recorded for the next comparison.
        /// </summary>
        public void SearchGridViewForText()
        {
            if (currentGridView == null || currentGridView.DataSource == null || string.IsNullOrEmpty(searchBox.Text))
                return;

            DataGridViewCell foundCell = null;

            if (searchBox.Text != currentGridView.LastTextSearchString)
                foundCell = currentGridView.FindNextTextOccurrence(null, searchBox.Text);
            else
                foundCell = currentGridView.FindNextTextOccurrence(currentGridView.CurrentCell, searchBox.Text);

            currentGridView.LastTextSearchString = searchBox.Text;
            if (foundCell != null)
                currentGridView.CurrentCell = foundCell;
            else
            {
                // When nothing more is found, the user can wrap. With the string now recorded, the
                // recursive call passes the current cell, which was just set to null. If the text
                // matches nowhere, the prompt repeats until the user answers No.
                if (MessageBox.Show(
                        "Search reached bottom of table. No more matches found. Continue searching from the top?",
                        "Text Search", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    currentGridView.CurrentCell = null;
                    SearchGridViewForText();
                }
            }

            // Any search, found or not, clears the focus flag, so typing into the box turns off
            // the extra search on Return.
            isSearchTextOnFocus = false;
        }

        /// <summary>
        /// The search button does not search; it only moves focus to the cell found by the searches
        /// already run while typing.
        /// </summary>
        private void searchButton_Click(object sender, EventArgs e)
        {
            SearchGridViewForTextSetFocus();
        }

        private void searchBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Return runs another search only if the box was entered with Ctrl+F and no search has
            // run since. Either way focus moves to the grid, and the key is marked handled.
            if (e.KeyCode == Keys.Return)
            {
                if (isSearchTextOnFocus)
                    SearchGridViewForText();

                SearchGridViewForTextSetFocus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Searches on every text change, so each keystroke restarts from the first match of the
        /// new string.
        /// </summary>
        private void searchBox_TextChanged(object sender, EventArgs e)
        {
            SearchGridViewForText();
        }

        /// <summary>
        /// Puts the caret in the search box and sets the flag that lets the first Return run a
        /// search.
        /// </summary>
        public void SetTextSearchFocus()
        {
            searchBox.Focus();
            isSearchTextOnFocus = true;
        }

        /// <summary>
        /// Marks a GPI output's status on the first interface device matching the group name. A
        /// device matches by its name, or for virtual GPI devices by port name. If the TSI ID is
        /// unknown, an error is logged and nothing changes.
        /// </summary>
        public void SetGPIOutputStatusInTreeView(string tsiID, string groupName, int commPortNumber,
            string gpiOutputName, string gpiOutputColor, bool result)
        {
            // determine if TSI exists
            var tsiSystem = TSISystemList.GetTSISystemFromID(tsiID);
            if (tsiSystem == null)
            {
                Trace.LogError("Unable to parse Message. Invalid TSI");
                return;
            }

            // The ten interface device tables are walked in this order and every element is cast
            // to ParallelInterfaceDevice. The first match that passes the port check below is
            // updated, and the method returns right away, so at most one device is changed.
            IList[] interfaceDeviceLists = {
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

            foreach (IList interfaceDeviceList in interfaceDeviceLists)
            {
                foreach (ParallelInterfaceDevice device in interfaceDeviceList)
                {
                    if ((device.Name == groupName) || (device.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI && device.PortName == groupName))
                    {
                        // COM Ports
                        if (commPortNumber >= 0 &&
                            commPortNumber <= TSI_SYSTEMS_TAB)
                        {
                            if (device.Port.PortUsage.UseComm &&
                                device.Port.PrimaryCOMPort == "COM" + (commPortNumber + 1).ToString())
                            {
                                LocateAndSetGPIOutputStatus(device, gpiOutputName, gpiOutputColor, result);
                                return;
                            }
                        }

                        // Destinations and Output Controllers
                        else if (commPortNumber == DESTINATIONS_TAB || commPortNumber == OUTPUT_CTRL_TAB)
                        {
                            LocateAndSetGPIOutputStatus(device, gpiOutputName, gpiOutputColor, result);
                            return;
                        }

                        // TCP-IP
                        else if (
                            commPortNumber >= 103 &&
                            commPortNumber <= 122 &&
                            device.Port.PortUsage.UseTCPIP == true)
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
