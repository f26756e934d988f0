using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication;
using TallyConsoleApplication.Tests;
using Xunit;

/// <summary>Table data that must reach the saved session: values entered in the tables and their panels.</summary>
public class TableDataRuleTests
{
    [Fact]
    public void PortPanelKeepsEachSerialRoutersSettings()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            ResourceDeviceTemplate library = (ResourceDeviceTemplate)app.Call("GetResourceDeviceLibrary");
            DeviceTemplateInfo serial = (DeviceTemplateInfo)library.GetResourceDeviceTable()["GENERIC_ROUTER_COM"];
            PortDevice first = new PortDevice { Name = "RTR1", Type = PortDeviceType.ROUTER, deviceInfo = serial };
            PortDevice second = new PortDevice { Name = "RTR2", Type = PortDeviceType.ROUTER, deviceInfo = serial };
            app.Form.NavigateToTable(TableType.RTR_PORTS);
            app.AddRows(PortDeviceList.rtrPortDeviceList, first, second);
            DynamicTableGridView grid = app.Field<DynamicTableGridView>("portDeviceGridView");

            // The panel of the first row, as entering its cell shows it: COM3, override, 38400 picked.
            app.Call("UpdateDeviceConfigurationPanel", grid.Rows[0]);
            app.Field<ComboBox>("portPrimaryCOM").SelectedItem = "COM3";
            app.Field<CheckBox>("overrideCommBox").Checked = true;
            app.Field<ComboBox>("portBaud").SelectedItem = "38400";
            // Then the second row's panel, and the first again.
            app.Call("UpdateDeviceConfigurationPanel", grid.Rows[1]);
            app.Call("UpdateDeviceConfigurationPanel", grid.Rows[0]);

