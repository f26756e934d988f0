using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

namespace TallyConsoleApplication
{
    public class PortDeviceList
    {
        public static FilterBindingList<PortDevice> allPortDeviceList;
        public static FilterBindingList<PortDevice> swrPortDeviceList;
        public static FilterBindingList<PortDevice> rtrPortDeviceList;
        public static FilterBindingList<PortDevice> umdPortDeviceList;
        public static FilterBindingList<PortDevice> gpiPortDeviceList;
        public static FilterBindingList<PortDevice> lcpPortDeviceList;

        public static PortAddressMapper basePortAddressTable;
        public static GpiPortIdMapper gpiPortIdMapperTable;

        /// <summary>
        /// Returns the first device whose Name matches exactly (case-sensitive), or null. When
        /// names repeat, list order decides which device is returned.
        /// </summary>
        public static PortDevice Exist(string devicePortName, FilterBindingList<PortDevice> portList)
        {
            foreach (PortDevice pd in portList)
            {
                if (pd.Name == devicePortName)
                {
                    return pd;
                }
            }
            return null;
        }
        /// <summary>
        /// Finds a device that belongs to the TSI system with ID tsiID, matching by COM port first
        /// and IP second. It returns null when tsiID resolves to no system.
        /// </summary>
        public static PortDevice Exist(string primaryPort, string ip, string tsiID, FilterBindingList<PortDevice> portList)
        {
            foreach (PortDevice portDevice in portList)
            {
                // The system is looked up again on each pass. A null system makes every device
                // fail the check, so the result is null.
                TSISystem system = TSISystemList.GetTSISystemFromID(tsiID);
                if (system != null && portDevice.TSIName == system.Name)
                {
                    // A device with a COM port set is matched on that port only. The continue
                    // skips its IP check, so such a device is never returned by IP.
                    if (portDevice.PrimaryCOMPort != null && portDevice.PrimaryCOMPort != "")
                    {
                        // primaryPort is the bare number. For example "3" matches a device whose
                        // PrimaryCOMPort is "COM3".
                        if (portDevice.PrimaryCOMPort == "COM" + primaryPort)
                        {
                            return portDevice;
                        }
                        continue;
                    }
                    // The empty-string checks stop a device with no IP from matching an empty ip
                    // argument.
                    if (portDevice.IPAddress1 != null && portDevice.IPAddress1 != "" && portDevice.IPAddress1 == ip)
                    {
                        return portDevice;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up a device by name within the list for its type. Every type not named below,
        /// including the virtual GPI types, is searched in the GPI list.
        /// </summary>
        public static PortDevice GetPortDevice(string devicePortName, PortDeviceType pdType)
        {
            // Utils.Breakpoint runs for the virtual GPI types, and the lookup then carries on in
            // the GPI list.
            if (pdType == PortDeviceType.VIRTUAL_GPI_TCPIP)
            {
                Utils.Breakpoint();
            }
            if (pdType == PortDeviceType.VIRTUAL_GPI_SERIAL)
            {
                Utils.Breakpoint();
            }
            FilterBindingList<PortDevice> portList;
            if (pdType == PortDeviceType.SWITCHER)
            {
                portList = swrPortDeviceList;
            }
            else if (pdType == PortDeviceType.ROUTER)
            {
                portList = rtrPortDeviceList;
            }
            else if (pdType == PortDeviceType.UMD)
            {
                portList = umdPortDeviceList;
            }
            else if (pdType == PortDeviceType.LCP)
            {
                portList = lcpPortDeviceList;
            }
            else
            {
                portList = gpiPortDeviceList;
            }
            // The unfiltered list is searched, so a device hidden by the current filter is still
            // found.
            BindingList<PortDevice> ports = portList.GetUnfilteredList();
            for (int i = 0; i < ports.Count; ++i)
            {
                // Both name and type must match. A device with the right name but a different type
                // gives null.
                if (ports[i].Name == devicePortName && pdType == ports[i].Type)
                {
                    return ports[i];
                }
            }
            return null;
        }
        public static VirtualGPIDevice GetVgpiPortDevice(string devicePortName, PortDeviceType pdType)
        {
            // Only Name is compared. pdType plays no part in the match.
            foreach (VirtualGPIDevice vgpiDevice in Tables.interfaceDeviceVGPIList)
            {
                if (vgpiDevice.Name == devicePortName)
                {
                    return vgpiDevice;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches all five typed lists in the order switcher, router, UMD, GPI, LCP. It returns
        /// the first device whose name matches, and each list is searched unfiltered.
        /// </summary>
        public static PortDevice GetPortDevice(string devicePortName)
        {
            FilterBindingList<PortDevice>[] portLists = new FilterBindingList<PortDevice>[] { swrPortDeviceList, rtrPortDeviceList, umdPortDeviceList, gpiPortDeviceList, lcpPortDeviceList };
            foreach (FilterBindingList<PortDevice> portList in portLists)
            {
                for (int i = 0; i < portList.GetUnfilteredList().Count; ++i)
                {
                    if (portList.GetUnfilteredList()[i].Name == devicePortName)
                    {
                        return portList.GetUnfilteredList()[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when any of the five typed lists contains the device. allPortDeviceList is not
        /// consulted.
        /// </summary>
        public static bool Contains(PortDevice portDevice)
        {
            FilterBindingList<PortDevice>[] portLists = new FilterBindingList<PortDevice>[] { swrPortDeviceList, rtrPortDeviceList, umdPortDeviceList, gpiPortDeviceList, lcpPortDeviceList };
            foreach (FilterBindingList<PortDevice> portList in portLists)
            {
                if (portList.Contains(portDevice))
                {
                    return true;
                }
            }
            return false;
        }

      
        /// <summary>
        /// Each of these wrappers returns the names of the GPI-list devices of one parallel type.
        /// The LCP one is the exception: it reads the LCP list through LcpPorts.
        /// </summary>
        public static string[] Parallel4211Ports()
        {
            return ParallelPorts(PortDeviceType.PARALLEL_4211);
        }
        public static string[] Parallel4212Ports()
        {
            return ParallelPorts(PortDeviceType.PARALLEL_4212);
        }
      
        public static string[] ParallelLCPPorts()
        {
            return LcpPorts(PortDeviceType.LCP);
        }
        public static string[] ParallelEmberPlusPorts()
        {
            return ParallelPorts(PortDeviceType.PARALLEL_EMBER_PLUS);
        }
        public static string[] ParallelGrassValleyLDKPorts()
        {
            return ParallelPorts(PortDeviceType.PARALLEL_GRASS_VALLEY_LDK);
        }
        public static string[] ParallelModbusRtuPorts()
        {
            return ParallelPorts(PortDeviceType.PARALLEL_MODBUS_RTU);
        }
        public static string[] ParallelModbusAsciiPorts()
        {
            return ParallelPorts(PortDeviceType.PARALLEL_MODBUS_ASCII);
        }
        public static string[] ParallelSmpte2110Ports()
        {
            return ParallelPorts(PortDeviceType.PARALLEL_SMPTE_2110);
        }
        public static string[] ParallelFuturePorts()
        {
            return ParallelPorts(PortDeviceType.PARALLEL_FUTURE);
        }
        
      /// <summary>
      /// Returns the names of the GPI-list devices of type pdt, in list order. If none match, the
      /// array is empty, never null.
      /// </summary>
      public static string[] ParallelPorts(PortDeviceType pdt)
        {
            List<PortDevice> gpiPortList = new List<PortDevice>();
            foreach (PortDevice portDevice in gpiPortDeviceList)
            {
                if (portDevice.Type == pdt)
                {
                    gpiPortList.Add(portDevice);
                }
            }
            string[] gpiPortArray = new string[gpiPortList.Count];
            for (int i = 0; i < gpiPortList.Count; ++i)
            {
                gpiPortArray[i] = gpiPortList[i].Name;
            }
            return gpiPortArray;
        }

        /// <summary>
        /// Same as ParallelPorts, but it reads lcpPortDeviceList.
        /// </summary>
        public static string[] LcpPorts(PortDeviceType pdt)
        {
            List<PortDevice> lcpPortList = new List<PortDevice>();
            foreach (PortDevice portDevice in lcpPortDeviceList)
            {
                if (portDevice.Type == pdt)
                {
                    lcpPortList.Add(portDevice);
                }
            }
            string[] lcpPortArray = new string[lcpPortList.Count];
            for (int i = 0; i < lcpPortList.Count; ++i)
            {
                lcpPortArray[i] = lcpPortList[i].Name;
            }
            return lcpPortArray;
        }

        /// <summary>
        /// Returns the names of the RCP devices, which are kept in the GPI list rather than the LCP
        /// list.
        /// </summary>
        public static string[] ControlPanelPorts()
        {
            List<PortDevice> gpiPortList = new List<PortDevice>();
            foreach (PortDevice portDevice in gpiPortDeviceList)
            {
                if (portDevice.Type == PortDeviceType.RCP)                
                {
                    gpiPortList.Add(portDevice);
                }
            }         
            string[] gpiPortArray = new string[gpiPortList.Count];
            for (int i = 0; i < gpiPortList.Count; ++i)
            {
                gpiPortArray[i] = gpiPortList[i].Name;
            }
            return gpiPortArray;
        }

        /// <summary>
        /// Returns the names of both virtual GPI types (TCP/IP and serial) together, in list order.
        /// </summary>
        public static string[] VirtualGPIPorts()
        {
            List<PortDevice> gpiPortList = new List<PortDevice>();
            foreach (PortDevice portDevice in gpiPortDeviceList)
            {
                if (portDevice.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || portDevice.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                {
                    gpiPortList.Add(portDevice);
                }
            }
            string[] gpiPortArray = new string[gpiPortList.Count];
            for (int i = 0; i < gpiPortList.Count; ++i)
            {
                gpiPortArray[i] = gpiPortList[i].Name;
            }
            return gpiPortArray;
        }

        /// <summary>
        /// Returns DeviceAddress values, not names. The order matches ParallelPorts for the same
        /// type, so the two arrays can be paired by position.
        /// </summary>
        public static string[] ParallelDeviceDeviceAddresses(PortDeviceType pdt)
        {
            List<PortDevice> gpiPortList = new List<PortDevice>();
            foreach (PortDevice portDevice in gpiPortDeviceList)
            {
                if (portDevice.Type == pdt)
                {
                    gpiPortList.Add(portDevice);
                }
            }
            string[] gpiPortArray = new string[gpiPortList.Count];
            for (int i = 0; i < gpiPortList.Count; ++i)
            {
                gpiPortArray[i] = gpiPortList[i].DeviceAddress;
            }
            return gpiPortArray;
        }

        /// <summary>
        /// Gives every device that has no UniqueIndex the lowest free index, starting at 10. The
        /// free value is recomputed for each device, so an index assigned earlier in the loop
        /// counts as taken for the next one. Devices with empty indexes 1, 2 and 3 alongside used
        /// indexes 10 and 12 receive 11, 13 and 14.
        /// </summary>
        public static void AssignUniqueIndexToPorts(FilterBindingList<PortDevice> portDeviceList)
        {
            for (int i = 0; i < portDeviceList.Count; i++)
            {
                if (String.IsNullOrEmpty(portDeviceList[i].UniqueIndex))
                {
                    portDeviceList[i].UniqueIndex = GetNextLowestIndexValue(portDeviceList).ToString();
                }
            }
        }
        /// <summary>
        /// Finds the lowest unused index value of 10 or more. Values from 100 upward come back in
        /// letter form through ConvertValueToIndex.
        /// </summary>
        private static string GetNextLowestIndexValue(FilterBindingList<PortDevice> portDeviceList)
        {
            int max = -1;
            foreach (PortDevice port in portDeviceList)
            {
                if (!String.IsNullOrEmpty(port.UniqueIndex))
                {
                    int idx = ConvertIndexToValue(port.UniqueIndex);
                    if (idx > max)
                    {
                        max = idx;
                    }
                }
            }
            // No device has an index yet, so numbering starts at 10.
            if (max == -1)
            {
                return ("10");
            }
            // The array has one slot beyond the current maximum, so a free value always exists
            // whenever the maximum is 9 or more. With used indexes 10, 11 and 13 the maximum is
            // 13, the array covers 0 to 14, and the result is "12". With 10 to 13 all used, the
            // result is "14".
            int[] bArray = new int[max + 1 + 1];
            for (int i = 0; i < bArray.Length; ++i)
            {
                bArray[i] = i;
            }
            foreach (PortDevice port in portDeviceList)
            {
                if (!String.IsNullOrEmpty(port.UniqueIndex))
                {
                    bArray[ConvertIndexToValue(port.UniqueIndex)] = -1;
                }
            }
            // Values below 10 are never handed out, even when they are free.
            for (int i = 10; i < bArray.Length; ++i)
            {
                if (bArray[i] >= 0)
                {
                    return ConvertValueToIndex(bArray[i]);
                }
            }
            // This is reached only when the maximum used value is below 9. The loop from 10 then
            // does not run, and numbering restarts at 10.
            return ("10");
        }

        /// <summary>
        /// Converts a stored index to its integer value. A numeric string is read as a plain
        /// number. Otherwise the first character is a capital letter standing for tens from 10
        /// upward, and the second character is a digit. For example "A3" gives (65 - 65 + 10) * 10
        /// + 3 = 103, and "B0" gives 110. An empty string gives 0.
        /// </summary>
        private static int ConvertIndexToValue(string idx)
        {
            int val = 0;
            if (String.IsNullOrEmpty(idx))
            {
                return 0;
            }
            if (Utils.IsNumeric(idx))
            {
                return Convert.ToInt32(idx);

            }
            val += (idx[0] - 65 + 10) * 10;
            val += Convert.ToInt32(idx[1].ToString());
            return val;
        }

        /// <summary>
        /// This is the inverse of ConvertIndexToValue. Values below 100 stay decimal, and larger
        /// values take the letter form. For example 103 gives tens 10, which becomes 'A', so the
        /// result is "A3". 259 gives tens 25, so the result is "P9".
        /// </summary>
        private static string ConvertValueToIndex(int idxVal)
        {
            if (idxVal < 100)
            {
                return idxVal.ToString();
            }
            int tensDigit = idxVal / 10;
            int val = idxVal - tensDigit * 10;
            return (((char)(tensDigit - 10 + 65)).ToString() + val.ToString());
        }

        /// Build table of base device address and associated port index
        public static void BuildBasePortAddress()
        {
            // Clearing the table instead of replacing it keeps any existing reference to the table
            // valid.
            if (basePortAddressTable == null)
            {
                basePortAddressTable = new PortAddressMapper();
            }
            else
            {
                basePortAddressTable.Clear();
            }
            foreach (PortDevice pd in gpiPortDeviceList)
            {
                // Only devices bound to a TSI system are mapped, and the key is the TSI name plus
                // the primary port index.
                if (!String.IsNullOrEmpty(pd.TSIName))
                {
                    // A negative primary port index marks the port as unset. The device is logged
                    // and left out of the table, and the build carries on.
                    if (pd.PrimaryPortIdx < 0)
                    {
                        Trace.LogError("UpdateParallelPortAddresses(): Skipping port device " + pd.Name + " because invalid primary port");
                        continue;
                    }
                    // GPIBaseAddress must convert to an integer.
                    basePortAddressTable.Add(pd.TSIName, pd.PrimaryPortIdx, Convert.ToInt32(pd.GPIBaseAddress));
                }
            }
        }

        /// <summary>
        /// Rebuilds the map of TSI name to port device name for every 3rd-party GPI device. Reset
        /// keeps the same table instance.
        /// </summary>
        public static void BuildPortIdMap()
        {
            if (gpiPortIdMapperTable == null)
            {
                gpiPortIdMapperTable = new GpiPortIdMapper();
            }
            else
            {
                gpiPortIdMapperTable.Reset();
            }
            foreach (PortDevice pd in gpiPortDeviceList)
            {
                if (pd.PortUsage.DeviceIs3rdPartyGPI)
                {
                    gpiPortIdMapperTable.Add(pd.TSIName, pd.Name);
                }
            }
        }

        /// Gpi3rdPartyInConfiguration
        ///   Returns "true" if a 3rd party gpi device is defined in the system/port configuration
        /// used if the option is deselected on the Port Devices page to check if port device devices are defined or if a restart is needed before deselect
        public static bool Gpi3rdPartyInConfiguration()
        {
            // Stops at the first 3rd-party GPI device found, and gives false for an empty list.
            foreach (PortDevice gpiDevice in gpiPortDeviceList)
            {
                if (gpiDevice.PortUsage.DeviceIs3rdPartyGPI)
                {
                    return true;
                }
            }
            return false;
        }


    }  /// end class PortDeviceList 


    /// base class for Comm, Switcher, and Router ports
    public class PortUsage
    {
        private bool usePrimaryTCPIP;       /// used if the Primary port is tcp/ip
        private bool useSecondaryTCPIP;     /// used if a Secondary port is tcp/ip
        private bool usePrimaryComPort;     /// used if the Primary port is an RS232/COM port
        private bool useSecondaryComPort;   /// used if the Secondary port is an RS232/COM port
        private bool useDeviceAddress;      /// used if a Device Address is required for ID purpose (only current type is parallel gpi)
        private bool useUsernamePassword;   /// used if a username and Password are required for ID purpose
        private bool useDeviceUrl;          /// used if a Device Url is required for ID purpose (only current type is FOR-A router)

        private bool isSecondaryComPortOptional;        /// used to set the secondary com port optional (only the Serial to IP port today)
        private bool isSecondaryTCPIPOptional;        /// used to set the secondary port optional (only the Serial to IP port today)

        public enum NetworkProtocol { NONE, TCP, UDP }; /// used to set or display the communication protocol
        /// <summary>
        /// New instances default to TCP.
        /// </summary>
        private NetworkProtocol supportedNetworkProtocol = NetworkProtocol.TCP;  /// internal variable storing the protocol type


        /// <summary>
        /// True when the device comes with fixed COM settings rather than user-entered ones. The
        /// constructor sets it to false again.
        /// </summary>
        public bool PreDefinedComSettings = false; 
       
        
        /// <summary>
        /// Both overrides default to true, so the ports can be edited unless a device type turns
        /// this off.
        /// </summary>
        private bool allowPrimaryPortOverride = true;    /// used to allow/set the fixed primary port
        private bool allowSecondaryPortOverride = true;  /// used to allow/set the fixed secondary port

        private bool primaryIPFieldEnable = true;        /// used to enable/disable the primary ip field as needed
        private bool secondaryIPFieldEnable = true;      /// used to enable/disable the secondary ip field as needed

        /// Port Value State is used to identify whether a Port Device Port value is optional or required.
        /// The OPTIONAL/REQUIRED state is used in the Port Devices editor dialog box
        public enum PortValueState { OPTIONAL, REQUIRED };      

        /// <summary>
        /// These start at OPTIONAL, the first enum value, until they are set.
        /// </summary>
        private PortValueState primaryIPPortValueState;       /// used to set the IP port requirement
        private PortValueState secondaryIPPortValueState;     /// used to set the secondary IP port requirement

        private bool supportsNameSource;                      /// used to set the display name source capability
        private bool supportsCfgImport;                       /// used to set the config import capability
        private bool Gpi3rdPartyDevice;                       /// used to set the port as a supported 3rd Party GPI device

        private bool supportsRouterCreateAllInputs;               /// used to set the router inputs create-all capability
        private bool supportsRouterCreateAllOutputs;              /// used to set the router outputs create-all capability
        private bool supportsRouterNonVolatileXpt;                /// used to set the router non-volatile crosspoint capability
        private bool supportsRouterConfigImport;                  /// used to set the router config import capability

        private bool hasDefaultReEntries;                         /// used to set the need for default Rx and Tx Intervals
                                                                  /// this is set to true for ACPSW
        private int defaultBaudRate;                            /// used to set a device-specific default baud rate
        private int defaultDataBits;                            /// used to set a device-specific default data bits setting
        private int defaultStopBits;                            /// used to set a device-specific default stop bits setting
        private string defaultParity = "";                       /// used to set a device-specific default parity setting

        /// <summary>
        /// These network port defaults also start at 0 when not set.
        /// </summary>
        private int defaultPrimaryNetworkPort;                  /// used to set the default TSI primary network port
        private int defaultSecondaryNetworkPort;                /// used to set the default TSI secondary network port

        public PortUsage()
        {
            PreDefinedComSettings = false;
        }

        public bool UseTCPIP        /// property used to allow bool get/set
        {
            get { return usePrimaryTCPIP; }
            set { usePrimaryTCPIP = value; }
        }

        public bool DeviceIs3rdPartyGPI        /// used to allow bool get/set
        {
            get { return Gpi3rdPartyDevice; }
            set { Gpi3rdPartyDevice = value; }
        }

        public bool UseSecondaryTCPIP       /// property used to allow bool get/set
        {
            get { return useSecondaryTCPIP; }
            set { useSecondaryTCPIP = value; }
        }

        public bool UseComm        /// property used to allow bool get/set
        {
            get { return usePrimaryComPort; }
            set { usePrimaryComPort = value; }
        }

        public bool UseSecondaryComm        /// property used to allow bool get/set
        {
            get { return useSecondaryComPort; }
            set { useSecondaryComPort = value; }
        }

        public bool UseDeviceAddress       /// property used to allow bool get/set
        {
            get { return useDeviceAddress; }
            set { useDeviceAddress = value; }
        }

        public bool UseUsernamePassword       /// property used to allow bool get/set
        {
            get { return useUsernamePassword; }
            set { useUsernamePassword = value; }
        }

        public bool UseDeviceUrl       /// property used to allow bool get/set
        {
            get { return useDeviceUrl; }
            set { useDeviceUrl = value; }
        }

        public bool IsSecondaryCommOptional       /// property used to allow bool get/set
        {
            get { return isSecondaryComPortOptional; }
            set { isSecondaryComPortOptional = value; }
        }
        public bool IsSecondaryTCPIPOptional       /// property used to allow bool get/set
        {
            get { return isSecondaryTCPIPOptional; }
            set { isSecondaryTCPIPOptional = value; }
        }

        public int DefaultBaudRate       /// property used to allow int get/set
        {
            get { return defaultBaudRate; }
            set { defaultBaudRate = value; }
        }

        public int DefaultDataBits       /// property used to allow int get/set
        {
            get { return defaultDataBits; }
            set { defaultDataBits = value; }
        }
        public int DefaultStopBits       /// property used to allow int get/set
        {
            get { return defaultStopBits; }
            set { defaultStopBits = value; }
        }
        public string DefaultParity       /// property used to allow string get/set
        {
            get { return defaultParity; }
            set { defaultParity = value; }
        }

        public int DefaultPrimaryNetworkPort       /// property used to allow int get/set
        {
            get { return defaultPrimaryNetworkPort; }
            set { defaultPrimaryNetworkPort = value; }
        }
        public int DefaultSecondaryNetworkPort       /// property used to allow int get/set
        {
            get { return defaultSecondaryNetworkPort; }
            set { defaultSecondaryNetworkPort = value; }
        }

        public bool SupportsRouterCreateAllInputs       /// property used to allow bool get/set
        {
            get { return supportsRouterCreateAllInputs; }
            set { supportsRouterCreateAllInputs = value; }
        }

        public bool SupportsRouterCreateAllOutputs       /// property used to allow bool get/set
        {
            get { return supportsRouterCreateAllOutputs; }
            set { supportsRouterCreateAllOutputs = value; }
        }
        public bool SupportsRouterConfigImport       /// property used to allow bool get/set
        {
            get { return supportsRouterConfigImport; }
            set { supportsRouterConfigImport = value; }
        }
        public bool SupportsRouterNonVolatileXpt       /// property used to allow bool get/set
        {
            get { return supportsRouterNonVolatileXpt; }
            set { supportsRouterNonVolatileXpt = value; }
        }
        public bool SupportsNameSource       /// property used to allow bool get/set
        {
            get { return supportsNameSource; }
            set { supportsNameSource = value; }
        }
        public bool SupportsCfgImport       /// property used to allow bool get/set
        {
            get { return supportsCfgImport; }
            set { supportsCfgImport = value; }
        }
        public bool HasDefaultReEntries       /// property used to allow bool get/set
        {
            get { return hasDefaultReEntries; }
            set { hasDefaultReEntries = value; }
        }

        public PortValueState PrimaryIPPortValueState       /// property used to allow get/set
        {
            get { return primaryIPPortValueState; }
            set { primaryIPPortValueState = value; }
        }

        public PortValueState SecondaryIPPortValueState       /// property used to allow get/set
        {
            get { return secondaryIPPortValueState; }
            set { secondaryIPPortValueState = value; }
        }

        public NetworkProtocol SupportedNetworkProtocol     /// property used to get/set the supported network protocol
        {
            get { return supportedNetworkProtocol; }
            set { supportedNetworkProtocol = value; }
        }

        public bool AllowPrimaryPortOverride       /// property used to allow bool get/set
        {
            get { return allowPrimaryPortOverride; }
            set { allowPrimaryPortOverride = value; }
        }
        public bool AllowSecondaryPortOverride       /// property used to allow bool get/set
        {
            get { return allowSecondaryPortOverride; }
            set { allowSecondaryPortOverride = value; }
        }

        public bool PrimaryIPFieldEnable       /// property used to allow bool get/set
        {
            get { return primaryIPFieldEnable; }
            set { primaryIPFieldEnable = value; }
        }

        public bool SecondaryIPFieldEnable       /// property used to allow bool get/set
        {
            get { return secondaryIPFieldEnable; }
            set { secondaryIPFieldEnable = value; }
        }
    }  /// end class PortUsage 

    /// base class for Input and Output resource devices
    public class ResourceDevice
    {
        /// These two inputs and outputs lists are sortable lists
        /// Whenver triggered changeEvents come in, they are replaced by a new sortable list (one for each of the event arguements 
        /// that is passed back (one ResourceIO at a time).  This is basically a change from a push to a pull method of updating 
        /// the component. (instead of the TallyConsole allocating a new SortableBindingList for each event being triggered, it will allocate
        /// the SortableBindingList at the time the event is handled. 
        public SortableBindingList<ResourceItemIO> _resourceItemInList;
        /// <summary>
        /// Both lists allow edit, add and remove, as set in Initialize.
        /// </summary>
        public SortableBindingList<ResourceItemIO> _resourceItemOutList;

        /// This is the primary map,  the index is the "pk" of the device (tsi_id) is the lower 16 bits, the tsi_supp_resrc_id is in the 
        /// upper 16 bits.
        public System.Collections.Hashtable pkInputs;    /// this one is for Resource Inputs
        /// <summary>
        /// The name hashes sit next to the pk hashes. ContainsInputName and ContainsOutputName go
        /// through Tables and do not read these hashes directly.
        /// </summary>
        public System.Collections.Hashtable nameInputsHash;

        public System.Collections.Hashtable pkOutputs;    /// this one is for Resource Outputs
        public System.Collections.Hashtable nameOutputsHash;

        private string _level;
        private TopologyObject _resourceDevice;
        /// <summary>
        /// Level stays null with this constructor.
        /// </summary>
        public ResourceDevice(TopologyObject rd)
        {
            // Initialize runs before the device is stored, so all lists and hashes exist even when
            // rd is null.
            Initialize();
            _resourceDevice = rd;
        }

        public ResourceDevice(TopologyObject rd, string level)
        {
            Initialize();
            _resourceDevice = rd;
            _level = level;
        }

        private void Initialize()
        {
            /// init inputs items 
            _resourceItemInList = new SortableBindingList<ResourceItemIO>();
            _resourceItemOutList = new SortableBindingList<ResourceItemIO>();
            pkInputs = new System.Collections.Hashtable();
            pkOutputs = new System.Collections.Hashtable();
            nameInputsHash = new System.Collections.Hashtable();
            nameOutputsHash = new System.Collections.Hashtable();

            _resourceItemInList.AllowEdit = true;
            _resourceItemInList.AllowNew = true;
            _resourceItemInList.AllowRemove = true;

            _resourceItemOutList.AllowEdit = true;
            _resourceItemOutList.AllowNew = true;
            _resourceItemOutList.AllowRemove = true;
        }

        public string Level
        {
            get { return _level; }
            set { _level = value; }
        }

        /// <summary>
        /// Read-only, because the topology object is fixed at construction.
        /// </summary>
        public TopologyObject ResourceDeviceObject
        {
            get { return _resourceDevice; }
        }

        /// <summary>
        /// True when Tables finds an input item with this name for this device.
        /// </summary>
        public bool ContainsInputName(string ioName)
        {
            return (Tables.GetResourceInputItem(this, ioName) != null);
        }


        /// <summary>
        /// True when Tables finds an output item with this name for this device.
        /// </summary>
        public bool ContainsOutputName(string ioName)
        {
            return (Tables.GetResourceOutputItem(this, ioName) != null);
        }
    } /// end class ResourceDevice
}  /// end namespace
