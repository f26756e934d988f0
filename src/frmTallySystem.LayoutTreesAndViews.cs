/*
 * Turns clicks on the hardware, source/signal and layout tree views into table navigation, or into
 * one of the layout editors: monitor wall, LCP panel, LCP profile, RCP or tally map. It also
 * pushes grid row deletions out to tree items, layouts and TSI configuration, and routes port
 * field validation to the matching change logic. Header nodes are dispatched by their fixed Name
 * strings. Item nodes have their Name parsed by NodeName.Read into a source tag and a destination
 * name, and both decide what opens. Single-click handlers record the clicked node in
 * _currentSelectedTreeNode. The show methods reset view modes before they hand a layout to its
 * control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Diagnostics.Eventing.Reader;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Xml.Schema;
using StackExchange.Redis;
using Renci.SshNet;
using Renci.SshNet.Common;
using System.Runtime.CompilerServices;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Maps a hardware-tree header name to the table it opens. The five port subtables (lcp,
        /// rtr, gpi, swr, umd) also call DisableMoreColumnBtn. The ports root and TSI systems
        /// headers leave that button as it is. A name that matches no case does nothing.
        /// </summary>
        private void FindNavigateToTable(string name)
        {
            switch (name)
            {
                case "lcpPorts":
                    NavigateToTable(TableType.LCP_PORTS);
                    DisableMoreColumnBtn();
                    break;
                case "rtrPorts":
                    NavigateToTable(TableType.RTR_PORTS);
                    DisableMoreColumnBtn();
                    break;
                case "gpiPorts":
                    NavigateToTable(TableType.PARALLEL_INTERFACE_PORTS);
                    DisableMoreColumnBtn();
                    break;
                case "swrPorts":
                    NavigateToTable(TableType.SWR_PORTS);
                    DisableMoreColumnBtn();
                    break;
                case "PortsNode":
                    NavigateToTable(TableType.ALL_PORTS);
                    break;
                case "TSISystemsNode":
                    NavigateToTable(TableType.TSI_SYSTEMS);
                    break;
                case "umdPorts":
                    NavigateToTable(TableType.UMD_PORTS);
                    DisableMoreColumnBtn();
                    break;
            }
        }

        /// <summary>
        /// Handles a click on a header node's label, not on its expand glyph. It opens that
        /// header's table and sets the TSI cluster and Redis-mode menu items.
        /// _currentSelectedTreeNode is assigned before any check, so it holds the last node clicked
        /// even when that node is null or is not a header.
        /// </summary>
        private void hardwareTree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = hardwareTree.GetNodeAt(e.Location);
            _currentSelectedTreeNode = tn;
            if (tn != null)
            {
                HeaderNode hn = hardwareTree.GetHeaderNode(tn);
                if (hn != null)
                {
                    if (!hardwareTree.ClickedOnExpandGlyph(hn, e.Location))
                    {
                        FindNavigateToTable(tn.Name);
                        // The three TSI menu items are shown and enabled only for the TSI systems
                        // header. Clicking the rtrPorts header leaves them in whatever state they
                        // already had. Any other header hides and disables them.
                        if (_currentSelectedTreeNode == hardwareTree.Nodes["TSISystemsNode"])
                        {
                            clusterActiveTSIsToolStripMenuItem.Enabled = true;
                            clusterActiveTSIsToolStripMenuItem.Visible = true;
                            unClusterActiveTSIsToolStripMenuItem.Enabled = true;
                            unClusterActiveTSIsToolStripMenuItem.Visible = true;
                            UpdateTsiRedisMode_MenuItem.Enabled = true; 
                            UpdateTsiRedisMode_MenuItem.Visible = true; 

                        }
                        else if (_currentSelectedTreeNode != hardwareTree.Nodes["PortsNode"].Nodes["rtrPorts"])
                        {
                            clusterActiveTSIsToolStripMenuItem.Visible = false;
                            clusterActiveTSIsToolStripMenuItem.Enabled = false;
                            unClusterActiveTSIsToolStripMenuItem.Visible = false;
                            unClusterActiveTSIsToolStripMenuItem.Enabled = false;
                            UpdateTsiRedisMode_MenuItem.Enabled = false; 
                            UpdateTsiRedisMode_MenuItem.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking an item node (one with no header) opens the table of its parent header.
        /// For example, a port listed under the lcpPorts node opens LCP_PORTS. Double-clicks on
        /// header nodes are ignored here.
        /// </summary>
        private void hardwareTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = hardwareTree.GetNodeAt(e.Location);
            if (tn != null)
            {
                HeaderNode hn = hardwareTree.GetHeaderNode(tn);
                if (hn == null)
                {
                    if (tn.Parent != null)
                    {
                        FindNavigateToTable(tn.Parent.Name);
                    }
                }
            }
        }

        /// <summary>
        /// WinForms raises MouseDown before MouseClick, so selection is cleared across the tree
        /// views before the click handlers run. The pressed tree is passed in; the argument is null
        /// if the sender is not a MultiselectTreeView.
        /// </summary>
        private void sourceSignalTree_MouseDown(object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews(sender as MultiselectTreeView);
        }

        /// <summary>
        /// Acts only on clicks on a header label. Fixed headers open their own tables, group
        /// headers toggle expansion, and every other header opens the resource I/O table for that
        /// node.
        /// </summary>
        private void sourceSignalTree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = sourceSignalTree.GetNodeAt(e.Location);
            _currentSelectedTreeNode = tn;
            if (tn != null)
            {
                HeaderNode hn = sourceSignalTree.GetHeaderNode(tn);
                if (hn != null)
                {
                    if (!sourceSignalTree.ClickedOnExpandGlyph(hn, e.Location))
                    {
                        switch (tn.Name)
                        {
                            case "SignalNode":
                                NavigateToTable(TableType.SIGNALS);
                                break;
                            case "SourcesNode":
                                NavigateToTable(TableType.SOURCES);
                                break;
                            case "InputDefsNode":
                                NavigateToTable(TableType.INPUT_DEFINITIONS);
                                break;
                            case "DestinationsNode":
                                NavigateToTable(TableType.DESTINATIONS);
                                break;
                            // The named input and output group headers only toggle expansion and
                            // open no table.
                            case "Named Inputs Node":
                            case "Named Outputs Node":
                                {
                                    if (tn.IsExpanded)
                                        tn.Collapse();
                                    else
                                        tn.Expand();
                                    break;
                                }
                            default:
                                // Headers whose name starts with "Inputs from " or "Outputs from "
                                // toggle like the named groups. The break inside the if leaves the
                                // switch before the navigation line is reached.
                                if (tn.Name.StartsWith("Inputs from ") || tn.Name.StartsWith("Outputs from "))
                                {
                                    if (tn.IsExpanded)
                                        tn.Collapse();
                                    else
                                        tn.Expand();
                                    break;
                                }
                                // Any other header opens RESOURCE_IO_ITEMS with the node name as
                                // the parameter. For example, a header named "Router A" passes
                                // "Router A".
                                NavigateToTable(TableType.RESOURCE_IO_ITEMS, tn.Name);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves a double-clicked item node up to an ancestor before dispatching. It takes the
        /// parent, then the grandparent when one exists, so a leaf two levels under SourcesNode
        /// resolves to SourcesNode and opens SOURCES.
        /// </summary>
        private void sourceSignalTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = sourceSignalTree.GetNodeAt(e.Location);
            if (tn != null)
            {
                HeaderNode hn = sourceSignalTree.GetHeaderNode(tn);
                if (hn == null)
                {
                    tn = tn.Parent;
                    if (tn.Parent != null)
                        tn = tn.Parent;
                }
                // Because && binds tighter than ||, the glyph and hidden-node tests apply only to
                // header nodes, and item nodes always pass.
                if (hn == null || (hn != null && !sourceSignalTree.ClickedOnExpandGlyph(hn, e.Location)) && !sourceSignalTree.NodeIsHidden(hn.Node))
                {
                    switch (tn.Name)
                    {
                        case "SignalNode":
                            NavigateToTable(TableType.SIGNALS);
                            break;
                        case "SourcesNode":
                            NavigateToTable(TableType.SOURCES);
                            break;
                        case "InputDefsNode":
                            NavigateToTable(TableType.INPUT_DEFINITIONS);
                            break;
                        case "DestinationsNode":
                            NavigateToTable(TableType.DESTINATIONS);
                            break;
                        // Unlike the single-click handler, this switch has no group cases, so the
                        // named-group headers fall through to RESOURCE_IO_ITEMS with their own
                        // name.
                        default:
                            NavigateToTable(TableType.RESOURCE_IO_ITEMS, tn.Name);
                            break;
                    }
                }
            }
        }

        private void sourceSignalTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Painting goes to the shared DrawNodesForTrees only while paintTree is true;
            // otherwise the handler draws nothing.
            if (paintTree)
                DrawNodesForTrees(sourceSignalTree, e);
        }

        //Layout Window Handling Functions

        /// <summary>
        /// Display the selected monitor wall layout.
        /// </summary>
        private void ShowMonitorWall(string monitorWall)
        {
            // A wall name not found in Tables leaves the current view unchanged. A found wall
            // becomes currentMonitorWall, and its layout becomes the control's source.
            MonitorWall currMonitorWall = Tables.GetMonitorWall(monitorWall);
            if (currMonitorWall != null)
            {
                TitleText = "Monitor Wall - " + currMonitorWall.Name;
                ShowTitlePanels();

                // Switches resourceTableTab by a fixed index. The LCP and RCP views use 20, and
                // the tally map view uses TALLY_MAP_LAYOUT_TAB.
                resourceTableTab.SelectedIndex = 16;

                currentMonitorWall = currMonitorWall;

                monitorWallControl.LayoutSource = currMonitorWall.Layout;

                // Each show turns pan and full-screen off and unchecks the matching toolbar
                // buttons, so a mode left on for the previous wall does not carry over.
                monitorWallControl.PanLayout = false;

                monitorWallControl.FullScreenLayout = false;
                monitorWallToolStripControl.SetFullScreenButtonCheckState(false);

                monitorWallToolStripControl.SetPanLayoutButtonCheckState(false);

                // The total size is recomputed after the new source is set, then Invalidate queues
                // a repaint with the new layout.
                monitorWallControl.UpdateTotalControlSize();
                monitorWallControl.Invalidate();

                ShowGridViewPageStatus(0, 0, false);
            }
        }


        /// <summary>
        /// Display the selected lcp-series panel layout.
        /// </summary>
        private void ShowLCPPanelsLayout(string layoutName)
        {
            // Loads the named panel layout into the LCP panel control, resets its modes, and then
            // ensures the layout holds a panel for its device. An unknown layout name does
            // nothing.
            LCPLayout currLayout = Tables.GetLCPPanelLayout(layoutName);
            if (currLayout != null)
            {
                TitleText = "LCP-Series Panel Layout - " + currLayout.Name;
                ShowTitlePanels();

                resourceTableTab.SelectedIndex = 20;

                lcpPanelLayoutControl.SetCurrentLCPLayout(currLayout);

                lcpPanelLayoutControl.LayoutSource = currLayout.Layout;

                lcpPanelLayoutControl.PanLayout = false;
                lcpPanelLayoutControl.FullScreenLayout = false;
                // Clears any group reorder state so that a reorder begun on the previous layout is
                // not carried into this one.
                lcpPanelLayoutControl.ReOrderGroupFlag = false;
                lcpPanelLayoutControl.ReOrderGroup = null;

                CPLayoutEditorToolStripControl.SetFullScreenButtonCheckState(false);
                CPLayoutEditorToolStripControl.SetPanLayoutButtonCheckState(false);
                lcpPanelLayoutControl.UpdateTotalControlSize();
                lcpPanelLayoutControl.Invalidate();

                ShowGridViewPageStatus(0, 0, false);

                // Runs last, after the control's current layout and layout source are set, because
                // SetupLCPPanel reads both of them.
                SetupLCPPanel(layoutName);
            }
        }

        /// <summary>
        /// Adds a camera delegation panel for the LCP device registered under the layout's name. It
        /// returns early when there is no such device or when the control already has a panel
        /// object for it, which keeps a second panel from being added on a later opening.
        /// </summary>
        private void SetupLCPPanel(string layoutname)
        {
            LCPDevice device = Tables.GetLCPInterfaceDevice(layoutname);
            LCPLayout lcpLayout = lcpPanelLayoutControl.GetCurrentLCPLayout();
            if (device == null) return;


            // if a panel already exists for that device return
            LCPPanelObject profile;
            Point p = new Point() { X = 100, Y = 100 };
            if ((profile = lcpPanelLayoutControl.GetLCPPanelObject(device)) != null)
                return;

            // The new panel's ID is one above the largest in the current layout; for example, 8
            // when the largest is 7. Its grid position is 100 divided by MACRO_EDITOR_TAB using
            // integer division on each axis.
            profile = new LcpCameraDelegationPanel(CPLayoutWall, CPLayoutWall.GetCurrentLCPLayout(),
                                                                      device,
                                                                      lcpLayout.GetLargestPanelID() + 1,
                                                                      p.X / MACRO_EDITOR_TAB,
                                                                      p.Y / MACRO_EDITOR_TAB);
            lcpPanelLayoutControl.LayoutSource.AddLayoutObject(profile, null);
        }

        /// <summary>
        /// Display the selected lcp-series profile layout.
        /// </summary>
        private void ShowLCPProfilesLayout(string layoutName)
        {
            // Works like ShowLCPPanelsLayout, but for profile layouts in the profile control. It
            // finishes with SetupLCPProfile for the same name.
            LCPLayout currLayout = Tables.GetLCPProfileLayout(layoutName);
            if (currLayout != null)
            {
                TitleText = "LCP-Series Profiles Layout - " + currLayout.Name;
                ShowTitlePanels();

                resourceTableTab.SelectedIndex = 20;

                lcpProfileLayoutControl.SetCurrentLCPLayout(currLayout);

                lcpProfileLayoutControl.LayoutSource = currLayout.Layout;

                lcpProfileLayoutControl.PanLayout = false;
                rcpLayoutControl.FullScreenLayout = false;
                lcpProfileLayoutControl.ReOrderGroupFlag = false;
                lcpProfileLayoutControl.ReOrderGroup = null;

                CPLayoutEditorToolStripControl.SetFullScreenButtonCheckState(false);
                CPLayoutEditorToolStripControl.SetPanLayoutButtonCheckState(false);
                lcpProfileLayoutControl.UpdateTotalControlSize();
                lcpProfileLayoutControl.Invalidate();

                ShowGridViewPageStatus(0, 0, false);

                SetupLCPProfile(layoutName);
            }
        }

        /// <summary>
        /// Adds a camera delegation profile for the LCP profile named like the layout. It returns
        /// early when no profile exists or when one is already placed for it. The ID and position
        /// are derived as in SetupLCPPanel.
        /// </summary>
        private void SetupLCPProfile(string profileName)
        {
            LCPProfile device = Tables.GetLCPProfile(profileName);
            LCPLayout lcpLayout = lcpProfileLayoutControl.GetCurrentLCPLayout();
            if (device == null) return;

            // if a profile already exists for that device return
            LCPProfileObject profile;
            Point p = new Point() { X = 100, Y = 100 };
            if ((profile = lcpProfileLayoutControl.GetLCPProfileObject(device)) != null)
                return;

            profile = new LcpCameraDelegationProfile(CPLayoutWall, CPLayoutWall.GetCurrentLCPLayout(),
                                                                      Tables.GetLCPProfile(profileName),
                                                                      lcpLayout.GetLargestPanelID() + 1,
                                                                      p.X / MACRO_EDITOR_TAB,
                                                                      p.Y / MACRO_EDITOR_TAB);
            lcpProfileLayoutControl.LayoutSource.AddLayoutObject(profile, null);
        }

        /// <summary>
        /// Display the selected remote control panel layout.
        /// </summary>
        private void ShowRCPLayout(string layoutName)
        {
            // Loads the named RCP layout into the RCP control and resets its pan, full-screen and
            // reorder state plus the shared editor toolbar buttons. An unknown name does nothing.
            RCPLayout currLayout = Tables.GetRCPLayout(layoutName);
            if (currLayout != null)
            {
                TitleText = "Remote Control Panel Layout - " + currLayout.Name;
                ShowTitlePanels();

                resourceTableTab.SelectedIndex = 20;

                rcpLayoutControl.SetCurrentRCPLayout(currLayout);

                rcpLayoutControl.LayoutSource = currLayout.Layout;

                rcpLayoutControl.PanLayout = false;
                rcpLayoutControl.FullScreenLayout = false;
                rcpLayoutControl.ReOrderGroupFlag = false;
                rcpLayoutControl.ReOrderGroup = null;

                CPLayoutEditorToolStripControl.SetFullScreenButtonCheckState(false);
                CPLayoutEditorToolStripControl.SetPanLayoutButtonCheckState(false);
                rcpLayoutControl.UpdateTotalControlSize();
                rcpLayoutControl.Invalidate();

                ShowGridViewPageStatus(0, 0, false);
            }
        }

        /// <summary>
        /// Display the selected Tally Map layout layout.
        /// </summary>
        /// <param name="tallyMapName"></param>
        private void ShowTallyMapLayout(string tallyMapName)
        {
            // Each tally map supplies its own control. That control replaces the tallyMapControl
            // field and is hosted in tallyMapGridTab in place of the previous one.
            TallyMap currentTallyMap = Tables.GetTallyMap(tallyMapName);
            if (currentTallyMap != null)
            {
                TitleText = "Tally Map Layout - " + currentTallyMap.Name;
                ShowTitlePanels();
                tallyMapControl = currentTallyMap.GetTallyMapControl();
                tallyMapControl.PanLayout = false;
                tallyMapControl.FullScreenLayout = false;
                // Pan and full-screen were just set false, so these two buttons show unchecked.
                // The swap-axis and freeze images follow the map's stored state.
                GetTallyMapLayoutEditorControlStrip().SetPanLayoutButtonCheckState(tallyMapControl.PanLayout);
                GetTallyMapLayoutEditorControlStrip().SetFullScreenButtonCheckState(tallyMapControl.FullScreenLayout);
                GetTallyMapLayoutEditorControlStrip().UpdateSwapAxisButtonImage(tallyMapControl.FlipAxisLayout);
                GetTallyMapLayoutEditorControlStrip().UpdateFreezeAxisButtonImage(tallyMapControl.FreezeAxisFlag);
                tallyMapControl.UpdateTotalControlSize();
                // Removes every hosted TallyMapControl before the new one is added. After
                // RemoveAt, i is decremented because later controls shift down one place. For
                // example, with [map, map, label], index 0 is removed twice and the label stays.
                for (int i = 0; i < tallyMapGridTab.Controls.Count; i++)
                {
                    if (tallyMapGridTab.Controls[i] is TallyMapControl)
                    {
                        tallyMapGridTab.Controls.RemoveAt(i);
                        i--;
                    }
                }
                tallyMapGridTab.Controls.Add(tallyMapControl);
                // Points the strip at the newly hosted control so that its buttons act on this
                // map.
                GetTallyMapLayoutEditorControlStrip().SetParentMonitorWallControl(tallyMapControl);
                tallyMapProfileControl.ShowProfileForTallyMap(currentTallyMap);

                resourceTableTab.SelectedIndex = TALLY_MAP_LAYOUT_TAB;
                ShowGridViewPageStatus(0, 0, false);
            }
        }

        /// <summary>
        /// Every tally-map strip update in this file goes through this accessor.
        /// </summary>
        public TallyMapLayoutEditorControlStrip GetTallyMapLayoutEditorControlStrip()
        {
            return tallyMapLayoutEditorControlStrip;
        }

        private void layoutTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Same conditional delegation to DrawNodesForTrees as the source/signal tree.
            if (paintTree)
                DrawNodesForTrees(layoutTree, e);
        }

        private void layoutTree_MouseDown(object sender, MouseEventArgs e)
        {
            // Clears selection across the trees before the layout tree's click handlers run.
            UnselectAllNodesForAllTreeViews(sender as MultiselectTreeView);
        }

        /// <summary>
        /// Maps a layout-tree header to a table type and parameter for NavigateToTable. Nodes that
        /// are null or not headers leave NONE and an empty parameter. Unmapped headers toggle their
        /// expansion instead and also leave NONE, so the caller navigates nowhere.
        /// </summary>
        private void PlantLayoutGridviewID(TreeNode tn, out TableType tt, out string param)
        {
            tt = TableType.NONE;
            param = "";

            if (tn != null && layoutTree.GetHeaderNode(tn) != null)
            {
                // The two LCP headers are matched by name at any depth, and their display text is
                // passed. This test comes before the parent checks, so it decides those headers
                // first.
                if (tn.Name == "LcpProfilesNode")
                {
                    tt = TableType.LCP_PROFILE_SETUP;
                    param = tn.Text;
                }
                else if (tn.Name == "LcpPanelsNode")
                {
                    tt = TableType.LCP_PANEL_LAYOUT;
                    param = tn.Text;
                }
                else
                    if (tn.Parent != null)
                {
                    // Under TallyNode, only the single-CR and multi-CR headers map, to their
                    // area-list tables. Other headers there keep NONE and are not toggled.
                    if (tn.Parent.Name == "TallyNode")
                    {
                        if (tn.Name == "singleCRNode")
                        {
                            tt = TableType.SINGLE_CR_TALLY_AREA_LIST;
                            param = tn.Text;
                        }
                        if (tn.Name == "multiCRNode")
                        {
                            tt = TableType.MULTI_CR_TALLY_AREA_LIST;
                            param = tn.Text;
                        }
                    }
                    else
                        if (tn.Parent.Name == "singleCRNode")
                    {
                        tt = TableType.LEGACY_TALLY_AREAS;
                        param = tn.Text;
                    }
                    else
                        if (tn.Parent.Name == "multiCRNode")
                    {
                        tt = TableType.MULTI_TALLY_AREAS;
                        param = tn.Text;
                    }
                    else
                        if (tn.Parent.Name == "RCPGroupPropNode")
                    {
                        // A header under RCPGroupPropNode maps to RCP_MACROS only when its name
                        // parses with the source RCPButtonGroupProperties. The parsed destination
                        // name becomes the parameter.
                        NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                        if (nns.source == "RCPButtonGroupProperties")
                        {
                            tt = TableType.RCP_MACROS;
                            param = nns.destNodeName;
                        }
                    }
                    else
                            if (tn.Parent.Name == "tallyMapsInputNode")
                    {
                        NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                        if (nns.source == "TallyMapInputs")
                        {
                            tt = TableType.TALLY_MAP_INPUTS;
                            param = nns.destNodeName;
                        }
                    }
                    else
                    {
                        // Unmapped child headers only toggle expansion.
                        if (tn.IsExpanded)
                            tn.Collapse();
                        else
                            tn.Expand();
                    }
                }
                else
                {
                    // Root headers map to their list tables with a null parameter, whereas child
                    // headers pass their text.
                    if (tn.Name == "singleCRNode")
                    {
                        tt = TableType.LEGACY_TALLY_AREAS;
                        param = null;
                    }
                    else
                        if (tn.Name == "multiCRNode")
                    {
                        tt = TableType.MULTI_TALLY_AREAS;
                        param = null;
                    }
                    else
                            if (tn.Name == "MonitorWallNode")
                    {
                        tt = TableType.MONITOR_WALLS;
                        param = null;
                    }
                    else
                                if (tn.Name == "LcpProfilesNode")
                    {
                        tt = TableType.LCP_PROFILE_SETUP;
                        param = null;
                    }
                    else
                                    if (tn.Name == "LcpPanelsNode")
                    {
                        tt = TableType.LCP_PANEL_LAYOUT;
                        param = null;
                    }
                    else
                                        if (tn.Name == "RCPNode")
                    {
                        tt = TableType.RCP_LAYOUTS;
                        param = null;
                    }
                    else
                                            if (tn.Name == "RCPGroupsNode")
                    {
                        tt = TableType.RCP_BUTTON_GROUPS;
                        param = null;
                    }
                    else
                                                if (tn.Name == "tallyMapsNode")
                    {
                        tt = TableType.TALLY_MAPS;
                        param = null;
                    }
                    else
                    {
                        if (tn.IsExpanded)
                            tn.Collapse();
                        else
                            tn.Expand();
                    }
                }
            }
        }


        private void layoutTree_MouseClick(object sender, MouseEventArgs e)
        {
            // Only left and right buttons are handled. A left click on a header label goes through
            // PlantLayoutGridviewID, and a left click on an item opens an editor chosen by its
            // parent header.
            if (e.Button == MouseButtons.Left)
            {
                TreeNode tn = layoutTree.GetNodeAt(e.Location);
                _currentSelectedTreeNode = tn;
                if (tn != null)
                {
                    HeaderNode hn = layoutTree.GetHeaderNode(tn);
                    if (hn != null)
                    {
                        // Clicks on a header's expand glyph are skipped here, so expanding does
                        // not also navigate.
                        if (!layoutTree.ClickedOnExpandGlyph(hn, e.Location))
                        {
                            TableType tt;
                            string param;
                            PlantLayoutGridviewID(tn, out tt, out param);
                            if (tt != TableType.NONE)
                            {
                                NavigateToTable(tt, param);
                            }
                        }
                    }
                    else
                            if (tn.Parent != null)
                    {
                        // Monitor wall items are looked up by their raw node name. The other item
                        // kinds must parse with the expected source tag, and the parsed
                        // destination name is the layout to show; for example, an RCP item tagged
                        // "Layout".
                        if (tn.Parent.Name == "MonitorWallNode")
                        {
                            ShowMonitorWall(tn.Name);
                        }
                        else
                            if (tn.Parent.Name == "RCPNode")
                        {
                            NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                            if (nns.source == "Layout")
                            {
                                ShowRCPLayout(nns.destNodeName);
                            }
                        }
                        else
                                if (tn.Parent.Name == "LcpProfilesNode")
                        {
                            NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                            if (nns.source == "LcpProfilesNode")
                            {
                                ShowLCPProfilesLayout(nns.destNodeName);
                            }
                        }
                        else
                                    if (tn.Parent.Name == "LcpPanelsNode")
                        {
                            NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                            if (nns.source == "LcpPanelsNode")
                            {
                                ShowLCPPanelsLayout(nns.destNodeName);
                            }
                        }
                        else
                            if (tn.Parent.Name == "tallyMapsNode")
                        {
                            NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                            if (nns.source == "Layout")
                            {
                                ShowTallyMapLayout(nns.destNodeName);
                            }
                        }
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right click opens the monitor wall, RCP and tally map editors just as a left
                // click does. It does nothing for headers or for LCP items.
                TreeNode tn = layoutTree.GetNodeAt(e.Location);
                if (tn != null)
                {
                    HeaderNode hn = layoutTree.GetHeaderNode(tn);
                    if (hn == null)
                    {
                        if (tn.Parent != null)
                        {
                            if (tn.Parent.Name == "MonitorWallNode")
                            {
                                ShowMonitorWall(tn.Name);
                            }
                            else if (tn.Parent.Name == "RCPNode")
                            {
                                NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                                if (nns.source == "Layout")
                                {
                                    ShowRCPLayout(nns.destNodeName);
                                }
                            }
                            else if (tn.Parent.Name == "tallyMapsNode")
                            {
                                NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                                if (nns.source == "Layout")
                                {
                                    ShowTallyMapLayout(nns.destNodeName);
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A double click on an item, or on a visible header label, dispatches on the parsed source
        /// tag. Tags not listed here do nothing.
        /// </summary>
        private void layoutTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = layoutTree.GetNodeAt(e.Location);
            if (tn != null)
            {
                HeaderNode hn = layoutTree.GetHeaderNode(tn);
                if (hn == null ||
                    (hn != null && !layoutTree.ClickedOnExpandGlyph(hn, e.Location)) && !layoutTree.NodeIsHidden(hn.Node))
                {
                    NodeName.NodeNameStruct nns = NodeName.Read(tn.Name);
                    switch (nns.source)
                    {
                        case "RCPMacro":
                            string rcpName = nns.destNodeName;
                            // Only the text before the first "::" names the RCP; for example,
                            // "Studio1::Btn4" gives "Studio1". A "::" at position 0 is kept
                            // because IndexOf must be greater than 0.
                            if (rcpName.IndexOf("::") > 0)
                                rcpName = rcpName.Substring(0, rcpName.IndexOf("::"));
                            NavigateToTable(TableType.RCP_MACROS, rcpName);
                            break;
                        case "RCPButtonGroups":
                            NavigateToTable(TableType.RCP_BUTTON_GROUPS, nns.destNodeName);
                            break;
                        case "TallyMapInputs":
                            // Opens the input table of the map that owns the input. An input not
                            // found in Tables opens nothing.
                            TallyMapInput tmi = Tables.GetTallyMapInput(nns.destNodeName);
                            if (tmi != null)
                            {
                                NavigateToTable(TableType.TALLY_MAP_INPUTS, tmi.TallyMap.Name);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// After rows leave the resource I/O grid, the named I/O tree items are synced to the
        /// remaining rows. The deleted item is then sent to the TSI configuration of the
        /// switcher/router entry that owns the grid's bound list.
        /// </summary>
        private void resIOGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            TopologyObject entry = null;
            string nodeName = null;
            IOTreeNodeType type = IOTreeNodeType.INPUT;
            // Runs on every removal, before the owner lookup, even when no owning entry is found.
            RemoveNamedIOTreeItemsNotInResourceIOTable(resIOGridView.DataSource as System.ComponentModel.BindingList<ResourceItemIO>);

            entry = Tables.GetSwitcherRouterEntry(resIOGridView.DataSource as System.ComponentModel.BindingList<ResourceItemIO>,
                                                  ref nodeName, ref type);
            if (entry != null)
            {
                UpdateResourceItemWrapper wrap;
                wrap = new UpdateResourceItemWrapper();
                // Only the grid's recorded deleted row is processed. If no row is recorded, or the
                // recorded row is not a ResourceItemIO, nothing is sent.
                wrap.item = resIOGridView.LastRowDeleted as ResourceItemIO;
                if (wrap.item != null)
                {
                    wrap.resourceDevice = entry;
                    wrap.level = currentResourceDevice.Level;
                    wrap.ioType = wrap.item.IOType;
                    // The names are blanked on the item itself before the update is issued, so the
                    // TSI update carries empty short and long names.
                    wrap.item.ShortName = "";
                    wrap.item.LongName = "";

                    UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIResourceItem, wrap));
                    Utils.WriteErrorLog1($"Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("resIOGridView_RowsRemoved"), Utils.__LINE__(24675), Utils.ErrorLogMode.FILE);
                    // The recorded row is reset once the update has been issued.
                    resIOGridView.ClearLastDeletedRow();
                }
            }
        }

        /// <summary>
        /// Starts a copy drag of every selected node, but only when the dragged node's name parses
        /// to a non-empty destination name. Other nodes start no drag.
        /// </summary>
        private void sourceSignalTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode node = e.Item as TreeNode;
            NodeName.NodeNameStruct nns = NodeName.Read(node.Name);
            if (nns.destNodeName != null && nns.destNodeName != "")
                this.DoDragDrop(sourceSignalTree.GetSelectedNodes(), DragDropEffects.Copy);
        }

        /// <summary>
        /// Refreshes the GPI output names in the tree, then removes the deleted output from
        /// wherever it is referenced: an RCP button's LED, the tally map overlays and the TSI
        /// configuration.
        /// </summary>
        private void GPIOutGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            UpdateTreeListGPIOutputNames();
            if (GPIOutGridView.LastRowDeleted != null)
            {
                StatusIndicatorOutputs output = (StatusIndicatorOutputs)GPIOutGridView.LastRowDeleted;
                // Only control-panel LED outputs are unassigned from RCP buttons. The inner break
                // ends the button loop, and foundCPLED ends the two outer loops, so at most one
                // button is unassigned.
                if (GPIOutGridView.LastRowDeleted is CPanelLED)
                {
                    CPanelLED cpledOutput = (CPanelLED)GPIOutGridView.LastRowDeleted;
                    bool foundCPLED = false;

                    for (int i = 0; i < Tables.RCPLayoutList.Count && !foundCPLED; i++)
                    {
                        LayoutGrid layout = Tables.RCPLayoutList[i].Layout;
                        for (int j = 0; j < layout.GridObjects.Count && !foundCPLED; j++)
                        {
                            if (layout.GridObjects[j] is _PanelObject)
                            {
                                _PanelObject panelObject = (_PanelObject)layout.GridObjects[j];
                                // Only panel objects on the same control panel as the LED are
                                // searched.
                                if (panelObject.GetRCPPanel() == cpledOutput.ControlPanel.ControlPanel)
                                {
                                    for (int k = 0; k < panelObject.GetPanelButtons().Count; k++)
                                    {
                                        RCPButton panelButton = (RCPButton)panelObject.GetPanelButtons()[k];
                                        if (panelButton.LEDOutputEntry == cpledOutput)
                                        {
                                            panelObject.UnassignPanelButton(panelButton);
                                            foundCPLED = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Each tally map drops the output from its output-axis overlay, whatever the
                // output type.
                foreach (var item in Tables.tallyMapList)
                {
                    item.GetTallyMapControl().GetOutputAxisOverlay().RemoveItem(output);
                }
                // The TSI configuration is updated before the recorded row is cleared.
                RemoveTSIConfiguration(output, "GPIOutGridView_RowsRemoved", 24749);
                GPIOutGridView.ClearLastDeletedRow();
            }
        }
        private void portPrimaryCOM_Validating(object sender, CancelEventArgs e)
        {
            // Each port Validating handler runs its field's change logic. None of them sets
            // e.Cancel, so focus is never held in the field.
            portDeviceConfigPanel_PrimaryCOM_CellChangeLogic();
        }

        private void portSecondaryCOM_Validating(object sender, CancelEventArgs e)
        {
            portDeviceConfigPanel_SecondaryCOM_CellChangeLogic();
        }

        private void portDeviceAddress_Validating(object sender, CancelEventArgs e)
        {
            portDeviceConfigPanel_DeviceAddress_CellChangeLogic();
        }

        private void portIP1_Validating(object sender, CancelEventArgs e)
        {
            portDeviceConfigPanel_PrimaryIP_CellChangeLogic();
        }

        private void portIP2_Validating(object sender, CancelEventArgs e)
        {
            portDeviceConfigPanel_SecondaryIP_CellChangeLogic();
        }
        private void resIOGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits a combo box edit as soon as the cell becomes dirty. Without this, a
            // DataGridView keeps the new choice uncommitted until the cell loses focus.
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
            {
                resIOGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
    }
}
