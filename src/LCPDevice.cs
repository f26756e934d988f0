using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class LCPDevice : _CPDevice
    {
        /// <summary>
        /// Reserved device and output codes passed to the base class for every LCP device.
        /// </summary>
        static char _reservedGPIOdevice = 'M';
        static char _reservedGPOcode = 'm';

        private PrimaryKeyType _pkType;

        IPAddress _ipAddress;

        public LCPDevice()
            : base(_reservedGPIOdevice, _reservedGPOcode)
        {
            // Starts with an empty port so that PortName's lookup has a name to resolve.
            _port = new PortDevice();
            _deviceType = ParallelInterfaceDeviceType.LCP;
        }

        #region LCP
        public int AssignedLcpDeviceTsiIndex
        {
            get
            {
                // Throws if the port is null or has no TSI system.
                return (Tables.GetLCPInterfaceDeviceIndex(
                    _port.TSISystem.Name));
            }
        }

        #endregion

        #region Port Name Finders
        public override string PortName
        {
            get
            {
                if (_port != null)
                {
                    // Each read refreshes the cached port from the port list by name; if it is no
                    // longer listed, _port becomes null and stays empty afterwards.
                    _port = PortDeviceList.GetPortDevice(_port.Name,
                        PortDeviceType.LCP);

                    if (_port != null)
                    {
                        return (_port.Name);
                    }

                    return ("");
                }

                return ("");
            }
            set
            {
                // An unknown name leaves _port null, which PortName then reports as an empty
                // string.
                _port = PortDeviceList.GetPortDevice(value,
                    PortDeviceType.LCP);
            }
        }

        public override string AliasName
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

        public override string GroupName
        {
            get
            {
                return (_groupName);
            }
            set
            {
                _groupName = value;
            }
        }

        public override string ParallelIPAddress
        {
            get
            {
                if (_ipAddress != null)
                {
                    return (_ipAddress.ToString());
                }
                return (null);
            }
            set
            {
                // Parsing is done by the IPAddress type; a null value always replaces the stored
                // address with a new object.
                _ipAddress = new IPAddress(value);
            }
        }
        #endregion

        #region Copy_NewEntry_SerializationFunctions
        public virtual LCPDevice Clone()
        {
            // Shallow copy: the port and address objects are shared with the original.
            return (LCPDevice)this.MemberwiseClone();
        }

        public override void CopyTo(TableEntry e)
        {
            // Copies the base fields, then the LCP-specific ones; the IP address is not copied.
            base.CopyTo(e);
            ((LCPDevice)e)._name = this._name;
            ((LCPDevice)e)._port = this._port;
            ((LCPDevice)e)._pkType = this._pkType;
            ((LCPDevice)e)._aliasName = this._aliasName;
        }

        #endregion

        #region ENTRY_ATTRIBUTES

        public override string EntryInfo
        {
            get
            {
                return (string.Format(
                    "{0}\r\nIP Address: {1}\r\n",
                    base.EntryInfo,
                    ParallelIPAddress));
            }
        }
        #endregion

        #region Searchers

        /// <summary>
        /// The name argument is ignored; this walks the whole device list by index and advances
        /// index on each hit.
        /// </summary>
        public bool IterateList(string name, ref int index, ref LCPDevice obj)
        {
            if (index < Tables.LCPDeviceList.Count)
            {
                obj = Tables.LCPDeviceList[index];
                index += 1;
                return (true);
            }

            return (false);
        }

        /// <summary>
        /// Returns the first device with a matching name; on a miss device is left unchanged.
        /// </summary>
        public bool GetObject(string name, ref LCPDevice device)
        {
            foreach (LCPDevice d in Tables.LCPDeviceList)
            {
                if (d.Name == name)
                {
                    device = d;
                    return (true);
                }
            }

            return (false);
        }

        public LCPDevice Find(string name)
        {
            foreach (LCPDevice d in Tables.LCPDeviceList)
            {
                if (d.Name == name)
                {
                    return (d);
                }
            }

            return (null);
        }

        public int LcpDeviceIndex
        {
            get
            {
                // -1 when this device is not in the list; matching follows Equals on the list's
                // element type.
                return (Tables.LCPDeviceList.IndexOf(this));
            }
        }

        public string GetName(LCPDevice obj)
        {
            return (obj.Name);
        }

        #endregion
        #region Unimplemented_properties

        /// <summary>
        /// These properties do not apply to LCP devices: getters return fixed values and setters
        /// throw.
        /// </summary>
        public override string Serial
        {
            get
            {
                return ("");
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string DeviceAddress
        {
            get
            {
                return ("");
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string ParallelIPPort
        {
            get
            {
                return ("");
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override string ParallelSubType
        {
            get
            {
                return ("");
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool IsTCP
        {
            get
            {
                return (false);
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool IsActive
        {
            get
            {
                return (true);
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion
    }
}
