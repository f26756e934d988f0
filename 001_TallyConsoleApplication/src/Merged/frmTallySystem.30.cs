using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;
using TallyConsoleApplication.Properties;
using Utility = TallyConsoleApplication.Utils;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : Form
	{





























		private void GPIOutGridView_UpdateTSI(int rowIndex)
		{
			if (GPIOutGridView.DataSource is BindingList<GPIOutput>)
			{
				foreach (GPIOutputUnit gpiOut in Tables.gpiOutList)
				{
					// The TSI is updated only if the bound list belongs to a known unit, matched
					// by reference and not by contents.
					if (gpiOut.GPIOutput == GPIOutGridView.DataSource)
					{
						UpdateTSIConfiguration(((BindingList<GPIOutput>)GPIOutGridView.DataSource)[rowIndex]);
						break;
					}
				}
			}
			else if (GPIOutGridView.DataSource is BindingList<CPanelLED>)
			{
				foreach (CPanel controlPanel in Tables.controlPanelList)
				{
					if (controlPanel.PanelLEDs == GPIOutGridView.DataSource)
					{
						UpdateTSIConfiguration(((BindingList<CPanelLED>)GPIOutGridView.DataSource)[rowIndex]);
						break;
					}
				}
			}
		}

	}
}
