/*
 * Keeps a TCP connection to one TSI and exchanges discovery queries with it, raising OnReceive
 * with each reply. StartQuery connects and sends the first query; if repeating is allowed, a timer
 * then resends the query each interval, or sends a buffer queued by SendTSICommand instead. Each
 * send writes the request and starts one asynchronous read into the receive buffer, and
 * ReceiveData copies out the bytes and raises the event. Errors are tracked through the current
 * and previous state and handled by RetryProcess, which either resends or raises OnReceive with
 * null event data so handlers learn the exchange failed.
 */
using System;
using System.Threading;

namespace TallyConsoleApplication.Communication
{
    /// <summary>
    /// Handles communication to TSI via TCP/IP port 10023
    /// </summary>
    public class TCPNetwork
    {
        public delegate void ReceiveDataEventHandler(object sender, ReceiveEventArgs e);        // event to send incoming data during this connection

        /// <summary>
        /// Every reply is read into this instance's 2000-byte buffer, and only the bytes
        /// received are passed to handlers.
        /// </summary>
        private const int RECEIVE_BUFFER_SIZE = 2000;
        /// <summary>
        /// Applies only when the query is not repeating; other failures are reported without a
        /// resend.
        /// </summary>
        private const int MAX_RETRY_COUNT = 2;
        private const int RECIEVE_TIMEOUT = 3000;
        private const int TCP_PORT = 10023;

        /// <summary>
        /// Each instance has its own receive buffer, so replies from different TSIs stay apart.
        /// </summary>
        private byte[] _recvBuffer = new byte[RECEIVE_BUFFER_SIZE];
        private byte[] _sendBuffer = new byte[0];
        private readonly object _tickLock = new object();
        /// <summary>
        /// Set just before BeginRead and cleared when the read completes or the send fails; it is
        /// volatile because timer ticks on pool threads read it.
        /// </summary>
        private volatile bool _readPending;

        private System.Net.Sockets.TcpClient _tcpClient;
        /// <summary>
        /// Set by SendTSICommand and cleared by the next timer tick, which sends _sendBuffer in
        /// place of the discovery query.
        /// </summary>
        private bool _ConfigDirectCommand;

        private string _tsiIPAddress;
        private System.Timers.Timer _queryRepeatTimer;
        private bool _repeatQuery;
        private int _retryCount;
        private TCP_COMMS_STATE _currentState;
        /// <summary>
        /// RetryProcess decides by the state held before ERROR was set, so the ordered SetState
        /// calls below determine whether it resends or reports failure.
        /// </summary>
        private TCP_COMMS_STATE _previousState;

        private int _tsiDiscoveryInterval;

        /// <summary>
        /// Returns IP address associated with this instance
        /// </summary>
        public string TsiIPAddress { get { return _tsiIPAddress; } }

        public event ReceiveDataEventHandler OnReceive;

        public TCPNetwork(string ipAdrs)
        {
            _tcpClient = new System.Net.Sockets.TcpClient();
            _tcpClient.NoDelay = Config.TcpNoDelay;
            _tsiIPAddress = ipAdrs;

            // UdpQueryInterval is in seconds, so 5 becomes 5000 ms; otherwise the timer fires each
            // second.
            if (Config.UseUdpQueryIntval)
                _tsiDiscoveryInterval = Config.UdpQueryInterval * 1000;      // millies
            else
                _tsiDiscoveryInterval = 1000;                                               // timer to wait 1sec
        }

        /// <summary>
        /// Fires when data is received from TSI
        /// </summary>
        /// <param name="e">message data</param>
        protected virtual void OnNetworkDataReceive(ReceiveEventArgs e)
        {
            // RetryProcess calls this with null to report a failed exchange, so handlers must
            // accept a null e.
            if (OnReceive != null)
                OnReceive(this, e);
        }

