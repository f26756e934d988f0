/*
 * Event handlers on the main form that keep device tables, trees and addressing in step when the
 * parallel interface device grid, the LCP profile grid or the signal grid is edited, plus helpers
 * that add resource input and output items. A committed cell edit is routed by column. A name
 * change renames the key in uniqueIDPKTables and refreshes the matching tree. A port or size
 * change recomputes the addresses of every device list in its current sort order. Most branches
 * then refresh the GPI input units tree at once if tab index 7 is selected, or set
 * GPIInputTreePendingUpdate to defer it. Row deletion reads the grid's LastRowDeleted object,
 * removes it from its Tables list and repeats the address and tree refresh. New resource items are
 * rejected on an empty name, skipped on a duplicate name, and otherwise pushed through
 * UpdateTSIConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using StackExchange.Redis;






namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        #region Edit Datagrid and I/O Tree Stuff
        /// <summary>
        /// Handles a committed cell value in the device grid, or in the LCP profile grid, which
        /// shares this handler. The work is chosen by column: the primary key column, port, TXI
        /// type or size. Validation, the virtual GPI push and the session-modified flag then run
        /// for every column.
        /// </summary>
        private void ParallelDeviceGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Starts as null, so the virtual GPI push below only happens if passive validation
            // returns a result that reports valid.
            ValidationResult valResult = null;
            frmTallySystemBreakpoint();
            // Header-row changes arrive with RowIndex -1 and are ignored, so every grid index
            // below refers to a real data row.
            if (e.RowIndex >= 0)
            {
                // The primary key column holds the device name. The grid's DataSource picks which
                // device list was edited and therefore which tree to refresh.
                if ((e.ColumnIndex == ParallelDeviceGridView.PrimaryColumnIndex))
                {
                    // Name (Primary Key)
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDevice4211List)
                    {
                        // A rename needs a previous non-empty name and a non-null new value. When
                        // a new row gets its first name there is no old key, so only the tree
                        // refresh runs. The key is renamed from OriginalValue to the new text in
                        // the gpiOutputs table.
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        UpdateTreeList4211InterfaceDevice();
                    }
                    else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDevice4212List)
                    {
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        UpdateTreeList4212InterfaceDevice();
                    }
                    else
                    if (ParallelDeviceGridView.DataSource == Tables.LCPDeviceList)
                    {
                        // LCP devices also rename into gpiOutputs. The LCP panel layout list is
                        // then updated before the two LCP trees are rebuilt from it.
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        Tables.LCPPanelLayoutListUpdate();
                        UpdateTreeListLCPInterfaceDevice();
                        UpdateTreeListLCPPanelLayout();
                    }
                    else
                    if(sender == lcpProfileSetupGridView && lcpProfileSetupGridView.DataSource == Tables.LCPProfileList)
                    {
                        if (lcpProfileSetupGridView.OriginalValue != null && lcpProfileSetupGridView.OriginalValue.ToString() != "" &&
                            lcpProfileSetupGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.profileSetupLCP, lcpProfileSetupGridView.OriginalValue,
                                lcpProfileSetupGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        Tables.LCPProfileLayoutListUpdate();
                        UpdateTreeListLCPProfileSetups();
                        UpdateTreeListLCPProfileLayout();
                    }
                    else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceRCPList)
                    {
                        // RCP devices rename in the controlPanels key table, not in gpiOutputs.
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.controlPanels, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        UpdateTreeListRCPInterfaceDevice();
                    } else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceVGPIList)
                    {
                        // Virtual GPI devices also use the controlPanels key table, like RCP
                        // devices.
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.controlPanels, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        UpdateTreeListVGPIInterfaceDevice();
                    } else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceEmberPlusList)
                    {
                        // From here on, each remaining device list renames in gpiOutputs and
                        // refreshes only its own tree.
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());

                        UpdateTreeListEmberPlusInterfaceDevice();
                    } else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceGrassValleyLDKList)
                    {
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());

                        UpdateTreeListGrassValleyLDKInterfaceDevice();
                    }
                    else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceModbusRtuList)
                    {
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());

                        UpdateTreeListModbusRtuInterfaceDevice();
                    }
                    else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceModbusAsciiList)
                    {
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());

                        UpdateTreeListModbusAsciiInterfaceDevice();
                    }
                    else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceSmpte2110List)
                    {
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());

                        UpdateTreeListSmpte2110InterfaceDevice();
                    }
                    else
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceFutureList)
                    {
                        if (ParallelDeviceGridView.OriginalValue != null && ParallelDeviceGridView.OriginalValue.ToString() != "" &&
                            ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                            this.uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());

                        UpdateTreeListFutureInterfaceDevice();
                    }

                    // Both GPI unit trees are refreshed after any name edit, even when no device
                    // list above matched, so displayed names follow the new key.
                    UpdateTreeListGPIInputUnits(); // update gpi input display value
                    UpdateTreeListGPIOutputUnits();
                    // With a non-empty name in the edited row, the input units tree is refreshed
                    // only when tab index 7 is selected. Otherwise GPIInputTreePendingUpdate is
                    // set so the refresh can happen later.
                    if (ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value != null &&
                    ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() != "")
                    {
                        if (resourceTableTab.SelectedIndex == 7)
                            UpdateTreeListGPIInputUnits();
                        else
                            GPIInputTreePendingUpdate = true;
                    }

                }
                else if (e.ColumnIndex == ParallelDevicePortColumn.Index)  // port
                {
                    // update the port addressing if necessary
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
                    // Changing one device's port can shift the addresses of others. Each device
                    // list is therefore recomputed, not just the edited one, each in its own
                    // CurrentSortOrder.
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4212List, Tables.interfaceDevice4212List.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.LCPDeviceList, Tables.LCPDeviceList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceVGPIList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceEmberPlusList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceGrassValleyLDKList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusRtuList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceModbusAsciiList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceSmpte2110List.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceFutureList, Tables.interfaceDeviceFutureList.CurrentSortOrder);
                    // Repaints the grid after the addresses are recomputed, so the changed values
                    // in the bound objects are shown.
                    ParallelDeviceGridView.Refresh();
                    // The device name of the edited row is used to find its entry in the GPI input
                    // tree.
                    Object primaryKey = ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value;


                    if (primaryKey != null && primaryKey.ToString() != "")
                    {
                        // Scans only the direct children of the node keyed "GPIInNode", so that
                        // node must exist. Only the first child whose text equals the device name
                        // has its values refreshed. If no child matches, no input values are
                        // refreshed.
                        foreach (TreeNode nd in this.GPIInputTree.Nodes["GPIInNode"].Nodes)
                        {
                            if (nd.Text == primaryKey.ToString())
                            {
                                UpdateTreeListGPIInputValues(nd);
                                break;
                            }    
                        }          
                    }
                    
                    // This uses the same deferral rule as the name branch: refresh now on tab
                    // index 7, otherwise mark the tree as pending.
                    if (ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value != null &&
                        ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() != "")
                    {
                        if (resourceTableTab.SelectedIndex == 7)
                            UpdateTreeListGPIInputUnits();
                        else
                            GPIInputTreePendingUpdate = true;
                    }
                }
                else if (e.ColumnIndex == ParallelDeviceTXITypeColumn.Index)
                {
                    // Choosing a TXI type fills the size column from the model string, for example
                    // "TXI-80" writes the string "80". A null value, or any text other than the
                    // three listed, leaves the size cell as it was.
                    if (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        if (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString() == "TXI-48")
                        {
                            ParallelDeviceGridView[ParallelDeviceSizeColumn.Index, e.RowIndex].Value = "48";
                        }
                        else if (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString() == "TXI-80")
                        {
                            ParallelDeviceGridView[ParallelDeviceSizeColumn.Index, e.RowIndex].Value = "80";
                        }
                        else if (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString() == "TXI-16")
                        {
                            ParallelDeviceGridView[ParallelDeviceSizeColumn.Index, e.RowIndex].Value = "16";
                        }
                    }
                    // Even when the type is not recognised, a named row still gets the GPI input
                    // units refresh or the pending flag.
                    if (ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value != null &&
                        ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() != "")
                    {
                        if (resourceTableTab.SelectedIndex == 7)
                            UpdateTreeListGPIInputUnits();
                        else
                            GPIInputTreePendingUpdate = true;
                    }
                }
                else if (e.ColumnIndex == ParallelDeviceSizeColumn.Index) // size   
                {
                    // update the port addressing if necessary
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
                    // A size change moves address ranges, so the device lists are recomputed in
                    // their current sort order, as in the port branch.
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4212List, Tables.interfaceDevice4212List.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceVGPIList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceEmberPlusList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceGrassValleyLDKList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusRtuList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceModbusAsciiList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceSmpte2110List.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceFutureList, Tables.interfaceDeviceFutureList.CurrentSortOrder);
                    // Repaints the grid after the addresses are recomputed, so the new values are
                    // visible.
                    ParallelDeviceGridView.Refresh();
                    Object primaryKey = ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value;


                    if (primaryKey != null && primaryKey.ToString() != "")
                    {
                        // Unlike the port branch, every child under "GPIInNode" has its values
                        // refreshed, not only the node named after the edited device.
                        foreach (TreeNode nd in this.GPIInputTree.Nodes["GPIInNode"].Nodes)
                            UpdateTreeListGPIInputValues(nd);
                    }
                    
                    if (ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value != null &&
                        ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() != "")
                    {
                        if (resourceTableTab.SelectedIndex == 7)
                            UpdateTreeListGPIInputUnits();
                        else
                            GPIInputTreePendingUpdate = true;
                    }
                }
            
                // perform validation for individual rows
                valResult = ParallelDeviceGridView_PassiveValidation(sender, e.RowIndex);
                // Passive validation checks only the edited row. A null result counts as not valid
                // and skips the push.
                if (valResult != null && valResult.IsValid)
                {
                    // The row index is used directly as an index into the bound list, so grid rows
                    // must follow the list's order. Each item must also be a
                    // ParallelInterfaceDevice for this cast to succeed.
                    ParallelInterfaceDevice ipdev = (ParallelInterfaceDevice)((IList)(ParallelDeviceGridView.DataSource))[e.RowIndex];
                    // Only virtual GPI devices are sent on. Each is wrapped with its device object
                    // and row index and passed to UpdateTSIConfiguration.
                    if (ipdev.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI)
                    {
                        frmTallySystem.UpdateVirtualGPIOutputWrapper wrapper = new frmTallySystem.UpdateVirtualGPIOutputWrapper();
                        wrapper.device = ipdev;
                        wrapper.deviceIndex = e.RowIndex;
                        UpdateTSIConfiguration(wrapper);
                    }
                }
                // Marks the session as modified after every data-row edit, whether or not
                // validation passed.
                SetModifiedSession(true, true);
            }
        }
        
        /// <summary>
        /// After a size edit finishes, an RCP device's camera delegation panels are resized to
        /// match. This runs in each RCP layout that holds a panel for the device. Other device
        /// types and other columns are ignored.
        /// </summary>
        private void ParallelDeviceGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == ParallelDeviceSizeColumn.Index) // size
            {
                Object obj = ((IList)ParallelDeviceGridView.DataSource)[e.RowIndex];
                if (obj is RCPDevice)    // for rcp device, also update the panel to be size specific
                {
                    RCPDevice dev = (RCPDevice)obj;
                    foreach (RCPLayout layout in Tables.RCPLayoutList)
                    {
                        _PanelObject rcpPanel = layout.GetRCPPanelObject(dev);
                        // A panel is resized only when it exists in that layout, is a
                        // CameraDelegationPanel, and the size cell holds non-empty text.
                        if (rcpPanel != null && rcpPanel is CameraDelegationPanel && ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null &&
                            !String.IsNullOrEmpty(ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString()))
                        {
                            // The size text is parsed as an integer and cast to PanelSize, so "48"
                            // becomes (PanelSize)48. The cast does not check that the number is a
                            // defined member. Non-numeric text makes Convert.ToInt32 throw
                            // FormatException.
                            _PanelObject.PanelSize panelSize = (_PanelObject.PanelSize)Convert.ToInt32(ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                            ((CameraDelegationPanel)rcpPanel).SetPanelSize(panelSize);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When LCP profile rows are removed, the profile setup tree is refreshed. No table entry
        /// is removed here.
        /// </summary>
        private void lcpProfileSetupGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            LCPProfile panel = (LCPProfile)lcpProfileSetupGridView.LastRowDeleted;
            // With no deleted-row record, the tree is left as it is.
            if (lcpProfileSetupGridView.LastRowDeleted == null)
                return;

            UpdateTreeListLCPProfileSetups();
        }

        /**
         * If parallel interface device was deleted, remove from underlying table and update the tree
         */
        private void ParallelDeviceGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
    
            // The removed device comes from the grid's LastRowDeleted. A null record fails every
            // type test below and falls to the final else, which returns without any refresh. An
            // object of another type makes this cast throw.
            ParallelInterfaceDevice dev = (ParallelInterfaceDevice)ParallelDeviceGridView.LastRowDeleted;
            if (dev is Parallel4211Device)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDevice4211List.Count; i++)
                {
                    // The first list entry equal to the deleted device is removed through
                    // Tables.RemoveAt, its tree is refreshed, and the search stops. If no entry
                    // matches, nothing is removed but the shared refresh below still runs.
                    if (Tables.interfaceDevice4211List[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDevice4211List, i);
                        UpdateTreeList4211InterfaceDevice();
                        break;
                    }
                }
            }
            else if (dev is Parallel4212Device)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDevice4212List.Count; i++)
                {
                    if (Tables.interfaceDevice4212List[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDevice4212List, i);
                        UpdateTreeList4212InterfaceDevice();
                        break;
                    }
                }
            }
            else if (dev is LCPDevice)
            {
                // LCP devices are not searched for and removed here. Only the LCP device tree and
                // LCP panel layout tree are refreshed.
                if (dev != null)
                {
                    UpdateTreeListLCPInterfaceDevice();
                    UpdateTreeListLCPPanelLayout();
                }
            }
            else if (dev is VirtualGPIDevice)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDeviceVGPIList.Count; i++)
                {
                    if (Tables.interfaceDeviceVGPIList[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceVGPIList, i);
                        UpdateTreeListVGPIInterfaceDevice();
                        break;
                    }
                }
            }
            else if (dev is RCPDevice)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.controlPanelList.Count; i++)
                {
                    // RCP devices are found through the ControlPanel property of controlPanelList
                    // entries, not through interfaceDeviceRCPList.
                    if (Tables.controlPanelList[i].ControlPanel == dev)
                    {
                        Tables.RemoveAt(Tables.controlPanelList, i);
                        UpdateTreeListRCPInterfaceDevice();
                        break;
                    }
                }
                // Each RCP layout also drops its panel object for the deleted device. Layouts
                // where GetRCPPanelObject returns null are left unchanged.
                foreach (RCPLayout layout in Tables.RCPLayoutList)      // remove panel objects from the layout
                {
                    _PanelObject rcpPanel = layout.GetRCPPanelObject((RCPDevice)dev);
                    if (rcpPanel != null)
                        layout.Layout.Remove(rcpPanel);
                }
            }
            else if (dev is ParallelEmberPlusDevice)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDeviceEmberPlusList.Count; i++)
                {
                    if (Tables.interfaceDeviceEmberPlusList[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceEmberPlusList, i);
                        UpdateTreeListEmberPlusInterfaceDevice();
                        break;
                    }
                }
            }
            else if (dev is ParallelGrassValleyLDKDevice)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDeviceGrassValleyLDKList.Count; i++)
                {
                    if (Tables.interfaceDeviceGrassValleyLDKList[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceGrassValleyLDKList, i);
                        UpdateTreeListGrassValleyLDKInterfaceDevice();
                        break;
                    }
                }
            }
            else if (dev is ParallelModbusRtuDevice)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDeviceModbusRtuList.Count; i++)
                {
                    if (Tables.interfaceDeviceModbusRtuList[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceModbusRtuList, i);
                        UpdateTreeListModbusRtuInterfaceDevice();
                        break;
                    }
                }
            }
            else if (dev is ParallelModbusAsciiDevice)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDeviceModbusAsciiList.Count; i++)
                {
                    if (Tables.interfaceDeviceModbusAsciiList[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceModbusAsciiList, i);
                        UpdateTreeListModbusAsciiInterfaceDevice();
                        break;
                    }
                }
            }
            else if (dev is ParallelSmpte2110Device)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDeviceSmpte2110List.Count; i++)
                {
                    if (Tables.interfaceDeviceSmpte2110List[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceSmpte2110List, i);
                        UpdateTreeListSmpte2110InterfaceDevice();
                        break;
                    }
                }
            }
            else if (dev is ParallelFutureDevice)
            {
                // find Device and remove it
                for (int i = 0; i < Tables.interfaceDeviceFutureList.Count; i++)
                {
                    if (Tables.interfaceDeviceFutureList[i] == dev)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceFutureList, i);
                        UpdateTreeListFutureInterfaceDevice();
                        break;
                    }
                }
            }
            else
            {
                // Unrecognised types return here and skip the output tree, address and input tree
                // refresh below.
                return;
            }

            // update the resource outputs as well
            UpdateTreeListGPIOutputUnits();

            // update the port addressing if necessary
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
            // Removing a device frees its address range, so each list's addresses are recomputed
            // in its current sort order, as after a port edit.
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4212List, Tables.interfaceDevice4212List.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceVGPIList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceEmberPlusList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceGrassValleyLDKList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusRtuList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceModbusAsciiList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceSmpte2110List.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceFutureList, Tables.interfaceDeviceFutureList.CurrentSortOrder);
            // The grid is repainted before the GPI input values are rebuilt for every child of
            // "GPIInNode".
            ParallelDeviceGridView.Refresh();

            // update the GPIInput lists
            foreach (TreeNode nd in this.GPIInputTree.Nodes["GPIInNode"].Nodes)
                UpdateTreeListGPIInputValues(nd);
        }
        #endregion

        #region Tree Input/Output functions
        /// <summary>
        /// Adds a named input to a switcher or router level and returns false only for an empty
        /// name or an unknown device, after showing an error box. It still returns true without
        /// adding anything when the level has no input list or the name already exists. For
        /// example, adding "CAM1" twice changes nothing the second time but returns true.
        /// </summary>
        private bool AddToResourceInputItem(String deviceName, String level , String IO)
        {
            if (String.IsNullOrEmpty(IO))
            {
                MessageBox.Show("Cannot add an empty IO into Resource Inputs (should not be empty)", "Cannot Add Input", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // The device is looked up by name, and its level indexer supplies the object the new
            // item belongs to.
            TopologyObject resourceDevice = Tables.GetSwitcherRouterEntry(deviceName);
            if (resourceDevice != null)
            {
                BindingList<ResourceItemIO> inputs = Tables.GetResourceInputs(deviceName, level);
                if (inputs != null)
                {
                    bool foundOne = false;
                    // Duplicates are found by exact, case-sensitive name match against the
                    // existing inputs.
                    for (int i = 0; i < inputs.Count; i++)  // check for duplicate entry
                    {
                        if (inputs[i].Name == IO)
                        {
                            foundOne = true;
                            break;
                        }
                    }
                    if (!foundOne)
                    {
                        // A new item gets the default style A and style B chosen by the Config
                        // indices, with redirect style NONE.
                        ResourceItemIO __item = new ResourceItemIO(resourceDevice[level]);
                        __item.Name = IO;
                        __item.StyleA = Constants.STYLEA_TYPES[Config.StyleADefaultIdx];
                        __item.StyleB = Constants.STYLEB_TYPES[Config.StyleBDefaultIdx];
                        __item.RedirectStyle = Constants.REDIRECT_TYPES[(int)Constants.RedirectType.NONE];
                        __item.IOType = ResourceItemType.INPUT;
                        // The item is appended to the list returned by GetResourceInputs and then
                        // registered in the level's pkInputs under its UniqueID.
                        inputs.Add(__item);
                        // add to primaryKeyCollection
                        resourceDevice[level].pkInputs[__item.UniqueID] = __item;

                        // The wrapper carries the item, its device, level and IO type to
                        // UpdateTSIResourceItem. That method is wrapped in a TSIUpdate and handed
                        // to UpdateTSIConfiguration.
                        UpdateResourceItemWrapper wrapper = new UpdateResourceItemWrapper();
                        wrapper.item = __item;
                        wrapper.resourceDevice = resourceDevice;
                        wrapper.level = level;
                        wrapper.ioType = __item.IOType;
                        UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIResourceItem, wrapper));
                        // This log entry is written after UpdateTSIConfiguration has returned.
                        Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("AddToResourceInputItem"), Utils.__LINE__());

                    }
                }
            }
            else
            {
                MessageBox.Show("Could not add to Resource Input items.  Resource device " + deviceName + " could not be found!",
                    "Add Resource Input Item", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The output counterpart of AddToResourceInputItem, with the same return rules: false only
        /// for an empty name or an unknown device, and true when nothing is added because the list
        /// is missing or the name is a duplicate.
        /// </summary>
        private bool AddToResourceOutputItem(String deviceName, String level, String IO)
        {
            if (String.IsNullOrEmpty(IO))
            {
                MessageBox.Show("Cannot add an empty IO into Resource Outputs (should not be empty)", "Cannot Add Output", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            TopologyObject resourceDevice = Tables.GetSwitcherRouterEntry(deviceName);
            if (resourceDevice != null)
            {
                BindingList<ResourceItemIO> outputs = Tables.GetResourceOutputs(deviceName, level);
                if (outputs != null)
                {
                    bool foundOne = false;
                    // Duplicates are found by exact, case-sensitive name match against the level's
                    // outputs.
                    for (int i = 0; i < outputs.Count; i++)  // check for duplicate entry
                    {
                        if (outputs[i].Name == IO)
                        {
                            foundOne = true;
                            break;
                        }
                    }
                    if (!foundOne)
                    {
                        ResourceItemIO __item = new ResourceItemIO(resourceDevice[level]);
                        __item.Name = IO;
                        __item.StyleA = Constants.STYLEA_TYPES[Config.StyleADefaultIdx];
                        __item.StyleB = Constants.STYLEB_TYPES[Config.StyleBDefaultIdx];
                        __item.RedirectStyle = Constants.REDIRECT_TYPES[(int)Constants.RedirectType.NONE];
                        __item.IOType = ResourceItemType.OUTPUT;
                        // Tables.Add receives the level's output list, the primary key map and the
                        // name hash together with the new item.
                        Tables.Add(resourceDevice[level]._resourceItemOutList, resourceDevice[level].pkOutputs, resourceDevice[level].nameOutputsHash, __item);

                        UpdateResourceItemWrapper wrapper = new UpdateResourceItemWrapper();
                        wrapper.item = __item;
                        wrapper.resourceDevice = resourceDevice;
                        wrapper.level = level;
                        wrapper.ioType = __item.IOType;
                        // Log entries are written before and after the TSI update, bracketing the
                        // call.
                        Utils.WriteErrorLog1("Calling UpdateTSIResourceItem: ", Utils.__FUNCTION__("AddToResourceOutputItem"), Utils.__LINE__());
                        UpdateTSIConfiguration(false,new TSIUpdate(UpdateTSIResourceItem, wrapper));
                        Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("AddToResourceOutputItem"), Utils.__LINE__());
                    }
                }
            }
            else
            {
                MessageBox.Show("Could not add to Resource Output items.  Resource device " + deviceName + " could not be found!", 
                    "Add Resource Output Item", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        #endregion

        #region signalGridView Events
        /**
         * If column was removed, update test if necessary
         */
        private void signalGridView_ColumnRemoved(object sender, DataGridViewColumnEventArgs e)
        {
            // Removing any column pushes every interconnect to UpdateTSIConfiguration, not only
            // those tied to the removed column.
            foreach (Interconnect inter in Tables.interconnectList)
            {
                UpdateTSIConfiguration(inter);
            }
        }

        /**
         * If signal route was deleted, update column entries
         */
        private void signalGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // With no deleted-row record, nothing is sent. The interconnect is read from
            // LastRowDeleted and removed before ClearLastDeletedRow runs.
            if (signalGridView.LastRowDeleted != null)
            {
                RemoveTSIConfiguration((Interconnect)signalGridView.LastRowDeleted);
                signalGridView.ClearLastDeletedRow();
            }
        }
        #endregion
    }
}
