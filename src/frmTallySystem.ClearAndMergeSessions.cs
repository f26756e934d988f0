/*
 * Resets, rebuilds and loads the main form's session state. The New, Open and Open-from-TSI menu
 * handlers ask whether to save a modified session and then hand off to DisconnectSession and
 * ClearSessionData, or to InitializeSessionLoad. ClearSessionData empties the current selections,
 * grid views, global tables and tree views, then puts back each tree's fixed header nodes and a
 * few defaults such as the predefined tally types and one default global table. The two merge
 * methods load a list of files into one shared Session object. They turn cell validation off for
 * the loop and set the shared currentMergeMode field for each file, then restore both, reset
 * templates and subscribe to Redis once the loop ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Stops discovery on every system in TSISystemList, then sorts each current connection: if
        /// either its TSI or its TSC socket exists and reports connected, it is disconnected;
        /// otherwise it is removed from the current-connection list. fnc and line only label the
        /// debug output. The connection menu and backup-state toolbar are refreshed once, after
        /// every connection has been handled.
        /// </summary>
        private void DisconnectSession(string fnc, string line)
        {
            Utils.WriteDebugOutput24(string.Format("{0} {1} ", fnc, line), true);
            foreach (TSISystem tsi in TSISystemList.tsiSystemList)
            {
                tsi.StopTSIDiscoveryProcess();
            }
            foreach (TSISystem connection in currentTSIConnections.GetCurrentConnections())
            {
                // A null socket counts as not connected, so a connection whose sockets are both
                // null or both closed goes to the removal branch.
                if ((connection.TSISocket != null && connection.TSISocket.IsConnected())
                    || (connection.TSCSocket != null && connection.TSCSocket.IsConnected()))
                {
                    // Connected entries are not removed here; this branch only calls Disconnect,
                    // passing this method's name and a fixed number as the caller label in the
                    // same way the debug calls do.
                    connection.Disconnect(Utils.__FUNCTION__("DisconnectSession"), Utils.__LINE__(15579));
                }
                else
                {
                    Utils.WriteDebugOutput06(string.Format("{0} {1} (RemoveConnection) {2} ", Utils.__FUNCTION__("DisconnectSession"), Utils.__LINE__(15583), connection.IPAddress));
                    currentTSIConnections.RemoveConnection(connection);
                }
            }
            UpdateConnectionMenu(false);
            UpdateConnectedTSIBackupStateToolbar();
        }

        /// <summary>
        /// Returns the form to an empty session. It drops the Redis subscription, moves itself onto
        /// the UI thread if needed, and clears selections, grids, every global table and the trees.
        /// It then rebuilds the header nodes and defaults, resets the layout editors, config upload
        /// flags and Session, and turns tree updates back on. newToolStripMenuItem_Click runs it
        /// between DisconnectSession and ReassignDataSources.
        /// </summary>
        private void ClearSessionData()
        {
            if (ExtensionFileChangeEvent != null)
            {
                ExtensionFileChangeEvent.UnsubscribeFromRedis();
            }
            // BeginInvoke only queues the call, so a caller on another thread gets control back
            // before anything has been cleared.
            if (mainFormControl.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ClearSessionData));
                return;
            }

            // Emptying the file name stops the save dialog from offering the previous session's
            // name.
            saveDialog.FileName = "";
            availableResourceDevices.AvailabilityList.Clear();
            // These current-item references are nulled before their tables are emptied, so none of
            // them points at a row from the old session.
            currentGPIOutputUnit = null;
            currentMonitorWall = null;
            currentRCP = null;
            currentResourceDevice = null;
            currentTallyArea = null;
            currentParallelInterfaceDevice = null;

            // For each grid, validation and tree updates are switched off, any pending edit is
            // ended, dynamic columns and rows are removed, and child tree nodes are collapsed and
            // emptied. Validation is switched back on at the end of each grid. UpdateTree stays
            // off until the end of the method, after every tree has been rebuilt.
            foreach (DynamicTableGridView gridView in gridViewList)
            {
                if (gridView != null)
                {
                    gridView.CellContentValidate = false;
                    gridView.UpdateTree = false;
                    // For Mono: as in SetupPortTable, a picked Protocol's combo may still be open here;
                    // clearing CurrentCell cannot end it, and clearing the rows below then throws.
                    if (!gridView.EndEdit())
                        gridView.CancelEdit();
                    gridView.CurrentCell = null;
                    // Removing at DynamicColumnIndex each time assumes the dynamic columns sit
                    // together from that index and that DynamicColumnCount drops by one with each
                    // removal; otherwise the loop would not end.
                    while (gridView.DynamicColumnCount > 0)
                    {
                        gridView.Columns.RemoveAt(gridView.DynamicColumnIndex);
                    }
                    gridView.Clear();
                    // The parallel device grid and the tally area grid keep their parent nodes
                    // here; their trees and columns are reset further down by node name and by
                    // RemoveDynamicColumn.
                    if (gridView.ParentTreeListNode != null && gridView != ParallelDeviceGridView && gridView != tallyAreaGridView)
                    {
                        gridView.ParentTreeListNode.Collapse(false);
                        gridView.ParentTreeListNode.Nodes.Clear();
                    }
                    gridView.CellContentValidate = true;
                }
            }

            // All global tables are emptied through Tables.Clear. Nested lists (each output unit's
            // GPIOutput, each panel's PanelLEDs, each global table's entries) are emptied before
            // their owner list, because once the owner is cleared its children can no longer be
            // reached by iterating it.
            Tables.Clear(PortDeviceList.allPortDeviceList);
            Tables.Clear(PortDeviceList.gpiPortDeviceList);
            Tables.Clear(PortDeviceList.umdPortDeviceList);
            Tables.Clear(PortDeviceList.swrPortDeviceList);
            Tables.Clear(PortDeviceList.rtrPortDeviceList);
            Tables.Clear(PortDeviceList.lcpPortDeviceList);
            Tables.Clear(TSISystemList.tsiSystemList);
            Tables.Clear(Tables.LCPDeviceList);
            Tables.Clear(Tables.LCPProfileLayoutList);
            Tables.Clear(Tables.LCPPanelLayoutList);
            Tables.Clear(Tables.LCPProfileList);
            Tables.Clear(Tables.interconnectList);
            Tables.Clear(Tables.switcherRouterDeviceList);
            Tables.Clear(Tables.umdDeviceList);
            Tables.Clear(Tables.sourceList);
            Tables.Clear(Tables.inputDefinitionList);
            Tables.Clear(Tables.destList);
            Tables.Clear(Tables.interfaceDevice4211List);
            Tables.Clear(Tables.interfaceDevice4212List);
            Tables.Clear(Tables.interfaceDeviceRCPList);
            Tables.Clear(Tables.interfaceDeviceVGPIList);
            Tables.Clear(Tables.interfaceDeviceEmberPlusList);
            Tables.Clear(Tables.interfaceDeviceGrassValleyLDKList);
            Tables.Clear(Tables.interfaceDeviceModbusRtuList);
            Tables.Clear(Tables.interfaceDeviceModbusAsciiList);
            Tables.Clear(Tables.interfaceDeviceSmpte2110List);
            Tables.Clear(Tables.interfaceDeviceFutureList);
            Tables.Clear(Tables.umdControlExpList);
            Tables.Clear(Tables.gpiControlExpList);
            Tables.Clear(Tables.LEDControlExpList);
            // The tally type table is emptied here and then refilled with one TallyType for each
            // predefinedTallyTypes entry, so a new session always starts with the predefined
            // types; for example, three predefined entries give three rows.
            Tables.Clear(Tables.tallyTypeList);
            foreach (GPIOutputUnit unit in Tables.gpiOutList)
            {
                Tables.Clear(unit.GPIOutput);
            }
            Tables.Clear(Tables.gpiOutList);
            foreach (CPanel panel in Tables.controlPanelList)
            {
                Tables.Clear(panel.PanelLEDs);
            }
            Tables.Clear(Tables.controlPanelList);
            for (int i = 0; i < predefinedTallyTypes.Length; i++)
            {
                TallyTypePredefStruct predefined = predefinedTallyTypes[i];
                Tables.Add(Tables.tallyTypeList, new TallyType(predefined.TallyTypeName));
            }
            Tables.Clear(Tables.legacyTallyAreaList);
            Tables.Clear(Tables.multiCRTallyAreaList);
            Tables.Clear(Tables.outputControlExpList);
            Tables.Clear(Tables.monitorWallList);
            Tables.Clear(Tables.RCPLayoutList);
            Tables.Clear(Tables.RCPButtonGroupList);
            Tables.Clear(Tables.tallyMapList);
            Tables.Clear(Tables.lcpConfigurationVariablesList);
            foreach (ExtendedGlobalTable table in Tables.extendedGlobalExpList)
            {
                Tables.Clear(table.globalExpressionTableEntries);
            }
            // The extended global list and both of its key tables are emptied with plain Clear.
            // Then a single default table whose name is the empty string is added to all three, so
            // every lookup by name or by ID finds it.
            Tables.extendedGlobalExpList.Clear();
            uniqueIDPKTables.extendedGlobalTables.Clear();
            namePKTables.extendedGlobalTables.Clear();

            ExtendedGlobalTable defaultTable = new ExtendedGlobalTable("");
            Tables.extendedGlobalExpList.Add(defaultTable);
            uniqueIDPKTables.extendedGlobalTables[defaultTable.Name] = defaultTable;
            // The name-keyed table stores a NameKey wrapper with no owner, while the ID-keyed
            // table stores the table itself; both use the same name as key.
            namePKTables.extendedGlobalTables[defaultTable.Name] = new Tables.NameKey() { Name = defaultTable.Name, OwnerID = null, Entry = defaultTable };

            backupSessionLog.Clear();
            RemoveFailedBackupStatusInToolbar();
            UpdateConnectedTSIBackupStateToolbar();
            searchBox.Text = null;
            UnselectAllNodesForAllTreeViews(null);
            ResetDefaultColumnPagesForGridViews();
            // Config.CustomInterfaceFile is used only when no custom file is set yet, so a file
            // chosen earlier is kept. Whichever file results is reloaded on every clear.
            if (!string.IsNullOrEmpty(Config.CustomInterfaceFile) && string.IsNullOrEmpty(customInterfaceFile))
            {
                customInterfaceFile = Config.CustomInterfaceFile;
            }
            if (!string.IsNullOrEmpty(customInterfaceFile))
            {
                LoadCustomInterfaceFile(customInterfaceFile);
                // With DisableSaveInMenu the Save item is disabled and nothing here enables it
                // again, which leaves Save As as the way to save.
                if (Config.DisableSaveInMenu)
                {
                    saveToolStripMenuItem.Enabled = false;
                }
            }
            ResetPortDropDownSelection();
            ResetTextEntries();
            // Unless the override flag is set, the view switches back to the port configuration
            // panel.
            if (!overrideShowPortConfigurationPanel)
            {
                MVPConfigurationPanel.Visible = false;
                portConfigurationPanel.Visible = true;
            }

            // The displays tree keeps its first root but empties that root's children, and the
            // header list is rebuilt with only that root.
            displaysTree.Nodes[0].Nodes.Clear();
            displaysTree.ClearHeaderNodes();
            displaysTree.AddHeaderNode(displaysTree.Nodes[0]);

            // The expression tree keeps its first five roots and removes any later roots from
            // index 5 onward. Those five are then registered as headers and emptied, which
            // requires at least five roots to exist.
            expressionTree.ClearHeaderNodes();
            while (expressionTree.Nodes.Count > 5)
            {
                expressionTree.Nodes[5].Remove();
            }
            for (int i = 0; i < 5; i++)
            {
                expressionTree.AddHeaderNode(expressionTree.Nodes[i]);
                expressionTree.Nodes[i].Nodes.Clear();
            }

            // The five port category nodes under PortsNode are emptied by name. The header loop
            // below registers the first five children of PortsNode by position, so their order
            // must match this list.
            string[] portNodeNames = new string[] { "swrPorts", "umdPorts", "gpiPorts", "rtrPorts", "lcpPorts" };
            foreach (string nodeName in portNodeNames)
            {
                hardwareTree.Nodes["PortsNode"].Nodes[nodeName].Nodes.Clear();
            }
            hardwareTree.ClearHeaderNodes();
            // The first two roots of the hardware tree are registered as headers, but their own
            // children are not cleared here.
            for (int i = 0; i < 2; i++)
            {
                hardwareTree.AddHeaderNode(hardwareTree.Nodes[i]);
            }
            for (int i = 0; i < portNodeNames.Length; i++)
            {
                hardwareTree.AddHeaderNode(hardwareTree.Nodes["PortsNode"].Nodes[i]);
            }

            // Not every device node may exist, so the clear step checks for null. The header loop
            // below indexes up to the length of this array, but stops at the number of children
            // under parallelDevices.
            string[] deviceNodeNames = new string[] { "device4211", "device4212", "deviceRCP", "deviceLCP", "deviceVGPI", "deviceEmberPlus", "deviceLDK", "deviceModbusRtu", "deviceModbusAscii", "device2110", "deviceFuture" };
            foreach (string nodeName in deviceNodeNames)
            {
                // The string indexer on a node collection returns null for a missing key, which
                // the check below handles; the parallelDevices root itself must exist, or this
                // line throws.
                TreeNode deviceNode = GPIInputTree.Nodes["parallelDevices"].Nodes[nodeName];
                if (deviceNode != null)
                {
                    deviceNode.Nodes.Clear();
                }
            }
            // GPIInNode and GPIOutNode are emptied by name. The loop further down then registers
            // the roots at positions 1 and 2 as headers and empties them again.
            GPIInputTree.Nodes["GPIInNode"].Nodes.Clear();
            GPIInputTree.Nodes["GPIOutNode"].Nodes.Clear();
            GPIInputTree.ClearHeaderNodes();
            GPIInputTree.AddHeaderNode(GPIInputTree.Nodes["parallelDevices"]);
            // Children are registered as headers by position, not by the names in the array; for
            // example, with eleven names and nine children only nine headers are added.
            for (int i = 0; i < deviceNodeNames.Length && i < GPIInputTree.Nodes["parallelDevices"].Nodes.Count; i++)
            {
                GPIInputTree.AddHeaderNode(GPIInputTree.Nodes["parallelDevices"].Nodes[i]);
            }
            for (int i = 1; i < 3; i++)
            {
                GPIInputTree.AddHeaderNode(GPIInputTree.Nodes[i]);
                GPIInputTree.Nodes[i].Nodes.Clear();
            }

            sourceSignalTree.ClearHeaderNodes();
            // Each root up to and including DestinationsNode becomes a header and is emptied. For
            // example, with DestinationsNode at index 3 and six roots, roots 0 to 3 are kept and
            // cleared, and roots 5 and then 4 are removed from the end.
            for (int i = 0; i <= sourceSignalTree.Nodes["DestinationsNode"].Index; i++)
            {
                sourceSignalTree.AddHeaderNode(sourceSignalTree.Nodes[i]);
                sourceSignalTree.Nodes[i].Nodes.Clear();
            }
            // Removing only from the end keeps DestinationsNode's index the same, so the bound
            // read on each pass stays fixed.
            while (sourceSignalTree.Nodes.Count > sourceSignalTree.Nodes["DestinationsNode"].Index + 1)
            {
                sourceSignalTree.Nodes[sourceSignalTree.Nodes.Count - 1].Remove();
            }

            // Each named layout root is registered as a header and emptied. TallyNode itself is
            // not emptied; only its two children, singleCRNode and multiCRNode, are emptied, so
            // both stay in place.
            layoutTree.ClearHeaderNodes();
            layoutTree.AddHeaderNode(layoutTree.Nodes["TallyNode"]);
            layoutTree.AddHeaderNode(layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"]);
            layoutTree.Nodes["TallyNode"].Nodes["singleCRNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"]);
            layoutTree.Nodes["TallyNode"].Nodes["multiCRNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["MonitorWallNode"]);
            layoutTree.Nodes["MonitorWallNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["RCPNode"]);
            layoutTree.Nodes["RCPNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["RCPGroupsNode"]);
            layoutTree.Nodes["RCPGroupsNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["RCPGroupPropNode"]);
            layoutTree.Nodes["RCPGroupPropNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["tallyMapsNode"]);
            layoutTree.Nodes["tallyMapsNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["tallyMapsInputNode"]);
            layoutTree.Nodes["tallyMapsInputNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["LcpPanelsNode"]);
            layoutTree.Nodes["LcpPanelsNode"].Nodes.Clear();
            layoutTree.AddHeaderNode(layoutTree.Nodes["LcpProfilesNode"]);
            layoutTree.Nodes["LcpProfilesNode"].Nodes.Clear();

            // Dynamic columns are removed while any remain and their start index is still inside
            // the column range. Then one Destination column is added with the arguments shown, so
            // the tally area table starts over with a single dynamic column.
            while (tallyAreaGridView.HasDynamicColumns() && tallyAreaGridView.DynamicColumnIndex < tallyAreaGridView.ColumnCount)
            {
                tallyAreaGridView.RemoveDynamicColumn(tallyAreaGridView.DynamicColumnIndex);
            }
            tallyAreaGridView.AddDynamicColumn("Destination", "1");

            // The monitor wall and RCP layout editors are detached from their data, and pan and
            // full-screen modes are turned off; each toolstrip's check state is set to match.
            monitorWallControl.LayoutSource = null;
            monitorWallControl.PanLayout = false;
            monitorWallControl.FullScreenLayout = false;
            monitorWallToolStripControl.SetFullScreenButtonCheckState(false);
            monitorWallToolStripControl.SetPanLayoutButtonCheckState(false);

            rcpLayoutControl.LayoutSource = null;
            rcpLayoutControl.SetCurrentRCPLayout(null);
            rcpLayoutControl.PanLayout = false;
            rcpLayoutControl.FullScreenLayout = false;
            rcpLayoutControl.ReOrderGroupFlag = false;
            rcpLayoutControl.ReOrderGroup = null;
            CPLayoutEditorToolStripControl.SetFullScreenButtonCheckState(false);
            CPLayoutEditorToolStripControl.SetPanLayoutButtonCheckState(false);

            // Only TallyMapScrollControl children are removed. i steps back after each removal so
            // the control that moves into slot i is checked too. For example, with children [A,
            // S1, S2, B], S1 is removed at i=1, i drops to 0, and the next pass checks S2 at i=1.
            for (int i = 0; i < tallyMapControl.Controls.Count; i++)
            {
                if (tallyMapControl.Controls[i] is TallyMapScrollControl)
                {
                    tallyMapControl.Controls.RemoveAt(i);
                    i--;
                }
            }
            tallyMapControl.LayoutSource = null;
            tallyMapControl.PanLayout = false;
            tallyMapControl.FullScreenLayout = false;
            tallyMapControl.FlipAxisLayout = false;
            tallyMapControl.FreezeAxisFlag = false;
            // The toolstrip states are read back from the control after its flags are reset, so
            // the buttons show the reset values.
            GetTallyMapLayoutEditorControlStrip().SetFullScreenButtonCheckState(tallyMapControl.FullScreenLayout);
            GetTallyMapLayoutEditorControlStrip().SetPanLayoutButtonCheckState(tallyMapControl.PanLayout);
            GetTallyMapLayoutEditorControlStrip().UpdateSwapAxisButtonImage(tallyMapControl.FlipAxisLayout);
            GetTallyMapLayoutEditorControlStrip().UpdateFreezeAxisButtonImage(tallyMapControl.FreezeAxisFlag);

            // Upload and auto-backup flags go back to true for the new session before
            // Session.Reset and a move to no table. Function keys are then reinitialised.
            Config.uploadDestinationDef = true;
            Config.uploadInputNames = true;
            Config.uploadOutputNames = true;
            Config.autoBackupQuery = true;
            Session.Reset();
            NavigateToTable(TableType.NONE, null, true);
            InitFuncKeyAssignment();
            // Tree updates are turned back on only here, after every tree has been rebuilt.
            foreach (DynamicTableGridView gridView in gridViewList)
            {
                if (gridView != null)
                {
                    gridView.UpdateTree = true;
                }
            }
            splitContainerConsole.Panel1Collapsed = false;
        }

        /// <summary>
        /// If the session is modified, the user is asked to save first. Cancel ends the handler,
        /// Yes saves (through Save As when the Save item is disabled) and then continues, and No
        /// continues without saving. After that the session is disconnected, cleared, given its
        /// data sources and libraries again, cleared of any remote state, and given the placeholder
        /// name.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Session.Modified)
            {
                DialogResult result = MessageBox.Show("Save changes to current session before starting new session?", "Save Session (" + Utils.GetFileName(Session.Filename) + ")", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                if (result == DialogResult.Cancel)
                {
                    return;
                }
                if (result == DialogResult.Yes)
                {
                    if (Config.DisableSaveInMenu)
                    {
                        saveAsToolStripMenuItem_Click(sender, e);
                    }
                    else
                    {
                        saveToolStripMenuItem_Click(sender, e);
                    }
                }
            }
            DisconnectSession(Utils.__FUNCTION__("newToolStripMenuItem_Click"), Utils.__LINE__(15998));
            ClearSessionData();
            ReassignDataSources();
            LoadLibraries();
            TSIRemoteSession.ClearRemoteSession(this);
            SetActiveSession("<New Unsaved Session>", "");
        }

        /// <summary>
        /// Does nothing unless sending configuration to Redis is enabled. Otherwise it shows
        /// frmTSIOpen modally and gives it InitializeSessionLoad as the delegate it can call to
        /// start a load; the using block disposes the form once the dialog returns.
        /// </summary>
        private void openFromTsiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Config._SendCFGToRedis)
            {
                return;
            }
            Utils.WriteDebugOutput01(string.Format("Calling InitSessionLoad {0} {1} ", Utils.__LINE__(16019), Utils.__FUNCTION__("openFromTsiToolStripMenuItem_Click")));
            // For Mono: disposed once closed (see aboutToolStripMenuItem_Click).
            using (frmTSIOpen tsiOpenForm = new frmTSIOpen(this, new dlgInitializeSessionLoad(InitializeSessionLoad)))
            {
                tsiOpenForm.ShowDialog();
            }
        }

        /// <summary>
        /// Builds an open dialog with three filter entries and the session default extension, then
        /// passes it to openFileDialog, which starts in the last folder used.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.AutoUpgradeEnabled = true;
            dialog.Title = "Open Tally Configuration Files";
            dialog.AddExtension = true;
            dialog.Filter = "Tally Console 3.8 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
            dialog.DefaultExt = Constants.tc2File_default_extension;
            openFileDialog(sender, e, dialog, Config.OpenFolder);
        }

        /// <summary>
        /// The three Redis menu items are shown only when configuration is sent to Redis. Opening
        /// the current remote configuration is also enabled only when oneOnlineTsi returns true.
        /// </summary>
        private void ControlRedisFeatures()
        {
            openFromTsiToolStripMenuItem.Visible = Config._SendCFGToRedis;
            SaveAndRebootToolStripMenuItem.Visible = Config._SendCFGToRedis;
            openCurrentRemoteConfigurationToolStripMenuItem.Visible = Config._SendCFGToRedis;
            openCurrentRemoteConfigurationToolStripMenuItem.Enabled = oneOnlineTsi();
        }

        /// <summary>
        /// Moves itself onto the UI thread when needed, passing the same argument on. The Save As
        /// label changes only for a remote session with Redis enabled. With Redis on, the remote
        /// items are shown, Save-and-reboot is enabled only when the session file is that TSI's
        /// current configuration, and the method returns early. With Redis off, every remote item
        /// is hidden and disabled.
        /// </summary>
        public void UpdateFileMenuItemState(bool enableForRedis = false)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new UpdateFileMenuItemStateDelegate(UpdateFileMenuItemState), new object[] { enableForRedis });
                return;
            }

            bool redisEnabled = Config._SendCFGToRedis;
            if (redisEnabled && Session.RemoteSession)
            {
                saveAsToolStripMenuItem.Text = "Save As &Local Session...";
            }
            else
            {
                saveAsToolStripMenuItem.Text = "Save As ...";
            }
            saveAsRemoteSessiontoolStripMenuItem.Text = "Save As &Remote Session...";
            if (redisEnabled)
            {
                Utils.WriteDebugOutput17(string.Format("{0} {1} Redis menu enabled ", Utils.__FUNCTION__("UpdateFileMenuItemState"), Utils.__LINE__(16087)), true);
                saveAsRemoteSessiontoolStripMenuItem.Visible = true;
                saveAsRemoteSessiontoolStripMenuItem.Enabled = true;
                SaveAndRebootToolStripMenuItem.Enabled = FileIsTsiCurrentConfig(Session.RemoteSessionTSIName, Session.RemoteSessionFile);
                SaveAndRebootToolStripMenuItem.Visible = true;
                toolStripReomoteSession_Separator.Enabled = true;
                toolStripReomoteSession_Separator.Visible = true;
                return;
            }
            Utils.WriteDebugOutput17(string.Format("{0} {1} Redis menu disabled _SendCFGToRedis={2} SessionFileHasRedisTSIs={3} NoRedisForUnknownTSIs={4} ", Utils.__FUNCTION__("UpdateFileMenuItemState"), Utils.__LINE__(16099), Config._SendCFGToRedis, Session.SessionFileHasRedisTSIs, Config.NoRedisForUnknownTSIs), true);
            saveAsRemoteSessiontoolStripMenuItem.Visible = false;
            saveAsRemoteSessiontoolStripMenuItem.Enabled = false;
            SaveAndRebootToolStripMenuItem.Visible = false;
            SaveAndRebootToolStripMenuItem.Enabled = false;
            toolStripReomoteSession_Separator.Visible = false;
            toolStripReomoteSession_Separator.Enabled = false;
        }

        /// <summary>
        /// Does nothing unless the dialog returns OK. A modified session gets the same save prompt
        /// as New, and Cancel there ends the whole open. The folder part of the chosen path becomes
        /// Config.OpenFolder and the process working directory. The load is then started with that
        /// folder plus a backslash and the bare file name.
        /// </summary>
        private void openFileDialog(object sender, EventArgs e, OpenFileDialog openDialog, string InitialDirectory)
        {
            openDialog.InitialDirectory = InitialDirectory;
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                if (Session.Modified)
                {
                    DialogResult result = MessageBox.Show("Save changes to current session before opening configuration file?", "Save Session (" + Utils.GetFileName(Session.Filename) + ")", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    if (result == DialogResult.Yes)
                    {
                        if (Config.DisableSaveInMenu)
                        {
                            saveAsToolStripMenuItem_Click(sender, e);
                        }
                        else
                        {
                            saveToolStripMenuItem_Click(sender, e);
                        }
                    }
                }
                // When the name holds no backslash, the open folder and working directory stay as
                // they were, and the load below still joins the old folder with the bare file
                // name.
                // For Mono: its dialog returns '/' paths, with the '\\' that ends a folder the program
                // stored (Save As) kept before the name; on Windows the separator is the backslash.
                int lastSlashIndex = openDialog.FileName.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar });
                // For example, a chosen file such as C:\Sessions\show.tc2 gives C:\Sessions as the
                // open folder, and the load receives C:\Sessions\ and show.tc2.
                if (lastSlashIndex >= 0)
                {
                    Config.OpenFolder = openDialog.FileName.Substring(0, lastSlashIndex);
                    Config.ValidateOpenFolder(Utils.__FUNCTION__("openFileDialog"), Utils.__LINE__(16145));
                    Directory.SetCurrentDirectory(Config.OpenFolder);
                }
                Utils.WriteDebugOutput01(string.Format("Calling InitSessionLoad {0} {1} ", Utils.__LINE__(16152), Utils.__FUNCTION__("openFileDialog")));
                InitializeSessionLoad(Config.OpenFolder + "\\", openDialog.SafeFileName, "", false);
            }
        }

        /// <summary>
        /// Sets the validation flag on every grid in gridViewList; the merge methods use it to turn
        /// validation off during their loop and back on after it.
        /// </summary>
        private void SetCellContentValidation(bool state)
        {
            foreach (DynamicTableGridView gridView in gridViewList)
            {
                gridView.CellContentValidate = state;
            }
        }

        /// <summary>
        /// Loads every file in the list as a library by passing true to MergeSessionsIntoExisting;
        /// the argument must be a List of MergeSessionInfo, or the cast there throws.
        /// </summary>
        public void MergeMultipleLibraries(object sessionList)
        {
            MergeSessionsIntoExisting(sessionList, true);
        }

        /// <summary>
        /// Same as MergeMultipleLibraries, but the files load as regular sessions, not libraries.
        /// </summary>
        public void MergeMultipleSessionsForRegularMode(object sessionList)
        {
            MergeSessionsIntoExisting(sessionList, false);
        }

        /// <summary>
        /// Loads each listed file in order into one Session object, applying that file's merge
        /// type. The UI is refreshed and the progress form closed only after the last file loads. A
        /// failed load refreshes the UI, shows a warning and skips the remaining files, but the
        /// closing steps still run. Even an empty list resets column pages, restores validation and
        /// merge mode, and marks the session modified.
        /// </summary>
        public void MergeSessionsIntoExisting(object sessionList, bool isLibraryFile)
        {
            List<MergeSessionInfo> sessions = (List<MergeSessionInfo>)sessionList;
            Session session = new Session(mainFormControl);
            session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoadMultiple);
            mainFormControl.SetCellContentValidation(false);
            for (int i = 0; i < sessions.Count; i++)
            {
                RemoveDataSources();
                string filename = sessions[i].Filename;
                currentMergeMode = sessions[i].MergeType;
                // The fifth argument is false only for the first file when the current session is
                // the new placeholder; for example, two files into a new session give false then
                // true, while into a named session both get true.
                if (session.LoadSession(filename, sessions[i].ReadOnly, sessions[i].IsSupportFile, isLibraryFile, Session.Filename != "<New Unsaved Session>" || i > 0, Utils.__LINE__(16228)))
                {
                    if (i == sessions.Count - 1)
                    {
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                            mainFormControl.sessionLoadForm.SetProgress(100);
                        }
                        mainFormControl.UpdateUIAfterSessionLoad();
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                        }
                    }
                }
                else
                {
                    mainFormControl.UpdateUIAfterSessionLoad();
                    MessageBox.Show("Session was not successful in loading completely.  Some errors were found.", "Load Session", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;
                }
            }
            mainFormControl.ResetCurrentColumnPageForGridViews();
            mainFormControl.SetCellContentValidation(true);
            currentMergeMode = MergeType.ASK_USER;
            SetActiveSession(Session.Filename, Session.RemoteSessionTSIName);
            SetModifiedSession(true, false);
            duplicateDialog.ResetAllFlags();
            if (Config.ReplaceTSIIP)
            {
                SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);
            }
            // Template extraction failures are traced and swallowed, so the Redis subscription
            // below still runs.
            try
            {
                usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
                usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder + resourceIOListTemplateDefinition);
                usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false, false, "", "", "");
            }
            Utils.WriteDebugOutput15(string.Format("Calling SubscribeToRedis: {0} {1} ", Utils.__FUNCTION__("MergeSessionsIntoExisting"), Utils.__LINE__(16299)), 4);
            // The ExtFileEvent is created once and reused. SetSession points it at this merge's
            // Session object before it subscribes.
            if (ExtensionFileChangeEvent == null)
            {
                ExtensionFileChangeEvent = new ExtFileEvent(this, session);
            }
            ExtensionFileChangeEvent.SetSession(session);
            ExtensionFileChangeEvent.SubscribeToRedis(this);
            UpdateSessionRedisStatus(this);
        }

        /// <summary>
        /// Before loading each non-support file, it reads that file's metadata. Files whose name,
        /// description, notes or version are filled in are loaded as libraries. A file that lists
        /// pending merge files is not loaded itself; its listed files are inserted right after it
        /// as support files. Options, AUTOMERGE and active-TSI metadata are copied into Session.
        /// After the loop, each TSI found by name is set active or inactive from the recorded
        /// entries.
        /// </summary>
        public void MergeSessionsIntoExistingAsReadOnly(object sessionList)
        {
            List<MergeSessionInfo> sessions = (List<MergeSessionInfo>)sessionList;
            bool isNewSession = Session.Filename == "<New Unsaved Session>";
            Session session = new Session(mainFormControl);
            session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoadMultiple);
            mainFormControl.SetCellContentValidation(false);
            for (int i = 0; i < sessions.Count; i++)
            {
                RemoveDataSources();
                string filename = sessions[i].Filename;
                currentMergeMode = sessions[i].MergeType;
                if (!sessions[i].IsSupportFile)
                {
                    SessionProperties properties = new SessionProperties();
                    if (Session.PeekSessionMetadata(filename, ref properties))
                    {
                        if (!string.IsNullOrEmpty(properties.name) || !string.IsNullOrEmpty(properties.description) || !string.IsNullOrEmpty(properties.notes) || !string.IsNullOrEmpty(properties.version))
                        {
                            sessions[i].IsLibraryFile = true;
                        }
                        if (properties.pendingToMergeFileList.Count > 0)
                        {
                            // Inserted entries go right after the current one, in order. For
                            // example, [A, B] where A lists X and Y becomes [A, X, Y, B]. The loop
                            // reads sessions.Count on each pass, so it reaches X next; X and Y are
                            // support files, so their metadata is not read.
                            int insertIndex = i + 1;
                            foreach (MergeSessionInfo info in properties.pendingToMergeFileList)
                            {
                                info.IsSupportFile = true;
                                if (!Path.IsPathRooted(info.Filename))
                                {
                                    // The working directory is switched to the session file's
                                    // folder only while a relative path is turned into a full one,
                                    // then put back; for example, lib\x.tc2 listed in
                                    // D:\shows\main.tc2 becomes D:\shows\lib\x.tc2.
                                    string previousDirectory = Directory.GetCurrentDirectory();
                                    FileInfo sessionFileInfo = new FileInfo(filename);
                                    Directory.SetCurrentDirectory(sessionFileInfo.DirectoryName);
                                    string fullPath = Path.GetFullPath(info.Filename);
                                    info.Filename = fullPath;
                                    Directory.SetCurrentDirectory(previousDirectory);
                                }
                                sessions.Insert(insertIndex, info);
                                Trace.TraceEvent("Inserted additional session for " + info.Filename + " " + info.ReadOnly + " at idx " + insertIndex);
                                insertIndex++;
                            }
                            foreach (OptionParameterEntry option in properties.optionEntries)
                            {
                                Session.optionEntries.Add(option);
                            }
                            // One AUTOMERGE entry is recorded for each listed file, but not for
                            // the listing file itself, which is skipped below.
                            foreach (MergeSessionInfo info in properties.pendingToMergeFileList)
                            {
                                SessionMetadataEntry mergeEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.AUTOMERGE), MergeSessionInfo.ToMetadataStringExpression(info));
                                Session.metadataEntries.Add(mergeEntry);
                            }
                            foreach (TSIActiveMergeEntry activeEntry in properties.tsiActiveAfterMerge)
                            {
                                Session.tsiActiveEntryAfterMerge.Add(activeEntry);
                                SessionMetadataEntry activeMetadata = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE), TSIActiveMergeEntry.ToMetadataStringExpression(activeEntry));
                                Session.metadataEntries.Add(activeMetadata);
                            }
                            // At least one entry always follows a skipped file, so it is never the
                            // last entry and the final UI refresh still happens after a file that
                            // actually loaded.
                            continue;
                        }
                        foreach (OptionParameterEntry option in properties.optionEntries)
                        {
                            Session.optionEntries.Add(option);
                        }
                        // A file without pending merges records itself as an AUTOMERGE entry built
                        // from its own merge info.
                        SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.AUTOMERGE), MergeSessionInfo.ToMetadataStringExpression(sessions[i]));
                        Session.metadataEntries.Add(metadataEntry);
                        foreach (TSIActiveMergeEntry activeEntry in properties.tsiActiveAfterMerge)
                        {
                            Session.tsiActiveEntryAfterMerge.Add(activeEntry);
                            metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE), TSIActiveMergeEntry.ToMetadataStringExpression(activeEntry));
                            Session.metadataEntries.Add(metadataEntry);
                        }
                    }
                }
                // The fifth argument is false only for the first entry of a new placeholder
                // session when it is not a support file; inserted support files always pass true.
                if (session.LoadSession(filename, sessions[i].ReadOnly, sessions[i].IsSupportFile, sessions[i].IsLibraryFile, !(i == 0 && isNewSession) || sessions[i].IsSupportFile, Utils.__LINE__(16454)))
                {
                    if (i == sessions.Count - 1)
                    {
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                            mainFormControl.sessionLoadForm.SetProgress(100);
                        }
                        mainFormControl.UpdateUIAfterSessionLoad();
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                        }
                    }
                }
                else
                {
                    mainFormControl.UpdateUIAfterSessionLoad();
                    MessageBox.Show("Session was not successful in loading completely.  Some errors were found.", "Load Session", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;
                }
            }
            if (Session.tsiActiveEntryAfterMerge.Count > 0)
            {
                foreach (TSIActiveMergeEntry activeEntry in Session.tsiActiveEntryAfterMerge)
                {
                    // IGNORE leaves the TSI unchanged. SET_ACTIVE sets Active to true, any other
                    // setting sets it to false, and names with no matching TSI are skipped.
                    TSIActiveMergeEntry.TSIActiveStates activeState = TSIActiveMergeEntry.GetActiveSetting(activeEntry.ActiveSetting);
                    if (activeState != TSIActiveMergeEntry.TSIActiveStates.IGNORE)
                    {
                        TSISystem tsi = TSISystemList.GetTSISystem(activeEntry.TSIName);
                        if (tsi != null)
                        {
                            tsi.Active = activeState == TSIActiveMergeEntry.TSIActiveStates.SET_ACTIVE;
                        }
                    }
                }
            }
            mainFormControl.ResetCurrentColumnPageForGridViews();
            mainFormControl.SetCellContentValidation(true);
            currentMergeMode = MergeType.ASK_USER;
            SetActiveSession(Session.Filename, Session.RemoteSessionTSIName);
            SetModifiedSession(true, false);
            duplicateDialog.ResetAllFlags();
            if (Config.ReplaceTSIIP)
            {
                SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);
            }
            usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
            usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder + resourceIOListTemplateDefinition);
            usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);
            Utils.WriteDebugOutput15(string.Format("Calling SubscribeToRedis: {0} {1} ", Utils.__FUNCTION__("MergeSessionsIntoExistingAsReadOnly"), Utils.__LINE__(16531)), 4);
            if (ExtensionFileChangeEvent == null)
            {
                ExtensionFileChangeEvent = new ExtFileEvent(this, session);
            }
            ExtensionFileChangeEvent.SetSession(session);
            ExtensionFileChangeEvent.SubscribeToRedis(this);
            UpdateSessionRedisStatus(this);
        }
    }
}
