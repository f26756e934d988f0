using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication.Components;
using CSharpCustomTabControl;

namespace TallyConsoleApplication
{
 public partial class frmTallySystem : Form
 {

  //Retrieve a column definition list from the table type parameter.
  public IList GetTableDatasource(TableType t, string tableParam)
  {
   // Each kind returns the shared static list itself, so edits made through the grid change the
   // live configuration. A kind with no branch that returns ends with null.
   if (t == TableType.TSI_SYSTEMS)
   {
    return TSISystemList.tsiSystemList;
   }

   if (t == TableType.SWR_PORTS)
   {
    return PortDeviceList.swrPortDeviceList;
   }

   if (t == TableType.RTR_PORTS)
   {
    return PortDeviceList.rtrPortDeviceList;
   }

   if (t == TableType.PARALLEL_INTERFACE_PORTS)
   {
    return PortDeviceList.gpiPortDeviceList;
   }

   if (t == TableType.UMD_PORTS)
   {
    return PortDeviceList.umdPortDeviceList;
   }

   if (t == TableType.LCP_PORTS)
   {
    return PortDeviceList.lcpPortDeviceList;
   }

   if (t == TableType.ALL_PORTS)
   {
    return PortDeviceList.allPortDeviceList;
   }

   if (t == TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES)
   {
    return Tables.interfaceDevice4211List;
   }

   if (t == TableType.TXI_PARALLEL_INTERFACE_DEVICES)
   {
    return Tables.interfaceDevice4212List;
   }

   if (t == TableType.RCP_DEVICES)
   {
    return Tables.interfaceDeviceRCPList;
   }

   if (t == TableType.LCP_DEVICES)
   {
    return Tables.LCPDeviceList;
   }

   if (t == TableType.LCP_PROFILE_SETUP)
   {
    return Tables.LCPProfileList;
   }

   if (t == TableType.LCP_PANEL_LAYOUT)
   {
    return Tables.LCPPanelLayoutList;
   }

   if (t == TableType.LCP_PROFILE_LAYOUT)
   {
    return Tables.LCPProfileLayoutList;
   }

   if (t == TableType.VIRTUAL_GPI_RECEIVERS)
   {
    return Tables.interfaceDeviceVGPIList;
   }

   if (t == TableType.EMBER_PLUS_DEVICES)
   {
    return Tables.interfaceDeviceEmberPlusList;
   }

   if (t == TableType.GRASS_VALLEY_LDK_DEVICES)
   {
    return Tables.interfaceDeviceGrassValleyLDKList;
   }

   if (t == TableType.MODBUS_RTU_DEVICES)
   {
    return Tables.interfaceDeviceModbusRtuList;
   }

   if (t == TableType.MODBUS_ASCII_DEVICES)
   {
    return Tables.interfaceDeviceModbusAsciiList;
   }

   if (t == TableType.SMPTE_2110_DEVICES)
   {
    return Tables.interfaceDeviceSmpte2110List;
   }

   if (t == TableType.FUTURE_DEVICES)
   {
    return Tables.interfaceDeviceFutureList;
   }

   // Per-unit lists are found by Name against tableParam. The first match wins when names repeat.
   // If nothing matches, control falls through to the null at the end.
   if (t == TableType.GPI_OUTPUTS)
   {
    foreach (GPIOutputUnit gpioutunit in Tables.gpiOutList)
    {
     if (gpioutunit.Name == tableParam)
     {
      return gpioutunit.GPIOutput;
     }
    }
   }
   else
   if (t == TableType.LED_OUTPUTS)
   {
    // The same name lookup is used for the per-panel LED lists. An unmatched name gives null.
    foreach (CPanel cpanel in Tables.controlPanelList)
    {
     if (cpanel.Name == tableParam)
     {
      return cpanel.PanelLEDs;
     }
    }
   }
   else
   if (t == TableType.DISPLAYS)
   {
    return Tables.umdDeviceList;
   }
   else
   if (t == TableType.SOURCES)
   {
    return Tables.sourceList;
   }
   else
   if (t == TableType.DESTINATIONS)
   {
    return Tables.destList;
   }
   else
   if (t == TableType.INPUT_DEFINITIONS)
   {
    return Tables.inputDefinitionList;
   }
   else
   if (t == TableType.SIGNALS)
   {
    return Tables.interconnectList;
   }
   else
   if (t == TableType.RESOURCE_INPUT_ITEMS || t == TableType.RESOURCE_OUTPUT_ITEMS)
   {

   }
   else
   if (t == TableType.LEGACY_TALLY_AREAS)
   {
    return Tables.legacyTallyAreaList;
   }
   else
   if (t == TableType.MULTI_TALLY_AREAS)
   {
    return Tables.multiCRTallyAreaList;
   }
   else
   if (t == TableType.SINGLE_CR_TALLY_AREA_LIST)
   {
    // Only legacy areas are searched here. A multi control room area with the same name is not
    // found under this kind.
    foreach (TallyArea tallyarea in Tables.legacyTallyAreaList)
    {
     if (tallyarea.Name == tableParam)
     {
      return tallyarea._entryTable;
     }
    }
   }
   else
   if (t == TableType.MULTI_CR_TALLY_AREA_LIST)
   {
    foreach (TallyArea tallyarea in Tables.multiCRTallyAreaList)
    {
     if (tallyarea.Name == tableParam)
     {
      return tallyarea._entryTable;
     }
    }
   }
   else
   if (t == TableType.MONITOR_WALLS)
   {
    return Tables.monitorWallList;
   }
   else
   if (t == TableType.RCP_LAYOUTS)
   {
    return Tables.RCPLayoutList;
   }
   else
   if (t == TableType.RCP_BUTTON_GROUPS)
   {
    return Tables.RCPButtonGroupList;
   }
   else
   if (t == TableType.RCP_MACROS)
   {

   }
   else
   if (t == TableType.UMD_EXPRESSIONS)
   {
    return Tables.umdControlExpList;
   }
   else
   if (t == TableType.GPI_EXPRESSIONS)
   {
    return Tables.gpiControlExpList;
   }
   else
   if (t == TableType.LED_EXPRESSIONS)
   {
    return Tables.LEDControlExpList;
   }
   else
   if (t == TableType.CROSSPOINT_EXPRESSIONS)
   {
    return Tables.outputControlExpList;
   }
   else
   if (t == TableType.GLOBAL_EXPRESSIONS)
   {
    // The first extended global table whose Name equals tableParam supplies the entries. An
    // unmatched or null tableParam gives null.
    foreach (ExtendedGlobalTable extendedglobalexpressionlist in Tables.extendedGlobalExpList)
    {
     if (extendedglobalexpressionlist.Name == tableParam)
     {
      return extendedglobalexpressionlist.globalExpressionTableEntries;
     }
    }
   }
   else
   if (t == TableType.TALLY_MAPS)
   {
    return Tables.tallyMapList;
   }

   // Callers must handle null. It is returned for unmatched names and for kinds with no list here.
   return null;
  }


