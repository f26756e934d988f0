using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

/// <summary>Expression cells keep the text as typed; the View > Navigate items follow the focus.</summary>
public class ExpressionCellRuleTests
{
    static IList<GlobalExpression> Subroutines()
    {
        return Tables.GetExtendedGlobalTable("").globalExpressionTableEntries.GetUnfilteredList();
    }

    static DynamicTableGridView ShowSubroutineExpression(EditingJobApp app)
    {
        app.AddRows(Tables.GetExtendedGlobalTable("").globalExpressionTableEntries, new GlobalExpression { Name = "S1" });
        app.Form.NavigateToTable(TableType.GLOBAL_EXPRESSIONS, "");
        app.Pump();
        DynamicTableGridView grid = app.Form.currentGridView;
        grid.CurrentCell = grid[app.Field<DataGridViewColumn>("SubroutineExpressionColumn").Index, 0];
        grid.BeginEdit(false);
        return grid;
    }

    [Fact]
    public void TypedExpressionIsStoredAsTypedAndKeptWhenEditedAgain()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutineExpression(app);
            ((RichTextBox)grid.EditingControl).SelectedText = "af(2)";
            grid.EndEdit();
            Assert.Equal("af(2)", Subroutines()[0].Expression);

            grid.BeginEdit(false);
            ((RichTextBox)grid.EditingControl).SelectedText = "|1";
            grid.EndEdit();
            Assert.Equal("af(2)|1", Subroutines()[0].Expression);
        }
    }

    [Fact]
    public void FunctionAssistantResultStandsInACellBeingEdited()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            DynamicTableGridView grid = ShowSubroutineExpression(app);
            app.OnDialog<frmFuncAssist>(fa => { fa.SetExpression("ac(1)"); EditingJobApp.ClickButton(fa, "OK"); });
            EditingJobApp.Invoke(grid, "showFuncAssist_Click", grid, EventArgs.Empty);
            Assert.Equal("ac(1)", Subroutines()[0].Expression);
        }
    }

    [Fact]
    public void NavigateItemsFollowTheTreeAfterItOpensATable()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            TreeView tree = app.Field<TreeView>("expressionTree");
            app.Form.NavigateToTable(TableType.GLOBAL_EXPRESSIONS, "");
            tree.Focus();
            app.Form.NavigateToTable(TableType.UMD_EXPRESSIONS);     // as a click on a tree node
            app.Click("navigateToRightControlToolStripMenuItem");
            Assert.True(app.Form.currentGridView.Focused);
        }
    }
}
