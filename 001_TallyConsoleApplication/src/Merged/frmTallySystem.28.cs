using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Drawing.Design;
using System.Security.Policy;
using StackExchange.Redis;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {












    }
}
