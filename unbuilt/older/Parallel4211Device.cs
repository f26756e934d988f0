/*
 * A 4211 parallel interface device, built with the reserved codes 'P' and 'Q', that has no serial,
 * address or network settings. Those properties return null or false and ignore assignments. Its
 * port is looked up only among 4211 port devices.
 */
using System;

namespace TallyConsoleApplication
{
	public class Parallel4211Device : ParallelInterfaceDevice
	{
		// Constructors
        public Parallel4211Device()
            : base(_reservedGPIOdevice, _reservedGPOcode)
		{
			_deviceType = ParallelInterfaceDeviceType.PARALLEL_4211;
		}

		#region Properties

		override public String Serial
		{
			get { return null; }
			set { return; }
		}

		override public String AliasName
		{
			get { return _aliasName; }
			set { _aliasName = value; }
		}

		override public String GroupName
		{
			get { return _groupName; }
			set { _groupName = value; }
		}

        override public string DeviceAddress
        {
            get {  return null; }
            set { return;  }
        }

        override public string ParallelIPAddress
        {
            get { return null; }
            set { return; }
        }

        override public string ParallelIPPort
        {
            get { return null; }
            set { return; }
        }
        override public string ParallelSubType
        {
            get { return null; }
            set { return; }
        }

        override public bool IsTCP
        {
            get { return false; }
            set { return; }
        }

        override public string PortName
        {
            get
            {
                if (_port != null)
                {
                    // Each read looks the port up again by name. If the port is no longer found,
                    // it is dropped and "" is returned.
                    _port = PortDeviceList.GetPortDevice(_port.Name, PortDeviceType.PARALLEL_4211);
                    return (_port != null) ? _port.Name : "";
                }
                else
                {
                    return "";
                }
            }

            set
            {
                _port = PortDeviceList.GetPortDevice(value, PortDeviceType.PARALLEL_4211);
                // A new port can change whether ranges can be computed, so they are recalculated
                // here.
                CalculateRanges();
            }
        }


		#endregion

        private static char _reservedGPIOdevice = 'P';
        private static char _reservedGPOcode = 'Q';
	}
}
