/*
 * Listens on Redis pub/sub channels of every TSI marked AssumeOnline and reacts to their
 * configuration events. SubscribeToRedis builds five threadParameter entries for each valid IPv4
 * address of such a TSI and starts a background thread for each entry. Each thread connects,
 * subscribes, and stays alive while its entry remains in TaskList, so clearing TaskList stops them
 * all. Handlers run on Redis callback threads. File content is marshalled to the UI thread and
 * loaded. Config, read and restart events end in RunDelayThread, which debounces TSI reconnection
 * through a flag guarded by delayThreadLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using StackExchange.Redis;
using System.Threading;
using System.Security.Cryptography;
namespace TallyConsoleApplication
{
    public class ExtFileEvent : Form
    {
        frmTallySystem ts;
        Session session;
        /// <summary>
        /// Shared with every listener thread. Each thread checks it by Index every 100 ms and exits
        /// once its own entry is gone.
        /// </summary>
        List<threadParameter> TaskList;
        /// <summary>
        /// Only ever incremented. Indices from a cleared list never match entries added later, so
        /// old threads still exit after a resubscribe.
        /// </summary>
        int TaskIndex;
        public object delayThreadLock;
        TSIOpenSettingsList TSISettingsList;
        /// <summary>
        /// True from the moment a delay thread is launched until that thread finishes. It is read
        /// and written only under delayThreadLock.
        /// </summary>
        bool DelayThreadRunning;

        /// <summary>
        /// Ties a listener thread to its address and entry point. The instance itself is passed as
        /// the thread's start argument.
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
        /// Leaves the list, settings and lock unset. The two-argument constructor is the one that
        /// prepares them for subscribing and for RunDelayThread.
        /// </summary>
        public ExtFileEvent()
        {
            this.ts = null;
            session = null;
            this.TaskList = null;
            TaskIndex = 0;
            TSISettingsList = null;
            DelayThreadRunning = false;
            this.delayThreadLock = null;
        }

        public ExtFileEvent(frmTallySystem _ts, Session _session)
        {
            this.ts = _ts;
            this.session = _session;
            this.TaskList = new List<threadParameter>();
            TaskIndex = 0;
            DelayThreadRunning = false;
            TSISettingsList = new TSIOpenSettingsList();
            Utils.WriteDebugOutput15(String.Format("{0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()), 0);
            // Settings are loaded and then merged with the current configs up front, because
            // SubscribeToRedis reloads them only when the list is null.
            TSIOpenSettings.LoadTSISettings(ref TSISettingsList, null);
            TSIOpenSettings.updateTSISettingsListWithCurrentConfigs(ref TSISettingsList, _ts);
            if (this.delayThreadLock == null)
            {
                this.delayThreadLock = new Object();
            }
        }

        public void SetSession(Session _session)
        {
            this.session = _session;
        }
        private void ExtFileEventMessage(RedisChannel channel, RedisValue message)
        {
            // Removes newlines and tabs, then blanks between tags. For example, "<a>\n  <b>"
            // becomes "<a>  <b>" and then "<a><b>".
            message = Regex.Replace((string)message, @"[\n\t]", "");
            message = Regex.Replace((string)message, @">[ \t]+<", "><");
            Utils.WriteDebugOutput15(String.Format("{0} {1} {2} {3} ",
                Utils.__FUNCTION__(), Utils.__LINE__(),
                channel.ToString(), message.ToString()), 0);
            Utils.WriteDebugOutput12(Utils.__FUNCTION__(), 4, true, true);

            // Redis delivers messages on its own threads. Off the UI thread, the method re-invokes
            // itself through Invoke, which blocks this thread until the load finishes, and the
            // second call takes this branch. The cleanup above runs again on that call but changes
            // nothing.
            if( !this.InvokeRequired )
            {
                Session.RemoteSessionDiffers = true;
                Session.LoadExtensionString(ts, this.session, message, frmTallySystem.tscTables);
                return;
            }

            this.Invoke(new Action<RedisChannel, RedisValue>(ExtFileEventMessage), channel, message);
        }

        private void ChangedConfigEventMessage(RedisChannel channel, RedisValue message)
        {
            Utils.WriteDebugOutput15(String.Format("{0} {1} {2} {3} ",
                Utils.__FUNCTION__(), Utils.__LINE__(),
                channel.ToString(), message.ToString()), 0);
            ts.UpdateTSISettingsList();

            if(frmTallySystem.TsiToLoad != null)
            {
                // The pending TSI is read and cleared before the UI call, so this message takes
                // that value and it is not handed to a later newconfig message.
                TSIOpenSettings tsiToLoad = frmTallySystem.TsiToLoad;
                frmTallySystem.TsiToLoad = null;
                // ts.Invoke creates the download form on the UI thread and waits for it to finish.
                ts.Invoke(new Action(() =>
                {
                    frmTsiRemoteFiles frmDownload = new frmTsiRemoteFiles(ts, new dlgInitializeSessionLoad(ts.InitializeSessionLoad));
                    frmDownload.frmTSIDownloadGivenTsiCurrentConfig(tsiToLoad);
                }));
            }
            Utils.WriteDebugOutput24(string.Format("{0} {1} running delay thread ", Utils.__FUNCTION__(), Utils.__LINE__()), true);

            RunDelayThread();
        }

        /// <summary>
        /// Messages on configsaved are received but cause no action.
        /// </summary>
        private void SavedConfigEventMessage(RedisChannel channel, RedisValue message)
        {
        }
        private void ReadConfigEventMessage(RedisChannel channel, RedisValue message)
        {
            Utils.WriteDebugOutput24(string.Format("{0} {1} running delay thread ", Utils.__FUNCTION__(), Utils.__LINE__()), true);
            Utils.WriteDebugOutput15(String.Format("{0} {1} {2} {3} ",
                Utils.__FUNCTION__(), Utils.__LINE__(),
                channel.ToString(), message.ToString()), 0);
            RunDelayThread();
        }
        private void TsiRestartEventMessage(RedisChannel channel, RedisValue message)
        {
            Utils.WriteDebugOutput24(string.Format("{0} {1} running delay thread ", Utils.__FUNCTION__(), Utils.__LINE__()), true);
            Utils.WriteDebugOutput15(String.Format("{0} {1} {2} {3} ",
                Utils.__FUNCTION__(), Utils.__LINE__(),
                channel.ToString(), message.ToString()), 0);
            RunDelayThread();
        }

        /// <summary>
        /// Runs as the body of one listener thread. The subscription and its connection live as
        /// long as the wait loop below runs, and the multiplexer is disposed once the loop ends.
        /// </summary>
        public void SubscribeTask(object parameterObject, string RedisChannelName, Action<RedisChannel, RedisValue> Event)
        {
            threadParameter p = (threadParameter)parameterObject;
            // The thread name combines channel and address, for example
            // RedisPubSubListener_newconfig_ followed by the TSI address.
            Thread.CurrentThread.Name = "RedisPubSubListener_" + RedisChannelName + "_" + p.IpAddress;
            RedisEvent re = new RedisEvent();
            Utils.WriteDebugOutput12("Redis Event Thread is running " + Thread.CurrentThread.Name, 4, true, true);
            try
            {
                RedisConnect rc = new RedisConnect();
                ConnectionMultiplexer conn = rc.Connect(p.IpAddress, "", 3000);

                if (conn != null)
                {
                    ISubscriber subscription = conn.GetSubscriber();
                    re.Subscription = subscription;
                    // Literal mode matches the channel name exactly, with no glob pattern.
                    subscription.Subscribe(new RedisChannel(RedisChannelName, RedisChannel.PatternMode.Literal), Event);
                    // Polls every 100 ms. UnsubscribeFromRedis or a new SubscribeToRedis ends the
                    // loop by clearing the list.
                    while (TaskList.Find(item => item.Index == p.Index) != null)
                    {
                        Thread.Sleep(100);
                    }

                    conn.Dispose();
                }
                else
                {
                    // Without a connection the thread logs the error and exits; nothing here
                    // retries it.
                    Utils.WriteErrorLog("Error Conecting Redis", Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                }

            }
            catch (Exception e)
            {
                // An exception ends the thread without the exit message below.
                Trace.WriteException(e);
                return;
            }
            Utils.WriteDebugOutput12("Redis Event Thread is exiting ", 4, true, true);

        }
        /// <summary>
        /// Each of these wrappers fixes one channel name and handler, so the wrapper can serve as a
        /// ParameterizedThreadStart.
        /// </summary>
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


        public void SubscribeToRedis(frmTallySystem ts)
        {
            Utils.WriteDebugOutput15(Utils.__FUNCTION__(), 4);

            // With Redis config sending disabled, no listener is started.
            if (!Config.SendCFGToRedis)
            {
                return;
            }

            // Restarts all listeners. Clearing the list and waiting 250 ms, longer than the 100 ms
            // poll, gives old threads time to see their entries gone before new entries are added.
            if (TaskList != null)
            {
                TaskList.Clear();
                Thread.Sleep (250);
            }

            if (TSISettingsList == null)
            {
                TSISettingsList = new TSIOpenSettingsList();
                TSIOpenSettings.LoadTSISettings(ref TSISettingsList, null);
                TSIOpenSettings.updateTSISettingsListWithCurrentConfigs(ref TSISettingsList, ts);
            }

            Utils.WriteDebugOutput15("TSI List length " + TSISettingsList.List.Count, 4);
            Utils.WriteDebugOutput15("Redis task list length " + TaskList.Count, 4);

            foreach (TSIOpenSettings tsiSettings in TSISettingsList.List)
            {
                if (tsiSettings.AssumeOnline)
                {
                    // Both addresses of a TSI are tried, and each valid one gets five threads. One
                    // TSI with a single valid address adds five entries with consecutive indices;
                    // two TSIs with both addresses valid add twenty.
                    for (int i = 0; i < 2; i++)
                    {
                        string tsiIpAddress = (i == 0) ? tsiSettings.IPAddress1 : tsiSettings.IPAddress2;
                        if (PhysicalSessionFile.ValidIPv4String(tsiIpAddress))
                        {
                            Utils.WriteDebugOutput15("Creating Redis threads for " + tsiIpAddress, 4);
                            // Create a t1.Event for each item on list
                            threadParameter p1 = new threadParameter(++this.TaskIndex, tsiIpAddress, new ParameterizedThreadStart(SubscribeToExtFileContent));
                            threadParameter p2 = new threadParameter(++this.TaskIndex, tsiIpAddress, new ParameterizedThreadStart(SubscribeToChangedConfig));
                            threadParameter p3 = new threadParameter(++this.TaskIndex, tsiIpAddress, new ParameterizedThreadStart(SubscribeToReadConfig));
                            threadParameter p4 = new threadParameter(++this.TaskIndex, tsiIpAddress, new ParameterizedThreadStart(SubscribeToSavedConfig));
                            threadParameter p5 = new threadParameter(++this.TaskIndex, tsiIpAddress, new ParameterizedThreadStart(SubscribeToTsiRestart));

                            TaskList.Add(p1);
                            TaskList.Add(p2);
                            TaskList.Add(p3);
                            TaskList.Add(p4);
                            TaskList.Add(p5);
                        }
                    }
                }
            }

            // Starts every entry in the list. The list was cleared above, so each of these threads
            // is newly created here.
            foreach (threadParameter p in TaskList)
            {
                // start each t1.Event 

                Thread t = new Thread(p.Event);
                t.IsBackground = true;
                Utils.WriteDebugOutput15("Starting Redis thread for " + p.IpAddress, 4);

                t.Start(p);
            }

        }
        /// <summary>
        /// Stops listeners by emptying the list. The 250 ms sleep spans more than two of the 100 ms
        /// polls each thread makes before disposing its connection.
        /// </summary>
        public void UnsubscribeFromRedis()
        {
            Utils.WriteDebugOutput15("Unsubscribing Redis thread ", 4);
            if (!Config.SendCFGToRedis)
            {
                return;
            }

            if (TaskList != null)
            {
                TaskList.Clear();
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Body of the debounce thread. It waits five seconds, reconnects TSIs as needed and
        /// refreshes the file menu, and only then clears the flag, so requests during the wait and
        /// the work are absorbed by this run.
        /// </summary>
        private void DelayThread(bool connectIfNotConnected)
        {
            System.Threading.Thread.Sleep(5000);
            ts.connectTSIsConditionally(connectIfNotConnected);

            ts.UpdateFileMenuItemState(false);

            lock (delayThreadLock)
            {
                DelayThreadRunning = false;
            }
        }
        /*************************************************************************
         * Wait 5000 ms and then run conditional connections of active TSI's
         * Debounce rapid starting request that might come from multiple remote sources
         * in quick succession.
         */
        public void RunDelayThread(bool connectIfNotConnected = false)
        {

           // Set inside the lock but acted on outside it, so the thread is started without holding
           // delayThreadLock.
           bool doLaunch = false;

            if (!Config.SendCFGToRedis)
            {
                return;
            }

            // Nothing happens unless the remote session is the TSI's current config.
            if (!Session.RemoteSessionIsTsiCurrentConfig(ts))
            {
                return;
            }

            // Test-and-set under the lock. When several listener threads call at once, only the
            // first sees the flag clear and launches; the others return without queuing a second
            // run.
            lock (delayThreadLock)
            {
                if (!DelayThreadRunning)
                {
                    DelayThreadRunning = true;
                    doLaunch = true;
                }
            }

            if (doLaunch)
            {
                // The lambda captures connectIfNotConnected and passes it to DelayThread
                // unchanged.
                Thread t = new Thread(() => DelayThread(connectIfNotConnected));
                t.IsBackground = true;
                t.Start();
            }
        }
    }
}
