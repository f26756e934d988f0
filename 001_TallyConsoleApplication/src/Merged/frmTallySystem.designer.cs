namespace TallyConsoleApplication
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.IO.Ports;
    using System.Net.Sockets;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Security.Cryptography;
    using System.Web;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using Microsoft.Win32;
    using System.Xml.Schema;
    using DataGridViewRichTextBox;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Reflection.Emit;
    using StackExchange.Redis;

    /// <summary>
    /// Main form of Tally System
    /// </summary>
    public partial class frmTallySystem : System.Windows.Forms.Form
    {









    }
}
