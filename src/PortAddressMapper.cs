/*
 * Keeps, for each TSI name, an inner table of addresses and port indexes. Add and old_Add write
 * into the inner table for a TSI, creating it on first use, and store it back into the outer
 * table. GetBaseAddress works separately, reading the GPI port list.
 */
using System;
using System.Collections;

namespace TallyConsoleApplication
{	
	public class PortAddressMapper
	{
		
		Hashtable _device;
		Hashtable _tsi;

        public PortAddressMapper()
		{
			_tsi = new Hashtable();
		}
		

        /// <summary>
        /// Keys and values are stored as text, and a second Add with the same address overwrites
        /// the port index.
        /// </summary>
        public void Add(String tsiName, Int32 portIndex, Int32 address)
		{
			String key = address.ToString();
			String value = portIndex.ToString();

			if (!_tsi.ContainsKey(tsiName))
			{
				_device = new Hashtable();
				_device[key] = value;
			}else
			{
				_device = (Hashtable) _tsi[tsiName];
				_device[key] = value;
			}

			_tsi[tsiName] = _device;			
		}

        public void old_Add(String tsiName, Int32 portIndex, Int32 address)
		{
			int tempAddress;
			
			// The key is the port index alone, or, for the third-party GPI identifier, the index
			// text followed by the address text, so each address gets its own entry.
			String key = (portIndex != Constants.GPI_3RD_PARTY_PORT_IDENTIFIER) ? portIndex.ToString():portIndex.ToString() + address.ToString();

            if (!_tsi.ContainsKey(tsiName))
			{
				_device = new Hashtable();
				_device[key] = address;
			}else
			{
				_device = (Hashtable) _tsi[tsiName];
				
				if (!_device.ContainsKey(key))
				{
					_device[key] = address;
				}else
				{
					tempAddress = (Int32) _device[key];
					// Each key keeps the smallest address seen, so adding 40, then 32, then 50
					// under one key leaves 32.
					if (address < tempAddress)
					{
						_device[key] = address;
					}
				}
			}
            _tsi[tsiName] = _device;
		}

        public Hashtable TSIMap
        {
		    get
			{
                return _tsi;
			}
		}


		/// <summary>
		/// For 4212 and virtual GPI TCP/IP ports, returns the lowest address block among ports of
		/// those two types with the same TSI name, the port itself included. Other port types
		/// return their own block.
		/// </summary>
		public Int32 GetBaseAddress(PortDevice Port)
		{
            Int32 address = Convert.ToInt32(Port.ParallelAddressBlock);

            if (Port.Type == PortDeviceType.PARALLEL_4212 || Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
            {
                foreach (PortDevice pDevice in PortDeviceList.gpiPortDeviceList)
                {
                    if (pDevice.TSIName == Port.TSIName)
                    {
                        if (pDevice.Type == PortDeviceType.PARALLEL_4212 || pDevice.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                        {
                            Int32 tempAddress = Convert.ToInt32(pDevice.ParallelAddressBlock);
                            address = (tempAddress < address) ? tempAddress : address;
                        }
                    }
                }
            }

            return address;
        }
		
        public void Clear()
        {
            _tsi.Clear();
        }
	}
}
