using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication;
using TallyConsoleApplication.CommandProcessor;
using Xunit;

/// <summary>
/// Editing jobs of the main window: start-up, TSC import, validation, copy/paste, rows and
/// columns, replication, command window, search, column pages, function keys, function assistant,
/// custom interface, layout editors, licence activation and About.
/// </summary>
public class EditingJobTests
{
    [Fact]
    public void ProgramStartsWithMenusTreesAndTables()
    {
        using (EditingJobApp app = EditingJobApp.Start())
        {
            MenuStrip menu = app.Field<MenuStrip>("mainMenu");
            Assert.Same(menu, app.Form.MainMenuStrip);
            Assert.Contains(menu.Items.Cast<ToolStripItem>(), i => i.Text.Replace("&", "") == "File");
            Assert.Contains(menu.Items.Cast<ToolStripItem>(), i => i.Text.Replace("&", "") == "Help");
            foreach (string tree in new[] { "hardwareTree", "displaysTree", "GPIInputTree", "sourceSignalTree", "layoutTree", "expressionTree" })
                Assert.True(app.Field<TreeView>(tree).Nodes.Count > 0, tree + " has no nodes");
            Assert.Equal(6, app.Field<TabControl>("areaSelectionTab").TabPages.Count);
            // Load ran to its end: the session was set up (every session has the default
            // Subroutines table) and the layout editors were tied to their canvases.
            Assert.NotNull(Tables.GetExtendedGlobalTable(""));
            Assert.NotNull(EditingJobApp.Get(app.Field<object>("monitorWallToolStripControl"), "mwControl"));
            Assert.True(app.Field<TabControl>("resourceTableTab").TabPages.Count >= 25);
            Assert.Empty(app.Errors);
            Assert.Empty(app.Unexpected);
        }
    }

    // ---- Command window names (CmdProc, as frmCmdLine runs it) ----

    [Theory]
    [InlineData("CAM1-12", "CAM1,CAM2,CAM3,CAM4,CAM5,CAM6,CAM7,CAM8,CAM9,CAM10,CAM11,CAM12")]
    [InlineData("A-D[2]", "A[2],B[2],C[2],D[2]")]
    [InlineData("\"VT \"1-3", "VT 1,VT 2,VT 3")]
    [InlineData("001-03", "001,002,003")]
    public void CommandWindowExpandsNameSpecs(string spec, string expected)
    {
        string[] names = null;
        string error = null;
        Assert.True(new CmdProc().ParseCommand(spec, ref names, ref error), error);
        Assert.Equal(expected.Split(','), names);
    }

    [Theory]
    [InlineData("CAM1-")]
    [InlineData("A-3")]
    [InlineData("CAM[2]")]
    [InlineData("A-D[2")]
    [InlineData("A-D[]")]
    [InlineData("\"CAM")]
    [InlineData("D-A")]
    public void CommandWindowRejectsMalformedRanges(string spec)
    {
        string[] names = null;
        string error = null;
        Assert.False(new CmdProc().ParseCommand(spec, ref names, ref error));
        Assert.False(string.IsNullOrEmpty(error));
    }

