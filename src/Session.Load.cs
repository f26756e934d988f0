/*
 * Reads a session XML file into the application's shared tables and lists, one top-level section
 * at a time. LoadSession rejects bad names, waits for an existing load form to open and resolves
 * the physical path. It then reads the root, the version and an optional saved build date before
 * handing each child of the session element to a section loader chosen by tag name. Loaders report
 * failure by returning false, optionally filling a shared exception reference, while the form's
 * label and progress bar follow along. Once the try block is entered, CheckTsiCredentials runs,
 * name hash tables are reset and a finished-load event is raised.
 */
#pragma warning disable 0162

using System;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;

using System.Windows.Forms;

using TallyConsoleApplication.SecureConnect;


namespace TallyConsoleApplication
{
	/// <summary>
	/// Session file reading/writing
	/// </summary>
	public partial class Session
	{
		/// <summary>
		/// Load a regular or support file from local file system
		/// </summary>
		/// <param name="s"></param>
		/// <param name="loadFileAsReadOnly"></param>
		/// <param name="isSupportFile"></param>
		/// <param name="isLibraryFile"></param>
		/// <param name="isMergingFile"></param>
		/// <param name="line"></param>
		/// <returns></returns>
		public bool LoadSession(string s, // s can have either a local path or it can have an ftp URL path
			bool loadFileAsReadOnly,
			bool isSupportFile,
			bool isLibraryFile,
			bool isMergingFile,
			string line)
		{
			// Set only in the finally block, from the shared result field: FINISHED when result is
			// true, otherwise FAILED. It also decides the method's return value.
			ReadStatus rs_result;

			// Argument validation
			if (String.IsNullOrEmpty(s))
			{
				// Null or empty names are rejected before the try block, so neither
				// CheckTsiCredentials nor the finished-load event runs for them; the caller only
				// sees false and the error log entry.
				Utils.WriteErrorLog("Bad session name <" + s + ">",
					Utils.__FUNCTION__("LoadSession"),
					Utils.__LINE__(620), Utils.ErrorLogMode.ALL, true);
				return false;
			}

			// A name passes if either check accepts it, so a string may qualify as remote, local
			// or both; only a name that fails both checks is rejected below.
			bool isRemote = PhysicalSessionFile.ValidRemoteFileName(s);
			bool isLocal = PhysicalSessionFile.ValidLocalFileName(s);

			if (!(isRemote || isLocal))
			{
				// Same early exit as the empty-name case: logged and returned before any event is
				// raised or any table is touched.
				Utils.WriteErrorLog("Bad session name <" + s + ">",
					Utils.__FUNCTION__("LoadSession"),
					Utils.__LINE__(629), Utils.ErrorLogMode.ALL, true);
				return false;
			}

			// Declared outside the using so it is in scope there; the using statement assigns it
			// and disposes the reader when the block exits, including on the returns and throws
			// inside it.
			XmlTextReader reader = null;
			// Section loaders receive this by ref and set it when they fail with an error; a false
			// section result with this still null is treated below as a user cancel, not an error.
			Exception loadSectionException = null;
			bool loadSectionResult = false;

			// Written before any file access, so the log shows the name as passed in, before
			// UpdatePhysicalSessionFile replaces it.
			Utils.WriteDebugOutput16("Opening Session File iSlib=" + isLibraryFile.ToString() + " " + s + " " + line.ToString(), true);

			bool isPrimarySession = !isSupportFile;

			// Progress value of the most recently matched section; each case sets its own fixed
			// number, and it is sent to the load form's progress bar after the section is read.
			int m_nMaximumSection = 0;
			// Starts at -1 so the first section always sends a progress update, even if it leaves
			// the value at 0, as the skipping and default cases do.
			int m_nPreviousSectionLoaded = -1; // So we don't over-do the form progress bar events...

			// Points the shared insert delegates at Tables.Merge for this load and after it, so
			// any code that inserts through InsertTableMethod or InsertTableMethodEx calls
			// Tables.Merge rather than whatever method the fields held before.
			InsertTableMethod = new TableOperation(Tables.Merge);
			InsertTableMethodEx = new TableOperationEx(Tables.Merge);

			// If the session load form is open, see if it is doing the initial app load
			// (only the ccapp.exe instance will load a session at startup)
			if (frmTallySystem.mainFormControl.sessionLoadForm != null)
			{
				// Initial App load.  Wait until the Session form is doing its initial rendering
				// before trying to talk to it.  (otherwise the Session form will bitch)
				while (!frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen())
				{
					// Polls every 100 ms with no timeout, so the calling thread stays blocked for
					// as long as the form reports that it is not open.
					System.Threading.Thread.Sleep(100);
				}
			}

			// From here on s is the path returned by UpdatePhysicalSessionFile; the file check,
			// the reader, the load form and the event arguments all use this value, not the name
			// passed in.
			s = PhysicalSessionFile.UpdatePhysicalSessionFile(s, false);

			try
			{
				// result is a field, not a local; clearing it here means any exit from the try
				// other than reaching the end of the XML is reported as FAILED in the finally
				// block.
				result = false;
				FileInfo pfi = new FileInfo(s);
				Utils.ValidateFile(pfi, "", Utils.__FUNCTION__("LoadSession"), Utils.__LINE__(684));

				if (!pfi.Exists)
				{
					// Thrown inside the try, so it is caught below: the message is traced, stored
					// in _exception and carried by the FAILED event.
					throw new Exception("File " + s + " does not exist.  Unable to load session file");
				}

				// Open stream and create reader:
				using (reader = new XmlTextReader(s))
				{
					// With whitespace nodes dropped, every reader.Name check below lands directly
					// on element tags without stepping over text between them.
					reader.WhitespaceHandling = WhitespaceHandling.None;
					// MoveToContent skips the XML declaration, comments and processing
					// instructions so the reader stands on the root element.
					reader.MoveToContent();
					// The root must be TallyConsoleApplication and its first child must be
					// version; ReadStartElement throws XmlException otherwise, which the catch
					// turns into a failed load.
					reader.ReadStartElement("TallyConsoleApplication");

					// Create session version
					reader.ReadStartElement("version");
					// ReadString returns the element's text, so an empty version element gives an
					// empty string rather than an error.
					Version = reader.ReadString();
					reader.ReadEndElement();

					string builddate;
					// saved_build_date is optional and is recognised only directly after version;
					// when present it is consumed even if the date check is switched off.
					if (reader.Name == "saved_build_date")
					{
						// Captured before ReadStartElement because reading moves the reader off
						// the element; for a self-closing tag ReadStartElement consumes the whole
						// element, so ReadEndElement must not be called.
						bool isEmpty = reader.IsEmptyElement;
						reader.ReadStartElement(reader.Name);

						if (!isEmpty)
						{
							// The text and end tag are consumed before the config check, so the
							// reader is past the element whether or not the dates are compared.
							builddate = reader.ReadString();
							reader.ReadEndElement();


							if (!Config.IgnoreOlderSavedBuildDate)
							{
								// See if session file was created with a newer build of the application
								// than what we are running here...
								DateTime sessionBuildDate = DateTime.Parse(builddate, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
								// Both strings are parsed with an en-US culture so month and day
								// order does not depend on the machine's regional settings; text
								// that cannot be parsed throws FormatException, caught below as a
								// failed load.
								DateTime thisBuildDate = DateTime.Parse(Build.BUILD_DATE, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

								// Only a strictly later session build date prompts; an equal or
								// older date loads without asking.
								if (sessionBuildDate > thisBuildDate)
								{
									if (frmTallySystem.mainFormControl.ShowMessageBox("Session file was created with a newer version of the application (" + sessionBuildDate.ToLongDateString() +
										").  Continue to open?", "Open Session", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
									{
										frmTallySystem.mainFormControl.sessionLoadForm.CrossThreadSafeClose();
										// This return is inside the try, so the finally block
										// still runs: TSI credentials are checked and a
										// finished-load event with FAILED status is raised, since
										// result is still false. The row-count print after the
										// finally is skipped.
										return false;
									}
								}
							}
						}
					}

					// Session (must be first section in file)
					reader.ReadStartElement("session");

					if ((frmTallySystem.mainFormControl.sessionLoadForm != null) &&
						(frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
					{
						// Gives the load form the resolved path, not the name originally passed
						// in.
						frmTallySystem.mainFormControl.sessionLoadForm.SetSessionFilename(s);
					}

					// Loops over the children of session until the reader reaches the session end
					// tag or the end of the file. The loop never advances the reader itself, so
					// every case must consume its whole section; a loader returning true without
					// moving would make the loop read the same tag again.
					while (!reader.EOF && reader.Name != "session")
					{
						Trace.WriteLine1("Loading: " + reader.Name);
						// Kept in a field so the catch block can name the section being read when
						// it traces an exception.
						LoadSessionProgress = reader.Name;
						// Reset for every section so the cases that only skip their subtree, and
						// the default case, count as successful without assigning it.
						loadSectionResult = true;

						if (reader.Name == "lcp_profile_setups")
						{
							Utils.Breakpoint();
						}

						// Matching is case-sensitive, so gpi_output and GPI_outputs reach
						// different loaders.
						switch (reader.Name)
						{
							// Each case first updates the load form's section label, but only when
							// the form exists and is open, so a load without the form makes no UI
							// calls here.
							case "session_metadata":    // Session metadata (name & notes)
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.METADATA);
								}

								// Metadata is the only section told whether this is a primary
								// session and whether it is a library file.
								loadSectionResult = LoadSessionMetadata(reader, isPrimarySession, isLibraryFile, ref loadSectionException);
								m_nMaximumSection = 3;
								break;
							case "option_data":			// Config data (*.cfg)
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.METADATA);
								}

								loadSectionResult = LoadSessionOptionData(reader, ref loadSectionException);
								m_nMaximumSection = 7;
								break;
							case "tsi_systems":         // TSI systems
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.TSI_SYSTEMS);
								}

								loadSectionResult = LoadSessionTSI(reader, s, loadFileAsReadOnly, ref loadSectionException);
								m_nMaximumSection = SECTION_SOURCES;
								break;
							case "interface":           // Special task (formerly hardware/protocol)
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.METADATA);
								}

								loadSectionResult = LoadSessionInterface(reader, ref loadSectionException);
								m_nMaximumSection = SECTION_RCP_LAYOUTS;
								break;
							case "lcp_port":   // LCP (legacy device)
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.PORT_DEVICES);
								}

								// The five port sections share one loader, which is given the
								// target device list, the section's tag name and a device type for
								// each call.
								loadSectionResult = LoadSessionPort(reader, s, loadFileAsReadOnly, PortDeviceList.lcpPortDeviceList, "lcp_port", PortDeviceType.LCP, ref loadSectionException);
								m_nMaximumSection = SECTION_MONITOR_WALL_LAYOUTS;
								break;
							case "gpi_port":   // Parallel I/O (LiveUmdServer / NetDekSer)
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.PORT_DEVICES);
								}

