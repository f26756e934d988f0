/*
 * Describes a parallel interface device of type PARALLEL_FUTURE. It stores an address, port, sub
 * type and TCP flag, and passes its reserved letter pair to the base constructor. Its port is
 * resolved by name through PortDeviceList, and setting PortName fixes the size and recomputes the
 * ranges.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public class ParallelFutureDevice : ParallelInterfaceDevice
	{
		/// <summary>
		/// This letter pair goes to the base constructor and differs from the pairs of the other
		/// device classes shown.
		/// </summary>
		private static char _reservedGPIOdevice = 'Y';
		private static char _reservedGPOcode = 'y';

		private IPAddress _ipAddress;
		private string _ipPort;
		private String _ParallelSubType;
		private bool _isTCP;

		public ParallelFutureDevice()
			: base(_reservedGPIOdevice, _reservedGPOcode)
		{
			_deviceType = ParallelInterfaceDeviceType.PARALLEL_FUTURE;
		}

		/// <summary>
		/// Copies the address, port, sub type and TCP flag.
		/// </summary>
		public override void CopyTo(TableEntry e)
		{
			// e must be a ParallelFutureDevice, or the casts throw InvalidCastException.
			base.CopyTo(e);
			((ParallelFutureDevice)e)._ipAddress = this._ipAddress;
			((ParallelFutureDevice)e)._ipPort = this._ipPort;
			((ParallelFutureDevice)e)._ParallelSubType = this._ParallelSubType;
			((ParallelFutureDevice)e)._isTCP = this._isTCP;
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

		/// <summary>
		/// There is no device address: reads give null and writes are dropped.
		/// </summary>
		public override string DeviceAddress
		{
			get { return null; }
			set { }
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
                // Stored as an IPAddress. The getter returns its text, or null when no address has
                // been set.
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
		/// Fixed at true, and the setter does nothing.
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

        public override string PortName
        {
            get 
            {
                if (_port != null)
                {
                    // The port is resolved again by name on each read, so a port removed from the
                    // list makes this return "" and nulls _port.
                    _port = PortDeviceList.GetPortDevice(_port.Name, PortDeviceType.PARALLEL_FUTURE);
                    if (_port != null)
                        return _port.Name;
                    else return "";
                }
                else return "";
            }
            set 
            { 
                _port = PortDeviceList.GetPortDevice(value, PortDeviceType.PARALLEL_FUTURE);
				// The size is set to 128 before CalculateRanges on every assignment, whether or
				// not the port name was found.
				_size = "128";
				CalculateRanges();
            }
        }//PortName

		public override string EntryInfo
		{
			get {
				// Adds the serial number and IP address on their own lines after the base text.
				return base.EntryInfo
				+ string.Format("\r\nSerial #: {0}\r\nIP Address: {1}\r\n", Serial, ParallelIPAddress);
			}
		}//EntryInfo
	}//ParallelFutureDevice
}
