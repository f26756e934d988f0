using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

/// <summary>
/// Menu jobs of the main window: columns, select all and edit cell, pane navigation, licences,
/// help, wizards, a custom interface kept for the next start, and every table from its tree node.
/// </summary>
public class MenuJobTests
{
    static readonly Type ConfigType = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");

    // ---- Insert / remove columns, select all, edit cell ----

    [Fact]
    public void InsertAndRemoveColumnThroughMenus()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.multiCRTallyAreaList, new TallyArea("Studio A"));
            app.Form.NavigateToTable(TableType.MULTI_TALLY_AREAS, "Studio A");
            DynamicTableGridView grid = app.Form.currentGridView;
            Assert.Equal(1, grid.DynamicColumnCount);

            EditingJobApp.Invoke(grid, "OnColumnHeaderMouseClick", new DataGridViewCellMouseEventArgs(grid.DynamicColumnIndex, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
            app.OnDialog<frmColumnInsert>(d =>
            {
                ((NumericUpDown)EditingJobApp.Get(d, "countNumericBox")).Value = 2;
                EditingJobApp.ClickButton(d, "OK");
            });
            app.Click("columnsToolStripMenuItem");
            Assert.Equal(3, grid.DynamicColumnCount);
            // The grid has the keys after the dialog, also once a window manager activates the main window.
            app.Activate();
            Assert.True(grid.Focused);

            EditingJobApp.Invoke(grid, "OnColumnHeaderMouseClick", new DataGridViewCellMouseEventArgs(grid.DynamicColumnIndex + 1, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
            app.Click("removeColumnToolStripMenuItem");
            Assert.Equal(2, grid.DynamicColumnCount);
            Assert.Empty(app.Errors);
            Assert.Empty(app.Unexpected);
        }
    }

    [Fact]
    public void SelectAllAndEditCellThroughEditMenu()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.GetExtendedGlobalTable("").globalExpressionTableEntries, new GlobalExpression { Name = "S1" }, new GlobalExpression { Name = "S2" });
            app.Form.NavigateToTable(TableType.GLOBAL_EXPRESSIONS, "");
            DynamicTableGridView grid = app.Form.currentGridView;

            app.Click("selectAllToolStripMenuItem");
            Assert.Equal(0, grid.selectedCellGroupStart.RowIndex);
            Assert.Equal(grid.RowCount - 1, grid.selectedCellGroupEnd.RowIndex);
            Assert.NotEqual(grid.selectedCellGroupStart.ColumnIndex, grid.selectedCellGroupEnd.ColumnIndex);

            grid.CurrentCell = grid[app.Field<DataGridViewColumn>("SubroutineCommentColumn").Index, 1];
            app.Click("currentCellToolStripMenuItem");
            Assert.True(grid.IsCurrentCellInEditMode);
            Assert.Empty(app.Errors);
        }
    }

    // ---- View > Navigate to Left / Right / Upper / Lower Control ----

    [Fact]
    public void NavigateMenuMovesFocusBetweenPanes()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, new Source("CAM1"));
            app.Form.NavigateToTable(TableType.SOURCES);
            TabControl tabs = app.Field<TabControl>("areaSelectionTab");
            TreeView tree = app.Field<TreeView>("sourceSignalTree");
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.Focus();

            // Each item is enabled only where its move applies (a timer follows the focus).
            app.Click("navigateToLeftControlToolStripMenuItem");
            app.WaitFor(() => tabs.Focused);
            app.Click("navigateToLowerControlToolStripMenuItem");
            Assert.True(tree.Focused);
            app.Click("navigateToUpperControlToolStripMenuItem");
            app.WaitFor(() => tabs.Focused);
            app.Click("navigateToRightControlToolStripMenuItem");
            Assert.True(grid.Focused);
            Assert.Empty(app.Errors);
        }
    }

    // ---- Third-party licences ----

    [Fact]
    public void LicencesDialogShowsTheThreeLibraryLicences()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            string[] texts = null;
            app.OnDialog<ShowLicensesDialog>(d =>
            {
                texts = new[] { "frmSSH_LicenseText_TextBox", "frmREDIS_LicenseText_TextBox", "frmNewtonsoft_Json_LicenseText_TextBox" }
                    .Select(n => ((Control)EditingJobApp.Get(d, n)).Text).ToArray();
                d.DialogResult = DialogResult.OK;
            });
            app.Click("licensesToolStripMenuItem");
            Assert.NotNull(texts);
            Assert.StartsWith("SSH.NET", texts[0]);
            Assert.StartsWith("StackExchange.Redis", texts[1]);
            Assert.Contains("Newtonsoft.Json", texts[2]);
            Assert.All(texts, t => Assert.Contains("MIT License", t));
            // Mono has no user32: a text box that calls it throws on every message.
            Assert.Empty(app.Errors);
        }
    }

    // ---- Help ----

    [Fact]
    public void HelpMenuOpensTheProgramsChmFile()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.Click("helpMenuItem");
            // No help viewer under Xvfb: Mono names the file it was asked to show.
            string chm = (string)EditingJobApp.Get(ConfigType, "HelpfileName");
            Assert.EndsWith(".chm", chm);
            app.WaitFor(() => app.Messages.Any(m => m.Contains("help viewer") && m.Contains(chm)), 10000);
            Assert.Empty(app.Errors);
        }
    }

    // ---- Wizards ----

    [Fact]
    public void WizardFromNavFileOpensFromHelpMenu()
    {
        string dir = Path.Combine(Path.GetTempPath(), "uijobs-wiz-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "setup.nav"), "<wizard_navigation><wizard><title>Setup-Add-Router</title><html_file>AddRouter.htm</html_file></wizard></wizard_navigation>");
        File.WriteAllText(Path.Combine(dir, "AddRouter.htm"), "<html><body>Add a router</body></html>");
        using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey((string)EditingJobApp.Get(ConfigType, "SUBKEY")))
            key.SetValue("WizardsFolder", dir + Path.DirectorySeparatorChar);
        try
        {
            using (EditingJobApp app = EditingJobApp.Start())
            {
                ToolStripMenuItem wizards = app.Field<ToolStripMenuItem>("wizardToolStripMenuItem");
                ToolStripItem item = wizards.DropDownItems.Cast<ToolStripItem>().Single();
                Assert.Equal("Add Router", item.Text);
                item.PerformClick();
                Form wizard = app.Field<Form>("wizardForm");
                app.WaitFor(() => wizard.Visible);
                Assert.Equal("Add Router", wizard.Text);
                Assert.Empty(app.Errors);
            }
        }
        finally
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey((string)EditingJobApp.Get(ConfigType, "SUBKEY")))
                key.DeleteValue("WizardsFolder", false);
            Directory.Delete(dir, true);
        }
    }

    // ---- Customize interface, "Use Current" kept for the next start ----

    [Fact]
    public void CustomInterfaceChosenWithUseIsAppliedAtNextStart()
    {
        string ini = Path.Combine(Path.GetTempPath(), "uijobs-ui-" + Guid.NewGuid().ToString("N") + ".ini");
        EditingJobApp.SetConfig("EnableRegistryWrites", true);      // the program's default
        try
        {
            using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
            {
                bool used = false;
                app.OnDialogUntil<frmCustomInterface>(dlg =>
                {
                    if (!used)
                    {
                        ((TreeView)EditingJobApp.Get(dlg, "menuInterfaceTree")).Nodes["Menu"].Nodes["FileMenu"].Nodes["ImportMenu"].Checked = false;
                        // What "Save To File" does once its file dialog has given the name.
                        using (StreamWriter w = new StreamWriter(ini))
                            EditingJobApp.Invoke(dlg, "SaveCustomInterface", w);
                        EditingJobApp.Set(dlg, "file", ini);
                        ((Control)EditingJobApp.Get(dlg, "useCustomInterfaceButton")).Enabled = true;
                        app.Answer("Yes");
                        EditingJobApp.ClickButton(dlg, "Use Current");
                        used = true;
                        return false;
                    }
                    if (!app.Messages.Any(m => m.Contains("next time")))
                        return false;
                    EditingJobApp.ClickButton(dlg, "Close");
                    return true;
                });
                app.Click("customizeInterfaceToolStripMenuItem");
                Assert.Contains("importToolStripMenuItem=False", File.ReadAllLines(ini));
            }
            // The program is closed and started again: the choice comes back from the registry.
            EditingJobApp.SetConfig("CustomInterfaceFile", "");
            using (EditingJobApp app = EditingJobApp.Start())
            {
                // Start-up applies it when it clears the session, after the test host's command-line
                // merge has ended; a busy machine may take longer than the start's own wait.
                try { app.WaitFor(() => app.Field<ToolStripItem>("importToolStripMenuItem").Owner == null, 10000); }
                catch (TimeoutException) { Assert.True(false, "not applied; file: " + TallyConsoleApplication.Tests.SessionJobConfig.Get<string>("CustomInterfaceFile") + " | " + EditingJobApp.Get(app.Form, "customInterfaceFile") + " | " + string.Join(" | ", app.Messages.Concat(app.Unexpected).Concat(app.Errors.Select(e => e.ToString())))); }
                Assert.NotNull(app.Field<ToolStripItem>("exitToolStripMenuItem").Owner);
                EditingJobApp.SetConfig("CustomInterfaceFile", "");
            }
        }
        finally
        {
            File.Delete(ini);
        }
    }

    // ---- Validate configuration: a virtual GPI receiver's GPI input definitions ----

    [Fact]
    public void ValidateConfigurationChecksGpiInputDefinitionsOfVirtualGpiReceivers()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.Form.RemoveDataSources();
            Tables.Add(TSISystemList.tsiSystemList, new TSISystem { Name = "TSI1", InterfaceNumber = "1", IPAddress = "10.0.0.1" });
            Tables.Add(PortDeviceList.gpiPortDeviceList, new PortDevice { Name = "VG1", Type = PortDeviceType.VIRTUAL_GPI_TCPIP, ParallelPort = "Virtual GPI", GPIBaseAddress = "0", TSIName = "TSI1" });
            VirtualGPIDevice receiver = new VirtualGPIDevice { Name = "VG1", PortName = "VG1", ParallelIPAddress = "10.0.0.2" };
            // Two definitions on the same input number.
            receiver.GPIInputDefTable.Add(new GPIInputDefinition { Name = "Cam1", Value = "1" });
            receiver.GPIInputDefTable.Add(new GPIInputDefinition { Name = "Cam2", Value = "1" });
            Tables.Add(Tables.interfaceDeviceVGPIList, receiver);
            app.Form.UpdateUIAfterSessionLoad();

            List<string> errors = app.ValidationErrors();

            Assert.Contains("Duplicate GPI input number was found for row index 1 and 0", errors);
            Assert.Empty(app.Errors);
        }
    }

    // ---- Tables: every table opens from its tree node ----

    [Fact]
    public void EveryTableOpensFromItsTreeNode()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            // One entry for each kind the trees list item by item, added as a session load does.
            app.Form.RemoveDataSources();
            Tables.Add(Tables.multiCRTallyAreaList, new TallyArea("Studio A"));
            Tables.Add(Tables.legacyTallyAreaList, new TallyArea("Studio B"));
            Tables.Add(Tables.monitorWallList, new MonitorWall { Name = "Wall" });
            Tables.Add(Tables.RCPLayoutList, new RCPLayout { Name = "Panel" });
            Tables.Add(Tables.interfaceDevice4211List, new Parallel4211Device { Name = "GPI1" });
            Tables.Add(Tables.RCPButtonGroupList, new RCPButtonGroup { Name = "Group" });
            Tables.switcherRouterDeviceList.Add(new TopologyObject { Name = "RTR1" });
            app.Form.UpdateUIAfterSessionLoad();
            // A tally map gets its layout editor when it is named in the Tally Maps list.
            app.Form.NavigateToTable(TableType.TALLY_MAPS);
            DataGridView maps = app.Form.currentGridView;
            maps.CurrentCell = maps[0, maps.NewRowIndex];
            maps.BeginEdit(true);
            maps.EditingControl.Text = "Map";
            maps.EndEdit();

            TabControl trees = app.Field<TabControl>("areaSelectionTab");
            TabControl tables = app.Field<TabControl>("resourceTableTab");
            HashSet<int> shown = new HashSet<int>();
            foreach (TabPage page in trees.TabPages)
            {
                trees.SelectedTab = page;
                TreeView tree = EditingJobApp.Descendants(page).OfType<TreeView>().First();
                tree.ExpandAll();
                List<TreeNode> nodes = new List<TreeNode>();
                for (Stack<TreeNode> todo = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>()); todo.Count > 0; )
                {
                    TreeNode n = todo.Pop();
                    nodes.Add(n);
                    foreach (TreeNode c in n.Nodes) todo.Push(c);
                }
                foreach (TreeNode node in nodes)
                {
                    tree.ExpandAll();        // group nodes fold on a click
                    tables.SelectedIndex = 10;   // the blank page
                    app.Pump(10);
                    MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.X + 5, node.Bounds.Y + node.Bounds.Height / 2, 0);
                    EditingJobApp.Invoke(tree, "OnMouseDown", click);
                    EditingJobApp.Invoke(tree, "OnMouseClick", click);
                    app.Pump(10);
                    int tab = tables.SelectedIndex;
                    // Pages 16, 20 and 22 are the layout editors; every other page shows its grid.
                    Assert.True(tab == 10 || tab == 16 || tab == 20 || tab == 22 || tables.SelectedTab.Contains(app.Form.currentGridView), node.FullPath);
                    shown.Add(tab);
                }
            }
            Assert.Equal(Enumerable.Range(0, 25), shown.OrderBy(t => t));
            Assert.Empty(app.Errors);
        }
    }
}
