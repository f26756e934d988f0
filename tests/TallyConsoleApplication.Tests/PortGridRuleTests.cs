using System;
using System.IO;
using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

/// <summary>Port grid: the Protocol list of a table shown after another port table.</summary>
public class PortGridRuleTests
{
    [Fact]
    public void PortTableShownAfterSwitchersOffersItsOwnProtocols()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            PortDevice umd = new PortDevice { Name = "UMD1", Type = PortDeviceType.UMD };
            PortDevice router = new PortDevice { Name = "RTR1", Type = PortDeviceType.ROUTER };
            app.AddRows(PortDeviceList.umdPortDeviceList, umd);
            app.AddRows(PortDeviceList.rtrPortDeviceList, router);
            DynamicTableGridView grid = app.Field<DynamicTableGridView>("portDeviceGridView");
            // Switchers shown, then Displays (or Routers), and the Protocol cell of its port clicked.
            foreach (TableType t in new[] { TableType.UMD_PORTS, TableType.RTR_PORTS })
            {
                app.Form.NavigateToTable(TableType.SWR_PORTS);
                app.Form.NavigateToTable(t);
                grid.CurrentCell = grid[app.Field<DataGridViewColumn>("PortProtocolColumn").Index, 0];
                grid.BeginEdit(true);
                app.Pump();
                grid.CancelEdit();
            }
            Assert.Equal(new[] { "Generic UMD (TCP/IP)", PortDeviceType.ROUTER.ToString() }, new[] { umd.Protocol, router.Device?.Type.ToString() });
            Assert.Empty(app.Errors);
        }
    }
}
