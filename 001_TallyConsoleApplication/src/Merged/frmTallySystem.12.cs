namespace TallyConsoleApplication
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Net;
	using System.Runtime.CompilerServices;
	using System.Security.Principal;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Timers;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using TallyConsoleApplication.Communication;
    using Microsoft.Win32;

    public partial class frmTallySystem : Form
	{






		// For dynamic menu items














		#region "Update Tally Area Functions"
		#endregion

		#region "TSI Updates"

		#endregion

		#region TSI functions



		#endregion
	}
}
