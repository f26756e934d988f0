using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TallyConsoleApplication.Communication;
using Xunit;

namespace TallyConsoleApplication.Tests
{
    /// <summary>
    /// The console talking to a TSI unit: connect/register/keep-alive, configuration upload (full,
    /// selective, live edit), cluster, TC2/TC3 switch, clock query, UDP discovery and network
    /// commands. The unit is TsiTestPeer on 127.0.0.1; every TSI of the session points there and
    /// the configured TSINet/TSCNet/UDP ports are set to free ports as the configuration dialog
    /// would set them.
    /// </summary>
    public class TsiCommunicationTests : IDisposable
    {
        private const string Etx = "\x03";
        private static readonly Type ConfigType = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        private const BindingFlags Any = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly Dictionary<string, object> _savedConfig = new Dictionary<string, object>();
        private readonly List<Action> _cleanup = new List<Action>();
        private static bool _inTest;

        public TsiCommunicationTests() { _inTest = true; }

        #region helpers

        private static frmTallySystem Main
        {
            get
            {
                frmTallySystem f = frmTallySystem.mainFormControl;
                if (f == null || f.IsDisposed)
                {
                    // Form1_Load's ProcessCleanup kills every windowless process with this
                    // process's name ("mono" here) unless EnableNullProcessDetect is off.
                    using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Gardadex Video\Tally System Console 3.8"))
                        key.SetValue("EnableNullProcessDetect", 0, Microsoft.Win32.RegistryValueKind.DWord);
                    // Without a handler Mono ends the application on the first exception thrown
                    // while painting (Application.Exit from OnThreadException).
                    Application.ThreadException += (s, e) => { };
                    // Safety net: a dialog nobody expected in these tests is closed after 3 s
                    // instead of blocking the run.
                    var seen = new Dictionary<Form, DateTime>();
                    var guard = new System.Windows.Forms.Timer { Interval = 250 };
                    guard.Tick += (s, e) =>
                    {
                        if (!_inTest) { seen.Clear(); return; }
                        foreach (Form d in new ArrayList(Application.OpenForms))
                        {
                            if (!d.Modal) continue;
                            if (!seen.ContainsKey(d)) seen[d] = DateTime.Now;
                            else if (DateTime.Now - seen[d] > TimeSpan.FromSeconds(3)) CloseDialog(d, false);
                        }
                    };
                    guard.Start();
                    frmTallySystem created = new frmTallySystem();
                    WithDialogs(created.Show, DialogResult.No, () => true);
                    Pump(() => frmTallySystem.mainFormControl == created, 10000);
                    f = created;
                }
                return f;
            }
        }

        /// <summary>Sets a Config setting (internal class) as the configuration dialog would; the
        /// old value comes back after the test.</summary>
        private void Cfg(string name, object value)
        {
            FieldInfo fi = ConfigType.GetField(name, Any);
            PropertyInfo pi = fi == null ? ConfigType.GetProperty(name, Any) : null;
            if (!_savedConfig.ContainsKey(name))
                _savedConfig[name] = fi != null ? fi.GetValue(null) : pi.GetValue(null);
            if (fi != null) fi.SetValue(null, value); else pi.SetValue(null, value);
        }

