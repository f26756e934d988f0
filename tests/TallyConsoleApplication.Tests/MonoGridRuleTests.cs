using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication;
using TallyConsoleApplication.Tests;
using Xunit;

/// <summary>Grid jobs that ended the program under Mono (issue 16, items 1-4).</summary>
public class MonoGridRuleTests
{
    static int Col(EditingJobApp app, string column)
    {
        return app.Field<DataGridViewColumn>(column).Index;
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

    // Issue 24, item 1: Esc after the last row is deleted while its cell is being edited.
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

    // Issue 24, item 2: after Ctrl+Del on the last row, selected by a drag over its cells, the table is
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
            EditingJobApp.Invoke(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X + 5, from.Y + 5, 0));
            EditingJobApp.Invoke(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, to.X + 5, to.Y + 5, 0));
            EditingJobApp.Invoke(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X + 5, to.Y + 5, 0));
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Control | Keys.Delete);
            app.Pump();
            using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
                grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            EditingJobApp.Invoke(grid, "OnKeyDown", new KeyEventArgs(Keys.Up));
            Assert.Equal(new[] { "S1" }, Tables.sourceList.Select(s => s.Name));
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void TypedNetworksReachConfigurationXmlAndShowAgain()
    {
        Type config = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        IList networks = (IList)EditingJobApp.Get(config, "networkList");
        string[] shown = null;
        object writes = EditingJobApp.Get(config, "EnableRegistryWrites");
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                // OK also stores every setting in HKCU; other tests' settings stay as they are.
                EditingJobApp.SetConfig("EnableRegistryWrites", false);
                app.OnDialog<frmConfiguration>(d =>
                {
                    ((TabControl)EditingJobApp.Get(d, "RemoteSessionTab")).SelectedTab = (TabPage)EditingJobApp.Get(d, "TSINetTab");
                    DataGridView grid = (DataGridView)EditingJobApp.Get(d, "networkGridView");
                    foreach (string name in new[] { "NET1", "NET2" })
                    {
                        // Type the name into the new row and press Tab, then pick the type.
                        grid.CurrentCell = grid[0, grid.NewRowIndex];
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = name;
                        grid.NotifyCurrentCellDirty(true);
                        EditingJobApp.Invoke(grid.EditingControl, "ProcessDialogKey", Keys.Tab);
                        grid.EndEdit();
                        grid.CurrentCell.Value = "Local Network";
                    }
                    EditingJobApp.ClickButton(d, "OK");
                });
                app.Click("configurationToolStripMenuItem");
                string xml = File.ReadAllText((string)EditingJobApp.Get(config, "SavedCfgFolder") + "Configuration.xml");
                Assert.Contains("<name>NET1</name>", xml);
                Assert.Contains("<name>NET2</name>", xml);

                app.OnDialog<frmConfiguration>(d =>
                {
                    DataGridView grid = (DataGridView)EditingJobApp.Get(d, "networkGridView");
                    shown = grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells[0].Value).ToArray();
                    EditingJobApp.ClickButton(d, "Cancel");
                });
                app.Click("configurationToolStripMenuItem");
                Assert.Equal(new[] { "NET1", "NET2" }, shown);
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
                grid.CurrentCell = grid[Col(app, "UMDStyleOverrideColumn"), 0];
                EditingJobApp.Invoke(grid, "ProcessDialogKey", Keys.Return);
                app.Pump();
                // A click on another cell of the new row, then typing there.
                grid.CurrentCell = grid[Col(app, "UMDDeviceNameColumn"), 1];
                app.Pump();
                Assert.True(grid.BeginEdit(true));
                grid.EditingControl.Text = "UMD2";
                grid.NotifyCurrentCellDirty(true);
                app.Click("saveToolStripMenuItem");
                Assert.Contains("<name>UMD2</name>", File.ReadAllText(file));
                Assert.Empty(app.Errors);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
