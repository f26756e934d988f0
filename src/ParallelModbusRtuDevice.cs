/*
 * Describes a parallel interface device of type PARALLEL_MODBUS_RTU that also keeps a device
 * address. It stores an address, sub type and TCP flag, and passes its reserved letter pair to the
 * base constructor. Its port is resolved by name through PortDeviceList, and setting PortName
 * fixes the size and recomputes the ranges.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public class ParallelModbusRtuDevice : ParallelInterfaceDevice
	{
		/// <summary>
		/// Passed to the base constructor; the pair differs from those of the other device classes
		/// here.
		/// </summary>
		private static char _reservedGPIOdevice = 'V';
		private static char _reservedGPOcode = 'v';

		private IPAddress _ipAddress;
		private string _ipPort;
		private String _ParallelSubType;
		protected string _deviceAddress;
		private bool _isTCP;

		public ParallelModbusRtuDevice()
			: base(_reservedGPIOdevice, _reservedGPOcode)
		{
			_deviceType = ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU;
		}

		public override void CopyTo(TableEntry e)
		{
			// e must be a ParallelModbusRtuDevice, or the casts throw InvalidCastException.
			base.CopyTo(e);
			((ParallelModbusRtuDevice)e)._ipAddress = this._ipAddress;
			((ParallelModbusRtuDevice)e)._ParallelSubType = this._ParallelSubType;
			((ParallelModbusRtuDevice)e)._deviceAddress = this._deviceAddress;
			((ParallelModbusRtuDevice)e)._isTCP = _isTCP;
		}//CopyTo

		public override String GroupName
		{
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
            }
		}

        public override String AliasName
        {
            get
            {
                return _aliasName;
            }
            set
            {
                _aliasName = value;
            }
        }

		public override string ParallelIPAddress
		{
            get 
            {
                if (_ipAddress != null)
                    return _ipAddress.ToString();
                else 
                    return null;
            }
            set 
            {
                // Stored as an IPAddress. The getter gives its text, or null before any address
                // has been set.
                _ipAddress = new IPAddress(value);
            }
		}//ParallelIPAddress

		public override string ParallelIPPort
		{
            get { return _ipPort; }
            set { _ipPort = value; }
		}//ParallelIPPort

		public override string ParallelSubType
		{
			get { return _ParallelSubType; }
			set { _ParallelSubType = value; }
		}//ParallelSubType

		public override bool IsTCP
		{
			get { return _isTCP; }
			set { _isTCP = value; }
		}

		/// <summary>
		/// Always true, and assignments are discarded.
		/// </summary>
		public override Boolean IsActive
		{
			get { return true; }
			set { }
		}

		public override string Serial
		{
			get { return _serial; }
            set { _serial = value; }
		}//Serial

		/// <summary>
		/// Stored and returned unchanged, as in the ASCII variant.
		/// </summary>
		public override string DeviceAddress
		{
			get { return _deviceAddress; }
            set { _deviceAddress = value; }
		}//DeviceAddress

        public override string PortName
        {
            get 
            {
                if (_port != null)
                {
                    // Looks the port up again on every read, so a port gone from the list returns
                    // "" and clears _port.
                    _port = PortDeviceList.GetPortDevice(_port.Name, PortDeviceType.PARALLEL_MODBUS_RTU);
                    if (_port != null) 
                        return _port.Name;
                    else return "";
                }
                else return "";
            }
            set 
            { 
                _port = PortDeviceList.GetPortDevice(value, PortDeviceType.PARALLEL_MODBUS_RTU);
				// 128 is set before CalculateRanges on each assignment, including names that
				// resolve to no port.
				_size = "128";
				CalculateRanges();
            }
        }//PortName

		public override string EntryInfo
		{
			get {
				// Adds the serial and IP lines after the base text; a missing address shows as
				// empty.
				return base.EntryInfo
				+ string.Format("\r\nSerial #: {0}\r\nIP Address: {1}\r\n", Serial, ParallelIPAddress);
			}
		}//EntryInfo
	}//ParallelModbusRtuDevice
}
