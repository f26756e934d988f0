/*
 * Queues outgoing messages from any thread and drains them on a send loop that transmits each one
 * over its own connection. SendMessage escapes the payload, wraps it in a Message and queues it
 * under lockQueue, putting CONNECT_TSI and REGISTER_CONSOLE at the front. Start, given the struct
 * from GetInitObject, takes the head message, checks its connection using a cached, time-limited
 * result, and then acts by command. Control commands go out through SendImmediate, the
 * configuration start and end commands toggle sendTSIConfiguration and raise events, backup is
 * handed to the scheduler's TSI system, and the rest go through Send with progress updates. Stop
 * ends the loop, and Cancel empties both the scheduler and this queue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace TallyConsoleApplication.Communication
{
    /// <summary>
    /// Carries no data; the events only signal that something happened.
    /// </summary>
    public class MessageSendEventArgs : EventArgs
    {
        public MessageSendEventArgs()
        {
        }
    }

    public class MessageSend
    {
        /// <summary>
        /// Passed as the object parameter of Start so the send loop can reach both the scheduler
        /// and the sender; the constructor fills it in.
        /// </summary>
        public struct MessageSendInitObject
        {
            public MessageScheduler messageScheduler;
            public MessageSend messageSender;
        }

        /// <summary>
        /// messageSender here refers to this same instance, so Start works on this object's queue
        /// and fields through it.
        /// </summary>
        MessageSendInitObject initObject;

        /// <summary>
        /// Pending messages; index 0 is the next to send. Inserts, appends, removals and clears are
        /// all made under lockQueue.
        /// </summary>
        public List<Message> sendQueue;
        public object lockQueue = new object();
        /// <summary>
        /// Read at the top of each Start pass; once set, the loop finishes its current pass and
        /// then exits.
        /// </summary>
        public bool sendQuitFlag;
        /// <summary>
        /// True from a START_TSI_CONFIG send until END_TSI_CONFIG, Cancel or a missing connection;
        /// the first failure while it is set raises FailedSendingConfig and clears it, so that
        /// event fires once per configuration run.
        /// </summary>
        public bool sendTSIConfiguration;
        /// <summary>
        /// Written by the send loop and by Cancel; once CANCELLED, the per-message progress updates
        /// in Start no longer overwrite it.
        /// </summary>
        public ProgressState progressState;
        /// <summary>
        /// Set to 0 on connect, on configuration start and on disconnect, and to
        /// msgIndex*100/msgTotal after each successful progress-tracked send.
        /// </summary>
        public int progressPercent;


        /// <summary>
        /// FinishedSendingConfig and FailedSendingConfig are raised on the thread running Start;
        /// NotifyMsgSend is raised on the thread that called SendMessage.
        /// </summary>
        public event MessageSendHandler FinishedSendingConfig;
        public event MessageSendHandler FailedSendingConfig;
        public event MessageSendHandler NotifyMsgSend;


        public MessageSend(MessageScheduler scheduler)
        {
            sendQueue = new List<Message>();
            initObject.messageScheduler = scheduler;
            initObject.messageSender = this;
        }


        /// <summary>
        /// Only sets the flag; the loop notices it at its next pass, so one message in progress may
        /// still be sent.
        /// </summary>
        public void Stop()
        {
            sendQuitFlag = true;
        }

        /// <summary>
        /// Returns a copy of the struct, but its messageSender reference still points to this
        /// instance.
        /// </summary>
        public MessageSendInitObject GetInitObject()
        {
            return (initObject);
        }


        /// <summary>
        /// Same as the full overload with debug output for this call turned off.
        /// </summary>
        public void SendMessage(
            Network connectionSource,
            MessageScheduler.MessageCommand cmd,
            byte[] s,
            MessageScheduler.MessageProgress progress,
            bool waitForResponse
        )
        {
            SendMessage(connectionSource, cmd, s, progress, waitForResponse, false);
        }


        /// <summary>
        /// Builds a Message from the arguments, escapes the payload and queues it. It does not
        /// wait; the Start loop sends it later.
        /// </summary>
        public void SendMessage(
            Network connectionSource,
            MessageScheduler.MessageCommand cmd,
            byte[] s,
            MessageScheduler.MessageProgress progress,
            bool waitForResponse,
            bool DebugThis
        )
        {
            Message msg = new Message();

            msg.connectionSource = connectionSource;
            msg.cmd = cmd;
            msg.buffer = s;
            msg.progress = progress;
            msg.waitForResponse = waitForResponse;

            Utils.WriteDebugOutput05(1, true, string.Format("{0} ", Utils.__FUNCTION__("SendMessage")), DebugThis);
            if (connectionSource != null)
                Utils.WriteBytes1(1, string.Format("{0} {1} {2} ", connectionSource.Name, connectionSource.ConnectionIPAddress, connectionSource.ConnectionPort.ToString()), s, Utils.__FUNCTION__("SendMessage"), Utils.__LINE__(), true);
            // Escaping: a backslash byte or any byte above 127 becomes a backslash followed by two
            // lower-case hex digits, and other bytes are copied unchanged. For example, bytes 0x41
            // 0x5C 0xC8 become the text A\5c\c8, so a literal backslash can't be confused with an
            // escape.
            if (s != null)
            {
                // The output grows one byte or one escape at a time. It replaces msg.buffer only
                // after the whole payload has been processed.
                byte[] buff = new byte[0];
                for (int i = 0; i < s.Length; i++)
                {
                    if ((s[i] == '\\') || ((s[i]) > 127))
                    {
                        ArrayOps.ByteAppend(ref buff, string.Format("\\{0:x2}", s[i]));
                    }
                    else
                    {
                        ArrayOps.ByteAppend(ref buff, s[i]);
                    }
                }
                msg.buffer = buff;
            }
            else
            {
                // With a null payload msg.buffer stays null, and Start then neither sends nor
                // flushes anything for this message.
                Utils.WriteDebugOutput05(1, false, string.Format("err:{0} ", Utils.__LINE__()), DebugThis);
            }
            lock (lockQueue)
            {
                // Connect and console-registration messages jump ahead of everything already
                // queued. If several arrive, the newest goes first, because each is inserted at
                // index 0.
                if ((cmd == MessageScheduler.MessageCommand.CONNECT_TSI) || (cmd == MessageScheduler.MessageCommand.REGISTER_CONSOLE))
                {
                    sendQueue.Insert(0, msg);
                }
                else
                {
                    // Only appended messages raise NotifyMsgSend; front-inserted ones do not.
                    Utils.WriteDebugOutput05(1, false, string.Format("Q'ing Msg: {0} {1} ", Utils.__FUNCTION__("SendMessage"), Utils.__LINE__()), DebugThis);
                    sendQueue.Add(msg);
                    // Handlers run on the caller's thread while lockQueue is still held.
                    OnNotifyMsgSend(new MessageSendEventArgs());
                }
            }
        }

        public void FlushMessageSendQueue()
        {
            lock (lockQueue)
            {
                // Discards every queued message, including one the send loop has peeked at but not
                // yet removed.
                Trace.TraceEvent("Call to flush message send queue");
                sendQueue.Clear();
            }
        }

        public void Cancel()
        {
            // Empties the scheduler first and then this queue, so messages handed from one to the
            // other are dropped too.
            initObject.messageScheduler.FlushMessageScheduler();
            FlushMessageSendQueue();

            sendTSIConfiguration = false;
            // Setting CANCELLED stops later progress-tracked sends in Start from overwriting the
            // state.
            initObject.messageSender.progressState = ProgressState.CANCELLED;
        }

        /// <summary>
        /// Converts a DateTime to whole milliseconds since DateTime's zero point; only differences
        /// between two results are used.
        /// </summary>
        private long Milliseconds(DateTime dt)
        {
            long TotalMilliseconds = dt.Ticks / TimeSpan.TicksPerMillisecond;
            return TotalMilliseconds;
        }

        /// <summary>
        /// Send loop, suited to a thread start with the MessageSendInitObject as its parameter; it
        /// runs until sendQuitFlag is set. The fields are reached through messageInit.messageSender
        /// rather than this.
        /// </summary>
        public void Start(object param)
        {
            MessageSendInitObject messageInit = (MessageSendInitObject)param;

            Message msg = null;
            bool messageFound = false;

            // Cached result of the last IsConnected call. It is refreshed only under the
            // conditions at the refresh step below, so a message to the same connection within a
            // second reuses it.
            bool isConnected = false;
            // Connection state as the loop last saw it. CONNECTING forces a fresh check on the
            // next pass, and CONNECTED lets a missing connection flush the queue.
            ConnectState connLastState = ConnectState.NONE;
            // Connection whose state the cached isConnected value describes.
            Network lastConnectionSource = null;

            // debugging count of shell commands sent.
            int SentMsgs = 0;

            Trace.TraceEvent("MessageSend thread running...");

            //Debugging last recorded time when Send() method is called.
            long lastMessageCall = Milliseconds(System.DateTime.Now) - 2000;

            // Starting one send-time threshold (2000 ms) in the past makes the very first message
            // refresh isConnected.
            Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(), messageInit.messageSender.sendQueue.Count), true);
            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} ", "MessageSend thread running ", Utils.__FUNCTION__("Start")), true);

            // Each pass handles at most one message.
            while (!messageInit.messageSender.sendQuitFlag)
            {
                lock (messageInit.messageSender.lockQueue)
                {
                    //check for any messages for this thread to send
                    if (messageInit.messageSender.sendQueue.Count > 0)
                    {
                        // Peeks at the head under the lock; the actual send happens after the lock
                        // is released, so callers can keep queueing meanwhile.
                        msg = messageInit.messageSender.sendQueue[0];
                        Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "Q'd message found ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                        // A message leaves the queue only if its connection exists and is not
                        // connecting. Otherwise it stays at the head and is looked at again on the
                        // next pass.
                        if ((msg != null) && (msg.connectionSource != null) && (msg.connectionSource.IsConnecting() == false))
                        {
                            messageInit.messageSender.sendQueue.RemoveAt(0);
                        }
                        // Set even when the message was left in the queue, so no idle sleep
                        // follows this pass.
                        messageFound = true;
                    }
                    else
                    {
                        msg = null;
                        messageFound = false;
                    }
                }

                if (msg != null)
                {
                    Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(), messageInit.messageSender.sendQueue.Count), true);
                    if (msg.connectionSource != null)
                    {
                        Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(), messageInit.messageSender.sendQueue.Count), true);
                        bool isConnecting = msg.connectionSource.IsConnecting();
                        // While connecting, lastMessageCall is pushed 2000 ms ahead, so the
                        // one-second timer would wait 3 s; however, connLastState becomes
                        // CONNECTING below, and that alone forces a refresh on the next pass that
                        // is not connecting.
                        if (isConnecting == true)
                        {
                            // Wait 3 seconds before re-checking the connection. 
                            lastMessageCall = Milliseconds(System.DateTime.Now) + 2000;
                        }
                        else if (((Milliseconds(System.DateTime.Now) - lastMessageCall) > 1000) || (connLastState == ConnectState.CONNECTING) || (msg.connectionSource != lastConnectionSource))
                        {
                            // Refreshed when more than 1000 ms have passed since the last check,
                            // when the last state was CONNECTING, or when this message uses a
                            // different connection. Example: two messages to one connection 300 ms
                            // apart check only once.
                            isConnected = msg.connectionSource.IsConnected();
                            lastConnectionSource = msg.connectionSource;
                            lastMessageCall = Milliseconds(System.DateTime.Now);

                        }

                        if (isConnecting == true)
                        {
                            Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(), messageInit.messageSender.sendQueue.Count), true);
                            // The message was not removed from the queue, so it is retried on
                            // later passes until the connection is no longer connecting.
                            connLastState = ConnectState.CONNECTING;
                            messageInit.messageSender.progressState = ProgressState.CONNECT_TSI;
                            messageInit.messageSender.progressPercent = 0;
                        }
                        else if (isConnected == true)
                        {
                            // A connected connection only sets CONNECTED here. Nothing in this
                            // branch writes DISCONNECTED; that happens only in the null-connection
                            // branch.
                            connLastState = ConnectState.CONNECTED;

                            Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} cmd={3} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(), messageInit.messageSender.sendQueue.Count, msg.cmd), true);

                            // Connection and registration control commands bypass the connection's
                            // queued path and go out through SendImmediate. Empty or null payloads
                            // are skipped.
                            if (
                                   (msg.cmd == MessageScheduler.MessageCommand.CONNECT_TSI)
                                || (msg.cmd == MessageScheduler.MessageCommand.REGISTER_ID)
                                || (msg.cmd == MessageScheduler.MessageCommand.UNREGISTER_ID)
                                || (msg.cmd == MessageScheduler.MessageCommand.DISCONNECT_TSI)
                                || (msg.cmd == MessageScheduler.MessageCommand.REGISTER_CONSOLE)
                                || (msg.cmd == MessageScheduler.MessageCommand.UNREGISTER_CONSOLE)
                                || (msg.cmd == MessageScheduler.MessageCommand.DISCONNECT_TSC)
                                )
                            {
                                Utils.WriteDebugOutput23(string.Format("Open External interface Port cmd={0} {1} {2} ", msg.cmd.ToString(), (msg.buffer != null), (msg.buffer == null ? 0 : msg.buffer.Length)), true); 
                                if ((msg.buffer != null) && (msg.buffer.Length > 0))
                                {
                                    Utils.WriteDebugOutput23(string.Format("Open External interface Port cmd={0}", msg.cmd.ToString()), true);
                                    // loggedIn changes only when SendImmediate reports success.
                                    if (msg.connectionSource.SendImmediate(msg.buffer) == true)
                                    {
                                        if ((msg.cmd == MessageScheduler.MessageCommand.REGISTER_ID) || (msg.cmd == MessageScheduler.MessageCommand.REGISTER_CONSOLE))
                                        {
                                            Utils.WriteDebugOutput23(string.Format("{0} {1} (logged in) ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                            msg.connectionSource.loggedIn = true;
                                        }
                                        else if ((msg.cmd == MessageScheduler.MessageCommand.UNREGISTER_ID) || (msg.cmd == MessageScheduler.MessageCommand.UNREGISTER_CONSOLE))
                                        {
                                            Utils.WriteDebugOutput23(string.Format("{0} {1} (logged out) ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                            msg.connectionSource.loggedIn = false;
                                        }
                                    }
                                    // The bytes are traced even when SendImmediate failed.
                                    Trace.WriteBytes(msg.buffer);
                                }
                            }
                            else if (msg.cmd == MessageScheduler.MessageCommand.START_TSI_CONFIG)
                            {
                                // Marks the start of a configuration run. The flag and the zero
                                // percent are set even when there is no payload to send.
                                if ((msg.buffer != null) && (msg.buffer.Length > 0))
                                {
                                    Trace.TraceEvent("Message Sending: START_TSI_CONFIG command for TSI (" + msg.connectionSource.ConnectionIPAddress.ToString() + ":" + msg.connectionSource.ConnectionPort.ToString() + ")...");
                                    msg.connectionSource.SendImmediate(msg.buffer);     // Send to TSI non-queued.
                                    Trace.WriteBytes(msg.buffer);
                                }
                                messageInit.messageSender.sendTSIConfiguration = true;
                                messageInit.messageSender.progressPercent = 0;
                            }
                            else if (msg.cmd == MessageScheduler.MessageCommand.END_TSI_CONFIG)
                            {
                                // Ends the configuration run. The flag is cleared, the state is
                                // set to COMPLETED and the event is raised even without a payload.
                                if ((msg.buffer != null) && (msg.buffer.Length > 0))
                                {
                                    Trace.TraceEvent("Message Sending: Received END_TSI_CONFIG command for TSI (" + msg.connectionSource.ConnectionIPAddress.ToString() + ":" + msg.connectionSource.ConnectionPort.ToString() + ")...");
                                    msg.connectionSource.SendImmediate(msg.buffer);     // Send to TSI non-queued.
                                    Trace.WriteBytes(msg.buffer);
                                }

                                messageInit.messageSender.sendTSIConfiguration = false;
                                messageInit.messageSender.progressState = ProgressState.COMPLETED;
                                OnFinishedSendingConfig(new MessageSendEventArgs());
                            }

                            else if (msg.cmd == MessageScheduler.MessageCommand.BACKUP_CONFIGURATION)
                            {
                                Trace.TraceEvent("MessageSend: Received Backup Configuration command for TSI (" + msg.connectionSource.ConnectionIPAddress.ToString() + ":" + msg.connectionSource.ConnectionPort.ToString() + ")...");
                                // The buffer is ignored; the backup work is done by the
                                // scheduler's TSI system on this thread before the next message.
                                messageInit.messageScheduler.GetTSISystem().BackupConfiguration();
                            }

                            else
                            {
                                Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "check for buffer to send ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                // Every other command goes through the connection's normal Send.
                                // Bookkeeping happens only when Send returns true.
                                if ((msg.buffer != null) && (msg.buffer.Length > 0))
                                {
                                    Trace.TraceEvent("Sending buffer:");
                                    Trace.WriteBytes(msg.buffer);
                                    if (msg.connectionSource.Send(msg.buffer) == true)
                                    {
                                        // Counts successful Send calls for debugging only.
                                        SentMsgs += 1;
                                        Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "buffer sent ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                        if ((msg.cmd == MessageScheduler.MessageCommand.REGISTER_ID) || (msg.cmd == MessageScheduler.MessageCommand.REGISTER_CONSOLE))
                                        {
                                            Trace.TraceEvent("Sent buffer: cmd type " + msg.cmd.ToString() + ". Status set to LOGGED IN.");
                                            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "logged in", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                            msg.connectionSource.loggedIn = true;
                                        }
                                        else if ((msg.cmd == MessageScheduler.MessageCommand.UNREGISTER_ID) || (msg.cmd == MessageScheduler.MessageCommand.UNREGISTER_CONSOLE))
                                        {
                                            msg.connectionSource.loggedIn = false;
                                            Trace.TraceEvent("Sent buffer: cmd type " + msg.cmd.ToString() + ". Status set to LOGGED OFF.");
                                            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "logged logged out", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                        }
                                        if (msg.progress.invokeProgressBar == true)
                                        {
                                            if (messageInit.messageSender.progressState != ProgressState.CANCELLED)
                                            {
                                                messageInit.messageSender.progressState = msg.progress.state;
                                                // Integer percentage, which needs a non-zero
                                                // msgTotal. Example: msgIndex 3 of msgTotal 8 gives
                                                // 300/8 = 37.
                                                messageInit.messageSender.progressPercent = (msg.progress.msgIndex * 100) / msg.progress.msgTotal;
                                            }
                                        }
                                    }
                                }

                                else if (msg.buffer != null)
                                {
                                    // A non-null empty buffer asks the connection to flush what it
                                    // already holds instead of sending new bytes.
                                    msg.connectionSource.Flush(Utils.__FUNCTION__("Start"), Utils.__LINE__());
                                    Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "empty buffer ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                }
                            }
                        }
                        else
                        {
                            // The connection exists but was not connected at the last check. The
                            // message has already left the queue, so it is dropped after
                            // reporting.
                            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "connection sourcce is not connected ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                            if (msg.progress.invokeProgressBar == true)
                            {
                                messageInit.messageSender.progressState = ProgressState.DISCONNECTED;
                                messageInit.messageSender.progressPercent = 0;
                            }

                            // Reports a failed configuration run once and clears the flag, so
                            // later drops do not raise the event again.
                            if (messageInit.messageSender.sendTSIConfiguration)
                            {
                                messageInit.messageSender.sendTSIConfiguration = false;
                                OnFailedSendingConfig(new MessageSendEventArgs());
                            }

                            Trace.LogError("Throwing away " + msg.cmd.ToString() + " because there is no connection");
                        }
                    }
                    else
                    {
                        // A message with no connection was never removed from the queue, so what
                        // happens here decides whether it stays.
                        Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "null connection", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                        {
                            if ((msg.connectionSource == null) || (msg.connectionSource.GetConnectState() == ConnectState.DISCONNECTED))
                            {
                                Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "null or disconnected connection source ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                if (messageInit.messageSender.sendTSIConfiguration)
                                {
                                    messageInit.messageSender.sendTSIConfiguration = false;
                                    OnFailedSendingConfig(new MessageSendEventArgs());
                                }
                                if (msg.connectionSource != null)
                                {
                                    Trace.TraceEvent("TSI system: " + msg.connectionSource.ConnectionIPAddress.ToString() + ":" + msg.connectionSource.ConnectionPort.ToString() + " for below...");
                                }
                                // Only the first failure after a CONNECTED state flushes the
                                // queue, and that removes this head message too. Other failures
                                // leave it in place to be seen again.
                                if (connLastState == ConnectState.CONNECTED)
                                {
                                    Utils.WriteDebugOutput23(string.Format("{0} {1} ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                    connLastState = ConnectState.DISCONNECTED;
                                    Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "lost connection ", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                    Trace.LogError("Unable to send message.  Possible no connection to host?");
                                    if (msg.progress.invokeProgressBar == true)
                                    {
                                        messageInit.messageSender.progressState = ProgressState.DISCONNECTED;
                                    }
                                    Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "Flushing unQ'd msgs", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                    // Takes lockQueue again; this is possible because the loop
                                    // released it after peeking.
                                    messageInit.messageSender.FlushMessageSendQueue();
                                }
                                else
                                {
                                    // Not after a CONNECTED state, so nothing is removed here and
                                    // the message remains at the head.
                                    Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "err:", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                                }
                            }
                            else
                            {
                                Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "err:", Utils.__FUNCTION__("Start"), Utils.__LINE__()), true);
                            }
                        }
                    }
                }
                else
                {
                    // Sleeps briefly when there is no message; with an empty queue the sleep below
                    // also runs, about 10 ms per idle pass.
                    Thread.Sleep(5);
                }
                if (messageFound == false)
                {
                    Thread.Sleep(5);
                }
            }

            // After quitting, the connection of the last message handled is flushed, if that
            // message exists.
            if (msg != null)
            {
                msg.connectionSource.Flush(Utils.__FUNCTION__("Start"), Utils.__LINE__());
            }
            Trace.LogError("MessageSend thread quitting...");
        }

        /// <summary>
        /// Raised after END_TSI_CONFIG is processed. Handlers run synchronously on the send loop,
        /// so the next message waits for them.
        /// </summary>
        protected virtual void OnFinishedSendingConfig(MessageSendEventArgs e)
        {
            if (FinishedSendingConfig != null)
                FinishedSendingConfig(this, e);
        }


        /// <summary>
        /// Raised when a configuration run meets a missing or disconnected connection, on the send
        /// loop's thread.
        /// </summary>
        protected virtual void OnFailedSendingConfig(MessageSendEventArgs e)
        {
            if (FailedSendingConfig != null)
                FailedSendingConfig(this, e);
        }


        /// <summary>
        /// Raised by SendMessage for each appended message while lockQueue is held.
        /// </summary>
        protected virtual void OnNotifyMsgSend(MessageSendEventArgs e)
        {
            if (NotifyMsgSend != null)
                NotifyMsgSend(this, e);
        }

    }
}
