using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Threading;
using System.Net.Sockets;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using Renci.SshNet;
using static TallyConsoleApplication.PortDevice;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {


















        // figure out the tree node's table type & parameters











    }
}