  //Get the current table type from the table in the datasource.
  //If we find a match we say that we know what table this is, otherwise we can't identify it.
  TableType GetCurrentTableType(IList table)
  {
   // Two kinds of test are mixed here. A type test matches any BindingList of that element type,
   // while an equality test matches only that one shared instance. The order matters where both
   // could apply.
   if (table is BindingList<TSISystem>)
   {
    return TableType.TSI_SYSTEMS;
   }

   if (table == PortDeviceList.swrPortDeviceList)
   {
    return TableType.SWR_PORTS;
   }

   if (table == PortDeviceList.rtrPortDeviceList)
   {
    return TableType.RTR_PORTS;
   }

   if (table == PortDeviceList.gpiPortDeviceList)
   {
    return TableType.PARALLEL_INTERFACE_PORTS;
   }

   if (table == PortDeviceList.umdPortDeviceList)
   {
    return TableType.UMD_PORTS;
   }

   if (table == PortDeviceList.lcpPortDeviceList)
   {
    return TableType.LCP_PORTS;
   }

   if (table == PortDeviceList.allPortDeviceList)
   {
    return TableType.ALL_PORTS;
   }

   if (table is BindingList<Parallel4211Device>)
   {
    return TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES;
   }

   if (table is BindingList<Parallel4212Device>)
   {
    return TableType.TXI_PARALLEL_INTERFACE_DEVICES;
   }

   if (table is BindingList<RCPDevice>)
   {
    return TableType.RCP_DEVICES;
   }

   if (table is BindingList<VirtualGPIDevice>)
   {
    return TableType.VIRTUAL_GPI_RECEIVERS;
   }

   if (table is BindingList<ParallelEmberPlusDevice>)
   {
    return TableType.EMBER_PLUS_DEVICES;
   }

   if (table is BindingList<ParallelGrassValleyLDKDevice>)
   {
    return TableType.GRASS_VALLEY_LDK_DEVICES;
   }

   if (table is BindingList<ParallelModbusRtuDevice>)
   {
    return TableType.MODBUS_RTU_DEVICES;
   }

   if (table is BindingList<ParallelModbusAsciiDevice>)
   {
    return TableType.MODBUS_ASCII_DEVICES;
   }

   if (table is BindingList<ParallelSmpte2110Device>)
   {
    return TableType.SMPTE_2110_DEVICES;
   }

   if (table is BindingList<ParallelFutureDevice>)
   {
    return TableType.FUTURE_DEVICES;
   }

   if (table is BindingList<GPIOutput>)
   {
    return TableType.GPI_OUTPUTS;
   }

   if (table is BindingList<CPanelLED>)
   {
    return TableType.LED_OUTPUTS;
   }

   if (table == Tables.umdDeviceList)
   {
    return TableType.DISPLAYS;
   }

   if (table == Tables.sourceList)
   {
    return TableType.SOURCES;
   }

   if (table == Tables.destList)
   {
    return TableType.DESTINATIONS;
   }

   if (table == Tables.inputDefinitionList)
   {
    return TableType.INPUT_DEFINITIONS;
   }

   if (table == Tables.interconnectList)
   {
    return TableType.SIGNALS;
   }

   // Any resource item list is first matched against each router's and null device's own in
   // and out lists by reference. A list owned by no such device gets the generic RESOURCE_IO_ITEMS
   // kind.
   if (table is BindingList<ResourceItemIO>)
   {
    foreach (TopologyObject topoDevice in Tables.switcherRouterDeviceList)
    {
     if (topoDevice.GetDeviceType() == PortDeviceType.ROUTER)
     {
      // A router with level info, a non-optional level and at least one level is searched level by
      // level. Otherwise only its default entry, indexed by null, is checked.
      if(topoDevice.GetResourceDeviceInfo() != null 
      && topoDevice.GetResourceDeviceInfo().OptionalLevel == false
      && topoDevice.Levels.Count > 0)
      {
       foreach (string s in topoDevice.Levels.GetLevels())
       {
        if (topoDevice[s]._resourceItemInList == table)
        {
         return TableType.RESOURCE_INPUT_ITEMS;
        }

        if (topoDevice[s]._resourceItemOutList == table)
        {
         return TableType.RESOURCE_OUTPUT_ITEMS;
        }
       }
      }
      else
      {
       if (topoDevice[null]._resourceItemInList == table)
       {
        return TableType.RESOURCE_INPUT_ITEMS;
       }

       if (topoDevice[null]._resourceItemOutList == table)
       {
        return TableType.RESOURCE_OUTPUT_ITEMS;
       }
      }
     }
     else
     if (topoDevice.GetDeviceType() == PortDeviceType.NONE)
     {
      if (topoDevice[null]._resourceItemInList == table)
      {
       return TableType.RESOURCE_INPUT_ITEMS;
      }

      if (topoDevice[null]._resourceItemOutList == table)
      {
       return TableType.RESOURCE_OUTPUT_ITEMS;
      }
     }
    }

    return TableType.RESOURCE_IO_ITEMS;
   }

   if (table == Tables.legacyTallyAreaList)
   {
    return TableType.LEGACY_TALLY_AREAS;
   }

   if (table == Tables.multiCRTallyAreaList)
   {
    return TableType.MULTI_TALLY_AREAS;
   }

   // Legacy areas are checked before multi control room areas, so a shared entry table reports as
   // single. An entry list owned by neither skips the rest of the else chain and ends as UNKNOWN.
   if (table is BindingList<TallyAreaEntry>)
   {
    foreach (TallyArea tallyarea in Tables.legacyTallyAreaList)
    {
     if (tallyarea._entryTable == table)
     {
      return TableType.SINGLE_CR_TALLY_AREA_LIST;
     }
    }

    foreach (TallyArea tallyarea in Tables.multiCRTallyAreaList)
    {
     if (tallyarea._entryTable == table)
     {
      return TableType.MULTI_CR_TALLY_AREA_LIST;
     }
    }
   }
   else
   if (table == Tables.monitorWallList)
   {
    return TableType.MONITOR_WALLS;
   }
   else
   if (table == Tables.RCPLayoutList)
   {
    return TableType.RCP_LAYOUTS;
   }
   else
   if (table is BindingList<RCPButtonGroup>)
   {
    return TableType.RCP_BUTTON_GROUPS;
   }
   else
   if (table is BindingList<RCPMacroDefinition>)
   {
    return TableType.RCP_MACROS;
   }
   else
   if (table == Tables.umdControlExpList.GetUnfilteredList())
   {
    //This is the global list (truly global version that is not in the extended list)
    //which is still handled using the original global expression list to keep it simple.
    return TableType.UMD_EXPRESSIONS;
   }
   else
   if (table == Tables.gpiControlExpList.GetUnfilteredList())
   {
    //This is the global list (truly global version that is not in the extended list)
    //which is still handled using the original global expression list to keep it simple.
    return TableType.GPI_EXPRESSIONS;
   }
   else
   if (table == Tables.LEDControlExpList.GetUnfilteredList())
   {
    //This is the global list (truly global version that is not in the extended list)
    //which is still handled using the original global expression list to keep it simple.
    return TableType.LED_EXPRESSIONS;
   }
   else
   if (table == Tables.outputControlExpList.GetUnfilteredList())
   {
    //This is the global list (truly global version that is not in the extended list)
    //which is still handled using the original global expression list to keep it simple.
    return TableType.CROSSPOINT_EXPRESSIONS;
   }
   else
   if (table is BindingList<GlobalExpression>)
   {
    return TableType.GLOBAL_EXPRESSIONS;
   }
   else
   if (table is BindingList<TallyMap>)
   {
    return TableType.TALLY_MAPS;
   }
   else
   if (table is BindingList<TallyMapInput>)
   {
    return TableType.TALLY_MAP_INPUTS;
   }
   else
   if (table is BindingList<GPIInputDefinition>)
   {
    return TableType.GPI_INPUT_DEFINITIONS;
   }

   // UNKNOWN is returned for null input and for any list not recognised above.
   return TableType.UNKNOWN;
  }

