using AppSettings;
using GlassButton;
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
using MessagingController;
using TallyConsoleApplication.Communication;
using TallyConsoleApplication.CrosspointHotLinks;
using TallyConsoleApplication.RemoteControlPanel;
using TallyConsoleApplication.TargetedMessages;
using TallyConsoleApplication.TSI;
using TallyProductionControlClasses;
using TallyProductionControlClasses.Communication;
using TallyProductionControlClasses.DebugLogging;
using TallyProductionControlClasses.MacroProcessing;
using Renci.SshNet.Common;
using SessionManager;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
		#region Remote Session Processing
		private void SendRemoteSession()
		{
		}

		#endregion

		#region Send TSI Configuration
		/// <summary>
		/// Picks between a remote (Redis) send and a local TSI upload. Take SendCFGToRedis as A,
		/// UploadTc2FileOnConfigSend as U, PublishLoadOnSaveOnConfigSend as P and
		/// RequiresTSIRestart as R. If A and U are both true, the session is saved first. If A and
		/// P are true, a load-on-save command is published and nothing is uploaded locally.
		/// Otherwise exactly one of the last two branches runs: with A, U and R all true the remote
		/// update is sent with its first flag true; in every other case a full local upload starts.
		/// </summary>
		private void sendTSIMenuItem_Click(object sender, EventArgs e)
		{
			// The three false arguments are passed straight to the save routine; the save happens
			// before any publish or upload below.
			if (Config.SendCFGToRedis && Config.UploadTc2FileOnConfigSend)
				_saveToolStripMenuItem_Click(sender, e, false, false, false);

			if (Config.SendCFGToRedis && Config.PublishLoadOnSaveOnConfigSend)
			{
				PublishRemoteSessionLoadOnSaveCommand();
				SendRemoteSessionUpdate(this, false, false);
			}
			else
			{
				// This is the exact negation of the test that follows it, so a local upload and a
				// restart-requiring remote update never both happen on one click.
				if ((Config.SendCFGToRedis && Config.UploadTc2FileOnConfigSend && Session.RequiresTSIRestart) == false)
				{
					// Marks this run as a full upload before the configuration task starts.
					isFullTSIUpldate = true;
					InitTSIConfigurationTask();
				}

				if (Config.SendCFGToRedis && Config.UploadTc2FileOnConfigSend && Session.RequiresTSIRestart)
					SendRemoteSessionUpdate(this, true, false);
			}
		}

		/// <summary>
		/// True when the last InitTSICommsTask call returned early. InitTSIConfigurationTask reads
		/// it to skip the upload.
		/// </summary>
		private bool tsiCommsTaskAborted = false;

		/// <summary>
		/// The two steps must run in this order: connections are added in the comms step, and the
		/// upload step builds its progress list and send tasks from currentTSIConnections.
		/// </summary>
		private void InitTSIConfigurationTask()
		{
			// The return value of the comms step is carried only through tsiCommsTaskAborted, so
			// the flag is checked right after the call.
			InitTSICommsTask();
			if (tsiCommsTaskAborted)
				return;
			InitTSIUploadTask();
		}
		/// <summary>
		/// Prepares TSI connections for an upload. The abort flag starts as true and is cleared
		/// only after the active-TSI check and the optional validation both pass, so any early
		/// return leaves it set and stops the upload. After that, connections to TSIs that are no
		/// longer active are dropped, and active TSIs without a live socket are connected.
		/// </summary>
		private void InitTSICommsTask()
		{
			tsiCommsTaskAborted = true;
            // Each grid's current cell is cleared before validation and the upload read the
            // tables.
            foreach (DynamicTableGridView grid in gridViewList)
				grid.CurrentCell = null;

			/////////////////////////////////////////////////////////////////////
			// List of configured TSI systems has to contain at least 1 TSI
			/////////////////////////////////////////////////////////////////////
			//
			if (TSISystemList.ActiveCount == 0)
			{
				// With no active TSI there is nothing to send to, so the user is told and the
				// abort flag stays true.
				MessageBox.Show("There are no active TSI systems selected.  Please make one or more TSI systems active first",
				"TSI Configuration Upload Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}

			/////////////////////////////////////////////////////////////////////
			// Validation is optional
			/////////////////////////////////////////////////////////////////////
			//
			if (Config.ValidateTables && !ValidateSession())
				return;

			// From here the run is committed; the steps below never abort.
			tsiCommsTaskAborted = false;

			/////////////////////////////////////////////////////////////////////
			// Clean up TSIs that are no longer active.  Those were connected
			// as the result of a previous send but they're no longer
			// configured to participate in this one.
			/////////////////////////////////////////////////////////////////////
			//
			List<TSISystem> currentTSIList = currentTSIConnections.GetCurrentConnections();
			// A tracked connection stays only if the same TSI object (compared with ==) is still
			// in the configured list, active and with an IP address. Otherwise it is disconnected,
			// and the function name and line number are passed for debug logging.
			for (int i = 0; i < currentTSIList.Count; i++)
			{
				bool isInNewList = false;
				TSISystem currentTSI = currentTSIList[i];
				foreach (TSISystem tsi in TSISystemList.tsiSystemList)
				{
					// A TSI counts as taking part only when it is active and has an IP address;
					// the connect loop below uses the same test.
					if ((tsi.Active == true) && (tsi.IPAddress != null))
					{
						if (currentTSI == tsi)
						{
							isInNewList = true;
							break;
						}
					}
				}

				if (isInNewList == false)
					currentTSI.Disconnect(Utils.__FUNCTION__("InitTSICommsTask"), Utils.__LINE__());
			}

			// The connection menu and the backup-state toolbar are refreshed after the
			// disconnects, so they no longer show TSIs that were dropped.
			UpdateConnectionMenu();
			UpdateConnectedTSIBackupStateToolbar();

			/////////////////////////////////////////////////////////////////////
			// Set up for TSI configuration upload
			// We'll cycle thru the list of TSIs and if any are active and
			// don't have a current connection, make one.
			/////////////////////////////////////////////////////////////////////
			//
			foreach (TSISystem tsi in TSISystemList.tsiSystemList)
			{
				// Only TSIs that pass the same active-with-IP test are considered. Those already
				// holding a connected socket are left as they are.
				if ((tsi.Active == true) && (tsi.IPAddress != null))
				{
					///////////////////////////////////////////////////////////////////
					// If the TSI does not have any current connection to us
					// then set up to connect
					///////////////////////////////////////////////////////////////////
					//
					if ((tsi.TSISocket == null) || (tsi.TSISocket.IsConnected() == false))
					{
						// A TSI is connected when it has no socket yet, or when its socket reports
						// it is not connected.
						Trace.TraceEvent("Attempting to connect to TSI: " + tsi.Name + " to Upload Configuration");

						// The handler is removed and then added again, so repeated sends leave
						// exactly one subscription on the TSI and not one per send.
						tsi.OnConnectFailed -= new ConnectEventHandler(tsi_OnConnectFailed);
						tsi.OnConnectFailed += new ConnectEventHandler(tsi_OnConnectFailed);

						Utils.WriteDebugOutput06(string.Format("{0} {1} (AddConnection) {2} ", Utils.__FUNCTION__("InitTSICommsTask"), Utils.__LINE__(), tsi.IPAddress));
						// The TSI is registered as a current connection before Connect is called,
						// so the upload step lists it even while it is still connecting.
						currentTSIConnections.AddConnection(tsi);
						Utils.WriteDebugOutput24(string.Format("{0} {1} calling tsi.Connect() ", Utils.__FUNCTION__("InitTSICommsTask"), Utils.__LINE__()), true);
                        tsi.Connect(this, null, false);
					}
				}
			}
		}
		/// <summary>
		/// Builds one progress entry per current connection, resets backup status, builds the port
		/// map, then starts a firmware update and a background configuration send for each TSI. It
		/// ends by blocking on the modal progress dialog while those tasks run on the thread pool.
		/// </summary>
		private void InitTSIUploadTask()
		{
			// Every current connection is listed in the progress form, including ones that are
			// still connecting or have failed to connect.
			frmUploadProgress progressForm = new frmUploadProgress();
			List<TSISystem> currentConnections = currentTSIConnections.GetCurrentConnections();
			foreach (var connection in currentConnections)
			{
				// The progress fields on each connection's init-object message sender are reset,
				// so the dialog starts at 0 percent with a state taken from the socket.
				connection.scheduler.GetInitObject(null).messageSender.progressPercent = 0;
                // State mapping: a connected socket gives NONE, a socket still connecting gives
                // CONNECT_TSI, and anything else gives DISCONNECTED.
                if (connection.TSISocket.IsConnected())
                    connection.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.NONE;
                else if (connection.TSISocket.IsConnecting())
                    connection.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.CONNECT_TSI;
                else
                    connection.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.DISCONNECTED;
				progressForm.AddTSIUploadEntry(connection);
			}

			// The backup log and the failed-backup toolbar status from an earlier send are cleared
			// before new results come in.
			backupSessionLog.Clear();
			RemoveFailedBackupStatusInToolbar();

			///////////////////////////////////////////////////////////////
			// Build port to logical device mapping that has been set
			// up
			///////////////////////////////////////////////////////////////
			//
			PortDeviceList.BuildPortIdMap();

			// The port-to-device map is already built at this point, so every send task started
			// below reads the same mapping.
			foreach (TSISystem tsi in currentConnections)
			{
				// Each lambda captures its own local reference, so each task sends to the TSI it
				// was started for.
				TSISystem state = tsi;

                Utils.WriteDebugOutput20(string.Format("TSI4000 firmware upate for TSI {0} {1} {2} ", tsi.IPAddress, Utils.__FUNCTION__("InitTSIUploadTask"), Utils.__LINE__()), true);
                // The firmware update for a TSI is started on the UI thread before that TSI's
                // configuration task is queued.
                TsiFirmware.Update(tsi.IPAddress, this);

				// The configuration send runs off the UI thread. Progress is reported through the
				// message sender fields reset above, not through this call.
				Task.Factory.StartNew(() => SendTSIConfigurationTask(state));
			}

			// Modal: this method returns only after the progress dialog closes. The send tasks are
			// not awaited here.
			progressForm.ShowDialog();
		}
        #endregion

        #region Tally = Override = Macro and RCP Control Objects
        /// <summary>
        /// Validation runs on a background task while the modal validation dialog is shown. Only
        /// DialogResult.OK counts as passed, so closing the dialog any other way aborts the upload
        /// in InitTSICommsTask.
        /// </summary>
        private bool ValidateSession()
		{
            // The device configuration panel is refreshed before validation starts.
            UpdateDeviceConfigurationPanel();

            Task.Factory.StartNew(() => StartSessionValidation(this));

			sessionValidationForm = new frmSessionValidate();
			// Centers the dialog within mainFormControl. For example, a control 800 high and a
			// dialog 300 high give a Top of (800 - 300) / 2 = 250.
			sessionValidationForm.Top = (mainFormControl.Height - sessionValidationForm.Height) / 2;
			sessionValidationForm.Left = (mainFormControl.Width - sessionValidationForm.Width) / 2;
			DialogResult result = sessionValidationForm.ShowDialog();
			// sessionValidationForm refers to the dialog only while it is open and is null again
			// once ShowDialog returns.
			sessionValidationForm = null;

			// Focus goes back to the grid the user was editing, if there is one.
			if (currentGridView != null)
				currentGridView.Focus();

			return (result == DialogResult.OK);
		}
		#endregion

		#region Input Override Delegation (Non-Output Buttons, Split Buttons, ...)
		/// <summary>
		/// Schedules every legacy tally destination of one tally type on the given TSI's scheduler.
		/// Destinations are first gathered from all legacy tally areas, then each one is tagged by
		/// its position in that combined list.
		/// </summary>
		public static void SendLegacyTallyAreas(TSISystem tsi, string tallyTypeName)
		{

			/////////////////////////////////////////////////////////////////////////////////////////
			// Phase 1: Send Normal, Preview, Program Legacy Tally Areas
			/////////////////////////////////////////////////////////////////////////////////////////
			//

			List<Destination> destinations = new List<Destination>();

			foreach (TallyArea area in Tables.legacyTallyAreaList)
			{
				// Read-only areas are skipped unless Config.TransmitReadOnlyEntries is set. The
				// same rule is applied again to each entry inside an area.
				if (!area.ReadOnly || Config.TransmitReadOnlyEntries)
				{
					foreach (TallyAreaEntry entry in area._entryTable)
					{
						// The match is an exact, case-sensitive string comparison with the
						// requested tally type name.
						if (entry.TallyTypeName == tallyTypeName)
						{
							if (!entry.ReadOnly || Config.TransmitReadOnlyEntries)
							{
								foreach (Destination dest in entry._destinationList)
								{
									// A destination that appears under two matching entries is
									// added twice and so is scheduled twice, with two different
									// tags.
									destinations.Add(dest);
								}
							}
						}
					}
				}
			}

			string tagName;
			TallyTypeIndex tallyTypeIndex;
            // The index runs over the combined list, so numbering continues across areas. For
            // example, PGM entries holding 2 and then 1 destinations give the tags _PGM0, _PGM1
            // and _PGM2.
            for (int i = 0; i < destinations.Count; i++)
			{
                Destination dest = destinations[i];

				// "PGM" maps to PROGRAM_IDX and "PST" maps to PRESET_IDX. Any other name, null
				// included, is sent as a normal tally with the _NML prefix.
				if (tallyTypeName == "PGM")
				{
					tagName = "_PGM" + i.ToString();
					tallyTypeIndex = TallyTypeIndex.PROGRAM_IDX;
				}
				else if (tallyTypeName == "PST")
				{
					tagName = "_PST" + i.ToString();
					tallyTypeIndex = TallyTypeIndex.PRESET_IDX;
				}
				else
				{
					tagName = "_NML" + i.ToString();
					tallyTypeIndex = TallyTypeIndex.NORMAL_IDX;
				}

				tsi.scheduler.ScheduleUpdateTallyDestination(dest, tagName, tallyTypeIndex);
			}
		}
		#endregion

		#region Apply User Input

		/// <summary>
		/// A null device is ignored. Otherwise the text override is stored on the device, and the
		/// TSI configuration update is called with false and a TSIUpdate that pairs
		/// UpdateTSIStatusDeviceOverride with the device.
		/// </summary>
		public void ApplyTextOverrideAndUpdateTSI(UMDDevice umdDevice, string textOverride)
		{
			if (umdDevice != null)
			{
				umdDevice.ControlOverride = textOverride;
				UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIStatusDeviceOverride, umdDevice));
			}
		}
		/// <summary>
		/// A null device is ignored. Otherwise the user's raw expression is stored and the TSI
		/// configuration is updated for this device.
		/// </summary>
		public void ApplyRawControlAndUpdateTSI(UMDDevice umdDevice, string rawExpression)
		{
			if (umdDevice != null)
			{
				umdDevice.UserDefinedRawControl = rawExpression;
				// When the user clears the raw control (null or empty), the device's
				// UpdateRawExpression is called before the TSI update is sent.
				if (String.IsNullOrEmpty(umdDevice.UserDefinedRawControl))
					umdDevice.UpdateRawExpression();

				// Uses the object overload of UpdateTSIConfiguration, unlike the text override
				// above.
				UpdateTSIConfiguration((object)umdDevice);
			}
		}

		#endregion

		#region Output Monitor Layout Wall (monitorWallControl) and CP Layout Control (CPLayoutWall) Mouse Handlers
		/// <summary>
		/// Right-click handler for the output monitor wall. It does nothing while the wall is
		/// panning or has no layout. A hit on a display object selects it, sets the context menu's
		/// check marks and name, and shows the display-unit menu; a click on empty space shows the
		/// general layout menu.
		/// </summary>
		private void monitorWallControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (monitorWallControl.LayoutSource != null && monitorWallControl.PanLayout == false)
			{
				LayoutGrid gridControl = monitorWallControl.LayoutSource;
				if (e.Button == MouseButtons.Right)
				{
					// Drag-select and drag-objects modes are turned off, so the right click does
					// not continue a drag started earlier.
					gridControl.DragSelectMode = false;
					gridControl.DragObjectsMode = false;

					// The virtual location is used for hit testing in layout space. The
					// control-relative point is kept for placing the context menu.
					this.virtualMouseLocation = monitorWallControl.GetVirtualMouseLocation(e);
					absoluteMouseLocation = new Point(e.X, e.Y);

					LayoutObject layoutObject = gridControl.Contains(virtualMouseLocation);
					if (layoutObject != null)
					{
						gridControl.UnselectAll();
						gridControl.SelectObject(layoutObject);
						monitorWallControl.Invalidate();

						// For a single display, the menu acts on the display itself. Without an
						// assigned UMD device, Unassign is disabled, while Delete stays enabled.
						if (layoutObject is DisplayObject)
						{
							DisplayObject displayObject = (DisplayObject)layoutObject;
							UpdateBelowDisplayContext(displayObject.TextIsBelow);
							UpdateTallyTextSizeContext(displayObject.TallyTextSize);

							if (layoutObject.ReferencedObject != null)
							{
								layoutMenuObject = layoutObject;
								UMDDevice umdDevice = (UMDDevice)layoutObject.ReferencedObject;
								displayNameMenuItem.Text = umdDevice.Name;
								unassignUMDMonitorMenuItem.Enabled = true;
								deleteUMDMonitorMenuItem.Enabled = true;
							}
							else
							{
								displayNameMenuItem.Text = "< Not assigned >";
								unassignUMDMonitorMenuItem.Enabled = false;
								deleteUMDMonitorMenuItem.Enabled = true;
							}
						}
						else if (layoutObject is Quad16x9Object)
						{
							Quad16x9Object quadObj = (Quad16x9Object)layoutObject;
							for (int i = 0; i < quadObj.TotalObjects; i++)
							{
								if (quadObj.GetContainerItem(i).displayObject.Contains(virtualMouseLocation))
								{
									layoutMenuObject = quadObj.GetContainerItem(i).displayObject;
									DisplayObject displayObj = quadObj.GetContainerItem(i).displayObject;
									UMDDevice umdDevice = (UMDDevice)quadObj.GetContainerItem(i).displayObject.ReferencedObject;
									UpdateBelowDisplayContext(displayObj.TextIsBelow);
									UpdateTallyTextSizeContext(displayObj.TallyTextSize);
									if (umdDevice != null)
									{
										displayNameMenuItem.Text = umdDevice.Name;
										unassignUMDMonitorMenuItem.Enabled = true;
										deleteUMDMonitorMenuItem.Enabled = true;
									}
									else
									{
										displayNameMenuItem.Text = "< Not assigned >";
										unassignUMDMonitorMenuItem.Enabled = false;
										deleteUMDMonitorMenuItem.Enabled = true;
									}

									break;
								}
							}
						}
						// The display-type check mark comes from the outer object, so a quadrant
						// hit still shows the quad type as checked.
						UpdateDisplayTypeContext(layoutObject.LayoutObjectType);
						displayUnitContextMenu.Show(monitorWallControl, absoluteMouseLocation);
					}
					else
					{
						layoutContextMenu.Show(monitorWallControl, absoluteMouseLocation);
					}
				}
			}
		}

		/// <summary>
		/// Left double click on a monitor wall display opens the UMD override editor for the device
		/// under the mouse. It applies only the fields that changed, and the configured override
		/// method decides which fields those can be.
		/// </summary>
		private void monitorWallControl_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (monitorWallControl.LayoutSource != null && monitorWallControl.PanLayout == false)
			{
				LayoutGrid gridControl = monitorWallControl.LayoutSource;
				if (e.Button == MouseButtons.Left)
				{
					gridControl.DragSelectMode = false;
					gridControl.DragObjectsMode = false;

					this.virtualMouseLocation = monitorWallControl.GetVirtualMouseLocation(e);
					// The screen position of the cursor is used here, not the event's
					// control-relative point, because the editor is placed with a manual start
					// position.
					absoluteMouseLocation = new Point(MousePosition.X, MousePosition.Y);

					LayoutObject layoutObject = gridControl.Contains(virtualMouseLocation);
					if (layoutObject != null)
					{
						gridControl.UnselectAll();
						gridControl.SelectObject(layoutObject);
						monitorWallControl.Invalidate();

						if (layoutObject is DisplayObject)
						{
							if (layoutObject.ReferencedObject != null)
							{
								layoutMenuObject = layoutObject;
								DisplayObject displayObject = (DisplayObject)layoutObject;
								// The display section under the mouse selects which UMD device at
								// this port and TSI serial number is edited.
								int displaySection = displayObject.GetSelectedSection(virtualMouseLocation);

								// get umd assigned to tsi position
								UMDDevice umdDevice = (UMDDevice)layoutObject.ReferencedObject;
								UMDDevice containedUmdDeviceInfo = Tables.GetUMDDevice(umdDevice.Port, umdDevice.SerialNumberOnTSI, displaySection);

								// search display object for a umd device, this callback might be for a monitor in direct control (dual/triple/quad)
								if(containedUmdDeviceInfo == null && displayObject is NoDisplay)
								{
									// For a NoDisplay with no device in the hit section, sections
									// 3, 2 and 1 are tried in that order, and the first device
									// found is used.
									for (int idx = 3; idx >= 1; idx--)
									{
										containedUmdDeviceInfo = Tables.GetUMDDevice(umdDevice.Port, umdDevice.SerialNumberOnTSI, idx);
										if (containedUmdDeviceInfo != null)
											break;
									}
								}

								if (containedUmdDeviceInfo != null)
								{
									// make sure form is disposed before opening next form
									if (rawOverrideForm != null && rawOverrideForm.IsDisposed == false)
										rawOverrideForm.Dispose();

									// Any earlier editor that has not been disposed is disposed
									// first, so only one editor instance is alive at a time.
									rawOverrideForm = new frmUMDOverride(Config.DisplayObjectOverrideMethod, containedUmdDeviceInfo);

									// position and size the raw override editor
									rawOverrideForm.StartPosition = FormStartPosition.Manual;
									int left = absoluteMouseLocation.X;
									int top = absoluteMouseLocation.Y;
									// Keeps the editor inside the form's width and height. For
									// example, with left 1700, editor width 400 and form width
									// 1920, 1700 + 400 >= 1920, so left becomes 1920 - 400 -
									// MACRO_EDITOR_TAB. The vertical check works the same way.
									if ((left + rawOverrideForm.Width) >= this.Width)
										left = (this.Width - rawOverrideForm.Width) - MACRO_EDITOR_TAB;
									if ((top + rawOverrideForm.Height) >= this.Height)
										top = (this.Height - rawOverrideForm.Height) - MACRO_EDITOR_TAB;
									rawOverrideForm.Location = new Point(left, top);

									DialogResult rawOverrideFormResult = rawOverrideForm.ShowDialog(this);

									// A Cancel result or an editor disposed during the dialog
									// discards all edits.
									if (!rawOverrideForm.IsDisposed && rawOverrideFormResult != DialogResult.Cancel)
									{
										if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.TEXT_OVERRIDE)
										{
											// A field is applied only when it differs from the
											// device's current value, so an unchanged OK sends
											// nothing to the TSI.
											if (rawOverrideForm.UserTextOverride != containedUmdDeviceInfo.ControlOverride)
												ApplyTextOverrideAndUpdateTSI(containedUmdDeviceInfo, rawOverrideForm.UserTextOverride);
										}
										else if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.RAW_CONTROL)
										{
											if (rawOverrideForm.UserRawControl != containedUmdDeviceInfo.UserDefinedRawControl)
												ApplyRawControlAndUpdateTSI(containedUmdDeviceInfo, rawOverrideForm.UserRawControl);
										}
										else if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.TEXT_AND_RAW_CONTROL)
										{
											if (rawOverrideForm.UserTextOverride != containedUmdDeviceInfo.ControlOverride)
												ApplyTextOverrideAndUpdateTSI(containedUmdDeviceInfo, rawOverrideForm.UserTextOverride);

											if (rawOverrideForm.UserRawControl != containedUmdDeviceInfo.UserDefinedRawControl)
												ApplyRawControlAndUpdateTSI(containedUmdDeviceInfo, rawOverrideForm.UserRawControl);
										}
									}
								}
							}
						}
						else if (layoutObject is Quad16x9Object)
						{
							// In the quad branch, each early exit ends the quadrant search. A hit
							// quadrant with no device lets the loop keep checking the remaining
							// quadrants.
							Quad16x9Object quadObj = (Quad16x9Object)layoutObject;
							for (int i = 0; i < quadObj.TotalObjects; i++)
							{
								if (quadObj.GetContainerItem(i).displayObject.Contains(virtualMouseLocation))
								{
									layoutMenuObject = quadObj.GetContainerItem(i).displayObject;
									DisplayObject displayObj = quadObj.GetContainerItem(i).displayObject;
									UMDDevice umdDevice = (UMDDevice)quadObj.GetContainerItem(i).displayObject.ReferencedObject;
									if (umdDevice != null)
									{
										// make sure form is disposed before opening next form
										if (rawOverrideForm != null && rawOverrideForm.IsDisposed == false)
											rawOverrideForm.Dispose();
										rawOverrideForm = new frmUMDOverride(Config.DisplayObjectOverrideMethod, umdDevice);

										// position and size the raw override editor
										rawOverrideForm.StartPosition = FormStartPosition.Manual;
										int left = absoluteMouseLocation.X;
										int top = absoluteMouseLocation.Y;
										if ((left + rawOverrideForm.Width) >= this.Width)
											left = (this.Width - rawOverrideForm.Width) - MACRO_EDITOR_TAB;
										if ((top + rawOverrideForm.Height) >= this.Height)
											top = (this.Height - rawOverrideForm.Height) - MACRO_EDITOR_TAB;
										rawOverrideForm.Location = new Point(left, top);

										DialogResult rawOverrideFormResult = rawOverrideForm.ShowDialog(this);

										// Cancel or a disposed editor leaves the loop without
										// applying anything.
										if (rawOverrideForm.IsDisposed || rawOverrideFormResult == DialogResult.Cancel)
											break;

										if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.TEXT_OVERRIDE)
										{
											if (rawOverrideForm.UserTextOverride == umdDevice.ControlOverride)
												break;

											ApplyTextOverrideAndUpdateTSI(umdDevice, rawOverrideForm.UserTextOverride);
										}
										else if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.RAW_CONTROL)
										{
											if (rawOverrideForm.UserRawControl == umdDevice.UserDefinedRawControl)
												break;

											ApplyRawControlAndUpdateTSI(umdDevice, rawOverrideForm.UserRawControl);
										}
										else if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.TEXT_AND_RAW_CONTROL)
										{
											if (rawOverrideForm.UserTextOverride != umdDevice.ControlOverride)
                                                ApplyTextOverrideAndUpdateTSI(umdDevice, rawOverrideForm.UserTextOverride);

											if (rawOverrideForm.UserRawControl != umdDevice.UserDefinedRawControl)
                                                ApplyRawControlAndUpdateTSI(umdDevice, rawOverrideForm.UserRawControl);
                                        }

										// After the first quadrant with a device has been edited,
										// the search stops.
										break;
                                    }
								}
							}
						}
					}
				}
			}
		}
		#endregion

		#region RCP Control Panel Wall Handlers
		/// <summary>
		/// Forwards a click on a control-panel layout wall to the panel object under the mouse. The
		/// object's VirtualMouseLocation is set before the forward, so the handler receives both
		/// the layout-space point and the original event.
		/// </summary>
		private void RCPLayoutWall_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			/////////////////////////////////////////////////
			// Layout control needs real mouse click as well 
			// as virtual mouse click
			/////////////////////////////////////////////////
			//
			Point mousePosition = ((MonitorWallControl)sender).GetVirtualMouseLocation(e);

			if (((MonitorWallControl)sender).LayoutSource != null)
			{
				LayoutObject selectedObject = ((MonitorWallControl)sender).LayoutSource.Contains(mousePosition);
				if (selectedObject != null)
				{
					// Define who (virtual mouse) the selected object is
					selectedObject.VirtualMouseLocation = mousePosition;

					if (selectedObject != null)
					{
						// Type checks are done in this order and only the first match handles the
						// click. Objects of any other type ignore it.
						if (selectedObject is LCPProfileObject)
						{
							((LCPProfileObject)selectedObject).OnMouseClick(sender, e);
						}
						else if (selectedObject is LCPPanelObject)
						{
							((LCPPanelObject)selectedObject).OnMouseClick(sender, e);
						}
						else if (selectedObject is _PanelObject)
						{
							((_PanelObject)selectedObject).OnMouseClick(sender, e);
						}
					}
				}
			}
		}

		/// <summary>
		/// Pops up the RCP Button Properties window in response to a double
		/// click event on an RCP Button
		/// </summary>
		private void RCPLayoutWall_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            // Double clicks are ignored while buttons are being reordered into groups.
            if (!((CPLayoutControl)sender).ReOrderGroupFlag)
            {
                ((CPLayoutControl)sender).DragOverButtons = false;

                if (e.Button == MouseButtons.Left && ((CPLayoutControl)sender).LayoutSource != null)
                {
                    Point virtualMouseLocation = ((CPLayoutControl)sender).GetVirtualMouseLocation(e);
                    LayoutObject panelObject = ((CPLayoutControl)sender).LayoutSource.Contains(virtualMouseLocation);
                    LayoutObject layoutObject = panelObject;

                    if (panelObject != null)
                    {
                        // Only RCP panels respond. If an RCP button sits under the mouse, its
                        // properties dialog opens, and a Yes result marks the session modified.
                        if (layoutObject is RCPPanelObject)
                        {
                            object referencedObject = layoutObject.ReferencedObject;
                            RCPButtonOverlay buttonOverlay = (RCPButtonOverlay)((_PanelObject)layoutObject).GetButtonOverlay(virtualMouseLocation);
                            if (buttonOverlay.RcpPanelButton != null)
                            {
                                frmRCPButtonProperties rcpButtonForm = new frmRCPButtonProperties((_PButton)buttonOverlay.RcpPanelButton);
                                if (rcpButtonForm.ShowDialog() == DialogResult.Yes)
                                    SetModifiedSession(true);
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Handles a drop on the control-panel layout wall. The dragged tree nodes are turned into
		/// a DragDropObject, and what happens next depends on the object under the mouse and on the
		/// button selection. Whenever a panel handler reports the drop as used, the session is
		/// marked modified.
		/// </summary>
		private void RCPLayoutWall_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			bool isDropConsumed = false;
			((CPLayoutControl)sender).DragOverButtons = false;

			if (((CPLayoutControl)sender).LayoutSource != null)
			{
				// The drop point arrives in screen coordinates. It is converted to control
				// coordinates for the panel handlers and to virtual coordinates for hit testing.
				System.Drawing.Point mouseLoc = ((CPLayoutControl)sender).PointToClient(new Point(e.X, e.Y));
				System.Drawing.Point virtualMouseLoc = ((CPLayoutControl)sender).GetVirtualMouseLocation(mouseLoc.X, mouseLoc.Y);

				/////////////////////////////////////////////////////////
				// Get associated layout object at the current mouse position.
				// If it is an RCP panel, select the button that is closest to
				// the mouse click position
				/////////////////////////////////////////////////////////
				//
				LayoutObject panelObject;
				string[] formats = e.Data.GetFormats();
				// Only the first data format offered is read, and its payload is used as a list of
				// tree nodes.
				if (e.Data.GetDataPresent(formats[0], false))
				{
					List<System.Windows.Forms.TreeNode> dropList = (List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);
					DragDropObject dragDropObject = BuildDragDropRequest(dropList);

					// An empty request is ignored. The type of the first reference stands for the
					// whole drop when devices are placed on empty space.
					if (dragDropObject != null && dragDropObject.ObjectCount > 0)
					{
						DragDropObjectType dragObjectType = dragDropObject.Reference[0].type;

						if ((panelObject = ((CPLayoutControl)sender).LayoutSource.Contains(virtualMouseLoc)) != null)
						{
							// On an LCP profile, a drop onto a selected button looks up the
							// matching group without a button overlay. A drop onto an unselected
							// button passes the overlay to the lookup. Either way the group found
							// is updated in OVERWRITE mode.
							if (panelObject is LCPProfileObject)
							{
								_ = panelObject.ReferencedObject;
								LCPProfileObject lCPProfileObject = (LCPProfileObject)panelObject;
								_ButtonOverlay mouseOverButtonOverlay = lCPProfileObject.GetButtonOverlay(virtualMouseLoc);
								if (lCPProfileObject.SelectedButtons().Contains(mouseOverButtonOverlay))
								{
									_PanelObject.LCPGroup matchingGroup = lCPProfileObject.LCPButtonGroupList.FindLcpGroup(lCPProfileObject, dragDropObject.Reference, null);
									if (matchingGroup != null)
									{
										matchingGroup.UpdateGroup(lCPProfileObject, mouseOverButtonOverlay, dragDropObject.Reference, _PanelObject.LCPGroup.DropMode.OVERWRITE);
									}
								}
								else
								{
									_PanelObject.LCPGroup matchingGroup = lCPProfileObject.LCPButtonGroupList.FindLcpGroup(lCPProfileObject, dragDropObject.Reference, mouseOverButtonOverlay);
									if (matchingGroup != null)
										matchingGroup.UpdateGroup(lCPProfileObject, mouseOverButtonOverlay, dragDropObject.Reference, _PanelObject.LCPGroup.DropMode.OVERWRITE);
								}
							}
							else if ((panelObject is RCPPanelObject) || (panelObject is LCPPanelObject))
							{
								object referencedObject = panelObject.ReferencedObject;

								_PanelObject panel = (_PanelObject)panelObject;
								_ButtonOverlay buttonOverlay = panel.GetButtonOverlay(virtualMouseLoc);

								// A drop onto a selected button goes to the selected buttons of
								// every panel on the wall. The results are OR'd, so one panel
								// accepting is enough to mark the session modified.
								if(panel.SelectedButtons().Contains(buttonOverlay))
								{
									foreach (LayoutObject c in ((CPLayoutControl)sender).LayoutSource.GridObjects)
									{
										if (c is _PanelObject)
										{
											isDropConsumed |= c.OnDragDropToSelectedObjects(sender, mouseLoc.X, mouseLoc.Y, dragDropObject, ref referencedObject);
										}
									}
								}
								else if (buttonOverlay.PButton != null && buttonOverlay.PButton.Group != null)
								{
									// A button that is in a group, or still carries an assigned
									// LCP group, passes the drop to the grouped handler, so the
									// other buttons in the group get the same resource.
									isDropConsumed = panelObject.OnDragDropToGroupedObjects(sender, mouseLoc.X, mouseLoc.Y, dragDropObject, ref referencedObject);
								}
								else if (buttonOverlay.PButton != null && buttonOverlay.PButton.AssignedLcpGroup != null)
								{
									// If a button has a group assigned to it
									// but is no longer in the gorup, then update
									// all remaining buttons in the group with the new resource
									isDropConsumed = panelObject.OnDragDropToGroupedObjects(sender, mouseLoc.X, mouseLoc.Y, dragDropObject, ref referencedObject);
								}
								else
								{
									// A drop on a plain, ungrouped and unselected button only
									// changes that panel.
									isDropConsumed = panelObject.OnDragDrop(sender, mouseLoc.X, mouseLoc.Y, dragDropObject, ref referencedObject);
								}
							}
							else
							{
								MessageBox.Show("Invalid drop object for this target", "Drag/Drop error", MessageBoxButtons.OK, MessageBoxIcon.Information);
							}
						}
						else if (panelObject is LCPProfileObject || panelObject is LCPPanelObject)
						{
							MessageBox.Show("Please select one or more buttons before assigning a resource", "Drag/Drop error", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else if (dragObjectType == DragDropObjectType.RCP_DEVICE)
						{
							foreach (TargetReferenceObject refObj in dragDropObject.Reference)
							{
								if (refObj.reference is RCPDevice)
								{
									if (((CPLayoutControl)sender).GetRCPPanelObject((RCPDevice)refObj.reference) == null)
									{
										// insert device at drop location
										CameraDelegationPanel cameraDelegationPanel = new CameraDelegationPanel(this.CPLayoutWall, (RCPLayout)this.CPLayoutWall.GetCurrentRCPLayout(), (RCPDevice)refObj.reference, GetLargestRCPPanelID() + 1, virtualMouseLoc.X / MACRO_EDITOR_TAB, virtualMouseLoc.Y / MACRO_EDITOR_TAB);

										// find free spot in layout
										System.Drawing.Point freeLayoutLocation = ((CPLayoutControl)sender).LayoutSource.FindFreeVerticalSpot(cameraDelegationPanel);

										// position panel in layout
										cameraDelegationPanel.Left = freeLayoutLocation.X * MACRO_EDITOR_TAB;
										cameraDelegationPanel.Top = freeLayoutLocation.Y * MACRO_EDITOR_TAB;

										// add to list
										((CPLayoutControl)sender).LayoutSource.AddLayoutObject(cameraDelegationPanel);
										isDropConsumed = true;
									}
									else
									{
										MessageBox.Show("RCP device " + ((RCPDevice)refObj.reference).Name + " has already been assigned to a panel within the Remote Control Panel Layout",
											"RCP Device Exists", MessageBoxButtons.OK, MessageBoxIcon.Information);
									}
								}
							}
							((CPLayoutControl)sender).UpdateTotalControlSize();
						}
					}
				}
			}

			// Session was modified successfully
			if (isDropConsumed)
				SetModifiedSession(true);
		}

		/// <summary>
		/// Retrieve the RCP Layout Control Panel Wall highest panel ID
		/// </summary>
		private int GetLargestRCPPanelID()
		{
			// get the largest in the list
			return rcpLayoutControl.GetCurrentRCPLayout().GetLargestPanelID(); ;
		}

		/// <summary>
		/// Gives the largest panel ID in the current LCP panel layout.
		/// </summary>
		private int GetLargestLCPPanelID()
		{
			// get the largest in the list
			return lcpPanelLayoutControl.GetCurrentLCPLayout().GetLargestPanelID(); ;
		}
		
		/// <summary>
		/// Gives the largest panel ID in the current LCP profile layout; it uses the profile layout
		/// control, not the panel one.
		/// </summary>
		private int GetLargestLCPProfileID()
		{
			// get the largest in the list
			return lcpProfileLayoutControl.GetCurrentLCPLayout().GetLargestPanelID(); ;
		}

		/// <summary>
		/// Keeps drag feedback up to date while something is dragged over the wall. Over a panel,
		/// the other panels lose their mouse-over highlights and the hovered panel gets a chance to
		/// highlight targets. Over empty space, all group and mouse-over highlights and the hover
		/// state are cleared. The wall is repainted in both cases.
		/// </summary>
		private void RCPLayoutWall_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			((CPLayoutControl)sender).DragOverButtons = false;
			LayoutGrid gridControl = ((CPLayoutControl)sender).LayoutSource;

			if (gridControl != null)
			{
				System.Drawing.Point mouseLoc = ((CPLayoutControl)sender).PointToClient(new Point(e.X, e.Y));
				System.Drawing.Point virtualMouseLoc = ((CPLayoutControl)sender).GetVirtualMouseLocation(mouseLoc.X, mouseLoc.Y);

				LayoutObject panelObject;
				if ((panelObject = gridControl.Contains(virtualMouseLoc)) != null)
				{
					gridControl.UnselectAll();
					foreach (LayoutObject layoutObject in gridControl.GridObjects)
					{
						// The hovered panel itself is skipped, so its highlight stays while the
						// mouse moves inside it.
						if (layoutObject is _PanelObject && layoutObject != panelObject)
						{
							((_PanelObject)layoutObject).UnhighlightMouseOverButtons();
						}
					}

					string[] formats = e.Data.GetFormats();
					if (e.Data.GetDataPresent(formats[0], false))
					{
						List<System.Windows.Forms.TreeNode> dropList = (List<System.Windows.Forms.TreeNode>)e.Data.GetData(formats[0]);
						DragDropObject dragDropObject = BuildDragDropRequest(dropList);
						((CPLayoutControl)sender).DragOverButtons = true;

						// The request is rebuilt on every drag-over event, and the panel receives
						// virtual coordinates.
						panelObject.OnDragOver(sender, virtualMouseLoc.X, virtualMouseLoc.Y, dragDropObject);
					}
				}
				else
				{
					gridControl.UnselectAll();
					foreach (LayoutObject layoutObject in gridControl.GridObjects)
					{
						if (layoutObject is _PanelObject)
						{
							((_PanelObject)layoutObject).UnhighlightAssignedGroupButtons();
							((_PanelObject)layoutObject).UnhighlightMouseOverButtons();
						}
					}

					((CPLayoutControl)sender).MouseOverGroup = null;
					((CPLayoutControl)sender).MouseOverSelection = false;
				}
				((CPLayoutControl)sender).Invalidate();
			}

		}

		private void RCPLayoutWall_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
            // While groups are being reordered, every drag is refused. Otherwise DoDragAcceptance
            // receives e by reference together with the list of accepted source type names.
            if (((CPLayoutControl)sender).ReOrderGroupFlag == false)
			{
				DoDragAcceptance(ref e, new string[] {  "GlobalExpression", "GPIExpression", "RCPLEDExpression", "UMDExpression", "OutputControlExpression", 
														"ResourceItemIn", "InputDefinition", "Source", "Destination",
														"RCPDevice", "RCPMacro", "TallyArea", "TallyType", "GPIInput", "RCPButtonGroups", "PortsRTR", "LCPDevice", 
														"LcpPanelsNode", "LcpProfilesNode"
                                                      }
				);

			}
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Clears the drag-over flag and the selection, so no highlight remains after the drag
		/// leaves the wall.
		/// </summary>
		private void RCPLayoutWall_DragLeave(object sender, EventArgs e)
		{
			((CPLayoutControl)sender).DragOverButtons = false;

			if (((CPLayoutControl)sender).LayoutSource != null)
			{
				((CPLayoutControl)sender).LayoutSource.UnselectAll();
				((CPLayoutControl)sender).Invalidate();
			}
		}

		#endregion

		#region Output Monitor Layout Context Menu Items
		/// <summary>
		/// Above and below are kept mutually exclusive: exactly one of the two items is checked.
		/// </summary>
		private void UpdateBelowDisplayContext(bool textIsBelow)
		{
			belowDisplayMenuItem.Checked = textIsBelow;
			aboveDisplayMenuItem.Checked = !belowDisplayMenuItem.Checked;
		}

		/// <summary>
		/// All six display-type items are cleared first. A type that is not listed below leaves
		/// none of them checked.
		/// </summary>
		private void UpdateDisplayTypeContext(LayoutObjectType displayType)
		{
			// Clear all
			ToolStripMenuItem[] tsiArray = new ToolStripMenuItem[] { noneDisplayMenuItem, single16x9DisplayMenuItem, singleDisplayMenuItem, dualDisplayMenuItem, tripleDisplayMenuItem, quad16x9DisplayMenuItem };
			foreach (var tsRef in tsiArray)
				tsRef.Checked = false;

			if (displayType == LayoutObjectType.UMD_NONE)
				noneDisplayMenuItem.Checked = true;
			else if (displayType == LayoutObjectType.UMD_SINGLE_16x9)
				single16x9DisplayMenuItem.Checked = true;
			else if (displayType == LayoutObjectType.UMD_SINGLE_4x3)
				singleDisplayMenuItem.Checked = true;
			else if (displayType == LayoutObjectType.UMD_DUAL_4x3)
				dualDisplayMenuItem.Checked = true;
			else if (displayType == LayoutObjectType.UMD_TRIPLE_4x3)
				tripleDisplayMenuItem.Checked = true;
			else if (displayType == LayoutObjectType.UMD_QUAD_16x9)
				quad16x9DisplayMenuItem.Checked = true;
		}

		/// <summary>
		/// Each size item is checked only when it matches, and ENTIRE_DISPLAY is shown on the
		/// Custom item.
		/// </summary>
		private void UpdateTallyTextSizeContext(DisplayObject.TallySize tallySize)
		{
			normalToolStripMenuItem.Checked = (tallySize == DisplayObject.TallySize.NORMAL);
			largerToolStripMenuItem.Checked = (tallySize == DisplayObject.TallySize.LARGER);
			largestToolStripMenuItem.Checked = (tallySize == DisplayObject.TallySize.LARGEST);
			customToolStripMenuItem.Checked = (tallySize == DisplayObject.TallySize.ENTIRE_DISPLAY);
		}
		#endregion
	}
}
