using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TallyConsoleApplication;
using TallyConsoleApplication.Communication;
using TallyConsoleApplication.Tests;
using Xunit;

/// <summary>Rules and error paths the editing and communication jobs rest on.</summary>
public class RuleTests
{
    static IList<GlobalExpression> Subroutines()
    {
        return Tables.GetExtendedGlobalTable("").globalExpressionTableEntries.GetUnfilteredList();
    }

    static DynamicTableGridView ShowSubroutines(EditingJobApp app, params GlobalExpression[] rows)
    {
        app.AddRows(Tables.GetExtendedGlobalTable("").globalExpressionTableEntries, rows);
        app.Form.NavigateToTable(TableType.GLOBAL_EXPRESSIONS, "");
        app.Pump();
        return app.Form.currentGridView;
    }

    static int Col(EditingJobApp app, string column)
    {
        return app.Field<DataGridViewColumn>(column).Index;
    }

    [Fact]
    public void WindowTitleNamesProductVersion()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.WaitFor(() => app.Form.Text.StartsWith("Tally System Console 3.8 - "));
        }
    }

    [Fact]
    public void RemoveRowAnsweredNoKeepsTheName()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, new GlobalExpression { Name = "S1", Comment = "note" });
            grid.CurrentCell = grid[Col(app, "SubroutineCommentColumn"), 0];
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "No"));
            app.Click("removeRowToolStripMenuItem");
            Assert.Equal("S1", Subroutines()[0].Name);
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void RemoveRowBesideInsertedBlankRow()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, new GlobalExpression { Name = "S1" }, new GlobalExpression { Name = "S2" });
            app.Form.UpdateTreeListExtendedGlobalExpressions();
            int name = Col(app, "SubroutineNameColumn");
            grid.CurrentCell = grid[name, 1];
            app.Click("rowsToolStripMenuItem");
            grid.CurrentCell = grid[name, 0];
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            app.Click("removeRowToolStripMenuItem");
            Assert.Equal(new[] { null, "S2" }, Subroutines().Select(g => g.Name));
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void CopiedBlockKeepsEmptyCellsInPlace()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, new Source("S1") { LongName = "L1" }, new Source("S2") { LongName = "L2" });
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.selectedCellGroupStart = grid[Col(app, "SourceShortNameColumn"), 0];
            grid.selectedCellGroupEnd = grid[Col(app, "SourceLongNameColumn"), 1];
            app.Click("copyToolStripMenuItem");
            Assert.Equal("\tL1\r\n\tL2", Clipboard.GetText());
        }
    }

    [Fact]
    public void UmdWithoutPortDropsOntoWallDisplay()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            MonitorWall wall = new MonitorWall();
            wall.Name = "Wall";
            app.AddRows(Tables.monitorWallList, wall);
            app.Call("ShowMonitorWall", "Wall");
            app.Click("DisplayDual4x3MenuItem");
            UMDDevice umd = new UMDDevice { Name = "UMD1", SerialID = "1", Section = 1, Port = null };
            app.AddRows(Tables.umdDeviceList, umd);
            app.Form.UpdateTreeListUMDNames();
            TreeNode node = EditingJobApp.Descendants(app.Form).OfType<TreeView>()
                .SelectMany(t => All(t.Nodes)).First(n => n.Text == "UMD1");
            LayoutObject display = wall.Layout.GridObjects[0];
            Control control = app.Field<Control>("monitorWallControl");
            Point at = control.PointToScreen(new Point(display.Left + 5, display.Top + 5));
            app.Call("monitorWallControl_DragDrop", control, new DragEventArgs(new DataObject(new List<TreeNode> { node }), 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Copy));
            Assert.Same(umd, display.ReferencedObject);
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void RefusedTsiNetClosesTscNet()
    {
        Type config = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        string[] names = { "_SendCFGToRedis", "TSIConnectPort", "TSCNetConnectPort" };
        object[] saved = names.Select(n => EditingJobApp.Get(config, n)).ToArray();
        using (TsiTestPeer peer = new TsiTestPeer(listenTsiNet: false))
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                // The unit refuses TSINet (nothing listens there) and accepts TSCNet.
                EditingJobApp.SetConfig(names[0], false);
                EditingJobApp.SetConfig(names[1], TsiTestPeer.FreeTcpPort());
                EditingJobApp.SetConfig(names[2], peer.TscNet.Port);
                app.AddRows(TSISystemList.tsiSystemList, new TSISystem { Name = "TSI1", InterfaceNumber = "1", IPAddress = "127.0.0.1", Active = true });
                app.Click("connectTSIMenuItem");
                Assert.True(peer.TscNet.WaitConnected());
                app.WaitFor(() => peer.TscNet.ClosedByConsole, 15000);
                // TSINet can be refused before TSCNet has begun to connect (a loaded machine): the
                // TSCNet socket, disconnected first, closes the connection it makes after all.
                using (TsiTestPeer late = new TsiTestPeer(listenTsiNet: false))
                {
                    Network tscNet = new Network(Network.TsiNetworkType.TSCNET);
                    tscNet.Disconnect();
                    tscNet.Connect("127.0.0.1", late.TscNet.Port);
                    Assert.True(late.TscNet.WaitConnected());
                    app.WaitFor(() => late.TscNet.ClosedByConsole, 15000);
                }
            }
            finally
            {
                for (int i = 0; i < names.Length; i++) EditingJobApp.SetConfig(names[i], saved[i]);
            }
        }
    }

    [Fact]
    public void SendTakesMessageLongerThanPacketBuffer()
    {
        using (TsiTestPeer peer = new TsiTestPeer(listenTscNet: false))
        {
            Network net = new Network(Network.TsiNetworkType.TSINET);
            try
            {
                net.NonAsyncConnect("127.0.0.1", peer.TsiNet.Port, 3000);
                string text = "VC" + new string('A', 1600);
                Assert.True(net.Send(Encoding.ASCII.GetBytes(text + "\x03")));
                Assert.True(SpinWait.SpinUntil(() => peer.TsiNet.Messages.Contains(text), 5000));
                // SendImmediate after bytes queued with Send: both go out, the buffer grows for them.
                string queued = "VC" + new string('B', 900), late = "VC" + new string('C', 1600);
                Assert.True(net.Send(Encoding.ASCII.GetBytes(queued + "\x03")));
                Assert.True(net.SendImmediate(Encoding.ASCII.GetBytes(late + "\x03")));
                Assert.True(SpinWait.SpinUntil(() => peer.TsiNet.Messages.Contains(queued) && peer.TsiNet.Messages.Contains(late), 5000));
            }
            finally
            {
                net.Disconnect();
            }
        }
    }

    [Fact]
    public void ConnectAfterTimedOutAttemptConnects()
    {
        object saved = EditingJobApp.Get(typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config"), "ConnectTimeout");
        using (System.Net.Sockets.Socket busy = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
        using (System.Net.Sockets.TcpClient queued = new System.Net.Sockets.TcpClient())
        using (TsiTestPeer peer = new TsiTestPeer(listenTscNet: false))
        {
            // A unit that does not answer: its listen queue is full, so a connect to it hangs.
            busy.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
            busy.Listen(0);
            int busyPort = ((System.Net.IPEndPoint)busy.LocalEndPoint).Port;
            queued.Connect(System.Net.IPAddress.Loopback, busyPort);
            Network net = new Network(Network.TsiNetworkType.TSINET);
            ManualResetEvent failed = new ManualResetEvent(false);
            net.OnConnectFailed += (s, e) => failed.Set();
            try
            {
                EditingJobApp.SetConfig("ConnectTimeout", 500);
                net.Connect("127.0.0.1", busyPort);
                Assert.True(failed.WaitOne(10000), "first attempt did not time out");
                net.Connect("127.0.0.1", peer.TsiNet.Port);
                Assert.True(peer.TsiNet.WaitConnected());
            }
            finally
            {
                net.Disconnect();
                EditingJobApp.SetConfig("ConnectTimeout", saved);
            }
        }
    }

    [Fact]
    public void FailedReplyFromReceiveHandlerDisconnects()
    {
        using (TsiTestPeer peer = new TsiTestPeer(listenTscNet: false))
        {
            Network net = new Network(Network.TsiNetworkType.TSINET);
            ManualResetEvent handled = new ManualResetEvent(false);
            net.OnReceive += (s, e) =>
            {
                // The unit has closed the connection: a reply still goes out, a later one fails.
                Thread.Sleep(200);
                for (int i = 0; i < 5 && net.SendAlways(Encoding.ASCII.GetBytes("ZPING1\x03")); i++)
                    Thread.Sleep(100);
                handled.Set();
            };
            net.NonAsyncConnect("127.0.0.1", peer.TsiNet.Port, 3000);
            Assert.True(peer.TsiNet.WaitConnected());
            peer.TsiNet.Send("ZPING1");
            peer.TsiNet.CloseClient();
            Assert.True(handled.WaitOne(10000), "receive handler did not return");
            Assert.False(net.IsConnected());
        }
    }

    static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
    {
        foreach (TreeNode n in nodes)
        {
            yield return n;
            foreach (TreeNode c in All(n.Nodes)) yield return c;
        }
    }
}
