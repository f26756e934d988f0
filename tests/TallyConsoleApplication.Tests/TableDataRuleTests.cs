using System;
using System.IO;
using System.Windows.Forms;
using TallyConsoleApplication;
using Xunit;

/// <summary>Table data that must reach the saved session: values entered in the tables and their panels.</summary>
public class TableDataRuleTests
{
    [Fact]
    public void PortPanelKeepsEachSerialRoutersSettings()
    {
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            // The test host is not the program's folder; the router protocols come from the copy beside the tests.
            string dir = Path.GetDirectoryName(new Uri(typeof(TableDataRuleTests).Assembly.CodeBase).LocalPath);
            ResourceDeviceTemplate library = (ResourceDeviceTemplate)app.Call("GetResourceDeviceLibrary");
            library.LoadXMLDefinition(Path.Combine(dir, "ResourceDevices.dev"));
            DeviceTemplateInfo serial = (DeviceTemplateInfo)library.GetResourceDeviceTable()["GENERIC_ROUTER_COM"];
            PortDevice first = new PortDevice { Name = "RTR1", Type = PortDeviceType.ROUTER, deviceInfo = serial };
            PortDevice second = new PortDevice { Name = "RTR2", Type = PortDeviceType.ROUTER, deviceInfo = serial };
            app.Form.NavigateToTable(TableType.RTR_PORTS);
            app.AddRows(PortDeviceList.rtrPortDeviceList, first, second);
            DynamicTableGridView grid = app.Field<DynamicTableGridView>("portDeviceGridView");

            // The panel of the first row, as entering its cell shows it: COM3, override, 38400 picked.
            app.Call("UpdateDeviceConfigurationPanel", grid.Rows[0]);
            app.Field<ComboBox>("portPrimaryCOM").SelectedItem = "COM3";
            app.Field<CheckBox>("overrideCommBox").Checked = true;
            app.Field<ComboBox>("portBaud").SelectedItem = "38400";
            // Then the second row's panel, and the first again.
            app.Call("UpdateDeviceConfigurationPanel", grid.Rows[1]);
            app.Call("UpdateDeviceConfigurationPanel", grid.Rows[0]);

            Assert.Equal(new object[] { "COM3", true, "38400" }, new object[] { first.PrimaryCOMPort, first.OverrideCommSettings, first.BaudRate });
            Assert.False(second.OverrideCommSettings);
            Assert.True(string.IsNullOrEmpty(second.PrimaryCOMPort));
        }
    }
}
