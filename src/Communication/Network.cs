using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TallyConsoleApplication.Communication
{
	/// <summary>
	/// Owns one TcpClient to a controller. A background thread polls it for received data, and a
	/// timer turns state changes into events.
	/// </summary>
	public class Network 
	{
		public enum TsiNetworkType
		{
			NONE = 0,
			TSINET = 1,
			TSCNET = 2
		}

		/// <summary>
		/// Passed boxed to the receive thread, because the thread entry point is static and takes a
		/// single object.
		/// </summary>
		private struct ReceiveDataThreadParams
		{
			public Network _connection;
			public object _recvLock;
		}

		public TsiNetworkType NetType;
		// the qualified network name this object represents
		public string Name;
		// network connection
		private string _connectHostIP;
		private int _connectHostPort;
		private TcpClient _pNetwork;
		private NetworkStream _pStream;
		private KeepAliveMessageDelegate myKeepAliveDelegate = null;
		private IAsyncResult _asyncResult;
		// events
		
		public event ConnectEventHandler OnConnectFailed;
		public event NetworkConnectEventHandler OnConnect;
		public event NetworkConnectEventHandler OnDisconnect;
		public event NetworkConnectEventHandler OnSignedIn;
		public event ReceiveDataEventHandler OnReceive;

		protected virtual void ConnectHandler(NetworkEventArgs e)
		{
			if (OnConnect != null) 
				OnConnect(this, e);
		}

		protected virtual void ConnectFailedHandler(EventArgs e)
		{
			if (OnConnectFailed != null)
				OnConnectFailed(this, e);
		}

		protected virtual void DisconnectHandler(NetworkEventArgs e)
		{
			if (OnDisconnect != null) 
				OnDisconnect(this, e);
		}

		protected virtual void SignedInHandler(NetworkEventArgs e)
		{
			if (OnSignedIn != null) 
				OnSignedIn(this, e);
		}

		protected virtual void DataReceiveHandler(ReceiveEventArgs e)
		{
			if (OnReceive != null) 
				OnReceive(this, e);
		}

        /// <summary>
        /// Guards only the compare-and-update of _lastConnectState, so each state change raises its
        /// event once even when timer ticks overlap.
        /// </summary>
        private object _triggerNetworkEventLockObject = new object();
		/// <summary>
		/// Responsiblefor managing syncrhonization of recvBuffer
		/// </summary>
		private object _recvLockObject = new object();

        /// <summary>
        /// Starts as DISCONNECTED, so the first observed CONNECTED or LOGGED_IN state fires its
        /// event.
        /// </summary>
        private ConnectState _lastConnectState = ConnectState.DISCONNECTED;

		/// <summary>
		/// Tracks whether the connection is in the process of connecting, TSS only
		/// Did not want to interfere with the tied-in use of IsConnecting() in TSX apps.
		/// </summary>
        private bool _connectingProcess = false;
		private Thread t_DataReceive;
		public bool recvQuitFlag;
		public int sessionID;
		public bool loggedIn = false;
		public bool stopSend = false;
		private byte[] finalBuffer = new byte[0];
		private byte[] recvBuffer = new byte[4096];
		private byte[] txBuffer = new byte[1500]; // maximum UDP (non IP-fragmented)
		private int txBufferPut = 0;
		private System.Timers.Timer ConnectivityTimer;
		private System.Timers.Timer KeepAliveTimer;

		private static double KeepAliveMessageTimeout = 1000; // 1 Second
		private bool _connecting = false;

        private ManualResetEvent _licenseWaitEvent = new ManualResetEvent(false);
        private ManualResetEvent _zzregResetEvent = new ManualResetEvent(false);
        public delegate void KeepAliveMessageDelegate();

        #region *---------- Public --------------*

        /// <summary>
        /// Starts the receive thread at once. The thread loops harmlessly until a client is
        /// connected, and it runs until Stop sets recvQuitFlag.
        /// </summary>
        public Network(TsiNetworkType type)
		{
			this.NetType = type;
			recvQuitFlag = false;
			loggedIn = false;
			_connecting = false;
			ConnectivityTimer = new System.Timers.Timer();
			ConnectivityTimer.Elapsed +=new System.Timers.ElapsedEventHandler(ConnectivityTimer_Elapsed);
			ConnectivityTimer.Interval = 250; // 1/4 second
			KeepAliveTimer = new System.Timers.Timer();
			KeepAliveTimer.Elapsed += new System.Timers.ElapsedEventHandler(KeepAliveTimer_Elapsed);
			KeepAliveTimer.Interval = KeepAliveMessageTimeout;
			/* ----
			 * Network stuff
			 * Assume this is TCP/IP for now
			 */
			// Create a reception thread
			ReceiveDataThreadParams p;
			p._connection = this;
			p._recvLock = _recvLockObject;
			t_DataReceive = new Thread(new ParameterizedThreadStart(CheckForReceiveData));
			t_DataReceive.IsBackground = true; // thread will terminate itself when the TSX/TSS application shuts down
			t_DataReceive.Start(p);
		}

		private void KeepAliveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
            // Runs on a timer thread; a keep-alive is sent only in the LOGGED_IN state.
            Trace.TraceEvent3("Send Keep alive @ " + Name);
            ConnectState state;
            state = GetConnectState();
            if (state == ConnectState.LOGGED_IN)
            {
				Utils.WriteDebugOutput23($"{Utils.__FUNCTION__("KeepAliveTimer_Elapsed")} {Utils.__LINE__()} port={_connectHostPort} (connected) ", true);
				// some TSX keep-alives (hello command?)
				SendKeepAliveCommand();
            }
            else
            {
				Utils.WriteDebugOutput23($"{Utils.__FUNCTION__("KeepAliveTimer_Elapsed")} {Utils.__LINE__()} port={_connectHostPort} state={state.ToString()} ", true);
				Trace.Write("Send Keep alive failed @ " + Name + " " + state.ToString());
            }
        }

        public void SetKeepAliveCommand(KeepAliveMessageDelegate k)
        {
			Utils.WriteDebugOutput23($"{Utils.__FUNCTION__("SetKeepAliveCommand")} {Utils.__LINE__()} ", true);
			// Replaces any delegate set earlier; only one keep-alive sender is kept.
			this.myKeepAliveDelegate = new KeepAliveMessageDelegate(k);
        }

        private void SendKeepAliveCommand()
        {
			Utils.WriteDebugOutput23($"{Utils.__FUNCTION__("SendKeepAliveCommand")} {Utils.__LINE__()} port={_connectHostPort} ", true);
			// if we have a keep-alive method, invoke it to send a keep-alive command and bypass unnecessary reception
			if (this.myKeepAliveDelegate != null)
            {
				Utils.WriteDebugOutput23($"{Utils.__FUNCTION__("SendKeepAliveCommand")} {Utils.__LINE__()} port={_connectHostPort} ", true);
				this.myKeepAliveDelegate.Invoke();
            }
        }

        /// <summary>
        /// Join blocks until the receive loop sees recvQuitFlag, which can take up to
        /// Config.NetworkDelay after the flag is set. On the receive thread itself (an OnReceive
        /// handler) there is no Join: the loop ends when the handler returns. The constructor is
        /// the only place the thread is started, so a Network cannot receive again after Stop.
        /// </summary>
        public void Stop()
		{
			recvQuitFlag = true;
			if(t_DataReceive.IsAlive && Thread.CurrentThread != t_DataReceive)
				t_DataReceive.Join();
			ConnectivityTimer.Stop();
			KeepAliveTimer.Stop();
		}

		/// <summary>
		/// Turns escaped input back into raw bytes. A backslash followed by two hex digits becomes
		/// one byte, for example "\1B" becomes 0x1B; every other byte is copied as is. Only the
		/// first bytesRead bytes are looked at.
		/// </summary>
		private static byte[] DecodeExtendedASCII(byte[] buffer, int bytesRead)
		{
			int i;
			byte[] decodedMessage = new byte[0];
			string hexString;
			int hex;
            for (i = 0; i < bytesRead && i < buffer.Length; i++)
            {
                if (buffer[i] == '\\')
                {
                    // A backslash needs two more bytes after it. If the read ends inside an
                    // escape, the rest of this read is dropped rather than carried into the next
                    // read.
                    if (i + 2 >= bytesRead || i + 2 >= buffer.Length)
                    {
                        Trace.LogError("Incomplete extended ASCII sequence at end of receiving buffer.  Ignoring...");
                        break;
                    }
                    // we have encountered an extended ASCII converter marker - now
                    // decode the next 2 (still printable ASCII) characters and convert
                    // to a 'vanilla' (8-bit unsigned) character value to append to our
                    // packet - this is a similar scheme to that used for URL encoding
                    hexString = ((char)buffer[i + 1]).ToString() + ((char)buffer[i + 2]).ToString();
                    // A bad hex pair is logged and skipped, so those three input bytes produce no
                    // output byte.
                    try
                    {
                        hex = Convert.ToInt32(hexString, 16);
                        ArrayOps.ByteAppend(ref decodedMessage, (byte)hex);
                    }
                    catch
                    {
						Trace.LogError("Invalid 2-digit hex characters (\\" + hexString + ") in receiving buffer.  Ignoring...");
                    }
                    i += 2;
                }
                else
                {
                    ArrayOps.ByteAppend(ref decodedMessage, buffer[i]);
                }
            }
			return decodedMessage;
		}
		
		/// <summary>
		/// Used by Thread.  Constantly checks for new data and grabs it if it is there, and parses it
		/// </summary>
		/// <param name="parameters"></param>
		public static void CheckForReceiveData(object parameters)
		{
			int loopStep = 0; // outer loop burst control
			int loopStep2 = 0; // inner loop burst control
			int byteLength;
			ReceiveDataThreadParams parms = (ReceiveDataThreadParams)parameters;
			Trace.LogError("CheckForReceiveData:" + parms._connection.Name + " (" + parms._connection.ConnectionPort.ToString() + ")");
			// Both the inner and the outer loop sleep every Config.NetworkBurst iterations, so
			// that an idle connection or a burst of data does not spin a core.
			while(!parms._connection.recvQuitFlag)
			{
				try
				{
					// Protect against bad reads, cannot lock in smaller tighter loop below
					// as it effects performance
					lock(parms._recvLock)
					{
						if(parms._connection.TCPClient != null &&
							parms._connection.TCPClient.Client != null && 
							parms._connection.TCPClient.Connected)
						{
							NetworkStream ns = parms._connection.TCPClient.GetStream();
							byte[] msg;
							while (ns.DataAvailable)
							{
								// Each read is decoded on its own, so an escape split across two
								// reads is lost (see DecodeExtendedASCII).
								byteLength = ns.Read(parms._connection.recvBuffer, 0, parms._connection.recvBuffer.Length);
								byte[] tmp = new byte[parms._connection.finalBuffer.Length];
								parms._connection.finalBuffer.CopyTo(tmp, 0); // preserve decoded packet received
								msg = DecodeExtendedASCII(parms._connection.recvBuffer, byteLength); // decode new data into temp msg
								parms._connection.finalBuffer = new byte[parms._connection.finalBuffer.Length + msg.Length];
								tmp.CopyTo(parms._connection.finalBuffer, 0); // copy back preserved decoded packet
								System.Array.Copy(msg, 0, parms._connection.finalBuffer, tmp.Length, msg.Length); // join new packet
								msg = null;
								tmp = null;
								if (++loopStep >= Config.NetworkBurst)
								{
									Thread.Sleep(Config.NetworkDelay);									
									loopStep = 0;
								}
							}
							if (parms._connection.finalBuffer.Length > 0)
							{
								Trace.TraceEvent("Received msg length " + parms._connection.finalBuffer.Length.ToString() + ": ");
								Trace.WriteBytes(parms._connection.finalBuffer);
								// OnReceive handlers run on this thread while the receive lock is
								// held, so a handler that calls IsConnected from another thread
								// waits until the handler returns.
								MessageSplice(parms, ref parms._connection.finalBuffer);
							}
						}
						else
						{
							Trace.LogError3(parms._connection.Name + " (" + parms._connection.ConnectionPort.ToString() + ") null / not connected - connection lost during receive check (1) ?");
						}
					}
				}
				catch
				{
					Trace.LogError3(parms._connection.Name + " (" + parms._connection.ConnectionPort.ToString() + ") null / not connected - connection lost during receive check (2) ?");
				}
				if (++loopStep2 >= Config.NetworkBurst)
				{
					Thread.Sleep(Config.NetworkDelay);										
					loopStep2 = 0;
				}
			}
		}

		/// <summary>
		/// Splits msg at each 0x03 byte and raises one event per message, including the 0x03. For
		/// example, with bytes A B 03 C, one event carries "A B 03" and msg is left holding "C".
		/// With no 0x03 present, lastIndex stays -1 and msg is kept whole.
		/// </summary>
		private static void MessageSplice(ReceiveDataThreadParams e, ref byte[] msg)
		{	
			int currentIndex = 0, lastStart = 0, lastIndex = -1;
			if (msg.Length !=0)
			{
				while (currentIndex < msg.Length)
				{
					if (msg[currentIndex] == 0x03)
					{
						lastIndex = currentIndex;
						byte[] splicedMsg = new byte[lastIndex - lastStart + 1];
						System.Array.Copy(msg, lastStart, splicedMsg, 0, splicedMsg.Length);
						ReceiveEventArgs eventArgs = new ReceiveEventArgs(splicedMsg);
						e._connection.DataReceiveHandler(eventArgs);
						lastStart = currentIndex + 1;
					}
					currentIndex++;
				}
				byte[] splicedMsg2 = new byte[msg.Length - (lastIndex + 1)];
				System.Array.Copy(msg, lastIndex + 1, splicedMsg2, 0, splicedMsg2.Length);
				msg = splicedMsg2;
			}
		}

		/// <summary>
		/// we trigger network events here
		/// </summary>
		private void TriggerNetworkStateEvents()
		{
			// The state is read before the lock is taken because reading it polls the socket. Two
			// callers can therefore read different states, and the last one to take the lock wins.
			ConnectState currState = this.GetConnectState();
			
			System.Threading.Monitor.Enter(this._triggerNetworkEventLockObject);
			if(currState != this._lastConnectState)
			{
				Trace.TraceEvent(this._connectHostIP.ToString() + ":" + this._connectHostPort.ToString() + "  -  Connectivity state changed...  currentstate = " + currState.ToString() + "   last state = " + this._lastConnectState.ToString());
				ConnectState oldState = this._lastConnectState;
				this._lastConnectState = currState;
				System.Threading.Monitor.Exit(this._triggerNetworkEventLockObject);

				// A drop from LOGGED_IN to CONNECTED counts as a disconnect, not a new connect.
				if(oldState == ConnectState.LOGGED_IN && currState == ConnectState.CONNECTED)
				{
					// The ZZREG event is set only while LOGGED_IN and reset on every other
					// transition, so waiters block until sign-in happens again.
					this._zzregResetEvent.Reset();
					NetworkEventArgs eventArgs = new NetworkEventArgs(currState);
					this.DisconnectHandler(eventArgs);
				}
				else if( currState == ConnectState.CONNECTED)
				{
					this._zzregResetEvent.Reset();
					NetworkEventArgs eventArgs = new NetworkEventArgs(currState);
					this.ConnectHandler(eventArgs);
				}
				else if(currState == ConnectState.DISCONNECTED)
				{
					this._zzregResetEvent.Reset();
					NetworkEventArgs eventArgs = new NetworkEventArgs(currState);
					this.DisconnectHandler(eventArgs);
				}
				else if(currState == ConnectState.LOGGED_IN)
				{
					this._zzregResetEvent.Set();
					NetworkEventArgs eventArgs = new NetworkEventArgs(currState);
					this.SignedInHandler(eventArgs);
				}
			}
			else // states are identical
			{
				System.Threading.Monitor.Exit(this._triggerNetworkEventLockObject);
			}
		}
		
		/// <summary>
		/// The e argument may be null, because ConnectedSession calls this handler directly.
		/// </summary>
		private void ConnectivityTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			TriggerNetworkStateEvents();
		}

		public string ConnectionIPAddress
		{
			get
			{
				return _connectHostIP;
			}
		}

		public int ConnectionPort
		{
			get
			{
				return _connectHostPort;
			}
		}

        public TcpClient TCPClient
        {
            get
            {
                return _pNetwork;
            }
        }
        #endregion

        #region *---------Public Conditional Return ----------*
        /// <summary>
        /// The connection counts as down when the socket is readable yet has 0 bytes available,
        /// which is how a closed peer shows up. Poll waits up to 1000 microseconds.
        /// </summary>
        public bool IsConnected()
        {
            // While a Connect is pending, the link is reported as not connected, so
            // GetConnectState reports CONNECTING rather than a false DISCONNECTED.
            if (this._pNetwork == null || this._pNetwork.Client == null || IsConnecting())
                return false;
            bool bPollOk = false;
            bool bAvailOk = false;
            bool bReturn;
            try
            {
                // Client.Poll: Returns false if data is available for reading; true if connections have been closed, reset, or terminated;
                // otherwise, returns true.  This is a little EXPENSIVE for a connectivity check, however, do not autoamtatically send
                // a 'little' ping request on a connectied socket.
                lock (this._recvLockObject)
                {
                    bPollOk = this._pNetwork.Client.Poll(1000, SelectMode.SelectRead);
                    bAvailOk = (this._pNetwork.Client.Available == 0);
                }
            }
            catch (SocketException)
            {
                Trace.LogError("IsConnected(): Socket exception detected");
                bReturn = false;
                return bReturn;
            }
            catch (System.ObjectDisposedException)
            {
				Utils.WriteDebugOutput24($"{Utils.__FUNCTION__("IsConnected")} {Utils.__LINE__()}", true);
                bReturn = false;
                return bReturn;
            }
            catch (Exception e)
            {
				Trace.WriteException(e, false, false, "", "", "");
				Utils.WriteDebugOutput24($"{Utils.__FUNCTION__("IsConnected")} {Utils.__LINE__()}", true);
                bReturn = false;
                return bReturn;
            }
            bReturn = (bPollOk && bAvailOk) ? false : true;
			if (!bReturn)
				Utils.WriteDebugOutput24($"{Utils.__FUNCTION__("IsConnected")} {Utils.__LINE__()} readable={bPollOk} noData={bAvailOk} ", true);
			
			return bReturn;

        }

        public bool IsLoggedIn()
        {
            if (!IsConnected())
                return false;

            return loggedIn;
        }

        /// <summary>
        /// The order matters: CONNECTING is checked first, then the socket, then loggedIn. loggedIn
        /// counts only while the socket is up.
        /// </summary>
        public ConnectState GetConnectState()
        {
            if (IsConnecting())
                return ConnectState.CONNECTING;

            if (IsConnected())
            {
                if (loggedIn)
                    return ConnectState.LOGGED_IN;
                else
                    return ConnectState.CONNECTED;
            }
            Utils.WriteDebugOutput24($"{Utils.__FUNCTION__("GetConnectState")} {Utils.__LINE__()} (DISCONNECTED) {_connectHostIP}:{_connectHostPort} ", true);
			return ConnectState.DISCONNECTED;
        }

        public bool IsConnecting()
        {
            return (this._connectingProcess && this._connecting);
        }

        /// <summary>
        /// Stop ends the receive thread for good, and this object cannot restart it, so a Network
        /// cannot receive after Disconnect.
        /// </summary>
        public void Disconnect()
        {
			Utils.WriteDebugOutput23($"{Utils.__FUNCTION__("Disconnect")} {Utils.__LINE__()} {_connectHostPort} ", true);
			// Set before the check below, so a connect still pending closes in ConnectedSession.
			recvQuitFlag = true;
			if (this._pNetwork != null && this.GetConnectState() != ConnectState.DISCONNECTED)
            {
				_connecting = false;
				if (this._pNetwork.Client != null && IsConnected())
				{
					this._pNetwork.Client.Close();
				}
				this.loggedIn = false;
				Trace.LogError(this._connectHostIP + ":" + this._connectHostPort.ToString() + " disconnected");
            }
            this.Stop();
            this.TriggerNetworkStateEvents();
        }

        #endregion

		#region *---------Asynchronous Network Methods----------*
		public IAsyncResult GetAsyncResult()
		{
			return this._asyncResult;
		}

		/// <summary>
		/// Blocks for up to timeout milliseconds. _connecting stays false here, so IsConnecting
		/// never reports true for this path. Failures are logged, not thrown to the caller.
		/// </summary>
		public void NonAsyncConnect(string IP, int port, int timeout)
		{
			this._connectingProcess = true;
			this._connectHostIP = IP;
			this._connectHostPort = port;
			Utils.WriteDebugOutput24($"{Utils.__FUNCTION__("NonAsyncConnect")} {Utils.__LINE__()} {IP.ToString()}:{port.ToString()} conProc={_connectingProcess} ", true);

			try
			{
				if (this._pNetwork != null)
				{
					// Closes the previous client before a new one replaces it. Client is null
					// once a timed-out Connect has closed that client.
					if (this._pNetwork.Client != null)
						this._pNetwork.Client.Close();
					this._pNetwork.Close();
				}
				Trace.TraceEvent("Initiating synchronous connect request to " + IP + ":" + port.ToString() + " ...");
				// create a network TCP/IP client
				this._pNetwork = new TcpClient();
				this._pNetwork.NoDelay = Config.TcpNoDelay;
				IAsyncResult connectResult = this._pNetwork.BeginConnect(IP, port, null, null);
				this._asyncResult = connectResult;
				this._connecting = false;
				bool success = connectResult.AsyncWaitHandle.WaitOne(timeout, true);
				if (!success)
				{
					this._pNetwork.Client.Close();
					ConnectFailedHandler(new EventArgs());
					throw new Exception("Unable to connect to " + IP + ":" + port.ToString() + " within the given timeout");
				}
				this._pStream = this._pNetwork.GetStream();
				this._pStream.ReadTimeout = 10000;
				this._pStream.WriteTimeout = 10000;
				this.sessionID = 3;
				this.ConnectivityTimer.Start();
				this.KeepAliveTimer.Start();
				this._connecting = false;
			}
			catch (Exception e)
			{
				Trace.WriteException(e, false, false, "", "", "");
			}
			this._connectingProcess = false;
			Utils.WriteDebugOutput24($"{Utils.__FUNCTION__("NonAsyncConnect")} {Utils.__LINE__()} {IP.ToString()}:{port.ToString()} conProc={_connectingProcess} ", true);
		}

		/// <summary>
		/// Returns at once. ConnectedSession finishes the connection on success, and
		/// CheckConnectionTimeout closes the client after Config.ConnectTimeout.
		/// ConnectCallbackFunc runs only after a successful connect.
		/// </summary>
		public void Connect(string IP, int port, System.Action ConnectCallbackFunc = null, string fnc = null, string line = null)
		{
			this._connectingProcess = true;
			this._connectHostIP = IP;
			this._connectHostPort = port;
			Utils.WriteDebugOutput24($"{fnc} {line} {IP.ToString()}:{port.ToString()} conProc={_connectingProcess} ", true);
			try
			{
				if (this._pNetwork != null)
				{
					if (this._pNetwork.Client != null)
						this._pNetwork.Client.Close();
					this._pNetwork.Close();
				}
				Utils.WriteDebugOutput23($"{Utils.__FUNCTION__("Connect")} {Utils.__LINE__()} port={port} ", true);
				Trace.TraceEvent("Initiating connect request to " + IP + ":" + port.ToString() + " ...");
				Utils.WriteDebugOutput06($"{Utils.__FUNCTION__()} {Utils.__LINE__()} Initiating connect request to " + IP + ":" + port.ToString() + "...");
				// create a network TCP/IP client
				this._pNetwork = new TcpClient();
				this._pNetwork.NoDelay = Config.TcpNoDelay;
				// Must be set before BeginConnect so IsConnecting is true for the whole pending
				// period; _connectingProcess was set above for the same reason.
				this._connecting = true;
				Utils.WriteDebugOutput06($"{Utils.__FUNCTION__()} {Utils.__LINE__()} Initiating sync request to " + IP + ":" + port.ToString() + "...");
				this._asyncResult = this._pNetwork.BeginConnect(this._connectHostIP, this._connectHostPort, new AsyncCallback(ConnectedSession), ConnectCallbackFunc);
				Utils.WriteDebugOutput06($"{Utils.__FUNCTION__()} {Utils.__LINE__()} connectResult: " + _asyncResult.IsCompleted.ToString() + " " + _asyncResult.CompletedSynchronously.ToString());

				Task.Factory.StartNew(() => CheckConnectionTimeout(this._asyncResult, IP, port.ToString()));
			}
			catch (Exception e)
			{
				Trace.WriteException(e, false, false, "", "", "");
			}
		}


		/* ------
		 * This is the async handler for connect
		 */
		private void ConnectedSession(IAsyncResult ar)
		{
			try
			{
				if (this._pNetwork != null && this._pNetwork.Client != null && this.recvQuitFlag)
				{
					// Stopped while the connect was pending (the other channel refused): the
					// connection made after all is closed again.
					this._pNetwork.Close();
				}
				else if (this._pNetwork != null && this._pNetwork.Client != null)
				{
					this._pNetwork.EndConnect(ar);
					this._pStream = this._pNetwork.GetStream();
					this._pStream.ReadTimeout = 10000;
					this._pStream.WriteTimeout = 10000;
					Random r = new Random();
					this.sessionID = 3;

					Trace.TraceEvent("Connected to TSI at " + this._connectHostIP.ToString() + ":" + this._connectHostPort.ToString() + " with session ID " + this.sessionID.ToString());
					this._connecting = false;
					Trace.TraceEvent("TSI " + this._connectHostIP + ":" + this._connectHostPort.ToString() + " connecting state is " + this._connecting.ToString());
					// Raises the connect event at once instead of waiting up to 250 ms for the
					// first timer tick.
					this.ConnectivityTimer_Elapsed(this, null);
					if (ar.AsyncState != null)
						((System.Action)ar.AsyncState)();

					this.ConnectivityTimer.Start();
					this.KeepAliveTimer.Start();
				}
				else
				{
					this.ConnectFailedHandler(new System.EventArgs());
					Trace.LogError("Could not establish connection to " + this._connectHostIP.ToString() + ":" + this._connectHostPort.ToString());
				}
			}
			catch (Exception ex)
			{
				this.ConnectFailedHandler(new System.EventArgs());
				Trace.WriteException(ex, false, false, "", "", "");
			}
			this._connectingProcess = false;
		}

		/// <summary>
		/// used as a thread to monitor the connect request, raise an event if no connection is made in X time.
		/// </summary>
		/// <param name="ar"></param>
		private void CheckConnectionTimeout(IAsyncResult ar, string _connectHostIP, string _connectHostPort)
		{
			// On timeout, closing the client makes the pending BeginConnect complete, and
			// ConnectedSession then reports the failure.
			if (!ar.AsyncWaitHandle.WaitOne(Config.ConnectTimeout))
			{
				this._pNetwork.Close();
				Trace.LogError("Connection timed-out while attempting to connect to " + _connectHostIP + ":" + _connectHostPort);
				Utils.WriteDebugOutput06($"{Utils.__FUNCTION__()} {Utils.__LINE__()} connect timeout " + Config.ConnectTimeout + " on " + _connectHostIP + " " + _connectHostPort);
				this._connectingProcess = false;
				this._connecting = false;
				Utils.WriteDebugOutput24($"{Utils.__FUNCTION__("CheckConnectionTimeout")} {Utils.__LINE__()} {_connectHostIP}:{_connectHostPort} ", true);
			}
			else
			{
				Utils.WriteDebugOutput06($"{Utils.__FUNCTION__()} {Utils.__LINE__()} connected on " + _connectHostIP + " " + _connectHostPort);
			}
			// Touches the main form from a pool thread, whether or not the connect succeeded.
			frmTallySystem.mainFormControl.UpdateConnectionMenu();
		}

		/// <summary>
		/// Writes straight to the stream and skips txBuffer. On failure it disconnects, which also
		/// stops the receive thread.
		/// </summary>
		public bool SendAlways(byte[] buffer)
		{
			// Write the buffer to the network stream
			try
			{
				this._pStream.Write(buffer, 0, buffer.Length);
				// Sets the keep-alive interval to 3 s after a direct write, where other sends set
				// it to KeepAliveMessageTimeout (1 s).
				this.KeepAliveTimer.Interval = 3000; // reset keep-alives to some reasonable time - post flushing
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteException(e, false, false, "", "", "");
				Trace.LogError(Name + " OnDisconnect null? " + (this.OnDisconnect == null).ToString());
				Disconnect();
			}
			return false;
		}

		/* ------
		 * This method sends diagnostic messages to the TSI
		 */
		public bool Flush(string fnc, string line)
		{
			if (Config.DisablePacketStuffing)
				return true;
			// Write the buffer to the network stream
			try
			{
				if (this.txBufferPut > 0)
				{
					this.KeepAliveTimer.Interval = KeepAliveMessageTimeout; // no keep-alives needed while connected
					this._pStream.Write(this.txBuffer, 0, this.txBufferPut);
					this.txBufferPut = 0;
				}
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteException(e, false, false, "", "", "");
				Trace.LogError(Name + " OnDisconnect null? " + (this.OnDisconnect == null).ToString());
				Disconnect();
			}
			return false;
		}

		/* ------
		 * This method sends diagnostic messages to the TSI
		 */
		public bool Send(byte[] buffer)
		{
			if (Config.DisablePacketStuffing)
			{
				// The result of SendAlways is ignored, so this always reports success.
				SendAlways(buffer);
				return true;
			}
			// txBuffer grows for a message that does not fit; a Flush happens at 1000.
			if (this.txBufferPut + buffer.Length > this.txBuffer.Length)
				Array.Resize(ref this.txBuffer, this.txBufferPut + buffer.Length);
			Array.Copy(buffer, 0, this.txBuffer, this.txBufferPut, buffer.Length);
			this.txBufferPut += buffer.Length;
			this.KeepAliveTimer.Interval = KeepAliveMessageTimeout; // no keep-alives needed while connected
			if (this.txBufferPut < 1000)
				return true;
			return Flush($"{Utils.__FUNCTION__()}", $"{Utils.__LINE__()}");
		}

		/* ------
		 * This method sends diagnostic messages to the TSI
		 */
		public bool SendImmediate(byte[] buffer)
		{
			if (Config.DisablePacketStuffing)
			{
				SendAlways(buffer);
				return true;
			}
			if (this.txBufferPut + buffer.Length > this.txBuffer.Length)
				Array.Resize(ref this.txBuffer, this.txBufferPut + buffer.Length);
			Array.Copy(buffer, 0, this.txBuffer, this.txBufferPut, buffer.Length);
			this.txBufferPut += buffer.Length;
			this.KeepAliveTimer.Interval = KeepAliveMessageTimeout; // no keep-alives needed while connected
			return Flush($"{Utils.__FUNCTION__()}", $"{Utils.__LINE__()}");
		}

		/* ------
		 * This method receives messages from the TSI (not always just diagnostic)
		 */
		public int Receive(ref byte[] returnBuffer)
		{
			byte[] tmp = new byte[0];
			byte[] returnBuf2 = new byte[0];
			try
			{
				int byteLength;
				do
				{
					byteLength = this._pStream.Read(returnBuffer, 0, returnBuffer.Length);
					if (byteLength > 0)
					{
						tmp = new byte[returnBuf2.Length];
						returnBuf2.CopyTo(tmp, 0);
						returnBuf2 = new byte[returnBuf2.Length + byteLength];
						tmp.CopyTo(returnBuf2, 0);
						Array.Copy(returnBuffer, 0, returnBuf2, tmp.Length, byteLength);
					}
					else
					{
						return -1;
					}
				}
				while (this._pStream.DataAvailable);
				returnBuffer = returnBuf2;
				// Returns the size of the last read only, not the total; use returnBuffer.Length
				// for the total.
				return byteLength;
			}
			catch(Exception ex)
			{
				Trace.WriteException(ex, false, false, "", "", "");
				this.Disconnect();
			}
			return -1;
		}
		#endregion

		#region *---------Static Public----------*
		/* 
		 * This is primarily used on pre-startup situations to detemrine if any communication
		 * with the known TSI is possible, and if so, does it have the TSX within reach.
		 * This can only determined our external network connectivity, not actual 
		 * TSI registration or readiness (normally handled by TSS)
		 */
		public static int TSIPortTest(string TsiIPAddress)
		{
			return PortTest(TsiIPAddress, Config.RedisTsiConnectPort, Config.TSIConnectPort);
		}

		/// <summary>
		/// Performs no network test and always returns the configured port.
		/// </summary>
		public static int TSCPortTest(string TsiIPAddress)
		{
			return Config.TSCNetConnectPort; 
		}

		private static int PortTest(string TsiIPAddress, int redisModePort, int legacyModePort)
		{
			int port = 0;
			TcpClient testPort = new TcpClient();
			for (int i = 0; i < 2; i++) // always prefer the Redis port connection
			{
				int testPortInt = (i == 0) ? redisModePort : legacyModePort;
				if (!testPort.Connected)
				{			
					try
					{
						testPort.Connect(TsiIPAddress, testPortInt);
					}
					catch (Exception) { }
				}
				if (testPort.Connected)
				{
					testPort.Close();
					port = testPortInt;
					break;
				}
			}
			return port;
		}
		#endregion

		public ManualResetEvent GetZZREGManualResetEvent()
		{
			return this._zzregResetEvent;
		}

		public ManualResetEvent GetLicenseWaitEvent()
		{
			return this._licenseWaitEvent;
		}
	}

	public class NetworkEventArgs : System.EventArgs
	{
		private ConnectState _connectionState;

		public NetworkEventArgs(ConnectState state)
		{
			this._connectionState = state;
		}

		public ConnectState ConnectionState
		{
			get
			{
				return _connectionState;
			}
		}
	}

	public class ReceiveEventArgs: EventArgs
	{
		private byte[] receivedData;

		public ReceiveEventArgs(byte[] data)
		{
			this.receivedData = data;
		}

		public byte[] ReceivedData
		{
			get
			{
				return this.receivedData;
			}
			set
			{
				this.receivedData = value;
			}
		}
	}
}
