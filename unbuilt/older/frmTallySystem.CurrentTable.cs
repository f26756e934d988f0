/*
 * Maps in both directions between a table-type selector and the live list that backs a grid.
 * GetTableDatasource takes a TableType and turns it into the shared list held by TSISystemList,
 * PortDeviceList or Tables. For the per-item tables it also takes a name. GetCurrentTableType
 * works backwards from a list to its TableType, first by element type and then by reference
 * identity against those same shared lists. The other two helpers switch the area tab and show or
 * hide the title and control panels, resizing the table tab to fill the second split panel.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GlassButton;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns the list itself rather than building one, so edits bound through the returned
        /// IList reach the shared table. tableParam is read only for GPI outputs, LED outputs, the
        /// two tally-area entry lists and global expressions, where it picks one named owner. Every
        /// other type ignores it.
        /// </summary>
        public IList GetTableDatasource(TableType t, string tableParam)
        {
            // Branches are tested in order and the first matching type returns. A type with no
            // branch here, such as RCP_MACROS or the resource item types, reaches the final return
            // null.
            if (t == TableType.TSI_SYSTEMS)
                return TSISystemList.tsiSystemList;
            else if (t == TableType.SWR_PORTS)
                return PortDeviceList.swrPortDeviceList;
            else if (t == TableType.RTR_PORTS)
                return PortDeviceList.rtrPortDeviceList;
            else if (t == TableType.PARALLEL_INTERFACE_PORTS)
                return PortDeviceList.gpiPortDeviceList;
            else if (t == TableType.UMD_PORTS)
                return PortDeviceList.umdPortDeviceList;
            else if (t == TableType.LCP_PORTS)
                return PortDeviceList.lcpPortDeviceList;
            else if (t == TableType.ALL_PORTS)
                return PortDeviceList.allPortDeviceList;
            else if (t == TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES)
                return Tables.interfaceDevice4211List;
            else if (t == TableType.TXI_PARALLEL_INTERFACE_DEVICES)
                return Tables.interfaceDevice4212List;
            else if (t == TableType.RCP_DEVICES)
                return Tables.interfaceDeviceRCPList;
            else if (t == TableType.LCP_DEVICES)
                return Tables.LCPDeviceList;
            else if (t == TableType.LCP_PROFILE_SETUP)
                return Tables.LCPProfileList;
            else if (t == TableType.LCP_PANEL_LAYOUT)
                return Tables.LCPPanelLayoutList;
            else if (t == TableType.LCP_PROFILE_LAYOUT)
                return Tables.LCPProfileLayoutList;
            else if (t == TableType.VIRTUAL_GPI_RECEIVERS)
                return Tables.interfaceDeviceVGPIList;
            else if (t == TableType.EMBER_PLUS_DEVICES)
                return Tables.interfaceDeviceEmberPlusList;
            else if (t == TableType.GRASS_VALLEY_LDK_DEVICES)
                return Tables.interfaceDeviceGrassValleyLDKList;
            else if (t == TableType.MODBUS_RTU_DEVICES)
                return Tables.interfaceDeviceModbusRtuList;
            else if (t == TableType.MODBUS_ASCII_DEVICES)
                return Tables.interfaceDeviceModbusAsciiList;
            else if (t == TableType.SMPTE_2110_DEVICES)
                return Tables.interfaceDeviceSmpte2110List;
            else if (t == TableType.FUTURE_DEVICES)
                return Tables.interfaceDeviceFutureList;
            else if (t == TableType.GPI_OUTPUTS)
            {
                // Names are compared with string ==, an exact case-sensitive match. The first unit
                // whose Name equals tableParam wins, so with duplicate names the later units are
                // never reached. With no match the loop ends and control drops to return null.
                foreach (GPIOutputUnit o in Tables.gpiOutList)
                    if (o.Name == tableParam)
                        return o.GPIOutput;
            }
            else if (t == TableType.LED_OUTPUTS)
            {
                // Same lookup by panel name. A null or unmatched tableParam yields null, not an
                // empty list.
                foreach (CPanel p in Tables.controlPanelList)
                    if (p.Name == tableParam)
                        return p.PanelLEDs;
            }
            else if (t == TableType.DISPLAYS)
                return Tables.umdDeviceList;
            else if (t == TableType.SOURCES)
                return Tables.sourceList;
            else if (t == TableType.DESTINATIONS)
                return Tables.destList;
            else if (t == TableType.INPUT_DEFINITIONS)
                return Tables.inputDefinitionList;
            else if (t == TableType.SIGNALS)
                return Tables.interconnectList;
            else if (t == TableType.LEGACY_TALLY_AREAS)
                return Tables.legacyTallyAreaList;
            else if (t == TableType.MULTI_TALLY_AREAS)
                return Tables.multiCRTallyAreaList;
            else if (t == TableType.SINGLE_CR_TALLY_AREA_LIST)
            {
                // Legacy areas and multi-CR areas are searched in separate lists, so a name held
                // only in the multi-CR list is not found here.
                foreach (TallyArea area in Tables.legacyTallyAreaList)
                    if (area.Name == tableParam)
                        return area._entryTable;
            }
            else if (t == TableType.MULTI_CR_TALLY_AREA_LIST)
            {
                foreach (TallyArea area in Tables.multiCRTallyAreaList)
                    if (area.Name == tableParam)
                        return area._entryTable;
            }
            else if (t == TableType.MONITOR_WALLS)
                return Tables.monitorWallList;
            else if (t == TableType.RCP_LAYOUTS)
                return Tables.RCPLayoutList;
            else if (t == TableType.RCP_BUTTON_GROUPS)
                return Tables.RCPButtonGroupList;
            else if (t == TableType.UMD_EXPRESSIONS)
                return Tables.umdControlExpList;
            else if (t == TableType.GPI_EXPRESSIONS)
                return Tables.gpiControlExpList;
            else if (t == TableType.LED_EXPRESSIONS)
                return Tables.LEDControlExpList;
            else if (t == TableType.CROSSPOINT_EXPRESSIONS)
                return Tables.outputControlExpList;
            else if (t == TableType.GLOBAL_EXPRESSIONS)
            {
                // Picks the global expression table by name and returns its entry list, not the
                // table object.
                foreach (ExtendedGlobalTable e in Tables.extendedGlobalExpList)
                    if (e.Name == tableParam)
                        return e.globalExpressionTableEntries;
            }
            else if (t == TableType.TALLY_MAPS)
                return Tables.tallyMapList;
            // Reached for unhandled types and for any named lookup that found nothing, so a null
            // result means no table was found for the type or name.
            return null;
        }

        // Slow, but its an update operation so it isn't a big deal
        private TableType GetCurrentTableType(IList table)
        {
            // Recovers the TableType of a list that is already bound, trying each branch in order
            // until one matches. Lists with a distinct element type are identified with is
            // BindingList<T>. Lists held directly in PortDeviceList or Tables are identified by
            // reference equality, so those branches match only those exact list objects. Because
            // the first match returns, branch order decides the result whenever a list could
            // satisfy more than one test.
            if (table is BindingList<TSISystem>)
                return TableType.TSI_SYSTEMS;
            else if (table == PortDeviceList.swrPortDeviceList)
                return TableType.SWR_PORTS;
            else if (table == PortDeviceList.rtrPortDeviceList)
                return TableType.RTR_PORTS;
            else if (table == PortDeviceList.gpiPortDeviceList)
                return TableType.PARALLEL_INTERFACE_PORTS;
            else if (table == PortDeviceList.umdPortDeviceList)
                return TableType.UMD_PORTS;
            else if (table == PortDeviceList.lcpPortDeviceList)
                return TableType.LCP_PORTS;
            else if (table == PortDeviceList.allPortDeviceList)
                return TableType.ALL_PORTS;
            else if (table is BindingList<Parallel4211Device>)
                return TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES;
            else if (table is BindingList<Parallel4212Device>)
                return TableType.TXI_PARALLEL_INTERFACE_DEVICES;
            else if (table is BindingList<RCPDevice>)
                return TableType.RCP_DEVICES;
            else if (table is BindingList<VirtualGPIDevice>)
                return TableType.VIRTUAL_GPI_RECEIVERS;
            else if (table is BindingList<ParallelEmberPlusDevice>)
                return TableType.EMBER_PLUS_DEVICES;
            else if (table is BindingList<ParallelGrassValleyLDKDevice>)
                return TableType.GRASS_VALLEY_LDK_DEVICES;
            else if (table is BindingList<ParallelModbusRtuDevice>)
                return TableType.MODBUS_RTU_DEVICES;
            else if (table is BindingList<ParallelModbusAsciiDevice>)
                return TableType.MODBUS_ASCII_DEVICES;
            else if (table is BindingList<ParallelSmpte2110Device>)
                return TableType.SMPTE_2110_DEVICES;
            else if (table is BindingList<ParallelFutureDevice>)
                return TableType.FUTURE_DEVICES;
            else if (table is BindingList<GPIOutput>)
                return TableType.GPI_OUTPUTS;
            else if (table is BindingList<CPanelLED>)
                return TableType.LED_OUTPUTS;
            else if (table == Tables.umdDeviceList)
                return TableType.DISPLAYS;
            else if (table == Tables.sourceList)
                return TableType.SOURCES;
            else if (table == Tables.destList)
                return TableType.DESTINATIONS;
            else if (table == Tables.inputDefinitionList)
                return TableType.INPUT_DEFINITIONS;
            else if (table == Tables.interconnectList)
                return TableType.SIGNALS;
            else if (table is BindingList<ResourceItemIO>)
            {
                // A resource item list may belong to any router or null device and to any of their
                // levels. Each device's input and output lists are therefore compared by reference
                // to tell input from output. Devices of any other type are skipped.
                foreach (TopologyObject device in Tables.switcherRouterDeviceList)
                {
                    if (device.GetDeviceType() == PortDeviceType.ROUTER)
                    {
                        // A router counts as multi-level when it has resource info whose level is
                        // not optional and it has at least one level. Otherwise its single pair of
                        // lists is reached through the null indexer.
                        if (device.GetResourceDeviceInfo() != null
                            && device.GetResourceDeviceInfo().OptionalLevel == false
                            && device.Levels.Count > 0)
                        {
                            // multi level router
                            foreach (string levelName in device.Levels.GetLevels())
                            {
                                // Each level holds its own pair of lists. For a router with levels
                                // A and B, the order is A input, A output, B input, B output, and
                                // the first reference match returns.
                                if (device[levelName]._resourceItemInList == table)
                                    return TableType.RESOURCE_INPUT_ITEMS;
                                else if (device[levelName]._resourceItemOutList == table)
                                    return TableType.RESOURCE_OUTPUT_ITEMS;
                            }
                        }
                        else
                        {
                            // single level router
                            if (device[null]._resourceItemInList == table)
                                return TableType.RESOURCE_INPUT_ITEMS;
                            else if (device[null]._resourceItemOutList == table)
                                return TableType.RESOURCE_OUTPUT_ITEMS;
                        }
                    }
                    else if (device.GetDeviceType() == PortDeviceType.NULL)
                    {
                        // 30/04/2015: Aded support for Null devices
                        if (device[null]._resourceItemInList == table)
                            return TableType.RESOURCE_INPUT_ITEMS;
                        else if (device[null]._resourceItemOutList == table)
                            return TableType.RESOURCE_OUTPUT_ITEMS;
                    }
                }
                // Returned when the list is a BindingList<ResourceItemIO> that no router or null
                // device in the loop owns. It is then still known to hold resource items, but not
                // which direction.
                return TableType.RESOURCE_IO_ITEMS; // Couldn't find the type
            }
            else if (table == Tables.legacyTallyAreaList)
                return TableType.LEGACY_TALLY_AREAS;
            else if (table == Tables.multiCRTallyAreaList)
                return TableType.MULTI_TALLY_AREAS;
            else if (table is BindingList<TallyAreaEntry>)
            {
                // Legacy areas are searched before multi-CR areas, so the first owning area
                // decides the result. If neither list owns the table, this branch ends without
                // returning and falls through to UNKNOWN.
                foreach (TallyArea area in Tables.legacyTallyAreaList)
                {
                    if (area._entryTable == table)
                        return TableType.SINGLE_CR_TALLY_AREA_LIST;
                }
                foreach (TallyArea area in Tables.multiCRTallyAreaList)
                {
                    if (area._entryTable == table)
                        return TableType.MULTI_CR_TALLY_AREA_LIST;
                }
            }
            else if (table == Tables.monitorWallList)
                return TableType.MONITOR_WALLS;
            else if (table == Tables.RCPLayoutList)
                return TableType.RCP_LAYOUTS;
            else if (table is BindingList<RCPButtonGroup>)
                return TableType.RCP_BUTTON_GROUPS;
            else if (table is BindingList<RCPMacroDefinition>)
                return TableType.RCP_MACROS;
            else if (table == Tables.umdControlExpList.GetUnfilteredList())
                return TableType.UMD_EXPRESSIONS;
            else if (table == Tables.gpiControlExpList.GetUnfilteredList())
                return TableType.GPI_EXPRESSIONS;
            else if (table == Tables.LEDControlExpList.GetUnfilteredList())
                return TableType.LED_EXPRESSIONS;
            else if (table == Tables.outputControlExpList.GetUnfilteredList())
                return TableType.CROSSPOINT_EXPRESSIONS;
            else if (table is BindingList<GlobalExpression>)
                return TableType.GLOBAL_EXPRESSIONS;
            else if (table is BindingList<TallyMap>)
                return TableType.TALLY_MAPS;
            else if (table is BindingList<TallyMapInput>)
                return TableType.TALLY_MAP_INPUTS;                
            else if (table is BindingList<GPIInputDefinition>)
                return TableType.GPI_INPUT_DEFINITIONS;
            // Also reached by a tally-area entry list that no area owns.
            return TableType.UNKNOWN;
        }

        /// <summary>
        /// Does nothing when the page is not in areaSelectionTab, since IndexOf then gives -1.
        /// </summary>
        private void SelectAreaTabPage(TabPage tabPage)
        {
            int selectedIndex = areaSelectionTab.TabPages.IndexOf(tabPage);
            if (selectedIndex >= 0)
                areaSelectionTab.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Makes both header panels visible, then places the table tab directly under the control
        /// panel and stretches it to the bottom of the split container's second panel.
        /// </summary>
        private void ShowTitlePanels()
        {
            titlePanel.Visible = true;
            tableControlPanel.Visible = true;
            // Top must be set before Height, because the height is computed from it. For example,
            // a 600-pixel panel with the control panel ending at 80 gives a tab at 80 with height
            // 520.
            resourceTableTab.Top = tableControlPanel.Bottom;
            resourceTableTab.Height = splitContainerConsole.Panel2.Height - resourceTableTab.Top;

        }

        /// <summary>
        /// Reverses ShowTitlePanels, letting the table tab take the whole height of the second
        /// split panel from its top edge.
        /// </summary>
        private void HideTitlePanels()
        {
            titlePanel.Visible = false;
            tableControlPanel.Visible = false;
            resourceTableTab.Top = 0;
            resourceTableTab.Height = splitContainerConsole.Panel2.Height;
        }
    }
}
