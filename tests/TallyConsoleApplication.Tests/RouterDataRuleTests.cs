using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using TallyConsoleApplication;
using TallyConsoleApplication.Tests;
using Xunit;

/// <summary>Router data that must reach the saved session: named router inputs (with the shipped definitions) and a flagged interconnect row.</summary>
public class RouterDataRuleTests
{
    /// <summary>
    /// Opens (File > Open) a session with TSI1 and router RTR1 (level V) of the given protocol.
    /// </summary>
    static void OpenRouterSession(SessionJobApp app, string deviceId, string level = "V")
    {
        string file = app.PathOf("rtr.tc2");
        File.WriteAllText(file, "<TallyConsoleApplication><version>1.0000</version><session>" +
            "<tsi_systems><system><active>true</active><name>TSI1</name><ip_address>127.0.0.1</ip_address><interface_id>1</interface_id></system></tsi_systems>" +
            "<router_port><router_port_entry><name>RTR1</name><port_type>ROUTER</port_type><device_id>" + deviceId + "</device_id><tsi>TSI1</tsi></router_port_entry></router_port>" +
            "<swr_rtr_devices><device><name>RTR1</name><port_name>RTR1</port_name><level>" + level + "</level></device></swr_rtr_devices>" +
            "</session></TallyConsoleApplication>");
        app.ClickAndPick("openToolStripMenuItem", file);
    }

