/*
 * Checks every table of the loaded session for errors, one section at a time, and reports the
 * outcome through the session validation form, which it waits for before it starts. A fixed array
 * pairs each section with a row checker, a whole-table checker, the list to check and the grid
 * view whose rows are prepared before each row check. One loop walks that array. Sections whose
 * data is split into per-unit, per-area, per-device or per-level lists get their own branches, and
 * the rest share a generic path. All errors gather in one ValidationResult, and validation stops
 * after the first section that leaves it invalid. The remaining methods are small menu handlers
 * and a helper that sets UpdateTree on every grid view.
 */
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// This is the Session Validate Thread function for checking input session file against
    /// the internal tables and checking for consistency. If errors are found then those errors
    /// are flagged to the user
    /// </summary>
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /// <summary>
        /// Polls on the calling thread until the validation form is open, then checks the sections
        /// in array order. It updates the form's section label and progress bar as it goes. At the
        /// end it either shows the errors in the form or closes the form and clears
        /// mainForm.sessionValidationForm.
        /// </summary>
        private void StartSessionValidation(frmTallySystem mainForm)
        {
            // One result collects errors across all sections. The loop condition reads its IsValid
            // before each new entry, so errors in one section keep every later section from
            // running.
            ValidationResult result = new ValidationResult();

            // Declared outside the loop because it must outlive it. When errors are found, the
            // grid view and table of the last entry processed, which is the failing one, are
            // handed to the result for display.
            SessionVerifyItem item = new SessionVerifyItem();

            // Starting at -1 makes the first computed percentage differ, so the first entry always
            // sends a progress update to the form.
            int progress, lastProgress = -1;

            // Waits until the form both exists and reports itself open, checking every 100 ms.
            // There is no timeout: if the form is never assigned or opened, this loop keeps
            // sleeping.
            while ((mainForm.sessionValidationForm == null) || (mainForm.sessionValidationForm.IsFormOpen() == false))
            {
                Thread.Sleep(100);
            }

            // Each entry holds a section, a row checker taking a list and a row index, a
            // whole-table checker taking a list, the list to check and a grid view. A section may
            // repeat with different lists, as PORT_DEVICES does for four device lists. A null list
            // means the branch for that section supplies the lists. A null checker is skipped only
            // in the generic branch and the tally map branch. GetUnfilteredList is called here,
            // once, while the array is built.
            SessionVerifyItem[] tableList = new SessionVerifyItem[]
            {
        new SessionVerifyItem(ValidationSection.TSI_SYSTEMS,SessionValidate_TSISystemsTable, SessionValidate_TSISystemsTable_UniqueCheck, TSISystemList.tsiSystemList, TSIGridView),

        new SessionVerifyItem(ValidationSection.PORT_DEVICES,  SessionValidate_PortDeviceTable, SessionValidate_PortDeviceTable_UniqueCheck,
            PortDeviceList.swrPortDeviceList, portDeviceGridView),
        new SessionVerifyItem(ValidationSection.PORT_DEVICES,  SessionValidate_PortDeviceTable, SessionValidate_PortDeviceTable_UniqueCheck,
            PortDeviceList.rtrPortDeviceList, portDeviceGridView),
        new SessionVerifyItem(ValidationSection.PORT_DEVICES,  SessionValidate_PortDeviceTable, SessionValidate_PortDeviceTable_UniqueCheck,
            PortDeviceList.umdPortDeviceList, portDeviceGridView),
        new SessionVerifyItem(ValidationSection.PORT_DEVICES, SessionValidate_PortDeviceTable, SessionValidate_PortDeviceTable_UniqueCheck,
            PortDeviceList.gpiPortDeviceList, portDeviceGridView),

        // Port Configuration
        new SessionVerifyItem(ValidationSection.PORT_CONFIG_PANEL, SessionValidate_PortConfigPanel, null,
            PortDeviceList.rtrPortDeviceList, portDeviceGridView),
        new SessionVerifyItem(ValidationSection.PORT_CONFIG_PANEL,  SessionValidate_PortConfigPanel, null,
            PortDeviceList.swrPortDeviceList, portDeviceGridView),
        new SessionVerifyItem(ValidationSection.PORT_CONFIG_PANEL, SessionValidate_PortConfigPanel, null,
            PortDeviceList.umdPortDeviceList, portDeviceGridView),

         new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDevice4211List, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES,  SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDevice4212List, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDeviceRCPList, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDeviceVGPIList, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDeviceEmberPlusList, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDeviceGrassValleyLDKList, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDeviceModbusRtuList, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDeviceModbusAsciiList, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDeviceSmpte2110List, ParallelDeviceGridView),
        new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, SessionValidate_ParallelInterfaceTable, SessionValidate_ParallelInterfaceTable_UniqueCheck,
            Tables.interfaceDeviceFutureList, ParallelDeviceGridView),

        // Tally Inputs
        new SessionVerifyItem(ValidationSection.DISPLAY_UNITS,  SessionValidate_UMDDeviceTable, SessionValidate_UMDDeviceTable_UniqueCheck, Tables.umdDeviceList, UMDGridView),

        // Input Configuration
        new SessionVerifyItem(ValidationSection.INTERCONNECTS, SessionValidate_InterconnectTable, SessionValidate_InterconnectTable_UniqueCheck,
            Tables.interconnectList, signalGridView),

        // Sources
        new SessionVerifyItem(ValidationSection.SOURCES, SessionValidate_SourceTable, SessionValidate_SourceTable_UniqueCheck, Tables.sourceList, sourceGridView),

        // Destinations
        new SessionVerifyItem(ValidationSection.DESTINATION_DEFINITIONS, SessionValidate_DestinationTable, SessionValidate_DestinationTable_UniqueCheck, Tables.destList, destGridView),

        // Input Configuration
        new SessionVerifyItem(ValidationSection.INPUT_DEFINITIONS, SessionValidate_InputDefinitionTable, SessionValidate_InputDefinitionTable_UniqueCheck,
            Tables.inputDefinitionList, inputDefnGridView),
        new SessionVerifyItem(ValidationSection.RESOURCE_ITEM_INPUTS, SessionValidate_ResourceIOTable, SessionValidate_ResourceIOTable_UniqueCheck,
           null, resIOGridView),
        new SessionVerifyItem(ValidationSection.RESOURCE_ITEM_OUTPUTS, SessionValidate_ResourceIOTable, SessionValidate_ResourceIOTable_UniqueCheck,
            null, resIOGridView),

        new SessionVerifyItem(ValidationSection.GPI_INPUT_DEFINITIONS, SessionValidate_GPIInputDefinitionTable, SessionValidate_GPIInputDefinitionTable_UniqueCheck,
            null, GPIInputDefinitionGridView),

        // GPI Output
        new SessionVerifyItem(ValidationSection.GPI_OUTPUTS, SessionValidate_GPIOutputTable, SessionValidate_GPIOutputTable_UniqueCheck,
            null, GPIOutGridView),
        new SessionVerifyItem(ValidationSection.CONTROL_PANELS, SessionValidate_GPIOutputTable, SessionValidate_GPIOutputTable_UniqueCheck,
            null, GPIOutGridView),

        // Tally Area List
        new SessionVerifyItem(ValidationSection.TALLY_AREAS_LIST, null, SessionValidate_TallyAreasListTable_UniqueCheck,
            Tables.legacyTallyAreaList, tallyAreasListGridView),

        // Tally Area(s)
        new SessionVerifyItem(ValidationSection.TALLY_AREA, SessionValidate_TallyAreaEntryTable, SessionValidate_TallyAreaEntryTable_UniqueCheck,
            null, tallyAreaGridView),

        // Tally Map
        new SessionVerifyItem(ValidationSection.MONITOR_WALL, SessionValidate_MonitorWallTable, SessionValidate_MonitorWallTable_UniqueCheck,
            Tables.monitorWallList, monitorWallGridView),
        new SessionVerifyItem(ValidationSection.RCP_LAYOUT, SessionValidate_RCPLayoutsTable, SessionValidate_RCPLayoutsTable_UniqueCheck,
            Tables.RCPLayoutList, monitorWallGridView),

        // Macro Editor
        new SessionVerifyItem(ValidationSection.RCP_MACROS, SessionValidate_RCPMacroDefinitionTable, SessionValidate_RCPMacroDefinitionTable_UniqueCheck,
            null, macroEditorGridView),
        new SessionVerifyItem(ValidationSection.TALLY_MAP_INPUTS, null, SessionValidate_TallyMapInputTable_UniqueCheck,
            null, tallyMapInputsGridView),

        // Device Control Expressions
        new SessionVerifyItem(ValidationSection.CONTROL_EXPRESSIONS, SessionValidate_StatusDeviceControlExpressionsTable, SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck,
            Tables.umdControlExpList.GetUnfilteredList(), deviceExpGridView),
        new SessionVerifyItem(ValidationSection.CONTROL_EXPRESSIONS, SessionValidate_StatusDeviceControlExpressionsTable, SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck,
            Tables.gpiControlExpList.GetUnfilteredList(), deviceExpGridView),
        new SessionVerifyItem(ValidationSection.CONTROL_EXPRESSIONS, SessionValidate_StatusDeviceControlExpressionsTable, SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck,
            Tables.LEDControlExpList.GetUnfilteredList(), deviceExpGridView),

        // Output Control Expressions
        new SessionVerifyItem(ValidationSection.OUTPUT_CONTROL_EXPRESSIONS, SessionValidate_OutputControlExpressionsTable, SessionValidate_OutputControlExpressionsTable_UniqueCheck,
            Tables.outputControlExpList.GetUnfilteredList(), outCtrlGridView),

        // Global Expressions
        new SessionVerifyItem(ValidationSection.GLOBAL_EXPRESSIONS, SessionValidate_GlobalExpressionsTable, SessionValidate_GlobalExpressionsTable_UniqueCheck,
            null, globExpGridView),

        new SessionVerifyItem(ValidationSection.LCP_PROFILE_SETUP, SessionValidate_LcpProfileSetupTable, SessionValidate_LcpProfileSetupTable_UniqueCheck,
            Tables.LCPProfileList, lcpProfileSetupGridView),

        new SessionVerifyItem(ValidationSection.LCP_PROFILE_LAYOUT, SessionValidate_LcpProfileLayoutTable, SessionValidate_LcpProfileLayoutTable_UniqueCheck,
           Tables.LCPProfileLayoutList, monitorWallGridView),

        new SessionVerifyItem(ValidationSection.LCP_PANEL_LAYOUT, SessionValidate_LcpPanelLayoutTable, SessionValidate_LcpPanelLayoutTable_UniqueCheck,
           Tables.LCPPanelLayoutList, monitorWallGridView)

            };

            // Runs entries in array order while the result stays valid. A failing section still
            // finishes its own branch, the progress update and the grid view reset before the loop
            // test ends the run.
            for (int i = 0; i < tableList.Length && result.IsValid; i++)
            {
                // item.table is overwritten inside the per-unit branches. After the loop it
                // therefore names the specific list that was checked last, not the entry's
                // original list.
                item = tableList[i];

                // Percentage of entries finished, using integer division. With the 42 entries
                // above, the first entry gives 100/42 = 2, the 21st gives 2100/42 = 50 and the
                // last gives 4200/42 = 100.
                progress = ((i + 1) * 100) / tableList.Length;

                // Cell-content validation on this entry's grid view stays off while its rows are
                // checked and is switched back on at the end of the same iteration. Several
                // entries share one grid view, so it is toggled once per entry.
                item.gridView.CellContentValidate = false;

                // Tells the form which section is being checked before any of its rows are
                // processed.
                mainForm.sessionValidationForm.SetValidationSection(item.validationSection);

                // The GPIO Outputs are unit based, so each table is compared to the rows in a single GPI Interface Unit
                if (item.validationSection == ValidationSection.GPI_OUTPUTS)
                {
                    // Each GPI interface unit carries its own output list, and each is checked
                    // with this entry's two checkers. Units that are null or have no InterfaceUnit
                    // are skipped.
                    foreach (GPIOutputUnit unit in Tables.gpiOutList)
                    {

                        if (unit != null && unit.InterfaceUnit != null)
                        {
                            // Stored so that, if this unit fails, the error display receives this
                            // unit's list as its DataSource.
                            item.table = unit.GPIOutput;
                            // Names the unit being checked, so its errors can be told apart from
                            // those of other units.
                            result.TableParams = unit.InterfaceUnit.Name;

                            // Every row of the unit is checked, even after a row has produced
                            // errors. The decision to stop is made only after the whole-table
                            // check.
                            for (int rowIndex = 0; rowIndex < unit.GPIOutput.Count; rowIndex++)
                            {
                                // Prepares the shared grid view for this row index before the row
                                // checker runs. The out value is discarded.
                                InitializePassiveValidation(item.gridView, rowIndex, out _);

                                result.AppendListOfErrors(item.verifyRowFunction(unit.GPIOutput, rowIndex).GetErrorList());
                            }

                            // The whole-table check runs once per unit, after all of its rows.
                            result.AppendListOfErrors(item.verifyFullTableFunction(unit.GPIOutput).GetErrorList());

                            if (result.IsValid == false)
                            {
                                // Leaves only the unit loop. The outer for loop then stops on its
                                // IsValid test.
                                break;
                            }
                        }
                    }                    
                }
                // The Control Panels are unit based, so each table is compared to the rows in a single Control Panel
                else if (item.validationSection == ValidationSection.CONTROL_PANELS)
                {
                    // Reuses the GPI output checkers, but applies them to each control panel's LED
                    // list. Panels that are null or have no ControlPanel are skipped.
                    foreach (CPanel unit in Tables.controlPanelList)
                    {
                        if (unit != null && unit.ControlPanel != null)
                        {
                            // Points the reported table at this panel's LED list, so a failure is
                            // shown against the panel being checked.
                            item.table = unit.PanelLEDs;
                            result.TableParams = unit.ControlPanel.Name;

                            for (int rowIndex = 0; rowIndex < unit.PanelLEDs.Count; rowIndex++)
                            {
                                InitializePassiveValidation(item.gridView, rowIndex, out _);

                                result.AppendListOfErrors(item.verifyRowFunction(unit.PanelLEDs, rowIndex).GetErrorList());
                            }

                            result.AppendListOfErrors(item.verifyFullTableFunction(unit.PanelLEDs).GetErrorList());

                            if (result.IsValid == false)
                            {
                                // Leaves the panel loop. The outer for loop then ends on its
                                // IsValid test.
                                break;
                            }
                        }
                    }
                }
                else if (item.validationSection == ValidationSection.TALLY_AREA)
                {
                    // Checks the legacy area list first and then the multi-CR list, each area
                    // against its own entry table.
                    foreach (BindingList<TallyArea> _tallyAreaList in new BindingList<TallyArea>[] { Tables.legacyTallyAreaList, Tables.multiCRTallyAreaList })
                    {
                        // Stops before the multi-CR list if a legacy area already failed.
                        if (result.IsValid == false)
                        {
                            break;
                        }

                        // The list is stored here first. Each area below replaces it with its own
                        // entry table, so on failure DataSource is the failing area's entries.
                        item.table = _tallyAreaList;

                        foreach (TallyArea tallyArea in _tallyAreaList)
                        {
                            // Each area's own entry table replaces the list stored above.
                            item.table = tallyArea._entryTable;
                            result.TableParams = tallyArea.Name;

                            for (int rowIndex = 0; rowIndex < tallyArea._entryTable.Count; rowIndex++)
                            {
                                InitializePassiveValidation(item.gridView, rowIndex, out _);

                                result.AppendListOfErrors(item.verifyRowFunction(tallyArea._entryTable, rowIndex).GetErrorList());
                            }

                            result.AppendListOfErrors(item.verifyFullTableFunction(tallyArea._entryTable).GetErrorList());

                            if (result.IsValid == false)
                            {
                                // Leaves the area loop of the current list. The check at the top
                                // of the list loop then skips the remaining list.
                                break;
                            }
                        }
                    }
                }
                else if (item.validationSection == ValidationSection.GPI_INPUT_DEFINITIONS)
                {
                    // The same parallel interface lists as the device entries above. Each device
                    // carries its own GPI input definition table.
                    foreach (IList tableList2 in new IList[] { Tables.interfaceDevice4211List, Tables.interfaceDevice4212List, Tables.interfaceDeviceRCPList,
                        Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceModbusRtuList,
                        Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceFutureList})
                    {                        
                        if (result.IsValid == false)
                        {
                            break;
                        }

                        foreach (ParallelInterfaceDevice parallelInterfaceDevice in tableList2)
                        {
                            // Each device's own input definition table is what gets checked and,
                            // on failure, displayed.
                            item.table = parallelInterfaceDevice.GPIInputDefTable;
                            result.TableParams = parallelInterfaceDevice.Name;

                            for (int rowIndex = 0; rowIndex < parallelInterfaceDevice.GPIInputDefTable.Count; rowIndex++)
                            {
                                InitializePassiveValidation(item.gridView, rowIndex, out _);

                                result.AppendListOfErrors(item.verifyRowFunction(parallelInterfaceDevice.GPIInputDefTable, rowIndex).GetErrorList());
                            }

                            result.AppendListOfErrors(item.verifyFullTableFunction(parallelInterfaceDevice.GPIInputDefTable).GetErrorList());

                            if (result.IsValid == false)
                            {
                                // This leaves only the device loop of the current list. The loop
                                // over the remaining lists then stops on its IsValid test.
                                break;
                            }
                        }
                    }
                }
                else if (item.validationSection == ValidationSection.RESOURCE_ITEM_INPUTS)
                {
                    // Resource input tables are stored per switcher/router device. A device with
                    // levels has one table per level, and a device without levels has a single
                    // table, reached through the indexer with a null key.
                    foreach (TopologyObject deviceModel in Tables.switcherRouterDeviceList)
                    { 
                        // Placed before each device so that a failure inside the level loop, whose
                        // break leaves only that inner loop, also stops the device loop.
                        if (result.IsValid == false)
                        {
                            break;
                        }

                        if (deviceModel.Levels.Count > 0)
                        {
                            foreach (string level in deviceModel.Levels.GetLevels())
                            {
                                item.table = deviceModel[level]._resourceItemInList;
                                // The node name includes the level in brackets. For a device named
                                // A at level L, the third argument is "A[L]".
                                result.TableParams = NodeName.Generate("Hardware", "ResourceItemIn", deviceModel.Name + "[" + level + "]");

                                for (int rowIndex = 0; rowIndex < deviceModel[level]._resourceItemInList.Count; rowIndex++)
                                {
                                    InitializePassiveValidation(item.gridView, rowIndex, out _);

                                    result.AppendListOfErrors(item.verifyRowFunction(deviceModel[level]._resourceItemInList, rowIndex).GetErrorList());
                                }

                                result.AppendListOfErrors(item.verifyFullTableFunction(deviceModel[level]._resourceItemInList).GetErrorList());

                                if (result.IsValid == false)
                                {
                                    // Leaves the level loop only. The device loop stops at its
                                    // IsValid check on its next pass.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A device without levels is looked up with a null level key, and its
                            // single input table is checked.
                            item.table = deviceModel[null]._resourceItemInList;
                            // Without a level, the node name uses the device name alone.
                            result.TableParams = NodeName.Generate("Hardware", "ResourceItemIn", deviceModel.Name);

                            for (int rowIndex = 0; rowIndex < deviceModel[null]._resourceItemInList.Count; rowIndex++)
                            {
                                result.AppendListOfErrors(item.verifyRowFunction(deviceModel[null]._resourceItemInList, rowIndex).GetErrorList());
                            }

                            result.AppendListOfErrors(item.verifyFullTableFunction(deviceModel[null]._resourceItemInList).GetErrorList());

                            if (result.IsValid == false)
                            {
                                // Here the break leaves the device loop directly, because there is
                                // no inner level loop.
                                break;
                            }
                        }
                    }
                }
                else if (item.validationSection == ValidationSection.RESOURCE_ITEM_OUTPUTS)
                {
                    // Mirrors the resource input branch, using each device's output lists and
                    // "ResourceItemOut" in the node name.
                    foreach (TopologyObject deviceModel in Tables.switcherRouterDeviceList)
                    {
                        // Stops the device loop when a failure inside the level loop only broke
                        // out of that inner loop.
                        if (result.IsValid == false)
                        {
                            break;
                        }

                        if (deviceModel.Levels.Count > 0)
                        {
                            // One output table per level, named as "device[level]" in the node
                            // name.
                            foreach (string level in deviceModel.Levels.GetLevels())
                            {
                                item.table = deviceModel[level]._resourceItemOutList;
                                result.TableParams = NodeName.Generate("Hardware", "ResourceItemOut", deviceModel.Name + "[" + level + "]");

                                for (int rowIndex = 0; rowIndex < deviceModel[level]._resourceItemOutList.Count; rowIndex++)
                                {
                                    InitializePassiveValidation(item.gridView, rowIndex, out _);

                                    result.AppendListOfErrors(item.verifyRowFunction(deviceModel[level]._resourceItemOutList, rowIndex).GetErrorList());
                                }

                                result.AppendListOfErrors(item.verifyFullTableFunction(deviceModel[level]._resourceItemOutList).GetErrorList());

                                if (result.IsValid == false)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A device without levels has one output table, reached with a null
                            // level key.
                            item.table = deviceModel[null]._resourceItemOutList;
                            result.TableParams = NodeName.Generate("Hardware", "ResourceItemOut", deviceModel.Name);

                            for (int rowIndex = 0; rowIndex < deviceModel[null]._resourceItemOutList.Count; rowIndex++)
                            {
                                result.AppendListOfErrors(item.verifyRowFunction(deviceModel[null]._resourceItemOutList, rowIndex).GetErrorList());
                            }

                            result.AppendListOfErrors(item.verifyFullTableFunction(deviceModel[null]._resourceItemOutList).GetErrorList());

                            if (result.IsValid == false)
                            {
                                break;
                            }
                        }
                    }
                }
                else if (item.validationSection == ValidationSection.GLOBAL_EXPRESSIONS)
                {
                    // Each extended global table is checked through the list its GetUnfilteredList
                    // returns. The same call supplies the reported table, the row count, the rows
                    // and the whole-table check.
                    foreach (ExtendedGlobalTable deviceModel in Tables.extendedGlobalExpList)
                    {
                        item.table = deviceModel.globalExpressionTableEntries.GetUnfilteredList();
                        // Names the global table, so its errors can be told apart from those of
                        // other global tables.
                        result.TableParams = deviceModel.Name;

                        for (int rowIndex = 0; rowIndex < deviceModel.globalExpressionTableEntries.GetUnfilteredList().Count; rowIndex++)
                        {
                            InitializePassiveValidation(item.gridView, rowIndex, out _);

                            result.AppendListOfErrors(item.verifyRowFunction(deviceModel.globalExpressionTableEntries.GetUnfilteredList(), rowIndex).GetErrorList());
                        }

                        result.AppendListOfErrors(item.verifyFullTableFunction(deviceModel.globalExpressionTableEntries.GetUnfilteredList()).GetErrorList());

                        if (result.IsValid == false)
                        {
                            // Ends the loop over global tables once errors are present.
                            break;
                        }
                    }
                }
                else if (item.validationSection == ValidationSection.RCP_MACROS)
                {
                    // Each RCP button group's assigned macro list is checked as its own table.
                    foreach (RCPButtonGroup rcpButtonGroupList in Tables.RCPButtonGroupList)
                    {
                        // Sets the reported table to this group's macro list, so a failure is
                        // displayed against the group being checked.
                        item.table = rcpButtonGroupList.GetAssignedMacroList();
                        result.TableParams = rcpButtonGroupList.Name;

                        for (int rowIndex = 0; rowIndex < rcpButtonGroupList.GetAssignedMacroList().Count; rowIndex++)
                        {
                            InitializePassiveValidation(item.gridView, rowIndex, out _);

                            result.AppendListOfErrors(item.verifyRowFunction(rcpButtonGroupList.GetAssignedMacroList(), rowIndex).GetErrorList());
                        }

                        result.AppendListOfErrors(item.verifyFullTableFunction(rcpButtonGroupList.GetAssignedMacroList()).GetErrorList());

                        if (result.IsValid == false)
                        {
                            break;
                        }
                    }
                }
                else if (item.validationSection == ValidationSection.TALLY_MAP_INPUTS)
                {
                    // The tally map entry has no row checker, so each non-null map gets only the
                    // whole-table check, run on its inputs list.
                    foreach (TallyMap tallyMapList in Tables.tallyMapList)
                    {
                        if (tallyMapList != null)
                        {
                            item.table = tallyMapList.GetTallyMapInputs();
                            result.TableParams = tallyMapList.Name;

                            // item.table is passed here because it was just set to this map's
                            // inputs.
                            result.AppendListOfErrors(item.verifyFullTableFunction(item.table).GetErrorList());

                            if (result.IsValid == false)
                            {
                                break;
                            }
                        }                       
                    }
                }
                else
                {
                    // Generic path for entries with one fixed list. An entry without a list is
                    // skipped, and either checker may be null and is then left out.
                    if (item.table != null)
                    {
                        if (item.verifyRowFunction != null)
                        {
                            // Rows are checked and prepared in order, and the whole-table check
                            // follows. This is the same pattern the per-unit branches use.
                            for (int rowIndex = 0; rowIndex < item.table.Count; rowIndex++)
                            {
                                InitializePassiveValidation(item.gridView, rowIndex, out _);

                                result.AppendListOfErrors(item.verifyRowFunction(item.table, rowIndex).GetErrorList());
                            }
                        }

                        if (item.verifyFullTableFunction != null)
                        {
                            result.AppendListOfErrors(item.verifyFullTableFunction(item.table).GetErrorList());
                        }
                    }
                }

                // Only changed percentages are sent. With 42 entries, each step raises the value
                // by 2 or 3, so every entry reports. Repeated values, and skipped updates, appear
                // only once there are more than 100 entries.
                if (progress != lastProgress)
                {
                    lastProgress = progress;
                    mainForm.sessionValidationForm.SetProgress(progress);
                }

                // Turns cell-content validation back on for this entry's grid view before the next
                // entry, or the end of the run, even when this entry failed.
                item.gridView.CellContentValidate = true;
            }

            // If any errors
            if (result.IsValid == false)
            {
                // Gives the error display the failing entry's grid view and the specific list last
                // checked, so the errors can be related to the rows shown.
                result.GridView = item.gridView;
                result.DataSource = item.table;

                // On failure the form stays open, showing the error grid and a details button, and
                // mainForm keeps its reference to the form.
                mainForm.sessionValidationForm.SetAlternateText("Validation errors were found");
                mainForm.sessionValidationForm.PopulateErrorGrid(result);
                mainForm.sessionValidationForm.ShowDetailsButton(true);
            }
            else
            {
                // On success the form is closed through its cross-thread close, and the reference
                // is cleared. A later run then waits again until a new form is assigned and open.
                mainForm.sessionValidationForm.CrossThreadSafeClose();
                mainForm.sessionValidationForm = null;
            }
        }

        /// <summary>
        /// Shows the interface customization dialog modally. The handler blocks until the dialog
        /// closes and ignores the dialog result.
        /// </summary>
        private void customizeInterfaceToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // For Mono: disposed once closed (see aboutToolStripMenuItem_Click).
            using (frmCustomInterface intForm = new frmCustomInterface())
            {
                intForm.ShowDialog();
            }
        }

        /// <summary>
        /// The Copy menu item hands all work to CopySelectionToClipboard.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            CopySelectionToClipboard();
        }

        /// <summary>
        /// The Paste menu item hands all work to PasteSelectionFromClipboard.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            PasteSelectionFromClipboard();
        }

        /// <summary>
        /// Sets UpdateTree to the same value on every grid view in gridViewList, so callers can
        /// switch that behaviour for all tables at once.
        /// </summary>
        private void SetUpdateTreeForAllTables(bool state)
        {
            foreach (DynamicTableGridView gv in gridViewList)
            {
                gv.UpdateTree = state;
            }
        }
    }
}