            Assert.Equal(new object[] { "COM3", true, "38400" }, new object[] { first.PrimaryCOMPort, first.OverrideCommSettings, first.BaudRate });
            Assert.False(second.OverrideCommSettings);
            Assert.True(string.IsNullOrEmpty(second.PrimaryCOMPort));
        }
    }

    // Sources sorted by a column where rows share values, then Remove Sorting from the grid's
    // menu: the rows come back in their own order, and a table sorted again still saves them all.
    [Fact]
    public void RemoveSortingRestoresSourceOrder()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            string[] names = { "CAM1", "CAM2", "CAM3", "CAM4" };
            string[] priorities = { "2", "1", "2", "1" };
            app.AddRows(Tables.sourceList, names.Select((n, i) => (object)new Source(n) { Priority = priorities[i] }).ToArray());
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            EditingJobApp.Set(grid, "_selectedColumnIndex", app.Field<DataGridViewColumn>("SourcePriorityColumn").Index);

            EditingJobApp.Invoke(grid, "sortAscending_Click", grid, EventArgs.Empty);
            Assert.Equal(new[] { "1", "1", "2", "2" }, Tables.sourceList.Select(s => s.Priority));
            EditingJobApp.Invoke(grid, "removeSort_Click", grid, EventArgs.Empty);
            Assert.Equal(names, Tables.sourceList.Select(s => s.Name));

            EditingJobApp.Invoke(grid, "sortAscending_Click", grid, EventArgs.Empty);
            Assert.Equal(names, Tables.sourceList.GetUnsortedList().Cast<Source>().Select(s => s.Name));
        }
    }

    static string Input(string name)
    {
        return "<resource_item_entry><name>" + name + "</name><short_name><![CDATA[S" + name + "]]></short_name></resource_item_entry>";
    }

    // Ctrl+Del and Yes on the last router input row removes the row without
    // leaving a blank one, and the table can be left and entered again.
    [Fact]
    public void DeletingLastRouterInputLeavesNoBlankRow()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            string file = app.PathOf("io.tc2");
            File.WriteAllText(file, "<TallyConsoleApplication><version>1.0000</version><session>" +
                "<router_port><router_port_entry><name>RTR1</name><port_type>ROUTER</port_type><device_id>GENERIC_ROUTER_IP</device_id></router_port_entry></router_port>" +
                "<swr_rtr_devices><device><name>RTR1</name><port_name>RTR1</port_name><level>V</level></device></swr_rtr_devices>" +
                "<resource_device_items><resource_device device=\"RTR1\" level=\"V\"><name>RTR1</name><level>V</level><input_items>" + Input("1") + Input("2") + Input("3") +
                "</input_items><output_items /></resource_device></resource_device_items></session></TallyConsoleApplication>");
            app.ClickAndPick("openToolStripMenuItem", file);
            TreeNode inputs = EditingJobApp.Descendants(app.Form).OfType<TreeView>().SelectMany(t => t.Nodes.Cast<TreeNode>()).First(n => n.Text == "RTR1 Level V - Input Names");
            app.Form.NavigateToTable(TableType.RESOURCE_IO_ITEMS, inputs.Name);
            Application.DoEvents();
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[1, 2];
            app.Dialogs.Answer = f => { EditingJobApp.ClickButton(f, "Yes"); return true; };
            // Ctrl+Del, as the grid's key handler takes it.
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Control | Keys.Delete);
            Application.DoEvents();
            Assert.Equal(new[] { "1", "2" }, Tables.GetSwitcherRouterEntry("RTR1")["V"]._resourceItemInList.Select(i => i.Name));
            // The next tree click: another table, then this one again.
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Form.NavigateToTable(TableType.RESOURCE_IO_ITEMS, inputs.Name);
            Assert.Equal(3, grid.Rows.Count);
            Assert.Empty(app.Dialogs.Unhandled);
        }
    }

    // UMDs dropped as tally map outputs, one without a port and one with,
    // come back with the session.
    [Fact]
    public void TallyMapKeepsUmdOutputWithoutPort()
    {
        string file = Path.Combine(Path.GetTempPath(), "umdmap-" + Guid.NewGuid().ToString("N") + ".tc2");
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                PortDevice port = new PortDevice { Name = "P1", Type = PortDeviceType.UMD };
                app.AddRows(PortDeviceList.umdPortDeviceList, port);
                UMDDevice umd = new UMDDevice { Name = "UMD11", SerialID = "11", Section = 1 };
                UMDDevice withPort = new UMDDevice { Name = "UMD12", SerialID = "12", Section = 1, Port = port };
                app.AddRows(Tables.umdDeviceList, umd, withPort);
                app.Form.UpdateTreeListUMDNames();
                app.Form.NavigateToTable(TableType.TALLY_MAPS);
                DynamicTableGridView grid = app.Form.currentGridView;
                grid.CurrentCell = grid[grid.PrimaryColumnIndex, grid.NewRowIndex];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "Map1";
                grid.NotifyCurrentCellDirty(true);
                grid.EndEdit();
                app.Pump();
                app.Call("ShowTallyMapLayout", "Map1");
                // Dropped as an output column (as the output axis adds a dropped UMD).
                Tables.GetTallyMap("Map1").GetTallyMapControl().GetOutputAxisOverlay().AddItem(umd);
                Tables.GetTallyMap("Map1").GetTallyMapControl().GetOutputAxisOverlay().AddItem(withPort);
                Exception ex = null;
                Assert.True(new Session(app.Form).SaveSession(file, ref ex, app.Form), Convert.ToString(ex));
                app.Click("newToolStripMenuItem");
                app.WaitFor(() => Tables.GetTallyMap("Map1") == null, 20000);
                app.Call("InitializeSessionLoad", file);
                app.WaitFor(() => Tables.GetTallyMap("Map1") != null, 20000);
                app.Pump(200);
                Assert.Equal(new[] { "UMD11", "UMD12" }, Outputs());
            }
            finally { File.Delete(file); }
        }
    }

    // A signal typed with no origin yet, then the first source: the signal stays, and the
    // source's signal is named as adding a source names it.
    [Fact]
    public void FirstSourceKeepsASignalWithoutOrigin()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            LayoutEditorTests.TypeName(app, TableType.SIGNALS, "SIG1");
            LayoutEditorTests.TypeName(app, TableType.SOURCES, "CAM1");
            Assert.Equal(new[] { Session.DADeviceName + "::CAM1", "SIG1" }, Tables.interconnectList.GetUnfilteredList().Select(i => i.Name).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Empty(app.Errors);
        }
    }

    // A device renamed to the name it has (the name left unchanged) keeps its lookup entry.
    [Fact]
    public void RenameToTheSameNameKeepsTheEntry()
    {
        PrimaryKeyTables tables = new PrimaryKeyTables();
        object entry = new object();
        tables.gpiOutputs["GPI1"] = entry;
        tables.Rename(tables.gpiOutputs, "GPI1", "GPI1");
        Assert.Same(entry, tables.gpiOutputs["GPI1"]);
    }

    // A loaded global subroutine expression is kept in the global expressions' lookup,
    // not in that of the LCP variables.
    [Fact]
    public void LoadedGlobalExpressionIsInTheGlobalExpressionLookup()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            string file = app.PathOf("glob.tc2");
            File.WriteAllText(file, "<TallyConsoleApplication><version>1.0000</version><session><global_expression>" +
                "<global_expression_entry><style_name>G1</style_name><control_expression><![CDATA[1]]></control_expression></global_expression_entry>" +
                "</global_expression></session></TallyConsoleApplication>");
            app.ClickAndPick("openToolStripMenuItem", file);
            Assert.Equal(new[] { "G1" }, Tables.GetExtendedGlobalTable("").globalExpressionTableEntries.Select(g => g.Name));
            Assert.True(app.Form.uniqueIDPKTables.globalControlExp.ContainsKey("G1"));
            Assert.True(app.Form.namePKTables.globalControlExp.ContainsKey("G1"));
            Assert.False(app.Form.uniqueIDPKTables.lcpConfigurationVariables.ContainsKey("G1"));
        }
    }

    // Two LED outputs of one imported control panel: the panel's port keeps its own base
    // address, not that of the last LED.
    [Fact]
    public void ImportedPanelLedsLeaveThePanelPortAddress()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            string file = app.PathOf("panel.tsc");
            File.WriteAllLines(file, new[] { "[Total]", "[Resource1]", "Name=PANEL1", "Port=0 2", "Type=RCP", "Format=9600/8/none",
                "[ResourceOutput1]", "Name=LED1", "Resource=PANEL1", "Control=10", "TVar=0",
                "[ResourceOutput2]", "Name=LED2", "Resource=PANEL1", "Control=20", "TVar=0" });
            DateTime giveUp = DateTime.Now.AddSeconds(30);
            app.Dialogs.Answer = f => (f is frmTSCProgress && DateTime.Now < giveUp) || (f is frmDADevicName && ClickOk(f));

            app.ClickAndPick("importToolStripMenuItem", file);

            RCPDevice[] leds = Tables.interfaceDeviceRCPList.Where(d => d.Name.StartsWith("PANEL1-")).ToArray();
            Assert.Equal(new[] { "PANEL1-LED1", "PANEL1-LED2" }, leds.Select(d => d.Name));
            PortDevice panelPort = PortDeviceList.gpiPortDeviceList.Single();
            Assert.Null(panelPort.GPIBaseAddress);
        }
    }

    static bool ClickOk(Form form)
    {
        ((Button)EditingJobApp.Get(form, "OKButton")).PerformClick();
        return true;
    }

    static string[] Outputs()
    {
        return ((TallyMapAxisOverlay)Tables.GetTallyMap("Map1").GetTallyMapControl().OutputAxisControl.ObjectOverlay).GetItems().Cast<object>().Select(o => ((UMDDevice)o).Name).ToArray();
    }
}
