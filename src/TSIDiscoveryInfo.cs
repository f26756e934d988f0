using System.Collections.Generic;
using TallyConsoleApplication.Communication;

namespace TallyConsoleApplication
{
    /// <summary>
    /// What one WHO_IS_ONLINE reply (UDP or TCP) says about a TSI: identity and network settings,
    /// disk space, and the backup file-control and configuration status lists.
    /// </summary>
    public class TSIDiscoveryInfo
    {
        public string UnitID { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public string MACAddress { get; set; }
        public string OriginIPAddress { get; set; }
        public List<NetInfoType> NetInfoList { get; set; }

        public string UDPComStatus { get; set; }
        public bool isUDPComError { get; set; }

        public int RemainingDiskSpace { get; set; }
        public int TotalDiskSpace { get; set; }

        public UDPProtocol.FileControlClass FileControlClass { get; set; }
        public UDPProtocol.FileControlAction FileControlAction { get; set; }
        public List<UDPProtocol.FileControlActionValidateStatus> FileControlValidatedStatus { get; set; }
        public List<UDPProtocol.ConfigStatus> ConfigStatus { get; set; }
        public List<string> ConfigDirectoryList { get; set; }
        public List<string> BackupFileNames { get; set; }
    }
}
