/*
 * Models one TSI unit as a table entry and runs its live session over two sockets, TSINet and
 * TSCNet. Connect replaces both sockets and the MessageScheduler, starts the scheduler on its own
 * thread, wires socket events to this object and routes each socket's keep-alives into the
 * scheduler queue. TSINet replies keep a heartbeat count and the clock date, time-code flags and
 * time, and a one-shot 5-second timer clears the in-sync flags if replies stop. TSCNet replies
 * update live UMD, GPI output, control-panel LED and GPI input status in the shared Tables and the
 * main form. When Backup is set, a TCP query can fall back to a UDP query, and either fills the
 * backup status, disk space and protocol fields. Disconnect queues the unregister sequence, while
 * WaitForDisconnect waits up to 5 seconds for the sockets, forces them closed, stops everything
 * and removes this entry from the main form's connection list.
 */
using System;
using System.Threading;
using StackExchange.Redis;

using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using TallyConsoleApplication.Communication;
using TallyConsoleApplication;
using static TallyConsoleApplication.UMDAndGPIInfoForm;
using System.Linq.Expressions;
using TallyConsoleApplication.Communication.UDPProtocol;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Instances are also held in frmTallySystem.mainFormControl.currentTSIConnections, and both
	/// disconnect paths remove this object from that list.
	/// </summary>
	public class TSISystem : TableEntry, ICloneable, IDisposable
	{
        #region Backup
        public const int TSIC_CONSOLE2_CAPABILITY_VERSION = 2;
        public const int TSIC_MIGROUTER = 1;
        public const int TSIC_MIGINPUT = 2;
        #endregion

        private bool isDisposed = false;
        private bool _active;
        private bool _backup;
        private string _interfaceNumber;
        private string _ipaddress;
        private string _networkName;
        public Tsi4000FirmwareProperties tsiFirmware;
        private object _taskUDPDiscoveryLock = new object();

        /// <summary>
        /// Created anew by every Connect call; its keep-alives schedule a ping and its data goes to
        /// TSISocket_OnReceive.
        /// </summary>
        public Network TSISocket;
        /// <summary>
        /// Created anew by every Connect call; its keep-alives schedule a console registration and
        /// its data goes to TSCSocket_OnReceive.
        /// </summary>
        public Network TSCSocket;

        /// <summary>
        /// Replaced by every Connect call after the old one has been stopped and its thread joined;
        /// the socket handlers and Disconnect queue their work on it.
        /// </summary>
        public MessageScheduler scheduler;
        /// <summary>
        /// Null until the first Connect call; whether this thread is alive decides if the connect
        /// handlers, Disconnect and the login poll queue work on the scheduler.
        /// </summary>
        private Thread t_SchedulerRun;

        /// <summary>
        /// Always NAME here: nothing in this class changes it except CopyTo, and PrimaryKey maps to
        /// Name whatever its value.
        /// </summary>
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        #region Backup

        private TSIDiscovery _tsiDiscovery;

        /// <summary>
        /// Raised with this object as sender after a failed connect on either socket has stopped
        /// the scheduler and both sockets; CopyTo hands the current subscriber list to the target.
        /// </summary>
        public event ConnectEventHandler OnConnectFailed;

        /// <summary>
        /// These three lists hold one NONE, one UNKNOWN and nothing after BackupQueryStatusInit,
        /// and are replaced as a whole from a validate reply.
        /// </summary>
        private List<FileControlActionValidateStatus> _backupValidateStatus;
        private List<ConfigStatus> _backupConfigStatus;
        private List<string> _validatedBackupFile;
        /// <summary>
        /// Disk figures from the most recent backup query reply, copied whether or not that reply
        /// was a validate reply.
        /// </summary>
        private int _curTSIFreeSpace;
        private int _curTSITotalSpace;
        /// <summary>
        /// Status text and error flag from the most recent backup query reply; CopyTo does not
        /// carry them over.
        /// </summary>
        private string _udpComMsg;
        private bool _udpComErrorFlag;
        /// <summary>
        /// Set only by BackupConfiguration and cleared by StopBackupProcess; a running process
        /// blocks a new backup from starting.
        /// </summary>
        private TSIBackup _backupProcess;
        #endregion Backup

        #region Live Mode Support

        /// <summary>
        /// Null until the first query reply; afterwards one of "TCP/IP", "Fail TCP/IP", "UDP" or
        /// "Fail UDP", as set by the two reply handlers.
        /// </summary>
        private string _backupProtocol;
        /// <summary>
        /// Non-null only between RunTcpBackupQuery and StopTcpBackupQueryProcess; its replies go to
        /// TCPBackupQuery_Handler.
        /// </summary>
        private TSIDiscoveryTCP _tcpBackupQuery;

        /// <summary>
        /// Set to true by TSISocket_OnConnect; only the ConnectEvent setter clears it.
        /// </summary>
        private bool _connectEventFlag = false;
        /// <summary>
        /// Counts every TSCNet packet, including ones that fail to parse; reset when TSINet
        /// connects.
        /// </summary>
        private int _rxDataCount = 0;
        /// <summary>
        /// Counts ZPING keep-alive packets on TSINet; reset when TSINet connects.
        /// </summary>
        private int _hbDataCount = 0;

        /// <summary>
        /// Watchdog for clock replies: it is not started until a YR or TR reply arrives, and when
        /// it fires it marks the clock stale.
        /// </summary>
        private System.Timers.Timer _clockSyncCheck = new System.Timers.Timer();
        /// <summary>
        /// True while YR or TR replies keep arriving; the watchdog sets it back to false.
        /// </summary>
        private bool _clockInSync;
        /// <summary>
        /// Date part used for every TCTime built from a TR reply; it is set by YR replies and by
        /// IncrementClockTime, and holds the construction date until then.
        /// </summary>
        private DateTime _clockDate = DateTime.Now;
        private bool _timeCodeSyncToInternalClock = false;
        private bool _timeCodeHoldOnFault = false;
        private bool _timeCodeCompensateDecodeDelay = false;
        private bool _timeCodeReferenceGood = false;
        /// <summary>
        /// Replaced by a new TCTime on every TR reply; until then it holds this default.
        /// </summary>
        private TCTime _clockTime = new TCTime(30);
        /// <summary>
        /// -1 until the first YR reply; after that it is one hex digit, 0 to 15.
        /// </summary>
        private int _timeCodeDateMode = -1;
        private bool _recvClockTimeFromTSI;
        private bool _recvClockDateFromTSI;


        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Leaves the watchdog stopped, because only clock replies enable it. The backup lists are
        /// filled so their getters do not return null before any query.
        /// </summary>
        public TSISystem()
        {
            _clockSyncCheck.Interval = 5000; // 5 seconds
            // One-shot: each time it is enabled it fires once, so the clock counts as stale 5
            // seconds after the last restart unless another reply arrives.
            _clockSyncCheck.AutoReset = false;
            _clockSyncCheck.Elapsed += new ElapsedEventHandler(_clockSyncCheck_Elapsed);
            _clockInSync = false;

            _udpComErrorFlag = false;
            BackupQueryStatusInit();
        }
        /// <summary>
        /// Runs on a timer thread; it clears the sync flag and both received flags, so readers
        /// treat the clock as stale until the next YR or TR reply.
        /// </summary>
        void _clockSyncCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            _clockInSync = false;
            ReceivedClockDateFromTSI = false;
            ReceivedClockTimeFromTSI = false;
        }

        /// <summary>
        /// Calls Dispose(false) on finalization, which only sets the disposed flag.
        /// </summary>
        ~TSISystem()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only marks the instance disposed; sockets, the scheduler and the timer are stopped
        /// through Disconnect and WaitForDisconnect, not here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Object Initialization

        /// <summary>
        /// Explicit ICloneable entry point; it forwards to the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the sockets, scheduler, thread, timer,
        /// lists and event subscribers with the original.
        /// </summary>
        public virtual TSISystem Clone()
        {
            return (TSISystem)this.MemberwiseClone();
        }

        /// <summary>
        /// Copies references, not contents: the target ends up sharing the sockets, scheduler,
        /// scheduler thread, discovery object and backup lists. Fields not listed here keep the
        /// target's own values, such as the clock state and timer, the counters, the UDP message
        /// and error, the backup protocol and the TCP query. The cast throws InvalidCastException
        /// if e is not a TSISystem.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);

            ((TSISystem)e).isDisposed = this.isDisposed;
            ((TSISystem)e)._active = _active;
            ((TSISystem)e)._backup = _backup;
            ((TSISystem)e)._interfaceNumber = _interfaceNumber;
            ((TSISystem)e)._ipaddress = _ipaddress;
            ((TSISystem)e)._networkName = _networkName;
            ((TSISystem)e).TSISocket = TSISocket;
            ((TSISystem)e).TSCSocket = TSCSocket;
            ((TSISystem)e).scheduler = scheduler;
            ((TSISystem)e).t_SchedulerRun = t_SchedulerRun;

            ((TSISystem)e).tsiFirmware = tsiFirmware;
            ((TSISystem)e)._tsiDiscovery = _tsiDiscovery;
            ((TSISystem)e)._taskUDPDiscoveryLock = _taskUDPDiscoveryLock;

            ((TSISystem)e)._backupValidateStatus = _backupValidateStatus;
            ((TSISystem)e)._backupConfigStatus = _backupConfigStatus;
            ((TSISystem)e)._validatedBackupFile = _validatedBackupFile;
            ((TSISystem)e)._curTSIFreeSpace = _curTSIFreeSpace;
            ((TSISystem)e)._curTSITotalSpace = _curTSITotalSpace;
            ((TSISystem)e)._backupProcess = _backupProcess;

            ((TSISystem)e)._pkType = _pkType;

            ((TSISystem)e).OnConnectFailed = OnConnectFailed;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Reading or writing the key reads or writes Name directly, whatever _pkType says.
        /// </summary>
        public override string PrimaryKey
        {
            get { return Name; }
            set { Name = value; }
        }

        /// <summary>
        /// Read-only; it reports the fixed NAME key type.
        /// </summary>
        public PrimaryKeyType PrimaryKeyType
        {
            get { return _pkType; }
        }
		public bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

        /// <summary>
        /// Every write, even of the same value, refreshes the toolbar and then starts or stops the
        /// backup query through RunBackupQuery.
        /// </summary>
        public bool Backup
        {
            get { return _backup; }
            set 
            { 
                _backup = value;
                frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();

                // When user changes the 'Backup' in the TSI table, query the TSI.
                RunBackupQuery();
            }
        }


		public string IPAddress
		{
			get { return _ipaddress; }
			set { _ipaddress = value; }
		}

		public string InterfaceNumber
		{
			get { return _interfaceNumber; }
			set { _interfaceNumber = value; }
		}

        /// <summary>
        /// Convert.ToInt32 returns 0 for a null number and throws FormatException for text that is
        /// not numeric; the setter stores the decimal text.
        /// </summary>
        public int InterfaceNumberIndex
        {
            get
            {
                return System.Convert.ToInt32(_interfaceNumber);
            }

            set
            {
                _interfaceNumber = value.ToString();
            }
        }

        public int HbDataCount
        {
            get
            {
                return _hbDataCount;
            }
            set
            {
                _hbDataCount = value;
            }
        }

        public int RxDataCount
        {
            get
            {
                return _rxDataCount;
            }
            set
            {
                _rxDataCount = value;
            }
        }

        /// <summary>
        /// Returns null unless name, interface number and IP address are all non-empty; with name
        /// "Main" and number "3" it gives "Main (#3 - ", then the address, then ")".
        /// </summary>
        public string DropDownDisplay
        {
            get
            {
                if (!String.IsNullOrEmpty(this.Name) && !String.IsNullOrEmpty(this.InterfaceNumber) && !String.IsNullOrEmpty(this.IPAddress))
                {
                    return this.Name + " (#" + this.InterfaceNumber + " - " + this.IPAddress + ")";
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The d2 format pads the number to two digits, so "3" becomes "03: " followed by the
        /// address; a number that is not numeric throws from Convert.ToInt32.
        /// </summary>
        public string InterfaceNumberAndIPAddress
        {
            get
            {
                if (!String.IsNullOrEmpty(this.InterfaceNumber) && !String.IsNullOrEmpty(this.IPAddress))
                {
                    return string.Format("{0:d2}: {1}", Convert.ToInt32(_interfaceNumber), IPAddress);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Uses the interface number as an index into TSCTables.InterfaceIDList and returns that
        /// entry as text; an empty number gives "0".
        /// </summary>
        public string InterfaceID
        {
            get
            {
                try
                {
                    if (!String.IsNullOrEmpty(_interfaceNumber))
                    {
                        int tsi_index = Convert.ToInt32(_interfaceNumber);
                        // An index past the end throws here and is logged below; a negative or
                        // unparsable number throws from the indexer or from Convert, and ends up
                        // the same way.
                        if (tsi_index >= TSCTables.InterfaceIDList.Length)
                        {
                            throw new Exception("Interface # of TSI " + this.Name + " exceeds the TSI ID List");
                        }
                        else
                        {
                            return TSCTables.InterfaceIDList[tsi_index].ToString();
                        }
                    }
                    else
                    {
                        return "0";
                    }
                }
                catch (Exception e)
                {
                    // Every failure is logged and reported as "0", the same value an empty
                    // interface number gives.
                    Trace.WriteException(e);
                    return "0";
                }
            }
        }

        #region NetworkName

        public string NetworkName
        {
            get { return _networkName; }
            set { _networkName = value; }
        }

        #endregion

        #region Backup
        public List<FileControlActionValidateStatus> BackupValidationStatus
        {
            get { return _backupValidateStatus; }
            set { _backupValidateStatus = value; }
        }

        public List<ConfigStatus> BackupConfigStatus
        {
            get { return _backupConfigStatus; }
            set { _backupConfigStatus = value; }
        }

        public List<string> ValidatedBackupName
        {
            get { return _validatedBackupFile; }
            set { _validatedBackupFile = value; }
        }

        public int CurrentFreeSpace
        {
            get { return _curTSIFreeSpace; }
            set { _curTSIFreeSpace = value; }
        }

        public int CurrentTotalSpace
        {
            get { return _curTSITotalSpace; }
            set { _curTSITotalSpace = value; }
        }

        public TSIBackup BackupProcess
        {
            get { return _backupProcess; }
            set { _backupProcess = value; }
        }

        public string CommMsg
        {
            get { return _udpComMsg; }
            set { _udpComMsg = value; }
        }

        public bool CommError
        {
            get { return _udpComErrorFlag; }
            set { _udpComErrorFlag = value; }
        }

        public string BackupProtocolUsed
        {
            get { return _backupProtocol; }
            set { _backupProtocol = value; }
        }
        #endregion Backup

        public bool ConnectEvent
        {
            get { return _connectEventFlag; }
            set { _connectEventFlag = value; }
        }

        /// <summary>
        /// Each Firmware property builds Tsi4000FirmwareProperties from the current IPAddress on
        /// first use; Connect sets the field back to null, so the first read after a reconnect
        /// builds it again.
        /// </summary>
        public bool FirmwareSupportsRouterCfgExport
        {
            get
            {
                if (tsiFirmware == null)
                {
                    tsiFirmware = new Tsi4000FirmwareProperties(IPAddress,frmTallySystem.mainFormControl);
                }
                return tsiFirmware.RouterAsConfigSourceSupported;                
            }
        }

        /// <summary>
        /// Same lazy creation as the property above; the object is built once and shared by all
        /// three firmware properties.
        /// </summary>
        public bool FirmwareSupports3rdPartyGpis
        {
            get
            {
                if (tsiFirmware == null)
                {
                    tsiFirmware = new Tsi4000FirmwareProperties(IPAddress, frmTallySystem.mainFormControl);
                }
                return tsiFirmware.Gpi3rdPartySupported;
            }
        }

        public int FirmwareMaxStatusDeviceNameLength
        {
            get
            {
                if (tsiFirmware == null)
                {
                    tsiFirmware = new Tsi4000FirmwareProperties(IPAddress, frmTallySystem.mainFormControl);
                }
                return tsiFirmware.MaxStatusDeviceNameLength;
            }
        }

        #endregion Properties

        #region Setting new MessageScheduler

        //This function was changed for non-tslog application in 200905.
        //When connect by non-tslog application, MessageScheduler will be set before TSISocket.Connect to resolve when the recieve packet from TSI by event.
        public void Connect(frmTallySystem ts = null, Action ExtPortConnectCallback = null, bool tryPorts = false)
        {
            Utils.WriteDebugOutput24(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()), true);
            // Ensure that any existing connections are gone first
            Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
            Trace.TraceEvent("In TSISystem Connect():  TSISocket null? " + (TSISocket == null).ToString());
            Trace.TraceEvent("In TSISystem Connect():  TSCSocket null? " + (TSCSocket == null).ToString());
            // Existing links are torn down only when both sockets exist and at least one reports
            // connected; Disconnect queues the unregister sequence on the old scheduler, which is
            // stopped and joined below.
            if (TSISocket != null && TSCSocket != null)
            {
                Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
                if (TSISocket.IsConnected() || TSCSocket.IsConnected())
                {
                    Trace.TraceEvent(String.Format("connected status TSI:{0}  TSC:{1}", TSISocket.IsConnected().ToString(), TSCSocket.IsConnected().ToString())); 
                        Utils.WriteDebugOutput24(string.Format("{0} {1} pre-disconnect: tsi={2},{3} tsc={4},{5} ", Utils.__FUNCTION__(), Utils.__LINE__(), TSISocket.IsConnected(), TSISocket.TCPClient.Connected, TSCSocket.IsConnected(), TSCSocket.TCPClient.Connected), true);
                        Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
                    Disconnect(Utils.__FUNCTION__(), Utils.__LINE__());
                }            
            }
            // Fresh Network objects for every call, so handlers from a previous connection stay on
            // the old sockets; removing before adding keeps each handler attached to the new
            // socket exactly once.
            TSISocket = new Network(Network.TsiNetworkType.TSINET);
            TSCSocket = new Network(Network.TsiNetworkType.TSCNET);
            // Forces the Firmware properties to query the unit again at its current address.
            tsiFirmware = null;

            // Setup event handlers for connection status changes
            TSISocket.OnConnect -= new NetworkConnectEventHandler(TSISocket_OnConnect);
            TSISocket.OnConnectFailed -= new ConnectEventHandler(TSISocket_OnConnectFailed);
            TSISocket.OnDisconnect -= new NetworkConnectEventHandler(TSISocket_OnDisconnect);
            TSISocket.OnSignedIn -= new NetworkConnectEventHandler(TSISocket_OnSignedIn);
            TSISocket.OnReceive -= new ReceiveDataEventHandler(TSISocket_OnReceive);
            TSISocket.OnConnect += new NetworkConnectEventHandler(TSISocket_OnConnect);
            TSISocket.OnConnectFailed += new ConnectEventHandler(TSISocket_OnConnectFailed);
            TSISocket.OnDisconnect += new NetworkConnectEventHandler(TSISocket_OnDisconnect);
            TSISocket.OnSignedIn += new NetworkConnectEventHandler(TSISocket_OnSignedIn);
            TSISocket.OnReceive += new ReceiveDataEventHandler(TSISocket_OnReceive);

            TSISocket.Name = "TSINet Socket";

            // Setup event handlers for connection status changes
            TSCSocket.OnConnect -= new NetworkConnectEventHandler(TSCSocket_OnConnect);
            TSCSocket.OnConnectFailed -= new ConnectEventHandler(TSCSocket_OnConnectFailed);
            TSCSocket.OnDisconnect -= new NetworkConnectEventHandler(TSCSocket_OnDisconnect);
            TSCSocket.OnReceive -= new ReceiveDataEventHandler(TSCSocket_OnReceive);
            TSCSocket.OnConnect += new NetworkConnectEventHandler(TSCSocket_OnConnect);
            TSCSocket.OnConnectFailed += new ConnectEventHandler(TSCSocket_OnConnectFailed);
            TSCSocket.OnDisconnect += new NetworkConnectEventHandler(TSCSocket_OnDisconnect);
            TSCSocket.OnReceive += new ReceiveDataEventHandler(TSCSocket_OnReceive);

            TSCSocket.Name = "TSCNet Socket";

            // The Disconnect handler is detached first, so stopping the old scheduler cannot run
            // scheduler_Disconnect, which would clear the UI and remove this entry from the
            // connection list.
            if (scheduler != null)
            {
                Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
                scheduler.Disconnect -= new MessageScheduler.DisconnectHandler(scheduler_Disconnect);

                if (t_SchedulerRun != null && t_SchedulerRun.IsAlive)
                {
                    Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
                    scheduler.Stop();
                    // Blocks the caller until the old scheduler thread has exited, so two
                    // scheduler threads never run for this object.
                    t_SchedulerRun.Join();
                }
                scheduler = null;
            }
            Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
            // Create new scheduler
            scheduler = new MessageScheduler(this);
            scheduler.Disconnect += new MessageScheduler.DisconnectHandler(scheduler_Disconnect);


            // The new scheduler runs MessageScheduler.MessageSchedulerRun on its own thread,
            // started with the init object built from ts, which may be null.
            t_SchedulerRun = new Thread(MessageScheduler.MessageSchedulerRun);
            t_SchedulerRun.Start(scheduler.GetInitObject(ts));

            // Setup callbacks for scheduler when Keep Alives are sent
            TSISocket.SetKeepAliveCommand(new Network.KeepAliveMessageDelegate(scheduler.SchedulePing));
            // Both keep-alive callbacks point at the new scheduler, so they must be set after it
            // is created; the TSINet one queues pings and this one re-registers the console.
            TSCSocket.SetKeepAliveCommand(new Network.KeepAliveMessageDelegate(scheduler.ScheduleRegisterConsole));

            // With an invalid address neither socket connects, but the scheduler thread keeps
            // running and the backup query below still starts.
            IPAddress testSocketTest = new IPAddress(IPAddress);
            if (testSocketTest.IsValidAddress())
            {
                Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
                // Without tryPorts both sockets use the ports from Config; with it, the port for
                // each socket comes from probing the address first. Only TSINet gets the
                // external-port callback in both cases.
                if (!tryPorts)
                {
                    // Start up both network connections
                    TSISocket.Connect(IPAddress, Config.TSIConnectionPort(), ExtPortConnectCallback);
                    TSCSocket.Connect(IPAddress, Config.TSCConnectionPort());
                }
                else
                {
                    TSISocket.Connect(IPAddress, Network.TSIPortTest(IPAddress), ExtPortConnectCallback);
                    TSCSocket.Connect(IPAddress, Network.TSCPortTest(IPAddress));
                }
            }
            // Runs on every Connect call, so the backup status is queried again with each
            // reconnect.
            RunBackupQuery();
            Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
        }

        /// <summary>
        /// Stops the scheduler that raised the event, then does the same UI reset and connection
        /// removal as the end of WaitForDisconnect, without stopping the sockets.
        /// </summary>
        void scheduler_Disconnect(object sender, DisconnectEventArgs e)
        {
            if (sender != null)
            {
                ((MessageScheduler)sender).Stop();
            }

            //clear output status in UI
            Trace.TraceEvent("Clearing output status in UI");
            // Clears GPI input, GPI output and UMD live status in the UI so no stale live state
            // stays on screen.
            frmTallySystem.mainFormControl.ResetGPIInputStatusInTreeList();
            frmTallySystem.mainFormControl.ResetGPIOutputStatusInTreeList();
            frmTallySystem.mainFormControl.ResetGPIOutputStatus();
            frmTallySystem.mainFormControl.ResetUMDLiveDisplayStatus();
            frmTallySystem.mainFormControl.ResetGPILiveDisplayColumn();

            Utils.WriteDebugOutput06(string.Format("{0} {1} (RemoveConnection) {2} ", Utils.__FUNCTION__(), Utils.__LINE__(), IPAddress));
            // Removing this entry lets a later Connect add it to the connection list again.
            frmTallySystem.mainFormControl.currentTSIConnections.RemoveConnection(this);
            frmTallySystem.mainFormControl.UpdateConnectionMenu();
        }
        #endregion

        #region Backup
        /// <summary>
        /// BackupQueryInfoUpdate fails only for a null reply. A failed TCP reply resets the lists
        /// and then either falls back to UDP or is recorded as "Fail TCP/IP"; with autoBackupQuery
        /// set, it always falls back.
        /// </summary>
        public void TCPBackupQuery_Handler(object sender, DiscoveredTSIEventArgs e)
        {
            if (!BackupQueryInfoUpdate(e))
            {
                BackupQueryStatusInit();
                if (Config.UDPBackupQuery || Config.autoBackupQuery)
                {
                    RunUdpBackupQuery();
                }
                else
                {
                    // Only reached when both the UDP and the auto options are off.
                    BackupProtocolUsed = "Fail TCP/IP";
                }
            }
            else
            {
                BackupProtocolUsed = "TCP/IP";
            }
            frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();
        }
        /// <summary>
        /// UDP replies arrive here; a failure is recorded as "Fail UDP" with reset lists and has no
        /// further fallback.
        /// </summary>
        public void _tsiDiscovery_DiscoveredTSI(object sender, DiscoveredTSIEventArgs e)
        {
            if (!BackupQueryInfoUpdate(e))
            {
                BackupQueryStatusInit();
                BackupProtocolUsed = "Fail UDP";
            }
            else
            {
                BackupProtocolUsed = "UDP";
            }
            frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();
        }

        ///<summary>
        /// Stop UDP query process
        ///</summary>
        public void StopTSIDiscoveryProcess()
        {
            // Exceptions are logged and swallowed, so callers such as RunBackupQuery always
            // continue.
            try
            {
                if (_tsiDiscovery != null)
                {
                    // The handler is detached before stopping, so a reply that lands during the
                    // stop is not applied.
                    _tsiDiscovery.DiscoveredTSI -= new DiscoveredTSIHandler(_tsiDiscovery_DiscoveredTSI);
                    if (_tsiDiscovery.IsRunning())
                    {
                        System.Threading.Tasks.Task t = _tsiDiscovery.Stop();
                        if (t != null)
                        {
                            // Blocks the caller until the discovery stop task has finished.
                            t.Wait();
                        }
                    }
                }
                // Runs whether or not a discovery object exists, so the toolbar also refreshes
                // when backup is simply turned off.
                frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                Trace.LogError("Stopping TSI Discovery Fail :" + e.Message);
            }
        }

        /// <summary>
        /// Detaches the reply handler and drops the query object, so a late TCP reply is not
        /// applied; the toolbar refreshes only when a query existed.
        /// </summary>
        public void StopTcpBackupQueryProcess()
        {
            try
            {
                if (_tcpBackupQuery != null)
                {
                    _tcpBackupQuery.TCPReceived -= new DiscoveredTSIHandler(TCPBackupQuery_Handler);
                    _tcpBackupQuery = null;
                    frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();
                    Trace.TraceEvent("Stop any TCP Query");
                }
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                Trace.LogError("Stopping TCP Query Fail :" + e.Message);
            }
        }
        #endregion

        #region Stopping and Disconnecting

        /// <summary>
        /// The two arguments only label the debug log line. Requires a prior Connect, because
        /// t_SchedulerRun is used without a null check.
        /// </summary>
        public void Disconnect(string fnc, string line) 
        {
            Trace.TraceEvent("Call TSISystem Disconnect()");
            Utils.WriteDebugOutput24(string.Format("{0} {1} DISCONNECT ", fnc, line), true);
            // When the scheduler thread has already stopped, nothing is queued and only the TCP
            // backup query is stopped.
            if (t_SchedulerRun.IsAlive)
            {
                // The OnDisconnect handlers are detached first, so the socket closes this sequence
                // causes do not queue a second disconnect through ScheduleDisconnectTSINetwork or
                // ScheduleDisconnectTSCNetwork.
                TSISocket.OnDisconnect -= new NetworkConnectEventHandler(TSISocket_OnDisconnect);
                TSCSocket.OnDisconnect -= new NetworkConnectEventHandler(TSCSocket_OnDisconnect);
                // Queued messages are flushed first, so the unregister of ID and console and the
                // wait-to-disconnect step go out next, in that order.
                scheduler.FlushMessageScheduler();
                scheduler.ScheduleUnRegisterID();
                scheduler.ScheduleUnRegisterConsole();
                scheduler.ScheduleWaitToDisconnectNetwork();
            }
            // The TCP backup query is stopped on every call, even when the scheduler thread is not
            // alive.
            StopTcpBackupQueryProcess();

        }
        #endregion

        #region Disconnecting

        /// <summary>
        /// Blocks the caller for up to 5 seconds. After the wait, both sockets and the scheduler
        /// are stopped either way, the UI is cleared and this entry is removed from the connection
        /// list.
        /// </summary>
        public void WaitForDisconnect()
        {
            if (TSISocket != null)
            {
                // The polling runs on a thread-pool thread, so this thread can wait on the task's
                // handles with a timeout.
                TSIDisconnectTask task = new TSIDisconnectTask(TSISocket, TSCSocket);
                Trace.TraceEvent("WaitForDisconnect()::Waiting for TSI to disconnect or time-out in 5 seconds...");
                ThreadPool.QueueUserWorkItem(WaitEXTPandTSCNetDisconnect, task);
                // On timeout the underlying Socket is closed, or the TcpClient when it has no
                // Socket. For example, if the TSINet socket still reports connected after 5000 ms,
                // WaitAll returns false and both links are forced shut.
                if (!WaitHandle.WaitAll(task.waitHandles, 5000))
                {
                    Trace.LogError("WaitForDisconnect()::Timed-out while waiting for EXTP and/or TSCNet sockets to close.  Forcing close now.");
                    if (task.TSISocket.TCPClient.Client != null)
                    {
                        task.TSISocket.TCPClient.Client.Close();
                    }
                    else
                    {
                        task.TSISocket.TCPClient.Close();
                    }
                    if (TSCSocket != null)
                    {
                        if (task.TSCSocket.TCPClient.Client != null)
                        {
                            task.TSCSocket.TCPClient.Client.Close();
                        }
                        else
                        {
                            task.TSCSocket.TCPClient.Close();
                        }
                    }
                }
                else
                {
                    Trace.TraceEvent("WaitForDisconnect()::EXTP and TSCNet sockets disconnected.  No longer waiting.");
                }
            }
            // Stopping runs on both the clean and the timed-out path, so the socket and scheduler
            // threads end either way.
            if (TSISocket != null)
            {
                TSISocket.Stop();
            }
            if (TSCSocket != null)
            {
                TSCSocket.Stop();
            }
            if (scheduler != null)
            {
                scheduler.Stop();
            }
            
            //clear output status in UI
            Trace.TraceEvent("Clearing output status in UI");
            frmTallySystem.mainFormControl.ResetGPIInputStatusInTreeList();
            frmTallySystem.mainFormControl.ResetGPIOutputStatusInTreeList();
            frmTallySystem.mainFormControl.ResetGPIOutputStatus();
            frmTallySystem.mainFormControl.ResetUMDLiveDisplayStatus();
            frmTallySystem.mainFormControl.ResetGPILiveDisplayColumn();

            Utils.WriteDebugOutput06(string.Format("{0} {1} (RemoveConnection) {2} ", Utils.__FUNCTION__(), Utils.__LINE__(), IPAddress));
            frmTallySystem.mainFormControl.currentTSIConnections.RemoveConnection(this);
            frmTallySystem.mainFormControl.UpdateConnectionMenu();
        }

        #endregion

        #region Backup
        /// <summary>
        /// TCP is tried first: with autoBackupQuery set the TCP branch is always taken, and UDP
        /// then starts only from the TCP failure handler. UDP runs directly only when
        /// UDPBackupQuery is set and both TCPBackupQuery and auto are off.
        /// </summary>
        public void RunBackupQuery()
        {
            if (_backup)
            {
                Trace.TraceEvent("Backup mode is enabled");
                BackupQueryStatusInit();
                // The status was reset just above, so the toolbar shows NONE and UNKNOWN until a
                // reply arrives.
                if (Config.TCPBackupQuery || Config.autoBackupQuery)
                {
                    RunTcpBackupQuery();
                }
                else if (Config.UDPBackupQuery || Config.autoBackupQuery)
                {
                    RunUdpBackupQuery();
                }
            }
            else
            {
                // With backup off only the UDP discovery is stopped; the TCP query is dropped by
                // Disconnect or by the next RunTcpBackupQuery.
                Trace.TraceEvent("Backup mode is disabled");
                StopTSIDiscoveryProcess();
                _backupValidateStatus = new List<FileControlActionValidateStatus>() { FileControlActionValidateStatus.NONE };
            }
        }
        /// <summary>
        /// Drops any earlier query before building a new one for the current IPAddress, so only one
        /// TCP query reports to this object.
        /// </summary>
        private void RunTcpBackupQuery()
        {
            StopTcpBackupQueryProcess();
            Trace.TraceEvent("TCP/IP Backup Query Process Started");
            _tcpBackupQuery = new TSIDiscoveryTCP(IPAddress);
            _tcpBackupQuery.StartQuery(false);
            _tcpBackupQuery.TCPReceived += new DiscoveredTSIHandler(TCPBackupQuery_Handler);
        }
        /// <summary>
        /// The discovery object is created once and reused. It is stopped and its handler detached
        /// before the handler is attached again, so each reply is handled once.
        /// </summary>
        private void RunUdpBackupQuery()
        {
            if (_tsiDiscovery == null)
            {
                _tsiDiscovery = new TSIDiscovery();
            }

            StopTSIDiscoveryProcess();
            Trace.TraceEvent("UDP Backup Query Process Started");
            _backupValidateStatus = new List<FileControlActionValidateStatus>() { FileControlActionValidateStatus.NONE };
            IPAddress ip_addr = new IPAddress(IPAddress);
            // An address that fails the octet check starts no query and leaves the validation
            // status at NONE.
            if (ip_addr.IsValidOctetAddress())
            {
                _tsiDiscovery.DiscoveredTSI += new DiscoveredTSIHandler(_tsiDiscovery_DiscoveredTSI);                
                Trace.TraceEvent("UDP Backup Query Process Started");
                _tsiDiscovery.StartSingleQuery(ip_addr.GetOctetAddress(), true);
            }
        }

        /// <summary>
        /// The lists hold one element rather than none, so readers of the first element see NONE
        /// and UNKNOWN before any reply.
        /// </summary>
        private void BackupQueryStatusInit()
        {
            _backupValidateStatus = new List<FileControlActionValidateStatus>() { FileControlActionValidateStatus.NONE };
            _backupConfigStatus = new List<ConfigStatus>() { ConfigStatus.UNKNOWN };
            _validatedBackupFile = new List<string>();
        }

        /// <summary>
        /// Returns false only for a null reply. Disk space and UDP status are always copied; the
        /// backup lists are taken from the reply only for a VALIDATE action on a console backup
        /// class, and reset otherwise.
        /// </summary>
        private bool BackupQueryInfoUpdate(DiscoveredTSIEventArgs e)
        {
            if (e == null)
            {
                return false;
            }
            _curTSIFreeSpace = e.TSIDiscoveryInfo.RemainingDiskSpace;
            _curTSITotalSpace = e.TSIDiscoveryInfo.TotalDiskSpace;
            _udpComMsg = e.TSIDiscoveryInfo.UDPComStatus;
            _udpComErrorFlag = e.TSIDiscoveryInfo.isUDPComError;
            // For example, a CONSOLE_MULTI_FILE_BACKUP reply with action VALIDATE replaces all
            // three lists, while the same class with any other action resets them to NONE, UNKNOWN
            // and empty.
            if ((e.TSIDiscoveryInfo.FileControlClass == FileControlClass.CONSOLE_BACKUP || e.TSIDiscoveryInfo.FileControlClass == FileControlClass.CONSOLE_MULTI_FILE_BACKUP) &&
                e.TSIDiscoveryInfo.FileControlAction == FileControlAction.VALIDATE)
            {
                _backupValidateStatus = e.TSIDiscoveryInfo.FileControlValidatedStatus;
                _backupConfigStatus = e.TSIDiscoveryInfo.ConfigStatus;
                _validatedBackupFile = e.TSIDiscoveryInfo.BackupFileNames;
            }
            else
            {
                BackupQueryStatusInit();
            }

            // A reply that only resets the lists still counts as success, so the caller records
            // the protocol as working.
            return true;
        }

        #endregion Backup
        #region Static Callback Methods

        // Called when the separate thread is waiting for the EXTP and/or TSCNet sockets to disconnect so we can close the others
        static void WaitTSCNetDisconnect(Object state)
        {
            TSIDisconnectTask task = (TSIDisconnectTask)state;
            while (task.TSCSocket.IsConnected()) ;
            (task.waitHandles[0] as AutoResetEvent).Set();
        }

        // Called when the separate thread is waiting for the EXTP and/or TSCNet sockets to disconnect so we can close the others
        static void WaitTSINetDisconnect(Object state)
        {
            TSIDisconnectTask task = (TSIDisconnectTask)state;
            while (task.TSISocket.IsConnected()) ;
            (task.waitHandles[0] as AutoResetEvent).Set();
        }

        /// <summary>
        /// Loops without sleeping until neither socket reports connected, treating a null socket as
        /// closed, then signals the first wait handle.
        /// </summary>
        static void WaitEXTPandTSCNetDisconnect(Object state)
        {
            TSIDisconnectTask task = (TSIDisconnectTask)state;
            while ((task.TSISocket != null) && task.TSISocket.IsConnected() ||
                    ((task.TSCSocket != null) && task.TSCSocket.IsConnected())) ;
            (task.waitHandles[0] as AutoResetEvent).Set();
        }
        #endregion
        #region Scheduler Event Handling

        /// <summary>
        /// Handles TSINet replies by exact prefix and exact length. Marker packets are ignored,
        /// pings are counted, YR sets the date and date mode, and TR sets the time-code flags and
        /// time. Anything else is ignored.
        /// </summary>
        void TSISocket_OnReceive(object sender, ReceiveEventArgs e)
        {
            // Trace the received data
            Trace.TraceEvent("TSI (" + this.Name + "): Received TSI data of length " + e.ReceivedData.Length.ToString() + ":");
            Trace.WriteBytes(e.ReceivedData);

            // The lengths count bytes decoded this way: "ZCFG:START" is ten characters, so a match
            // has two more; "ZCFG:END" and "ZPING" each have one more.
            string receivedText = System.Text.Encoding.Default.GetString(e.ReceivedData);

            // Configuration start and end markers are not handled here
            if ((receivedText.StartsWith("ZCFG:START") && receivedText.Length == 12) ||
                (receivedText.StartsWith("ZCFG:END") && receivedText.Length == 9))
            {
                return;
            }

            // Check for keepalive packets here
            if (receivedText.StartsWith("ZPING") && receivedText.Length == 6)
            {
                // Heartbeat packets only bump the counter; they do not touch the clock watchdog.
                _hbDataCount++;
                return;
            }

            // Check for a string starting with YR, this is the response when TSINet is asking for the time/date
            if (receivedText.StartsWith("YR") && receivedText.Length == 13)
            {
                // Parse date mode data
                int dateMode = int.Parse(receivedText.Substring(2, 1), System.Globalization.NumberStyles.HexNumber);
                // YR layout: one hex digit of date mode, then yyyy, MM and dd, which is 11
                // characters; the two remaining characters are not read. A bad field throws out of
                // this handler, because nothing here catches it.
                _timeCodeDateMode = dateMode;

                int year = int.Parse(receivedText.Substring(3, 4));
                int month = int.Parse(receivedText.Substring(7, 2));
                int day = int.Parse(receivedText.Substring(9, 2));
                // Only the date is stored; TR replies combine it with their time.
                _clockDate = new DateTime(year, month, day);


                // Reset timer event if necessary
                _clockSyncCheck.Interval = 5000; // 5 seconds
                // Rewriting the interval and enabling the timer keeps the 5-second deadline moving
                // with each reply.
                if (!_clockSyncCheck.Enabled)
                {
                    _clockSyncCheck.Enabled = true;
                }

                // A date reply alone marks the clock in sync; ReceivedClockTimeFromTSI waits for a
                // TR reply.
                _clockInSync = true;
                ReceivedClockDateFromTSI = true;

                return;
            }

            // Check for a time code response format:  TR S R TC
            //  TR - Time code response
            //  S - Status bits
            //      bit0 - Sync TSI to internal timing (1)
            //      bit1 - Hold Outputs on Port Fault (1)
            //      bit2 - Select Compensate Decode Delay (1)
            //  R - Time code reference good (1)
            //  TC - Time code
            //      hhmmssfr followed by a 2-digit value (10 characters)
            if (receivedText.StartsWith("TR") && receivedText.Length == 15)
            {
                // Parse the data...
                string statusData = receivedText.Substring(2, 1);
                // TR layout: one hex status digit, one hex reference digit, hh, mm, ss, fr and a
                // two-digit value, which is 14 characters; the last character is not read.
                string tcRefGoodData = receivedText.Substring(3, 1);

                // For example, status "5" has bits 1 and 4 set, so sync-to-internal and
                // compensate-decode-delay are on and hold-on-fault is off.
                int sdVal = int.Parse(statusData, System.Globalization.NumberStyles.HexNumber);
                _timeCodeSyncToInternalClock = ((sdVal & 1) == 1);
                _timeCodeHoldOnFault = ((sdVal & 2) == 2);
                _timeCodeCompensateDecodeDelay = ((sdVal & 4) == 4);

                int refOkVal = int.Parse(tcRefGoodData, System.Globalization.NumberStyles.HexNumber);
                // Only the value 1 counts as good; any other hex digit is false.
                _timeCodeReferenceGood = (refOkVal == 1 ? true : false);

                int hh = int.Parse(receivedText.Substring(4, 2));
                int mm = int.Parse(receivedText.Substring(6, 2));
                int ss = int.Parse(receivedText.Substring(8, 2));
                int fr = int.Parse(receivedText.Substring(10, 2));
                // The two-digit field plus one is passed as TCTime's last argument; "29" becomes
                // 30.
                int dt = int.Parse(receivedText.Substring(12, 2)) + 1;
                // The date comes from the last YR reply, or the construction date if none has
                // arrived yet.
                _clockTime = new TCTime(_clockDate.Year, _clockDate.Month, _clockDate.Day, hh, mm, ss, fr, dt);

                // Reset timer event if necessary
                _clockSyncCheck.Interval = 5000; // 5 seconds
                if (!_clockSyncCheck.Enabled)
                {
                    _clockSyncCheck.Enabled = true;
                }
                // Set clock in sync since TSINet is sending us timecode...
                _clockInSync = true;

                // Each TR reply sets the time flag again after the watchdog has cleared it.
                ReceivedClockTimeFromTSI = true;
            }
        }

        /// <summary>
        /// Empty: signing in needs no action here.
        /// </summary>
        void TSISocket_OnSignedIn(object sender, NetworkEventArgs e)
        {

        }

        /// <summary>
        /// A TSCNet failure tears down the whole session, including TSINet, then raises
        /// OnConnectFailed. The log line is written only when a scheduler exists.
        /// </summary>
        void TSCSocket_OnConnectFailed(object sender, EventArgs e)
	    {
            if (scheduler != null)
            {
                Trace.LogError("TSI (" + this.Name + "): Unable to connect over TSCNet.  Shutting down TSINet connections.");
                scheduler.Stop();
            }
            if (TSCSocket != null)
            {
                TSCSocket.Stop();
            }
            if (TSISocket != null)
            {
                TSISocket.Stop();
            }
            if (OnConnectFailed != null)
            {
                OnConnectFailed(this, new EventArgs());
            }
	    }

        /// <summary>
        /// Mirror of the TSCNet failure handler, so a failure on either socket leaves both stopped
        /// before subscribers are told.
        /// </summary>
        void TSISocket_OnConnectFailed(object sender, EventArgs e)
        {
            if (scheduler != null)
            {
                Trace.LogError("TSI (" + this.Name + "): Unable to connect over TSINet.  Shutting down TSCNet connections.");
                scheduler.Stop();
            }
            if (TSCSocket != null)
            {
                TSCSocket.Stop();
            }
            if (TSISocket != null)
            {
                TSISocket.Stop();
            }
	        if (OnConnectFailed != null)
            {
                OnConnectFailed(this, new EventArgs());
            }
        }

	    /// <summary>
	    /// Reached only for drops that Disconnect did not start, because Disconnect detaches this
	    /// handler first; the scheduler then takes down TSCNet too.
	    /// </summary>
	    void TSISocket_OnDisconnect(object sender, NetworkEventArgs e)
        {
            frmTallySystem.mainFormControl.UpdateConnectionMenu();
            Trace.LogError("TSI (" + this.Name + "): TSINet connection disconnected.  Also disconnecting TSCNet.");
            // Assumes a scheduler exists, which holds for any socket built by Connect.
            scheduler.ScheduleDisconnectTSINetwork();
        }
		
	    /// <summary>
	    /// A new TSINet link restarts both counters and queues register ID only while the scheduler
	    /// thread runs.
	    /// </summary>
	    void TSISocket_OnConnect(object sender, NetworkEventArgs e)
        {
            Trace.TraceEvent("event: tsisocket_onconnect");
            frmTallySystem.mainFormControl.UpdateConnectionMenu();
            // Resets the counters so heartbeat and receive counts cover only this connection.
            _hbDataCount = 0;
            _rxDataCount = 0;
            Trace.TraceEvent("TSI (" + this.Name + "): Connection established on TSINet");
            if(t_SchedulerRun.IsAlive)
            {
                Trace.TraceEvent("TSI (" + this.Name + "): Scheduling register ID");
                scheduler.ScheduleRegisterID();
            }
            ConnectEvent = true;
        }

        /// <summary>
        /// Parses each console packet and applies it to live status. SR messages update a UMD
        /// device, a GPI output or a control-panel LED; GR messages update a GPI input. Parsing
        /// runs before the try block, so a parse exception leaves this handler.
        /// </summary>
        void TSCSocket_OnReceive(object sender, ReceiveEventArgs e)
        {
	        // Trace the received data
	        Trace.TraceEvent("TSI (" + this.Name + "): Received console data of length " + e.ReceivedData.Length.ToString() + ":");
	        Trace.WriteBytes(e.ReceivedData);
            // Counted before parsing, so packets that fail still count.
            _rxDataCount++;

            // Parse data
            ConsoleMessage.ConsoleMessageStruct msg = ConsoleMessage.ParseMessage(e.ReceivedData);
            // Any failure below, such as a non-numeric name or a short address, is logged and that
            // message is dropped.
            try
            {
                // SR resolution order: a UMD device by display name first, then GPI outputs, then
                // control-panel LEDs. A GPI output or LED match returns at once; otherwise the UMD
                // device is found again using serial and section.
                if (msg.messageType == ConsoleMessage.ConsoleMessageType.SR)
                {
                    // Handle System Status message here...
                    ConsoleMessage.UMDDeviceMsgStruct sr_msgData = (ConsoleMessage.UMDDeviceMsgStruct)msg.messageData;
                    if (sr_msgData._validDevice)
                    {
                        // A section that is not numeric falls back to section 1.
                        int sectionNum = Utils.IsNumeric(sr_msgData._section) ? Convert.ToInt32(sr_msgData._section) : 1;
                        string sID = sr_msgData._serialNumber;
                        string entityName = null;

                        string groupName = null;
                        string portName = null;
                        StatusDeviceTypes deviceType = StatusDeviceTypes.UT_NONE;
                        UMDDevice umdDevice = null;
                        StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = null;
                        // A name with two parts joined by "::" is split at the first separator;
                        // for "G::12" groupName is "G" and portName is "12".
                        if (sr_msgData._displayName.Contains("::"))
                        {
                            int delim = sr_msgData._displayName.IndexOf("::");
                            groupName = sr_msgData._displayName.Substring(0, delim);
                            portName = sr_msgData._displayName.Substring(delim + 2);
                            umdDevice = Tables.GetUMDDevice(portName);
                            if (umdDevice != null && umdDevice.Port != null)
                            {
                                statusDeviceInfo = umdDevice.Port.GetStatusDeviceInfo();
                                deviceType = (StatusDeviceTypes)umdDevice.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
                                // For these device types the port part replaces the display name
                                // and also becomes the section, so "G::12" gives section 12; a
                                // non-numeric port part throws and is caught below.
                                if (deviceType == StatusDeviceTypes.UT_SVXV || deviceType == StatusDeviceTypes.UT_SVXVN)
                                {
                                    sr_msgData._displayName = portName;
                                    sectionNum = Convert.ToInt32(sr_msgData._displayName);
                                }
                                else if (statusDeviceInfo.IsScreenDevice || statusDeviceInfo.UseGroupName || statusDeviceInfo.UsePortPrefixInName)
                                {
                                    sr_msgData._displayName = portName;
                                }
                            }
                        }
                        // Uses the display name, possibly shortened above, and replaces any device
                        // found from the port part.
                        umdDevice = Tables.GetUMDDevice(sr_msgData._displayName);
                        if (umdDevice != null && umdDevice.Port != null)
                        {
                            statusDeviceInfo = umdDevice.Port.GetStatusDeviceInfo();
                            if (statusDeviceInfo != null)
                            {
                                deviceType = (StatusDeviceTypes)statusDeviceInfo.LegacyDeviceIndex;
                            }

                            sID = sr_msgData._serialNumber;
                            // A DVXV4 serial ending in A to D picks the section from its last
                            // letter.
                            if (deviceType == StatusDeviceTypes.UT_DVXV4 && sr_msgData._serialNumber.Length > 0 &&
                               (sr_msgData._serialNumber.EndsWith("A", StringComparison.OrdinalIgnoreCase) ||
                                sr_msgData._serialNumber.EndsWith("B", StringComparison.OrdinalIgnoreCase) ||
                                sr_msgData._serialNumber.EndsWith("C", StringComparison.OrdinalIgnoreCase) ||
                                sr_msgData._serialNumber.EndsWith("D", StringComparison.OrdinalIgnoreCase)))
                            {
                                // Upper-cased letter minus 65 plus one: 'C' is 67, so 67 - 65 + 1
                                // = 3, and A to D map to sections 1 to 4.
                                sectionNum = sr_msgData._serialNumber[sr_msgData._serialNumber.Length - 1].ToString().ToUpper()[0] - 65 + 1;
                            }
                        }
                        else
                        {                            
                            // No UMD device by that name: every GPI output unit is tried in list
                            // order, and the first output found ends the handler.
                            foreach (GPIOutputUnit gpiUnit in Tables.gpiOutList)
                            {
                                GPIOutput output = null;

                                string[] unit_curr_1 = Utils.SplitString(sr_msgData._displayName, "::");
                                // A name with one part is prefixed with the unit name, a name with
                                // two parts is looked up as given, and a name with three parts is
                                // used only when its first two parts match this unit's interface
                                // port name and unit name.
                                if (unit_curr_1.Length == 1) 
                                {
                                    output = Tables.GetGPIOutput(gpiUnit.Name + "::" + sr_msgData._displayName);                                    
                                }
                                else if(unit_curr_1.Length == 2 )
                                {
                                     output = Tables.GetGPIOutput(sr_msgData._displayName);  
                                }
                                else if ((unit_curr_1.Length == 3) && (unit_curr_1[0] ==  gpiUnit.InterfaceUnit.PortName) && (unit_curr_1[1] == gpiUnit.Name))                                 
                                {                                              
                                    output = Tables.GetGPIOutput(unit_curr_1[0],unit_curr_1[1],unit_curr_1[2]);                                 
                                }
        
                                if (output != null)
                                {
                                    // An empty control text leaves the output unchanged but still
                                    // ends the handler. A number above zero turns it on and zero
                                    // or below turns it off; for text, "1" or "CAM" is on, while
                                    // "0" or all spaces is off.
                                    if (!string.IsNullOrEmpty(sr_msgData._controlText))
                                    {
                                        if (Utils.IsNumeric(sr_msgData._controlText))
                                        {
                                            if (Convert.ToInt32(sr_msgData._controlText) > 0)
                                            {
                                                output.LiveDisplay = new LiveStatus(true, output.DisplayColor);
                                            }
                                            else
                                            {
                                                output.LiveDisplay = new LiveStatus(false);
                                            }
                                        }
                                        else
                                        {
                                            //for UD-22, we need to check and display the text except space character.
                                            if (string.IsNullOrWhiteSpace(sr_msgData._controlText))
                                            {
                                                output.LiveDisplay = new LiveStatus(false);
                                            }
                                            else
                                            {
                                                output.LiveDisplay = new LiveStatus(true, output.DisplayColor);
                                            }
                                        }
                                        frmTallySystem.GetGridView(GridType.GPI_OUTPUT).Invalidate();
                                        //Program send change information to ConsoleSetupForm of tree view
                                        frmTallySystem.mainFormControl.SetGPIOutputStatusInTreeView(sr_msgData._tsiID, gpiUnit.Name, sr_msgData._portIdx, output.Name, output.DisplayColor, output.LiveDisplay.IsOn);
                                    }
                                    // Returning here means the UMD grid, monitor walls and GR
                                    // branch are not touched for this message.
                                    return;
                                }                                
                            }
                            // LEDs are looked up by control panel name, then "::", then the
                            // display name, with the same on and off rule as the GPI outputs.
                            foreach (CPanel controlPanel in Tables.controlPanelList)
                            {
                                CPanelLED output = Tables.GetLEDOutput(controlPanel.Name + "::" + sr_msgData._displayName );
                                if (output != null)
                                {
                                    if (!string.IsNullOrEmpty(sr_msgData._controlText))
                                    {
                                        if (Utils.IsNumeric(sr_msgData._controlText))
                                        {
                                            if (Convert.ToInt32(sr_msgData._controlText) > 0)
                                            {
                                                output.LiveDisplay = new LiveStatus(true, output.DisplayColor);
                                            }
                                            else
                                            {
                                                output.LiveDisplay = new LiveStatus(false);
                                            }
                                        }
                                        else
                                        {
                                            //for UD-22, we need to check and display the text except space character.
                                            if (string.IsNullOrWhiteSpace(sr_msgData._controlText))
                                            {
                                                output.LiveDisplay = new LiveStatus(false);
                                            }
                                            else
                                            {
                                                output.LiveDisplay = new LiveStatus(true, output.DisplayColor);
                                            }
                                        }
                                        frmTallySystem.GetGridView(GridType.GPI_OUTPUT).Invalidate();
                                        //Program send change information to ConsoleSetupForm of tree view
                                        frmTallySystem.mainFormControl.SetGPIOutputStatusInTreeView(sr_msgData._tsiID, output.ControlPanel.Name, sr_msgData._portIdx, output.Name, output.DisplayColor, output.LiveDisplay.IsOn);
                                    }
                                    return;
                                }
                            }
                        }

                        // Finds the device again with serial and section. Screen devices go
                        // through the port device of the group name. Group-name devices take the
                        // first UMD port whose VIP group matches and yields a device, or fall back
                        // to the display name when there is no group. All other devices use the
                        // display name.
                        if (statusDeviceInfo != null)
                        {
                            if (statusDeviceInfo.IsScreenDevice)
                            {
                                umdDevice = Tables.GetUMDDevice(PortDeviceList.GetPortDevice(groupName, PortDeviceType.UMD), sID, sectionNum);
                            }
                            else if (statusDeviceInfo.UseGroupName)
                            {
                                entityName = groupName;
                                //Search for the matching port device first by the entity group name link
                                if (!String.IsNullOrEmpty(entityName))
                                {
                                    // A port whose group matches but has no device with this
                                    // serial and section is skipped, and the search goes on to the
                                    // next port.
                                    foreach (PortDevice umdPort in PortDeviceList.umdPortDeviceList)
                                    {
                                        if (umdPort.VIPGroupName == entityName)
                                        {
                                            umdDevice = Tables.GetUMDDevice(umdPort, sID, sectionNum);
                                            if (umdDevice != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    umdDevice = Tables.GetUMDDevice(sr_msgData._displayName, sID, sectionNum);
                                }
                            }
                            else
                            {
                                umdDevice = Tables.GetUMDDevice(sr_msgData._displayName, sID, sectionNum);
                            }
                        }
                        else
                        {
                            umdDevice = Tables.GetUMDDevice(sr_msgData._displayName, sID, sectionNum);
                        }

                        // With no device found, the SR message changes nothing.
                        if (umdDevice != null)
                        {
                            //Update or create the display content in case of open UMD/GPI status table
                            if (umdDevice.LiveDisplayContent != null)
                            {
                                umdDevice.LiveDisplayContent.UMDDevice = umdDevice;
                                umdDevice.LiveDisplayContent.DisplayText = sr_msgData._controlText;
                            }
                            else
                            {
                                umdDevice.LiveDisplayContent = new UMDDevice.UMDDeviceLiveDisplayObject(umdDevice, sr_msgData._controlText);
                            }

                            // Invalidating the grid makes it redraw with the new live text.
                            frmTallySystem.GetGridView(GridType.UMD_DEVICE).Invalidate();

                            // Every monitor wall layout item that shows this device gets the new
                            // text; the layout grid is invalidated once at the end.
                            foreach (MonitorWall monitorWall in Tables.monitorWallList)
                            {
                                foreach (LayoutObject layoutObject in monitorWall.Layout.GridObjects)
                                {
                                    if (layoutObject is DisplayObject)
                                    {
                                        // A display object matches by port and serial, not by
                                        // reference, and only sections "1" to "3" are written; the
                                        // referenced object is cast to UMDDevice.
                                        if (layoutObject.ReferencedObject != null &&
                                            ((UMDDevice)layoutObject.ReferencedObject).Port == umdDevice.Port &&
                                            ((UMDDevice)layoutObject.ReferencedObject).SerialID == umdDevice.SerialID)
                                        {
                                            DisplayObject displayObject = (DisplayObject)layoutObject;
                                            statusDeviceInfo = umdDevice.Port.GetStatusDeviceInfo();
                                            if (statusDeviceInfo != null)
                                            {
                                                if ((sr_msgData._section == "1") ||
                                                    (sr_msgData._section == "2") ||
                                                    (sr_msgData._section == "3"))
                                                {
                                                    displayObject.SetSectionText(Convert.ToInt32(sr_msgData._section), sr_msgData._controlText);
                                                }                                                
                                            }
                                        }
                                    }
                                    else if (layoutObject is Quad16x9Object)
                                    {
                                        Quad16x9Object quad = (Quad16x9Object)layoutObject;
                                        for (int idx = 0; idx < quad.TotalObjects; idx++)
                                        {
                                            // A quad item must reference this exact device object,
                                            // and the serial must have at least two characters
                                            // ending in A to D.
                                            if (quad.GetContainerItem(idx).displayObject.ReferencedObject == (object)umdDevice && !String.IsNullOrEmpty(sr_msgData._serialNumber) && sr_msgData._serialNumber.Length >= 2)
                                            {
                                                if (sr_msgData._serialNumber.EndsWith("A", StringComparison.OrdinalIgnoreCase) ||
                                                    sr_msgData._serialNumber.EndsWith("B", StringComparison.OrdinalIgnoreCase) ||
                                                    sr_msgData._serialNumber.EndsWith("C", StringComparison.OrdinalIgnoreCase) ||
                                                    sr_msgData._serialNumber.EndsWith("D", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    // The last letter minus 65 plus one gives the quad
                                                    // section, so 'B' (66) is section 2; only the first
                                                    // matching item in the quad is written.
                                                    quad.SetSectionText((sr_msgData._serialNumber[sr_msgData._serialNumber.Length - 1] - 65) + 1, sr_msgData._controlText);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                                    // Runs once per SR message that resolved to a device, after
                                    // all walls have been walked.
                                    frmTallySystem.mainFormControl.MonitorWallLayoutGridInvalidate();
                        }
                    }
                }
                else if (msg.messageType == ConsoleMessage.ConsoleMessageType.GR)
                {
                    // Get data and change color...for GPI Output get output color in Tables.gpiOutputList
                    ConsoleMessage.GPIInputMsgStruct gr_msgData = (ConsoleMessage.GPIInputMsgStruct)msg.messageData;

                    // Update the color of the output, if supported
                    bool status = false;
                    // The input is on when its status is a number above zero, or text that is not
                    // empty; for example "0" is off and "X" is on. Only the first four characters
                    // of the input address are passed on, so a shorter address throws and is
                    // logged.
                    if (Utils.IsNumeric(gr_msgData._status))
                    {
                        if (Convert.ToInt32(gr_msgData._status) > 0)
                        {
                            status = true;
                        }
                    }
                    else
                    {
                        // If text isn't empty string, turn on the LED
                        if (!String.IsNullOrEmpty(gr_msgData._status))
                        {
                            status = true;
                        }
                    }
                    // Change color of GPI Input
                    frmTallySystem.mainFormControl.SetGPIInputStatusInTreeView(gr_msgData._tsiID, gr_msgData._portIdx, gr_msgData._inputAddress.Substring(0, 4), status);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so one bad message does not stop later packets from being
                // handled.
                Trace.WriteException(ex);
            }
        }

	    /// <summary>
	    /// Like the TSINet handler: only drops that Disconnect did not start reach here, and the
	    /// scheduler then takes down TSINet too.
	    /// </summary>
	    void TSCSocket_OnDisconnect(object sender, NetworkEventArgs e)
        {
            frmTallySystem.mainFormControl.UpdateConnectionMenu();
            Trace.LogError("TSI (" + this.Name + "): TSCNet connection disconnected.  Also disconnecting TSINet.");
            scheduler.ScheduleDisconnectTSCNetwork();
        }
		
	    /// <summary>
	    /// A new TSCNet link queues console registration while the scheduler thread runs.
	    /// </summary>
	    void TSCSocket_OnConnect(object sender, NetworkEventArgs e)
        {
            Trace.TraceEvent("event: tscsocket_onconnect");
            frmTallySystem.mainFormControl.UpdateConnectionMenu();
            Trace.TraceEvent("TSI (" + this.Name + "): Connection established on TSCNet");
            // When the scheduler thread is not alive, nothing is queued.
            if(t_SchedulerRun.IsAlive)
            {
                Trace.TraceEvent("TSI (" + this.Name + "): Scheduling register console");
                scheduler.ScheduleRegisterConsole();
            }
        }
        #endregion

        /// <summary>
        /// Polls TSISocket.IsLoggedIn, but only while the scheduler thread runs; the returned value
        /// is not kept.
        /// </summary>
        private void tmr_LicenseCheck_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if ((t_SchedulerRun != null) && t_SchedulerRun.IsAlive)
            {
                TSISocket.IsLoggedIn();
            }
        }

        /// <summary>
        /// Lets derived classes raise OnConnectFailed with their own arguments; nothing happens
        /// when there are no subscribers.
        /// </summary>
        protected virtual void ConnectFailedHandler(EventArgs e)
        {
            if (OnConnectFailed != null)
            {
                OnConnectFailed(this, e);
            }
        }

        #region FTP and SFTP
        #region Backup
        /// <summary>
        /// Starts a backup through the main form only when Backup is set and no earlier backup is
        /// still running; the returned process is kept for StopBackupProcess.
        /// </summary>
        public void BackupConfiguration()
        {
            if ((_backupProcess != null) && (_backupProcess.IsBackupRunning()))
            {
                Trace.TraceEvent("Call to BackupConfiguration(): A previous backup process is still running...");
                return;
            }

            if (this.Backup)
            {
                _backupProcess = frmTallySystem.mainFormControl.StartBackupAfterUpload(this);
            }
        }

        /// <summary>
        /// Stops the process only while it runs, but always clears the reference so the next
        /// BackupConfiguration can start.
        /// </summary>
        public void StopBackupProcess()
        {
            if (_backupProcess != null && _backupProcess.IsBackupRunning())
            {
                _backupProcess.Stop();
            }
            _backupProcess = null;
        }
        #endregion
        #endregion

        #region V4211 Support

        // CRs 1138, 1652
        //
        // Calculate the block size for a V4211 interface using:
        //   - Base Addr of selected V4211
        //   - Base Addrs of other V4211's in the system
		// NOTE: this function references global port device and tell/listen tables
        //       which are all found in Tables.cs
        public int CalculateV4211Size(PortDevice virt4211PD)
        {
            // Starts with the block 0..511, since 4096 / 8 - 1 is 511; a numeric base moves the
            // block to base..base+511.
            int a = 0;
            int b = a + (4096 / 8) - 1;
            if (virt4211PD != null)
            {
                // A base that is not numeric keeps the default block starting at 0.
                if (Utils.IsNumeric(virt4211PD.GPIBaseAddress))
                {
                    a = Convert.ToInt32(virt4211PD.GPIBaseAddress);
                    b = a + (4096 / 8) - 1;
                }

                // Check for addr conflicts with other V4211 bases only
                foreach (PortDevice pd in PortDeviceList.gpiPortDeviceList)
                {
                    // Any other GPI port device with a numeric base whose base falls inside the
                    // block ends the block just below it, so the lowest such base wins. For
                    // example, base 100 gives 100..611, and another base at 300 cuts it to
                    // 100..299, a size of 200.
                    if (pd != virt4211PD)
                    {
                        if (Utils.IsNumeric(pd.GPIBaseAddress))
                        {
                            int otherV4211Addr = Convert.ToInt32(pd.GPIBaseAddress);

                            // If other V4211 is in range, then reduce the block size
                            if ((otherV4211Addr <= b) && (otherV4211Addr >= a))
                            {
                                // Set block size for this V4211 to just end before the other V4211
                                b = otherV4211Addr - 1;
                            }
                        }
                    }
                }

                // Another device at the same base gives b = a - 1, so the size is reported as -1.
                if (b < a)
                {
                    // Cannot shift base address of this V4211 because it overlaps with another V4211
                    return -1;
                }

                return b - a + 1;
            }
            else
            {
                // A null device has no block, so the size is -1.
                return -1;
            }
        }

        /// <summary>
        /// Looks only at this TSI's PARALLEL_4212 and VIRTUAL_GPI_TCPIP devices with numeric
        /// blocks. If several of one type exist, the last one listed sets p1addr or p2addr, while
        /// startAddr becomes the lowest of all of them.
        /// </summary>
        public int CalculateVGPISize()
        {
            int p1addr = -1;
            int p2addr = -1;
            int vgpiSize = 0;
            // 8 * 8 * 64 is 4096, which is also the top used in the size formulas below.
            int startAddr = (8 * 8 * 64);

            foreach (PortDevice pd in PortDeviceList.gpiPortDeviceList)
            {
                if (pd.TSISystem == this)
                {
                    if (pd.Type == PortDeviceType.PARALLEL_4212)
                    {
                        if (Utils.IsNumeric(pd.ParallelAddressBlock))
                        {
                            p1addr = Convert.ToInt32(pd.ParallelAddressBlock);
                            if (p1addr < startAddr)
                            {
                                startAddr = p1addr;
                            }
                        }
                    }
                    else if (pd.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                    {
                        if (Utils.IsNumeric(pd.ParallelAddressBlock))
                        {
                            p2addr = Convert.ToInt32(pd.ParallelAddressBlock);
                            if (p2addr < startAddr)
                            {
                                startAddr = p2addr;
                            }
                        }
                    }
                }
            }
            // Both types present: with p1 = 0 and p2 = 1024, startAddr is 0 and the size is 4096 -
            // 0 - 1024 = 3072; with p2 = 0 and p1 = 2048, the size is 2048 - 0 = 2048. Equal
            // blocks give 0.
            if (p1addr >= 0)
            {
                if (p2addr >= 0)
                {
                    if (p2addr > p1addr)
                    {
                        //real + virtual
                        vgpiSize = (8 * 8 * 64) - startAddr - (p2addr - p1addr);
                    }
                    else
                    {
                        //virtual + real
                        vgpiSize = p1addr - p2addr;
                    }
                }
                else
                {
                    // A parallel block with no virtual block gives -1.
                    vgpiSize = -1;
                }
            }
            else
            {
                // Virtual block only: with p2 = 1024 the size is 4096 - 1024 = 3072.
                if (p2addr >= 0)
                {
                    //virtual only
                    vgpiSize = (8 * 8 * 64) - startAddr;
                }
                else
                {
                    // Neither type configured for this TSI gives -1.
                    vgpiSize = -1;
                }
            }
            return vgpiSize;
        }

        #endregion

        /// <summary>
        /// Adds one line each for Active, Backup, interface number and address after the base entry
        /// text; every line ends with a CR LF pair.
        /// </summary>
        public override string EntryInfo
        {
            get
            {
                return string.Format("{0}\r\nActive?: {1}\r\nBackup?: {2}\r\nInterface #: {3}\r\nIP Address: {4}\r\n",
                    base.EntryInfo, Active.ToString(), Backup.ToString(),
                    InterfaceNumber, this.IPAddress);
            }
        }

        #region TimeCode Support
        /// <summary>
        /// Advances the time-code clock, then rebuilds _clockDate from ClockTime's year, month and
        /// day, so the next TR reply is built on that date.
        /// </summary>
        public void IncrementClockTime(int milliseconds)
        {
            ClockTime.AddMilliseconds(milliseconds);
            _clockDate = new DateTime(ClockTime.Year, ClockTime.Month, ClockTime.Day);
        }
        public DateTime ClockDate
        {
            get { return _clockDate; }
        }
        public TCTime ClockTime
        {
            get { return _clockTime; }
        }

        /// <summary>
        /// True after any YR or TR reply; the watchdog sets it back to false five seconds after the
        /// last restart.
        /// </summary>
        public bool ClockInSync
        {
            get { return _clockInSync; }
            set { _clockInSync = value; }
        }
        public bool TCSyncToInternalClock
        {
            get { return _timeCodeSyncToInternalClock; }
        }
        public bool TCHoldOnPortFault
        {
            get { return _timeCodeHoldOnFault; }
        }
        public bool TCCompensateDecodeDelay
        {
            get { return _timeCodeCompensateDecodeDelay; }
        }
        public bool TCReferenceGood
        {
            get { return _timeCodeReferenceGood; }
        }
        /// <summary>
        /// -1 until the first YR reply has been parsed.
        /// </summary>
        public int TCDateMode
        {
            get { return _timeCodeDateMode; }
        }
        /// <summary>
        /// Set by TR replies and cleared by the watchdog; the date flag works the same way with YR
        /// replies.
        /// </summary>
        public bool ReceivedClockTimeFromTSI
        {
            get { return _recvClockTimeFromTSI; }
            set { _recvClockTimeFromTSI = value; }
        }
        public bool ReceivedClockDateFromTSI
        {
            get { return _recvClockDateFromTSI; }
            set { _recvClockDateFromTSI = value; }
        }


        #endregion

    }
}
