/*
 * Holds the field state of the main console window, a Windows Forms form declared as a partial
 * class, so only declarations appear here and the form's behaviour lives in other parts of the
 * same class. The fields fall into four kinds. Integer constants give tab positions, input and
 * output capacities, and tree icon positions. Static members are shared by every instance: the
 * function-key map, the TSI settings and firmware lookups, the merge mode and a reference back to
 * a form. Per-instance state tracks the current selection and edits, such as the current tally
 * area, monitor wall or tree node. The remaining fields are the menus, status labels, trees, grid
 * views, columns and configuration panels that make up the window. No non-constant field here has
 * an initializer, so every reference starts as null, every bool as false and every number as zero
 * until other code assigns it.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Net.Sockets;
using Renci.SshNet;
using Newtonsoft.Json;
using TSI4000Libraries;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static, so one map is shared by every form instance in the process, keyed by the Windows
        /// Forms Keys value. As a Dictionary it holds at most one FuncKeyLookupValue per key. Add
        /// throws on a repeated key, and the indexer throws KeyNotFoundException for a key with no
        /// entry, so lookups of unmapped keys need TryGetValue or ContainsKey.
        /// </summary>
        public static Dictionary<Keys, FuncKeyLookupValue> FuncKeyLookup;
        /// <summary>
        /// Starts at zero. As an int in the default unchecked context, it wraps to a negative value
        /// if it is ever incremented past 2,147,483,647.
        /// </summary>
        private int backupStatusBarItemCount;
        /// <summary>
        /// The value is negative, so it can never equal any of the tab constants below, which start
        /// at 0. That makes it a marker distinct from every tab position when positions are
        /// compared.
        /// </summary>
        private const int SESSION_VALIDATE_CONFIG_PANEL = -1;
        /// <summary>
        /// Paired with sourceDisplayThreadLock on the next line; the flag starts false.
        /// </summary>
        private bool sourceDisplayThreadRunning;
        /// <summary>
        /// Public and without an initializer, so it is null until assigned. A C# lock statement on
        /// a null reference throws ArgumentNullException. Because the field is public, code outside
        /// this class can take the same lock.
        /// </summary>
        public object sourceDisplayThreadLock;
        /// <summary>
        /// Same pairing as the source display fields: a flag starting false, followed by a public
        /// lock object that stays null until assigned.
        /// </summary>
        private bool umdDisplayThreadRunning;
        public object umdDisplayThreadLock;
        /// <summary>
        /// Each default capacity is one sixteenth of the matching maximum: 4096 / 256 = 16. Inputs
        /// and outputs use the same numbers at both levels, but they are separate constants, so
        /// editing one side does not change the other.
        /// </summary>
        private const int DEFAULT_MAX_INPUTS = 256;
        private const int DEFAULT_MAX_OUTPUTS = 256;
        private const int MAX_INPUTS = 4096;
        private const int MAX_OUTPUTS = 4096;
        /// <summary>
        /// These constants take every integer from 0 to 25 exactly once, in order, with no gaps or
        /// repeats: 26 values in all. Code that compares a tab position against them relies on that
        /// numbering. Inserting a tab in the middle therefore shifts every later value, whereas a
        /// new tab at the end would take 26.
        /// </summary>
        private const int SIGNALPATH_TAB = 0;
        private const int PORTS_TAB = 1;
        private const int UMD_TAB = 2;
        private const int GPI_OUT_TAB = 3;
        private const int TALLY_TAB = 4;
        private const int SOURCES_TAB = 5;
        private const int MONITOR_TAB = 6;
        private const int GPI4211_TAB = 7;
        private const int UMDGPI_EXPR_TAB = 8;
        private const int GLOB_EXPR_TAB = 9;
        /// <summary>
        /// BLANK_TAB is numbered 10, between the expression tabs and TSI_SYSTEMS_TAB, so it holds a
        /// position in the sequence like any other tab rather than sitting at the end.
        /// </summary>
        private const int BLANK_TAB = 10;
        private const int TSI_SYSTEMS_TAB = 11;
        private const int DESTINATIONS_TAB = 12;
        private const int OUTPUT_CTRL_TAB = 13;
        private const int RESOURCEIO_TAB = 14;
        private const int MACRO_EDITOR_TAB = 15;
        private const int MONITOR_WALL_LAYOUT_TAB = 16;
        private const int INPUT_DEFINITION_TAB = 17;
        private const int TALLY_AREAS_TAB = 18;
        private const int GPI_INPUT_DEFINITION_TAB = 19;
        private const int RCP_LAYOUT_TAB = 20;
        private const int RCP_BUTTON_GROUPS_TAB = 21;
        private const int TALLY_MAP_LAYOUT_TAB = 22;
        private const int TALLY_MAP_INPUTS_TAB = 23;
        private const int LCP_PROFILE_SETUP_AND_LAYOUT_TAB = 24;
        private const int LCP_PANEL_LAYOUTS_TAB = 25;
        /// <summary>
        /// An array with no initializer, so it is null until assigned; indexing it before then
        /// throws NullReferenceException.
        /// </summary>
        private Control[] deviceConfigurationPanelControls;
        /// <summary>
        /// These four static members are shared by all instances. TsiToReboot and TsiToLoad have
        /// the same type, so they can refer to two different settings entries or both to the same
        /// one.
        /// </summary>
        public static TSIOpenSettingsList TsiSettingsList;
        public static TSIOpenSettings TsiToReboot;
        public static TSIOpenSettings TsiToLoad;
        public static Tsi4000FirmwarePropertiesLookup TsiFirmware;
        /// <summary>
        /// Public, so other classes can read or set it directly; it starts false.
        /// </summary>
        public bool FormCloseInProgress;
        public TallyTypePredefStruct[] predefinedTallyTypes;
        private TallyArea currentTallyArea;
        private frmUMDOverride rawOverrideForm;
        private frmConfiguration newConfigForm;
        public frmSessionValidate sessionValidationForm;
        public frmSessionLoadProgress sessionLoadForm;
        /// <summary>
        /// Size is a value type, so assigning this field copies the width and height instead of
        /// sharing them; it starts at 0 by 0. The font size beside it starts at 0.0f.
        /// </summary>
        public Size frmFuncAssistSize;
        public float frmFuncAssistFontSize;
        /// <summary>
        /// gridViewList is public static and treeViewList is private static. Both are arrays of
        /// control references that belong to the class rather than to one form, so they stay
        /// reachable after any single instance closes. Both start null.
        /// </summary>
        public static DynamicTableGridView[] gridViewList;
        private static MultiselectTreeView[] treeViewList;
        /// <summary>
        /// Holds a cell object rather than a row and column index, so it keeps referring to that
        /// same cell object if rows are later sorted or moved. It starts null.
        /// </summary>
        private DataGridViewCell lastCellClicked;
        private BindingSource bs;
        private ResourceDeviceTemplate rd;
        private StatusDeviceTemplate sd;
        private ResourceIO rIO;
        /// <summary>
        /// Bare file names with no directory part. Opened as they stand, they resolve against the
        /// process's current directory; otherwise they resolve against whatever folder they are
        /// combined with. Three use the .dev extension, and the functions file uses .def.
        /// </summary>
        private const string resourceDevTemplateDefinition = "ResourceDevices.dev";
        private const string statusDevTemplateDefinition = "StatusDevices.dev";
        private const string resourceIOListTemplateDefinition = "DeviceIOList.dev";
        private const string functionsDefinition = "Functions.def";
        /// <summary>
        /// Four distinct values, 0 to 3, for the none, input, reentry and output cases. An
        /// ImageList indexed with them needs at least four images for index 3 to be valid.
        /// </summary>
        private const int RESIO_TREE_NONE_ICON_IDX = 0;
        private const int RESIO_TREE_INPUT_ICON_IDX = 1;
        private const int RESIO_TREE_REENTRY_ICON_IDX = 2;
        private const int RESIO_TREE_OUTPUT_ICON_IDX = 3;
        /// <summary>
        /// Point is a value type, so both locations start at (0, 0) and are copied on assignment. A
        /// field holding (0, 0) cannot be told apart from one that was never set.
        /// </summary>
        private Point virtualMouseLocation;
        private Point absoluteMouseLocation;
        private DragDropNodes dragDropNodes;
        /// <summary>
        /// These flags all start false. Each records one condition for other code to test, and
        /// nothing in these declarations resets them.
        /// </summary>
        private bool overrideShowPortConfigurationPanel;
        private bool GPIInputTreePendingUpdate;
        private bool tallyTypeIOSpecPendingUpdate;
        private bool resIOSelectedInput;
        private bool pasteOperationActive;
        private bool isSearchTextOnFocus;
        private WizardNavigation wiz;
        private LayoutObject layoutMenuObject;
        public string customInterfaceFile;
        /// <summary>
        /// Three public CPLayoutControl references and a public TallyMapControl reference. They are
        /// separate from the private CPLayoutWall and tallyMapWall control fields further down, so
        /// fields of the same type here can refer to different controls.
        /// </summary>
        public CPLayoutControl rcpLayoutControl;
        public CPLayoutControl lcpPanelLayoutControl;
        public CPLayoutControl lcpProfileLayoutControl;
        public TallyMapControl tallyMapControl;
        public ParallelInterfaceAddressMap parallelAddressMap;
        public FunctionDefinition expressionDefinition;
        private frmTallyConsoleWizardForm wizardForm;
        /// <summary>
        /// Static, so a merge mode set through one instance is seen by all of them. It holds
        /// default(MergeType) until assigned.
        /// </summary>
        public static MergeType currentMergeMode;
        /// <summary>
        /// Both strings start null rather than empty, so a check such as string.IsNullOrEmpty
        /// covers both cases.
        /// </summary>
        private string cmdLineReplaceTSIName;
        private string cmdLineReplaceTSIIP;
        /// <summary>
        /// Each of these fields holds one object of its kind, so at most one GPI output unit,
        /// parallel interface device, CPanel, resource device, grid view, monitor wall and tally
        /// map can be current at a time. All start null, so code reading them has to handle the
        /// case where nothing is current.
        /// </summary>
        private GPIOutputUnit currentGPIOutputUnit;
        private ParallelInterfaceDevice currentParallelInterfaceDevice;
        private CPanel currentRCP;
        private ResourceDevice currentResourceDevice;
        public DynamicTableGridView currentGridView;
        private MonitorWall currentMonitorWall;
        private TallyMap currentTallyMap;
        /// <summary>
        /// Typed as object, so readers must cast it; a cast to the wrong type throws
        /// InvalidCastException.
        /// </summary>
        private object tempObject;
        private TreeNode _currentSelectedTreeNode;
        /// <summary>
        /// Starts null. A Thread object can be started only once, and a second Start throws
        /// ThreadStateException, so running the load again needs a new Thread instance.
        /// </summary>
        private Thread t_LoadTSCConfiguration;
        /// <summary>
        /// Starts null; waiting on it before it is assigned throws NullReferenceException.
        /// </summary>
        private Task cfgFormUDPShutdownTask;
        /// <summary>
        /// Typed as object, so it can hold a boxed value type. On object references, == compares
        /// identity, while Equals compares the boxed values; two boxed copies of the same number
        /// are equal under Equals but not under ==.
        /// </summary>
        private object orignalExprValue;
        /// <summary>
        /// Three int counters starting at zero. Integer arithmetic is unchecked by default, so
        /// incrementing past 2,147,483,647 wraps to -2,147,483,648 instead of throwing.
        /// </summary>
        private int rxDataComsCount;
        private int txDataComsCount;
        private int hbDataComsCount;
        /// <summary>
        /// A single static slot of this form's own type, so it can refer to at most one
        /// frmTallySystem at a time. Whatever form it holds stays reachable after closing until the
        /// slot is overwritten or cleared.
        /// </summary>
        public static frmTallySystem mainFormControl;
        /// <summary>
        /// Maps each MsgGroups value to a flag. The indexer throws KeyNotFoundException for a group
        /// with no entry, so reads of groups that may be absent need TryGetValue.
        /// </summary>
        public Dictionary<MsgGroups, bool> SelectiveUpdateLookup;
        public bool isFullTSIUpldate;
        public bool isAppError;
        public ExtFileEvent ExtensionFileChangeEvent;
        /// <summary>
        /// The usual Windows Forms IContainer: components added to it are disposed when the
        /// container itself is disposed.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The menu bar's items and separators are each held in their own field, so code can
        /// enable, hide, check or rename any single entry without searching the menu tree.
        /// </summary>
        private MenuStrip mainMenu;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem importToolStripMenuItem;
        private ToolStripMenuItem connectTSIMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem managementToolStripMenuItem;
        private ToolStripMenuItem configurationToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripMenuItem aboutMenuItem;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private SplitContainer splitContainerConsole;
        private TabControl areaSelectionTab;
        private TabPage hardwareTabPage;
        private TabPage layoutTabPage;
        private TabPage displaysTabPage;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem openFromTsiToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem editStripMenuItem;
        private ToolStripMenuItem removeRowToolStripMenuItem;
        private ToolStripMenuItem removeColumnToolStripMenuItem;
        private Label label10;
        private Label label11;
        private ContextMenuStrip inOutContextMenu;
        private ToolStripMenuItem RenameInOutMenuItem;
        /// <summary>
        /// Six MultiselectTreeView fields, declared next to six TabPage fields with matching names:
        /// hardware, source signals, GPIs, expressions, displays and layout.
        /// </summary>
        private MultiselectTreeView hardwareTree;
        private MultiselectTreeView sourceSignalTree;
        private MultiselectTreeView GPIInputTree;
        private MultiselectTreeView expressionTree;
        private MultiselectTreeView displaysTree;
        private MultiselectTreeView layoutTree;
        private TabPage sourceSignalsTabPage;
        private TabPage GPIsTabPage;
        private TabPage expressionsTabPage;
        private ToolStripMenuItem sendTSIMenuItem;
        /// <summary>
        /// The save and open dialogs are held as fields. A dialog shown more than once therefore
        /// keeps its FileName, filter and other property values between showings.
        /// </summary>
        private SaveFileDialog saveDialog;
        private OpenFileDialog importDialog;
        private ToolStripMenuItem customizeInterfaceToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem licenseActivationMenuItem;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem mergeToolStripMenuItem;
        private ContextMenuStrip dropTargetMenu;
        private ToolStripMenuItem assignAsParametersToThisRowToolStripMenuItem;
        private ToolStripMenuItem assignAsSingleParameterToEveryRowToolStripMenuItem;
        private ToolStripMenuItem insertToolStripMenuItem;
        private ToolStripMenuItem rowsToolStripMenuItem;
        private ToolStripMenuItem columnsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem usingCommandWindowToolStripMenuItem;
        private ToolStripMenuItem replicatedRowToolStripMenuItem;
        private ToolStripMenuItem currentCellToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripMenuItem navigateToLeftControlToolStripMenuItem;
        private ToolStripMenuItem navigateToRightControlToolStripMenuItem;
        private ToolStripMenuItem navigateToUpperControlToolStripMenuItem;
        private ToolStripMenuItem navigateToLowerControlToolStripMenuItem;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem10;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem directSendToUMDToolStripMenuItem;
        private ContextMenuStrip layoutContextMenu;
        private ToolStripMenuItem addToolStripMenuItem;
        /// <summary>
        /// Two parallel sets of display-type menu items are declared. NoDisplayMenuItem through
        /// DisplayTriple4x3MenuItem and noneDisplayMenuItem through tripleDisplayMenuItem each have
        /// six entries, covering none, quad 16x9, single 16x9, and single, dual and triple 4x3.
        /// </summary>
        private ToolStripMenuItem uMDToolStripMenuItem1;
        private ToolStripMenuItem NoDisplayMenuItem;
        private ToolStripMenuItem DisplayQuad16x9MenuItem;
        private ToolStripMenuItem Display16x9MenuItem;
        private ToolStripMenuItem DisplaySingle4x3MenuItem;
        private ToolStripMenuItem DisplayDual4x3MenuItem;
        private ToolStripMenuItem DisplayTriple4x3MenuItem;
        private ContextMenuStrip displayUnitContextMenu;
        private ToolStripMenuItem displayNameMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem displayTypeToolStripMenuItem;
        private ToolStripMenuItem noneDisplayMenuItem;
        private ToolStripMenuItem quad16x9DisplayMenuItem;
        private ToolStripMenuItem single16x9DisplayMenuItem;
        private ToolStripMenuItem singleDisplayMenuItem;
        private ToolStripMenuItem dualDisplayMenuItem;
        private ToolStripMenuItem tripleDisplayMenuItem;
        private ToolStripMenuItem tallyPositionToolStripMenuItem;
        private ToolStripMenuItem aboveDisplayMenuItem;
        private ToolStripMenuItem belowDisplayMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem unassignUMDMonitorMenuItem;
        private ToolStripMenuItem deleteUMDMonitorMenuItem;
        private ToolTip buttonToolTip;
        private Panel tableControlPanel;
        private Panel titlePanel;
        private ToolStripMenuItem nReplicatedRowsToolStripMenuItem;
        private ToolStripMenuItem mergeAsReadOnlyToolStripMenuItem;
        /// <summary>
        /// Four tally size choices (normal, larger, largest and custom), plus a separate item for
        /// setting the custom font size.
        /// </summary>
        private ToolStripMenuItem tallySizeToolStripMenuItem;
        private ToolStripMenuItem normalToolStripMenuItem;
        private ToolStripMenuItem largerToolStripMenuItem;
        private ToolStripMenuItem largestToolStripMenuItem;
        private ToolStripMenuItem customToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem9;
        private ToolStripMenuItem setCustomFontSizeToolStripMenuItem;
        private ContextMenuStrip RCPButtonContextMenu;
        private ToolStripMenuItem assignRCPControlRoomButton;
        private ToolStripMenuItem assignRCPCameraButton;
        private ImageList IOImageList;
        private ToolStripMenuItem validateConfigurationToolStripMenuItem;
        private ToolStripMenuItem mergeLibrariesToolStripMenuItem;
        private ToolStripStatusLabel backupProgressLabel;
        private ToolStripMenuItem openFromFTPBackupToolStripMenuItem;
        private ToolStripStatusLabel TSIBackupStatusLabel;
        private ToolStripStatusLabel SSHStatusLabel;
        private ToolStripMenuItem openLocalBackupFileToolStripMenuItem;
        private FlowLayoutPanel flowLayoutPanel1;
        private Glass.GlassButton moreColumnsButton;
        private FlowLayoutPanel flowLayoutPanel2;
        private Glass.GlassButton tableHelpButton;
        private TabControl resourceTableTab;
        private TabPage signalPathTab;
        private DynamicTableGridView signalGridView;
        private TabPage portsTab;
        private SplitContainer portsSplitContainer;
        private DynamicTableGridView portDeviceGridView;
        private Glass.GlassButton deviceConfigLabel;
        /// <summary>
        /// The serial settings use ComboBox fields for baud, data bits, stop bits, parity, and
        /// primary and secondary COM ports. The TCP/IP settings use TextBox fields for two
        /// addresses and two port numbers, each port with its own override checkbox. Port numbers
        /// arrive as text, so they must be parsed before use, and a TCP port must fall between 0
        /// and 65535.
        /// </summary>
        private Panel portConfigurationPanel;
        private GroupBox RDOptionsGroupBox;
        private CheckBox reentryCheckBox;
        private CheckBox shortNameSourceCheckBox;
        private CheckBox longNameSourceCheckBox;
        private CheckBox routerCreateAllInputsCheckBox;
        private CheckBox routerCreateAllOutputsCheckBox;
        private CheckBox routerNonVolatileXptCheckBox;
        private GroupBox CommGroupBox;
        private Label label14;
        private Label label12;
        private Label label7;
        private CheckBox overrideCommBox;
        private ComboBox portParity;
        private ComboBox portStopBits;
        private ComboBox portDataBits;
        private Label label1;
        private ComboBox portBaud;
        private Label label4;
        private ComboBox portPrimaryCOM;
        private Label label5;
        private ComboBox portSecondaryCOM;
        private GroupBox TCPIPGroupBox;
        private CheckBox overridePort2Box;
        private CheckBox overridePort1Box;
        private TextBox portPortNum2;
        private TextBox portPortNum1;
        private Label label2;
        private TextBox portIP2;
        private TextBox portIP1;
        private Label label3;
        private Label deviceAddrLabel;
        private TextBox portDeviceAddress;
        /// <summary>
        /// The MVP address list is built from a ListBox, an edit box and remove and add buttons.
        /// The increment and paste buttons for the same list are declared further down.
        /// </summary>
        private Panel MVPConfigurationPanel;
        private GroupBox MVPGroupBox;
        private Button mvpIPRemoveButton;
        private Button mvpIPAddButton;
        private ListBox mvpIPListBox;
        private Label label8;
        private TextBox mvpIPEditBox;
        /// <summary>
        /// A plain DataGridView, unlike the DynamicTableGridView grids around it, so any members
        /// that only DynamicTableGridView has are not available on it.
        /// </summary>
        private DataGridView resourceGridView2;
        private TabPage UMDTab;
        private DynamicTableGridView UMDGridView;
        private TabPage GPITab;
        private TabPage tallyAreaTab;
        private DynamicTableGridView tallyAreaGridView;
        private DataGridViewTextBoxColumn TallyTypeColumn;
        private TabPage sourceTab;
        private TabPage monitorWallTab;
        private DynamicTableGridView monitorWallGridView;
        private TabPage GPI4211Tab;
        private DynamicTableGridView ParallelDeviceGridView;
        private TabPage deviceExprTab;
        private DynamicTableGridView deviceExpGridView;
        private TabPage globExprTab;
        private DynamicTableGridView globExpGridView;
        private TabPage blankTabPage;
        private TabPage TSISystemsTab;
        private DynamicTableGridView TSIGridView;
        /// <summary>
        /// The TSI systems grid begins with two checkbox columns, active and backup, followed by
        /// name, interface, address, a networks combo box and a filler column.
        /// </summary>
        private DataGridViewCheckBoxColumn ActiveTSIColumn;
        private DataGridViewCheckBoxColumn BackupTSIColumn;
        private DataGridViewTextBoxColumn TSINameColumn;
        private DataGridViewTextBoxColumn TSIInterfaceColumn;
        private DataGridViewTextBoxColumn TSIAddressColumn;
        private DataGridViewComboBoxColumn TSINetworksColumn;
        private DataGridViewTextBoxColumn TSIFillerColumn;
        private TabPage destinationsTab;
        private TabPage outputCtrlTab;
        private DynamicTableGridView outCtrlGridView;
        private TabPage resourceIOTab;
        private DynamicTableGridView resIOGridView;
        private TabPage macroEditorTab;
        private DynamicTableGridView macroEditorGridView;
        private DataGridViewTextBoxColumn RCPMacroNameColumn;
        private DataGridViewTextBoxColumn RCPMacroValueColumn;
        private DataGridViewTextBoxColumn RCPMacroCommentColumn;
        private DataGridViewTextBoxColumn RCPMacroFillerColumn;
        private TabPage monWallGridTab;
        private LayoutEditorToolStripControl monitorWallToolStripControl;
        private MonitorWallControl monitorWallControl;
        private TabPage inputDefinitionTab;
        private DynamicTableGridView inputDefnGridView;
        private DataGridViewTextBoxColumn inputDefnAliasColumn;
        private DataGridViewComboBoxColumn inputDefnDeviceColumn;
        private DataGridViewTextBoxColumn inputDefnDeviceIOColumn;
        private DataGridViewTextBoxColumn inputDefnFillerColumn;
        private TabPage tallyAreasListTab;
        private DynamicTableGridView tallyAreasListGridView;
        private TabPage GPIInputDefTab;
        private DynamicTableGridView GPIInputDefinitionGridView;
        private TabPage CPLayoutGridTab;
        private LayoutEditorToolStripControl CPLayoutEditorToolStripControl;
        private CPLayoutControl CPLayoutWall;
        private TabPage RCPButtonGroupsTab;
        private DynamicTableGridView RCPButtonGroupsGridView;
        private DataGridViewTextBoxColumn RCPBtnGroupsNameColumn;
        private DataGridViewComboBoxColumn RCPBtnGroupsControlStyleColumn;
        private DataGridViewTextBoxColumn RCPBtnGroupsMacrosColumn;
        private DataGridViewTextBoxColumn RCPBtnGroupsCommentColumn;
        private DataGridViewTextBoxColumn RCPBtnGroupsFillerColumn;
        private TabPage tallyMapGridTab;
        private TallyMapLayoutEditorControlStrip tallyMapLayoutEditorControlStrip;
        private TallyMapControl tallyMapWall;
        private TallyMapProfileControl tallyMapProfileControl;
        private TabPage tallyMapInputsTab;
        private DynamicTableGridView tallyMapInputsGridView;
        private DynamicTableGridView GPIOutGridView;
        private DynamicTableGridView sourceGridView;
        private DynamicTableGridView destGridView;
        private DataGridViewTextBoxColumn deviceExpNameColumn;
        private DataGridViewComboBoxColumn deviceExpStyleTypeColumn;
        private DataGridViewComboBoxColumn deviceExpDefaultColumn;
        /// <summary>
        /// Several grids use DataGridViewRichTextBox columns for control and tally map control
        /// text. Their cells hold rich text, not the plain strings of the neighbouring text box
        /// columns.
        /// </summary>
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn deviceExpControlColumn;
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn deviceExpTallyMapCtrlColumn;
        private DataGridViewTextBoxColumn deviceExpDescColumn;
        private DataGridViewTextBoxColumn deviceExpTallyMapInputLabelColumn;
        private DataGridViewTextBoxColumn deviceExpRCPButtonNameColumn;
        private DataGridViewTextBoxColumn deviceExpCommentColumn;
        private DataGridViewTextBoxColumn deviceExpFillerColumn;
        private DataGridViewTextBoxColumn outCtrlStyleColumn;
        private DataGridViewComboBoxColumn outCtrlStyleTypeColumn;
        private DataGridViewComboBoxColumn outCtrlDefaultColumn;
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn outCtrlControlColumn;
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn outCtrlTallyMapCtrlColumn;
        private DataGridViewTextBoxColumn outCtrlDescColumn;
        private DataGridViewTextBoxColumn outCtrlTallyMapInputLabelColumn;
        private DataGridViewTextBoxColumn outCtrlCommentColumn;
        private DataGridViewTextBoxColumn outCtrlFillerColumn;
        private Button mvpIPIncrementButton;
        private Button mvpIPPasteButton;
        private TextBox searchBox;
        private Button searchButton;
        /// <summary>
        /// The UMD grid mixes text, combo-box, rich-text and DataGridViewSRDrawColumn columns,
        /// ending in raw control, raw expression and filler columns. The same raw control, raw
        /// expression and filler sequence closes the tally map, destination and GPI output column
        /// sets.
        /// </summary>
        private DataGridViewTextBoxColumn UMDUniqueID;
        private DataGridViewTextBoxColumn UMDDeviceNameColumn;
        private DataGridViewComboBoxColumn UMDDevicePortColumn;
        private DataGridViewTextBoxColumn UMDSerialIDColumn;
        private DataGridViewComboBoxColumn UMDSectionColumn;
        private DataGridViewComboBoxColumn UMDControlStyleColumn;
        private DataGridViewTextBoxColumn UMDStyleDescColumn;
        private DataGridViewTextBoxColumn UMDStyleOverrideColumn;
        private DataGridViewComboBoxColumn UMDTallyAreaColumn;
        private DataGridViewSRDrawColumn UMDSRDisplayColumn;
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn UMDRawControlColumn;
        private DataGridViewTextBoxColumn UMDRawExpressionColumn;
        private DataGridViewTextBoxColumn UMDFillerColumn;
        private DataGridViewTextBoxColumn globExpFillerColumn;
        private DataGridViewImageColumn dataGridViewImageColumn1;
        /// <summary>
        /// The source grid columns run ID, name, long name, short name and alias, then two style
        /// combo boxes, a redirect combo box, priority, sort index and a filler.
        /// </summary>
        private DataGridViewTextBoxColumn SourceUniqueIDColumn;
        private DataGridViewTextBoxColumn SourceNameColumn;
        private DataGridViewTextBoxColumn SourceLongNameColumn;
        private DataGridViewTextBoxColumn SourceShortNameColumn;
        private DataGridViewTextBoxColumn SourceAliasColumn;
        private DataGridViewComboBoxColumn SourceStyleAColumn;
        private DataGridViewComboBoxColumn SourceStyleBColumn;
        private DataGridViewComboBoxColumn SourceRedirectColumn;
        private DataGridViewTextBoxColumn SourcePriorityColumn;
        private DataGridViewTextBoxColumn SourceSortIndexColumn;
        private DataGridViewTextBoxColumn SourceFillerColumn;
        private DataGridViewTextBoxColumn tallyMapNameColumn;
        private DataGridViewComboBoxColumn tallyMapControlStyleColumn;
        private DataGridViewTextBoxColumn tallyMapInputObjectsColumn;
        private DataGridViewComboBoxColumn tallyMapOutputTypeColumn;
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn tallyMapRawControlColumn;
        private DataGridViewTextBoxColumn tallyMapRawExpressionColumn;
        private DataGridViewTextBoxColumn tallyMapFillerColumn;
        private DataGridViewTextBoxColumn DestinationUniqueIDColumn;
        private DataGridViewTextBoxColumn DestinationNameColumn;
        private DataGridViewComboBoxColumn DestDeviceOutputColumn;
        private DataGridViewTextBoxColumn DestDeviceOutputIOColumn;
        private DataGridViewComboBoxColumn DestControlStyleColumn;
        private DataGridViewTextBoxColumn DestStyleDescColumn;
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn DestRawControlColumn;
        private DataGridViewTextBoxColumn DestRawExpressionColumn;
        private DataGridViewTextBoxColumn DestFillerColumn;
        /// <summary>
        /// The monitor wall grid has a DataGridViewButtonColumn. Clicks on its buttons arrive
        /// through the grid's cell events, since the column has no click event of its own.
        /// </summary>
        private DataGridViewTextBoxColumn MonitorWallNameColumn;
        private DataGridViewButtonColumn MonitorWallViewButtonColumn;
        private DataGridViewTextBoxColumn MonitorWallFilterColumn;
        private DataGridViewTextBoxColumn SubroutineNameColumn;
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn SubroutineExpressionColumn;
        private DataGridViewTextBoxColumn SubroutineCommentColumn;
        private SplitContainer mainSplitContainer;
        private Label label9;
        /// <summary>
        /// The resource IO columns repeat the source grid's name, short name, long name, style and
        /// redirect pattern. They add a reentry combo box and leave out the alias and sort index.
        /// </summary>
        private DataGridViewTextBoxColumn ResourceIOUniqueIDColumn;
        private DataGridViewTextBoxColumn ResourceIONameColumn;
        private DataGridViewTextBoxColumn ResourceIOShortNameColumn;
        private DataGridViewTextBoxColumn ResourceIOLongNameColumn;
        private DataGridViewComboBoxColumn ResourceIOStyleAColumn;
        private DataGridViewComboBoxColumn ResourceIOStyleBColumn;
        private DataGridViewComboBoxColumn ResourceIOReentryColumn;
        private DataGridViewComboBoxColumn ResourceIORedirectColumn;
        private DataGridViewTextBoxColumn ResourceIOPriorityColumn;
        private DataGridViewTextBoxColumn ResourceIOFillerColumn;
        private ToolStripMenuItem wizardToolStripMenuItem;
        private DataGridViewTextBoxColumn SignalUniqueIDColumn;
        private DataGridViewTextBoxColumn SignalNameColumn;
        private DataGridViewComboBoxColumn SignalOriginDeviceColumn;
        private DataGridViewTextBoxColumn SignalOriginIOColumn;
        private DataGridViewTextBoxColumn SignalSortIndexColumn;
        private DataGridViewTextBoxColumn SignalFillerColumn;
        /// <summary>
        /// The GPI output grid starts with a checkbox column for sending to virtual outputs and
        /// includes a DataGridViewGPIOStatusColumn. The GPI input definition grid below uses the
        /// same status column type.
        /// </summary>
        private DataGridViewCheckBoxColumn GPIOutSendVirtualColumn;
        private DataGridViewTextBoxColumn GPIOutNameColumn;
        private DataGridViewTextBoxColumn GPIOutAddressColumn;
        private DataGridViewTextBoxColumn GPIOutSizeColumn;
        private DataGridViewComboBoxColumn GPIOutStyleColumn;
        private DataGridViewTextBoxColumn GPIOutStyleDescColumn;
        private DataGridViewComboBoxColumn GPIOutTallyAreaColumn;
        private DataGridViewGPIOStatusColumn GPIOutLiveDispColumn;
        private DataGridViewComboBoxColumn GPIOutColorColumn;
        private DataGridViewRichTextBox.DataGridViewRichTextBoxColumn GPIOutRawControlColumn;
        private DataGridViewTextBoxColumn GPIOutRawExpressionColumn;
        private DataGridViewTextBoxColumn GPIOutFillerColumn;
        private DataGridViewTextBoxColumn gpiInputAliasColumn;
        private DataGridViewTextBoxColumn gpiInputNumberColumn;
        private DataGridViewTextBoxColumn gpiInputAddressColumn;
        private DataGridViewGPIOStatusColumn gpiInputLiveDispColumn;
        private DataGridViewComboBoxColumn gpiInputColorSelectColumn;
        private DataGridViewTextBoxColumn gpiInputDefFillerColumn;
        private ToolStripMenuItem selectiveSendTSIMenuItem;
        private Panel functionKeyPanel;
        private ContextMenuStrip contMenuFuncKeys;
        private ToolStripMenuItem ContMenuItemAssignKey;
        private ToolStripMenuItem ContMenuItemUnassignKey;
        private PrintPreviewDialog printPreviewDialog1;
        /// <summary>
        /// Six function key buttons, F5 to F10. They are declared in the order F9, F8, F7, F6, F5,
        /// F10, but declaration order has no effect on how the buttons are arranged on screen.
        /// </summary>
        private Glass.GlassButton F9Button;
        private Glass.GlassButton F8Button;
        private Glass.GlassButton F7Button;
        private Glass.GlassButton F6Button;
        private Glass.GlassButton F5Button;
        private Glass.GlassButton F10Button;
        private ToolStripStatusLabel TSIBackupComsLabel;
        private ToolStripMenuItem clearTSIBackupDirectoryToolStripMenuItem;
        private ToolStripStatusLabel rightAlignHelper;
        /// <summary>
        /// Three status labels whose names match the three data-comms counters above, one each for
        /// received, transmitted and heartbeat.
        /// </summary>
        private ToolStripStatusLabel RxDataComsLabel;
        private ToolStripStatusLabel TxDataComsLabel;
        private ToolStripStatusLabel HBDataComsLabel;
        private ToolStripMenuItem selectConfigDirectOnTSITSMenuItem;
        private ToolStripMenuItem licensesToolStripMenuItem;
        private ToolStripMenuItem testToolStripMenuItem;
        private ToolStripMenuItem editTSIListToolStripMenuItem;
        private ToolStripMenuItem openBackupToolStripMenu;
        private ToolStripMenuItem SaveAndRebootToolStripMenuItem;
        private ToolStripMenuItem clusterActiveTSIsToolStripMenuItem;
        private ToolStripMenuItem unClusterActiveTSIsToolStripMenuItem;
        private ToolStripMenuItem UpdateTsiRedisMode_MenuItem;
        private ToolStripMenuItem backupSessionToTSIToolStripMenuItem;
        private ToolStripMenuItem saveAsRemoteSessiontoolStripMenuItem;
        private ToolStripSeparator toolStripReomoteSession_Separator;
        private ToolStripMenuItem backUpFromTSI4000ToolStripMenuItem;
        private ToolStripMenuItem restoreToTSI4000ToolStripMenuItem;
        private ToolStripMenuItem openCurrentRemoteConfigurationToolStripMenuItem;
        /// <summary>
        /// Plain TextBox fields for a device URL, a user name and a password, each with its own
        /// label.
        /// </summary>
        private Label Password_Label;
        private TextBox Password_textBox;
        private Label UserName_Label;
        private TextBox UserName_textBox;
        private Label DeviceUrl_label;
        private TextBox DeviceUrl_textbox;
        private TabPage lcpPanelSetupTab;
        private DynamicTableGridView lcpProfileSetupGridView;
        private DataGridViewTextBoxColumn lcpProfileSetupUniqueIDColumn;
        private DataGridViewTextBoxColumn lcpProfileSetupNameColumn;
        private DataGridViewComboBoxColumn lcpProfileSetupTypeColumn;
        private DataGridViewTextBoxColumn lcpProfileSetupGroupNameColumn;
        private DataGridViewComboBoxColumn lcpProfileSetupDefaultTallyAreaColumn;
        private DataGridViewTextBoxColumn lcpProfileSetupFillerColumn;
        /// <summary>
        /// The port grid columns run ID, name, alias, TSI, type, router level, protocol, parallel
        /// port, UMD group name, parallel address, UMD primary IP and a filler. A combo-box cell
        /// only accepts values found in its items or data source; any other value makes the
        /// DataGridView raise its DataError event.
        /// </summary>
        private DataGridViewTextBoxColumn PortUniqueIDColumn;
        private DataGridViewTextBoxColumn PortNameColumn;
        private DataGridViewTextBoxColumn PortAliasColumn;
        private DataGridViewComboBoxColumn PortTSIColumn;
        private DataGridViewComboBoxColumn PortTypeColumn;
        private DataGridViewTextBoxColumn RouterLevelColumn;
        private DataGridViewComboBoxColumn PortProtocolColumn;
        private DataGridViewComboBoxColumn ParallelPortColumn;
        private DataGridViewTextBoxColumn UMDGroupNameColumn;
        private DataGridViewTextBoxColumn ParallelAddressColumn;
        private DataGridViewTextBoxColumn UMDPrimaryIPColumn;
        private DataGridViewTextBoxColumn PortFillerColumn;
        private DataGridViewTextBoxColumn taNameColumn;
        private DataGridViewTextBoxColumn taAliasColumn;
        private DataGridViewTextBoxColumn taFillerColumn;
        /// <summary>
        /// The parallel device columns hold name, port, device address, group name and TXI type,
        /// then a TCP checkbox with IP address and port. Serial number, size and address columns
        /// and a filler complete the set.
        /// </summary>
        private DataGridViewTextBoxColumn ParallelDeviceNameColumn;
        private DataGridViewComboBoxColumn ParallelDevicePortColumn;
        private DataGridViewTextBoxColumn ParallelDeviceDeviceAddressColumn;
        private DataGridViewTextBoxColumn ParallelDeviceGroupNameColumn;
        private DataGridViewComboBoxColumn ParallelDeviceTXITypeColumn;
        private DataGridViewCheckBoxColumn ParallelDeviceTCPColumn;
        private DataGridViewTextBoxColumn ParallelDeviceIPAddressColumn;
        private DataGridViewTextBoxColumn ParallelDeviceIPPortColumn;
        private DataGridViewTextBoxColumn ParallelDeviceRCPSerialColumn;
        private DataGridViewComboBoxColumn ParallelDeviceSizeColumn;
        private DataGridViewTextBoxColumn ParallelDeviceAddressColumn;
        private DataGridViewTextBoxColumn ParallelDeviceFillerColumn;
        /// <summary>
        /// A checkbox for router configuration import and two NumericUpDown controls for router
        /// input and output size. NumericUpDown.Value is a decimal held between Minimum and
        /// Maximum, so using it as an int needs an explicit conversion.
        /// </summary>
        private CheckBox routerCfgImportCheckbox;
        private ToolStripMenuItem importRouterConfigurationsToolStripMenuItem;
        private Label RouterInputSizeLabel;
        private NumericUpDown RouterInputSize_UpDownNumeric;
        private Label RouterOutputSizeLabel;
        private NumericUpDown RouterOutputSize_UpDownNumeric;
    }
}
