using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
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
            RCPDevice rcp = AddRcpLayout(app);
            CPLayoutControl wall = app.Field<CPLayoutControl>("CPLayoutWall");
            Assert.Equal(20, app.Field<TabControl>("resourceTableTab").SelectedIndex);

            Drop(app, wall, Node(app, "GPIInputTree", "ParallelInputs", "RCPDevice", "RCP1"), new Point(200, 100));
            _PanelObject panel = (_PanelObject)wall.LayoutSource.GridObjects.Single();
            Assert.Same(panel, wall.GetRCPPanelObject(rcp));
            Rectangle slot = panel.GetButtonOverlays()[4].Boundary;
            Point at = new Point(slot.X + slot.Width / 2, slot.Y + slot.Height / 2);
            Drop(app, wall, Node(app, "expressionTree", "Expressions", "RCPLEDExpression", "OnAir"), at);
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
            EditingJobApp.Invoke(wall, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, at.X, at.Y, 0));
            app.Pump(200);

            Assert.True(removed != null, string.Join("\n", app.Errors.Concat<object>(app.Unexpected)));
            Assert.False(button.LEDOutputEntry.GetExpressionLevelParameters().GetParameterHashTable().ContainsKey(removed));
            Assert.True(Session.Modified);
            Assert.Empty(app.Errors);
        }
    }

    [Fact]
    public void TallyMapTakesDroppedOutputAndProperties()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.AddRows(Tables.sourceList, new Source("Cam1"));
            app.Form.UpdateTreeListSourceNames();
            // Plant Layout > Tally Maps: a name typed in the new row makes the map and its editor.
            TypeName(app, TableType.TALLY_MAPS, "Map1");
            app.Call("ShowTallyMapLayout", "Map1");
            Assert.Equal(22, app.Field<TabControl>("resourceTableTab").SelectedIndex);

            // Cam1 dropped on the "Drag-drop Outputs" slot of the output axis.
            TallyMap map = Tables.GetTallyMap("Map1");
            TallyMapScrollControl outputs = map.GetTallyMapControl().OutputAxisControl;
            RectangleF slot = ((List<GraphicsPath>)EditingJobApp.Get(outputs.ObjectOverlay, "chippedRectangles"))[0].GetBounds();
            Point at = outputs.PointToScreen(new Point((int)(slot.X + slot.Width / 2), (int)(slot.Y + slot.Height / 2)));
            TreeNode node = Node(app, "sourceSignalTree", "Signals&Sources", "Source", "Cam1");
            EditingJobApp.Invoke(outputs, "OnDragDrop", new DragEventArgs(new DataObject(new List<TreeNode> { node }), 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy));
            app.Pump();
            Assert.Equal("Cam1", ((TallyMapAxisOverlay)outputs.ObjectOverlay).GetItems().Cast<object>().Single().ToString());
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

    static RCPDevice AddRcpLayout(EditingJobApp app)
    {
        TypeName(app, TableType.RCP_DEVICES, "RCP1");
        RCPDevice rcp = Tables.interfaceDeviceRCPList.Single();
        rcp.Size = "20";
        app.Form.UpdateTreeListRCPInterfaceDevice();
        app.AddRows(Tables.LEDControlExpList, new LEDControlExpression { Name = "OnAir" });
        app.Form.UpdateTreeListLEDExpressions();
        TypeName(app, TableType.RCP_LAYOUTS, "Panel1");
        app.Call("ShowRCPLayout", "Panel1");
        return rcp;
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
