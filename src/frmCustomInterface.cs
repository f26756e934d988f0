/*
 * Lets the operator choose which menu items, main tab pages and table columns stay visible, and
 * saves or loads those choices as an INI-style text file. The constructor builds the keyword
 * tables and the column index table, and Shown adds one pair of table nodes per resource device to
 * the first page. Saving walks menuInterfaceTree, then each table across every page in pageList,
 * writing flags and comma-separated hidden column indices. Loading first resets through
 * NewCustomInterface, then replays the file line by line, adding pages as hide_columns lines call
 * for them. The buttons share _modified, file and _tablePages, and NewCustomInterface puts new,
 * open and close behind a save prompt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;


namespace TallyConsoleApplication
{
	/// <summary>
	/// Edits which menu items, tab pages and table columns stay visible. menuInterfaceTree holds
	/// menus and tabs, each table page is a TreeView in pageList, and one INI file stores all of
	/// them. Tree node Names, not Text, link the trees to the keyword tables below.
	/// </summary>
	public class frmCustomInterface : ShadedForm
	{


        /// <summary>
        /// Links the key written to the file (outputKeyword) with a tree node Name (nodeName).
        /// Lookups over these arrays are linear and return the first match.
        /// </summary>
        private struct NodeKeywordPair
        {
            /// <summary>
            /// Key written to and read from the file: a menu item key, a tab page key, or a table
            /// section title without its brackets.
            /// </summary>
            public string outputKeyword;
            /// <summary>
            /// Name of the tree node this key stands for; every tree lookup goes through
            /// Nodes[nodeName], never through the node's Text.
            /// </summary>
            public string nodeName;

            public NodeKeywordPair(String outKey, String name)
            {
                this.outputKeyword = outKey;
                this.nodeName = name;
            }
        }

        /// <summary>
        /// These values are image indices into imageList1 used for the close mark on table tabs, so
        /// their order must stay 0, 1, 2.
        /// </summary>
        private enum CloseButtonStyle
        {
            /// <summary>
            /// Image 0: the close mark on the selected table tab while the pointer is not over it.
            /// </summary>
            SELECTED,
            /// <summary>
            /// Image 1: the mark on table tabs that are not selected; the Page 1 tab and every
            /// added page start with this value.
            /// </summary>
            UNSELECTED,
            /// <summary>
            /// Image 2: shown while the pointer is inside the close mark's hit box on the selected
            /// tab.
            /// </summary>
            HIGHLIGHTED
        }

        /// <summary>
        /// One table column. The group is the table node's Name and the name is the column node's
        /// Name. Grid view, column index and visibility are copied from dgvColumnNames when the
        /// entry is built.
        /// </summary>
        private class NodeNameColumnStruct
        {
            /// <summary>
            /// Table node Name, such as SourceTable; both GetNodeName overloads for columns and
            /// GetNodeNamePropertyFromGroupName match on it.
            /// </summary>
            public String groupNodeName;
            /// <summary>
            /// Column node Name, or null for a table that has no column nodes; GetColumnIndex
            /// matches on this value.
            /// </summary>
            public String customTreeNodeName;
            /// <summary>
            /// Grid the column belongs to; SaveTableAndColumns compares it against every grid
            /// column in dgvColumnNames to find extra hidden columns.
            /// </summary>
            public DynamicTableGridView tableGridView = null;
            /// <summary>
            /// A saved index maps back to this entry only when both the group and this index match,
            /// so -1 entries are never restored from a real index.
            /// </summary>
            public int columnIndex = -1;
            /// <summary>
            /// Stays true when no grid column is found, so an unknown column adds nothing to the
            /// merged hidden list.
            /// </summary>
            public bool visible = true;

            /// <summary>
            /// colIdx is the fallback when dgvColumnNames has no column for nodeName, as with the
            /// (group, null, -1) placeholders. A found column overrides it.
            /// </summary>
            public NodeNameColumnStruct(String groupName, String nodeName, int colIdx)
            {
                this.groupNodeName = groupName;
                this.customTreeNodeName = nodeName;
                this.columnIndex = colIdx;

                //get column index;
                DynamicGridViewColumnNames.GridViewColumnStruct col = (frmCustomInterface.dgvColumnNames.GetColumnProperty(nodeName));
                if (col != null)
                {
                    // An entry whose grid column is null keeps colIdx as its index, but its
                    // visibility and grid view are still copied from the found struct.
                    if (col._column != null)
                        this.columnIndex = col._column.Index;
                    this.visible = col._visible;
                    this.tableGridView = col._gridView;
                }
            }

            /// <summary>
            /// If no grid column is found, columnIndex stays -1, and save reports that column as
            /// unmatched.
            /// </summary>
            public NodeNameColumnStruct(String groupName, String nodeName)
            {
                this.groupNodeName = groupName;
                this.customTreeNodeName = nodeName;

                //get column index;
                DynamicGridViewColumnNames.GridViewColumnStruct col = (frmCustomInterface.dgvColumnNames.GetColumnProperty(nodeName));
                // Nothing is assigned before the lookup here, so a miss leaves the field defaults:
                // columnIndex -1, visible true and tableGridView null.
                if (col != null)
                {
                    if (col._column != null)
                        this.columnIndex = col._column.Index;
                    this.visible = col._visible;
                    this.tableGridView = col._gridView;
                }
            }
        }

		// cached names of the standard menu nodes at the base of the tree (for clarity!)
		private String [] menuNodes = {"FileMenu", "EditMenu", "InsertMenu", "ViewMenu", "ToolsMenu", "ManagementMenu", "HelpMenu"};

		/// <summary>
		/// Index i holds the tree shown on tab i + 1, because tab 0 is the menu page.
		/// </summary>
		private List<TreeView> pageList = new List<TreeView>();
		/// <summary>
		/// Collects the device nodes inserted into page0Tree in Shown, the inputs node then the
		/// outputs node for each device.
		/// </summary>
		private List<TreeNode> resourceDeviceList = new List<TreeNode>();
		/// <summary>
		/// Number of table-column pages; it never drops below 1, because neither closing a tab nor
		/// NewCustomInterface removes the last page.
		/// </summary>
		private int _tablePages;
		/// <summary>
		/// Set in menuInterfaceTree_AfterCheck and cleared after a successful save, after any open
		/// attempt and after a reset; NewCustomInterface prompts only while it is true.
		/// </summary>
		private bool _modified;
        /// <summary>
        /// Static, so shared by every instance of this dialog.
        /// </summary>
        private static DynamicGridViewColumnNames dgvColumnNames = new DynamicGridViewColumnNames();

        /// <summary>
        /// Path of the file last saved or loaded. Empty means none, and Use Current is then
        /// disabled.
        /// </summary>
        private String file = "";

        /// <summary>
        /// Menu item keys, 41 pairs, used for the [menu] section in both directions.
        /// </summary>
        private NodeKeywordPair[] menuNodeKeywordPairs;
        /// <summary>
        /// Six tab page keys used for the [tabs] section.
        /// </summary>
        private NodeKeywordPair[] tabPageNodeKeywordPairs;
        /// <summary>
        /// Section title and table node pairs; their order sets the order of table sections in the
        /// saved file, and Shown appends device tables at the end.
        /// </summary>
        private NodeKeywordPair[] tableNodeKeywordPairs;
        /// <summary>
        /// Column-to-index map for every table page, built once in the constructor in the same
        /// group order as tableNodeKeywordPairs.
        /// </summary>
        private NodeNameColumnStruct[] tableColumnTree;

        private System.ComponentModel.IContainer components;
        private Glass.GlassButton OKCustomInterfaceButton;
        private Glass.GlassButton AddNewTablePageButton;
        private Glass.GlassButton openCustomInterfaceButton;
        private Glass.GlassButton saveCustomInterfaceButton;
        private Glass.GlassButton AllVisibleButton;
        private Glass.GlassButton AllHiddenButton;
        /// <summary>
        /// Tab 0 holds menuInterfaceTree; each later tab holds one TreeView from pageList.
        /// </summary>
        private CSharpCustomTabControl.GardadexStyleTabControl customInterfaceTabControl;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        /// <summary>
        /// Two roots, Menu and TabbedPages; its AfterCheck handler marks the customization as
        /// modified.
        /// </summary>
        private System.Windows.Forms.TreeView menuInterfaceTree;
        /// <summary>
        /// First table page, held at pageList[0]; it is the only table tree with the AfterCheck
        /// handler that keeps ResourceIOTable checked.
        /// </summary>
        private System.Windows.Forms.TreeView page0Tree;
        /// <summary>
        /// Supplies the three close-mark images that the tab ImageIndex values point at through
        /// CloseButtonStyle.
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label notesLabel;
        private Glass.GlassButton newCustomInterfaceButton;
        private System.Windows.Forms.Label startupLabel;
        private System.Windows.Forms.Label label6;
        private Glass.GlassButton useCustomInterfaceButton;
        private Glass.GlassButton clearCustomInterfaceButton;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Read-only box showing the part of file after the last backslash, or ** NONE **.
        /// </summary>
        private System.Windows.Forms.TextBox fileLabel;
        /// <summary>
        /// Read-only box showing Config.CustomInterfaceFile in full, or ** NONE ** when it is
        /// empty.
        /// </summary>
        private System.Windows.Forms.TextBox interfaceOnStartup;
        private System.Windows.Forms.Label label2;

		/// <summary>
		/// Builds the lookup tables, then NewCustomInterface resets the trees to one page with
		/// everything visible. _modified is still false here, so no save prompt appears.
		/// </summary>
		public frmCustomInterface()
		{
			// Must run first: pageList.Add, the ExpandAll calls and the keyword tables all rely on
			// the trees and their named nodes built here.
			InitializeComponent();

            // Kept ahead of tableColumnTree below. Each NodeNameColumnStruct copies its grid view,
            // column index and visibility from dgvColumnNames once, when it is constructed, and
            // never refreshes them.
            frmTallySystem.GetGridView(GridType.TSI_SYSTEMS);
            frmTallySystem.GetGridView(GridType.PORT_DEVICE);
            frmTallySystem.GetGridView(GridType.RESOURCE_IO_ITEMS);
            frmTallySystem.GetGridView(GridType.UMD_DEVICE);
            frmTallySystem.GetGridView(GridType.PARALLEL_DEVICE_INTERFACE);
            frmTallySystem.GetGridView(GridType.GPI_OUTPUT);
            frmTallySystem.GetGridView(GridType.SIGNALS);

            // Second group of grid types; as above, the returned grids are not kept and only the
            // calls themselves matter.
            frmTallySystem.GetGridView(GridType.SOURCE);
            frmTallySystem.GetGridView(GridType.INPUT_DEFINITIONS);
            frmTallySystem.GetGridView(GridType.DESTINATION);
            frmTallySystem.GetGridView(GridType.TALLY_AREAS_LIST);
            frmTallySystem.GetGridView(GridType.TALLY_AREA);
            frmTallySystem.GetGridView(GridType.MONITOR_WALL);
            frmTallySystem.GetGridView(GridType.STATUS_DEVICE_EXPRESSION);
            frmTallySystem.GetGridView(GridType.OUTPUT_CONTROL);
            frmTallySystem.GetGridView(GridType.GLOBAL_EXPRESSION);
            frmTallySystem.GetGridView(GridType.RCP_MACRO_DEFINITIONS);
            frmTallySystem.GetGridView(GridType.RCP_BUTTON_GROUPS);
            frmTallySystem.GetGridView(GridType.TALLY_MAP_INPUTS);
			// _tablePages counts table pages and always equals pageList.Count. The designer's
			// page0Tree is page 1.
			_tablePages = 1;

			// Added before NewCustomInterface runs at the end of the constructor, since that
			// method calls SetNodeChecked on pageList[0].
			pageList.Add(page0Tree);

			// Expanded once here; the BeforeCollapse handlers then cancel every collapse, so both
			// trees stay fully open.
			menuInterfaceTree.ExpandAll();
			page0Tree.ExpandAll();

            // Save writes menu items in the order of the tree's nodes, not this array's order;
            // this table only translates between node Names and file keys.
            menuNodeKeywordPairs = new NodeKeywordPair[] {
                new NodeKeywordPair("newToolStripMenuItem", "NewMenu"),//0                
			    new NodeKeywordPair("openToolStripMenuItem", "OpenMenu"),//1                
			    new NodeKeywordPair("openFromTsiToolStripMenuItem", "OpenFromTSIMenu"),//2                
			    new NodeKeywordPair("openFromFTPBackupToolStripMenuItem", "OpenTSIBackupMenu"),//3                
			    new NodeKeywordPair("openLocalBackupFileToolStripMenuItem", "OpenLocalBackupMenu"),//4                
			    new NodeKeywordPair("mergeToolStripMenuItem", "MergeMenu"),//5                
			    new NodeKeywordPair("mergeAsReadOnlyToolStripMenuItem", "MergeReadOnlyMenu"),//6                
			    new NodeKeywordPair("mergeLibrariesToolStripMenuItem", "MergeLibsMenu"),//7                
			    new NodeKeywordPair("importToolStripMenuItem", "ImportMenu"),//8                
			    new NodeKeywordPair("saveToolStripMenuItem", "SaveMenu"),//9                
			    new NodeKeywordPair("saveAsToolStripMenuItem", "SaveAsMenu"),//10                
			    new NodeKeywordPair("connectTSIMenuItem", "ConnectTSIMenu"),//11                
			    new NodeKeywordPair("sendTSIMenuItem", "UpdateTSIMenu"),//12                
			    new NodeKeywordPair("selectiveSendTSIMenuItem", "SelectedUpdateTSIMenu"),//13                
			    new NodeKeywordPair("propertiesToolStripMenuItem", "PropertiesMenu"),//14                
			    new NodeKeywordPair("validateConfigurationToolStripMenuItem", "ValidateConfigMenu"),//15                
			    new NodeKeywordPair("--MRUMenuItem--", "MRUMenu"),//16                
			    new NodeKeywordPair("exitToolStripMenuItem", "ExitMenu"),//17                
			    new NodeKeywordPair("currentCellToolStripMenuItem", "CurrentCellMenu"),//18                
			    new NodeKeywordPair("copyToolStripMenuItem", "CopyMenu"),//19                
			    new NodeKeywordPair("pasteToolStripMenuItem", "PasteMenu"),//20                
			    new NodeKeywordPair("removeRowToolStripMenuItem", "RemoveRowMenu"),//21                
			    new NodeKeywordPair("removeColumnToolStripMenuItem", "RemoveColumnMenu"),//22                
			    new NodeKeywordPair("selectAllToolStripMenuItem", "SelectAllMenu"),//23                
			    new NodeKeywordPair("columnsToolStripMenuItem", "InsertColumnMenu"),//24                
			    new NodeKeywordPair("rowsToolStripMenuItem", "InsertRowMenu"),//25                
			    new NodeKeywordPair("replicatedRowToolStripMenuItem", "ReplicatedRowMenu"),//26                
			    new NodeKeywordPair("nReplicatedRowsToolStripMenuItem", "ReplicatedNRowsMenu"),//27                
			    new NodeKeywordPair("usingCommandWindowToolStripMenuItem", "CmdWindowMenu"),//28                
			    new NodeKeywordPair("navigateToLeftControlToolStripMenuItem", "NavLeftMenu"),//29                
			    new NodeKeywordPair("navigateToRightControlToolStripMenuItem", "NavRightMenu"),//30                
			    new NodeKeywordPair("navigateToUpperControlToolStripMenuItem", "NavUpperMenu"),//31                
			    new NodeKeywordPair("navigateToLowerControlToolStripMenuItem", "NavLowerMenu"),//32                
			    new NodeKeywordPair("directSendToUMDToolStripMenuItem", "UMDDirectEntryMenu"),//33                
			    new NodeKeywordPair("clearTSIBackupDirectoryToolStripMenuItem", "ClearTSIBackupDirectoryMenu"),//34                
			    new NodeKeywordPair("backupSessionToTSIToolStripMenuItem", "BackupSessionMenu"),//35                
			    new NodeKeywordPair("configurationToolStripMenuItem", "ConfigMenu"),//36                
			    new NodeKeywordPair("customizeInterfaceToolStripMenuItem", "CustomizeMenu"),//37                
			    new NodeKeywordPair("helpMenuItem", "Console2HelpMenu"),//38                
			    new NodeKeywordPair("wizardToolStripMenuItem", "WizardMenu"),//39                
			    new NodeKeywordPair("licenseActivationMenuItem", "LicenseActivationMenu")//40                
                            };


            // As with menus, save follows the order of the TabbedPages children; this array only
            // translates names.
            tabPageNodeKeywordPairs = new NodeKeywordPair[] {
                new NodeKeywordPair("hardwareTabPage", "HardwareTab"),      //0
			    new NodeKeywordPair("displaysTabPage", "UMDTab"),           //1
			    new NodeKeywordPair("GPIsTabPage", "GPITab"),               //2
			    new NodeKeywordPair("sourceSignalsTabPage", "SignalsTab"),  //3
			    new NodeKeywordPair("layoutTabPage", "LayoutTab"),          //4
			    new NodeKeywordPair("expressionsTabPage", "TallyLogicTab")  //5
		    };

            // Section titles are compared exactly, case included, against the text between the
            // brackets after load trims the line.
            tableNodeKeywordPairs = new NodeKeywordPair[] {
                new NodeKeywordPair("tally system interface units", "TSISystemTable"),
                new NodeKeywordPair("comm port setup", "CommPortTable"),
                new NodeKeywordPair("display devices", "DisplayUnitTable"),
                new NodeKeywordPair("parallel devices", "ParallelInterfaceTable"),
                new NodeKeywordPair("gpi/rcp inputs", "GPIandRCPInputTable"),
                new NodeKeywordPair("gpi/rcp outputs", "GPIandRCPOutputTable"),
                new NodeKeywordPair("interconnects", "InterconnectTable"),
                new NodeKeywordPair("sources", "SourceTable"),
                new NodeKeywordPair("input definitions", "InputDefinitionsTable"),
                new NodeKeywordPair("destinations","DestinationTable"),
                new NodeKeywordPair("resource items","ResourceIOTable"),
                new NodeKeywordPair("tally areas","TallyAreasListTable"),
                new NodeKeywordPair("layout information","LayoutTable"),
                new NodeKeywordPair("monitor wall layouts","MonitorWallLayouts"),
                new NodeKeywordPair("rcp layouts","RCPLayouts"),
                new NodeKeywordPair("rcp button groups","RCPButtonGroupTable"),
                new NodeKeywordPair("rcp macro definitions","RCPMacroTable"),
                new NodeKeywordPair("tally map layouts","TallyMapLayouts"),
                new NodeKeywordPair("tally map inputs","TallyMapInputsTable"),
                new NodeKeywordPair("umd control expressions","UMDStatusExpressionTable"),
                new NodeKeywordPair("gpi control expressions","GPIStatusExpressionTable"),
                new NodeKeywordPair("rcp control expressions","RCPStatusExpressionTable"),
                new NodeKeywordPair("crosspoint control expressions","CrosspointExpressionTable"),
                new NodeKeywordPair("subroutines","SubroutineTable")
            };

            // needs to be last index
            int Index = 0;

            // Entries must follow tableNodeKeywordPairs group by group. The first entry of each
            // group advances Index with ++Index and the rest reuse it, so after Subroutines Index
            // is 23, the last of the 24 pairs. A group with no column nodes still gets one (group,
            // null, -1) entry. Dropping that entry would shift every later group onto the wrong
            // table name.
            tableColumnTree = new NodeNameColumnStruct[] {
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName, "TSISystemColActive"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColBackup"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColInterfaceNum"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColIPAddress"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColPlatform"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColSerialNumber"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColNetworkName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColStatusRunning"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColAcoState"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColControlRestart"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColControlClearRestart"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColControlReboot"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColControlToggleACO"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TSISystemColControlGanged"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"CommPortColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CommPortColTSI"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CommPortColType"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CommPortColLevel"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CommPortColProtocol"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CommPortColPortName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CommPortColUMDGroupName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CommPortColAddress"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CommPortColPrimaryIP"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"DisplayColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColPort"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColSerial"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColSection"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColTallyArea"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColMonitoringStyle"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColMonitoringDesc"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColTextOverride"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColLiveView"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColRawControl"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DisplayColRawExpression"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"ParallelColActive"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ParallelColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ParallelColPort"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ParallelColType"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ParallelColIPAddress"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ParallelColSerial"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ParallelColSize"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ParallelColAddress"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,null,-1),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"GPIOutputColSendVirtual"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColAddress"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColSize"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColMonitoringStyle"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColMonitoringDesc"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColTallyArea"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColLiveDisp"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColColor"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColRawControl"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIOutputColRawExpression"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"SignalColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SignalColOriginDevice"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SignalColOriginIO"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"SourceColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SourceColShort"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SourceColLong"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SourceColStyleA"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SourceColStyleB"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SourceColRedirect"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SourceColPriority"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"InputDefColAlias"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"InputDefColDevice"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"InputDefColDeviceIO"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"DestColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DestColOutputDevice"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DestColOutputIO"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DestColStyle"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DestColStyleDesc"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DestColRawControl"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"DestColRawExpression"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"ResIOColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ResIOColShort"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ResIOColLong"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ResIOColStyleA"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ResIOColStyleB"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ResIOColInputType"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ResIOColRedirect"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"ResIOColPriority"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"TallyAreasListColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"MonitorWallColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"MonitorWallColStatus"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,null,-1),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,null,-1),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"RCPGroupColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPGroupColStyle"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPGroupColAssigned"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPGroupColComments"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"MacroDefColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"MacroDefColValue"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"MacroDefColComment"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,null,-1),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"TallyMapInputsColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TallyMapInputsColStyle"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TallyMapInputsColDesc"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TallyMapInputsColOutDevType"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TallyMapInputsColRawControl"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"TallyMapInputsColRawExpression"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"UMDStatusExpName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"UMDStatusExpStyleType"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"UMDStatusExpDefault"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"UMDStatusExpControlExp"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"UMDStatusExpTallyMapExp"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"UMDStatusExpDesc"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"UMDStatusExpComment"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"GPIStatusExpName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIStatusExpStyleType"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIStatusExpDefault"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIStatusExpControlExp"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIStatusExpTallyMapExp"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIStatusExpDesc"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIStatusExpTallyMapInputLbl"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"GPIStatusExpComment"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"RCPStatusExpName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPStatusExpStyleType"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPStatusExpDefault"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPStatusExpControlExp"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPStatusExpTallyMapExp"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPStatusExpDesc"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPStatusExpTallyMapInputLbl"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPStatusExpBtnLbl"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"RCPStatusExpComment"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"CrosspointColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CrosspointColDefault"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CrosspointColExpression"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CrosspointColTallyMapExp"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CrosspointColDesc"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"CrosspointColComment"),

            new NodeNameColumnStruct(tableNodeKeywordPairs[++Index].nodeName,"SubroutineColName"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SubroutineColExpression"),
            new NodeNameColumnStruct(tableNodeKeywordPairs[Index].nodeName,"SubroutineColComment")
            };


			NewCustomInterface();

			UpdateFileName();
		}
        /// <summary>
        /// Each new page starts as a copy of the last page, checks included.
        /// </summary>
        private void AddNewTablePageButton_Click(object sender, EventArgs e)
		{
			// The caption uses the count before it is incremented, so with one page the new tab
			// reads Page 2.
			TabPage newTablePage = new TabPage("Table Columns - Page " + (_tablePages + 1));
			TreeView newTreeView = new TreeView();
			// Added before cloning: the new tree sits at index _tablePages, so
			// pageList[_tablePages - 1] below still names the previous page; with one page, the
			// new tree is index 1 and is copied from index 0.
			pageList.Add(newTreeView);

			// Initialise TabPage
			newTablePage.Padding = new Padding(3);
			newTablePage.UseVisualStyleBackColor = true;
            // Starting at 1 rather than -1 is what makes this tab closable, since the mouse
            // handlers ignore any tab whose ImageIndex is -1.
            newTablePage.ImageIndex = 1;
            // Colours and font match the table trees built in InitializeComponent so added pages
            // look the same as Page 1.
            newTablePage.BackColor = Color.FromArgb(38, 42, 47);
            newTablePage.ForeColor = Color.White;
            newTreeView.Font = new Font("Arial", 9f, FontStyle.Bold);
            newTreeView.BackColor = Color.FromArgb(38, 42, 47);
            newTreeView.ForeColor = Color.White; 

			// This adds the NEW TAB PAGE to the main TAB CONTROL
			customInterfaceTabControl.TabPages.Add(newTablePage);

			// this adds the NEW TREEVIEW to the new TAB PAGE
			newTablePage.Controls.Add(newTreeView);

			// The else branch is reached only with a count of 0, which the close and reset code
			// never leave.
			if (_tablePages >=1 )
				CloneTreeView(pageList[_tablePages - 1], newTreeView);
			else
				CloneTreeView(page0Tree, newTreeView);

			// Expanded after the copy, because the copied nodes are created collapsed.
			newTreeView.ExpandAll();

			// Initialise TreeView
			newTreeView.Dock = DockStyle.Fill;
			newTreeView.CheckBoxes = true;
			newTreeView.BorderStyle = BorderStyle.FixedSingle;
			newTreeView.Location = new System.Drawing.Point(3, 3);
			newTreeView.Name = "page" + _tablePages + "Tree";
			// No plus/minus boxes, matching the other trees, since pages stay fully expanded.
			newTreeView.ShowPlusMinus = false;
			// Table trees are kept fully expanded; BeforeCollapse always cancels.
			newTreeView.BeforeCollapse +=new TreeViewCancelEventHandler(newTreeView_BeforeCollapse);
			// Brings the first table node into view so the new page opens at its top.
			if (newTreeView.Nodes.Count > 0)
				newTreeView.Nodes[0].EnsureVisible();

			// Incremented last, because the clone and the tree name above use the old count as the
			// index of the previous page. The second page is therefore named page1Tree.
			_tablePages++;
		}

		/// <summary>
		/// Same cancel as the handlers on the two trees from InitializeComponent; attached to each
		/// added page.
		/// </summary>
		private void newTreeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// Copies children recursively. Tag is shared between the trees, not duplicated, and
		/// NodeFont is not carried over at these levels.
		/// </summary>
		private void IterateTreeNodes(TreeNode originalNode, TreeNode rootNode, TreeView newTreeView)
		{
			// Walks the children depth-first in their existing order, so the copy keeps the same
			// sibling order and therefore the same order when saved.
			foreach (TreeNode original in originalNode.Nodes)
			{
				// Only Text, Tag, Name and Checked are copied; Name must carry over because save
				// and load find nodes by Name.
				TreeNode childNewNode = new TreeNode(original.Text);
				childNewNode.Tag = original.Tag;
				childNewNode.Name = original.Name;
				childNewNode.Checked = original.Checked;
				// Adding through the selection places the node under rootNode and leaves the last
				// parent visited selected.
				newTreeView.SelectedNode = rootNode;
				newTreeView.SelectedNode.Nodes.Add(childNewNode);
				// Recursion depth follows the source tree, which on table pages is two levels:
				// table nodes and their column nodes.
				IterateTreeNodes(original, childNewNode, newTreeView);
			}
		}

		/// <summary>
		/// Appends to newTreeView without clearing it, so it expects an empty target tree.
		/// </summary>
		private void CloneTreeView(TreeView oldTreeView, TreeView newTreeView)
		{
			foreach (TreeNode originalNode in oldTreeView.Nodes)
			{
				TreeNode newNode = new TreeNode(originalNode.Text);
				newNode.Tag = originalNode.Tag;
				newNode.Name = originalNode.Name;
				newNode.Checked = originalNode.Checked;
                // Only top-level nodes keep their font; children use the tree's font.
                newNode.NodeFont = originalNode.NodeFont;
				// Added before its children so that it already belongs to newTreeView when
				// IterateTreeNodes selects it as their parent.
				newTreeView.Nodes.Add(newNode);
				IterateTreeNodes(originalNode, newNode, newTreeView);
			}
		}

		/// <summary>
		/// Linear scan that returns null when no pair has that node Name; the menu and tab saves
		/// report such a node and skip it.
		/// </summary>
		private String GetOutputKeyword(String nodeName, NodeKeywordPair [] treeList)
		{
			foreach (NodeKeywordPair pair in treeList)
			{
				if (pair.nodeName == nodeName)
					return pair.outputKeyword;			
			}
			return null;
		}

        /// <summary>
        /// Reverse of GetOutputKeyword; the comparison is case-sensitive, so a key spelled
        /// differently in the file gives null and its line is ignored.
        /// </summary>
        private String GetNodeName(String outputKeyword, NodeKeywordPair[] treeList)
        {
            foreach (NodeKeywordPair pair in treeList)
            {
                if (pair.outputKeyword == outputKeyword)
                    return pair.nodeName;

            }
            return null;
        }

        /// <summary>
        /// Matches both group and column index, since index numbers repeat across tables.
        /// </summary>
        private String GetNodeName(int columnIndex, String groupName, NodeNameColumnStruct[] treeList)
        {
            // Used only on load, to turn a saved column index back into a column node Name for the
            // current table.
            foreach (NodeNameColumnStruct pair in treeList)
            {
                if ( (pair.groupNodeName == groupName) && (pair.columnIndex == columnIndex))
                    return pair.customTreeNodeName;

            }
            return null;
        }

        /// <summary>
        /// Matches the column name alone, across all tables, so column node names must stay unique
        /// in tableColumnTree. The table prefixes in the names keep them apart.
        /// </summary>
        private int GetColumnIndex(String nodeName, NodeNameColumnStruct[] treeList)
        {
            // Used only on save, where an unchecked column node's Name becomes the number written
            // to hide_columns.
            foreach (NodeNameColumnStruct pair in treeList)
            {
                if (pair.customTreeNodeName == nodeName)
                    return pair.columnIndex;

            }
            // -1 is also what a listed but unmatched column holds, so callers cannot tell the two
            // cases apart and report both the same way.
            return -1;
        }

        /// <summary>
        /// Returns the group's first entry. If that column was not found in dgvColumnNames, save
        /// reports the table as having no grid view.
        /// </summary>
        private NodeNameColumnStruct GetNodeNamePropertyFromGroupName(String groupName, NodeNameColumnStruct[] treeList)
        {
            foreach (NodeNameColumnStruct pair in treeList)
            {
                if (pair.groupNodeName == groupName)
                    return pair;
            }
            return null;
        }

        /// <summary>
        /// The header line must come first, because LoadCustomInterface rejects a file whose first
        /// section is anything else.
        /// </summary>
        private void SaveCustomInterface( StreamWriter writer)
        {
            writer.WriteLine("[Tally Console Custom Interface]");
            // Load skips blank lines, so this spacing only serves readability.
            writer.WriteLine();
            SaveCustomInterfaceMenus(writer);
            SaveCustomInterfaceTabs(writer);
            SaveTableAndColumns(writer);
        }

        /// <summary>
        /// All menu groups share one [menu] section, separated by blank lines that load ignores.
        /// </summary>
        private void SaveCustomInterfaceMenus(StreamWriter writer)
        {
            writer.WriteLine("[menu]");
            // menuNodes fixes the group order in the file: File, Edit, Insert, View, Tools,
            // Management, Help.
            foreach (String name in menuNodes)
            {
                // Looking up a child by key gives null for an unknown group Name, which the else
                // branch reports.
                TreeNode node = menuInterfaceTree.Nodes["Menu"].Nodes[name];
                if (node != null)
                {
                    // Only the items under each group are written; the group node's own checkbox
                    // and the Menu root's checkbox are never saved.
                    foreach (TreeNode child in node.Nodes)
                    {
                        String key = GetOutputKeyword(child.Name, menuNodeKeywordPairs);
                        if (key != null)
                        {
                            // bool.ToString() writes True or False, the two forms Boolean.Parse
                            // reads back on load.
                            writer.WriteLine(key + "=" + child.Checked.ToString());
                        }
                        else
                        {
                            // An unknown item is reported and left out, and saving continues.
                            MessageBox.Show("Could not find matching key.  Unrecognized tree node name: " + child.Name, "No matching key", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Could not find starting interface node " + name, "No matching node", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                // A blank line follows every group, including one that could not be found.
                writer.WriteLine();
            }
        }

        private void SaveCustomInterfaceTabs(StreamWriter writer)
        {
            writer.WriteLine("[tabs]");
            TreeNode node = menuInterfaceTree.Nodes["TabbedPages"];
            if (node != null)
            {
                // As with menus, the TabbedPages root's own checkbox is not written, only its
                // children.
                foreach (TreeNode child in node.Nodes)
                {
                    String key = GetOutputKeyword(child.Name, tabPageNodeKeywordPairs);
                    if (key != null)
                    {
                        writer.WriteLine(key + "=" + child.Checked.ToString());
                    }
                    else
                    {
                        MessageBox.Show("Could not find matching key.  Unrecognized tree node name: " + child.Name, "No matching key", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            }
            else
            {
                MessageBox.Show("Could not find starting Tabs node", "No matching node", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            writer.WriteLine();
        }

        /// <summary>
        /// Writes one INI section per table. The section header and the table-level flags come from
        /// page 1 only, before any column data. After that, every page adds exactly one
        /// hide_columns line, even an empty one. LoadCustomInterface counts those lines to rebuild
        /// the pages, so with three pages each section holds three hide_columns lines. A missing
        /// line for one page would move every later page's choices one page up.
        /// </summary>
        private void SaveTableAndColumns(StreamWriter writer)
        {
            //loop through all 
            foreach (NodeKeywordPair nodePair in tableNodeKeywordPairs)
            {
                //for each page in the tabbed control
                for (int pageIndex = 0; pageIndex < _tablePages; pageIndex++)
                {
                    //get the current node based on the group name
                    TreeNode node = pageList[pageIndex].Nodes[nodePair.nodeName];

                    // If a page lacks the table node, nothing is written for that page, not even
                    // hide_columns, so load sees one page fewer for this table.
                    if (node != null)
                    {
                        //only read section name and use monitor wall flag once per group name
                        if (pageIndex == 0)
                        {
                            //write the current node name based on the node pair.
                            String sectionName = GetOutputKeyword(nodePair.nodeName, tableNodeKeywordPairs);
                            // sectionName is the outputKeyword, and the special cases below
                            // compare it literally. Renaming "monitor wall layouts", "rcp layouts"
                            // or "layout information" in tableNodeKeywordPairs would move that
                            // table into the default branch.
                            writer.WriteLine("[" + sectionName + "]");

                            //stupid back-ward logical meaning in file-format, special case it here
                            if ((sectionName == "monitor wall layouts") || (sectionName == "rcp layouts"))
                            {
                                // A checked node writes hide_in_tree=False.
                                writer.WriteLine("hide_in_tree=" + (!node.Checked).ToString());
                            }
                            //same here for the layout table
                            else if (sectionName == "layout information")
                            {
                                // Layout information gets only the access flag, storing the
                                // checkbox as it is.
                                writer.WriteLine("access_table=" + (node.Checked).ToString());
                            }
                            else
                            {
                                //Write a flag to reflect if the table can be accessed or not
                                writer.WriteLine("access_table=" + (node.Checked).ToString());

                                //Write a flag to reflect if the tabl is visible or not in the tree
                                writer.WriteLine("hide_in_tree=" + (!node.Checked).ToString());
                            }
                        }

                        //get ready for the columns
                        String columnIndices = "";
                        //iterate through all of the columns for the page of the table
                        foreach (TreeNode colNode in node.Nodes)
                        {
                            //if the column is the Communications port configuration panel - special-cased
                            if (colNode.Name == "CommPortConfigPanel")
                            {
                                //if this is the first page
                                if (pageIndex == 0)
                                {   //write out that the comm port configure pannel
                                    // Written from page 1 only. On load the value is applied to
                                    // every page, so this is a per-table setting even though each
                                    // page shows its own checkbox.
                                    writer.WriteLine("hide_port_config_panel=" + (!colNode.Checked).ToString());
                                }
                            }
                            //same as above with other special-case nodes
                            //Don't hide the last column of these 3 tables they can get the output destination from
                            //the signal path\source\tally area names\row number in the grid
                            else if (colNode.Name == "SourceColDynamic" ||
                                     colNode.Name == "SignalColDynamic" ||
                                     colNode.Name == "TallyDestColDynamic")
                            {
                                // Written once per table from page 1; the value is the inverse of
                                // the checkbox, so an unchecked node writes True.
                                if (pageIndex == 0)
                                {
                                    writer.WriteLine("hide_dynamic_columns=" + (!colNode.Checked).ToString());
                                }
                            }
                            //if the column is unchecked - hide it
                            else if (colNode.Checked == false)
                            {                    
                                //get the column index associated with the tree-node
                                int colIndex = GetColumnIndex(colNode.Name, tableColumnTree); 
                                // A column node missing from tableColumnTree, or whose grid column
                                // was not found, has index -1. It is reported and left out of the
                                // list, so it loads as visible.
                                if (colIndex < 0)
                                {
                                    // The message names the page one-based, matching the tab
                                    // captions.
                                    MessageBox.Show("Could not find matching column index for node " + colNode.Name + 
                                          " in page " + (pageIndex+1).ToString(), "No matching node", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                                else
                                {
                                    //add the column index to the comma-delimited list of indexes
                                    if (columnIndices.Length == 0)
                                        columnIndices += colIndex.ToString();
                                    else
                                        columnIndices += "," + colIndex.ToString();
                                }
                            }
                        }

                        //write the column indices to the file
                        NodeNameColumnStruct nodeProperty = GetNodeNamePropertyFromGroupName(nodePair.nodeName, tableColumnTree);
                        // Only the grid view of the group's first entry is used here. Tables with
                        // no entry, such as the per-device tables added in
                        // frmCustomInterface_Shown, get no grid columns merged.
                        if (nodeProperty != null)
                        {
                            if (nodeProperty.tableGridView == null)
                            {
                                // A group whose only entry is a (group, null, -1) placeholder has
                                // no grid view and is passed over silently. A named column without
                                // a grid view is reported.
                                if (!String.IsNullOrEmpty(nodeProperty.customTreeNodeName))
                                {
                                    MessageBox.Show("No table grid view was assigned in DynamicGridViewColumnNames class for group name " + nodePair.nodeName, "No matching grid view", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                }
                            }
                            else
                            {
                                //get the column-name struct collection
                                foreach (DynamicGridViewColumnNames.GridViewColumnStruct gridViewColumn in dgvColumnNames.ColumnNameList)
                                {
                                    // Grid columns marked not visible in dgvColumnNames are merged
                                    // in even when their tree node is checked, so after a reload
                                    // their tree node, if there is one, comes back unchecked.
                                    if (gridViewColumn._gridView == nodeProperty.tableGridView)
                                    {
                                        // Only hidden grid columns are added; a visible grid
                                        // column never overrides an unchecked tree node.
                                        if (!gridViewColumn._visible)
                                        {
                                            // Grid indices go in front of the tree-derived ones:
                                            // with tree indices 3,5 and one hidden grid column 7,
                                            // the list becomes 7,3,5.
                                            if (String.IsNullOrEmpty(columnIndices))
                                                columnIndices = gridViewColumn._column.Index.ToString();
                                            else
                                                columnIndices = gridViewColumn._column.Index.ToString() + "," + columnIndices;
                                        }
                                    }
                                }
                            }
                        }

                        //write the list of indices to the file
                        writer.WriteLine("hide_columns=" + columnIndices);
                    }
                    else
                    {
                        // The page number in the message is one-based.
                        MessageBox.Show("Could not find starting " + nodePair.nodeName + " node in page " + (pageIndex+1).ToString(), "No matching node", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
            } //move to the next table name
        }

        /// <summary>
        /// Returns false when anything other than blank lines or ';' comments comes before the
        /// [Tally Console Custom Interface] header, so other INI files are rejected before any node
        /// changes. Bad values are not caught here: Boolean.Parse and Convert.ToInt32 throw on
        /// them, and the caller reports the exception. Only the items the file names are changed,
        /// so callers reset the trees first.
        /// </summary>
        private bool LoadCustomInterface( StreamReader reader)
        {
            String currLine;
            // Empty until the first header; afterwards it holds the last header seen, which
            // decides how every following line is read.
            String section = "";
            String[] keyPair;
            // Counts hide_columns lines in the current section; its value is the zero-based page
            // the next such line applies to.
            int pageIndex = 0;
            // Stays false until the header section is seen; any data line or other section before
            // it makes the method return false.
            bool customFileFound = false;

            while (!reader.EndOfStream)
            {
                currLine = reader.ReadLine();
                // Only the whole line is trimmed; spaces beside '=' stay in the key, so a line
                // like hide_columns = 3 matches no key.
                currLine = currLine.Trim();

                //if we're at the start of a new section - update the current section tag
                if (currLine.StartsWith("[") && currLine.EndsWith("]"))
                {
                    // Strips the brackets, so [menu] gives menu and [sources] gives sources.
                    section = currLine.Substring(1, currLine.Length - 2);
                    if (section == "Tally Console Custom Interface")
                        customFileFound = true;
                    else if (customFileFound == false)
                        return false;
                    // Page counting restarts at each section because every table section lists its
                    // pages starting from page 1.
                    pageIndex = 0;  //reset the page index
                    continue;
                }

                //if this line is not a comment and is not empty - then continue
                if ((currLine.Length > 0) && (currLine[0] != ';'))
                {
                    if (customFileFound == false)
                        return false;

                    //split the line
                    keyPair = currLine.Split('=');
                    // Lines with no '=' or with more than one are skipped silently, so keys and
                    // values must not contain '='.
                    if (keyPair.Length == 2)
                    {
                        //if this is in the menu section then get the node name associated with the key
                        if (section == "menu")
                        {
                            // The file does not record which menu group an item belongs to, so
                            // every group under Menu is searched and the first holding the node
                            // wins. Keywords without a node name are ignored.
                            String name = GetNodeName(keyPair[0], menuNodeKeywordPairs);
                            if (name != null)
                            {
                                //search through all of the menu group names
                                foreach (String menuName in menuNodes)
                                {
                                    //if one contains the node name then use it and exit loop
                                    if (menuInterfaceTree.Nodes["Menu"].Nodes[menuName].Nodes[name] != null)
                                    {
                                        // Boolean.Parse accepts the True and False written by
                                        // bool.ToString() in any letter case; any other text
                                        // throws.
                                        menuInterfaceTree.Nodes["Menu"].Nodes[menuName].Nodes[name].Checked = Boolean.Parse(keyPair[1]);
                                        break;
                                    }
                                }
                            }
                        }
                        else if (section == "tabs") //if the section is the tab section
                        {
                            // Tab keys map to TabbedPages children; an unknown key gives null and
                            // the line is skipped.
                            String name = GetNodeName(keyPair[0], tabPageNodeKeywordPairs);
                            if (name != null)
                            {
                                // Every nodeName in tabPageNodeKeywordPairs must exist under
                                // TabbedPages; a missing one throws here and the open handler
                                // reports it.
                                menuInterfaceTree.Nodes["TabbedPages"].Nodes[name].Checked = Boolean.Parse(keyPair[1]);
                            }
                        }
                        //all other sections are custom tables
                        else
                        {
                            // Each hide_columns line stands for the next page of the current
                            // table. The first section decides the page count: for a file saved
                            // with three pages, its second and third hide_columns lines each add a
                            // page, and later sections find those pages already there.
                            if (keyPair[0] == "hide_columns")
                            {
                                //if we don't have enough tabbed pages for the number in the section - add new pages
                                if ( pageIndex >=  _tablePages)
                                {
                                    // pageIndex rises by one per line, so adding one page is
                                    // always enough. The new page is cloned from the previous one,
                                    // which may already have unchecked columns from earlier lines,
                                    // so all its nodes are rechecked before this line's hidden
                                    // columns are applied. Passing null EventArgs works because
                                    // the handler never reads them.
                                    AddNewTablePageButton_Click(this, null);
                                    this.SetNodeChecked(pageList[_tablePages - 1].Nodes, true);  //set all of the new table tree's nodes to checked (visible)
                                }
                                //local scope
                                {
                                    // A line hide_columns= splits into two parts with an empty
                                    // value, so it reaches this test and still counts as a page
                                    // below.
                                    if (!String.IsNullOrEmpty(keyPair[1]))
                                    {
                                        // Values are comma-separated grid column indices, not node
                                        // names.
                                        String[] names = keyPair[1].Split(',');
                                        if (names.Length >= 1)
                                        {
                                            String nodeName = GetNodeName(section, tableNodeKeywordPairs);
                                            if (nodeName != null)
                                            {
                                                int[] values = new int[names.Length];

                                                for (int i = 0; i < names.Length; i++)
                                                {
                                                    // A non-numeric entry throws FormatException here,
                                                    // after the earlier indices on the same line have
                                                    // already been applied.
                                                    values[i] = Convert.ToInt32(names[i].Trim());
                                                    //local scope
                                                    {
                                                        // pageIndex is the page this hide_columns line
                                                        // belongs to, and the block above has made sure that
                                                        // page exists.
                                                        TreeNode tableNode = pageList[pageIndex].Nodes[nodeName];
                                                        if (tableNode != null)
                                                        {
                                                            // Maps the saved grid column index back to a tree
                                                            // node through tableColumnTree. An index with no
                                                            // matching entry in this group gives null and is
                                                            // skipped.
                                                            String groupName = GetNodeName(values[i], nodeName, tableColumnTree);

                                                            if (groupName != null) //this should always be true!
                                                                if (tableNode.Nodes[groupName] != null)
                                                                    tableNode.Nodes[groupName].Checked = false;
                                                        }
                                                        else
                                                        {
                                                            // pageIndex in this message is zero-based, unlike
                                                            // the page numbers in the save messages.
                                                            MessageBox.Show("Unable to locate group name " + nodeName + " in page " + pageIndex, "Invalid NodeName", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Incremented for every hide_columns line, empty or not, so
                                    // the page count here stays in step with what save wrote.
                                    pageIndex++;
                                }
                            }
                            else if (keyPair[0] == "hide_port_config_panel") //special-case flag
                            {
                                //local scope
                                {
                                    // An empty value leaves the panel nodes as the reset left
                                    // them, checked on every page.
                                    if (!String.IsNullOrEmpty(keyPair[1]))
                                    {
                                        foreach (TreeView page in pageList)
                                        {
                                            // The lookup is repeated for each page but always
                                            // yields CommPortTable.
                                            String nodeName = GetNodeName("comm port setup", tableNodeKeywordPairs);
                                            // Applied to every page that exists at this point. The
                                            // comm port section comes after the first table
                                            // section, whose hide_columns lines have already
                                            // created all saved pages, so no page is missed. The
                                            // checkbox is the inverse of the stored value.
                                            page.Nodes[nodeName].Nodes["CommPortConfigPanel"].Checked = !Boolean.Parse(keyPair[1]);
                                        }
                                    }
                                }
                            }
                            else if (keyPair[0] == "hide_dynamic_columns")
                            {
                                //local scope
                                {
                                    // Like the port panel flag, this is applied to all pages,
                                    // which all exist by the time these sections are read.
                                    if (!String.IsNullOrEmpty(keyPair[1]))
                                    {
                                        // The section title picks which table's dynamic column
                                        // node is set.
                                        String nodeName = GetNodeName(section, tableNodeKeywordPairs);

                                        if (nodeName != null)
                                        {
                                            //all tables with potential custom-user named columns
                                            foreach (TreeView page in pageList)
                                            {
                                                // Only these three table names are handled; any
                                                // other section carrying this key shows the message
                                                // once for each page.
                                                if (nodeName == "InterconnectTable")
                                                    page.Nodes["InterconnectTable"].Nodes["SignalColDynamic"].Checked = !Boolean.Parse(keyPair[1]);
                                                else if (nodeName == "SourceTable")
                                                    page.Nodes["SourceTable"].Nodes["SourceColDynamic"].Checked = !Boolean.Parse(keyPair[1]);
                                                else if (nodeName == "TallyAreaTable")
                                                    page.Nodes["TallyAreaTable"].Nodes["TallyDestColDynamic"].Checked = !Boolean.Parse(keyPair[1]);
                                                else
                                                    MessageBox.Show("Unrecognized group name " + nodeName + " used in conjunction with hide_dynamic_column", "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (keyPair[0] == "access_table" || keyPair[0] == "access_page") //for control over table visibility
                            {
                                // access_page is accepted as a second spelling of the same flag.
                                if (!String.IsNullOrEmpty(keyPair[1]))
                                {
                                    String name = GetNodeName(section, tableNodeKeywordPairs);

                                    if (name != null)
                                    {

                                        // Applied to the page being read. Save writes table flags
                                        // ahead of the first hide_columns line, so this is page 1.
                                        TreeNode node = pageList[pageIndex].Nodes[name];
                                        // A missing table node on this page is passed over without
                                        // a message.
                                        if (node != null)
                                        {
                                            // The value is taken as it is: True checks the table
                                            // node, unlike hide_in_tree below.
                                            node.Checked = Boolean.Parse(keyPair[1]);
                                        }
                                    }
                                }
                            }

                            //control visibility of table in the main menu
                            else if (keyPair[0] == "hide_in_tree")
                            {
                                // Save writes this after access_table for the general tables, so
                                // both lines set the same checkbox, and hide_in_tree=False means
                                // checked.
                                if (!String.IsNullOrEmpty(keyPair[1]))
                                {
                                    String name = GetNodeName(section, tableNodeKeywordPairs);

                                    if (name != null)
                                    {
                                        // As with access_page, this lands on page 1, and the
                                        // checkbox takes the inverse of the stored value.
                                        TreeNode node = pageList[pageIndex].Nodes[name];
                                        if (node != null)
                                        {
                                            node.Checked = !Boolean.Parse(keyPair[1]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // End of stream; an empty file, or one holding only blank and comment lines, returns
            // true and leaves the trees as reset.
            return true;
        }

        /// <summary>
        /// Returns true only after the file was written and closed. A cancel or any write error
        /// gives false, which NewCustomInterface treats as a reason not to discard the current
        /// choices.
        /// </summary>
        private bool SaveCustomInterfaceFile()
        {
            SaveFileDialog saveInterface = new SaveFileDialog();

            saveInterface.Filter = "Customized Interface Files (*.ini)|*.ini|All files (*.*)|*.*";
            // OverwritePrompt asks before replacing an existing file, and AddExtension with
            // DefaultExt appends .ini when the typed name has no extension.
            saveInterface.OverwritePrompt = true;
            saveInterface.DefaultExt = "ini";
            saveInterface.AddExtension = true;

            if ( saveInterface.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // StreamWriter replaces any existing content of the chosen file.
                    StreamWriter writer = new StreamWriter(saveInterface.FileName);
                    SaveCustomInterface(writer);
                    writer.Close();
                    // Only a successful save or load records the file and enables Use Current, so
                    // Use Current can only pick a path saved or loaded here.
                    _modified = false;
                    file = saveInterface.FileName;
                    UpdateFileName();
                    this.useCustomInterfaceButton.Enabled = true;
                    return true;
                }
                catch (Exception readErr)
                {
                    MessageBox.Show("Error while opening file for write!  Reason: " + readErr.Message, "Open", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    Trace.WriteException(readErr, false, false, "", "", "");
                }
            }
            // Reached when the dialog is cancelled or after a caught error.
            return false;
        }

        private void saveCustomInterfaceButton_Click(object sender, EventArgs e)
        {
            // The result is ignored here; a failure was already reported by a message box.
            SaveCustomInterfaceFile();            
        }

        private void openCustomInterfaceButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openCustomInterface = new OpenFileDialog();
            openCustomInterface.AutoUpgradeEnabled = true;
            openCustomInterface.AddExtension = true;
            // CheckFileExists makes the dialog refuse names of missing files, so the reader below
            // is given an existing path.
            openCustomInterface.CheckFileExists = true;
            openCustomInterface.CheckPathExists = true;
            openCustomInterface.DefaultExt = "ini";
            openCustomInterface.Filter = "Customized Interface Files (*.ini)|*.ini|All files (*.*)|*.*";

            // The file dialog comes first, so cancelling it leaves the current choices untouched.
            // NewCustomInterface may then prompt to save, and cancelling that prompt aborts the
            // open. It resets to one page with everything visible. The load depends on that reset,
            // because table sections only list hidden columns.
            if (openCustomInterface.ShowDialog() == DialogResult.OK && NewCustomInterface() == true)
            {
                try
                {
                    // Opened only after NewCustomInterface has reset the trees, removed extra
                    // pages and cleared file.
                    StreamReader reader = new StreamReader(openCustomInterface.FileName);
                    if (LoadCustomInterface(reader) == false)
                    {
                        reader.Close();
                        // A file without the header is reported through the catch below, the same
                        // way as a parse error.
                        throw new System.Exception("Not a valid custom interface file for the Tally System Console 3.8 application");
                    }
                    reader.Close();
                    // On success the loaded path is recorded, shown in fileLabel, and offered to
                    // Use Current.
                    file = openCustomInterface.FileName;
                    UpdateFileName();
                    this.useCustomInterfaceButton.Enabled = true;
                                        
                }
                catch (Exception readErr)
                {
                    MessageBox.Show("Error while opening/parsing custom interface file!\nReason: " + readErr.Message, "Open Custom Interface", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    Trace.WriteException(readErr, false, false, "", "", "");
                    // After a failure, the trees keep whatever was applied before the error. file
                    // is still empty from NewCustomInterface, so Use Current stays off.
                    this.useCustomInterfaceButton.Enabled = false;
                }

                // Loading raises menuInterfaceTree_AfterCheck, which sets _modified. Clearing it
                // here keeps a freshly opened file from prompting to save, including after a
                // failed load.
                _modified = false;                                
            }
        }

		private void AllVisibleButton_Click(object sender, EventArgs e)
		{
			// On the menu tab both roots and all their descendants are checked; table pages are
			// not touched.
			if (customInterfaceTabControl.SelectedIndex == 0)
			{
				SetNodeChecked(menuInterfaceTree.Nodes["Menu"].Nodes, true);
				SetNodeChecked(menuInterfaceTree.Nodes["TabbedPages"].Nodes, true);
				// SetNodeChecked covers only the children of Menu and TabbedPages, so the two
				// roots are set here.
				menuInterfaceTree.Nodes["Menu"].Checked = true;
				menuInterfaceTree.Nodes["TabbedPages"].Checked = true;
			}
			else
			{
				// Tab 0 is the menu page; table tab i shows pageList[i - 1].
				int tabIndex = customInterfaceTabControl.SelectedIndex;
				TreeView tableView = pageList[tabIndex - 1];
				// Only the page on show changes; other pages keep their own choices.
				SetNodeChecked(tableView.Nodes, true);
			}
		}

		private void AllHiddenButton_Click(object sender, EventArgs e)
		{
			// Mirrors All Visible, unchecking either the whole menu tree or the page on show.
			if (customInterfaceTabControl.SelectedIndex == 0)
			{
				SetNodeChecked(menuInterfaceTree.Nodes["Menu"].Nodes, false);
				SetNodeChecked(menuInterfaceTree.Nodes["TabbedPages"].Nodes, false);
				menuInterfaceTree.Nodes["Menu"].Checked = false;
				menuInterfaceTree.Nodes["TabbedPages"].Checked = false;
			}
			else
			{
				int tabIndex = customInterfaceTabControl.SelectedIndex;
				TreeView tableView = pageList[tabIndex - 1];
				// On page 1 this also unchecks ResourceIOTable, which page0Tree_AfterCheck turns
				// back on with a message.
				SetNodeChecked(tableView.Nodes, false);
			}
		}

		/// <summary>
		/// Children are set before their parent. Each assignment raises the tree's AfterCheck
		/// handler, so on menuInterfaceTree it marks the customization as modified.
		/// </summary>
		private void SetNodeChecked(TreeNodeCollection nodeCollection, bool state)
		{
			foreach (TreeNode tn in nodeCollection)
			{
				SetNodeChecked(tn.Nodes, state);
				tn.Checked = state;
			}
		}

		private void menuInterfaceTree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			e.Cancel = true;
		}

		/// <summary>
		/// Page 1's own handler; added pages use newTreeView_BeforeCollapse with the same effect.
		/// </summary>
		private void page0Tree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			e.Cancel = true;
		}

		private void OKCustomInterfaceButton_Click(object sender, EventArgs e)
		{
			// The dialog closes only if pending changes were saved or discarded. The trees and
			// page count are reset before closing.
			if (NewCustomInterface() == true)
				Close();
		}

		private void page0Tree_AfterCheck(object sender, TreeViewEventArgs e)
		{
            // AfterCheck also fires for changes made in code, so All Hidden on page 1 and a
            // hide_in_tree=True line for this table also end up here. Rechecking raises AfterCheck
            // again with Checked true, which fails this test, so there is no loop.
            if ((e.Node.Name == "ResourceIOTable") && (e.Node.Checked == false))
            {
                //this is a required column for the system to run properly, cannot be checked off
                e.Node.Checked = true;
                MessageBox.Show(e.Node.Text + " is mandatory and must remain checked", "Tally System Console 3.8", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
		}

		private void menuInterfaceTree_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// If child node layer is already unchecked (and the child node is selected, i.e. e.Node.Checked = true) then
			// check parent node

			if (e.Node.Checked == true)
			{
				// Only a leaf pulls its parent on. Checking a group node leaves its children as
				// they are. The parent's own AfterCheck stops here because it has children.
				if (e.Node.Nodes.Count == 0)
				{
					// Checking one item, such as Copy under an unchecked Edit, turns Edit on but
					// leaves the Menu root as it was, because Edit has children.
					if (e.Node.Parent != null)
						e.Node.Parent.Checked = true;
				}
			}
			// Set for every change, including those made by SetNodeChecked and by the loader. This
			// is why NewCustomInterface and the open handler clear it afterwards.
			_modified = true;
		}

		/// <summary>
		/// Tab i + 1 holds page i, so captions are renumbered after a page is closed from the
		/// middle. Closing page 2 of 3 makes the old page 3 read "Page 2".
		/// </summary>
		private void UpdateTableTabNames()
		{
			// Expects the tab control to hold the menu tab followed by exactly _tablePages table
			// tabs.
			for (int i = 0; i < _tablePages; i++)
			{
				customInterfaceTabControl.TabPages[i + 1].Text = "Table Columns - Page " + (i + 1);
			}
		}

		/// <summary>
		/// Refreshes both read-only boxes from file and Config.CustomInterfaceFile; it is called
		/// after each change to either value.
		/// </summary>
		private void UpdateFileName()
        {
            this.fileLabel.Text = "Current loaded interface file: ";
            // file is empty after a reset, and it stays empty after a failed open.
            if (String.IsNullOrEmpty(this.file))
            {
                this.fileLabel.Text = "** NONE **";
            }
            else
            {
                String tempStr = this.file;
                // Only the part after the last backslash is shown, so a path ending in studio.ini
                // shows "studio.ini". With no backslash the whole string is shown.
                int index = tempStr.LastIndexOf('\\');
                if (index >= 0)
                {
                    tempStr = tempStr.Substring(index + 1);
                }
                this.fileLabel.Text = tempStr;
            }

            // Config.CustomInterfaceFile is the startup choice, which may differ from the file
            // currently loaded here.
            if (!String.IsNullOrEmpty(Config.CustomInterfaceFile))
            {
                // Shown as the full path, unlike the loaded file name above.
                this.interfaceOnStartup.Text = Config.CustomInterfaceFile;
            }
            else
            {
                this.interfaceOnStartup.Text = "** NONE **";
            }
		}

		private void customInterfaceTabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			int selectedIndex = customInterfaceTabControl.SelectedIndex;
			// ImageIndex holds a CloseButtonStyle value: 0 selected, 1 unselected, 2 highlighted.
			// The menu tab keeps -1 and so never shows a close mark.
			if (customInterfaceTabControl.TabPages[selectedIndex].ImageIndex > -1)
				customInterfaceTabControl.TabPages[selectedIndex].ImageIndex = 0;

			for (int i = 0; i < _tablePages; i++)
			{
				// Every table tab except the selected one goes back to the unselected mark.
				if (i + 1 != selectedIndex)
					customInterfaceTabControl.TabPages[i + 1].ImageIndex = 1;
			}

			// The note depends only on whether the menu tab is the one shown.
			if (selectedIndex == 0)
				notesLabel.Text = "Mark the menu items / tab pages that you want visible with a checkmark";
			else
				notesLabel.Text = "Mark the table columns that you want visible with a checkmark";
		}

		private bool NewCustomInterface()
		{
			// Yes saves first and gives up if the save is cancelled or fails. No discards the
			// changes, and Cancel aborts. A false return keeps callers from closing the form or
			// opening another file.
			if (_modified == true)
			{
                // Reached after any menu-tree AfterCheck since the last reset, save or open.
                DialogResult result = MessageBox.Show("Current customization was modified.  Do you wish to save this first?", "Save Customization", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    if (SaveCustomInterfaceFile() == false)
                    {
                        MessageBox.Show("Customized interface was not saved", "Save Customization", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                }
                else if (result == DialogResult.Cancel)
                    return false;
			}

            // Pages are removed from the end. After the decrement, _tablePages is the list index
            // of the last page, and its tab sits one further right because tab 0 is the menu.
            // Example: with 3 pages, the first pass removes pageList[2] and tab 3.
            while (_tablePages > 1)
            {
                _tablePages--;
                pageList.RemoveAt(_tablePages);
                customInterfaceTabControl.Controls.Remove(customInterfaceTabControl.TabPages[_tablePages + 1]);
            }

			// With one page left, this only resets the Page 1 caption.
			UpdateTableTabNames();
			SetNodeChecked(menuInterfaceTree.Nodes["Menu"].Nodes, true);
			SetNodeChecked(menuInterfaceTree.Nodes["TabbedPages"].Nodes, true);
			menuInterfaceTree.Nodes["Menu"].Checked = true;
			menuInterfaceTree.Nodes["TabbedPages"].Checked = true;
            // No file is loaded after a reset, so there is nothing to set as the startup
            // interface.
            this.useCustomInterfaceButton.Enabled = false;
			// Only pageList[0] remains at this point, so every table and column on the single page
			// becomes visible.
			SetNodeChecked(pageList[0].Nodes, true);
			// Selecting tab 0 raises SelectedIndexChanged when the index changes, which restores
			// the close marks and the menu note.
			customInterfaceTabControl.SelectedIndex = 0;
			// Cleared only after the trees are reset, since every SetNodeChecked call above raises
			// menuInterfaceTree_AfterCheck and sets it again.
			_modified = false;
            // Cleared here, so the UpdateFileName call below shows ** NONE ** as the loaded file.
            file = "";

            UpdateFileName();

            // True whenever the reset ran, whether or not a save came first.
            return true;
		}

		private void newCustomInterfaceButton_Click(object sender, EventArgs e)
		{
			// The result is ignored; if the operator cancels the prompt, nothing changes.
			NewCustomInterface();
		}


		private void customInterfaceTabControl_MouseMove(object sender, MouseEventArgs e)
		{
			// Only the selected tab's mark is tested, so hovering the mark of an unselected tab
			// changes nothing.
			int selectedIndex = customInterfaceTabControl.SelectedIndex;
			if (customInterfaceTabControl.TabPages[selectedIndex].ImageIndex > -1)
			{
				Rectangle rc = customInterfaceTabControl.GetTabRect(selectedIndex);
                // The close mark's hit box is 14 pixels wide and ends 18 pixels before the tab's
                // right edge. For a tab at X = 100 that is 150 wide, it spans 218 to 231.
                // MouseClick uses the same numbers, so change both together.
                rc.X = rc.X + rc.Width - 14 - 14 - 4;
				rc.Width = 14;

                if (rc.Contains(e.Location))
				{
					customInterfaceTabControl.TabPages[selectedIndex].ImageIndex = (int)CloseButtonStyle.HIGHLIGHTED;
					return;
				}
				// Outside the hit box the mark goes back to SELECTED, so the image is set again on
				// every mouse move the tab control receives.
				customInterfaceTabControl.TabPages[selectedIndex].ImageIndex = (int)CloseButtonStyle.SELECTED;
			}
		}


		private void customInterfaceTabControl_MouseLeave(object sender, EventArgs e)
		{
			int selectedIndex = customInterfaceTabControl.SelectedIndex;
			if (customInterfaceTabControl.TabPages[selectedIndex].ImageIndex > -1)
			{
				// Clears a HIGHLIGHTED mark left behind when the pointer leaves the control from
				// inside the hit box.
				customInterfaceTabControl.TabPages[selectedIndex].ImageIndex = (int)CloseButtonStyle.SELECTED;
			}
		}

		private void customInterfaceTabControl_MouseClick(object sender, MouseEventArgs e)
		{
            int selectedIndex = customInterfaceTabControl.SelectedIndex;
			if (customInterfaceTabControl.TabPages[selectedIndex].ImageIndex > -1)
			{
				Rectangle rc = customInterfaceTabControl.GetTabRect(selectedIndex);
                rc.X = rc.X + rc.Width - 14 - 14 - 4;
                rc.Width = 14;
				// The last remaining table page cannot be closed, which keeps _tablePages at least
				// 1 and pageList[0] present.
				if (rc.Contains(e.Location) && _tablePages>1)
				{
                    _tablePages--;
					// The removed tab is never the menu tab, because its ImageIndex of -1 fails
					// the test above.
					customInterfaceTabControl.Controls.Remove(customInterfaceTabControl.TabPages[selectedIndex]);
					// Tab selectedIndex shows pageList[selectedIndex - 1]. The count, the tab and
					// the list entry are dropped together to keep _tablePages equal to
					// pageList.Count.
					pageList.RemoveAt(selectedIndex - 1);
                    // Captions of the tabs that remain are renumbered after the removal.
                    UpdateTableTabNames();
				}
			}
		}

		private void customInterfaceTabControl_MouseDown(object sender, MouseEventArgs e)
		{
		}



		/// <summary>
		/// Shown is raised once per form instance, so these nodes and section pairs are added once.
		/// It runs after the constructor has reset to a single page. Only page0Tree gets the nodes
		/// here; pages added later clone them.
		/// </summary>
		private void frmCustomInterface_Shown(object sender, EventArgs e)
		{
			// One-based device counter used to build node Names such as device1Inputs,
			// device1Outputs and device2Inputs.
			int index = 0;
			// Device nodes go straight after ResourceIOTable, two per device, in list order.
			// Example: with ResourceIOTable at index 10, device 1 takes 11 and 12 and device 2
			// takes 13 and 14.
			int Index = page0Tree.Nodes["ResourceIOTable"].Index + 1;

			// With no devices the loop does nothing, and tableNodeKeywordPairs keeps its 24 fixed
			// pairs.
			foreach (AvailableResourceDeviceInfo resourceInfo in frmTallySystem.availableResourceDevices.AvailabilityList)
			{
                index++;
                // The same string becomes the nodeName of the device's section pair below, so that
                // section maps back to this node.
                String inputItemString = "device" + index + "Inputs";
				TreeNode child = page0Tree.Nodes.Insert(Index, inputItemString, resourceInfo.AvailableDeviceName + " - Inputs");
				// These are top-level nodes, and CloneTreeView copies top-level NodeFont, so added
				// pages show the device tables in the same font.
				child.NodeFont = new Font("Microsoft Sans Serif", 8, FontStyle.Bold);
                // Device tables start visible, matching the state NewCustomInterface leaves the
                // rest of the page in.
                child.Checked = true;
				resourceDeviceList.Add(child);

                String outputItemString = "device" + index + "Outputs";
                // Index + 1 places the outputs node directly after the inputs node just inserted.
                child = page0Tree.Nodes.Insert(Index + 1, outputItemString, resourceInfo.AvailableDeviceName  + " - Outputs");
				child.NodeFont = new Font("Microsoft Sans Serif", 8, FontStyle.Bold);
                child.Checked = true;
				resourceDeviceList.Add(child);

                // tableNodeKeywordPairs is replaced by a copy two entries longer for each device,
                // so SaveTableAndColumns writes a section for each device table after the fixed
                // ones. The section name includes the device name. In a file saved with other
                // devices, those sections match no node name on load and their lines are skipped.
                // These tables have no column nodes and no entries in tableColumnTree, so their
                // hide_columns lines stay empty.
                NodeKeywordPair[] tables = new NodeKeywordPair[tableNodeKeywordPairs.Length + 2];
                // CopyTo keeps the existing pairs first, so each device's sections come after the
                // fixed 24 and after any earlier device.
                tableNodeKeywordPairs.CopyTo(tables, 0);
                // For a device named Router A, the sections are [resource input items - device
                // Router A] and [resource output items - device Router A].
                tables[tables.Length-2] = new NodeKeywordPair("resource input items - device " + resourceInfo.AvailableDeviceName, inputItemString);
                tables[tables.Length-1] = new NodeKeywordPair("resource output items - device " + resourceInfo.AvailableDeviceName, outputItemString);
                tableNodeKeywordPairs = tables;

				// Steps past the two nodes just inserted so the next device follows them.
				Index+=2;
			}
        }

        /// <summary>
        /// KeyPreview is on, so Escape closes the form from any control, without the save prompt
        /// that the Close button gives.
        /// </summary>
        private void frmCustomInterface_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Stores the full path; fileLabel shows only the file name.
        /// </summary>
        private void useCustomInterfaceButton_Click(object sender, EventArgs e)
        {            
            // The file is neither reloaded nor checked here; only its path is stored.
            if (MessageBox.Show("Use this custom interface the next time the application is started?", "Use Custom Interface", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Config.CustomInterfaceFile = this.file;
            }
            // Runs after No as well, so the startup box is refreshed either way.
            UpdateFileName();
        }

        private void clearCustomInterfaceButton_Click(object sender, EventArgs e)
        {
            // An empty path means no custom interface at startup, which UpdateFileName shows as **
            // NONE **.
            Config.CustomInterfaceFile = "";
            UpdateFileName();
        }

        /// <summary>
        /// Disposes the components container, which owns imageList1; the base class then disposes
        /// the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each tree node's Name is the key used by the keyword tables and tableColumnTree; Text is
        /// only what the operator sees. Renaming a Name breaks its lookups.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCustomInterface));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("New");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Open");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Open Backup On TSI");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Open Downloaded Backup File");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Merge");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Merge As Read-Only");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Merge Libraries");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Import");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Save");
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Save As");
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Connect to TSI System(s)");
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("Update TSI Configuration");
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Update Selected TSI Configuration");
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Validate Configuration");
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Properties");
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Most Recently Used Files");
            System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("Exit");
            System.Windows.Forms.TreeNode treeNode18 = new System.Windows.Forms.TreeNode("File", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode13,
            treeNode14,
            treeNode15,
            treeNode16,
            treeNode17});
            System.Windows.Forms.TreeNode treeNode19 = new System.Windows.Forms.TreeNode("Cell");
            System.Windows.Forms.TreeNode treeNode20 = new System.Windows.Forms.TreeNode("Copy");
            System.Windows.Forms.TreeNode treeNode21 = new System.Windows.Forms.TreeNode("Paste");
            System.Windows.Forms.TreeNode treeNode22 = new System.Windows.Forms.TreeNode("Remove Row");
            System.Windows.Forms.TreeNode treeNode23 = new System.Windows.Forms.TreeNode("Remove Column");
            System.Windows.Forms.TreeNode treeNode24 = new System.Windows.Forms.TreeNode("Select All");
            System.Windows.Forms.TreeNode treeNode25 = new System.Windows.Forms.TreeNode("Edit", new System.Windows.Forms.TreeNode[] {
            treeNode19,
            treeNode20,
            treeNode21,
            treeNode22,
            treeNode23,
            treeNode24});
            System.Windows.Forms.TreeNode treeNode26 = new System.Windows.Forms.TreeNode("Row");
            System.Windows.Forms.TreeNode treeNode27 = new System.Windows.Forms.TreeNode("Column");
            System.Windows.Forms.TreeNode treeNode28 = new System.Windows.Forms.TreeNode("Replicated Row");
            System.Windows.Forms.TreeNode treeNode29 = new System.Windows.Forms.TreeNode("Replicated Rows (n) Times");
            System.Windows.Forms.TreeNode treeNode30 = new System.Windows.Forms.TreeNode("Use Command Window");
            System.Windows.Forms.TreeNode treeNode31 = new System.Windows.Forms.TreeNode("Insert", new System.Windows.Forms.TreeNode[] {
            treeNode26,
            treeNode27,
            treeNode28,
            treeNode29,
            treeNode30});
            System.Windows.Forms.TreeNode treeNode32 = new System.Windows.Forms.TreeNode("Navigate to Left Control");
            System.Windows.Forms.TreeNode treeNode33 = new System.Windows.Forms.TreeNode("Navigate to Right Control");
            System.Windows.Forms.TreeNode treeNode34 = new System.Windows.Forms.TreeNode("Navigate to Upper Control");
            System.Windows.Forms.TreeNode treeNode35 = new System.Windows.Forms.TreeNode("Navigate to Lower Control");
            System.Windows.Forms.TreeNode treeNode36 = new System.Windows.Forms.TreeNode("View", new System.Windows.Forms.TreeNode[] {
            treeNode32,
            treeNode33,
            treeNode34,
            treeNode35});
            System.Windows.Forms.TreeNode treeNode37 = new System.Windows.Forms.TreeNode("UMD Direct Entry");
            System.Windows.Forms.TreeNode treeNode38 = new System.Windows.Forms.TreeNode("Clear TSI Backup Directory");
            System.Windows.Forms.TreeNode treeNode39 = new System.Windows.Forms.TreeNode("Backup Session to TSI");
            System.Windows.Forms.TreeNode treeNode40 = new System.Windows.Forms.TreeNode("Tools", new System.Windows.Forms.TreeNode[] {
            treeNode37,
            treeNode38,
            treeNode39});
            System.Windows.Forms.TreeNode treeNode41 = new System.Windows.Forms.TreeNode("Customize Interface");
            System.Windows.Forms.TreeNode treeNode42 = new System.Windows.Forms.TreeNode("Configuration");
            System.Windows.Forms.TreeNode treeNode43 = new System.Windows.Forms.TreeNode("Management", new System.Windows.Forms.TreeNode[] {
            treeNode41,
            treeNode42});
            System.Windows.Forms.TreeNode treeNode44 = new System.Windows.Forms.TreeNode("Tally System Console 3.8  Help");
            System.Windows.Forms.TreeNode treeNode45 = new System.Windows.Forms.TreeNode("Wizards");
            System.Windows.Forms.TreeNode treeNode46 = new System.Windows.Forms.TreeNode("TSI License Activation");
            System.Windows.Forms.TreeNode treeNode47 = new System.Windows.Forms.TreeNode("Help", new System.Windows.Forms.TreeNode[] {
            treeNode44,
            treeNode45,
            treeNode46});
            System.Windows.Forms.TreeNode treeNode48 = new System.Windows.Forms.TreeNode("Menu", new System.Windows.Forms.TreeNode[] {
            treeNode18,
            treeNode25,
            treeNode31,
            treeNode36,
            treeNode40,
            treeNode43,
            treeNode47});
            System.Windows.Forms.TreeNode treeNode49 = new System.Windows.Forms.TreeNode("Hardware");
            System.Windows.Forms.TreeNode treeNode50 = new System.Windows.Forms.TreeNode("UMDs");
            System.Windows.Forms.TreeNode treeNode51 = new System.Windows.Forms.TreeNode("GPIs");
            System.Windows.Forms.TreeNode treeNode52 = new System.Windows.Forms.TreeNode("I/O and Signals");
            System.Windows.Forms.TreeNode treeNode53 = new System.Windows.Forms.TreeNode("Plant Layout");
            System.Windows.Forms.TreeNode treeNode54 = new System.Windows.Forms.TreeNode("Tally Logic");
            System.Windows.Forms.TreeNode treeNode55 = new System.Windows.Forms.TreeNode("Tabbed Pages", new System.Windows.Forms.TreeNode[] {
            treeNode49,
            treeNode50,
            treeNode51,
            treeNode52,
            treeNode53,
            treeNode54});
            System.Windows.Forms.TreeNode treeNode56 = new System.Windows.Forms.TreeNode("Active");
            System.Windows.Forms.TreeNode treeNode57 = new System.Windows.Forms.TreeNode("Backup Config");
            System.Windows.Forms.TreeNode treeNode58 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode59 = new System.Windows.Forms.TreeNode("Interface #");
            System.Windows.Forms.TreeNode treeNode60 = new System.Windows.Forms.TreeNode("IP Address");
            System.Windows.Forms.TreeNode treeNode61 = new System.Windows.Forms.TreeNode("Network Name");
            System.Windows.Forms.TreeNode treeNode62 = new System.Windows.Forms.TreeNode("Tally System Interface Units", new System.Windows.Forms.TreeNode[] {
            treeNode56,
            treeNode57,
            treeNode58,
            treeNode59,
            treeNode60,
            treeNode61});
            System.Windows.Forms.TreeNode treeNode63 = new System.Windows.Forms.TreeNode("Device Name");
            System.Windows.Forms.TreeNode treeNode64 = new System.Windows.Forms.TreeNode("TSI Tally Controller Unit");
            System.Windows.Forms.TreeNode treeNode65 = new System.Windows.Forms.TreeNode("Type");
            System.Windows.Forms.TreeNode treeNode66 = new System.Windows.Forms.TreeNode("Level");
            System.Windows.Forms.TreeNode treeNode67 = new System.Windows.Forms.TreeNode("Protocol");
            System.Windows.Forms.TreeNode treeNode68 = new System.Windows.Forms.TreeNode("Port Name");
            System.Windows.Forms.TreeNode treeNode69 = new System.Windows.Forms.TreeNode("UMD Group Name (VIP)");
            System.Windows.Forms.TreeNode treeNode70 = new System.Windows.Forms.TreeNode("Address Block");
            System.Windows.Forms.TreeNode treeNode71 = new System.Windows.Forms.TreeNode("IP Address");
            System.Windows.Forms.TreeNode treeNode72 = new System.Windows.Forms.TreeNode("{ Port Configuration Panel }");
            System.Windows.Forms.TreeNode treeNode73 = new System.Windows.Forms.TreeNode("Comm Port Setup", new System.Windows.Forms.TreeNode[] {
            treeNode63,
            treeNode64,
            treeNode65,
            treeNode66,
            treeNode67,
            treeNode68,
            treeNode69,
            treeNode70,
            treeNode71,
            treeNode72});
            System.Windows.Forms.TreeNode treeNode74 = new System.Windows.Forms.TreeNode("Display Name");
            System.Windows.Forms.TreeNode treeNode75 = new System.Windows.Forms.TreeNode("Device Port");
            System.Windows.Forms.TreeNode treeNode76 = new System.Windows.Forms.TreeNode("ID/Serial #");
            System.Windows.Forms.TreeNode treeNode77 = new System.Windows.Forms.TreeNode("Section #");
            System.Windows.Forms.TreeNode treeNode78 = new System.Windows.Forms.TreeNode("Tally Area");
            System.Windows.Forms.TreeNode treeNode79 = new System.Windows.Forms.TreeNode("Monitoring Style");
            System.Windows.Forms.TreeNode treeNode80 = new System.Windows.Forms.TreeNode("Monitoring Description");
            System.Windows.Forms.TreeNode treeNode81 = new System.Windows.Forms.TreeNode("Text Override");
            System.Windows.Forms.TreeNode treeNode82 = new System.Windows.Forms.TreeNode("Live Display");
            System.Windows.Forms.TreeNode treeNode83 = new System.Windows.Forms.TreeNode("Raw Control");
            System.Windows.Forms.TreeNode treeNode84 = new System.Windows.Forms.TreeNode("Raw Expression");
            System.Windows.Forms.TreeNode treeNode85 = new System.Windows.Forms.TreeNode("Display Units", new System.Windows.Forms.TreeNode[] {
            treeNode74,
            treeNode75,
            treeNode76,
            treeNode77,
            treeNode78,
            treeNode79,
            treeNode80,
            treeNode81,
            treeNode82,
            treeNode83,
            treeNode84});
            System.Windows.Forms.TreeNode treeNode86 = new System.Windows.Forms.TreeNode("Device Name");
            System.Windows.Forms.TreeNode treeNode87 = new System.Windows.Forms.TreeNode("Device Port");
            System.Windows.Forms.TreeNode treeNode88 = new System.Windows.Forms.TreeNode("Type");
            System.Windows.Forms.TreeNode treeNode89 = new System.Windows.Forms.TreeNode("IP Address");
            System.Windows.Forms.TreeNode treeNode90 = new System.Windows.Forms.TreeNode("Serial #");
            System.Windows.Forms.TreeNode treeNode91 = new System.Windows.Forms.TreeNode("Size");
            System.Windows.Forms.TreeNode treeNode92 = new System.Windows.Forms.TreeNode("Address");
            System.Windows.Forms.TreeNode treeNode93 = new System.Windows.Forms.TreeNode("Parallel Interface Devices", new System.Windows.Forms.TreeNode[] {
            treeNode86,
            treeNode87,
            treeNode88,
            treeNode89,
            treeNode90,
            treeNode91,
            treeNode92});
            System.Windows.Forms.TreeNode treeNode94 = new System.Windows.Forms.TreeNode("GPI and RCP Inputs");
            System.Windows.Forms.TreeNode treeNode95 = new System.Windows.Forms.TreeNode("Send Virtual GPI Output");
            System.Windows.Forms.TreeNode treeNode96 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode97 = new System.Windows.Forms.TreeNode("Address");
            System.Windows.Forms.TreeNode treeNode98 = new System.Windows.Forms.TreeNode("Size");
            System.Windows.Forms.TreeNode treeNode99 = new System.Windows.Forms.TreeNode("Monitoring Style");
            System.Windows.Forms.TreeNode treeNode100 = new System.Windows.Forms.TreeNode("Monitoring Description");
            System.Windows.Forms.TreeNode treeNode101 = new System.Windows.Forms.TreeNode("Tally Area");
            System.Windows.Forms.TreeNode treeNode102 = new System.Windows.Forms.TreeNode("Live Display");
            System.Windows.Forms.TreeNode treeNode103 = new System.Windows.Forms.TreeNode("Raw Control");
            System.Windows.Forms.TreeNode treeNode104 = new System.Windows.Forms.TreeNode("Raw Expression");
            System.Windows.Forms.TreeNode treeNode105 = new System.Windows.Forms.TreeNode("Color");
            System.Windows.Forms.TreeNode treeNode106 = new System.Windows.Forms.TreeNode("GPI and RCP LED Outputs", new System.Windows.Forms.TreeNode[] {
            treeNode95,
            treeNode96,
            treeNode97,
            treeNode98,
            treeNode99,
            treeNode100,
            treeNode101,
            treeNode102,
            treeNode103,
            treeNode104,
            treeNode105});
            System.Windows.Forms.TreeNode treeNode107 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode108 = new System.Windows.Forms.TreeNode("Origin Device");
            System.Windows.Forms.TreeNode treeNode109 = new System.Windows.Forms.TreeNode("Origin IO");
            System.Windows.Forms.TreeNode treeNode110 = new System.Windows.Forms.TreeNode("{ Signal Input Columns }");
            System.Windows.Forms.TreeNode treeNode111 = new System.Windows.Forms.TreeNode("Signal Paths", new System.Windows.Forms.TreeNode[] {
            treeNode107,
            treeNode108,
            treeNode109,
            treeNode110});
            System.Windows.Forms.TreeNode treeNode112 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode113 = new System.Windows.Forms.TreeNode("Short Name");
            System.Windows.Forms.TreeNode treeNode114 = new System.Windows.Forms.TreeNode("Long Name");
            System.Windows.Forms.TreeNode treeNode115 = new System.Windows.Forms.TreeNode("Style A");
            System.Windows.Forms.TreeNode treeNode116 = new System.Windows.Forms.TreeNode("Style B");
            System.Windows.Forms.TreeNode treeNode117 = new System.Windows.Forms.TreeNode("Redirect");
            System.Windows.Forms.TreeNode treeNode118 = new System.Windows.Forms.TreeNode("Priority");
            System.Windows.Forms.TreeNode treeNode119 = new System.Windows.Forms.TreeNode("{ Source Input Columns }");
            System.Windows.Forms.TreeNode treeNode120 = new System.Windows.Forms.TreeNode("Sources", new System.Windows.Forms.TreeNode[] {
            treeNode112,
            treeNode113,
            treeNode114,
            treeNode115,
            treeNode116,
            treeNode117,
            treeNode118,
            treeNode119});
            System.Windows.Forms.TreeNode treeNode121 = new System.Windows.Forms.TreeNode("Alias");
            System.Windows.Forms.TreeNode treeNode122 = new System.Windows.Forms.TreeNode("Input Device");
            System.Windows.Forms.TreeNode treeNode123 = new System.Windows.Forms.TreeNode("Input Device IO");
            System.Windows.Forms.TreeNode treeNode124 = new System.Windows.Forms.TreeNode("Input Definitions", new System.Windows.Forms.TreeNode[] {
            treeNode121,
            treeNode122,
            treeNode123});
            System.Windows.Forms.TreeNode treeNode125 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode126 = new System.Windows.Forms.TreeNode("Output Device");
            System.Windows.Forms.TreeNode treeNode127 = new System.Windows.Forms.TreeNode("Output Device IO");
            System.Windows.Forms.TreeNode treeNode128 = new System.Windows.Forms.TreeNode("Control Style");
            System.Windows.Forms.TreeNode treeNode129 = new System.Windows.Forms.TreeNode("Control Style Description");
            System.Windows.Forms.TreeNode treeNode130 = new System.Windows.Forms.TreeNode("Raw Control");
            System.Windows.Forms.TreeNode treeNode131 = new System.Windows.Forms.TreeNode("Raw Expression");
            System.Windows.Forms.TreeNode treeNode132 = new System.Windows.Forms.TreeNode("Destination Definitions", new System.Windows.Forms.TreeNode[] {
            treeNode125,
            treeNode126,
            treeNode127,
            treeNode128,
            treeNode129,
            treeNode130,
            treeNode131});
            System.Windows.Forms.TreeNode treeNode133 = new System.Windows.Forms.TreeNode("I/O Name");
            System.Windows.Forms.TreeNode treeNode134 = new System.Windows.Forms.TreeNode("Short Name");
            System.Windows.Forms.TreeNode treeNode135 = new System.Windows.Forms.TreeNode("Long Name");
            System.Windows.Forms.TreeNode treeNode136 = new System.Windows.Forms.TreeNode("Style A");
            System.Windows.Forms.TreeNode treeNode137 = new System.Windows.Forms.TreeNode("Style B");
            System.Windows.Forms.TreeNode treeNode138 = new System.Windows.Forms.TreeNode("Input Type");
            System.Windows.Forms.TreeNode treeNode139 = new System.Windows.Forms.TreeNode("Redirect");
            System.Windows.Forms.TreeNode treeNode140 = new System.Windows.Forms.TreeNode("Priority");
            System.Windows.Forms.TreeNode treeNode141 = new System.Windows.Forms.TreeNode("Router/Switcher IO Names", new System.Windows.Forms.TreeNode[] {
            treeNode133,
            treeNode134,
            treeNode135,
            treeNode136,
            treeNode137,
            treeNode138,
            treeNode139,
            treeNode140});
            System.Windows.Forms.TreeNode treeNode142 = new System.Windows.Forms.TreeNode("Tally Areas");
            System.Windows.Forms.TreeNode treeNode143 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode144 = new System.Windows.Forms.TreeNode("Status");
            System.Windows.Forms.TreeNode treeNode145 = new System.Windows.Forms.TreeNode("Monitor Walls/RCP Layout Info", new System.Windows.Forms.TreeNode[] {
            treeNode143,
            treeNode144});
            System.Windows.Forms.TreeNode treeNode146 = new System.Windows.Forms.TreeNode("[Layouts] Monitor Wall");
            System.Windows.Forms.TreeNode treeNode147 = new System.Windows.Forms.TreeNode("[Layouts] Remote Control Panels");
            System.Windows.Forms.TreeNode treeNode148 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode149 = new System.Windows.Forms.TreeNode("Monitoring Style");
            System.Windows.Forms.TreeNode treeNode150 = new System.Windows.Forms.TreeNode("Assigned Macros");
            System.Windows.Forms.TreeNode treeNode151 = new System.Windows.Forms.TreeNode("Comments");
            System.Windows.Forms.TreeNode treeNode152 = new System.Windows.Forms.TreeNode("RCP Button Groups", new System.Windows.Forms.TreeNode[] {
            treeNode148,
            treeNode149,
            treeNode150,
            treeNode151});
            System.Windows.Forms.TreeNode treeNode153 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode154 = new System.Windows.Forms.TreeNode("Value");
            System.Windows.Forms.TreeNode treeNode155 = new System.Windows.Forms.TreeNode("Comment");
            System.Windows.Forms.TreeNode treeNode156 = new System.Windows.Forms.TreeNode("RCP Button Group Properties", new System.Windows.Forms.TreeNode[] {
            treeNode153,
            treeNode154,
            treeNode155});
            System.Windows.Forms.TreeNode treeNode157 = new System.Windows.Forms.TreeNode("[Layouts] Tally Maps");
            System.Windows.Forms.TreeNode treeNode158 = new System.Windows.Forms.TreeNode("Input Name");
            System.Windows.Forms.TreeNode treeNode159 = new System.Windows.Forms.TreeNode("Control Style");
            System.Windows.Forms.TreeNode treeNode160 = new System.Windows.Forms.TreeNode("Description");
            System.Windows.Forms.TreeNode treeNode161 = new System.Windows.Forms.TreeNode("Assigned Output Device Type");
            System.Windows.Forms.TreeNode treeNode162 = new System.Windows.Forms.TreeNode("Raw Control");
            System.Windows.Forms.TreeNode treeNode163 = new System.Windows.Forms.TreeNode("Raw Expression");
            System.Windows.Forms.TreeNode treeNode164 = new System.Windows.Forms.TreeNode("Tally Map Inputs", new System.Windows.Forms.TreeNode[] {
            treeNode158,
            treeNode159,
            treeNode160,
            treeNode161,
            treeNode162,
            treeNode163});
            System.Windows.Forms.TreeNode treeNode165 = new System.Windows.Forms.TreeNode("Style Name");
            System.Windows.Forms.TreeNode treeNode166 = new System.Windows.Forms.TreeNode("Style Type");
            System.Windows.Forms.TreeNode treeNode167 = new System.Windows.Forms.TreeNode("Default For");
            System.Windows.Forms.TreeNode treeNode168 = new System.Windows.Forms.TreeNode("Control Expression");
            System.Windows.Forms.TreeNode treeNode169 = new System.Windows.Forms.TreeNode("Tally Mapper Control Expression");
            System.Windows.Forms.TreeNode treeNode170 = new System.Windows.Forms.TreeNode("Description");
            System.Windows.Forms.TreeNode treeNode171 = new System.Windows.Forms.TreeNode("Comment");
            System.Windows.Forms.TreeNode treeNode172 = new System.Windows.Forms.TreeNode("UMD Control Expressions", new System.Windows.Forms.TreeNode[] {
            treeNode165,
            treeNode166,
            treeNode167,
            treeNode168,
            treeNode169,
            treeNode170,
            treeNode171});
            System.Windows.Forms.TreeNode treeNode173 = new System.Windows.Forms.TreeNode("Style Name");
            System.Windows.Forms.TreeNode treeNode174 = new System.Windows.Forms.TreeNode("Style Type");
            System.Windows.Forms.TreeNode treeNode175 = new System.Windows.Forms.TreeNode("Default For");
            System.Windows.Forms.TreeNode treeNode176 = new System.Windows.Forms.TreeNode("Control Expression");
            System.Windows.Forms.TreeNode treeNode177 = new System.Windows.Forms.TreeNode("Tally Mapper Control Expression");
            System.Windows.Forms.TreeNode treeNode178 = new System.Windows.Forms.TreeNode("Description");
            System.Windows.Forms.TreeNode treeNode179 = new System.Windows.Forms.TreeNode("Tally Mapper Input Label");
            System.Windows.Forms.TreeNode treeNode180 = new System.Windows.Forms.TreeNode("Comment");
            System.Windows.Forms.TreeNode treeNode181 = new System.Windows.Forms.TreeNode("GPI Control Expressions", new System.Windows.Forms.TreeNode[] {
            treeNode173,
            treeNode174,
            treeNode175,
            treeNode176,
            treeNode177,
            treeNode178,
            treeNode179,
            treeNode180});
            System.Windows.Forms.TreeNode treeNode182 = new System.Windows.Forms.TreeNode("Style Name");
            System.Windows.Forms.TreeNode treeNode183 = new System.Windows.Forms.TreeNode("Default For");
            System.Windows.Forms.TreeNode treeNode184 = new System.Windows.Forms.TreeNode("Style Type");
            System.Windows.Forms.TreeNode treeNode185 = new System.Windows.Forms.TreeNode("Control Expression");
            System.Windows.Forms.TreeNode treeNode186 = new System.Windows.Forms.TreeNode("Tally Mapper Control Expression");
            System.Windows.Forms.TreeNode treeNode187 = new System.Windows.Forms.TreeNode("Description");
            System.Windows.Forms.TreeNode treeNode188 = new System.Windows.Forms.TreeNode("Tally Mapper Input Label");
            System.Windows.Forms.TreeNode treeNode189 = new System.Windows.Forms.TreeNode("RCP Button Label");
            System.Windows.Forms.TreeNode treeNode190 = new System.Windows.Forms.TreeNode("Comment");
            System.Windows.Forms.TreeNode treeNode191 = new System.Windows.Forms.TreeNode("LED Control Expressions", new System.Windows.Forms.TreeNode[] {
            treeNode182,
            treeNode183,
            treeNode184,
            treeNode185,
            treeNode186,
            treeNode187,
            treeNode188,
            treeNode189,
            treeNode190});
            System.Windows.Forms.TreeNode treeNode192 = new System.Windows.Forms.TreeNode("Style Name");
            System.Windows.Forms.TreeNode treeNode193 = new System.Windows.Forms.TreeNode("Control Expression");
            System.Windows.Forms.TreeNode treeNode194 = new System.Windows.Forms.TreeNode("Tally Mapper Control Expression");
            System.Windows.Forms.TreeNode treeNode195 = new System.Windows.Forms.TreeNode("Description");
            System.Windows.Forms.TreeNode treeNode196 = new System.Windows.Forms.TreeNode("Comment");
            System.Windows.Forms.TreeNode treeNode197 = new System.Windows.Forms.TreeNode("Crosspoint Control Expressions", new System.Windows.Forms.TreeNode[] {
            treeNode192,
            treeNode193,
            treeNode194,
            treeNode195,
            treeNode196});
            System.Windows.Forms.TreeNode treeNode198 = new System.Windows.Forms.TreeNode("Name");
            System.Windows.Forms.TreeNode treeNode199 = new System.Windows.Forms.TreeNode("Control Expression");
            System.Windows.Forms.TreeNode treeNode200 = new System.Windows.Forms.TreeNode("Comment");
            System.Windows.Forms.TreeNode treeNode201 = new System.Windows.Forms.TreeNode("Subroutines", new System.Windows.Forms.TreeNode[] {
            treeNode198,
            treeNode199,
            treeNode200});
            this.OKCustomInterfaceButton = new Glass.GlassButton();
            this.AddNewTablePageButton = new Glass.GlassButton();
            this.openCustomInterfaceButton = new Glass.GlassButton();
            this.saveCustomInterfaceButton = new Glass.GlassButton();
            this.startupLabel = new System.Windows.Forms.Label();
            this.newCustomInterfaceButton = new Glass.GlassButton();
            this.AllVisibleButton = new Glass.GlassButton();
            this.AllHiddenButton = new Glass.GlassButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.notesLabel = new System.Windows.Forms.Label();
            this.customInterfaceTabControl = new CSharpCustomTabControl.GardadexStyleTabControl();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.menuInterfaceTree = new System.Windows.Forms.TreeView();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.page0Tree = new System.Windows.Forms.TreeView();
            this.label6 = new System.Windows.Forms.Label();
            this.useCustomInterfaceButton = new Glass.GlassButton();
            this.clearCustomInterfaceButton = new Glass.GlassButton();
            this.label1 = new System.Windows.Forms.Label();
            this.fileLabel = new System.Windows.Forms.TextBox();
            this.interfaceOnStartup = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.customInterfaceTabControl.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKCustomInterfaceButton
            // 
            this.OKCustomInterfaceButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKCustomInterfaceButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKCustomInterfaceButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.OKCustomInterfaceButton.Location = new System.Drawing.Point(217, 679);
            this.OKCustomInterfaceButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.OKCustomInterfaceButton.Name = "OKCustomInterfaceButton";
            this.OKCustomInterfaceButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.OKCustomInterfaceButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.OKCustomInterfaceButton.ShowInnerBorder = false;
            this.OKCustomInterfaceButton.Size = new System.Drawing.Size(85, 30);
            this.OKCustomInterfaceButton.TabIndex = 4;
            this.OKCustomInterfaceButton.Text = "&Close";
            this.OKCustomInterfaceButton.Click += new System.EventHandler(this.OKCustomInterfaceButton_Click);
            // 
            // AddNewTablePageButton
            // 
            this.AddNewTablePageButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AddNewTablePageButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.AddNewTablePageButton.Location = new System.Drawing.Point(217, 605);
            this.AddNewTablePageButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.AddNewTablePageButton.Name = "AddNewTablePageButton";
            this.AddNewTablePageButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.AddNewTablePageButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.AddNewTablePageButton.ShowInnerBorder = false;
            this.AddNewTablePageButton.Size = new System.Drawing.Size(149, 24);
            this.AddNewTablePageButton.TabIndex = 7;
            this.AddNewTablePageButton.Text = "&Add New Table Page";
            this.AddNewTablePageButton.Click += new System.EventHandler(this.AddNewTablePageButton_Click);
            // 
            // openCustomInterfaceButton
            // 
            this.openCustomInterfaceButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.openCustomInterfaceButton.Location = new System.Drawing.Point(140, 110);
            this.openCustomInterfaceButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.openCustomInterfaceButton.Name = "openCustomInterfaceButton";
            this.openCustomInterfaceButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.openCustomInterfaceButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.openCustomInterfaceButton.ShowInnerBorder = false;
            this.openCustomInterfaceButton.Size = new System.Drawing.Size(105, 28);
            this.openCustomInterfaceButton.TabIndex = 8;
            this.openCustomInterfaceButton.Text = "Open Existing";
            this.openCustomInterfaceButton.Click += new System.EventHandler(this.openCustomInterfaceButton_Click);
            // 
            // saveCustomInterfaceButton
            // 
            this.saveCustomInterfaceButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.saveCustomInterfaceButton.Location = new System.Drawing.Point(253, 110);
            this.saveCustomInterfaceButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.saveCustomInterfaceButton.Name = "saveCustomInterfaceButton";
            this.saveCustomInterfaceButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.saveCustomInterfaceButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.saveCustomInterfaceButton.ShowInnerBorder = false;
            this.saveCustomInterfaceButton.Size = new System.Drawing.Size(105, 28);
            this.saveCustomInterfaceButton.TabIndex = 9;
            this.saveCustomInterfaceButton.Text = "Save To File";
            this.saveCustomInterfaceButton.Click += new System.EventHandler(this.saveCustomInterfaceButton_Click);
            // 
            // startupLabel
            // 
            this.startupLabel.AutoSize = true;
            this.startupLabel.BackColor = System.Drawing.Color.Transparent;
            this.startupLabel.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.startupLabel.Location = new System.Drawing.Point(24, 169);
            this.startupLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.startupLabel.Name = "startupLabel";
            this.startupLabel.Size = new System.Drawing.Size(238, 18);
            this.startupLabel.TabIndex = 18;
            this.startupLabel.Text = "Set Custom Interface On Startup";
            // 
            // newCustomInterfaceButton
            // 
            this.newCustomInterfaceButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.newCustomInterfaceButton.Location = new System.Drawing.Point(27, 110);
            this.newCustomInterfaceButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.newCustomInterfaceButton.Name = "newCustomInterfaceButton";
            this.newCustomInterfaceButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.newCustomInterfaceButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.newCustomInterfaceButton.ShowInnerBorder = false;
            this.newCustomInterfaceButton.Size = new System.Drawing.Size(105, 28);
            this.newCustomInterfaceButton.TabIndex = 12;
            this.newCustomInterfaceButton.Text = "Create New";
            this.newCustomInterfaceButton.Click += new System.EventHandler(this.newCustomInterfaceButton_Click);
            // 
            // AllVisibleButton
            // 
            this.AllVisibleButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AllVisibleButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.AllVisibleButton.Location = new System.Drawing.Point(35, 605);
            this.AllVisibleButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.AllVisibleButton.Name = "AllVisibleButton";
            this.AllVisibleButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.AllVisibleButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.AllVisibleButton.ShowInnerBorder = false;
            this.AllVisibleButton.Size = new System.Drawing.Size(88, 24);
            this.AllVisibleButton.TabIndex = 13;
            this.AllVisibleButton.Text = "All &Visible";
            this.AllVisibleButton.Click += new System.EventHandler(this.AllVisibleButton_Click);
            // 
            // AllHiddenButton
            // 
            this.AllHiddenButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AllHiddenButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.AllHiddenButton.Location = new System.Drawing.Point(126, 605);
            this.AllHiddenButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.AllHiddenButton.Name = "AllHiddenButton";
            this.AllHiddenButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.AllHiddenButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.AllHiddenButton.ShowInnerBorder = false;
            this.AllHiddenButton.Size = new System.Drawing.Size(88, 24);
            this.AllHiddenButton.TabIndex = 14;
            this.AllHiddenButton.Text = "All &Hidden";
            this.AllHiddenButton.Click += new System.EventHandler(this.AllHiddenButton_Click);
            // 
            // imageList1
            // 
            this.imageList1.Images.AddRange(new System.Drawing.Image[] { Properties.Resources.x_mark_12, Properties.Resources.x_mark_12, Properties.Resources.x_mark_12 });
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "x-mark-12.png");
            this.imageList1.Images.SetKeyName(1, "x-mark-12.png");
            this.imageList1.Images.SetKeyName(2, "x-mark-12.png");
            // 
            // notesLabel
            // 
            this.notesLabel.AutoSize = true;
            this.notesLabel.Location = new System.Drawing.Point(24, 281);
            this.notesLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.notesLabel.Name = "notesLabel";
            this.notesLabel.Size = new System.Drawing.Size(396, 15);
            this.notesLabel.TabIndex = 16;
            this.notesLabel.Text = "Mark the menu items / tab pages that you want visible with a checkmark";
            // 
            // customInterfaceTabControl
            // 
            this.customInterfaceTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.customInterfaceTabControl.Controls.Add(this.tabPage3);
            this.customInterfaceTabControl.Controls.Add(this.tabPage4);
            this.customInterfaceTabControl.ImageList = this.imageList1;
            this.customInterfaceTabControl.ItemSize = new System.Drawing.Size(0, 30);
            this.customInterfaceTabControl.Location = new System.Drawing.Point(27, 309);
            this.customInterfaceTabControl.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.customInterfaceTabControl.Name = "customInterfaceTabControl";
            this.customInterfaceTabControl.Padding = new System.Drawing.Point(9, 0);
            this.customInterfaceTabControl.SelectedIndex = 0;
            this.customInterfaceTabControl.Size = new System.Drawing.Size(460, 290);
            this.customInterfaceTabControl.TabIndex = 15;
            this.customInterfaceTabControl.SelectedIndexChanged += new System.EventHandler(this.customInterfaceTabControl_SelectedIndexChanged);
            this.customInterfaceTabControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.customInterfaceTabControl_MouseClick);
            this.customInterfaceTabControl.MouseLeave += new System.EventHandler(this.customInterfaceTabControl_MouseLeave);
            this.customInterfaceTabControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.customInterfaceTabControl_MouseMove);
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.tabPage3.Controls.Add(this.menuInterfaceTree);
            this.tabPage3.Location = new System.Drawing.Point(4, 34);
            this.tabPage3.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabPage3.Size = new System.Drawing.Size(452, 252);
            this.tabPage3.TabIndex = 0;
            this.tabPage3.Text = "Menu / Interface";
            // 
            // menuInterfaceTree
            // 
            this.menuInterfaceTree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(42)))), ((int)(((byte)(47)))));
            this.menuInterfaceTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.menuInterfaceTree.CheckBoxes = true;
            this.menuInterfaceTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.menuInterfaceTree.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menuInterfaceTree.ForeColor = System.Drawing.Color.White;
            this.menuInterfaceTree.Location = new System.Drawing.Point(4, 3);
            this.menuInterfaceTree.Margin = new System.Windows.Forms.Padding(0);
            this.menuInterfaceTree.Name = "menuInterfaceTree";
            treeNode1.Name = "NewMenu";
            treeNode1.Text = "New";
            treeNode2.Name = "OpenMenu";
            treeNode2.Text = "Open";
            treeNode3.Name = "OpenTSIBackupMenu";
            treeNode3.Text = "Open Backup On TSI";
            treeNode4.Name = "OpenLocalBackupMenu";
            treeNode4.Text = "Open Downloaded Backup File";
            treeNode5.Name = "MergeMenu";
            treeNode5.Text = "Merge";
            treeNode6.Name = "MergeReadOnlyMenu";
            treeNode6.Text = "Merge As Read-Only";
            treeNode7.Name = "MergeLibsMenu";
            treeNode7.Text = "Merge Libraries";
            treeNode8.Name = "ImportMenu";
            treeNode8.Text = "Import";
            treeNode9.Name = "SaveMenu";
            treeNode9.Text = "Save";
            treeNode10.Name = "SaveAsMenu";
            treeNode10.Text = "Save As";
            treeNode11.Name = "ConnectTSIMenu";
            treeNode11.Text = "Connect to TSI System(s)";
            treeNode12.Name = "UpdateTSIMenu";
            treeNode12.Text = "Update TSI Configuration";
            treeNode13.Name = "SelectedUpdateTSIMenu";
            treeNode13.Text = "Update Selected TSI Configuration";
            treeNode14.Name = "ValidateConfigMenu";
            treeNode14.Text = "Validate Configuration";
            treeNode15.Name = "PropertiesMenu";
            treeNode15.Text = "Properties";
            treeNode16.Name = "MRUMenu";
            treeNode16.Text = "Most Recently Used Files";
            treeNode17.Name = "ExitMenu";
            treeNode17.Text = "Exit";
            treeNode18.Name = "FileMenu";
            treeNode18.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode18.Text = "File";
            treeNode19.Name = "CurrentCellMenu";
            treeNode19.Text = "Cell";
            treeNode20.Name = "CopyMenu";
            treeNode20.Text = "Copy";
            treeNode21.Name = "PasteMenu";
            treeNode21.Text = "Paste";
            treeNode22.Name = "RemoveRowMenu";
            treeNode22.Text = "Remove Row";
            treeNode23.Name = "RemoveColumnMenu";
            treeNode23.Text = "Remove Column";
            treeNode24.Name = "SelectAllMenu";
            treeNode24.Text = "Select All";
            treeNode25.Name = "EditMenu";
            treeNode25.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode25.Text = "Edit";
            treeNode26.Name = "InsertRowMenu";
            treeNode26.Text = "Row";
            treeNode27.Name = "InsertColumnMenu";
            treeNode27.Text = "Column";
            treeNode28.Name = "ReplicatedRowMenu";
            treeNode28.Text = "Replicated Row";
            treeNode29.Name = "ReplicatedNRowsMenu";
            treeNode29.Text = "Replicated Rows (n) Times";
            treeNode30.Name = "CmdWindowMenu";
            treeNode30.Text = "Use Command Window";
            treeNode31.Name = "InsertMenu";
            treeNode31.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode31.Text = "Insert";
            treeNode32.Name = "NavLeftMenu";
            treeNode32.Text = "Navigate to Left Control";
            treeNode33.Name = "NavRightMenu";
            treeNode33.Text = "Navigate to Right Control";
            treeNode34.Name = "NavUpperMenu";
            treeNode34.Text = "Navigate to Upper Control";
            treeNode35.Name = "NavLowerMenu";
            treeNode35.Text = "Navigate to Lower Control";
            treeNode36.Name = "ViewMenu";
            treeNode36.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode36.Text = "View";
            treeNode37.Name = "UMDDirectEntryMenu";
            treeNode37.Text = "UMD Direct Entry";
            treeNode38.Name = "ClearTSIBackupDirectoryMenu";
            treeNode38.Text = "Clear TSI Backup Directory";
            treeNode39.Name = "BackupSessionMenu";
            treeNode39.Text = "Backup Session to TSI";
            treeNode40.Name = "ToolsMenu";
            treeNode40.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode40.Text = "Tools";
            treeNode41.Name = "CustomizeMenu";
            treeNode41.Text = "Customize Interface";
            treeNode42.Name = "ConfigMenu";
            treeNode42.Text = "Configuration";
            treeNode43.Name = "ManagementMenu";
            treeNode43.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode43.Text = "Management";
            treeNode44.Name = "Console2HelpMenu";
            treeNode44.Text = "Tally System Console 3.8  Help";
            treeNode45.Name = "WizardMenu";
            treeNode45.Text = "Wizards";
            treeNode46.Name = "LicenseActivationMenu";
            treeNode46.Text = "TSI License Activation";
            treeNode47.Name = "HelpMenu";
            treeNode47.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            treeNode47.Text = "Help";
            treeNode48.Name = "Menu";
            treeNode48.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode48.Text = "Menu";
            treeNode49.Name = "HardwareTab";
            treeNode49.Text = "Hardware";
            treeNode50.Name = "UMDTab";
            treeNode50.Text = "UMDs";
            treeNode51.Name = "GPITab";
            treeNode51.Text = "GPIs";
            treeNode52.Name = "SignalsTab";
            treeNode52.Text = "I/O and Signals";
            treeNode53.Name = "LayoutTab";
            treeNode53.Text = "Plant Layout";
            treeNode54.Name = "TallyLogicTab";
            treeNode54.Text = "Tally Logic";
            treeNode55.Name = "TabbedPages";
            treeNode55.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode55.Text = "Tabbed Pages";
            this.menuInterfaceTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode48,
            treeNode55});
            this.menuInterfaceTree.ShowPlusMinus = false;
            this.menuInterfaceTree.Size = new System.Drawing.Size(444, 246);
            this.menuInterfaceTree.TabIndex = 8;
            this.menuInterfaceTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.menuInterfaceTree_AfterCheck);
            this.menuInterfaceTree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.menuInterfaceTree_BeforeCollapse);
            // 
            // tabPage4
            // 
            this.tabPage4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.tabPage4.Controls.Add(this.page0Tree);
            this.tabPage4.ImageIndex = 1;
            this.tabPage4.Location = new System.Drawing.Point(4, 34);
            this.tabPage4.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.tabPage4.Size = new System.Drawing.Size(452, 252);
            this.tabPage4.TabIndex = 1;
            this.tabPage4.Text = "Table Columns - Page 1";
            // 
            // page0Tree
            // 
            this.page0Tree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(42)))), ((int)(((byte)(47)))));
            this.page0Tree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.page0Tree.CheckBoxes = true;
            this.page0Tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.page0Tree.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.page0Tree.ForeColor = System.Drawing.Color.White;
            this.page0Tree.Location = new System.Drawing.Point(4, 3);
            this.page0Tree.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.page0Tree.Name = "page0Tree";
            treeNode56.Name = "TSISystemColActive";
            treeNode56.Text = "Active";
            treeNode57.Name = "TSISystemColBackup";
            treeNode57.Text = "Backup Config";
            treeNode58.Name = "TSISystemColName";
            treeNode58.Text = "Name";
            treeNode59.Name = "TSISystemColInterfaceNum";
            treeNode59.Text = "Interface #";
            treeNode60.Name = "TSISystemColIPAddress";
            treeNode60.Text = "IP Address";
            treeNode61.Name = "TSISystemColNetworkName";
            treeNode61.Text = "Network Name";
            treeNode62.Name = "TSISystemTable";
            treeNode62.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            treeNode62.Text = "Tally System Interface Units";
            treeNode63.Name = "CommPortColName";
            treeNode63.Text = "Device Name";
            treeNode64.Name = "CommPortColTSI";
            treeNode64.Text = "TSI Tally Controller Unit";
            treeNode65.Name = "CommPortColType";
            treeNode65.Text = "Type";
            treeNode66.Name = "CommPortColLevel";
            treeNode66.Text = "Level";
            treeNode67.Name = "CommPortColProtocol";
            treeNode67.Text = "Protocol";
            treeNode68.Name = "CommPortColPortName";
            treeNode68.Text = "Port Name";
            treeNode69.Name = "CommPortColUMDGroupName";
            treeNode69.Text = "UMD Group Name (VIP)";
            treeNode70.Name = "CommPortColAddress";
            treeNode70.Text = "Address Block";
            treeNode71.Name = "CommPortColPrimaryIP";
            treeNode71.Text = "IP Address";
            treeNode72.Name = "CommPortConfigPanel";
            treeNode72.Text = "{ Port Configuration Panel }";
            treeNode73.Name = "CommPortTable";
            treeNode73.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode73.Text = "Comm Port Setup";
            treeNode74.Name = "DisplayColName";
            treeNode74.Text = "Display Name";
            treeNode75.Name = "DisplayColPort";
            treeNode75.Text = "Device Port";
            treeNode76.Name = "DisplayColSerial";
            treeNode76.Text = "ID/Serial #";
            treeNode77.Name = "DisplayColSection";
            treeNode77.Text = "Section #";
            treeNode78.Name = "DisplayColTallyArea";
            treeNode78.Text = "Tally Area";
            treeNode79.Name = "DisplayColMonitoringStyle";
            treeNode79.Text = "Monitoring Style";
            treeNode80.Name = "DisplayColMonitoringDesc";
            treeNode80.Text = "Monitoring Description";
            treeNode81.Name = "DisplayColTextOverride";
            treeNode81.Text = "Text Override";
            treeNode82.Name = "DisplayColLiveView";
            treeNode82.Text = "Live Display";
            treeNode83.Name = "DisplayColRawControl";
            treeNode83.Text = "Raw Control";
            treeNode84.Name = "DisplayColRawExpression";
            treeNode84.Text = "Raw Expression";
            treeNode85.Name = "DisplayUnitTable";
            treeNode85.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode85.Text = "Display Units";
            treeNode86.Name = "ParallelColName";
            treeNode86.Text = "Device Name";
            treeNode87.Name = "ParallelColPort";
            treeNode87.Text = "Device Port";
            treeNode88.Name = "ParallelColType";
            treeNode88.Text = "Type";
            treeNode89.Name = "ParallelColIPAddress";
            treeNode89.Text = "IP Address";
            treeNode90.Name = "ParallelColSerial";
            treeNode90.Text = "Serial #";
            treeNode91.Name = "ParallelColSize";
            treeNode91.Text = "Size";
            treeNode92.Name = "ParallelColAddress";
            treeNode92.Text = "Address";
            treeNode93.Name = "ParallelInterfaceTable";
            treeNode93.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode93.Text = "Parallel Interface Devices";
            treeNode94.Name = "GPIandRCPInputTable";
            treeNode94.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode94.Text = "GPI and RCP Inputs";
            treeNode95.Name = "GPIOutputColSendVirtual";
            treeNode95.Text = "Send Virtual GPI Output";
            treeNode96.Name = "GPIOutputColName";
            treeNode96.Text = "Name";
            treeNode97.Name = "GPIOutputColAddress";
            treeNode97.Text = "Address";
            treeNode98.Name = "GPIOutputColSize";
            treeNode98.Text = "Size";
            treeNode99.Name = "GPIOutputColMonitoringStyle";
            treeNode99.Text = "Monitoring Style";
            treeNode100.Name = "GPIOutputColMonitoringDesc";
            treeNode100.Text = "Monitoring Description";
            treeNode101.Name = "GPIOutputColTallyArea";
            treeNode101.Text = "Tally Area";
            treeNode102.Name = "GPIOutputColLiveDisp";
            treeNode102.Text = "Live Display";
            treeNode103.Name = "GPIOutputColRawControl";
            treeNode103.Text = "Raw Control";
            treeNode104.Name = "GPIOutputColRawExpression";
            treeNode104.Text = "Raw Expression";
            treeNode105.Name = "GPIOutputColColor";
            treeNode105.Text = "Color";
            treeNode106.Name = "GPIandRCPOutputTable";
            treeNode106.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode106.Text = "GPI and RCP LED Outputs";
            treeNode107.Name = "SignalColName";
            treeNode107.Text = "Name";
            treeNode108.Name = "SignalColOriginDevice";
            treeNode108.Text = "Origin Device";
            treeNode109.Name = "SignalColOriginIO";
            treeNode109.Text = "Origin IO";
            treeNode110.Name = "SignalColDynamic";
            treeNode110.Text = "{ Signal Input Columns }";
            treeNode111.Name = "InterconnectTable";
            treeNode111.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode111.Text = "Signal Paths";
            treeNode112.Name = "SourceColName";
            treeNode112.Text = "Name";
            treeNode113.Name = "SourceColShort";
            treeNode113.Text = "Short Name";
            treeNode114.Name = "SourceColLong";
            treeNode114.Text = "Long Name";
            treeNode115.Name = "SourceColStyleA";
            treeNode115.Text = "Style A";
            treeNode116.Name = "SourceColStyleB";
            treeNode116.Text = "Style B";
            treeNode117.Name = "SourceColRedirect";
            treeNode117.Text = "Redirect";
            treeNode118.Name = "SourceColPriority";
            treeNode118.Text = "Priority";
            treeNode119.Name = "SourceColDynamic";
            treeNode119.Text = "{ Source Input Columns }";
            treeNode120.Name = "SourceTable";
            treeNode120.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode120.Text = "Sources";
            treeNode121.Name = "InputDefColAlias";
            treeNode121.Text = "Alias";
            treeNode122.Name = "InputDefColDevice";
            treeNode122.Text = "Input Device";
            treeNode123.Name = "InputDefColDeviceIO";
            treeNode123.Text = "Input Device IO";
            treeNode124.Name = "InputDefinitionsTable";
            treeNode124.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode124.Text = "Input Definitions";
            treeNode125.Name = "DestColName";
            treeNode125.Text = "Name";
            treeNode126.Name = "DestColOutputDevice";
            treeNode126.Text = "Output Device";
            treeNode127.Name = "DestColOutputIO";
            treeNode127.Text = "Output Device IO";
            treeNode128.Name = "DestColStyle";
            treeNode128.Text = "Control Style";
            treeNode129.Name = "DestColStyleDesc";
            treeNode129.Text = "Control Style Description";
            treeNode130.Name = "DestColRawControl";
            treeNode130.Text = "Raw Control";
            treeNode131.Name = "DestColRawExpression";
            treeNode131.Text = "Raw Expression";
            treeNode132.Name = "DestinationTable";
            treeNode132.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode132.Text = "Destination Definitions";
            treeNode133.Name = "ResIOColName";
            treeNode133.Text = "I/O Name";
            treeNode134.Name = "ResIOColShort";
            treeNode134.Text = "Short Name";
            treeNode135.Name = "ResIOColLong";
            treeNode135.Text = "Long Name";
            treeNode136.Name = "ResIOColStyleA";
            treeNode136.Text = "Style A";
            treeNode137.Name = "ResIOColStyleB";
            treeNode137.Text = "Style B";
            treeNode138.Name = "ResIOColInputType";
            treeNode138.Text = "Input Type";
            treeNode139.Name = "ResIOColRedirect";
            treeNode139.Text = "Redirect";
            treeNode140.Name = "ResIOColPriority";
            treeNode140.Text = "Priority";
            treeNode141.Name = "ResourceIOTable";
            treeNode141.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode141.Text = "Router/Switcher IO Names";
            treeNode142.Name = "TallyAreasListTable";
            treeNode142.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode142.Text = "Tally Areas";
            treeNode143.Name = "MonitorWallColName";
            treeNode143.Text = "Name";
            treeNode144.Name = "MonitorWallColStatus";
            treeNode144.Text = "Status";
            treeNode145.Name = "LayoutTable";
            treeNode145.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode145.Text = "Monitor Walls/RCP Layout Info";
            treeNode146.Name = "MonitorWallLayouts";
            treeNode146.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode146.Text = "[Layouts] Monitor Wall";
            treeNode147.Name = "RCPLayouts";
            treeNode147.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode147.Text = "[Layouts] Remote Control Panels";
            treeNode148.Name = "RCPGroupColName";
            treeNode148.Text = "Name";
            treeNode149.Name = "RCPGroupColStyle";
            treeNode149.Text = "Monitoring Style";
            treeNode150.Name = "RCPGroupColAssigned";
            treeNode150.Text = "Assigned Macros";
            treeNode151.Name = "RCPGroupColComments";
            treeNode151.Text = "Comments";
            treeNode152.Name = "RCPButtonGroupTable";
            treeNode152.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode152.Text = "RCP Button Groups";
            treeNode153.Name = "MacroDefColName";
            treeNode153.Text = "Name";
            treeNode154.Name = "MacroDefColValue";
            treeNode154.Text = "Value";
            treeNode155.Name = "MacroDefColComment";
            treeNode155.Text = "Comment";
            treeNode156.Name = "RCPMacroTable";
            treeNode156.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode156.Text = "RCP Button Group Properties";
            treeNode157.Name = "TallyMapLayouts";
            treeNode157.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode157.Text = "[Layouts] Tally Maps";
            treeNode158.Name = "TallyMapInputsColName";
            treeNode158.Text = "Input Name";
            treeNode159.Name = "TallyMapInputsColStyle";
            treeNode159.Text = "Control Style";
            treeNode160.Name = "TallyMapInputsColDesc";
            treeNode160.Text = "Description";
            treeNode161.Name = "TallyMapInputsColOutDevType";
            treeNode161.Text = "Assigned Output Device Type";
            treeNode162.Name = "TallyMapInputsColRawControl";
            treeNode162.Text = "Raw Control";
            treeNode163.Name = "TallyMapInputsColRawExpression";
            treeNode163.Text = "Raw Expression";
            treeNode164.Name = "TallyMapInputsTable";
            treeNode164.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode164.Text = "Tally Map Inputs";
            treeNode165.Name = "UMDStatusExpName";
            treeNode165.Text = "Style Name";
            treeNode166.Name = "UMDStatusExpStyleType";
            treeNode166.Text = "Style Type";
            treeNode167.Name = "UMDStatusExpDefault";
            treeNode167.Text = "Default For";
            treeNode168.Name = "UMDStatusExpControlExp";
            treeNode168.Text = "Control Expression";
            treeNode169.Name = "UMDStatusExpTallyMapExp";
            treeNode169.Text = "Tally Mapper Control Expression";
            treeNode170.Name = "UMDStatusExpDesc";
            treeNode170.Text = "Description";
            treeNode171.Name = "UMDStatusExpComment";
            treeNode171.Text = "Comment";
            treeNode172.Name = "UMDStatusExpressionTable";
            treeNode172.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode172.Text = "UMD Control Expressions";
            treeNode173.Name = "GPIStatusExpName";
            treeNode173.Text = "Style Name";
            treeNode174.Name = "GPIStatusExpStyleType";
            treeNode174.Text = "Style Type";
            treeNode175.Name = "GPIStatusExpDefault";
            treeNode175.Text = "Default For";
            treeNode176.Name = "GPIStatusExpControlExp";
            treeNode176.Text = "Control Expression";
            treeNode177.Name = "GPIStatusExpTallyMapExp";
            treeNode177.Text = "Tally Mapper Control Expression";
            treeNode178.Name = "GPIStatusExpDesc";
            treeNode178.Text = "Description";
            treeNode179.Name = "GPIStatusExpTallyMapInputLbl";
            treeNode179.Text = "Tally Mapper Input Label";
            treeNode180.Name = "GPIStatusExpComment";
            treeNode180.Text = "Comment";
            treeNode181.Name = "GPIStatusExpressionTable";
            treeNode181.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode181.Text = "GPI Control Expressions";
            treeNode182.Name = "RCPStatusExpName";
            treeNode182.Text = "Style Name";
            treeNode183.Name = "RCPStatusExpDefault";
            treeNode183.Text = "Default For";
            treeNode184.Name = "RCPStatusExpStyleType";
            treeNode184.Text = "Style Type";
            treeNode185.Name = "RCPStatusExpControlExp";
            treeNode185.Text = "Control Expression";
            treeNode186.Name = "RCPStatusExpTallyMapExp";
            treeNode186.Text = "Tally Mapper Control Expression";
            treeNode187.Name = "RCPStatusExpDesc";
            treeNode187.Text = "Description";
            treeNode188.Name = "RCPStatusExpTallyMapInputLbl";
            treeNode188.Text = "Tally Mapper Input Label";
            treeNode189.Name = "RCPStatusExpBtnLbl";
            treeNode189.Text = "RCP Button Label";
            treeNode190.Name = "RCPStatusExpComment";
            treeNode190.Text = "Comment";
            treeNode191.Name = "RCPStatusExpressionTable";
            treeNode191.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode191.Text = "LED Control Expressions";
            treeNode192.Name = "CrosspointColName";
            treeNode192.Text = "Style Name";
            treeNode193.Name = "CrosspointColExpression";
            treeNode193.Text = "Control Expression";
            treeNode194.Name = "CrosspointColTallyMapExp";
            treeNode194.Text = "Tally Mapper Control Expression";
            treeNode195.Name = "CrosspointColDesc";
            treeNode195.Text = "Description";
            treeNode196.Name = "CrosspointColComment";
            treeNode196.Text = "Comment";
            treeNode197.Name = "CrosspointExpressionTable";
            treeNode197.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode197.Text = "Crosspoint Control Expressions";
            treeNode198.Name = "SubroutineColName";
            treeNode198.Text = "Name";
            treeNode199.Name = "SubroutineColExpression";
            treeNode199.Text = "Control Expression";
            treeNode200.Name = "SubroutineColComment";
            treeNode200.Text = "Comment";
            treeNode201.Name = "SubroutineTable";
            treeNode201.NodeFont = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold);
            treeNode201.Text = "Subroutines";
            this.page0Tree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode62,
            treeNode73,
            treeNode85,
            treeNode93,
            treeNode94,
            treeNode106,
            treeNode111,
            treeNode120,
            treeNode124,
            treeNode132,
            treeNode141,
            treeNode142,
            treeNode145,
            treeNode146,
            treeNode147,
            treeNode152,
            treeNode156,
            treeNode157,
            treeNode164,
            treeNode172,
            treeNode181,
            treeNode191,
            treeNode197,
            treeNode201});
            this.page0Tree.ShowPlusMinus = false;
            this.page0Tree.Size = new System.Drawing.Size(444, 246);
            this.page0Tree.TabIndex = 7;
            this.page0Tree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.page0Tree_AfterCheck);
            this.page0Tree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.page0Tree_BeforeCollapse);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(24, 52);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(159, 18);
            this.label6.TabIndex = 18;
            this.label6.Text = "Custom Interface File";
            // 
            // useCustomInterfaceButton
            // 
            this.useCustomInterfaceButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.useCustomInterfaceButton.Enabled = false;
            this.useCustomInterfaceButton.Location = new System.Drawing.Point(27, 229);
            this.useCustomInterfaceButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.useCustomInterfaceButton.Name = "useCustomInterfaceButton";
            this.useCustomInterfaceButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.useCustomInterfaceButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.useCustomInterfaceButton.ShowInnerBorder = false;
            this.useCustomInterfaceButton.Size = new System.Drawing.Size(105, 28);
            this.useCustomInterfaceButton.TabIndex = 14;
            this.useCustomInterfaceButton.Text = "Use Current";
            this.useCustomInterfaceButton.Click += new System.EventHandler(this.useCustomInterfaceButton_Click);
            // 
            // clearCustomInterfaceButton
            // 
            this.clearCustomInterfaceButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.clearCustomInterfaceButton.Location = new System.Drawing.Point(140, 229);
            this.clearCustomInterfaceButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.clearCustomInterfaceButton.Name = "clearCustomInterfaceButton";
            this.clearCustomInterfaceButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.clearCustomInterfaceButton.ShineColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.clearCustomInterfaceButton.ShowInnerBorder = false;
            this.clearCustomInterfaceButton.Size = new System.Drawing.Size(103, 28);
            this.clearCustomInterfaceButton.TabIndex = 20;
            this.clearCustomInterfaceButton.Text = "None";
            this.clearCustomInterfaceButton.Click += new System.EventHandler(this.clearCustomInterfaceButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 82);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(121, 15);
            this.label1.TabIndex = 24;
            this.label1.Text = "Loaded interface file:";
            // 
            // fileLabel
            // 
            this.fileLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.fileLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fileLabel.ForeColor = System.Drawing.Color.White;
            this.fileLabel.Location = new System.Drawing.Point(163, 80);
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.ReadOnly = true;
            this.fileLabel.Size = new System.Drawing.Size(257, 21);
            this.fileLabel.TabIndex = 25;
            // 
            // interfaceOnStartup
            // 
            this.interfaceOnStartup.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(42)))), ((int)(((byte)(42)))));
            this.interfaceOnStartup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.interfaceOnStartup.ForeColor = System.Drawing.Color.White;
            this.interfaceOnStartup.Location = new System.Drawing.Point(163, 199);
            this.interfaceOnStartup.Name = "interfaceOnStartup";
            this.interfaceOnStartup.ReadOnly = true;
            this.interfaceOnStartup.Size = new System.Drawing.Size(257, 21);
            this.interfaceOnStartup.TabIndex = 26;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(24, 201);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 15);
            this.label2.TabIndex = 27;
            this.label2.Text = "Startup interface file:";
            // 
            // frmCustomInterface
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(37)))), ((int)(((byte)(41)))));
            this.ClientSize = new System.Drawing.Size(516, 721);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.interfaceOnStartup);
            this.Controls.Add(this.fileLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.clearCustomInterfaceButton);
            this.Controls.Add(this.notesLabel);
            this.Controls.Add(this.startupLabel);
            this.Controls.Add(this.customInterfaceTabControl);
            this.Controls.Add(this.useCustomInterfaceButton);
            this.Controls.Add(this.AllHiddenButton);
            this.Controls.Add(this.AllVisibleButton);
            this.Controls.Add(this.newCustomInterfaceButton);
            this.Controls.Add(this.AddNewTablePageButton);
            this.Controls.Add(this.saveCustomInterfaceButton);
            this.Controls.Add(this.openCustomInterfaceButton);
            this.Controls.Add(this.OKCustomInterfaceButton);
            this.Font = new System.Drawing.Font("Arial", 9F);
            this.ForeColor = System.Drawing.Color.White;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "frmCustomInterface";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Custom Interface Manager";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(74)))), ((int)(((byte)(86)))));
            this.Shown += new System.EventHandler(this.frmCustomInterface_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCustomInterface_KeyDown);
            this.Controls.SetChildIndex(this.OKCustomInterfaceButton, 0);
            this.Controls.SetChildIndex(this.openCustomInterfaceButton, 0);
            this.Controls.SetChildIndex(this.saveCustomInterfaceButton, 0);
            this.Controls.SetChildIndex(this.AddNewTablePageButton, 0);
            this.Controls.SetChildIndex(this.newCustomInterfaceButton, 0);
            this.Controls.SetChildIndex(this.AllVisibleButton, 0);
            this.Controls.SetChildIndex(this.AllHiddenButton, 0);
            this.Controls.SetChildIndex(this.useCustomInterfaceButton, 0);
            this.Controls.SetChildIndex(this.customInterfaceTabControl, 0);
            this.Controls.SetChildIndex(this.startupLabel, 0);
            this.Controls.SetChildIndex(this.notesLabel, 0);
            this.Controls.SetChildIndex(this.clearCustomInterfaceButton, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.fileLabel, 0);
            this.Controls.SetChildIndex(this.interfaceOnStartup, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.customInterfaceTabControl.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

	}
}
