using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;
using TallyConsoleApplication.Properties;
using Utility = TallyConsoleApplication.Utils;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : Form
	{






























	}
}
