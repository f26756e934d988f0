using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Net.Sockets;
using Renci.SshNet;
using Newtonsoft.Json;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        private Label label2;
        private Label label3;
        private DataGridView resourceGridView2;
        private Button searchButton;
    }
}
