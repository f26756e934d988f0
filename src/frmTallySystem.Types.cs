using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Xml.Serialization;
using Renci.SshNet;
using Renci.SshNet.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.AccessControl;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.ComponentModel;
using System.Security;
using System.Security.Authentication;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem
        : System.Windows.Forms.Form
    {
        /// <summary>
        /// Row-level check for a session table; the row index is passed so the result can point at
        /// the offending entry.
        /// </summary>
        delegate ValidationResult SessionVerifyRow(IList table, int row);
        /// <summary>
        /// Whole-table check, for rules that span rows such as duplicates across entries.
        /// </summary>
        delegate ValidationResult SessionVerifyFullTable(IList table);

        /// <summary>
        /// Shared by all form instances because it is static; once cancelled it stays cancelled, so
        /// reuse needs a new source.
        /// </summary>
        private static System.Threading.CancellationTokenSource _cts = new System.Threading.CancellationTokenSource();

        private static bool   taskEnable = false;
        private static bool   AutoConnectEnable = true;
        /// <summary>
        /// Starts IDLE; CONNECT and DISCONNECT are requested states for the auto-connect logic.
        /// </summary>
        private static AutoConnectStateEnum AutoConnectState = AutoConnectStateEnum.IDLE;
        private enum AutoConnectStateEnum
        {
            IDLE,
            CONNECT,
            DISCONNECT            
        };

        public static AvailableTallyMapInputStyles availableTallyMapInputStyles = new AvailableTallyMapInputStyles();
        /// <summary>
        /// Created once when the type is first used and shared by every form instance, so disposing
        /// it breaks later use.
        /// </summary>
        public static frmTSCProgress progressForm = new frmTSCProgress();
        public static frmDuplicateDialog duplicateDialog = new frmDuplicateDialog();
        public static TSCTables tscTables = new TSCTables();
        public static bool RestartOnLoadedSession = false;

        /// <summary>
        /// Upper bound on the characters of a device name shown in the status display.
        /// </summary>
        public static int MaxStatusDeviceNamelength = Constants.MAX_STAT_DEV_NAME_LENGTH;

        /// <summary>
        /// Ties a validation section to its row and table checks, the list they run over and the
        /// grid used to show the result.
        /// </summary>
        struct SessionVerifyItem
        {
            internal ValidationSection validationSection;
            internal SessionVerifyRow verifyRowFunction;
            internal SessionVerifyFullTable verifyFullTableFunction;
            internal IList table;
            internal DynamicTableGridView gridView;

            internal SessionVerifyItem(ValidationSection vs, SessionVerifyRow vr, SessionVerifyFullTable vu, IList t, DynamicTableGridView g)
            {
                this.validationSection = vs;
                this.verifyRowFunction = vr;
                this.verifyFullTableFunction = vu;
                this.table = t;
                this.gridView = g;
            }
        }

        private enum restartType
        {
            None,
            Restart,
            Reboot
        };

        private enum LiveEditEvent
        {
            ROW_ENTER,
            ROW_LEAVE,
            CELL_END_EDIT,
            CELL_VALUE_CHANGED
        };

        /// <summary>
        /// Carries a drag-drop payload: the source list, the dragged items and the row index where
        /// they are dropped.
        /// </summary>
        private struct DragDropNodes
        {
            public object datasource;
            public object dragDropList;
            public int dropRowIndex;

            public DragDropNodes(object dsrc, object nodeList, int rowIndex)
            {
                this.datasource = dsrc;
                this.dragDropList = nodeList;
                this.dropRowIndex = rowIndex;
            }
        }

        delegate void DisplayExceptionErrorDelegate(System.Exception e);
        delegate void NamedIONotInIOTreeDelegate(BindingList<ResourceItemIO> resourceItemList);
        public delegate void SSHStatusToolbarUpdateDelegate(string message, 
            Constants.ErrorState highlight);
        
        delegate void CollapseLeftHandTreeViewDelegate(bool collapse);
        public delegate void UpdateTreeListInterfaceDeviceDelegate( DeviceListIterate iterate,
                                                                    GetInterfaceDevice getDevice,
                                                                    string deviceName );
        public struct UpdateParallel4212DeviceWrapper
        {
            public Parallel4212Device device;
            public int deviceIndex;
        }
        public struct UpdateResourceItemWrapper
        {
            public ResourceItemType ioType;
            public ResourceItemIO item;
            public TopologyObject resourceDevice;
            public string level;
        }
        public struct UpdateMultiTallyAreaWrapper
        {
            public TallyArea tallyArea;
            public int tallyAreaIdx;
        }
        public struct UpdateMultiTallyTypeWrapper
        {
            public TallyArea tallyArea;
            public int tallyAreaIdx;
            public int tallyTypeIdx;
        }

        /// <summary>
        /// Iterator contract: returns the device at index and advances index through the ref
        /// parameter.
        /// </summary>
        public delegate ParallelInterfaceDevice DeviceListIterate(string name,
            ref int index);
        public delegate ParallelInterfaceDevice GetInterfaceDevice(string name);
        delegate void DisplayInterfaceToolbarDelegate(bool show);
        delegate void DisplayRouterToolBarDelegate(bool show);
        delegate void DisplayRouterSwitcherMenusDelegate(bool connected);
        delegate void InitializeSessionLoadDelegate(string folder,
            string file,
            string TsiName,
            bool remote);
        
        /// <summary>
        /// Generic lookup hooks so one routine can search or walk any control-panel list by name.
        /// </summary>
        public delegate string LCPGetObjectName<T>(T obj);
        public delegate bool LCPGetObject<T>(string name, ref T obj);
        public delegate bool LCPListIterate<T>(string name, 
            ref int index,
            ref T obj);

        delegate void RefreshTitleHeaderDlg(frmTallySystem ts, string dbgString = "");
        delegate DialogResult ShowMessageBoxDelegate(string msg, 
            string caption, 
            MessageBoxButtons buttons, 
            MessageBoxIcon icon);
        delegate void SetTallyConsoleIconDelegate(frmTallySystem ts);
        private delegate void SetModifiedSessionDelegate(bool modifiedState, bool requiresTsiRestart);
        private delegate void AddSourceDelegate( string s, 
                                                 DynamicColumnInfo dci,
                                                 string sourceName,
                                                 string idName, 
                                                 string levelName);
        private delegate void UpdateTSIFunctionDelegate(TSISystem tsi, object[] args);
        private delegate void UpdateFileMenuItemStateDelegate(bool valid);
        public enum TSIBackupValidationStatus
        {
            NONE,
            VALID,
            INVALID,
            COMS_ERROR
        };

        /// <summary>
        /// Static, so a lock on it serialises across every form instance, not just one.
        /// </summary>
        private static object lockObject = new object();

        /// <summary>
        /// Public so other classes can take the same lock around session file access.
        /// </summary>
        public static object sessionFileLock = new object();
        public static bool applicationShuttingDown = false;
        public static bool deviceExpGridViewEnterKeyPress = false;

        /// <summary>
        /// Null means no restart message; the display timer clears it back to null when it elapses.
        /// </summary>
        private static string TsiRestartMessage = null;

        /// <summary>
        /// One-shot timer that clears the restart message and refreshes the connection menu after
        /// the delay.
        /// </summary>
        private class TsiRestartDisplayTimer
        {
            System.Timers.Timer t_TsiDisplayTimer;
            frmTallySystem _ts;

            public TsiRestartDisplayTimer(double delay, frmTallySystem ts)
            {
                Utils.WriteDebugOutput43($"{Utils.__FUNCTION__(".ctor")}-{Utils.__LINE__()} delay={delay} ");
                _ts = ts;
                // System.Timers.Timer raises Elapsed on a pool thread, not the UI thread, so the
                // handler runs off the UI thread.
                t_TsiDisplayTimer = new System.Timers.Timer();
                t_TsiDisplayTimer.Interval = delay;
                // Setting Enabled starts the countdown at once, so the first elapse can happen
                // without Start being called.
                t_TsiDisplayTimer.Enabled = true;
                t_TsiDisplayTimer.Elapsed += new System.Timers.ElapsedEventHandler(t_TsiDisplayTimer_Elapsed);
            }

            public void Start(double delay)
            {
                Utils.WriteDebugOutput43($"{Utils.__FUNCTION__()}-{Utils.__LINE__()} ");
                t_TsiDisplayTimer.Interval = delay;
                t_TsiDisplayTimer.Start();
            }

            void t_TsiDisplayTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                Utils.WriteDebugOutput43($"{Utils.__FUNCTION__()}-{Utils.__LINE__()} ");
                // Stopping first makes this a single shot even though AutoReset stays at its
                // default of true.
                t_TsiDisplayTimer.Stop();
                TsiRestartMessage = null;
                _ts.UpdateConnectionMenu(false);
            }
        }


        delegate void SetColoursValidDelegate(bool valid);
        delegate void SessionValidationNavigateDelegate(ValidationResult result, int errorItemIdx);
        delegate void UpdateTreeListGPIInputValuesDelegate(TreeNode parentGPIUnitNode);
        delegate void UpdateTreeListTallyAreaNamesDelegate(BindingList<TallyArea> tallyAreaDataSource,
                                                           TreeNode parentTreeNode);
        delegate void UpdateTreeListTallyTypesForTallyAreaDelegate(TallyArea tallyArea);
        delegate void UpdateTreeListTallyDestinationsForTallyAreaDelegate(TallyArea tallyArea,
                                                                          TallyType tallyType);
        delegate void UpdateTreeListTallyMapInputsDelegate(TallyMap mainTallyMap);
        delegate void UpdateTreeListAllResourceItemsDelegate(TopologyObject rtr_swr,
                                                             ResourceItemType ioType);
        delegate void UpdateTreeListRCPMacroDefinitionNamesDelegate(RCPButtonGroup group);
        delegate void UpdateTreeListResourceItemDelegate(ResourceItemIO item);
        delegate void UpdatePortNameDelegate(BindingList<PortDevice> pd);
        delegate void AddNamedIOToTreeDelegate(TopologyObject device,
                                               string level,
                                               ResourceItemIO itemIO);
        delegate void ProcessRouterImportItemDelegate(TopologyObject device,
                                                      TELDEVIAConfigRead.TeldeviaRtrCfgImportIO ioitem,
                                                      bool isInput);

        private static Task TsiStatusPollTask = null;

        private static Thread TsiStatusPollThreadId = null;

        private static bool TsiStatusPollThreadRun = false;

        /// <summary>
        /// Unnamed mutex, so it guards the status poll only inside this process.
        /// </summary>
        private static Mutex TsiStatusPollMutex = new Mutex();

        /// <summary>
        /// A queued update: the function to run against a TSI system plus the arguments it is
        /// called with.
        /// </summary>
        private struct TSIUpdate
        {
            public UpdateTSIFunctionDelegate UpdateFunction;
            public object[] updateFunctionArgs;

            public TSIUpdate(UpdateTSIFunctionDelegate function, params object[] args)
            {
                this.UpdateFunction = function;
                this.updateFunctionArgs = args;
            }
        }

        /// <summary>
        /// Static counter shared by all instances of the form.
        /// </summary>
        private static int UpdateWindowsHostNameFile_index = 0;
        public enum MsgGroups { DESTINATION_DEFINTIONS, SOURCE_DEFINITIONS, GPI_OUTPUTS, UMDS, TALLY_AREA,
            VARIABLES_SUBROUTINES, DEVICE_DEFINITIONS, INPUT_OUTPUT_NAMES, TEXT_OVERRIDES,
            SIGNAL_INTERCONNECT, OUTPUT_CONTROLS};
            public struct UpdateVirtualGPIOutputWrapper
        {
            public ParallelInterfaceDevice device;
            public int deviceIndex;
        }
        public struct UpdateStatusOutputControlWrapper
        {
            public ParallelInterfaceDevice device;
            public StatusIndicatorOutputs statusOutput;
        }
        private struct HelpTopicItem
        {
            public TableType tableType;
            public string helpTopic;

            public HelpTopicItem(TableType tt, string topic)
            {
                this.tableType = tt;
                this.helpTopic = topic;
            }
        }
        /// <summary>
        /// Read-only pairing of a predefined tally type name with its index.
        /// </summary>
        public struct TallyTypePredefStruct
        {
            string _tallyType;
            TallyTypeIndex _tallyTypeIdx;

            public string TallyTypeName
            {
                get { return _tallyType; }
            }

            public TallyTypeIndex TallyTypeIndex
            {
                get { return _tallyTypeIdx; }
            }

            public TallyTypePredefStruct(string tt, TallyTypeIndex tti)
            {
                _tallyType = tt;
                _tallyTypeIdx = tti;
            }
        }
    };
}
