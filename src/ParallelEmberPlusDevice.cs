/*
 * Describes a parallel interface device of type PARALLEL_EMBER_PLUS. It stores an address, port,
 * sub type and TCP flag, and passes its reserved letter pair to the base constructor. Its port is
 * looked up by name in PortDeviceList, and assigning a port fixes the I/O size and recomputes the
 * ranges.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public class ParallelEmberPlusDevice : ParallelInterfaceDevice
	{
		/// <summary>
		/// Passed to the base constructor. Each of the five device classes here uses a different
		/// letter pair.
		/// </summary>
		private static char _reservedGPIOdevice = 'T';
		private static char _reservedGPOcode = 't';

		private IPAddress _ipAddress;
		private string _ipPort;
		private String _ParallelSubType;
		private bool _isTCP;

		public ParallelEmberPlusDevice()
			: base(_reservedGPIOdevice, _reservedGPOcode)
		{
			_deviceType = ParallelInterfaceDeviceType.PARALLEL_EMBER_PLUS;
		}

		/// <summary>
		/// Copies the address and port. The sub type and TCP flag are copied too.
		/// </summary>
		public override void CopyTo(TableEntry e)
		{
			// e must be a ParallelEmberPlusDevice, or the casts throw InvalidCastException.
			base.CopyTo(e);
			((ParallelEmberPlusDevice)e)._ipAddress = this._ipAddress;
			((ParallelEmberPlusDevice)e)._ipPort = this._ipPort;
			((ParallelEmberPlusDevice)e)._ParallelSubType = this._ParallelSubType;
			((ParallelEmberPlusDevice)e)._isTCP = this._isTCP;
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
		/// Always returns null, and the setter discards its input.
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
                // The text is wrapped in an IPAddress. The getter gives back its ToString, or null
                // before any address has been set.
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
		/// Always reports active, and assignments are ignored.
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
                    // Looks the port up again by its own name on every read, so a port gone from
                    // PortDeviceList yields "" and clears _port.
                    _port = PortDeviceList.GetPortDevice(_port.Name, PortDeviceType.PARALLEL_EMBER_PLUS);
                    if (_port != null) 
                        return _port.Name; 
                    else return "";
                } 
                else return "";
            }
            set 
            { 
                _port = PortDeviceList.GetPortDevice(value, PortDeviceType.PARALLEL_EMBER_PLUS);
				// Each port assignment fixes the size at 128 and then recomputes the ranges, even
				// when the lookup found nothing.
				_size = "128";
				CalculateRanges();
            }
        }//PortName

		public override string EntryInfo
		{
			get {
				// Appends serial and IP lines to the base text; a missing address prints as empty.
				return base.EntryInfo
				+ string.Format("\r\nSerial #: {0}\r\nIP Address: {1}\r\n", Serial, ParallelIPAddress);
			}
 		}//EntryInfo
	}//ParallelEmberPlusDevice
}
