using Microsoft.Win32;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class frmConfiguration
    {














        public delegate TSIConfigureEntry AddDiscoveredTSIEntryDelegate(string name, string idHex, string ip, string subnet, string gateway, string mac, List<NetInfoType> networkInfoList);


        public delegate void AddConfiguredTSIEntryDelegate(TSIConfigureEntry entry);


        #region DISCOVERED TSI TREE HANDLERS

        public enum TSIStatus { ONLINE, OFFLINE };




        #endregion
        #region DISCOVER TSIs AND SYSTEM INFORMATION









        public delegate void ShowTSISystemInfoDelegate(TSIConfigureEntry entry);

        #endregion
    }
}
