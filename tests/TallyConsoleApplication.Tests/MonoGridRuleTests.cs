using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication;
using TallyConsoleApplication.Tests;
using Xunit;

/// <summary>Grid jobs that ended the program or lost data under Mono.</summary>
public class MonoGridRuleTests
{
    static int Col(EditingJobApp app, string column)
    {
        return app.Field<DataGridViewColumn>(column).Index;
    }

    // A drag with the mouse from one cell to another, which sets the grid's cell range.
    static void Drag(DynamicTableGridView grid, Rectangle from, Rectangle to)
    {
        EditingJobApp.Invoke(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X + 5, from.Y + 5, 0));
        EditingJobApp.Invoke(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X + 5, to.Y + 5, 0));
        EditingJobApp.Invoke(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X + 5, to.Y + 5, 0));
    }

    [Fact]
    public void TsiStatusPageDrawsCirclesOfTheNewRow()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(TSISystemList.tsiSystemList, new TSISystem { Name = "TSI1", InterfaceNumber = "1" }, new TSISystem { Name = "TSI2", InterfaceNumber = "2" });
            app.Form.NavigateToTable(TableType.TSI_SYSTEMS);
            app.Pump();
            app.Field<Button>("moreColumnsButton").PerformClick();
            DynamicTableGridView grid = app.Form.currentGridView;
            Assert.True(app.Field<DataGridViewColumn>("TsiStatusRunningColumn").Visible);
            using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
                grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            Assert.Empty(app.Errors);
        }
    }

    // Esc after the last row is deleted while its cell is being edited.
    [Fact]
    public void EscAfterDeletingTheRowBeingEdited()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, new Source("S1"), new Source("S2"));
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[Col(app, "SourceLongNameColumn"), 1];
            grid.BeginEdit(true);
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            app.Click("removeRowToolStripMenuItem");
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Escape);
            Assert.Equal(new[] { "S1" }, Tables.sourceList.Select(s => s.Name));
            Assert.Empty(app.Errors);
        }
    }

    // After Ctrl+Del on the last row, selected by a drag over its cells, the table is
    // drawn and the arrow keys move on it.
    [Fact]
    public void CtrlDelOnTheSelectedLastRowKeepsTheTableDrawn()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, new Source("S1"), new Source("S2"));
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            Rectangle from = grid.GetCellDisplayRectangle(Col(app, "SourceShortNameColumn"), 1, true);
            Rectangle to = grid.GetCellDisplayRectangle(Col(app, "SourceLongNameColumn"), 1, true);
            Drag(grid, from, to);
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Control | Keys.Delete);
            app.Pump();
            using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
                grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            EditingJobApp.Invoke(grid, "OnKeyDown", new KeyEventArgs(Keys.Up));
            // Up goes from the new row, which took the deleted row's place, to S1 (Mono's current
            // cell address stayed a row further down, so Up only went back to the new row).
            Assert.Equal(0, grid.CurrentCellAddress.Y);
            Assert.Equal(new[] { "S1" }, Tables.sourceList.Select(s => s.Name));
            Assert.Empty(app.Errors);
        }
    }

    // A drag from a cell below the grid and over the column header scrolls a row a move and takes the
    // range along, which a release over the header and a right press inside it keep; a column border drag after a press whose release the grid did
    // not get resizes the column.
    [Fact]
    public void DragPastTheCellsScrollsAndSelects()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, Enumerable.Range(1, 60).Select(i => (object)new Source("S" + i)).ToArray());
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            int name = Col(app, "SourceNameColumn");
            // The first row shown, as the grid draws it (Mono's FirstDisplayedScrollingRowIndex is a field of its own).
            Func<int> first = () => grid.HitTest(grid.RowHeadersWidth + 1, grid.ColumnHeadersHeight + 1).RowIndex;
            grid.CurrentCell = grid[name, 40];
            int top = first(), shown = grid.DisplayedRowCount(false);
            Rectangle from = grid.GetCellDisplayRectangle(name, top + 2, true);
            EditingJobApp.Invoke(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X + 5, from.Y + 5, 0));
            EditingJobApp.Invoke(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, from.X + 5, grid.Height + 5, 0));
            Assert.Equal(top + 1, first());
            Assert.Equal(new[] { top + 2, top + shown }, new[] { grid.selectedCellGroupStart.RowIndex, grid.selectedCellGroupEnd.RowIndex });
            EditingJobApp.Invoke(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, from.X + 5, 5, 0));
            EditingJobApp.Invoke(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, from.X + 6, 5, 0));
            Assert.Equal(top - 1, first());
            Assert.Equal(new[] { top - 1, top + 2 }, new[] { grid.selectedCellGroupStart.RowIndex, grid.selectedCellGroupEnd.RowIndex });
            // Released over the header, with Mono's click before the release.
            MouseEventArgs release = new MouseEventArgs(MouseButtons.Left, 1, from.X + 6, 5, 0);
            EditingJobApp.Invoke(grid, "OnMouseClick", release);
            EditingJobApp.Invoke(grid, "OnMouseUp", release);
            Assert.Equal(new[] { top - 1, top + 2 }, new[] { grid.selectedCellGroupStart.RowIndex, grid.selectedCellGroupEnd.RowIndex });
            Assert.NotNull(grid.CurrentCell);
            // A right press inside the range, for its context menu, keeps it.
            EditingJobApp.Invoke(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, from.X + 5, from.Y + 5, 0));
            Assert.Equal(new[] { top - 1, top + 2 }, new[] { grid.selectedCellGroupStart.RowIndex, grid.selectedCellGroupEnd.RowIndex });

            // A press on a cell whose release goes elsewhere (under Mono a combo cell's opened list takes it), then a drag
            // of the Name header's right border.
            Rectangle header = grid.GetCellDisplayRectangle(name, -1, true);
            int width = grid.Columns[name].Width;
            EditingJobApp.Invoke(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X + 5, from.Y + 5, 0));
            EditingJobApp.Invoke(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, header.Right - 1, header.Height / 2, 0));
            EditingJobApp.Invoke(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, header.Right + 39, header.Height / 2, 0));
            EditingJobApp.Invoke(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, header.Right + 39, header.Height / 2, 0));
            Assert.Equal(width + 40, grid.Columns[name].Width);
            Assert.Equal(top - 1, first());
            Assert.Empty(app.Errors);
        }
    }

    // Ctrl+Del after a click on another row's header deletes that row.
    [Fact]
    public void CtrlDelAfterARowHeaderClickDeletesThatRow()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, new Source("S1"), new Source("S2"), new Source("S3"));
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.Focus();
            grid.CurrentCell = grid[Col(app, "SourceShortNameColumn"), 0];
            Rectangle header = grid.GetCellDisplayRectangle(-1, 2, true);
            MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, header.X + header.Width / 2, header.Y + header.Height / 2, 0);
            EditingJobApp.Invoke(grid, "OnMouseDown", click);
            EditingJobApp.Invoke(grid, "OnMouseUp", click);
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Control | Keys.Delete);
            app.Pump();
            // The grid has the focus again once the dialog is closed, so the keys typed next reach it.
            Assert.True(grid.Focused);
            // And once a window manager activates the main window (Mono's X11 driver then sends it
            // WM_ACTIVATE), which gave the focus to a split container.
            app.Activate();
            Assert.True(grid.Focused);
            // The new row, which took S3's place, is current by its address too (Mono left it a row
            // further down, so Down skipped a row).
            Assert.Equal(2, grid.CurrentCellAddress.Y);
            Assert.Equal(new[] { "S1", "S2" }, Tables.sourceList.Select(s => s.Name));
            // A name typed into the new row, its edit ended by a click below the tree's nodes, on More Columns
            // or on F5; a click on a cell then gives the grid the keys, so Down moves (Mono left them with no control).
            foreach (string clicked in new[] { "sourceSignalTree", "moreColumnsButton", "F5Button" })
            {
                grid.CurrentCell = grid[Col(app, "SourceNameColumn"), grid.NewRowIndex];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "S" + Tables.sourceList.Count; // the new row's entry is in the list
                Control control = app.Field<Control>(clicked);
                LeftClick(control, new Point(5, control.Height - 5));
                app.Pump();
                Rectangle cell = grid.GetCellDisplayRectangle(Col(app, "SourceNameColumn"), 0, true);
                LeftClick(grid, new Point(cell.X + 5, cell.Y + 5));
                Assert.True(grid.Focused);
                SendKey(app, Keys.Down, null);
                Assert.Equal(1, grid.CurrentCellAddress.Y);
            }
            Assert.Equal(new[] { "S1", "S2", "S3", "S4", "S5" }, Tables.sourceList.Select(s => s.Name));
            Assert.Empty(app.Errors);
        }
    }

    // File > Open while a picked Protocol of a switcher port is still in edit.
    [Fact]
    public void OpenSessionWhileAPickedProtocolIsInEdit()
    {
        using (SessionJobApp app = new SessionJobApp())
        {
            app.Build(() => Tables.Add(PortDeviceList.swrPortDeviceList, new PortDevice { Name = "SW1", Type = PortDeviceType.SWITCHER }));
            string file = app.PathOf("sw.tc2");
            app.SaveTo(file);
            app.Form.NavigateToTable(TableType.SWR_PORTS);
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[app.Field<DataGridViewColumn>("PortProtocolColumn").Index, 0];
            grid.BeginEdit(true);
            ((ComboBox)grid.EditingControl).SelectedIndex = 0;
            app.ClickAndPick("openToolStripMenuItem", file);
            Assert.Equal(new[] { "SW1" }, PortDeviceList.swrPortDeviceList.Select(p => p.Name));
            Assert.Empty(app.Dialogs.Unhandled);
        }
    }

    // Del on a range over the last two rows that takes in their Name cells.
    [Fact]
    public void DelOnARangeOverTheLastRowsDeletesThem()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, new Source("S1"), new Source("S2"), new Source("S3"));
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            Rectangle from = grid.GetCellDisplayRectangle(Col(app, "SourceNameColumn"), 1, true);
            Rectangle to = grid.GetCellDisplayRectangle(Col(app, "SourceShortNameColumn"), 2, true);
            Drag(grid, from, to);
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes to All"));
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Delete);
            app.Pump();
            Assert.Equal(new[] { "S1" }, Tables.sourceList.Select(s => s.Name));
            Assert.Empty(app.Errors);
        }
    }

    // After Del on the last row's Name, its current cell on the new row is typed into.
    [Fact]
    public void TypingIntoTheNewRowAfterDeletingTheLastRow()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, new Source("S1"), new Source("S2"));
            app.Form.NavigateToTable(TableType.SOURCES);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[Col(app, "SourceNameColumn"), 1];
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Delete);
            app.Pump();
            grid.BeginEdit(true);
            grid.EditingControl.Text = "S3";
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
            Assert.Equal(new[] { "S1", "S3" }, Tables.sourceList.Select(s => s.Name));
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void TypedNetworksReachConfigurationXmlAndShowAgain()
    {
        Type config = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        IList networks = (IList)EditingJobApp.Get(config, "networkList");
        string[] shown = null;
        string current = null;
        object writes = EditingJobApp.Get(config, "EnableRegistryWrites");
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                // OK also stores every setting in HKCU; other tests' settings stay as they are.
                EditingJobApp.SetConfig("EnableRegistryWrites", false);
                // NET1 is saved alone, then shown again on the TSI Network tab as NET2 and NET3 are typed (Mono's
                // grid opened the lone network's editor empty, and leaving it wrote the empty name over NET1).
                foreach (string[] names in new[] { new[] { "NET1" }, new[] { "NET2", "NET3" } })
                {
                    app.OnDialog<frmConfiguration>(d =>
                    {
                        ((TabControl)EditingJobApp.Get(d, "RemoteSessionTab")).SelectedTab = (TabPage)EditingJobApp.Get(d, "TSINetTab");
                        DataGridView grid = (DataGridView)EditingJobApp.Get(d, "networkGridView");
                        foreach (string name in names)
                        {
                            // Type the name into the new row and press Tab, then pick the type
                            // (none for NET2, written as <type />).
                            grid.CurrentCell = grid[0, grid.NewRowIndex];
                            grid.BeginEdit(true);
                            grid.EditingControl.Text = name;
                            grid.NotifyCurrentCellDirty(true);
                            EditingJobApp.Invoke(grid.EditingControl, "ProcessDialogKey", Keys.Tab);
                            grid.EndEdit();
                            if (name != "NET2")
                                grid.CurrentCell.Value = "Local Network";
                        }
                        if (names.Length > 1)
                        {
                            // NET3's name cleared again is written as <name />.
                            grid.CurrentCell = grid[0, 2];
                            grid.BeginEdit(true);
                            grid.EditingControl.Text = "";
                            grid.NotifyCurrentCellDirty(true);
                            grid.EndEdit();
                            // NET4 typed into the new row, then a click on OK at once, with no Return or Tab.
                            grid.Focus();
                            grid.CurrentCell = grid[0, grid.NewRowIndex];
                            grid.BeginEdit(true);
                            grid.EditingControl.Text = "NET4";
                            ((Control)EditingJobApp.Get(d, "OKButton")).Focus();
                        }
                        EditingJobApp.ClickButton(d, "OK");
                    });
                    app.Click("configurationToolStripMenuItem");
                }
                string xml = File.ReadAllText((string)EditingJobApp.Get(config, "SavedCfgFolder") + "Configuration.xml");
                Assert.Contains("<name>NET1</name>", xml);
                Assert.Contains("<name>NET2</name>", xml);
                Assert.Contains("<type />", xml);
                Assert.Contains("<name />", xml);
                Assert.Contains("<name>NET4</name>", xml);

                app.OnDialog<frmConfiguration>(d =>
                {
                    ((TabControl)EditingJobApp.Get(d, "RemoteSessionTab")).SelectedTab = (TabPage)EditingJobApp.Get(d, "TSINetTab");
                    DataGridView grid = (DataGridView)EditingJobApp.Get(d, "networkGridView");
                    shown = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells[0].Value).ToArray();
                    // The empty network, then NET1, then NET4, the last, deleted as the user does it (a click on its
                    // name, Esc, Delete), then OK (Mono's editor kept no text or NET4's, and OK stored it into the network that moved
                    // up; the last one deleted added an empty network while its row went, and OK failed and wrote nothing).
                    foreach (int row in new[] { 2, 0, 1 })
                    {
                        Rectangle cell = grid.GetCellDisplayRectangle(0, row, true);
                        MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 5, 0);
                        foreach (string mouse in new[] { "OnMouseDown", "OnMouseClick", "OnMouseUp" }) EditingJobApp.Invoke(grid, mouse, click);
                        SendKey(app, Keys.Escape, null, d);
                        SendKey(app, Keys.Delete, null, d);
                    }
                    current = (string)grid.CurrentCell.Value;
                    ((Control)EditingJobApp.Get(d, "OKButton")).Focus();
                    EditingJobApp.ClickButton(d, "OK");
                });
                app.Click("configurationToolStripMenuItem");
                // Every network written loads again, the ones after an empty element too.
                Assert.Equal(new[] { "NET1", "NET2", "", "NET4" }, shown);
                // As on .NET, the network above the deleted last one is current, not the new row.
                Assert.Equal("NET2", current);
                Assert.Equal(new[] { "NET2/" }, System.Xml.Linq.XDocument.Load((string)EditingJobApp.Get(config, "SavedCfgFolder") + "Configuration.xml")
                    .Root.Elements("network").Select(n => n.Element("name").Value + "/" + n.Element("type").Value));
                Assert.Empty(app.Errors);
            }
            finally
            {
                File.Delete((string)EditingJobApp.Get(config, "SavedCfgFolder") + "Configuration.xml");
                networks.Clear();
                EditingJobApp.SetConfig("EnableRegistryWrites", writes);
            }
        }
    }

    [Fact]
    public void NavigateRightMakesTheFirstDisplayedCellCurrent()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, Enumerable.Range(1, 60).Select(i => (object)new Source("CAM" + i)).ToArray());
            app.Form.NavigateToTable(TableType.SOURCES);
            DynamicTableGridView grid = app.Form.currentGridView;
            // Scrolled down: the row drawn at the top, not row 0, gives the cell, and a range whose top row is
            // scrolled out is drawn from it.
            int name = Col(app, "SourceNameColumn");
            grid.CurrentCell = grid[name, 40];
            app.Pump();
            int top = grid.HitTest(grid.RowHeadersWidth + 1, grid.ColumnHeadersHeight + 1).RowIndex;
            Rectangle range = (Rectangle)EditingJobApp.Invoke(grid, "GetDisplayedCellRange", grid[name, 0], grid[name, top + 1]);
            Assert.Equal(grid.GetCellDisplayRectangle(name, top, false).Top, range.Top);
            app.Field<TreeView>("sourceSignalTree").Focus();
            app.Click("navigateToRightControlToolStripMenuItem");
            DataGridViewCell cell = grid.CurrentCell;
            Assert.True(top > 0 && cell != null && cell.RowIndex == top && cell.Visible);
        }
    }

    [Fact]
    public void NetworkNewRowLeftWithoutTypingLeavesNoEntry()
    {
        IList networks = (IList)EditingJobApp.Get(typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config"), "networkList");
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                bool leftUnedited = false, escKeptKeys = false;
                string[] opened = null, typed = null;
                app.OnDialogUntil<frmConfiguration>(d =>
                {
                    DataGridView grid = (DataGridView)EditingJobApp.Get(d, "networkGridView");
                    if (leftUnedited)
                    {
                        // Then a network typed into the new row, which is left upward.
                        grid.CurrentCell = grid[0, grid.NewRowIndex];
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = "NET2";
                        grid.CurrentCell = grid[1, grid.CurrentCell.RowIndex];
                        grid.CurrentCell = grid[0, 0];
                        // A click into the new row, then on Cancel.
                        grid.Focus();
                        grid.CurrentCell = grid[0, grid.NewRowIndex];
                        // Esc in it first, as Mono's X11 driver sends it to the cell's editor; the grid keeps the keys.
                        Message esc = Message.Create(grid.EditingControl.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
                        if (!grid.EditingControl.PreProcessMessage(ref esc)) EditingJobApp.Invoke(grid.EditingControl, "WndProc", esc);
                        escKeptKeys = grid.Focused;
                        ((Control)EditingJobApp.Get(d, "cancelButton")).Focus();
                        typed = networks.Cast<TSINetwork>().Select(n => n.Name).ToArray();
                        EditingJobApp.ClickButton(d, "Cancel");
                        return true;
                    }
                    opened = networks.Cast<TSINetwork>().Select(n => n.Name).ToArray();
                    ((TabControl)EditingJobApp.Get(d, "RemoteSessionTab")).SelectedTab = (TabPage)EditingJobApp.Get(d, "TSINetTab");
                    grid.CurrentCell = grid[0, grid.NewRowIndex];
                    grid.BeginEdit(true);
                    grid.EditingControl.Text = "NET1";
                    grid.NotifyCurrentCellDirty(true);
                    grid.EndEdit();
                    // A click into the new row and out again, without typing.
                    grid.CurrentCell = grid[0, grid.NewRowIndex];
                    grid.CurrentCell = grid[0, 0];
                    leftUnedited = true;
                    return false;
                });
                app.Click("configurationToolStripMenuItem");
                Assert.Equal(opened.Concat(new[] { "NET1", "NET2" }), typed);
                // Cancel drops the typed networks again.
                Assert.Equal(opened, networks.Cast<TSINetwork>().Select(n => n.Name));
                Assert.True(escKeptKeys);
                Assert.Empty(app.Errors);
            }
            finally
            {
                networks.Clear();
            }
        }
    }

    // A key as Mono's X11 driver sends it to the focused control: pre-processed, then its down and character messages.
    static void SendKey(EditingJobApp app, Keys key, char? c, Form dialog = null)
    {
        Control focused = EditingJobApp.Descendants(dialog ?? app.Form).First(x => x.Focused);
        Message m = Message.Create(focused.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
        if (!focused.PreProcessMessage(ref m)) EditingJobApp.Invoke(focused, "WndProc", m);
        if (c != null) EditingJobApp.Invoke(focused, "WndProc", Message.Create(focused.Handle, 0x102, (IntPtr)c.Value, IntPtr.Zero));
    }

    // A left click as Mono's X11 driver sends it to the control under the mouse.
    static void LeftClick(Control control, Point p)
    {
        IntPtr at = (IntPtr)(p.Y << 16 | p.X);
        EditingJobApp.Invoke(control, "WndProc", Message.Create(control.Handle, 0x201, (IntPtr)1, at));
        EditingJobApp.Invoke(control, "WndProc", Message.Create(control.Handle, 0x202, IntPtr.Zero, at));
    }

    [Fact]
    public void ReturnInLastRowThenTypeInNewRowAndSave()
    {
        string file = Path.Combine(Path.GetTempPath(), "umd-save-" + Guid.NewGuid().ToString("N") + ".tc2");
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                app.AddRows(Tables.umdDeviceList, new UMDDevice { Name = "UMD1", SerialID = "1", Section = 1 });
                app.Form.NavigateToTable(TableType.DISPLAYS);
                app.Pump();
                app.Form.SetActiveSession(file);
                DynamicTableGridView grid = app.Form.currentGridView;
                grid.Focus();
                grid.CurrentCell = grid[Col(app, "UMDStyleOverrideColumn"), 0];
                EditingJobApp.Invoke(grid, "ProcessDialogKey", Keys.Return);
                app.Pump();
                // File > Save, then the focus leaving for the tree, each from the unedited new row.
                app.Click("saveToolStripMenuItem");
                Assert.DoesNotContain("<name />", File.ReadAllText(file));
                grid.CurrentCell = grid[Col(app, "UMDStyleOverrideColumn"), 0];
                EditingJobApp.Invoke(grid, "ProcessDialogKey", Keys.Return);
                // Down from the unedited new row, which has no row below it on .NET.
                EditingJobApp.Invoke(grid, "OnKeyDown", new KeyEventArgs(Keys.Down));
                app.Pump();
                app.Field<TreeView>("displaysTree").Focus();
                grid.Focus();
                // A click on the new row, then on another cell of it, then typing there.
                grid.CurrentCell = grid[Col(app, "UMDStyleOverrideColumn"), grid.NewRowIndex];
                app.Pump();
                grid.CurrentCell = grid[Col(app, "UMDDeviceNameColumn"), grid.CurrentCellAddress.Y];
                app.Pump();
                Assert.True(grid.BeginEdit(true));
                grid.EditingControl.Text = "UMD2";
                grid.NotifyCurrentCellDirty(true);
                app.Click("saveToolStripMenuItem");
                Assert.Contains("<name>UMD2</name>", File.ReadAllText(file));
                Assert.DoesNotContain("<name />", File.ReadAllText(file));
                // Esc on the new row's first edit, typed or only opened (F2), leaves no entry, as .NET
                // cancels that row; Esc after a value was committed in the row keeps it. The key goes as the grid gets it.
                foreach (string typed in new[] { "UMD3", null, "UMD4" })
                {
                    grid.CurrentCell = grid[Col(app, "UMDDeviceNameColumn"), grid.NewRowIndex];
                    app.Pump();
                    Assert.True(grid.BeginEdit(true));
                    if (typed != null) { grid.EditingControl.Text = typed; grid.NotifyCurrentCellDirty(true); }
                    if (typed == "UMD4") { grid.CurrentCell = grid[Col(app, "UMDStyleOverrideColumn"), grid.CurrentCellAddress.Y]; Assert.True(grid.BeginEdit(true)); }
                    if (!(bool)EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Escape))
                        EditingJobApp.Invoke(grid, "ProcessDialogKey", Keys.Escape);
                    app.Pump();
                    // The grid has the focus after each Esc (Mono gave it to no control), so typed keys reach it.
                    Assert.True(grid.Focused);
                }
                app.Click("saveToolStripMenuItem");
                Assert.Equal(new[] { "UMD1", "UMD2", "UMD4" }, Tables.umdDeviceList.Select(u => u.Name));
                Assert.DoesNotContain("<name />", File.ReadAllText(file));
                Assert.Empty(app.Errors);
                // UMD2 and UMD4 share port/serial #/section (one node); UMD5 typed below them and given
                // serial # 5 gets its Display Units node (Mono refused the node's index, past the last node).
                TreeView umdTree = app.Field<TreeView>("displaysTree");
                foreach (string value in new[] { "UMD5", "5" })
                {
                    grid.CurrentCell = grid[Col(app, value == "5" ? "UMDSerialIDColumn" : "UMDDeviceNameColumn"), 3];
                    Assert.True(grid.BeginEdit(true));
                    grid.EditingControl.Text = value;
                    grid.NotifyCurrentCellDirty(true);
                    Assert.True(grid.EndEdit());
                    app.Pump();
                }
                app.WaitFor(() => umdTree.Nodes[0].Nodes.Cast<TreeNode>().Any(n => n.Text == "UMD5"), 3000);

                // Return in the last TSI row, then a click on another row's Active check box (Mono begins its edit before the
                // left row is dropped): no blank TSI is kept, as .NET keeps none; a click on the new row's own check box is an
                // edit and keeps it. The clicks go as Mono's X11 driver sends them.
                app.AddRows(TSISystemList.tsiSystemList, new TSISystem { Name = "TSI1", InterfaceNumber = "1" }, new TSISystem { Name = "TSI2", InterfaceNumber = "2" });
                app.Form.NavigateToTable(TableType.TSI_SYSTEMS);
                grid = app.Form.currentGridView;
                grid.Focus();
                foreach (int row in new[] { 0, 2 })
                {
                    grid.CurrentCell = grid[Col(app, "TSINameColumn"), 1];
                    EditingJobApp.Invoke(grid, "ProcessDialogKey", Keys.Return);
                    app.Pump();
                    Rectangle box = grid.GetCellDisplayRectangle(Col(app, "ActiveTSIColumn"), row, false);
                    IntPtr at = (IntPtr)((box.Y + box.Height / 2) << 16 | (box.X + box.Width / 2));
                    EditingJobApp.Invoke(grid, "WndProc", Message.Create(grid.Handle, 0x201, (IntPtr)1, at));
                    EditingJobApp.Invoke(grid, "WndProc", Message.Create(grid.Handle, 0x202, IntPtr.Zero, at));
                    app.Pump();
                    Assert.Equal(row == 0 ? 2 : 3, TSISystemList.tsiSystemList.Count);
                }
                grid.CurrentCell = grid[Col(app, "TSINameColumn"), 0];
                app.Pump();
                Assert.Equal(new[] { "TSI1", "TSI2", "TSI3" }, TSISystemList.tsiSystemList.Select(t => t.Name));

                // Sources, SRC1, Enter, SRC2, Enter, then the focus leaving for the tree.
                app.Form.NavigateToTable(TableType.SOURCES);
                app.Pump();
                grid = app.Form.currentGridView;
                grid.Focus();
                grid.CurrentCell = grid[Col(app, "SourceNameColumn"), grid.NewRowIndex];
                // Esc on the first edit of the only row of the empty table leaves the new row current, so the
                // SRC1 typed next goes into it (Mono left no current cell).
                foreach (string name in new[] { "SRC0", "SRC1", "SRC2" })
                {
                    Assert.True(grid.BeginEdit(true));
                    grid.EditingControl.Text = name;
                    grid.NotifyCurrentCellDirty(true);
                    if (name == "SRC0") { Assert.True((bool)EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Escape)); app.Pump(); Assert.True(grid.Focused); continue; }
                    EditingJobApp.Invoke(grid.EditingControl, "ProcessDialogKey", Keys.Return);
                    app.Pump();
                }
                app.Field<TreeView>("sourceSignalTree").Focus();
                app.Pump();
                Assert.Equal(new[] { "SRC1", "SRC2" }, Tables.sourceList.Select(s => s.Name));
                // The new row's name opened (F2) and its edit ended with Return, nothing typed: as .NET commits no such
                // row, no nameless source is kept once the row is left, nor saved.
                grid.Focus();
                grid.CurrentCell = grid[Col(app, "SourceNameColumn"), grid.NewRowIndex];
                app.Pump();
                Assert.True(grid.BeginEdit(true));
                EditingJobApp.Invoke(grid.EditingControl, "ProcessDialogKey", Keys.Return);
                app.Pump();
                // The same with its Alias opened (F2), then Up; and Ctrl+V into the Alias cells of the last rows,
                // which moves to the new row, whose Alias Mono opens for the key, then Up: no source is named (SRC3) and kept.
                // The keys go as Mono's X11 driver sends them.
                byte[] keyState = (byte[])EditingJobApp.Get(EditingJobApp.Get(typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11"), "Keyboard"), "key_state_table");
                int alias = Col(app, "SourceAliasColumn");
                Clipboard.SetText("A1\r\nA2\r\n");
                foreach (int row in new[] { grid.NewRowIndex, 0 })
                {
                    grid.CurrentCell = grid[alias, row];
                    app.Pump();
                    keyState[(int)Keys.ControlKey] = (byte)(row == 0 ? 0x80 : 0);
                    SendKey(app, row == 0 ? Keys.V : Keys.F2, row == 0 ? '\x16' : (char?)null);
                    // Mono's grid begins the edit on the V key's release, Ctrl still held.
                    if (row == 0) EditingJobApp.Invoke(grid, "WndProc", Message.Create(grid.Handle, 0x101, (IntPtr)Keys.V, IntPtr.Zero));
                    keyState[(int)Keys.ControlKey] = 0;
                    app.Pump();
                    Assert.True(grid.IsCurrentCellInEditMode);
                    SendKey(app, Keys.Up, null);
                    app.Pump();
                    Assert.Equal(new[] { "SRC1", "SRC2" }, Tables.sourceList.Select(s => s.Name));
                }
                Assert.Equal(new[] { "A1", "A2" }, Tables.sourceList.Select(s => s.SourceAlias));
                app.Field<TreeView>("sourceSignalTree").Focus();
                app.Click("saveToolStripMenuItem");
                Assert.Equal(new[] { "SRC1", "SRC2" }, Tables.sourceList.Select(s => s.Name));
                Assert.DoesNotContain("<name />", File.ReadAllText(file));
                // Ctrl+F on the unedited new row, or on SRC1's Short Name, then SRC and Return typed: the text
                // goes into the search box and finds SRC1, and no row changes. The keys go as Mono's X11 driver sends them.
                foreach (int row in new[] { grid.NewRowIndex, 0 })
                {
                    app.Field<TextBox>("searchBox").Text = "";
                    grid.Focus();
                    grid.CurrentCell = grid[Col(app, row == 0 ? "SourceShortNameColumn" : "SourceNameColumn"), row];
                    app.Pump();
                    keyState[(int)Keys.ControlKey] = 0x80;
                    SendKey(app, Keys.F, null);
                    keyState[(int)Keys.ControlKey] = 0;
                    foreach (char c in "SRC") SendKey(app, (Keys)c, c);
                    Assert.Equal("SRC", app.Field<TextBox>("searchBox").Text);
                    SendKey(app, Keys.Return, null);
                    app.Pump();
                    Assert.Equal(new Point(Col(app, "SourceNameColumn"), 0), grid.CurrentCellAddress);
                    Assert.Equal(new[] { "SRC1", "SRC2", null, null }, Tables.sourceList.Select(s => s.Name).Concat(Tables.sourceList.Select(s => s.ShortName)));
                }
                // Under the collapsed Sources (Input Definitions) node, the second row renamed X9 (the
                // tree updated by a thread, or by the table's handler), then removed (Edit > Remove Row): each shown row of
                // the I/O tree lies one row below the one before it (Mono numbered the rows after a removed hidden node
                // from its stale row).
                TreeView ioTree = app.Field<TreeView>("sourceSignalTree");
                LayoutEditorTests.TypeName(app, TableType.INPUT_DEFINITIONS, "IN1");
                LayoutEditorTests.TypeName(app, TableType.INPUT_DEFINITIONS, "IN2");
                foreach (TableType table in new[] { TableType.SOURCES, TableType.INPUT_DEFINITIONS })
                    foreach (string step in new[] { "X9", "Remove Row" })
                    {
                        app.Form.NavigateToTable(table);
                        grid = app.Form.currentGridView;
                        grid.ParentTreeListNode.Collapse();
                        grid.Focus();
                        grid.CurrentCell = grid[grid.PrimaryColumnIndex, 1];
                        app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
                        if (step == "Remove Row") app.Click("removeRowToolStripMenuItem");
                        else { Assert.True(grid.BeginEdit(true)); grid.EditingControl.Text = step; grid.NotifyCurrentCellDirty(true); EditingJobApp.Invoke(grid.EditingControl, "ProcessDialogKey", Keys.Return); }
                        app.Pump(1000);
                        Assert.Equal(step == "X9", grid.ParentTreeListNode.Nodes.Cast<TreeNode>().Any(n => n.Text == "X9"));
                        var rows = new System.Collections.Generic.List<int>();
                        for (TreeNode node = ioTree.Nodes[0]; node != null; node = node.NextVisibleNode) rows.Add(node.Bounds.Y);
                        Assert.Equal(rows.Select((y, i) => rows[0] + i * ioTree.ItemHeight), rows);
                    }
                Assert.Empty(app.Errors);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    // Insert > Row while the name typed into the new row is still in its editor: the blank row goes above it;
    // Insert > Replicated Row with the editor open fills the row.
    [Fact]
    public void InsertRowWhileTypingGoesAboveTheTypedRow()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = TallyMapInputs(app, "In1");
            grid.CurrentCell = grid[0, grid.NewRowIndex];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "In2";
            grid.NotifyCurrentCellDirty(true);
            app.Click("rowsToolStripMenuItem");
            Assert.Equal(new[] { "In1", null, "In2" }, Tables.GetTallyMap("Map1").GetTallyMapInputs().Select(i => i.Name));
            // Insert > Replicated Row with the new row's editor open names that row In3.
            grid.CurrentCell = grid[0, grid.NewRowIndex];
            grid.BeginEdit(true);
            app.Click("replicatedRowToolStripMenuItem");
            Assert.Equal(new[] { "In1", null, "In2", "In3" }, Tables.GetTallyMap("Map1").GetTallyMapInputs().Take(4).Select(i => i.Name));
        }
    }

    // The Control Style list of a tally map input mixes UMD and RCP LED styles.
    [Fact]
    public void TallyMapInputStyleListShowsUmdAndLedStyles()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            LayoutEditorTests.TypeName(app, TableType.UMD_EXPRESSIONS, "Cam");
            LayoutEditorTests.TypeName(app, TableType.LED_EXPRESSIONS, "Led");
            DynamicTableGridView grid = TallyMapInputs(app, "In1");
            grid.CurrentCell = grid[Col(app, "tallyMapControlStyleColumn"), 0];
            Assert.True(grid.BeginEdit(true));
            // The texts the list draws (cb_DrawItem) and the key search reads.
            ComboBox cb = (ComboBox)grid.EditingControl;
            Assert.Equal(new[] { "(UMD) » Cam", "(RCP LED) » Led" }, cb.Items.Cast<object>().Select(cb.GetItemText));
        }
    }

    // A blank input row (here from Insert > Row) deleted with Ctrl+Del.
    [Fact]
    public void BlankTallyMapInputRowIsDeleted()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = TallyMapInputs(app, "In1", "In2");
            grid.CurrentCell = grid[0, 1];
            app.Click("rowsToolStripMenuItem");
            grid.CurrentCell = grid[0, 1];
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Control | Keys.Delete);
            app.Pump();
            Assert.Equal(new[] { "In1", "In2" }, Tables.GetTallyMap("Map1").GetTallyMapInputs().Select(i => i.Name));
            Assert.Empty(app.Errors);
        }
    }

    /// <summary>Plant Layout: a tally map Map1, its inputs table shown with the names typed in.</summary>
    static DynamicTableGridView TallyMapInputs(EditingJobApp app, params string[] names)
    {
        LayoutEditorTests.TypeName(app, TableType.TALLY_MAPS, "Map1");
        app.Form.NavigateToTable(TableType.TALLY_MAP_INPUTS, "Map1");
        DynamicTableGridView grid = app.Form.currentGridView;
        foreach (string name in names)
        {
            grid.CurrentCell = grid[0, grid.NewRowIndex];
            grid.BeginEdit(true);
            grid.EditingControl.Text = name;
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
            app.Pump();
        }
        return grid;
    }

    // A style picked in a tally map input's Control Style list is kept.
    [Fact]
    public void TallyMapInputKeepsPickedStyle()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            LayoutEditorTests.TypeName(app, TableType.UMD_EXPRESSIONS, "Cam");
            LayoutEditorTests.TypeName(app, TableType.LED_EXPRESSIONS, "Led");
            DynamicTableGridView grid = TallyMapInputs(app, "In1");
            grid.CurrentCell = grid[Col(app, "tallyMapControlStyleColumn"), 0];
            grid.BeginEdit(true);
            // A click on "(RCP LED) » Led" in the open list, then on another cell.
            ((ComboBox)grid.EditingControl).SelectedIndex = 1;
            grid.EndEdit();
            Assert.Equal("Led", Tables.GetTallyMap("Map1").GetTallyMapInputs().First().ControlStyleName);
        }
    }

    // Opening a UMD's Monitoring Style list and leaving it keeps the style.
    [Fact]
    public void OpeningUmdStyleListKeepsStyle()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            LayoutEditorTests.TypeName(app, TableType.UMD_EXPRESSIONS, "A");
            LayoutEditorTests.TypeName(app, TableType.UMD_EXPRESSIONS, "B");
            UMDDevice umd = new UMDDevice { Name = "UMD1", SerialID = "1", Section = 1 };
            UMDDevice blank = new UMDDevice { Name = "UMD2", SerialID = "2", Section = 1 };
            app.AddRows(Tables.umdDeviceList, umd, blank);
            umd.ControlStyleName = "B";
            app.Form.NavigateToTable(TableType.DISPLAYS);
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[Col(app, "UMDControlStyleColumn"), 0];
            grid.BeginEdit(true);
            grid.EndEdit();
            Assert.Equal("B", umd.ControlStyleName);
            // A click on an empty style cell, nothing picked, stores no style.
            grid.CurrentCell = grid[Col(app, "UMDControlStyleColumn"), 1];
            grid.BeginEdit(true);
            Assert.Equal("", grid.EditingControl.Text);
            grid.EndEdit();
            Assert.Null(blank.ControlStyleName);
        }
    }
}
