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
}
