/*
 * Switches the main editing area to the configuration table that a TableType names, and keeps the
 * tree views in step with it. Several grids serve more than one table type. Most cases therefore
 * repoint a shared grid at the right data list and at its two lookup tables, one keyed by unique
 * ID and one by name, then refill combo columns and reset column visibility. After binding, the
 * grid's tab and title come forward only when showTable is set and the grid's AccessToTable allows
 * it. Rows then get cell-change logic and passive validation, which is skipped under
 * Config.LeanEditing. Finally the matching tree node is selected, and the page status and session
 * flags are refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem
    {
        /// <summary>
        /// Navigate to the specified entity and display the relevant grid
        /// If showTable = false, the resource table will be set to the the correct page, but not shown
        /// </summary>
        public void NavigateToTable(TableType t, string parameter, bool showTable)
        {
            // Holds the tree node key built by NodeName.Generate. Only the cases that select a
            // per-item node assign it: LED outputs, GPI outputs, resource I/O, tally areas, tally
            // map inputs, GPI input definitions and RCP macros. Every other case leaves it
            // unassigned.
            string name;
            // Snapshot of Session.Modified, taken in the cases that rebuild or rebind lists and
            // handed back through SetModifiedSession(prevModified, false) at the end of those
            // cases. It is assigned only inside those cases, so any new case that reads it must
            // assign it first or C# definite-assignment rules reject the code.
            bool prevModified;
            // Taken before any case runs. The final SetModifiedSession call can then pass the
            // entry value as its second argument, after per-case calls have passed false in that
            // position.
            bool prevRequiresTSIRestart = Session.RequiresTSIRestart;
            
            // Indicates if a parameter was given
            bool updateTree = false;

            // Title to marquee
            string title = "";

            // True only when parameter is neither null nor empty. Of all the cases, only
            // GLOBAL_EXPRESSIONS reads it, to choose between a named global table and the generic
            // Subroutines title and tree node.
            updateTree = (false == string.IsNullOrEmpty(parameter));
            
            //Hide or show Grid Title Panels and "more columns" option
            if (TableType.NONE == t)
                HideTitlePanels();
            else
                ShowTitlePanels();

            // Most cases run in the same order. They set the lookup tables and data source, fix
            // the column choices and visibility, take over the display if allowed, run the per-row
            // logic, and then sync the tree. There is no default branch, so a TableType without a
            // case changes nothing here beyond the title panels shown above and the status update
            // after the switch.
            switch(t)
            {
                case TableType.NONE:
                    // The blank tab is shown and currentGridView is cleared. After the switch,
                    // that null makes the code skip the page status and disable the more-columns
                    // button instead.
                    resourceTableTab.SelectedIndex = BLANK_TAB;
                    currentGridView = null;
                    TitleText = "";
                    UnselectAllNodesForAllTreeViews(null);
                    break;

                                        /*** SWITCHERS/ROUTERS ***/
                case TableType.TSI_SYSTEMS:
                    // The TSI grid's two lookup tables are pointed at the TSI system tables. Key
                    // and name lookups made through this grid then refer to TSI systems.
                    TSIGridView.primaryKeyHashTable = uniqueIDPKTables.tsiSystems;
                    TSIGridView.nameKeyHashTable = namePKTables.tsiSystems;
                    title = "Tally System Interface Units";
                        //First update the TSI drop down in the device specific combobox
                        TSINetworksColumn.Items.Clear();
                        // The network combo column is rebuilt on every visit from
                        // Config.networkList. It is cleared just above so names are not listed
                        // twice, and names are added in list order through SafeGridComboBoxAdd,
                        // which takes the column by reference.
                        for (int i = 0; i < Config.networkList.Count; i++)
                        {
                            SafeGridComboBoxAdd(ref TSINetworksColumn, Config.networkList[i].Name);
                        }
                        // Re-applies the grid's own current page index, so coming back to this
                        // table lands on the page it was on.
                        TSIGridView.SelectPage(TSIGridView.CurrentPageIndex);
                        // With showTable set, the grid is brought forward only if its
                        // AccessToTable allows it; otherwise nothing changes and currentGridView
                        // keeps naming whatever grid it named before. With showTable false, the
                        // grid becomes currentGridView without any tab or title change, so the
                        // page can be prepared without being shown. The same pattern repeats in
                        // the cases below.
                        if (showTable)
                        {
                            if (TSIGridView.AccessToTable)
                            {
                                TitleText = title;
                                // TSI_SYSTEMS_TAB selects the tab page that hosts the TSI grid.
                                // TitleText, set just above, uses the title chosen for this case.
                                resourceTableTab.SelectedIndex = TSI_SYSTEMS_TAB;
                                currentGridView = TSIGridView;
                                // Clearing CurrentCell leaves no cell focused in the grid that has
                                // just come forward.
                                currentGridView.CurrentCell = null;
                            }
                        }
                        else
                        {
                            // currentGridView is set even though the grid is not shown, so the
                            // page status after the switch describes this grid.
                            currentGridView = TSIGridView;
                        }
                        //Passive validate all TSI systems
                        for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                        {
                            // LeanEditing is tested inside the loop. With it set, the loop still
                            // walks the TSI system list but validates nothing. The loop index is
                            // passed as the grid row index, so list position and row position are
                            // expected to match.
                            if (false == Config.LeanEditing)
                            {
                                TSIGridView_PassiveValidation(TSIGridView, i);
                            }
                        }
                        //Also update the tree control
                        SelectAreaTabPage(hardwareTabPage);
                        // The tree sync switches to the area tab that holds the tree and clears
                        // selection through UnselectAllNodesForAllTreeViews and the tree's own
                        // UnselectAll. It then stores the target node in _currentSelectedTreeNode
                        // before selecting it, so other code can read back which node this
                        // navigation chose.
                        UnselectAllNodesForAllTreeViews(hardwareTree);
                        hardwareTree.UnselectAll();
                        _currentSelectedTreeNode = hardwareTree.Nodes["TSISystemsNode"];
                        hardwareTree.SelectNode(_currentSelectedTreeNode);
                    break;

                                        /*** ALL PORTS ***/
                case TableType.ALL_PORTS:
                    //Set up port device grid properties
                    portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portAll;
                    // The all-ports view uses the combined portAll lookup tables, because its rows
                    // come from every port category at once.
                    portDeviceGridView.nameKeyHashTable = namePKTables.portAll;
                    // Modified is recorded before the combined list is cleared and refilled. The
                    // value goes back through SetModifiedSession at the end of this case, so the
                    // rebuild alone does not decide the flag.
                    prevModified = Session.Modified;

                    //Before adding ports, clear the port device list and all combo boxes from the previous configuration
                    Tables.Clear(PortDeviceList.allPortDeviceList);
                    // The port type and TSI combo columns are emptied before refilling. Both are
                    // filled below with Add or AddRange, so without these clears their entries
                    // would pile up across visits.
                    PortTypeColumn.Items.Clear();
                    PortTSIColumn.Items.Clear();
                    
                    // Title shown in TitleText when this view comes forward.
                    title = "Comm Port Configuration Overview";

                    //First update the drop down in the device specific combobox
                        List<DeviceTemplateInfo> deviceTemplates = new List<DeviceTemplateInfo>();
                        // The protocol column lists every device template, gathered in a fixed
                        // order: switchers, routers and control panels from
                        // ResourceDeviceTemplate, then UMD, LCP, parallel interface and other
                        // devices from StatusDeviceTemplate. Each item is cast to
                        // DeviceTemplateInfo, so an item of any other type throws
                        // InvalidCastException here.
                        for (int i = 0; i < ResourceDeviceTemplate.RDSwitcherList.Count; i++)
                        {
                            deviceTemplates.Add((DeviceTemplateInfo)ResourceDeviceTemplate.RDSwitcherList[i]);
                        }
                        for (int i = 0; i < ResourceDeviceTemplate.RDRouterList.Count; i++)
                        {
                            deviceTemplates.Add((DeviceTemplateInfo)ResourceDeviceTemplate.RDRouterList[i]);
                        }
                        for (int i = 0; i < ResourceDeviceTemplate.RDCPanelList.Count; i++)
                        {
                            deviceTemplates.Add((DeviceTemplateInfo)ResourceDeviceTemplate.RDCPanelList[i]);
                        }
                        for (int i = 0; i < StatusDeviceTemplate.umdDeviceList.Count; i++)
                        {
                            deviceTemplates.Add((DeviceTemplateInfo)StatusDeviceTemplate.umdDeviceList[i]);
                        }
                        for (int i = 0; i < StatusDeviceTemplate.lcpDeviceTemplateList.Count; i++)
                        {
                            deviceTemplates.Add((DeviceTemplateInfo)StatusDeviceTemplate.lcpDeviceTemplateList[i]);
                        }
                        for (int i = 0; i < StatusDeviceTemplate.parallelInterfaceList.Count; i++)
                        {
                            deviceTemplates.Add((DeviceTemplateInfo)StatusDeviceTemplate.parallelInterfaceList[i]);
                        }
                        for (int i = 0; i < StatusDeviceTemplate.otherDevicesList.Count; i++)
                        {
                            deviceTemplates.Add((DeviceTemplateInfo)StatusDeviceTemplate.otherDevicesList[i]);
                        }
                        // The gathered list is bound as the column's DataSource rather than added
                        // item by item. A fresh list object replaces the previous visit's choices.
                        PortProtocolColumn.DataSource = deviceTemplates;                        

                        // One TSI choice per system, named as in TSISystemList and added in list
                        // order.
                        for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                        {
                            SafeGridComboBoxAdd(ref PortTSIColumn, TSISystemList.tsiSystemList[i].Name);
                        }

                        // Port type choices come from PortDevice.GetPortTypeList and are added
                        // after the Clear above.
                        PortTypeColumn.Items.AddRange(PortDevice.GetPortTypeList());

                        //Add all ports to the table
                        AddPortDeviceToAllPortsTable(PortDeviceList.swrPortDeviceList);
                        // After switcher ports come router, UMD, GPI and LCP ports, appended in
                        // that order to allPortDeviceList. That is also the row order of the
                        // combined grid.
                        AddPortDeviceToAllPortsTable(PortDeviceList.rtrPortDeviceList);
                        AddPortDeviceToAllPortsTable(PortDeviceList.umdPortDeviceList);
                        AddPortDeviceToAllPortsTable(PortDeviceList.gpiPortDeviceList);
                        AddPortDeviceToAllPortsTable(PortDeviceList.lcpPortDeviceList);

                        // paintTree is held false while the data source and columns change, and
                        // set back to true before the per-row work and the tree update. Most cases
                        // below bracket their rebinding the same way.
                        paintTree = false;
                        // CurrentCell is cleared before the data source is swapped, so no cell
                        // from the old binding is current while the new list binds.
                        portDeviceGridView.CurrentCell = null;
                        portDeviceGridView.DataSource = PortDeviceList.allPortDeviceList;

                        //Show all the relevant columns
                        portDeviceGridView.ShowColumns(new DataGridViewColumn[] {
                            PortTypeColumn,
                            PortProtocolColumn,
                            ParallelPortColumn,
                            ParallelAddressColumn});
                        // Runs after the columns are shown and before any row is disabled or
                        // validated.
                        LockPortColumns(true); //turn off port col auto updates

                        if (showTable)
                        {
                            if (portDeviceGridView.AccessToTable)
                            {
                                TitleText = title;
                                // Index 1 is the tab page hosting portDeviceGridView. The
                                // per-category port cases below select the same index.
                                resourceTableTab.SelectedIndex = 1;
                                currentGridView = portDeviceGridView;
                                currentGridView.CurrentCell = null;
                            }
                        }
                        else
                        {
                            // Without showTable the combined port grid still becomes
                            // currentGridView, so the page status and the loops below refer to it.
                            currentGridView = portDeviceGridView;
                        }
                        paintTree = true;//10/2019 paintTree was never reset to true before updating the port map
                            // Expands the second panel of portsSplitContainer and fills it from
                            // whichever row is current after binding.
                            portsSplitContainer.Panel2Collapsed = false;
                            UpdateDeviceConfigurationPanel(portDeviceGridView.CurrentRow); //10/2019 added to show relvent port config blocks

                            //Passive validate all ports
                            for (int i = 0; i < ((IList)portDeviceGridView.DataSource).Count; i++)
                            {
                                //Also disable the visible cells of the row
                                foreach (DataGridViewColumn column in portDeviceGridView.Columns)
                                {
                                    // The loop bound is the count of the bound list. For each row,
                                    // the cell of every column visible at that moment is handed to
                                    // DisableCell; hidden columns are skipped.
                                    if (column.Visible == true)
                                        portDeviceGridView.DisableCell(portDeviceGridView[column.Index, i]);
                                }

                                // Validation follows the cell disabling for the same row and is
                                // skipped under LeanEditing.
                                if (false == Config.LeanEditing)
                                {
                                    portDeviceGridView_PassiveValidation(portDeviceGridView, i);
                                }
                            }

                            //Also update the tree control
                            SelectAreaTabPage(hardwareTabPage);
                            UnselectAllNodesForAllTreeViews(hardwareTree);
                            hardwareTree.UnselectAll();
                            _currentSelectedTreeNode = hardwareTree.Nodes["PortsNode"];
                            hardwareTree.SelectNode(_currentSelectedTreeNode);
                            // Returns Modified to its value before the combined list was rebuilt.
                            // The false second argument is replaced by the entry value of
                            // RequiresTSIRestart in the call at the end of the method.
                            SetModifiedSession(prevModified, false);
                    break;
                // The five per-category port cases share one grid and one body. The category
                // decides the PrefixKey, the lookup tables and, further down, the parent tree
                // node.
                case TableType.SWR_PORTS:
                case TableType.RTR_PORTS:
                case TableType.UMD_PORTS:
                case TableType.LCP_PORTS:
                case TableType.PARALLEL_INTERFACE_PORTS:
                    // Unless overrideShowPortConfigurationPanel is set, the port configuration
                    // panel is shown in place of the MVP configuration panel.
                    if (overrideShowPortConfigurationPanel == false)
                    {
                        portConfigurationPanel.Visible = true;
                        MVPConfigurationPanel.Visible = false;
                    }
                    
                    if (TableType.SWR_PORTS == t)
                    {
                        // Each category gets its own PrefixKey (SWR, RTR, UMD, GPI or LCPRT)
                        // together with its own pair of lookup tables, so the shared grid is keyed
                        // to the category it holds.
                        portDeviceGridView.PrefixKey = "SWR";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portSwitchers;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portSwitchers;
                    }
                    else if (TableType.RTR_PORTS == t)
                    {
                        portDeviceGridView.PrefixKey = "RTR";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portRouters;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portRouters;
                    }
                    else if (TableType.UMD_PORTS == t)
                    {
                        portDeviceGridView.PrefixKey = "UMD";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portDisplays;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portDisplays;
                    }
                    else if (TableType.PARALLEL_INTERFACE_PORTS == t)
                    {
                        portDeviceGridView.PrefixKey = "GPI";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portGPIs;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portGPIs;
                    }
                    else if (TableType.LCP_PORTS == t)
                    {
                        portDeviceGridView.PrefixKey = "LCPRT";
                        portDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.portLCP;
                        portDeviceGridView.nameKeyHashTable = namePKTables.portLCP;
                    }
                    else if (TableType.LCP_DEVICES != t)
                    {
                        if (TableType.LCP_PROFILE_SETUP == t)
                        {
                            lcpProfileSetupGridView.PrefixKey = "LCPRS";
                            lcpProfileSetupGridView.primaryKeyHashTable = uniqueIDPKTables.portLCP;
                            lcpProfileSetupGridView.nameKeyHashTable = namePKTables.portLCP;
                        }
                        else if (TableType.LCP_PANEL_LAYOUT == t)
                        {
                            MessageBox.Show("Should not happen" + Utils.__FUNCTION__("NavigateToTable") + " " + Utils.__LINE__(),
                                "Software note ", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else if (TableType.LCP_PROFILE_LAYOUT == t)
                        {
                            MessageBox.Show("Should not happen" + Utils.__FUNCTION__("NavigateToTable") + " " + Utils.__LINE__(),
                                "Software note " + Utils.__FUNCTION__("NavigateToTable") + " " + Utils.__LINE__(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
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
                    // SetupPortTable(t) and BuildMap on the mapped column both run before the row
                    // loop. The loop reads the grid's DataSource as it stands after them and casts
                    // each item to PortDevice.
                    SetupPortTable(t);
                    portDeviceGridView._mappedColumn.BuildMap(portDeviceGridView);
                    for (int i = 0; i < ((IList)portDeviceGridView.DataSource).Count; i++)
                    {
                        PortDevice pd = (PortDevice)((IList)portDeviceGridView.DataSource)[i];
                        // Cell-change logic runs for every port whether or not LeanEditing is set;
                        // only the passive validation after it depends on that flag.
                        portDeviceGridView_CellChangeLogic(pd, i);
                        if (false == Config.LeanEditing)
                        {
                            portDeviceGridView_PassiveValidation(portDeviceGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(hardwareTabPage);
                    UnselectAllNodesForAllTreeViews(hardwareTree);
                    hardwareTree.UnselectAll();
                    // The parent tree node follows the category. PARALLEL_INTERFACE_PORTS falls
                    // through to the last branch and gets gpiPorts under PortsNode.
                    if (TableType.SWR_PORTS == t)
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["swrPorts"];
                    else if (TableType.RTR_PORTS == t)
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["rtrPorts"];
                    else if (TableType.UMD_PORTS == t)
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["umdPorts"];
                    else if (TableType.LCP_PORTS == t)
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["lcpPorts"];
                    else
                        portDeviceGridView.ParentTreeListNode = hardwareTree.Nodes["PortsNode"].Nodes["gpiPorts"];
                    // The category node serves both as the grid's parent tree node and as the
                    // selection, so the tree highlights the folder the grid edits.
                    _currentSelectedTreeNode = portDeviceGridView.ParentTreeListNode;
                    hardwareTree.SelectNode(_currentSelectedTreeNode);
                    break;
                // The parallel-device cases (4211, TXI, RCP, LCP devices and virtual GPI
                // receivers) all reuse ParallelDeviceGridView. They differ in lookup tables,
                // visible columns, size choices, port list, data list and PrefixKey.
                case TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES:
                    //Get the grid ready to update GPI devices
                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDevice4211;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDevice4211;
                    prevModified = Session.Modified;
                    // Columns are forced only when ColumnVisibilityOverride is false, so a user's
                    // own column choice survives. For 4211 the size column shows, and IP address,
                    // group, RCP serial, TXI type, TCP, device address and IP port hide.
                    if (false == ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceSizeColumn });
                        ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceIPAddressColumn, ParallelDeviceGroupNameColumn,
                                                              ParallelDeviceRCPSerialColumn,ParallelDeviceTXITypeColumn,ParallelDeviceTCPColumn,
                                                              ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn });
                    }
                    // paintTree and the grid's UpdateTree both stay false while the old data
                    // source is removed and the new one bound. Both are set back to true once
                    // binding is done.
                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;

                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, 
                    //probably because most grids have the same columns.  So we need to manually Remove the current datasource.
                    RemoveParallelDeviceGridViewDataSource();
                    // The size choices are strings: 8 to 48 in steps of 8, plus 80.
                    ParallelDeviceSizeColumn.DataSource = new string[] { "8", "16", "24", "32", "40", "48", "80" };
                    // The port column offers only the ports Parallel4211Ports returns. The grid
                    // itself is bound to interfaceDevice4211List right after.
                    ParallelDevicePortColumn.DataSource = PortDeviceList.Parallel4211Ports();
                    ParallelDeviceGridView.DataSource = Tables.interfaceDevice4211List;
                    // PrefixKey 4211- is set after binding and, like the lookup tables, differs
                    // for each parallel-device table.
                    ParallelDeviceGridView.PrefixKey = "4211-";
                    title = "Parallel Interface Device - 4211";
                    ParallelDeviceGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = title;
                            // Index 7 is the tab page hosting ParallelDeviceGridView, and every
                            // case that binds that grid selects it.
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
                    //Passive validate all GPI interfaces
                    for (int i = 0; i < Tables.interfaceDevice4211List.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            // The loop bound comes from interfaceDevice4211List, the same list
                            // bound as the grid's data source above.
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    // The target node sits two levels deep: parallelDevices, then device4211.
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["device4211"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);
                    // Modified returns to its value from before the rebinding, with false in the
                    // second position until the final call at the end of the method.
                    SetModifiedSession(prevModified, false);
                    break;
                case TableType.EMBER_PLUS_DEVICES:
                    // Six third-party device families go through NavigateToThirdPartyGPITable with
                    // their device class as the generic argument. The arguments are, in order:
                    // unique-ID and name lookup tables, size choices, port list, device list,
                    // PrefixKey, title, tree node key under parallelDevices, the list's current
                    // count, and showTable. Every family here offers sizes 48 and 80.
                    NavigateToThirdPartyGPITable<ParallelEmberPlusDevice>(
                        uniqueIDPKTables.interfaceDeviceEmberPlus,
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
                    // Same argument order as above. The prefix is GrassValleyLDK- and the tree
                    // node key is deviceLDK.
                    NavigateToThirdPartyGPITable<ParallelGrassValleyLDKDevice>(
                        uniqueIDPKTables.interfaceDeviceGrassValleyLDK,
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
                    // Modbus RTU devices use prefix ModBusRtu- and node key deviceModbusRtu.
                    NavigateToThirdPartyGPITable<ParallelModbusRtuDevice>(
                        uniqueIDPKTables.interfaceDeviceModbusRtu,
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
                    // Modbus ASCII devices use prefix ModBusAscii- and node key deviceModbusAscii.
                    NavigateToThirdPartyGPITable<ParallelModbusAsciiDevice>(
                        uniqueIDPKTables.interfaceDeviceModbusAscii,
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
                    // SMPTE 2110 devices use prefix Smpte2110- and node key device2110.
                    NavigateToThirdPartyGPITable<ParallelSmpte2110Device>(
                        uniqueIDPKTables.interfaceDeviceSmpte2110,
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
                    // The Future family uses prefix Future- and node key deviceFuture, with its
                    // own lookup tables and port list.
                    NavigateToThirdPartyGPITable<ParallelFutureDevice>(
                        uniqueIDPKTables.interfaceDeviceFuture,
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
                // The TXI case mirrors the 4211 case but uses the 4212 lookup tables, list, ports
                // and sizes.
                case TableType.TXI_PARALLEL_INTERFACE_DEVICES:
                    //Get the grid ready to update GPI devices
                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDevice4212;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDevice4212;
                    prevModified = Session.Modified;
                    if (false == ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        // The column set depends on EnableTxiTcpFlag. With it off, the TCP column
                        // joins the hidden set; with it on, TCP shows next to IP address and TXI
                        // type. In both branches RCP serial, size, device address, IP port and
                        // group name are hidden.
                        if (Config.EnableTxiTcpFlag == false) //5/31/2019 added for table compression
                        {
                            ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceIPAddressColumn,
                                                                  ParallelDeviceTXITypeColumn});
                            ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn,
                                                                  ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn, ParallelDeviceGroupNameColumn, ParallelDeviceTCPColumn});
                        }
                        else
                        {
                            ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceIPAddressColumn,
                                                                  ParallelDeviceTXITypeColumn, ParallelDeviceTCPColumn});
                            ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn,
                                                                  ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn, ParallelDeviceGroupNameColumn});
                        }                    
                    }
                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;

                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, 
                    //probably because many grids have the same columns.  So we need to manually Remove the current datasource.
                    RemoveParallelDeviceGridViewDataSource();
                    // TXI size choices are 16, 48 and 80, bound before the grid data.
                    ParallelDeviceSizeColumn.DataSource = new string[] { "16", "48", "80" };
                    ParallelDevicePortColumn.DataSource = PortDeviceList.Parallel4212Ports();
                    ParallelDeviceGridView.DataSource = Tables.interfaceDevice4212List;
                    // PrefixKey TXI- goes with the 4212 list bound just above.
                    ParallelDeviceGridView.PrefixKey = "TXI-";
                    title = "Parallel Interface Device - TXI-Series";
                    ParallelDeviceGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = title;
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
                    //Passive validate all GPI interfaces
                    for (int i = 0; i < Tables.interfaceDevice4212List.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["device4212"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);
                    SetModifiedSession(prevModified, false);
                    break;
                // RCP devices reuse the parallel-device grid with the RCP lookup tables.
                case TableType.RCP_DEVICES:
                    //Get the grid ready to update RCP devices
                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDeviceRCP;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDeviceRCP;
                    prevModified = Session.Modified;
                    if (false == ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        // RCP panels show serial number and size and hide the network, TXI, TCP,
                        // device address, IP port and group columns.
                        ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn });
                        ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceIPAddressColumn, ParallelDeviceTXITypeColumn,
                        ParallelDeviceTCPColumn, ParallelDeviceDeviceAddressColumn, ParallelDeviceIPPortColumn, ParallelDeviceGroupNameColumn });
                    }
                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;

                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, 
                    //probably because many grids have the same columns.  So we need to manually Remove the current datasource.
                    RemoveParallelDeviceGridViewDataSource();
                    // Panel sizes are 20 or 40. The port column below lists control panel ports
                    // instead of parallel interface ports.
                    ParallelDeviceSizeColumn.DataSource = new string[] { "20", "40" };
                    ParallelDevicePortColumn.DataSource = PortDeviceList.ControlPanelPorts();
                    ParallelDeviceGridView.DataSource = Tables.interfaceDeviceRCPList;
                    ParallelDeviceGridView.PrefixKey = "RCP-";
                    title = "Remote Control Panels";
                    ParallelDeviceGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = title;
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
                    //Passive validate all RCP GPI interfaces
                    for (int i = 0; i < Tables.interfaceDeviceRCPList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["deviceRCP"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);
                    SetModifiedSession(prevModified, false);
                    break;
                // LCP profile setup uses its own lcpProfileSetupGridView. Unlike the
                // parallel-device cases, it shows and hides columns without checking
                // ColumnVisibilityOverride, so any user override is replaced on each visit.
                case TableType.LCP_PROFILE_SETUP: //subroutine for lcp profile setup & layout
                    title = "LCP Profiles Setup and Layout";
                    lcpProfileSetupGridView.primaryKeyHashTable = uniqueIDPKTables.profileSetupLCP;
                    lcpProfileSetupGridView.nameKeyHashTable = namePKTables.profileSetupLCP;
                    // The same LcpProfilesNode is set as the grid's parent tree node here and
                    // selected in the tree at the end of this case.
                    lcpProfileSetupGridView.ParentTreeListNode = layoutTree.Nodes["LcpProfilesNode"];              
                    prevModified = Session.Modified;
                    lcpProfileSetupGridView.ShowColumns(new DataGridViewColumn[] { lcpProfileSetupNameColumn, lcpProfileSetupTypeColumn, lcpProfileSetupDefaultTallyAreaColumn, lcpProfileSetupFillerColumn });
                    lcpProfileSetupGridView.HideColumns(new DataGridViewColumn[] { lcpProfileSetupGroupNameColumn, lcpProfileSetupUniqueIDColumn});
                    paintTree = false;
                    lcpProfileSetupGridView.UpdateTree = false;

                    // The grid is unbound and made visible before the prefix and the new list are
                    // assigned, so it binds from an empty state.
                    lcpProfileSetupGridView.DataSource = null;
                    lcpProfileSetupGridView.Visible = true;

                    lcpProfileSetupGridView.PrefixKey = "LCP_"; //for auto generated name
                    lcpProfileSetupGridView.DataSource = Tables.LCPProfileList;

                    // Profile type offers two fixed string choices. The default tally area column
                    // lists the multi control room tally areas.
                    lcpProfileSetupTypeColumn.DataSource = new string[] { "Camera Delegation", "Router Control" };
                    // DisplayMember is set before DataSource, so each tally area shows by its Name
                    // property as soon as the column binds.
                    lcpProfileSetupDefaultTallyAreaColumn.DisplayMember = "Name";
                    lcpProfileSetupDefaultTallyAreaColumn.DataSource = Tables.multiCRTallyAreaList;

                    lcpProfileSetupGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (lcpProfileSetupGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = LCP_PROFILE_SETUP_AND_LAYOUT_TAB;
                            currentGridView = lcpProfileSetupGridView;
                            currentGridView.CurrentCell = null;
                            // Visible is set again here, after the tab switch.
                            lcpProfileSetupGridView.Visible = true;
                        }
                    }
                    else
                    {
                        currentGridView = lcpProfileSetupGridView;
                    }
                    paintTree = true;
                    //Passive validate all GPI interfaces
                    for (int i = 0; i < Tables.LCPProfileList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            lcpProfileSetupGridView_PassiveValidation(lcpProfileSetupGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["LcpProfilesNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    SetModifiedSession(prevModified, false);

                    // Visible is set once more at the very end of the case, so the grid ends
                    // visible whichever showTable branch ran.
                    lcpProfileSetupGridView.Visible = true;
                    break;
                // LCP devices reuse the parallel-device grid with the LCP device lookup tables.
                case TableType.LCP_DEVICES:
                    //Get the grid ready to update LCP devices
                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDeviceLCP;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDeviceLCP;
                    prevModified = Session.Modified;
                    if (false == ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        // Name, port, IP address, filler and group name columns show, while size
                        // and address columns hide. No size choices are bound for LCP devices.
                        ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceNameColumn, ParallelDevicePortColumn, ParallelDeviceIPAddressColumn, ParallelDeviceFillerColumn, ParallelDeviceGroupNameColumn });
                        ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceDeviceAddressColumn, ParallelDeviceTXITypeColumn, ParallelDeviceTCPColumn, ParallelDeviceIPPortColumn, ParallelDeviceRCPSerialColumn, ParallelDeviceSizeColumn, ParallelDeviceAddressColumn });
                    }
                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;

                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, 
                    //probably because many grids have the same columns.  So we need to manually Remove the current datasource.
                    RemoveParallelDeviceGridViewDataSource();
                    ParallelDevicePortColumn.DataSource = PortDeviceList.ParallelLCPPorts();
                    ParallelDeviceGridView.DataSource = Tables.LCPDeviceList;
                    // PrefixKey GPI_ is used for the LCP device list bound just above.
                    ParallelDeviceGridView.PrefixKey = "GPI_";
                    title = "Control Panel Device - LCP-Series";
                    ParallelDeviceGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = title;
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
                    //Passive validate all GPI interfaces
                    for (int i = 0; i < Tables.LCPDeviceList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["deviceLCP"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);
                    SetModifiedSession(prevModified, false);
                    break;
                // Virtual GPI receivers reuse the parallel-device grid with their own lookup
                // tables and list.
                case TableType.VIRTUAL_GPI_RECEIVERS:
                    //Get the grid ready to update Virtual GPI devices
                    ParallelDeviceGridView.primaryKeyHashTable = uniqueIDPKTables.interfaceDeviceVGPI;
                    ParallelDeviceGridView.nameKeyHashTable = namePKTables.interfaceDeviceVGPI;
                    prevModified = Session.Modified;
                    if (false == ParallelDeviceGridView.ColumnVisibilityOverride)
                    {
                        // Only the IP address column is forced visible. Serial, size, TXI type,
                        // TCP, device address, IP port and group name hide.
                        ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] { ParallelDeviceIPAddressColumn });
                        ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] { ParallelDeviceRCPSerialColumn,ParallelDeviceSizeColumn,
                            ParallelDeviceTXITypeColumn,ParallelDeviceTCPColumn,ParallelDeviceDeviceAddressColumn,
                            ParallelDeviceIPPortColumn, ParallelDeviceGroupNameColumn});
                    }
                    paintTree = false;
                    ParallelDeviceGridView.UpdateTree = false;

                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, 
                    //probably because many grids have the same columns.  So we need to manually Remove the current datasource.
                    RemoveParallelDeviceGridViewDataSource();
                    // Size choices are 20, 48 and 80, and the port column offers the ports from
                    // VirtualGPIPorts.
                    ParallelDeviceSizeColumn.DataSource = new string[] { "20", "48", "80" };
                    ParallelDevicePortColumn.DataSource = PortDeviceList.VirtualGPIPorts();
                    ParallelDeviceGridView.DataSource = Tables.interfaceDeviceVGPIList;
                    ParallelDeviceGridView.PrefixKey = "VGPI-";
                    title = "Virtual GPI Receivers";
                    ParallelDeviceGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (ParallelDeviceGridView.AccessToTable)
                        {
                            TitleText = title;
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
                    //Passive validate all Virtual GPI interfaces
                    for (int i = 0; i < Tables.interfaceDeviceVGPIList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes["deviceVGPI"];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);
                    SetModifiedSession(prevModified, false);
                    break;
                                        /*** GPI OUTPUTS ***/
                case TableType.LED_OUTPUTS:
                    // Panel LEDs and GPI outputs share GPIOutGridView. This case sets the column
                    // headers for LEDs and the GPI output case sets them for outputs, so the
                    // headers always match the last table shown.
                    paintTree = false;
                    GPIOutGridView.UpdateTree = false;

                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, 
                    //probably because most grids have the same columns.  So we need to manually Remove the current datasource.
                    GPIOutGridView.DataSource = null;

                    // parameter names the control panel. currentRCP takes the lookup result even
                    // when it is null; in that case the grid stays unbound and the title stays
                    // empty.
                    CPanel LEDCpanel = Tables.GetControlPanel(parameter);
                    currentRCP = LEDCpanel;
                    prevModified = Session.Modified;
                    GPIOutGridView.SelectPage(GPIOutGridView.CurrentPageIndex);  //2011-01-24 - select appropriate GridView tab page
                    if (LEDCpanel != null)
                    {
                        // Each control panel owns the lookup tables for its LEDs, so the grid's
                        // keys are swapped per panel.
                        GPIOutGridView.primaryKeyHashTable = LEDCpanel.pkCPanelLEDHash;
                        GPIOutGridView.nameKeyHashTable = LEDCpanel.nameCPanelLEDHash; //4.00
                        // For LEDs the send-virtual column is made read-only, and it is also
                        // hidden unless the user has overridden column visibility.
                        GPIOutGridView.MakeColumnReadOnly(GPIOutSendVirtualColumn.Index);
                        if (false == GPIOutGridView.ColumnVisibilityOverride)
                        {
                            GPIOutGridView.HideColumns(new DataGridViewColumn[] { GPIOutSendVirtualColumn });
                        }
                        // LED rows choose their style from the LED control expressions.
                        GPIOutStyleColumn.DataSource = Tables.LEDControlExpList;
                        GPIOutGridView.DataSource = LEDCpanel.PanelLEDs;
                        title = "Control Panel LEDs - " + parameter;
                        // Header texts are rewritten for LEDs. The GPI output case sets its own
                        // texts for the same three columns.
                        GPIOutNameColumn.HeaderText = "LED Name";
                        GPIOutAddressColumn.HeaderText = "Panel LED #";
                        GPIOutSizeColumn.HeaderText = "# of LEDs";
                    }
                    GPIOutGridView.UpdateTree = true;
                    if (showTable)
                    {
                        if (GPIOutGridView.AccessToTable)
                        {
                            TitleText = title;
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
                        //Passive validate all LED digital outputs
                        for (int i = 0; GPIOutGridView.DataSource != null && i < ((IBindingList)GPIOutGridView.DataSource).Count; i++)
                        {
                            // The loop condition checks DataSource for null on every pass, so an
                            // unknown panel gives zero iterations. Each row is cast to
                            // StatusIndicatorOutputs, the same row type the GPI output case uses.
                            StatusIndicatorOutputs ledo = (StatusIndicatorOutputs)((IList)GPIOutGridView.DataSource)[i];
                            GPIOutGridView_CellChangeLogic(ledo, i);
                            if (false == Config.LeanEditing)
                            {
                                GPIOutGridView_PassiveValidation(GPIOutGridView, i);
                            }
                        }
                        //Also update the tree control
                        SelectAreaTabPage(GPIsTabPage);
                        UnselectAllNodesForAllTreeViews(GPIInputTree);
                        GPIInputTree.UnselectAll();
                        // The node key is built from the Hardware area, the GPIOUT kind and the
                        // panel name, and is looked up under GPIOutNode.
                        name = NodeName.Generate("Hardware", "GPIOUT", parameter);
                        _currentSelectedTreeNode = GPIInputTree.Nodes["GPIOutNode"].Nodes[name];
                        GPIInputTree.SelectNode(_currentSelectedTreeNode);
                        SetModifiedSession(prevModified, false);
                    break;
                case TableType.GPI_OUTPUTS:
                    // parameter is an output unit name. The whole case, tree update included, is
                    // skipped when no unit has that name, leaving the previous grid and tree
                    // selection in place.
                    GPIOutputUnit targetGPIOutputUnit = Tables.GetGPIOutputUnit(parameter);//09/2019 switched based on name now
                    if (targetGPIOutputUnit != null)//2010-02-19
                    {
                        //Get the grid ready to update GPI outputs
                        paintTree = false;
                        GPIOutGridView.UpdateTree = false;

                        //switching directly from one grid to another doesn't seem to call RowsRemoved method, so we need to do this
                        GPIOutGridView.DataSource = null;

                        //Set these grid properties to specific to the device
                        currentGPIOutputUnit = targetGPIOutputUnit;
                        prevModified = Session.Modified;
                        GPIOutGridView.SelectPage(GPIOutGridView.CurrentPageIndex);//2011-01-24 - select appropriate GridView tab page
                        GPIOutGridView.primaryKeyHashTable = targetGPIOutputUnit.pkGPIOutputHash;
                        GPIOutGridView.nameKeyHashTable = targetGPIOutputUnit.nameGPIOutputHash; //4.00
                        // The send-virtual column becomes editable, and visible unless overridden,
                        // only when the unit's interface has a port whose type is neither virtual
                        // GPI serial nor virtual GPI TCP/IP. A null port also takes the read-only
                        // branch.
                        if ((targetGPIOutputUnit.InterfaceUnit.Port != null) &&
                        ((targetGPIOutputUnit.InterfaceUnit.Port.Type != PortDeviceType.VIRTUAL_GPI_SERIAL) &&
                        (targetGPIOutputUnit.InterfaceUnit.Port.Type != PortDeviceType.VIRTUAL_GPI_TCPIP)))
                        {
                            GPIOutGridView.MakeColumnNormal(GPIOutSendVirtualColumn.Index);
                            if (false == GPIOutGridView.ColumnVisibilityOverride)
                            {
                                GPIOutGridView.ShowColumns(new DataGridViewColumn[] { GPIOutSendVirtualColumn });
                            }
                        }
                        else
                        {
                            // In this branch the column is hidden without checking
                            // ColumnVisibilityOverride, unlike the editable branch above.
                            GPIOutGridView.MakeColumnReadOnly(GPIOutSendVirtualColumn.Index);
                            GPIOutGridView.HideColumns(new DataGridViewColumn[] { GPIOutSendVirtualColumn });
                        }
                        // GPI output rows choose their style from the GPI control expressions,
                        // unlike LEDs, which use the LED list.
                        GPIOutStyleColumn.DataSource = Tables.gpiControlExpList;
                        GPIOutGridView.DataSource = targetGPIOutputUnit.GPIOutput;
                        title = "GPI Outputs - " + parameter;
                        // Header texts are set back for GPI outputs after any LED visit relabelled
                        // them.
                        GPIOutNameColumn.HeaderText = "GPI Output Name";
                        GPIOutAddressColumn.HeaderText = "Output Address";
                        GPIOutSizeColumn.HeaderText = "# of Outputs";

                        GPIOutGridView.UpdateTree = true;
                        if (showTable)
                        {
                            if (GPIOutGridView.AccessToTable)
                            {
                                TitleText = title;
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
                            //Passive validate all GPI digital outputs
                            for (int i = 0; i < ((IBindingList)GPIOutGridView.DataSource).Count; i++)
                            {
                                // Rows are read back from the grid's data source and cast to
                                // StatusIndicatorOutputs. Cell-change logic runs on each, and
                                // validation only without LeanEditing.
                                StatusIndicatorOutputs gpio = (StatusIndicatorOutputs)((IList)GPIOutGridView.DataSource)[i];
                                GPIOutGridView_CellChangeLogic(gpio, i);
                                if (false == Config.LeanEditing)
                                {
                                    GPIOutGridView_PassiveValidation(GPIOutGridView, i);
                                }
                            }
                            //Also update the tree control
                            SelectAreaTabPage(GPIsTabPage);
                            UnselectAllNodesForAllTreeViews(GPIInputTree);
                            GPIInputTree.UnselectAll();
                            name = NodeName.Generate("Hardware", "GPIOUT", parameter);
                            _currentSelectedTreeNode = GPIInputTree.Nodes["GPIOutNode"].Nodes[name];
                            GPIInputTree.SelectNode(_currentSelectedTreeNode);
                            SetModifiedSession(prevModified, false);
                    }
                    break;
                                        /*** INPUT MANAGEMENT ***/
                case TableType.DISPLAYS:
                    //Get the grid ready to update UMD settings

                    //Set these grid properties to specific to the device
                    UMDGridView.primaryKeyHashTable = uniqueIDPKTables.displayUnits;
                    // UMD devices use the displayUnits lookup tables on UMDGridView. This case
                    // does not rebind the grid's data source.
                    UMDGridView.nameKeyHashTable = namePKTables.displayUnits;

                    title = "Display Devices (UMDs)";
                    // Page selection is re-applied before the grid is brought forward on tab index
                    // 2.
                    UMDGridView.SelectPage(UMDGridView.CurrentPageIndex);//2011-01-24 - select appropriate GridView tab page
                    if (showTable)
                    {
                        if (UMDGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 2;
                            currentGridView = UMDGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = UMDGridView;
                    }
                    // The loop bound comes from Tables.umdDeviceList. Cell-change logic runs on
                    // every device even under LeanEditing.
                    for (int i = 0; i < Tables.umdDeviceList.Count; i++)
                    {
                        UMDGridView_CellChangeLogic(Tables.umdDeviceList[i], i);
                        if (false == Config.LeanEditing)
                        {
                            UMDGridView_PassiveValidation(UMDGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(displaysTabPage);
                    UnselectAllNodesForAllTreeViews(displaysTree);
                    displaysTree.UnselectAll();
                    _currentSelectedTreeNode = displaysTree.Nodes["UMDNode"];
                    displaysTree.SelectNode(_currentSelectedTreeNode);
                    break;
                case TableType.SIGNALS:
                    //Get the grid ready to update signal settings

                    //Set these grid properties to specific to the device
                    signalGridView.primaryKeyHashTable = uniqueIDPKTables.interconnects;
                    // Signal paths use the interconnect lookup tables on signalGridView.
                    signalGridView.nameKeyHashTable = namePKTables.interconnects; //4.00

                    title = "Signal Paths";
                    signalGridView.SelectPage(signalGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (signalGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 0;
                            currentGridView = signalGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = signalGridView;
                    }
                    // A pending dynamic-column value update is flagged after the grid takes over
                    // and before its rows are validated.
                    signalGridView.SetPendingDynamicColumnValueUpdate(true);               
                    for (int i = 0; i < Tables.interconnectList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            signalGridView_PassiveValidation(signalGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    _currentSelectedTreeNode = sourceSignalTree.Nodes["SignalNode"];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);
                    break;

                case TableType.SOURCES:
                    //Get the grid ready to update source settings

                    //Set these grid properties to specific to the device
                    sourceGridView.primaryKeyHashTable = uniqueIDPKTables.sources;
                    // Source definitions use the sources lookup tables. Cell-change logic below
                    // runs per source before validation.
                    sourceGridView.nameKeyHashTable = namePKTables.sources;//4.00

                    title = "Source Definitions";
                    sourceGridView.SelectPage(sourceGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (sourceGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 5;
                            currentGridView = sourceGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = sourceGridView;
                    }
                    // As for signals, the dynamic-column update is flagged before the rows are
                    // visited.
                    sourceGridView.SetPendingDynamicColumnValueUpdate(true);
                   
                    for (int i = 0; i < Tables.sourceList.Count; i++)
                    {
                        sourceGridView_CellChangeLogic(Tables.sourceList[i], i);
                        if (false == Config.LeanEditing)
                        {
                            sourceGridView_PassiveValidation(sourceGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    _currentSelectedTreeNode = sourceSignalTree.Nodes["SourcesNode"];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Input definitions clear paintTree around the grid setup and set it back before
                // validation.
                case TableType.INPUT_DEFINITIONS:
                    //Get the grid ready to update input settings
                    paintTree = false;

                    //Set these grid properties to specific to the device
                    inputDefnGridView.primaryKeyHashTable = uniqueIDPKTables.inputDefinitions;
                    inputDefnGridView.nameKeyHashTable = namePKTables.inputDefinitions;//4.00

                    title = "Input Definitions";
                    inputDefnGridView.SelectPage(inputDefnGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (inputDefnGridView.AccessToTable)
                        {
                            TitleText = title;
                            // INPUT_DEFINITION_TAB hosts inputDefnGridView. The case selects
                            // InputDefsNode under sourceSignalTree at the end.
                            resourceTableTab.SelectedIndex = INPUT_DEFINITION_TAB;
                            currentGridView = inputDefnGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = inputDefnGridView;
                    }
                    paintTree = true;

                    for (int i = 0; i < Tables.inputDefinitionList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            InputDefnGridView_PassiveValidation(inputDefnGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    _currentSelectedTreeNode = sourceSignalTree.Nodes["InputDefsNode"];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);
                    break;

                case TableType.DESTINATIONS:
                    //Get the grid ready to update destination settings

                    //Set these grid properties to specific to the device
                    destGridView.primaryKeyHashTable = uniqueIDPKTables.destinations;
                    destGridView.nameKeyHashTable = namePKTables.destinations;//4.00

                    title = "Destination Definitions";
                    destGridView.SelectPage(destGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (destGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = DESTINATIONS_TAB;
                            currentGridView = destGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = destGridView;
                    }
                    // The loop bound comes from Tables.destList. Cell-change logic runs per
                    // destination, and validation is skipped under LeanEditing.
                    for (int i = 0; i < Tables.destList.Count; i++)
                    {
                        destGridView_CellChangeLogic(Tables.destList[i], i);
                        if (false == Config.LeanEditing)
                        {
                            destGridView_PassiveValidation(destGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    _currentSelectedTreeNode = sourceSignalTree.Nodes["DestinationsNode"];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);
                    break;
                // The three resource item types share one body. parameter is a node name that
                // NodeName.Read splits into a source tag and a destination node name. Only the
                // ResourceItemIn and ResourceItemOut tags lead to a grid binding.
                case TableType.RESOURCE_IO_ITEMS: //read name to parameters
                case TableType.RESOURCE_INPUT_ITEMS: //name implies inputs
                case TableType.RESOURCE_OUTPUT_ITEMS:
                    NodeName.NodeNameStruct ioKey = NodeName.Read(parameter); //updated 09/2019
                    paintTree = false;
                    // Any other source tag skips the binding entirely, but the tree update after
                    // this block still runs.
                    if (ioKey.source == "ResourceItemIn" || ioKey.source == "ResourceItemOut")//restricts action to input or output only
                    {
                        string sRName = "", level = "", resTemp = "";

                        // The destination node name is parsed into a switcher/router name and a
                        // level, returned by reference. If parsing fails, the error is logged and
                        // the grid keeps its previous binding.
                        if (Utils.ReadSwitcherRouterName(ioKey.destNodeName, ref sRName, ref level, ref resTemp))
                        {
                            foreach (TopologyObject sr in Tables.switcherRouterDeviceList)
                            {
                                // A device matches when its name equals the parsed name and it
                                // either has no levels or has the parsed level. sr[level] then
                                // gives that level's input and output tables.
                                if (sr.Name == sRName && (sr.Levels.Count == 0 || sr.Levels.HasLevel(level)))
                                {
                                    // The matched level becomes currentResourceDevice before the
                                    // input or output branch is chosen.
                                    currentResourceDevice = sr[level];

                                    if (ioKey.source == "ResourceItemIn")
                                    {
                                        resIOSelectedInput = true;
                                        title = "Resource Input - " + sRName;
                                        // The level suffix is added only for a non-null, non-empty
                                        // level. For example, device SW1 at level 2 gives
                                        // "Resource Input - SW1 Level 2", and with no level just
                                        // "Resource Input - SW1".
                                        if (level != null && level != "")
                                            title += " Level " + level;
                                        // Input rows use the level's input lookup tables and the
                                        // re-entry column is shown; the output branch hides that
                                        // column.
                                        resIOGridView.primaryKeyHashTable = sr[level].pkInputs;
                                        resIOGridView.nameKeyHashTable = sr[level].nameInputsHash;
                                        resIOGridView.DataSource = sr[level]._resourceItemInList;
                                        resIOGridView.ShowColumns(new DataGridViewColumn[] { ResourceIOReentryColumn });
                                        resIOGridView.SelectPage(resIOGridView.CurrentPageIndex);//select appropriate GridView tab page
                                    }

                                    else
                                    {
                                        resIOSelectedInput = false;
                                        title = "Resource Output - " + sRName;
                                        if (level != null && level != "")
                                            title += " Level " + level;
                                        resIOGridView.primaryKeyHashTable = sr[level].pkOutputs;
                                        resIOGridView.nameKeyHashTable = sr[level].nameOutputsHash;
                                        resIOGridView.DataSource = sr[level]._resourceItemOutList;
                                        resIOGridView.SelectPage(resIOGridView.CurrentPageIndex);//select appropriate GridView tab page
                                        // For outputs the re-entry column is hidden after page
                                        // selection. The input branch shows it before page
                                        // selection.
                                        resIOGridView.HideColumns(new DataGridViewColumn[] { ResourceIOReentryColumn });
                                    }

                                    if (showTable)
                                    {
                                        if (resIOGridView.AccessToTable)
                                        {
                                            TitleText = title;
                                            resourceTableTab.SelectedIndex = RESOURCEIO_TAB;
                                            currentGridView = resIOGridView;
                                            currentGridView.CurrentCell = null;
                                        }
                                    }
                                    else
                                    {
                                        currentGridView = resIOGridView;
                                    }
                                    // Rows from either list are cast to ResourceItemIO, so input
                                    // and output items share that type for the cell-change logic.
                                    for (int i = 0; i < ((IList)resIOGridView.DataSource).Count; i++)
                                    {
                                        resIOGridView_CellChangeLogic((ResourceItemIO)((IList)resIOGridView.DataSource)[i], i);
                                        if (false == Config.LeanEditing)
                                        {
                                            ResourceIOGridView_PassiveValidation(resIOGridView, i);
                                        }
                                    }

                                    // This break leaves only the foreach over devices, not the
                                    // switch, so the first matching device is used and the tree
                                    // update still runs.
                                    break; //found device, don't need to loop through the rest of list
                                }
                            }
                        }
                        else
                        {
                            // Only the parse failure is logged. If parsing succeeds but no device
                            // matches, nothing is logged and no grid is bound.
                            Trace.LogError("Unable to determine switcher/router device from the name: " + ioKey.destNodeName);
                        }
                    }
                    paintTree = true;
                    //Also update the tree control
                    SelectAreaTabPage(sourceSignalsTabPage);
                    UnselectAllNodesForAllTreeViews(sourceSignalTree);
                    sourceSignalTree.UnselectAll();
                    // The tree key uses ResourceItemOut for every source other than
                    // ResourceItemIn, including a tag that matched neither name above.
                    if (ioKey.source == "ResourceItemIn")
                    {
                        name = NodeName.Generate("Inputs&Outputs", "ResourceItemIn", ioKey.destNodeName);//exact name from nodeKey
                    }
                    else
                    {
                        name = NodeName.Generate("Inputs&Outputs", "ResourceItemOut", ioKey.destNodeName);
                    }
                    // The generated key is looked up at the root of sourceSignalTree, not under a
                    // parent node.
                    _currentSelectedTreeNode = sourceSignalTree.Nodes[name];
                    sourceSignalTree.SelectNode(_currentSelectedTreeNode);
                    break;

                                        /*** TALLY AREAS ***/

                case TableType.MULTI_TALLY_AREAS:
                // Legacy and multi control room tally areas share tallyAreaGridView. parameter is
                // the area name, used for the lookup, the title and the tree key.
                case TableType.LEGACY_TALLY_AREAS:
                    title = "Tally Area - " + parameter;

                    // Get the grid ready to update Tally Area Properties
                    DynamicTableGridView talAreaGrid = null;
                    talAreaGrid = tallyAreaGridView;
                    // The grid is unbound first. If the area is not found it stays unbound, and
                    // currentTallyArea keeps the area it named before.
                    talAreaGrid.DataSource = null;

                    TallyArea curTallyArea = null;
                    if (t == TableType.LEGACY_TALLY_AREAS)
                    {
                        // The table type decides which list is searched: the legacy list here, or
                        // the multi control room list below.
                        curTallyArea = Tables.GetLegacyTallyArea(parameter);
                    }
                    else if (t == TableType.MULTI_TALLY_AREAS)
                    {
                        curTallyArea = Tables.GetMultiCRTallyArea(parameter);
                    }

                    //Set grid properties to specific to the device
                    if (curTallyArea != null)
                    {
                        currentTallyArea = curTallyArea;
                        talAreaGrid.DataSource = curTallyArea._entryTable; //In following lines use unique index as primary key and names in col1
                        talAreaGrid.primaryKeyHashTable = curTallyArea.pkTallyTypesHash;
                        talAreaGrid.nameKeyHashTable = curTallyArea.nameTallyTypesHash;//4.00

                        // Legacy areas have fixed rows: the primary column is read-only and users
                        // cannot add or delete rows. Multi control room areas allow all three.
                        if (t == TableType.LEGACY_TALLY_AREAS)
                        {
                            //In legacy mode set col1 to read-only
                            talAreaGrid.Columns[talAreaGrid.PrimaryColumnIndex].ReadOnly = true;
                            talAreaGrid.AllowUserToAddRows = false;
                            talAreaGrid.AllowUserToDeleteRows = false;
                            //Check if PST & PGM already exist - in legacy mode we must add them
                            if (curTallyArea.pkTallyTypesHash["PGM"] == null)
                            {
                                // A missing PGM entry shows up as a null lookup in the area's
                                // unique-ID table. A new entry for this area is added to the entry
                                // list and to both lookup tables in one Tables.Add call, and the
                                // tree's tally types are refreshed. PST is checked the same way
                                // afterwards, so an area missing both gains PGM first, then PST.
                                TallyAreaEntry newEntry = new TallyAreaEntry("PGM", curTallyArea);//2019-10-23 new schema adds tally area to property list 
                                Tables.Add(curTallyArea._entryTable, curTallyArea.pkTallyTypesHash, curTallyArea.nameTallyTypesHash, newEntry);
                                UpdateTreeListTallyTypesForTallyArea(curTallyArea);
                            }
                            if (curTallyArea.pkTallyTypesHash["PST"] == null)
                            {
                                TallyAreaEntry newEntry = new TallyAreaEntry("PST", curTallyArea);//2019-10-23 new schema adds tally area to property list 
                                Tables.Add(curTallyArea._entryTable, curTallyArea.pkTallyTypesHash, curTallyArea.nameTallyTypesHash, newEntry);
                                UpdateTreeListTallyTypesForTallyArea(curTallyArea);
                            }
                        }
                        else
                        {
                            // Switching from a legacy area to a multi control room area reopens
                            // the primary column and row adding and deleting, which the legacy
                            // branch turned off on the same grid.
                            talAreaGrid.Columns[talAreaGrid.PrimaryColumnIndex].ReadOnly = false;
                            talAreaGrid.AllowUserToAddRows = true;
                            talAreaGrid.AllowUserToDeleteRows = true;
                        }
                    }
                    talAreaGrid.SelectPage(talAreaGrid.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (talAreaGrid.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 4;
                            currentGridView = talAreaGrid;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = talAreaGrid;
                    }
                    // Called even when the lookup failed, in which case it receives null as the
                    // area.
                    UpdateTallyAreaDynamicColumns(talAreaGrid, curTallyArea);
                        // The null check in the loop condition skips validation when no area was
                        // found.
                        for (int i = 0; curTallyArea != null && i < curTallyArea._entryTable.Count; i++)
                        {
                            if (false == Config.LeanEditing)
                            {
                                TallyAreaEntryGridView_PassiveValidation(tallyAreaGridView, i);
                            }
                        }
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    // The key is built from the Layout area, the TallyArea kind and the area name.
                    // It is then found under TallyNode in the singleCRNode or multiCRNode branch,
                    // matching the table type.
                    name = NodeName.Generate("Layout", "TallyArea", parameter);
                    if (t == TableType.LEGACY_TALLY_AREAS)
                    {
                        _currentSelectedTreeNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"].Nodes[name];
                    }
                    else
                    {
                        _currentSelectedTreeNode = layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"].Nodes[name];
                    }
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // Both tally area list cases reuse tallyAreasListGridView and swap its parent tree
                // node and tree-list callback. The grid's tree updates then go to the single or
                // multi control room branch.
                case TableType.SINGLE_CR_TALLY_AREA_LIST:
                    //Add delegate for updatetree, ResetDataSource calls all and decides which to use
                    tallyAreasListGridView.ParentTreeListNode = layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"];
                    tallyAreasListGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListLegacyTallyAreaNames));
                    // Here the data is bound before the lookup tables change, the reverse of the
                    // order in most other cases.
                    tallyAreasListGridView.DataSource = Tables.legacyTallyAreaList;//legacy set

                    tallyAreasListGridView.primaryKeyHashTable = uniqueIDPKTables.legacyTallyAreas;
                    tallyAreasListGridView.nameKeyHashTable = namePKTables.legacyTallyAreas;//4.00
                    
                    title = "Tally Areas - Single Control Room";
                    tallyAreasListGridView.SelectPage(tallyAreasListGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (tallyAreasListGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = TALLY_AREAS_TAB;
                            currentGridView = tallyAreasListGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = tallyAreasListGridView;
                    }
                    for (int i = 0; i < Tables.legacyTallyAreaList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            TallyAreasListGridView_PassiveValidation(tallyAreasListGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["singleCRNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // The multi control room list uses the newTallyAreas lookup tables and the multi
                // control room callback.
                case TableType.MULTI_CR_TALLY_AREA_LIST:
                    tallyAreasListGridView.ParentTreeListNode = layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"];
                    tallyAreasListGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListMultiCRTallyAreaNames));//Add delegate for updatetree, 
                    tallyAreasListGridView.DataSource = Tables.multiCRTallyAreaList;

                    tallyAreasListGridView.primaryKeyHashTable = uniqueIDPKTables.newTallyAreas;
                    tallyAreasListGridView.nameKeyHashTable = namePKTables.newTallyAreas;//4.00

                    title = "Tally Areas - Multiple Control Rooms";
                    tallyAreasListGridView.SelectPage(tallyAreasListGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (tallyAreasListGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = TALLY_AREAS_TAB;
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
                            if (false == Config.LeanEditing)
                            {
                                TallyAreasListGridView_PassiveValidation(tallyAreasListGridView, i);
                            }
                        }
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["multiCRNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // monitorWallGridView hosts five tables: monitor walls, RCP layouts, LCP panel
                // layouts, LCP profile layouts and tally maps. Each of them swaps in its own
                // parent node, tree-list callback, data list, lookup tables and CellValidating
                // handler.
                case TableType.MONITOR_WALLS:
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["MonitorWallNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListMonitorWalls)); //Add delegate for updatetree, ResetDataSource calls all and decides which to use
                    monitorWallGridView.DataSource = Tables.monitorWallList;

                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.monitorWalls;
                    monitorWallGridView.nameKeyHashTable = namePKTables.monitorWalls;//4.00

                    //Switch cell validation up when the tab is on this page. 
                    monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(lcpPanelLayoutGridView_CellValidating);
                    // The two LCP layout validators are detached and the monitor-wall validator is
                    // attached. In C#, removing a handler that is not attached has no effect, so
                    // this works whichever of the five tables was shown before.
                    monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(lcpProfileLayoutGridView_CellValidating);
                    monitorWallGridView.CellValidating += new DataGridViewCellValidatingEventHandler(monitorWallGridView_CellValidating);
                    // Editing is turned on; only the LCP panel layout table turns it off on this
                    // grid.
                    monitorWallGridView_AllowEdit(true);

                    title = "Monitor Walls";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = title;
                            // Index 6 is the tab hosting monitorWallGridView. All five tables that
                            // use that grid select it.
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }
                        for (int i = 0; i < Tables.monitorWallList.Count; i++)
                        {
                            if (false == Config.LeanEditing)
                            {
                                MonitorWallGridView_PassiveValidation(monitorWallGridView, i);
                            }
                        }
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["MonitorWallNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                case TableType.RCP_LAYOUTS:
                    // RCP layouts reuse the monitor-wall grid, validator and passive validation,
                    // with their own list, lookup tables and tree-list callback.
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["RCPNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListRCPLayouts)); //Add delegate for updatetree, ResetDataSource calls all and decides which to use
                    monitorWallGridView.DataSource = Tables.RCPLayoutList;

                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.RCPLayouts;
                    monitorWallGridView.nameKeyHashTable = namePKTables.RCPLayouts;//4.00

                    //Switch cell validation up when the tab is on this page. 
                    monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(lcpPanelLayoutGridView_CellValidating);
                    monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(lcpProfileLayoutGridView_CellValidating);
                    monitorWallGridView.CellValidating += new DataGridViewCellValidatingEventHandler(monitorWallGridView_CellValidating);
                    monitorWallGridView_AllowEdit(true);

                    title = "Remote Control Panel Layouts";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }
                    for (int i = 0; i < Tables.RCPLayoutList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            MonitorWallGridView_PassiveValidation(monitorWallGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["RCPNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                    case TableType.LCP_PANEL_LAYOUT:
                        paintTree = false;
                        // The panel layout list is refreshed before binding, so the grid shows the
                        // list as LCPPanelLayoutListUpdate leaves it.
                        Tables.LCPPanelLayoutListUpdate(); //update lcp panel layout
                        monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["LcpPanelsNode"];
                        monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListLCPPanelLayout)); //Add delegate for updatetree, ResetDataSource calls all and decides which to use
                        monitorWallGridView.DataSource = Tables.LCPPanelLayoutList;

                        monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.panelLayoutLCP;
                        monitorWallGridView.nameKeyHashTable = namePKTables.panelLayoutLCP;//4.00

                        //Switch cell validation up when the tab is on this page. 
                        monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(monitorWallGridView_CellValidating);
                        // For panel layouts the monitor-wall and profile-layout validators are
                        // detached and the panel-layout validator is attached.
                        monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(lcpProfileLayoutGridView_CellValidating);
                        monitorWallGridView.CellValidating += new DataGridViewCellValidatingEventHandler(lcpPanelLayoutGridView_CellValidating);
                        // Editing starts disabled for panel layouts. The other four tables on this
                        // grid turn it on.
                        monitorWallGridView_AllowEdit(false);//2019-10-23 prevent editing until double click         

                        title = "LCP-Series Panel Layouts";
                        monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);//select appropriate GridView tab page
                        if (showTable)
                        {
                            if (monitorWallGridView.AccessToTable)
                            {
                                TitleText = title;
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
                            for (int i = 0; i < Tables.LCPPanelLayoutList.Count; i++)
                            {
                                if (false == Config.LeanEditing)
                                {
                                    // Panel layouts have their own passive validation, called with
                                    // the shared grid.
                                    LcpPanelLayoutGridView_PassiveValidation(monitorWallGridView, i);
                                }
                            }
                        //Also update the tree control
                        SelectAreaTabPage(layoutTabPage);
                        UnselectAllNodesForAllTreeViews(layoutTree);
                        layoutTree.UnselectAll();
                        _currentSelectedTreeNode = layoutTree.Nodes["LcpPanelsNode"];
                        layoutTree.SelectNode(_currentSelectedTreeNode);
                        break;

                case TableType.LCP_PROFILE_LAYOUT:
                    // Profile layouts point the shared grid at LcpProfilesNode, the same node the
                    // LCP profile setup case selects.
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["LcpProfilesNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListLCPProfileLayout)); //Add delegate for updatetree, ResetDataSource calls all and decides which to use
                    monitorWallGridView.DataSource = Tables.LCPProfileLayoutList;

                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.profileLayoutLCP;
                    monitorWallGridView.nameKeyHashTable = namePKTables.profileLayoutLCP;//4.00

                    //Switch cell validation up when the tab is on this page. 
                    monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(monitorWallGridView_CellValidating);
                    // For profile layouts the monitor-wall and panel-layout validators are
                    // detached and the profile-layout validator is attached.
                    monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(lcpPanelLayoutGridView_CellValidating);
                    monitorWallGridView.CellValidating += new DataGridViewCellValidatingEventHandler(lcpProfileLayoutGridView_CellValidating);
                    monitorWallGridView_AllowEdit(true);

                    title = "LCP-Series Profile Layouts";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }
                    for (int i = 0; i < Tables.LCPProfileLayoutList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            LcpProfileLayoutGridView_PassiveValidation(monitorWallGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["LcpProfilesNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                case TableType.TALLY_MAPS:
                    // Tally maps share the monitor-wall grid and also use the monitor-wall
                    // validator and passive validation.
                    monitorWallGridView.ParentTreeListNode = layoutTree.Nodes["tallyMapsNode"];
                    monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListTallyMaps)); //Add delegate for updatetree, ResetDataSource calls all and decides which to use
                    monitorWallGridView.DataSource = Tables.tallyMapList;

                    monitorWallGridView.primaryKeyHashTable = uniqueIDPKTables.tallyMaps;
                    monitorWallGridView.nameKeyHashTable = namePKTables.tallyMaps;//4.00

                    //Switch cell validation when the tab is on this page. 
                    monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(lcpPanelLayoutGridView_CellValidating);
                    monitorWallGridView.CellValidating -= new DataGridViewCellValidatingEventHandler(lcpProfileLayoutGridView_CellValidating);
                    monitorWallGridView.CellValidating += new DataGridViewCellValidatingEventHandler(monitorWallGridView_CellValidating);
                    monitorWallGridView_AllowEdit(true);

                    title = "Tally Maps";
                    monitorWallGridView.SelectPage(monitorWallGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (monitorWallGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 6;
                            currentGridView = monitorWallGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = monitorWallGridView;
                    }
                    for (int i = 0; i < Tables.tallyMapList.Count; i++)
                    {
                        if (false == Config.LeanEditing)
                        {
                            // The loop bound is tallyMapList's count, but rows are checked by the
                            // monitor-wall validation routine.
                            MonitorWallGridView_PassiveValidation(monitorWallGridView, i);
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["tallyMapsNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;
                case TableType.TALLY_MAP_INPUTS:
                    // The node name is generated first because the grid's parent tree node is set
                    // from it before the map is looked up.
                    name = NodeName.Generate("Layout", "TallyMapInputs", parameter);
                    paintTree = false;
                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, 
                    //probably because most grids have the same columns.  So we need to manually Remove the current datasource.
                    tallyMapInputsGridView.UpdateTree = false;//2009-08-11
                    tallyMapInputsGridView.ParentTreeListNode = layoutTree.Nodes["tallyMapsInputNode"].Nodes[name];
                    tallyMapInputsGridView.DataSource = null;

                    // currentTallyMap takes the lookup result even when it is null. Without a map
                    // the grid stays unbound and the title stays empty.
                    TallyMap targetTallyMap = Tables.GetTallyMap(parameter);
                    currentTallyMap = targetTallyMap;
                    tallyMapInputsGridView.SelectPage(tallyMapInputsGridView.CurrentPageIndex);//select appropriate GridView tab page
                    //Set grid properties to specific to the device
                    if (targetTallyMap != null)
                    {
                        tallyMapInputsGridView.primaryKeyHashTable = targetTallyMap.pkTallyMapHash;
                        tallyMapInputsGridView.nameKeyHashTable = targetTallyMap.nameTallyMapHash; //4.00

                        // GetTallyMapInputs supplies the rows. No per-row logic or validation runs
                        // for this table.
                        tallyMapInputsGridView.DataSource = targetTallyMap.GetTallyMapInputs();
                        title = "Tally Map Inputs - " + parameter;
                    }
                    tallyMapInputsGridView.UpdateTree = true;//2009-08-11
                    if (showTable)
                    {
                        if (tallyMapInputsGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = TALLY_MAP_INPUTS_TAB;
                            currentGridView = tallyMapInputsGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = tallyMapInputsGridView;
                    }

                    paintTree = true;
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["tallyMapsInputNode"].Nodes[name];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;

                // The three status device expression tables share deviceExpGridView, each with its
                // own lookup tables, callback, tree node and list.
                case TableType.UMD_EXPRESSIONS:
                    paintTree = false;
                    deviceExpGridView.primaryKeyHashTable = uniqueIDPKTables.umdControlExp;
                    deviceExpGridView.nameKeyHashTable = namePKTables.umdControlExp;//4.00

                    title = "UMD Control Expressions";
                    // The RCP button name column is hidden for UMD and GPI expressions and shown
                    // only for LED expressions.
                    deviceExpGridView.HideColumns(new DataGridViewColumn[] { deviceExpRCPButtonNameColumn });
                    deviceExpGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListUMDExpressions));
                    deviceExpGridView.ParentTreeListNode = expressionTree.Nodes["umdControlNode"];
                    deviceExpGridView.DataSource = Tables.umdControlExpList.GetUnfilteredList();
                    deviceExpGridView.SelectPage(deviceExpGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (deviceExpGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 8;
                            currentGridView = deviceExpGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = deviceExpGridView;
                    }
                    // Rows are read through currentGridView and cast to
                    // StatusDeviceControlExpression. Cell-change logic runs on each row, and
                    // validation only without LeanEditing.
                    for (int i = 0; i < ((IList)currentGridView.DataSource).Count; i++)
                    {
                        DeviceExpGridView_CellChangeLogic((StatusDeviceControlExpression)((IList)currentGridView.DataSource)[i], i);
                        if (false == Config.LeanEditing)
                        {
                            DeviceExpGridView_PassiveValidation(deviceExpGridView, i);
                        }
                    }
                    paintTree = true;
                    //Also update the tree control
                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();
                    _currentSelectedTreeNode = expressionTree.Nodes["umdControlNode"];
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;
                case TableType.GPI_EXPRESSIONS:
                    paintTree = false;
                    deviceExpGridView.primaryKeyHashTable = uniqueIDPKTables.gpiControlExp;
                    deviceExpGridView.nameKeyHashTable = namePKTables.gpiControlExp;//4.00

                    title = "GPI Control Expressions";
                    deviceExpGridView.HideColumns(new DataGridViewColumn[] { deviceExpRCPButtonNameColumn });
                    deviceExpGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListGPIExpressions));
                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, probably because 
                    //most grids have the same columns.  So we need to manually Remove the current datasource.
                    deviceExpGridView.ParentTreeListNode = expressionTree.Nodes["gpiControlNode"];
                    deviceExpGridView.DataSource = Tables.gpiControlExpList.GetUnfilteredList();
                    deviceExpGridView.SelectPage(deviceExpGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (deviceExpGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 8;
                            currentGridView = deviceExpGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = deviceExpGridView;
                    }
                    for (int i = 0; i < ((IList)currentGridView.DataSource).Count; i++)
                    {
                        DeviceExpGridView_CellChangeLogic((StatusDeviceControlExpression)((IList)currentGridView.DataSource)[i], i);
                        if (false == Config.LeanEditing)
                        {
                            DeviceExpGridView_PassiveValidation(deviceExpGridView, i);
                        }
                    }
                    paintTree = true;
                    //Also update the tree control
                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();
                    _currentSelectedTreeNode = expressionTree.Nodes["gpiControlNode"];
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;
                case TableType.LED_EXPRESSIONS:
                    paintTree = false;
                    deviceExpGridView.primaryKeyHashTable = uniqueIDPKTables.LEDControlExp;
                    deviceExpGridView.nameKeyHashTable = namePKTables.LEDControlExp;//4.00

                    title = "RCP LED Control Expressions";
                    // LED expressions are the only device expression table that shows the RCP
                    // button name column.
                    deviceExpGridView.ShowColumns(new DataGridViewColumn[] { deviceExpRCPButtonNameColumn });
                    deviceExpGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate(UpdateTreeListLEDExpressions));
                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, probably because 
                    //most grids have the same columns.  So we need to manually Remove the current datasource.
                    deviceExpGridView.ParentTreeListNode = expressionTree.Nodes["LEDControlNode"];
                    deviceExpGridView.DataSource = Tables.LEDControlExpList.GetUnfilteredList();
                    deviceExpGridView.SelectPage(deviceExpGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (deviceExpGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 8;
                            currentGridView = deviceExpGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = deviceExpGridView;
                    }
                    for (int i = 0; i < ((IList)currentGridView.DataSource).Count; i++)
                    {
                        DeviceExpGridView_CellChangeLogic((StatusDeviceControlExpression)((IList)currentGridView.DataSource)[i], i);
                        if (false == Config.LeanEditing)
                        {
                            DeviceExpGridView_PassiveValidation(deviceExpGridView, i);
                        }
                    }
                    paintTree = true;
                    //Also update the tree control
                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();
                    _currentSelectedTreeNode = expressionTree.Nodes["LEDControlNode"];
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;
                case TableType.CROSSPOINT_EXPRESSIONS:
                    paintTree = false;
                    // Crosspoint expressions use their own outCtrlGridView and the
                    // outputControlExp lookup tables.
                    outCtrlGridView.primaryKeyHashTable = uniqueIDPKTables.outputControlExp;
                    outCtrlGridView.nameKeyHashTable = namePKTables.outputControlExp;//4.00

                    title = "Crosspoint Control Expressions";
                    outCtrlGridView.DataSource = Tables.outputControlExpList.GetUnfilteredList();
                    outCtrlGridView.SelectPage(outCtrlGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (outCtrlGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = OUTPUT_CTRL_TAB;
                            currentGridView = outCtrlGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = outCtrlGridView;
                    }
                    
                        for (int i = 0; i < ((IList)currentGridView.DataSource).Count; i++)
                        {
                            // Rows are cast to ControlExpression for the crosspoint cell-change
                            // logic.
                            OutputCtrlGridView_CellChangeLogic((ControlExpression)((IList)currentGridView.DataSource)[i], i);
                            if (false == Config.LeanEditing)
                            {
                                OutputCtrlExpGridView_PassiveValidation(outCtrlGridView, i);
                            }
                        }
                        paintTree = true;
                        //Also update the tree control
                        SelectAreaTabPage(expressionsTabPage);
                        UnselectAllNodesForAllTreeViews(expressionTree);
                        expressionTree.UnselectAll();
                        _currentSelectedTreeNode = expressionTree.Nodes["outputControlNode"];
                        expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;
                case TableType.GLOBAL_EXPRESSIONS:
                    // With a parameter, the title is the global table name itself; without one it
                    // is Subroutines.
                    paintTree = false;
                    //Handle multiple global tables 11/8/2011
                    if (updateTree)
                        title = parameter;
                    else
                        title = "Subroutines";
                    // If no table matches parameter, the grid keeps its previous data source and
                    // lookup tables, while the title, tab and tree still change.
                    ExtendedGlobalTable targetGlobalTable = Tables.GetExtendedGlobalTable(parameter);
                    
                    //Get the grid ready to update Global Expressions
                    if (targetGlobalTable != null)//2011-11-08 was globalControlExpList
                    {
                        //Set these grid properties to specific to the control expressions
                        globExpGridView.primaryKeyHashTable = uniqueIDPKTables.globalControlExp;
                        // All global tables share the globalControlExp lookup tables; only the
                        // data source differs from one table to the next.
                        globExpGridView.nameKeyHashTable = namePKTables.globalControlExp;//4.00

                        //switching directly from one grid to another doesn't seem to call RowsRemoved method, probably because most grids have the same columns
                        // so we need to remove manually
                        globExpGridView.DataSource = targetGlobalTable.globalExpressionTableEntries.GetUnfilteredList();
                    }
                    globExpGridView.SelectPage(globExpGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (globExpGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = 9;
                            currentGridView = globExpGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = globExpGridView;
                    }
                    for (int i = 0; i < ((IList)currentGridView.DataSource).Count; i++)
                    {
                        // Rows are cast to GlobalExpression for the cell-change logic.
                        GlobalExpGridView_CellChangeLogic((GlobalExpression)((IList)currentGridView.DataSource)[i], i);
                        if (false == Config.LeanEditing)
                        {
                            GlobalExpGridView_PassiveValidation(globExpGridView, i);
                        }
                    }
                    paintTree = true;
                    //Also update the tree control
                    SelectAreaTabPage(expressionsTabPage);
                    UnselectAllNodesForAllTreeViews(expressionTree);
                    expressionTree.UnselectAll();
                    // With a parameter, the node key is globalControlNode: followed by it (for
                    // example, globalControlNode:Main); without one it is the plain
                    // globalControlNode.
                    if (updateTree)
                        _currentSelectedTreeNode = expressionTree.Nodes["globalControlNode:" + parameter];
                    else
                        _currentSelectedTreeNode = expressionTree.Nodes["globalControlNode"];
                    expressionTree.SelectNode(_currentSelectedTreeNode);
                    break;


                case TableType.GPI_INPUT_DEFINITIONS:
                    paintTree = false;
                    GPIInputDefinitionGridView.UpdateTree = false;

                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, so we need to do this
                    GPIInputDefinitionGridView.DataSource = null;

                    ParallelInterfaceDevice targetInputs = null;
                    // parameter is first tried as a GPI output unit name, whose interface unit
                    // owns the input definitions. Failing that, it is tried as a control panel
                    // name, and that panel's ControlPanel is used.
                    GPIOutputUnit targetOutputUnit = Tables.GetGPIOutputUnit(parameter); //09/2019 search by name
                    if (targetOutputUnit != null)
                    {
                        targetInputs = targetOutputUnit.InterfaceUnit;
                    }
                    else
                    {
                        CPanel targetOutputs = Tables.GetControlPanel(parameter);
                        if (targetOutputs != null)
                        {
                            targetInputs = targetOutputs.ControlPanel;
                        }

                        // The live display and colour select columns are hidden only on the
                        // control panel path, even when no panel is found, and only without a
                        // visibility override.
                        if (false == GPIInputDefinitionGridView.ColumnVisibilityOverride)
                        {//2011-02-11 add override logic here as well
                            GPIInputDefinitionGridView.HideColumns(new DataGridViewColumn[] { gpiInputLiveDispColumn, gpiInputColorSelectColumn });
                        }                       
                    }

                    // currentParallelInterfaceDevice takes the result even when no device was
                    // found.
                    currentParallelInterfaceDevice = targetInputs;//2011-02-11 this was not set here before, only set in UpdateGPILiveDisplay()!
                    if (targetInputs != null)//2010-02-19 added null check
                    {
                        // The device supplies both lookup tables and the input definition table
                        // bound to the grid.
                        GPIInputDefinitionGridView.primaryKeyHashTable = targetInputs.GetGPIInputDefHash();
                        GPIInputDefinitionGridView.nameKeyHashTable = targetInputs.GetGPIInputDefNameHash(); //11/2019
                        GPIInputDefinitionGridView.DataSource = targetInputs.GPIInputDefTable; //GPIInput
                        title = "GPI Input Definitions - " + parameter;
                    }
                    GPIInputDefinitionGridView.UpdateTree = true;
                    GPIInputDefinitionGridView.SelectPage(GPIInputDefinitionGridView.CurrentPageIndex);//2011-01-24 - select appropriate GridView tab page
                    if (showTable)//2011-02-12
                    {
                        if (GPIInputDefinitionGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = GPI_INPUT_DEFINITION_TAB;
                            currentGridView = GPIInputDefinitionGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = GPIInputDefinitionGridView;
                    }
                    paintTree = true;
                    
                    // When no device was found the grid stays unbound, and this check skips
                    // validation.
                    if (GPIInputDefinitionGridView.DataSource != null)
                    {
                        for (int i = 0; i < ((IBindingList)GPIInputDefinitionGridView.DataSource).Count; i++)
                        {
                            if (false == Config.LeanEditing)
                            {
                                GPIInputDefnGridView_PassiveValidation(GPIInputDefinitionGridView, i);
                            }
                        }
                    }
                    //Also update the tree control
                    SelectAreaTabPage(GPIsTabPage);
                    UnselectAllNodesForAllTreeViews(GPIInputTree);
                    GPIInputTree.UnselectAll();
                    // The key is built from the Hardware area, the GPIInput kind and the name, and
                    // is looked up under GPIInNode.
                    name = NodeName.Generate("Hardware", "GPIInput", parameter); //08/2019 updated for accuracy
                    _currentSelectedTreeNode = GPIInputTree.Nodes["GPIInNode"].Nodes[name];
                    GPIInputTree.SelectNode(_currentSelectedTreeNode);
                    break;

                case TableType.RCP_MACROS:
                    paintTree = false;
                    macroEditorGridView.UpdateTree = false;

                    //Note that switching directly from one grid to another doesn't seem to call RowsRemoved method, so we need to do this
                    macroEditorGridView.DataSource = null;

                    // The button group named by parameter supplies the macro list and both lookup
                    // tables. With no match the grid stays unbound, but its parent tree node is
                    // still set below.
                    RCPButtonGroup targetRCPButtonGroup = Tables.GetRCPButtonGroup(parameter);
                    if (targetRCPButtonGroup != null)
                    {
                        //Set these grid properties to specific to the device
                        macroEditorGridView.primaryKeyHashTable = targetRCPButtonGroup.GetAssignedMacroHash();
                        macroEditorGridView.nameKeyHashTable = targetRCPButtonGroup.GetAssignedMacroNameHash(); //11/2019
                        macroEditorGridView.DataSource = targetRCPButtonGroup.GetAssignedMacroList();
                        title = "RCP Macro Definitions - " + parameter;
                    }
                    // Every macro table hangs under RCPGroupPropNode, whichever group is shown.
                    macroEditorGridView.ParentTreeListNode = layoutTree.Nodes["RCPGroupPropNode"];
                    macroEditorGridView.UpdateTree = true;
                    macroEditorGridView.SelectPage(macroEditorGridView.CurrentPageIndex);//2011-01-24 - select appropriate GridView tab page
                    if (showTable)
                    {
                        if (macroEditorGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = MACRO_EDITOR_TAB;
                            currentGridView = macroEditorGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = macroEditorGridView;
                    }
                    paintTree = true;
                        // The null check in the loop condition skips the loop when no button group
                        // matched.
                        for (int i = 0; macroEditorGridView.DataSource != null && i < ((IBindingList)macroEditorGridView.DataSource).Count; i++)
                        {
                            RCPMacroDefinition rcpmd = (RCPMacroDefinition)((IList)macroEditorGridView.DataSource)[i];
                            if (false == Config.LeanEditing)
                            {
                                RCPMacroDefnGridView_PassiveValidation(macroEditorGridView, i);
                            }
                        }
                        //Also update the tree control
                        SelectAreaTabPage(layoutTabPage);
                        UnselectAllNodesForAllTreeViews(layoutTree);
                        layoutTree.UnselectAll();
                        name = NodeName.Generate("Layout", "RCPButtonGroupProperties", parameter);
                        _currentSelectedTreeNode = layoutTree.Nodes["RCPGroupPropNode"].Nodes[name];
                        layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;
                // Button groups get no per-row logic or validation; only the keys, title, page,
                // display and tree change.
                case TableType.RCP_BUTTON_GROUPS:
                    paintTree = false;
                    RCPButtonGroupsGridView.primaryKeyHashTable = uniqueIDPKTables.RCPButtonGroups;
                    RCPButtonGroupsGridView.nameKeyHashTable = namePKTables.RCPButtonGroups;//4.00

                    title = "RCP Button Groups";
                    RCPButtonGroupsGridView.SelectPage(RCPButtonGroupsGridView.CurrentPageIndex);//select appropriate GridView tab page
                    if (showTable)
                    {
                        if (RCPButtonGroupsGridView.AccessToTable)
                        {
                            TitleText = title;
                            resourceTableTab.SelectedIndex = RCP_BUTTON_GROUPS_TAB;
                            currentGridView = RCPButtonGroupsGridView;
                            currentGridView.CurrentCell = null;
                        }
                    }
                    else
                    {
                        currentGridView = RCPButtonGroupsGridView;
                    }
                    paintTree = true;
                    //Also update the tree control
                    SelectAreaTabPage(layoutTabPage);
                    UnselectAllNodesForAllTreeViews(layoutTree);
                    layoutTree.UnselectAll();
                    _currentSelectedTreeNode = layoutTree.Nodes["RCPGroupsNode"];
                    layoutTree.SelectNode(_currentSelectedTreeNode);
                    break;
                case TableType.TALLY_MAPS_LAYOUT: //Show tally map layout
                    // The map name is passed to ShowTallyMapLayout. currentGridView is not changed
                    // here, so the status below uses whichever grid was current before.
                    ShowTallyMapLayout(parameter);
                    break;
            }
            // Page status is shown one-based: CurrentPageIndex 0 with PageCount 3 appears as page
            // 1 of 3.
            if (currentGridView != null)
            {
                ShowGridViewPageStatus(currentGridView.CurrentPageIndex + 1, currentGridView.PageCount, true);
            }
            else
            {
               // Only the NONE case clears currentGridView, so this branch runs after it or while
               // no grid has been set yet.
               moreColumnsButton.Enabled = false;
            }
            // Keeps Modified as it now stands but restores RequiresTSIRestart to its entry value,
            // undoing the false passed by the per-case calls.
            SetModifiedSession(Session.Modified, prevRequiresTSIRestart);
        }
    }
}
