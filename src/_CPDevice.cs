/*
 * Control panel device built on ParallelInterfaceDevice. It marks itself as an RCP device,
 * supplies default reserved codes and answers the network and address properties with fixed
 * values. Its port is looked up by name in the RCP port list, both when set and on every read.
 */
using System;

namespace TallyConsoleApplication
{
    public class _CPDevice : ParallelInterfaceDevice
    {

        public _CPDevice(char rp, char rgpo)
            :base(rp, rgpo)
        {
            _deviceType = ParallelInterfaceDeviceType.RCP;
            // Only a code of 0 left after the base constructor is replaced, with 'Z' for the
            // device code and 'z' for the GPO code.
            if (ReservedDeviceCode == 0)
                ReservedDeviceCode = 'Z';
            if (ReservedGPOcode == 0)
                ReservedGPOcode = 'z';
        }


        public override String Serial
        {
            get { return _serial; }
            set { _serial = value; }
        }

        public override String AliasName
        {
            get { return _aliasName; }
            set { _aliasName = value; }
        }

        public override String GroupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }

        /// <summary>
        /// This property and the next three always read null and discard writes; IsTCP always reads
        /// false and IsActive always reads true.
        /// </summary>
        public override String DeviceAddress
        {
            get
            {
                return null;
            }
            set
            {
                ;
            }
        }

        public override String ParallelIPAddress
        {
            get
            {
                return null;
            }
            set
            {
                ;
            }
        }

        public override String ParallelIPPort
        {
            get
            {
                return null;
            }
            set
            {
                ;
            }
        }

        public override String ParallelSubType
        {
            get
            {
                return null;
            }
            set
            {
                ;
            }
        }

        public override Boolean IsTCP
        {
            get
            {
                return false;
            }
            set
            {
                ;
            }
        }

        public override Boolean IsActive
        {
            get
            {
                return true;
            }
            set
            {
                ;
            }
        }

        public override String PortName
        {
            get
            {
                if (_port != null)
                {
                    // Re-resolves the port by name on each read. Once the port is gone from the
                    // RCP list, _port becomes null, and this read and all later ones return an
                    // empty string.
                    this._port = PortDeviceList.GetPortDevice(this._port.Name, PortDeviceType.RCP);

                    if (_port != null)
                        return _port.Name;
                    else
                        return "";
                    
                }
                else
                {
                    return "";
                }
            }
            set
            {
                // An unknown name leaves _port null, so PortName then reads empty; CalculateRanges
                // runs after the lookup either way.
                _port = PortDeviceList.GetPortDevice(value, PortDeviceType.RCP);                             
                CalculateRanges();
            }
        }

        public override String Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}
    }
}
