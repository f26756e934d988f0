using System;
using System.IO;
using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

/// <summary>Port configuration: the Protocol picked for a port in the port grid.</summary>
public class PortConfigTests
{
    [Fact]
    public void DisplayPortKeepsProtocolPickedInGrid()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            app.Form.NavigateToTable(TableType.UMD_PORTS);
            PortDevice port = new PortDevice { Name = "UMDP1", Type = PortDeviceType.UMD };
            app.AddRows(PortDeviceList.umdPortDeviceList, port);
            DynamicTableGridView grid = app.Field<DynamicTableGridView>("portDeviceGridView");
            grid.CurrentCell = grid[app.Field<DataGridViewColumn>("PortProtocolColumn").Index, 0];
            grid.BeginEdit(true);
            // A click on the first item in the open drop-down list.
            ((ComboBox)grid.EditingControl).SelectedIndex = 0;
            app.Pump();

            Assert.Equal("Generic UMD (TCP/IP)", port.Protocol);
        }
    }
}
