using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using StackExchange.Redis;
using Newtonsoft.Json.Linq;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{



































	}
}
