/*
 * Queues outgoing messages and sends them from a loop that runs until a quit flag is set.
 * SendMessage escapes each payload and then, while holding lockQueue, puts it at the head or the
 * tail of sendQueue. Start repeatedly takes the head message and checks its connection. By command
 * type it then sends the buffer, updates the login flag and progress fields, or raises the
 * configuration events. The queue, the progress fields and sendTSIConfiguration are shared by
 * SendMessage, FlushMessageSendQueue, Cancel and the loop in Start, and every change to the queue
 * is made under lockQueue.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace TallyConsoleApplication.Communication
{
    /// <summary>
    /// Carries no data; the events only signal that something happened, and their sender argument
    /// identifies the MessageSend instance.
    /// </summary>
    public class MessageSendEventArgs : EventArgs
    {
        public MessageSendEventArgs() { }
    }

    public class MessageSend
    {
        /// <summary>
        /// Start casts its object parameter to this struct, so the caller must pass one, such as
        /// the value GetInitObject returns.
        /// </summary>
        public struct MessageSendInitObject
        {
            public MessageScheduler messageScheduler;
            public MessageSend      messageSender;
        }

        /// <summary>
        /// Guards sendQueue; SendMessage, FlushMessageSendQueue and each pass of the loop in Start
        /// take it before touching the list.
        /// </summary>
        public object               lockQueue = new object();
        private MessageSendInitObject initObject;
        /// <summary>
        /// Pending messages in send order; index 0 is the one the loop examines next.
        /// </summary>
        public List<Message>        sendQueue;
        /// <summary>
        /// Read at the top of each loop pass in Start; once it is true, the loop exits after the
        /// current pass finishes.
        /// </summary>
        public bool sendQuitFlag;
        /// <summary>
        /// True between a handled START_TSI_CONFIG and END_TSI_CONFIG. If a missing or dropped
        /// connection is found while it is true, it is cleared and FailedSendingConfig is raised.
        /// </summary>
        public bool sendTSIConfiguration;
        /// <summary>
        /// Updated only for messages whose progress asks for a progress bar, except for
        /// CONNECT_TSI, which is set while any head message is still connecting.
        /// </summary>
        public ProgressState progressState;
        /// <summary>
        /// Ranges from 0 upward, computed as msgIndex * 100 / msgTotal after each successful
        /// ordinary send.
        /// </summary>
        public int progressPercent;

        /// <summary>
        /// Raised from the loop in Start after END_TSI_CONFIG is handled, so handlers run on
        /// whatever thread runs Start.
        /// </summary>
        public event MessageSendHandler FinishedSendingConfig;
        public event MessageSendHandler FailedSendingConfig;
        /// <summary>
        /// Raised inside the lock in SendMessage after an ordinary message is appended, so handlers
        /// run while lockQueue is held.
        /// </summary>
        public event MessageSendHandler NotifyMsgSend;

        /// <summary>
        /// initObject.messageSender is set to this, so Cancel and Start (through the struct) reach
        /// the same instance.
        /// </summary>
        public MessageSend(MessageScheduler scheduler)
        {
            // List of messages to send
            sendQueue = new List<Message>();

            // Points sender to our messageScheduler instance
            initObject.messageScheduler = scheduler;

            // Sender references our messageSend instance
            initObject.messageSender = this;
        }

        /// <summary>
        /// Only sets the flag; a loop pass already in progress completes before the loop sees it.
        /// </summary>
        public void Stop()
        {
            // Signal thread to quit...
            sendQuitFlag = true;
        }

        /// <summary>
        /// The struct is returned by value, so the caller gets a copy holding the scheduler and
        /// this instance.
        /// </summary>
        public MessageSendInitObject GetInitObject()
        {
            return (initObject);
        }

        public void SendMessage(Network connectionSource, MessageScheduler.MessageCommand cmd, byte[] s, MessageScheduler.MessageProgress progress, bool waitForResponse)
        {
            // Passes false for the debug switch.
            SendMessage(connectionSource, cmd, s, progress, waitForResponse, false);
        }

        /// <summary>
        /// Escapes the payload and queues it; nothing is sent here, because the loop in Start does
        /// the sending.
        /// </summary>
        public void SendMessage(Network connectionSource, MessageScheduler.MessageCommand cmd, byte[] s, MessageScheduler.MessageProgress progress, bool waitForResponse, bool DebugThis)
        {
            Message message = new Message();

            // Construct a message, required for error message tracking...
            message.connectionSource    = connectionSource;
            message.cmd                 = cmd;
            message.buffer              = s;
            message.progress            = progress;
            message.waitForResponse     = waitForResponse;

            Utils.WriteDebugOutput05(1, true, string.Format("{0} ", Utils.__FUNCTION__("SendMessage")), DebugThis);
            Utils.WriteBytes1(1, string.Format("{0} {1} {2} ", connectionSource.Name, connectionSource.ConnectionIPAddress, connectionSource.ConnectionPort.ToString()), s, Utils.__FUNCTION__("SendMessage"), Utils.__LINE__(95), true);

            // An empty array gives an empty escaped buffer. For an ordinary command, the loop
            // later flushes the connection for it instead of sending.
            if (s != null)
            {
                // Create a duplicate buffer with escaped characters
                byte[] escapedBuffer = new byte[0];

                // Each backslash or byte above 127 is replaced by a backslash and two lowercase
                // hex digits. For example, 0xC8 becomes the text \c8 and a backslash becomes \5c,
                // while 0x41 is copied as one byte. In the result, a backslash therefore always
                // starts an escape.
                for (int i = 0; i < s.Length; i++)
                {
                    if (s[i] == '\\' || s[i] > 127)
                    {
                        ArrayOps.ByteAppend(ref escapedBuffer, "\\" + string.Format("{0:x2}", s[i]));
                    }
                    else
                    {
                        ArrayOps.ByteAppend(ref escapedBuffer, s[i]);
                    }
                }

                // Store our escaped buffer...
                message.buffer = escapedBuffer;
            }
            else
            {
                // A null payload stays null and the message is still queued; the loop sends no
                // bytes for it.
                Utils.WriteDebugOutput05(1, false, string.Format("err:{0} ", Utils.__LINE__(144)), DebugThis);

            }

            // Keep low priority messages from breaking up high priority groupings of sent messages
            lock (lockQueue)
            {
                // Put CONNECT_TSI and REGISTER_CONSOLE commands at the front of the queue...
                if (cmd == MessageScheduler.MessageCommand.CONNECT_TSI || cmd == MessageScheduler.MessageCommand.REGISTER_CONSOLE)
                {
                    // These two commands jump ahead of everything queued, so the next loop pass
                    // handles them first. Two of them queued back to back end up in reverse order,
                    // and no NotifyMsgSend is raised for them.
                    sendQueue.Insert(0, message);
                }
                else
                {
                    Utils.WriteDebugOutput05(1, false, string.Format("Q'ing Msg: {0} {1} ", Utils.__FUNCTION__("SendMessage"), Utils.__LINE__(161)), DebugThis);

                    // All other messages keep first-in, first-out order.
                    sendQueue.Add(message);

                    OnNotifyMsgSend(new MessageSendEventArgs());
                }
            }
        }

        /// <summary>
        /// Drops every pending message, including one the loop left at the head because its
        /// connection was still connecting.
        /// </summary>
        public void FlushMessageSendQueue()
        {
            lock (lockQueue)
            {
                Trace.TraceEvent("Call to flush message send queue");

                sendQueue.Clear();
            }
        }

        /// <summary>
        /// Empties both the scheduler and this queue, and ends any configuration run without
        /// raising FailedSendingConfig. It then marks progress CANCELLED, which the successful-send
        /// path in Start leaves unchanged.
        /// </summary>
        public void Cancel()
        {
            initObject.messageScheduler.FlushMessageScheduler();
            FlushMessageSendQueue();
            sendTSIConfiguration                    = false;
            initObject.messageSender.progressState  = ProgressState.CANCELLED;
        }

        /// <summary>
        /// Ticks are 100 ns units, giving 10,000 per millisecond; for example, 25,000,000 ticks
        /// give 2,500 ms. Only differences between two readings are used.
        /// </summary>
        private long Milliseconds(DateTime dt)
        {
            return (dt.Ticks / TimeSpan.TicksPerMillisecond);
        }

        public void Start(object param)
        {
            MessageSendInitObject init = (MessageSendInitObject)param;

            // Keeps its value from the last pass; after the loop it decides whether a connection
            // is flushed.
            Message message = null;

            bool messageDequeued = false;

            // Records whether the last classified message found its connection connecting or
            // connected. Only the no-connection branch reads it, to detect a lost link.
            ConnectState connectState = ConnectState.NONE;

            // Counts successful Send calls in the branch for ordinary commands.
            int sent = 0;

            Trace.TraceEvent("MessageSend thread running...");

            bool isConnected = false;

            // Connection whose state the cached isConnected value describes.
            Network lastConnectionSource = null;

            // Set 2000 ms in the past so the elapsed-time part of the poll condition already
            // holds.
            long RetryConnectMsSecs = (Milliseconds(DateTime.Now) - 2000); // retry now

            Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(225), init.messageSender.sendQueue.Count), true);
            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} ", "MessageSend thread running ", Utils.__FUNCTION__("Start")), true);

            // Each pass examines at most one message.
            while (!init.messageSender.sendQuitFlag)
            {
                lock (init.messageSender.lockQueue)
                {
                    // Get the next message to be sent..
                    if (init.messageSender.sendQueue.Count > 0)
                    {
                        // Only peeks here; removal depends on the connection checks below.
                        message = init.messageSender.sendQueue[0];

                        Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "Q'd message found ", Utils.__FUNCTION__("Start"), Utils.__LINE__(239)), true);


                        // The message is removed only when it has a connection source that is not
                        // connecting. While that connection is connecting, the same message stays
                        // at index 0 and is examined again on the next pass.
                        if ((message != null) && (message.connectionSource != null))
                        {
                            if (!message.connectionSource.IsConnecting())
                            {
                                // Consume the message
                                init.messageSender.sendQueue.RemoveAt(0);
                            }
                        }
                        // Set whenever the queue was non-empty, even if the message was left in
                        // place, so the idle sleep at the bottom is skipped and a connecting head
                        // message is rechecked without delay.
                        messageDequeued = true;
                    }
                    else
                    {
                        message = null;
                        messageDequeued = false;
                    }
                }

                if (message != null)
                {
                    Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(275), init.messageSender.sendQueue.Count), true);

                    if (message.connectionSource != null)
                    {
                        Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(282), init.messageSender.sendQueue.Count), true);

                        // While connecting, the retry time is pushed 2000 ms into the future. A
                        // cached connected value is therefore kept until about 3000 ms after the
                        // last connecting pass.
                        bool connectInProgress = message.connectionSource.IsConnecting();

                        if (connectInProgress)
                        {
                            RetryConnectMsSecs = (Milliseconds(DateTime.Now) + 2000); // wa8 2s
                        }

                        // IsConnected is polled at most about once per second while the cached
                        // value is true for the same connection. Between polls the cached
                        // isConnected value is used, so a dropped link can go unnoticed for up to
                        // a second.
                        if ((!connectInProgress) && (!isConnected || message.connectionSource != lastConnectionSource || (Milliseconds(DateTime.Now) - RetryConnectMsSecs) > 1000))
                        {
                            // Records the result, the connection and the time, so later messages
                            // for the same connection reuse a true result within one second. For
                            // example, after a poll returns true at t=10,000 ms, messages up to
                            // t=11,000 ms reuse it, while a message for another connection polls
                            // at once.
                            isConnected = message.connectionSource.IsConnected();
                            lastConnectionSource = message.connectionSource;
                            RetryConnectMsSecs = Milliseconds(DateTime.Now);
                        }

                        // The message is still queued in this case, so progress reads CONNECT_TSI
                        // at 0 until the connection finishes connecting.
                        if (connectInProgress)
                        {
                            Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(300), init.messageSender.sendQueue.Count), true);

                            // Waiting for connection, wait...
                            connectState = ConnectState.CONNECTING;

                            init.messageSender.progressState    = ProgressState.CONNECT_TSI;
                            init.messageSender.progressPercent  = 0;
                        }
                        else if (isConnected)
                        {
                            connectState = ConnectState.CONNECTED;

                            Utils.WriteDebugOutput23(string.Format("{0} {1} count={2} cmd={3} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(313), init.messageSender.sendQueue.Count, message.cmd), true);

                            // Control commands go out through SendImmediate. The login flag
                            // changes only when that call returns true, and a null or empty buffer
                            // sends nothing and leaves loggedIn as it was.
                            if (message.cmd == MessageScheduler.MessageCommand.CONNECT_TSI           ||
                                message.cmd == MessageScheduler.MessageCommand.REGISTER_ID          ||
                                message.cmd == MessageScheduler.MessageCommand.UNREGISTER_ID        ||
                                message.cmd == MessageScheduler.MessageCommand.DISCONNECT_TSI       ||
                                message.cmd == MessageScheduler.MessageCommand.REGISTER_CONSOLE     ||
                                message.cmd == MessageScheduler.MessageCommand.UNREGISTER_CONSOLE   ||
                                message.cmd == MessageScheduler.MessageCommand.DISCONNECT_TSC
                                )
                            {
                                // Open External interface Port if closed
                                Utils.WriteDebugOutput23(string.Format("Open External interface Port cmd={0} {1} {2} ", message.cmd.ToString(), (message.buffer != null),  (message.buffer != null ? message.buffer.Length : 0)), true);

                                if ((message.buffer != null) && (message.buffer.Length > 0))
                                {
                                    Utils.WriteDebugOutput23(string.Format("Open External interface Port cmd={0}", message.cmd.ToString()), true);

                                    if (message.connectionSource.SendImmediate(message.buffer) == true)
                                    {
                                        if (message.cmd == MessageScheduler.MessageCommand.REGISTER_ID      ||
                                            message.cmd == MessageScheduler.MessageCommand.REGISTER_CONSOLE
                                            )
                                        {
                                            Utils.WriteDebugOutput23(string.Format("{0} {1} (logged in) ", Utils.__FUNCTION__("Start"), Utils.__LINE__(340)), true);

                                            message.connectionSource.loggedIn = true;
                                        }
                                        else if (message.cmd == MessageScheduler.MessageCommand.UNREGISTER_ID       ||
                                                 message.cmd == MessageScheduler.MessageCommand.UNREGISTER_CONSOLE
                                                 )
                                        {
                                            Utils.WriteDebugOutput23(string.Format("{0} {1} (logged out) ", Utils.__FUNCTION__("Start"), Utils.__LINE__(346)), true);

                                            message.connectionSource.loggedIn = false;
                                        }
                                    }

                                    // Traced whether or not SendImmediate succeeded.
                                    Trace.WriteBytes(message.buffer);
                                }
                            }
                            else if (message.cmd == MessageScheduler.MessageCommand.START_TSI_CONFIG)
                            {
                                // Send buffer, if not null and length not 0
                                if ((message.buffer != null) && (message.buffer.Length > 0))
                                {
                                    Trace.TraceEvent("Message Sending: START_TSI_CONFIG command for TSI (" + message.connectionSource.ConnectionIPAddress.ToString() + ":" + message.connectionSource.ConnectionPort.ToString() + ")...");
                                    message.connectionSource.SendImmediate(message.buffer);

                                    Trace.WriteBytes(message.buffer);
                                }

                                // Set even if the buffer is empty and without checking the
                                // SendImmediate result, so the configuration run counts as started
                                // either way.
                                init.messageSender.sendTSIConfiguration = true;
                                init.messageSender.progressPercent = 0;
                            }
                            else if (message.cmd == MessageScheduler.MessageCommand.END_TSI_CONFIG)
                            {
                                if ((message.buffer != null) && (message.buffer.Length > 0))
                                {
                                    Trace.TraceEvent("Message Sending: Received END_TSI_CONFIG command for TSI (" + message.connectionSource.ConnectionIPAddress.ToString() + ":" + message.connectionSource.ConnectionPort.ToString() + ")...");
                                    message.connectionSource.SendImmediate(message.buffer);

                                    Trace.WriteBytes(message.buffer);
                                }

                                // Ends the run, marks it COMPLETED and raises
                                // FinishedSendingConfig synchronously on this loop's thread, again
                                // without checking the send result.
                                init.messageSender.sendTSIConfiguration = false;
                                init.messageSender.progressState        = ProgressState.COMPLETED;
                                OnFinishedSendingConfig(new MessageSendEventArgs());
                            }
                            else if (message.cmd == MessageScheduler.MessageCommand.BACKUP_CONFIGURATION)
                            {
                                // No bytes from this message are sent; the work is handed to the
                                // object returned by GetTSISystem.
                                Trace.TraceEvent("MessageSend: Received Backup Configuration command for TSI (" + message.connectionSource.ConnectionIPAddress.ToString() + ":" + message.connectionSource.ConnectionPort.ToString() + ")...");

                                // Request the GUI to read the configuration data and send the configuration directly
                                init.messageScheduler.GetTSISystem().BackupConfiguration();
                            }
                            else
                            {
                                Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "check for buffer to send ", Utils.__FUNCTION__("Start"), Utils.__LINE__(399)), true);

                                // Send buffer, if not null and length not 0
                                if ((message.buffer != null) && (message.buffer.Length > 0))
                                {
                                    Trace.TraceEvent("Sending buffer:");
                                    Trace.WriteBytes(message.buffer);

                                    // Ordinary messages use Send. The counter, login flag and
                                    // progress change only on a true result.
                                    bool result = message.connectionSource.Send(message.buffer);

                                    if (result == true)
                                    {
                                        sent++;
                                        Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "buffer sent ", Utils.__FUNCTION__("Start"), Utils.__LINE__(417)), true);

                                        if (message.cmd == MessageScheduler.MessageCommand.REGISTER_ID      ||
                                            message.cmd == MessageScheduler.MessageCommand.REGISTER_CONSOLE
                                            )   // Do not wait (not multipart message), set to logged in as soon as it is sent
                                        {
                                            Trace.TraceEvent("Sent buffer: cmd type " + message.cmd.ToString() + ". Status set to LOGGED IN.");

                                            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "logged in", Utils.__FUNCTION__("Start"), Utils.__LINE__(422)), true);

                                            message.connectionSource.loggedIn = true;
                                        }
                                        else if (message.cmd == MessageScheduler.MessageCommand.UNREGISTER_ID   ||
                                                 message.cmd == MessageScheduler.MessageCommand.UNREGISTER_CONSOLE
                                                 )  // Do not wait (not multipart message), set to logged off as soon as it is sent
                                        {
                                            message.connectionSource.loggedIn = false;

                                            Trace.TraceEvent("Sent buffer: cmd type " + message.cmd.ToString() + ". Status set to LOGGED OFF.");

                                            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "logged logged out", Utils.__FUNCTION__("Start"), Utils.__LINE__(431)), true);

                                        }

                                        // Skipped once Cancel has set CANCELLED. For example,
                                        // msgIndex 3 of msgTotal 8 gives 300 / 8 = 37 with integer
                                        // division.
                                        if (message.progress.invokeProgressBar && init.messageSender.progressState != ProgressState.CANCELLED)
                                        {
                                            init.messageSender.progressState    = message.progress.state;
                                            init.messageSender.progressPercent  = message.progress.msgIndex * 100 / message.progress.msgTotal;
                                        }
                                    }
                                }
                                else if (message.buffer != null)
                                {
                                    // A zero-length, non-null buffer (for example, from
                                    // SendMessage with an empty array) flushes the connection
                                    // instead of sending.
                                    message.connectionSource.Flush(Utils.__FUNCTION__("Start"), Utils.__LINE__(462));

                                    Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "empty buffer ", Utils.__FUNCTION__("Start"), Utils.__LINE__(464)), true);
                                }
                            }
                        }
                        else    // Not connected
                        {
                            // The message was already removed from the queue, so here it is
                            // discarded.
                            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "connection sourcce is not connected ", Utils.__FUNCTION__("Start"), Utils.__LINE__(472)), true);

                            if (message.progress.invokeProgressBar)
                            {
                                init.messageSender.progressState    = ProgressState.DISCONNECTED;
                                init.messageSender.progressPercent  = 0;
                            }

                            // A configuration run in progress is treated as failed. The flag is
                            // cleared before the event, so each run raises the event once.
                            if (init.messageSender.sendTSIConfiguration)
                            {
                                init.messageSender.sendTSIConfiguration = false;
                                OnFailedSendingConfig(new MessageSendEventArgs());
                            }

                            Trace.LogError("Throwing away " + message.cmd.ToString() + " because there is no connection");
                        }
                    }
                    else
                    {
                        // Reached only when the head message has no connection source.
                        Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "null connection", Utils.__FUNCTION__("Start"), Utils.__LINE__(495)), true);

                        if (message.connectionSource == null ||
                            message.connectionSource.GetConnectState() == ConnectState.DISCONNECTED)
                        {
                            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "null or disconnected connection source ", Utils.__FUNCTION__("Start"), Utils.__LINE__(503)), true);

                            if (init.messageSender.sendTSIConfiguration)
                            {
                                init.messageSender.sendTSIConfiguration = false;
                                OnFailedSendingConfig(new MessageSendEventArgs());
                            }

                            if (message.connectionSource != null)
                            {
                                Trace.TraceEvent("TSI system: " + message.connectionSource.ConnectionIPAddress.ToString() + ":" + message.connectionSource.ConnectionPort.ToString() + " for below...");
                            }

                            // Only a change from CONNECTED reports a lost link and empties the
                            // whole queue, including this message; otherwise only the debug line
                            // is written.
                            if (connectState == ConnectState.CONNECTED)
                            {
                                Utils.WriteDebugOutput23(string.Format("{0} {1} ", Utils.__FUNCTION__("Start"), Utils.__LINE__(520)), true);

                                connectState = ConnectState.DISCONNECTED;

                                Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "lost connection ", Utils.__FUNCTION__("Start"), Utils.__LINE__(524)), true);

                                Trace.LogError("Unable to send message.  Possible no connection to host?");

                                if (message.progress.invokeProgressBar)
                                {
                                    init.messageSender.progressState = ProgressState.DISCONNECTED;
                                }

                                Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "Flushing unQ'd msgs", Utils.__FUNCTION__("Start"), Utils.__LINE__(540)), true);

                                init.messageSender.FlushMessageSendQueue();
                            }
                            else
                            {
                                Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "err:", Utils.__FUNCTION__("Start"), Utils.__LINE__(548)), true);
                            }
                        }
                        else
                        {
                            Utils.WriteDebugOutput05(1, true, string.Format("{0} {1} {2} ", "err:", Utils.__FUNCTION__("Start"), Utils.__LINE__(553)), true);
                        }
                    }
                }
                else
                {
                    // Nothing to send..
                    Thread.Sleep(5);
                }

                // When the queue was empty, this adds a second 5 ms sleep, so an idle loop checks
                // about every 10 ms.
                if (messageDequeued == false)
                {
                    Thread.Sleep(5);
                }
            }

            // message is null if the last pass found the queue empty, so the flush happens only
            // when the loop ended right after handling a message.
            if (message != null)
            {
                message.connectionSource.Flush(Utils.__FUNCTION__("Start"), Utils.__LINE__(584));
            }

            Trace.LogError("MessageSend thread quitting...");
        }
        /// <summary>
        /// Runs on the thread of the loop in Start; with no subscribers it does nothing.
        /// </summary>
        protected virtual void OnFinishedSendingConfig(MessageSendEventArgs e)
        {
            if (FinishedSendingConfig != null)
            {
                FinishedSendingConfig(this, e);
            }
        }
        /// <summary>
        /// Raised only when a missing, dropped or disconnected connection is found while
        /// sendTSIConfiguration is true.
        /// </summary>
        protected virtual void OnFailedSendingConfig(MessageSendEventArgs e)
        {
            if (FailedSendingConfig != null)
            {
                FailedSendingConfig(this, e);
            }
        }
        /// <summary>
        /// Called from SendMessage with lockQueue held, so a handler that blocks also blocks the
        /// send loop's next pass.
        /// </summary>
        protected virtual void OnNotifyMsgSend(MessageSendEventArgs e)
        {
            if (NotifyMsgSend != null)
            {
                NotifyMsgSend(this, e);
            }
        }
    }
}
