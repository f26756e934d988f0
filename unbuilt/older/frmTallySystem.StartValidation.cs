/*
 * Checks every configuration table of the tally system, row by row and as whole tables, and
 * reports progress and errors to a separate session validation form; it also holds a few small
 * menu handlers. StartSessionValidation first waits for that form to open, then builds a list of
 * SessionVerifyItem entries, each pairing a section, a row verifier, a whole-table verifier, a
 * table and the grid view that shows it. It runs the entries in order, collects errors in one
 * ValidationResult and stops after the first entry that leaves the result invalid. Sections whose
 * rows are spread over many owners, such as GPI outputs, control panels, tally areas and resource
 * items, are walked owner by owner. At the end the form either shows the errors together with the
 * failing grid and table, or is closed and its reference cleared.
 */
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using StackExchange.Redis;
using System.Collections.Concurrent;
using System.Data.Common;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Runs the whole session check against the form passed in and leaves either an error
        /// display or a closed validation form. The method polls with Thread.Sleep, so it blocks
        /// whichever thread calls it until the validation form is open and every checked section
        /// has been processed.
        /// </summary>
        private void StartSessionValidation(frmTallySystem mainForm)
        {
            // Percentage of entries finished, counting the current one; it is set at the top of
            // each pass before anything reads it.
            int updatePercentage;
            // Starts at -1, which no computed percentage can equal, so the first entry's progress
            // is always reported.
            int lastPercentage = -1;
            // Receives InitializePassiveValidation's out value; the caller has to supply a
            // variable for it.
            bool pagnationValidate;
            // One result object is shared by all sections, so errors pile up across tables.
            // TableParams is overwritten with the name of the table currently being checked, and
            // the outer loop stops as soon as IsValid reads false.
            ValidationResult validationResult = new ValidationResult();
            // Declared outside the loop so that after the loop it still holds the last entry
            // processed. On failure that entry supplies the grid and table handed to the error
            // display.
            SessionVerifyItem sessionVerifyItem = default(SessionVerifyItem);

            //wait for a session validation form to startup
            while ((mainForm.sessionValidationForm == null) || !mainForm.sessionValidationForm.IsFormOpen())
            {
                // Polls ten times a second until the form reference is set and the form reports
                // itself open. If the form is never created or never opens, this loop never ends.
                Thread.Sleep(100);
            }

            //create list of tables that need to be validated
            SessionVerifyItem[] sessionVerifyItems = new SessionVerifyItem[]
            {
                new SessionVerifyItem(ValidationSection.TSI_SYSTEMS,           new SessionVerifyRow(SessionValidate_TSISystemsTable            ), new SessionVerifyFullTable(SessionValidate_TSISystemsTable_UniqueCheck          ), TSISystemList.tsiSystemList,    TSIGridView),
                new SessionVerifyItem(ValidationSection.PORT_DEVICES,          new SessionVerifyRow(SessionValidate_PortDeviceTable            ), new SessionVerifyFullTable(SessionValidate_PortDeviceTable_UniqueCheck          ), PortDeviceList.swrPortDeviceList,portDeviceGridView),
                new SessionVerifyItem(ValidationSection.PORT_DEVICES,          new SessionVerifyRow(SessionValidate_PortDeviceTable            ), new SessionVerifyFullTable(SessionValidate_PortDeviceTable_UniqueCheck          ), PortDeviceList.rtrPortDeviceList,portDeviceGridView),
                new SessionVerifyItem(ValidationSection.PORT_DEVICES,          new SessionVerifyRow(SessionValidate_PortDeviceTable            ), new SessionVerifyFullTable(SessionValidate_PortDeviceTable_UniqueCheck          ), PortDeviceList.umdPortDeviceList,portDeviceGridView),
                new SessionVerifyItem(ValidationSection.PORT_DEVICES,          new SessionVerifyRow(SessionValidate_PortDeviceTable            ), new SessionVerifyFullTable(SessionValidate_PortDeviceTable_UniqueCheck          ), PortDeviceList.gpiPortDeviceList,portDeviceGridView),
                new SessionVerifyItem(ValidationSection.PORT_CONFIG_PANEL,     new SessionVerifyRow(SessionValidate_PortConfigPanel            ),  null                                                                               , PortDeviceList.rtrPortDeviceList, portDeviceGridView),
                new SessionVerifyItem(ValidationSection.PORT_CONFIG_PANEL,     new SessionVerifyRow(SessionValidate_PortConfigPanel            ),  null                                                                               , PortDeviceList.swrPortDeviceList, portDeviceGridView),
                new SessionVerifyItem(ValidationSection.PORT_CONFIG_PANEL,     new SessionVerifyRow(SessionValidate_PortConfigPanel            ),  null                                                                               , PortDeviceList.umdPortDeviceList, portDeviceGridView),

                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDevice4211List           , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDevice4212List           , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDeviceRCPList            , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDeviceVGPIList           , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDeviceEmberPlusList      , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDeviceGrassValleyLDKList  , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDeviceModbusRtuList       , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDeviceModbusAsciiList     , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDeviceSmpte2110List     , ParallelDeviceGridView),
                new SessionVerifyItem(ValidationSection.PARALLEL_INTERFACE_DEVICES, new SessionVerifyRow(SessionValidate_ParallelInterfaceTable    ), new SessionVerifyFullTable(SessionValidate_ParallelInterfaceTable_UniqueCheck  ), Tables.interfaceDeviceFutureList        , ParallelDeviceGridView),
				new SessionVerifyItem(ValidationSection.DISPLAY_UNITS,          new SessionVerifyRow(SessionValidate_UMDDeviceTable             ), new SessionVerifyFullTable(SessionValidate_UMDDeviceTable_UniqueCheck           ), Tables.umdDeviceList                             , UMDGridView),
                new SessionVerifyItem(ValidationSection.INTERCONNECTS,         new SessionVerifyRow(SessionValidate_InterconnectTable          ), new SessionVerifyFullTable(SessionValidate_InterconnectTable_UniqueCheck        ), Tables.interconnectList                          , signalGridView),
                new SessionVerifyItem(ValidationSection.SOURCES,               new SessionVerifyRow(SessionValidate_SourceTable                ), new SessionVerifyFullTable(SessionValidate_SourceTable_UniqueCheck              ), Tables.sourceList                                , sourceGridView),
                new SessionVerifyItem(ValidationSection.DESTINATION_DEFINITIONS,new SessionVerifyRow(SessionValidate_DestinationTable            ), new SessionVerifyFullTable(SessionValidate_DestinationTable_UniqueCheck         ), Tables.destList                                  , destGridView),
                new SessionVerifyItem(ValidationSection.INPUT_DEFINITIONS,     new SessionVerifyRow(SessionValidate_InputDefinitionTable       ), new SessionVerifyFullTable(SessionValidate_InputDefinitionTable_UniqueCheck     ), Tables.inputDefinitionList                       , inputDefnGridView),
                new SessionVerifyItem(ValidationSection.RESOURCE_ITEM_INPUTS,  new SessionVerifyRow(SessionValidate_ResourceIOTable            ), new SessionVerifyFullTable(SessionValidate_ResourceIOTable_UniqueCheck          ), null                                             , resIOGridView),
                new SessionVerifyItem(ValidationSection.RESOURCE_ITEM_OUTPUTS, new SessionVerifyRow(SessionValidate_ResourceIOTable            ), new SessionVerifyFullTable(SessionValidate_ResourceIOTable_UniqueCheck          ), null                                             , resIOGridView),
                new SessionVerifyItem(ValidationSection.GPI_INPUT_DEFINITIONS, new SessionVerifyRow(SessionValidate_GPIInputDefinitionTable   ), new SessionVerifyFullTable(SessionValidate_GPIInputDefinitionTable_UniqueCheck ), null                                             , GPIInputDefinitionGridView),
                new SessionVerifyItem(ValidationSection.GPI_OUTPUTS,           new SessionVerifyRow(SessionValidate_GPIOutputTable             ), new SessionVerifyFullTable(SessionValidate_GPIOutputTable_UniqueCheck           ), null                                             ,GPIOutGridView),
                new SessionVerifyItem(ValidationSection.CONTROL_PANELS,        new SessionVerifyRow(SessionValidate_GPIOutputTable             ), new SessionVerifyFullTable(SessionValidate_GPIOutputTable_UniqueCheck           ), null                                             ,GPIOutGridView),
                new SessionVerifyItem(ValidationSection.TALLY_AREAS_LIST,      null,                                                              new SessionVerifyFullTable(SessionValidate_TallyAreasListTable_UniqueCheck      ), Tables.legacyTallyAreaList                       , tallyAreasListGridView),
                new SessionVerifyItem(ValidationSection.TALLY_AREA,            new SessionVerifyRow(SessionValidate_TallyAreaEntryTable         ), new SessionVerifyFullTable(SessionValidate_TallyAreaEntryTable_UniqueCheck      ), null                                             , tallyAreaGridView),
                new SessionVerifyItem(ValidationSection.MONITOR_WALL,          new SessionVerifyRow(SessionValidate_MonitorWallTable           ), new SessionVerifyFullTable(SessionValidate_MonitorWallTable_UniqueCheck         ), Tables.monitorWallList                           , monitorWallGridView),
                new SessionVerifyItem(ValidationSection.RCP_LAYOUT,            new SessionVerifyRow(SessionValidate_RCPLayoutsTable            ), new SessionVerifyFullTable(SessionValidate_RCPLayoutsTable_UniqueCheck          ), Tables.RCPLayoutList                             , monitorWallGridView),
                new SessionVerifyItem(ValidationSection.RCP_MACROS,            new SessionVerifyRow(SessionValidate_RCPMacroDefinitionTable    ), new SessionVerifyFullTable(SessionValidate_RCPMacroDefinitionTable_UniqueCheck  ), null,                                              macroEditorGridView),
                new SessionVerifyItem(ValidationSection.TALLY_MAP_INPUTS,      null,                                                              new SessionVerifyFullTable(SessionValidate_TallyMapInputTable_UniqueCheck       ), null,                                              tallyMapInputsGridView),
                new SessionVerifyItem(ValidationSection.CONTROL_EXPRESSIONS,   new SessionVerifyRow(SessionValidate_StatusDeviceControlExpressionsTable),   new SessionVerifyFullTable(SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck), Tables.umdControlExpList.GetUnfilteredList(),   deviceExpGridView),
                new SessionVerifyItem(ValidationSection.CONTROL_EXPRESSIONS,   new SessionVerifyRow(SessionValidate_StatusDeviceControlExpressionsTable),   new SessionVerifyFullTable(SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck), Tables.gpiControlExpList.GetUnfilteredList(),   deviceExpGridView),
                new SessionVerifyItem(ValidationSection.CONTROL_EXPRESSIONS,   new SessionVerifyRow(SessionValidate_StatusDeviceControlExpressionsTable),   new SessionVerifyFullTable(SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck), Tables.LEDControlExpList.GetUnfilteredList(),   deviceExpGridView),
                new SessionVerifyItem(ValidationSection.OUTPUT_CONTROL_EXPRESSIONS, new SessionVerifyRow(SessionValidate_OutputControlExpressionsTable ), new SessionVerifyFullTable(SessionValidate_OutputControlExpressionsTable_UniqueCheck), Tables.outputControlExpList.GetUnfilteredList(), outCtrlGridView),
                new SessionVerifyItem(ValidationSection.GLOBAL_EXPRESSIONS,    new SessionVerifyRow(SessionValidate_GlobalExpressionsTable     ), new SessionVerifyFullTable(SessionValidate_GlobalExpressionsTable_UniqueCheck   ), null                                             , globExpGridView),
                new SessionVerifyItem(ValidationSection.LCP_PROFILE_SETUP,     new SessionVerifyRow(SessionValidate_LcpProfileSetupTable       ), new SessionVerifyFullTable(SessionValidate_LcpProfileSetupTable_UniqueCheck     ), Tables.LCPProfileList                            , lcpProfileSetupGridView),
                new SessionVerifyItem(ValidationSection.LCP_PROFILE_LAYOUT,    new SessionVerifyRow(SessionValidate_LcpProfileLayoutTable      ), new SessionVerifyFullTable(SessionValidate_LcpProfileLayoutTable_UniqueCheck    ), Tables.LCPProfileLayoutList                      , monitorWallGridView),
                new SessionVerifyItem(ValidationSection.LCP_PANEL_LAYOUT,      new SessionVerifyRow(SessionValidate_LcpPanelLayoutTable        ), new SessionVerifyFullTable(SessionValidate_LcpPanelLayoutTable_UniqueCheck      ), Tables.LCPPanelLayoutList                        , monitorWallGridView),
            };

            //validate each row in the table
            for (int i = 0; (i < sessionVerifyItems.Length) && validationResult.IsValid; i ++, lastPercentage = updatePercentage) //while valid
            {
                
                // Each array entry names a section, the row check to run for each index (null for
                // TALLY_AREAS_LIST and TALLY_MAP_INPUTS), the whole-table check (null for
                // PORT_CONFIG_PANEL), the table (null where the rows live under many owners), and
                // the grid to attach to errors. Several sections repeat with different lists, such
                // as the four port device lists and ten parallel interface lists.
                sessionVerifyItem = sessionVerifyItems[i];
                // Integer division over the 42 array entries gives, for example, i = 0 -> 100 / 42
                // = 2, i = 20 -> 2100 / 42 = 50 and i = 41 -> 4200 / 42 = 100, so the last entry
                // reports exactly 100.
                updatePercentage = (i + 1) * 100 / sessionVerifyItems.Length;

                sessionVerifyItem.gridView.CellContentValidate = false;
                // Tells the validation form which section is being checked before any of its rows
                // are processed.
                mainForm.sessionValidationForm.SetValidationSection(sessionVerifyItem.validationSection);
                // The branches below handle sections whose table is null in the array and must be
                // gathered from their owning objects. Only the final else uses the entry's own
                // table.
                if (sessionVerifyItem.validationSection == ValidationSection.GPI_OUTPUTS)
                {
                    // Each GPI output unit owns its own GPIOutput list, and each list is checked
                    // on its own.
                    foreach (GPIOutputUnit gpi in Tables.gpiOutList)
                    {
                        // Units with no interface unit are skipped, because the interface unit's
                        // name labels the table in the result.
                        if ((gpi != null) && (gpi.InterfaceUnit != null))
                        {
                            // Sets the entry's table to the list being checked, so that if this
                            // list fails, the error display is bound to it.
                            sessionVerifyItem.table = gpi.GPIOutput;
                            // Labels any errors found next with the interface unit's name.
                            validationResult.TableParams = gpi.InterfaceUnit.Name;
                            // Runs the row check on each index, then the whole-table check once.
                            // The row check gets the full list plus an index so it can compare
                            // against other rows.
                            for (int j = 0; j < gpi.GPIOutput.Count; j++)
                            {
                                // Prepares the grid for checking row j before the row verifier
                                // runs. The same call comes before every row check in this method
                                // except in the two no-level resource branches.
                                InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                                // GetErrorList from the row verifier is appended, so a row failure
                                // does not stop the remaining rows of this table from being
                                // checked.
                                validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(gpi.GPIOutput, j).GetErrorList());
                            }
                            // Whole-table check for this unit's outputs, run after all its rows.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(gpi.GPIOutput).GetErrorList());
                            // Leaves the unit loop after the first failing unit; the for loop's
                            // IsValid test then ends the section walk.
                            if (validationResult.IsValid == false) break;
                        }
                    }
                }
                else if (sessionVerifyItem.validationSection == ValidationSection.CONTROL_PANELS)
                {
                    // Control panels are checked per panel on their PanelLEDs list. This uses the
                    // same row and whole-table verifiers as the GPI_OUTPUTS entry.
                    foreach (CPanel cPanel in Tables.controlPanelList)
                    {
                        // Skips entries with no ControlPanel, whose Name supplies the table label.
                        if ((cPanel != null) && (cPanel.ControlPanel != null))
                        {
                            // The LED list becomes the entry's table so a failure can be shown
                            // against it.
                            sessionVerifyItem.table = cPanel.PanelLEDs;
                            // Error label for this panel's LED table.
                            validationResult.TableParams = cPanel.ControlPanel.Name;
                            // Row check for each LED index in this panel.
                            for (int j = 0; j < cPanel.PanelLEDs.Count; j++)
                            {
                                // Prepares the shared grid for row j before the LED row check.
                                InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                                // Row errors for LED j are added to the shared result.
                                validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(cPanel.PanelLEDs, j).GetErrorList());
                            }
                            // Whole-table check for this panel's LEDs.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(cPanel.PanelLEDs).GetErrorList());
                            // Stops after the first panel whose checks leave the result invalid.
                            if (validationResult.IsValid == false) break;
                        }
                    }
                }
                else if (sessionVerifyItem.validationSection == ValidationSection.TALLY_AREA)
                {
                    // Tally areas come from two lists, legacy and multi-CR, which are walked one
                    // after the other. Each area's _entryTable is checked separately.
                    foreach (BindingList<TallyArea> tallyAreaList in new BindingList<TallyArea>[] { Tables.legacyTallyAreaList, Tables.multiCRTallyAreaList })
                    {
                        // The inner break only leaves the area loop, so this test stops the second
                        // list from being walked after a failure in the first.
                        if (validationResult.IsValid == false) break;
                        // The entry's table is set to the area list being walked, not to a single
                        // area's entry table.
                        sessionVerifyItem.table = tallyAreaList;
                        foreach (TallyArea ta in tallyAreaList)
                        {
                            
                            // Labels errors with the area's name. Areas are not null-checked here,
                            // unlike GPI units and panels.
                            validationResult.TableParams = ta.Name;
                            // Row check for each entry row of this area.
                            for (int j = 0; j < ta._entryTable.Count; j++)
                            {
                                // Prepares the tally area grid for row j.
                                InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                                // Checks entry row j against this area's entry table.
                                validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(ta._entryTable, j).GetErrorList());
                            }
                            // Whole-table check over this area's entries.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(ta._entryTable).GetErrorList());
                            // Stops walking this list after the first failing area.
                            if (validationResult.IsValid == false) break;
                        }
                    }
                }
                else if (sessionVerifyItem.validationSection == ValidationSection.GPI_INPUT_DEFINITIONS)
                {
                    // GPI input definitions hang off every parallel interface device, so all ten
                    // device lists are walked. These are the same lists checked earlier as
                    // PARALLEL_INTERFACE_DEVICES.
                    foreach (var parallelInterfaceDevList in new IList[] {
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
                    })
                    {
                        // Each list's members are read as ParallelInterfaceDevice. The break below
                        // leaves only the current device list.
                        foreach (ParallelInterfaceDevice parallelInterface in (parallelInterfaceDevList as IList))
                        {
                            // The device's GPIInputDefTable becomes the entry's table for error
                            // display.
                            sessionVerifyItem.table = parallelInterface.GPIInputDefTable;
                            // Labels errors with the device name.
                            validationResult.TableParams = parallelInterface.Name;
                            // Row check for each GPI input definition row.
                            for (int j = 0; j < parallelInterface.GPIInputDefTable.Count; j++)
                            {
                                // Prepares the GPI input definition grid for row j.
                                InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                                // Adds the row errors for definition j.
                                validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(parallelInterface.GPIInputDefTable, j).GetErrorList());
                            }
                            // Whole-table check over this device's input definitions.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(parallelInterface.GPIInputDefTable).GetErrorList());
                            // Ends the walk of the current device list after the first failing
                            // device.
                            if (validationResult.IsValid == false) break;
                        }
                    }
                }
                else if (sessionVerifyItem.validationSection == ValidationSection.RESOURCE_ITEM_INPUTS)
                {
                    // Resource inputs live on each switcher/router device, split by level when the
                    // device has any levels.
                    foreach (TopologyObject srDevice in Tables.switcherRouterDeviceList)
                    {
                        // Checked at the top of each device because the level loop's break cannot
                        // leave this loop.
                        if (validationResult.IsValid == false) break;
                        // Devices with levels are indexed by level name; devices without levels
                        // are indexed with null.
                        if (srDevice.Levels.Count > 0)
                        {
                            // Each level has its own _resourceItemInList, checked separately.
                            foreach (string level in srDevice.Levels.GetLevels())
                            {
                                // Makes the level's input list the entry's table for error
                                // display.
                                sessionVerifyItem.table = srDevice[level]._resourceItemInList;
                                // Builds the label from "Hardware", "ResourceItemIn" and the
                                // device name with the level in brackets; device "SW1" at level
                                // "Video" gives "SW1[Video]" as the third part.
                                validationResult.TableParams = NodeName.Generate("Hardware",
                                    "ResourceItemIn", srDevice.Name + "[" + level + "]");
                                // Row check for each resource input at this level.
                                for (int j = 0; j < srDevice[level]._resourceItemInList.Count; j++)
                                {
                                    // Prepares the resource grid for row j.
                                    InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                                    // Adds row errors for input j of this level.
                                    validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(srDevice[level]._resourceItemInList, j).GetErrorList());
                                }
                                // Whole-table check for this level's inputs.
                                validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(srDevice[level]._resourceItemInList).GetErrorList());
                                // Stops the level loop after the first failing level.
                                if (validationResult.IsValid == false) break;
                            }
                        }
                        else
                        {
                            // A device with no levels keeps its inputs under the null index.
                            sessionVerifyItem.table = srDevice[null]._resourceItemInList;
                            // The label uses the bare device name, with no level suffix.
                            validationResult.TableParams = NodeName.Generate("Hardware",
                                "ResourceItemIn", srDevice.Name);
                            // Row checks for the unlevelled inputs run without a call to
                            // InitializePassiveValidation.
                            for (int j = 0; j < srDevice[null]._resourceItemInList.Count; j++)
                            {
                                // Adds row errors for unlevelled input j.
                                validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(srDevice[null]._resourceItemInList, j).GetErrorList());
                            }
                            // Whole-table check for the unlevelled inputs.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(srDevice[null]._resourceItemInList).GetErrorList());
                            // Leaves the device loop after the first failing device.
                            if (validationResult.IsValid == false) break;
                        }
                    }
                }
                else if (sessionVerifyItem.validationSection == ValidationSection.RESOURCE_ITEM_OUTPUTS)
                {
                    // Mirrors the resource input branch but reads each device's
                    // _resourceItemOutList.
                    foreach (TopologyObject srDevice in Tables.switcherRouterDeviceList)
                    {
                        // Stops before the next device once a previous level or device has failed.
                        if (validationResult.IsValid == false) break;
                        // Devices with levels are checked per level, the others under the null
                        // index.
                        if (srDevice.Levels.Count > 0)
                        {
                            // Walks each level's output list in turn.
                            foreach (string level in srDevice.Levels.GetLevels())
                            {
                                // Level output list becomes the entry's table for error display.
                                sessionVerifyItem.table = srDevice[level]._resourceItemOutList;
                                // Same label form as for inputs, with "ResourceItemOut" as the
                                // second part.
                                validationResult.TableParams = NodeName.Generate("Hardware",
                                    "ResourceItemOut", srDevice.Name + "[" + level + "]");
                                // Row check for each resource output at this level.
                                for (int j = 0; j < srDevice[level]._resourceItemOutList.Count; j++)
                                {
                                    // Prepares the resource grid for row j.
                                    InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                                    // Adds row errors for output j.
                                    validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(srDevice[level]._resourceItemOutList, j).GetErrorList());
                                }
                                // Whole-table check for this level's outputs.
                                validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(srDevice[level]._resourceItemOutList).GetErrorList());
                                // Leaves the level loop after the first failing level.
                                if (validationResult.IsValid == false) break;
                            }
                        }
                        else
                        {
                            // Unlevelled devices keep their outputs under the null index.
                            sessionVerifyItem.table = srDevice[null]._resourceItemOutList;
                            // Label with the bare device name.
                            validationResult.TableParams = NodeName.Generate("Hardware",
                                "ResourceItemOut", srDevice.Name);
                            // Row checks for the unlevelled outputs, again without
                            // InitializePassiveValidation.
                            for (int j = 0; j < srDevice[null]._resourceItemOutList.Count; j++)
                            {
                                // Adds row errors for unlevelled output j.
                                validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(srDevice[null]._resourceItemOutList, j).GetErrorList());
                            }
                            // Whole-table check for the unlevelled outputs.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(srDevice[null]._resourceItemOutList).GetErrorList());
                            // Stops the device loop after a failure.
                            if (validationResult.IsValid == false) break;
                        }
                    }
                }
                else if (sessionVerifyItem.validationSection == ValidationSection.GLOBAL_EXPRESSIONS)
                {
                    // Each extended global table is checked on its unfiltered entries, so rows
                    // hidden by a filter are checked too.
                    foreach (ExtendedGlobalTable globalTable in Tables.extendedGlobalExpList)
                    {
                        // GetUnfilteredList is called again on each use below; the entry's table
                        // holds the list from this call.
                        sessionVerifyItem.table = globalTable.globalExpressionTableEntries.GetUnfilteredList();
                        // Labels errors with the global table's name.
                        validationResult.TableParams = globalTable.Name;
                        // Row check for each unfiltered entry, bounded by the unfiltered count.
                        for (int j = 0; j < globalTable.globalExpressionTableEntries.GetUnfilteredList().Count; j++)
                        {
                            // Prepares the global expression grid for row j.
                            InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                            // Adds row errors for expression j.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(globalTable.globalExpressionTableEntries.GetUnfilteredList(), j).GetErrorList());
                        }
                        // Whole-table check over the unfiltered entries.
                        validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(globalTable.globalExpressionTableEntries.GetUnfilteredList()).GetErrorList());
                        // Leaves the loop after the first failing global table.
                        if (validationResult.IsValid == false) break;
                    }
                }
                else if (sessionVerifyItem.validationSection == ValidationSection.RCP_MACROS)
                {
                    // Macro definitions are checked per RCP button group on its assigned macro
                    // list.
                    foreach (RCPButtonGroup rcpPanel in Tables.RCPButtonGroupList)
                    {
                        // The group's assigned macro list becomes the entry's table; it is fetched
                        // again on each use below.
                        sessionVerifyItem.table = rcpPanel.GetAssignedMacroList();
                        // Labels errors with the button group's name.
                        validationResult.TableParams = rcpPanel.Name;
                        // Row check for each assigned macro.
                        for (int j = 0; j < rcpPanel.GetAssignedMacroList().Count; j++)
                        {
                            // Prepares the macro editor grid for row j.
                            InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                            // Adds row errors for macro j.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(rcpPanel.GetAssignedMacroList(), j).GetErrorList());
                        }
                        // Whole-table check over this group's macros.
                        validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(rcpPanel.GetAssignedMacroList()).GetErrorList());
                        // Stops after the first failing button group.
                        if (validationResult.IsValid == false) break;
                    }
                }
                else if (sessionVerifyItem.validationSection == ValidationSection.TALLY_MAP_INPUTS)
                {
                    // Tally map inputs have no row verifier in the array, so only the whole-table
                    // check runs, once for each non-null map.
                    foreach (TallyMap tallyMap in Tables.tallyMapList)
                    {
                        if (tallyMap != null)
                        {
                            // The map's input table is fetched once and reused as the argument of
                            // the check below.
                            sessionVerifyItem.table = tallyMap.GetTallyMapInputs();
                            // Labels errors with the map's name.
                            validationResult.TableParams = tallyMap.Name;
                            // Whole-table check over this map's inputs.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(sessionVerifyItem.table).GetErrorList());
                            // Leaves the map loop after the first failing map.
                            if (validationResult.IsValid == false) break;
                        }
                    }
                }
                else if (sessionVerifyItem.table != null)
                {
                    // Entries with a fixed table reach here. Either verifier may be null in the
                    // array, so each is run only when present.
                    if (sessionVerifyItem.verifyRowFunction != null)
                    {
                        // Row check for each index of the entry's own table.
                        for (int j = 0; j < sessionVerifyItem.table.Count; j++)
                        {
                            // Prepares the entry's grid for row j.
                            InitializePassiveValidation(sessionVerifyItem.gridView, j, out pagnationValidate);
                            // Adds row errors for row j of the fixed table.
                            validationResult.AppendListOfErrors(sessionVerifyItem.verifyRowFunction(sessionVerifyItem.table, j).GetErrorList());
                        }
                    }
                    // PORT_CONFIG_PANEL entries have a null whole-table verifier and skip this
                    // step.
                    if (sessionVerifyItem.verifyFullTableFunction != null)
                    {
                        // Whole-table check over the fixed table.
                        validationResult.AppendListOfErrors(sessionVerifyItem.verifyFullTableFunction(sessionVerifyItem.table).GetErrorList());
                    }
                }
                // Sends progress to the form only when the percentage has moved; with 42 entries
                // each step moves it by at least 2, so each step is reported.
                if (lastPercentage != updatePercentage)
                {
                    // Records the value just sent. The for loop's step expression assigns the same
                    // value again.
                    lastPercentage = updatePercentage;
                    // Pushes the new percentage to the validation form's progress display.
                    mainForm.sessionValidationForm.SetProgress(updatePercentage);
                }
                // Turns the grid's cell validation back on. The section branches only break out of
                // their own loops, so this line runs for every entry processed.
                sessionVerifyItem.gridView.CellContentValidate = true;
            }

            //close or update the session validation display
            if (validationResult.IsValid == false)
            {
                // The loop stops after the entry that made the result invalid, so this is the grid
                // of the failing section.
                validationResult.GridView = sessionVerifyItem.gridView;
                // Binds the error display to the last table the failing section assigned, which
                // for per-owner sections is the owner's list being walked when it failed.
                validationResult.DataSource = sessionVerifyItem.table;
                // Shows a notice on the validation form that errors were found.
                mainForm.sessionValidationForm.SetAlternateText("Validation errors were found >>>");
                // Fills the form's error grid from the accumulated result.
                mainForm.sessionValidationForm.PopulateErrorGrid(validationResult);
                // Shows the details button on the form so the error list can be opened.
                mainForm.sessionValidationForm.ShowDetailsButton(true);
            }
            else
            {
                // With no errors the form is closed through its cross-thread close method, since
                // this method may run off the form's thread.
                mainForm.sessionValidationForm.CrossThreadSafeClose();
                // Clears the reference; the wait loop at the start of this method treats a null
                // form as not yet open.
                mainForm.sessionValidationForm = null;
            }
        }

        /// <summary>
        /// Opens the custom interface form as a modal dialog; the handler returns only after that
        /// dialog is closed.
        /// </summary>
        private void customizeInterfaceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A new form instance is created on each click.
            frmCustomInterface customInterface = new frmCustomInterface();
            customInterface.ShowDialog();
        }

        /// <summary>
        /// Menu handler that forwards to the clipboard copy helper for the current selection.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopySelectionToClipboard();
        }

        /// <summary>
        /// Menu handler that forwards to the clipboard paste helper.
        /// </summary>
        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PasteSelectionFromClipboard();
        }

        /// <summary>
        /// Sets UpdateTree to the given state on every grid in gridViewList, so all tables are
        /// switched together.
        /// </summary>
        private void SetUpdateTreeForAllTables(bool state)
        {
            foreach(DynamicTableGridView gridview in gridViewList)
            {
                // Applies the same state to each grid; an empty gridViewList leaves nothing
                // changed.
                gridview.UpdateTree = state; 
            }
        }
    }
}
