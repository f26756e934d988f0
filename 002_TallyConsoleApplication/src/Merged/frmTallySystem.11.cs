using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Drawing;
using Renci.SshNet;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {











        public PrimaryKeyTables uniqueIDPKTables = new PrimaryKeyTables();

        public static AvailableResourceDevices availableResourceDevices = new AvailableResourceDevices();


        /// <summary>
        /// Recomputes the address and size of each virtual GPI unit from its port. The address
        /// comes from the port's GPI base address. The size is computed by the port's TSI system
        /// and is skipped when that system is null.
        /// </summary>
        private void SetVirtualGPIOutputSizes()
        {
            foreach (PortDevice vgpiPort in PortDeviceList.gpiPortDeviceList)
            {
                if (vgpiPort != null)
                {
                    if (vgpiPort.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || vgpiPort.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                    {
                        GPIOutputUnit gpiOutput = Tables.GetGPIOutputUnit(vgpiPort.Name);

                        if (gpiOutput != null)
                        {
                            gpiOutput.InterfaceUnit.Address = vgpiPort.GPIBaseAddress;
  
                            if(gpiOutput.InterfaceUnit.Port == null)
                            {
                                Utils.Breakpoint();
                            }else if (gpiOutput.InterfaceUnit.Port.TSISystem != null)
                            {
                                int size = 0;
                                if (gpiOutput.InterfaceUnit.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                                {
                                    // A TCP/IP virtual GPI size is computed once and written to
                                    // every device in the virtual GPI list, not just this unit.
                                    size = gpiOutput.InterfaceUnit.Port.TSISystem.CalculateVGPISize();

                                    foreach (VirtualGPIDevice vGPIDevice in Tables.interfaceDeviceVGPIList)
                                    {
                                        if (vGPIDevice != null)
                                        {
                                            vGPIDevice.Size = size.ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    // Serial virtual GPI ports size themselves as a 4211, computed
                                    // from this port.
                                    size = gpiOutput.InterfaceUnit.Port.TSISystem.CalculateV4211Size(vgpiPort);
                                }

                                gpiOutput.InterfaceUnit.Size = size.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears every port drop-down; index -1 means no item is selected.
        /// </summary>
        private void ResetPortDropDownSelection()
        {
            portPrimaryCOM.SelectedIndex = -1;
            portSecondaryCOM.SelectedIndex = -1;
            portBaud.SelectedIndex = -1;
            portDataBits.SelectedIndex = -1;
            portStopBits.SelectedIndex = -1;
            portParity.SelectedIndex = -1;
            overridePort1Box.Checked = false;
            overridePort2Box.Checked = false;
        }

        private void ResetTextEntries()
        {
            portDeviceAddress.Text = "";
            UserName_textBox.Text = "";
            Password_textBox.Text = "";
            DeviceUrl_textbox.Text = "";
            portPortNum1.Text = "";
            portPortNum2.Text = "";
            portIP1.Text = "0.0.0.0";
            portIP2.Text = "0.0.0.0";
        }
    }
}
