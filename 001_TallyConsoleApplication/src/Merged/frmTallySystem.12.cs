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


		public void UpdateTSIConfiguration(object entry)
		{
			// Each entry type is matched in order. An object of any unlisted type is ignored.
			if (entry is Interconnect)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIInterconnect, new object[] { false, (Interconnect)entry }));
			}
			else if (entry is Destination)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIOutputControl, new object[] { (Destination)entry }));
			}
			else if (entry is UMDDevice)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIDisplayUnitStatusDeviceMessage, new object[] { false, StatusDeviceControlSelection.NoSelection, new object[] { (UMDDevice)entry } }));
			}
			else if (entry is UpdateStatusOutputControlWrapper)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusOutputControl, new object[] { (UpdateStatusOutputControlWrapper)entry }));
			}
			else if (entry is GlobalExpression)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIVariableControl, new object[] { (GlobalExpression)entry }));
			}
			else if (entry is GPIOutput)
			{
				// A GPI output without a unit, or an LED without a control panel, has nowhere to
				// go, so nothing is sent.
				if (((GPIOutput)entry).GPIOutputUnit != null)
				{
					UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusOutputMessages, new object[] { (GPIOutput)entry }));
				}
			}
			else if (entry is CPanelLED)
			{
				if (((CPanelLED)entry).ControlPanel != null)
				{
					UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusOutputMessages, new object[] { ((CPanelLED)entry) }));
				}
			}
			else if (entry is Parallel4212Device)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIParallelDevice, new object[] { (Parallel4212Device)entry }));
			}
			else if (entry is UpdateVirtualGPIOutputWrapper)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIVirtualGPIDevice, new object[] { entry }));
			}
		}

		public void RemoveTSIConfiguration(object entry)
		{
			if (entry is UMDDevice)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIDisplayUnitStatusDeviceMessage, new object[] { true, StatusDeviceControlSelection.NoSelection, new object[] { (UMDDevice)entry } }));
			}
			else if (entry is StatusIndicatorOutputs)
			{
				StatusIndicatorOutputs statOutput = (StatusIndicatorOutputs)entry;
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusOutput, new object[] { true, new object[] { statOutput } }));
			}
			else if (entry is Interconnect)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIInterconnect, new object[] { true, (Interconnect)entry }));
			}
			else if (entry is Destination)
			{
				// Deletion sends a new Destination that carries only Name and DeviceOutput. Every
				// other field stays at its default, which is presumably how the unit clears the
				// output.
				Destination deleteDestination = new Destination();
				deleteDestination.Name = ((Destination)entry).Name;
				deleteDestination.DeviceOutput = ((Destination)entry).DeviceOutput;
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIOutputControl, new object[] { deleteDestination }));
			}
		}
		#endregion
	}
}
