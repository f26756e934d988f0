/*
 * Switches the form's main editing area to one table chosen by a TableType value and keeps the
 * rest of the window in step with it. For the chosen type it binds the right grid to its data list
 * and key tables, makes it the current grid, and switches to its tab when asked and when the user
 * may see it. It then runs each row's cell-change logic and, unless lean editing is on, its
 * passive validation, and selects the matching node in the area tree. Several grids are shared by
 * more than one table type, so each case first swaps in that type's data source, key tables,
 * columns and handlers. The same method manages a background poll of the interface units: it is
 * stopped whenever another table is opened and started only for the interface-unit table with unit
 * control enabled. The poll and one-off queries write each unit's state under a shared mutex and
 * post a repaint of that table to the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Media;
using System.Text;
using System.Linq;
using Renci.SshNet;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {

        /// <summary>
        /// parameter names the item behind tables that belong to one object: a control panel, GPI
        /// output unit, tally area, tally map, global table, button group, or an encoded tree-node
        /// name for resource inputs and outputs. With showTable false the grid becomes
        /// currentGridView without changing the tab or title. With showTable true but no access to
        /// the table, the tab, title and currentGridView all stay as they were, so the final
        /// page-status block describes the earlier grid.
        /// </summary>
        public void NavigateToTable(TableType t, string parameter = null, bool showTable = true)
        {
            string nodeName;
            bool modified;
            // Read on entry, before any case runs. The per-case SetModifiedSession calls pass
            // false as the restart argument, and the closing call hands this saved value back.
            bool requiresTsiRestart = Session.RequiresTSIRestart;
            RCPButtonGroup rcpGroup;

            // context is true for any non-empty parameter. Only the GLOBAL_EXPRESSIONS case reads
            // it, to choose both the title and the tree-node key.
            bool context = false;
            string text = "";
            context = !string.IsNullOrEmpty(parameter);

            // For Mono: its TabControl takes the focus whenever its page changes (Windows leaves
            // the focus where it is), so the focused control is given it back at the end.
            Control focused = ActiveControl;
            // Follows ActiveControl down through nested container controls to the innermost one.
            // For example, a user control holding a focused text box yields the text box, which is
            // the control that gets focus back at the end.
            while (focused is ContainerControl && ((ContainerControl)focused).ActiveControl != null)
                focused = ((ContainerControl)focused).ActiveControl;

            // Only the NONE type hides the title panels. Every other type, including ones whose
            // lookup finds nothing, shows them.
            if (t == TableType.NONE)
            {
                HideTitlePanels();
            }
            else
            {
                ShowTitlePanels();
            }

            // Stopping only clears the run flag, so this returns at once for every type but the
            // interface-unit table. That case decides further down whether to start the poll or
            // stop it.
            if (t != TableType.TSI_SYSTEMS)
            {
                TsiStatusPollThreadStop();
            }

            switch (t)
            {
                case TableType.NONE:
                    // NONE shows the blank tab and clears currentGridView. With no current grid,
                    // the closing block disables the more-columns button instead of showing page
                    // status.
                    resourceTableTab.SelectedIndex = frmTallySystem.BLANK_TAB;
                    currentGridView = null;
                    TitleText = "";
                    // Called with null here, while the other cases pass the tree they are about to
                    // select in.
                    UnselectAllNodesForAllTreeViews(null);
                    break;

                case TableType.TSI_SYSTEMS:

                    // The unique-ID and name key tables for interface units are given to the grid
                    // before it is shown, as every bound case does for its own grid.
                    TSIGridView.primaryKeyHashTable = uniqueIDPKTables.tsiSystems;
                    TSIGridView.nameKeyHashTable = namePKTables.tsiSystems;
                    text = "Tally System Interface Units";

                    // The network choices are cleared and rebuilt from Config.networkList on every
                    // visit. Networks added or removed since the last visit are therefore listed,
                    // and none appears twice.
                    TSINetworksColumn.Items.Clear();
                    for (int i = 0; i < Config.networkList.Count; i++)
                    {
                        SafeGridComboBoxAdd(ref TSINetworksColumn, Config.networkList[i].Name);
                    }

                    // Selects the page the grid is already on, so the rows shown are taken again
                    // from the current data.
                    TSIGridView.SelectPage(TSIGridView.CurrentPageIndex);
                    // This block appears in almost every case. With access, it sets the title,
                    // picks the tab, makes this grid current and clears its current cell so no row
                    // starts selected. Without showTable, it only makes the grid current.
                    if (showTable)
                    {
                        if (TSIGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = TSI_SYSTEMS_TAB;
                            currentGridView = TSIGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = TSIGridView;
                    }

                    // The count comes from the unit list, and the lean-editing test sits inside
                    // the loop. With lean editing on, the loop runs but validates nothing.
                    for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            TSIGridView_PassiveValidation(TSIGridView, i);
                        }
                    }

                    // With unit control enabled, the poll is started and each row also gets one
                    // immediate query on its own task. The Running column then fills without
                    // waiting for the poll's first interval.
                    if (Config.EnableTsiControl)
                    {
                        TsiStatusPollThreadStart();
                        for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                        {
                            TsiGridView_GetOperatingStatus(i);
                        }
                    }
                    else
                    {
                        // Needed because the stop near the top of the method skips this table
                        // type.
                        TsiStatusPollThreadStop();
                    }

                    // This sequence closes most cases: show the area page, clear the selection in
                    // every tree, clear this tree, then select the table's node and keep it in
                    // _currentSelectedTreeNode.
                    SelectAreaTabPage(hardwareTabPage);
                    UnselectAllNodesForAllTreeViews(hardwareTree);
                    hardwareTree.UnselectAll();
                    _currentSelectedTreeNode = hardwareTree.Nodes["TSISystemsNode"];
                    hardwareTree.SelectNode(_currentSelectedTreeNode);

                    break;

                // Builds a combined overview of all port devices. The session's modified state is
                // saved first and passed back once the aggregate list has been rebuilt and the
                // grid rebound.
                case TableType.ALL_PORTS:
                    {
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portAll;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portAll;
                        modified = Session.Modified;

                        // The aggregate list is emptied before it is refilled from the five
                        // per-type lists, so repeated visits do not pile up copies of the same
                        // ports.
                        Tables.Clear(PortDeviceList.allPortDeviceList);

                        // For Mono: as in SetupPortTable, a picked Protocol's combo is still open here.
                        if (!portDeviceGridView.EndEdit())
                            portDeviceGridView.CancelEdit();
                        // Both combo columns are cleared before refilling. AddRange and
                        // SafeGridComboBoxAdd below then add each choice once per visit.
                        PortTypeColumn.Items.Clear();
                        PortTSIColumn.Items.Clear();

                        text = "Comm Port Configuration Overview";

                        // The protocol choices are built as a new list from seven template lists
                        // in a fixed order: switchers, routers, control panels, UMDs, LCPs,
                        // parallel interfaces, then other devices. That order is the order in the
                        // combo.
                        List<DeviceTemplateInfo> combinedDeviceList = new List<DeviceTemplateInfo>();
                        int i;
                        for (i = 0; i < ResourceDeviceTemplate.RDSwitcherList.Count; i++)
                        {
                            combinedDeviceList.Add(ResourceDeviceTemplate.RDSwitcherList[i]);
                        }

                        for (i = 0; i < ResourceDeviceTemplate.RDRouterList.Count; i++)
                        {
                            combinedDeviceList.Add(ResourceDeviceTemplate.RDRouterList[i]);
                        }

                        for (i = 0; i < ResourceDeviceTemplate.RDCPanelList.Count; i++)
                        {
                            combinedDeviceList.Add(ResourceDeviceTemplate.RDCPanelList[i]);
                        }

                        for (i = 0; i < StatusDeviceTemplate.umdDeviceList.Count; i++)
                        {
                            combinedDeviceList.Add(StatusDeviceTemplate.umdDeviceList[i]);
                        }

                        for (i = 0; i < StatusDeviceTemplate.lcpDeviceTemplateList.Count; i++)
                        {
                            combinedDeviceList.Add(StatusDeviceTemplate.lcpDeviceTemplateList[i]);
                        }

                        for (i = 0; i < StatusDeviceTemplate.parallelInterfaceList.Count; i++)
                        {
                            combinedDeviceList.Add(StatusDeviceTemplate.parallelInterfaceList[i]);
                        }

                        for (i = 0; i < StatusDeviceTemplate.otherDevicesList.Count; i++)
                        {
                            combinedDeviceList.Add(StatusDeviceTemplate.otherDevicesList[i]);
                        }

                        PortProtocolColumn.DataSource = combinedDeviceList;
                        // The TSI column offers the names of the interface units as they stand
                        // now, in list order.
                        for (i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                        {
                            SafeGridComboBoxAdd(ref PortTSIColumn, TSISystemList.tsiSystemList[i].Name);
                        }

                        PortTypeColumn.Items.AddRange(PortDevice.GetPortTypeList());

                        // Rows appear in this order: switcher, router, UMD, GPI, then LCP ports.
                        AddPortDeviceToAllPortsTable(PortDeviceList.swrPortDeviceList);
                        AddPortDeviceToAllPortsTable(PortDeviceList.rtrPortDeviceList);
                        AddPortDeviceToAllPortsTable(PortDeviceList.umdPortDeviceList);
                        AddPortDeviceToAllPortsTable(PortDeviceList.gpiPortDeviceList);
                        AddPortDeviceToAllPortsTable(PortDeviceList.lcpPortDeviceList);

                        // paintTree is held false while the grid is rebound and set true once
                        // binding and tab selection are done. The other cases bracket their
                        // rebinding the same way.
                        paintTree = false;

                        // Cleared before the source is swapped, so no cell of the old rows is
                        // still current when the new list is bound.
                        portDeviceGridView.CurrentCell = null;
                        portDeviceGridView.DataSource = PortDeviceList.allPortDeviceList;
                        // In this overview the port type, protocol and parallel columns are shown,
                        // and LockPortColumns is called with true.
                        portDeviceGridView.ShowColumns(new DataGridViewColumn[] { PortTypeColumn, PortProtocolColumn, ParallelPortColumn, ParallelAddressColumn });
                        LockPortColumns(true);

                        if (showTable)
                        {
                            if (portDeviceGridView.AccessToTable)
                            {
                                TitleText = text;
                                // Uses the same tab index as the per-type port tables further
                                // down, because both use portDeviceGridView.
                                resourceTableTab.SelectedIndex = 1;
                                currentGridView = portDeviceGridView;
                                currentGridView.CurrentCell = null;
                            }
                        }
                        else
                        {
                            currentGridView = portDeviceGridView;
                        }

                        paintTree = true;
                        // Opens the second panel of the ports splitter, then fills the device
                        // configuration panel from whatever row is current after binding.
                        portsSplitContainer.Panel2Collapsed = false;

                        UpdateDeviceConfigurationPanel(portDeviceGridView.CurrentRow);

                        // Marks each visible cell of each row disabled so the overview cannot be
                        // edited in place. Hidden columns are skipped. The row count comes from
                        // the bound source read as an IList.
                        for (i = 0; i < ((IList)portDeviceGridView.DataSource).Count; i++)
                        {
                            foreach (DataGridViewColumn c in portDeviceGridView.Columns)
                            {
                                if (c.Visible)
                                {
                                    portDeviceGridView.DisableCell(portDeviceGridView[c.Index, i]);
                                }
                            }

                            if (!Config.LeanEditing)
                            {
                                portDeviceGridView_PassiveValidation(portDeviceGridView, i);
                            }
                        }

                        SelectAreaTabPage(hardwareTabPage);
                        UnselectAllNodesForAllTreeViews(hardwareTree);
                        hardwareTree.UnselectAll();
                        _currentSelectedTreeNode = hardwareTree.Nodes["PortsNode"];
                        hardwareTree.SelectNode(_currentSelectedTreeNode);
                        // Passes the modified state saved before the rebuild, with false for the
                        // restart argument.
                        SetModifiedSession(modified, false);
                        break;
                    }

                // The five per-type port tables share portDeviceGridView. Each type swaps in its
                // own key prefix and its own pair of key tables before SetupPortTable binds the
                // rows.
                case TableType.SWR_PORTS:
                case TableType.RTR_PORTS:
                case TableType.UMD_PORTS:
                case TableType.LCP_PORTS:
                case TableType.PARALLEL_INTERFACE_PORTS:
                    // Unless the override flag is set, the port configuration panel is shown in
                    // place of the MVP panel.
                    if (!overrideShowPortConfigurationPanel)
                    {
                        portConfigurationPanel.Visible = true;
                        MVPConfigurationPanel.Visible = false;
                    }

                    if (t == TableType.SWR_PORTS)
                    {
                        // Each port type gets its own key prefix string, set together with its key
                        // tables.
                        portDeviceGridView.PrefixKey = "SWR";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portSwitchers;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portSwitchers;
                    }
                    else if (t == TableType.RTR_PORTS)
                    {
                        portDeviceGridView.PrefixKey = "RTR";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portRouters;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portRouters;
                    }
                    else if (t == TableType.UMD_PORTS)
                    {
                        portDeviceGridView.PrefixKey = "UMD";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portDisplays;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portDisplays;
                    }
                    else if (t == TableType.PARALLEL_INTERFACE_PORTS)
                    {
                        portDeviceGridView.PrefixKey = "GPI";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portGPIs;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portGPIs;
                    }
                    else if (t == TableType.LCP_PORTS)
                    {
                        portDeviceGridView.PrefixKey = "LCPRT";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portLCP;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portLCP;
                    }
                    else if (t == TableType.LCP_DEVICES)
                    {

                    }
                    else if (t == TableType.LCP_PROFILE_SETUP)
                    {
                        lcpProfileSetupGridView.PrefixKey = "LCPRS";
                        lcpProfileSetupGridView.primaryKeyHashTable = uniqueIDPKTables.portLCP;
                        lcpProfileSetupGridView.nameKeyHashTable = namePKTables.portLCP;
                    }
                    else if (t == TableType.LCP_PANEL_LAYOUT)
                    {
                        MessageBox.Show("Should not happen" + Utils.__FUNCTION__("NavigateToTable") + " " + Utils.__LINE__(25515), "Software note ",
                                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else if (t == TableType.LCP_PROFILE_LAYOUT)
                    {
                        MessageBox.Show("Should not happen" + Utils.__FUNCTION__("NavigateToTable") + " " + Utils.__LINE__(25520), "Software note " + Utils.__FUNCTION__("NavigateToTable") + " " + Utils.__LINE__(25520), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }

                    // This case switches the tab and current grid but does not assign TitleText,
                    // and text stays empty here.
                    if (showTable)
                    {
                        if (portDeviceGridView.AccessToTable)
                        {
                            resourceTableTab.SelectedIndex = 1;
                            currentGridView = portDeviceGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = portDeviceGridView;
                    }

                    // SetupPortTable runs after the grid is made current. The column map is then
                    // built from the grid as SetupPortTable left it, and the row loop reads
                    // whatever source that call bound.
                    SetupPortTable(t);
                    portDeviceGridView._mappedColumn.BuildMap(portDeviceGridView);

                    // Each row's PortDevice gets the cell-change logic whether or not lean editing
                    // is on. Only passive validation depends on that setting.
                    for (int i = 0; i < ((IList)portDeviceGridView.DataSource).Count; i++)
                    {
                        PortDevice item = (PortDevice)((IList)portDeviceGridView.DataSource)[i];
                        portDeviceGridView_CellChangeLogic(item, i);
                        if (!Config.LeanEditing)
                        {
                            portDeviceGridView_PassiveValidation(portDeviceGridView, i);
                        }
                    }

                    SelectAreaTabPage(hardwareTabPage);
                    UnselectAllNodesForAllTreeViews(hardwareTree);
                    hardwareTree.UnselectAll();

                    // The parent tree node follows the port type. Any type not tested by name here
                    // falls to the final branch, which in this case group means
                    // PARALLEL_INTERFACE_PORTS.
                    if (t == TableType.SWR_PORTS)
                    {
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["swrPorts"];
                    }
                    else if (t == TableType.RTR_PORTS)
                    {
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["rtrPorts"];
                    }
                    else if (t == TableType.UMD_PORTS)
                    {
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["umdPorts"];
                    }
                    else if (t == TableType.LCP_PORTS)
                    {
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["lcpPorts"];
                    }
                    else
                    {
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["gpiPorts"];
                    }

                    // The node selected in the tree is the same node just given to the grid as its
                    // parent.
                    _currentSelectedTreeNode = portDeviceGridView.ParentTreeListNode;
                    hardwareTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Model 4211 devices use the shared ParallelDeviceGridView. Column visibility is
                // changed only when the grid has no visibility override, so a user's own column
                // choice survives.
                case TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES:

                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDevice4211;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDevice4211;
                    modified = Session.Modified;

                    if (!ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceSizeColumn });
                        ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceIPAddressColumn, ParallelDeviceGroupNameColumn, ParallelDeviceRCPSerialColumn, ParallelDeviceTXITypeColumn, ParallelDeviceTCPColumn, ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn });
                    }

                    // Tree painting and the grid's tree updates are paused, and the grid is
                    // unbound. The new size and port choices are then in place before the device
                    // rows are bound, and UpdateTree is turned back on straight after.
                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;
                    RemoveParallelDeviceGridViewDataSource();

                    // Size choices for this device type, given as strings for the combo.
                    ParallelDeviceSizeColumn.DataSource = new string[] { "8", "16", "24", "32", "40", "48", "80" };
                    ParallelDevicePortColumn.DataSource = PortDeviceList.Parallel4211Ports();
                    ParallelDeviceGridView.DataSource = Tables.interfaceDevice4211List;
                    // A key prefix is set for each device type sharing this grid.
                    ParallelDeviceGridView.PrefixKey = "4211-";
                    text = "Parallel Interface Device - 4211";
                    ParallelDeviceGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 7;
                            currentGridView = ParallelDeviceGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = ParallelDeviceGridView;
                    }

                    paintTree = true;

                    // Validates one row per device in the 4211 list. This relies on the grid rows
                    // following that list's order.
                    for (int i = 0; i < Tables.interfaceDevice4211List.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }

                    // The device tables all select a child of the parallelDevices node in the GPI
                    // tree, here the 4211 child.
                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["device4211"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);

                    // Passes the state saved before the rebinding back, with false for the restart
                    // argument.
                    SetModifiedSession(modified, false);
                    break;

                case TableType.EMBER_PLUS_DEVICES:
                    // The shared helper receives values of the same kinds that the 4211 case sets
                    // inline: key tables, size choices, port list, device list, key prefix, title
                    // and tree-node key. It also gets the list's count at the moment of the call
                    // and showTable.
                    NavigateToThirdPartyGPITable<ParallelEmberPlusDevice>(uniqueIDPKTables.interfaceDeviceEmberPlus,
                                                                                namePKTables.interfaceDeviceEmberPlus,
                                                                                new string[] { "48", "80" },
                                                                                PortDeviceList.ParallelEmberPlusPorts(),
                                                                                Tables.interfaceDeviceEmberPlusList,
                                                                                "Ember+-",
                                                                                "Parallel Interface Device - EmberPlus-Series",
                                                                                "deviceEmberPlus",
                                                                                Tables.interfaceDeviceEmberPlusList.Count,
                                                                                showTable);
                    break;

                case TableType.GRASS_VALLEY_LDK_DEVICES:
                    // Same helper for another device family with its own key tables, port list,
                    // prefix, title and node key. It offers the same two size choices as the other
                    // helper calls.
                    NavigateToThirdPartyGPITable<ParallelGrassValleyLDKDevice>(uniqueIDPKTables.interfaceDeviceGrassValleyLDK,
                                                                                namePKTables.interfaceDeviceGrassValleyLDK,
                                                                                new string[] { "48", "80" },
                                                                                PortDeviceList.ParallelGrassValleyLDKPorts(),
                                                                                Tables.interfaceDeviceGrassValleyLDKList,
                                                                                "GrassValleyLDK-",
                                                                                "Parallel Interface Device - GrassValleyLDK-Series",
                                                                                "deviceLDK",
                                                                                Tables.interfaceDeviceGrassValleyLDKList.Count,
                                                                                showTable);
                    break;

                case TableType.MODBUS_RTU_DEVICES:
                    // Modbus RTU devices get their own prefix, title and node key.
                    NavigateToThirdPartyGPITable<ParallelModbusRtuDevice>(uniqueIDPKTables.interfaceDeviceModbusRtu,
                                                                                namePKTables.interfaceDeviceModbusRtu,
                                                                                new string[] { "48", "80" },
                                                                                PortDeviceList.ParallelModbusRtuPorts(),
                                                                                Tables.interfaceDeviceModbusRtuList,
                                                                                "ModBusRtu-",
                                                                                "Parallel Interface Device - Modbus-Rtu",
                                                                                "deviceModbusRtu",
                                                                                Tables.interfaceDeviceModbusRtuList.Count,
                                                                                showTable);
                    break;

                case TableType.MODBUS_ASCII_DEVICES:
                    // Modbus ASCII devices differ from the RTU call only in the tables, ports,
                    // prefix, title and node key passed.
                    NavigateToThirdPartyGPITable<ParallelModbusAsciiDevice>(uniqueIDPKTables.interfaceDeviceModbusAscii,
                                                                                namePKTables.interfaceDeviceModbusAscii,
                                                                                new string[] { "48", "80" },
                                                                                PortDeviceList.ParallelModbusAsciiPorts(),
                                                                                Tables.interfaceDeviceModbusAsciiList,
                                                                                "ModBusAscii-",
                                                                                "Parallel Interface Device - Modbus-Ascii",
                                                                                "deviceModbusAscii",
                                                                                Tables.interfaceDeviceModbusAsciiList.Count,
                                                                                showTable);
                    break;

                case TableType.SMPTE_2110_DEVICES:
                    // SMPTE 2110 devices use the same helper and size choices as the other
                    // families above.
                    NavigateToThirdPartyGPITable<ParallelSmpte2110Device>(uniqueIDPKTables.interfaceDeviceSmpte2110,
                                                                                namePKTables.interfaceDeviceSmpte2110,
                                                                                new string[] { "48", "80" },
                                                                                PortDeviceList.ParallelSmpte2110Ports(),
                                                                                Tables.interfaceDeviceSmpte2110List,
                                                                                "Smpte2110-",
                                                                                "Parallel Interface Device - Smpte2110-Series",
                                                                                "device2110",
                                                                                Tables.interfaceDeviceSmpte2110List.Count,
                                                                                showTable);
                    break;

                case TableType.FUTURE_DEVICES:
                    // Future devices follow the same pattern, with "deviceFuture" as their node
                    // key.
                    NavigateToThirdPartyGPITable<ParallelFutureDevice>(uniqueIDPKTables.interfaceDeviceFuture,
                                                                                namePKTables.interfaceDeviceFuture,
                                                                                new string[] { "48", "80" },
                                                                                PortDeviceList.ParallelFuturePorts(),
                                                                                Tables.interfaceDeviceFutureList,
                                                                                "Future-",
                                                                                "Parallel Interface Device - Future-Series",
                                                                                "deviceFuture",
                                                                                Tables.interfaceDeviceFutureList.Count,
                                                                                showTable);
                    break;

                // TXI devices also use ParallelDeviceGridView. With the TXI TCP setting on, the
                // TCP column is shown with the active, IP and type columns. With it off, the TCP
                // column joins the hidden set. Both paths apply only when there is no visibility
                // override.
                case TableType.TXI_PARALLEL_INTERFACE_DEVICES:

                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDevice4212;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDevice4212;
                    modified = Session.Modified;

                    if (!ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        if (Config.EnableTxiTcpFlag)
                        {
                            ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceActiveColumn, ParallelDeviceIPAddressColumn, ParallelDeviceTXITypeColumn, ParallelDeviceTCPColumn });
                            ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn, ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn, ParallelDeviceGroupNameColumn });
                        }
                        else
                        {
                            ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceActiveColumn, ParallelDeviceIPAddressColumn, ParallelDeviceTXITypeColumn });
                            ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn, ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn, ParallelDeviceGroupNameColumn, ParallelDeviceTCPColumn });
                        }
                    }

                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;
                    RemoveParallelDeviceGridViewDataSource();

                    // This type offers three sizes and takes its port choices from
                    // Parallel4212Ports, matching the 4212 key tables set above.
                    ParallelDeviceSizeColumn.DataSource = new string[] { "16", "48", "80" };
                    ParallelDevicePortColumn.DataSource = PortDeviceList.Parallel4212Ports();
                    ParallelDeviceGridView.DataSource = Tables.interfaceDevice4212List;
                    ParallelDeviceGridView.PrefixKey = "TXI-";
                    text = "Parallel Interface Device - TXI-Series";
                    ParallelDeviceGridView.UpdateTree = true;
                    // Selects the same tab index as the other ParallelDeviceGridView cases.
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 7;
                            currentGridView = ParallelDeviceGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = ParallelDeviceGridView;
                    }

                    paintTree = true;

                    // The row count comes from the 4212 list bound above.
                    for (int i = 0; i < Tables.interfaceDevice4212List.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }

                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    // The node key for this type under parallelDevices is device4212.
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["device4212"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);

                    SetModifiedSession(modified, false);
                    break;


                // Remote control panels share ParallelDeviceGridView. The serial and size columns
                // are shown and the network-related ones hidden, unless the override is set.
                case TableType.RCP_DEVICES:

                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDeviceRCP;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDeviceRCP;
                    modified = Session.Modified;

                    if (!ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn });
                        ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceIPAddressColumn, ParallelDeviceTXITypeColumn, ParallelDeviceTCPColumn, ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn, ParallelDeviceGroupNameColumn });
                    }

                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;
                    RemoveParallelDeviceGridViewDataSource();
                    // Two size choices for panels. The port choices come from ControlPanelPorts
                    // instead of a parallel-port list.
                    ParallelDeviceSizeColumn.DataSource = new string[] { "20", "40" };
                    ParallelDevicePortColumn.DataSource = PortDeviceList.ControlPanelPorts();
                    ParallelDeviceGridView.DataSource = Tables.interfaceDeviceRCPList;
                    ParallelDeviceGridView.PrefixKey = "RCP-";
                    text = "Remote Control Panels";
                    ParallelDeviceGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 7;
                            currentGridView = ParallelDeviceGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = ParallelDeviceGridView;
                    }

                    paintTree = true;

                    // One validation call per panel in interfaceDeviceRCPList.
                    for (int i = 0; i < Tables.interfaceDeviceRCPList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }

                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["deviceRCP"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);

                    SetModifiedSession(modified, false);
                    break;

                // The profile setup uses its own grid, and its columns are set without checking a
                // visibility override, unlike the device cases above. The parent tree node is
                // given to the grid before binding.
                case TableType.LCP_PROFILE_SETUP:

                    text = "LCP Profiles Setup and Layout";
                    lcpProfileSetupGridView.primaryKeyHashTable = uniqueIDPKTables.profileSetupLCP;
                    lcpProfileSetupGridView.nameKeyHashTable = namePKTables.profileSetupLCP;

                    lcpProfileSetupGridView.ParentTreeListNode = layoutTree.Nodes["LcpProfilesNode"];
                    modified = Session.Modified;
                    lcpProfileSetupGridView.ShowColumns(new DataGridViewColumn[] { lcpProfileSetupNameColumn, lcpProfileSetupTypeColumn, lcpProfileSetupDefaultTallyAreaColumn, lcpProfileSetupFillerColumn });
                    lcpProfileSetupGridView.HideColumns(new DataGridViewColumn[] { lcpProfileSetupGroupNameColumn, lcpProfileSetupUniqueIDColumn });

                    paintTree = false;
                    lcpProfileSetupGridView.UpdateTree = false;

                    // The grid is unbound, made visible, given its prefix and then bound to the
                    // profile list. It is set visible again after the tab switch and at the end of
                    // the case, so it shows whichever showTable and access path was taken.
                    lcpProfileSetupGridView.DataSource = null;
                    lcpProfileSetupGridView.Visible = true;
                    lcpProfileSetupGridView.PrefixKey = "LCP_";
                    lcpProfileSetupGridView.DataSource = Tables.LCPProfileList;
                    // The profile type combo offers two fixed choices.
                    lcpProfileSetupTypeColumn.DataSource = new string[] { "Camera Delegation", "Router Control" };

                    // The default tally area is picked from the multiple-control-room tally areas,
                    // shown by their Name. DisplayMember is set before the source is bound.
                    lcpProfileSetupDefaultTallyAreaColumn.DisplayMember = "Name";
                    lcpProfileSetupDefaultTallyAreaColumn.DataSource = Tables.multiCRTallyAreaList;

                    lcpProfileSetupGridView.UpdateTree = true;

                    if (showTable)
                    {
                        if (lcpProfileSetupGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = LCP_PROFILE_SETUP_AND_LAYOUT_TAB;
                            currentGridView = lcpProfileSetupGridView;
                            currentGridView.CurrentCell = null;
                            lcpProfileSetupGridView.Visible = true;
                        }
                    }
                    else
                    {
                        currentGridView = lcpProfileSetupGridView;
                    }

                    paintTree = true;

                    // This loop counts LCPProfileList rows while it validates the profile grid, so
                    // the number of rows checked follows the profile list.
                    for (int i = 0; i < Tables.LCPProfileList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            lcpProfileSetupGridView_PassiveValidation(lcpProfileSetupGridView, i);
                        }
                    }

                    // The profile setup sits under the layout tree's LcpProfilesNode, the same
                    // node given to the grid as its parent above.
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["LcpProfilesNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);

                    SetModifiedSession(modified, false);
                    lcpProfileSetupGridView.Visible = true;
                    break;

                // LCP devices share ParallelDeviceGridView. This case shows the name, port, IP,
                // filler and group columns and hides the rest, including size, so no size choices
                // are assigned.
                case TableType.LCP_DEVICES:

                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDeviceLCP;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDeviceLCP;
                    modified = Session.Modified;

                    if (!ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceNameColumn, ParallelDevicePortColumn, ParallelDeviceIPAddressColumn, ParallelDeviceFillerColumn, ParallelDeviceGroupNameColumn });
                        ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceDeviceAddressColumn, ParallelDeviceTXITypeColumn, ParallelDeviceTCPColumn, ParallelDeviceIPPortColumn, ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn, ParallelDeviceAddressColumn });
                    }

                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;
                    RemoveParallelDeviceGridViewDataSource();

                    ParallelDevicePortColumn.DataSource = PortDeviceList.ParallelLCPPorts();
                    // Bound to the LCP device list with its own key prefix. The port choices come
                    // from ParallelLCPPorts.
                    ParallelDeviceGridView.DataSource = Tables.LCPDeviceList;
                    ParallelDeviceGridView.PrefixKey = "GPI_";
                    text = "Control Panel Device - LCP-Series";
                    ParallelDeviceGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 7;
                            currentGridView = ParallelDeviceGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = ParallelDeviceGridView;
                    }

                    paintTree = true;

                    // Validation rows follow LCPDeviceList by index.
                    for (int i = 0; i < Tables.LCPDeviceList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }

                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["deviceLCP"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);

                    SetModifiedSession(modified, false);
                    break;

                // Virtual GPI receivers show only the IP column beyond the defaults. Their port
                // choices come from VirtualGPIPorts.
                case TableType.VIRTUAL_GPI_RECEIVERS:

                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDeviceVGPI;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDeviceVGPI;
                    modified = Session.Modified;

                    if (!ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceIPAddressColumn });
                        ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn, ParallelDeviceTXITypeColumn, ParallelDeviceTCPColumn, ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn, ParallelDeviceGroupNameColumn });
                    }

                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;
                    RemoveParallelDeviceGridViewDataSource();

                    // Three size choices for this type.
                    ParallelDeviceSizeColumn.DataSource = new string[] { "20", "48", "80" };
                    ParallelDevicePortColumn.DataSource = PortDeviceList.VirtualGPIPorts();
                    ParallelDeviceGridView.DataSource = Tables.interfaceDeviceVGPIList;
                    ParallelDeviceGridView.PrefixKey = "VGPI-";
                    text = "Virtual GPI Receivers";
                    ParallelDeviceGridView.UpdateTree = true;

                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 7;
                            currentGridView = ParallelDeviceGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = ParallelDeviceGridView;
                    }

                    paintTree = true;

                    // Validation follows the virtual GPI receiver list by index.
                    for (int i = 0; i < Tables.interfaceDeviceVGPIList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }

                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["deviceVGPI"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);

                    SetModifiedSession(modified, false);
                    break;

                // The LED table of one control panel, named by parameter. GPIOutGridView is
                // unbound first, and currentRCP is set even when no panel matches. In that case
                // the grid stays unbound and the title stays empty.
                case TableType.LED_OUTPUTS:

                    paintTree = false;
                    GPIOutGridView.UpdateTree = false;
                    GPIOutGridView.DataSource = null;
                    CPanel tmpCPanel = Tables.GetControlPanel(parameter);
                    currentRCP = tmpCPanel;
                    modified = Session.Modified;
                    GPIOutGridView.SelectPage(GPIOutGridView.CurrentPageIndex);

                    if (tmpCPanel != null)
                    {
                        // The key tables come from the panel itself, not from the global key
                        // tables.
                        GPIOutGridView.primaryKeyHashTable = tmpCPanel.pkCPanelLEDHash;
                        GPIOutGridView.nameKeyHashTable = tmpCPanel.nameCPanelLEDHash;

                        // For LED rows the send-virtual column is always read-only, and it is
                        // hidden unless the visibility override is set.
                        GPIOutGridView.MakeColumnReadOnly(GPIOutSendVirtualColumn.Index);
                        if (!GPIOutGridView.ColumnVisibilityOverride)
                        {
                            GPIOutGridView.HideColumns(new DataGridViewColumn[] { GPIOutSendVirtualColumn });
                        }

                        // LED rows pick their style from the LED control expressions. The GPI
                        // output case uses the GPI control expressions instead.
                        GPIOutStyleColumn.DataSource = Tables.LEDControlExpList;
                        GPIOutGridView.DataSource = tmpCPanel.PanelLEDs;

                        text = "Control Panel LEDs - " + parameter;
                        // The same grid also serves GPI outputs, so the three headers are
                        // relabelled for LEDs on each visit.
                        GPIOutNameColumn.HeaderText = "LED Name";
                        GPIOutAddressColumn.HeaderText = "Panel LED #";
                        GPIOutSizeColumn.HeaderText = "# of LEDs";
                    }
                    GPIOutGridView.UpdateTree = true;

                    if (showTable)
                    {
                        if (GPIOutGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 3;
                            currentGridView = GPIOutGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = GPIOutGridView;
                    }

                    paintTree = true;

                    // If no panel matched, the DataSource is null and no rows are checked.
                    for (int i = 0; GPIOutGridView.DataSource != null && i < ((IList)GPIOutGridView.DataSource).Count; i++)
                    {
                        StatusIndicatorOutputs item = (StatusIndicatorOutputs)((IList)GPIOutGridView.DataSource)[i];
                        GPIOutGridView_CellChangeLogic(item, i);
                        if (!Config.LeanEditing)
                        {
                            GPIOutGridView_PassiveValidation(GPIOutGridView, i);
                        }
                    }

                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();

                    // Built from the same prefix pair as in the GPI output case, so LED panels and
                    // GPI output units share the key scheme under GPIOutNode.
                    nodeName = NodeName.Generate("Hardware", "GPIOUT", parameter);

                    _currentSelectedTreeNode = GPIInputTree.Nodes["GPIOutNode"].Nodes[nodeName];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);

                    // Passes the modified state read before the grid was rebound, with false for
                    // the restart argument.
                    SetModifiedSession(modified, false);
                    break;
                case TableType.GPI_OUTPUTS:
                    // The GPI output unit is looked up by name. When none matches, this case
                    // changes nothing at all: not the grid, current grid, title, tab nor tree.
                    GPIOutputUnit tmpGPIOut = Tables.GetGPIOutputUnit(parameter);

                    if (tmpGPIOut != null)
                    {
                        paintTree = false;
                        GPIOutGridView.UpdateTree = false;
                        GPIOutGridView.DataSource = null;
                        // Kept in currentGPIOutputUnit only when the lookup succeeds, unlike the
                        // LED case, which stores a null panel too.
                        currentGPIOutputUnit = tmpGPIOut;
                        modified = Session.Modified;
                        GPIOutGridView.SelectPage(GPIOutGridView.CurrentPageIndex);

                        GPIOutGridView.primaryKeyHashTable = tmpGPIOut.pkGPIOutputHash;
                        GPIOutGridView.nameKeyHashTable = tmpGPIOut.nameGPIOutputHash;

                        // The send-virtual column is editable only when the unit's interface has a
                        // port that is not one of the two virtual-GPI port types. It is shown then
                        // only without a visibility override. Otherwise it is made read-only and
                        // hidden whatever the override says.
                        if (tmpGPIOut.InterfaceUnit.Port != null && (tmpGPIOut.InterfaceUnit.Port.Type != PortDeviceType.VIRTUAL_GPI_SERIAL) && (tmpGPIOut.InterfaceUnit.Port.Type != PortDeviceType.VIRTUAL_GPI_TCPIP))
                        {
                            GPIOutGridView.MakeColumnNormal(GPIOutSendVirtualColumn.Index);
                            if (!GPIOutGridView.ColumnVisibilityOverride)
                            {
                                GPIOutGridView.ShowColumns(new DataGridViewColumn[] { GPIOutSendVirtualColumn });
                            }
                        }
                        else
                        {
                            GPIOutGridView.MakeColumnReadOnly(GPIOutSendVirtualColumn.Index);
                            GPIOutGridView.HideColumns(new DataGridViewColumn[] { GPIOutSendVirtualColumn });
                        }
                        GPIOutStyleColumn.DataSource = Tables.gpiControlExpList;
                        // Bound to the unit's own output list, with key tables from the same unit.
                        GPIOutGridView.DataSource = tmpGPIOut.GPIOutput;

                        text = "GPI Outputs - " + parameter;
                        GPIOutNameColumn.HeaderText = "GPI Output Name";
                        GPIOutAddressColumn.HeaderText = "Output Address";
                        GPIOutSizeColumn.HeaderText = "# of Outputs";
                        GPIOutGridView.UpdateTree = true;

                        if (showTable)
                        {
                            if (GPIOutGridView.AccessToTable)
                            {
                                TitleText = text;
                                resourceTableTab.SelectedIndex = 3;
                                currentGridView = GPIOutGridView;
                                currentGridView.CurrentCell = null;
                            }
                        }
                        else
                        {
                            currentGridView = GPIOutGridView;
                        }

                        paintTree = true;

                        // Every row gets the cell-change logic. Validation follows the
                        // lean-editing setting.
                        for (int i = 0; i < ((IList)GPIOutGridView.DataSource).Count; i++)
                        {
                            StatusIndicatorOutputs item = (StatusIndicatorOutputs)((IList)GPIOutGridView.DataSource)[i];
                            GPIOutGridView_CellChangeLogic(item, i);
                            if (!Config.LeanEditing)
                            {
                                GPIOutGridView_PassiveValidation(GPIOutGridView, i);
                            }
                        }

                        SelectAreaTabPage(GPIsTabPage);
                        UnselectAllNodesForAllTreeViews(GPIInputTree);
                        GPIInputTree.UnselectAll();

                        // The node under GPIOutNode uses the same key scheme as the LED panels.
                        nodeName = NodeName.Generate("Hardware", "GPIOUT", parameter);

                        _currentSelectedTreeNode = GPIInputTree.Nodes["GPIOutNode"].Nodes[nodeName];
                        GPIInputTree.SelectNode(_currentSelectedTreeNode);

                        SetModifiedSession(modified, false);
                    }
                    break;

                // No data source is assigned here. The loop passes each UMD device in
                // Tables.umdDeviceList to the cell-change logic with its list position as the row
                // index.
                case TableType.DISPLAYS:

                    UMDGridView.primaryKeyHashTable = uniqueIDPKTables.displayUnits;
                    UMDGridView.nameKeyHashTable = namePKTables.displayUnits;
                    text = "Display Devices (UMDs)";
                    UMDGridView.SelectPage(UMDGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (UMDGridView.AccessToTable)
                        {
                            TitleText = text;
                            // The UMD grid uses a fixed tab index of its own.
                            resourceTableTab.SelectedIndex = 2;
                            currentGridView = UMDGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = UMDGridView;
                    }

                    for (int i = 0; i < Tables.umdDeviceList.Count; i++)
                    {
                        UMDGridView_CellChangeLogic(Tables.umdDeviceList[i], i);
                        if (!Config.LeanEditing)
                        {
                            UMDGridView_PassiveValidation(UMDGridView, i);
                        }
                    }

                    // The displays page and tree are selected, with UMDNode as the node.
                    SelectAreaTabPage(displaysTabPage);
                    UnselectAllNodesForAllTreeViews(displaysTree);
                    displaysTree.UnselectAll();
                    _currentSelectedTreeNode = displaysTree.Nodes["UMDNode"];
                    displaysTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Signal paths: only key tables and the page are refreshed, since the grid's
                // source is not touched here.
                case TableType.SIGNALS:

                    signalGridView.primaryKeyHashTable = uniqueIDPKTables.interconnects;
                    signalGridView.nameKeyHashTable = namePKTables.interconnects;
                    text = "Signal Paths";
                    signalGridView.SelectPage(signalGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (signalGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 0;
                            currentGridView = signalGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = signalGridView;
                    }

                    // The signal and source grids are flagged for a pending update of their
                    // dynamic column values after they are made current.
                    signalGridView.SetPendingDynamicColumnValueUpdate(true);

                    // Only passive validation runs per signal path. There is no cell-change pass
                    // in this case.
                    for (int i = 0; i < Tables.interconnectList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            signalGridView_PassiveValidation(signalGridView, i);
                        }
                    }

                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    _currentSelectedTreeNode = sourceSignalTree.Nodes["SignalNode"];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);

                    break;

                // Source definitions follow the same pattern as signal paths, with SourcesNode in
                // the same tree.
                case TableType.SOURCES:

                    sourceGridView.primaryKeyHashTable = uniqueIDPKTables.sources;
                    sourceGridView.nameKeyHashTable = namePKTables.sources;
                    text = "Source Definitions";
                    sourceGridView.SelectPage(sourceGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (sourceGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 5;
                            currentGridView = sourceGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = sourceGridView;
                    }

                    sourceGridView.SetPendingDynamicColumnValueUpdate(true);

                    // Each source gets the cell-change logic with its list position as the row
                    // index, then validation unless lean editing is on.
                    for (int i = 0; i < Tables.sourceList.Count; i++)
                    {
                        sourceGridView_CellChangeLogic(Tables.sourceList[i], i);
                        if (!Config.LeanEditing)
                        {
                            sourceGridView_PassiveValidation(sourceGridView, i);
                        }
                    }

                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    _currentSelectedTreeNode = sourceSignalTree.Nodes["SourcesNode"];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);

                    break;

                // Input definitions bracket their tab switch with paintTree false and then true,
                // although no source is rebound here.
                case TableType.INPUT_DEFINITIONS:

                    paintTree = false;
                    inputDefnGridView.primaryKeyHashTable = uniqueIDPKTables.inputDefinitions;
                    inputDefnGridView.nameKeyHashTable = namePKTables.inputDefinitions;
                    text = "Input Definitions";

                    inputDefnGridView.SelectPage(inputDefnGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (inputDefnGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = frmTallySystem.INPUT_DEFINITION_TAB;
                            currentGridView = inputDefnGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = inputDefnGridView;
                    }

                    paintTree = true;

                    // Validation follows the input definition list by index.
                    for (int i = 0; i < Tables.inputDefinitionList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            InputDefnGridView_PassiveValidation(inputDefnGridView, i);
                        }
                    }

                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    _currentSelectedTreeNode = sourceSignalTree.Nodes["InputDefsNode"];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Destinations run the cell-change logic and then validation for each list entry,
                // like sources.
                case TableType.DESTINATIONS:

                    destGridView.primaryKeyHashTable = uniqueIDPKTables.destinations;
                    destGridView.nameKeyHashTable = namePKTables.destinations;
                    text = "Destination Definitions";
                    destGridView.SelectPage(destGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (destGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = frmTallySystem.DESTINATIONS_TAB;
                            currentGridView = destGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = destGridView;
                    }

                    for (int i = 0; i < Tables.destList.Count; i++)
                    {
                        destGridView_CellChangeLogic(Tables.destList[i], i);
                        if (!Config.LeanEditing)
                        {
                            destGridView_PassiveValidation(destGridView, i);
                        }
                    }

                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    _currentSelectedTreeNode = sourceSignalTree.Nodes["DestinationsNode"];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);

                    break;

                // The parameter is an encoded tree-node name. Its source part selects inputs or
                // outputs, and its destination part names a switcher or router, optionally with a
                // level.
                case TableType.RESOURCE_IO_ITEMS:
                case TableType.RESOURCE_INPUT_ITEMS:
                case TableType.RESOURCE_OUTPUT_ITEMS:

                    NodeName.NodeNameStruct tmpNameNode = NodeName.Read(parameter);

                    paintTree = false;
                    // Any other source skips the grid entirely, and the tree code below then
                    // treats the node as an output.
                    if ((tmpNameNode.source == "ResourceItemIn") || (tmpNameNode.source == "ResourceItemOut"))
                    {
                        string deviceName = "";
                        string level = "";
                        string restofName = "";
                        // The name is split into device, level and the remaining text, which is
                        // unused here. When it cannot be split, an error is logged and the grid is
                        // not rebound.
                        if (Utils.ReadSwitcherRouterName(tmpNameNode.destNodeName, ref deviceName, ref level, ref restofName))
                        {
                            foreach (TopologyObject d in Tables.switcherRouterDeviceList)
                            {
                                if (d.Name == deviceName)
                                {
                                    // A device with no levels is accepted for any level text.
                                    // Otherwise the level must exist. The per-level resource is
                                    // reached through the device indexer with the level string.
                                    if ((d.Levels.Count == 0) || d.Levels.HasLevel(level))
                                    {
                                        currentResourceDevice = d[level];
                                        if (tmpNameNode.source == "ResourceItemIn")
                                        {
                                            resIOSelectedInput = true;
                                            text = "Resource Input - " + deviceName;
                                            // The level is added only when non-empty. For example,
                                            // device "SW1" with level "B" gives "Resource Input -
                                            // SW1 Level B", and with an empty level just "Resource
                                            // Input - SW1".
                                            if (level != null && level != "")
                                            {
                                                text += " Level " + level;
                                            }
                                            // Inputs bind the level's input list and key tables
                                            // and show the re-entry column.
                                            resIOGridView.primaryKeyHashTable = d[level].pkInputs;
                                            resIOGridView.nameKeyHashTable = d[level].nameInputsHash;
                                            resIOGridView.DataSource = d[level]._resourceItemInList;
                                            resIOGridView.ShowColumns(new DataGridViewColumn[] { ResourceIOReentryColumn });
                                            resIOGridView.SelectPage(resIOGridView.CurrentPageIndex);
                                        }
                                        else
                                        {
                                            resIOSelectedInput = false;
                                            text = "Resource Output - " + deviceName;
                                            if (level != null && level != "")
                                            {
                                                text += " Level " + level;
                                            }
                                            // Outputs bind the level's output list and key tables
                                            // and hide the re-entry column.
                                            resIOGridView.primaryKeyHashTable = d[level].pkOutputs;
                                            resIOGridView.nameKeyHashTable = d[level].nameOutputsHash;
                                            resIOGridView.DataSource = d[level]._resourceItemOutList;
                                            resIOGridView.SelectPage(resIOGridView.CurrentPageIndex);
                                            resIOGridView.HideColumns(new DataGridViewColumn[] { ResourceIOReentryColumn });
                                        }
                                        if (showTable)
                                        {
                                            if (resIOGridView.AccessToTable)
                                            {
                                                TitleText = text;
                                                resourceTableTab.SelectedIndex = RESOURCEIO_TAB;
                                                currentGridView = resIOGridView;
                                                currentGridView.CurrentCell = null;
                                            }
                                        }
                                        else
                                        {
                                            currentGridView = resIOGridView;
                                        }

                                        // Each row's ResourceItemIO gets the cell-change logic,
                                        // with validation unless lean editing is on.
                                        for (int i = 0; i < ((IList)resIOGridView.DataSource).Count; i++)
                                        {
                                            resIOGridView_CellChangeLogic((ResourceItemIO)((IList)resIOGridView.DataSource)[i], i);
                                            if (!Config.LeanEditing)
                                            {
                                                ResourceIOGridView_PassiveValidation(resIOGridView, i);
                                            }
                                        }

                                        // This break leaves only the foreach over devices, not the
                                        // switch. Control goes on to the tree selection below,
                                        // which also runs when no device matched.
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Trace.LogError("Unable to determine switcher/router device from the name: " + tmpNameNode.destNodeName);
                        }
                    }

                    // Runs for every outcome above, including a failed parse or an unmatched
                    // device.
                    paintTree = true;
                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();

                    // The node key is rebuilt from the parsed destination name and is looked up
                    // among the top-level nodes of the source and signal tree.
                    if (tmpNameNode.source == "ResourceItemIn")
                    {
                        nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", tmpNameNode.destNodeName);
                    }
                    else
                    {
                        nodeName = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", tmpNameNode.destNodeName);
                    }

                    _currentSelectedTreeNode = sourceSignalTree.Nodes[nodeName];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);

                    break;

                // Both tally-area types share tallyAreaGridView and fall through to the same code.
                // The title is built from the parameter before the lookup, so it names the area
                // even when none is found.
                case TableType.MULTI_TALLY_AREAS:

                case TableType.LEGACY_TALLY_AREAS:
                    text = "Tally Area - " + parameter;
                    DynamicTableGridView tableGridView = tallyAreaGridView;
                    // Unbound first. If no area matches, the grid stays without a source while its
                    // tab is still shown.
                    tableGridView.DataSource = null;
                    TallyArea tmpTallyArea = null;

                    if (t == TableType.LEGACY_TALLY_AREAS)
                    {
                        tmpTallyArea = Tables.GetLegacyTallyArea(parameter);
                    }
                    else if (t == TableType.MULTI_TALLY_AREAS)
                    {
                        tmpTallyArea = Tables.GetMultiCRTallyArea(parameter);
                    }

                    if (tmpTallyArea != null)
                    {
                        currentTallyArea = tmpTallyArea;
                        tableGridView.DataSource = tmpTallyArea._entryTable;
                        tableGridView.primaryKeyHashTable = tmpTallyArea.pkTallyTypesHash;
                        tableGridView.nameKeyHashTable = tmpTallyArea.nameTallyTypesHash;

                        // Legacy areas keep a fixed set of tally types: the primary column is
                        // read-only and rows cannot be added or deleted. Multi-room areas allow
                        // all three.
                        if (t == TableType.LEGACY_TALLY_AREAS)
                        {
                            tableGridView.Columns[tableGridView.PrimaryColumnIndex].ReadOnly = true;
                            tableGridView.AllowUserToAddRows = false;
                            tableGridView.AllowUserToDeleteRows = false;
                            TallyAreaEntry pgmEntry = null;
                            TallyAreaEntry pstEntry = null;
                            // A legacy area always ends up with PGM and PST entries. A missing one
                            // is created, added to the entry table and both key tables, and the
                            // tree is refreshed after each addition. For example, an area holding
                            // only PGM gains one PST entry and one refresh.
                            if (tmpTallyArea.pkTallyTypesHash["PGM"] == null)
                            {
                                pgmEntry = new TallyAreaEntry("PGM", tmpTallyArea);
                                Tables.Add(tmpTallyArea._entryTable, tmpTallyArea.pkTallyTypesHash, tmpTallyArea.nameTallyTypesHash, pgmEntry);
                                UpdateTreeListTallyTypesForTallyArea(tmpTallyArea);
                            }

                            if (tmpTallyArea.pkTallyTypesHash["PST"] == null)
                            {
                                pstEntry = new TallyAreaEntry("PST", tmpTallyArea);
                                Tables.Add(tmpTallyArea._entryTable, tmpTallyArea.pkTallyTypesHash, tmpTallyArea.nameTallyTypesHash, pstEntry);
                                UpdateTreeListTallyTypesForTallyArea(tmpTallyArea);
                            }
                        }
                        else
                        {
                            tableGridView.Columns[tableGridView.PrimaryColumnIndex].ReadOnly = false;
                            tableGridView.AllowUserToAddRows = true;
                            tableGridView.AllowUserToDeleteRows = true;
                        }
                    }
                    tableGridView.SelectPage(tableGridView.CurrentPageIndex);
                    if (showTable)
                    {
                        if (tableGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 4;
                            currentGridView = tableGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = tableGridView;
                    }
                    // Called with the looked-up area, which is null when nothing matched.
                    UpdateTallyAreaDynamicColumns(tableGridView, tmpTallyArea);

                    // Uses the area looked up above; when no match was found no rows are checked.
                    for (int i = 0; tmpTallyArea != null && i < tmpTallyArea._entryTable.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            TallyAreaEntryGridView_PassiveValidation(tallyAreaGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    nodeName = NodeName.Generate("Layout", "TallyArea", parameter);

                    // Legacy areas sit under singleCRNode and multi-room areas under multiCRNode,
                    // both below TallyNode, using the same generated key.
                    if (t == TableType.LEGACY_TALLY_AREAS)
                    {
                        _currentSelectedTreeNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"].Nodes[nodeName];
                    }
                    else
                    {
                        _currentSelectedTreeNode = layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"].Nodes[nodeName];
                    }

                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // The list of single-room tally areas shares tallyAreasListGridView with the
                // multi-room list. Each visit resets the parent node, the tree-update callback,
                // the source and the key tables.
                case TableType.SINGLE_CR_TALLY_AREA_LIST:
                    tallyAreasListGridView.ParentTreeListNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"];
                    tallyAreasListGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListLegacyTallyAreaNames));
                    tallyAreasListGridView.DataSource = Tables.legacyTallyAreaList;
                    tallyAreasListGridView.primaryKeyHashTable = uniqueIDPKTables.legacyTallyAreas;
                    tallyAreasListGridView.nameKeyHashTable = namePKTables.legacyTallyAreas;
                    text = "Tally Areas - Single Control Room";
                    tallyAreasListGridView.SelectPage(tallyAreasListGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (tallyAreasListGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = frmTallySystem.TALLY_AREAS_TAB;
                            currentGridView = tallyAreasListGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = tallyAreasListGridView;
                    }

                    // Validation follows the legacy tally area list by index.
                    for (int i = 0; i < Tables.legacyTallyAreaList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            TallyAreasListGridView_PassiveValidation(tallyAreasListGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["singleCRNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Multi-room list: the same grid with the multi-room parent node, callback, list
                // and key tables.
                case TableType.MULTI_CR_TALLY_AREA_LIST:
                    tallyAreasListGridView.ParentTreeListNode = layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"];
                    tallyAreasListGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListMultiCRTallyAreaNames));
                    tallyAreasListGridView.DataSource = Tables.multiCRTallyAreaList;
                    tallyAreasListGridView.primaryKeyHashTable = uniqueIDPKTables.newTallyAreas;
                    tallyAreasListGridView.nameKeyHashTable = namePKTables.newTallyAreas;
                    text = "Tally Areas - Multiple Control Rooms";
                    tallyAreasListGridView.SelectPage(tallyAreasListGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (tallyAreasListGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = frmTallySystem.TALLY_AREAS_TAB;
                            currentGridView = tallyAreasListGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = tallyAreasListGridView;
                    }

                    for (int i = 0; i < Tables.multiCRTallyAreaList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            TallyAreasListGridView_PassiveValidation(tallyAreasListGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    // The node is looked up by key among the layout tree's top-level nodes.
                    _currentSelectedTreeNode = layoutTree.Nodes["multiCRNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // monitorWallGridView also serves RCP layouts, LCP panel and profile layouts, and
                // tally maps. Each visit sets the parent node, tree callback, source and key
                // tables for its own table.
                case TableType.MONITOR_WALLS:
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["MonitorWallNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListMonitorWalls));
                    monitorWallGridView.DataSource = Tables.monitorWallList;
                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.monitorWalls;
                    monitorWallGridView.nameKeyHashTable = namePKTables.monitorWalls;

                    // The two LCP layout validators are removed before the monitor-wall validator
                    // is added. Removing a handler that is not attached has no effect.
                    monitorWallGridView.CellValidating -= lcpPanelLayoutGridView_CellValidating;
                    monitorWallGridView.CellValidating -= lcpProfileLayoutGridView_CellValidating;
                    monitorWallGridView.CellValidating += monitorWallGridView_CellValidating;
                    // Editing is switched on for monitor walls. Only the LCP panel layout case
                    // passes false.
                    monitorWallGridView_AllowEdit(true);

                    text = "Monitor Walls";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }

                    // The row count comes from the monitor wall list, and the monitor-wall
                    // validation routine is used.
                    for (int i = 0; i < Tables.monitorWallList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            MonitorWallGridView_PassiveValidation(monitorWallGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["MonitorWallNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // RCP layouts reuse the monitor-wall grid, validator and validation routine with
                // their own list, keys and tree node.
                case TableType.RCP_LAYOUTS:
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["RCPNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListRCPLayouts));
                    monitorWallGridView.DataSource = Tables.RCPLayoutList;
                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.RCPLayouts;
                    monitorWallGridView.nameKeyHashTable = namePKTables.RCPLayouts;

                    monitorWallGridView.CellValidating -= lcpPanelLayoutGridView_CellValidating;
                    monitorWallGridView.CellValidating -= lcpProfileLayoutGridView_CellValidating;
                    monitorWallGridView.CellValidating += monitorWallGridView_CellValidating;
                    monitorWallGridView_AllowEdit(true);

                    text = "Remote Control Panel Layouts";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }

                    // Validation follows the RCP layout list by index.
                    for (int i = 0; i < Tables.RCPLayoutList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            MonitorWallGridView_PassiveValidation(monitorWallGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["RCPNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                case TableType.LCP_PANEL_LAYOUT:

                    // The panel layout list is updated through Tables before the grid is bound to
                    // it.
                    paintTree = false;
                    Tables.LCPPanelLayoutListUpdate();
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["LcpPanelsNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListLCPPanelLayout));
                    monitorWallGridView.DataSource = Tables.LCPPanelLayoutList;
                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.panelLayoutLCP;
                    monitorWallGridView.nameKeyHashTable = namePKTables.panelLayoutLCP;

                    // Here the monitor-wall and profile-layout validators are removed and the
                    // panel-layout validator is added.
                    monitorWallGridView.CellValidating -= monitorWallGridView_CellValidating;
                    monitorWallGridView.CellValidating -= lcpProfileLayoutGridView_CellValidating;
                    monitorWallGridView.CellValidating += lcpPanelLayoutGridView_CellValidating;
                    // Panel layouts are the one monitor-wall-grid table opened with editing
                    // switched off.
                    monitorWallGridView_AllowEdit(false);

                    text = "LCP-Series Panel Layouts";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }

                    paintTree = true;

                    // Validates with the panel-layout routine against LCPPanelLayoutList.
                    for (int i = 0; i < Tables.LCPPanelLayoutList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            LcpPanelLayoutGridView_PassiveValidation(monitorWallGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["LcpPanelsNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Profile layouts attach their own validator after removing the other two, and
                // allow editing.
                case TableType.LCP_PROFILE_LAYOUT:
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["LcpProfilesNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListLCPProfileLayout));
                    // Bound to LCPProfileLayoutList. This grid's parent node, LcpProfilesNode, is
                    // also the node used by the profile setup table.
                    monitorWallGridView.DataSource = Tables.LCPProfileLayoutList;
                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.profileLayoutLCP;
                    monitorWallGridView.nameKeyHashTable = namePKTables.profileLayoutLCP;

                    monitorWallGridView.CellValidating -= monitorWallGridView_CellValidating;
                    monitorWallGridView.CellValidating -= lcpPanelLayoutGridView_CellValidating;
                    monitorWallGridView.CellValidating += lcpProfileLayoutGridView_CellValidating;
                    monitorWallGridView_AllowEdit(true);

                    text = "LCP-Series Profile Layouts";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }

                    // Validation uses the profile-layout routine, one call per profile layout.
                    for (int i = 0; i < Tables.LCPProfileLayoutList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            LcpProfileLayoutGridView_PassiveValidation(monitorWallGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["LcpProfilesNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Tally maps reuse the monitor-wall grid, its validator and its validation
                // routine.
                case TableType.TALLY_MAPS:
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["tallyMapsNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListTallyMaps));
                    monitorWallGridView.DataSource = Tables.tallyMapList;
                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.tallyMaps;
                    monitorWallGridView.nameKeyHashTable = namePKTables.tallyMaps;

                    monitorWallGridView.CellValidating -= lcpPanelLayoutGridView_CellValidating;
                    monitorWallGridView.CellValidating -= lcpProfileLayoutGridView_CellValidating;
                    monitorWallGridView.CellValidating += monitorWallGridView_CellValidating;
                    monitorWallGridView_AllowEdit(true);

                    text = "Tally Maps";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }

                    // Validation follows the tally map list by index.
                    for (int i = 0; i < Tables.tallyMapList.Count; i++)
                    {
                        if (!Config.LeanEditing)
                        {
                            MonitorWallGridView_PassiveValidation(monitorWallGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["tallyMapsNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // The node key is built first because the grid's parent node is set from it before
                // binding. The same key selects the tree node at the end.
                case TableType.TALLY_MAP_INPUTS:
                    nodeName = NodeName.Generate("Layout", "TallyMapInputs", parameter);
                    paintTree = false;
                    tallyMapInputsGridView.UpdateTree = false;
                    tallyMapInputsGridView.ParentTreeListNode = layoutTree.Nodes["tallyMapsInputNode"].Nodes[nodeName];
                    tallyMapInputsGridView.DataSource = null;
                    // currentTallyMap is set even when the lookup returns null. In that case the
                    // grid stays unbound and the title stays empty.
                    TallyMap tmpTallyMap = Tables.GetTallyMap(parameter);
                    currentTallyMap = tmpTallyMap;

                    tallyMapInputsGridView.SelectPage(tallyMapInputsGridView.CurrentPageIndex);

                    if (tmpTallyMap != null)
                    {
                        tallyMapInputsGridView.primaryKeyHashTable = tmpTallyMap.pkTallyMapHash;
                        tallyMapInputsGridView.nameKeyHashTable = tmpTallyMap.nameTallyMapHash;
                        // The grid is bound to the list returned by GetTallyMapInputs, with the
                        // map's own key tables. This case has no validation loop.
                        tallyMapInputsGridView.DataSource = tmpTallyMap.GetTallyMapInputs();
                        text = "Tally Map Inputs - " + parameter;
                    }
                    tallyMapInputsGridView.UpdateTree = true;

                    if (showTable)
                    {
                        if (tallyMapInputsGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = frmTallySystem.TALLY_MAP_INPUTS_TAB;
                            currentGridView = tallyMapInputsGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = tallyMapInputsGridView;
                    }

                    paintTree = true;

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["tallyMapsInputNode"].Nodes[nodeName];
                    layoutTree.SelectNode(_currentSelectedTreeNode);

                    break;

                // UMD, GPI and LED expressions share deviceExpGridView. The button-name column is
                // hidden for UMD and GPI expressions and shown only for LED expressions.
                case TableType.UMD_EXPRESSIONS:

                    paintTree = false;
                    deviceExpGridView.primaryKeyHashTable = uniqueIDPKTables.umdControlExp;
                    deviceExpGridView.nameKeyHashTable = namePKTables.umdControlExp;
                    text = "UMD Control Expressions";
                    deviceExpGridView.HideColumns(new DataGridViewColumn[] { deviceExpRCPButtonNameColumn });

                    // The tree-update callback and parent node are switched to the UMD expressions
                    // before binding.
                    deviceExpGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListUMDExpressions));

                    deviceExpGridView.ParentTreeListNode = expressionTree.Nodes["umdControlNode"];
                    // Bound to the list returned by GetUnfilteredList, not to the expression list
                    // object itself.
                    deviceExpGridView.DataSource = Tables.umdControlExpList.GetUnfilteredList();
                    deviceExpGridView.SelectPage(deviceExpGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (deviceExpGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 8;
                            currentGridView = deviceExpGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = deviceExpGridView;
                    }

                    // Reads this grid directly, so a denied access that leaves currentGridView on
                    // another grid does not change which rows are checked.
                    for (int i = 0; i < ((IList)deviceExpGridView.DataSource).Count; i++)
                    {
                        DeviceExpGridView_CellChangeLogic((StatusDeviceControlExpression)((IList)deviceExpGridView.DataSource)[i], i);
                        if (!Config.LeanEditing)
                        {
                            DeviceExpGridView_PassiveValidation(deviceExpGridView, i);
                        }
                    }

                    paintTree = true;

                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();
                    _currentSelectedTreeNode = expressionTree.Nodes["umdControlNode"];
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // GPI expressions: same grid and steps as the UMD case, with the GPI keys,
                // callback and tree node.
                case TableType.GPI_EXPRESSIONS:

                    paintTree = false;
                    deviceExpGridView.primaryKeyHashTable = uniqueIDPKTables.gpiControlExp;
                    deviceExpGridView.nameKeyHashTable = namePKTables.gpiControlExp;
                    text = "GPI Control Expressions";
                    deviceExpGridView.HideColumns(new DataGridViewColumn[] { deviceExpRCPButtonNameColumn });

                    deviceExpGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListGPIExpressions));

                    deviceExpGridView.ParentTreeListNode = expressionTree.Nodes["gpiControlNode"];
                    deviceExpGridView.DataSource = Tables.gpiControlExpList.GetUnfilteredList();
                    deviceExpGridView.SelectPage(deviceExpGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (deviceExpGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 8;
                            currentGridView = deviceExpGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = deviceExpGridView;
                    }

                    // Each expression gets the cell-change logic, then validation unless lean
                    // editing is on.
                    for (int i = 0; i < ((IList)deviceExpGridView.DataSource).Count; i++)
                    {
                        DeviceExpGridView_CellChangeLogic((StatusDeviceControlExpression)((IList)deviceExpGridView.DataSource)[i], i);
                        if (!Config.LeanEditing)
                        {
                            DeviceExpGridView_PassiveValidation(deviceExpGridView, i);
                        }
                    }
                    paintTree = true;

                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();
                    _currentSelectedTreeNode = expressionTree.Nodes["gpiControlNode"];
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // LED expressions show the button-name column hidden by the other two expression
                // cases.
                case TableType.LED_EXPRESSIONS:

                    paintTree = false;
                    deviceExpGridView.primaryKeyHashTable = uniqueIDPKTables.LEDControlExp;
                    deviceExpGridView.nameKeyHashTable = namePKTables.LEDControlExp;
                    text = "RCP LED Control Expressions";
                    deviceExpGridView.ShowColumns(new DataGridViewColumn[] { deviceExpRCPButtonNameColumn });

                    deviceExpGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListLEDExpressions));

                    deviceExpGridView.ParentTreeListNode = expressionTree.Nodes["LEDControlNode"];
                    deviceExpGridView.DataSource = Tables.LEDControlExpList.GetUnfilteredList();
                    deviceExpGridView.SelectPage(deviceExpGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (deviceExpGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 8;
                            currentGridView = deviceExpGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = deviceExpGridView;
                    }

                    // The row loop reads this grid's own source, as in the other expression cases.
                    for (int i = 0; i < ((IList)deviceExpGridView.DataSource).Count; i++)
                    {
                        DeviceExpGridView_CellChangeLogic((StatusDeviceControlExpression)((IList)deviceExpGridView.DataSource)[i], i);
                        if (!Config.LeanEditing)
                        {
                            DeviceExpGridView_PassiveValidation(deviceExpGridView, i);
                        }
                    }

                    paintTree = true;

                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();
                    _currentSelectedTreeNode = expressionTree.Nodes["LEDControlNode"];
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Crosspoint expressions have a grid of their own, bound to the list returned by
                // GetUnfilteredList of the output control expressions.
                case TableType.CROSSPOINT_EXPRESSIONS:

                    paintTree = false;
                    outCtrlGridView.primaryKeyHashTable = uniqueIDPKTables.outputControlExp;
                    outCtrlGridView.nameKeyHashTable = namePKTables.outputControlExp;
                    text = "Crosspoint Control Expressions";
                    outCtrlGridView.DataSource = Tables.outputControlExpList.GetUnfilteredList();
                    outCtrlGridView.SelectPage(outCtrlGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (outCtrlGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = frmTallySystem.OUTPUT_CTRL_TAB;
                            currentGridView = outCtrlGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = outCtrlGridView;
                    }

                    // Rows are cast to ControlExpression for the cell-change logic.
                    for (int i = 0; i < ((IList)outCtrlGridView.DataSource).Count; i++)
                    {
                        OutputCtrlGridView_CellChangeLogic((ControlExpression)((IList)outCtrlGridView.DataSource)[i], i);
                        if (!Config.LeanEditing)
                        {
                            OutputCtrlExpGridView_PassiveValidation(outCtrlGridView, i);
                        }
                    }
                    paintTree = true;

                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();
                    _currentSelectedTreeNode = expressionTree.Nodes["outputControlNode"];
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // The title is the parameter when one was given and "Subroutines" otherwise.
                case TableType.GLOBAL_EXPRESSIONS:
                    paintTree = false;

                    if (context)
                    {
                        text = parameter;
                    }
                    else
                    {
                        text = "Subroutines";
                    }
                    // Looked up even for a null or empty parameter. When no table is returned, the
                    // grid keeps its previous source and key tables, and the loop below runs over
                    // that earlier source.
                    ExtendedGlobalTable tmpGlobalExpressionTable = Tables.GetExtendedGlobalTable(parameter);
                    if (tmpGlobalExpressionTable != null)
                    {
                        globExpGridView.primaryKeyHashTable = uniqueIDPKTables.globalControlExp;
                        globExpGridView.nameKeyHashTable = namePKTables.globalControlExp;
                        globExpGridView.DataSource = tmpGlobalExpressionTable.globalExpressionTableEntries.GetUnfilteredList();
                    }
                    globExpGridView.SelectPage(globExpGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (globExpGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 9;
                            currentGridView = globExpGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = globExpGridView;
                    }

                    for (int i = 0; i < ((IList)globExpGridView.DataSource).Count; i++)
                    {
                        GlobalExpGridView_CellChangeLogic((GlobalExpression)((IList)globExpGridView.DataSource)[i], i);

                        if (!Config.LeanEditing)
                        {
                            GlobalExpGridView_PassiveValidation(globExpGridView, i);
                        }
                    }
                    paintTree = true;

                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();

                    // With a parameter the node key is "globalControlNode:" plus it. For example,
                    // "Main" selects "globalControlNode:Main", and no parameter selects
                    // "globalControlNode".
                    if (context)
                    {
                        _currentSelectedTreeNode = expressionTree.Nodes["globalControlNode:" + parameter];
                    }
                    else
                    {
                        _currentSelectedTreeNode = expressionTree.Nodes["globalControlNode"];
                    }
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // The parameter is tried first as a GPI output unit and then as a control panel.
                // The device is the unit's interface or the panel's ControlPanel.
                case TableType.GPI_INPUT_DEFINITIONS:
                    paintTree = false;
                    GPIInputDefinitionGridView.UpdateTree = false;
                    GPIInputDefinitionGridView.DataSource = null;
                    ParallelInterfaceDevice parallelInterfaceDevice = null;

                    GPIOutputUnit tmpGPIOut2 = Tables.GetGPIOutputUnit(parameter);
                    if (tmpGPIOut2 != null)
                    {
                        parallelInterfaceDevice = tmpGPIOut2.InterfaceUnit;
                    }
                    else
                    {
                        CPanel tmpCPanel2 = Tables.GetControlPanel(parameter);
                        if (tmpCPanel2 != null)
                        {
                            parallelInterfaceDevice = tmpCPanel2.ControlPanel;
                        }

                        // Reached only when no output unit matched, whether or not a panel did.
                        // The live-display and colour-select columns are then hidden unless the
                        // override is set. Nothing in this case shows them again.
                        if (!GPIInputDefinitionGridView.ColumnVisibilityOverride)
                        {
                            GPIInputDefinitionGridView.HideColumns(new DataGridViewColumn[] { gpiInputLiveDispColumn, gpiInputColorSelectColumn });
                        }
                    }

                    // Stored even when neither lookup matched. The grid then stays unbound and the
                    // title stays empty.
                    currentParallelInterfaceDevice = parallelInterfaceDevice;

                    if (parallelInterfaceDevice != null)
                    {
                        // Both key tables and the row table come from the device itself.
                        GPIInputDefinitionGridView.primaryKeyHashTable = parallelInterfaceDevice.GetGPIInputDefHash();
                        GPIInputDefinitionGridView.nameKeyHashTable = parallelInterfaceDevice.GetGPIInputDefNameHash();
                        GPIInputDefinitionGridView.DataSource = parallelInterfaceDevice.GPIInputDefTable;

                        text = "GPI Input Definitions - " + parameter;
                    }
                    GPIInputDefinitionGridView.UpdateTree = true;
                    GPIInputDefinitionGridView.SelectPage(GPIInputDefinitionGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (GPIInputDefinitionGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = 19;
                            currentGridView = GPIInputDefinitionGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = GPIInputDefinitionGridView;
                    }

                    paintTree = true;

                    // The loop runs only when a device was found and bound. The count is read
                    // through IBindingList.
                    if (GPIInputDefinitionGridView.DataSource != null)
                    {
                        for (int i = 0; i < ((IBindingList)GPIInputDefinitionGridView.DataSource).Count; i++)
                        {
                            if (!Config.LeanEditing)
                            {
                                GPIInputDefnGridView_PassiveValidation(GPIInputDefinitionGridView, i);
                            }
                        }
                    }

                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();

                    // The node under GPIInNode is keyed by the parameter, whichever of the two
                    // lookups succeeded.
                    nodeName = NodeName.Generate("Hardware", "GPIInput", parameter);

                    _currentSelectedTreeNode = GPIInputTree.Nodes["GPIInNode"].Nodes[nodeName];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);

                    break;

                case TableType.RCP_MACROS:
                    paintTree = false;
                    macroEditorGridView.UpdateTree = false;
                    macroEditorGridView.DataSource = null;
                    // When no group matches, the grid stays unbound and the title empty, but the
                    // parent node, tab and tree are still set.
                    rcpGroup = Tables.GetRCPButtonGroup(parameter);

                    if (rcpGroup != null)
                    {
                        // Bound to the group's assigned macros, with key tables from the same
                        // group.
                        macroEditorGridView.primaryKeyHashTable = rcpGroup.GetAssignedMacroHash();
                        macroEditorGridView.nameKeyHashTable = rcpGroup.GetAssignedMacroNameHash();
                        macroEditorGridView.DataSource = rcpGroup.GetAssignedMacroList();

                        text = "RCP Macro Definitions - " + parameter;
                    }
                    macroEditorGridView.ParentTreeListNode = layoutTree.Nodes["RCPGroupPropNode"];
                    macroEditorGridView.UpdateTree = true;
                    macroEditorGridView.SelectPage(macroEditorGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (macroEditorGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = frmTallySystem.MACRO_EDITOR_TAB;
                            currentGridView = macroEditorGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = macroEditorGridView;
                    }

                    paintTree = true;

                    // The item read here is unused; only the validation call runs. A missing group
                    // leaves the source null and no rows are checked.
                    for (int i = 0; macroEditorGridView.DataSource != null && i < ((IBindingList)macroEditorGridView.DataSource).Count; i++)
                    {
                        RCPMacroDefinition item = (RCPMacroDefinition)((IList)macroEditorGridView.DataSource)[i];
                        if (!Config.LeanEditing)
                        {
                            RCPMacroDefnGridView_PassiveValidation(macroEditorGridView, i);
                        }
                    }

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();

                    // The tree node under RCPGroupPropNode is keyed by the group name passed in.
                    nodeName = NodeName.Generate("Layout", "RCPButtonGroupProperties", parameter);

                    _currentSelectedTreeNode = layoutTree.Nodes["RCPGroupPropNode"].Nodes[nodeName];
                    layoutTree.SelectNode(_currentSelectedTreeNode);

                    break;

                // The button-group table has no rebinding, cell-change pass or validation here:
                // only key tables, page, tab and tree node are set.
                case TableType.RCP_BUTTON_GROUPS:
                    paintTree = false;
                    RCPButtonGroupsGridView.primaryKeyHashTable = uniqueIDPKTables.RCPButtonGroups;
                    RCPButtonGroupsGridView.nameKeyHashTable = namePKTables.RCPButtonGroups;
                    text = "RCP Button Groups";
                    RCPButtonGroupsGridView.SelectPage(RCPButtonGroupsGridView.CurrentPageIndex);

                    if (showTable)
                    {
                        if (RCPButtonGroupsGridView.AccessToTable)
                        {
                            TitleText = text;
                            resourceTableTab.SelectedIndex = frmTallySystem.RCP_BUTTON_GROUPS_TAB;
                            currentGridView = RCPButtonGroupsGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = RCPButtonGroupsGridView;
                    }
                    paintTree = true;

                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["RCPGroupsNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);

                    break;

                case TableType.TALLY_MAPS_LAYOUT:
                    // The tally-map layout is handed entirely to ShowTallyMapLayout with the
                    // parameter. This case sets no grid, tab or tree node here.
                    ShowTallyMapLayout(parameter);
                    break;
            }

            // False only for the interface-unit table with unit control disabled. Every other type
            // passes true.
            bool showTsiTableControls = t != TableType.TSI_SYSTEMS || Config.EnableTsiControl;

            if (currentGridView != null)
            {
                // Page numbers are shown from one. For example, index 0 of 3 pages is shown as
                // page 1 of 3.
                ShowGridViewPageStatus(currentGridView.CurrentPageIndex + 1, currentGridView.PageCount, showTsiTableControls);
            }
            else
            {
                moreColumnsButton.Enabled = false;
            }

            // Runs for every type, including NONE. It passes the current modified flag with the
            // restart requirement read on entry, in place of the false that the per-case calls
            // pass.
            SetModifiedSession(Session.Modified, requiresTsiRestart);
            // The focus is handed back only on Mono, only when a focused control was found at
            // entry, and only when the tab control now holds the focus.
            if (Type.GetType("Mono.Runtime") != null && focused != null && resourceTableTab.Focused)
                focused.Focus();
        }

        /// <summary>
        /// Seconds between two operating-status passes over the interface units.
        /// </summary>
        private const int TSI_STATUS_POLL_INTERVAL = 5;

        /// <summary>
        /// Starts the background poll that keeps the status columns of the interface-unit table
        /// current. A poll that is still running (even one just asked to stop) simply carries on.
        /// </summary>
        private void TsiStatusPollThreadStart()
        {
            // The flag is set before the running-task check. A task still in its loop sees true
            // and keeps going, and while it has not completed no second task is started.
            TsiStatusPollThreadRun = true;
            if (TsiStatusPollTask != null && !TsiStatusPollTask.IsCompleted)
            {
                return;
            }

            // Marked long-running because the loop sleeps and queries for as long as the poll
            // lasts. The thread is recorded in TsiStatusPollThreadId and cleared when the loop
            // exits.
            TsiStatusPollTask = Task.Factory.StartNew(() =>
            {
                TsiStatusPollThreadId = Thread.CurrentThread;
                while (TsiStatusPollThreadRun)
                {
                    // The first pass waits a full interval, since the table asks each unit once
                    // as soon as it opens.
                    for (int tick = 0; tick < TSI_STATUS_POLL_INTERVAL * 10 && TsiStatusPollThreadRun; tick++)
                    {
                        Thread.Sleep(100);
                    }

                    // The pass walks a copy of the unit list taken here. Units added or removed
                    // after the copy are seen on the next pass.
                    List<TSISystem> tsiList = new List<TSISystem>(TSISystemList.tsiSystemList);
                    foreach (TSISystem tsi in tsiList)
                    {
                        // Checked before each unit, so a stop ends the pass after the query in
                        // progress. That query can take a ping plus up to a 2-second connect
                        // attempt.
                        if (!TsiStatusPollThreadRun)
                        {
                            break;
                        }
                        TsiQueryOperatingStatus(tsi);
                    }
                }
                TsiStatusPollThreadId = null;
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Asks the poll to end; it stops after the unit it is querying, without blocking the
        /// caller.
        /// </summary>
        private void TsiStatusPollThreadStop()
        {
            // Only clears the flag. The task notices it on its next tick or between units.
            TsiStatusPollThreadRun = false;
        }

        /// <summary>
        /// Queries the operating status of the unit in the given table row once, off the UI
        /// thread.
        /// </summary>
        private void TsiGridView_GetOperatingStatus(int rowIndex)
        {
            // An index outside the unit list returns without querying.
            if (rowIndex < 0 || rowIndex >= TSISystemList.tsiSystemList.Count)
            {
                return;
            }

            // The unit is fetched here, on the calling thread, so the task queries the unit that
            // held this row when it was called. Opening the table with N units starts N such
            // tasks.
            TSISystem tsi = TSISystemList.tsiSystemList[rowIndex];
            Task.Run(() => TsiQueryOperatingStatus(tsi));
        }

        /// <summary>
        /// A unit that answers a ping is Running when its configuration port accepts a connection
        /// (or the console is already connected to it) and Stopped otherwise; a unit that does not
        /// answer is Unknown. The state goes to the unit's command state machine and to the
        /// Running column: green running, red stopped, grey unknown. No query is made while a
        /// command on the unit forbids it.
        /// </summary>
        private void TsiQueryOperatingStatus(TSISystem tsi)
        {
            // Nothing is queried or changed for a null unit, a unit without an IP address, or a
            // unit whose current command state does not allow an operating-status query.
            if (tsi == null || string.IsNullOrEmpty(tsi.IPAddress)
                || !tsi.StatusQueryAllowed(tsi, TsiControlCmd.CmdPollType.OPERATING_STATUS))
            {
                return;
            }

            // Stays Unknown when the ping gets no answer.
            TSISystem.TsiState state = TSISystem.TsiState.Unknown;
            try
            {
                if (Pinger.PingHost(tsi.IPAddress))
                {
                    // An already-connected socket to the unit counts as running without opening a
                    // new connection.
                    bool running = tsi.TSISocket != null && tsi.TSISocket.IsConnected();
                    if (!running)
                    {
                        using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient())
                        {
                            // Wait returns false if the connect does not finish within 2000 ms,
                            // which counts as stopped. A connect that fails throws from Wait and
                            // is handled below. The using block disposes the client either way.
                            running = client.ConnectAsync(tsi.IPAddress, Config.TSIConnectionPort()).Wait(2000) && client.Connected;
                        }
                    }
                    // The result always includes Pingable and exactly one of Running or Stopped.
                    // For example, a unit that answers the ping but refuses the port gets Pingable
                    // | Stopped.
                    state = TSISystem.TsiState.Pingable | (running ? TSISystem.TsiState.Running : TSISystem.TsiState.Stopped);
                }
            }
            catch (Exception ex)
            {
                // A refused connection ends up here too; the unit answered a ping, so it is
                // reachable but not running.
                Trace.WriteException(ex, false, false);
                state = TSISystem.TsiState.Pingable | TSISystem.TsiState.Stopped;
            }

            // The poll task and the one-off query tasks can finish at the same time. The mutex
            // keeps each unit's transition call, state assignment and column update together, and
            // the finally block releases it on the thread that took it.
            TsiStatusPollMutex.WaitOne();
            try
            {
                // The old state is read before it is overwritten, so the state machine receives
                // the transition, for example Unknown to Pingable | Running.
                tsi.OperatingStateChange(tsi.OperatingState, state);
                tsi.OperatingState = state;
                // Running is tested first. Pingable | Running gives a green status, Pingable |
                // Stopped gives red, and Unknown gives an inactive status.
                if ((state & TSISystem.TsiState.Running) == TSISystem.TsiState.Running)
                {
                    tsi.StatusRunning = new LiveStatus(true, "green");
                }
                else if ((state & TSISystem.TsiState.Stopped) == TSISystem.TsiState.Stopped)
                {
                    tsi.StatusRunning = new LiveStatus(true, "red");
                }
                else
                {
                    tsi.StatusRunning = new LiveStatus(false);
                }
            }
            finally
            {
                TsiStatusPollMutex.ReleaseMutex();
            }

            // The repaint is posted to the UI thread without waiting. It is skipped while the form
            // has no window handle, since BeginInvoke cannot post without one.
            if (IsHandleCreated)
            {
                BeginInvoke((MethodInvoker)delegate { TSIGridView.Invalidate(); });
            }
        }
    }
}
