using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Parallel interface device reached over IP; it has no bus address, only an IP address, port
    /// and serial.
    /// </summary>
    public class ParallelSmpte2110Device : ParallelInterfaceDevice
    {
        private static char _reservedGPIOdevice = 'X';
        private static char _reservedGPOcode = 'x';

        public ParallelSmpte2110Device()
            : base(_reservedGPIOdevice, _reservedGPOcode)
        {
            _deviceType = ParallelInterfaceDeviceType.PARALLEL_SMPTE_2110;
        }

        /// <summary>
        /// The caller must pass a ParallelSmpte2110Device, or the cast throws InvalidCastException.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);

            ((ParallelSmpte2110Device)e)._ipAddress = this._ipAddress;
         }

        public override string GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        public override string AliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; }
        }
  
        public override string ParallelSubType
        { get { return _parallelSubType; } set { _parallelSubType = value; ; } }

        public override bool IsTCP
        { get { return _isTCP; } set { _isTCP = value; } }

        public override string DeviceAddress
        {
            // There is no bus address: reads always give null and writes are ignored.
            get { return null; }
            set { return; }
        }

        public override string ParallelIPAddress
        {
            get { return _ipAddress == null ? null : _ipAddress.ToString(); }
            // A null value is passed straight to the IPAddress constructor rather than clearing
            // the field.
            set { _ipAddress = new IPAddress(value); }
        }

        public override string ParallelIPPort
        {
            get { return _ipPort; }
            set { _ipPort = value; }
        }

        public override string Serial
        {
            get { return _serial; }
            set { _serial = value; }
        }

        public override string PortName
        {
            get
            {
                // Each read looks the port up again by name, so a port removed from PortDeviceList
                // reads as "" and the stale reference is dropped.
                if (_port != null)
                {
                    _port = PortDeviceList.GetPortDevice(_port.Name, PortDeviceType.PARALLEL_SMPTE_2110);
                    if (_port != null)
                        return _port.Name;

                    return "";
                }

                return "";
            }

            set
            {
                // Setting a port always fixes the size at 128 before recalculating ranges, so
                // CalculateRanges sees the new port and size together.
                _port = PortDeviceList.GetPortDevice(value, PortDeviceType.PARALLEL_SMPTE_2110);
                _size = "128";
                CalculateRanges();
            }
        }

        public override string EntryInfo
        {
            // The format string has three placeholders, so the port passed as a fourth argument
            // does not appear in the text.
            get { return string.Format("{0}\r\nSerial #: {1}\r\nIP Address: {2}\r\n", base.EntryInfo, Serial, ParallelIPAddress, ParallelIPPort); }
        }

        private IPAddress _ipAddress = null;
        private string _ipPort = null;
        private string _parallelSubType = null;
        private bool _isTCP = false;
    }
}