								loadSectionResult = LoadSessionPort(reader, s, loadFileAsReadOnly,
															 PortDeviceList.gpiPortDeviceList, "gpi_port", PortDeviceType.PARALLEL_4211,
															 ref loadSectionException);
								m_nMaximumSection = SECTION_MONITOR_WALL_LAYOUTS;
								break;
							case "switcher_port":    // TSI (or ???)
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.PORT_DEVICES);
								}

								loadSectionResult = LoadSessionPort(reader, s, loadFileAsReadOnly,
									PortDeviceList.swrPortDeviceList, "switcher_port", PortDeviceType.SWITCHER,
									ref loadSectionException);
								m_nMaximumSection = SECTION_MONITOR_WALL_LAYOUTS;
								break;
							case "router_port":    // Pro-bel router
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.PORT_DEVICES);
								}

								loadSectionResult = LoadSessionPort(reader, s, loadFileAsReadOnly,
									PortDeviceList.rtrPortDeviceList, "router_port", PortDeviceType.ROUTER,
									ref loadSectionException);
								m_nMaximumSection = SECTION_MONITOR_WALL_LAYOUTS;
								break;
							case "umd_port":   // LiveUmdServer / NetDekSer
								if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
								{
									frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.PORT_DEVICES);
								}

								loadSectionResult = LoadSessionPort(reader, s, loadFileAsReadOnly,
															 PortDeviceList.umdPortDeviceList, "umd_port", PortDeviceType.UMD,
															 ref loadSectionException);
								m_nMaximumSection = SECTION_MONITOR_WALL_LAYOUTS;
								break;
							// Obsolete section: its whole subtree is skipped and it counts as
							// loaded.
							case "controlpanel_port":   // Flexible control panel
								{
									// Control panel port functionality is no longer supported.
									// It was superseded by the newer flexible control panel solution.
									reader.Skip();
								}
								break;
							case "tally_types":			// Tally types for flexible control panels
								{
									// Tally types functionality is no longer supported.
									// It was superseded by the newer flexible control panel solution.
									reader.Skip();
								}
								break;
							case "VIP_group_names":			// Group names for flexible control panels
															// VIP groups functionality is no longer supported.
															// It was superseded by the newer flexible control panel solution.

								reader.Skip();
								break;
							case "umd_control_expression":  // Flexible control panel
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.CONTROL_EXPRESSIONS);
									}

									// The loader fills the unfiltered list, and ApplyFilter is
									// called afterwards, whatever the result, so it runs over the
									// newly loaded entries; the gpi and LED expression cases
									// follow the same pattern.
									loadSectionResult = LoadSessionControlExpression(reader, s, loadFileAsReadOnly, Tables.umdControlExpList.GetUnfilteredList(),
										"umd_control_expression", ref loadSectionException);
									Tables.umdControlExpList.ApplyFilter();
									m_nMaximumSection = SECTION_CONTROL_PANELS;
								}
								break;
							case "gpi_control_expression":
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.CONTROL_EXPRESSIONS);
									}

									loadSectionResult = LoadSessionControlExpression(reader, s, loadFileAsReadOnly, Tables.gpiControlExpList.GetUnfilteredList(),
										"gpi_control_expression", ref loadSectionException);
									Tables.gpiControlExpList.ApplyFilter();
									m_nMaximumSection = SECTION_CONTROL_PANELS;
								}
								break;
							case "RCP_LED_control_expression":
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.CONTROL_EXPRESSIONS);
									}

									loadSectionResult = LoadSessionControlExpression(reader, s, loadFileAsReadOnly, Tables.LEDControlExpList.GetUnfilteredList(),
										"RCP_LED_control_expression", ref loadSectionException);
									Tables.LEDControlExpList.ApplyFilter();
									m_nMaximumSection = SECTION_CONTROL_PANELS;
								}
								break;
							case "global_expression":
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.GLOBAL_EXPRESSIONS);
									}

									loadSectionResult = LoadSessionGlobalExpression(reader, s, loadFileAsReadOnly, ref loadSectionException);

									// Each extended global table gets its own ApplyFilter call;
									// tables whose entry list is null are passed over.
									foreach (ExtendedGlobalTable egTable in Tables.extendedGlobalExpList)
									{
										if (egTable.globalExpressionTableEntries != null)
											egTable.globalExpressionTableEntries.ApplyFilter();
									}
									m_nMaximumSection = SECTION_LCP_PROFILE;
								}
								break;
							case "output_control_expression":
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.OUTPUT_CONTROL_EXPRESSIONS);
									}

									loadSectionResult = LoadSessionOutputControlExpressions(reader, s, loadFileAsReadOnly, ref loadSectionException);
									Tables.outputControlExpList.ApplyFilter();
									m_nMaximumSection = 28;
								}
								break;
							case "swr_rtr_devices":   // :::Formerly "swr_rtr_items" as of 07/07/2009 Build:::
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.RESOURCE_DEVICE);
									}

									loadSectionResult = LoadSessionSwitcherRouterDevices(reader, s, loadFileAsReadOnly, ref loadSectionException);
									// ApplyFilter runs whatever the loader returned, but the
									// source and signal grid columns are refreshed only after a
									// successful load.
									Tables.switcherRouterDeviceList.ApplyFilter();

									if (loadSectionResult == true)
									{
										_mainForm.UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
										_mainForm.UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
									}

									m_nMaximumSection = 32;
								}
								break;
							case "resource_device_items":	// formerly VNM_swrorRouter
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.RESOURCE_DEVICE);
									}
									// Unlike the device section above, no filter or grid refresh
									// follows this loader.
									loadSectionResult = LoadSessionResourceItems(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 32;
								}
								break;
							case "source":             // Sources
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.SOURCES);
									}
									// The result is traced for this section only, and no
									// ApplyFilter follows, unlike the destination and interconnect
									// cases.
									loadSectionResult = LoadSessionSource(reader, s, loadFileAsReadOnly, ref loadSectionException);

									Trace.TraceEvent("Loading source: " + loadSectionResult);

									m_nMaximumSection = 35;
								}
								break;
							case "destination":        // Destinations
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.DESTINATION_DEFINITIONS);
									}

									loadSectionResult = LoadSessionDestination(reader, s, loadFileAsReadOnly, ref loadSectionException);
									Tables.destList.ApplyFilter();
									m_nMaximumSection = 39;
								}
								break;
							case "interconnects":      // Interconnects
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.INTERCONNECTS);
									}
									loadSectionResult = LoadSessionInterconnects(reader, s, loadFileAsReadOnly, ref loadSectionException);
									Tables.interconnectList.ApplyFilter();
									m_nMaximumSection = 42;
								}
								break;
							case "monitor_walls":				// Monitor Walls
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.MONITOR_WALL);
									}
									loadSectionResult = LoadSessionMonitorWalls(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 46;
								}
								break;
							case "rcp_layouts":					// Layout Designer Layouts
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.RCP_LAYOUTS);
									}
									loadSectionResult = LoadSessionRCPLayouts(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 50;
								}
								break;
							case "tally_areas":					// Tally Areas
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.TALLY_AREAS);
									}

									loadSectionResult = LoadSessionTallyAreas(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 53;
								}
								break;
							case "umd_devices":					// Display Units
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.DISPLAY_UNITS);
									}
									loadSectionResult = LoadSessionUMDDevices(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 57;
								}
								break;
							case "layout":					// Monitor Wall Layout
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.MONITOR_WALL_LAYOUT);
									}

									loadSectionResult = LoadSessionLayout(reader, ref loadSectionException);
									m_nMaximumSection = 60;
								}
								break;
							case "interface_devices_VGPI":      // Parallel Interface Devices
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.PARALLEL_INTERFACE_DEVICES);
									}
									loadSectionResult = LoadSessionInterfaceDevices(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 71;
								}
								break;
							// Eleven tag names share this case and the same loader as
							// interface_devices_VGPI above, with the same loading label and
							// progress value 71; the loader is not told which tag matched, though
							// the reader still stands on it.
							case "interface_device":			// Interface devies (RCP, EmberPlus, etc.)
							case "interface_devices_4211":
							case "interface_devices_4212":
							case "interface_devices_RCP":
							case "interface_devices_EmberPlus":
							case "interface_devices_GrassValleyLDK":
							case "interface_devices_ModbusRtu":
							case "interface_devices_ModbusAscii":
							case "interface_devices_Smpte2110":
							case "interface_devices_Future":
							case "interface_devices_LCP":
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.PARALLEL_INTERFACE_DEVICES);
									}

									loadSectionResult = LoadSessionInterfaceDevices(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 71;
								}
								break;
							case "lcp_profile_setups":                 // LCP Profile setups
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.LCP_PROFILES);
									}
									loadSectionResult = LoadSessionLCPProfileSetups(reader, s, loadFileAsReadOnly, ref loadSectionException);
									// Progress values do not follow the order of cases: this one
									// sets 89, while a control_panel section read next would set
									// 75, so the bar can move back.
									m_nMaximumSection = 89;
								}
								break;
							case "control_panel":               // Control Panels/RCP
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.CONTROL_PANELS);
									}
									loadSectionResult = LoadSessionControlPanel(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 75;
								}
								break;
							case "LED_outputs":             // LED Outputs
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.CONTROL_PANELS);
									}
									loadSectionResult = LoadSessionLEDOutputs(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 75;
								}
								break;
							case "gpi_output":               // GPI Outputs
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.GPI_OUTPUTS);
									}

									loadSectionResult = LoadSessionGPIOutput(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 78;
								}
								break;
							case "GPI_outputs":               // GPI Outputs
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.GPI_OUTPUTS);
									}

									loadSectionResult = LoadSessionGPIOutputs(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 78;
								}
								break;
							case "input_definitions":           // 4211 Inputs
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.INPUT_DEFINITIONS);
									}

									loadSectionResult = LoadSessionInputDefinitions(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 82;
								}
								break;
							case "destination_description":             // Destination Description
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.DESCRIPTION_PARAMETERS);
									}
									loadSectionResult = LoadSessionDestinationDescParams(reader, ref loadSectionException);
									m_nMaximumSection = 85;
								}
								break;
							case "umd_description":             // Umd Description
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.DESCRIPTION_PARAMETERS);
									}
									loadSectionResult = LoadSessionUMDDescParams(reader, ref loadSectionException);
									m_nMaximumSection = 85;
								}
								break;
							case "gpi_output_description":             // GPO Output Description
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.DESCRIPTION_PARAMETERS);
									}
									loadSectionResult = LoadSessionGPIOutputDescParams(reader, ref loadSectionException);
									m_nMaximumSection = 85;
								}
								break;
							case "GPI_output_parameter_objects":             // GPI Output Parameter Objects
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.DESCRIPTION_PARAMETERS);
									}
									loadSectionResult = LoadSessionGPIOutputParameterObjects(reader, ref loadSectionException);
									m_nMaximumSection = 85;
								}
								break;
							case "LED_entry_description":             // RCP LED entry Description
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.DESCRIPTION_PARAMETERS);
									}
									loadSectionResult = LoadSessionRCPDescParams(reader, ref loadSectionException);
									m_nMaximumSection = 85;
								}
								break;
							case "LED_output_parameter_objects":             // RCP LED output parameter objects
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.DESCRIPTION_PARAMETERS);
									}
									loadSectionResult = LoadSessionLEDOutputParameterObjects(reader, ref loadSectionException);
									m_nMaximumSection = 85;
								}
								break;
							case "rcp_panel_layout":             // Flexible control panel - LED entries
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.RCP_PANEL_LAYOUT);
									}
									// reader.Name is evaluated before the call, while the reader
									// is still on the section's start tag, so the shared layout
									// loader learns which of the three layout tags it is reading.
									loadSectionResult = LoadSessionPanelLayout(reader, reader.Name, ref loadSectionException);
									m_nMaximumSection = 64;
								}
								break;
							case "lcp_panel_layout":             // Flexible control panel - GPO entries
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.LCP_PANEL_LAYOUT);
									}
									loadSectionResult = LoadSessionPanelLayout(reader, reader.Name, ref loadSectionException);
									m_nMaximumSection = 92;
								}
								break;
							case "lcp_profile_layout":             // Flexible control panel - GPO entries
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.LCP_PROFILE_LAYOUT);
									}
									loadSectionResult = LoadSessionPanelLayout(reader, reader.Name, ref loadSectionException);
									m_nMaximumSection = 96;
								}
								break;
							case "rcp_button_groups":           // Control Panel/RCP button groups
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.RCP_BUTTON_GROUPS);
									}
									loadSectionResult = LoadSessionRCPButtonGroups(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 67;
								}
								break;
							case "tally_maps":					// Tally Maps
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.TALLY_MAPS);
									}
									loadSectionResult = LoadSessionTallyMaps(reader, s, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 67;
								}
								break;
							case "tally_map_layouts":           // Tally Map Layouts
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.TALLY_MAP_LAYOUTS);
									}
									loadSectionResult = LoadSessionTallyMapLayouts(reader, loadFileAsReadOnly, ref loadSectionException);
									m_nMaximumSection = 67;
								}
								break;
							case "funcKey_assignment":           // Function Key Assignment
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.FUNCTIONKEYS);
									}
									loadSectionResult = LoadSessionFuncKeyAssignment(reader, ref loadSectionException);
									m_nMaximumSection = 67;
								}
								break;
							case "configuration_upload":           // Configuration Upload
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.CONFIGUPLOAD);
									}
									loadSectionResult = LoadSessionConfigurationUpload(reader, ref loadSectionException);
									m_nMaximumSection = 67;
								}
								break;
							case "backup_query_types":           // Backup Query Types
								{
									if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
									{
										frmTallySystem.mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.BACKUPQUERYTPES);
									}
									loadSectionResult = LoadSessionBackupQueryTypes(reader, ref loadSectionException);
									m_nMaximumSection = 67;
								}
								break;
							case "UsedTemplates":	
								{				// *** Template data isn't being used.  It's being discarded on session load. ***
									reader.Skip();
									// Already true from the top of the loop; the subtree is
									// skipped and none of its content is kept.
									loadSectionResult = true;
								}
								break;
							// Unknown sections are skipped whole rather than failing the load, and
							// count as loaded.
							default:
								// An unknown tag is traced and its whole subtree skipped, leaving
								// the progress value unchanged, so a file with sections this code
								// does not know still loads.
								Trace.Write1("Unrecognized section <" + reader.Name + "> during session load.  Skipping...");
								reader.Skip();
								break;
						}
						if (Tables.gpiOutList.Count != 0)
						{
							Utils.Breakpoint();
						}
						// Sends progress only when the value differs from the last one sent; for
						// example, if the port sections come one after another they all set
						// SECTION_MONITOR_WALL_LAYOUTS, so only the first produces a SetProgress
						// call.
						if (m_nPreviousSectionLoaded != m_nMaximumSection)
						{
							m_nPreviousSectionLoaded = m_nMaximumSection;
							if ((frmTallySystem.mainFormControl.sessionLoadForm != null) && (frmTallySystem.mainFormControl.sessionLoadForm.IsFormOpen()))
							{
								frmTallySystem.mainFormControl.sessionLoadForm.SetProgress(m_nMaximumSection);
							}
						}
						// A failed section stops the load; whether the exception reference was
						// filled tells an error from a cancel.
						if (!loadSectionResult)
						{
							if (loadSectionException != null)
							{
								// The error is shown in a blocking message box naming the file,
								// then rethrown so the catch below records it and the finally
								// raises a FAILED event.
								MessageBox.Show(Path.GetFileName(s) + ": " + loadSectionException.Message + " ", "Config File Load Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								throw loadSectionException;
							}
							else
							{
								// A false result with no exception is reported as a user cancel.
								// This return still passes through the finally, so listeners get
								// this CANCELLED event followed by a FAILED one raised there.
								SessionEventArgs e = new SessionEventArgs(s, ReadStatus.CANCELLED, new Exception("User cancelled operation"));
								OnFinishedLoad(e);

								return false;
							}
						}
					}

					// Ensure we catch the end of the current section:
					reader.ReadEndElement();
					// After the session end tag, a UsedTemplates element and then an LcpVariables
					// element are skipped if present, in that order; any other element left before
					// the root's end tag makes the next ReadEndElement throw, failing the whole
					// load.
					if (reader.Name == "UsedTemplates") // Always keep track of these so the user doesn't have to reference the file later...
					{
						reader.Skip();
					}
					if (reader.Name == "LcpVariables")  // Old version of virtual variables..
					{
						reader.Skip();
					}

					// Ensure we catch end of root
					reader.ReadEndElement();
				}

				// Reached only after the root end tag is read, so a FINISHED status means the
				// whole file was parsed.
				result = true;
			}
			catch (Exception e)
			{
				// Any exception from file validation, XML parsing, date parsing or a rethrown
				// section error lands here; it is traced together with the last section name and
				// kept in _exception for the finished-load event.
				result = false;

				Trace.WriteException(e, Utils.__FUNCTION__("LoadSession"), Utils.__LINE__(1332) +
					":" + LoadSessionProgress);

				_exception = e;
			}
			finally
			{
				// Runs on success, failure and cancel alike, so credential checking happens
				// whether or not every section loaded.
				CheckTsiCredentials();

				rs_result = result ? ReadStatus.FINISHED : ReadStatus.FAILED;

				// Cleanup...
				Tables.ResetAccessedNameHashTables();

				// The event carries the resolved path, the status derived above and the value of
				// the _exception field.
				SessionEventArgs e2 = new SessionEventArgs(s, rs_result, _exception);
				OnFinishedLoad(e2);
			}

			// Skipped when the method returns from inside the try, that is on the newer-build
			// refusal and on a section cancel.
			PrintGridViewRowCount(Utils.__FUNCTION__("LoadSession"), Utils.__LINE__(1345));

			// True only for FINISHED; a FAILED status, after an exception or a false section
			// result, returns false.
			return rs_result == ReadStatus.FINISHED;
		}

		/// <summary>
		/// If we loaded TSI credentials from session in Port Device List, we need to
		/// match credentials to the loaded TSI Systems using hash
		/// </summary>
		private void CheckTsiCredentials()
		{
			// A fresh encryptor is created for each active system inside the loop; this variable
			// holds the current one.
			TsiPwEncrypt tsiPwEncryptor;

			// Systems whose Active flag is false are passed over entirely, so none of their
			// settings entries are checked.
			foreach (TSISystem tsi in TSISystemList.tsiSystemList)
			{
				if (tsi.Active == true)
				{
					TSIOpenSettings settings;
					tsiPwEncryptor = new TsiPwEncrypt();

					// Find returns the first settings entry whose first address equals the
					// system's address, or null; only that first match is checked.
					settings = frmTallySystem.TsiSettingsList.List.Find(
						delegate (TSIOpenSettings item) { return item.IPAddress1 == tsi.IPAddress; });
					if (settings != null)
						tsiPwEncryptor.CheckCredentials(settings);

					// Then the first entry whose second address matches is checked; if one entry
					// has both addresses equal to the system's, CheckCredentials runs on it twice.
					settings = frmTallySystem.TsiSettingsList.List.Find(
						delegate (TSIOpenSettings item) { return item.IPAddress2 == tsi.IPAddress; });
					if (settings != null)
						tsiPwEncryptor.CheckCredentials(settings);
				}
			}
		}
	}
}
