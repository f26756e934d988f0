using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using StackExchange.Redis;
using System.Collections.Concurrent;
using System.Data.Common;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {




    }
}
