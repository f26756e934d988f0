using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Common part of a device template read from the resource (ResourceDevices.dev) and status
    /// (StatusDevices.dev) device libraries. Every "name" element read into ProtocolName is also
    /// kept in RelatedProtocolNames, the alias list that GetStatusDeviceInfoByAlias searches.
    /// </summary>
    public abstract class DeviceTemplateInfo
    {
        private string _protocolName;

        public string DeviceID;
        public PortDeviceType Type;
        public PortUsage Port;
        public int LegacyDeviceIndex;
        public int TSIDeviceIndex;
        public int TCPDeviceIndex;
        public int GPIODeviceIndex;
        public List<string> RelatedProtocolNames = new List<string>();

        /// <summary>
        /// Shown name of the template (DisplayMember of the protocol combo box column).
        /// </summary>
        public string ProtocolName
        {
            get { return _protocolName; }
            set
            {
                _protocolName = value;
                if (value != null && !RelatedProtocolNames.Contains(value))
                    RelatedProtocolNames.Add(value);
            }
        }

        /// <summary>
        /// The template itself; the protocol combo box column stores it as the cell value
        /// (ValueMember "Device"), matching PortDevice.Device.
        /// </summary>
        public DeviceTemplateInfo Device
        {
            get { return this; }
        }

        public override string ToString()
        {
            return _protocolName;
        }
    }
}
