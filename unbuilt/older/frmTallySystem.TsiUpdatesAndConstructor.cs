/*
 * Builds the incremental configuration changes sent to each connected TSI unit and holds
 * form-level state such as help topics, timers and key tables. The public entry points
 * UpdateTSIConfiguration(object) and RemoveTSIConfiguration(object) choose a handler by the
 * runtime type of the entry and pair it with its arguments in a TSIUpdate. The core
 * UpdateTSIConfiguration overload then runs each handler once per logged-in connection, and only
 * when Config.IncrementalTSIUpdate is set. Each handler takes a TSISystem and an object[] of
 * arguments and queues messages on that unit's scheduler. Tally area handlers get a zero-based
 * area position and add one before scheduling.
 */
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
		/// <summary>
		/// Pairs a multi control room tally area with its zero-based position in
		/// Tables.multiCRTallyAreaList. A null tallyArea marks an area that has been removed, so
		/// only the clearing call is scheduled for it.
		/// </summary>
		private struct UpdateMultiTallyTypeWrapper
		{
			public TallyArea tallyArea;
			public int tallyAreaIdx;
		}



		/// <summary>
		/// Recognised by type in UpdateTSIConfiguration(object), which passes the whole wrapper on
		/// to UpdateTSIVirtualGPIDevice.
		/// </summary>
		private struct UpdateVirtualGPIOutputWrapper
		{
			public VirtualGPIOutput sdi;
			public string[] updateFields;
		}


		private System.Text.StringBuilder backupSessionLog = new System.Text.StringBuilder();
		private TSIRestore restoreProcess = new TSIRestore();

		// For dynamic menu items
		private int MRUMenuIndex = -1;
		private bool showMRUItems = true;
		private bool paintTree = true;
		private bool allowTallyAreaUpdateOfRawExpressions = true;
		public ColumnInsertPosition defaultColumnInsertPos = ColumnInsertPosition.RIGHT;

		private System.Timers.Timer tmr_CheckMenuColumns = new System.Timers.Timer();
		private System.Timers.Timer tmr_UpdateDataComStatusLbl = new System.Timers.Timer();
		private bool currentComsLblStatus = true; // Pass But Connection Blocked State

		public TemplateExtract usedTemplates = new TemplateExtract();
		/// <summary>
		/// Links a configuration table type to the HTML help page that describes it.
		/// </summary>
		private struct HelpTopicItem
		{
			public HelpTopicItem(TableType srcTable, string htmlFilename) : this()
			{
				SourceTable = srcTable;
				HtmlFileName = htmlFilename;
			}

			public TableType SourceTable {get; set;}

			public string HtmlFileName {get; set;}
		}

		/// <summary>
		/// Several table types share one page: both tally area kinds, and the UMD, GPI and LED
		/// expression tables.
		/// </summary>
		private HelpTopicItem[] helpTopicItems = new HelpTopicItem[] {
			new HelpTopicItem(TableType.TSI_SYSTEMS, "Hardware-Tally System Interface Units.html"),
			new HelpTopicItem(TableType.SIGNALS, "I-O and Signals-Signal Paths.html"),
			new HelpTopicItem(TableType.ALL_PORTS, "Hardware-Comm Port Setup.html"),
			new HelpTopicItem(TableType.SWR_PORTS, "Hardware-Comm Port Setup-Production & M-C Switchers.html"),
			new HelpTopicItem(TableType.RTR_PORTS, "Hardware-Comm Port Setup-Routers.html"),
			new HelpTopicItem(TableType.UMD_PORTS, "Hardware-Comm Port Setup-Displays.html"),
			new HelpTopicItem(TableType.PARALLEL_INTERFACE_PORTS, "Hardware-Comm Port Setup-Parallel Interface Ports.html"),
			new HelpTopicItem(TableType.DISPLAYS, "UMDs-Display Devices (UMDs).html"),
			new HelpTopicItem(TableType.GPI_OUTPUTS, "GPIs-GPI Outputs for TXI-Series or Model 4211 Parallel Interface Devices.html"),
			new HelpTopicItem(TableType.LED_OUTPUTS, "GPIs-GPI Outputs for Control Panel LEDs.html"),
			new HelpTopicItem(TableType.LEGACY_TALLY_AREAS, "Plant Layout-Tally Areas-Single-Multiple Control Rooms.html"),
			new HelpTopicItem(TableType.MULTI_TALLY_AREAS, "Plant Layout-Tally Areas-Single-Multiple Control Rooms.html"),
			new HelpTopicItem(TableType.SINGLE_CR_TALLY_AREA_LIST, "Plant Layout-Tally Areas-Single Control Rooms-[Tally Area].html"),
			new HelpTopicItem(TableType.MULTI_CR_TALLY_AREA_LIST, "Plant Layout-Tally Areas-Multiple Control Rooms-[Tally Area].html"),
			new HelpTopicItem(TableType.SOURCES, "I-O and Signals-Source Definitions.html"),
			new HelpTopicItem(TableType.MONITOR_WALLS, "Plant Layout-Monitor Walls.html"),
			new HelpTopicItem(TableType.RCP_LAYOUTS, "Plant Layout-Remote Control Panels.html"),
			new HelpTopicItem(TableType.RCP_BUTTON_GROUPS, "Plant Layout-RCP Button Groups.html"),
			new HelpTopicItem(TableType.RCP_MACROS, "Plant Layout-RCP Button Group Properties.html"),

			new HelpTopicItem(TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES, "GPIs-Parallel Interface Devices-4211.html"),
			new HelpTopicItem(TableType.TXI_PARALLEL_INTERFACE_DEVICES, "GPIs-Parallel Interface Devices-TXI-Series.html"),
			new HelpTopicItem(TableType.RCP_DEVICES, "GPIs-Parallel Interface Devices-RCP.html"),

			new HelpTopicItem(TableType.UMD_EXPRESSIONS, "Tally Logic-UMD-GPI-LED Control Expressions.html"),
			new HelpTopicItem(TableType.GPI_EXPRESSIONS, "Tally Logic-UMD-GPI-LED Control Expressions.html"),
			new HelpTopicItem(TableType.LED_EXPRESSIONS, "Tally Logic-UMD-GPI-LED Control Expressions.html"),
			new HelpTopicItem(TableType.GLOBAL_EXPRESSIONS, "Tally Logic-Subroutines.html"),
			new HelpTopicItem(TableType.CROSSPOINT_EXPRESSIONS, "Tally Logic-Crosspoint Control Expressions.html"),
			new HelpTopicItem(TableType.DESTINATIONS, "I-O and Signals-Destination Definitions.html"),
			new HelpTopicItem(TableType.RESOURCE_INPUT_ITEMS, "I-O and Signals-[Router or Switcher]-Input Names.html"),
			new HelpTopicItem(TableType.RESOURCE_OUTPUT_ITEMS, "I-O and Signals-[Router or Switcher]-Output Names.html"),
			new HelpTopicItem(TableType.INPUT_DEFINITIONS, "I-O and Signals-Input Definitions.html"),
			new HelpTopicItem(TableType.MONITOR_WALL_LAYOUT, "Working with the Layout Designer.html"),
			new HelpTopicItem(TableType.RCP_PANEL_LAYOUT, "Working with the RCP Layout Designer.html"),
			new HelpTopicItem(TableType.TALLY_MAPS_LAYOUT, "Tally Map Layout Editor.html"),
			new HelpTopicItem(TableType.TALLY_MAPS, "Plant Layout-Tally Maps.html"),
			new HelpTopicItem(TableType.TALLY_MAP_INPUTS, "Plant Layout-Tally Map Inputs.html")
		};

		public frmFuncAssist funcAssist = new frmFuncAssist();
		public TSIConnections currentTSIConnections = new TSIConnections();
		private TSIProtocol tsiProtocol = new TSIProtocol();
		public PrimaryKeyTables uniqueIDPKTables = new PrimaryKeyTables();
		public PrimaryKeyTables namePKTables = new PrimaryKeyTables();

		private string _titleText = "";

		/// <summary>
		/// InitializeComponent must run first because it creates mainSplitContainer. Collapsing
		/// Panel2 leaves only the first panel visible at start-up, and only then are the form's
		/// variables set up.
		/// </summary>
		public frmTallySystem()
		{
			InitializeComponent();
			mainSplitContainer.Panel2Collapsed = true;
			InitializeVariables();

		}

		/// <summary>
		/// Each argument must be a tally type name string, or the cast throws. For each name, a
		/// tally destination update is scheduled with no destination and NORMAL_IDX, using the name
		/// itself as the key.
		/// </summary>
		private void UpdateTSIRemoveLegacyTallyArea(TSISystem tsi, object[] args)
		{
			for (int i = 0; i <= args.Length - 1; i++)
			{
				string tallyTypeName = (string)args[i];
				tsi.scheduler.ScheduleUpdateTallyDestination(null, tallyTypeName, TallyTypeIndex.NORMAL_IDX);
			}
		}

		/// <summary>
		/// For each wrapper, the area header is first scheduled as entry 1 with the flag true, the
		/// same call that ClearTSITallyArea makes. If the area still exists, every entry is then
		/// re-sent with the flag false. Example: an area at position 0 with three entries gives
		/// area 1 calls (1, true), then (1, false), (2, false), (3, false).
		/// </summary>
		private void UpdateTSIMultiTallyTypeEntry(TSISystem tsi, object[] args)
		{
			for (int i = 0; i <= args.Length - 1; i++)
			{
				UpdateMultiTallyTypeWrapper wrap = (UpdateMultiTallyTypeWrapper)args[i];
				// Actually takes TallyArea
				tsi.scheduler.ScheduleUpdateTallyArea(tsi, wrap.tallyAreaIdx + 1, 1, (TallyArea)wrap.tallyArea, true, 0, 1);
				// A null area means it was removed, so only the call above goes out.
				if (wrap.tallyArea != null)
				{ // Only update if tallyArea exists. If it doesn't exist then has been removed.
					for (int j = 0; j < wrap.tallyArea._entryTable.Count; j++)
					{ // Don't update destinationList
						tsi.scheduler.ScheduleUpdateTallyArea(tsi, wrap.tallyAreaIdx + 1, j + 1, (TallyArea)wrap.tallyArea, false, 0, 1); // One based for multi room tally areas
					}
				}
			}
		}

		/// <summary>
		/// Schedules only the area-1-entry header call with the flag true for each wrapper.
		/// UpdateTSIRemoveTallyArea uses it with a null area to clear that slot on the unit.
		/// </summary>
		private void ClearTSITallyArea(TSISystem tsi, object[] args)
		{
			for (int i = 0; i <= args.Length - 1; i++)
			{
				UpdateMultiTallyTypeWrapper wrap = (UpdateMultiTallyTypeWrapper)args[i];
				tsi.scheduler.ScheduleUpdateTallyArea(tsi, wrap.tallyAreaIdx + 1, 1, wrap.tallyArea, true, 0, 1);
			}
		}

		/// <summary>
		/// Each argument is cast to UMDDevice, and one status request is scheduled per device.
		/// </summary>
		private void GetTSIStatusDeviceRequestMessage(TSISystem tsi, object[] args)
		{
			for (int i = 0; i <= args.Length - 1; i++)
			{
				UMDDevice deviceID = (UMDDevice)args[i];
				tsi.scheduler.ScheduleGetStatusRequest(deviceID);
			}
		}

		/// <summary>
		/// Expects args[0] to be the remove flag, args[1] a StatusDeviceControlSelection, and each
		/// later element an object[] of UMDDevice. UpdateTSIConfiguration(object) and
		/// RemoveTSIConfiguration build exactly that layout. The count passed to the scheduler is
		/// args.Length.
		/// </summary>
		private void UpdateTSIDisplayUnitStatusDeviceMessage(TSISystem tsi, object[] args)
		{
			StatusDeviceControlSelection controlSelection = StatusDeviceControlSelection.NoSelection;
			bool remove = false;
			Utils.WriteDebugOutput05(1, true, string.Format("{0} ", Utils.__FUNCTION__("UpdateTSIDisplayUnitStatusDeviceMessage")), true);
			for (int i = 0; i <= args.Length - 1; i++)
			{
				if (i == 0)
				{
					Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(592)), true);
					remove = (bool)args[0];
				}
				else if (i == 1)
				{
					Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(597)), true);
					controlSelection = (StatusDeviceControlSelection)args[1];
				}
				else
				{
					Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(602)), true);
					// Throws if a trailing argument is not an object[] or holds something other
					// than UMDDevice.
					foreach (UMDDevice device in (object[])args[i])
					{
						// Devices without a port, or whose port has no device info, are skipped;
						// only a debug line is written for them.
						if (device.Port != null)
						{
							StatusDeviceTemplate.StatusDeviceInfo deviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)device.Port.deviceInfo;

							if (deviceInfo != null)
							{
								if (deviceInfo.IsScreenDevice == true)
								{
									// For screen devices, the info is replaced by the entry keyed
									// by DynamicDisplayID in sd.GetStatusDeviceTable(). The TCP/IP
									// test below reads that replaced info, while the address still
									// comes from the device's own port.
									deviceInfo = ((StatusDeviceTemplate.StatusDeviceInfo)sd.GetStatusDeviceTable()[deviceInfo.DynamicDisplayID]);
								}
								Trace.TraceEvent("Schedule Update TSI DisplayUnit Status Device Message");
								Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(641)), true);
								if (deviceInfo.Port.UseTCPIP == true)
								{
									tsi.scheduler.ScheduleUpdateDisplayUnitIP(device, remove, new IPAddress(device.Port.IPAddress1),
										false, 1, args.Length);
								}
								else
								{
									tsi.scheduler.ScheduleUpdateDisplayUnit(device, remove, false, 1, args.Length);
								}
								// Control selection and attributes are scheduled only when adding
								// or updating, not on removal.
								if (remove == false)
								{
									Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(654)), true);
									tsi.scheduler.ScheduleUpdateDisplayUnitControl(device, controlSelection, 1, args.Length);
									tsi.scheduler.ScheduleUpdateDisplayUnitAttribute(device, 1, args.Length);

								} else
                                {
									Utils.WriteDebugOutput05(1, false, string.Format("removal:{0} ", "", Utils.__LINE__(661)), true);
								}
							} else
							{
								Utils.WriteDebugOutput05(1, false, string.Format("err:{0} ", "", Utils.__LINE__(666)), true);
							}
						} else
						{
							Utils.WriteDebugOutput05(1, false, string.Format("err:{0} ", "", Utils.__LINE__(671)), true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Ignores args. Walks every switcher or router whose port has ModifiedDefaultReEntries and
		/// whose spec lists re-entries, and schedules one input update per re-entry name per level.
		/// Example: re-entries A and B on levels VIDEO and AUDIO give up to four calls, each
		/// numbered 1 or 2 of 2.
		/// </summary>
		private void UpdateTSIDefaultReEntryList(TSISystem tsi, object[] args)
		{
			List<string> levels;
			ResourceItemIO rItem;
			foreach (TopologyObject srd in Tables.switcherRouterDeviceList.GetUnfilteredList())
			{
				if (srd.Port != null && srd.Port.ModifiedDefaultReEntries == true)
				{
					ResourceDeviceTemplate.ResourceDeviceInfo srdDeviceInfo = (ResourceDeviceTemplate.ResourceDeviceInfo)srd.Port.deviceInfo;
					if (srdDeviceInfo != null)
					{
						ResourceIO.ResourceIOSpec ioSpec = ResourceIO.GetResourceIOSpec(srdDeviceInfo.DeviceID);
						if (ioSpec.ReEntryList != null && ioSpec.ReEntryList.Length != 0)
						{
							// A device with no levels gets a single empty level, so the loops
							// below still run once for it.
							if (srd.Levels.Count == 0)
							{
								levels = new List<string>();
								levels.Add("");
							}
							else
							{
								levels = srd.Levels.GetLevels();
							}
							// for each level of the device (VIDEO, AUDIO, AUX, etc)
							foreach (string level in levels)
							{
								// for each reentry to be updates
								for (int i = 0; i < ioSpec.ReEntryList.Length; i++)
								{
									string name = ioSpec.ReEntryList[i];

									rItem = Tables.GetResourceInputItem(srd[level], name); // Did the user modify this re-entry?
									// Read-only items and items the user changed are never
									// touched.
									if (rItem != null && (rItem.ReadOnly == true || rItem.ReentryModified == true || rItem.RedirectModified == true))
									{
										continue; // User modified re-entry, leave it alone
									}
									else if (rItem != null && (rItem.ReentryModified == false && rItem.RedirectModified == false))
									{ // re-entry not user modifyied, but maybe we should create it or delete it
										rItem = new ResourceItemIO(srd[level]);
										rItem.IOType = ResourceItemType.INPUT;
										rItem.InputType = ResourceItem.GetInputType(ItemInputType.STANDARD);
										rItem.ReentryModified = true;
										rItem.Name = name;
										tsi.scheduler.ScheduleUpdatePropertiesIO(ResourceItemType.INPUT, rItem, srd.Name, level, false, i + 1, ioSpec.ReEntryList.Length);
										continue;
									}
									else
									{
										// No item exists yet, so one is built from scratch for the
										// default re-entry handling.
										rItem = new ResourceItemIO(srd[level]);
									} // else create default reentry, this may cause creation of the re-entry as part of default creation

									rItem.IOType = ResourceItemType.INPUT;
									// The port's UseDefaultReEntries setting decides the type:
									// REENTRY creates the default re-entry, and STANDARD removes
									// it.
									if (srd.Port.UseDefaultReEntries == true)
									{
										rItem.InputType = ResourceItem.GetInputType(ItemInputType.REENTRY);
									}
									else
									{
										rItem.InputType = ResourceItem.GetInputType(ItemInputType.STANDARD); // Will delete the reentry
									}

									rItem.ReentryModified = true;
									rItem.Name = name;
									tsi.scheduler.ScheduleUpdatePropertiesIO(ResourceItemType.INPUT, rItem, srd.Name, level, false, i + 1, ioSpec.ReEntryList.Length);
								} // End for inner
							} // End for outer
						} // End if
					} // End if
				} // End if
			} // End for main
		}

		/// <summary>
		/// Each argument is a tally type name. All destinations in legacy tally area entries of
		/// that type are gathered in list order, and a duplicate destination is added twice. Each
		/// one is then scheduled under a key built from a type prefix and its position.
		/// </summary>
		private void UpdateTSISingleTallyArea(TSISystem tsi, object[] args)
		{
			for (int i = 0; i <= args.Length - 1; i++)
			{
				string tallyType = (string)args[i];
				List<Destination> sdlList = new List<Destination>();

				foreach (TallyArea srdTA in Tables.legacyTallyAreaList)
				{
					// Get list of any and all SDLs
					foreach (TallyAreaEntry entry in srdTA._entryTable)
					{
						if (entry.TallyTypeName == tallyType)
						{ // Only send port messages for in use TallyTypes
							foreach (Destination destination in entry._destinationList)
							{
								sdlList.Add(destination);
							}
						}
					}
				}

				for (int sdlSubIdx = 0; sdlSubIdx < sdlList.Count; sdlSubIdx++)
				{
					// Clear destination
					Destination sdl = sdlList[sdlSubIdx];
					string bucketKey;
					TallyTypeIndex tallyIndex;
					// PGM and PST map to their own index; any other name falls back to NORMAL_IDX.
					// Example: two PST destinations get the keys "_PST0" and "_PST1" with
					// PRESET_IDX.
					if (tallyType == "PGM")
					{
						bucketKey = "_PGM" + sdlSubIdx; // Just make it random enough
						tallyIndex = TallyTypeIndex.PROGRAM_IDX;
					}
					else if (tallyType == "PST")
					{
						bucketKey = "_PST" + sdlSubIdx; // Just make it random enough
						tallyIndex = TallyTypeIndex.PRESET_IDX;
					}
					else
					{
						bucketKey = "_NML" + sdlSubIdx; // Just make it random enough, can't be empty at this point
						tallyIndex = TallyTypeIndex.NORMAL_IDX;
					}
					tsi.scheduler.ScheduleUpdateTallyDestination(sdl, bucketKey, tallyIndex);
				}
			}
		}

		#region "Update Tally Area Functions"
		private object updateBackupStatusBarLock = new object();
		#endregion

		#region "TSI Updates"
		/// <summary>
		/// Looks up the area's position by reference, not by value. If the area is not in the list,
		/// tallyAreaIdx keeps the struct default of 0 and the update is sent for area 1. A null
		/// area schedules nothing.
		/// </summary>
		private void UpdateTSIMultiTallyAreaEntries(TallyArea tallyArea)
		{
			if (tallyArea != null)
			{
				UpdateMultiTallyTypeWrapper wrap = new UpdateMultiTallyTypeWrapper();
				// Find index of tally area
				for (int i = 0; i < Tables.multiCRTallyAreaList.Count; i++)
				{
					if (object.ReferenceEquals(Tables.multiCRTallyAreaList[i], tallyArea))
					{
						wrap.tallyAreaIdx = i;
						break;
					}
				}
				wrap.tallyArea = tallyArea;
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIMultiTallyTypeEntry, wrap));
			}
		}

		/// <summary>
		/// tallyAreaIdx is zero-based, since ClearTSITallyArea adds one before scheduling.
		/// </summary>
		private void UpdateTSIRemoveTallyArea(int tallyAreaIdx)
		{
			UpdateMultiTallyTypeWrapper wrap = new UpdateMultiTallyTypeWrapper();
			wrap.tallyArea = null;
			wrap.tallyAreaIdx = tallyAreaIdx;
			UpdateTSIConfiguration(false, new TSIUpdate(ClearTSITallyArea, wrap));
		}
		#endregion

		#region TSI functions
		/// <summary>
		/// Runs every update, in the order given, against each current connection whose socket is
		/// logged in. Connections that are not logged in are skipped without queuing anything. With
		/// incremental updates off, the call does nothing. DebugThis only controls the debug
		/// output.
		/// </summary>
		private void UpdateTSIConfiguration(bool visible, bool DebugThis, params TSIUpdate[] functionParameterStruct )
		{
			Utils.WriteDebugOutput05(1, true, string.Format("{0} ", Utils.__FUNCTION__("UpdateTSIConfiguration")), DebugThis);
			// Ensure that this is in the proper context or streams and receivers may crash
			if (Config.IncrementalTSIUpdate == true)
			{
				Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(912)), DebugThis);
				foreach (TSISystem tsi in currentTSIConnections.GetCurrentConnections())
				{
					Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(918)), DebugThis);
					if (tsi.TSISocket.IsLoggedIn())
					{
						Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(922)), DebugThis);
						foreach (TSIUpdate tsiUpdate in functionParameterStruct)
						{
							Utils.WriteDebugOutput05(1, false, string.Format("{0} ", Utils.__LINE__(927)), DebugThis);
							tsiUpdate.UpdateFunction(tsi, tsiUpdate.updateFunctionArgs);
						}
					}
				}
			}
		}

		/// <summary>
		/// The same as the core overload, with debug output off.
		/// </summary>
		private void UpdateTSIConfiguration(bool visible, params TSIUpdate[] functionParameterStruct )
		{
			UpdateTSIConfiguration(visible, false, functionParameterStruct);
		}

		/// <summary>
		/// Picks the handler by the entry's runtime type, testing types in the order written, and
		/// silently ignores any other type. A GPI output with no unit and an LED with no control
		/// panel are also ignored. A UMD device is wrapped as remove=false, NoSelection and a
		/// one-device array, which is the layout UpdateTSIDisplayUnitStatusDeviceMessage reads.
		/// </summary>
		public void UpdateTSIConfiguration(object entry)
		{
			if (entry is Interconnect)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIInterconnect, false, (Interconnect)entry));
			}
			else if (entry is Destination)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIOutputControl, (Destination)entry));
			}
			else if (entry is UMDDevice)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIDisplayUnitStatusDeviceMessage, false, StatusDeviceControlSelection.NoSelection, new object[] { (UMDDevice)entry }));
			}
			else if (entry is UpdateStatusOutputControlWrapper)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusOutputControl, (UpdateStatusOutputControlWrapper)entry));
			}
			else if (entry is GlobalExpression)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIVariableControl, (GlobalExpression)entry));
			}
			else if (entry is GPIOutput)
			{
				if (((GPIOutput)entry).GPIOutputUnit != null)
				{
					UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusOutputMessages, (GPIOutput)entry));
				}
			}
			else if (entry is CPanelLED)
			{
				if (((CPanelLED)entry).ControlPanel != null)
				{
					UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusOutputMessages, ((CPanelLED)entry)));
				}
			}
			else if (entry is Parallel4212Device)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIParallelDevice, (Parallel4212Device)entry));
			}
			else if (entry is UpdateVirtualGPIOutputWrapper)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIVirtualGPIDevice, entry));
			}
		}

		/// <summary>
		/// Mirrors UpdateTSIConfiguration(object) for deletions: the display unit handler gets
		/// remove=true, while the status output and interconnect handlers get true as their first
		/// argument. Any other type is ignored.
		/// </summary>
		public void RemoveTSIConfiguration(object entry)
		{
			if (entry is UMDDevice)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIDisplayUnitStatusDeviceMessage, true, StatusDeviceControlSelection.NoSelection, new object[] { (UMDDevice)entry }));
			}
			else if (entry is StatusIndicatorOutputs)
			{
				StatusIndicatorOutputs statOutput = (StatusIndicatorOutputs)entry;
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusOutput, true, new object[] { statOutput }));
			}
			else if (entry is Interconnect)
			{
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIInterconnect, true, (Interconnect)entry));
			}
			else if (entry is Destination)
			{
				// A new Destination is sent through the same UpdateTSIOutputControl handler used
				// for updates. Only the name and device output are copied from the entry; every
				// other property keeps the value a new Destination starts with.
				Destination deleteDestination = new Destination();
				deleteDestination.Name = ((Destination)entry).Name;
				deleteDestination.DeviceOutput = ((Destination)entry).DeviceOutput;
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIOutputControl, deleteDestination));
			}
		}
		#endregion
	}
}
