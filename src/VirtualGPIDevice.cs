using System;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Virtual GPI interface device: the GPI inputs received over a virtual GPI port (TCP/IP or
	/// serial) of the GPI port list. The reserved codes default to 'a' (device) and 'S' (GPO);
	/// Session.SetUniqueIdChar replaces them with the codes of the port's device template.
	/// </summary>
	public class VirtualGPIDevice : ParallelInterfaceDevice
	{
		private static char _reservedGPIOdevice = 'a';
		private static char _reservedGPOcode = 'S';

		private IPAddress _ipAddress;
		private string _ipPort;
		private string _parallelSubType;

		public VirtualGPIDevice()
			: base(_reservedGPIOdevice, _reservedGPOcode)
		{
			_deviceType = ParallelInterfaceDeviceType.VIRTUAL_GPI;
		}

		public override void CopyTo(TableEntry e)
		{
			base.CopyTo(e);
			((VirtualGPIDevice)e)._ipAddress = this._ipAddress;
			((VirtualGPIDevice)e)._ipPort = this._ipPort;
			((VirtualGPIDevice)e)._parallelSubType = this._parallelSubType;
		}

		public override string AliasName
		{
			get { return _aliasName; }
			set { _aliasName = value; }
		}

		public override string GroupName
		{
			get { return _groupName; }
			set { _groupName = value; }
		}

		/// <summary>
		/// This device keeps no device address. Reads are always null and writes are discarded.
		/// </summary>
		public override string DeviceAddress
		{
			get { return null; }
			set { }
		}

		public override string ParallelIPAddress
		{
			get { return (_ipAddress != null) ? _ipAddress.ToString() : null; }
			set { _ipAddress = new IPAddress(value); }
		}

		public override string ParallelIPPort
		{
			get { return _ipPort; }
			set { _ipPort = value; }
		}

		public override string ParallelSubType
		{
			get { return _parallelSubType; }
			set { _parallelSubType = value; }
		}

		public override string Serial
		{
			get { return _serial; }
			set { _serial = value; }
		}

		/// <summary>
		/// True for a TCP/IP virtual GPI port; writes are ignored because the port type decides.
		/// </summary>
		public override bool IsTCP
		{
			get { return _port != null && _port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP; }
			set { }
		}

		/// <summary>
		/// A virtual GPI device is always active, and writes are ignored.
		/// </summary>
		public override bool IsActive
		{
			get { return true; }
			set { }
		}

		/// <summary>
		/// The port is looked up by name among the virtual GPI ports of the GPI port list, on
		/// every read as well, so a port that was removed or retyped gives "" and clears it.
		/// </summary>
		public override string PortName
		{
			get
			{
				if (_port != null)
				{
					_port = FindVirtualGPIPort(_port.Name);
					return (_port != null) ? _port.Name : "";
				}
				return "";
			}
			set
			{
				_port = FindVirtualGPIPort(value);
				CalculateRanges();
			}
		}

		private static PortDevice FindVirtualGPIPort(string portName)
		{
			if (String.IsNullOrEmpty(portName) || PortDeviceList.gpiPortDeviceList == null)
				return null;

			foreach (PortDevice pd in PortDeviceList.gpiPortDeviceList)
			{
				if (pd.Name == portName && (pd.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || pd.Type == PortDeviceType.VIRTUAL_GPI_SERIAL))
					return pd;
			}
			return null;
		}

		public override string EntryInfo
		{
			get
			{
				return base.EntryInfo
				+ string.Format("\r\nIP Address: {0}\r\nIP Port: {1}\r\n", ParallelIPAddress, ParallelIPPort);
			}
		}
	}
}
