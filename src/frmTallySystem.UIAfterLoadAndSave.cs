/*
 * After a session file is loaded, these form methods rebuild the editing UI, and they also save
 * the session locally and optionally upload it to a TSI. UpdateUIAfterSessionLoad always runs on
 * the UI thread. It first rebinds the tables and registers filters that hide everything owned by
 * Session.DADeviceName. It then refreshes the tree lists and recomputes expressions, and it
 * replays column widths, hidden columns and pending sorts that the loader left in Session and in
 * the lists. Saving goes through Session.SaveSession at the path from GetSessionFilename, and the
 * remote branches then call SendRemoteSessionUpdate, which picks an IP or a TSI name from
 * Session.RemoteSessionTSIName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using TallyConsoleApplication.SSH_handler;
using static TallyConsoleApplication.frmTallySystem;
using static TallyConsoleApplication.TSISystemList;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
#pragma warning disable CS0618 // Type or member is obsolete
        /// <summary>
        /// Rebuilds every grid, tree list and derived value from the freshly loaded Tables and
        /// PortDeviceList data, and may then auto-connect. The order matters. Data sources are
        /// reassigned first. Filter predicates are installed before the tree lists are refreshed,
        /// and expressions are propagated before the per-row cell logic runs. Dynamic columns must
        /// exist before the saved widths, hidden columns and dynamic-column sorts are applied near
        /// the end.
        /// </summary>
        public void UpdateUIAfterSessionLoad()
        {
            // When called from a worker thread, the else branch re-enters through Invoke, so all
            // control access below happens on the form's UI thread.
            if (frmTallySystem.mainFormControl.InvokeRequired == false)
            {
                // The lists below are filtered and refreshed in place, so they must already be the
                // ones bound to the grids.
                ReassignDataSources();

                // hide the DeviceAgent tsl table
                Tables.interconnectList.Filter(delegate (Interconnect path) {
                    // The predicate returns false to hide a row. It matches on the device name
                    // plus "::", so with a device named "DA1", the origin "DA1::Out3" is hidden
                    // but "DA10::Out3" is kept. Null or empty origin names are always kept.
                    if (!String.IsNullOrEmpty(path.OriginName) && (path.OriginName.StartsWith(Session.DADeviceName + "::")))
                        return false;
                    else
                        return true;
                });

                // hide the DeviceAgent ports
                System.Predicate<PortDevice> deviceAgent_Predicate = delegate (PortDevice portDevice) {
                    // The same predicate instance is shared by all six port-device lists. It
                    // matches the whole name, so only the exact device name is hidden.
                    if (portDevice.Name == Session.DADeviceName)  // hide the deviceAgent switcher-router
                        return false;
                    else
                        return true;
                };

                // These calls only supply the predicates. The same lists are switched on or off
                // later by SetFilterEnable(Config.FilterDADevice), so the setting decides whether
                // the rows actually disappear.
                PortDeviceList.allPortDeviceList.Filter(deviceAgent_Predicate);
                PortDeviceList.rtrPortDeviceList.Filter(deviceAgent_Predicate);
                PortDeviceList.swrPortDeviceList.Filter(deviceAgent_Predicate);
                PortDeviceList.umdPortDeviceList.Filter(deviceAgent_Predicate);
                PortDeviceList.gpiPortDeviceList.Filter(deviceAgent_Predicate);
                PortDeviceList.lcpPortDeviceList.Filter(deviceAgent_Predicate);

                // Same exact-name rule as the port lists, applied to the switcher-router table.
                Tables.switcherRouterDeviceList.Filter(delegate (TopologyObject swr_rtr) {
                    if (swr_rtr.Name == Session.DADeviceName)  // hide the deviceAgent switcher-router
                        return false;
                    else
                        return true;
                });

                // The prefix test is the same "name::" rule as for interconnects, applied to
                // DeviceOutput. Destinations with no device output are never hidden.
                Tables.destList.Filter(delegate (Destination dest) {
                    // hide any targets that are outputs from the DeviceAgent Switcher-Router
                    if (!String.IsNullOrEmpty(dest.DeviceOutput) && (dest.DeviceOutput.StartsWith(Session.DADeviceName + "::")))
                        return false;
                    else
                        return true;
                });


                // Unlike the device-name filters, the expression-list filters are turned on
                // unconditionally here, each followed by a tree-list refresh for that table.
                UpdateTreeListTSINames();


                // enable filtering of "TSI Device Name::Port Name" GPI/UMD cells
                Tables.gpiControlExpList.SetFilterEnable(true);
                UpdateTreeListGPIExpressions();
                Tables.umdControlExpList.SetFilterEnable(true);
                UpdateTreeListUMDExpressions();
                Tables.LEDControlExpList.SetFilterEnable(true);
                UpdateTreeListLEDExpressions();
                // Each extended global table has its own entry list, so each one is enabled
                // separately before the shared name and expression tree lists are rebuilt.
                foreach (ExtendedGlobalTable dataList in Tables.extendedGlobalExpList)
                {
                    dataList.globalExpressionTableEntries.SetFilterEnable(true);
                }
                UpdateTreeListExtendedGlobalExpressionTableNames();
                UpdateTreeListExtendedGlobalExpressions();
                Tables.outputControlExpList.SetFilterEnable(true);
                UpdateTreeListOutputControlExpressions();

                // The availability lists are rebuilt here, before the source, input-definition and
                // destination tree lists that follow.
                availableResourceDevices.UpdateAvailabilityList();
                availableTallyMapInputStyles.UpdateAvailabilityList();

                UpdateTreeListSourceNames();
                UpdateTreeListInputDefinitionNames();
                UpdateTreeListDestinationNames();

                UpdateTreeListSignalNames();
                UpdateTreeListMonitorWalls();
                UpdateTreeListRCPLayouts();

                UpdateTreeListRCPMacroDefinitionNames();
                UpdateTreeListTallyMaps();

                foreach (TallyMap tallyMap in Tables.tallyMapList)
                {
                    UpdateTreeListTallyMapInputs(tallyMap);
                }

                UpdateTreeListUMDNames();

                // Runs after the UMD names are refreshed and before the GPI outputs below have
                // their expressions recomputed.
                SetVirtualGPIOutputSizes();

                UpdateTreeListInterfaceDeviceNames();

                // For every destination, UMD, GPI output and panel LED the same three steps run in
                // order. Predefined parameters are applied to its monitor control, the control
                // pushes them into its expression parameters, and the raw expression is
                // regenerated from the result.
                foreach (Destination dest in Tables.destList)
                {
                    // GetMonitorControl is called once for each step rather than cached, so the
                    // three calls must keep resolving to the same control for the steps to chain.
                    dest.ApplyPredefinedObjectParameters(dest.GetMonitorControl());
                    dest.GetMonitorControl().PropagateExpressionParameters();
                    dest.UpdateRawExpression();
                }

                foreach (UMDDevice umd in Tables.umdDeviceList)
                {
                    umd.ApplyPredefinedObjectParameters(umd.GetMonitorControl());
                    umd.GetMonitorControl().PropagateExpressionParameters();
                    umd.UpdateRawExpression();
                }


                // GPI outputs are nested, so every output of every unit is processed. A unit with
                // no outputs contributes nothing.
                foreach (GPIOutputUnit gpioutunit in Tables.gpiOutList)
                {
                    foreach (GPIOutput gpiOutput in gpioutunit.GPIOutput)
                    {
                        gpiOutput.ApplyPredefinedObjectParameters(gpiOutput.GetMonitorControl());
                        gpiOutput.GetMonitorControl().PropagateExpressionParameters();
                        gpiOutput.UpdateRawExpression();
                    }
                }

                // Panel LEDs get an extra step, panel and button parameters. It runs after the
                // predefined parameters and before propagation, so both sets reach the raw
                // expression.
                foreach (CPanel cpanel in Tables.controlPanelList)
                {
                    foreach (CPanelLED cpLED in cpanel.PanelLEDs)
                    {
                        cpLED.ApplyPredefinedObjectParameters(cpLED.GetMonitorControl());
                        // Moving this after PropagateExpressionParameters would leave the panel
                        // and button values out of the raw expression.
                        cpLED.ApplyPanelAndButtonObjectParameters();
                        cpLED.GetMonitorControl().PropagateExpressionParameters();
                        cpLED.UpdateRawExpression();
                    }
                }

                // Passing false here leaves connection state alone. Any connect happens only in
                // the auto-connect branches at the end of the method.
                UpdateConnectionMenu(false);

                // This is where the device-name predicates registered earlier take effect. One
                // Config.FilterDADevice flag drives every list, so they are all hidden or all
                // shown together.
                Tables.switcherRouterDeviceList.SetFilterEnable(Config.FilterDADevice);
                UpdateAvailabilityResourceDeviceList();
                Tables.destList.SetFilterEnable(Config.FilterDADevice);

                Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);

                PortDeviceList.allPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.rtrPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.swrPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.umdPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.gpiPortDeviceList.SetFilterEnable(Config.FilterDADevice);
                PortDeviceList.lcpPortDeviceList.SetFilterEnable(Config.FilterDADevice);

                // Port tree lists are refreshed only after their filter state is set, so they show
                // the filtered view when the flag is on.
                UpdateTreeListPortNames(PortDeviceList.allPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.rtrPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.swrPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.gpiPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.umdPortDeviceList);
                UpdateTreeListPortNames(PortDeviceList.lcpPortDeviceList);

                // Unique indexes are assigned on the UMD port list after filtering and refreshing.
                // Only this one port list gets indexes here.
                PortDeviceList.AssignUniqueIndexToPorts(PortDeviceList.umdPortDeviceList);

                // Join and Output tree does not change, just the configured ports on the
                // Switcher-Router tab of the grids
                UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                // Both grids need their dynamic columns rebuilt from the configured
                // switcher-router ports before the saved widths and hidden columns below can find
                // them.
                UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);

                // The resource in/out tree and item names are refreshed after the dynamic columns
                // are rebuilt and before the grid cell values are recomputed.
                UpdateResourceInOutTree();

                UpdateAllResourceItemNames();


                // The pending flag is set just before each update call, which then recomputes the
                // dynamic column cell values from the current data.
                signalGridView.SetPendingDynamicColumnValueUpdate(true);
                signalGridView.UpdateCellValuesForDynamicColumns();
                sourceGridView.SetPendingDynamicColumnValueUpdate(true);
                sourceGridView.UpdateCellValuesForDynamicColumns();

                // Only devices of type SWITCHER get a default bus derived from their names.
                // Routers and other types are left unchanged.
                foreach (TopologyObject swr in Tables.switcherRouterDeviceList)
                {
                    if (swr.GetDeviceType() == PortDeviceType.SWITCHER)
                        swr.AssignDefaultSwitcherBusFromNames();
                }

                UpdateTreeListLegacyTallyAreaNames();
                // Each entry's TallyTypeName is wrapped in a new TallyType so the destination tree
                // list for that area and type can be rebuilt. An area with an empty entry table
                // adds nothing.
                foreach (TallyArea tallyArea in Tables.legacyTallyAreaList)
                {
                    foreach (TallyAreaEntry entry in tallyArea._entryTable)
                    {
                        UpdateTreeListTallyDestinations(tallyArea, new TallyType(entry.TallyTypeName));
                    }
                }

                UpdateTreeListMultiCRTallyAreaNames();
                foreach (TallyArea tallyArea in Tables.multiCRTallyAreaList)
                {
                    foreach (TallyAreaEntry entry in tallyArea._entryTable)
                    {
                        UpdateTreeListTallyDestinations(tallyArea, new TallyType(entry.TallyTypeName));
                    }
                }

                // The row index i is passed with each item, so these loops walk the lists by
                // position and assume the grid row order matches the list order.
                for (int i = 0; i < Tables.umdDeviceList.Count; i++)
                {
                    UMDGridView_CellChangeLogic(Tables.umdDeviceList[i], i);
                }

                for (int i = 0; i < Tables.destList.Count; i++)
                {
                    destGridView_CellChangeLogic(Tables.destList[i], i);
                }

                for (int i = 0; i < Tables.sourceList.Count; i++)
                {
                    sourceGridView_CellChangeLogic(Tables.sourceList[i], i);
                }

                // A custom interface file is loaded only if a name was set, and only after all
                // grids and tree lists are built.
                if (!String.IsNullOrEmpty(customInterfaceFile))
                {
                    LoadCustomInterfaceFile(customInterfaceFile);
                }

                // This flag only ever disables the Save menu item here. It is never re-enabled in
                // this method.
                if (Config.DisableSaveInMenu == true)
                {
                    saveToolStripMenuItem.Enabled = false;
                }

                // ColumnsToResize is a one-shot hand-off from the loader and is set to null once
                // processed. A null table is only logged. An empty table is cleared without
                // resizing anything.
                if (Session.ColumnsToResize != null)
                {
                    Utils.WriteDebugOutput16(string.Format("{0} ", Session.Filename), true);
                    Utils.WriteDebugOutput16(string.Format("ColumnWidth: found "), false);

                    if (Session.ColumnsToResize.Count > 0)
                    {
                        Utils.WriteDebugOutput16(string.Format("count={0} ", Session.ColumnsToResize.Count), false);
                        Utils.WriteDebugOutput16("", true);

                        System.Collections.IDictionaryEnumerator enumerator = Session.ColumnsToResize.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            // Each key must be a GridType member name, because Enum.Parse throws
                            // on anything else. The value is a comma-separated list of widths in
                            // column order.
                            DynamicTableGridView gridView = GetGridView((GridType)Enum.Parse(typeof(GridType), (string)enumerator.Key));

                            // split the string at the comma delimiter using Split()
                            string[] strArray = ((string)enumerator.Value).Split(',');

                            // convert each element of the array to an integer using Convert.ToInt32()
                            Utils.WriteDebugOutput16("", true);
                            Utils.WriteDebugOutput16(string.Format("{0} {1} len= {2} ", enumerator.Key, enumerator.Value, strArray.Length), false);
                            // Widths are applied by position and stop at the shorter of the two
                            // lengths. For example, "120,80,60" on a two-column grid sets widths
                            // 120 and 80 and ignores 60. An empty or non-numeric item such as
                            // "120,,80" makes Convert.ToInt32 throw.
                            for (int i = 0; i < strArray.Length && i < gridView.Columns.Count; i++)
                            {
                                gridView.Columns[i].Width = System.Convert.ToInt32(strArray[i]);
                                Utils.WriteDebugOutput16(string.Format("col={0},width={1} ", i, gridView.Columns[i].Width), false);
                            }
                        }
                    }

                    // Clearing the table stops a later call from reapplying stale widths over the
                    // user's changes.
                    Session.ColumnsToResize = null;
                }
                else
                {
                    // Unlike the debug output above, this case goes to the debug file.
                    Utils.AppendToDebugFile("Columns sizes table is null ", true);
                }

                // HiddenSourceDynamicColList holds one array of target names per exclusion page,
                // and the list position is the page number. A null page is skipped. The list is
                // cleared afterwards whether or not the grid had dynamic columns.
                if ((Session.HiddenSourceDynamicColList != null) && (Session.HiddenSourceDynamicColList.Count > 0))
                {
                    Utils.WriteDebugOutput16(string.Format("{0} ", Session.Filename), true);
                    Utils.WriteDebugOutput16(string.Format("Sources ColumnHides: " + "Count= {0} ", Session.HiddenSourceDynamicColList.Count), false);

                    // remove any dynamic column that may have been used as default exclusions
                    if (sourceGridView.HasDynamicColumns())
                    {
                        Utils.WriteDebugOutput16(string.Format("HasDynamicColumns "), false);
                        // iPage is also passed to IncludeColumnToExclusionPage, so page numbers
                        // follow the list order exactly as loaded.
                        for (int iPage = 0; iPage < Session.HiddenSourceDynamicColList.Count; iPage++)
                        {
                            string[] targetList = Session.HiddenSourceDynamicColList[iPage];
                            Utils.WriteDebugOutput16("", true);
                            Utils.WriteDebugOutput16(string.Format("Page={0} ", iPage), false);
                            if (targetList != null)
                            {
                                Utils.WriteDebugOutput16(string.Format("found ", iPage), false);
                                foreach (string targetName in targetList)
                                {
                                    Utils.WriteDebugOutput16("", true);
                                    Utils.WriteDebugOutput16(string.Format("Target={0} ", targetName), false);
                                    foreach (DynamicColumnInfo dci in sourceGridView.dynamicColumnList)
                                    {
                                        Utils.WriteDebugOutput16(string.Format("dci={0} ", dci.Name), false);
                                        // The Visible check skips columns that are already hidden,
                                        // so a repeated target name does not add the same column
                                        // to an exclusion page twice.
                                        if ((dci.Target == targetName) && (dci.Column.Visible))
                                        {
                                            Utils.WriteDebugOutput16(string.Format("(hiding) "), false);
                                            sourceGridView.HideColumns(new DataGridViewColumn[] { dci.Column });
                                            sourceGridView.IncludeColumnToExclusionPage(dci.ColumnIndex, iPage);
                                            // Only the first visible dynamic column whose Target
                                            // matches is hidden for each target name. Other
                                            // columns with the same target stay visible.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The list is cleared rather than set to null, so the null check above still
                    // passes on later calls and the Count check ends the block.
                    Session.HiddenSourceDynamicColList.Clear();
                }

                // Same per-page hide and exclude procedure as for sources, applied to the signals
                // grid and its own session list.
                if ((Session.HiddenSignalsDynamicColList != null) && (Session.HiddenSignalsDynamicColList.Count > 0))
                {
                    Utils.WriteDebugOutput16(string.Format("{0} ", Session.Filename), true);
                    Utils.WriteDebugOutput16(string.Format("Signals ColumnHides: " + "Count= {0} ", Session.HiddenSignalsDynamicColList.Count), false);

                    // remove any dynamic column that may have been used as default exclusions
                    if (signalGridView.HasDynamicColumns())
                    {
                        Utils.WriteDebugOutput16(string.Format("HasDynamicColumns "), false);
                        for (int iPage = 0; iPage < Session.HiddenSignalsDynamicColList.Count; iPage++)
                        {
                            string[] targetList = Session.HiddenSignalsDynamicColList[iPage];
                            Utils.WriteDebugOutput16(string.Format("Page={0} ", iPage), false);
                            if (targetList != null)
                            {
                                Utils.WriteDebugOutput16(string.Format("found ", iPage), false);
                                foreach (string targetName in targetList)
                                {
                                    Utils.WriteDebugOutput16("", true);
                                    Utils.WriteDebugOutput16(string.Format("Target={0} ", targetName), false);
                                    foreach (DynamicColumnInfo dci in signalGridView.dynamicColumnList)
                                    {
                                        Utils.WriteDebugOutput16(string.Format("dci={0} ", dci.Name), false);
                                        if ((dci.Target == targetName) && (dci.Column.Visible))
                                        {
                                            Utils.WriteDebugOutput16(string.Format("(hiding) "), false);
                                            signalGridView.HideColumns(new DataGridViewColumn[] { dci.Column });
                                            signalGridView.IncludeColumnToExclusionPage(dci.ColumnIndex, iPage);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    Session.HiddenSignalsDynamicColList.Clear();
                }


                // Sorts recorded during loading are applied only now, after the filters, dynamic
                // columns and hidden columns are in place.
                ApplyPendingSortsToTables();

                // GetGridViewList may hold null slots, which are skipped.
                foreach (DynamicTableGridView grid in frmTallySystem.GetGridViewList())
                {
                    // clears the per grid filter condition and updates the TreeList
                    // to display unsorted list
                    if (grid != null)
                    {
                        grid.ClearAndUpdateTreeListOnSort();
                    }
                }

                // if this is a remote session BUT is the launch file we are going to auto-connect to,
                // Then dont save it locally, and dont send command to load it
                //   because thats where we got it from in the forst place
                if (Config.SendCFGToRedis && FileIsTsiCurrentConfig(Session.RemoteSessionTSIName, Session.RemoteSessionFile))
                //usually this block entered when loading a Remote file name from a dbpath-file
                {
                    // this is the remote file we are connecting to
                    // AutoConnect to the TSI
                    this._connectTSIMenuItem_Click(this, null, false);

                    // The first condition is tested before Config.AutoConnect, so a matching
                    // remote config connects even when AutoConnect is off. The two branches differ
                    // only in the flag passed to UpdateFileMenuItemState.
                    this.UpdateFileMenuItemState(true);
                }
                else if (Config.AutoConnect)
                //usually this block entered for fresh session (ie. no remote file or empty dbpath-file)
                {
                    Utils.WriteDebugOutput24(string.Format("{0} {1} (auto-connect) ", Utils.__FUNCTION__("UpdateUIAfterSessionLoad"), Utils.__LINE__(17922)), true);
                    this._connectTSIMenuItem_Click(this, null, false);
                    this.UpdateFileMenuItemState(false);


                }
            }
            else
            {
                // Invoke blocks until the UI thread has run the method, so callers see the UI
                // fully updated when this returns.
                this.Invoke(new MethodInvoker(this.UpdateUIAfterSessionLoad));
            }
        }

        /// <summary>
        /// Applies the sorts recorded on each list during loading. It covers the top-level tables,
        /// the hidden unfiltered lists behind the control-expression tables, and the per-item
        /// sub-tables. Sorts on dynamic grid columns for sources and signals go through the grids
        /// themselves.
        /// </summary>
        private void ApplyPendingSortsToTables()
        {
            // A list appearing more than once here gets its pending sort applied only once in
            // practice, if HasPendingSortProperties reports false after ApplyPendingSort.
            ISortableBindingList[] allLists = new ISortableBindingList[]{
                Tables.switcherRouterDeviceList,
                Tables.sourceList,
                Tables.destList,
                Tables.interconnectList,
                Tables.umdDeviceList,
                Tables.inputDefinitionList,
                Tables.RCPButtonGroupList,
                Tables.outputControlExpList,
                Tables.umdControlExpList,
                Tables.gpiControlExpList,
                Tables.LEDControlExpList,
                Tables.interfaceDevice4211List,
                Tables.interfaceDevice4212List,
                Tables.interfaceDeviceRCPList,
                Tables.LCPDeviceList,
                Tables.LCPProfileLayoutList,
                Tables.LCPPanelLayoutList,
                Tables.LCPProfileList,
                Tables.interfaceDeviceVGPIList,
                Tables.interfaceDeviceEmberPlusList,
                Tables.interfaceDeviceGrassValleyLDKList,
                Tables.interfaceDeviceModbusRtuList,
                Tables.interfaceDeviceModbusAsciiList,
                Tables.interfaceDeviceSmpte2110List,
                Tables.interfaceDeviceFutureList,
                Tables.legacyTallyAreaList,
                Tables.multiCRTallyAreaList,
                Tables.monitorWallList,
                Tables.RCPLayoutList,
                Tables.RCPButtonGroupList,
                Tables.tallyMapList,
                Tables.extendedGlobalExpList,
                Tables.lcpConfigurationVariablesList,
                PortDeviceList.allPortDeviceList,
                PortDeviceList.rtrPortDeviceList,
                PortDeviceList.swrPortDeviceList,
                PortDeviceList.umdPortDeviceList,
                PortDeviceList.gpiPortDeviceList,
                PortDeviceList.lcpPortDeviceList,
                TSISystemList.tsiSystemList
            };
            // Only the four control-expression tables wrap a separate unfiltered list. It is
            // sorted right after its filtered view and then reset, so the next item in the loop
            // starts with null.
            ISortableBindingList unfilteredList = null;
            foreach (var item in allLists)
            {
                if (item.HasPendingSortProperties())
                {
                    item.ApplyPendingSort();
                }
                if (item == Tables.umdControlExpList)
                {
                    // The double cast through object turns the interface reference into the
                    // concrete FilterBindingList, to reach the underlying list that keeps rows the
                    // filter hides.
                    unfilteredList = ((FilterBindingList<UMDControlExpression>)(object)item).GetUnfilteredList();
                }
                else if (item == Tables.gpiControlExpList)
                {
                    unfilteredList = ((FilterBindingList<GPIOutputControlExpression>)(object)item).GetUnfilteredList();
                }
                else if (item == Tables.LEDControlExpList)
                {
                    unfilteredList = ((FilterBindingList<LEDControlExpression>)(object)item).GetUnfilteredList();
                }
                else if (item == Tables.outputControlExpList)
                {
                    unfilteredList = ((FilterBindingList<ControlExpression>)(object)item).GetUnfilteredList();
                }
                if (unfilteredList != null)
                {
                    if (unfilteredList.HasPendingSortProperties())
                    {
                        unfilteredList.ApplyPendingSort();
                    }
                    // Resetting here keeps the unfiltered list from being sorted again when the
                    // next list in the loop is not one of the four expression tables.
                    unfilteredList = null;
                }
            }

            // Each entry is cast to ParallelInterfaceDevice below, so every list here is expected
            // to hold only that type. A null GPIInputDefTable is skipped.
            IList[] interfaceDeviceLists = new IList[]{
                Tables.interfaceDevice4211List,
                Tables.interfaceDevice4212List,
                Tables.interfaceDeviceRCPList,
                Tables.LCPDeviceList,
                Tables.interfaceDeviceVGPIList,
                Tables.interfaceDeviceEmberPlusList,
                Tables.interfaceDeviceGrassValleyLDKList,
                Tables.interfaceDeviceModbusRtuList,
                Tables.interfaceDeviceModbusAsciiList,
                Tables.interfaceDeviceSmpte2110List,
                Tables.interfaceDeviceFutureList
            };

            foreach (var interfaceDeviceList in interfaceDeviceLists)
            {
                foreach (var interfaceDevice in interfaceDeviceList)
                {
                    ISortableBindingList gpiInputDefTable = ((ParallelInterfaceDevice)interfaceDevice).GPIInputDefTable;
                    if (gpiInputDefTable != null && gpiInputDefTable.HasPendingSortProperties())
                    {
                        gpiInputDefTable.ApplyPendingSort();
                    }
                }
            }

            foreach (var gpioutunit in Tables.gpiOutList)
            {
                ISortableBindingList gpiOutput = gpioutunit.GPIOutput;
                if (gpiOutput != null && gpiOutput.HasPendingSortProperties())
                {
                    gpiOutput.ApplyPendingSort();
                }
            }

            // Resource item lists are stored per level. A device with no levels keeps its lists
            // under a null level key, which the else branch uses.
            foreach (TopologyObject swrRos in Tables.switcherRouterDeviceList)
            {
                if (swrRos.Levels.Count > 0)
                {
                    foreach (string levelStr in swrRos.Levels.GetLevels())
                    {
                        ISortableBindingList inList = swrRos[levelStr]._resourceItemInList;
                        ISortableBindingList outList = swrRos[levelStr]._resourceItemOutList;
                        if (inList != null && inList.HasPendingSortProperties())
                        {
                            inList.ApplyPendingSort();
                        }
                        if (outList != null && outList.HasPendingSortProperties())
                        {
                            outList.ApplyPendingSort();
                        }
                    }
                }
                else
                {
                    // A null key is used for the level index on devices without levels.
                    string levelStr = null;
                    ISortableBindingList inList = swrRos[levelStr]._resourceItemInList;
                    ISortableBindingList outList = swrRos[levelStr]._resourceItemOutList;
                    if (inList != null && inList.HasPendingSortProperties())
                    {
                        inList.ApplyPendingSort();
                    }
                    if (outList != null && outList.HasPendingSortProperties())
                    {
                        outList.ApplyPendingSort();
                    }
                }
            }

            // Legacy and multi-CR tally areas are handled identically, each sorting its own entry
            // table.
            foreach (TallyArea legacyTallyArea in Tables.legacyTallyAreaList)
            {
                ISortableBindingList entryTable = legacyTallyArea._entryTable;
                if (entryTable != null && entryTable.HasPendingSortProperties())
                {
                    entryTable.ApplyPendingSort();
                }
            }

            foreach (TallyArea multiCRTallyArea in Tables.multiCRTallyAreaList)
            {
                ISortableBindingList entryTable = multiCRTallyArea._entryTable;
                if (entryTable != null && entryTable.HasPendingSortProperties())
                {
                    entryTable.ApplyPendingSort();
                }
            }

            foreach (RCPButtonGroup RCPButtonGroup in Tables.RCPButtonGroupList)
            {
                // Macro lists come from a getter rather than a field, and a null result is
                // skipped.
                ISortableBindingList macroList = RCPButtonGroup.GetAssignedMacroList();
                if (macroList != null && macroList.HasPendingSortProperties())
                {
                    macroList.ApplyPendingSort();
                }
            }

            foreach (TallyMap tallyMap in Tables.tallyMapList)
            {
                ISortableBindingList tallyMapInputs = tallyMap.GetTallyMapInputs();
                if (tallyMapInputs != null && tallyMapInputs.HasPendingSortProperties())
                {
                    tallyMapInputs.ApplyPendingSort();
                }
            }

            foreach (ExtendedGlobalTable extendedGlobalTable in Tables.extendedGlobalExpList)
            {
                // Extended global tables are sorted through their unfiltered list, so rows hidden
                // by the filter also end up in order.
                ISortableBindingList globalExpressionTableEntries = extendedGlobalTable.globalExpressionTableEntries.GetUnfilteredList();
                if (globalExpressionTableEntries != null && globalExpressionTableEntries.HasPendingSortProperties())
                {
                    globalExpressionTableEntries.ApplyPendingSort();
                }
            }

            // apply pending dynamicCol sorts on Sources & Signals lists
            Dictionary<ISortableBindingList, DynamicTableGridView> pendingDynamicSortTableList = new Dictionary<ISortableBindingList, DynamicTableGridView>();
            // Each sortable list is paired with the grid that shows it, because a dynamic-column
            // sort is applied through the grid's column and not the list.
            pendingDynamicSortTableList.Add(Tables.sourceList, sourceGridView);
            pendingDynamicSortTableList.Add(Tables.interconnectList, signalGridView);

            foreach (KeyValuePair<ISortableBindingList, DynamicTableGridView> kvp in pendingDynamicSortTableList)
            {
                ISortableBindingList itemSbl = kvp.Key;
                DynamicTableGridView itemTab = kvp.Value;
                // Only indexes below Columns.Count name a real column, so the bound is "<".
                if (itemSbl != null && itemSbl.HasPendingDynamicSortProperties
                    && itemTab != null
                    && itemSbl.DynamicColSortPropIndex < itemTab.Columns.Count
                    )
                {
                    DataGridViewColumn itemC = itemTab.Columns[itemSbl.DynamicColSortPropIndex];
                    // Only Ascending maps to Ascending. Any other stored SortOrder, including
                    // None, is treated as Descending.
                    ListSortDirection itemL = itemSbl.DynamicColSortOrder == SortOrder.Ascending ? 
                        ListSortDirection.Ascending
                        : ListSortDirection.Descending;
                    // A sort on a dynamic column is applied manually through the grid, using the
                    // column found by its stored index.
                    itemTab.SortDynamicColumnManually(itemC, itemL);
                }
            }
        }

        /// <summary>
        /// The session is marked as needing a TSI restart while its current Modified state is kept,
        /// and then a save runs with the reboot check and remote upload enabled.
        /// </summary>
        private void saveAndRebootToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetModifiedSession(Session.Modified, true);
            _saveToolStripMenuItem_Click(sender, e, true, saveRemote: true);
        }
        /// <summary>
        /// A plain save passes false for checkForReboot, and saveRemote keeps its default of true.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _saveToolStripMenuItem_Click(sender, e, false);
        }
        /// <summary>
        /// Re-saves the current session and pushes it to the TSI, but only when Redis config
        /// sending is on, the session is remote and the remote copy differs.
        /// </summary>
        public void SaveRemoteSession()
        {
            if (!Config.SendCFGToRedis)
                return;

            if (!Session.RemoteSession)
                return;

            if (!Session.RemoteSessionDiffers)
                return;

            // saveRemote is false and tsiOpenInProgress is true, so the upload runs through the
            // tsiOpenInProgress branch whatever Config.UploadTc2FileOnFileSave is set to.
            _saveToolStripMenuItem_Click(null, null, false, saveRemote: false, tsiOpenInProgress: true);
        }
        /// <summary>
        /// Shared save path for the menu items and SaveRemoteSession. It writes the session to
        /// GetSessionFilename(), optionally uploads it, clears the modified flag and starts a
        /// backup comparison for each connected TSI. An unnamed session is sent to the Save As
        /// dialog instead.
        /// </summary>
        private void _saveToolStripMenuItem_Click(object sender, EventArgs e, bool checkForReboot, bool saveRemote = true, bool tsiOpenInProgress = false)
        {
            // Both the placeholder name and an empty name count as never saved, so the dialog path
            // is taken and nothing below runs.
            if (Session.Filename == "<New Unsaved Session>" || String.IsNullOrEmpty(Session.Filename))
            {
                ShowSaveSessionDialog();
                return;
            }

            // Column-dependent values must be copied to the DAL arrays before the write
            foreach (DynamicTableGridView gridView in gridViewList)
            {
                gridView.CurrentCell = null;
            }

            // A new Session object is built over mainFormControl and does the actual file write.
            // The static Session state used elsewhere carries the file names.
            Session mySession = new Session(mainFormControl);
            Exception tempException = null;
            // On failure SaveSession returns false and fills tempException. An IOException gets
            // the locked-file message, and any other outcome gets the generic one. No upload or
            // flag change happens after a failure.
            if (mySession.SaveSession(GetSessionFilename(), ref tempException, this) == false)
            {
                if (tempException is System.IO.IOException)
                    MessageBox.Show("IO exception occurred while saving file " + Session.Filename + ".  File might be locked or in use.", "Save File",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                else
                    MessageBox.Show("An unknown exception occurred while saving file " + Session.Filename + ".", "Save File",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // The non-short-circuit & evaluates both flags. An upload needs both, unless the call
            // comes from SaveRemoteSession through tsiOpenInProgress.
            if (Config.UploadTc2FileOnFileSave & saveRemote)
            {
                SendRemoteSessionUpdate(this);
            }
            else if (tsiOpenInProgress)
            {
                SendRemoteSessionUpdate(this);
            }

            // call save before this
            SetModifiedSession(false, Session.RequiresTSIRestart);

            // check if config file is different than the backupFile
            foreach (TSISystem tsi in this.currentTSIConnections.GetCurrentConnections())
            {
                // One background task per current connection compares its backup file with the
                // saved config. The tasks are not awaited, so the save returns before the
                // comparisons finish.
                Task.Factory.StartNew(() =>
                {
                    this.CompareBackupFileWithCurrent(tsi);
                });
            }
        }

        /// <summary>
        /// Returns immediately without saving anything.
        /// </summary>
        private void SaveLocalSession()
        {
            return;
        }
        /// <summary>
        /// Uploads the saved session file to the remote TSI named by Session.RemoteSessionTSIName.
        /// The upload is skipped if Redis config sending is off, if the session is not remote, or
        /// in the case the change check below rules out. The result is reported through
        /// ShowUploadDone unless the form is closing.
        /// </summary>
        public void SendRemoteSessionUpdate(frmTallySystem ts = null, bool reboot = false, bool formClosing = false)
        {
            // reboot=true forces a reboot. Otherwise the remote side is asked to check whether one
            // is needed.
            var rebootType = reboot ? TSIRemoteSession.RebootMode.Reboot : TSIRemoteSession.RebootMode.CheckForReboot;
            // send to tsi only if needed
            if (!Config.SendCFGToRedis)
                return;

            // This returns only when UploadTc2FileOnlyOnChange is false and the remote session
            // does not differ. With the flag true, the upload goes ahead even if nothing changed.
            if (!Config.UploadTc2FileOnlyOnChange && !Session.RemoteSessionDiffers)
                return;

            if (!Session.RemoteSession)
                return;

            // The name is tried as an IPv4 address first, then as a TSI name. If it is empty,
            // neither branch runs and no status message appears.
            if (PhysicalSessionFile.ValidIPv4String(Session.RemoteSessionTSIName))
            {
                if (TSIRemoteSession.SaveRemoteSessionFileToIP(Session.RemoteSessionTSIName, Session.RemoteSessionPath, Session.RemoteSessionFile, ts, rebootType))
                    ShowUploadDone(false, formClosing, ts);
                else
                    ShowUploadDone(true, formClosing, ts);
            }
            else if (Utils.StringIsPopulated(Session.RemoteSessionTSIName))
            {
                // Either upload call returns true on success, which ShowUploadDone takes as
                // error=false.
                if (TSIRemoteSession.SaveRemoteSessionFileToTSI(Session.RemoteSessionTSIName, Session.RemoteSessionPath, Session.RemoteSessionFile, ts, rebootType))
                    ShowUploadDone(false, formClosing, ts);
                else
                    ShowUploadDone(true, formClosing, ts);
            }
        }


        /// <summary>
        /// Sends the load-on-save command to the remote TSI, by IP if Session.RemoteSessionTSIName
        /// parses as IPv4, otherwise by name. An empty name sends nothing.
        /// </summary>
        public void PublishRemoteSessionLoadOnSaveCommand()
        {
            if (PhysicalSessionFile.ValidIPv4String(Session.RemoteSessionTSIName))
            {
                PublishRemoteSessionLoadOnSaveCommandByIP(Session.RemoteSessionTSIName);
            }
            else if (Utils.StringIsPopulated(Session.RemoteSessionTSIName))
            {
                PublishRemoteSessionLoadOnSaveCommandByTSIName(Session.RemoteSessionTSIName);
            }
        }

        public void PublishRemoteSessionLoadOnSaveCommandByTSIName(string TSIName)
        {
            TSIOpenSettings tsi = GetTsiByName(TSIName);
            // A TSI not marked AssumeOnline gets no command. The call returns quietly.
            if (tsi.AssumeOnline == false)
                return;

            TSIOpenSettings.SendLoadOnSaveCommand(tsi);
        }

        public void PublishRemoteSessionLoadOnSaveCommandByIP(string IPaddress)
        {
            TSIOpenSettings.SendLoadOnSaveCommand(IPaddress);
        }

        /// <summary>
        /// Shows the upload result in the status area of ts. It is skipped while the form is
        /// closing, so no message is shown during shutdown.
        /// </summary>
        private static void ShowUploadDone(bool error, bool formClosing, frmTallySystem ts)
        {
            if (formClosing == true)
                return;

            ts.ShowUploadDoneStatusMessage(ts, null, error == true ? Constants.ErrorState.Error : Constants.ErrorState.AllOk);
        }

        /// <summary>
        /// Returns the local path SaveSession should write to. A remote session with Redis config
        /// sending on is written into Config.LocalTempFolder under its remote file name rather than
        /// to Session.Filename.
        /// </summary>
        public string GetSessionFilename()
        {
            // This reads Config._SendCFGToRedis, while the other checks in this file mostly use
            // Config.SendCFGToRedis.
            if (Config._SendCFGToRedis == false)
                return Session.Filename;

            // if Session.Filename is not to a local path, then redirect SaveSession to the local temp path
            if (Utils.StringIsPopulated(Session.RemoteSessionTSIName))
            {
                // For example, with RemoteSessionFile "tsi.tc2" the file is written into the local
                // temp folder as "tsi.tc2".
                return Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Session.RemoteSessionFile);
            }
            else
            {
                return Session.Filename;
            }
        }
        /// <summary>
        /// Uploads straight to a given IP, without the RemoteSession and name checks of the other
        /// overload, and always uses CheckForReboot.
        /// </summary>
        public void SendRemoteSessionUpdate(string IPAddress, frmTallySystem ts = null)
        {
            if (!Config.SendCFGToRedis)
                return;

            // Same change rule as the other overload. With UploadTc2FileOnlyOnChange true, the
            // upload runs even when nothing differs.
            if (!Config.UploadTc2FileOnlyOnChange && !Session.RemoteSessionDiffers)
                return;

            // Unlike the other overload, this reports through ts directly, even on the
            // form-closing path.
            if (TSIRemoteSession.SaveRemoteSessionFileToIP(IPAddress, Session.RemoteSessionPath, Session.RemoteSessionFile, ts, TSIRemoteSession.RebootMode.CheckForReboot))
                ts.ShowUploadDoneStatusMessage(ts, null, Constants.ErrorState.AllOk);
            else
                ts.ShowUploadDoneStatusMessage(ts, null, Constants.ErrorState.Error);

        }
        /// <summary>
        /// Shows the Save As dialog and saves through TallySystemSessionSave when the user
        /// confirms. It returns true only on OK. Off the UI thread it re-runs itself through Invoke
        /// and unboxes the bool result.
        /// </summary>
        public bool ShowSaveSessionDialog()
        {
            if (!InvokeRequired)
            {
                saveDialog.InitialDirectory = Config.OpenFolder;

                // The placeholder name is never offered as the default file name. A real session
                // offers its current name without the folder.
                if (Session.Filename != "<New Unsaved Session>")
                    saveDialog.FileName = Path.GetFileName(Session.Filename);

                // The chosen file is always saved as local (remote=false), split into folder and
                // name.
                if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    TallySystemSessionSave(Path.GetDirectoryName(saveDialog.FileName), Path.GetFileName(saveDialog.FileName), false);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return (bool)Invoke(new Func<bool>(ShowSaveSessionDialog));
            }
        }
        /// <summary>
        /// Saves the session to a chosen folder and name, local or remote, and updates
        /// Session.Filename, remote info, the active session, the MRU list and the title. Saving
        /// straight into Config.LocalTempFolder is refused, because that folder holds the working
        /// copies of remote sessions.
        /// </summary>
        public void TallySystemSessionSave(string GivenFilePath, string GivenFileName, bool remote)
        {
            // Prevent saving session to Config file path
            if (Utils.PathsAreEqual(Config.LocalTempFolder, GivenFilePath))
            {
                // The refusal is only logged. The caller gets no message and no return value.
                Utils.WriteErrorLogMessage(String.Format("Unexpected temp path"), Utils.__FUNCTION__("TallySystemSessionSave"), Utils.__LINE__(18384));
                return;
            }

            // Configure Session.Filename, Config.OpenFolder, Session.RemoteSession
            if (remote && Config._SendCFGToRedis) // saving to remote
            {
                // If the name part of GivenFileName is an IPv4 address, the target is treated as a
                // TSI reached by IP and the file is saved under TsiSSH.default_tsi_config_file.
                if (PhysicalSessionFile.ValidIPv4String(Utils.GetFileName(GivenFileName)))
                {
                    // The IP string is passed as both of the first two arguments.
                    frmTSIOpen.SaveTSI(Utils.GetFileName(GivenFileName), Utils.GetFileName(GivenFileName), "", this);
                    if (Config._SendCFGToRedis)
                    {
                        string givenPath = GivenFileName;
                        // Session.Filename becomes the default TSI config file name. That is the
                        // name the temp-folder write below uses.
                        Session.Filename = TsiSSH.default_tsi_config_file;
                        Session.SetRemoteSessionInfo(this, givenPath, TsiSSH.default_tsi_config_file, "", "");
                    }
                    else
                    {
                        Session.ClearRemoteSessionInfo(this);
                    }
                }
                else
                {
                    // remote path will be empty sometimes, in which case we only set RemoteSessionFile
                    // remote path will have value when cflag1 specificies a complete routable file name

                    string givenPath = GivenFilePath;
                    // Here Session.Filename holds only the file name, not a path, because the
                    // local copy is written into the temp folder below.
                    Session.Filename = GivenFileName;
                    Session.SetRemoteSessionInfo(this, givenPath, GivenFileName, "", "");
                }
            }
            else // saving to local
            {
                // Local saves store the full path, and the open folder gets exactly one trailing
                // backslash. For example, "D:\Sessions" and "D:\Sessions\\" both become
                // "D:\Sessions\".
                Session.Filename = Utils.ConcatenatePathAndFile(GivenFilePath, GivenFileName);
                Config.OpenFolder = GivenFilePath.TrimEnd('\\') + "\\";
                // do not touch Session.RemoteSession* here
                // local save happens in 2 cases:
                //  - the Session.Modified flag and status bar is what informs the user about what local file will need to be sent to tsi
                //  - the local file serves as the master copy for the local config and is kept on sync with the remote one (if any)
            }

            // Leaving the current cell on each grid ends any edit in progress, so the saved data
            // includes the last typed value.
            foreach (DynamicTableGridView gridView in gridViewList)
            {
                gridView.CurrentCell = null;
            }

            // Make the call to dal save the session at session Path + Filename
            Session mySession = new Session(mainFormControl);
            Exception saveResult = null;
            string sFile;
            if (remote)
            {
                // Remote saves are written into the temp folder under the name just stored in
                // Session.Filename.
                sFile = Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Session.Filename);
            }
            else
            {
                sFile = Utils.ConcatenatePathAndFile(GivenFilePath, Session.Filename);
            }
            // On failure only a message is shown. Active session, MRU and title are still
            // refreshed afterwards.
            if (mySession.SaveSession(sFile, ref saveResult, this) != true)
            {
                if (saveResult is System.IO.IOException)
                    MessageBox.Show("IO exception occurred while saving file " + Session.Filename + ".  File might be locked or in use.", "Save File",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                else
                    MessageBox.Show("An unknown exception occurred while saving file " + Session.Filename + ".", "Save File",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // On successful save, store the path/file in the mru
            else if (!remote || !Config._SendCFGToRedis)
            {
                // Local saves, and remote saves with Redis sending off, record the plain
                // folder-plus-file path as the active session and MRU entry.
                string MRUFilename = Utils.ConcatenatePathAndFile(GivenFilePath, GivenFileName);
                SetActiveSession(MRUFilename, "");
                Config.MoveMRUItemToTop(MRUFilename);
                Config.AddMRUItem(MRUFilename);
                RefreshMRUItemsInMenu();
                Utils.WriteDebugOutput02(string.Format("call AddMRUItem {0} {1} {2} ", MRUFilename, Utils.__FUNCTION__("TallySystemSessionSave"), Utils.__LINE__(18466)));
            }
            else
            {
                string remotePath = GivenFilePath;
                // A remote target whose path is a valid local path becomes the active session as a
                // full path. Otherwise only the file name is used, with the remote path kept
                // separately.
                if (PhysicalSessionFile.ValidLocalPath(GivenFilePath))
                {
                    SetActiveSession(Utils.ConcatenatePathAndFile(GivenFilePath, GivenFileName), "");
                }
                else
                {
                    // local config target will be Config.LocalTempFolder
                    SetActiveSession(GivenFileName, remotePath);
                }
                // The MRU entry for a remote save is built by SetRemoteFileInfo from the remote
                // path and file name, not from the local temp path.
                string MRUFilename = PhysicalSessionFile.SetRemoteFileInfo(remotePath, GivenFileName);
                Utils.WriteDebugOutput02(string.Format("call AddMRUItem {0} {1} {2} ", MRUFilename, Utils.__FUNCTION__("TallySystemSessionSave"), Utils.__LINE__(18487)));
                Config.MoveMRUItemToTop(MRUFilename);
                Config.AddMRUItem(MRUFilename);
                RefreshMRUItemsInMenu();
            }

            // The title is refreshed on every path that got past the temp-folder guard, including
            // after a failed write.
            RefreshTitleHeader(this, String.Format("RefreshTitleHeader called from {0} {1} ", Utils.__FUNCTION__("TallySystemSessionSave"), Utils.__LINE__(18496)));
        }
        /// <summary>
        /// Save As always opens the dialog, even for a session that already has a file name.
        /// </summary>
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowSaveSessionDialog();
        }

    }
}
