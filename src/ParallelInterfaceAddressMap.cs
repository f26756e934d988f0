/*
 * Lays out consecutive parallel interface addresses for devices that share a port.
 * DetermineStartAddresses fills a table that maps each named PortDevice to its start address,
 * taken from ParallelAddressBlock. UpdateParallelInterfaceAddress then walks a device table in the
 * requested order, gives each device its port's current address and advances that port's counter
 * by the device's Size. The table is rebuilt at the start of every update, so each call restarts
 * from the ports' start addresses.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

namespace TallyConsoleApplication
{
    public class ParallelInterfaceAddressMap
    {
        private BindingList<PortDevice> _deviceList = null;
        private Hashtable _deviceHash = new Hashtable();

        public ParallelInterfaceAddressMap(BindingList<PortDevice> deviceList)
        {
            _deviceList = deviceList;
        }

        /// <summary>
        /// Empty or unparseable address blocks count as 0. When two ports share a name, the later
        /// one in the list wins, and ports with no name are left out.
        /// </summary>
        private void DetermineStartAddresses()
        {
            _deviceHash.Clear();
            if(_deviceList != null)
            {
                foreach(PortDevice pDevice in _deviceList)
                {
                    if(!String.IsNullOrEmpty(pDevice.Name))
                    {
                        if(!String.IsNullOrEmpty(pDevice.ParallelAddressBlock))
                        {
                            try
                            {
                                int address = Convert.ToInt32( pDevice.ParallelAddressBlock);
                                _deviceHash[pDevice.Name] = address;
                            }
                            catch
                            {
                                _deviceHash[pDevice.Name] = 0;
                            }
                        }
                        else
                        {
                            _deviceHash[pDevice.Name] = 0;
                        }      
                    }
                }
            }         
        }

        /// <summary>
        /// Example: port P1 starts at 100 and holds A (Size 8), B (Size 16), a VirtualGPIDevice C
        /// (Size 4) and then D. A gets 100, B gets 108, and C and D both get 124.
        /// </summary>
        public void UpdateParallelInterfaceAddress(IList deviceTable, SortOrder sortOrder)
        {
            DetermineStartAddresses();
            ParallelInterfaceDevice d;

            for (int i = 0; i < deviceTable.Count; i++)
            {
                // Descending walks the list from its last item, so the last row gets the port's
                // start address.
                if (sortOrder == SortOrder.Descending)
                {
                    d = (ParallelInterfaceDevice) deviceTable[deviceTable.Count - i - 1];
                }
                else
                {
                    d = (ParallelInterfaceDevice) deviceTable[i];
                }

                if (_deviceHash.Contains(d.PortName))
                {
                    // then start address has been defined for this port name.
                    if (!String.IsNullOrEmpty(d.Size))
                    {
                        // then size is a number....
                        try
                        {
                            int s = Convert.ToInt32(d.Size);
                            d.Address = _deviceHash[d.PortName].ToString();

                            // A virtual GPI device takes the current address without moving the
                            // counter, so the next device on the port gets the same address.
                            if (d is VirtualGPIDevice)
                            {
                                _deviceHash[d.PortName] = (int)_deviceHash[d.PortName];
                                continue;
                            }

                            _deviceHash[d.PortName] = (int)_deviceHash[d.PortName] + s;

                        }
                        catch
                        {
                            // Reached when Size is not a number: the device gets the current
                            // address and the counter stays put.
                            d.Address = ((int)_deviceHash[d.PortName]).ToString();
                        }
                    }
                    else
                    {
                        d.Address = ((int) _deviceHash[d.PortName]).ToString();
                    }                     

                }
                else
                {
                    // Ports with no entry get address 0. Since empty names never become keys, this
                    // includes any device whose PortName is empty.
                    d.Address = "0";
                }
            }
        }
    }
}
