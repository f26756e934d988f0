/*
 * Declares state and helper types for the main tally form, all shared as statics or nested types
 * of frmTallySystem. The static fields are created once, when the class is first used, so every
 * form instance sees the same device lists, dialogs, tables and flags. The delegate types give
 * signatures for callbacks, and several structs bundle their arguments: TSIUpdate stores a
 * callback with its argument array, and SessionVerifyItem pairs a table with its row and
 * whole-table checkers. FuncKeyLookupValue, outside the form, links a TableType to a parameter
 * string and a title.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using StackExchange.Redis;
using TallyConsoleApplication.Controls;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem:Form
    { 
        /// <summary>
        /// A public static int rather than a const, so any code can reassign it at run time and
        /// every later reader sees the new value.
        /// </summary>
        public static int MaxStatusDeviceNamelength = 26;
        
        /// <summary>
        /// Static initializers run during type initialization, so these objects exist before any
        /// frmTallySystem constructor runs, and one instance serves the whole process.
        /// </summary>
        public static AvailableResourceDevices availableResourceDevices = new AvailableResourceDevices();
        public static AvailableTallyMapInputStyles availableTallyMapInputStyles = new AvailableTallyMapInputStyles();

        /// <summary>
        /// One progress form and one duplicate dialog are shared by all form instances, so any
        /// caller that shows them shows the same window.
        /// </summary>
        public static frmTSCProgress progressForm = new frmTSCProgress();
        public static frmDuplicateDialog duplicateDialog = new frmDuplicateDialog();
        public static TSCTables tscTables = new TSCTables();

        /// <summary>
        /// Both flags start false. They are plain static fields, not volatile, and are set and read
        /// directly.
        /// </summary>
        public static bool RestartOnLoadedSession = false;
        public static bool applicationShuttingDown = false;

        /// <summary>
        /// Private and static, so only code inside frmTallySystem can lock on it, and one lock
        /// covers all instances of the form.
        /// </summary>
        static object lockObject = new object();
 
        public static bool deviceExpGridViewEnterKeyPress = false;
        
        /// <summary>
        /// Takes the target TSISystem plus an untyped argument array. The callee must know the
        /// count, order and types of the entries it expects.
        /// </summary>
        delegate void UpdateTSIFunctionDelegate(TSISystem tsi, object[] args);

        /// <summary>
        /// Immutable once built: both fields are set only in the constructor and exposed through
        /// get-only properties. A default instance has a null name and the zero value of
        /// TallyTypeIndex.
        /// </summary>
        public struct TallyTypePredefStruct
        {
            string _tallyType;
            TallyTypeIndex _tallyTypeIdx;

            public TallyTypePredefStruct(string tt, TallyTypeIndex tti)
            {
                _tallyType = tt;
                _tallyTypeIdx = tti;
            }

            public string TallyTypeName
            {
                get { return _tallyType; }
            }

            public TallyTypeIndex TallyTypeIndex
            {
                get { return _tallyTypeIdx; }
            }
        }

        /// <summary>
        /// Holds a callback with its arguments so the call can be made later as UpdateFunction(tsi,
        /// updateFunctionArgs).
        /// </summary>
        struct TSIUpdate
        {
            public UpdateTSIFunctionDelegate UpdateFunction;
            public object[] updateFunctionArgs;

            public TSIUpdate(UpdateTSIFunctionDelegate function, object[] args)
            {
                UpdateFunction = function;
                updateFunctionArgs = args;
            }
        }

        /// <summary>
        /// Holds the data source and the dragged list as object, so any reader must cast them back
        /// to their real types. dropRowIndex records the target row.
        /// </summary>
        struct DragDropNodes
        {
            public object datasource;
            public object dragDropList;
            public int dropRowIndex;

            public DragDropNodes(object dsrc, object nodeList, int rowIndex)
            {
                datasource = dsrc;
                dragDropList = nodeList;
                dropRowIndex = rowIndex;
            }
        }

        // functions that can be called from a thread
        public delegate ParallelInterfaceDevice DeviceListIterate(string name, ref int index);
        public delegate ParallelInterfaceDevice GetInterfaceDevice(string name);
        public delegate string LCPGetObjectName<T>(T obj);
        /// <summary>
        /// obj is passed by ref, so the callee can assign the found object, and the bool result
        /// tells the caller whether it did.
        /// </summary>
        public delegate bool LCPGetObject<T>(string name, ref T obj);
        /// <summary>
        /// Both index and obj are ref, so the callee can update each one, and the caller sees the
        /// new values after the call.
        /// </summary>
        public delegate bool LCPListIterate<T>(string name, ref int index, ref T obj);

        /// <summary>
        /// No explicit values are given, so the members are numbered 0 to 10 in declaration order.
        /// Inserting or reordering members changes the stored integers.
        /// </summary>
        public enum MsgGroups
        {
            DESTINATION_DEFINTIONS,
            SOURCE_DEFINITIONS,
            GPI_OUTPUTS,
            UMDS,
            TALLY_AREA,
            VARIABLES_SUBROUTINES,
            DEVICE_DEFINITIONS,
            INPUT_OUTPUT_NAMES,
            TEXT_OVERRIDES,
            SIGNAL_INTERCONNECT,
            OUTPUT_CONTROLS
        }

        delegate void AddNamedIOToTreeDelegate(TopologyObject device, string level, ResourceItemIO itemIO);
        delegate void AddSourceDelegate(string s, DynamicColumnInfo dci, string sourceName, string idName, string levelName);
        delegate void AddSwrRtrColumnsDelegate(GridType gridType);
        delegate void CollapseLeftHandTreeViewDelegate(bool collapse);
        delegate void DisplayExceptionErrorDelegate(Exception e);
        delegate void InitializeSessionLoadDelegate(string folder, string file, string TsiName, bool remote);
        delegate void NamedIONotInIOTreeDelegate(BindingList<ResourceItemIO> resourceItemList);
        delegate void ProcessRouterImportItemDelegate(TopologyObject device, TSIConfigRead.TsiRtrCfgImportIO ioitem, bool isInput);
        /// <summary>
        /// dbgString is optional, so callers may invoke it with just the form.
        /// </summary>
        delegate void RefreshTitleHeaderDlg(frmTallySystem ts, string dbgString="");
        public delegate void SSHStatusToolbarUpdateDelegate(string message, Constants.ErrorState highlight);
        delegate void SessionValidationNavigateDelegate(ValidationResult result, int errorItemIdx);
        /// <summary>
        /// Row and whole-table checks both receive an untyped IList. The row check also takes the
        /// index of the row to validate.
        /// </summary>
        delegate ValidationResult SessionVerifyFullTable(IList table);
        delegate ValidationResult SessionVerifyRow(IList table, int row);
        delegate void SetColoursValidDelegate(bool valid);
        delegate void SetModifiedSessionDelegate(bool modifiedState, bool requiresTsiRestart);
        delegate void SetTallyConsoleIconDelegate(frmTallySystem ts);
        /// <summary>
        /// Returns the DialogResult, so the caller gets back which button the user pressed.
        /// </summary>
        delegate DialogResult ShowMessageBoxDelegate(string msg, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        delegate void UpdateFileMenuItemStateDelegate(bool valid);
        delegate void UpdatePortNameDelegate(BindingList<PortDevice> pd);
        delegate void UpdateTreeListAllResourceItemsDelegate(TopologyObject rtr_swr, ResourceItemType ioType);
        delegate void UpdateTreeListGPIInputValuesDelegate(TreeNode parentGPIUnitNode);
        public delegate void UpdateTreeListInterfaceDeviceDelegate(DeviceListIterate iterate, GetInterfaceDevice getDevice, string deviceName);
        delegate void UpdateTreeListRCPMacroDefinitionNamesDelegate(RCPButtonGroup group);
        delegate void UpdateTreeListResourceItemDelegate(ResourceItemIO item);
        delegate void UpdateTreeListTallyAreaNamesDelegate(BindingList<TallyArea> tallyAreaDataSource, TreeNode parentTreeNode);
        delegate void UpdateTreeListTallyDestinationsForTallyAreaDelegate(TallyArea tallyArea, TallyType tallyType);
        delegate void UpdateTreeListTallyMapInputsDelegate(TallyMap mainTallyMap);
        delegate void UpdateTreeListTallyTypesForTallyAreaDelegate(TallyArea tallyArea);
  
        /// <summary>
        /// NONE is declared first, so it has value 0 and is what an unassigned field of this type
        /// holds.
        /// </summary>
        public enum TSIBackupValidationStatus
        {
            NONE,
            VALID,
            INVALID,
            COMS_ERROR
        }

        // Structures
        public struct UpdateMultiTallyAreaWrapper
        {
            /// <summary>
            /// These wrappers are structs, so they copy by value: changing a field after passing a
            /// wrapper on does not change the receiver's copy.
            /// </summary>
            public TallyArea tallyArea;
            public int tallyAreaIdx;
        }

        public struct UpdateMultiTallyTypeWrapper
        {
            public TallyArea tallyArea;
            public int tallyAreaIdx;
            public int tallyTypeIdx;
        }

        public struct UpdateResourceItemWrapper
        {
            public ResourceItemType ioType;
            public ResourceItemIO item;
            public TopologyObject resourceDevice;
            public string level;
        }

        public struct UpdateStatusOutputControlWrapper
        {
            public ParallelInterfaceDevice device;
            public StatusIndicatorOutputs statusOutput;
        }

        public struct UpdateVirtualGPIOutputWrapper
        {
            public ParallelInterfaceDevice device;
            public int deviceIndex;
        }

        /// <summary>
        /// Groups everything needed to check one validation section: the row and full-table checks,
        /// the table they read, and the grid view that shows it.
        /// </summary>
        private struct SessionVerifyItem
        { 
            public ValidationSection validationSection;
            public SessionVerifyRow verifyRowFunction;
            public SessionVerifyFullTable verifyFullTableFunction;
            public IList table;
            public DynamicTableGridView gridView;

            public SessionVerifyItem(ValidationSection vs, SessionVerifyRow vr, SessionVerifyFullTable vu,
                                     IList t, DynamicTableGridView g)
            {
                validationSection = vs;
                verifyRowFunction = vr;
                verifyFullTableFunction = vu;
                table = t;
                gridView = g;
            }
        }

        /// <summary>
        /// Pairs a TableType with its help topic string.
        /// </summary>
        private struct HelpTopicItem
        {
            public TableType tableType;
            public string helpTopic;

            public HelpTopicItem(TableType tt, string topic)
            {
                tableType = tt;
                helpTopic = topic;
            }
        }
    }

    /// <summary>
    /// A class, so unlike the structs above, instances are shared by reference and their properties
    /// can be changed after construction.
    /// </summary>
    public class FuncKeyLookupValue
    {
        TableType _typeTable;
        string _parameters;
        string _tableTitle;

        public TableType TypeTable
        {
            get { return _typeTable; }
            set { _typeTable = value; }
        }

        public string Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        public string TableTitle
        {
            get { return _tableTitle; }
            set { _tableTitle = value; }
        }

        public FuncKeyLookupValue(TableType tb, string pam, string title)
        {            
            _typeTable = tb;
            _parameters = pam;
            _tableTitle = title;
        }
    }
}
