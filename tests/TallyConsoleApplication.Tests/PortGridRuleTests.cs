using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

/// <summary>Port grid: the Protocol list of a table shown after another port table; the Protocol cells of two ports opened in turn; the Level cell of a nameless router row, and a letter and Alt+F typed in a named one, and its levels moved after row header clicks; a duplicate row, and a row above another, removed; a refused duplicate name renamed; Modbus ASCII devices keyed in their own tables; the device URL judged by its own box.</summary>
public class PortGridRuleTests
{
    [Fact]
    public void PortTableShownAfterSwitchersOffersItsOwnProtocols()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            PortDevice umd = new PortDevice { Name = "UMD1", Type = PortDeviceType.UMD };
            PortDevice router = new PortDevice { Name = "RTR1", Type = PortDeviceType.ROUTER };
            PortDevice other = new PortDevice { Name = "RTR2", Type = PortDeviceType.ROUTER, Protocol = "Generic Router (TCP/IP)" };
            app.AddRows(PortDeviceList.umdPortDeviceList, umd);
            app.AddRows(PortDeviceList.rtrPortDeviceList, router, other);
            DynamicTableGridView grid = app.Field<DynamicTableGridView>("portDeviceGridView");
            // Switchers shown, then Displays (or Routers), and the Protocol cell of its port clicked and its first item picked.
            foreach (TableType t in new[] { TableType.UMD_PORTS, TableType.RTR_PORTS })
            {
                app.Form.NavigateToTable(TableType.SWR_PORTS);
                app.Form.NavigateToTable(t);
                grid.CurrentCell = grid[app.Field<DataGridViewColumn>("PortProtocolColumn").Index, 0];
                grid.BeginEdit(true);
                ((ComboBox)grid.EditingControl).SelectedIndex = 0;
                app.Pump();
                grid.CancelEdit();
            }
            Assert.Equal(new[] { "Generic UMD (TCP/IP)", PortDeviceType.ROUTER.ToString() }, new[] { umd.Protocol, router.Device?.Type.ToString() });
            // RTR2's Protocol clicked, then RTR1's, nothing picked: RTR1 keeps its baud rate (Mono's earlier editing combo
            // followed the list position and its Protocol handler reset RTR1's comm settings).
            router.BaudRate = "57600";
            foreach (int row in new[] { 1, 0 })
            {
                grid.CurrentCell = grid[app.Field<DataGridViewColumn>("PortProtocolColumn").Index, row];
                grid.BeginEdit(true);
                app.Pump();
                grid.CancelEdit();
            }
            Assert.Equal(new[] { "Generic Router (Serial)", "57600" }, new[] { router.Protocol, router.BaudRate });
            // The Level cell of a router row with no name (the blank row below the last, which
            // has its entry under Mono, then the row Insert > Row puts above RTR1) opens no editor; the blank
            // row below goes once left.
            int level = app.Field<DataGridViewColumn>("RouterLevelColumn").Index;
            grid.CurrentCell = grid[level, grid.NewRowIndex];
            Assert.False(grid.BeginEdit(true));
            grid.CurrentCell = grid[level, 0];
            app.Pump();
            app.Click("rowsToolStripMenuItem");
            grid.CurrentCell = grid[level, 0];
            Assert.False(grid.BeginEdit(true));
            Assert.Equal(new[] { null, "RTR1", "RTR2" }, PortDeviceList.rtrPortDeviceList.Select(p => p.Name));
            // RTR3 typed in the new row and its Level typed `a`; then a letter typed in that Level cell,
            // its character message posted after the key down as Mono's X11 driver posts it: one level editor opens,
            // showing `a` as it is; `a` renamed L1 and L2, L3 added there, OK: the Level cell and the router keep them.
            LayoutEditorTests.TypeName(app, TableType.RTR_PORTS, "RTR3");
            grid.CurrentCell = grid[level, 3];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "a";
            grid.EndEdit();
            app.Pump();
            // Then Alt+F there, its messages sent as Mono's X11 driver and message loop send them (Alt held, the
            // character after the key down): the File menu takes it, and no editor opens nor edit begins (Mono's grid began the
            // edit on it); Esc twice closes the menu.
            byte[] keyState = (byte[])EditingJobApp.Get(EditingJobApp.Get(typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11"), "Keyboard"), "key_state_table");
            grid.Focus();
            keyState[(int)Keys.Menu] = 0x80;
            foreach (Message key in new[] { Message.Create(grid.Handle, 0x104, (IntPtr)Keys.F, IntPtr.Zero), Message.Create(grid.Handle, 0x106, (IntPtr)'f', IntPtr.Zero) })
            {
                Message m = key;
                if (!grid.PreProcessMessage(ref m)) EditingJobApp.Invoke(grid, "WndProc", m);
                app.Pump();
            }
            keyState[(int)Keys.Menu] = 0;
            Assert.Empty(app.Unexpected);
            Assert.Equal(new[] { true, false }, new[] { app.Field<ToolStripMenuItem>("fileToolStripMenuItem").DropDown.Visible, grid.IsCurrentCellInEditMode });
            for (ToolStrip menu; (menu = (ToolStrip)EditingJobApp.Get(typeof(Application), "keyboard_capture")) != null; app.Pump())
            {
                Message esc = Message.Create(menu.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
                Assert.True(menu.PreProcessMessage(ref esc));
            }
            string shown = null;
            app.OnDialog<frmLevelEdit>(f =>
            {
                DataGridView levels = (DataGridView)EditingJobApp.Get(f, "levelGridView");
                shown = levels.IsCurrentCellInEditMode ? levels.EditingControl.Text : (string)levels[0, 0].Value;
                levels.CancelEdit();
                levels[0, 0].Value = "L1";
                levels.Rows.Add("L2");
                levels.Rows.Add("L3");
                // A click on L3's row header, then Move Up; on L1's, then Move Down, the clicks sent as
                // Mono's X11 driver sends them: each moves the level clicked (Mono's header click left the current row on L1).
                foreach (int row in new[] { 2, 0 })
                {
                    Rectangle header = levels.GetCellDisplayRectangle(-1, row, true);
                    IntPtr at = (IntPtr)((header.Y + header.Height / 2) << 16 | (header.X + header.Width / 2));
                    EditingJobApp.Invoke(levels, "WndProc", Message.Create(levels.Handle, 0x201, (IntPtr)1, at));
                    EditingJobApp.Invoke(levels, "WndProc", Message.Create(levels.Handle, 0x202, IntPtr.Zero, at));
                    ((Button)EditingJobApp.Get(f, row == 2 ? "moveUpButton" : "moveDownButton")).PerformClick();
                }
                EditingJobApp.ClickButton(f, "OK");
            });
            grid.Focus();
            Message down = Message.Create(grid.Handle, 0x100, (IntPtr)Keys.B, IntPtr.Zero);
            Type xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            if (!grid.PreProcessMessage(ref down))
            {
                if (xplatUI != null) EditingJobApp.Invoke(xplatUI, "PostMessage", grid.Handle, Enum.ToObject(typeof(Control).Assembly.GetType("System.Windows.Forms.Msg"), 0x102), (IntPtr)'b', IntPtr.Zero);
                EditingJobApp.Invoke(grid, "WndProc", down);
            }
            app.Pump(300);
            // The editor's result is not left in edit, and the keys come back to the grid.
            Assert.False(grid.IsCurrentCellInEditMode);
            Assert.True(grid.Focused);
            Assert.Equal("a", shown);
            Assert.Empty(app.Unexpected);
            // The I/O tree's refresh shows the levels in name order and leaves the router's own order as it is.
            Assert.Equal(new[] { "L3,L1,L2", "L3,L1,L2" }, new[] { PortDeviceList.rtrPortDeviceList[3].RouterLevel, Tables.GetSwitcherRouterEntry("RTR3").LevelNames });
            Assert.Empty(app.Errors);
        }
    }

    // Edit > Remove Row on the second of two switcher (router) rows of one name;
    // then on the first of two rows of different names (Mono validated the row below it by its old index).
    [Fact]
    public void RemovingADuplicatePortRowRemovesItsOwnEntry()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            foreach (TableType table in new[] { TableType.SWR_PORTS, TableType.RTR_PORTS })
            {
                LayoutEditorTests.TypeName(app, table, table + "1");
                LayoutEditorTests.TypeName(app, table, table + "1");
                RemoveRow(app, 1);
                LayoutEditorTests.TypeName(app, table, table + "2");
                RemoveRow(app, 0);
            }
            Assert.Equal(new[] { PortDeviceList.swrPortDeviceList.Single(), PortDeviceList.rtrPortDeviceList.Single() }, Tables.switcherRouterDeviceList.GetUnfilteredList().Select(s => s.Port));
            Assert.Equal(new[] { "SWR_PORTS2", "RTR_PORTS2" }, new[] { PortDeviceList.swrPortDeviceList[0].Name, PortDeviceList.rtrPortDeviceList[0].Name });
            Assert.Empty(app.Errors);
        }
    }

    // The refused second switcher (router) name, still in edit, renamed and committed;
    // a refused name kept by Esc, then a free name in the row below (Mono refused its
    // node's index, past the last node); then that row renamed to the first row's name, refused, and
    // renamed to a free name; the Hardware tree's rows stay in place.
    [Fact]
    public void ARefusedDuplicatePortNameLeavesNoEntryAndCanBeRenamed()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            // Comm Port Setup open, as a click on its arrow opens it.
            TreeView tree = app.Field<TreeView>("hardwareTree");
            tree.Nodes["PortsNode"].Expand();
            foreach (TableType table in new[] { TableType.SWR_PORTS, TableType.RTR_PORTS })
            {
                LayoutEditorTests.TypeName(app, table, table + "1");
                LayoutEditorTests.TypeName(app, table, table + "1");
                Assert.True(app.Field<bool>("paintTree"));
                DynamicTableGridView grid = app.Form.currentGridView;
                grid.EditingControl.Text = table + "2";
                grid.NotifyCurrentCellDirty(true);
                Assert.True(grid.EndEdit());
                app.Pump();
                LayoutEditorTests.TypeName(app, table, table + "1");
                if (!(bool)EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Escape))
                    EditingJobApp.Invoke(grid, "ProcessDialogKey", Keys.Escape);
                app.Pump();
                LayoutEditorTests.TypeName(app, table, table + "3");
                Assert.False(grid.IsCurrentCellInEditMode);
                // The committed last row renamed to the first row's name: refused, leaving its
                // entry and row named as they were; then a free name renames them.
                grid.CurrentCell = grid[grid.PrimaryColumnIndex, 3];
                grid.BeginEdit(true);
                foreach (string name in new[] { table + "1", table + "4" })
                {
                    grid.EditingControl.Text = name;
                    grid.NotifyCurrentCellDirty(true);
                    Assert.Equal(name == table + "4", grid.EndEdit());
                    app.Pump();
                    Assert.True(app.Field<bool>("paintTree"));
                    // Each shown row of the Hardware tree lies one row below the one before it (Mono
                    // numbered the rows after a removed hidden node from its stale row).
                    var rows = new System.Collections.Generic.List<int>();
                    for (TreeNode node = tree.Nodes[0]; node != null; node = node.NextVisibleNode) rows.Add(node.Bounds.Y);
                    Assert.Equal(rows.Select((y, i) => rows[0] + i * tree.ItemHeight), rows);
                    string now = name == table + "4" ? name : table + "3";
                    Assert.Equal(new[] { table + "1", table + "2", now }, Tables.switcherRouterDeviceList.GetUnfilteredList().Select(s => s.Name).Where(n => n.StartsWith(table.ToString())));
                    Assert.Equal(now, ((PortDevice)grid.Rows[3].DataBoundItem).Name);
                }
            }
            Assert.Equal(new[] { "SWR_PORTS1", "SWR_PORTS2", "SWR_PORTS4", "RTR_PORTS1", "RTR_PORTS2", "RTR_PORTS4" }, Tables.switcherRouterDeviceList.GetUnfilteredList().Select(s => s.Name));
            Assert.Empty(app.Errors);
        }
    }

    // A Modbus RTU device MB1, then a Modbus ASCII device MB1 renamed MB2: each table keeps its own device under its name.
    [Fact]
    public void ModbusAsciiDevicesAreKeyedInTheirOwnTables()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            LayoutEditorTests.TypeName(app, TableType.MODBUS_RTU_DEVICES, "MB1");
            LayoutEditorTests.TypeName(app, TableType.MODBUS_ASCII_DEVICES, "MB1");
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[grid.PrimaryColumnIndex, 0];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "MB2";
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
            app.Pump();
            PrimaryKeyTables keys = app.Form.uniqueIDPKTables, names = app.Form.namePKTables;
            Assert.Same(Tables.interfaceDeviceModbusRtuList.Single(), keys.interfaceDeviceModbusRtu["MB1"]);
            Assert.Same(Tables.interfaceDeviceModbusAsciiList.Single(), keys.interfaceDeviceModbusAscii["MB2"]);
            Assert.Same(Tables.interfaceDeviceModbusRtuList.Single(), ((Tables.NameKey)names.interfaceDeviceModbusRtu["MB1"]).Entry);
            Assert.Same(Tables.interfaceDeviceModbusAsciiList.Single(), ((Tables.NameKey)names.interfaceDeviceModbusAscii["MB2"]).Entry);
            Assert.Empty(app.Errors);
        }
    }

    // The device URL box of the port panel judged with the URL left empty and a user name typed, then the other way round.
    [Fact]
    public void DeviceUrlIsJudgedByItsOwnBox()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            TextBox url = app.Field<TextBox>("DeviceUrl_textbox"), user = app.Field<TextBox>("UserName_textBox");
            url.Text = "";
            user.Text = "admin";
            Assert.False((bool)app.Call("portDeviceConfigPanel_DeviceUrl_CellChangeLogic"));
            url.Text = "http://127.0.0.1/";
            user.Text = "";
            Assert.True((bool)app.Call("portDeviceConfigPanel_DeviceUrl_CellChangeLogic"));
        }
    }

    /// <summary>Selects a row by a click on its header, then Edit > Remove Row and Yes.</summary>
    static void RemoveRow(EditingJobApp app, int row)
    {
        DynamicTableGridView grid = app.Form.currentGridView;
        Rectangle header = grid.GetCellDisplayRectangle(-1, row, true);
        MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, header.X + header.Width / 2, header.Y + header.Height / 2, 0);
        EditingJobApp.Invoke(grid, "OnMouseDown", click);
        EditingJobApp.Invoke(grid, "OnMouseUp", click);
        app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
        app.Click("removeRowToolStripMenuItem");
    }
}
