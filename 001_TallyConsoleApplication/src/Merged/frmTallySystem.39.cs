using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using Renci.SshNet;
using Newtonsoft.Json;
using StackExchange.Redis;
using System.Linq;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {









		/// <summary>
		/// Uses the virtualMouseLocation field, which MouseMove last stored, not a point taken from
		/// e. So it hit-tests the last hovered position.
		/// </summary>
		private void CancelLcpGroupScroll(Object sender, MouseEventArgs e)
		{
			if( e.Button != MouseButtons.Left )
				return;

			_PanelObject panel;
			panel = ((CPLayoutControl)sender).GetPanelObject( virtualMouseLocation );
			if( panel == null )
				return;

			LayoutGrid source = ((CPLayoutControl)sender).LayoutSource;
			_PanelObject locateObject;
			locateObject = panel;
			_ButtonOverlay button;

			button = locateObject.GetButtonOverlay( virtualMouseLocation );
			if( button != null && _PanelObject.IsLcpObject( locateObject ) )
			{
				if(button.PButton != null && button.PButton.AssignedLcpGroup != null )
				{
					Trace.TraceEvent4("lcp scroll stopped on a click ");
					((LCPProfileObject)panel).ButtonScroll.ScrollLcpGroupStop();
				}
			}
		}




        





	}
}
