/*
 * Keeps one Redis pub/sub listener thread per channel for each reachable IPv4 address of the
 * online TSI entries in the settings list, and routes the messages back into the tally system
 * form. SubscribeToRedis fills TaskList with six threadParameter entries per address and starts a
 * background thread for each one. Each thread runs SubscribeTask, which holds its subscription
 * open until its entry is removed from TaskList. Clearing TaskList, from SubscribeToRedis or
 * UnsubscribeFromRedis, is the one stop signal for every listener. Config-related messages end in
 * RunDelayThread, which merges bursts of events into a single reconnect run five seconds later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Windows.Forms;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Derives from Form so that InvokeRequired and Invoke can move message handling from listener
    /// threads onto this control's UI thread.
    /// </summary>
    public class ExtFileEvent : Form
    {
        private frmTallySystem ts;
        private Session session;
        /// <summary>
        /// Shared between the UI thread and every listener thread and always locked on itself; a
        /// listener keeps running only while an entry with its Index is in this list.
        /// </summary>
        private List<threadParameter> TaskList;
        /// <summary>
        /// Only ever incremented, so entries made by a later SubscribeToRedis call never reuse the
        /// Index of a thread left over from an earlier call, and that older thread still sees its
        /// entry gone and exits.
        /// </summary>
        private int TaskIndex;
        /// <summary>
        /// True while a DelayThread is pending; read and written only under delayThreadLock so that
        /// at most one delay run is queued at a time.
        /// </summary>
        private bool DelayThreadRunning;
        public Object delayThreadLock;
        private TSIOpenSettingsList TSISettingsList;
        /// <summary>
        /// Leaves TaskList, TSISettingsList and delayThreadLock null; SubscribeToRedis creates the
        /// first two when it finds them null.
        /// </summary>
        public ExtFileEvent()
        {
            ts = null;
            session = null;
            TaskList = null;
            TaskIndex = 0;
            TSISettingsList = null;
            DelayThreadRunning = false;
            delayThreadLock = null;
        }
        public ExtFileEvent(frmTallySystem _ts, Session _session)
        {
            ts = _ts;
            session = _session;
            TaskList = new List<threadParameter>();
            TaskIndex = 0;
            DelayThreadRunning = false;
            TSISettingsList = new TSIOpenSettingsList();
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__(".ctor")} {Utils.__LINE__()} ", 0);
            // Loads the TSI settings and then updates the same list in place through ref, first
            // its dictionaries and then the current configs read from _ts.
            TSIOpenSettings.LoadTSISettings(ref TSISettingsList, null);
            TSIOpenSettings.updateTSISettingsDictionaries(ref TSISettingsList);
            TSIOpenSettings.updateTSISettingsListWithCurrentConfigs(ref TSISettingsList, _ts);
            if (delayThreadLock == null)
            {
                delayThreadLock = new Object();
            }
        }
        public void SetSession(Session _session)
        {
            session = _session;
        }
        /// <summary>
        /// One listener job: Index is its stop key in TaskList, and Event is the method its thread
        /// runs, called with this same object as its argument.
        /// </summary>
        public class threadParameter
        {
            public int Index;
            public string IpAddress;
            public ParameterizedThreadStart Event;
            public threadParameter(int n, string ipAddress, ParameterizedThreadStart e)
            {
                Index = n;
                IpAddress = ipAddress;
                Event = e;
            }
        }
        /// <summary>
        /// Only logs the channel and message, to the debug output and to the console.
        /// </summary>
        private void XoverEventMessage(RedisChannel channel, RedisValue message)
        {
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__("XoverEventMessage")} {Utils.__LINE__()} ", 0);
            Utils.WriteDebugOutput($"{channel.ToString()} {message.ToString()} ", Utils.__FUNCTION__("XoverEventMessage"), Utils.__LINE__(), true);
            Console.WriteLine($"{Utils.__FUNCTION__("XoverEventMessage")} {channel} {message}");
        }
        /// <summary>
        /// Handles ExtFileContent messages and loads the received extension text into the session
        /// on the UI thread.
        /// </summary>
        private void ExtFileEventMessage(RedisChannel channel, RedisValue message)
        {
            //remove a minimal set of formatting from xml to avoid encoding/decoding differences causing string compare problems.
            message = System.Text.RegularExpressions.Regex.Replace(message, @"[\n\t]", "");
            // Example: "<a>\n\t  <b>" becomes "<a>  <b>" after the first replace and "<a><b>"
            // after this one, so a text compare does not depend on whitespace between tags.
            message = System.Text.RegularExpressions.Regex.Replace(message, @">[ \t]+<", @"><");
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__("ExtFileEventMessage")} {Utils.__LINE__()} {channel.ToString()} {message.ToString()} ", 0);
            Utils.WriteDebugOutput($"{channel.ToString()} {message.ToString()} ", Utils.__FUNCTION__("ExtFileEventMessage"), Utils.__LINE__(), true);
            Utils.WriteDebugOutput(Utils.__FUNCTION__("ExtFileEventMessage"), 4UL, true, true);
            // On a listener thread this branch is false, so the call is sent back through Invoke
            // and runs again on the UI thread with the message already stripped.
            if (!this.InvokeRequired)
            {
                // Sets the static flag before loading, so the session is marked as differing from
                // the remote one.
                Session.RemoteSessionDiffers = true;
                Session.LoadExtensionString(ts, session, message, frmTallySystem.tscTables);
            }
            else
            {
                this.Invoke(new Action<StackExchange.Redis.RedisChannel, StackExchange.Redis.RedisValue>(ExtFileEventMessage), channel, message);
            }
        }
        /// <summary>
        /// Handles newconfig: it refreshes the settings list, loads any waiting TSI config once,
        /// then schedules a delayed reconnect.
        /// </summary>
        private void ChangedConfigEventMessage(RedisChannel channel, RedisValue message)
        {
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__("ChangedConfigEventMessage")} {Utils.__LINE__()} {channel.ToString()} {message.ToString()} ", 0);
            Utils.WriteDebugOutput($"{channel.ToString()} {message.ToString()} ", Utils.__FUNCTION__("ChangedConfigEventMessage"), Utils.__LINE__(), true);
            ts.UpdateTSISettingsList();
            if (frmTallySystem.TsiToLoad != null)
            {
                TSIOpenSettings tsiFiles = frmTallySystem.TsiToLoad;
                // The static is cleared before the UI work is queued, so a second message arriving
                // quickly finds null and does not start the same download again.
                frmTallySystem.TsiToLoad = null;
                // The remote-files form is built on ts's UI thread because this handler runs on a
                // listener thread.
                ts.Invoke(new Action(() =>
                {
                    var frmTsiRemoteFiles = new frmTsiRemoteFiles(ts, new dlgInitializeSessionLoad(ts.InitializeSessionLoad));
                    frmTsiRemoteFiles.frmTSIDownloadGivenTsiCurrentConfig(tsiFiles);
                }));
            }
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__()} {Utils.__LINE__()} running delay thread ", true);
            RunDelayThread();
        }
        /// <summary>
        /// Only logs; unlike the other config channels, a configsaved message does not schedule the
        /// delay thread.
        /// </summary>
        private void SavedConfigEventMessage(RedisChannel channel, RedisValue message)
        {
            Utils.WriteDebugOutput($"{channel.ToString()} {message.ToString()} ", Utils.__FUNCTION__("SavedConfigEventMessage"), Utils.__LINE__(), true);
        }
        /// <summary>
        /// readconfig and recycle messages do nothing but log and ask RunDelayThread for a
        /// reconnect run.
        /// </summary>
        private void ReadConfigEventMessage(RedisChannel channel, RedisValue message)
        {
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__()} {Utils.__LINE__()} running delay thread ", true);
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__("ReadConfigEventMessage")} {Utils.__LINE__()} {channel.ToString()} {message.ToString()} ", 0);
            Utils.WriteDebugOutput($"{channel.ToString()} {message.ToString()} ", Utils.__FUNCTION__("ReadConfigEventMessage"), Utils.__LINE__(), true);
            RunDelayThread();
        }
        private void TsiRestartEventMessage(RedisChannel channel, RedisValue message)
        {
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__()} {Utils.__LINE__()} running delay thread ", true);
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__("TsiRestartEventMessage")} {Utils.__LINE__()} {channel.ToString()} {message.ToString()} ", 0);
            Utils.WriteDebugOutput($"{channel.ToString()} {message.ToString()} ", Utils.__FUNCTION__("TsiRestartEventMessage"), Utils.__LINE__(), true);
            RunDelayThread();
        }

        /// <summary>
        /// Thread body shared by every channel. It connects to p.IpAddress, subscribes Event to the
        /// literal channel name and blocks until its entry leaves TaskList. If the connection is
        /// null or an exception is thrown, it logs and ends the thread, and its TaskList entry
        /// stays until the next clear.
        /// </summary>
        public void SubscribeTask(object parameterObject, string RedisChannelName,
            Action<RedisChannel, RedisValue> Event)
        {
            threadParameter p = (threadParameter)parameterObject;
            // The name carries the channel and address, so each of the six threads per address can
            // be told apart in debug output.
            Thread.CurrentThread.Name = $"RedisPubSubListener_{RedisChannelName}_{p.IpAddress}";
            RedisEvent sub = new RedisEvent();
            Utils.WriteDebugOutput("Redis Event Thread is running " + Thread.CurrentThread.Name, 4UL, true, true);
            Utils.WriteDebugOutput($"Subscribing (1) Redis Channel {Thread.CurrentThread.Name}", Utils.__FUNCTION__(), Utils.__LINE__(), true);
            try
            {
                var connection = new RedisConnect().Connect(p.IpAddress, "", 3000);
                if (connection != null)
                {
                    ISubscriber subscriber = connection.GetSubscriber();

                    sub.Subscription = subscriber;
                    subscriber.Subscribe(new RedisChannel(RedisChannelName, RedisChannel.PatternMode.Literal), Event);
                    Utils.WriteDebugOutput($"Subscribed Redis Channel {Thread.CurrentThread.Name}", Utils.__FUNCTION__(), Utils.__LINE__(), true);
                    // Polls every 100 ms until this entry's Index leaves TaskList; that is the
                    // only stop signal. TaskList is read under a lock because the UI thread may
                    // clear or add to it.
                    while (TaskListContains(p.Index))
                    {
                        Thread.Sleep(100);
                    }

                    // Reached only once the entry is gone, so the connection and its subscription
                    // live exactly as long as the entry does.
                    connection.Dispose();
                }
                else
                {
                    Utils.WriteErrorLog("Error Connecting Redis", Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                }
            }
            catch (Exception ex)
            {
                TallyConsoleApplication.Trace.WriteException(ex);
                return;
            }
            Utils.WriteDebugOutput("Redis Event Thread is exiting ", 4UL, true, true);
        }

        /// <summary>
        /// Reads the list under the same lock the UI thread takes for Clear and Add, so a poll
        /// never sees the list while it is being changed.
        /// </summary>
        private bool TaskListContains(int index)
        {
            lock (TaskList)
            {
                return TaskList.Find(item => (item.Index == index)) != null;
            }
        }

        /// <summary>
        /// Each SubscribeTo* method matches ParameterizedThreadStart and only binds one channel
        /// name to its handler.
        /// </summary>
        public void SubscribeToXover(object parameterObject)
        {
            SubscribeTask(parameterObject, "xover", XoverEventMessage);
        }
        public void SubscribeToExtFileContent(object parameterObject)
        {
            SubscribeTask(parameterObject, "ExtFileContent", ExtFileEventMessage);
        }
        public void SubscribeToChangedConfig(object parameterObject)
        {
            SubscribeTask(parameterObject, "newconfig", ChangedConfigEventMessage);
        }
        public void SubscribeToReadConfig(object parameterObject)
        {
            SubscribeTask(parameterObject, "readconfig", ReadConfigEventMessage);
        }
        public void SubscribeToSavedConfig(object parameterObject)
        {
            SubscribeTask(parameterObject, "configsaved", SavedConfigEventMessage);
        }
        public void SubscribeToTsiRestart(object parameterObject)
        {
            SubscribeTask(parameterObject, "recycle", TsiRestartEventMessage);
        }

        /// <summary>
        /// Does nothing unless Config.SendCFGToRedis is set. It stops any old listeners, builds new
        /// entries and then starts one background thread per entry.
        /// </summary>
        public void SubscribeToRedis(frmTallySystem ts)
        {
            Utils.WriteDebugOutput(Utils.__FUNCTION__("SubscribeToRedis"), 4);
            if (!Config.SendCFGToRedis)
            {
                return;
            }
            if (TaskList != null)
            {
                // Clearing stops the old listeners, and the 250 ms sleep gives them more than two
                // 100 ms polls to see their entries gone before new connections open.
                lock (TaskList) { TaskList.Clear(); }
                Thread.Sleep(250);
            }
            // Needed only after the parameterless constructor; that path leaves TaskList and the
            // settings list null.
            if (TaskList == null)
            {
                TaskList = new List<threadParameter>();
            }
            if (TSISettingsList == null)
            {
                TSISettingsList = new TSIOpenSettingsList();
                TSIOpenSettings.LoadTSISettings(ref TSISettingsList, null);
                TSIOpenSettings.updateTSISettingsDictionaries(ref TSISettingsList);
                TSIOpenSettings.updateTSISettingsListWithCurrentConfigs(ref TSISettingsList, ts);
            }
            Utils.WriteDebugOutput($"{Utils.__FUNCTION__("SubscribeToRedis")} {Utils.__LINE__()}", 4);
            Utils.WriteDebugOutput("TSI List length " + TSISettingsList.List.Count, 4);
            Utils.WriteDebugOutput("Redis task list length " + TaskList.Count, 4);

            foreach (TSIOpenSettings tsGlobalSetting in TSISettingsList.List)
            {
                // Entries with AssumeOnline false get no listeners at all.
                if (tsGlobalSetting.AssumeOnline == false)
                {
                    continue;
                }
                // Two passes, IPAddress1 then IPAddress2; an address that is not a valid IPv4
                // string is skipped. Example: one online entry with both addresses valid adds 12
                // tasks.
                for (int i = 0; i < 2; i++)
                {
                    var address = (i == 0) ? tsGlobalSetting.IPAddress1 : tsGlobalSetting.IPAddress2;
                    if (PhysicalSessionFile.ValidIPv4String(address))
                    {
                        Utils.WriteDebugOutput($"Creating Redis threads for {address}", 4);
                        // All six entries for the address are built before the lock and added
                        // together, so a poll never sees only part of the set.
                        threadParameter param1 =
                            new threadParameter(++TaskIndex, address, SubscribeToExtFileContent);
                        threadParameter param2 =
                            new threadParameter(++TaskIndex, address, SubscribeToChangedConfig);
                        threadParameter param3 =
                            new threadParameter(++TaskIndex, address, SubscribeToReadConfig);
                        threadParameter param4 =
                            new threadParameter(++TaskIndex, address, SubscribeToSavedConfig);
                        threadParameter param5 =
                            new threadParameter(++TaskIndex, address, SubscribeToTsiRestart);
                        threadParameter param6 =
                            new threadParameter(++TaskIndex, address, SubscribeToXover);
                    
                        lock (TaskList)
                        {
                            TaskList.Add(param1);
                            TaskList.Add(param2);
                            TaskList.Add(param3);
                            TaskList.Add(param4);
                            TaskList.Add(param5);
                            TaskList.Add(param6);
                        }
                    }
                }
            }
            
            // Each thread gets its own entry as the argument, which SubscribeTask casts back to
            // read Index and IpAddress.
            foreach (var task in TaskList)
            {
                Thread thread = new Thread(task.Event) { IsBackground = true };
                Utils.WriteDebugOutput("Starting Redis thread for " + task.IpAddress, Utils.__FUNCTION__("SubscribeToRedis"), Utils.__LINE__(), true);
                thread.Start (task);
            }
        }

        /// <summary>
        /// Only clears TaskList; each listener disposes its own connection when its next poll finds
        /// its entry gone.
        /// </summary>
        public void UnsubscribeFromRedis()
        {
            Utils.WriteDebugOutput($"Unsubscribing (0) Redis thread ", 4);
            
            Utils.WriteDebugOutput($"Unsubscribing (0) Redis thread ", Utils.__FUNCTION__("UnsubscribeFromRedis"), Utils.__LINE__(), true);
            if (!Config.SendCFGToRedis)
            {
                return;
            }
            
            if (TaskList != null)
            {
                lock (TaskList) { TaskList.Clear(); }
                Thread.Sleep(250);
            }
        }
        /// <summary>
        /// Waits 5 s so that a burst of config messages leads to one reconnect, then clears the
        /// flag under the lock so a later event can schedule another run.
        /// </summary>
        private void DelayThread(bool connectIfNotConnected)
        {
            Thread.Sleep(5000);
            ts.connectTSIsConditionally(connectIfNotConnected);
            ts.UpdateFileMenuItemState(false);
            lock (delayThreadLock)
            {
                DelayThreadRunning = false;
            }
        }

        /// <summary>
        /// Returns at once when Redis config sending is off or the remote session is not the TSI's
        /// current config. Otherwise it starts a delay thread only if none is pending.
        /// </summary>
        public void RunDelayThread(bool connectIfNotConnected = false)
        {
            bool thread = false;

            if (!Config.SendCFGToRedis)
            {
                return;
            }
            //don't connect if connected to older file sesion.
            if (!Session.RemoteSessionIsTsiCurrentConfig(ts))
            {
                return;
            }

            lock (delayThreadLock)
            {
                // The test and the set happen under one lock, so two events arriving together
                // cannot both start a thread; the later one is covered by the run already pending.
                if (DelayThreadRunning == false)
                {
                    DelayThreadRunning = true;
                    thread = true;
                }
            }

            if (thread)
            {
                // The thread is started outside the lock; the flag taken above already stops any
                // other caller from starting one.
                Thread newThread = new Thread(() => DelayThread(connectIfNotConnected));
                newThread.IsBackground = true;
                newThread.Start();
            }
        }
    }
}
