using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using Renci.SshNet;
using Newtonsoft.Json;
using StackExchange.Redis;
using System.Linq;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {













        





	}
}
