using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

/// <summary>
/// The RCP/LCP panel layout editor and the tally map editor, opened from the Plant Layout tree
/// and edited by dropping tree items on them, as the user does.
/// </summary>
public class LayoutEditorTests
{
    [Fact]
    public void RcpLayoutTakesPanelAndButtonAndEditsButtonProperties()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            _PanelObject panel = AddRcpPanelWithButton(app);
            Assert.Equal(20, app.Field<TabControl>("resourceTableTab").SelectedIndex);
            Assert.Same(panel, app.Field<CPLayoutControl>("CPLayoutWall").GetRCPPanelObject(Tables.interfaceDeviceRCPList.Single()));
            _PButton button = panel.GetButtonOverlays()[4].PButton;
            Assert.Equal("OnAir", button.ButtonStyleName);

            // Double-click: the properties dialog removes the button's first parameter.
            string removed = null;
            app.OnDialogUntil<frmRCPButtonProperties>(dlg =>
            {
                Assert.Equal("RCP Button #5 Properties", dlg.Text);
                ListBox parameters = (ListBox)EditingJobApp.Get(dlg, "parameterBox");
                if (parameters.Items.Count == 0) return false;
                parameters.SelectedIndex = 0;
                removed = (string)EditingJobApp.Get(parameters.SelectedItem, "parameterName");
                ((Button)EditingJobApp.Get(dlg, "RemoveParamButton")).PerformClick();
                EditingJobApp.ClickButton(dlg, "OK");
                return true;
            });
            Session.Modified = false;
            Point at = Centre(panel.GetButtonOverlays()[4].Boundary);
            EditingJobApp.Invoke(app.Field<CPLayoutControl>("CPLayoutWall"), "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, at.X, at.Y, 0));
            app.Pump(200);

            Assert.True(removed != null, string.Join("\n", app.Errors.Concat<object>(app.Unexpected)));
            Assert.False(button.LEDOutputEntry.GetExpressionLevelParameters().GetParameterHashTable().ContainsKey(removed));
            Assert.True(Session.Modified);
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void ButtonGroupDroppedBesideThePanelButtonsChangesNothing()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            _PanelObject panel = AddRcpPanelWithButton(app);
            TypeName(app, TableType.RCP_BUTTON_GROUPS, "Group1");
            app.Call("ShowRCPLayout", "Panel1");
            // A point of the panel above its first button, where no button is.
            Rectangle first = panel.GetButtonOverlays()[0].Boundary;
            Point at = new Point(first.X + first.Width / 2, first.Y - 2);
            Assert.True(panel.Contains(at));
            Assert.Null(panel.GetButtonOverlay(at));
            Drop(app, app.Field<CPLayoutControl>("CPLayoutWall"), Node(app, "layoutTree", "Layout", "RCPButtonGroups", "Group1"), at);
            Assert.Null(panel.GetButtonOverlays()[4].PButton.Group);
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void TallyMapTakesDroppedOutputAndProperties()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            TallyMap map = AddTallyMapWithOutput(app);
            Assert.Equal(22, app.Field<TabControl>("resourceTableTab").SelectedIndex);
            Assert.Equal(new[] { "Cam1" }, Outputs(map));
            Assert.Empty(app.Errors);

            // The strip's Properties button: a new input axis font size is kept by the map.
            app.OnDialog<frmTallyMapProperties>(dlg =>
            {
                ((NumericUpDown)EditingJobApp.Get(dlg, "inputAxisSizeBox")).Value = 12;
                EditingJobApp.ClickButton(dlg, "OK");
            });
            ((ToolStripItem)EditingJobApp.Get(app.Form.GetTallyMapLayoutEditorControlStrip(), "_tallyMapProperties")).PerformClick();
            app.Pump(200);
            Assert.Equal(12, map.InputAxisFontSize);
        }
    }

    [Fact]
    public void RcpLayoutAndTallyMapComeBackFromTheSessionFile()
    {
        string file = Path.Combine(Path.GetTempPath(), "layout-" + Guid.NewGuid().ToString("N") + ".tc2");
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                _PanelObject panel = AddRcpPanelWithButton(app);
                AddTallyMapWithOutput(app);
                Exception ex = null;
                Assert.True(new Session(app.Form).SaveSession(file, ref ex, app.Form), Convert.ToString(ex));
                app.Click("newToolStripMenuItem");
                // The session is new once the title names it and the layouts are gone.
                try { app.WaitFor(() => Tables.GetRCPLayout("Panel1") == null && app.Form.Text.Contains("<New Unsaved Session>"), 20000); }
                catch (TimeoutException) { Assert.True(false, "File > New left the session; shown: " + string.Join(" | ", app.Messages.Concat(app.Unexpected).Concat(app.Errors.Select(e => e.ToString())))); }

                // What File > Open runs once the file is picked.
                app.Call("InitializeSessionLoad", file);
                app.WaitFor(() => Tables.GetTallyMap("Map1") != null, 20000);
                app.Pump(200);
                _PanelObject loaded = (_PanelObject)Tables.GetRCPLayout("Panel1").Layout.GridObjects.Single();
                Assert.Equal(new Point(panel.Left, panel.Top), new Point(loaded.Left, loaded.Top));
                Assert.Equal("OnAir", loaded.GetButtonOverlays()[4].PButton.ButtonStyleName);
                Assert.Equal(new[] { "Cam1" }, Outputs(Tables.GetTallyMap("Map1")));
            }
            finally { File.Delete(file); }
        }
    }

    /// <summary>
    /// An RCP panel RCP1 dropped from the GPIs tree on the layout Panel1, and the LED style OnAir
    /// dropped from the Tally Logic tree on its fifth button.
    /// </summary>
    static _PanelObject AddRcpPanelWithButton(EditingJobApp app)
    {
        TypeName(app, TableType.RCP_DEVICES, "RCP1");
        Tables.interfaceDeviceRCPList.Single().Size = "20";
        app.Form.UpdateTreeListRCPInterfaceDevice();
        app.AddRows(Tables.LEDControlExpList, new LEDControlExpression { Name = "OnAir" });
        app.Form.UpdateTreeListLEDExpressions();
        TypeName(app, TableType.RCP_LAYOUTS, "Panel1");
        app.Call("ShowRCPLayout", "Panel1");
        CPLayoutControl wall = app.Field<CPLayoutControl>("CPLayoutWall");
        Drop(app, wall, Node(app, "GPIInputTree", "ParallelInputs", "RCPDevice", "RCP1"), new Point(200, 100));
        _PanelObject panel = (_PanelObject)wall.LayoutSource.GridObjects.Single();
        Drop(app, wall, Node(app, "expressionTree", "Expressions", "RCPLEDExpression", "OnAir"), Centre(panel.GetButtonOverlays()[4].Boundary));
        return panel;
    }

    /// <summary>A tally map Map1 with the source Cam1 dropped on the "Drag-drop Outputs" slot of its output axis.</summary>
    static TallyMap AddTallyMapWithOutput(EditingJobApp app)
    {
        app.AddRows(Tables.sourceList, new Source("Cam1"));
        app.Form.UpdateTreeListSourceNames();
        // Plant Layout > Tally Maps: a name typed in the new row makes the map and its editor.
        TypeName(app, TableType.TALLY_MAPS, "Map1");
        app.Call("ShowTallyMapLayout", "Map1");
        TallyMap map = Tables.GetTallyMap("Map1");
        TallyMapScrollControl outputs = map.GetTallyMapControl().OutputAxisControl;
        RectangleF slot = ((List<GraphicsPath>)EditingJobApp.Get(outputs.ObjectOverlay, "chippedRectangles"))[0].GetBounds();
        Point at = outputs.PointToScreen(Centre(Rectangle.Round(slot)));
        TreeNode node = Node(app, "sourceSignalTree", "Signals&Sources", "Source", "Cam1");
        EditingJobApp.Invoke(outputs, "OnDragDrop", new DragEventArgs(new DataObject(new List<TreeNode> { node }), 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy));
        app.Pump();
        return map;
    }

    static string[] Outputs(TallyMap map)
    {
        return ((TallyMapAxisOverlay)map.GetTallyMapControl().OutputAxisControl.ObjectOverlay).GetItems().Cast<object>().Select(o => o.ToString()).ToArray();
    }

    static Point Centre(Rectangle r) { return new Point(r.X + r.Width / 2, r.Y + r.Height / 2); }

    /// <summary>Types a name into the new row of the table the navigation tree opens.</summary>
    internal static void TypeName(EditingJobApp app, TableType table, string name)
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

    /// <summary>Drops a tree node on the panel layout at a point of it, as a mouse drag from the tree ends.</summary>
    static void Drop(EditingJobApp app, CPLayoutControl wall, TreeNode node, Point at)
    {
        List<TreeNode> dragged = new List<TreeNode> { node };
        Point screen = wall.PointToScreen(at);
        EditingJobApp.Invoke(wall, "OnDragDrop", new DragEventArgs(new DataObject(dragged), 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy));
        app.Pump();
    }

    static TreeNode Node(EditingJobApp app, string tree, string group, string type, string name)
    {
        return app.Field<TreeView>(tree).Nodes.Find(NodeName.Generate(group, type, name), true).Single();
    }
}