        /// <summary>
        /// Opens TCP/IP socket, sends WHOISONLINE query and reads TSI response
        /// </summary>
        public void StartQuery(bool repeatAllowed)
        {
            try
            {
                _repeatQuery = repeatAllowed;

                if (_repeatQuery)
                {
                    _queryRepeatTimer = new System.Timers.Timer();
                    _queryRepeatTimer.Interval = _tsiDiscoveryInterval;
                    _queryRepeatTimer.Elapsed += new System.Timers.ElapsedEventHandler(_queryRepeatTimer_Elapsed);
                    _queryRepeatTimer.Start();
                }

                // Connect catches its own failures, so SendData still runs; on an unconnected
                // client GetStream throws, and the exchange ends in ERROR with OnReceive raised
                // with null.
                Connect();
                SendData(UDPControlMessages.DeviceDiscoveryQuery());
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
            }
        }

        public void SendTSICommand(byte[] dataMsg)
        {
            Trace.TraceEvent("TSI: " + TsiIPAddress + " TCP Send Command");

            // Only queued here: the next repeat-timer tick sends it, then waits one second while
            // holding the tick lock, so ticks in that second are skipped.
            _sendBuffer = dataMsg;
            _ConfigDirectCommand = true;
        }

        /// <summary>
        /// Closes network connection
        /// </summary>
        public void StopQuery()
        {
            if (_queryRepeatTimer != null)
                _queryRepeatTimer.Stop();

            if (_tcpClient != null)
            {
                // Nulling the client makes a read that completes after Close return early in
                // ReceiveData, and lets Connect build a new client later.
                _tcpClient.Close();
                _tcpClient = null;
            }
            Trace.TraceEvent(TsiIPAddress + ": TCP/IP Port " + TCP_PORT.ToString() + " Disconnected");
        }

        /// <summary>
        /// Connects to TSI
        /// </summary>
        private void Connect()
        {
            try
            {
                if (_tcpClient == null)
                {
                    _tcpClient = new System.Net.Sockets.TcpClient();
                    _tcpClient.NoDelay = Config.TcpNoDelay;
                }

                if (!_tcpClient.Connected)
                    _tcpClient.Connect(TsiIPAddress, TCP_PORT);

                Trace.TraceEvent(TsiIPAddress + ": TCP/IP Port " + TCP_PORT.ToString() + " Connected");
            }
            catch (Exception e)
            {
                if (TsiIPAddress != null)
                    Utils.WriteErrorLog("Connect fail to " + TsiIPAddress, Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                else
                    Utils.WriteErrorLog("Connect fail (null IP address)", Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);

                Trace.WriteException(e);
            }
        }

        void _queryRepeatTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Overlapping ticks are skipped so only one exchange uses the stream at a time.
            if (!Monitor.TryEnter(_tickLock))
                return;

            try
            {
                // The timer stops on error, but this tick may still send once more.
                if (_currentState == TCP_COMMS_STATE.ERROR)
                    _queryRepeatTimer.Stop();

                // Nothing is sent while the previous reply is still awaited.
                if (_readPending)
                    return;

                if (_ConfigDirectCommand)
                {
                    _ConfigDirectCommand = false;
                    SendData(_sendBuffer);
                    Thread.Sleep(1000);                         // give it one second to respond to continue with query discovery process
                }
                else
                    SendData(UDPControlMessages.DeviceDiscoveryQuery());
            }
            finally
            {
                Monitor.Exit(_tickLock);
            }
        }

        private void SetState(TCP_COMMS_STATE newState)
        {
            _previousState = _currentState;
            _currentState = newState;
        }

