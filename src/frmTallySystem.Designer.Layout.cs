using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem
    {
        /// <summary>
        /// Creates the main window layout and places every container in it. Called last by
        /// InitializeComponent, after the grids, menus and editor panels exist.
        ///
        /// The window is split in two (splitContainerConsole): on the left the area tabs
        /// (areaSelectionTab) with one navigation tree per tab, in the order of treeViewList; on
        /// the right mainSplitContainer, whose first panel holds the
        /// title panel, the table control panel and resourceTableTab. Its second panel is kept
        /// collapsed by the constructor. The code positions titlePanel, tableControlPanel and
        /// resourceTableTab itself (frmTallySystem_Resize, Show/HideTitlePanels), so they are
        /// placed here and not docked.
        ///
        /// resourceTableTab holds one page per table in the index order NavigateToTable selects
        /// (SIGNALPATH_TAB = 0 ... LCP_PROFILE_SETUP_AND_LAYOUT_TAB = 24); its headers are hidden
        /// in Form1_Load. The tree nodes created here are the fixed headers the code looks up by
        /// key (e.g. hardwareTree.Nodes["PortsNode"].Nodes["swrPorts"]); ClearSessionData and
        /// the session load register them as header nodes and fill in their children.
        /// </summary>
        private void InitializeMainLayout()
        {
            this.mainSplitContainer = new SplitContainer();
            this.splitContainerConsole = new SplitContainer();
            this.portsSplitContainer = new SplitContainer();
            this.areaSelectionTab = new CSharpCustomTabControl.GardadexStyleTabControl();
            this.hardwareTabPage = new TabPage();
            this.displaysTabPage = new TabPage();
            this.GPIsTabPage = new TabPage();
            this.sourceSignalsTabPage = new TabPage();
            this.layoutTabPage = new TabPage();
            this.expressionsTabPage = new TabPage();
            this.hardwareTree = new MultiselectTreeView();
            this.displaysTree = new MultiselectTreeView();
            this.GPIInputTree = new MultiselectTreeView();
            this.sourceSignalTree = new MultiselectTreeView();
            this.layoutTree = new MultiselectTreeView();
            this.expressionTree = new MultiselectTreeView();
            this.resourceTableTab = new TabControl();
            this.signalPathTab = new TabPage();
            this.portsTab = new TabPage();
            this.UMDTab = new TabPage();
            this.GPITab = new TabPage();
            this.tallyAreaTab = new TabPage();
            this.sourceTab = new TabPage();
            this.monitorWallTab = new TabPage();
            this.GPI4211Tab = new TabPage();
            this.deviceExprTab = new TabPage();
            this.globExprTab = new TabPage();
            this.blankTabPage = new TabPage();
            this.TSISystemsTab = new TabPage();
            this.destinationsTab = new TabPage();
            this.outputCtrlTab = new TabPage();
            this.resourceIOTab = new TabPage();
            this.macroEditorTab = new TabPage();
            this.monWallGridTab = new TabPage();
            this.inputDefinitionTab = new TabPage();
            this.tallyAreasListTab = new TabPage();
            this.GPIInputDefTab = new TabPage();
            this.CPLayoutGridTab = new TabPage();
            this.RCPButtonGroupsTab = new TabPage();
            this.tallyMapGridTab = new TabPage();
            this.tallyMapInputsTab = new TabPage();
            this.lcpPanelSetupTab = new TabPage();
            this.monitorWallToolStripControl = new LayoutEditorToolStripControl();
            this.monitorWallControl = new MonitorWallControl();
            this.CPLayoutEditorToolStripControl = new LayoutEditorToolStripControl();
            this.CPLayoutWall = new CPLayoutControl();
            this.tallyMapLayoutEditorControlStrip = new TallyMapLayoutEditorControlStrip();
            this.tallyMapWall = new TallyMapControl();
            this.tallyMapProfileControl = new TallyMapProfileControl();

            // Colours of the dark theme the grids, the tab control and the tree drawing use.
            Color windowBackColor = Color.FromArgb(33, 37, 41);
            Color headerNodeBackColor = Color.FromArgb(67, 74, 86);
            Color headerNodeForeColor = Color.FromArgb(160, 168, 180);

            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            this.splitContainerConsole.Panel1.SuspendLayout();
            this.splitContainerConsole.Panel2.SuspendLayout();
            this.splitContainerConsole.SuspendLayout();
            this.portsSplitContainer.Panel1.SuspendLayout();
            this.portsSplitContainer.Panel2.SuspendLayout();
            this.portsSplitContainer.SuspendLayout();
            this.areaSelectionTab.SuspendLayout();
            this.resourceTableTab.SuspendLayout();
            this.monWallGridTab.SuspendLayout();
            this.CPLayoutGridTab.SuspendLayout();
            this.tallyMapGridTab.SuspendLayout();
            this.portsTab.SuspendLayout();

            // ---- Navigation trees: fixed header nodes ----
            // hardwareTree: the first two top-level nodes are the headers; the five port nodes
            // must be the first children of PortsNode (ClearSessionData walks them by index).
            TreeNode portsNode = new TreeNode("Comm Port Setup", new TreeNode[] {
                NewTreeNode("swrPorts", "Switchers"),
                NewTreeNode("umdPorts", "Displays"),
                NewTreeNode("gpiPorts", "Parallel Interface Ports"),
                NewTreeNode("rtrPorts", "Routers"),
                NewTreeNode("lcpPorts", "LCP Ports")});
            portsNode.Name = "PortsNode";
            this.hardwareTree.Nodes.AddRange(new TreeNode[] {
                NewTreeNode("TSISystemsNode", "Tally System Interface Units"),
                portsNode});

            // displaysTree: UMDGridView hangs under Nodes[0].
            this.displaysTree.Nodes.AddRange(new TreeNode[] {
                NewTreeNode("UMDNode", "Display Units")});

            // GPIInputTree: parallelDevices is Nodes[0] with the eleven device nodes in the order
            // of ClearSessionData; Nodes[1] and Nodes[2] are the GPI input and output headers.
            TreeNode parallelDevicesNode = new TreeNode("Parallel Interface Devices", new TreeNode[] {
                NewTreeNode("device4211", "Model 4211"),
                NewTreeNode("device4212", "TXI-Series"),
                NewTreeNode("deviceRCP", "Remote Control Panels"),
                NewTreeNode("deviceLCP", "LCP-Series Panels"),
                NewTreeNode("deviceVGPI", "Virtual GPI Receivers"),
                NewTreeNode("deviceEmberPlus", "EmberPlus-Series"),
                NewTreeNode("deviceLDK", "GrassValleyLDK-Series"),
                NewTreeNode("deviceModbusRtu", "Modbus RTU"),
                NewTreeNode("deviceModbusAscii", "Modbus ASCII"),
                NewTreeNode("device2110", "SMPTE 2110"),
                NewTreeNode("deviceFuture", "Future Devices")});
            parallelDevicesNode.Name = "parallelDevices";
            this.GPIInputTree.Nodes.AddRange(new TreeNode[] {
                parallelDevicesNode,
                NewTreeNode("GPIInNode", "GPI and RCP Inputs"),
                NewTreeNode("GPIOutNode", "GPI and RCP LED Outputs")});

            // sourceSignalTree: SourcesNode must be Nodes[1]; every node up to DestinationsNode
            // is a header, the resource input/output nodes are inserted after it.
            this.sourceSignalTree.Nodes.AddRange(new TreeNode[] {
                NewTreeNode("SignalNode", "Signal Paths"),
                NewTreeNode("SourcesNode", "Sources"),
                NewTreeNode("InputDefsNode", "Input Definitions"),
                NewTreeNode("DestinationsNode", "Destinations")});

            // layoutTree
            TreeNode tallyNode = new TreeNode("Tally Areas", new TreeNode[] {
                NewTreeNode("singleCRNode", "Single Control Room"),
                NewTreeNode("multiCRNode", "Multiple Control Rooms")});
            tallyNode.Name = "TallyNode";
            this.layoutTree.Nodes.AddRange(new TreeNode[] {
                tallyNode,
                NewTreeNode("MonitorWallNode", "Monitor Walls"),
                NewTreeNode("RCPNode", "Remote Control Panel Layouts"),
                NewTreeNode("RCPGroupsNode", "RCP Button Groups"),
                NewTreeNode("RCPGroupPropNode", "RCP Macro Definitions"),
                NewTreeNode("tallyMapsNode", "Tally Maps"),
                NewTreeNode("tallyMapsInputNode", "Tally Map Inputs"),
                NewTreeNode("LcpPanelsNode", "LCP-Series Panel Layouts"),
                NewTreeNode("LcpProfilesNode", "LCP-Series Profiles")});

            // expressionTree: five fixed headers; globalControlNode must be the last of them,
            // the subroutine table nodes are inserted after it.
            this.expressionTree.Nodes.AddRange(new TreeNode[] {
                NewTreeNode("umdControlNode", "UMD Control Expressions"),
                NewTreeNode("gpiControlNode", "GPI Control Expressions"),
                NewTreeNode("LEDControlNode", "RCP LED Control Expressions"),
                NewTreeNode("outputControlNode", "Crosspoint Control Expressions"),
                NewTreeNode("globalControlNode", "Subroutines")});

            // Top-level nodes are drawn as bars in their own colours (DrawNodesForTrees: the
            // ForeColor is the bar outline, and the text colour until the node is registered as a
            // header node).
            foreach (MultiselectTreeView tree in new MultiselectTreeView[] { this.hardwareTree, this.displaysTree, this.GPIInputTree, this.sourceSignalTree, this.layoutTree, this.expressionTree })
            {
                foreach (TreeNode node in tree.Nodes)
                {
                    node.BackColor = headerNodeBackColor;
                    node.ForeColor = headerNodeForeColor;
                }
            }

            // ---- Navigation trees: look and events ----
            // hardwareTree
            InitNavigationTree(this.hardwareTree, "hardwareTree", windowBackColor);
            this.hardwareTree.AfterSelect += new TreeViewEventHandler(this.hardwareTree_AfterSelect);
            this.hardwareTree.DragEnter += new DragEventHandler(this.hardwareTree_DragEnter);
            this.hardwareTree.DrawNode += new DrawTreeNodeEventHandler(this.hardwareTree_DrawNode);
            this.hardwareTree.ItemDrag += new ItemDragEventHandler(this.resourceList_ItemDrag);
            this.hardwareTree.MouseClick += new MouseEventHandler(this.hardwareTree_MouseClick);
            this.hardwareTree.MouseDoubleClick += new MouseEventHandler(this.hardwareTree_MouseDoubleClick);
            this.hardwareTree.MouseDown += new MouseEventHandler(this.hardwareTree_MouseDown);
            // displaysTree
            InitNavigationTree(this.displaysTree, "displaysTree", windowBackColor);
            this.displaysTree.DragEnter += new DragEventHandler(this.displaysTree_DragEnter);
            this.displaysTree.DrawNode += new DrawTreeNodeEventHandler(this.displaysTree_DrawNode);
            this.displaysTree.ItemDrag += new ItemDragEventHandler(this.displaysTree_ItemDrag);
            this.displaysTree.MouseClick += new MouseEventHandler(this.displaysTree_MouseClick);
            this.displaysTree.MouseDoubleClick += new MouseEventHandler(this.displaysTree_MouseDoubleClick);
            this.displaysTree.MouseDown += new MouseEventHandler(this.displaysTree_MouseDown);
            // GPIInputTree
            InitNavigationTree(this.GPIInputTree, "GPIInputTree", windowBackColor);
            this.GPIInputTree.DragEnter += new DragEventHandler(this.GPIInputTree_DragEnter);
            this.GPIInputTree.DrawNode += new DrawTreeNodeEventHandler(this.GPIInputTree_DrawNode);
            this.GPIInputTree.ItemDrag += new ItemDragEventHandler(this.GPIInputTree_ItemDrag);
            this.GPIInputTree.MouseClick += new MouseEventHandler(this.GPIInputTree_MouseClick);
            this.GPIInputTree.MouseDoubleClick += new MouseEventHandler(this.GPIInputTree_MouseDoubleClick);
            this.GPIInputTree.MouseDown += new MouseEventHandler(this.GPIInputTree_MouseDown);
            // sourceSignalTree
            InitNavigationTree(this.sourceSignalTree, "sourceSignalTree", windowBackColor);
            this.sourceSignalTree.DragEnter += new DragEventHandler(this.sourceSignalTree_DragEnter);
            this.sourceSignalTree.DrawNode += new DrawTreeNodeEventHandler(this.sourceSignalTree_DrawNode);
            this.sourceSignalTree.ItemDrag += new ItemDragEventHandler(this.sourceSignalTree_ItemDrag);
            this.sourceSignalTree.MouseClick += new MouseEventHandler(this.sourceSignalTree_MouseClick);
            this.sourceSignalTree.MouseDoubleClick += new MouseEventHandler(this.sourceSignalTree_MouseDoubleClick);
            this.sourceSignalTree.MouseDown += new MouseEventHandler(this.sourceSignalTree_MouseDown);
            // layoutTree
            InitNavigationTree(this.layoutTree, "layoutTree", windowBackColor);
            this.layoutTree.DragEnter += new DragEventHandler(this.layoutTree_DragEnter);
            this.layoutTree.DrawNode += new DrawTreeNodeEventHandler(this.layoutTree_DrawNode);
            this.layoutTree.ItemDrag += new ItemDragEventHandler(this.layoutTree_ItemDrag);
            this.layoutTree.MouseClick += new MouseEventHandler(this.layoutTree_MouseClick);
            this.layoutTree.MouseDoubleClick += new MouseEventHandler(this.layoutTree_MouseDoubleClick);
            this.layoutTree.MouseDown += new MouseEventHandler(this.layoutTree_MouseDown);
            this.layoutTree.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.layoutTree_NodeMouseClick);
            this.layoutTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.layoutTree_NodeMouseDoubleClick);
            // expressionTree
            InitNavigationTree(this.expressionTree, "expressionTree", windowBackColor);
            this.expressionTree.DragEnter += new DragEventHandler(this.expressionTree_DragEnter);
            this.expressionTree.DrawNode += new DrawTreeNodeEventHandler(this.expressionTree_DrawNode);
            this.expressionTree.ItemDrag += new ItemDragEventHandler(this.expressionTree_ItemDrag);
            this.expressionTree.MouseClick += new MouseEventHandler(this.expressionTree_MouseClick);
            this.expressionTree.MouseDoubleClick += new MouseEventHandler(this.expressionTree_MouseDoubleClick);
            this.expressionTree.MouseDown += new MouseEventHandler(this.expressionTree_MouseDown);
            this.expressionTree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.expressionTree_NodeMouseDoubleClick);

            // ---- areaSelectionTab: one page per tree, in the order of treeViewList (the key
            // navigation indexes treeViewList by tab index) and of the custom interface tabs ----
            InitTabPage(this.hardwareTabPage, "hardwareTabPage", "Hardware", this.hardwareTree, windowBackColor);
            InitTabPage(this.displaysTabPage, "displaysTabPage", "UMDs", this.displaysTree, windowBackColor);
            InitTabPage(this.GPIsTabPage, "GPIsTabPage", "GPIs", this.GPIInputTree, windowBackColor);
            InitTabPage(this.sourceSignalsTabPage, "sourceSignalsTabPage", "I/O and Signals", this.sourceSignalTree, windowBackColor);
            InitTabPage(this.layoutTabPage, "layoutTabPage", "Plant Layout", this.layoutTree, windowBackColor);
            InitTabPage(this.expressionsTabPage, "expressionsTabPage", "Tally Logic", this.expressionTree, windowBackColor);
            this.areaSelectionTab.Controls.Add(this.hardwareTabPage);
            this.areaSelectionTab.Controls.Add(this.displaysTabPage);
            this.areaSelectionTab.Controls.Add(this.GPIsTabPage);
            this.areaSelectionTab.Controls.Add(this.sourceSignalsTabPage);
            this.areaSelectionTab.Controls.Add(this.layoutTabPage);
            this.areaSelectionTab.Controls.Add(this.expressionsTabPage);
            this.areaSelectionTab.Dock = DockStyle.Fill;
            this.areaSelectionTab.ItemSize = new Size(104, 18);
            this.areaSelectionTab.Multiline = true;
            this.areaSelectionTab.SizeMode = TabSizeMode.Fixed;
            this.areaSelectionTab.ForeColor = Color.Gainsboro;
            this.areaSelectionTab.Name = "areaSelectionTab";
            this.areaSelectionTab.SelectedIndex = 0;
            this.areaSelectionTab.Size = new Size(310, 754);
            this.areaSelectionTab.TabIndex = 0;
            this.areaSelectionTab.KeyDown += new KeyEventHandler(this.areaSelectionTab_KeyDown);
            this.areaSelectionTab.SelectedIndexChanged += new EventHandler(this.areaSelectionTab_SelectedIndexChanged);

            // ---- resourceTableTab: the pages in the index order NavigateToTable selects. The
            // tab headers are hidden in Form1_Load (ItemSize 0 x 1), so the captions only name
            // the pages. ----
            InitTabPage(this.signalPathTab, "signalPathTab", "Signal Paths", this.signalGridView, windowBackColor);               // 0 SIGNALPATH_TAB
            InitTabPage(this.portsTab, "portsTab", "Comm Port Setup", this.portsSplitContainer, windowBackColor);                 // 1 PORTS_TAB
            InitTabPage(this.UMDTab, "UMDTab", "Display Devices", this.UMDGridView, windowBackColor);                             // 2 UMD_TAB
            InitTabPage(this.GPITab, "GPITab", "GPI/RCP Outputs", this.GPIOutGridView, windowBackColor);                          // 3 GPI_OUT_TAB
            InitTabPage(this.tallyAreaTab, "tallyAreaTab", "Tally Area", this.tallyAreaGridView, windowBackColor);                // 4 TALLY_TAB
            InitTabPage(this.sourceTab, "sourceTab", "Sources", this.sourceGridView, windowBackColor);                            // 5 SOURCES_TAB
            InitTabPage(this.monitorWallTab, "monitorWallTab", "Layout Information", this.monitorWallGridView, windowBackColor);  // 6 MONITOR_TAB
            InitTabPage(this.GPI4211Tab, "GPI4211Tab", "Parallel Interface Devices", this.ParallelDeviceGridView, windowBackColor); // 7 GPI4211_TAB
            InitTabPage(this.deviceExprTab, "deviceExprTab", "Control Expressions", this.deviceExpGridView, windowBackColor);     // 8 UMDGPI_EXPR_TAB
            InitTabPage(this.globExprTab, "globExprTab", "Subroutines", this.globExpGridView, windowBackColor);                   // 9 GLOB_EXPR_TAB
            InitTabPage(this.blankTabPage, "blankTabPage", "", null, windowBackColor);                                           // 10 BLANK_TAB
            InitTabPage(this.TSISystemsTab, "TSISystemsTab", "Tally System Interface Units", this.TSIGridView, windowBackColor);  // 11 TSI_SYSTEMS_TAB
            InitTabPage(this.destinationsTab, "destinationsTab", "Destinations", this.destGridView, windowBackColor);             // 12 DESTINATIONS_TAB
            InitTabPage(this.outputCtrlTab, "outputCtrlTab", "Crosspoint Control Expressions", this.outCtrlGridView, windowBackColor); // 13 OUTPUT_CTRL_TAB
            InitTabPage(this.resourceIOTab, "resourceIOTab", "Router/Switcher IO Names", this.resIOGridView, windowBackColor);    // 14 RESOURCEIO_TAB
            InitTabPage(this.macroEditorTab, "macroEditorTab", "RCP Macro Definitions", this.macroEditorGridView, windowBackColor); // 15 MACRO_EDITOR_TAB
            InitTabPage(this.monWallGridTab, "monWallGridTab", "Monitor Wall Layout", null, windowBackColor);                    // 16 MONITOR_WALL_LAYOUT_TAB
            InitTabPage(this.inputDefinitionTab, "inputDefinitionTab", "Input Definitions", this.inputDefnGridView, windowBackColor); // 17 INPUT_DEFINITION_TAB
            InitTabPage(this.tallyAreasListTab, "tallyAreasListTab", "Tally Areas", this.tallyAreasListGridView, windowBackColor); // 18 TALLY_AREAS_TAB
            InitTabPage(this.GPIInputDefTab, "GPIInputDefTab", "GPI Input Definitions", this.GPIInputDefinitionGridView, windowBackColor); // 19 GPI_INPUT_DEFINITION_TAB
            InitTabPage(this.CPLayoutGridTab, "CPLayoutGridTab", "Control Panel Layout", null, windowBackColor);                 // 20 RCP_LAYOUT_TAB
            InitTabPage(this.RCPButtonGroupsTab, "RCPButtonGroupsTab", "RCP Button Groups", this.RCPButtonGroupsGridView, windowBackColor); // 21 RCP_BUTTON_GROUPS_TAB
            InitTabPage(this.tallyMapGridTab, "tallyMapGridTab", "Tally Map Layout", null, windowBackColor);                     // 22 TALLY_MAP_LAYOUT_TAB
            InitTabPage(this.tallyMapInputsTab, "tallyMapInputsTab", "Tally Map Inputs", this.tallyMapInputsGridView, windowBackColor); // 23 TALLY_MAP_INPUTS_TAB
            InitTabPage(this.lcpPanelSetupTab, "lcpPanelSetupTab", "LCP Profiles Setup", this.lcpProfileSetupGridView, windowBackColor); // 24 LCP_PROFILE_SETUP_AND_LAYOUT_TAB
            this.resourceTableTab.Controls.Add(this.signalPathTab);
            this.resourceTableTab.Controls.Add(this.portsTab);
            this.resourceTableTab.Controls.Add(this.UMDTab);
            this.resourceTableTab.Controls.Add(this.GPITab);
            this.resourceTableTab.Controls.Add(this.tallyAreaTab);
            this.resourceTableTab.Controls.Add(this.sourceTab);
            this.resourceTableTab.Controls.Add(this.monitorWallTab);
            this.resourceTableTab.Controls.Add(this.GPI4211Tab);
            this.resourceTableTab.Controls.Add(this.deviceExprTab);
            this.resourceTableTab.Controls.Add(this.globExprTab);
            this.resourceTableTab.Controls.Add(this.blankTabPage);
            this.resourceTableTab.Controls.Add(this.TSISystemsTab);
            this.resourceTableTab.Controls.Add(this.destinationsTab);
            this.resourceTableTab.Controls.Add(this.outputCtrlTab);
            this.resourceTableTab.Controls.Add(this.resourceIOTab);
            this.resourceTableTab.Controls.Add(this.macroEditorTab);
            this.resourceTableTab.Controls.Add(this.monWallGridTab);
            this.resourceTableTab.Controls.Add(this.inputDefinitionTab);
            this.resourceTableTab.Controls.Add(this.tallyAreasListTab);
            this.resourceTableTab.Controls.Add(this.GPIInputDefTab);
            this.resourceTableTab.Controls.Add(this.CPLayoutGridTab);
            this.resourceTableTab.Controls.Add(this.RCPButtonGroupsTab);
            this.resourceTableTab.Controls.Add(this.tallyMapGridTab);
            this.resourceTableTab.Controls.Add(this.tallyMapInputsTab);
            this.resourceTableTab.Controls.Add(this.lcpPanelSetupTab);
            this.resourceTableTab.Location = new Point(0, 74);
            this.resourceTableTab.Name = "resourceTableTab";
            this.resourceTableTab.Padding = new Point(0, 0);
            this.resourceTableTab.SelectedIndex = BLANK_TAB;
            this.resourceTableTab.Size = new Size(956, 680);
            this.resourceTableTab.TabIndex = 2;
            this.resourceTableTab.SelectedIndexChanged += new EventHandler(this.resourceTreeTab_SelectedIndexChanged);

            // ---- Ports page: the port grid on top, the port / MVP configuration panels below.
            // NavigateToTable opens the lower panel for the port tables. ----
            this.portsSplitContainer.Dock = DockStyle.Fill;
            this.portsSplitContainer.FixedPanel = FixedPanel.Panel2;
            this.portsSplitContainer.Location = new Point(0, 0);
            this.portsSplitContainer.Name = "portsSplitContainer";
            this.portsSplitContainer.Orientation = Orientation.Horizontal;
            this.portsSplitContainer.BackColor = windowBackColor;
            this.portsSplitContainer.Size = new Size(948, 643);
            this.portsSplitContainer.SplitterDistance = 400;
            this.portsSplitContainer.TabIndex = 0;
            this.portDeviceGridView.Dock = DockStyle.Fill;
            this.portsSplitContainer.Panel1.Controls.Add(this.portDeviceGridView);
            this.portsSplitContainer.Panel2.AutoScroll = true;
            this.portsSplitContainer.Panel2.Controls.Add(this.MVPConfigurationPanel);
            this.portsSplitContainer.Panel2.Controls.Add(this.portConfigurationPanel);

            // ---- Layout editor pages: a tool strip on top and the canvas filling the rest of the
            // page (frmTallySystem_Resize sets the same height: page height - canvas Top). ----
            // Monitor wall layout (page 16)
            this.monitorWallToolStripControl.Dock = DockStyle.Top;
            this.monitorWallToolStripControl.Location = new Point(0, 0);
            this.monitorWallToolStripControl.Name = "monitorWallToolStripControl";
            this.monitorWallToolStripControl.Size = new Size(948, 40);
            this.monitorWallToolStripControl.TabIndex = 0;
            this.monitorWallControl.AllowDrop = true;
            this.monitorWallControl.Dock = DockStyle.Fill;
            this.monitorWallControl.BackColor = Color.Black;
            this.monitorWallControl.Location = new Point(0, 40);
            this.monitorWallControl.Name = "monitorWallControl";
            this.monitorWallControl.Size = new Size(948, 603);
            this.monitorWallControl.TabIndex = 1;
            this.monitorWallControl.DragDrop += new DragEventHandler(this.monitorWallControl_DragDrop);
            this.monitorWallControl.DragEnter += new DragEventHandler(this.monitorWallControl_DragEnter);
            this.monitorWallControl.DragLeave += new EventHandler(this.monitorWallControl_DragLeave);
            this.monitorWallControl.DragOver += new DragEventHandler(this.monitorWallControl_DragOver);
            this.monitorWallControl.MouseClick += new MouseEventHandler(this.monitorWallControl_MouseClick);
            this.monitorWallControl.MouseDoubleClick += new MouseEventHandler(this.monitorWallControl_MouseDoubleClick);
            this.monWallGridTab.Controls.Add(this.monitorWallControl);
            this.monWallGridTab.Controls.Add(this.monitorWallToolStripControl);

            // RCP / LCP panel layout (page 20); rcpLayoutControl, lcpPanelLayoutControl and
            // lcpProfileLayoutControl all point at CPLayoutWall (Form1_Load).
            this.CPLayoutEditorToolStripControl.Dock = DockStyle.Top;
            this.CPLayoutEditorToolStripControl.Location = new Point(0, 0);
            this.CPLayoutEditorToolStripControl.Name = "CPLayoutEditorToolStripControl";
            this.CPLayoutEditorToolStripControl.Size = new Size(948, 40);
            this.CPLayoutEditorToolStripControl.TabIndex = 0;
            this.CPLayoutWall.AllowDrop = true;
            this.CPLayoutWall.Dock = DockStyle.Fill;
            this.CPLayoutWall.BackColor = Color.Black;
            this.CPLayoutWall.Location = new Point(0, 40);
            this.CPLayoutWall.Name = "CPLayoutWall";
            this.CPLayoutWall.Size = new Size(948, 603);
            this.CPLayoutWall.TabIndex = 1;
            this.CPLayoutWall.DragDrop += new DragEventHandler(this.RCPLayoutWall_DragDrop);
            this.CPLayoutWall.DragEnter += new DragEventHandler(this.RCPLayoutWall_DragEnter);
            this.CPLayoutWall.DragLeave += new EventHandler(this.RCPLayoutWall_DragLeave);
            this.CPLayoutWall.DragOver += new DragEventHandler(this.RCPLayoutWall_DragOver);
            this.CPLayoutWall.MouseClick += new MouseEventHandler(this.RCPLayoutWall_MouseClick);
            this.CPLayoutWall.MouseDoubleClick += new MouseEventHandler(this.RCPLayoutWall_MouseDoubleClick);
            this.CPLayoutWall.MouseDown += new MouseEventHandler(this.RCPLayoutWall_MouseDown);
            this.CPLayoutWall.MouseMove += new MouseEventHandler(this.RCPLayoutWall_MouseMove);
            this.CPLayoutWall.MouseUp += new MouseEventHandler(this.RCPLayoutWall_MouseUp);
            this.CPLayoutWall.Paint += new PaintEventHandler(this.RCPLayoutWall_Paint);
            this.CPLayoutGridTab.Controls.Add(this.CPLayoutWall);
            this.CPLayoutGridTab.Controls.Add(this.CPLayoutEditorToolStripControl);

            // Tally map layout (page 22). ShowTallyMapLayout swaps tallyMapWall for the control of
            // the tally map shown; the map profile is shown in its own dialog from the strip, so
            // the profile panel starts hidden on the right of the page.
            this.tallyMapLayoutEditorControlStrip.Dock = DockStyle.Top;
            this.tallyMapLayoutEditorControlStrip.Location = new Point(0, 0);
            this.tallyMapLayoutEditorControlStrip.Name = "tallyMapLayoutEditorControlStrip";
            this.tallyMapLayoutEditorControlStrip.Size = new Size(948, 40);
            this.tallyMapLayoutEditorControlStrip.TabIndex = 0;
            this.tallyMapWall.AllowDrop = true;
            this.tallyMapWall.Dock = DockStyle.Fill;
            this.tallyMapWall.AutoScroll = true;
            this.tallyMapWall.BackColor = Color.Black;
            this.tallyMapWall.Location = new Point(0, 40);
            this.tallyMapWall.Name = "tallyMapWall";
            this.tallyMapWall.Size = new Size(948, 603);
            this.tallyMapWall.TabIndex = 1;
            this.tallyMapWall.Text = "Tally Map Layout";
            this.tallyMapProfileControl.Dock = DockStyle.Right;
            this.tallyMapProfileControl.Location = new Point(588, 40);
            this.tallyMapProfileControl.Name = "tallyMapProfileControl";
            this.tallyMapProfileControl.Size = new Size(360, 603);
            this.tallyMapProfileControl.TabIndex = 2;
            this.tallyMapProfileControl.Visible = false;
            this.tallyMapGridTab.Controls.Add(this.tallyMapWall);
            this.tallyMapGridTab.Controls.Add(this.tallyMapProfileControl);
            this.tallyMapGridTab.Controls.Add(this.tallyMapLayoutEditorControlStrip);

            // ---- Right-hand side: title bar, table control bar and the table pages in the
            // first panel of mainSplitContainer (the constructor collapses its second panel).
            // The three are stacked and sized by the code (frmTallySystem_Resize,
            // Show/HideTitlePanels: Panel2.Width - BLANK_TAB wide, the tab below
            // tableControlPanel), so they are only given their start bounds here. ----
            this.mainSplitContainer.BackColor = windowBackColor;
            this.mainSplitContainer.Dock = DockStyle.Fill;
            this.mainSplitContainer.FixedPanel = FixedPanel.Panel1;
            this.mainSplitContainer.Location = new Point(0, 0);
            this.mainSplitContainer.Name = "mainSplitContainer";
            this.mainSplitContainer.Orientation = Orientation.Horizontal;
            this.mainSplitContainer.Size = new Size(966, 754);
            this.mainSplitContainer.SplitterDistance = 600;
            this.mainSplitContainer.Panel2Collapsed = true;
            this.mainSplitContainer.TabIndex = 0;
            this.mainSplitContainer.Panel1.Controls.Add(this.resourceTableTab);
            this.mainSplitContainer.Panel1.Controls.Add(this.tableControlPanel);
            this.mainSplitContainer.Panel1.Controls.Add(this.titlePanel);
            this.titlePanel.Location = new Point(0, 0);
            this.titlePanel.Size = new Size(956, 40);
            this.tableControlPanel.Location = new Point(0, 40);
            this.tableControlPanel.Size = new Size(956, 34);

            // ---- Left-hand side: the area tabs with the trees ----
            this.splitContainerConsole.BackColor = windowBackColor;
            this.splitContainerConsole.Dock = DockStyle.Fill;
            this.splitContainerConsole.FixedPanel = FixedPanel.Panel1;
            this.splitContainerConsole.Location = new Point(0, 24);
            this.splitContainerConsole.Name = "splitContainerConsole";
            this.splitContainerConsole.Size = new Size(1280, 754);
            this.splitContainerConsole.SplitterDistance = 310;
            this.splitContainerConsole.SplitterWidth = 4;
            this.splitContainerConsole.TabIndex = 1;
            this.splitContainerConsole.Panel1.Controls.Add(this.areaSelectionTab);
            this.splitContainerConsole.Panel1MinSize = 150;
            this.splitContainerConsole.Panel2.Controls.Add(this.mainSplitContainer);

            // ---- The form ----
            // Scaled by screen DPI, so the 1280 x 800 layout keeps its size whatever the default
            // font measures on the system.
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = windowBackColor;
            this.ClientSize = new Size(1280, 800);
            this.Controls.Add(this.splitContainerConsole);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.mainMenu);
            this.ForeColor = Color.White;
            this.KeyPreview = true;
            this.MinimumSize = new Size(800, 500);
            this.Name = "frmTallySystem";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Tally System Console 3.8";
            this.Activated += new EventHandler(this.frmTallySystem_Activated);
            this.Click += new EventHandler(this.MainFormClicked_Event);
            this.FormClosing += new FormClosingEventHandler(this.frmTallySystem_FormClosing);
            this.KeyDown += new KeyEventHandler(this.frmTallySystem_KeyDown);
            this.Leave += new EventHandler(this.MainFormLeave_Event);
            this.Load += new EventHandler(this.Form1_Load);
            this.LocationChanged += new EventHandler(this.MainFormLocationChanged_Event);
            this.MouseClick += new MouseEventHandler(this.MainFormMouseClick_Event);
            this.MouseDown += new MouseEventHandler(this.MainFormMouseDown_Event);
            this.MouseHover += new EventHandler(this.MainFormMouseHover_Event);
            this.Resize += new EventHandler(this.frmTallySystem_Resize);
            this.Shown += new EventHandler(this.frmTallySystemForm_Shown_Event);
            this.SizeChanged += new EventHandler(this.frmTallySystem_SizeChanged_Event);
            // The splitter handlers resize the table area, so they are wired once the layout
            // above is in place.
            this.mainSplitContainer.SplitterMoved += new SplitterEventHandler(this.mainSplitContainer_SplitterMoved);
            this.splitContainerConsole.SplitterMoved += new SplitterEventHandler(this.splitContainerConsole_SplitterMoved);

            this.portsTab.ResumeLayout(false);
            this.tallyMapGridTab.ResumeLayout(false);
            this.CPLayoutGridTab.ResumeLayout(false);
            this.monWallGridTab.ResumeLayout(false);
            this.resourceTableTab.ResumeLayout(false);
            this.areaSelectionTab.ResumeLayout(false);
            this.portsSplitContainer.Panel1.ResumeLayout(false);
            this.portsSplitContainer.Panel2.ResumeLayout(false);
            this.portsSplitContainer.ResumeLayout(false);
            this.splitContainerConsole.Panel1.ResumeLayout(false);
            this.splitContainerConsole.Panel2.ResumeLayout(false);
            this.splitContainerConsole.ResumeLayout(false);
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.ResumeLayout(false);
        }

        /// <summary>
        /// A tree node with the key (Name) the code looks it up by and its caption.
        /// </summary>
        private static TreeNode NewTreeNode(string name, string text)
        {
            TreeNode node = new TreeNode(text);
            node.Name = name;
            return node;
        }

        /// <summary>
        /// Look shared by the six navigation trees. DrawNodesForTrees paints every node itself
        /// (header bars of ItemHeight - 4, 11 pt top-level and 9 pt child text), and the trees
        /// are drag sources and take DragEnter.
        /// </summary>
        private static void InitNavigationTree(MultiselectTreeView tree, string name, Color backColor)
        {
            tree.AllowDrop = true;
            tree.BackColor = backColor;
            tree.BorderStyle = BorderStyle.None;
            tree.Dock = DockStyle.Fill;
            tree.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            tree.ForeColor = Color.White;
            tree.FullRowSelect = true;
            tree.HideSelection = false;
            tree.ItemHeight = 26;
            tree.Location = new Point(0, 0);
            tree.Name = name;
            tree.ShowLines = false;
            tree.ShowPlusMinus = false;
            tree.ShowRootLines = false;
            tree.TabIndex = 0;
        }

        /// <summary>
        /// Names a tab page and fills it with its control (a grid, split container or tree), if
        /// any.
        /// </summary>
        private static void InitTabPage(TabPage page, string name, string text, Control content, Color backColor)
        {
            page.BackColor = backColor;
            // GardadexStyleTabControl reads ImageKey when it paints the tabs; it is set so it is
            // never null (the runtime default differs between frameworks).
            page.ImageKey = "";
            page.Location = new Point(4, 22);
            page.Margin = new Padding(0);
            page.Name = name;
            page.Padding = new Padding(0);
            page.Text = text;
            if (content != null)
            {
                content.Dock = DockStyle.Fill;
                page.Controls.Add(content);
            }
        }
    }
}
