using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TallyConsoleApplication.Tests
{
    /// <summary>
    /// Rules of issue 21: File > Import may run any number of times in one run, and File > Save
    /// completes with an LCP panel layout whose LCP device has no port or TSI yet.
    /// </summary>
    public class ImportAndLcpRuleTests
    {
        // A second import used the shared progress form after its window had gone (the reader
        // invoked on it before the dialog was shown again) and ended the program.
        [Fact]
        public void ImportTwiceInOneRun_EachGivesItsResult()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string good = app.PathOf("site.tsc");
                File.WriteAllLines(good, new[] { "[Total]", "[Layout1]", "Name=Studio Wall" });
                string bad = app.PathOf("bad.tsc");
                File.WriteAllLines(bad, new[] { "[Resource1]", "Name=SW1", "Port=0 1", "Type=No Such Switcher" });
                // A progress dialog no reader closes is cancelled after 30 s: the test fails, not hangs.
                DateTime giveUp = DateTime.Now.AddSeconds(30);
                app.Dialogs.Answer = f => (f is frmTSCProgress && DateTime.Now < giveUp) || (f is frmDADevicName && ClickButton(f, "OKButton"));

                app.ClickAndPick("importToolStripMenuItem", good);
                Assert.True(Tables.monitorWallList.Select(w => w.Name).SequenceEqual(new[] { "Studio Wall" }), app.Dialogs.ShownText);
                app.ClickAndPick("importToolStripMenuItem", bad);

                Assert.Contains(app.Dialogs.Shown, s => s.StartsWith("TSC Reading Failure: Device \"No Such Switcher\""));
                Assert.Empty(app.Dialogs.Unhandled);
                Assert.False(frmTallySystem.progressForm.Visible);
            }
        }

        // Generating the LCP variables read the TSI of every placed panel's device, which threw
        // for a device with no port (LCP1) or a port with no TSI (LCP2), and the save failed.
        [Fact]
        public void SaveWithLcpPanelsOfDevicesWithoutPortOrTsi_CompletesAndTheLayoutsComeBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "lcp-" + Guid.NewGuid().ToString("N") + ".tc2");
            using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
            {
                try
                {
                    EditingJobApp.SetConfig("LcpVariablesSave", true);
                    TypeName(app, TableType.LCP_PORTS, "LCPPORT1");
                    TypeName(app, TableType.LCP_DEVICES, "LCP1");
                    TypeName(app, TableType.LCP_DEVICES, "LCP2");
                    Tables.LCPDeviceList.Single(d => d.Name == "LCP2").PortName = "LCPPORT1";
                    app.Call("ShowLCPPanelsLayout", "LCP1");
                    app.Call("ShowLCPPanelsLayout", "LCP2");
                    app.Form.SetActiveSession(file);

                    app.Click("saveToolStripMenuItem");

                    Assert.DoesNotContain(app.Messages, m => m.StartsWith("Save File"));
                    Assert.False(Session.Modified);
                    Assert.Contains("<LcpVariables>", File.ReadAllText(file));
                    app.Click("newToolStripMenuItem");
                    app.Call("InitializeSessionLoad", file);
                    app.WaitFor(() => Tables.GetLCPPanelLayout("LCP2") != null, 20000);
                    app.Pump(200);
                    Assert.Single(Tables.GetLCPPanelLayout("LCP1").Layout.GridObjects);
                    Assert.Single(Tables.GetLCPPanelLayout("LCP2").Layout.GridObjects);
                }
                finally
                {
                    EditingJobApp.SetConfig("LcpVariablesSave", false);
                    File.Delete(file);
                }
            }
        }

        static bool ClickButton(Form form, string buttonField)
        {
            ((Button)EditingJobApp.Get(form, buttonField)).PerformClick();
            return true;
        }

        /// <summary>Types a name into the new row of the table the navigation tree opens.</summary>
        static void TypeName(EditingJobApp app, TableType table, string name)
        {
            app.Form.NavigateToTable(table);
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[grid.PrimaryColumnIndex, grid.NewRowIndex];
            grid.BeginEdit(true);
            grid.EditingControl.Text = name;
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
            app.Pump();
        }
    }
}
