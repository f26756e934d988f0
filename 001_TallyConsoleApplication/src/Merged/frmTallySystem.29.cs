using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using System.Timers;
using System.ServiceProcess;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using TallyConsoleApplication.Properties;
using System.Xml.Serialization;
using System.Threading.Tasks;










namespace TallyConsoleApplication
{
    /// <summary>
    /// This is the main class where the application starts.  This class services 
    /// the configuration options of the application.  It instantiate all tables defined
    /// in the tables.cs.
    /// </summary>
    public partial class frmTallySystem : Form
    {













    }
}
