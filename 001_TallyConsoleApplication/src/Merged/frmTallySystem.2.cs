using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Security.Principal;
using TallyConsoleApplication.Properties;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using Glass;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : Form
	{











        











        
        








    }
}
