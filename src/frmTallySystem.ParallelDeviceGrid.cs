/*
 * Keeps the parallel device grid, the signal grid and the resource tables in step with the trees,
 * the derived parallel addresses and the connected units' configuration. ParallelDeviceGridView
 * shows one device list at a time, so the handlers choose a branch by which Tables list is bound
 * as DataSource, or by the runtime type of the deleted row. Name, port and size edits spread
 * outward: keys are renamed in uniqueIDPKTables, parallelAddressMap renumbers the device lists,
 * the grid repaints, and the GPI trees rebuild. Changes reach the units through
 * UpdateTSIConfiguration or RemoveTSIConfiguration, mostly with wrapper objects. Two helpers add a
 * named resource input or output to a switcher or router level.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography;

using System.Net.Sockets;
using System.Net.NetworkInformation;

using TallyConsoleApplication.Components;
using Renci.SshNet;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Handles a committed cell value according to its column. An Active toggle resends a TXI
        /// definition. A name edit renames dependent keys and rebuilds the trees for whichever list
        /// is bound. Port and size edits renumber parallel addresses. A TXI type choice fills in
        /// the size. After the column work, every non-header edit runs passive validation, may push
        /// a virtual GPI update, and marks the session modified.
        /// </summary>
        private void ParallelDeviceGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Assigned only after the column branches. A null result is treated the same as an
            // invalid one further down.
            ValidationResult validationResult = null;

            frmTallySystemBreakpoint();

            // RowIndex is -1 for the header row, so header changes skip all of the work, including
            // SetModifiedSession.
            if (e.RowIndex >= 0)
            {
                if (e.ColumnIndex == ParallelDeviceActiveColumn.Index)
                {
                    // Only a Parallel4212Device row sends an update from here. Any other row type
                    // just falls through to the shared validation and the modified flag.
                    ParallelDeviceGridView_ProcessActiveCHeckbox(sender, e.RowIndex);
                    SetModifiedSession(true, true);
                }
                else if (e.ColumnIndex == ParallelDeviceGridView.PrimaryColumnIndex)
                {
                    // The one grid is reused for many lists, so the bound list is found by
                    // comparing DataSource references against each Tables list in turn. If no list
                    // matches, nothing is renamed, but the GPI unit trees below are still rebuilt.
                    if (ParallelDeviceGridView.DataSource == Tables.interfaceDevice4211List)
                    {
                        // OriginalValue is passed as the old key and the current cell text as the
                        // new one. A row that had no earlier name (null or "") skips Rename. For
                        // example, an edit from "Unit1" to "Unit2" calls Rename(gpiOutputs,
                        // "Unit1", "Unit2"), while naming a fresh row "Unit1" renames nothing.
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        // Rebuilding after the rename lets the tree pick up the new name.
                        UpdateTreeList4211InterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDevice4212List)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeList4212InterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.LCPDeviceList)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        // LCP devices also feed the panel layout list, so that list is refreshed
                        // before both LCP trees are rebuilt from it.
                        Tables.LCPPanelLayoutListUpdate();
                        UpdateTreeListLCPInterfaceDevice();
                        UpdateTreeListLCPPanelLayout();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.LCPProfileList)
                    {
                        if ((lcpProfileSetupGridView.OriginalValue != null) && (lcpProfileSetupGridView.OriginalValue.ToString() != "")
                            && (lcpProfileSetupGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.profileSetupLCP, lcpProfileSetupGridView.OriginalValue,
                                lcpProfileSetupGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        // As with the devices, the profile layout list is refreshed first, then
                        // the setup and layout trees are rebuilt.
                        Tables.LCPProfileLayoutListUpdate();
                        UpdateTreeListLCPProfileSetups();
                        UpdateTreeListLCPProfileLayout();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceRCPList)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            // RCP and virtual GPI renames go to the controlPanels key table. The
                            // other device lists rename in gpiOutputs.
                            uniqueIDPKTables.Rename(uniqueIDPKTables.controlPanels, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeListRCPInterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceVGPIList)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.controlPanels, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeListVGPIInterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceEmberPlusList)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeListEmberPlusInterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceGrassValleyLDKList)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeListGrassValleyLDKInterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceModbusRtuList)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeListModbusRtuInterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceModbusAsciiList)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeListModbusAsciiInterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceSmpte2110List)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeListSmpte2110InterfaceDevice();
                    }
                    else if (ParallelDeviceGridView.DataSource == Tables.interfaceDeviceFutureList)
                    {
                        if ((ParallelDeviceGridView.OriginalValue != null) && (ParallelDeviceGridView.OriginalValue.ToString() != "")
                            && (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null))
                        {
                            uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, ParallelDeviceGridView.OriginalValue,
                                ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                        }

                        UpdateTreeListFutureInterfaceDevice();
                    }

                    // Runs whichever list matched, because a device name can label both GPI input
                    // units and GPI output units.
                    UpdateTreeListGPIInputUnits();
                    UpdateTreeListGPIOutputUnits();

                    // The same block ends the port, TXI type and size branches. When the row has a
                    // non-empty name, the input tree is rebuilt now only if resourceTableTab index
                    // 7 is selected. Otherwise GPIInputTreePendingUpdate is set instead of
                    // rebuilding.
                    if ((ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value != null) &&
                        (ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() != ""))
                    {
                        if (resourceTableTab.SelectedIndex == 7)
                        {
                            UpdateTreeListGPIInputUnits();
                        }
                        else
                        {
                            GPIInputTreePendingUpdate = true;
                        }
                    }
                }
                else if (e.ColumnIndex == ParallelDevicePortColumn.Index)
                {
                    // Each of these eleven lists is renumbered in its own CurrentSortOrder, not
                    // only the bound one, so a port change in one list is reflected in every
                    // list's addresses.
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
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

                    // Repaints the grid so that recomputed address values on the bound rows show
                    // at once.
                    ParallelDeviceGridView.Refresh();

                    // Refreshes only the GPI input node whose Text equals this row's name. The
                    // loop stops at the first match, so later nodes with the same text are not
                    // visited.
                    object deviceName = ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value;
                    if ((deviceName != null) && (deviceName.ToString() != ""))
                    {
                        foreach (TreeNode inputNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
                        {
                            if (inputNode.Text == deviceName.ToString())
                            {
                                UpdateTreeListGPIInputValues(inputNode);
                                break;
                            }
                        }
                    }

                    if ((ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value != null) &&
                        (ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() != ""))
                    {
                        if (resourceTableTab.SelectedIndex == 7)
                        {
                            UpdateTreeListGPIInputUnits();
                        }
                        else
                        {
                            GPIInputTreePendingUpdate = true;
                        }
                    }
                }
                else if (e.ColumnIndex == ParallelDeviceTXITypeColumn.Index)
                {
                    // Maps the chosen model to a size string: "TXI-48" writes "48" into the size
                    // cell, "TXI-80" writes "80", and "TXI-16" writes "16". Any other text, or a
                    // null value, leaves the size cell as it was.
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

                    if ((ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value != null) &&
                        (ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() != ""))
                    {
                        if (resourceTableTab.SelectedIndex == 7)
                        {
                            UpdateTreeListGPIInputUnits();
                        }
                        else
                        {
                            GPIInputTreePendingUpdate = true;
                        }
                    }
                }
                else if (e.ColumnIndex == ParallelDeviceSizeColumn.Index)
                {
                    // Uses the same renumbering calls as the port branch over ten lists;
                    // LCPDeviceList is not among them here.
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4212List, Tables.interfaceDevice4212List.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceVGPIList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceEmberPlusList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceGrassValleyLDKList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusRtuList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceModbusAsciiList.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceSmpte2110List.CurrentSortOrder);
                    parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceFutureList, Tables.interfaceDeviceFutureList.CurrentSortOrder);

                    ParallelDeviceGridView.Refresh();

                    object deviceName = ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value;
                    if ((deviceName != null) && (deviceName.ToString() != ""))
                    {
                        // Unlike the port branch, this refreshes every GPI input node. The name
                        // check only decides whether the loop runs; no node text is compared.
                        foreach (TreeNode inputNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
                        {
                            UpdateTreeListGPIInputValues(inputNode);
                        }
                    }

                    if ((ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value != null) &&
                        (ParallelDeviceGridView[ParallelDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() != ""))
                    {
                        if (resourceTableTab.SelectedIndex == 7)
                        {
                            UpdateTreeListGPIInputUnits();
                        }
                        else
                        {
                            GPIInputTreePendingUpdate = true;
                        }
                    }
                }

                // Validate the row before pushing any update
                validationResult = ParallelDeviceGridView_PassiveValidation(sender, e.RowIndex);
                // Runs after the column-specific work for every column. A null or invalid result
                // skips the virtual GPI push, but the session is still marked modified.
                if ((validationResult != null) && (validationResult.IsValid))
                {
                    // Check if we're editing a VirtualGPIDevice
                    ParallelInterfaceDevice pid = (ParallelInterfaceDevice)((System.Collections.IList)ParallelDeviceGridView.DataSource)[e.RowIndex];
                    // Only VIRTUAL_GPI devices send their definition at this step; other device
                    // types send nothing here. The cast just above requires the bound list to hold
                    // ParallelInterfaceDevice items.
                    if (pid.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI)
                    {
                        // The wrapper pairs the device with its row index in the bound list before
                        // it is handed to UpdateTSIConfiguration.
                        UpdateVirtualGPIOutputWrapper updateWrapper = new UpdateVirtualGPIOutputWrapper();
                        updateWrapper.device = pid;
                        updateWrapper.deviceIndex = e.RowIndex;
                        UpdateTSIConfiguration(updateWrapper, "ParallelDeviceGridView_CellValueChanged", 12166);
                    }
                }

                // Runs whether or not validation passed, so an edit that fails validation still
                // marks the session modified.
                SetModifiedSession(true, true);

            } // end if this is not the header row
        } // end ParallelDeviceGridView_CellValueChanged

        /// <summary>
        /// The Active column is shown only for TXI (4212) devices. The bound IsActive flag travels
        /// in the 4212 device definition, so a toggled checkbox resends that definition to the
        /// connected units.
        /// </summary>
        private void ParallelDeviceGridView_ProcessActiveCHeckbox(object sender, int rowIndex)
        {
            // Takes the row item from the sender's own DataSource by index. The sender must be a
            // DynamicTableGridView, or the cast throws InvalidCastException.
            object item = ((IList)((DynamicTableGridView)sender).DataSource)[rowIndex];
            if (item is Parallel4212Device)
            {
                UpdateParallel4212DeviceWrapper updateWrapper = new UpdateParallel4212DeviceWrapper();
                updateWrapper.device = (Parallel4212Device)item;
                updateWrapper.deviceIndex = rowIndex;
                UpdateTSIConfiguration(updateWrapper, "ParallelDeviceGridView_ProcessActiveCHeckbox");
            }
        }

        /// <summary>
        /// Acts only when editing of the size column ends on an RCP device row. Each RCPLayout
        /// holding a CameraDelegationPanel for that device gets the new size, while other panel
        /// types and non-RCP rows are left unchanged.
        /// </summary>
        private void ParallelDeviceGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if ((e.RowIndex >= 0) && (e.ColumnIndex == ParallelDeviceSizeColumn.Index))
            {
                object item = ((IList)ParallelDeviceGridView.DataSource)[e.RowIndex];
                if (item is RCPDevice)
                {
                    // Update all CameraDelegation panels
                    RCPDevice rcpDevice = (RCPDevice)item;

                    foreach (RCPLayout rcpLayout in Tables.RCPLayoutList)
                    {
                        // GetRCPPanelObject gives null when a layout has no panel for this device;
                        // such layouts are skipped.
                        _PanelObject existingPanel = rcpLayout.GetRCPPanelObject(rcpDevice);

                        if ((existingPanel != null) && (existingPanel is CameraDelegationPanel))
                        {
                            // A null or empty size cell skips the resize, so clearing the cell
                            // keeps each panel at its previous size.
                            if (ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null &&
                                string.IsNullOrEmpty(ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString()) == false)
                            {
                                // The text becomes an int and is then cast to PanelSize, so "16"
                                // becomes (PanelSize)16. Text that is not numeric throws
                                // FormatException from Convert.ToInt32. A number that matches no
                                // PanelSize member still casts, because C# enum casts are not
                                // range-checked.
                                _PanelObject.PanelSize panelSize = (_PanelObject.PanelSize)Convert.ToInt32(ParallelDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                                ((CameraDelegationPanel)existingPanel).SetPanelSize(panelSize);
                            }
                               
                        } // end if it is found
                    } // end for each rcpLayout
                } // end if item is an RCPDevice

            } // end if RowIndex >= 0

        } // end ParallelDeviceGridView_CellEndEdit

        /// <summary>
        /// Rebuilds the LCP profile setup tree only when the grid recorded a deleted row in
        /// LastRowDeleted. With nothing recorded, it returns without touching the tree.
        /// </summary>
        private void lcpProfileSetupGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            LCPProfile lcpProfile = (LCPProfile)lcpProfileSetupGridView.LastRowDeleted;

            if (lcpProfileSetupGridView.LastRowDeleted == null) return;

            UpdateTreeListLCPProfileSetups();
        }

        /// <summary>
        /// Identifies what was deleted by the runtime type of LastRowDeleted, removes that object
        /// from its Tables list with Tables.RemoveAt, and rebuilds the matching tree. The shared
        /// tail then rebuilds the GPI output tree, renumbers the addresses, repaints, and refreshes
        /// every GPI input node.
        /// </summary>
        private void ParallelDeviceGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // `as` yields null when nothing was recorded or the row is not a
            // ParallelInterfaceDevice. Null passes none of the `is` tests below, so the final else
            // returns before any tree or address work.
            ParallelInterfaceDevice pInterfaceDevice = ParallelDeviceGridView.LastRowDeleted as ParallelInterfaceDevice;

            // We might be in a state where the DataSource for the grid has just changed
            // We're adding more checks so there won't be "index out of bounds" errors

            if (pInterfaceDevice is Parallel4211Device)
            {
                // Finds the index by comparing each list entry with the deleted object and removes
                // only the first match. If the object is no longer in the list, nothing is
                // removed, but the shared refresh after the branches still runs.
                for (int i = 0; i < Tables.interfaceDevice4211List.Count; i++)
                {
                    if (Tables.interfaceDevice4211List[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDevice4211List, i);
                        UpdateTreeList4211InterfaceDevice();
                        break;
                    }
                }
            }
            else if (pInterfaceDevice is Parallel4212Device)
            {
                for (int i = 0; i < Tables.interfaceDevice4212List.Count; i++)
                {
                    if (Tables.interfaceDevice4212List[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDevice4212List, i);
                        UpdateTreeList4212InterfaceDevice();
                        break;
                    }
                }
            }
            else if (pInterfaceDevice is LCPDevice)
            {
                // The LCP case changes no Tables list here; it only rebuilds the LCP device tree
                // and the panel layout tree.
                if (pInterfaceDevice != null)
                {
                    UpdateTreeListLCPInterfaceDevice();
                    UpdateTreeListLCPPanelLayout();
                }
            }
            else if (pInterfaceDevice is VirtualGPIDevice)
            {
                for (int i = 0; i < Tables.interfaceDeviceVGPIList.Count; i++)
                {
                    if (Tables.interfaceDeviceVGPIList[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceVGPIList, i);
                        UpdateTreeListVGPIInterfaceDevice();
                        break;
                    }
                }
            }
            else if (pInterfaceDevice is RCPDevice)
            {
                // RCP devices are looked up in controlPanelList through each entry's ControlPanel,
                // not in interfaceDeviceRCPList.
                for (int i = 0; i < Tables.controlPanelList.Count; i++)
                {
                    if (Tables.controlPanelList[i].ControlPanel == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.controlPanelList, i);
                        UpdateTreeListRCPInterfaceDevice();
                        break;
                    }
                }

                // Remove the rcp device from the embedded rcplayouts that use it
                foreach (RCPLayout layout in Tables.RCPLayoutList)
                {
                    // Every RCPLayout then drops the panel bound to this device, whether or not
                    // controlPanelList still held the device.
                    _PanelObject existingPanel = layout.GetRCPPanelObject((RCPDevice)pInterfaceDevice);
                    if (existingPanel != null)
                    {
                        layout.Layout.Remove(existingPanel);
                    }
                }
            }
            else if (pInterfaceDevice is ParallelEmberPlusDevice)
            {
                for (int i = 0; i < Tables.interfaceDeviceEmberPlusList.Count; i++)
                {
                    if (Tables.interfaceDeviceEmberPlusList[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceEmberPlusList, i);
                        UpdateTreeListEmberPlusInterfaceDevice();
                        break;
                    }
                }
            }
            else if (pInterfaceDevice is ParallelGrassValleyLDKDevice)
            {
                for (int i = 0; i < Tables.interfaceDeviceGrassValleyLDKList.Count; i++)
                {
                    if (Tables.interfaceDeviceGrassValleyLDKList[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceGrassValleyLDKList, i);
                        UpdateTreeListGrassValleyLDKInterfaceDevice();
                        break;
                    }
                }
            }
            else if (pInterfaceDevice is ParallelModbusRtuDevice)
            {
                for (int i = 0; i < Tables.interfaceDeviceModbusRtuList.Count; i++)
                {
                    if (Tables.interfaceDeviceModbusRtuList[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceModbusRtuList, i);
                        UpdateTreeListModbusRtuInterfaceDevice();
                        break;
                    }
                }
            }
            else if (pInterfaceDevice is ParallelModbusAsciiDevice)
            {
                for (int i = 0; i < Tables.interfaceDeviceModbusAsciiList.Count; i++)
                {
                    if (Tables.interfaceDeviceModbusAsciiList[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceModbusAsciiList, i);
                        UpdateTreeListModbusAsciiInterfaceDevice();
                        break;
                    }
                }
            }
            else if (pInterfaceDevice is ParallelSmpte2110Device)
            {
                for (int i = 0; i < Tables.interfaceDeviceSmpte2110List.Count; i++)
                {
                    if (Tables.interfaceDeviceSmpte2110List[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceSmpte2110List, i);
                        UpdateTreeListSmpte2110InterfaceDevice();
                        break;
                    }
                }
            }
            else if (pInterfaceDevice is ParallelFutureDevice)
            {
                for (int i = 0; i < Tables.interfaceDeviceFutureList.Count; i++)
                {
                    if (Tables.interfaceDeviceFutureList[i] == pInterfaceDevice)
                    {
                        Tables.RemoveAt(Tables.interfaceDeviceFutureList, i);
                        UpdateTreeListFutureInterfaceDevice();
                        break;
                    }
                }
            }
            else
            {
                return;
            }

            // Shared tail, reached by every matched device type, including LCP.
            UpdateTreeListGPIOutputUnits();

            // Renumbers ten device lists, the same calls as the size branch, so the remaining
            // devices' addresses reflect the removal.
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4212List, Tables.interfaceDevice4212List.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceVGPIList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceEmberPlusList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceGrassValleyLDKList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusRtuList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceModbusAsciiList.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceSmpte2110List.CurrentSortOrder);
            parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceFutureList, Tables.interfaceDeviceFutureList.CurrentSortOrder);

            ParallelDeviceGridView.Refresh();

            // The deleted device's name is not looked up, so every GPI input node is refreshed.
            foreach (TreeNode inputNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
            {
                UpdateTreeListGPIInputValues(inputNode);
            }
        } // end ParallelDeviceGridView_RowsRemoved
        /// <summary>
        /// Adds an input named IO to one level of a switcher or router device, unless an input with
        /// that name already exists, and then sends the new item to the units. It returns false
        /// with an error box when IO is empty or the device is unknown. It returns true otherwise,
        /// including when GetResourceInputs gives null or the name is a duplicate and nothing is
        /// added.
        /// </summary>
        private bool AddToResourceInputItem(string deviceName, string level, string IO)
        {
            if (string.IsNullOrEmpty(IO))
            {
                MessageBox.Show("Cannot add an empty IO into Resource Inputs (should not be empty)", "Cannot Add Input",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            TopologyObject resourceDeviceTP = Tables.GetSwitcherRouterEntry(deviceName);
            if (resourceDeviceTP != null)
            {
                BindingList<ResourceItemIO> inputs = Tables.GetResourceInputs(deviceName, level);

                if (inputs != null)
                {
                    // Check that resource input does not already exist
                    bool bResourceInputExists = false;
                    // Names are compared with string ==, which is ordinal and case-sensitive, so
                    // "Cam1" and "cam1" count as different inputs.
                    for (int i = 0; i < inputs.Count; i++)
                    {
                        if (inputs[i].Name == IO)
                        {
                            bResourceInputExists = true;
                            break;
                        }
                    }

                    // If resource input does not yet exist then add to table
                    if (bResourceInputExists == false)
                    {
                        // The new item starts with the configured default style A and style B,
                        // taken by index from Config, and with the first redirect type.
                        ResourceItemIO newResourceInput = new ResourceItemIO(resourceDeviceTP[level]);
                        newResourceInput.Name = IO;
                        newResourceInput.StyleA = Constants.STYLEA_TYPES[Config.StyleADefaultIdx];
                        newResourceInput.StyleB = Constants.STYLEB_TYPES[Config.StyleBDefaultIdx];
                        newResourceInput.RedirectStyle = Constants.REDIRECT_TYPES[0];
                        newResourceInput.IOType = ResourceItemType.INPUT;
                        // This will raise an event to Validate and update the IO
                        inputs.Add(newResourceInput);
                        // After the list add, the item is also keyed by its UniqueID in the
                        // level's pkInputs.
                        resourceDeviceTP[level].pkInputs[newResourceInput.UniqueID] = newResourceInput;

                        UpdateResourceItemWrapper updateWrapper = new UpdateResourceItemWrapper();
                        updateWrapper.item = newResourceInput;
                        updateWrapper.resourceDevice = resourceDeviceTP;
                        updateWrapper.level = level;
                        updateWrapper.ioType = newResourceInput.IOType;

                        // Sends a TSIUpdate that calls UpdateTSIResourceItem with the wrapper as
                        // its single argument.
                        UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIResourceItem, new object[] { updateWrapper }));
                        Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("AddToResourceInputItem"), Utils.__LINE__(12488), Utils.ErrorLogMode.FILE);
                    }
                }
            }
            else
            {
                MessageBox.Show("Could not add to Resource Input items.  Resource device " + deviceName + " could not be found!", "Add Resource Input Item",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        } // end AddToResourceInputItem
        /// <summary>
        /// The output counterpart of AddToResourceInputItem. It has the same checks, defaults and
        /// true/false results, but stores the item through Tables.Add.
        /// </summary>
        private bool AddToResourceOutputItem(string deviceName, string level, string IO)
        {
            if (string.IsNullOrEmpty(IO))
            {
                MessageBox.Show("Cannot add an empty IO into Resource Outputs (should not be empty)", "Cannot Add Output",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            TopologyObject resourceDeviceTP = Tables.GetSwitcherRouterEntry(deviceName);
            if (resourceDeviceTP != null)
            {
                BindingList<ResourceItemIO> outputs = Tables.GetResourceOutputs(deviceName, level);

                if (outputs != null)
                {
                    // Check that resource output does not already exist
                    bool bResourceOutputExists = false;
                    for (int i = 0; i < outputs.Count; i++)
                    {
                        // As for inputs, the duplicate test is an exact, case-sensitive name
                        // comparison.
                        if (outputs[i].Name == IO)
                        {
                            bResourceOutputExists = true;
                            break;
                        }
                    }

                    // If resource output does not yet exist then add to table
                    if (bResourceOutputExists == false)
                    {
                        ResourceItemIO newResourceOutput = new ResourceItemIO(resourceDeviceTP[level]);
                        newResourceOutput.Name = IO;
                        newResourceOutput.StyleA = Constants.STYLEA_TYPES[Config.StyleADefaultIdx];
                        newResourceOutput.StyleB = Constants.STYLEB_TYPES[Config.StyleBDefaultIdx];
                        newResourceOutput.RedirectStyle = Constants.REDIRECT_TYPES[0];
                        newResourceOutput.IOType = ResourceItemType.OUTPUT;
                        // This will raise an event to Validate and update the IO
                        Tables.Add(resourceDeviceTP[level]._resourceItemOutList, resourceDeviceTP[level].pkOutputs, resourceDeviceTP[level].nameOutputsHash, newResourceOutput); 

                        // By this point the output has been registered through Tables.Add, which
                        // took the output list, pkOutputs and nameOutputsHash in one call, unlike
                        // the input path's separate list add and key assignment.
                        UpdateResourceItemWrapper updateWrapper = new UpdateResourceItemWrapper();
                        updateWrapper.item = newResourceOutput;
                        updateWrapper.resourceDevice = resourceDeviceTP;
                        updateWrapper.level = level;
                        updateWrapper.ioType = newResourceOutput.IOType;

                        Utils.WriteErrorLog1("Calling UpdateTSIResourceItem: ", Utils.__FUNCTION__("AddToResourceOutputItem"), Utils.__LINE__(12560), Utils.ErrorLogMode.FILE);
                        // Queued the same way as for inputs, with the wrapper carrying the item,
                        // the device, the level and OUTPUT as its IO type.
                        UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIResourceItem, new object[] { updateWrapper }));
                        Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("AddToResourceOutputItem"), Utils.__LINE__(12567), Utils.ErrorLogMode.FILE);
                    }
                }
            }
            else
            {
                MessageBox.Show("Could not add to Resource Output items.  Resource device " + deviceName + " could not be found!", "Add Resource Output Item",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        } // end AddToResourceOutputItem

        /// <summary>
        /// Any column removal resends every interconnect, one UpdateTSIConfiguration call per entry
        /// in interconnectList; an empty list sends nothing.
        /// </summary>
        private void signalGridView_ColumnRemoved(object sender, DataGridViewColumnEventArgs e)
        {
            foreach (Interconnect interconnect in Tables.interconnectList)
            {
                UpdateTSIConfiguration(interconnect, "signalGridView_ColumnRemoved", 12589);
            }
        }

        private void signalGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Null means no deletion was recorded. Otherwise the interconnect's configuration is
            // removed, and the record is cleared so that a later RowsRemoved event does not remove
            // the same interconnect again.
            if (signalGridView.LastRowDeleted != null)
            {
                RemoveTSIConfiguration((Interconnect)signalGridView.LastRowDeleted, "signalGridView_RowsRemoved", 12597);
                signalGridView.ClearLastDeletedRow();
            }
        }

    } // end class frmTallySystem
} // end namespace
