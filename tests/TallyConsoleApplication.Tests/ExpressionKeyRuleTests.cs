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
}