        private static object Call(object target, string method, params object[] args)
        {
            Type t = target as Type ?? target.GetType();
            MethodInfo m = t.GetMethods(Any).First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(target is Type ? null : target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>Runs the UI message loop until cond holds (the console marshals its UI updates
        /// onto this thread).</summary>
        private static bool Pump(Func<bool> cond, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (true)
            {
                Application.DoEvents();
                if (cond()) return true;
                if (DateTime.Now > end) return false;
                Thread.Sleep(5);
            }
        }

        private static string Await(TsiTestPeer.Channel ch, Func<string, bool> match, int timeoutMs = 5000)
        {
            string found = null;
            Pump(() => (found = ch.Messages.FirstOrDefault(match)) != null, timeoutMs);
            return found;
        }

        /// <summary>While action runs (it may open modal dialogs), answers message boxes with
        /// answer and closes any other modal dialog once closeWhen holds.</summary>
        private static void WithDialogs(Action action, DialogResult answer, Func<bool> closeWhen, int timeoutMs = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in new ArrayList(Application.OpenForms))
                {
                    if (f.GetType().Name == "MessageBoxForm")
                        f.DialogResult = answer;
                    else if (f.Modal && (closeWhen() || DateTime.Now > end))
                        CloseDialog(f, DateTime.Now > end);
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
        }

        /// <summary>Closes a modal dialog. The upload status dialog has no close box: it closes
        /// itself when every send is done, else its Close button is enabled once its monitoring
        /// thread has ended (Cancel All, when cancel is set, gets it there). Closed earlier, that
        /// thread's BeginInvoke on the closed window ends the test host.</summary>
        private static void CloseDialog(Form f, bool cancel)
        {
            if (!(f is frmUploadProgress)) { f.Close(); return; }
            var close = (Button)typeof(frmUploadProgress).GetField("CloseUploadStatusButton", Any).GetValue(f);
            if (close.Enabled) close.PerformClick();
            else if (cancel) ((Button)typeof(frmUploadProgress).GetField("CancelAllUploadButton", Any).GetValue(f)).PerformClick();
        }

        /// <summary>A TSI row of the session pointed at the peer (127.0.0.1, the peer's ports in
        /// the configured TSINet/TSCNet port settings, TC2 mode).</summary>
        private TSISystem AddTsi(TsiTestPeer peer, int tsiNetPort = 0)
        {
            frmTallySystem main = Main;
            Cfg("_SendCFGToRedis", false);
            Cfg("TSIConnectPort", tsiNetPort != 0 ? tsiNetPort : peer.TsiNet.Port);
            Cfg("TSCNetConnectPort", peer.TscNet.Port);
            Cfg("ValidateTables", false);
            Cfg("LoginTimeout", 3000);
            Cfg("ConnectTimeout", 4000);

            var tsi = new TSISystem { Name = "T2-TSI", InterfaceNumber = "1", IPAddress = "127.0.0.1", Active = true };
            TSISystemList.tsiSystemList.Add(tsi);
            _cleanup.Add(() =>
            {
                if (tsi.TSISocket != null && (tsi.TSISocket.IsConnected() || tsi.TSCSocket.IsConnected()))
                {
                    tsi.Disconnect("test", "cleanup");
                    Pump(() => !tsi.TSISocket.IsConnected() && !tsi.TSCSocket.IsConnected(), 6000);
                }
                if (tsi.scheduler != null) tsi.scheduler.Stop();
                if (tsi.TSISocket != null) tsi.TSISocket.Stop();
                if (tsi.TSCSocket != null) tsi.TSCSocket.Stop();
                main.currentTSIConnections.RemoveConnection(tsi);
                TSISystemList.tsiSystemList.Remove(tsi);
                Pump(() => false, 50);
            });
            return tsi;
        }

        /// <summary>File → Connect to TSI System(s), then waits for both registrations.</summary>
        private static void ConnectViaMenu(TsiTestPeer peer, TSISystem tsi)
        {
            Main.connectTSIMenuItem_Click(null, EventArgs.Empty);
            Assert.NotNull(Await(peer.TsiNet, m => m == "ZZREG13"));
            Assert.NotNull(Await(peer.TscNet, m => m == "ZCONSOL1"));
            Assert.True(Pump(() => tsi.TSISocket.IsLoggedIn()), "TSINet not logged in");
        }

        private GlobalExpression AddSessionVariable(string name, string expression)
        {
            var table = new ExtendedGlobalTable("T2 subroutines");
            var ge = new GlobalExpression { Name = name, Expression = expression };
            table.globalExpressionTableEntries.Add(ge);
            Tables.extendedGlobalExpList.Add(table);
            _cleanup.Add(() => Tables.extendedGlobalExpList.Remove(table));
            return ge;
        }

        private static ProgressState UploadState(TSISystem tsi)
        {
            return tsi.scheduler.GetInitObject(null).messageSender.progressState;
        }

        private static List<string> Between(List<string> msgs, string first, string last)
        {
            int a = msgs.FindIndex(m => m.StartsWith(first));
            int b = msgs.FindIndex(m => m.StartsWith(last));
            return a < 0 || b < a ? new List<string>() : msgs.GetRange(a, b - a + 1);
        }

        public void Dispose()
        {
            _inTest = false;
            for (int i = _cleanup.Count - 1; i >= 0; i--)
            {
                try { _cleanup[i](); } catch { }
            }
            foreach (var kv in _savedConfig)
            {
                FieldInfo fi = ConfigType.GetField(kv.Key, Any);
                if (fi != null) fi.SetValue(null, kv.Value); else ConfigType.GetProperty(kv.Key, Any).SetValue(null, kv.Value);
            }
        }

        #endregion

        // Connect/disconnect through the File menu handler.
        [Fact]
        public void TsiComm_ConnectMenu_RegistersBothChannels_KeepsAlive_AndDisconnectUnregisters()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);

                ConnectViaMenu(peer, tsi);
                Assert.Contains(tsi, Main.currentTSIConnections.GetCurrentConnections());
                // keep-alive: ZPING1 on TSINet, ZCONSOL1 repeated on TSCNet (1 s timer)
                Assert.True(Pump(() => peer.TsiNet.Messages.Contains("ZPING1") &&
                                       peer.TscNet.Messages.Count(m => m == "ZCONSOL1") >= 2, 5000), "no keep-alive");

                Main.connectTSIMenuItem_Click(null, EventArgs.Empty);   // toggles to disconnect

                Assert.NotNull(Await(peer.TsiNet, m => m == "ZZREG03"));
                Assert.NotNull(Await(peer.TscNet, m => m == "ZCONSOL0"));
                Assert.True(Pump(() => peer.TsiNet.ClosedByConsole && peer.TscNet.ClosedByConsole, 6000), "sockets left open");
                Assert.True(Pump(() => !Main.currentTSIConnections.GetCurrentConnections().Contains(tsi)));
            }
        }

