using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Xml.XPath;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
























    }
}
