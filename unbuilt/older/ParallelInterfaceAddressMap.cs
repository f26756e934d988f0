/*
 * Gives parallel interface devices consecutive addresses, port by port. DetermineStartAddresses
 * reads each named port device's starting address block into a hash keyed by device name.
 * UpdateParallelInterfaceAddress then walks a table of interface devices in display order. Each
 * device gets the running address of its port, and that port's counter then advances by the
 * device's size. The hash is rebuilt on every update call, so edits to the device list take effect
 * the next time addresses are recomputed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace TallyConsoleApplication
{
    public class ParallelInterfaceAddressMap
    {
        private BindingList<PortDevice> _deviceList;
        /// <summary>
        /// Maps a port name to its next free address. DetermineStartAddresses fills it, and
        /// UpdateParallelInterfaceAddress advances it.
        /// </summary>
        Hashtable _deviceHash = new Hashtable();

        public ParallelInterfaceAddressMap(BindingList<PortDevice> deviceList)
        {
            _deviceList = deviceList;
        }

        /// <summary>
        /// Iterate through the device list and find the min address
        /// for each port.
        /// </summary>
        private void DetermineStartAddresses()
        {
            // Cleared first so ports removed from the list no longer match.
            _deviceHash.Clear();

            if (_deviceList != null)
            {
                // for each device in the list
                foreach (PortDevice device in _deviceList)
                {
                    // Devices without a name get no entry, so interface devices on those ports end
                    // up with address "0".
                    if (!string.IsNullOrEmpty(device.Name))
                    {
                        if (!string.IsNullOrEmpty(device.ParallelAddressBlock))
                        {
                            // A block that is not a valid integer throws and falls back to a start
                            // of 0, the same as an empty block. A repeated device name keeps the
                            // last value written.
                            try
                            {
                                int addr = Convert.ToInt32(device.ParallelAddressBlock);
                                _deviceHash[device.Name] = addr;
                            }
                            catch
                            {
                                _deviceHash[device.Name] = 0;
                            }
                        }
                        else
                        {
                            _deviceHash[device.Name] = 0;
                        }
                    }
                }
            }
        }

        public void UpdateParallelInterfaceAddress(IList deviceTable, SortOrder sortOrder)
        {
            DetermineStartAddresses();

            // for each device in the list
            ParallelInterfaceDevice td = null;
            for (int i = 0; i < deviceTable.Count; i++)
            {
                // Descending walks the table from its end, so addresses are handed out in the
                // reverse of the list order.
                if (sortOrder == SortOrder.Descending)
                {
                    td = (ParallelInterfaceDevice)deviceTable[deviceTable.Count - i - 1];
                }
                else
                {
                    td = (ParallelInterfaceDevice)deviceTable[i];
                }

                if (_deviceHash.Contains(td.PortName))
                {
                    if (!string.IsNullOrEmpty(td.Size))
                    {
                        // increments counter if valid integer - parallel interface doesn't use GPI lines
                        try
                        {   
                            // Example: a port with block "100" and two devices of size 8 and 4
                            // gives addresses 100 and 108 and leaves the counter at 112. The size
                            // is parsed before the address is written, so a bad size lands in the
                            // catch, which still assigns the current address but does not advance
                            // the counter.
                            int size = Convert.ToInt32(td.Size);
                            td.Address = _deviceHash[td.PortName].ToString();
                            // Virtual GPI devices take the current address but leave the counter
                            // where it is, so the next device gets the same address.
                            if (td is VirtualGPIDevice)
                            {
                                _deviceHash[td.PortName] = (int)_deviceHash[td.PortName];
                            }
                            else
                            {
                                _deviceHash[td.PortName] = (int)_deviceHash[td.PortName] + size;
                            }
                        }
                        catch
                        {
                            // does not increment counter if invalid address size string
                            td.Address = ((int)_deviceHash[td.PortName]).ToString();
                        }
                    }
                    else
                    {
                        // does not increment counter if invalid address size string
                        td.Address = ((int)_deviceHash[td.PortName]).ToString();
                    }
                }
                else
                {
                    // Devices whose port has no entry in the hash are given address "0".
                    td.Address = "0";
                }
            }
        }
    }
}