        // File → Update TSI Configuration sends start marker, the session tables, end marker.
        [Fact]
        public void TsiComm_SendConfiguration_FramesSessionTablesBetweenStartAndEndMarkers()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                AddSessionVariable("T2_VAR", "1+2");

                WithDialogs(() => Call(Main, "sendTSIMenuItem_Click", null, EventArgs.Empty),
                            DialogResult.Yes, () => peer.TsiNet.Messages.Contains("ZCFG:END"));

                List<string> upload = Between(peer.TsiNet.Messages, "ZCFG:START", "ZCFG:END");
                Assert.Equal("ZCFG:START1", upload.FirstOrDefault());
                Assert.Contains("VC_DA_DEVICE_NAME\0*_DA\0", upload);
                Assert.Contains("VCT2_VAR\u00001+2\0", upload);
                Assert.Equal("ZCFG:END", upload.Last());
                Assert.True(Pump(() => UploadState(tsi) == ProgressState.COMPLETED));
            }
        }

        // Error path: no TSI is active any more, so Update TSI Configuration stops at its
        // message; the TSI still connected from before gets no configuration.
        [Fact]
        public void TsiComm_SendConfiguration_NoActiveTsi_SendsNothing()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                ConnectViaMenu(peer, tsi);
                tsi.Active = false;

                WithDialogs(() => Call(Main, "sendTSIMenuItem_Click", null, EventArgs.Empty),
                            DialogResult.OK, () => peer.TsiNet.Messages.Contains("ZCFG:END"));
                Pump(() => peer.TsiNet.Messages.Any(m => m.StartsWith("ZCFG")), 2000);

                Assert.DoesNotContain(peer.TsiNet.Messages, m => m.StartsWith("ZCFG"));
            }
        }

        // File → Update Selected TSI Configuration; only the chosen message groups go out.
        [Fact]
        public void TsiComm_SelectiveSend_SendsOnlySelectedGroups()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                AddSessionVariable("T2_VAR", "1+2");
                frmTallySystem main = Main;

                // what selectiveSendTSIMenuItem_Click does after the selection dialog's OK
                Call(main, "ResetSelectiveTSIUpdateVars");
                main.SelectiveUpdateLookup[frmTallySystem.MsgGroups.DEVICE_DEFINITIONS] = true;
                main.isFullTSIUpldate = false;
                WithDialogs(() => Call(main, "InitTSIConfigurationTask"),
                            DialogResult.Yes, () => peer.TsiNet.Messages.Contains("ZCFG:END"));

                List<string> upload = Between(peer.TsiNet.Messages, "ZCFG:START", "ZCFG:END");
                Assert.Equal("ZCFG:START0", upload.FirstOrDefault());
                Assert.Equal("ZCFG:END", upload.LastOrDefault());
                Assert.DoesNotContain(upload, m => m.StartsWith("VC"));   // variables group not selected
            }
        }

        // A live edit is pushed at once to connected TSIs when incremental update is on,
        // outside any upload markers; a backslash goes out escaped as \5c.
        [Fact]
        public void TsiComm_LiveEdit_IsPushedOnlyWithIncrementalUpdate()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                ConnectViaMenu(peer, tsi);

                Cfg("IncrementalTSIUpdate", false);
                Main.UpdateTSIConfiguration(new GlobalExpression { Name = "T2_OFF", Expression = "0" });
                Cfg("IncrementalTSIUpdate", true);
                Main.UpdateTSIConfiguration(new GlobalExpression { Name = "T2_LIVE", Expression = "a\\b" });

                Assert.Equal("VCT2_LIVE\0a\\b\0", Await(peer.TsiNet, m => m.StartsWith("VCT2_LIVE")));
                Assert.Contains("VCT2_LIVE\0a\\5cb\0", TsiTestPeer.Latin1.GetString(peer.TsiNet.Raw));
                Assert.DoesNotContain(peer.TsiNet.Messages, m => m.StartsWith("VCT2_OFF"));
                Assert.DoesNotContain(peer.TsiNet.Messages, m => m.StartsWith("ZCFG"));
            }
        }

        // A live edit with accented text goes out whole, each byte of the default
        // encoding escaped (Mono's UTF-8 gives the é two bytes).
        [Fact]
        public void TsiComm_LiveEdit_SendsAccentedTextWhole()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                ConnectViaMenu(peer, tsi);

                Cfg("IncrementalTSIUpdate", true);
                Main.UpdateTSIConfiguration(new GlobalExpression { Name = "T2_TEXT", Expression = "Caméra 1" });

                string sent = TsiTestPeer.Latin1.GetString(Encoding.Default.GetBytes("VCT2_TEXT\0Caméra 1\0"));
                Assert.Equal(sent, Await(peer.TsiNet, m => m.StartsWith("VCT2_TEXT")));
            }
        }


        /// <summary>A router of the session on the test TSI, flagged as configuration source.</summary>
        private TopologyObject AddRouter(TSISystem tsi, string name)
        {
            var rtr = new TopologyObject { Name = name };
            rtr.Port.Name = name;
            rtr.Port.TSIName = tsi.Name;
            rtr.Port.UsedAsConfigurationSource = true;
            Tables.switcherRouterDeviceList.Add(rtr);
            _cleanup.Add(() => Tables.switcherRouterDeviceList.Remove(rtr));
            return rtr;
        }

        private static string RouterReply(string routerName, string longName)
        {
            string json = "{\"resource_device\":{\"name\":\"" + routerName + "\",\"ioitems\":[{\"id_name\":\"12\",\"level_name\":\"\"," +
                          "\"short_name\":\"CAM1\",\"long_name\":\"" + longName.Replace("\\", "\\\\") + "\",\"alias_name\":\"\"}]}}";
            return "ZRCFGI127.0.0.1\0" + json + "\0";
        }

        private static ResourceItemIO ImportedInput(TopologyObject rtr)
        {
            return rtr[null]._resourceItemInList.FirstOrDefault(i => i.Name == "12");
        }

        // Import Router Configurations asks the TSI (ZRCFG on TSCNet); the reply's JSON
        // becomes input items of the router.
        [Fact]
        public void TsiComm_ImportRouterConfiguration_RequestsAndStoresRouterInputs()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                TopologyObject rtr = AddRouter(tsi, "T2RTR");
                ConnectViaMenu(peer, tsi);

                Call(Main, "importRouterConfigurationsToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal("ZRCFGT2RTR\0", Await(peer.TscNet, m => m.StartsWith("ZRCFG")));
                peer.TscNet.Send(RouterReply("T2RTR", "Camera 1"));

                Assert.True(Pump(() => ImportedInput(rtr) != null), "router input not imported");
                Assert.Equal("Camera 1", ImportedInput(rtr).LongName);
                Assert.Equal("CAM1", ImportedInput(rtr).ShortName);
            }
        }


        /// <summary>UMD "T2UMD" (serial 123, section 1) on a UMD port of the test TSI.</summary>
        private UMDDevice AddUmd(TSISystem tsi)
        {
            var port = new PortDevice { Name = "T2UMDPORT", Type = PortDeviceType.UMD };
            port.TSIName = tsi.Name;
            port.deviceInfo = new StatusDeviceTemplate.StatusDeviceInfo { DeviceID = "T2_UMD", Port = new PortUsage() };
            PortDeviceList.umdPortDeviceList.Add(port);
            var umd = new UMDDevice { Name = "T2UMD", Port = port, SerialID = "123", Section = 1 };
            Tables.umdDeviceList.Add(umd);
            _cleanup.Add(() => { Tables.umdDeviceList.Remove(umd); PortDeviceList.umdPortDeviceList.Remove(port); });
            return umd;
        }

        // An SR status message from the unit on TSCNet becomes the UMD's live text, the
        // value of the UMD grid's live-display column.
        [Fact]
        public void TsiComm_StatusMessage_ShowsAsUmdLiveText()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                UMDDevice umd = AddUmd(tsi);
                ConnectViaMenu(peer, tsi);

                peer.TscNet.Send("SR011231\0T2UMD\0CAM ON\0");

                Assert.True(Pump(() => umd.LiveDisplayContent?.DisplayText == "CAM ON"), "live text not shown");
            }
        }

        // Tools → UMD Direct Entry: starting direct entry for a selected UMD sends the enter
        // command, a preset button its command string, closing the dialog the end command.
        // StatusDevices.dev is not shipped, so the UMD port gets a plain status-device template.
        [Fact]
        public void TsiComm_UmdDirectEntry_SendsDirectCommandBytes()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                AddUmd(tsi);
                ConnectViaMenu(peer, tsi);

                var dlg = new frmUMDDirectControl();
                dlg.Show();
                _cleanup.Add(dlg.Dispose);
                var list = (ListView)dlg.GetType().GetField("displaysListView", Any).GetValue(dlg);
                ListViewItem item = list.Items.Cast<ListViewItem>().Single(i => i.Text == "T2UMD");
                item.Selected = true;

                WithDialogs(() => Call(dlg, "sendDirectButton_Click", null, EventArgs.Empty), DialogResult.OK, () => false);
                Assert.Equal("XD011231\0.\0", Await(peer.TsiNet, m => m.StartsWith("XD") && m.EndsWith(".\0")));
                Call(dlg, "showSerialButton_Click", null, EventArgs.Empty);
                Assert.NotNull(Await(peer.TsiNet, m => m == "XD011231\0" + new string('\x1b', 10) + "%10n%-10n%204w%-204w\0"));
                dlg.Close();
                Assert.NotNull(Await(peer.TsiNet, m => m == "XD011231\0\0\0"));
            }
        }

        // Cluster active TSIs (one active TSI: its address is cleared, then set to its own).
        [Fact]
        public void TsiComm_ClusterSingleActiveTsi_SendsTcpIpDefinitions()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                ConnectViaMenu(peer, tsi);

                WithDialogs(() => Call(Main, "ClusterActiveTSIs_MentuItem_Clicked", null, EventArgs.Empty),
                            DialogResult.Yes, () => false);

                Assert.NotNull(Await(peer.TsiNet, m => m == "DI07F00000100000000"));
                List<string> di = peer.TsiNet.Messages.Where(m => m.StartsWith("DI")).ToList();
                Assert.Equal(new[] { "DI00000000000000000", "DI07F00000100000000" }, di);
            }
        }

        // TC2/TC3 mode switch: one VC message on TCP 10010 of every active TSI.
        [Theory]
        [InlineData(false, "tc2_read=off")]
        [InlineData(true, "tc2_read=on")]
        public void TsiComm_RedisModeSwitch_SendsVcOnPort10010(bool tc3, string expected)
        {
            using (var peer = new TsiTestPeer())
            {
                var vc = new TsiTestPeer.Channel("VC10010");
                vc.Listen(10010);
                _cleanup.Add(vc.Dispose);
                TSISystem tsi = AddTsi(peer);
                ConnectViaMenu(peer, tsi);
                Cfg("_SendCFGToRedis", tc3);
                Cfg("NoRedisForUnknownTSIs", false);

                WithDialogs(() => Call(Main, "UpdateTsiRedisMode_MenuItem_Clicked", null, EventArgs.Empty),
                            DialogResult.Yes, () => false);

                Assert.Equal("VC_SYSVAR_AUTOCFG_1\0" + expected + "\0", Await(vc, m => m.StartsWith("VC")));
            }
        }

        // TCR setup dialog: QY/QT queries; the YR/TR replies (two in one segment, one split over two
        // segments) set the TSI clock state.
        [Fact]
        public void TsiComm_TcrSetup_QueriesDateAndTime_AndParsesSplitReplies()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                var dlg = new frmTCRSetup(tsi);
                _cleanup.Add(() => { dlg.Close(); dlg.Dispose(); });

                Assert.NotNull(Await(peer.TsiNet, m => m == "QY"));
                Assert.NotNull(Await(peer.TsiNet, m => m == "QT"));
                peer.TsiNet.SendRaw(Encoding.ASCII.GetBytes("YR2202401314" + Etx + "TR51"));
                Thread.Sleep(100);
                peer.TsiNet.SendRaw(Encoding.ASCII.GetBytes("1020300429" + Etx));

                Assert.True(Pump(() => tsi.ReceivedClockDateFromTSI && tsi.ReceivedClockTimeFromTSI), "replies not taken");
                Assert.Equal(2, tsi.TCDateMode);
                Assert.True(tsi.TCSyncToInternalClock);
                Assert.False(tsi.TCHoldOnPortFault);
                Assert.True(tsi.TCCompensateDecodeDelay);
                Assert.True(tsi.TCReferenceGood);
                DateTime t = tsi.ClockTime.GetTime();
                Assert.Equal(new DateTime(2024, 1, 31), t.Date);
                Assert.Equal(10, t.Hour);
                Assert.Equal(20, t.Minute);
                Assert.InRange(t.Second, 30, 35);
            }
        }

        // UDP discovery: WHO_IS_ONLINE query to the TSI and parsing of its reply (as the backup query
        // and the config-directory dialog run it).
        [Fact]
        public void TsiComm_UdpDiscovery_QueryAndReplyParsing()
        {
            using (var udp = new TsiTestPeer.Udp())
            {
                Cfg("UDPPort", udp.Port);
                udp.Reply = q => TsiTestPeer.Udp.Datagram(0x10, 5, TsiTestPeer.Udp.Items(
                    "02:TSI4000", "06:127.0.0.1", "0f:07", "08:255.0.0.0", "09:0.0.0.0", "0d:00.11.22.33.44.55",
                    "11:0000100000002000", "15:0100Cfg1,0101Cfg2"));
                var discovery = new TSIDiscovery();
                TSIDiscoveryInfo info = null;
                discovery.DiscoveredTSI += (s, e) => info = e.TSIDiscoveryInfo;
                _cleanup.Add(() => discovery.Stop());

                discovery.StartSingleQuery("127.0.0.1", false);

                byte[] query = udp.WaitFor(d => true);
                Assert.Equal(new byte[] { 0x49, 0x56, 0x55, 0x44, 0x50, 0x30, 0x30, 0x31, 0x41, 0, 0, 0, 0, 0, 0, 0, 0, 5, 0, 0x10, 4, 1, 0, 0 }, query);
                Assert.True(Pump(() => info != null), "reply not parsed");
                Assert.Equal("07", info.UnitID);
                Assert.Equal("127.0.0.1", info.IPAddress);
                Assert.Equal("255.0.0.0", info.SubnetMask);
                Assert.Equal("00.11.22.33.44.55", info.MACAddress);
                Assert.Equal(4096, info.RemainingDiskSpace);
                Assert.Equal(8192, info.TotalDiskSpace);
                Assert.Equal(new List<string> { "Cfg1", "Cfg2" }, info.ConfigDirectoryList);
            }
        }

        // Replies the console must drop: not from a TSI application, missing unit ID, or relayed with
        // another origin address.
        [Theory]
        [InlineData("02:XYZ", "06:127.0.0.1", "0f:01")]
        [InlineData("02:TSI4000", "06:127.0.0.1", "08:255.0.0.0")]
        [InlineData("02:TSI4000", "06:127.0.0.1", "0f:01", "16:127.0.0.2")]
        public void TsiComm_UdpDiscovery_RejectsForeignOrIncompleteReplies(params string[] items)
        {
            byte[] reply = TsiTestPeer.Udp.Datagram(0x10, 5, TsiTestPeer.Udp.Items(items));
            Assert.Null(TSIDiscovery.WhoIsOnlineReplyParser(reply));
        }

        // Network configuration (frmConfiguration): set unit ID / IP of a discovered TSI, unicast in
        // direct communication mode, addressed by MAC.
        [Fact]
        public void TsiComm_UdpNetworkConfig_SetIdAndIp_SendSaveSettingCommands()
        {
            using (var udp = new TsiTestPeer.Udp())
            {
                Cfg("UDPPort", udp.Port);
                Cfg("TSIDirectCommunicationMode", true);
                var entry = new TSIConfigureEntry { Name = "TSI-07-127.0.0.1", InterfaceNumber = "07", IPAddress = "127.0.0.1", MACAddress = "00.11.22.33.44.55" };
                var discovery = new TSIDiscovery();
                _cleanup.Add(() => discovery.Stop());
                Assert.True(discovery.InitializeUDP());

                discovery.ModifyTSIInterfaceID(entry, "20");
                discovery.ModifyTSIIPAddress(entry, "127.0.0.1");

                byte[] setId = udp.WaitFor(d => TsiTestPeer.Udp.PayloadText(d).Contains("0f:"));
                byte[] setIp = udp.WaitFor(d => TsiTestPeer.Udp.PayloadText(d).Contains("07:"));
                Assert.Equal(0x13, setId[19]);   // SAVE_SETTING
                Assert.Equal(1, setId[20]);      // CMD
                Assert.Equal("001\00410004000" + "0f:14\0" + "0d:00.11.22.33.44.55\0", TsiTestPeer.Udp.PayloadText(setId));
                Assert.Equal("001\00410000040" + "07:127.0.0.1\0" + "0d:00.11.22.33.44.55\0", TsiTestPeer.Udp.PayloadText(setIp));
                Assert.Equal(setId.Length - 24, BitConverter.ToUInt16(setId, 22));
            }
        }

        // Select config directory on TSI: the dialog lists the unit's directories from its UDP reply
        // and selecting one sends the directory command to that unit.
        [Fact]
        public void TsiComm_ConfigDirectoryDialog_ListsAndSelectsDirectory()
        {
            using (var peer = new TsiTestPeer())
            using (var udp = new TsiTestPeer.Udp())
            {
                AddTsi(peer);
                Cfg("UDPPort", udp.Port);
                udp.Reply = q => q[19] == 0x10
                    ? TsiTestPeer.Udp.Datagram(0x10, 5, TsiTestPeer.Udp.Items("02:TSI4000", "06:127.0.0.1", "0f:01", "15:0100Cfg1,0101Cfg2"))
                    : null;
                var dlg = new frmTSI4000ConfigDirectory();
                _cleanup.Add(() => { dlg.Close(); dlg.Dispose(); });
                dlg.Show();
                var list = (ListBox)dlg.GetType().GetField("directoryListBox", Any).GetValue(dlg);
                Assert.True(Pump(() => list.Items.Count == 2), "directories not listed");

                list.SelectedItem = "Cfg2";
                var select = (Control)dlg.GetType().GetField("selectButton", Any).GetValue(dlg);
                WithDialogs(() => Call(dlg, "selectButton_Click", select, EventArgs.Empty), DialogResult.Yes, () => false);

                Assert.NotNull(udp.WaitFor(d => TsiTestPeer.Udp.PayloadText(d) == "15:0201Cfg2\0"));
            }
        }

        // Error path: the unit drops TSINet → the console drops TSCNet too and forgets the connection.
        [Fact]
        public void TsiComm_UnitDropsTsiNet_ConsoleClosesTscNetAndRemovesConnection()
        {
            using (var peer = new TsiTestPeer())
            {
                TSISystem tsi = AddTsi(peer);
                ConnectViaMenu(peer, tsi);

                peer.TsiNet.CloseClient();

                Assert.True(Pump(() => peer.TscNet.ClosedByConsole, 5000), "TSCNet left open");
                Assert.True(Pump(() => !Main.currentTSIConnections.GetCurrentConnections().Contains(tsi)), "connection kept");
                Assert.False(tsi.TSISocket.IsConnected());
            }
        }


        // Error path: the unit accepts TSINet but drops it before the console is registered → the
        // upload row ends in CONNECT_REGISTER_TIMEOUT and no configuration is sent.
        [Fact]
        public void TsiComm_RegistrationNeverCompletes_UploadEndsInRegisterTimeout()
        {
            using (var peer = new TsiTestPeer())
            {
                peer.TsiNet.CloseOnAccept = true;
                TSISystem tsi = AddTsi(peer);
                Cfg("LoginTimeout", 1000);

                WithDialogs(() => Call(Main, "sendTSIMenuItem_Click", null, EventArgs.Empty),
                            DialogResult.Yes, () => tsi.scheduler != null && UploadState(tsi) == ProgressState.CONNECT_REGISTER_TIMEOUT);

                Assert.Equal(ProgressState.CONNECT_REGISTER_TIMEOUT, UploadState(tsi));
                Assert.True(peer.TsiNet.Accepted >= 1);
                Assert.DoesNotContain(peer.TsiNet.Messages, m => m.StartsWith("ZCFG"));
            }
        }
    }
}
