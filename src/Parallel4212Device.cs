/*
 * Models a 4212 parallel interface device, passing two fixed characters to the base class. Most
 * properties simply store fields, while DeviceAddress and ParallelIPPort ignore writes and read as
 * null. The port name is resolved against the 4212 port devices on every write and every read.
 * Setting it also derives the size from the TXI type and recalculates ranges, so ParallelSubType
 * must be set before PortName for the size to apply.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
	public class Parallel4212Device : ParallelInterfaceDevice
	{
	    private IPAddress _ipAddress = null;
	    private string _txiType = null;

	    private bool _isTCP = false;
	    private bool _isActive = false;

        private static char _reservedGPIOdevice = 'R';
        private static char _reservedGPOcode = 'S';

		public Parallel4212Device() : base( _reservedGPIOdevice, _reservedGPOcode )
		{
			this._deviceType = ParallelInterfaceDeviceType.PARALLEL_4212;
		}

		public override void CopyTo(TableEntry e)
		{
			base.CopyTo (e);
			((Parallel4212Device)e)._ipAddress = this._ipAddress;
			((Parallel4212Device)e)._txiType = this._txiType;
		}

		// Inherited From TableEntry
		public override string AliasName {
			get { return _aliasName; }
			set { _aliasName = value; }
		}

		public override string GroupName {
			get { return _groupName; }
			set { _groupName = value; }
		}

		public override string DeviceAddress {
			get { return null; }
			set { }
		}
		
		// Inherited From ParallelDevice
		public override string ParallelIPAddress {
			get { return (_ipAddress != null)? _ipAddress.ToString() : null; }
			set { _ipAddress = new IPAddress(value); }
		}

		public override string ParallelIPPort {
			get { return null; }
			set { }
		}
		
		public override string Serial {
			get { return _serial; }
			set { _serial = value; }
		}
		
		public override string ParallelSubType {
			get { return _txiType; }
			set { _txiType = value; }
		}

		public override bool IsTCP { get { return _isTCP; } set { _isTCP = value; } }
		public override bool IsActive { get { return _isActive; } set { _isActive = value; } }
		
		public override string PortName {
			get {
				if (_port != null)
				{
					// Re-resolves the port by name on each read. If the device is no longer found,
					// _port becomes null and this and later reads return "".
					_port = PortDeviceList.GetPortDevice(_port.Name, PortDeviceType.PARALLEL_4212);
					return (_port != null) ? _port.Name : "";
				}
				return "";
			}
			set {
				_port = PortDeviceList.GetPortDevice(value, PortDeviceType.PARALLEL_4212);
				// "TXI-48" sets size 48 and "TXI-80" sets 80. Any other type leaves the size
				// unchanged before ranges are recalculated.
				if(_txiType == "TXI-48") _size = "48";
				else if(_txiType == "TXI-80") _size = "80";
				CalculateRanges();
			}
		}

		public override string EntryInfo {
			get {
				// Appends serial number, IP address and TXI type lines to the base entry text.
				return string.Format ("{0}\r\nSerial #: {1}\r\nIP Address: {2}\r\nTXI Type: {3}\r\n",
					base.EntryInfo, Serial, ParallelIPAddress, ParallelSubType, IsTCP);
			}
		}
	}
}