        private void SendData(byte[] dataToSend)
        {
            // Recording SEND first means an error here leaves SEND as the previous state, which
            // RetryProcess reports as a failure rather than retrying.
            SetState(TCP_COMMS_STATE.SEND);

            try
            {
                if (_tcpClient != null)
                {
                    System.Net.Sockets.NetworkStream stream = _tcpClient.GetStream();
                    _currentState = TCP_COMMS_STATE.SEND;

                    Trace.TraceEvent("TSI: " + TsiIPAddress + " TCP WHOISONLINE Query");
                    Trace.WriteBytes(dataToSend);

                    stream.Write(dataToSend, 0, dataToSend.Length);
                    stream.ReadTimeout = RECIEVE_TIMEOUT;
                    _readPending = true;
                    // The stream is passed as the async state so that ReceiveData can call EndRead
                    // on it.
                    stream.BeginRead(_recvBuffer, 0, _recvBuffer.Length, new AsyncCallback(ReceiveData), stream);
                }
                else
                {
                    SetState(TCP_COMMS_STATE.ERROR);
                }

            }
            catch (System.Net.Sockets.SocketException e)
            {
                _readPending = false;
                if (e.SocketErrorCode == System.Net.Sockets.SocketError.TimedOut)
                {
                    // STOP is recorded just before ERROR so that RetryProcess sees STOP as the
                    // previous state; it also reports failure without a resend.
                    SetState(TCP_COMMS_STATE.STOP);
                    SetState(TCP_COMMS_STATE.ERROR);
                }
                else
                    SetState(TCP_COMMS_STATE.ERROR);
            }
            catch (Exception e)
            {
                _readPending = false;
                Trace.WriteException(e);
                SetState(TCP_COMMS_STATE.ERROR);
            }
            finally
            {
                // Runs after every send but acts only when the state is ERROR, so a successful
                // send leaves things unchanged.
                RetryProcess();
            }
        }

        private void ReceiveData(IAsyncResult results)
        {
            _readPending = false;

            if (_tcpClient == null)
                return;

            // Setting RECEIVED before reading means a zero-byte read or an EndRead exception
            // leaves RECEIVED as the previous state, the case in which RetryProcess may resend.
            SetState(TCP_COMMS_STATE.RECEIVED);

            try
            {
                System.Net.Sockets.NetworkStream stream = (System.Net.Sockets.NetworkStream)results.AsyncState;
                _currentState = TCP_COMMS_STATE.RECEIVED;

                Trace.TraceEvent("TSI: " + TsiIPAddress + " TCP WHOISONLINE Reply");

                // Only the bytes received in this read are passed to the handler.
                int bytesRead = stream.EndRead(results);
                // A read that returns zero bytes means the remote side closed the connection.
                if (bytesRead == 0)
                {
                    SetState(TCP_COMMS_STATE.ERROR);
                    return;
                }
                byte[] received = new byte[bytesRead];
                Array.Copy(_recvBuffer, received, bytesRead);
                Trace.WriteBytes(received);

                ReceiveEventArgs rcvEventArgs = new ReceiveEventArgs(received);
                OnNetworkDataReceive(rcvEventArgs);
            }
            catch
            {              
                SetState(TCP_COMMS_STATE.ERROR);
            }
            finally
            {
                RetryProcess();
            }
        }

        /// <summary>
        /// Retries transmit attempt if error detected
        /// </summary>
        private void RetryProcess()
        {
            if (_currentState == TCP_COMMS_STATE.ERROR)
            {
                switch (_previousState)
                {
                    case TCP_COMMS_STATE.CONNECT:
                    case TCP_COMMS_STATE.SEND:
                        // Failures before a reply arrived are reported to handlers as a null
                        // event, with no resend.
                        OnNetworkDataReceive(null);
                        break;

                    case TCP_COMMS_STATE.STOP:
                        OnNetworkDataReceive(null);
                        break;

                    case TCP_COMMS_STATE.INIT:
                    case TCP_COMMS_STATE.RECEIVED:
                        // _retryCount is never reset, so a non-repeating instance retries after at
                        // most two receive errors over its lifetime.
                        if ((_repeatQuery == false) && (_retryCount < MAX_RETRY_COUNT))
                        {
                            // The resend goes through SendData, so another failed read comes back
                            // here; the retry limit bounds how long that chain can run.
                            _retryCount += 1;
                            SendData(UDPControlMessages.DeviceDiscoveryQuery());
                        }
                        else
                        {
                            OnNetworkDataReceive(null);
                        }
                        break;

                    default:
                        break;
                }
            }
        }
    }
}
