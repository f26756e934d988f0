/*
 * Represents a parallel interface device of the SMPTE 2110 type. It adds a network address, port
 * text, sub type and TCP flag to the state kept on the base class. The constructor hands fixed
 * reserved codes to the base, and CopyTo clones the extra fields after the base ones. Most
 * properties pass straight through to private or inherited fields, while PortName ties the device
 * to an entry in PortDeviceList and rechecks that entry on every read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;


namespace TallyConsoleApplication
{
    public class ParallelSmpte2110Device : ParallelInterfaceDevice
    {

        /// <summary>
        /// Both reserved codes are static, so every instance shares them and passes the same pair
        /// to the base constructor.
        /// </summary>
        private static char _reservedGPIOdevice = 'X';
        private static char _reservedGPOcode = 'x';

        private IPAddress _ipAddress = null;
        private string _ipPort = null;
        private string _parallelSubType = null;
        private bool _isTCP = false;

        public ParallelSmpte2110Device() : base(_reservedGPIOdevice, _reservedGPOcode) { _deviceType = ParallelInterfaceDeviceType.PARALLEL_SMPTE_2110; }  // _deviceType assigned here, all others on the base class

         public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);     // Device class CopyTo
            // The cast throws InvalidCastException if the target entry is any other type, so
            // CopyTo expects a target of this same class.
            ParallelSmpte2110Device dev = (ParallelSmpte2110Device)e;
            // The address, port, sub type and TCP flag are copied here.
            dev._ipAddress = _ipAddress;
            dev._ipPort = _ipPort;
            dev._parallelSubType = _parallelSubType;
            dev._isTCP = _isTCP;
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
        {
            get { return _parallelSubType; }
            set { _parallelSubType = value; }
        }
        public override bool IsTCP
        {
            get { return _isTCP; }
            set { _isTCP = value; }
        }
        /// <summary>
        /// These values are fixed because the setters discard their input: the device always
        /// reports itself active and never has a device address.
        /// </summary>
        public override bool IsActive { get { return true; } set { } }
        public override string DeviceAddress { get { return null; } set { } }


        public override string ParallelIPAddress
        {
            get
            {
                if (_ipAddress != null)
                    return _ipAddress.ToString();
                else
                    return null;
            }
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

        public  override string PortName
        {
            get
            {
                if (_port != null)
                {
                    // Each read repeats the lookup by name and overwrites _port. If the port is no
                    // longer found, _port becomes null, so this read and every later read return
                    // an empty string.
                    _port = PortDeviceList.GetPortDevice(_port.Name, PortDeviceType.PARALLEL_SMPTE_2110);  // Try to tie in the part if it's in the system
                    if (_port != null)
                        return _port.Name;
                    else { return ""; }
                }
                else return "";
            }

            set
            {
                // If the lookup yields null, _port is left null, but the size is still set to
                // "128" and the ranges are still recalculated.
                _port = PortDeviceList.GetPortDevice(value, PortDeviceType.PARALLEL_SMPTE_2110);                
                _size = "128";   // that's the only possible size right now
                CalculateRanges();
            }
        }


        public override string EntryInfo
        {
            get
            {
                // Adds serial and IP address lines after the base text, each ending in CRLF. A
                // null address or serial concatenates as an empty value.
                string text = $"{base.EntryInfo}" + "\r\n" + "Serial #: " + Serial + "\r\n" + "IP Address: " +
                ParallelIPAddress + "\r\n";
                return text;
            }
        }
    }
}
