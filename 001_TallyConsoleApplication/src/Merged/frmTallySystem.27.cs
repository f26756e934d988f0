using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using StackExchange.Redis;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {        

        #region Private Methods        



        







        #region ParseTSIMaster

        #endregion


        #endregion
    }
}
