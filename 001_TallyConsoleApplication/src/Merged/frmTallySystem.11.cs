using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Xml.XPath;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
























        private void UpdateTSIScreenDevice(TSISystem tsi, Object[] args)
        {
            // args must hold a PortDevice, then two boxed ints for the target and source ports.
            // These casts run before any null check, so the wrong types throw.
            PortDevice port = (PortDevice)args[0];

            StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)port.deviceInfo;
            int MANTargetPort = (int)args[1];
            int MANSourcePort = (int)args[2];

            if (statusDeviceInfo != null && statusDeviceInfo.Port != null)
            {
                // Only devices reached over TCP/IP are scheduled here. Others are left alone.
                if (statusDeviceInfo.Port.UseTCPIP)
                {
                    UMDDevice umdDevice = new UMDDevice();
                    umdDevice.Name = port.Name;
                    umdDevice.Port = port;
                    umdDevice.SerialID = String.Format("B{0:D3}", 0);

                    if (statusDeviceInfo.IsScreenDevice == true)
                    {
                        // On this tab, one child device is made for each address in
                        // MVPIPAddressList. Children are named Port.Name/1, /2 and so on.
                        // SerialIDs come from j, so j = 0 gives "B000" and j = 12 gives "B012".
                        if (statusDeviceInfo.LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB)
                        {
                            for (int j = 0; j < port.MVPIPAddressList.Count; j++)
                            {
                                // Each address gets three sections. Section 1 starts at 0 with
                                // width 160. Sections 2 and 3 start at 160 with width 0.
                                for (int k = 0; k < 3; k++)
                                {
                                    UMDDevice childDevice = umdDevice.Clone();
                                    childDevice.Name = port.Name + "/" + (j + 1).ToString();
                                    childDevice.SerialID = String.Format("B{0:D3}", j);
                                    childDevice.Section = k + 1;

                                    if (k == 0)
                                    {
                                        childDevice.SectionStart = 0;
                                        childDevice.SectionWidth = 160;
                                    }
                                    else
                                    {
                                        childDevice.SectionStart = 160;
                                        childDevice.SectionWidth = 0;
                                    }
                                    // The address is read from childDevice.Port, which was set on
                                    // umdDevice before cloning. Clone must therefore carry Port
                                    // across.
                                    tsi.scheduler.ScheduleUpdateDisplayUnitIP(childDevice, false, new IPAddress(childDevice.Port.MVPIPAddressList[j]), true, MANTargetPort, MANSourcePort);
                                }
                            }
                        }
                        else
                        {
                            // Without the legacy tab, the three sections go to IPAddress1 and keep
                            // the SerialID "B000" set above.
                            for (int j = 0; j < 3; j++)
                            {
                                UMDDevice childDevice = umdDevice.Clone();
                                childDevice.Section = j + 1;

                                if (j == 0)
                                {
                                    childDevice.SectionStart = 0;
                                    childDevice.SectionWidth = 160;
                                }
                                else
                                {
                                    childDevice.SectionStart = 160;
                                    childDevice.SectionWidth = 0;
                                }
                                tsi.scheduler.ScheduleUpdateDisplayUnitIP(childDevice, false, new IPAddress(childDevice.Port.IPAddress1), true, MANTargetPort, MANSourcePort);
                            }
                        }
                    }
                }
            }
        }
    }
}
