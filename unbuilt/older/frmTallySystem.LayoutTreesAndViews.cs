/*
 * Routes mouse actions on the form's hardware, source/signal and layout trees to table views or
 * layout editors, and handles row removals and cell edits in several grid views. Click handlers
 * hit-test the node under the mouse and ask the tree whether it is a header node. They ignore
 * clicks on the plus/minus glyph, then map the node's Name, or a NodeName parsed into source and
 * destNodeName, to a TableType for NavigateToTable or to a Show method for a leaf. The Show
 * methods look up a layout in Tables, set the title, switch resourceTableTab, reset pan and
 * full-screen state on the control and its tool strip, then resize and repaint. Row-removed
 * handlers read the grid's LastRowDeleted, pass the removal on to the TSI configuration and other
 * views, then clear it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Threading;
using System.Net.Sockets;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using Renci.SshNet;
using static TallyConsoleApplication.PortDevice;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /// <summary>
        /// Maps a hardware tree node name to the table to show. The five port-type child names also
        /// call DisableMoreColumnBtn after navigating; the TSI systems and all-ports headers only
        /// navigate. Unknown names do nothing, so a new hardware node needs a case here before
        /// clicks on it have any effect.
        /// </summary>
        private void FindNavigateToTable(string name)
        {
            switch (name)
            {
                case "TSISystemsNode":
                    NavigateToTable(TableType.TSI_SYSTEMS, null);
                    break;
                case "PortsNode":
                    NavigateToTable(TableType.ALL_PORTS, null);
                    break;
                case "lcpPorts":
                    NavigateToTable(TableType.LCP_PORTS, null);
                    this.DisableMoreColumnBtn();
                    break;
                case "rtrPorts":
                    NavigateToTable(TableType.RTR_PORTS, null);
                    this.DisableMoreColumnBtn();
                    break;
                case "swrPorts":
                    NavigateToTable(TableType.SWR_PORTS, null);
                    this.DisableMoreColumnBtn();
                    break;
                case "umdPorts":
                    NavigateToTable(TableType.UMD_PORTS, null);
                    this.DisableMoreColumnBtn();
                    break;
                case "gpiPorts":
                    NavigateToTable(TableType.PARALLEL_INTERFACE_PORTS, null);
                    this.DisableMoreColumnBtn();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Single-click on the hardware tree. Only header nodes, clicked outside their plus/minus
        /// glyph, navigate, so expanding or collapsing a header never changes the table. The
        /// clicked node, or null for empty space, is stored in _currentSelectedTreeNode before any
        /// check, and that same field then decides which TSI menu items are shown.
        /// </summary>
        private void hardwareTree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = hardwareTree.GetNodeAt(e.Location);
            // Stored even when null, so clicking empty space clears the remembered selection.
            _currentSelectedTreeNode = tn;
            if (tn != null)
            {
                HeaderNode hn = hardwareTree.GetHeaderNode(tn);
                if (hn != null)
                {
                    // A click on the expand/collapse glyph only toggles the node; navigating here
                    // as well would switch tables as a side effect of expanding.
                    if (!hardwareTree.ClickedOnPlusMinus(hn, e.Location))
                    {
                        FindNavigateToTable(tn.Name);
                        // The cluster, uncluster and Redis-mode items are enabled and shown only
                        // while the TSI systems header is the selected node.
                        if (_currentSelectedTreeNode == hardwareTree.Nodes["TSISystemsNode"])
                        {
                            clusterActiveTSIsToolStripMenuItem.Enabled = true;
                            clusterActiveTSIsToolStripMenuItem.Visible = true;
                            unClusterActiveTSIsToolStripMenuItem.Enabled = true;
                            unClusterActiveTSIsToolStripMenuItem.Visible = true;
                            UpdateTsiRedisMode_MenuItem.Enabled = true;
                            UpdateTsiRedisMode_MenuItem.Visible = true;
                        }
                        else
                        {
                            // Selecting the router ports header leaves the three TSI items in
                            // whatever state they already had, and every other header hides and
                            // disables them. For example, TSI systems followed by router ports
                            // keeps them visible, while TSI systems followed by all ports hides
                            // them.
                            if (_currentSelectedTreeNode != hardwareTree.Nodes["PortsNode"].Nodes["rtrPorts"])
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
        }

        /// <summary>
        /// Double-click on a non-header node opens the table of its parent header, so
        /// double-clicking a single port shows the list for its port type. Header nodes are left to
        /// the single-click handler.
        /// </summary>
        private void hardwareTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = hardwareTree.GetNodeAt(e.Location);
            if (tn != null)
            {
                HeaderNode hn = hardwareTree.GetHeaderNode(tn);
                if (hn == null)
                {
                    // A non-header node at the root has no parent, so nothing happens.
                    if (tn.Parent != null)
                    {
                        FindNavigateToTable(tn.Parent.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Mouse down fires before the click handlers, so the selection is cleared before any click
        /// handling or navigation runs.
        /// </summary>
        private void sourceSignalTree_MouseDown(object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        /// <summary>
        /// Single-click on the source/signal tree. The four fixed headers navigate to their tables
        /// and return. The named input and output group headers, and any header whose name starts
        /// with "Inputs from " or "Outputs from ", only toggle expansion. Any other header is
        /// treated as a resource device, and its Name becomes the parameter of the
        /// RESOURCE_IO_ITEMS table.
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
                    if (!sourceSignalTree.ClickedOnPlusMinus(hn, e.Location))
                    {
                        switch (tn.Name)
                        {
                            case "SignalNode":
                                NavigateToTable(TableType.SIGNALS, null);
                                return;
                            case "SourcesNode":
                                NavigateToTable(TableType.SOURCES, null);
                                return;
                            case "InputDefsNode":
                                NavigateToTable(TableType.INPUT_DEFINITIONS, null);
                                return;
                            case "DestinationsNode":
                                NavigateToTable(TableType.DESTINATIONS, null);
                                return;
                            case "Named Inputs Node":
                            case "Named Outputs Node":
                                // These group headers toggle instead of navigating, so a single
                                // click opens or closes them without using the plus/minus glyph.
                                if (tn.IsExpanded)
                                {
                                    tn.Collapse();
                                }
                                else
                                {
                                    tn.Expand();
                                }
                                break;
                            default:
                                // Per-device groups are recognised by a name prefix, not an exact
                                // name. A header named "Inputs from X" toggles, while a header
                                // named just "X" opens the I/O item table for X.
                                if (tn.Name.StartsWith("Inputs from ") || tn.Name.StartsWith("Outputs from "))
                                {
                                    if (tn.IsExpanded)
                                    {
                                        tn.Collapse();
                                    }
                                    else
                                    {
                                        tn.Expand();
                                    }
                                }
                                else
                                {
                                    NavigateToTable(TableType.RESOURCE_IO_ITEMS, tn.Name);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Double-click on the source/signal tree. A leaf is replaced by its parent, and by its
        /// grandparent when one exists, and the resulting node's Name picks the table as in the
        /// single-click switch. Names that match none of the four fixed headers are opened as
        /// resource I/O items. A header navigates only when the click is off its glyph and the node
        /// is not hidden.
        /// </summary>
        private void sourceSignalTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = sourceSignalTree.GetNodeAt(e.Location);
            if (tn != null)
            {
                HeaderNode hn = sourceSignalTree.GetHeaderNode(tn);
                if (hn == null)
                {
                    // Climbs at most two levels. An item under "Inputs from X", which sits under
                    // "X", climbs to "X" and opens the I/O items for X. An item directly under a
                    // root header climbs to that header, and because the header has no parent it
                    // stays there.
                    tn = tn.Parent;
                    if (tn.Parent != null)
                    {
                        tn = tn.Parent;
                    }
                }
                // For leaves this condition is true at once, so navigation does not depend on
                // where on the node the click landed.
                if ((hn == null) || ((hn != null) && !sourceSignalTree.ClickedOnPlusMinus(hn, e.Location) && !sourceSignalTree.NodeIsHidden(hn.Node)))
                {
                    switch (tn.Name)
                    {
                        case "SignalNode":
                            NavigateToTable(TableType.SIGNALS, null);
                            break;
                        case "SourcesNode":
                            NavigateToTable(TableType.SOURCES, null);
                            break;
                        case "InputDefsNode":
                            NavigateToTable(TableType.INPUT_DEFINITIONS, null);
                            break;
                        case "DestinationsNode":
                            NavigateToTable(TableType.DESTINATIONS, null);
                            break;
                        default:
                            NavigateToTable(TableType.RESOURCE_IO_ITEMS, tn.Name);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Drawing is handed to DrawNodesForTrees, which the layout tree also uses, and is skipped
        /// entirely while paintTree is false.
        /// </summary>
        private void sourceSignalTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (paintTree)
            {
                DrawNodesForTrees(sourceSignalTree, e);
            }
        }

        /// <summary>
        /// Opens a monitor wall by name in the monitor wall tab. It points the wall control at the
        /// wall's layout and turns pan and full-screen off on both the control and its tool strip,
        /// so the buttons match the control. An unknown name leaves the view unchanged.
        /// </summary>
        private void ShowMonitorWall(string monitorWall)
        {
            MonitorWall mw = Tables.GetMonitorWall(monitorWall);
            if (mw != null)
            {
                // update the title text
                TitleText = "Monitor Wall - " + mw.Name;
                ShowTitlePanels();
                // select the table tab
                resourceTableTab.SelectedIndex = 16; // MONITOR_WALL_TAB;	

                currentMonitorWall = mw;
                monitorWallControl.LayoutSource = mw.Layout;
                monitorWallControl.PanLayout = false;
                monitorWallControl.FullScreenLayout = false;
                monitorWallToolStripControl.SetFullScreenButtonCheckState(false);
                monitorWallToolStripControl.SetPanLayoutButtonCheckState(false);

                // The size is recomputed after the layout and flags change, and Invalidate then
                // forces a repaint with the new layout.
                monitorWallControl.UpdateTotalControlSize();
                monitorWallControl.Invalidate();
                // clear the gridview's and page status
                ShowGridViewPageStatus();
            }
        }

        /// <summary>
        /// Opens an LCP panel layout in the RCP layout tab. The view is reset as in
        /// ShowMonitorWall, and any pending group reorder is also cleared. An unknown name changes
        /// nothing and adds no panel object.
        /// </summary>
        private void ShowLCPPanelsLayout(string layoutName)
        {
            LCPLayout panelLayout = Tables.GetLCPPanelLayout(layoutName);
            if (panelLayout != null)
            {
                TitleText = "LCP-Series Panel Layout - " + panelLayout.Name;
                ShowTitlePanels();
                resourceTableTab.SelectedIndex = RCP_LAYOUT_TAB;

                lcpPanelLayoutControl.SetCurrentLCPLayout(panelLayout);
                lcpPanelLayoutControl.LayoutSource = panelLayout.Layout;
                lcpPanelLayoutControl.PanLayout = false;
                lcpPanelLayoutControl.FullScreenLayout = false;
                lcpPanelLayoutControl.ReOrderGroupFlag = false;
                lcpPanelLayoutControl.ReOrderGroup = null;
                CPLayoutEditorToolStripControl.SetFullScreenButtonCheckState(false);
                CPLayoutEditorToolStripControl.SetPanLayoutButtonCheckState(false);

                lcpPanelLayoutControl.UpdateTotalControlSize();
                lcpPanelLayoutControl.Invalidate();
                ShowGridViewPageStatus();
                // Must run after SetCurrentLCPLayout above, because SetupLCPPanel reads the
                // current layout back from lcpPanelLayoutControl to number the new object.
                SetupLCPPanel(layoutName);
            }

        }

        /// <summary>
        /// Adds one camera-delegation panel object for the named LCP device to the current panel
        /// layout. Nothing is added if no device matches the name, or if the control already holds
        /// an object for that device, so a repeated call adds no duplicate. The new object's ID is
        /// one above the largest panel ID in the layout: a largest ID of 4 gives 5. Its position
        /// comes from a fixed 100,100 point divided by MACRO_EDITOR_TAB.
        /// </summary>
        private void SetupLCPPanel(string layoutname)
        {
            LCPDevice panelDevice = Tables.GetLCPInterfaceDevice(layoutname);
            // Read before the null check; the layout is used only to compute the next panel ID
            // below.
            LCPLayout panelLayout = lcpPanelLayoutControl.GetCurrentLCPLayout();
            if (panelDevice == null)
                return;

            LCPPanelObject tempObj;
            Point p;
            p = new Point();
            p.X = 100;
            p.Y = 100;
            // The lookup is by device, so calling this again for a device that is already placed
            // returns here.
            if (lcpPanelLayoutControl.GetLCPPanelObject(panelDevice) != null)
            {
                return;
            }
            tempObj = new LcpCameraDelegationPanel(CPLayoutWall, CPLayoutWall.GetCurrentLCPLayout(), panelDevice, panelLayout.GetLargestPanelID() + 1, p.X / MACRO_EDITOR_TAB, p.Y / MACRO_EDITOR_TAB);
            lcpPanelLayoutControl.LayoutSource.AddLayoutObject(tempObj);
        }

        /// <summary>
        /// Opens an LCP profile layout the same way ShowLCPPanelsLayout opens a panel layout, using
        /// the profile layout control. It then adds the profile's delegation object through
        /// SetupLCPProfile, which reads back the layout set on the control here.
        /// </summary>
        private void ShowLCPProfilesLayout(string layoutName)
        {
            LCPLayout profileLayout = Tables.GetLCPProfileLayout(layoutName);
            if (profileLayout != null)
            {
                TitleText = "LCP-Series Profiles Layout - " + profileLayout.Name;
                ShowTitlePanels();
                resourceTableTab.SelectedIndex = RCP_LAYOUT_TAB;

                lcpProfileLayoutControl.SetCurrentLCPLayout(profileLayout);
                lcpProfileLayoutControl.LayoutSource = profileLayout.Layout;
                lcpProfileLayoutControl.PanLayout = false;
                rcpLayoutControl.FullScreenLayout = false;
                lcpProfileLayoutControl.ReOrderGroupFlag = false;
                lcpProfileLayoutControl.ReOrderGroup = null;
                CPLayoutEditorToolStripControl.SetFullScreenButtonCheckState(false);
                CPLayoutEditorToolStripControl.SetPanLayoutButtonCheckState(false);

                lcpProfileLayoutControl.UpdateTotalControlSize();
                lcpProfileLayoutControl.Invalidate();
                ShowGridViewPageStatus();
                SetupLCPProfile(layoutName);

            }
        }

        /// <summary>
        /// Same pattern as SetupLCPPanel, applied to profiles. It looks up the profile by name and
        /// returns if the profile is missing or already has an object in the profile layout
        /// control. Otherwise it adds a new delegation object whose ID is the layout's largest
        /// panel ID plus one, at the same fixed position.
        /// </summary>
        private void SetupLCPProfile(string profileName)
        {
            LCPProfile profile = Tables.GetLCPProfile(profileName);
            LCPLayout profileLayout = lcpProfileLayoutControl.GetCurrentLCPLayout();
            if (profile == null)
                return;

            LCPProfileObject tempObj;
            Point p;
            p = new Point();
            p.X = 100;
            p.Y = 100;
            if (lcpProfileLayoutControl.GetLCPProfileObject(profile) != null)
            {
                return;
            }
            tempObj = new LcpCameraDelegationProfile(CPLayoutWall, CPLayoutWall.GetCurrentLCPLayout(), Tables.GetLCPProfile(profileName), profileLayout.GetLargestPanelID() + 1, p.X / MACRO_EDITOR_TAB, p.Y / MACRO_EDITOR_TAB);
            lcpProfileLayoutControl.LayoutSource.AddLayoutObject(tempObj);
        }

        /// <summary>
        /// Opens a remote control panel layout. Unlike the LCP variants it adds no objects to the
        /// layout; it only resets pan, full-screen and group-reorder state and repaints.
        /// </summary>
        private void ShowRCPLayout(string layoutName)
        {
            RCPLayout panelLayout = Tables.GetRCPLayout(layoutName);
            if (panelLayout != null)
            {
                TitleText = "Remote Control Panel Layout - " + panelLayout.Name;
                ShowTitlePanels();
                resourceTableTab.SelectedIndex = RCP_LAYOUT_TAB;

                rcpLayoutControl.SetCurrentRCPLayout(panelLayout);
                rcpLayoutControl.LayoutSource = panelLayout.Layout;


                rcpLayoutControl.PanLayout = false;
                rcpLayoutControl.FullScreenLayout = false;
                rcpLayoutControl.ReOrderGroupFlag = false;
                rcpLayoutControl.ReOrderGroup = null;
                CPLayoutEditorToolStripControl.SetFullScreenButtonCheckState(false);
                CPLayoutEditorToolStripControl.SetPanLayoutButtonCheckState(false);

                rcpLayoutControl.UpdateTotalControlSize();
                rcpLayoutControl.Invalidate();
                ShowGridViewPageStatus();
            }
        }

        /// <summary>
        /// Shows a tally map's own control inside the tally map tab. Each TallyMap supplies its own
        /// control, so any TallyMapControl already in the tab is removed before the new one is
        /// added. The shared tool strip's buttons are set from the new control's pan, full-screen,
        /// swap-axis and freeze state.
        /// </summary>
        private void ShowTallyMapLayout(string tallyMapName)
        {
            TallyMap tallyMap = Tables.GetTallyMap(tallyMapName);
            if (tallyMap != null)
            {
                //update the title text
                TitleText = "Tally Map Layout - " + tallyMap.Name;
                ShowTitlePanels();

                // Replaces the form's tallyMapControl field with this map's control, so later code
                // that goes through the field works on the map just opened.
                tallyMapControl = tallyMap.GetTallyMapControl();
                tallyMapControl.PanLayout = false;
                tallyMapControl.FullScreenLayout = false;

                // Pan and full-screen were just set to false, so those two buttons show unchecked,
                // while the axis buttons follow whatever state the map's control already had.
                GetTallyMapLayoutEditorControlStrip().SetPanLayoutButtonCheckState(tallyMapControl.PanLayout);
                GetTallyMapLayoutEditorControlStrip().SetFullScreenButtonCheckState(tallyMapControl.FullScreenLayout);
                GetTallyMapLayoutEditorControlStrip().UpdateSwapAxisButtonImage(tallyMapControl.FlipAxisLayout);
                GetTallyMapLayoutEditorControlStrip().UpdateFreezeAxisButtonImage(tallyMapControl.FreezeAxisFlag);

                tallyMapControl.UpdateTotalControlSize();
                // Select Tally Map Tab & display tally map control
                for (int i = 0; i < tallyMapGridTab.Controls.Count; i++)
                {
                    // Removing the control at i shifts the next control into slot i, so i is
                    // stepped back to test that slot again. With map controls at 0 and 1, for
                    // example, both are removed.
                    if (tallyMapGridTab.Controls[i] is TallyMapControl)
                    {
                        tallyMapGridTab.Controls.RemoveAt(i);
                        i--;
                    }
                }
                tallyMapGridTab.Controls.Add(tallyMapControl);

                // The strip is one form-level instance used for every map, so it is repointed here
                // at the control just added.
                GetTallyMapLayoutEditorControlStrip().SetParentMonitorWallControl(tallyMapControl);

                // display the other profile info
                tallyMapProfileControl.ShowProfileForTallyMap(tallyMap);
                // show the tab, any time the user clicks a tally map he is in tally map editing mode
                // so no toggle
                resourceTableTab.SelectedIndex = TALLY_MAP_LAYOUT_TAB;
                // clear the gridview's and page status
                ShowGridViewPageStatus();
            }
        }

        /// <summary>
        /// Returns the single tally map editor tool strip, which ShowTallyMapLayout uses for every
        /// button update.
        /// </summary>
        public TallyMapLayoutEditorControlStrip GetTallyMapLayoutEditorControlStrip()
        {
            return tallyMapLayoutEditorControlStrip;
        }

        /// <summary>
        /// Same drawing rule as the source/signal tree: it is handed to DrawNodesForTrees only
        /// while paintTree is true.
        /// </summary>
        private void layoutTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (paintTree)
            {
                DrawNodesForTrees(layoutTree, e);
            }
        }

        /// <summary>
        /// Runs before the click handlers, so the selection is cleared before any navigation.
        /// </summary>
        private void layoutTree_MouseDown(object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }


        // figure out the tree node's table type & parameters
        private void PlantLayoutGridviewID(TreeNode tn, out TableType tt, out string param)
        {
            // Both outputs start as NONE with an empty parameter. A null node, a non-header node
            // or an unmatched node keeps NONE, and the caller then skips navigation. Unmatched
            // headers, apart from the tally-map-input case, are expanded or collapsed instead, so
            // this lookup can change the tree.
            tt = TableType.NONE;
            param = "";
            if (tn != null)
            {
                HeaderNode hn = layoutTree.GetHeaderNode(tn);
                if (hn != null)
                {
                    // The LCP headers are matched by name before their parent is checked, and they
                    // pass their display Text as the parameter.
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
                    else if (tn.Parent != null)
                    {
                        // Under the tally header, the single-CR and multi-CR child headers select
                        // their area lists with their Text as the parameter. Any other child of
                        // the tally header keeps NONE and is not toggled.
                        if (tn.Parent.Name == "TallyNode")
                        {
                            if (tn.Name == "singleCRNode")
                            {
                                tt = TableType.SINGLE_CR_TALLY_AREA_LIST;
                                param = tn.Text;
                            }
                            else if (tn.Name == "multiCRNode")
                            {
                                tt = TableType.MULTI_CR_TALLY_AREA_LIST;
                                param = tn.Text;
                            }
                        }
                        else if ((tn.Parent.Name == "singleCRNode") || (tn.Parent.Name == "multiCRNode") || (tn.Parent.Name == "RCPGroupPropNode"))
                        {
                            // The parsed name is used only for the RCP group properties case; the
                            // two CR branches use the node's Text instead.
                            NodeName.NodeNameStruct tni = NodeName.Read(tn.Name);
                            if (tn.Parent.Name == "singleCRNode")
                            {
                                tt = TableType.LEGACY_TALLY_AREAS;
                                param = tn.Text;
                            }
                            else if (tn.Parent.Name == "multiCRNode")
                            {
                                tt = TableType.MULTI_TALLY_AREAS;
                                param = tn.Text;
                            }
                            else if ((tni.source == "RCPButtonGroupProperties"))
                            {
                                tt = TableType.RCP_MACROS;
                                // For RCP button group properties the parameter is the parsed
                                // destNodeName, not the display Text.
                                param = tni.destNodeName;
                            }
                        }
                        else if (tn.Parent.Name == "tallyMapsInputNode")
                        {
                            // A tally map input header selects its table only when the parsed
                            // source is "TallyMapInputs". Otherwise it keeps NONE and, unlike the
                            // generic case below, is not toggled.
                            NodeName.NodeNameStruct tni = NodeName.Read(tn.Name);
                            if (tni.source == "TallyMapInputs")
                            {
                                tt = TableType.TALLY_MAP_INPUTS;
                                param = tni.destNodeName;
                            }
                        }
                        else
                        {
                            // Any other child header is toggled open or closed instead of
                            // navigating.
                            if (tn.IsExpanded)
                            {
                                tn.Collapse();
                            }
                            else
                            {
                                tn.Expand();
                            }
                        }
                    }
                    else
                    {
                        // Root headers map by name to whole-table views with a null parameter,
                        // unlike the child cases, which pass Text or a parsed name.
                        if (tn.Name == "singleCRNode")
                        {
                            tt = TableType.LEGACY_TALLY_AREAS;
                            param = null;
                        }
                        else if (tn.Name == "multiCRNode")
                        {
                            tt = TableType.MULTI_TALLY_AREAS;
                            param = null;
                        }
                        else if (tn.Name == "MonitorWallNode")
                        {
                            tt = TableType.MONITOR_WALLS;
                            param = null;
                        }
                        else if (tn.Name == "LcpProfilesNode")
                        {
                            tt = TableType.LCP_PROFILE_SETUP;
                            param = null;
                        }
                        else if (tn.Name == "LcpPanelsNode")
                        {
                            tt = TableType.LCP_PANEL_LAYOUT;
                            param = null;
                        }
                        else if (tn.Name == "RCPNode")
                        {
                            tt = TableType.RCP_LAYOUTS;
                            param = null;
                        }
                        else if (tn.Name == "RCPGroupsNode")
                        {
                            tt = TableType.RCP_BUTTON_GROUPS;
                            param = null;
                        }
                        else if (tn.Name == "tallyMapsNode")
                        {
                            tt = TableType.TALLY_MAPS;
                            param = null;
                        }
                        else
                        {
                            // An unmatched root header toggles, as in the child case above.
                            if (tn.IsExpanded)
                            {
                                tn.Collapse();
                            }
                            else
                            {
                                tn.Expand();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A left click on a header, off its glyph, navigates to the table chosen by
        /// PlantLayoutGridviewID. A left click on a leaf opens an editor chosen by the leaf's
        /// parent header: monitor walls by raw Name, RCP layouts and tally maps when the parsed
        /// source is "Layout", and LCP profiles and panels when the source names their own header.
        /// A right click takes only the leaf path, for monitor walls, RCP layouts and tally maps;
        /// on an LCP leaf or a header it does nothing.
        /// </summary>
        private void layoutTree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode tn;
            HeaderNode hn;
            if (e.Button == MouseButtons.Left)
            {
                tn = layoutTree.GetNodeAt(e.Location);
                _currentSelectedTreeNode = tn;
                if (tn != null)
                {
                    hn = layoutTree.GetHeaderNode(tn);
                    if (hn != null)
                    {
                        if (!layoutTree.ClickedOnPlusMinus(hn, e.Location))
                        {
                            TableType tt;
                            string param;
                            PlantLayoutGridviewID(tn, out tt, out param);
                            // NONE covers both nodes that matched nothing and nodes that
                            // PlantLayoutGridviewID just toggled, so neither navigates.
                            if (tt != TableType.NONE)
                            {
                                NavigateToTable(tt, param);
                            }
                        }
                    }
                    else
                    {
                        if (tn.Parent != null)
                        {
                            if (tn.Parent.Name == "MonitorWallNode")
                            {
                                // Monitor wall leaves are looked up by their raw Name with no
                                // NodeName parsing, while the other leaf kinds below use the
                                // parsed destNodeName.
                                ShowMonitorWall(tn.Name);
                            }
                            else if (tn.Parent.Name == "RCPNode")
                            {
                                NodeName.NodeNameStruct strut = NodeName.Read(tn.Name);
                                if (strut.source == "Layout")
                                {
                                    ShowRCPLayout(strut.destNodeName);
                                }
                            }
                            else if (tn.Parent.Name == "LcpProfilesNode")
                            {
                                NodeName.NodeNameStruct strut = NodeName.Read(tn.Name);
                                if (strut.source == "LcpProfilesNode")
                                {
                                    ShowLCPProfilesLayout(strut.destNodeName);
                                }
                            }
                            else if (tn.Parent.Name == "LcpPanelsNode")
                            {
                                NodeName.NodeNameStruct strut = NodeName.Read(tn.Name);
                                if (strut.source == "LcpPanelsNode")
                                {
                                    ShowLCPPanelsLayout(strut.destNodeName);
                                }
                            }
                            else if (tn.Parent.Name == "tallyMapsNode")
                            {
                                NodeName.NodeNameStruct strut = NodeName.Read(tn.Name);
                                if (strut.source == "Layout")
                                {
                                    ShowTallyMapLayout(strut.destNodeName);
                                }
                            }
                        }
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // This path does not set _currentSelectedTreeNode, so the remembered selection
                // stays on the last left-clicked node.
                tn = layoutTree.GetNodeAt(e.Location);
                if (tn != null)
                {
                    hn = layoutTree.GetHeaderNode(tn);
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
                                NodeName.NodeNameStruct strut = NodeName.Read(tn.Name);
                                if (strut.source == "Layout")
                                {
                                    ShowRCPLayout(strut.destNodeName);
                                }
                            }
                            else if (tn.Parent.Name == "tallyMapsNode")
                            {
                                NodeName.NodeNameStruct strut = NodeName.Read(tn.Name);
                                if (strut.source == "Layout")
                                {
                                    ShowTallyMapLayout(strut.destNodeName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts on the parsed source of the node's Name, for leaves and for visible headers clicked
        /// off their glyph. Sources other than the three cases below do nothing.
        /// </summary>
        private void layoutTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tn = layoutTree.GetNodeAt(e.Location);
            if (tn != null)
            {
                HeaderNode hn = layoutTree.GetHeaderNode(tn);
                if ((hn == null) || ((hn != null) && !layoutTree.ClickedOnPlusMinus(hn, e.Location) && !layoutTree.NodeIsHidden(hn.Node)))
                {
                    NodeName.NodeNameStruct strut = NodeName.Read(tn.Name);
                    switch (strut.source)
                    {
                        case "RCPMacro":
                            // LCPMacros must follow the naming convention <sourceName> :: <RCP Go Next Action>
                            string packNameForFilter = strut.destNodeName;
                            // Only the text before the first "::" is kept as the filter, so
                            // "Pack1::Go" gives "Pack1". A name with no "::", or with "::" at
                            // index 0, is passed whole.
                            if (packNameForFilter.IndexOf("::") > 0)
                            {
                                packNameForFilter = packNameForFilter.Substring(0, packNameForFilter.IndexOf("::"));
                            }
                            NavigateToTable(TableType.RCP_MACROS, packNameForFilter);
                            break;
                        case "RCPButtonGroups":
                            NavigateToTable(TableType.RCP_BUTTON_GROUPS, strut.destNodeName);
                            break;
                        case "TallyMapInputs":
                            // Navigates by the owning map's Name rather than the input's own name,
                            // and does nothing if no input matches.
                            TallyMapInput tmi = Tables.GetTallyMapInput(strut.destNodeName);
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
        /// After rows leave the resource I/O grid, the named I/O tree is pruned to what remains in
        /// the grid's binding list, and the owning switcher or router entry is looked up from that
        /// list. If an entry is found and a deleted row was recorded, the deleted item is sent to
        /// UpdateTSIResourceItem through UpdateTSIConfiguration with its short and long names
        /// blanked. The recorded row is then cleared.
        /// </summary>
        private void resIOGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            TopologyObject resourceDevice = null;
            string sourceName = null;
            IOTreeNodeType iotreeType = IOTreeNodeType.INPUT;
            // The DataSource is cast to a BindingList of ResourceItemIO; a grid bound to any other
            // type throws InvalidCastException here.
            RemoveNamedIOTreeItemsNotInResourceIOTable((BindingList<ResourceItemIO>)resIOGridView.DataSource);
            // sourceName and iotreeType are passed by ref for the lookup to fill, but only the
            // returned device is used below.
            resourceDevice = Tables.GetSwitcherRouterEntry((BindingList<ResourceItemIO>)resIOGridView.DataSource, ref sourceName, ref iotreeType);
            if (resourceDevice != null)
            {
                UpdateResourceItemWrapper updateResourceItemWrapper;
                updateResourceItemWrapper = new UpdateResourceItemWrapper();
                updateResourceItemWrapper.item = (ResourceItemIO)resIOGridView.LastRowDeleted;
                if (updateResourceItemWrapper.item != null)
                {
                    updateResourceItemWrapper.resourceDevice = resourceDevice;
                    // The level comes from currentResourceDevice, the device whose table is being
                    // shown, not from the resourceDevice looked up above.
                    updateResourceItemWrapper.level = currentResourceDevice.Level;
                    updateResourceItemWrapper.ioType = updateResourceItemWrapper.item.IOType;
                    // The names are cleared on the deleted item itself before it is handed to the
                    // update.
                    updateResourceItemWrapper.item.ShortName = "";
                    updateResourceItemWrapper.item.LongName = "";
                    UpdateTSIConfiguration(false, new TSIUpdate(new UpdateTSIFunctionDelegate(UpdateTSIResourceItem), new object[] { updateResourceItemWrapper }));
                    Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("resIOGridView_RowsRemoved"), Utils.__LINE__(24095), Utils.ErrorLogMode.FILE);
                    // Cleared only after the update has been passed on. If no row was recorded,
                    // nothing is sent and nothing is cleared.
                    resIOGridView.ClearLastDeletedRow();
                }
            }
        }

        /// <summary>
        /// Starts a copy drag carrying every selected node in the tree, not only the dragged one. A
        /// node whose parsed destNodeName is null or empty starts no drag.
        /// </summary>
        private void sourceSignalTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            NodeName.NodeNameStruct strut;
            strut = NodeName.Read(((TreeNode)e.Item).Name);
            if ((strut.destNodeName != null) && (strut.destNodeName != ""))
            {
                DoDragDrop(sourceSignalTree.GetSelectedNodes(), DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// After a GPI output row is removed, the tree's output names are refreshed. If a deleted
        /// row was recorded, the removal is passed to the RCP layouts, every tally map's output
        /// axis and the TSI configuration before the record is cleared. For a CPanelLED, the first
        /// RCP button in any RCP layout whose LED output is that entry is unassigned, so at most
        /// one button is unassigned per removal.
        /// </summary>
        private void GPIOutGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            UpdateTreeListGPIOutputNames();
            if (GPIOutGridView.LastRowDeleted != null)
            {
                // Every recorded row is cast to StatusIndicatorOutputs for the tally map and TSI
                // removals below; the CPanelLED test only adds the RCP button step.
                StatusIndicatorOutputs deletedGpoOutputPort = ((StatusIndicatorOutputs)GPIOutGridView.LastRowDeleted);
                if (GPIOutGridView.LastRowDeleted is CPanelLED)
                {
                    CPanelLED topLevelCPanelLED = ((CPanelLED)GPIOutGridView.LastRowDeleted);
                    bool found = false;
                    for (int i = 0; i < Tables.RCPLayoutList.Count && !found; i++)
                    {
                        LayoutGrid layout = Tables.RCPLayoutList[i].Layout;
                        for (int j = 0; j < layout.GridObjects.Count && !found; j++)
                        {
                            if (layout.GridObjects[j] is _PanelObject)
                            {
                                _PanelObject pnlObj = (_PanelObject)layout.GridObjects[j];
                                // Only panel objects whose RCP panel is the LED's control panel
                                // are searched for the button.
                                if (pnlObj.GetRCPPanel() == topLevelCPanelLED.ControlPanel.ControlPanel)
                                {
                                    for (int k = 0; k < pnlObj.GetPanelButtons().Count; k++)
                                    {
                                        RCPButton rcpButton = (RCPButton)pnlObj.GetPanelButtons()[k];
                                        if (rcpButton.LEDOutputEntry == topLevelCPanelLED)
                                        {
                                            pnlObj.UnassignPanelButton(rcpButton);
                                            found = true;
                                            // break leaves the button loop, and found then ends
                                            // the two outer loops at their next test.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Every tally map, not only the one being shown, drops the output from its output
                // axis overlay.
                foreach (TallyMap tallyMap in Tables.tallyMapList)
                {
                    tallyMap.GetTallyMapControl().GetOutputAxisOverlay().RemoveItem(deletedGpoOutputPort);
                }
                RemoveTSIConfiguration(deletedGpoOutputPort);
                GPIOutGridView.ClearLastDeletedRow();
            }
        }

        /// <summary>
        /// Each Validating handler below runs the matching config-panel change logic when focus
        /// leaves the port field. None of them sets e.Cancel, so validation never holds focus in
        /// the field.
        /// </summary>
        private void portPrimaryCOM_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            portDeviceConfigPanel_PrimaryCOM_CellChangeLogic();
        }

        private void portSecondaryCOM_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            portDeviceConfigPanel_SecondaryCOM_CellChangeLogic();
        }

        private void portDeviceAddress_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            portDeviceConfigPanel_DeviceAddress_CellChangeLogic();
        }

        private void portIP1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            portDeviceConfigPanel_PrimaryIP_CellChangeLogic();
        }

        private void portIP2_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            portDeviceConfigPanel_SecondaryIP_CellChangeLogic();
        }

        /// <summary>
        /// A combo box cell is committed as soon as it becomes dirty, so the chosen value reaches
        /// the data source without waiting for the cell to lose focus. Other cell types commit in
        /// the usual way.
        /// </summary>
        private void resIOGridView_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
        {
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
            {
                resIOGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
    }
}
