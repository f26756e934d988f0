using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using TallyConsoleApplication.Communication;
using Renci.SshNet.Common;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
		#region Remote Session Processing

		#endregion

		#region Send TSI Configuration

        #endregion

        #region Tally = Override = Macro and RCP Control Objects
		#endregion

		#region Input Override Delegation (Non-Output Buttons, Split Buttons, ...)
		#endregion

		#region Apply User Input


		#endregion

		#region Output Monitor Layout Wall (monitorWallControl) and CP Layout Control (CPLayoutWall) Mouse Handlers

		#endregion

		#region RCP Control Panel Wall Handlers




		




		#endregion

		#region Output Monitor Layout Context Menu Items


		#endregion
	}
}
