using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// A TSI shown in the network configuration dialog, as discovered over UDP (or known only
    /// from another TSI's networked list). InterfaceNumber is the unit ID in decimal text.
    /// </summary>
    public class TSIConfigureEntry
    {
        private List<NetInfoType> _networkedTSIs = new List<NetInfoType>();

        public string Name { get; set; }
        public string InterfaceNumber { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public string MACAddress { get; set; }

        /// <summary>
        /// Set on every discovery reply and cleared once per discovery interval, so an entry that
        /// misses an interval shows offline.
        /// </summary>
        public bool Alive { get; set; }

        public List<NetInfoType> NetworkedTSIs
        {
            get { return _networkedTSIs; }
        }
    }
}
