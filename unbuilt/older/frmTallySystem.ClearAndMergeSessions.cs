/*
 * Resets, opens and merges tally sessions for the main form. DisconnectSession stops discovery on
 * every known TSI system and either disconnects or drops each current connection. ClearSessionData
 * then empties the data tables, grid views and trees back to their header nodes and reseeds the
 * defaults. The New menu handler chains these steps, while the open handlers pass a chosen file to
 * InitializeSessionLoad. MergeSessionsIntoExisting loads a list of files, one after another,
 * through a single Session object. Methods that touch controls re-post themselves to the UI thread
 * with BeginInvoke when called from another thread.
 */
using System;
using System.IO;
using GlassButton;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using StackExchange.Redis;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {        
        /// <summary>
        /// Logs the caller and line it is given, then stops discovery on every system in the global
        /// TSI list, not only on connected ones. Each current connection then goes one of two ways:
        /// it is disconnected, or it is removed from the connection list.
        /// </summary>
        private void DisconnectSession( string fnc, string line) 
        {
            Utils.WriteDebugOutput24(string.Format("{0} {1} ", fnc, line ), true);
            foreach (TSISystem tsiSys in TSISystemList.tsiSystemList) 
            {
                tsiSys.StopTSIDiscoveryProcess();
            }

            // A system counts as live if either its TSI socket or its TSC socket is non-null and
            // connected. Live systems go through Disconnect. Systems with no live socket are only
            // removed from currentTSIConnections here.
            foreach (TSISystem tsiSys in currentTSIConnections.GetCurrentConnections()) 
            {
                if ((tsiSys.TSISocket != null && tsiSys.TSISocket.IsConnected()) || 
                     (tsiSys.TSCSocket != null && tsiSys.TSCSocket.IsConnected()) )
                {
                    // Disconnects 
                    tsiSys.Disconnect(Utils.__FUNCTION__("DisconnectSession"), Utils.__LINE__(15174));
                }
                else
                {
                    Utils.WriteDebugOutput06(string.Format("{0} {1} (RemoveConnection) {2} ",Utils.__FUNCTION__("DisconnectSession"), Utils.__LINE__(15178), tsiSys.IPAddress));
                    currentTSIConnections.RemoveConnection(tsiSys);
                }
            }
            // The connection menu and backup toolbar are refreshed after the loop, so they reflect
            // every disconnect and removal made above.
            UpdateConnectionMenu();
            UpdateConnectedTSIBackupStateToolbar();
        }

        #region Private Methods        
        /// <summary>
        /// Empties all session state on the UI thread. When called from another thread, it re-posts
        /// itself with BeginInvoke and returns at once, so the caller goes on before anything is
        /// cleared. The string s holds a progress marker that is updated between stages, and an
        /// exception report appends it to show the last stage reached. A caught exception leaves
        /// the session only partly reset.
        /// </summary>
        private void ClearSessionData()
        {            
            string s = Utils.__LINE__(15218);
            // This runs before the thread check. On a call from another thread it therefore runs
            // on that thread, and it runs once more when the re-posted call arrives on the UI
            // thread.
            if (ExtensionFileChangeEvent != null)
            {
                ExtensionFileChangeEvent.UnsubscribeFromRedis();
            }

            if (!mainFormControl.InvokeRequired)
            {
                try
                {
                    saveDialog.FileName = "";
                    availableResourceDevices.AvailabilityList.Clear();

                    // no stale data
                    currentGPIOutputUnit = null;
                    currentMonitorWall = null;
                    currentRCP = null;
                    currentResourceDevice = null;
                    currentTallyArea = null;
                    currentParallelInterfaceDevice = null;

                    s = Utils.__LINE__(15240);
                    // Each grid has validation and tree updates switched off while its columns and
                    // rows are removed. Validation comes back on at the end of each grid, but
                    // UpdateTree stays off until the loop near the end of this method turns it on
                    // for all grids.
                    foreach (DynamicTableGridView g in gridViewList)
                    {
                        if (g != null)
                        {
                            g.CellContentValidate = false;
                            g.UpdateTree = false;
                            g.CurrentCell = null;   

                            // Columns are removed at the same DynamicColumnIndex until
                            // DynamicColumnCount reaches zero. With three dynamic columns, for
                            // example, three RemoveAt calls hit the same index as the later
                            // columns shift into it.
                            while (g.DynamicColumnCount > 0)                            
                                g.Columns.RemoveAt(g.DynamicColumnIndex);
                            g.Clear();
                           
                            // The parallel-device grid and the tally-area grid keep the children
                            // of their parent tree nodes. Every other grid has its parent node
                            // collapsed and emptied.
                            if (g.ParentTreeListNode != null && 
                                g != ParallelDeviceGridView && 
                                g != tallyAreaGridView)
                            {
                                g.ParentTreeListNode.Collapse(false);
                                g.ParentTreeListNode.Nodes.Clear();
                            }

                            g.CellContentValidate = true;
                        }
                    }

                    s = Utils.__LINE__(15271);
                    // Clear All and Add Back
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
                    // The tally-type list is emptied here and refilled from predefinedTallyTypes
                    // further down.
                    Tables.Clear(Tables.tallyTypeList);

                    s = Utils.__LINE__(15310);
                    // The nested GPI output lists are cleared before the outer unit list, because
                    // those children are reached only through the outer list. Control panel LEDs
                    // are handled the same way before the panel list is cleared.
                    foreach (GPIOutputUnit g in Tables.gpiOutList)
                    {
                        Tables.Clear(g.GPIOutput);
                    }
                    Tables.Clear(Tables.gpiOutList);

                    foreach (CPanel c in Tables.controlPanelList)
                    {
                        Tables.Clear(c.PanelLEDs);
                    }
                    Tables.Clear(Tables.controlPanelList);
                    // Reseeds one TallyType per predefined entry, built from its name alone. A
                    // fresh session therefore starts with exactly predefinedTallyTypes.Length
                    // tally types.
                    for (int i = 0; i < predefinedTallyTypes.Length; i++)
                    {
                        TallyTypePredefStruct t = predefinedTallyTypes[i];
                        Tables.Add(Tables.tallyTypeList, new TallyType(t.TallyTypeName));
                    }

                    s = Utils.__LINE__(15331);
                    Tables.Clear(Tables.legacyTallyAreaList);
                    Tables.Clear(Tables.multiCRTallyAreaList);
                    Tables.Clear(Tables.outputControlExpList);
                    Tables.Clear(Tables.monitorWallList);
                    Tables.Clear(Tables.RCPLayoutList);
                    Tables.Clear(Tables.RCPButtonGroupList);
                    Tables.Clear(Tables.tallyMapList);
                    Tables.Clear(Tables.lcpConfigurationVariablesList);

                    // Delete expression tables before deleting map list - class TableEntryDelete.Delete depends on this
                    foreach (ExtendedGlobalTable e in Tables.extendedGlobalExpList)
                    {
                        Tables.Clear(e.globalExpressionTableEntries);
                    }
                    Tables.extendedGlobalExpList.Clear();

                    // remove any mention of existing extended global tables
                    uniqueIDPKTables.extendedGlobalTables.Clear();
                    namePKTables.extendedGlobalTables.Clear();

                    s = Utils.__LINE__(15352);
             
                    // After the clear, exactly one ExtendedGlobalTable is rebuilt. It is
                    // registered under its Name in both primary-key tables, and its name-key entry
                    // has no owner.
                    ExtendedGlobalTable egt = new ExtendedGlobalTable("");
                    Tables.extendedGlobalExpList.Add(egt);
                    // add to primary keys
                    uniqueIDPKTables.extendedGlobalTables[egt.Name] = egt;
                    namePKTables.extendedGlobalTables[egt.Name] = new Tables.NameKey() { Name = egt.Name, OwnerID = null, Entry = egt };

                    // Backup history and the failed-backup toolbar state are reset so that no
                    // backup status from the old session is shown.
                    backupSessionLog.Clear();                    
                    RemoveFailedBackupStatusInToolbar();
                    UpdateConnectedTSIBackupStateToolbar();

                    // Clears the search text and any selection in every tree view.
                    searchBox.Text = null;
                    UnselectAllNodesForAllTreeViews(null);
                    
                    ResetDefaultColumnPagesForGridViews();

                    s = Utils.__LINE__(15380);
                    // The configured custom interface file is adopted only when the field is still
                    // empty. Once the field is set, it takes precedence over the config value on
                    // later clears.
                    if (!String.IsNullOrEmpty(Config.CustomInterfaceFile) && string.IsNullOrEmpty(customInterfaceFile))
                    {
                        customInterfaceFile = Config.CustomInterfaceFile;
                    }

                    if (!String.IsNullOrEmpty(customInterfaceFile))
                    {
                        // When a custom interface file is in use, it is reloaded on each clear,
                        // and DisableSaveInMenu also disables the Save item in the Session menu.
                        LoadCustomInterfaceFile(customInterfaceFile);
                        // If the Save button is disabled in the tool bar then disable the Save menu item on the Session Menu
                        if (Config.DisableSaveInMenu)
                        {
                            saveToolStripMenuItem.Enabled = false;
                        }
                    }

                    // Turn off dropdown selection
                    ResetPortDropDownSelection();
                    // Clear text entries
                    ResetTextEntries();
                    // Display 4211 panel by default for any layout type
                    if (!overrideShowPortConfigurationPanel)
                    {
                        MVPConfigurationPanel.Visible = false;
                        portConfigurationPanel.Visible = true;
                    }

                    s = Utils.__LINE__(15407);
                    // Only the children of the first root are removed. That root is then
                    // re-registered as the sole header node of displaysTree.
                    displaysTree.Nodes[0].Nodes.Clear();
                    displaysTree.ClearHeaderNodes();
                    displaysTree.AddHeaderNode(displaysTree.Nodes[0]);

                    // Roots past index 4 are removed, always from position 5, until five roots
                    // remain. With seven roots, for example, two removals happen. The first five
                    // roots are then re-registered as headers and emptied.
                    expressionTree.ClearHeaderNodes();
                    while (expressionTree.Nodes.Count > 5) expressionTree.Nodes[5].Remove();
                    for (int i = 0; i < 5; i++)
                    {
                        expressionTree.AddHeaderNode(expressionTree.Nodes[i]);
                        expressionTree.Nodes[i].Nodes.Clear();
                    }

                    s = Utils.__LINE__(15428);
                    // The five port groups under PortsNode are emptied by key. Headers are then
                    // re-added by position: the first two roots, and PortsNode children 0 to 4.
                    // This takes the port groups to be PortsNode's first five children.
                    string[] portTypes = { "swrPorts", "umdPorts", "gpiPorts", "rtrPorts", "lcpPorts" };
                    foreach (string o in portTypes)
                        hardwareTree.Nodes["PortsNode"].Nodes[o].Nodes.Clear();
                    hardwareTree.ClearHeaderNodes();
                    for (int i = 0; i < 2; i++)
                        hardwareTree.AddHeaderNode(hardwareTree.Nodes[i]);
                    for (int i = 0; i < portTypes.Length; i++)
                        hardwareTree.AddHeaderNode(hardwareTree.Nodes["PortsNode"].Nodes[i]);

                    s = Utils.__LINE__(15445);
                    string[] deviceTypes =
                    {
                        "device4211",
                        "device4212",
                        "deviceRCP",
                        "deviceLCP",
                        "deviceVGPI",
                        "deviceEmberPlus",
                        "deviceLDK",
                        "deviceModbusRtu",
                        "deviceModbusAscii",
                        "device2110",
                        "deviceFuture"
                    };
                    foreach (string d in deviceTypes)
                    {
                        // Device nodes that are missing by key are skipped. The header loop below
                        // indexes parallelDevices children by position, 0 to deviceTypes.Length
                        // minus 1, without that check.
                        TreeNode n = GPIInputTree.Nodes["parallelDevices"].Nodes[d];
                        if (n != null)
                            n.Nodes.Clear();
                    }
                    GPIInputTree.Nodes["GPIInNode"].Nodes.Clear();
                    GPIInputTree.Nodes["GPIOutNode"].Nodes.Clear();
                    GPIInputTree.ClearHeaderNodes();

                    s = Utils.__LINE__(15458);
                    GPIInputTree.AddHeaderNode(GPIInputTree.Nodes["parallelDevices"]);
                    for (int i = 0; i < deviceTypes.Length; i++)
                        GPIInputTree.AddHeaderNode(GPIInputTree.Nodes["parallelDevices"].Nodes[i]);
                    // Roots 1 and 2 are re-registered as headers and emptied.
                    for (int i = 1; i < 3; i++)
                    { GPIInputTree.AddHeaderNode(GPIInputTree.Nodes[i]); GPIInputTree.Nodes[i].Nodes.Clear(); }

                    sourceSignalTree.ClearHeaderNodes();
                    // Every root up to and including DestinationsNode becomes a header and is
                    // emptied. Any roots after it are then removed one at a time from the end.
                    for (int i = 0; i <= sourceSignalTree.Nodes["DestinationsNode"].Index; i++)
                    {
                        sourceSignalTree.AddHeaderNode(sourceSignalTree.Nodes[i]);
                        sourceSignalTree.Nodes[i].Nodes.Clear();
                    }
                    while (sourceSignalTree.Nodes.Count > (sourceSignalTree.Nodes["DestinationsNode"].Index + 1))
                        sourceSignalTree.Nodes[sourceSignalTree.Nodes.Count - 1].Remove();

                    s = Utils.__LINE__(15481);
                    // layoutTree headers are re-added by key. Each group node below TallyNode, and
                    // each other root listed, is emptied.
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

                    s = Utils.__LINE__(15507);
                    // Removes the tally-area grid's dynamic columns while any remain and the
                    // dynamic index is within the column count. It then adds a single dynamic
                    // column named "Destination" with the value "1".
                    while (tallyAreaGridView.HasDynamicColumns() &&
                        tallyAreaGridView.DynamicColumnIndex < tallyAreaGridView.ColumnCount)
                        tallyAreaGridView.RemoveDynamicColumn(tallyAreaGridView.DynamicColumnIndex);
                    tallyAreaGridView.AddDynamicColumn("Destination", "1");

                    // The monitor wall and RCP layout controls are detached from their data, and
                    // pan and full-screen are switched off. The matching toolstrip buttons are
                    // unchecked to agree with them.
                    monitorWallControl.LayoutSource = null;
                    monitorWallControl.PanLayout = false;
                    monitorWallControl.FullScreenLayout = false;

                    monitorWallToolStripControl.SetFullScreenButtonCheckState(false);
                    monitorWallToolStripControl.SetPanLayoutButtonCheckState(false);

                    s = Utils.__LINE__(15526);
                    rcpLayoutControl.LayoutSource = null;
                    rcpLayoutControl.SetCurrentRCPLayout(null);

                    rcpLayoutControl.PanLayout = false;
                    rcpLayoutControl.FullScreenLayout = false;
                    rcpLayoutControl.ReOrderGroupFlag = false;
                    rcpLayoutControl.ReOrderGroup = null;

                    CPLayoutEditorToolStripControl.SetFullScreenButtonCheckState(false);
                    CPLayoutEditorToolStripControl.SetPanLayoutButtonCheckState(false);

                    // TallyMapScrollControl children are removed during a forward scan. After each
                    // RemoveAt, i is stepped back, so the control that shifted into slot i is
                    // checked next. For example, with [A, S1, S2, B], removing S1 at i=1 moves S2
                    // to index 1, and i returns to 1 to remove it.
                    for (int i = 0; i < tallyMapControl.Controls.Count; i++)
                        if (tallyMapControl.Controls[i] is TallyMapScrollControl)
                        {
                            tallyMapControl.Controls.RemoveAt(i);
                            i--;
                        }

                    s = Utils.__LINE__(15553);
                    tallyMapControl.LayoutSource = null;
                    tallyMapControl.PanLayout = false;
                    tallyMapControl.FullScreenLayout = false;
                    tallyMapControl.FlipAxisLayout = false;
                    tallyMapControl.FreezeAxisFlag = false;

                    // The toolstrip buttons are set from the tally map control's just-reset
                    // properties, so both show the same state.
                    GetTallyMapLayoutEditorControlStrip().SetFullScreenButtonCheckState(tallyMapControl.FullScreenLayout);
                    GetTallyMapLayoutEditorControlStrip().SetPanLayoutButtonCheckState(tallyMapControl.PanLayout);
                    GetTallyMapLayoutEditorControlStrip().UpdateSwapAxisButtonImage(tallyMapControl.FlipAxisLayout);
                    GetTallyMapLayoutEditorControlStrip().UpdateFreezeAxisButtonImage(tallyMapControl.FreezeAxisFlag);

                    s = Utils.__LINE__(15565);
                    // The upload and auto-backup query flags return to true for the new session.
                    Config.uploadDestinationDef = true;
                    Config.uploadInputNames = true;
                    Config.uploadOutputNames = true;
                    Config.autoBackupQuery = true;
                    

                    // Resets the Session object, navigates to no table and reinitialises the
                    // function-key assignments.
                    Session.Reset();
                    NavigateToTable(TableType.NONE, null, true);
                    InitFuncKeyAssignment();

                    s = Utils.__LINE__(15585);
                    // Tree updates are switched back on for every grid, and the console's first
                    // panel is shown again.
                    foreach (DynamicTableGridView g in gridViewList)
                    {
                        if (g != null)
                        {
                            g.UpdateTree = true;
                        }
                    }
                    splitContainerConsole.Panel1Collapsed = false;
                    
                    s = Utils.__LINE__(15598);
                }
                catch (Exception ex)
                {
                    // The trace carries both the catch location and the last progress marker s,
                    // which shows which stage failed.
                    Trace.WriteException(ex, Utils.__FUNCTION__("ClearSessionData"), Utils.__LINE__(15603) + ":" + s);
                }
            }
            else
            {                
                // BeginInvoke queues the call and does not wait for it, so the clear runs later on
                // the UI thread.
                this.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.ClearSessionData));                
            }
        }


        /// <summary>
        /// Starts a new session. If the current session is modified, the user gets Yes/No/Cancel.
        /// Cancel stops here, and No discards the changes. Yes runs Save As when DisableSaveInMenu
        /// is set, and Save otherwise, before the reset continues.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Session.Modified)
            {
                DialogResult result = MessageBox.Show(String.Concat("Save changes to current session before starting new session?"),
                       "Save Session (" + Utils.GetFileName(Session.Filename) + ")",
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);

                if (result == DialogResult.Cancel)
                {
                    return;
                }
                else if (result == DialogResult.Yes)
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

            // Disconnecting comes before ClearSessionData because DisconnectSession walks
            // TSISystemList.tsiSystemList, which the clear empties. In the other order, discovery
            // would not be stopped on any of those systems.
            DisconnectSession (Utils.__FUNCTION__("newToolStripMenuItem_Click"), Utils.__LINE__(15634));
            ClearSessionData();
            ReassignDataSources();
            LoadLibraries(); 
            TSIRemoteSession.ClearRemoteSession(this);
            // This will set the IP for this session and update the form tile
            SetActiveSession("<New Unsaved Session>", "");
        }
        /// <summary>
        /// Opens a session from a TSI only when Redis configuration is enabled. The modal
        /// frmTSIOpen dialog receives InitializeSessionLoad as its load callback.
        /// </summary>
        private void openFromTsiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Config._SendCFGToRedis)
                return;

            Utils.WriteDebugOutput01(String.Format("Calling InitSessionLoad {0} {1} ", Utils.__LINE__(15655), Utils.__FUNCTION__("openFromTsiToolStripMenuItem_Click")));
            frmTSIOpen o = new frmTSIOpen(this, new dlgInitializeSessionLoad(InitializeSessionLoad));
            o.ShowDialog();
        }

        /// <summary>
        /// Builds a file dialog that defaults to .tc2 and starts in the last open folder, then
        /// passes it to openFileDialog.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.AutoUpgradeEnabled = true;
            openDialog.Title = "Open Tally Configuration Files";
            openDialog.AddExtension = true;
            openDialog.Filter = "Tally Console 3.5 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
            openDialog.DefaultExt = ".tc2";
            openFileDialog(sender, e, openDialog, Config.OpenFolder);

        }
        
        /// <summary>
        /// Shows the Redis-related menu items only when _SendCFGToRedis is set. The item for
        /// opening the current remote configuration is enabled only when oneOnlineTsi returns true.
        /// </summary>
        void ControlRedisFeatures()
        {

            {
                //open from the TSI menu
                openFromTsiToolStripMenuItem.Visible = Config._SendCFGToRedis;
                editTSIListToolStripMenuItem.Visible = Config._SendCFGToRedis;
                SaveAndRebootToolStripMenuItem.Visible = Config._SendCFGToRedis;
                // Open CUrrent Remote Configuration Menu item
                openCurrentRemoteConfigurationToolStripMenuItem.Visible = Config._SendCFGToRedis;
                openCurrentRemoteConfigurationToolStripMenuItem.Enabled = oneOnlineTsi();

            }
        }

        /// <summary>
        /// updates the state of the open menus that appear in frmTallySystem and frmTSIOpen
        /// </summary>
        public void UpdateFileMenuItemState(bool enableForRedis = false)
        {
            // The Save As caption reads "Local Session" only when Redis configuration is on and
            // the current session is remote. Save and Reboot is enabled only when
            // FileIsTsiCurrentConfig accepts the remote session's TSI name and file.
            if (!this.InvokeRequired)
            {
                bool remoteConfig = Config._SendCFGToRedis;

                if (remoteConfig && Session.RemoteSession)
                {
                    saveAsToolStripMenuItem.Text = "Save As &Local Session...";
                }
                else
                {
                    saveAsToolStripMenuItem.Text = "Save As ...";
                }
                saveAsRemoteSessiontoolStripMenuItem.Text = "Save As &Remote Session...";

                if (remoteConfig )
                {
                    Utils.WriteDebugOutput17(string.Format("{0} {1} Redis menu enabled ", Utils.__FUNCTION__("UpdateFileMenuItemState"), Utils.__LINE__(15723)), true);
                    // always show redis menus as long as we know we are using Redis
                    saveAsRemoteSessiontoolStripMenuItem.Visible = true;
                    saveAsRemoteSessiontoolStripMenuItem.Enabled = true;
                    SaveAndRebootToolStripMenuItem.Enabled = FileIsTsiCurrentConfig(Session.RemoteSessionTSIName, Session.RemoteSessionFile);
                    SaveAndRebootToolStripMenuItem.Visible = true;
                    toolStripReomoteSession_Separator.Enabled = true;
                    toolStripReomoteSession_Separator.Visible = true;
                }
                else
                {
                    Utils.WriteDebugOutput17(string.Format("{0} {1} Redis menu disabled _SendCFGToRedis={2} SessionFileHasRedisTSIs={3} NoRedisForUnknownTSIs={4} ",
                        Utils.__FUNCTION__("UpdateFileMenuItemState"), Utils.__LINE__(15735), Config._SendCFGToRedis, Session.SessionFileHasRedisTSIs, Config.NoRedisForUnknownTSIs), true);
                    saveAsRemoteSessiontoolStripMenuItem.Visible = false;
                    saveAsRemoteSessiontoolStripMenuItem.Enabled = false;
                    SaveAndRebootToolStripMenuItem.Visible = false;
                    SaveAndRebootToolStripMenuItem.Enabled = false;
                    toolStripReomoteSession_Separator.Visible = false;
                    toolStripReomoteSession_Separator.Enabled = false;
                }
            }
            else
            {
                // Re-posts to the UI thread with the same argument and does not wait.
                this.BeginInvoke(new UpdateFileMenuItemStateDelegate(UpdateFileMenuItemState), new Object[] { enableForRedis });
            }
        }

        /// <summary>
        /// Nothing happens unless the user picks a file. The unsaved-changes prompt comes after the
        /// pick, and Cancel there drops the open.
        /// </summary>
        private void openFileDialog(object sender, EventArgs e, OpenFileDialog openDialog, string InitialDirectory)
        {
            openDialog.InitialDirectory = InitialDirectory;
            if (openDialog.ShowDialog() == DialogResult.OK)
            {   
                if (Session.Modified)
                {
                    DialogResult result = MessageBox.Show("Save changes to current session before opening configuration file?",
                         "Save Session (" + Utils.GetFileName(Session.Filename) + ")",
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);

                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    else if (result == DialogResult.Yes)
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

                // The folder is the text before the last backslash: "C:\a\b.tc2" gives "C:\a".
                // That folder is stored, validated and made the current directory. With no
                // backslash, the previous Config.OpenFolder stays and is still used for the load
                // path below.
                int lastSlashPos = openDialog.FileName.LastIndexOf('\\');
                if (lastSlashPos >= 0)
                {
                    Config.OpenFolder = openDialog.FileName.Substring(0, lastSlashPos);
                    Config.ValidateOpenFolder(Utils.__FUNCTION__("openFileDialog"), Utils.__LINE__(15781));
                    Directory.SetCurrentDirectory(Config.OpenFolder);
                }

                Utils.WriteDebugOutput01(String.Format("Calling InitSessionLoad {0} {1} ", Utils.__LINE__(15788), Utils.__FUNCTION__("openFileDialog")));
                InitializeSessionLoad(Config.OpenFolder + "\\", openDialog.SafeFileName, "", false);
            }
        }



        /// <summary>
        /// Sets cell validation on every grid in gridViewList.
        /// </summary>
        private void SetCellContentValidation (bool state)
        {
            foreach (DynamicTableGridView g in gridViewList)
            {                
                g.CellContentValidate = state;
            }
        }

        /// <summary>
        /// sessionList must be a List&lt;MergeSessionInfo&gt;. Any other type fails the cast in
        /// MergeSessionsIntoExisting.
        /// </summary>
        public void MergeMultipleLibraries (Object sessionList)
        {
            MergeSessionsIntoExisting (sessionList, true);
        }

        public void MergeMultipleSessionsForRegularMode (Object sessionList)
        {
            MergeSessionsIntoExisting(sessionList, false);
        }
        #region ParseTSIMaster

        /// <summary>
        /// merges the contents of sessionList into the existing Session
        /// </summary>
        /// <param name="sessionList">Contains information about the sessions to merge</param>
        /// <param name="isLibraryFile"></param>
        public void MergeSessionsIntoExisting(Object sessionList, bool isLibraryFile)
        {
            // A single Session object, with session_FinishedLoadMultiple attached once, loads
            // every file in order. Cell validation stays off for the whole merge.
            List<MergeSessionInfo> merges = (List<MergeSessionInfo>)sessionList;
            Session session = new Session(mainFormControl);
            session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoadMultiple);
            mainFormControl.SetCellContentValidation(false);

            for (int i = 0; i < merges.Count; i++)
            {
                // Data sources are detached before each file is loaded.
                RemoveDataSources();

                // Open file
                String mergeFile = merges[i].Filename;
                currentMergeMode = merges[i].MergeType;
                
                // The fifth argument is false only when the current session is the unsaved new one
                // and this is the first file. It is true for every other file.
                if (session.LoadSession(mergeFile, merges[i].ReadOnly, merges[i].IsSupportFile,
                                          isLibraryFile, ((Session.Filename != "<New Unsaved Session>") || (i > 0)), Utils.__LINE__(15864)))
                {
                    // The progress form is set to 100, the UI is updated and the form is closed
                    // only after the last file loads successfully.
                    if (i == merges.Count - 1)
                    {
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                            mainFormControl.sessionLoadForm.SetProgress(100);
                        }

                        mainFormControl.UpdateUIAfterSessionLoad();
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                            mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                    }
                }
                else
                {
                    // On a failed load, the UI is refreshed with what has loaded so far, a warning
                    // is shown and the loop stops. Files merged before the failure stay in the
                    // session.
                    mainFormControl.UpdateUIAfterSessionLoad();
                    MessageBox.Show("Session was not successful in loading completely.  Some errors were found.", "Load Session", MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                    // Don't go further if there is an error in loading.
                    break;
                }
            }
            // Some data are lost when we selected 3 sessions: have defaults for each column setting
            mainFormControl.ResetCurrentColumnPageForGridViews();
            mainFormControl.SetCellContentValidation(true);

            // After the loop, whether it succeeded or failed, the merge mode returns to ASK_USER
            // and the session is marked modified.
            currentMergeMode = MergeType.ASK_USER;

            // Multiple merge sessions are in play here.  
            SetActiveSession(Session.Filename, Session.RemoteSessionTSIName);

            SetModifiedSession(true, false);

            duplicateDialog.ResetAllFlags();

            // When ReplaceTSIIP is set, the TSI name and IP given on the command line are applied
            // to the merged session.
            if (Config.ReplaceTSIIP)
                SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);

            // Reload Templates - for configuration
            try
            {
                // Templates are re-extracted from the definitions folder. An exception is only
                // traced and not rethrown, so the merged data stays loaded.
                usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
                usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder + resourceIOListTemplateDefinition);
                usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);
            }
            catch (Exception ex)
            { 
                Trace.WriteException(ex, false, false, "", "", "");
            }
        }
        #endregion


        #endregion
    }
}
