using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

/// <summary>Keys typed into the expression columns of a table.</summary>
public class ExpressionKeyRuleTests
{
    [Fact]
    public void RawExpressionOfAGpiOutputStaysReadOnlyWhenTypedInto()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.Form.RemoveDataSources();
            Tables.Add(Tables.interfaceDevice4211List, new Parallel4211Device { Name = "PID1" });
            app.Form.UpdateUIAfterSessionLoad();
            app.Form.NavigateToTable(TableType.GPI_OUTPUTS, "PID1");
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[app.Field<DataGridViewColumn>("GPIOutNameColumn").Index, grid.NewRowIndex];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "OUT1";
            grid.EndEdit();
            app.Pump();

            app.Field<Button>("moreColumnsButton").PerformClick();   // More Columns, to Raw Control and Raw Expression
            app.Pump();
            // A click on the Raw Expression cell (bound to a read-only property), then a typed key.
            grid.CurrentCell = grid[app.Field<DataGridViewColumn>("GPIOutRawExpressionColumn").Index, 0];
            grid.BeginEdit(true);
            EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.E);
            Assert.False(grid.IsCurrentCellInEditMode);
        }
    }

    // Tab out of a control expression drops the typed text (only Enter commits it).
    [Fact]
    public void TabOutOfAControlExpressionEndsTheEditAndKeepsTheOldValue()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            // The Enter mark is static, and only this table's end of edit clears it; a test before may have left it set.
            frmTallySystem.deviceExpGridViewKeyPress(false);
            app.AddRows(Tables.umdControlExpList, new UMDControlExpression { Name = "ST1", Expression = "<Old>" });
            app.Form.NavigateToTable(TableType.UMD_EXPRESSIONS);
            app.Pump();
            DynamicTableGridView grid = app.Form.currentGridView;
            grid.CurrentCell = grid[app.Field<DataGridViewColumn>("deviceExpControlColumn").Index, 0];
            grid.BeginEdit(false);
            Control editor = grid.EditingControl;
            ((RichTextBox)editor).SelectedText = "<P1>";
            // Tab as the editor passes it on: to the grid's command keys, then to its dialog keys.
            Assert.False((bool)EditingJobApp.Invoke(grid, "ProcessCmdKey", new Message(), Keys.Tab));
            EditingJobApp.Invoke(editor, "ProcessDialogKey", Keys.Tab);
            app.Pump();
            Assert.False(grid.IsCurrentCellInEditMode);
            Assert.Equal("<Old>", Tables.umdControlExpList[0].Expression);
            // No box is left over the cell to take a click and the keys after it.
            Assert.False(editor.CanFocus);
            Assert.True(grid.Focused);
        }
    }
}