  // C# implementation of a tab select function for the area selection tabs.
  void SelectAreaTabPage(TabPage tabPage)
  {
   // IndexOf gives -1 for a page that is not in this tab control. The selection is then left
   // unchanged, with no exception.
   int index = areaSelectionTab.TabPages.IndexOf(tabPage);

   if (index >= 0)
   {
    areaSelectionTab.SelectedIndex = index;
   }
  }

  //These functions allow us to show or hide the top panels of the main console
  //application window. We still want to show the tab control and the table
  //control for sources and destinations.
  void ShowTitlePanels()
  {
   titlePanel.Visible = true;
   tableControlPanel.Visible = true;
   // The tab is placed under the panel after it becomes visible, so that Bottom reflects the shown
   // layout.
   resourceTableTab.Top = tableControlPanel.Bottom;

   // The tab fills the rest of the split panel. For example, a Panel2 height of 600 with the tab
   // top at 80 gives a height of 520.
   resourceTableTab.Height = splitContainerConsole.Panel2.Height - resourceTableTab.Top;
  }

  void HideTitlePanels()
  {
   titlePanel.Visible = false;
   tableControlPanel.Visible = false;
   // With both panels hidden, the tab moves to the top and takes the full Panel2 height.
   resourceTableTab.Top = 0;

   resourceTableTab.Height = splitContainerConsole.Panel2.Height;
  }
 }
}