    // An RCP device named, then renamed in its table: the hardware tree shows the new name.
    [Fact]
    public void RenamingAnRcpDeviceRenamesItsTreeNode()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            LayoutEditorTests.TypeName(app, TableType.RCP_DEVICES, "RCP1");
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[grid.PrimaryColumnIndex, 0];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "RCP2";
            grid.NotifyCurrentCellDirty(true);
            grid.EndEdit();
            app.Pump();
            TreeNode devices = app.Field<TreeView>("GPIInputTree").Nodes["parallelDevices"].Nodes["deviceRCP"];
            Assert.Equal(new[] { "RCP2" }, devices.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Empty(app.Errors);
        }
    }

    // Third-party GPI devices named in their table show under their device type's node and as GPI
    // inputs; a removed one leaves the GPI inputs.
    [Theory]
    [InlineData(TableType.EMBER_PLUS_DEVICES, "deviceEmberPlus")]
    [InlineData(TableType.GRASS_VALLEY_LDK_DEVICES, "deviceLDK")]
    [InlineData(TableType.MODBUS_RTU_DEVICES, "deviceModbusRtu")]
    [InlineData(TableType.MODBUS_ASCII_DEVICES, "deviceModbusAscii")]
    [InlineData(TableType.SMPTE_2110_DEVICES, "device2110")]
    [InlineData(TableType.FUTURE_DEVICES, "deviceFuture")]
    public void ThirdPartyGpiDevicesFollowTheirTable(TableType table, string typeNode)
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            LayoutEditorTests.TypeName(app, table, "DEV1");
            LayoutEditorTests.TypeName(app, table, "DEV2");
            TreeView tree = app.Field<TreeView>("GPIInputTree");
            Assert.Equal(new[] { "DEV1", "DEV2" }, tree.Nodes["parallelDevices"].Nodes[typeNode].Nodes.Cast<TreeNode>().Select(n => n.Text));
            TreeNode inputs = tree.Nodes["GPIInNode"];
            Assert.Equal(new[] { "DEV1", "DEV2" }, inputs.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.True(app.Field<bool>("paintTree"));
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[grid.PrimaryColumnIndex, 0];
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            app.Click("removeRowToolStripMenuItem");
            Assert.Equal(new[] { "DEV2" }, inputs.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Empty(app.Errors);
        }
    }

    // An Ember+ device read from a session, then its row removed: its GPI output unit goes too.
    [Fact]
    public void RemovingALoadedEmberPlusDeviceRemovesItsGpiOutputs()
    {
        string file = Path.Combine(Path.GetTempPath(), "ember-" + Guid.NewGuid().ToString("N") + ".tc2");
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                LayoutEditorTests.TypeName(app, TableType.EMBER_PLUS_DEVICES, "EP1");
                Exception ex = null;
                Assert.True(new Session(app.Form).SaveSession(file, ref ex, app.Form), Convert.ToString(ex));
                app.Click("newToolStripMenuItem");
                app.Call("InitializeSessionLoad", file);
                app.WaitFor(() => Tables.GetGPIOutputUnit("EP1") != null, 20000);
                app.Pump(200);
                app.Form.NavigateToTable(TableType.EMBER_PLUS_DEVICES);
                DynamicTableGridView grid = app.Form.currentGridView;
                grid.CurrentCell = grid[grid.PrimaryColumnIndex, 0];
                app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
                app.Click("removeRowToolStripMenuItem");
                Assert.Null(Tables.GetGPIOutputUnit("EP1"));
                Assert.Empty(app.Field<TreeView>("GPIInputTree").Nodes["GPIOutNode"].Nodes);
                Assert.Empty(app.Errors);
            }
            finally { File.Delete(file); }
        }
    }

    // ---- helpers shared by the table jobs ----

    static int Col(EditingJobApp app, string column)
    {
        return app.Field<DataGridViewColumn>(column).Index;
    }

    /// <summary>Sources with these names, shown in the Sources table as the I/O tree opens it.</summary>
    static DynamicTableGridView ShowSources(EditingJobApp app, params string[] names)
    {
        app.AddRows(Tables.sourceList, names.Select(n => (object)new Source(n)).ToArray());
        app.Form.NavigateToTable(TableType.SOURCES);
        app.Pump();
        return app.Form.currentGridView;
    }

    static IList<GlobalExpression> Subroutines()
    {
        return Tables.GetExtendedGlobalTable("").globalExpressionTableEntries.GetUnfilteredList();
    }

    /// <summary>Subroutines (global expressions) with these names, shown as the Tally Logic tree opens them.</summary>
    static DynamicTableGridView ShowSubroutines(EditingJobApp app, params string[] names)
    {
        app.AddRows(Tables.GetExtendedGlobalTable("").globalExpressionTableEntries,
            names.Select(n => (object)new GlobalExpression { Name = n }).ToArray());
        app.Form.NavigateToTable(TableType.GLOBAL_EXPRESSIONS, "");
        app.Pump();
        return app.Form.currentGridView;
    }

    // ---- Import a legacy TSC configuration ----


    // ---- Validate configuration ----

    [Fact]
    public void ValidateConfigurationReportsTsiWithoutAddress()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            TSISystem tsi = new TSISystem();
            tsi.Name = "TSI1";
            tsi.InterfaceNumber = "1";
            tsi.IPAddress = "";
            app.AddRows(TSISystemList.tsiSystemList, tsi);

            List<string> errors = app.ValidationErrors();

            Assert.Contains("No IP address has been specified", errors);
        }
    }

    // ---- Copy / paste cells (Subroutines table: Name, Control Expression, Comment) ----

    [Fact]
    public void CopyAndPasteCellBlockThroughEditMenu()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, "CamLive", "VtLive", "Spare");
            int name = Col(app, "SubroutineNameColumn"), comment = Col(app, "SubroutineCommentColumn");

            grid.selectedCellGroupStart = grid[name, 0];
            grid.selectedCellGroupEnd = grid[name, 1];
            app.Click("copyToolStripMenuItem");
            Assert.Equal("CamLive\r\nVtLive", Clipboard.GetText());

            grid.selectedCellGroupStart = grid.selectedCellGroupEnd = grid[comment, 1];
            app.Click("pasteToolStripMenuItem");

            // Rows past the block are the grid's new row, which the paste may have committed.
            Assert.Equal(new[] { null, "CamLive", "VtLive" }, Subroutines().Take(3).Select(g => g.Comment));
        }
    }

    [Fact]
    public void PasteIntoSelectedBlockIsCutToTheBlock()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, "S1", "S2", "S3");
            int comment = Col(app, "SubroutineCommentColumn");
            Clipboard.SetText("A1\tA2\r\nB1\tB2\r\nC1\tC2\r\n");

            // A 2x1 selection takes only the first field of the first two clipboard rows.
            grid.selectedCellGroupStart = grid[comment, 0];
            grid.selectedCellGroupEnd = grid[comment, 1];
            app.Click("pasteToolStripMenuItem");

            Assert.Equal(new[] { "A1", "B1", null }, Subroutines().Select(g => g.Comment));
            Assert.Equal(new[] { "S1", "S2", "S3" }, Subroutines().Select(g => g.Name));
        }
    }

    // Edit > Paste with nothing copied pastes nothing and the program stays up.
    [Fact]
    public void PasteWithEmptyClipboardPastesNothing()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSources(app, "SRC1");
            grid.CurrentCell = grid[Col(app, "SourceNameColumn"), 0];
            Clipboard.Clear();
            app.Click("pasteToolStripMenuItem");
            Assert.Equal(new[] { "SRC1" }, Tables.sourceList.Select(s => s.Name));
            Assert.False(app.Form.IsDisposed);
            Assert.Empty(app.Errors);
        }
    }


    // ---- Insert / remove rows and columns ----

    [Fact]
    public void InsertAndRemoveRowThroughMenus()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, "S1", "S2");
            int name = Col(app, "SubroutineNameColumn");

            grid.CurrentCell = grid[name, 1];
            app.Click("rowsToolStripMenuItem");
            Assert.Equal(new[] { "S1", null, "S2" }, Subroutines().Select(g => g.Name));

            grid.CurrentCell = grid[name, 1];
            app.OnDialog<frmDeleteRow>(d => EditingJobApp.ClickButton(d, "Yes"));
            app.Click("removeRowToolStripMenuItem");
            Assert.Equal(new[] { "S1", "S2" }, Subroutines().Select(g => g.Name));
        }
    }

    [Fact]
    public void NamingATallyAreaKeepsTheOtherAreasNodes()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            // A multi control room area named in its list keeps its Layout tree node when the next
            // area is named (each update took the areas for missing and made their nodes again).
            TreeNodeCollection areas = app.Field<TreeView>("layoutTree").Nodes["TallyNode"].Nodes["multiCRNode"].Nodes;
            string studioA = NodeName.Generate("Layout", "TallyArea", "Studio A");
            LayoutEditorTests.TypeName(app, TableType.MULTI_CR_TALLY_AREA_LIST, "Studio A");
            TreeNode node = areas[studioA];
            Assert.NotNull(node);
            LayoutEditorTests.TypeName(app, TableType.MULTI_CR_TALLY_AREA_LIST, "Studio B");
            Assert.Same(node, areas[studioA]);
            Assert.Equal(new[] { "Studio A", "Studio B" }, areas.Cast<TreeNode>().Select(n => n.Text));
            Assert.Empty(app.Errors);
        }
    }



    // ---- Replicate rows ----

    [Fact]
    public void ReplicateRowOnceAndNTimesIncrementsNames()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, "CAM09", "A", "B", "C", "D");
            int name = Col(app, "SubroutineNameColumn");

            grid.CurrentCell = grid[name, 1];
            app.Click("replicatedRowToolStripMenuItem");
            Assert.Equal(new[] { "CAM09", "CAM10", "B" }, Subroutines().Take(3).Select(g => g.Name));

            grid.CurrentCell = grid[name, 2];
            app.OnDialog<InputBox>(box =>
            {
                ((TextBox)EditingJobApp.Get(box, "inputContents")).Text = "3";
                EditingJobApp.ClickButton(box, "OK");
            });
            app.Click("nReplicatedRowsToolStripMenuItem");
            Assert.Equal(new[] { "CAM09", "CAM10", "CAM11", "CAM12", "CAM13" }, Subroutines().Take(5).Select(g => g.Name));
            // The grid has the keys after the dialog, also once a window manager activates the main window
            // (Mono's X11 driver then sends it WM_ACTIVATE, which gave the focus to a split container).
            app.Activate();
            Assert.True(grid.Focused);
        }
    }

    // ---- Command window fills the column ----

    [Fact]
    public void CommandWindowPastesExpandedNamesDownTheColumn()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, "X", "Y", "Z");
            grid.CurrentCell = grid[Col(app, "SubroutineCommentColumn"), 0];
            app.OnDialog<frmCmdLine>(dlg =>
            {
                ((TextBox)EditingJobApp.Get(dlg, "commandTextBox")).Text = "CAM1-3";
                EditingJobApp.ClickButton(dlg, "OK");
            });
            app.Click("usingCommandWindowToolStripMenuItem");
            Assert.Equal(new[] { "CAM1", "CAM2", "CAM3" }, Subroutines().Take(3).Select(g => g.Comment));
            // The grid has the keys after the dialog, also once a window manager activates the main window.
            app.Activate();
            Assert.True(grid.Focused);
        }
    }

    // ---- Search in the current table ----

    [Fact]
    public void SearchBoxFindsMatchAndFindNextMovesOn()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, "CAM1", "VT1", "CAM2", "VT2");
            app.Field<Control>("searchBox").Text = "vt";
            Assert.Equal(1, grid.CurrentCell.RowIndex);
            app.Form.SearchGridViewForText();       // F3: find next
            Assert.Equal(3, grid.CurrentCell.RowIndex);
        }
    }

    // ---- Column pages ----

    [Fact]
    public void MoreColumnsCyclesThroughColumnPages()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            ShowSources(app, "CAM1");
            Button more = app.Field<Button>("moreColumnsButton");
            DataGridViewColumn shortName = app.Field<DataGridViewColumn>("SourceShortNameColumn");
            DataGridViewColumn priority = app.Field<DataGridViewColumn>("SourcePriorityColumn");
            Assert.True(shortName.Visible);
            Assert.False(priority.Visible);

            more.PerformClick();
            Assert.Contains("(2/3)", more.Text);
            Assert.False(shortName.Visible);
            Assert.True(priority.Visible);

            more.PerformClick();
            more.PerformClick();
            Assert.Contains("(1/3)", more.Text);
            Assert.True(shortName.Visible);
        }
    }

    // ---- Function-key bookmarks ----

    [Fact]
    public void FunctionKeyJumpsBackToAssignedTable()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView sources = ShowSources(app, "CAM1");
            Control f5 = app.Field<Control>("F5Button");
            app.Call("AssignFuncKeyToEditor", Keys.F5, f5);     // F5 button > Assign

            app.Form.NavigateToTable(TableType.TSI_SYSTEMS);
            Assert.NotSame(sources, app.Form.currentGridView);

            ((Button)f5).PerformClick();
            Assert.Same(sources, app.Form.currentGridView);
        }
    }

    // ---- Function assistant ----

    [Fact]
    public void FunctionAssistantWritesExpressionBack()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutines(app, "CamLive");
            GlobalExpression g = Subroutines()[0];
            grid.CurrentCell = grid[Col(app, "SubroutineExpressionColumn"), 0];

            app.OnDialog<frmFuncAssist>(fa =>
            {
                fa.SetExpression("CAM1 & CAM2");
                EditingJobApp.ClickButton(fa, "OK");
            });
            EditingJobApp.Invoke(grid, "showFuncAssist_Click", grid, EventArgs.Empty);

            Assert.Equal("CAM1 & CAM2", g.Expression);
            // The grid has the keys after the dialog, also once a window manager activates the main window.
            app.Activate();
            Assert.True(grid.Focused);
        }
    }

    // ---- Customize interface ----

    [Theory]
    [InlineData("FileMenu", "ImportMenu", "importToolStripMenuItem")]
    [InlineData("ViewMenu", "NavLeftMenu", "navigateToLeftControlToolStripMenuItem")]
    public void CustomInterfaceHidesMenuItemAndTreeTab(string group, string node, string menuItem)
    {
        string ini = Path.Combine(Path.GetTempPath(), "t4-ui-" + Guid.NewGuid().ToString("N") + ".ini");
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                app.OnDialog<frmCustomInterface>(dlg =>
                {
                    TreeView menus = (TreeView)EditingJobApp.Get(dlg, "menuInterfaceTree");
                    menus.Nodes["Menu"].Nodes[group].Nodes[node].Checked = false;
                    menus.Nodes["TabbedPages"].Nodes["LayoutTab"].Checked = false;
                    using (StreamWriter w = new StreamWriter(ini))
                        EditingJobApp.Invoke(dlg, "SaveCustomInterface", w);     // Save...
                    dlg.DialogResult = DialogResult.OK;
                });
                app.Click("customizeInterfaceToolStripMenuItem");
                Assert.Contains(menuItem + "=False", File.ReadAllLines(ini));

                EditingJobApp.SetConfig("CustomInterfaceFile", ini);                                // Use
                app.Click("newToolStripMenuItem");                               // applied on the next session

                ToolStripItem item = app.Field<ToolStripItem>(menuItem);
                Assert.Null(item.Owner);
                TabControl tabs = app.Field<TabControl>("areaSelectionTab");
                Assert.DoesNotContain(app.Field<TabPage>("layoutTabPage"), tabs.TabPages.Cast<TabPage>());
                }
            finally
            {
                EditingJobApp.SetConfig("CustomInterfaceFile", "");
                File.Delete(ini);
            }
        }
    }

    // ---- Layout editors ----

    [Fact]
    public void MonitorWallAddsDisplayFromContextMenu()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            MonitorWall wall = new MonitorWall();
            wall.Name = "Studio Wall";
            app.AddRows(Tables.monitorWallList, wall);
            app.Call("ShowMonitorWall", "Studio Wall");
            Assert.Equal(16, app.Field<TabControl>("resourceTableTab").SelectedIndex);

            app.Click("DisplayDual4x3MenuItem");

            Assert.Single(wall.Layout.GridObjects);
            Assert.IsAssignableFrom<DisplayObject>(wall.Layout.GridObjects[0]);
            Assert.True(Session.Modified);

            // Tally Position > Above Display / Below Display move the text to that side of the picture.
            DisplayObject display = (DisplayObject)wall.Layout.GridObjects[0];
            wall.Layout.SelectObject(display);
            ObjectOverlay text = (ObjectOverlay)EditingJobApp.Get(display, "_textOverlay");
            ObjectOverlay picture = (ObjectOverlay)EditingJobApp.Get(display, "_displayOverlay");
            app.Call("aboveDisplayMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { Anchor.TOP, Anchor.BOTTOM }, new[] { text.Anchor, picture.Anchor });
            app.Call("belowDisplayMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { Anchor.BOTTOM, Anchor.TOP }, new[] { text.Anchor, picture.Anchor });
        }
    }

    static TreeNode FindNode(TreeView tree, string text)
    {
        Stack<TreeNode> todo = new Stack<TreeNode>(tree.Nodes.Cast<TreeNode>());
        while (todo.Count > 0)
        {
            TreeNode n = todo.Pop();
            if (n.Text == text) return n;
            foreach (TreeNode c in n.Nodes) todo.Push(c);
        }
        return null;
    }


    // ---- Assign dropped tree items as parameters ----

    [Fact]
    public void DroppedSubroutinesBecomeParametersOfOneUmd()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            ShowSubroutines(app, "CamLive", "VtLive");
            app.Form.UpdateTreeListExtendedGlobalExpressions();
            // A UMD whose control style takes two parameters.
            app.AddRows(Tables.umdControlExpList, new UMDControlExpression { Name = "EitherCam", Expression = "<Cam1> | <Cam2>" });
            UMDDevice umd = new UMDDevice { Name = "UMD1" };
            app.AddRows(Tables.umdDeviceList, umd);
            umd.GetMonitorControl().ControlStyleName = "EitherCam";
            app.Form.NavigateToTable(TableType.DISPLAYS);
            TreeView logic = app.Field<TreeView>("expressionTree");
            List<TreeNode> dragged = new List<TreeNode> { FindNode(logic, "CamLive"), FindNode(logic, "VtLive") };

            // What the UMD grid's drop handler records before it shows the drop-target menu.
            Type record = typeof(frmTallySystem).GetNestedType("DragDropNodes", System.Reflection.BindingFlags.NonPublic);
            EditingJobApp.Set(app.Form, "dragDropNodes", Activator.CreateInstance(record, Tables.umdDeviceList, dragged, 0));
            app.Click("assignAsParametersToThisRowToolStripMenuItem");

            Assert.Equal(new object[] { Subroutines()[0], Subroutines()[1] },
                umd.GetMonitorControl().GetExpressionLevelParameters().GetParameterList().Select(p => p.Reference));
        }
    }

    // ---- Help menu ----

    [Fact]
    public void LicenceActivationIsRefused()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            string status = null;
            // Each tick of the dialog handler: type a key and press Activate until the refusal shows
            // (a press before the dialog can take it is retried), then close once its message box is gone.
            app.OnDialogUntil<frmLicenseActivation>(dlg =>
            {
                string text = ((Label)EditingJobApp.Get(dlg, "statusLabel")).Text;
                if (string.IsNullOrEmpty(text))
                {
                    TextBox key = (TextBox)EditingJobApp.Get(dlg, "activationKeyTextBox");
                    if (key.Text.Length == 0) key.Text = "AAAA-BBBB-CCCC";
                    EditingJobApp.ClickButton(dlg, "Activate");
                    return false;
                }
                if (Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm"))
                    return false;
                status = text;
                EditingJobApp.ClickButton(dlg, "Close");
                return true;
            });
            app.AddRows(TSISystemList.tsiSystemList, new TSISystem { Name = "TSI1", InterfaceNumber = "1", IPAddress = "127.0.0.1" });
            app.Click("licenseActivationMenuItem");

            Assert.True(status != null, "not refused: " + string.Join("; ", app.Unexpected.Concat(app.Errors.Select(e => e.ToString()))));
            Assert.Contains("failed", status);
        }
    }

    [Fact]
    public void AboutShowsProductName()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            string product = null;
            app.OnDialog<frmAbout>(dlg =>
            {
                product = ((Label)EditingJobApp.Get(dlg, "productLabel")).Text;
                EditingJobApp.ClickButton(dlg, "OK");
            });
            app.Click("aboutMenuItem");
            Assert.Equal("Tally System Console 3.8", product);
        }
    }
}
