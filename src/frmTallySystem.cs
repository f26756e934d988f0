/*
 * Holds the state of the application's main Windows Forms window as one part of a partial class.
 * It declares constants for device input and output limits and tab positions, and static data
 * shared by every instance, such as TSI settings, the function-key table and a reference to the
 * main form. Instance fields track the current selection, pending updates, background threads and
 * tasks, along with the designer-made menus, grids, columns and panels. Each field starts at its
 * language default (null, false or zero) unless it has an initializer. A P/Invoke declaration of
 * DwmSetWindowAttribute with two dark-mode attribute ids lets the window call the Desktop Window
 * Manager directly.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Linq;
using System.Runtime.InteropServices;
using DataGridViewRichTextBox;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using StackExchange.Redis;
using TallyConsoleApplication.Components;



namespace TallyConsoleApplication
{
    /// <summary>
    /// The main form of the application where everything is orchestrated.
    /// </summary>
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        #region CONSTANTS

        // settings for number of inputs and outputs in the device view for new devices
        private const int DEFAULT_MAX_INPUTS = 256;
        /// <summary>
        /// New devices start at 256 outputs, one sixteenth of the 4096 ceiling in MAX_OUTPUTS. The
        /// input default on the line above is also 256, so a fresh device view is square at 256 by
        /// 256.
        /// </summary>
        private const int DEFAULT_MAX_OUTPUTS = 256;

        // maximum number of inputs and outputs in the device view for any device
        private const int MAX_INPUTS = 4096;
        /// <summary>
        /// Upper bound for any device however it was created. With MAX_INPUTS this allows 4096 ×
        /// 4096 = 16,777,216 crosspoints in one device view, against 256 × 256 = 65,536 for the
        /// defaults above.
        /// </summary>
        private const int MAX_OUTPUTS = 4096;

        //--------------------------
        // main tab pages constants
        //--------------------------
        private const int SIGNALPATH_TAB = 0;
        /// <summary>
        /// The tab constants are consecutive integers from 0 (SIGNALPATH_TAB) to 25
        /// (LCP_PANEL_LAYOUTS_TAB), with no gaps or repeats. A constant added in the middle shifts
        /// every later value by one if the sequence is to stay gap-free.
        /// </summary>
        private const int PORTS_TAB = 1;
        private const int UMD_TAB = 2;
        private const int GPI_OUT_TAB = 3;
        private const int TALLY_TAB = 4;
        private const int SOURCES_TAB = 5;
        private const int MONITOR_TAB = 6;
        private const int GPI4211_TAB = 7;
        private const int UMDGPI_EXPR_TAB = 8;
        private const int GLOB_EXPR_TAB = 9;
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
        /// <summary>
        /// Last and highest tab constant, 25. A loop covering all of them runs 26 times, from 0
        /// through this value.
        /// </summary>
        private const int LCP_PANEL_LAYOUTS_TAB = 25;
        // ================================================

        System.Windows.Forms.Control[] deviceConfigurationPanelControls;


        //=============================================
        // TSI Settings variables
        public static TSIOpenSettingsList TsiSettingsList;

        /// <summary>
        /// Static, so one value is shared by every frmTallySystem instance. It starts null and
        /// holds whichever TSIOpenSettings entry was last assigned.
        /// </summary>
        public static TSIOpenSettings TsiToReboot;
        /// <summary>
        /// A separate static slot from TsiToReboot, so a load target and a reboot target can be
        /// held at the same time and may refer to the same entry or to different ones.
        /// </summary>
        public static TSIOpenSettings TsiToLoad;
        /// <summary>
        /// Static firmware property lookup shared across instances; it is null until assigned, so
        /// reads before then need a null check.
        /// </summary>
        public static Tsi4000FirmwarePropertiesLookup TsiFirmware;

        /// <summary>
        /// Static Task shared by every instance. A finished Task stays completed and can't be
        /// started again, so new auto-connect work means assigning a new Task here.
        /// </summary>
        private static Task _autoConnectTask;
        //=============================================

        //============================================
        // Function Key Look-up Table
        //============================================
        public static Dictionary<Keys, FuncKeyLookupValue> FuncKeyLookup;


        #region ITEMS USED TO REMOVED DATA GRID FROM DISPLAY
        private int backupStatusBarItemCount;

        #endregion

        /// <summary>
        /// indicates that the user is in the process of closing down their session
        /// </summary>
        public bool FormCloseInProgress;

        #region FUNCTION ASSIST TOOL VARIABLES

        // ======================================================
        //
        // Function Assist Tool 'F' Key Monitor constants
        //
        // ======================================================
        private const int SESSION_VALIDATE_CONFIG_PANEL = -1;



        // ======================
        // UMD & GPO Update threads items
        private bool sourceDisplayThreadRunning;
        /// <summary>
        /// Public lock object for the source display thread: any code that can reach the form can
        /// lock on the same instance. It is null until assigned, and lock on a null object throws
        /// ArgumentNullException.
        /// </summary>
        public  object sourceDisplayThreadLock;
        
		/// <summary>
		/// Paired by name with umdDisplayThreadLock below. A bool starts false, so the UMD display
		/// thread counts as not running until something sets this.
		/// </summary>
		private bool umdDisplayThreadRunning;
        /// <summary>
        /// Separate from sourceDisplayThreadLock, so holding one does not block code that locks the
        /// other. Code that takes both must take them in the same order everywhere, or two threads
        /// can each wait on the lock the other holds.
        /// </summary>
        public object umdDisplayThreadLock;
        #endregion


        /// <summary>
        /// A form-level GPIOutput reference that keeps its value between event handler calls and
        /// starts null. Whether changes made through it reach the grid's own object depends on
        /// whether it holds that same instance or a separate copy.
        /// </summary>
        private GPIOutput currentRowGpoCopy;
        /// <summary>
        /// UMDDevice counterpart of currentRowGpoCopy, with the same null start and the same
        /// question of shared instance versus copy.
        /// </summary>
        private UMDDevice currentRowUmdCopy;

        /// <summary>
        /// Starts at 0, which is also a valid row index, so before the first assignment it can't be
        /// told apart from a real previous row 0. The same holds for previousColumn below.
        /// </summary>
        private int previousRow;
        private int previousColumn;

        // =======================
        // tally type list
        //----------------------
        // 0 = generic bicolor tally types
        // 1 = generic short form tally types
        // 2 = long form tally types
        // ALL other user defined module based tally types
        public frmTallySystem.TallyTypePredefStruct[] predefinedTallyTypes;

        /// <summary>
        /// TallyArea reference for the area currently in use; it is null until assigned.
        /// </summary>
        TallyArea currentTallyArea;

        // ==========================================
        // device configuration input text box items
        //==========================================
        private frmUMDOverride rawOverrideForm = null;
        /// <summary>
        /// Explicitly null, like rawOverrideForm. A non-null value does not prove the form is open:
        /// a closed modeless form stays referenced here with IsDisposed set to true.
        /// </summary>
        private frmConfiguration newConfigForm = null;
        /// <summary>
        /// Public and null until created, so any class holding the main form can read or replace
        /// the session validation form.
        /// </summary>
        public frmSessionValidate sessionValidationForm;
        /// <summary>
        /// Public like sessionValidationForm and null until created; the two form references are
        /// independent of each other.
        /// </summary>
        public frmSessionLoadProgress sessionLoadForm;

        #region FUNCTION ASSIST TOOL DATA

        // other values related to the formation of the form are as follows...
        // ============================================
        // FUNCTION ASSIST tool
        // the tools button on the menu is colored differently to
        // distinguish when it is on, and attached to the bottom
        // status display of the form
        // ============================================
        
		public Size frmFuncAssistSize;
        /// <summary>
        /// Font size as a float, the type the Font constructors take for em size, measured in
        /// points by default. It is stored beside frmFuncAssistSize so the assist tool's size and
        /// its text scale sit together.
        /// </summary>
        public float frmFuncAssistFontSize;

        #endregion

        // ===================================
        // The management grid view
        public static DynamicTableGridView[] gridViewList;

        // =====================================
        // the treeview
        private static MultiselectTreeView[] treeViewList;


        #region ITEMS USED TO DETECT IF CURRENT CELL SELECTION IS VALID
        /// <summary>
        /// The last grid cell clicked, kept by reference and null at start. After rows are removed
        /// or a grid is rebuilt, the stored cell may no longer belong to any grid.
        /// </summary>
        private System.Windows.Forms.DataGridViewCell lastCellClicked;
        #endregion

        #region BINDING SOURCE, STATUS DEVICES, AND RESOURCE REFERENCE
        /// <summary>
        /// A BindingSource sits between a data list and the controls bound to it. Changing its
        /// DataSource rebinds every attached control, so this single field carries one binding at a
        /// time.
        /// </summary>
        private BindingSource bs;
        private ResourceDeviceTemplate rd;
        private StatusDeviceTemplate sd;
        private ResourceIO rIO;

        // Resource IO Template definitions
        private const string resourceDevTemplateDefinition = "ResourceDevices.dev";
        /// <summary>
        /// Bare file names with no directory. Used alone with file APIs, they resolve against the
        /// process's current directory, which need not be the executable's folder.
        /// </summary>
        private const string statusDevTemplateDefinition = "StatusDevices.dev";
        private const string resourceIOListTemplateDefinition = "DeviceIOList.dev";
        /// <summary>
        /// Uses the .def extension, where the three template names above use .dev.
        /// </summary>
        private const string functionsDefinition = "Functions.def";

        // ResourceIO Tree-View icons
        private const int RESIO_TREE_NONE_ICON_IDX = 0;
        /// <summary>
        /// Image indices 0 to 3 for the ResourceIO tree, with 0 for none and the rest for input,
        /// reentry and output. The image list they index into needs at least four images, in this
        /// order, for index 3 to exist.
        /// </summary>
        private const int RESIO_TREE_INPUT_ICON_IDX = 1;
        private const int RESIO_TREE_REENTRY_ICON_IDX = 2;
        private const int RESIO_TREE_OUTPUT_ICON_IDX = 3;
      
        #endregion

        //==============================
        // Support for the drag and drop
        // feature.
        //==============================

        // for mouse updating
        private Point virtualMouseLocation;
        /// <summary>
        /// Point is a struct, so both mouse fields start at (0, 0) and are copied on assignment;
        /// changing a copy leaves the field unchanged.
        /// </summary>
        private Point absoluteMouseLocation;


        


        // create a class here to hold information that applies to
        // drag-and-drop nodes
        private DragDropNodes dragDropNodes;


        // if this panel is true then MVP is listed as device type
        // in the list of defines that appear on this list
        private bool overrideShowPortConfigurationPanel;


        // ==============================
        // GPI INPUT Tree
        //
        // if this variable is set then the GPI input tree
        // will be updated within the data change
        // management cycle
        private bool GPIInputTreePendingUpdate;


        // for tally type specification
        private bool tallyTypeIOSpecPendingUpdate;

        /// <summary>
        /// These three bools start false. No ResourceIO input is marked selected, no paste counts
        /// as active, and the search text is not treated as focused until code sets them.
        /// </summary>
        private bool resIOSelectedInput;
        private bool pasteOperationActive;
        private bool isSearchTextOnFocus;

        
        #region ITEMS USED TO SUPPORT THE ABSTRACT WORKSPACE IMPLEMENTATION

        // ==========================
        // artifacts from the absractization
        // of the workspace manager to
        // allow a simpler model of development
        // when add additional function designs
        // to be implemented on this project.

        private WizardNavigation wiz = null;
        /// <summary>
        /// Both are set to null explicitly, which matches the default a reference field gets
        /// anyway.
        /// </summary>
        private LayoutObject layoutMenuObject = null;

        /// <summary>
        /// Public string that starts null, so callers have to handle null separately from an empty
        /// path.
        /// </summary>
        public string customInterfaceFile;
        /// <summary>
        /// Three independent, public CPLayoutControl references for the RCP, LCP panel and LCP
        /// profile layouts. Each is distinct from the designer-made CPLayoutWall declared further
        /// down unless one is assigned from the other.
        /// </summary>
        public CPLayoutControl rcpLayoutControl;
        public CPLayoutControl lcpPanelLayoutControl;
        public CPLayoutControl lcpProfileLayoutControl;

        /// <summary>
        /// used for controlling the size of the virtual canvas area where the CPanel devices
        /// will be deployed in the CPanel tab page
        /// </summary>
        public TallyMapControl tallyMapControl;

        /// <summary> Reference to the parallel interface address map from TSI R3 TSC. </summary>
        public ParallelInterfaceAddressMap parallelAddressMap;

        /// <summary> Reference to the expression definitions implementation from TSC R3. </summary>
        public FunctionDefinition expressionDefinition;

        /// <summary>
        /// Wizard form reference; it starts null.
        /// </summary>
        private frmTallyConsoleWizardForm wizardForm;

        #endregion

        /// <summary>
        /// Static, so the merge mode is shared by every instance and outlives any single form. It
        /// starts at MergeType's zero value until assigned.
        /// </summary>
        public static MergeType currentMergeMode;


        #region PARAMETERS TO BE USED IN COMMAND LINE OPERATION

        /// <summary>
        /// Both start null, so null here means the value was not supplied. The replacement name and
        /// IP are separate strings, and nothing ties one to the other.
        /// </summary>
        private string cmdLineReplaceTSIName;
        private string cmdLineReplaceTSIIP;

        #endregion

        //===============================
        // Context menu related
        //===============================
        private GPIOutputUnit currentGPIOutputUnit;
        /// <summary>
        /// Current-object references grouped under the context menu heading. All start null
        /// (currentRCP explicitly), so a handler that runs before its target is set sees null.
        /// </summary>
        private ParallelInterfaceDevice currentParallelInterfaceDevice;
        private CPanel currentRCP = null;
        private ResourceDevice currentResourceDevice;
        /// <summary>
        /// Public, unlike the other current-object fields, so other classes can read or replace
        /// which DynamicTableGridView counts as current.
        /// </summary>
        public DynamicTableGridView currentGridView;
        private MonitorWall currentMonitorWall;
        private TallyMap currentTallyMap;


        /// <summary>
        /// Typed as object, so anything can be stored here and readers must cast. A wrong cast
        /// throws InvalidCastException, while the as operator yields null instead.
        /// </summary>
        private object tempObject;

        /// <summary>
        /// Tree node reference that starts null. A TreeNode removed from its tree still exists with
        /// TreeView set to null, so holding it here does not keep it in any tree.
        /// </summary>
        private System.Windows.Forms.TreeNode _currentSelectedTreeNode;

        
        /// <summary>
        /// A Thread can be started only once; calling Start again on the same object throws
        /// ThreadStateException. Each new configuration load therefore needs a new Thread in this
        /// field.
        /// </summary>
        Thread t_LoadTSCConfiguration;

        
        /// <summary>
        /// Task for the configuration form's UDP shutdown; it is null until assigned, so waiting on
        /// it needs a null check first.
        /// </summary>
        private Task cfgFormUDPShutdownTask;
       

        /// <summary>
        /// Typed as object, so a boxed value type stored here is compared by reference with ==,
        /// while Equals compares the values. For example, two boxed 5s are not == but are Equals.
        /// </summary>
        private object orignalExprValue;



        // ================================
        // traffic counters
        // ================================
        int rxDataComsCount;
        /// <summary>
        /// Traffic counters start at 0. In C#'s default unchecked context, an increment past
        /// 2,147,483,647 wraps to -2,147,483,648.
        /// </summary>
        int txDataComsCount;
        /// <summary>
        /// Named to match HBDataComsLabel, the way the rx and tx counters match RxDataComsLabel and
        /// TxDataComsLabel. Each count and its label are separate, so a label shows a new number
        /// only when its Text is set.
        /// </summary>
        int hbDataComsCount;



        
        #region ITEMS USED SUPPORT VALIDATION OF THE TSC DATA BASE

        /// <summary>
        /// Static and public, starting null, so any class can reach a frmTallySystem through it
        /// without holding an instance.
        /// </summary>
        public static frmTallySystem mainFormControl = null;
        /// <summary>
        /// Public flag that starts false. A plain bool field raises no event when it changes, so
        /// readers learn of a change only by checking it again.
        /// </summary>
        public bool isMenuDropDownOpen;

        /// <summary>
        /// Null until created. The Dictionary indexer throws KeyNotFoundException for a MsgGroups
        /// key that was never added, while TryGetValue returns false, so an absent group and a
        /// false entry read differently.
        /// </summary>
        public Dictionary<MsgGroups, bool> SelectiveUpdateLookup = null;
        /// <summary>
        /// Starts false, as does isAppError below; both explicit initializers match the default.
        /// </summary>
        public bool isFullTSIUpldate = false;
        public bool isAppError = false;

        #endregion




        /// <summary> The extension file change event. </summary>
        public ExtFileEvent ExtensionFileChangeEvent;

        /// <summary>
        /// The standard Windows Forms container for non-visual components. Designer code adds
        /// components to it so they can be disposed together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem connectTSIMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem managementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        /// <summary>
        /// A SplitContainer has two panels, Panel1 and Panel2, with a splitter between them.
        /// SplitterDistance is measured in pixels from the left or top edge, depending on
        /// Orientation.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainerConsole;


        /// <summary>
        /// Attribute id 19 is the one Windows 10 builds before 20H1 accept for immersive dark mode,
        /// and id 20 on the next line is the id for later builds. Code that supports both tries 20
        /// and falls back to 19 when that call fails.
        /// </summary>
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_BEFORE_20H1 = 19;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
        /// <summary>
        /// P/Invoke into dwmapi.dll that returns an HRESULT, 0 on success. attrSize must be the
        /// byte size of attrValue, which is 4 for an int, or the call fails.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(nint hwnd, int attr, ref int attrValue, int attrSize);

        /// <summary> The area selection tab. </summary>
        private CSharpCustomTabControl.GardadexStyleTabControl areaSelectionTab;
        /// <summary> The hardware tab page. </summary>
        private System.Windows.Forms.TabPage hardwareTabPage;
        /// <summary> The hardware tree. </summary>
        private MultiselectTreeView hardwareTree;
        /// <summary> The source signals tab page. </summary>
        private System.Windows.Forms.TabPage sourceSignalsTabPage;
        /// <summary> The source signal tree. </summary>
        private MultiselectTreeView sourceSignalTree;
        /// <summary> The gPIs tab page. </summary>
        private System.Windows.Forms.TabPage GPIsTabPage;
        /// <summary> The expressions tab page. </summary>
        private System.Windows.Forms.TabPage expressionsTabPage;
        /// <summary> The layout tab page. </summary>
        private System.Windows.Forms.TabPage layoutTabPage;
        /// <summary> The layout tree. </summary>
        private MultiselectTreeView layoutTree;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFromTsiToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeRowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeColumnToolStripMenuItem;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        /// <summary>
        /// Holds RenameInOutMenuItem. A ContextMenuStrip appears where a control's ContextMenuStrip
        /// property points to it, or where Show is called with a location.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip inOutContextMenu;
        private System.Windows.Forms.ToolStripMenuItem RenameInOutMenuItem;
        /// <summary> The gpi input tree. </summary>
        private MultiselectTreeView GPIInputTree;
        /// <summary> The expression tree. </summary>
        private MultiselectTreeView expressionTree;
        private System.Windows.Forms.ToolStripMenuItem sendTSIMenuItem;
        /// <summary>
        /// SaveFileDialog and OpenFileDialog return DialogResult.OK only when the user confirms,
        /// and FileName is meaningful only after that result.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveDialog;
        private System.Windows.Forms.OpenFileDialog importDialog;
        /// <summary> The displays tab page. </summary>
        private System.Windows.Forms.TabPage displaysTabPage;
        /// <summary> The displays tree. </summary>
        private MultiselectTreeView displaysTree;

        private System.Windows.Forms.ToolStripMenuItem customizeInterfaceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem licenseActivationMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem mergeToolStripMenuItem;
        /// <summary> The drop target menu. </summary>
        private System.Windows.Forms.ContextMenuStrip dropTargetMenu;
        private System.Windows.Forms.ToolStripMenuItem assignAsParametersToThisRowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem assignAsSingleParameterToEveryRowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem columnsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem usingCommandWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem replicatedRowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem currentCellToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem navigateToLeftControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem navigateToRightControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem navigateToUpperControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem navigateToLowerControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem directSendToUMDToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip layoutContextMenu;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uMDToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem NoDisplayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DisplayQuad16x9MenuItem;
        private System.Windows.Forms.ToolStripMenuItem Display16x9MenuItem;
        private System.Windows.Forms.ToolStripMenuItem DisplaySingle4x3MenuItem;
        private System.Windows.Forms.ToolStripMenuItem DisplayDual4x3MenuItem;
        private System.Windows.Forms.ToolStripMenuItem DisplayTriple4x3MenuItem;
        private System.Windows.Forms.ContextMenuStrip displayUnitContextMenu;
        private System.Windows.Forms.ToolStripMenuItem displayNameMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem displayTypeToolStripMenuItem;
        /// <summary>
        /// These six display-type items pair one to one by name with the six declared earlier:
        /// none, quad 16x9, single 16x9, single, dual and triple. Each item keeps its own Checked
        /// state, so keeping the two sets in step means setting both.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem noneDisplayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quad16x9DisplayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem single16x9DisplayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem singleDisplayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dualDisplayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tripleDisplayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tallyPositionToolStripMenuItem;
        /// <summary>
        /// Above and below are two separate items. ToolStripMenuItem has no built-in radio
        /// grouping, so checking one leaves the other's Checked value as it was.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem aboveDisplayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem belowDisplayMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem unassignUMDMonitorMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteUMDMonitorMenuItem;
        /// <summary>
        /// One ToolTip instance serves every control registered with it through SetToolTip, each
        /// with its own text.
        /// </summary>
        private System.Windows.Forms.ToolTip buttonToolTip;
        private System.Windows.Forms.Panel tableControlPanel;
        private System.Windows.Forms.Panel titlePanel;
        private System.Windows.Forms.ToolStripMenuItem nReplicatedRowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mergeAsReadOnlyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tallySizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem normalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem largerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem largestToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem customToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem setCustomFontSizeToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip RCPButtonContextMenu;
        private System.Windows.Forms.ToolStripMenuItem assignRCPControlRoomButton;
        private System.Windows.Forms.ToolStripMenuItem assignRCPCameraButton;
        private System.Windows.Forms.ImageList IOImageList;
        private System.Windows.Forms.ToolStripMenuItem validateConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mergeLibrariesToolStripMenuItem;
        /// <summary>
        /// Status labels for backup progress, TSI backup and SSH state. Windows Forms controls
        /// belong to the thread that created them, so updating these from a background thread has
        /// to go through Invoke or BeginInvoke.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel backupProgressLabel;
        private System.Windows.Forms.ToolStripMenuItem openFromFTPBackupToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel TSIBackupStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel SSHStatusLabel;
        private System.Windows.Forms.ToolStripMenuItem openLocalBackupFileToolStripMenuItem;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private Glass.GlassButton moreColumnsButton;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private Glass.GlassButton tableHelpButton;
        private System.Windows.Forms.TabPage signalPathTab;
        /// <summary>
        /// One of the DynamicTableGridView grids, this one for signal paths. The static
        /// gridViewList array is typed for these grids, and an array's length is fixed when it is
        /// created, so a list built before a grid exists won't include it.
        /// </summary>
        private DynamicTableGridView signalGridView;
        private System.Windows.Forms.TabPage portsTab;
        private System.Windows.Forms.SplitContainer portsSplitContainer;
        private DynamicTableGridView portDeviceGridView;
        /// <summary>
        /// Declared as a Glass.GlassButton despite the label in its name, so it raises Click like a
        /// button.
        /// </summary>
        private Glass.GlassButton deviceConfigLabel;
        private System.Windows.Forms.Panel portConfigurationPanel;
        private System.Windows.Forms.GroupBox RDOptionsGroupBox;
        private System.Windows.Forms.CheckBox reentryCheckBox;
        private System.Windows.Forms.CheckBox shortNameSourceCheckBox;
        private System.Windows.Forms.CheckBox longNameSourceCheckBox;
        private System.Windows.Forms.CheckBox routerCreateAllInputsCheckBox;
        private System.Windows.Forms.CheckBox routerCreateAllOutputsCheckBox;
        private System.Windows.Forms.CheckBox routerNonVolatileXptCheckBox;
        private System.Windows.Forms.GroupBox CommGroupBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox overrideCommBox;
        /// <summary>
        /// Serial line settings for parity, stop bits, data bits and baud. A ComboBox's
        /// SelectedItem is null when nothing is chosen, and with the DropDown style its Text can
        /// hold a value that is not in Items.
        /// </summary>
        private System.Windows.Forms.ComboBox portParity;
        private System.Windows.Forms.ComboBox portStopBits;
        private System.Windows.Forms.ComboBox portDataBits;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox portBaud;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// The primary and secondary COM selectors are independent ComboBoxes, so nothing in the
        /// controls themselves stops both from naming the same port.
        /// </summary>
        private System.Windows.Forms.ComboBox portPrimaryCOM;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox portSecondaryCOM;
        private System.Windows.Forms.GroupBox TCPIPGroupBox;
        private System.Windows.Forms.CheckBox overridePort2Box;
        private System.Windows.Forms.CheckBox overridePort1Box;
        /// <summary>
        /// Ports and IP addresses arrive as free text. A port must parse to 0 through 65535, and an
        /// IPv4 address to four dotted parts of 0 through 255, before it forms a valid endpoint.
        /// </summary>
        private System.Windows.Forms.TextBox portPortNum2;
        private System.Windows.Forms.TextBox portPortNum1;
        private System.Windows.Forms.Label ipAddrLabel1;
        private System.Windows.Forms.TextBox portIP2;
        private System.Windows.Forms.TextBox portIP1;
        private System.Windows.Forms.Label ipAddrLabel2;
        private System.Windows.Forms.Label deviceAddrLabel;
        /// <summary>
        /// The device address is free text in a TextBox, and the control enforces no numeric range.
        /// </summary>
        private System.Windows.Forms.TextBox portDeviceAddress;
        private System.Windows.Forms.Panel MVPConfigurationPanel;
        private System.Windows.Forms.GroupBox MVPGroupBox;
        private System.Windows.Forms.Button mvpIPRemoveButton;
        private System.Windows.Forms.Button mvpIPAddButton;
        /// <summary>
        /// ListBox of MVP IP entries, named to pair with mvpIPEditBox and the add, remove,
        /// increment and paste buttons. ListBox.Items allows duplicates, so the same address can
        /// appear twice unless code checks first.
        /// </summary>
        private System.Windows.Forms.ListBox mvpIPListBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox mvpIPEditBox;
        private System.Windows.Forms.TabPage UMDTab;
        private DynamicTableGridView UMDGridView;
        private System.Windows.Forms.TabPage GPITab;
        private System.Windows.Forms.TabPage tallyAreaTab;
        private DynamicTableGridView tallyAreaGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn TallyTypeColumn;
        private System.Windows.Forms.TabPage sourceTab;
        private System.Windows.Forms.TabPage monitorWallTab;
        private DynamicTableGridView monitorWallGridView;
        private System.Windows.Forms.TabPage GPI4211Tab;
        private DynamicTableGridView ParallelDeviceGridView;
        private System.Windows.Forms.TabPage deviceExprTab;
        private DynamicTableGridView deviceExpGridView;
        private System.Windows.Forms.TabPage globExprTab;
        private DynamicTableGridView globExpGridView;
        private System.Windows.Forms.TabPage blankTabPage;
        private System.Windows.Forms.TabPage TSISystemsTab;
        private DynamicTableGridView TSIGridView;
        private System.Windows.Forms.TabPage destinationsTab;
        private System.Windows.Forms.TabPage outputCtrlTab;
        private DynamicTableGridView outCtrlGridView;
        private System.Windows.Forms.TabPage resourceIOTab;
        private DynamicTableGridView resIOGridView;
        private System.Windows.Forms.TabPage macroEditorTab;
        private DynamicTableGridView macroEditorGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn RCPMacroNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RCPMacroValueColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RCPMacroCommentColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RCPMacroFillerColumn;
        private System.Windows.Forms.TabPage monWallGridTab;
        /// <summary>
        /// Layout editor strip and MonitorWallControl canvas for the monitor wall grid tab. The
        /// same LayoutEditorToolStripControl type also serves the CP layout tab below.
        /// </summary>
        private LayoutEditorToolStripControl monitorWallToolStripControl;
        private MonitorWallControl monitorWallControl;
        private System.Windows.Forms.TabPage inputDefinitionTab;
        private DynamicTableGridView inputDefnGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn inputDefnAliasColumn;
        /// <summary>
        /// In a DataGridViewComboBoxColumn, a cell whose value is not among the column's Items
        /// raises the grid's DataError event when drawn or committed. Values therefore have to be
        /// in Items before they are set.
        /// </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn inputDefnDeviceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn inputDefnDeviceIOColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn inputDefnFillerColumn;
        private System.Windows.Forms.TabPage tallyAreasListTab;
        private DynamicTableGridView tallyAreasListGridView;
        private System.Windows.Forms.TabPage GPIInputDefTab;
        private DynamicTableGridView GPIInputDefinitionGridView;
        private System.Windows.Forms.TabPage CPLayoutGridTab;
        private LayoutEditorToolStripControl CPLayoutEditorToolStripControl;
        private CPLayoutControl CPLayoutWall;
        private System.Windows.Forms.TabPage RCPButtonGroupsTab;
        private DynamicTableGridView RCPButtonGroupsGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn RCPBtnGroupsNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn RCPBtnGroupsControlStyleColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RCPBtnGroupsMacrosColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RCPBtnGroupsCommentColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RCPBtnGroupsFillerColumn;
        private System.Windows.Forms.TabPage tallyMapGridTab;
        private TallyMapLayoutEditorControlStrip tallyMapLayoutEditorControlStrip;
        /// <summary>
        /// Designer-made TallyMapControl, separate from the public tallyMapControl field declared
        /// earlier. The two refer to the same control only if one is assigned from the other.
        /// </summary>
        private TallyMapControl tallyMapWall;
        private TallyMapProfileControl tallyMapProfileControl;
        private System.Windows.Forms.TabPage tallyMapInputsTab;
        private DynamicTableGridView tallyMapInputsGridView;
        private DynamicTableGridView GPIOutGridView;
        private DynamicTableGridView sourceGridView;
        private DynamicTableGridView destGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceExpNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn deviceExpStyleTypeColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn deviceExpDefaultColumn;
        /// <summary>
        /// DataGridViewRichTextBoxColumn comes from the DataGridViewRichTextBox namespace imported
        /// at the top, not from Windows Forms. It is the column type for control and expression
        /// columns on several grids.
        /// </summary>
        private DataGridViewRichTextBoxColumn deviceExpControlColumn;
        private DataGridViewRichTextBoxColumn deviceExpTallyMapCtrlColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceExpDescColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceExpTallyMapInputLabelColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceExpRCPButtonNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceExpCommentColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceExpFillerColumn;
        private System.Windows.Forms.Button mvpIPIncrementButton;
        private System.Windows.Forms.Button mvpIPPasteButton;
        /// <summary>
        /// TextBox for search text. isSearchTextOnFocus is a separate flag, while Focused on the
        /// box itself reports the live focus state.
        /// </summary>
        private System.Windows.Forms.TextBox searchBox;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn SubroutineNameColumn;
        private DataGridViewRichTextBoxColumn SubroutineExpressionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SubroutineCommentColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn globExpFillerColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tallyMapNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn tallyMapControlStyleColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tallyMapInputObjectsColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn tallyMapOutputTypeColumn;
        private DataGridViewRichTextBoxColumn tallyMapRawControlColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tallyMapRawExpressionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn tallyMapFillerColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DestinationUniqueIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DestinationNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn DestDeviceOutputColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DestDeviceOutputIOColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn DestControlStyleColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DestStyleDescColumn;
        private DataGridViewRichTextBoxColumn DestRawControlColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DestRawExpressionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn DestFillerColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ResourceIOUniqueIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ResourceIONameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ResourceIOShortNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ResourceIOLongNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ResourceIOStyleAColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ResourceIOStyleBColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ResourceIOReentryColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ResourceIORedirectColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ResourceIOPriorityColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ResourceIOFillerColumn;
        private System.Windows.Forms.SplitContainer mainSplitContainer;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ToolStripMenuItem wizardToolStripMenuItem;
        /// <summary> The g p i out send virtual column. </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn GPIOutSendVirtualColumn;
        /// <summary> The g p i out name column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn GPIOutNameColumn;
        /// <summary> The g p i out address column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn GPIOutAddressColumn;
        /// <summary> The g p i out size column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn GPIOutSizeColumn;
        /// <summary> The g p i out style column. </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn GPIOutStyleColumn;
        /// <summary> The g p i out style desc column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn GPIOutStyleDescColumn;
        /// <summary> The g p i out tally area column. </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn GPIOutTallyAreaColumn;
        /// <summary> The g p i out live disp column. </summary>
        private DataGridViewStatusCircleColumn GPIOutLiveDispColumn;
        /// <summary> The g p i out color column. </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn GPIOutColorColumn;
        /// <summary> The g p i out raw control column. </summary>
        private DataGridViewRichTextBoxColumn GPIOutRawControlColumn;
        /// <summary> The g p i out raw expression column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn GPIOutRawExpressionColumn;
        /// <summary> The g p i out filler column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn GPIOutFillerColumn;
        /// <summary> The gpi input alias column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn gpiInputAliasColumn;
        /// <summary> The gpi input number column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn gpiInputNumberColumn;
        /// <summary> The gpi input address column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn gpiInputAddressColumn;
        /// <summary> The gpi input live disp column. </summary>
        private DataGridViewStatusCircleColumn gpiInputLiveDispColumn;
        /// <summary> The gpi input color select column. </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn gpiInputColorSelectColumn;
        /// <summary> The gpi input definition filler column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn gpiInputDefFillerColumn;
        /// <summary> The selective send tsi menu item. </summary>
        private System.Windows.Forms.ToolStripMenuItem selectiveSendTSIMenuItem;
        /// <summary>
        /// Panel for the function key buttons, six GlassButtons from F5 to F10, with
        /// contMenuFuncKeys offering assign and unassign items.
        /// </summary>
        private System.Windows.Forms.Panel functionKeyPanel;
        private System.Windows.Forms.ContextMenuStrip contMenuFuncKeys;
        private System.Windows.Forms.ToolStripMenuItem ContMenuItemAssignKey;
        private System.Windows.Forms.ToolStripMenuItem ContMenuItemUnassignKey;
        /// <summary>
        /// A PrintPreviewDialog shows the pages of the PrintDocument assigned to its Document
        /// property; with no document assigned, it has nothing to preview.
        /// </summary>
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;
        private Glass.GlassButton F9Button;
        private Glass.GlassButton F8Button;
        private Glass.GlassButton F7Button;
        private Glass.GlassButton F6Button;
        private Glass.GlassButton F5Button;
        private Glass.GlassButton F10Button;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDUniqueID;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDDeviceNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn UMDDevicePortColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDSerialIDColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn UMDSectionColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn UMDControlStyleColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDStyleDescColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDStyleOverrideColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn UMDTallyAreaColumn;
        private DataGridViewSRDrawColumn UMDSRDisplayColumn;
        private DataGridViewRichTextBoxColumn UMDRawControlColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDRawExpressionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDFillerColumn;
        private System.Windows.Forms.ToolStripStatusLabel TSIBackupComsLabel;
        private System.Windows.Forms.ToolStripMenuItem clearTSIBackupDirectoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem backupSessionToTSIToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel rightAlignHelper;
        /// <summary>
        /// Status labels paired by name with rxDataComsCount, txDataComsCount and hbDataComsCount.
        /// The counters are ints and the labels show text, so each display needs a conversion such
        /// as ToString.
        /// </summary>
        private System.Windows.Forms.ToolStripStatusLabel RxDataComsLabel;
        private System.Windows.Forms.ToolStripStatusLabel TxDataComsLabel;
        private System.Windows.Forms.ToolStripStatusLabel HBDataComsLabel;
        private System.Windows.Forms.ToolStripMenuItem selectConfigDirectOnTSITSMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licensesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem testToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editTSIListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openBackupToolStripMenu;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem SaveAndRebootToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clusterActiveTSIsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unClusterActiveTSIsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UpdateTsiRedisMode_MenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsRemoteSessiontoolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripReomoteSession_Separator;
        private System.Windows.Forms.ToolStripMenuItem backUpFromTSI4000ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem restoreToTSI4000ToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem openCurrentRemoteConfigurationToolStripMenuItem;
        private System.Windows.Forms.Label Password_Label;
        private System.Windows.Forms.TextBox Password_textBox;
        private System.Windows.Forms.Label UserName_Label;
        private System.Windows.Forms.TextBox UserName_textBox;
        private System.Windows.Forms.Label DeviceUrl_label;
        /// <summary>
        /// The device URL is free text. Uri.TryCreate returns false instead of throwing when the
        /// text is not a valid URI.
        /// </summary>
        private System.Windows.Forms.TextBox DeviceUrl_textbox;
        private System.Windows.Forms.TabPage lcpPanelSetupTab;
        private DynamicTableGridView lcpProfileSetupGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn lcpProfileSetupUniqueIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn lcpProfileSetupNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn lcpProfileSetupTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn lcpProfileSetupGroupNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn lcpProfileSetupDefaultTallyAreaColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn lcpProfileSetupFillerColumn;

        /// <summary> The port unique identifier column. </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn PortUniqueIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PortNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PortAliasColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn PortTSIColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn PortTypeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RouterLevelColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn PortProtocolColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ParallelPortColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDGroupNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelAddressColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn UMDPrimaryIPColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn PortFillerColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn taNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn taAliasColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn taFillerColumn;
        private System.Windows.Forms.CheckBox routerCfgImportCheckbox;
        private System.Windows.Forms.ToolStripMenuItem importRouterConfigurationsToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourceUniqueIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourceNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourceShortNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourceLongNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourceAliasColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn SourceStyleAColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn SourceStyleBColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn SourceRedirectColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourcePriorityColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourceSortIndexColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SourceFillerColumn;
        private System.Windows.Forms.Label RouterInputSizeLabel;
        /// <summary>
        /// NumericUpDown.Value is a decimal kept between Minimum and Maximum. Setting Value outside
        /// that range throws ArgumentOutOfRangeException, so a limit such as MAX_INPUTS would have
        /// to be applied through Maximum.
        /// </summary>
        private System.Windows.Forms.NumericUpDown RouterInputSize_UpDownNumeric;
        private System.Windows.Forms.Label RouterOutputSizeLabel;
        private System.Windows.Forms.NumericUpDown RouterOutputSize_UpDownNumeric;
        private System.Windows.Forms.ToolStripMenuItem tallyProcessorControlToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem getTSIPasswordsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem installTSICertificatesForDashBoardToolStripMenuItem;
        private System.Windows.Forms.ToolStripStatusLabel InstallProgressStatusLabel;
        private System.Windows.Forms.Panel searchPanel;
        private Glass.GlassButton searchButtonEx;
        private Glass.GlassButton clearSearchButton;
        private System.Windows.Forms.Panel moreColumnsPanel;
        private Glass.GlassButton acceleratorIconButton;
        /// <summary>
        /// A plain TabControl, unlike the GardadexStyleTabControl used for areaSelectionTab.
        /// SelectedIndex is zero-based and is -1 when no page is selected.
        /// </summary>
        private TabControl resourceTableTab;
        private System.Windows.Forms.DataGridViewTextBoxColumn SignalUniqueIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SignalNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn SignalOriginDeviceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SignalOriginIOColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SignalSortIndexColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SignalFillerColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn MonitorWallNameColumn;
        private System.Windows.Forms.DataGridViewButtonColumn MonitorWallViewButtonColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn MonitorWallFilterColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn outCtrlStyleColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn outCtrlStyleTypeColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn outCtrlDefaultColumn;
        private DataGridViewRichTextBoxColumn outCtrlControlColumn;
        private DataGridViewRichTextBoxColumn outCtrlTallyMapCtrlColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn outCtrlDescColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn outCtrlTallyMapInputLabelColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn outCtrlCommentColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn outCtrlFillerColumn;
        /// <summary>
        /// Active and backup are separate check box columns, so a TSI row can be marked as both or
        /// as neither unless code prevents it.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn ActiveTSIColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn BackupTSIColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TSINameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn TSIPlatformColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TSIInterfaceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TSIAddressColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TSISerialNumberColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn TSINetworksColumn;
        private DataGridViewStatusCircleColumn TsiStatusRunningColumn;
        private DataGridViewStatusCircleColumn TsiStatusAcoStateColumn;
        /// <summary>
        /// Button columns for restart, clear-restart, reboot and ACO toggle. A
        /// DataGridViewButtonColumn has no per-button Click event; presses arrive through the
        /// grid's CellContentClick or CellClick, with the row and column index.
        /// </summary>
        private System.Windows.Forms.DataGridViewButtonColumn TsiControlRestartColumn;
        private System.Windows.Forms.DataGridViewButtonColumn TsiControlClearRestartColumn;
        private System.Windows.Forms.DataGridViewButtonColumn TsiControlRebootColumn;
        private System.Windows.Forms.DataGridViewButtonColumn TsiControlToggleACOColumn;
        /// <summary>
        /// A check box cell's new value is committed only when the cell leaves edit mode or
        /// CommitEdit runs, so CellValueChanged for a click may not fire until then.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn TsiControlGangedColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TSIFillerColumn;
        private System.Windows.Forms.ToolStripMenuItem updateTSICertificatesToolStripMenuItem;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ParallelDeviceActiveColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelDeviceNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ParallelDevicePortColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelDeviceDeviceAddressColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelDeviceGroupNameColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ParallelDeviceTXITypeColumn;
        /// <summary>
        /// The TCP check box sits beside the IP address and port columns. The columns don't depend
        /// on one another, so a row can hold an address and port whether or not TCP is checked.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn ParallelDeviceTCPColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelDeviceIPAddressColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelDeviceIPPortColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelDeviceRCPSerialColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn ParallelDeviceSizeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelDeviceAddressColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParallelDeviceFillerColumn;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestart;


        


        /// <summary>
        /// Timer object of type TsiRestartDisplayTimer; it is null until created.
        /// </summary>
        private TsiRestartDisplayTimer DisplayTimer;
        /// <summary>
        /// Starts at 0. As a count of restarts in progress it stays accurate only if every
        /// increment has a matching decrement, and updates from more than one thread need
        /// Interlocked or a lock so no change is lost.
        /// </summary>
        int TsiRestartInProgressCnt;
        #endregion

    }
}