    /// <summary>
    /// Shows RTR1's Level V input names and picks <paramref name="io"/> from the I/O list into the
    /// grid's new row, as a click on its I/O Name cell does.
    /// </summary>
    static DynamicTableGridView PickInput(SessionJobApp app, string io)
    {
        app.Form.NavigateToTable(TableType.RESOURCE_IO_ITEMS, Node(app, "RTR1 Level V - Input Names").Name);
        Application.DoEvents();
        DynamicTableGridView grid = app.Form.currentGridView;
        int name = app.Field<DataGridViewColumn>("ResourceIONameColumn").Index;
        app.Dialogs.Answer = f =>
        {
            DataGridView list = SessionJobDialogs.All(f).OfType<DataGridView>().First();
            EditingJobApp.Set(f, "_selectedObject", list.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()).First(c => c.Value != null && ((IOSpec)c.Value).IO == io).Value);
            f.DialogResult = DialogResult.OK;
            return true;
        };
        grid.CurrentCell = grid[name, grid.NewRowIndex];
        EditingJobApp.Invoke(app.Form, "resIOGridView_CellClick", grid, new DataGridViewCellEventArgs(name, grid.CurrentCell.RowIndex));
        Application.DoEvents();
        return grid;
    }

    /// <summary>
    /// Runs job on the session of OpenRouterSession, RTR1's Configuration Source ticked, with the
    /// console's TSINet and TSCNet ports pointed at a test peer playing TSI1; disconnects after it.
    /// </summary>
    static void WithRouterOnPeer(Action<SessionJobApp, TsiTestPeer> job)
    {
        int[] saved = { SessionJobConfig.Get<int>("TSIConnectPort"), SessionJobConfig.Get<int>("TSCNetConnectPort") };
        using (TsiTestPeer peer = new TsiTestPeer())
        using (SessionJobApp app = new SessionJobApp())
        {
            try
            {
                SessionJobConfig.Set("TSIConnectPort", peer.TsiNet.Port);
                SessionJobConfig.Set("TSCNetConnectPort", peer.TscNet.Port);
                OpenRouterSession(app, "GENERIC_ROUTER_IP");
                PortDeviceList.rtrPortDeviceList[0].UsedAsConfigurationSource = true;
                app.Click("connectTSIMenuItem");
                Assert.True(Until(() => peer.TscNet.Messages.Contains("ZCONSOL1")));
                job(app, peer);
                app.Click("connectTSIMenuItem");
                Assert.True(Until(() => peer.TscNet.ClosedByConsole));
            }
            finally
            {
                SessionJobConfig.Set("TSIConnectPort", saved[0]);
                SessionJobConfig.Set("TSCNetConnectPort", saved[1]);
            }
        }
    }

    static bool Until(Func<bool> condition)
    {
        return SpinWait.SpinUntil(() => { Application.DoEvents(); return condition(); }, 6000);
    }

    /// <summary>
    /// File > Import Router Configurations; the peer answers the ZRCFG request with RTR1's Level V
    /// inputs (id, long name, alias for each) and the import is waited for until done holds.
    /// </summary>
    static void ImportRouter(SessionJobApp app, TsiTestPeer peer, Func<bool> done, params string[] items)
    {
        int asked = peer.TscNet.Messages.Count(m => m == "ZRCFGRTR1\0");
        app.Click("importRouterConfigurationsToolStripMenuItem");
        Assert.True(Until(() => peer.TscNet.Messages.Count(m => m == "ZRCFGRTR1\0") > asked));
        string json = string.Join(",", Enumerable.Range(0, items.Length / 3).Select(i => "{\"id_name\":\"" + items[3 * i] +
            "\",\"level_name\":\"V\",\"short_name\":\"\",\"long_name\":\"" + items[3 * i + 1] + "\",\"alias_name\":\"" + items[3 * i + 2] + "\"}"));
        peer.TscNet.Send("ZRCFGI127.0.0.1\0{\"resource_device\":{\"name\":\"RTR1\",\"ioitems\":[" + json + "]}}\0");
        Assert.True(Until(done));
    }

    static TreeNode Node(SessionJobApp app, string text)
    {
        return EditingJobApp.Descendants(app.Form).OfType<TreeView>().SelectMany(t => t.Nodes.Cast<TreeNode>()).First(n => n.Text == text);
    }

    // Types a name into a new row of RTR1's Level V input names.
    static void TypeInputName(SessionJobApp app, string name)
    {
        app.Form.NavigateToTable(TableType.RESOURCE_IO_ITEMS, Node(app, "RTR1 Level V - Input Names").Name);
        Application.DoEvents();
        DynamicTableGridView grid = app.Form.currentGridView;
        // A row as the grid's new-row click adds it (grid unbound meanwhile, see EditingJobApp.AddRows).
        object list = grid.DataSource;
        grid.DataSource = null;
        ((IBindingList)list).AddNew();
        grid.DataSource = list;
        Application.DoEvents();
        grid[app.Field<DataGridViewColumn>("ResourceIONameColumn").Index, 0].Value = name;
    }

    // With the shipped definitions a router input typed as a number is named
    // with the device's prefix, offered in a Sources cell's I/O list, saved and read back.
    [Fact]
    public void RouterInputIsNamedPickedSavedAndReadBack()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            OpenRouterSession(app, "GENERIC_ROUTER_IP");
            TopologyObject rtr = Tables.GetSwitcherRouterEntry("RTR1");
            TypeInputName(app, "5");
            Assert.Equal("IN5", rtr["V"]._resourceItemInList[0].Name);

            app.AddSource("S1");
            app.Form.NavigateToTable(TableType.SOURCES);
            Application.DoEvents();
            DynamicTableGridView grid = app.Form.currentGridView;
            int col = grid.Columns.Cast<DataGridViewColumn>().First(c => c.Index >= grid.DynamicColumnIndex && c.HeaderText.Contains("RTR1")).Index;
            List<string> offered = null;
            app.Dialogs.Answer = f =>
            {
                DataGridView list = SessionJobDialogs.All(f).OfType<DataGridView>().First();
                offered = list.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()).Where(c => c.Value != null).Select(c => ((IOSpec)c.Value).IO).ToList();
                EditingJobApp.Set(f, "_selectedObject", list.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()).First(c => c.Value != null && ((IOSpec)c.Value).IO == "IN5").Value);
                f.DialogResult = DialogResult.OK;
                return true;
            };
            grid.CurrentCell = grid[col, 0];
            EditingJobApp.Invoke(app.Form, "sourceGridView_CellClick", grid, new DataGridViewCellEventArgs(col, 0));
            Assert.Contains("IN1", offered);
            Assert.Equal("IN5", grid[col, 0].Value);

            string file = app.PathOf("named.tc2");
            app.SaveTo(file);
            app.Click("newToolStripMenuItem");
            app.ClickAndPick("openToolStripMenuItem", file);
            Assert.Contains(Tables.GetSwitcherRouterEntry("RTR1")["V"]._resourceItemInList, i => i.Name == "IN5");
        }
    }

    // With an I/O list of two input ranges for the router's protocol, a number
    // in the second range is named as one in the first is.
    [Fact]
    public void RouterInputInSecondRangeIsNamed()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            string dev = app.PathOf("two.dev");
            File.WriteAllText(dev, "<DeviceIOList><device><device_id>Generic Router (TCP/IP)</device_id><name>Two ranges</name>" +
                "<input_range><prefix>SRC</prefix><minrange>1</minrange><maxrange>4</maxrange></input_range>" +
                "<input_range><prefix>IN</prefix><minrange>1</minrange><maxrange>256</maxrange></input_range></device></DeviceIOList>");
            EditingJobApp.Invoke(app.Field<object>("rIO"), "LoadXMLDefinition", dev);
            OpenRouterSession(app, "GENERIC_ROUTER_IP");
            TypeInputName(app, "20");
            Assert.Equal("IN20", Tables.GetSwitcherRouterEntry("RTR1")["V"]._resourceItemInList[0].Name);
        }
    }

    // The input and output lists of a router name the session does not hold are null.
    [Fact]
    public void UnknownRouterHasNoInputOrOutputList()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            OpenRouterSession(app, "GENERIC_ROUTER_IP");
            Assert.Null(Tables.GetResourceInputs("RTR2", "V"));
            Assert.Null(Tables.GetResourceOutputs("RTR2", "V"));
        }
    }

    // An input picked from the I/O list in the grid's new row stays a row
    // once the row is left (on Mono the row's entry is added on entering the new row).
    [Fact]
    public void RouterInputPickedFromTheListKeepsItsRow()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            OpenRouterSession(app, "GENERIC_ROUTER_IP");
            PickInput(app, "IN5");
            Assert.Contains(Tables.GetSwitcherRouterEntry("RTR1")["V"]._resourceItemInList, i => i.Name == "IN5");
        }
    }

    // The Configuration Source box (offered by the shipped TCP/IP router) stays
    // ticked when the row's Level is committed after it.
    [Fact]
    public void ConfigurationSourceTickSurvivesLevelCommit()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            OpenRouterSession(app, "GENERIC_ROUTER_IP", "");
            app.Form.NavigateToTable(TableType.RTR_PORTS);
            Application.DoEvents();
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.Focus();
            grid.CurrentCell = grid[1, 0];
            Application.DoEvents();
            CheckBox box = app.Field<CheckBox>("routerCfgImportCheckbox");
            Assert.True(box.Enabled);
            box.Checked = true;
            int level = app.Field<DataGridViewColumn>("RouterLevelColumn").Index;
            grid.CurrentCell = grid[level, 0];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "V";
            grid.EndEdit();
            grid.CurrentCell = grid[0, 0];
            Application.DoEvents();
            Assert.True(PortDeviceList.rtrPortDeviceList[0].UsedAsConfigurationSource);
        }
    }

    // An interconnect row without an origin device does not stop File > Save;
    // the sections after it are saved too.
    [Fact]
    public void InterconnectWithoutOriginDoesNotCutTheSave()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            string file = app.PathOf("ic.tc2");
            app.Form.SetActiveSession(file);
            app.Build(() =>
            {
                Tables.Add(Tables.interconnectList, new Interconnect { Name = "IC1" });
                app.AddSource("S1");
            });
            frmTallySystem.SetModifiedSession(true);
            app.Click("saveToolStripMenuItem");
            Assert.DoesNotContain(app.Dialogs.Shown, s => s.Contains("exception"));
            XElement session = XDocument.Load(file).Root.Element("session");
            Assert.Equal("IC1", (string)session.Element("interconnects").Element("interconnect_entry").Element("name"));
            Assert.Contains(session.Element("source").Elements("source_entry"), e => (string)e.Element("name") == "S1");
        }
    }

    // A name picked from the I/O list after an edit of another row keeps that
    // row's name in the name index, so the import finds it and adds no second IN2.
    [Fact]
    public void PickAfterEditOfAnotherRowKeepsItsNameForTheImport()
    {
        WithRouterOnPeer((app, peer) =>
        {
            DynamicTableGridView grid = PickInput(app, "IN2");
            grid.CurrentCell = grid[app.Field<DataGridViewColumn>("ResourceIOShortNameColumn").Index, 0];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "CAM2";
            grid.EndEdit();
            PickInput(app, "IN3");
            ImportRouter(app, peer, () => Tables.sourceList.Count == 3, "IN1", "", "", "IN2", "", "", "IN3", "", "");
            Assert.Equal(new[] { "IN1", "IN2", "IN3" }, Tables.GetSwitcherRouterEntry("RTR1")["V"]._resourceItemInList.Select(i => i.Name).OrderBy(n => n));
        });
    }

    // A second import (the Sources table not shown) gives the router's names
    // to the source that holds the input in the router's column, and adds no second source.
    [Fact]
    public void ReimportNamesTheSourceHoldingTheInput()
    {
        WithRouterOnPeer((app, peer) =>
        {
            ImportRouter(app, peer, () => Tables.sourceList.Count == 3, "IN1", "", "", "IN2", "", "", "IN3", "", "");
            ImportRouter(app, peer, () => Tables.sourceList.Any(s => s.LongName == "Camera Three"), "IN1", "", "", "IN2", "", "", "IN3", "Camera Three", "C3");
            Assert.Equal(new[] { "RTR1IN1", "RTR1IN2", "RTR1IN3" }, Tables.sourceList.Select(s => s.Name));
            Assert.Equal("C3", Tables.sourceList[2].SourceAlias);
        });
    }
}
