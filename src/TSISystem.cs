/*
 * Holds one TSI unit's configuration and runs its live link to that unit over two sockets, TSINet
 * and TSCNet. Connect replaces both sockets, reattaches their handlers, restarts the
 * MessageScheduler on its own thread, hooks the keepalives to it and, for a valid address, starts
 * connecting before launching a backup query. TSINet data drives heartbeat counts and the
 * date/time clock, which a 5-second one-shot timer marks stale. TSCNet data carries UMD text and
 * GPI states, which are pushed into tables and the main form. Disconnect queues unregister steps
 * on the scheduler, and WaitForDisconnect waits up to 5 seconds and then forces the sockets
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TallyConsoleApplication.Communication;
namespace TallyConsoleApplication 
{
	public class TSISystem : TableEntry, ICloneable, IDisposable
	{
		#region ICloneable Members

		/// <summary>
		/// Forwards to the typed Clone, so callers using ICloneable also get a TSISystem back.
		/// </summary>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// MemberwiseClone is shallow: the copy shares the sockets, scheduler, thread, timer, lock
		/// objects and backup lists with the original, so stopping or clearing them through one
		/// affects both. The shared timer stays bound to the original's Elapsed handler, so it only
		/// resets the original's clock flags.
		/// </summary>
		public virtual TSISystem Clone()
		{
			return (TSISystem)this.MemberwiseClone();
		}

		#endregion
  /// <summary>
  /// Set by Dispose(bool) and copied by CopyTo; it is the only state the dispose path touches.
  /// </summary>
  private bool isDisposed;

		#region destructors and Dispose()
		/// <summary>
		/// Destructors
		/// </summary>
		~TSISystem()
		{
			// Finalizer path: passes false so only unmanaged work would run, because managed
			// members may already be finalized.
			Dispose(false);
		}

		/// <summary>
		/// explicit call to Dispose()
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			//dispose of unmanaged resources here; no need to suppress base class dispose
			if (!this.isDisposed)
			{
			}

			// Set whether the call came from Dispose() or from the finalizer; this class releases
			// nothing else here.
			this.isDisposed = true;
		}

		/// <summary>
		/// Calls Dispose(true) and then suppresses finalization so the finalizer does not repeat
		/// the work. It does not stop sockets or the scheduler; Disconnect and WaitForDisconnect do
		/// that.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// The cast throws InvalidCastException if e is not a TSISystem. Reference members are
		/// shared rather than duplicated, and the OnConnectFailed delegate replaces the target's
		/// subscribers. _backup is assigned directly, so the Backup setter's toolbar refresh and
		/// backup query do not run. Fields not listed here, such as Rebooting, OperatingState,
		/// Redundant, the data counters, the TCP query and all clock state, keep the target's own
		/// values.
		/// </summary>
		public override void CopyTo(TableEntry e)
		{
			base.CopyTo(e);
			((TSISystem)e).isDisposed = this.isDisposed;
			((TSISystem)e)._active = this._active;
			((TSISystem)e)._backup = this._backup;
			((TSISystem)e)._interfaceNumber = this._interfaceNumber;
			((TSISystem)e)._ipaddress = this._ipaddress;
			((TSISystem)e)._platform = this._platform;
			((TSISystem)e)._serialNumber = this._serialNumber;
			((TSISystem)e)._networkName = this._networkName;
			((TSISystem)e)._statusRunning = this._statusRunning;
			((TSISystem)e)._statusAcoState = this._statusAcoState;
			((TSISystem)e)._controlRestart = this._controlRestart;
			((TSISystem)e)._controlClearRestart = this._controlClearRestart;
			((TSISystem)e)._controlReboot = this._controlReboot;
			((TSISystem)e)._controlToggleACO = this._controlToggleACO;
			((TSISystem)e)._controlGanged = this._controlGanged;
			((TSISystem)e).ControlCmd = this.ControlCmd;
			((TSISystem)e).TSISocket = this.TSISocket;
			((TSISystem)e).TSCSocket = this.TSCSocket;
			((TSISystem)e).scheduler = this.scheduler;
			((TSISystem)e).t_SchedulerRun = this.t_SchedulerRun;
			((TSISystem)e).tsiFirmware = this.tsiFirmware;
			((TSISystem)e)._tsiDiscovery = this._tsiDiscovery;
			((TSISystem)e)._taskUDPDiscoveryLock = this._taskUDPDiscoveryLock;
			((TSISystem)e)._backupValidateStatus = this._backupValidateStatus;
			((TSISystem)e)._backupConfigStatus = this._backupConfigStatus;
			((TSISystem)e)._validatedBackupFile = this._validatedBackupFile;
			((TSISystem)e)._curTSIFreeSpace = this._curTSIFreeSpace;
			((TSISystem)e)._curTSITotalSpace = this._curTSITotalSpace;
			((TSISystem)e)._backupProcess = this._backupProcess;
			((TSISystem)e)._pkType = this._pkType;
			((TSISystem)e).OnConnectFailed = this.OnConnectFailed;
		}

		/// <summary>
		/// The key is the entry's Name, so assigning PrimaryKey renames the entry.
		/// </summary>
		public override string PrimaryKey
		{
			get { return this.Name; }
			set { this.Name = value; }
		}

		/// <summary>
		/// Within this class, _pkType is assigned only by its initializer and by CopyTo.
		/// </summary>
		public PrimaryKeyType PrimaryKeyType
		{
			get { return this._pkType; }
		}

		// transfered from VBA
		public const int TSIC_CONSOLE2_CAPABILITY_VERSION = 2;
		public const int TSIC_MIGROUTER = 1, TSIC_MIGINPUT = 2;

		// enum for attributes of TSI
		public enum TsiState
		{
			/// <summary>
			/// Every value is a distinct bit, so states can be OR-ed together and tested with a
			/// mask; OperatingState starts at Unknown.
			/// </summary>
			Pingable = 0x1,
			Running = 0x2,
			Active = 0x4,
			Backup = 0x8,
			Stopped = 0x10,
			Unknown = 0x20
		}

		// TSI attributes
		private bool _active;
		private bool _backup;
		/// <summary>
		/// Stored only through Rebooting; CopyTo does not carry it over.
		/// </summary>
		private bool _rebooting;
		private string _platform;
		private string _interfaceNumber;
		private string _ipaddress;
		private string _serialNumber;
		private string _networkName;
		/// <summary>
		/// These two LiveStatus values are only stored here for the UI to read; nothing in this
		/// class assigns them except the setters and CopyTo.
		/// </summary>
		private LiveStatus _statusRunning;
		private LiveStatus _statusAcoState;
		private string _controlRestart;
		private string _controlClearRestart;
		private string _controlReboot;
		private string _controlToggleACO;
		private string _controlGanged;

		#region controls

		// command queue to turn TSI commands into a state machine.
		// this removes dependence on the status poller and allows commands while in backup state.
		private TsiControlCmd ControlCmd;
		// return current command state
		public TsiControlCmd.CmdState CommandState { get { return ControlCmd.TsiCommandState; } }
		// call this to determine reason for operating state change and update any command states
		public bool OperatingStateChange(TSISystem.TsiState oldState, TSISystem.TsiState newState)
		{ return ControlCmd.OperatingStateChange(this, oldState, newState); } // update the command state

		// polling not allowed while other commands being issued
		public bool StatusQueryAllowed(TSISystem tsi, TsiControlCmd.CmdPollType pollType)
		{ return ControlCmd.CommandAllowed(tsi, pollType); }

		// invoke command state machine with event to start
		public void CommandStart(TsiControlCmd.CmdType type) { ControlCmd.Start(type); }

		/// <summary>
		/// Raised by either socket's connect-failed handler after the scheduler and sockets have
		/// been stopped, and by ConnectFailedHandler.
		/// </summary>
		public event ConnectEventHandler OnConnectFailed;

		#endregion

		#region Communication variables
		/// <summary>
		/// Public and assigned only from outside this class; OperatingStateChange is handed old and
		/// new states explicitly rather than reading this field.
		/// </summary>
		public TsiState OperatingState = TsiState.Unknown;
		/// <summary>
		/// Never locked inside this class; it is exposed for other code to synchronize on. A Clone
		/// shares it, and CopyTo leaves the target's own.
		/// </summary>
		public object cmdLock = new object();
		/// <summary>
		/// Null until the first Connect, and replaced by a new Network on every Connect.
		/// </summary>
		public TallyConsoleApplication.Communication.Network TSISocket;
		public TallyConsoleApplication.Communication.Network TSCSocket;
		/// <summary>
		/// Created lazily by the Firmware* properties for the current IPAddress, and reset to null
		/// on each Connect so capabilities are read again for the new link.
		/// </summary>
		public Tsi4000FirmwareProperties tsiFirmware;
		/// <summary>
		/// Rebuilt on every Connect; the socket keepalives call into the scheduler current at that
		/// time.
		/// </summary>
		public TallyConsoleApplication.Communication.MessageScheduler scheduler;
		/// <summary>
		/// Disconnect and the socket connect handlers read IsAlive on this thread without a null
		/// check, so they depend on Connect having run first.
		/// </summary>
		private System.Threading.Thread t_SchedulerRun;
		/// <summary>
		/// Created once by RunUdpBackupQuery and reused; stopping discovery detaches its handler
		/// but keeps the object.
		/// </summary>
		private TSIDiscovery _tsiDiscovery;
		private object _taskUDPDiscoveryLock = new object();
		#endregion

		// Variables used for backup functionality	
		private List<TallyConsoleApplication.Communication.UDPProtocol.FileControlActionValidateStatus> _backupValidateStatus;
		/// <summary>
		/// Reset by BackupQueryStatusInit to single NONE/UNKNOWN entries and an empty name list,
		/// and replaced by validated reply data.
		/// </summary>
		private List<TallyConsoleApplication.Communication.UDPProtocol.ConfigStatus> _backupConfigStatus;
		private List<string> _validatedBackupFile;
		/// <summary>
		/// Free and total disk space as reported in the last discovery reply.
		/// </summary>
		private int _curTSIFreeSpace, _curTSITotalSpace;
		private string _udpComMsg;
		private bool _udpComErrorFlag;
		private TSIBackup _backupProcess;
		/// <summary>
		/// At most one TCP query is tracked; StopTcpBackupQueryProcess detaches it and sets this to
		/// null.
		/// </summary>
		private TSIDiscoveryTCP _tcpBackupQuery;

		// Used for time/clock sync
		private bool _clockInSync;
		/// <summary>
		/// One-shot watchdog: it fires only if 5 seconds pass without a date or time message,
		/// because each one reassigns Interval, and on a running System.Timers.Timer that restarts
		/// the countdown.
		/// </summary>
		private System.Timers.Timer _clockSyncCheck = new System.Timers.Timer();
		/// <summary>
		/// Starts as the local date at construction; updated by YR messages and by
		/// IncrementClockTime. TR messages take their date from here.
		/// </summary>
		private DateTime _clockDate = DateTime.Now;
		/// <summary>
		/// Replaced whole by each TR message and advanced by IncrementClockTime.
		/// </summary>
		private TCTime _clockTime = new TCTime(30);
		private bool _timeCodeSyncToInternalClock;
		private bool _timeCodeHoldOnFault;
		private bool _timeCodeCompensateDecodeDelay;
		private bool _timeCodeReferenceGood;
		/// <summary>
		/// Stays -1 until the first YR message, so TCDateMode returning -1 means no date message
		/// has arrived yet.
		/// </summary>
		private int _timeCodeDateMode = -1;
		private bool _recvClockTimeFromTSI;
		private bool _recvClockDateFromTSI;
		private string _backupProtocol;
		private bool _connectEventFlag;
		private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
		private bool _redundant;
		/// <summary>
		/// RxDataCount counts every TSCNet receive, and HbDataCount counts ZPING messages on
		/// TSINet; both are zeroed when TSINet connects.
		/// </summary>
		private int _rxDataCount;
		private int _hbDataCount;

		#region constructor
		/// <summary>
		/// Leaves the timer armed but stopped, fills the backup lists so they are never null, and
		/// creates the command state machine with whatever IPAddress holds during construction.
		/// Later changes to IPAddress are not passed to ControlCmd by this class.
		/// </summary>
		public TSISystem()
		{
			this._clockSyncCheck.Interval = 5000;
			// AutoReset false makes the timer fire once; the TSINet receive handler re-enables it
			// on each date or time message.
			this._clockSyncCheck.AutoReset = false;
			this._clockSyncCheck.Elapsed += new System.Timers.ElapsedEventHandler(this._clockSyncCheck_Elapsed);
			this._clockInSync = false;
			this._udpComErrorFlag = false;
			this.BackupQueryStatusInit();

			ControlCmd = new TsiControlCmd(IPAddress);
		}
		#endregion

		#region clock sync methods

		// called when sync not refreshed in 5 seconds...
		private void _clockSyncCheck_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Runs on a thread-pool thread. It clears the sync flag and both received flags so
			// readers see the clock as stale after 5 seconds of silence.
			this._clockInSync = false;
			this.ReceivedClockDateFromTSI = false;
			this.ReceivedClockTimeFromTSI = false;
		}

		#endregion

		#region properties

		/// <summary>
		/// A plain flag; unlike Backup, setting it has no side effects.
		/// </summary>
		public bool Active
		{
			get { return this._active; }
			set { this._active = value; }

		}

		public bool Backup
		{
			get { return this._backup; }
			set
			{
				// Assigned first because RunBackupQuery reads _backup. The toolbar refresh and the
				// query start or stop then run on every assignment, even when the value does not
				// change.
				this._backup = value;
				frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();
				this.RunBackupQuery();
			}
		}

		public string Platform
		{
			get { return this._platform; }
			set { this._platform = value; }
		}

		public string IPAddress
		{
			get { return this._ipaddress; }
			set { this._ipaddress = value; }
		}

		public string SerialNumber
		{
			get { return this._serialNumber; }
			set { this._serialNumber = value; }
		}

		public string InterfaceNumber
		{
			get { return this._interfaceNumber; }
			set { this._interfaceNumber = value; }
		}

		/// <summary>
		/// Convert.ToInt32 maps a null number to 0 and throws FormatException on non-numeric text.
		/// For example, "07" reads as 7, and assigning 7 stores "7".
		/// </summary>
		public int InterfaceNumberIndex
		{
			get { return Convert.ToInt32(this._interfaceNumber); }
			set { this._interfaceNumber = value.ToString(); }
		}

		public int HbDataCount
		{
			get { return _hbDataCount; }
			set { _hbDataCount = value; }
		}

		public int RxDataCount
		{
			get { return _rxDataCount; }
			set { _rxDataCount = value; }
		}

		public string DropDownDisplay
		{
			get
			{
				// All three parts must be non-empty. For example, Name "Main", number "3" and an
				// address give "Main (#3 - address)"; otherwise the result is null.
				if ((!string.IsNullOrEmpty(this.Name)) && (!string.IsNullOrEmpty(this.InterfaceNumber)) && (!string.IsNullOrEmpty(this.IPAddress)))
				{
					return (this.Name + " (#" + this.InterfaceNumber + " - " + this.IPAddress + ")");
				}
				else
				{
					return null;
				}
			}
		}

		public string InterfaceNumberAndIPAddress
		{
			get
			{
				if ((!string.IsNullOrEmpty(this.InterfaceNumber)) && (!string.IsNullOrEmpty(this.IPAddress)))
				{
					// The d2 format pads the number to two digits, so number "3" gives "03: "
					// followed by the address. Non-numeric text throws FormatException, which is
					// not caught here.
					return (string.Format(@"{0:d2}: {1}", Convert.ToInt32(this._interfaceNumber), this.IPAddress));
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Uses the interface number as an index into TSCTables.InterfaceIDList and returns that
		/// character as a string. An empty number gives "0". A number past the list end, a negative
		/// or a non-numeric value throws inside the try, is traced and also gives "0".
		/// </summary>
		public string InterfaceID
		{
			get
			{
				try
				{
					if (!string.IsNullOrEmpty(_interfaceNumber))
					{
						int len = Convert.ToInt32(_interfaceNumber);
						if (len >= TSCTables.InterfaceIDList.Length)
							throw new Exception("Interface # of TSI " + this.Name + " exceeds the TSI ID List");
						char _interfaceID = TSCTables.InterfaceIDList[len];
						return _interfaceID.ToString();
					}
					else
					{
						return "0";
					}
				}
				catch (Exception e)
				{
					// the _interfaceNumber is < 0 ofr > max defined entries...
					Trace.WriteException(e);
					return "0";
				}
			}
		}

		// Used to report TSI live status in UI
		public LiveStatus StatusRunning
		{
			get { return _statusRunning; }
			set { _statusRunning = value; }
		}

		public LiveStatus StatusAcoState
		{
			get { return _statusAcoState; }
			set { _statusAcoState = value; }
		}

		// Used for TSI control
		public string ControlRestart
		{
			get { return _controlRestart; }
			set { _controlRestart = value; }
		}

		public string ControlClearRestart
		{
			get { return _controlClearRestart; }
			set { _controlClearRestart = value; }
		}

		public string ControlReboot
		{
			get { return _controlReboot; }
			set { _controlReboot = value; }
		}

		public string ControlToggleACO
		{
			get { return _controlToggleACO; }
			set { _controlToggleACO = value; }
		}

		public string ControlGanged
		{
			get { return _controlGanged; }
			set { _controlGanged = value; }
		}
		/// <summary>
		/// Only stored here; nothing in this class reads it.
		/// </summary>
		public bool Rebooting
		{
			set { _rebooting = value; }
			get { return _rebooting; }
		}

		// Used to display connection status on toolbars
		public string NetworkName
		{
			get { return _networkName; }
			set { _networkName = value; }
		}

		#region backup status properties

		// Used to display connected TSI Backup Info
		public List<TallyConsoleApplication.Communication.UDPProtocol.FileControlActionValidateStatus> BackupValidationStatus
		{
			// The lists are returned by reference. BackupQueryStatusInit and BackupQueryInfoUpdate
			// assign new lists instead of clearing them, so a caller still holding an earlier list
			// keeps the old contents.
			get { return _backupValidateStatus; }
			set { _backupValidateStatus = value; }
		}

		public List<TallyConsoleApplication.Communication.UDPProtocol.ConfigStatus> BackupConfigStatus
		{
			get { return _backupConfigStatus; }
			set { _backupConfigStatus = value; }
		}

		public List<String> ValidatedBackupName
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

		/// <summary>
		/// CommMsg and CommError are filled from the discovery reply in BackupQueryInfoUpdate.
		/// </summary>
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
		#endregion
		#region class BackupQuery

		/// <summary>
		/// Set by the query handlers to "TCP/IP", "Fail TCP/IP", "UDP" or "Fail UDP"; null before
		/// the first result.
		/// </summary>
		public string BackupProtocolUsed
		{
			set { _backupProtocol = value; }
			get { return _backupProtocol; }
		}
		/// <summary>
		/// Set to true when TSINet connects; nothing in this class sets it back to false.
		/// </summary>
		public bool ConnectEvent
		{
			set { _connectEventFlag = value; }
			get { return _connectEventFlag; }
		}	

		public bool Redundant
		{
			get { return _redundant; }
			set { _redundant = value; }
		}
		#endregion

		// Used for TSI level firmware feature enables
		public bool FirmwareSupportsRouterCfgExport
		{
			get {
				// The object is built on first use and cached until the next Connect sets it to
				// null, so capability answers follow the address the entry had at that moment.
				if (this.tsiFirmware == null)
					this.tsiFirmware = new Tsi4000FirmwareProperties(this.IPAddress, frmTallySystem.mainFormControl);
				return tsiFirmware.RouterAsConfigSourceSupported;
			}
		}

		/// <summary>
		/// Uses the same lazy firmware object as above.
		/// </summary>
		public bool FirmwareSupports3rdPartyGpis
		{
			get
			{
				if (this.tsiFirmware == null)
					this.tsiFirmware = new Tsi4000FirmwareProperties(this.IPAddress, frmTallySystem.mainFormControl);
				return tsiFirmware.Gpi3rdPartySupported;
			}
		}

		public bool FirmwareSupportsGpioDeviceEnable
		{
			get
			{
				if (this.tsiFirmware == null)
					this.tsiFirmware = new Tsi4000FirmwareProperties(this.IPAddress, frmTallySystem.mainFormControl);
				return tsiFirmware.GpioDeviceEnableSupported;
			}
		}

		public int FirmwareMaxStatusDeviceNameLength
		{
			get
			{
				if (this.tsiFirmware == null)
					this.tsiFirmware = new Tsi4000FirmwareProperties(this.IPAddress, frmTallySystem.mainFormControl);
				return tsiFirmware.MaxStatusDeviceNameLength;
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// Steps run in this order: disconnect the old link if live, create fresh sockets and
		/// handlers, stop and join any old scheduler, start a new scheduler thread, hook the
		/// keepalives, connect if the address is valid, then run the backup query. ts only feeds
		/// the scheduler's init object. ExtPortConnectCallback goes to the TSINet connect only.
		/// tryPorts chooses probed ports over configured ones.
		/// </summary>
		public void Connect(frmTallySystem ts = null, Action ExtPortConnectCallback = null, bool tryPorts = false)
		{
			Utils.WriteDebugOutput24(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()), true);
			Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));

			// Close any existing connections
			Trace.TraceEvent("In TSISystem Connect():  TSISocket null? " + (TSISocket == null).ToString());
			Trace.TraceEvent("In TSISystem Connect():  TSCSocket null? " + (TSCSocket == null).ToString());

			// Disconnect runs only when both old sockets exist and at least one reports connected.
			// It only queues steps on the old scheduler; this method does not call
			// WaitForDisconnect before replacing the sockets.
			if (TSISocket != null && TSCSocket != null)
			{
				Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
				if (TSISocket.IsConnected() || TSCSocket.IsConnected())
				{
					// try to force disconnect here....
					Trace.TraceEvent(string.Format("connected status TSI:{0}  TSC:{1}", TSISocket.IsConnected(), TSCSocket.IsConnected()));
					Utils.WriteDebugOutput24(string.Format("{0} {1} pre-disconnect: tsi={2},{3} tsc={4},{5} ", Utils.__FUNCTION__(), Utils.__LINE__(), TSISocket.IsConnected(), TSISocket.TCPClient.Connected, TSCSocket.IsConnected(), TSCSocket.TCPClient.Connected ), true);
					Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));

					Disconnect(Utils.__FUNCTION__(),Utils.__LINE__());
				}
			}

			// now that connected status cleared...
			TSISocket = new Network(Network.TsiNetworkType.TSINET);
			TSCSocket = new Network(Network.TsiNetworkType.TSCNET);
			// Forces the firmware capabilities to be read again for this connection.
			this.tsiFirmware = null;


			// Clear the quick table type handlers
			this.TSISocket.OnConnect -= new NetworkConnectEventHandler(TSISocket_OnConnect);
			// Removing before adding leaves each handler attached exactly once to this socket.
			this.TSISocket.OnConnectFailed -= new ConnectEventHandler(TSISocket_OnConnectFailed);
			this.TSISocket.OnDisconnect -= new NetworkConnectEventHandler(TSISocket_OnDisconnect);
			this.TSISocket.OnSignedIn -= new NetworkConnectEventHandler(TSISocket_OnSignedIn);
			this.TSISocket.OnReceive -= new ReceiveDataEventHandler(TSISocket_OnReceive);

			this.TSISocket.OnConnect += new NetworkConnectEventHandler(TSISocket_OnConnect);
			this.TSISocket.OnConnectFailed += new ConnectEventHandler(TSISocket_OnConnectFailed);
			this.TSISocket.OnDisconnect += new NetworkConnectEventHandler(TSISocket_OnDisconnect);
			this.TSISocket.OnSignedIn += new NetworkConnectEventHandler(TSISocket_OnSignedIn);
			this.TSISocket.OnReceive += new ReceiveDataEventHandler(TSISocket_OnReceive);
			TSISocket.Name = "TSINet Socket";
			
			this.TSCSocket.OnConnect -= new NetworkConnectEventHandler(TSCSocket_OnConnect);
			this.TSCSocket.OnConnectFailed -= new ConnectEventHandler(TSCSocket_OnConnectFailed);
			this.TSCSocket.OnDisconnect -= new NetworkConnectEventHandler(TSCSocket_OnDisconnect);
			this.TSCSocket.OnReceive -= new ReceiveDataEventHandler(TSCSocket_OnReceive);

			this.TSCSocket.OnConnect += new NetworkConnectEventHandler(TSCSocket_OnConnect);
			this.TSCSocket.OnConnectFailed += new ConnectEventHandler(TSCSocket_OnConnectFailed);
			this.TSCSocket.OnDisconnect += new NetworkConnectEventHandler(TSCSocket_OnDisconnect);
			this.TSCSocket.OnReceive += new ReceiveDataEventHandler(TSCSocket_OnReceive);
			this.TSCSocket.Name = "TSCNet Socket";


			// Kill the old scheduler
			if (this.scheduler != null)
			{
				Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
				this.scheduler.Disconnect -= new TallyConsoleApplication.Communication.MessageScheduler.DisconnectHandler(scheduler_Disconnect);
				// Stop followed by Join blocks the caller until the old scheduler thread exits, so
				// the old and new schedulers never run together.
				if ((this.t_SchedulerRun != null) && (this.t_SchedulerRun.IsAlive))
				{
					Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
					this.scheduler.Stop();
					this.t_SchedulerRun.Join();
				}
				this.scheduler = null;
			}
			// Create the new scheduler

			Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
			// The scheduler receives this entry, and its run loop starts on a dedicated thread
			// with an init object built from ts.
			this.scheduler = new MessageScheduler(this);
			this.scheduler.Disconnect += new TallyConsoleApplication.Communication.MessageScheduler.DisconnectHandler(scheduler_Disconnect);

			this.t_SchedulerRun = new System.Threading.Thread(MessageScheduler.MessageSchedulerRun);
			this.t_SchedulerRun.Start(this.scheduler.GetInitObject(ts));

			// setup keepalives...
			this.TSISocket.SetKeepAliveCommand(new Network.KeepAliveMessageDelegate(this.scheduler.SchedulePing));
			this.TSCSocket.SetKeepAliveCommand(new Network.KeepAliveMessageDelegate(this.scheduler.ScheduleRegisterConsole));

			IPAddress ipa = new IPAddress(this.IPAddress);
			// With an invalid address no connection is attempted, but the new scheduler thread is
			// already running and the backup query below still runs.
			if (ipa.IsValidAddress()) // Prevent an attempted connection being made if there is an invalid IP address.
			{
				Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));
				// false uses the configured TSI and TSC ports; true asks Network to test ports on
				// this address for each link.
				if (!tryPorts)
				{
					this.TSISocket.Connect(this.IPAddress,Config.TSIConnectionPort(),ExtPortConnectCallback);
					this.TSCSocket.Connect(this.IPAddress, Config.TSCConnectionPort());
				}
				else
				{
					this.TSISocket.Connect(this.IPAddress, Network.TSIPortTest(this.IPAddress), ExtPortConnectCallback);
					this.TSCSocket.Connect(this.IPAddress, Network.TSCPortTest(this.IPAddress));
				}
			}

			// Starts a TCP or UDP backup query when Backup is on; otherwise it stops UDP
			// discovery.
			RunBackupQuery();
			Utils.WriteDebugOutput06(string.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));

		}// end Connect

		/// <summary>
		/// Raised by the scheduler. It stops the sender, clears the live GPI, UMD and status
		/// columns, removes this entry from the current connections and refreshes the menu, which
		/// is the same cleanup WaitForDisconnect ends with.
		/// </summary>
		private void scheduler_Disconnect(object sender, DisconnectEventArgs e)
		{
			if (sender != null)
			{
				((MessageScheduler)sender).Stop();
			}
			Trace.TraceEvent("Clearing output status in UI");
			frmTallySystem.mainFormControl.ResetGPIInputStatusInTreeList();
			frmTallySystem.mainFormControl.ResetGPIOutputStatusInTreeList();
			frmTallySystem.mainFormControl.ResetGPIOutputStatus();
			frmTallySystem.mainFormControl.ResetUMDLiveDisplayStatus();
			frmTallySystem.mainFormControl.ResetGPILiveDisplayColumn();
			Utils.WriteDebugOutput06(string.Format("{0} {1} (RemoveConnection) {2} ", Utils.__FUNCTION__(), Utils.__LINE__(), this.IPAddress));
			frmTallySystem.mainFormControl.currentTSIConnections.RemoveConnection(this);
			frmTallySystem.mainFormControl.UpdateConnectionMenu(false);
		}// end scheduler_Disconnect
		public void TCPBackupQuery_Handler(object sender, DiscoveredTSIEventArgs e)
		{

			// BackupQueryInfoUpdate returns false only for null args. In that case the status is
			// reset and, if UDP or auto querying is configured, a UDP query follows as a fallback;
			// otherwise the result is recorded as "Fail TCP/IP".
			if (!this.BackupQueryInfoUpdate(e))
			{
				this.BackupQueryStatusInit();
				if (Config.UDPBackupQuery || Config.autoBackupQuery)
				{
					this.RunUdpBackupQuery();
				}
				else
				{
					this.BackupProtocolUsed = "Fail TCP/IP";
				}

			}
			else
			{
				this.BackupProtocolUsed = "TCP/IP";
			}
			frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();
		}

		public void _tsiDiscovery_DiscoveredTSI(object sender, DiscoveredTSIEventArgs e)
		{
			// A null reply resets the status and records "Fail UDP"; any other reply records
			// "UDP", even if it carried no validation data.
			if (!this.BackupQueryInfoUpdate(e))
			{
				this.BackupQueryStatusInit();
				this.BackupProtocolUsed = "Fail UDP";
			}
			else
			{
				this.BackupProtocolUsed = "UDP";
			}

			frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();

		}

		/// <summary>
		/// The handler is detached first so a late reply is not applied. Stop returns a Task that
		/// is waited on synchronously, so the caller blocks until discovery ends. Exceptions are
		/// logged and not rethrown, and the toolbar refreshes even when there was no discovery
		/// object.
		/// </summary>
		public void StopTSIDiscoveryProcess()
		{
			try
			{
				if (this._tsiDiscovery != null)
				{
					this._tsiDiscovery.DiscoveredTSI -= this._tsiDiscovery_DiscoveredTSI;

					if (this._tsiDiscovery.IsRunning())
					{
						System.Threading.Tasks.Task t = this._tsiDiscovery.Stop();
						if (t != null)
						{
							t.Wait();
						}
					}
				}
				frmTallySystem.mainFormControl.UpdateConnectedTSIBackupStateToolbar();
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
				Trace.LogError("Stopping TSI Discovery Fail :" + e.Message);
			}

		}
		/// <summary>
		/// Only detaches the handler and drops the reference, so a result that arrives later is not
		/// handled. Errors are logged and not rethrown.
		/// </summary>
		public void StopTcpBackupQueryProcess()
		{
			try
			{
				if (this._tcpBackupQuery != null)
				{

					this._tcpBackupQuery.TCPReceived -= this.TCPBackupQuery_Handler;
					this._tcpBackupQuery = null;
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

		/// <summary>
		/// Disconnect
		/// Initiated when the scheduler gets a Network.NetworkStatus.DisconnectRequested
		/// </summary>
		public void Disconnect(string fnc, string line)
		{
			// Touches t_SchedulerRun without a null check, so it must follow a Connect.
			Trace.TraceEvent("Call TSISystem Disconnect()");
 			// Disconnect socket asynchronously then update UI
            Utils.WriteDebugOutput24(string.Format("{0} {1} DISCONNECT ", fnc, line),true);
			// The OnDisconnect handlers are detached first so that sockets closing because of
			// these queued steps do not queue another TSINet/TSCNet disconnect. The queue is
			// flushed, then the ID and console are unregistered, then the scheduler waits to drop
			// the network, in that order. With a dead scheduler thread, nothing is sent.
			if ((t_SchedulerRun.IsAlive))
			{
				TSISocket.OnDisconnect -= new NetworkConnectEventHandler(TSISocket_OnDisconnect);
				TSCSocket.OnDisconnect -= new NetworkConnectEventHandler(TSCSocket_OnDisconnect);
				scheduler.FlushMessageScheduler();
				scheduler.ScheduleUnRegisterID();
				scheduler.ScheduleUnRegisterConsole();
				scheduler.ScheduleWaitToDisconnectNetwork();

			}	
			
			// Any TCP backup query is dropped whether or not the scheduler was alive.
			StopTcpBackupQueryProcess();
		}// end Disconnect

		/// <summary>
		/// Waits for TSI to actually finish disconnecting.
		/// </summary>
		public void WaitForDisconnect()
		{
			// Wait for network to be disconnected
			// Need to wait for both EXTP and TSCNet to disconnect
			if (TSISocket != null)
			{
				// The worker signals only waitHandles[0]. WaitAll returns false if that is not set
				// within 5000 ms, and the sockets are then closed at the underlying Socket, or at
				// the TcpClient when no Socket exists.
				TSIDisconnectTask itemParams = new TSIDisconnectTask(TSISocket, TSCSocket);
				Trace.TraceEvent("WaitForDisconnect()::Waiting for TSI to disconnect or time-out in 5 seconds...");
				// Launch user thread to wait for disconnect to complete
				System.Threading.ThreadPool.QueueUserWorkItem(WaitEXTPandTSCNetDisconnect, itemParams);
				//  Wait for both disconnect tasks or time out in 5 seconds.

				if (System.Threading.WaitHandle.WaitAll(itemParams.waitHandles, 5000) == false)
				{
					// Reached on timeout. The TSINet socket is closed without a null check on
					// itemParams, since the outer test already required TSISocket.
					Trace.LogError("WaitForDisconnect()::Timed-out while waiting for EXTP and/or TSCNet sockets to close.  Forcing close now.");

					if (itemParams.TSISocket.TCPClient.Client != null)
					{
						itemParams.TSISocket.TCPClient.Client.Close();
					}
					else
					{
						itemParams.TSISocket.TCPClient.Close();
					}
					if (TSCSocket != null)
					{
						if (itemParams.TSCSocket.TCPClient.Client != null)
						{
							itemParams.TSCSocket.TCPClient.Client.Close();
						}
						else
						{
							itemParams.TSCSocket.TCPClient.Close();
						}
					}
				}
				else
				{
					Trace.TraceEvent("WaitForDisconnect()::EXTP and TSCNet sockets disconnected.  No longer waiting.");
				}
			}

			// Sockets and scheduler are stopped whether or not the wait timed out.
			if (TSISocket != null)
				TSISocket.Stop();
			if (TSCSocket != null)
				TSCSocket.Stop();
			if (scheduler != null)
				this.scheduler.Stop();


			// TSISocket_OnDisconnect should clear output status from UI...
			Trace.TraceEvent("Clearing output status in UI");
			// Clears the live status columns and removes this connection so the UI no longer shows
			// it as connected.
			frmTallySystem.mainFormControl.ResetGPIInputStatusInTreeList();
			frmTallySystem.mainFormControl.ResetGPIOutputStatusInTreeList();
			frmTallySystem.mainFormControl.ResetGPIOutputStatus();
			frmTallySystem.mainFormControl.ResetUMDLiveDisplayStatus();
			frmTallySystem.mainFormControl.ResetGPILiveDisplayColumn();
			Utils.WriteDebugOutput06(string.Format("{0} {1} (RemoveConnection) {2} ", Utils.__FUNCTION__(), Utils.__LINE__(), this.IPAddress));
			frmTallySystem.mainFormControl.currentTSIConnections.RemoveConnection(this);
			frmTallySystem.mainFormControl.UpdateConnectionMenu(false);
		}// end WaitForDisconnect
		
		public void RunBackupQuery()
		{
			// With auto querying on, the TCP branch is taken, and UDP only follows if the TCP
			// result is null (see TCPBackupQuery_Handler). With Backup off, UDP discovery is
			// stopped and validation resets to NONE, but a running TCP query is left as it is.
			if (this._backup)
			{
				Trace.TraceEvent("Backup mode is enabled");
				this.BackupQueryStatusInit();
				if (Config.TCPBackupQuery || Config.autoBackupQuery)
				{
					this.RunTcpBackupQuery();
				}
				else if (Config.UDPBackupQuery || Config.autoBackupQuery)
				{
					this.RunUdpBackupQuery();
				}
			}
			else
			{
				Trace.TraceEvent("Backup mode is disabled");
				this.StopTSIDiscoveryProcess();
				this._backupValidateStatus = new List<UDPProtocol.FileControlActionValidateStatus>() { UDPProtocol.FileControlActionValidateStatus.NONE };
			}
		}// end RunBackupQuery

		private void RunTcpBackupQuery()
		{
			// Keeps a single TCP query by detaching the previous one first; the handler is
			// attached after StartQuery returns.
			this.StopTcpBackupQueryProcess();
			Trace.TraceEvent("TCP/IP Backup Query Process Started");
			this._tcpBackupQuery = new TSIDiscoveryTCP(this.IPAddress);
			this._tcpBackupQuery.StartQuery();
			this._tcpBackupQuery.TCPReceived += this.TCPBackupQuery_Handler;

		}
		private void RunUdpBackupQuery()
		{
			// The discovery object is created once. Stopping it also detaches the DiscoveredTSI
			// handler, so the += below does not add a duplicate. An address that is not valid in
			// octet form starts nothing.
			if (this._tsiDiscovery == null)
			{
				this._tsiDiscovery = new TSIDiscovery();
			}

			this.StopTSIDiscoveryProcess();

			Trace.TraceEvent("UDP Backup Query Process Started");
			this._backupValidateStatus = new List<UDPProtocol.FileControlActionValidateStatus>() { UDPProtocol.FileControlActionValidateStatus.NONE };
			IPAddress ip = new IPAddress(this.IPAddress);
			
			if (ip.IsValidOctetAddress())
			{
				_tsiDiscovery.DiscoveredTSI += new DiscoveredTSIHandler(_tsiDiscovery_DiscoveredTSI);
				Trace.TraceEvent("UDP Backup Query Process Started");
				_tsiDiscovery.StartSingleQuery(ip.GetOctetAddress(),true);
			}
		}
		private void BackupQueryStatusInit()
		{
			// Assigns new lists rather than clearing the old ones, so references handed out
			// earlier keep their contents.
			this._backupValidateStatus = new List<UDPProtocol.FileControlActionValidateStatus>() { UDPProtocol.FileControlActionValidateStatus.NONE };
			this._backupConfigStatus = new List<UDPProtocol.ConfigStatus>() { UDPProtocol.ConfigStatus.UNKNOWN };
			this._validatedBackupFile = new List<string>();
		}


		/// <summary>
		/// Returns false only for null args, which leaves state untouched. Otherwise disk space and
		/// comm status are always copied. Validation data is taken only for console backup classes
		/// with a VALIDATE action; any other reply resets the status. In both cases it returns
		/// true, so true means a reply arrived, not that a backup was validated.
		/// </summary>
		private bool BackupQueryInfoUpdate(DiscoveredTSIEventArgs e)
		{
			if (e == null)
			{
				return false;
			}
			else
			{
				this._curTSIFreeSpace = e.TSIDiscoveryInfo.RemainingDiskSpace;
				this._curTSITotalSpace = e.TSIDiscoveryInfo.TotalDiskSpace;
				this._udpComMsg = e.TSIDiscoveryInfo.UDPComStatus;
				this._udpComErrorFlag = e.TSIDiscoveryInfo.isUDPComError;

				if ((e.TSIDiscoveryInfo.FileControlClass == UDPProtocol.FileControlClass.CONSOLE_BACKUP || e.TSIDiscoveryInfo.FileControlClass == UDPProtocol.FileControlClass.CONSOLE_MULTI_FILE_BACKUP) &&
					e.TSIDiscoveryInfo.FileControlAction == UDPProtocol.FileControlAction.VALIDATE)
				{
					this._backupValidateStatus = e.TSIDiscoveryInfo.FileControlValidatedStatus;
					this._backupConfigStatus = e.TSIDiscoveryInfo.ConfigStatus;
					this._validatedBackupFile = e.TSIDiscoveryInfo.BackupFileNames;
				}
				else
				{
					this.BackupQueryStatusInit();
				}
				return true;

			}
		}
		#endregion
		/// <summary>
		/// Polls one socket until it reports disconnected, then signals handle 0. The socket must
		/// be non-null.
		/// </summary>
		private static void WaitTSCNetDisconnect(Object state)
		{
			TSIDisconnectTask itemParams = (TSIDisconnectTask)state;
			do
			{
				;

			} while (itemParams.TSCSocket.IsConnected());


			((System.Threading.AutoResetEvent)itemParams.waitHandles[0]).Set();
		}
		/// <summary>
		/// Same polling as WaitTSCNetDisconnect, but for the TSINet socket.
		/// </summary>
		private static void WaitTSINetDisconnect(Object state)
		{
			TSIDisconnectTask itemParams = (TSIDisconnectTask)state;

			do
			{
				;

			} while (itemParams.TSISocket.IsConnected());

			((System.Threading.AutoResetEvent)itemParams.waitHandles[0]).Set();
			return;
		}// end WaitTSINetDisconnect
		/// <summary>
		/// continue restarts the check from the top, so the loop exits only when neither non-null
		/// socket reports connected. It then signals handle 0, which releases WaitAll in
		/// WaitForDisconnect.
		/// </summary>
		private static void WaitEXTPandTSCNetDisconnect(Object state)
		{
			TSIDisconnectTask itemParams = (TSIDisconnectTask)state;
			while (true)
			{
				if (itemParams.TSISocket != null)
				{
					if (itemParams.TSISocket.IsConnected())
					{
						continue;
					}
				}
				if (itemParams.TSCSocket != null)
				{
					if (itemParams.TSCSocket.IsConnected())
					{
						continue;
					}
				}
				break;
			}

			((System.Threading.AutoResetEvent)itemParams.waitHandles[0]).Set();
			return;
		}// end WaitEXTPandTSCNetDisconnect


		#region private methods

		// EXTP events
		private void TSISocket_OnReceive(object sender, ReceiveEventArgs e)
		{
			Trace.TraceEvent("TSI (" + this.Name + "): Received TSI data of length " + e.ReceivedData.Length.ToString() + ":");
			Trace.WriteBytes(e.ReceivedData);

			// Messages are matched by prefix plus exact length, so a longer or shorter frame with
			// the same prefix falls through every branch. ZCFG start and end frames are matched
			// and ignored; ZPING (5 characters plus 1) counts a heartbeat.
			string resp = Encoding.Default.GetString(e.ReceivedData);
			if (resp.StartsWith("ZCFG:START") && resp.Length == 12)
			{
			}
			else if (resp.StartsWith("ZCFG:END") && resp.Length == 9)
			{
			}
			else if (resp.StartsWith("ZPING") && resp.Length == 6)
			{
				this._hbDataCount++;
			}
			else if (resp.StartsWith("YR") && resp.Length == 13)
			{
				// message containing date
				int mode = int.Parse(resp.Substring(2, 1), System.Globalization.NumberStyles.HexNumber);
				// YR frame: a hex mode digit at index 2, then year at index 3 to 6, month at 7 to
				// 8 and day at 9 to 10. For example, mode "A" stores 10. A non-numeric field or an
				// impossible date throws out of this handler, which has no try block.
				this._timeCodeDateMode = mode;
				int year = int.Parse(resp.Substring(3, 4));
				int month = int.Parse(resp.Substring(7, 2));
				int day = int.Parse(resp.Substring(9, 2));
				this._clockDate = new DateTime(year, month, day);

				// feed update of time once every 5 seconds...
				this._clockSyncCheck.Interval = 5000;
				if (_clockSyncCheck.Enabled != true) this._clockSyncCheck.Enabled = true;
				this._clockInSync = true;
				this.ReceivedClockDateFromTSI = true;

			}
			else if (resp.StartsWith("TR") && resp.Length == 15)
			{

				// message containing time
				string sn = resp.Substring(2, 1);
				int val = int.Parse(sn, System.Globalization.NumberStyles.HexNumber);
				// The hex flag digit holds bit 1 (sync to internal clock), bit 2 (hold on fault)
				// and bit 4 (compensate decode delay). For example, "5" sets sync and compensate
				// but not hold. The reference is good only when the next digit is exactly 1.
				this._timeCodeSyncToInternalClock = ((val & 1) == 1);
				this._timeCodeHoldOnFault = ((val & 2) == 2);
				this._timeCodeCompensateDecodeDelay = ((val & 4) == 4);
				string nan = resp.Substring(3, 1);
				int nano = int.Parse(nan, System.Globalization.NumberStyles.HexNumber);
				this._timeCodeReferenceGood = (nano == 1);
			
				int hour = int.Parse(resp.Substring(4, 2));
				int min = int.Parse(resp.Substring(6, 2));
				int sec = int.Parse(resp.Substring(8, 2));
				int millis10 = int.Parse(resp.Substring(10, 2));
				// Fields are hour, minute and second at index 4 to 9, then two 2-digit fields at
				// 10 and 12; the last one is stored plus 1, so "09" becomes 10.
				int millis = int.Parse(resp.Substring(12, 2)) + 1;

				// The date comes from the last stored _clockDate, so a TR frame arriving before
				// any YR uses the construction-time date.
				this._clockTime = new TCTime(this._clockDate.Year, this._clockDate.Month, this._clockDate.Day, hour, min, sec, millis10, millis);

				// feed update of time once every 5 seconds...
				this._clockSyncCheck.Interval = 5000;
				if (this._clockSyncCheck.Enabled != true)
				{
					this._clockSyncCheck.Enabled = true;
				}
				this._clockInSync = true;
				this.ReceivedClockTimeFromTSI = true;
			}
		}// end TSISocket_OnReceive

		/// <summary>
		/// Attached in Connect but does no work.
		/// </summary>
		private void TSISocket_OnSignedIn(object sender, NetworkEventArgs e)
		{
		}

		// Network events
		private void TSCSocket_OnConnectFailed(object sender, EventArgs e)
		{
			// If the TSCNet fails to connect, disconnect the TSINet connection since we can't talk to the TSI.
			if (scheduler != null)
			{
				// A TSCNet failure stops the scheduler, stops both sockets and then notifies
				// OnConnectFailed subscribers.
				Trace.LogError("TSI (" + this.Name + "): Unable to connect over TSCNet.  Shutting down TSINet connections.");
				scheduler.Stop();
			}
			if (this.TSCSocket != null)
				this.TSCSocket.Stop();
			if (TSISocket != null)
				TSISocket.Stop();
			if (this.OnConnectFailed != null)
				this.OnConnectFailed.Invoke(this, new EventArgs());
		}

		private void TSISocket_OnConnectFailed(object sender, EventArgs e)
		{
			// If the TSINet fails to connect, disconnect the TSCNet connection.
			if (scheduler != null)
			{
				// Unlike the TSCNet case, this one calls Disconnect on the TSCNet socket rather
				// than Stop, before stopping TSINet and raising OnConnectFailed.
				Trace.LogError("TSI (" + this.Name + "): Unable to connect over TSINet.  Shutting down TSCNet connections.");
				scheduler.Stop();
			}

			if (TSCSocket != null)
				TSCSocket.Disconnect();
			if (TSISocket != null)
				TSISocket.Stop();
			if (this.OnConnectFailed != null)
				this.OnConnectFailed.Invoke(this, new EventArgs());
		}

		private void TSISocket_OnDisconnect(object sender, NetworkEventArgs e)
		{
			frmTallySystem.mainFormControl.UpdateConnectionMenu(false);
			Trace.LogError("TSI (" + this.Name + "): TSINet connection disconnected.  Also disconnecting TSCNet.");
			// Reached for drops not requested through Disconnect, which detaches this handler
			// first. The scheduler is asked to take the other link down as well.
			scheduler.ScheduleDisconnectTSINetwork();
		}

		private void TSISocket_OnConnect(object sender, NetworkEventArgs e)
		{
			Trace.TraceEvent("event: tsisocket_onconnect");
			frmTallySystem.mainFormControl.UpdateConnectionMenu(false);
			// Counters restart for each TSINet connection. ID registration is queued only while
			// the scheduler thread runs, but ConnectEvent is set in every case.
			this._hbDataCount = 0;
			this._rxDataCount = 0;
			Trace.TraceEvent("TSI (" + this.Name + "): Connection established on TSINet");
			if (t_SchedulerRun.IsAlive)
			{
				// Fire scheduled ID registration
				Trace.TraceEvent("TSI (" + this.Name + "): Scheduling register ID");
				this.scheduler.ScheduleRegisterID();
			}

			ConnectEvent = true;
		}// end TSISocket_OnConnect

		// NETX events
		private void TSCSocket_OnReceive(object sender, ReceiveEventArgs e)
		{
			Trace.TraceEvent("TSI (" + this.Name + "): Received console data of length " + e.ReceivedData.Length.ToString() + ":");
			Trace.WriteBytes(e.ReceivedData);
			// Counted before parsing, so unparseable frames still increase RxDataCount.
			this._rxDataCount++;
			// ParseMessage runs outside the try below, so its exceptions leave this handler;
			// exceptions inside the try are only traced. Only SR (UMD text) and GR (GPI input)
			// messages are handled.
			TallyConsoleApplication.Communication.ConsoleMessage.ConsoleMessageStruct cms = ConsoleMessage.ParseMessage(e.ReceivedData);

			// determine what type of message it is.
			try
			{
				#region UMD Device
				if (cms.messageType == ConsoleMessage.ConsoleMessageType.SR)
				{
					ConsoleMessage.UMDDeviceMsgStruct ms = (ConsoleMessage.UMDDeviceMsgStruct)cms.messageData;

					if (ms._validDevice)
					{
						// may need to deal with V4211 - which may have two quads in same display name...
						int sectionIndex = (Utils.IsNumeric(ms._section) ? Convert.ToInt32(ms._section) : 1);
						String serialNumber = ms._serialNumber;
						String groupName = null;
						String interfaceString = null;
						String displayNameOnly = null;
						StatusDeviceTypes legacyType = StatusDeviceTypes.UT_NONE;
						UMDDevice ud = null;
						StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = null;

						// chekc for DVX V4 status device name structure
						if (ms._displayName.Contains("::"))
						{
							// For example, "PORT::Cam1" splits into interfaceString "PORT" and
							// displayNameOnly "Cam1". The name is shortened only for SVXV types,
							// screen devices, group-name devices and port-prefix devices. For SVXV
							// types the remaining name is also parsed as the section, and
							// non-numeric text throws into the catch below.
							int pos = ms._displayName.IndexOf("::");
							interfaceString = ms._displayName.Substring(0, pos);
							displayNameOnly = ms._displayName.Substring(pos + 2);

							ud = Tables.GetUMDDevice(displayNameOnly);
							if (ud != null)
							{
								if (ud.Port != null)
								{
									statusDeviceInfo = ud.Port.GetStatusDeviceInfo();
									legacyType = (StatusDeviceTypes)ud.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
									if (legacyType == StatusDeviceTypes.UT_SVXV || legacyType == StatusDeviceTypes.UT_SVXVN)
									{
										ms._displayName = displayNameOnly;
										sectionIndex = Convert.ToInt32(ms._displayName);
									}
									else if (statusDeviceInfo.IsScreenDevice || statusDeviceInfo.UseGroupName || statusDeviceInfo.UsePortPrefixInName)
									{
										ms._displayName = displayNameOnly;
									}
								}
							}
						}

						// Compute indexes based upon interface string...
						ud = Tables.GetUMDDevice(ms._displayName);
						// The second lookup uses the possibly shortened name. If no UMD device
						// matches, the message is tried as a GPI output and then as a panel LED.
						if (ud != null)
						{
							if (ud.Port != null)
							{
								statusDeviceInfo = ud.Port.GetStatusDeviceInfo();
								if (statusDeviceInfo != null)
									legacyType = (StatusDeviceTypes)statusDeviceInfo.LegacyDeviceIndex;
								serialNumber = ms._serialNumber;
								if ((legacyType == StatusDeviceTypes.UT_DVXV4) && (ms._serialNumber.Length > 0) &&
									(ms._serialNumber.EndsWith("A",StringComparison.OrdinalIgnoreCase) ||
									ms._serialNumber.EndsWith("B", StringComparison.OrdinalIgnoreCase) ||
									ms._serialNumber.EndsWith("C", StringComparison.OrdinalIgnoreCase) ||
									ms._serialNumber.EndsWith("D", StringComparison.OrdinalIgnoreCase)))
								{
									// For a DVXV4 device, a serial ending in A to D selects the
									// section: the upper-cased last letter minus 'A' plus 1, so
									// "…C" gives 3.
									sectionIndex = (ms._serialNumber[ms._serialNumber.Length - 1].ToString().ToUpper())[0] - 'A' + 1;
								}
							}
						}
						else
						{
							bool isGpoName = false;
							foreach (GPIOutputUnit u in Tables.gpiOutList)
							{
								GPIOutput g = null;
								// A plain name is qualified with each unit's name, a two-part name
								// is used as is, and a three-part name matches only when its port
								// and unit equal this unit's.
								String[] nameParts = Utils.SplitString(ms._displayName, "::");
								if (nameParts.Length == 1)
									g = Tables.GetGPIOutput(u.Name + "::" + ms._displayName);
								else if (nameParts.Length == 2)
									g = Tables.GetGPIOutput(ms._displayName);
								else if (nameParts.Length == 3)
								{
									if (nameParts[0] == u.InterfaceUnit.PortName && nameParts[1] == u.Name)
									{
										g = Tables.GetGPIOutput(nameParts[0], nameParts[1], nameParts[2]);
									}
								}
								if (g != null)
								{
									// Empty or null text changes nothing but still returns.
									// Numeric text above 0 turns the output on and 0 or below
									// turns it off; non-numeric text is off only when blank. For
									// example, "1" is on, "0" is off and "ON" is on.
									if (!string.IsNullOrEmpty(ms._controlText))
									{
										if (Utils.IsNumeric(ms._controlText))
										{
											if (Convert.ToInt32(ms._controlText) > 0)
											{
												g.LiveDisplay = new LiveStatus(true, g.DisplayColor);
											}
											else
											{
												g.LiveDisplay = new LiveStatus(false);
											}
										}
										else
										{
											if (String.IsNullOrWhiteSpace(ms._controlText))
											{
												g.LiveDisplay = new LiveStatus(false);
											}
											else
											{
												g.LiveDisplay = new LiveStatus(true, g.DisplayColor);
											}
										}
										// UI doesn't update the color or the LED icon.
										// We needed to force the UI to update the GPI output cell(s).
										frmTallySystem.GetGridView(GridType.GPI_OUTPUT).Invalidate();
										frmTallySystem.mainFormControl.SetGPIOutputStatusInTreeView(
											ms._tsiID, u.Name, ms._portIdx, g.Name, g.DisplayColor, g.LiveDisplay.IsOn);
									}
									// The first match ends the handler, so the UMD update below is
									// skipped.
									return;
								}
							}

							// try control panel LED outputs
							foreach (CPanel p in Tables.controlPanelList)
							{
								// LEDs are looked up as "panel::name" and follow the same on/off
								// rules as GPI outputs.
								CPanelLED led = Tables.GetLEDOutput(p.Name + "::" + ms._displayName);
								if (led != null)
								{
									if (!string.IsNullOrEmpty(ms._controlText))
									{
										if (Utils.IsNumeric(ms._controlText))
										{
											if (Convert.ToInt32(ms._controlText) > 0)
											{
												led.LiveDisplay = new LiveStatus(true, led.DisplayColor);
											}
											else
											{
												led.LiveDisplay = new LiveStatus(false);
											}
										}
										else
										{
											if (String.IsNullOrWhiteSpace(ms._controlText))
											{
												led.LiveDisplay = new LiveStatus(false);
											}
											else
											{
												led.LiveDisplay = new LiveStatus(true, led.DisplayColor);
											}
										}
										// UI doesn't update the color or the LED icon.
										// We needed to force the UI to update the GPI output cell(s).
										frmTallySystem.GetGridView(GridType.GPI_OUTPUT).Invalidate();
										frmTallySystem.mainFormControl.SetGPIOutputStatusInTreeView(
											ms._tsiID, led.ControlPanel.Name, ms._portIdx, led.Name, led.DisplayColor, led.LiveDisplay.IsOn);
									}
									return;
								}
							}
						}

						// The final UMD lookup depends on the device kind. Screen devices are
						// found through the port device named by interfaceString, group-name
						// devices through the port device whose VIP group equals interfaceString,
						// and others by display name; each also uses the serial number and
						// section.
						if (statusDeviceInfo != null)
						{
							if (statusDeviceInfo.IsScreenDevice)
							{
								ud = Tables.GetUMDDevice(PortDeviceList.GetPortDevice(interfaceString, PortDeviceType.UMD),
									serialNumber, sectionIndex);
							}
							else if (statusDeviceInfo.UseGroupName)
							{
								// if V2 TX, they send back device display names with the VIP group prepended.
								// need to parse these out to figure out the device being referred to and it's section
								// Section comes from serial number
								groupName = interfaceString;
								if (!string.IsNullOrEmpty(groupName))
								{
									foreach (PortDevice pd in PortDeviceList.umdPortDeviceList)
									{
										if (pd.VIPGroupName == groupName)
										{
											ud = Tables.GetUMDDevice(pd, serialNumber, sectionIndex);
											if (ud != null) break;
										}
									}
								}
								else
								{
									ud = Tables.GetUMDDevice(ms._displayName, serialNumber, sectionIndex);
								}
							}
							else
							{
								ud = Tables.GetUMDDevice(ms._displayName, serialNumber, sectionIndex);
							}
						}
						else
						{
							ud = Tables.GetUMDDevice(ms._displayName, serialNumber, sectionIndex);
						}
						if (ud != null)
						{
							// Reuses the existing live-display object when present so anything
							// holding it sees the new text.
							if (ud.LiveDisplayContent != null)
							{
								ud.LiveDisplayContent.UMDDevice = ud;
								ud.LiveDisplayContent.DisplayText = ms._controlText;
							}
							else
							{
								ud.LiveDisplayContent = new UMDDevice.UMDDeviceLiveDisplayObject(ud, ms._controlText);
							}
							frmTallySystem.GetGridView(GridType.UMD_DEVICE).Invalidate();

							// Update any monitor walls with text updates
							foreach (MonitorWall w in Tables.monitorWallList)
							{
								foreach (LayoutObject o in w.Layout.GridObjects)
								{
									if (o is DisplayObject)
									{
										// The cast throws if a display object references something
										// other than a UMDDevice; the catch below traces it. Only
										// sections "1" to "3" are written.
										if (o.ReferencedObject != null && 
											((UMDDevice)o.ReferencedObject).Port == ud.Port && 
											((UMDDevice)o.ReferencedObject).SerialID == ud.SerialID)
										{
											DisplayObject d = (DisplayObject)o;
											statusDeviceInfo = ud.Port.GetStatusDeviceInfo();

											if (statusDeviceInfo != null && (ms._section == "1" || ms._section == "2" || ms._section == "3"))
											{
												d.SetSectionText(Convert.ToInt32(ms._section), ms._controlText);
											}
										}
									}
									else if (o is Quad16x9Object)
									{
										Quad16x9Object q = (Quad16x9Object)o;
										// determine if the device requires the serial number
										for (int i = 0; i < q.TotalObjects; i++)
										{
											if (q.GetContainerItem(i).displayObject.ReferencedObject == ud &&
												!String.IsNullOrEmpty(ms._serialNumber) && ms._serialNumber.Length >= 2)
											{
												if (ms._serialNumber.EndsWith("A", StringComparison.OrdinalIgnoreCase) ||
													ms._serialNumber.EndsWith("B", StringComparison.OrdinalIgnoreCase) ||
													ms._serialNumber.EndsWith("C", StringComparison.OrdinalIgnoreCase) ||
													ms._serialNumber.EndsWith("D", StringComparison.OrdinalIgnoreCase))
												{
													// Applies to quad items that reference this exact
													// device. An upper-case suffix A to D maps to
													// section 1 to 4, and only the first matching item
													// is updated.
													q.SetSectionText(ms._serialNumber[ms._serialNumber.Length - 1] - 'A' + 1, ms._controlText);
													break;
												}
											}
										}
									}
								}
							}
							// Invalidated once after all walls have been walked, rather than once
							// per object.
							frmTallySystem.mainFormControl.MonitorWallLayoutGridInvalidate();
						}
					}
					
				}
				#endregion
				#region GPI Input
				else if (cms.messageType == ConsoleMessage.ConsoleMessageType.GR)
				{
					ConsoleMessage.GPIInputMsgStruct ms = (ConsoleMessage.GPIInputMsgStruct)cms.messageData;
					bool ls = false;
					// 2012-11-06 -- removed a substring from 'inputAddress' since it came from V4802 TC are in the button section and
					// did not need the MSB and LSD removed.
					if (Utils.IsNumeric(ms._status))
					{
						// Numeric status above 0 is on; non-numeric status is on when non-empty;
						// anything else is off. The input address is cut to its first 4
						// characters, and a shorter address throws into the catch.
						if (Convert.ToInt32(ms._status) > 0)
						{
							ls = true;
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(ms._status))
						{
							ls = true;
						}
					}
					// set the state of the tree control status column
					frmTallySystem.mainFormControl.SetGPIInputStatusInTreeView(ms._tsiID, ms._portIdx,
						ms._inputAddress.Substring(0, 4), ls);
				}
				#endregion
			}
			catch (Exception err)
			{
				Trace.WriteException(err);
			}
		}// end TSCSocket_OnReceive

		private void TSCSocket_OnDisconnect(object sender, NetworkEventArgs e)
		{
			frmTallySystem.mainFormControl.UpdateConnectionMenu(false);
			Trace.LogError("TSI (" + this.Name + "): TSCNet connection disconnected.  Also disconnecting TSINet.");
			// Mirrors the TSINet case: the scheduler is asked to take both links down.
			scheduler.ScheduleDisconnectTSCNetwork();
		}

		private void TSCSocket_OnConnect(object sender, NetworkEventArgs e)
		{
			Trace.TraceEvent("event: tscsocket_onconnect");
			frmTallySystem.mainFormControl.UpdateConnectionMenu(false);
			Trace.TraceEvent("TSI (" + this.Name + "): Connection established on TSCNet");

			// Console registration is queued only while the scheduler thread is running.
			if (t_SchedulerRun.IsAlive)
			{
				// Fire scheduled register
				Trace.TraceEvent("TSI (" + this.Name + "): Scheduling register console");
				scheduler.ScheduleRegisterConsole();
			}
		}

		#endregion


		// Fires the license checking event until until the connection is logged in.
		private void tmr_LicenseCheck_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Polls login only while a scheduler thread exists and is alive.
			if ((t_SchedulerRun != null) && (t_SchedulerRun.IsAlive))
			{
				this.TSISocket.IsLoggedIn();
			}
		}

		/// <summary>
		/// The null test skips raising the event when there are no subscribers.
		/// </summary>
		protected virtual void ConnectFailedHandler(EventArgs e)
		{
			if (this.OnConnectFailed != null)
				this.OnConnectFailed.Invoke(this, e);
		}

		#region TSI backup methods

		public void BackupConfiguration()
		{

			// Only one backup process runs at a time; a call made while one is running is ignored.
			// A new one starts only when Backup is on, and StopBackupProcess uses the stored
			// result.
			if (this._backupProcess != null && this._backupProcess.IsBackupRunning())
			{
				Trace.TraceEvent("Call to BackupConfiguration(): A previous backup process is still running...");
				return;
			}
			if (this.Backup)
			{
				this._backupProcess = frmTallySystem.mainFormControl.StartBackupAfterUpload(this);
			}
		}

		#region stop backup process
		public void StopBackupProcess()
		{
			// The reference is cleared even when no process was running.
			if (_backupProcess != null && _backupProcess.IsBackupRunning())
			{
				_backupProcess.Stop();
			}
			_backupProcess = null;
		}
		#endregion
		#endregion

		#region public methods

		#region GPI related
		public int CalculateV4211Size(PortDevice virt4211PD)
		{
			int startAddr = 0;
			// The window is 512 addresses from the device's base, or from 0 if the base is not
			// numeric. Any other GPI port device, on any TSI, whose base falls inside the window
			// moves the end to just below it. For example, base 100 gives 100 to 611, another
			// device at 300 cuts it to 200, and one at 100 gives -1. A null device also gives -1.
			int endAddr = startAddr + 512 - 1;

			if (virt4211PD != null)
			{
				if (Utils.IsNumeric(virt4211PD.GPIBaseAddress))
				{
					startAddr = Convert.ToInt32(virt4211PD.GPIBaseAddress);
					endAddr = startAddr + 512 - 1;
				}

				foreach (PortDevice pd in PortDeviceList.gpiPortDeviceList)
				{
					if ((!ReferenceEquals(pd, virt4211PD)) && (Utils.IsNumeric(pd.GPIBaseAddress)))
					{
						int addr = Convert.ToInt32(pd.GPIBaseAddress);
						if (addr <= endAddr && addr >= startAddr)
						{
							endAddr = addr - 1;
						}
					}
				}

				if (endAddr < startAddr)
					return -1;

				return endAddr - startAddr + 1;
			}
			else
			{
				return -1;
			}
		}

		// caller needs to be responsible for detecting a parallel p/p conflict....

		public int CalculateVGPISize()
		{
			// Only this TSI's devices count. The last numeric block of each kind is used, and
			// remainderVGPI is the lowest block of either kind, starting from 4096. Parallel 1000
			// and virtual 3000 give 4096 − 1000 − 2000 = 1096; virtual 500 and parallel 2000 give
			// 1500; virtual 1024 alone gives 3072; parallel alone or neither gives -1.
			int paralleAddrBlockIndex = -1;
			int virtAddrBlockIndex = -1;

			int VGPISize = 0;
			int remainderVGPI = 4096;

			foreach (PortDevice pd in PortDeviceList.gpiPortDeviceList)
			{
				if (ReferenceEquals(pd.TSISystem, this))
				{
					if (pd.Type == PortDeviceType.PARALLEL_4212)
					{
						if (Utils.IsNumeric(pd.ParallelAddressBlock))
						{
							paralleAddrBlockIndex = Convert.ToInt32(pd.ParallelAddressBlock);
							if (paralleAddrBlockIndex < remainderVGPI)
								remainderVGPI = paralleAddrBlockIndex;
						}
					}
					else if (pd.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
					{
						if (Utils.IsNumeric(pd.ParallelAddressBlock))
						{
							virtAddrBlockIndex = Convert.ToInt32(pd.ParallelAddressBlock);
							if (virtAddrBlockIndex < remainderVGPI)
								remainderVGPI = virtAddrBlockIndex;

						}
					}
				}
			}
			if (paralleAddrBlockIndex >= 0)
			{
				if (virtAddrBlockIndex >= 0)
				{
					if (virtAddrBlockIndex > paralleAddrBlockIndex)
					{
						// V4802 is overlapping V4802 device...
						VGPISize = 4096 - remainderVGPI - (virtAddrBlockIndex - paralleAddrBlockIndex);
					}
					else
					{
						VGPISize = paralleAddrBlockIndex - virtAddrBlockIndex;
					}
				}
				else
				{
					VGPISize = -1;
				}
			}
			else if (virtAddrBlockIndex >= 0)
			{
				VGPISize = 4096 - remainderVGPI;
			}
			else
			{
				VGPISize = -1;
			}

			return VGPISize;
		}
		#endregion

		public override string EntryInfo
		{
			get
			{

				// Appends this class's fields to the base text, one "\r\n"-terminated line each;
				// reading Backup here has no side effects.
				return
					base.EntryInfo +
					"Active?: " + this.Active.ToString() + "\r\n" +
					"Backup?: " + this.Backup.ToString() + "\r\n" +
					"Interface #: " + this.InterfaceNumber + "\r\n" +
					"IP Address: " + this.IPAddress + "\r\n" +
					"Serial Number: " + this.SerialNumber + "\r\n" +
					"Platform: " + this.Platform + "\r\n";
			}
		}

		public void IncrementClockTime(int milliseconds)
		{
			// ClockDate is derived again from _clockTime's year, month and day after the call, so
			// it follows _clockTime across a day change.
			_clockTime.AddMilliseconds(milliseconds);
			_clockDate = new DateTime(_clockTime.Year, _clockTime.Month, _clockTime.Day);
		}

		public DateTime ClockDate { get { return _clockDate; } }
		public TCTime ClockTime { get { return _clockTime; } }
		/// <summary>
		/// Also set to false by the 5-second watchdog.
		/// </summary>
		public bool ClockInSync { get { return _clockInSync; } set { _clockInSync = value; } }

		public bool TCSyncToInternalClock { get { return _timeCodeSyncToInternalClock; } }
		public bool TCHoldOnPortFault { get { return _timeCodeHoldOnFault; } }
		public bool TCCompensateDecodeDelay { get { return _timeCodeCompensateDecodeDelay; } }
		public bool TCReferenceGood { get { return _timeCodeReferenceGood; } }
		/// <summary>
		/// Returns -1 until the first YR message.
		/// </summary>
		public int TCDateMode { get { return _timeCodeDateMode; } }

		/// <summary>
		/// Both flags are set by the TSINet receive handler and cleared by the watchdog timer.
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



} // namespace
