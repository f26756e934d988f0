using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TallyConsoleApplication;
using TallyConsoleApplication.Tests;
using Xunit;

/// <summary>Menu dialogs, the TC2/TC3 switch and the port grid as they run under Mono.</summary>
public class MonoDialogRuleTests
{
    [Fact]
    public void HelpDialogsAreDisposedWhenClosed()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            List<Form> shown = new List<Form>();
            app.OnDialog<frmAbout>(d => { shown.Add(d); EditingJobApp.ClickButton(d, "OK"); });
            app.Click("aboutMenuItem");
            app.OnDialog<frmLicenseActivation>(d => { shown.Add(d); EditingJobApp.ClickButton(d, "Close"); });
            app.Click("licenseActivationMenuItem");
            app.OnDialog<ShowLicensesDialog>(d => { shown.Add(d); EditingJobApp.ClickButton(d, "OK"); });
            app.Click("licensesToolStripMenuItem");
            Assert.Equal(3, shown.Count);
            Assert.All(shown, d => Assert.True(d.IsDisposed, d.GetType().Name + " left to the finalizer"));
        }
    }

    [Fact]
    public void RedisModeSkipsActiveTsiThatIsNotConnected()
    {
        Type config = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        string[] names = { "_SendCFGToRedis", "TSIConnectPort", "TSCNetConnectPort" };
        object[] saved = names.Select(n => EditingJobApp.Get(config, n)).ToArray();
        using (TsiTestPeer peer = new TsiTestPeer())
        using (TsiTestPeer.Channel vc = new TsiTestPeer.Channel("VC10010"))
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                vc.Listen(10010);
                EditingJobApp.SetConfig(names[0], false);
                EditingJobApp.SetConfig(names[1], peer.TsiNet.Port);
                EditingJobApp.SetConfig(names[2], peer.TscNet.Port);
                // TSI2's address answers nothing: after Connect it has a socket that is not connected.
                app.AddRows(TSISystemList.tsiSystemList,
                    new TSISystem { Name = "TSI1", InterfaceNumber = "1", IPAddress = "127.0.0.1", Active = true },
                    new TSISystem { Name = "TSI2", InterfaceNumber = "2", IPAddress = "127.0.0.2", Active = true });
                app.Click("connectTSIMenuItem");
                Assert.True(peer.TsiNet.WaitConnected());
                TSISystem tsi2 = TSISystemList.tsiSystemList[1];
                app.WaitFor(() => tsi2.TSISocket != null, 6000);
                app.Answer("Yes");
                app.Call("UpdateTsiRedisMode_MenuItem_Clicked", null, EventArgs.Empty);
                Assert.True(SpinWait.SpinUntil(() => vc.Messages.Contains("VC_SYSVAR_AUTOCFG_1\0tc2_read=off\0"), 5000));
                Assert.Empty(app.Errors);
            }
            finally
            {
                for (int i = 0; i < names.Length; i++) EditingJobApp.SetConfig(names[i], saved[i]);
            }
        }
    }

    [Fact]
    public void DisplayPortTableShownAgainWhileProtocolIsPicked()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(TSISystemList.tsiSystemList, new TSISystem { Name = "TSI1", InterfaceNumber = "1" });
            app.Form.NavigateToTable(TableType.UMD_PORTS);
            PortDevice port = new PortDevice { Name = "UMDP1", Type = PortDeviceType.UMD };
            app.AddRows(PortDeviceList.umdPortDeviceList, port);
            DynamicTableGridView grid = app.Field<DynamicTableGridView>("portDeviceGridView");
            // A Protocol picked, then the Displays node and the Comm Port Setup node clicked with its combo still open.
            foreach (TableType next in new[] { TableType.UMD_PORTS, TableType.ALL_PORTS })
            {
                grid.CurrentCell = grid[app.Field<DataGridViewColumn>("PortProtocolColumn").Index, 0];
                grid.BeginEdit(true);
                ((ComboBox)grid.EditingControl).SelectedIndex = 0;
                EditingJobApp.Invoke(grid.EditingControl, "OnSelectedIndexChanged", EventArgs.Empty);
                app.Form.NavigateToTable(next);
            }
            Assert.Equal("Generic UMD (TCP/IP)", port.Protocol);
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void TcrSetupShowsTheUnitsHoldSetting()
    {
        Type config = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        string[] names = { "TSIConnectPort", "TSCNetConnectPort" };
        object[] saved = names.Select(n => EditingJobApp.Get(config, n)).ToArray();
        using (TsiTestPeer peer = new TsiTestPeer())
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            frmTCRSetup dlg = null;
            try
            {
                EditingJobApp.SetConfig(names[0], peer.TsiNet.Port);
                EditingJobApp.SetConfig(names[1], peer.TscNet.Port);
                TSISystem tsi = new TSISystem { Name = "TSI1", InterfaceNumber = "1", IPAddress = "127.0.0.1", Active = true };
                app.AddRows(TSISystemList.tsiSystemList, tsi);
                dlg = new frmTCRSetup(tsi);
                app.WaitFor(() => peer.TsiNet.Messages.Contains("QT"));
                // The unit holds time on a fault and does not sync to its internal clock.
                peer.TsiNet.SendRaw(System.Text.Encoding.ASCII.GetBytes("TR211020300429\x03"));
                app.WaitFor(() => tsi.ReceivedClockTimeFromTSI);
                dlg.UpdateClockOptions();
                Assert.False(((CheckBox)EditingJobApp.Get(dlg, "syncTCPortBox")).Checked);
                Assert.True(((CheckBox)EditingJobApp.Get(dlg, "holdTimeBox")).Checked);
                Assert.Equal(2, (int)EditingJobApp.Invoke(dlg, "GetTimeMode"));
            }
            finally
            {
                if (dlg != null) { EditingJobApp.Invoke(dlg, "frmTCRSetup_FormClosing", null, null); dlg.Dispose(); }
                for (int i = 0; i < names.Length; i++) EditingJobApp.SetConfig(names[i], saved[i]);
            }
        }
    }
}
