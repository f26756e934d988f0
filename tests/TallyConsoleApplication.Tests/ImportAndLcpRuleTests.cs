using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication.CommandProcessor;
using Xunit;

namespace TallyConsoleApplication.Tests
{
    /// <summary>
    /// Rules: File > Import may run any number of times in one run, and File > Save
    /// completes with an LCP panel layout whose LCP device has no port or TSI yet. An
    /// imported serial port keeps the comm settings of the file; an imported display unit gets
    /// its port.
    /// </summary>
    public class ImportAndLcpRuleTests
    {
        // A second import used the shared progress form after its window had gone (the reader
        // invoked on it before the dialog was shown again) and ended the program. (A malformed
        // file's failure box is shown from the reader thread, which the dialog answerer here
        // cannot reliably close: it was checked by hand.)
        [Fact]
        public void ImportTwiceInOneRun_EachGivesItsResult()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string first = app.PathOf("site.tsc");
                File.WriteAllLines(first, new[] { "[Total]", "[Layout1]", "Name=Studio Wall" });
                string second = app.PathOf("site2.tsc");
                File.WriteAllLines(second, new[] { "[Total]", "[Layout1]", "Name=Gallery Wall" });
                // A progress dialog no reader closes is cancelled after 30 s: the test fails, not hangs.
                DateTime giveUp = DateTime.Now.AddSeconds(30);
                app.Dialogs.Answer = f => (f is frmTSCProgress && DateTime.Now < giveUp) || (f is frmDADevicName && ClickButton(f, "OKButton"));

                app.ClickAndPick("importToolStripMenuItem", first);
                Assert.True(Tables.monitorWallList.Select(w => w.Name).SequenceEqual(new[] { "Studio Wall" }), app.Dialogs.ShownText);
                app.ClickAndPick("importToolStripMenuItem", second);

