/*
 * Binds the grids to their backing lists and refreshes the UI after a session is loaded, then
 * saves the session and uploads it to a TSI. UpdateUIAfterSessionLoad rebinds data sources and
 * installs filters that drop entries tied to Session.DADeviceName. It then rebuilds tree lists and
 * expression parameters, restores the saved column widths and hidden dynamic columns, and runs
 * ApplyPendingSortsToTables before any connection is made. Saving goes through
 * _saveToolStripMenuItem_Click, which writes the file through a new Session and may then call
 * SendRemoteSessionUpdate. That method picks an IP-based or name-based upload and reports the
 * result through ShowUploadDone. Several public entry points move themselves onto the UI thread
 * first, so background threads can call them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using System.Timers;
using System.ServiceProcess;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using TallyConsoleApplication.Properties;
using System.Xml.Serialization;
using System.Threading.Tasks;










namespace TallyConsoleApplication
{
    /// <summary>
    /// This is the main class where the application starts.  This class services 
    /// the configuration options of the application.  It instantiate all tables defined
    /// in the tables.cs.
    /// </summary>
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Rebuilds every grid's hidden-column pages from scratch. Existing pages are cleared
        /// first, then each AddHiddenColumnPage call adds one page that lists the column indexes it
        /// hides. Finally the current page of each grid is reset against the new page set.
        /// </summary>
        private void ResetDefaultColumnPagesForGridViews()
        {
            DynamicGridViewColumnNames dcNames = new DynamicGridViewColumnNames();

            ClearColumnPagesForAllGridViews();

            // The UMD unique-ID column is in both UMD pages, so it stays hidden whichever of the
            // two pages is current.
            UMDGridView.AddHiddenColumnPage(new int[] { UMDUniqueID.Index, UMDSRDisplayColumn.Index, UMDRawControlColumn.Index, UMDRawExpressionColumn.Index });
            UMDGridView.AddHiddenColumnPage(new int[] { UMDUniqueID.Index, UMDDevicePortColumn.Index, UMDSerialIDColumn.Index, UMDControlStyleColumn.Index, UMDStyleDescColumn.Index, UMDStyleOverrideColumn.Index, UMDTallyAreaColumn.Index }); // Monitors

            GPIOutGridView.AddHiddenColumnPage(new int[] { GPIOutLiveDispColumn.Index, GPIOutColorColumn.Index, GPIOutRawControlColumn.Index, GPIOutRawExpressionColumn.Index });
            GPIOutGridView.AddHiddenColumnPage(new int[] { GPIOutSizeColumn.Index, GPIOutAddressColumn.Index, GPIOutStyleColumn.Index, GPIOutStyleDescColumn.Index, GPIOutTallyAreaColumn.Index }); // GPOut

            // The source grid gets three pages, and the unique-ID column is hidden on each of
            // them.
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceStyleAColumn.Index, SourceStyleBColumn.Index, SourceRedirectColumn.Index, SourcePriorityColumn.Index });
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceShortNameColumn.Index, SourceLongNameColumn.Index });
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceAliasColumn.Index, SourceAliasColumn.Index });

            destGridView.AddHiddenColumnPage(new int[] { DestinationUniqueIDColumn.Index, DestRawControlColumn.Index, DestRawExpressionColumn.Index });
            destGridView.AddHiddenColumnPage(new int[] { DestinationUniqueIDColumn.Index, DestDeviceOutputColumn.Index, DestDeviceOutputIOColumn.Index, DestControlStyleColumn.Index, DestStyleDescColumn.Index, DestFillerColumn.Index });

            resIOGridView.AddHiddenColumnPage(new int[] { ResourceIOUniqueIDColumn.Index });

            signalGridView.AddHiddenColumnPage(new int[] { SignalUniqueIDColumn.Index }); // available signals

            portDeviceGridView.AddHiddenColumnPage(new int[] { PortUniqueIDColumn.Index });

            GPIInputDefinitionGridView.AddHiddenColumnPage(new int[] { gpiInputLiveDispColumn.Index, gpiInputColorSelectColumn.Index });  // GPI Input definitions
            GPIInputDefinitionGridView.AddHiddenColumnPage(new int[] { gpiInputAliasColumn.Index, gpiInputNumberColumn.Index, gpiInputAddressColumn.Index });

            // This runs after all pages are added, so the current-page reset sees the full set
            // built above.
            ResetCurrentColumnPageForGridViews();
        }

        /// <summary>
        /// Handles a fatal error. Off the UI thread it queues itself with BeginInvoke and returns
        /// at once, without waiting for the handler to run. On the UI thread, a non-null exception
        /// is traced and logged, and then the process ends. A null exception does nothing.
        /// </summary>
        public void DisplayExceptionError(Exception e)
        {
            if (mainFormControl.InvokeRequired)
            {
                // Windows Forms are not Thread Safe, 
                // we need to invoke this :(
                // We're not in the UI thread, 
                // so we need to call BeginInvoke  

                this.BeginInvoke(new DisplayExceptionErrorDelegate(this.DisplayExceptionError), new object[] { e });
                return;
            }

            // Must be on the UI thread if we've got this far
            if (e != null)
            {
                Trace.WriteException(e, false, false, "", "", "");
                Utils.WriteDebugOutput12("Environment Exit", Utils.__FUNCTION__("DisplayExceptionError"), Utils.__LINE__(), 8, true, true, true);

                // Exit code -1 ends the whole process immediately, so no further UI or save logic
                // runs after a reported exception.
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Binds each grid, found through GetGridView by GridType, to its shared list in Tables or
        /// TSISystemList. From another thread it uses Invoke, which blocks, so the bindings are in
        /// place by the time the caller continues.
        /// </summary>
        public void ReassignDataSources()
        {
            if (mainFormControl.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => ReassignDataSources()));
                return;
            }

            GetGridView(GridType.INPUT_DEFINITIONS).DataSource = Tables.inputDefinitionList;

            GetGridView(GridType.MONITOR_WALL).DataSource = Tables.monitorWallList;

            GetGridView(GridType.SIGNALS).DataSource = Tables.interconnectList;
            // The signals and destinations lists have their filter switched on or off from
            // Config.FilterDADevice right after binding, so the grid first shows the list in the
            // configured state.
            Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);

            GetGridView(GridType.SOURCE).DataSource = Tables.sourceList;

            GetGridView(GridType.DESTINATION).DataSource = Tables.destList;
            Tables.destList.SetFilterEnable(Config.FilterDADevice);

            GetGridView(GridType.TSI_SYSTEMS).DataSource = TSISystemList.tsiSystemList;

            GetGridView(GridType.UMD_DEVICE).DataSource = Tables.umdDeviceList;
            GetGridView(GridType.RCP_BUTTON_GROUPS).DataSource = Tables.RCPButtonGroupList;
            GetGridView(GridType.LCP_PROFILE_SETUP).DataSource = Tables.LCPProfileList;
            // Output control binds to the unfiltered list rather than the filtered wrapper, so
            // this grid lists every expression whatever the filter state is.
            GetGridView(GridType.OUTPUT_CONTROL).DataSource = Tables.outputControlExpList.GetUnfilteredList();

            // The column page is reset after binding, because binding can change the grid's column
            // set.
            ResetCurrentColumnPageForGridViews();
        }
        /// <summary>
        /// Detaches each grid listed here from its list by setting DataSource to null. It refers to
        /// the grid fields directly rather than through GetGridView. Calls from other threads are
        /// marshalled with a blocking Invoke.
        /// </summary>
        public void RemoveDataSources()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => RemoveDataSources()));
                return;
            }

            TSIGridView.DataSource = null;

            portDeviceGridView.DataSource = null;
            ParallelDeviceGridView.DataSource = null;

            signalGridView.DataSource = null;

            sourceGridView.DataSource = null;
            destGridView.DataSource = null;

            inputDefnGridView.DataSource = null;
            resIOGridView.DataSource = null;
            GPIOutGridView.DataSource = null;

            UMDGridView.DataSource = null;
            monitorWallGridView.DataSource = null;

            tallyAreasListGridView.DataSource = null;
            tallyAreaGridView.DataSource = null;

            deviceExpGridView.DataSource = null;
            globExpGridView.DataSource = null;
            outCtrlGridView.DataSource = null;

            RCPButtonGroupsGridView.DataSource = null;
            macroEditorGridView.DataSource = null;
            tallyMapInputsGridView.DataSource = null;
        }

        /// <summary>
        /// Refreshes everything that depends on the loaded tables, and the order of steps matters.
        /// Data sources come first, then the filters, tree lists and expression parameters, then
        /// port indexes and dynamic columns. The saved widths and hidden columns follow, then the
        /// pending sorts, and finally an optional connect.
        /// </summary>
        public void UpdateUIAfterSessionLoad()
        {
            if (mainFormControl.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => UpdateUIAfterSessionLoad()));
                return;
            }

            ReassignDataSources();

            // Each predicate returns false for items tied to the DA device and true otherwise,
            // including items with a null or empty origin. The "::" is part of the prefix. For
            // example, with DADeviceName "DA1", an origin of "DA1::Out3" returns false, while
            // "DA10::Out3" returns true.
            Tables.interconnectList.Filter(path => { if ((!string.IsNullOrEmpty(path.OriginName)) && path.OriginName.StartsWith(Session.DADeviceName + "::")) return false; return true; });
            // One predicate object is shared by all six port lists. Ports match by exact name
            // equality, not by prefix.
            Predicate<PortDevice> p = portDevice => { if (portDevice.Name == Session.DADeviceName) return false; return true; };
            PortDeviceList.allPortDeviceList.Filter(p);
            PortDeviceList.rtrPortDeviceList.Filter(p);
            PortDeviceList.swrPortDeviceList.Filter(p);
            PortDeviceList.umdPortDeviceList.Filter(p);
            PortDeviceList.gpiPortDeviceList.Filter(p);
            PortDeviceList.lcpPortDeviceList.Filter(p);
            Tables.switcherRouterDeviceList.Filter(swr_rtr => { if (swr_rtr.Name == Session.DADeviceName) return false; return true; });
            // Destinations are tested on DeviceOutput with the same name-plus-"::" prefix rule
            // used for signal origins above.
            Tables.destList.Filter(dest => { if ((!string.IsNullOrEmpty(dest.DeviceOutput)) && dest.DeviceOutput.StartsWith(Session.DADeviceName + "::")) return false; return true; });

            UpdateTreeListTSINames();
            // Filtering on each expression list is switched on before its matching tree list is
            // rebuilt, so each tree is built from the filtered view.
            Tables.gpiControlExpList.SetFilterEnable(true);
            UpdateTreeListGPIExpressions();
            Tables.umdControlExpList.SetFilterEnable(true);
            UpdateTreeListUMDExpressions();
            Tables.LEDControlExpList.SetFilterEnable(true);
            UpdateTreeListLEDExpressions();
            // Each extended global table has its own entry list, and each entry list's filter is
            // enabled before the table-name and expression trees are rebuilt.
            foreach (ExtendedGlobalTable et in Tables.extendedGlobalExpList)
            {
                et.globalExpressionTableEntries.SetFilterEnable(true);
            }
            UpdateTreeListExtendedGlobalExpressionTableNames();
            UpdateTreeListExtendedGlobalExpressions();
            Tables.outputControlExpList.SetFilterEnable(true);
            UpdateTreeListOutputControlExpressions();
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
            foreach (TallyMap tmap in Tables.tallyMapList)
            {
                UpdateTreeListTallyMapInputs(tmap);
            }
            UpdateTreeListUMDNames();
            SetVirtualGPIOutputSizes();
            UpdateTreeListInterfaceDeviceNames();
            // For every destination, the predefined parameters are applied to its monitor control
            // and then propagated. Only after that is the raw expression recomputed, so it is
            // built from the parameters set just before.
            foreach (Destination dest in Tables.destList)
            {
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
            // GPI outputs are nested inside output units, so the same three-step parameter refresh
            // runs for each output of each unit.
            foreach (GPIOutputUnit gpiOut in Tables.gpiOutList)
            {
                foreach (GPIOutput gpi in gpiOut.GPIOutput)
                {
                    gpi.ApplyPredefinedObjectParameters(gpi.GetMonitorControl());
                    gpi.GetMonitorControl().PropagateExpressionParameters();
                    gpi.UpdateRawExpression();
                }
            }

            foreach (CPanel cp in Tables.controlPanelList)
            {
                foreach (CPanelLED panelLED in cp.PanelLEDs)
                {
                    panelLED.ApplyPredefinedObjectParameters(panelLED.GetMonitorControl());
                    // Panel LEDs add a panel and button parameter step between the predefined
                    // parameters and propagation, so both sets are present before propagating.
                    panelLED.ApplyPanelAndButtonObjectParameters();
                    panelLED.GetMonitorControl().PropagateExpressionParameters();
                    panelLED.UpdateRawExpression();
                }
            }

            UpdateConnectionMenu();
            // The filter predicates installed near the start of this method are now switched on or
            // off according to Config.FilterDADevice. Destinations and signals were also set in
            // ReassignDataSources and are set again here after the predicates exist.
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

            // Port tree lists are rebuilt only after every port list has its filter state set, so
            // each tree reflects the configured filtering.
            UpdateTreeListPortNames(PortDeviceList.allPortDeviceList);
            UpdateTreeListPortNames(PortDeviceList.rtrPortDeviceList);
            UpdateTreeListPortNames(PortDeviceList.swrPortDeviceList);
            UpdateTreeListPortNames(PortDeviceList.gpiPortDeviceList);
            UpdateTreeListPortNames(PortDeviceList.umdPortDeviceList);
            UpdateTreeListPortNames(PortDeviceList.lcpPortDeviceList);

            // Only the UMD port list gets unique indexes assigned here.
            PortDeviceList.AssignUniqueIndexToPorts(PortDeviceList.umdPortDeviceList);

            // Dynamic switcher and router columns are generated for the signals and source grids
            // before the resource trees and names are refreshed.
            UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
            UpdateSwitcherRouterDynamicColumns(GridType.SOURCE); // on precept switchers, ends up being a null result, but this is a required trigger to re-generate the required switcher resource lists

            UpdateResourceInOutTree();
            UpdateAllResourceItemNames();

            //ensure dtaViews whose columns rely on dynamic data structures are updated after they have been loaded from file or session
            signalGridView.SetPendingDynamicColumnValueUpdate(true);
            signalGridView.UpdateCellValuesForDynamicColumns();
            // Each grid is flagged as having pending dynamic values and then updated straight
            // away, so its cells are filled from the freshly built dynamic columns.
            sourceGridView.SetPendingDynamicColumnValueUpdate(true);
            sourceGridView.UpdateCellValuesForDynamicColumns();

            // Only entries whose device type is SWR get a default bus assigned from names. Other
            // devices in this list are left unchanged.
            foreach (TopologyObject topo in Tables.switcherRouterDeviceList)
            {
                if (topo.GetDeviceType() == DeviceType.SWR)
                {
                    topo.AssignDefaultSwitcherBusFromNames();
                }
            }

            // For every legacy tally area, one destination tree refresh runs per entry, using a
            // TallyType built from that entry's type name.
            UpdateTreeListLegacyTallyAreaNames();
            foreach (TallyArea ta in Tables.legacyTallyAreaList)
            {
                foreach (TallyAreaEntry tae in ta._entryTable)
                {
                    UpdateTreeListTallyDestinations(ta, new TallyType(tae.TallyTypeName));
                }
            }
            // Multi-CR tally areas get the same per-entry destination refresh as the legacy areas.
            UpdateTreeListMultiCRTallyAreaNames();
            foreach (TallyArea ta in Tables.multiCRTallyAreaList)
            {
                foreach (TallyAreaEntry tae in ta._entryTable)
                {
                    UpdateTreeListTallyDestinations(ta, new TallyType(tae.TallyTypeName));
                }
            }

            // Replays the cell-change logic for every UMD row, passing the list position as the
            // row index. This runs before the pending sorts below are applied.
            for (int i = 0; i < Tables.umdDeviceList.Count; i++)
            {
                UMDGridView_CellChangeLogic(Tables.umdDeviceList[i], i);
            }

            // Each destination gets the same replay, again with its list position as the row
            // index.
            for (int i = 0; i < Tables.destList.Count; i++)
            {
                destGridView_CellChangeLogic(Tables.destList[i], i);
            }

            for (int i = 0; i < Tables.sourceList.Count; i++)
            {
                sourceGridView_CellChangeLogic(Tables.sourceList[i], i);
            }

            if (!string.IsNullOrEmpty(customInterfaceFile))
            {
                LoadCustomInterfaceFile(customInterfaceFile);  //wait until session is loaded before loading custum interface file
            }

            // This only disables the Save item. Nothing here re-enables it when the setting is
            // off.
            if (Config.DisableSaveInMenu)
            {
                saveToolStripMenuItem.Enabled = false;
            }

            // if the hardcopy file contains tables column widths, apply
            if (Session.ColumnsToResize != null)
            {
                // ColumnsToResize maps a GridType name to a comma-separated list of widths.
                // Enum.Parse throws on a key that is not a GridType name, and Convert.ToInt32
                // throws on a width that is not numeric.
                Utils.WriteDebugOutput16($"{Session.Filename} ", true);
                Utils.WriteDebugOutput16($"ColumnWidth: found ", false);
                if (Session.ColumnsToResize.Count > 0)
                {
                    Utils.WriteDebugOutput16($"count={Session.ColumnsToResize.Count} ", false);
                    Utils.WriteDebugOutput16("", true);
                    IDictionaryEnumerator ResizeEnumerator = Session.ColumnsToResize.GetEnumerator();
                    while (ResizeEnumerator.MoveNext())
                    {
                        DynamicTableGridView gv = GetGridView((GridType)Enum.Parse(typeof(GridType), (string)ResizeEnumerator.Key));

                        string[] csvWidths = ((string)ResizeEnumerator.Value).Split(',');
                        Utils.WriteDebugOutput16("", true);
                        Utils.WriteDebugOutput16($"{ResizeEnumerator.Key} {ResizeEnumerator.Value} len= {csvWidths.Length} ", false);
                        // Widths are applied by position and stop at whichever runs out first. For
                        // example, "80,120,60" on a two-column grid sets widths 80 and 120 and
                        // ignores 60.
                        for (int i = 0; (i < csvWidths.Length && i < gv.Columns.Count); i++)
                        {
                            gv.Columns[i].Width = Convert.ToInt32(csvWidths[i]);
                            Utils.WriteDebugOutput16($"col={i},width={gv.Columns[i].Width} ", false);
                        }
                    }
                }
                // The table is nulled once applied, so a later call to this method does not apply
                // the same widths again.
                Session.ColumnsToResize = null;
            }
            else
                Utils.AppendToDebugFile("Columns sizes table is null ", true);


            // if the hardcopy file contains users hidden columns, apply
            if (Session.HiddenSourceDynamicColList != null && Session.HiddenSourceDynamicColList.Count > 0)
            {
                Utils.WriteDebugOutput16($"{Session.Filename} ", true);
                Utils.WriteDebugOutput16($"Sources ColumnHides: Count= {Session.HiddenSourceDynamicColList.Count} ", false);
                // Saved targets are matched only when the grid has dynamic columns. Either way,
                // the list is cleared below, so unmatched targets are dropped.
                if (sourceGridView.HasDynamicColumns())
                {
                    Utils.WriteDebugOutput16($"HasDynamicColumns ", false);
                    // Each element of the saved list is one column page, indexed by pgIdx, and
                    // holds the dynamic-column targets hidden on that page. A null element means
                    // nothing is hidden on that page.
                    for (int pgIdx = 0; pgIdx < Session.HiddenSourceDynamicColList.Count; pgIdx++)
                    {
                        string[] targets = Session.HiddenSourceDynamicColList[pgIdx];
                        Utils.WriteDebugOutput16("", true);
                        Utils.WriteDebugOutput16($"Page={pgIdx} ", false);
                        if (targets != null)
                        {
                            Utils.WriteDebugOutput16($"found ", false);
                            foreach (string target in targets)
                            {
                                Utils.WriteDebugOutput16("", true);
                                Utils.WriteDebugOutput16($"Target={target} ", false);
                                foreach (DynamicColumnInfo dci in sourceGridView.dynamicColumnList)
                                {
                                    Utils.WriteDebugOutput16($"dci={dci.Name} ", false);
                                    // The first visible dynamic column whose Target matches is
                                    // hidden and recorded in that page's exclusion set. The break
                                    // limits this to one column per target, and columns that are
                                    // already hidden are passed over.
                                    if (dci.Target == target && dci.Column.Visible)
                                    {
                                        Utils.WriteDebugOutput16($"(hiding) ", false);
                                        sourceGridView.HideColumns(new DataGridViewColumn[] { dci.Column });
                                        sourceGridView.IncludeColumnToExclusionPage(dci.ColumnIndex, pgIdx);
                                        break;
                                    }
                                }
                            }

                        }
                    }

                }
                Session.HiddenSourceDynamicColList.Clear();
            }
            // if the hardcopy file contains users hidden columns, apply
            if (Session.HiddenSignalsDynamicColList != null && Session.HiddenSignalsDynamicColList.Count > 0)
            {
                Utils.WriteDebugOutput16($"{Session.Filename} ", true);
                Utils.WriteDebugOutput16($"Signals ColumnHides: Count= {Session.HiddenSignalsDynamicColList.Count} ", false);
                // Signals use the same page-by-page target matching as sources, against the signal
                // grid's dynamic columns.
                if (signalGridView.HasDynamicColumns())
                {
                    Utils.WriteDebugOutput16($"HasDynamicColumns ", false);
                    for (int pgIdx = 0; pgIdx < Session.HiddenSignalsDynamicColList.Count; pgIdx++)
                    {
                        string[] targets = Session.HiddenSignalsDynamicColList[pgIdx];
                        Utils.WriteDebugOutput16($"Page={pgIdx} ", false);
                        if (targets != null)
                        {
                            Utils.WriteDebugOutput16($"found ", false);
                            foreach (string target in targets)
                            {
                                Utils.WriteDebugOutput16("", true);
                                Utils.WriteDebugOutput16($"Target={target} ", false);
                                foreach (DynamicColumnInfo dci in signalGridView.dynamicColumnList)
                                {
                                    Utils.WriteDebugOutput16($"dci={dci.Name} ", false);
                                    if (dci.Target == target && dci.Column.Visible)
                                    {
                                        Utils.WriteDebugOutput16($"(hiding) ", false);
                                        signalGridView.HideColumns(new DataGridViewColumn[] { dci.Column });
                                        signalGridView.IncludeColumnToExclusionPage(dci.ColumnIndex, pgIdx);
                                        break;
                                    }

                                }

                            }
                        }
                    }

                }
                Session.HiddenSignalsDynamicColList.Clear();
            }

            // Sorts run only after data, filters and dynamic columns are in place. Each non-null
            // grid then rebuilds its tree list to follow the sorted order.
            ApplyPendingSortsToTables();
            foreach (DynamicTableGridView gridView in GetGridViewList())
            {
                if (gridView != null)
                    gridView.ClearAndUpdateTreeListOnSort();
            }

            // A connect happens in one of two cases. The first is when SendCFGToRedis is on and
            // the file is the TSI's current configuration, which passes true to the file menu
            // state. The second is when AutoConnect is set, which passes false. With neither, no
            // connection is made.
            if (Config.SendCFGToRedis && FileIsTsiCurrentConfig(Session.RemoteSessionTSIName, Session.RemoteSessionFile))
            {
                _connectTSIMenuItem_Click(this, null, false);
                UpdateFileMenuItemState(true);
            }
            else if (Config.AutoConnect)
            {
                Utils.WriteDebugOutput24($"{Utils.__FUNCTION__()} {Utils.__LINE__()} (auto-connect) ", true);

                _connectTSIMenuItem_Click(this, null, false);
                UpdateFileMenuItemState(false);
            }
        }

        /// <summary>
        /// Applies any pending column sorts to their table(s) when done loading session
        /// </summary>
        private void ApplyPendingSortsToTables()
        {
            // Tables.. most of them

            ISortableBindingList[] objLists = new ISortableBindingList[]
            {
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
            TSISystemList.tsiSystemList,
            };
            // UnfilteredList holds the backing list of a filtered expression table for one
            // iteration only. It is reset to null after use, so the next table is not treated as
            // filtered.
            ISortableBindingList UnfilteredList = null;
            foreach (ISortableBindingList table in objLists)
            {
                // A table is sorted only when it has pending sort properties. Otherwise it keeps
                // its loaded order.
                if (table.HasPendingSortProperties())
                {
                    table.ApplyPendingSort();
                }
                // if it's a filterbinding list we'll need to sort the unfiltered list as well
                if (table == Tables.umdControlExpList)
                    UnfilteredList = ((FilterBindingList<UMDControlExpression>)table).GetUnfilteredList();
                else if (table == Tables.gpiControlExpList)
                    UnfilteredList = ((FilterBindingList<GPIOutputControlExpression>)table).GetUnfilteredList();
                else if (table == Tables.LEDControlExpList)
                    UnfilteredList = ((FilterBindingList<LEDControlExpression>)table).GetUnfilteredList();
                else if (table == Tables.outputControlExpList)
                    UnfilteredList = ((FilterBindingList<ControlExpression>)table).GetUnfilteredList();
                // if the unfiltered list is set, check it and sort it if necessary
                if (UnfilteredList != null)
                {
                    if (UnfilteredList.HasPendingSortProperties())
                    {
                        UnfilteredList.ApplyPendingSort();
                    }
                    UnfilteredList = null;
                }
            }

            // Interface Devices

            IList[] interfaceDeviceLists = new IList[]
            {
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

            foreach (IList list in interfaceDeviceLists)
            {
                foreach (object obj in list)
                {
                    // The cast requires every entry in these lists to be a
                    // ParallelInterfaceDevice. Any other type throws InvalidCastException.
                    var iDevice = (ParallelInterfaceDevice)obj;

                    // Each interface device carries its own GPI input definition table, which
                    // sorts independently of the device list.
                    var inputDefTable = iDevice.GPIInputDefTable;
                    if (inputDefTable != null && inputDefTable.HasPendingSortProperties())
                    {
                        inputDefTable.ApplyPendingSort();
                    }
                }
            }

            // GPIOutputUnits

            foreach (GPIOutputUnit unit in Tables.gpiOutList)
            {
                var outputTable = unit.GPIOutput;
                if (outputTable != null && outputTable.HasPendingSortProperties())
                {
                    outputTable.ApplyPendingSort();
                }
            }

            // Switcher Router Output Tables (level and Level-less routers)

            foreach (TopologyObject topo in Tables.switcherRouterDeviceList)
            {
                // A router with levels has separate input and output lists for each level name. A
                // level-less router keeps a single pair, reached through the null indexer.
                if (topo.Levels.Count > 0)
                {
                    foreach (string level in topo.Levels.GetLevels())
                    {
                        var topoInputList = topo[level]._resourceItemInList;
                        var topoOutputList = topo[level]._resourceItemOutList;

                        if (topoInputList != null && topoInputList.HasPendingSortProperties())
                        {
                            topoInputList.ApplyPendingSort();
                        }

                        if (topoOutputList != null && topoOutputList.HasPendingSortProperties())
                        {
                            topoOutputList.ApplyPendingSort();
                        }
                    }
                }
                else
                {
                    var topoInputList = topo[null]._resourceItemInList;
                    var topoOutputList = topo[null]._resourceItemOutList;

                    if (topoInputList != null && topoInputList.HasPendingSortProperties())
                    {
                        topoInputList.ApplyPendingSort();
                    }

                    if (topoOutputList != null && topoOutputList.HasPendingSortProperties())
                    {
                        topoOutputList.ApplyPendingSort();
                    }
                }
            }

            // TallyAreas

            foreach (TallyArea table in Tables.legacyTallyAreaList)
            {
                // Each tally area's entry table sorts on its own. Areas without an entry table are
                // skipped.
                var taEntryTable = table._entryTable;
                if (taEntryTable != null && taEntryTable.HasPendingSortProperties())
                {
                    taEntryTable.ApplyPendingSort();
                }
            }

            foreach (TallyArea table in Tables.multiCRTallyAreaList)
            {
                var taEntryTable = table._entryTable;
                if (taEntryTable != null && taEntryTable.HasPendingSortProperties())
                {
                    taEntryTable.ApplyPendingSort();
                }
            }

            // RCPButtonGroups

            foreach (RCPButtonGroup group in Tables.RCPButtonGroupList)
            {
                // Macro lists assigned to button groups are sorted separately from the group list
                // itself.
                var groupMacroList = group.GetAssignedMacroList();
                if (groupMacroList != null && groupMacroList.HasPendingSortProperties())
                {
                    groupMacroList.ApplyPendingSort();
                }
            }

            // TallyMaps

            foreach (TallyMap map in Tables.tallyMapList)
            {
                var mapInputs = map.GetTallyMapInputs();
                if (mapInputs != null && mapInputs.HasPendingSortProperties())
                {
                    mapInputs.ApplyPendingSort();
                }
            }

            // ExtendedGlobalTables

            foreach (ExtendedGlobalTable table in Tables.extendedGlobalExpList)
            {
                // Extended global tables sort only the unfiltered backing list of their entries.
                var tableEntries = table.globalExpressionTableEntries.GetUnfilteredList();
                if (tableEntries != null && tableEntries.HasPendingSortProperties())
                {
                    tableEntries.ApplyPendingSort();
                }
            }

            // Dynamic column types

            Dictionary<ISortableBindingList, DynamicTableGridView> dynPendingTableSort = new Dictionary<ISortableBindingList, DynamicTableGridView>();
            // Sources and signals sort on dynamic columns through their grid, because the saved
            // sort key is a grid column index rather than a property.
            dynPendingTableSort.Add(Tables.sourceList, sourceGridView);
            dynPendingTableSort.Add(Tables.interconnectList, signalGridView);

            foreach (KeyValuePair<ISortableBindingList, DynamicTableGridView> pair in dynPendingTableSort)
            {
                var table = pair.Key;
                var dataGridView = pair.Value;
                // The saved column index must fall within the grid's current column count.
                // Otherwise the dynamic sort is skipped, for example when fewer dynamic columns
                // were generated than at save time.
                if (table != null && table.HasPendingDynamicSortProperties && dataGridView != null && table.DynamicColSortPropIndex < dataGridView.Columns.Count)
                {
                    var column = dataGridView.Columns[table.DynamicColSortPropIndex];
                    // Every SortOrder other than Ascending, including None, maps to Descending.
                    var sortOrder = (table.DynamicColSortOrder == SortOrder.Ascending) ? System.ComponentModel.ListSortDirection.Ascending : System.ComponentModel.ListSortDirection.Descending;
                    dataGridView.SortDynamicColumnManually(column, sortOrder);
                }
            }

            return;
        }

        private void saveAndRebootToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Keeps the current Modified value and sets the restart-required flag to true, then
            // saves with checkForReboot set.
            SetModifiedSession(Session.Modified, true);

            _saveToolStripMenuItem_Click(sender, e, true);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A plain save: no reboot check, and a remote upload is allowed if the configuration
            // permits it.
            _saveToolStripMenuItem_Click(sender, e, false, true);
        }

        /// <summary>
        /// Saves only when remote upload is enabled, the session is remote and it differs from the
        /// TSI copy. The save passes saveRemote false and tsiOpenInProgress true, so in
        /// _saveToolStripMenuItem_Click the first upload branch fails and the tsiOpenInProgress
        /// branch performs the upload.
        /// </summary>
        public void SaveRemoteSession()
        {
            if (!Config.SendCFGToRedis)
            {
                return;
            }
            if (!Session.RemoteSession)
            {
                return;
            }
            if (!Session.RemoteSessionDiffers)
            {
                return;
            }

            _saveToolStripMenuItem_Click(null, null, false, false, true);
        }

        /// <summary>
        /// Without a real filename, either the placeholder text or an empty string, it opens the
        /// save dialog and stops without writing anything.
        /// </summary>
        private void _saveToolStripMenuItem_Click(object sender, EventArgs e, bool checkForReboot, bool saveRemote = true, bool tsiOpenInProgress = false)
        {
            if (Session.Filename == "<New Unsaved Session>" || String.IsNullOrEmpty(Session.Filename))
            {
                ShowSaveSessionDialog();
                return;
            }

            foreach (var gridView in gridViewList)
            {
                // Setting CurrentCell to null on each grid ends any in-progress cell edit before
                // the session data is written.
                gridView.CurrentCell = null;
            }

            Session newSession = new Session(mainFormControl);
            Exception resultException = null;
            // SaveSession reports failure by returning false and filling resultException. An
            // IOException gets a locked-file message, and anything else gets a generic message. On
            // failure the modified flag is left set.
            bool rtn = newSession.SaveSession(GetSessionFilename(), ref resultException, this);
            if (!rtn)
            {
                if (resultException is IOException)
                {
                    MessageBox.Show("IO exception occurred while saving file " + Session.Filename + ".  File might be locked or in use.", "Save File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("An unknown exception occurred while saving file " + Session.Filename + ".", "Save File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            // An upload happens when both UploadTc2FileOnFileSave and saveRemote are true, or
            // otherwise when tsiOpenInProgress is set.
            if (Config.UploadTc2FileOnFileSave & saveRemote)
            {
                SendRemoteSessionUpdate(this);
            }
            else if (tsiOpenInProgress)
            {
                // try to create bak file on new incoming TSI
                SendRemoteSessionUpdate(this);
            }
            // Clears the modified flag but keeps the restart requirement. Then it starts one
            // background comparison per connected TSI. Each task captures its own loop variable,
            // so each compares the right TSI.
            SetModifiedSession(false, Session.RequiresTSIRestart);
            foreach (TSISystem tsi in currentTSIConnections.GetCurrentConnections())
            {
                Task.Factory.StartNew(() => this.CompareBackupFileWithCurrent(tsi));
            }
        }

        private void SaveLocalSession()
        {

        }

        public void SendRemoteSessionUpdate(frmTallySystem ts = null, bool reboot = false, bool formClosing = false)
        {
            // The reboot flag is turned into the mode passed to both upload paths.
            TSIRemoteSession.RebootMode reboot_mode = reboot ? TSIRemoteSession.RebootMode.REBOOT : TSIRemoteSession.RebootMode.NO_REBOOT;

            if (!Config.SendCFGToRedis)
            {
                return;
            }
            if (!Config.UploadTc2FileOnlyOnChange && !Session.RemoteSessionDiffers)
            {
                return;
            }

            if (!Session.RemoteSession)
            {
                return;
            }

            // A valid IPv4 string in RemoteSessionTSIName is uploaded by address, and any other
            // populated value is uploaded by TSI name. With an empty name, nothing is uploaded and
            // no status is shown.
            if (PhysicalSessionFile.ValidIPv4String(Session.RemoteSessionTSIName)) //if target is a valid IP Address
            {
                bool error = false;
                // A false return from the upload becomes the error flag, which ShowUploadDone
                // turns into an error status.
                if (!TSIRemoteSession.SaveRemoteSessionFileToIP(Session.RemoteSessionTSIName, Session.RemoteSessionPath, Session.RemoteSessionFile, ts, reboot_mode))
                {
                    error = true;
                }
                ShowUploadDone(error, formClosing, ts);
            }
            else if (Utils.StringIsPopulated(Session.RemoteSessionTSIName))
            {
                bool error = false;
                if (!TSIRemoteSession.SaveRemoteSessionFileToTSI(Session.RemoteSessionTSIName, Session.RemoteSessionPath, Session.RemoteSessionFile, ts, reboot_mode))
                {
                    error = true;
                }
                ShowUploadDone(error, formClosing, ts);
            }
        }

        public void PublishRemoteSessionLoadOnSaveCommand()
        {
            // Uses the same address-or-name dispatch as SendRemoteSessionUpdate. With an empty
            // name, no command is sent.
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
            // The TSI settings are looked up by name. When they do not report AssumeOnline, the
            // load-on-save command is not sent.
            TSIOpenSettings newTsiOpenSettings = GetTsiByName(TSIName);
            if (!newTsiOpenSettings.AssumeOnline)
            {
                return;
            }
            TSIOpenSettings.SendLoadOnSaveCommand(newTsiOpenSettings);
        }

        public void PublishRemoteSessionLoadOnSaveCommandByIP(string IPaddress)
        {
            TSIOpenSettings.SendLoadOnSaveCommand(IPaddress);
        }
        /// <summary>
        /// Shows nothing while the form is closing. Otherwise the error flag maps to Error or AllOk
        /// in the upload-done status message.
        /// </summary>
        private static void ShowUploadDone(bool error, bool formClosing, frmTallySystem ts)
        {
            if (formClosing)
            {
                return;
            }
            ts.ShowUploadDoneStatusMessage(ts, null, error ? Constants.ErrorState.Error : Constants.ErrorState.AllOk);
        }
    }
}