                Assert.True(Tables.monitorWallList.Select(w => w.Name).SequenceEqual(new[] { "Gallery Wall" }), app.Dialogs.ShownText);
                Assert.Empty(app.Dialogs.Unhandled);
                Assert.False(frmTallySystem.progressForm.Visible);
            }
        }

        // The port of an imported serial router had the device's default comm
        // settings, not those of the file's Format line (the defaults were applied after them).
        [Fact]
        public void ImportedSerialPortKeepsTheFilesCommSettings()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.PathOf("serial.tsc");
                File.WriteAllLines(file, new[] { "[Total]", "[Resource1]", "Name=RTR1", "Port=0 2", "Type=Generic Router (Serial)", "Format=19200/7/even" });
                DateTime giveUp = DateTime.Now.AddSeconds(30);
                app.Dialogs.Answer = f => (f is frmTSCProgress && DateTime.Now < giveUp) || (f is frmDADevicName && ClickButton(f, "OKButton"));

                app.ClickAndPick("importToolStripMenuItem", file);

                PortDevice port = PortDeviceList.rtrPortDeviceList.Single(p => p.Name == "RTR1");
                Assert.Equal(new object[] { "COM3", true, "19200", "7", "even" }, new object[] { port.PrimaryCOMPort, port.OverrideCommSettings, port.BaudRate, port.DataBits, port.Parity });
            }
        }

        // An imported display unit's new port was still of type NONE when its default comm
        // settings were read, so its status-device template was cast to a resource template: the
        // cast threw and no display unit or port was imported.
        [Fact]
        public void ImportedDisplayUnitGetsItsPort()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.PathOf("umd.tsc");
                File.WriteAllLines(file, new[] { "[Total]", "[Layout1]", "Name=Wall", "[Unit1]", "Name=UMD1", "Port=1 7F000001", "Type=-1", "Layout=0 0 0 1 0" });
                DateTime giveUp = DateTime.Now.AddSeconds(30);
                app.Dialogs.Answer = f => (f is frmTSCProgress && DateTime.Now < giveUp) || (f is frmDADevicName && ClickButton(f, "OKButton"));

                app.ClickAndPick("importToolStripMenuItem", file);

                PortDevice port = PortDeviceList.umdPortDeviceList.Single();
                Assert.Equal(new object[] { PortDeviceType.UMD, "Generic UMD (TCP/IP)", port.Name }, new object[] { port.Type, port.Protocol, Tables.GetUMDDevice("UMD1").PortName });
            }
        }

        // The GPI input reader reported failure after reading its entries, so the sections after
        // a [GPIInput] section were not read and their monitor wall was not imported.
        [Fact]
        public void SectionsAfterGpiInputsAreImported()
        {
            using (SessionJobApp app = new SessionJobApp())
            {
                string file = app.PathOf("gpi.tsc");
                File.WriteAllLines(file, new[] { "[Total]", "GPIInputs=1", "[GPIInput]", "Base1=0 0 1", "[Layout1]", "Name=Studio Wall" });
                DateTime giveUp = DateTime.Now.AddSeconds(30);
                app.Dialogs.Answer = f => (f is frmTSCProgress && DateTime.Now < giveUp) || (f is frmDADevicName && ClickButton(f, "OKButton"));

                app.ClickAndPick("importToolStripMenuItem", file);

                Assert.True(Tables.monitorWallList.Select(w => w.Name).SequenceEqual(new[] { "Studio Wall" }), app.Dialogs.ShownText);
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
                    LayoutEditorTests.TypeName(app, TableType.LCP_PORTS, "LCPPORT1");
                    LayoutEditorTests.TypeName(app, TableType.LCP_DEVICES, "LCP1");
                    LayoutEditorTests.TypeName(app, TableType.LCP_DEVICES, "LCP2");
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

        // A comma list naming each item in full (the command window's own example "MC1,MC4")
        // had the first item's prefix put before the later items again: MC1, MCMC4.
        [Fact]
        public void CommandWindowCommaListOfFullNames_GivesTheListedNames()
        {
            string[] names = null;
            string error = null;
            Assert.True(new CmdProc().ParseCommand("MC1,MC4", ref names, ref error), error);
            Assert.Equal(new[] { "MC1", "MC4" }, names);
            Assert.True(new CmdProc().ParseCommand("CAM1,2", ref names, ref error), error);
            Assert.Equal(new[] { "CAM1", "CAM2" }, names);
        }

        // Updating the levels of the interconnects read the device name of a signal whose origin
        // names no device, and the router level edit ended in a null reference.
        [Fact]
        public void LevelUpdateOfASpecWithoutDevice_LeavesItAsIs()
        {
            IOSpec spec = new IOSpec();
            spec.UpdateLeveList(new TopologyObject { Name = "RTR1" });
            Assert.Equal("", spec.ResourceDevice);
        }

        // A copy of an LED output, a destination, a UMD or a tally map input shared the source's raw
        // control text box, so setting the copy's raw control changed the source's RTF text while
        // its raw control stayed the old one.
        [Fact]
        public void RawControlSetOnACopiedLed_LeavesTheSourcesText()
        {
            CPanelLED source = new CPanelLED();
            source.UserDefinedRawControl = "SOURCETEXT";
            CPanelLED copy = new CPanelLED();
            source.CopyTo(copy);
            copy.UserDefinedRawControl = "COPYTEXT";
            Assert.Contains("SOURCETEXT", source.RTFUserDefinedRawControl);
            Assert.DoesNotContain("COPYTEXT", source.RTFUserDefinedRawControl);
            Assert.Contains("COPYTEXT", copy.RTFUserDefinedRawControl);

            Destination sourceDest = new Destination();
            sourceDest.UserDefinedRawControl = "SOURCETEXT";
            Destination copyDest = new Destination();
            sourceDest.CopyTo(copyDest);
            copyDest.UserDefinedRawControl = "COPYTEXT";
            Assert.DoesNotContain("COPYTEXT", sourceDest.RTFUserDefinedRawControl);
            Assert.Contains("COPYTEXT", copyDest.RTFUserDefinedRawControl);

            UMDDevice sourceUmd = new UMDDevice();
            sourceUmd.UserDefinedRawControl = "SOURCETEXT";
            UMDDevice copyUmd = new UMDDevice();
            sourceUmd.CopyTo(copyUmd);
            copyUmd.UserDefinedRawControl = "COPYTEXT";
            Assert.DoesNotContain("COPYTEXT", sourceUmd.RTFUserDefinedRawControl);
            Assert.Contains("COPYTEXT", copyUmd.RTFUserDefinedRawControl);

            TallyMapInput sourceInput = new TallyMapInput();
            sourceInput.UserDefinedRawControl = "SOURCETEXT";
            TallyMapInput copyInput = new TallyMapInput();
            sourceInput.CopyTo(copyInput);
            copyInput.UserDefinedRawControl = "COPYTEXT";
            Assert.DoesNotContain("COPYTEXT", sourceInput.RTFUserDefinedRawControl);
            Assert.Contains("COPYTEXT", copyInput.RTFUserDefinedRawControl);
        }

        static bool ClickButton(Form form, string buttonField)
        {
            ((Button)EditingJobApp.Get(form, buttonField)).PerformClick();
            return true;
        }
    }
}
