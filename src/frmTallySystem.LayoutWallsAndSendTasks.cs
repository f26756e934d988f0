/*
 * Sends the tally configuration to TSI systems and handles mouse and drag-and-drop input on the
 * monitor wall and control-panel layouts. A send starts at sendTSIMenuItem_Click, which can save
 * and publish a remote session update. Otherwise it calls InitTSIConfigurationTask:
 * InitTSICommsTask validates the session and opens the needed connections, then InitTSIUploadTask
 * starts one background send per connection behind a modal progress dialog. The two steps share
 * the tsiCommsAborted flag. The monitor wall handlers hit-test in layout coordinates, select the
 * object under the cursor and open a context menu or the override dialog, whose changes are
 * applied through ApplyTextOverrideAndUpdateTSI and ApplyRawControlAndUpdateTSI. The control-panel
 * handlers forward clicks and drops to panel objects and mark the session modified when a drop
 * changed a button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TallyConsoleApplication.Communication;
using TallyConsoleApplication.Properties;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Set by InitTSICommsTask and read by InitTSIConfigurationTask right after it returns. It
        /// is reset to false at the start of every comms run, so an abort from an earlier send does
        /// not block the next one.
        /// </summary>
        private bool tsiCommsAborted = false;

        private void SendRemoteSession()
        {
            
        }

        /// <summary>
        /// Schedules the destinations of the legacy tally areas for a given Tally Type.
        /// </summary>
        /// <param name="tsi"></param>
        /// <param name="tallyTypeName"></param>
        public static void SendLegacyTallyAreas(TSISystem tsi, string tallyTypeName)
        {
            // Destinations are gathered in area order, then entry order, then destination order.
            // No duplicates are removed: a destination listed under two matching entries is
            // scheduled twice, under two table names.
            List<Destination> destinationList = new List<Destination>();
            // Build the desination list.

            foreach (TallyArea tallyArea in Tables.legacyTallyAreaList)
            {
                // A read-only area is skipped as a whole, along with all its entries, unless the
                // configuration allows read-only entries to be sent.
                if (tallyArea.ReadOnly && !Config.TransmitReadOnlyEntries) continue;
                foreach (TallyAreaEntry tallyAreaItem in tallyArea._entryTable)
                {
                    // The type match uses ordinary string equality, so it is case-sensitive: an
                    // entry typed "pgm" does not match "PGM".
                    if (tallyAreaItem.TallyTypeName != tallyTypeName) continue;
                    // Read-only entries are filtered one by one as well, so a writable area can
                    // still hold entries that are left out.
                    if (tallyAreaItem.ReadOnly && !Config.TransmitReadOnlyEntries) continue;
                    foreach (Destination destination in tallyAreaItem._destinationList) destinationList.Add(destination);
                }
            }

            // tableName and tindex are always assigned in one of the three branches before each
            // use inside the loop.
            string tableName;
            TallyTypeIndex tindex;
            // The index i runs over the flattened list, so the table-name numbering is global
            // across all areas and does not restart per area. If nothing matched, the loop never
            // runs and nothing is scheduled.
            for (int i = 0; i < destinationList.Count; i++)
            {
                Destination destination = destinationList[i];
                // Any type name other than "PGM" or "PST" falls through to the normal branch. For
                // example, with tallyTypeName "PST" and i = 2, the table name is "_PST2" with
                // PRESET_IDX, and "AUX" with i = 0 gives "_NML0" with NORMAL_IDX.
                if ("PGM" == tallyTypeName)
                {
                    tableName = "_PGM" + i.ToString();
                    tindex = TallyTypeIndex.PROGRAM_IDX;
                }
                else if ("PST" == tallyTypeName)
                {
                    tableName = "_PST" + i.ToString();
                    tindex = TallyTypeIndex.PRESET_IDX;
                }
                else
                {
                    tableName = "_NML" + i.ToString();
                    tindex = TallyTypeIndex.NORMAL_IDX;
                }
                // Scheduling only queues the update on this TSI's scheduler; this method does not
                // wait for it to be sent.
                tsi.scheduler.ScheduleUpdateTallyDestination(destination, tableName, tindex);
            }
        }

        /// <summary>
        /// Displays the session validation dialog.
        /// </summary>
        /// <returns></returns>
        private bool ValidateSession()
        {
            // The device configuration panel is refreshed with null before validation starts, so
            // validation runs without a selected device shown there.
            UpdateDeviceConfigurationPanel(null);

            // Validation runs on a thread-pool task while the UI thread goes on to build and show
            // the modal dialog below. The returned task is not awaited.
            var test = Task.Factory.StartNew(() => { StartSessionValidation(this); });

            // The dialog is kept in the sessionValidationForm field only for as long as it is
            // shown. The field is cleared as soon as ShowDialog returns, so it is null whenever no
            // validation dialog is up.
            sessionValidationForm = new frmSessionValidate();
            // The dialog is centred on mainFormControl. For example, a control 800 high and a
            // dialog 300 high give Top = (800 - 300) / 2 = 250.
            sessionValidationForm.Top = (mainFormControl.Height - sessionValidationForm.Height) / 2;
            sessionValidationForm.Left = (mainFormControl.Width - sessionValidationForm.Width) / 2;

            var dlgResult = sessionValidationForm.ShowDialog();
            sessionValidationForm = null;
            // Focus goes back to the grid view the user was working in, if there is one.
            if (currentGridView != null)
            {
                currentGridView.Focus();
            }
            // Only an OK result counts as a passed validation; closing the dialog in any other way
            // makes InitTSICommsTask abort the send.
            return dlgResult == DialogResult.OK;
        }

        /// <summary>
        /// Invokes all the dialogs to send TSI Configuration.
        /// </summary>
        /// <param name="sender">Object sender.</param>
        /// <param name="e">Parameters related to this event.</param>
        /// <see cref="Button.Click"/>
        /// <see cref="frmTallySystem.InitTSIConfigurationTask()"/>
        private void sendTSIMenuItem_Click(object sender, EventArgs e)
        {
            // When the saved session file is to be uploaded, the session is saved first, so every
            // later branch works with the saved state.
            if (Config.SendCFGToRedis && Config.UploadTc2FileOnConfigSend)
            {
                _saveToolStripMenuItem_Click(sender, e, false, false, false);
            }

            // Redis kick-off only, when flagged to publish the load on save
            if (Config.SendCFGToRedis && Config.PublishLoadOnSaveOnConfigSend)
            {
                // In publish-on-save mode the remote session update is the whole send. Nothing
                // goes directly to the TSI systems, and the restart check below is not reached.
                PublishRemoteSessionLoadOnSaveCommand();
                SendRemoteSessionUpdate(this, false, false);
                return;
            }

            // otherwise - send the configuration unless the saved file is uploaded and a TSI restart is required
            if (!Config.SendCFGToRedis || !Config.UploadTc2FileOnConfigSend || !Session.RequiresTSIRestart)
            {
                // The full-update flag is set before the task chain starts, so the send tasks see
                // that this is a full configuration upload.
                isFullTSIUpldate = true;
                InitTSIConfigurationTask();
            }

            // In this case the configuration reaches the TSI only through the uploaded file, so
            // the remote update is sent with its first flag set to true instead of a direct send.
            if (Config.SendCFGToRedis && Config.UploadTc2FileOnConfigSend && Session.RequiresTSIRestart)
            {
                // the saved file is uploaded and a TSI restart is required
                SendRemoteSessionUpdate(this, true, false);
            }
        }

        /// <summary>
        /// The two steps must run in this order: the upload step takes its list of TSI systems from
        /// the connections that the comms step has just added.
        /// </summary>
        private void InitTSIConfigurationTask()
        {
            // First, make sure we are connected to all TSI systems we want to be connected to
            InitTSICommsTask();
            // The comms step sets this flag when no TSI is active or session validation fails; no
            // upload dialog is shown then. Connections started by the comms step may still be
            // connecting when the upload step begins, and the upload dialog shows them in a
            // connecting state.
            if (tsiCommsAborted) return;

            // Then, update the firmware and send the configuration to the connected TSI systems
            InitTSIUploadTask();
        }

        /// <summary>
        /// Prepares connections for an upload in this order: validate the session if configured,
        /// drop connections that are no longer wanted, refresh the connection menu and backup
        /// toolbar, then start connecting every active TSI that has an address and is not yet
        /// connected.
        /// </summary>
        private void InitTSICommsTask()
        {
            // Clearing the flag first means every return path below starts from a clean state, and
            // only the two abort paths set it.
            tsiCommsAborted = false;
            // Unselect the current cell of every grid view.
            foreach (DynamicTableGridView gridView in gridViewList)
            {
                // The current cell of every grid is cleared before the active-system check, so
                // this happens even when the send is then aborted.
                gridView.CurrentCell = null;
            }

            // check to see if any TSI systems are active
            if (TSISystemList.ActiveCount == 0)
            {
                tsiCommsAborted = true;
                MessageBox.Show(@"There are no active TSI systems selected.  Please make one or more TSI systems active first",
                                @"TSI Configuration Upload Error",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }

            // Validation runs only when table validation is turned on in the configuration; if it
            // is off, an invalid session is not stopped here.
            if (Config.ValidateTables && !ValidateSession()) { tsiCommsAborted = true; return; }

            // Are there some TSI systems we need to disconnect first? This can happen if we switch session files
            List<TSISystem> list = currentTSIConnections.GetCurrentConnections();
            // An open connection is kept only when the same TSISystem object (compared with ==) is
            // in the system list, active and has an IP address. For example, a TSI made inactive,
            // or one left over from a previously loaded session file, finds no match and is
            // disconnected.
            for (int i = 0; i < list.Count; i++)
            {
                bool bExistsInNewList = false;
                TSISystem tsi = list[i];
                foreach (TSISystem tsiSys in TSISystemList.tsiSystemList)
                {
                    if (tsiSys.Active && tsiSys.IPAddress != null)
                    {
                        if (tsi == tsiSys)
                        {
                            bExistsInNewList = true;
                            break;
                        }
                    }
                }

                if (bExistsInNewList == false)
                {
                    // The socket is no longer needed
                    tsi.Disconnect(Utils.__FUNCTION__("InitTSICommsTask"), Utils.__LINE__(21111));
                }
            }

            // The connection menu and backup toolbar are refreshed after the disconnects, so they
            // no longer show the dropped systems.
            UpdateConnectionMenu(false);

            UpdateConnectedTSIBackupStateToolbar();

            // Connections are started for each active TSI with an IP address; systems that are
            // already connected are neither added again nor reconnected.
            foreach (TSISystem tsi in TSISystemList.tsiSystemList)
            {
                if (tsi.Active == false)
                {
                    // not active
                    continue;
                }

                if (tsi.IPAddress == null)
                {
                    // no ip address
                    continue;
                }

                if (tsi.TSISocket == null || tsi.TSISocket.IsConnected() == false)
                {
                    // Initate the connection before anything else
                    Trace.TraceEvent("Attempting to connect to TSI: " + tsi.Name + " to Upload Configuration");
                    // Removing the handler before adding it keeps exactly one subscription, even
                    // when this method runs again for the same TSI. Removing a handler that was
                    // never added does nothing in C#, and the two delegates compare equal because
                    // they share the same target and method.
                    tsi.OnConnectFailed -= new ConnectEventHandler(tsi_OnConnectFailed);
                    tsi.OnConnectFailed += new ConnectEventHandler(tsi_OnConnectFailed);

                    Utils.WriteDebugOutput06(string.Format("{0} {1} (AddConnection) {2} ", Utils.__FUNCTION__("InitTSICommsTask"), Utils.__LINE__(21130), tsi.IPAddress));
                    // The TSI is added to the connection list before Connect is called. This way
                    // InitTSIUploadTask sees it through GetCurrentConnections even while the
                    // connection is still being made.
                    currentTSIConnections.AddConnection(tsi);
                    Utils.WriteDebugOutput24(string.Format("{0} {1} calling tsi.Connect() ", Utils.__FUNCTION__("InitTSICommsTask"), Utils.__LINE__(21132)), true);
                    // Connect is called with this form as the first argument and null and false as
                    // the others. How the connection then proceeds is up to the TSISystem.
                    tsi.Connect(this, null, false);
                }
            }
        }

        /// <summary>
        /// Display the configuration send dialog.
        /// </summary>
        private void InitTSIUploadTask()
        {
            // The progress dialog is created first and every connection gets its entry before any
            // send task starts. Each task's progress therefore has a row to show in.
            frmUploadProgress f = new frmUploadProgress();

            // The connection list is read once, and the same snapshot is used both to build the
            // dialog rows and to start the tasks.
            List<TSISystem> tsiConnections = currentTSIConnections.GetCurrentConnections();

            foreach (TSISystem tsi in tsiConnections)
            {
                // Progress is reset to 0, and the starting state follows the socket: connected
                // gives NONE, still connecting gives CONNECT_TSI, and anything else gives
                // DISCONNECTED.
                tsi.scheduler.GetInitObject(null).messageSender.progressPercent = 0;
                if (tsi.TSISocket.IsConnected())
                {
                    tsi.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.NONE;
                }
                else if (tsi.TSISocket.IsConnecting())
                {
                    tsi.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.CONNECT_TSI;
                }
                else
                {
                    tsi.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.DISCONNECTED;
                }
                f.AddTSIUploadEntry(tsi);
            }

            // The backup log and the failed-backup toolbar status are cleared, and the port id map
            // is built, once on the UI thread before any send task is started.
            backupSessionLog.Clear();
            RemoveFailedBackupStatusInToolbar();
            PortDeviceList.BuildPortIdMap();

            foreach (TSISystem tsi in tsiConnections)
            {
                // Each lambda captures its own local copy, so each task gets its own TSI. This
                // holds even under language rules where a foreach variable is shared across
                // iterations.
                TSISystem _tsi = tsi;
                Utils.WriteDebugOutput20(string.Format("TSI4000 firmware upate for TSI {0} {1} {2} ", tsi.IPAddress, Utils.__FUNCTION__("InitTSIUploadTask"), Utils.__LINE__(21191)), true);
                Utils.WriteDebugOutput47(string.Format(tsi.IPAddress), Utils.__FUNCTION__("InitTSIUploadTask"), Utils.__LINE__(21193), true);

                // Check to see if we need to send a firmware update before sending the configuration
                TsiFirmware.Update(tsi.IPAddress, this);
                // The firmware check for this TSI runs synchronously on the UI thread before its
                // configuration task is started. The systems are therefore checked one after
                // another, while the configuration sends run in parallel on thread-pool tasks.
                Task.Factory.StartNew(() => { SendTSIConfigurationTask(_tsi); });
            }

            // The modal dialog blocks this method until it is closed, while the send tasks started
            // above keep running in the background.
            f.ShowDialog();
        }

        /// <summary>
        /// Applies the given text override to a object and schedules the new LED display messages.
        /// </summary>
        /// <param name="umdDevice">The UMD device whose display is altered.</param>
        /// <param name="textOverride">The text to override the display text of the <paramref name="umdDevice"/>.</param>
        /// <see cref="UMDDevice.ControlOverride"/>
        public void ApplyTextOverrideAndUpdateTSI(UMDDevice umdDevice, string textOverride)
        {
            // A null device is ignored without an update being scheduled.
            if (umdDevice == null) return;
            umdDevice.ControlOverride = textOverride;

            // The override is stored on the device first, so the update scheduled here, which
            // carries UpdateTSIStatusDeviceOverride with this device, works from the new text.
            UpdateTSIConfiguration(
                false,
                new TSIUpdate(UpdateTSIStatusDeviceOverride,
                    umdDevice));
        }

        /// <summary>
        /// Applies the given text override to a object and schedules the new LED display messages.
        /// </summary>
        /// <param name="umdDevice">The UMD device whose display is altered.</param>
        /// <param name="rawExpression">The text to override the raw expression of the <paramref name="umdDevice"/>.</param>
        /// <see cref="UMDDevice.UserDefinedRawControl"/>
        public void ApplyRawControlAndUpdateTSI(UMDDevice umdDevice, string rawExpression)
        {
            // A null device is ignored; nothing is stored or scheduled.
            if (umdDevice == null) return;
            umdDevice.UserDefinedRawControl = rawExpression;
            // The check reads the property after it has been set, so it sees whatever the setter
            // stored. When the user's expression is null or empty, UpdateRawExpression is called
            // on the device before the configuration update is scheduled.
            if (String.IsNullOrEmpty(umdDevice.UserDefinedRawControl))
            {
                umdDevice.UpdateRawExpression();
            }
            // Unlike the text override, this overload of UpdateTSIConfiguration is given the
            // device itself.
            UpdateTSIConfiguration(umdDevice);
        }

        /// <summary>
        /// Displays the context menu for a selected display object.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Mouse parameters for the event.</param>
        /// <see cref="MonitorWallControl.GetVirtualMouseLocation(MouseEventArgs)"/>
        /// <see cref="LayoutGrid.Contains(Point)"/>
        /// <see cref="LayoutGrid.UnselectAll"/>
        /// <see cref="LayoutGrid.SelectObject(LayoutObject)"/>
        /// <see cref="MonitorWallControl.Invalidate()"/>
        /// <see cref="LayoutObject.LayoutObjectType"/>
        private void monitorWallControl_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks are ignored while there is no layout or while the layout is being panned.
            if (monitorWallControl.LayoutSource == null || monitorWallControl.PanLayout == true) return;
            LayoutGrid layoutControl = monitorWallControl.LayoutSource;

            // Only the right button is handled here; left-button selection and dragging are not
            // handled in this method.
            if (e.Button == MouseButtons.Right)
            {
                // Both drag modes are turned off so that a right-click does not continue a drag
                // selection or an object move.
                layoutControl.DragSelectMode = false;
                layoutControl.DragObjectsMode = false;
                // Two locations are kept in form fields: the virtual one is in layout coordinates
                // and is used for hit-testing; the absolute one is relative to the control and is
                // used to place the context menu.
                virtualMouseLocation = monitorWallControl.GetVirtualMouseLocation(e);
                absoluteMouseLocation = new Point(e.X, e.Y);
                LayoutObject layoutObject = layoutControl.Contains(virtualMouseLocation);

                // A click on empty space shows the general layout menu, and the selection is left
                // as it was.
                if (layoutObject == null)
                {
                    layoutContextMenu.Show(monitorWallControl, absoluteMouseLocation);
                }
                else
                {
                    // The clicked object becomes the only selection, and the wall is repainted to
                    // show it before the menu opens.
                    layoutControl.UnselectAll();
                    layoutControl.SelectObject(layoutObject);
                    monitorWallControl.Invalidate();

                    if (layoutObject is DisplayObject)
                    {
                        DisplayObject displayObject = (DisplayObject)layoutObject;
                        UpdateBelowDisplayContext(displayObject.TextIsBelow);
                        UpdateTallyTextSizeContext(displayObject.TallyTextSize);

                        // The referenced object is cast to UMDDevice, so any object a display
                        // references must be a UMDDevice. layoutMenuObject is only set in this
                        // branch when the display has a device.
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
                            // An unassigned display can still be deleted but has nothing to
                            // unassign.
                            displayNameMenuItem.Text = "< Not assigned >";
                            unassignUMDMonitorMenuItem.Enabled = false;
                            deleteUMDMonitorMenuItem.Enabled = true;
                        }
                    }
                    else if (layoutObject is Quad16x9Object)
                    {
                        Quad16x9Object q = (Quad16x9Object)layoutObject;
                        // Defaults for the quad are set before the scan: if the cursor is over the
                        // quad frame and not over any sub-display, the menu opens with both
                        // actions disabled.
                        displayNameMenuItem.Text = "< Not assigned >";
                        unassignUMDMonitorMenuItem.Enabled = false;
                        deleteUMDMonitorMenuItem.Enabled = false;
                        // The sub-displays are checked in index order, and the first one that
                        // contains the cursor becomes the menu target. Its device and its tally
                        // settings are then shown in place of the quad's.
                        for (int i = 0; i < q.TotalObjects; i++)
                        {
                            if (q.GetContainerItem(i).displayObject.Contains(virtualMouseLocation))
                            {
                                layoutMenuObject = q.GetContainerItem(i).displayObject;
                                DisplayObject displayObject = q.GetContainerItem(i).displayObject;
                                UMDDevice umdDevice = (UMDDevice)q.GetContainerItem(i).displayObject.ReferencedObject;
                                UpdateBelowDisplayContext(displayObject.TextIsBelow);
                                UpdateTallyTextSizeContext(displayObject.TallyTextSize);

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

                    // The display-type check mark follows the clicked layout object, so for a quad
                    // it is always the quad type, even when a sub-display was hit.
                    UpdateDisplayTypeContext(layoutObject.LayoutObjectType);

                    displayUnitContextMenu.Show(monitorWallControl, absoluteMouseLocation);
                }
            }
        }

        /// <summary>
        /// Displays the raw override dialog for a selected display object.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Mouse parameters for the event.</param>
        /// <see cref="MonitorWallControl.GetVirtualMouseLocation(MouseEventArgs)"/>
        /// <see cref="LayoutGrid.Contains(Point)"/>
        /// <see cref="LayoutGrid.UnselectAll"/>
        /// <see cref="LayoutGrid.SelectObject(LayoutObject)"/>
        /// <see cref="MonitorWallControl.Invalidate()"/>
        /// <see cref="LayoutObject.ReferencedObject"/>
        private void monitorWallControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicks are ignored while there is no layout or while the layout is being
            // panned, the same as for single clicks.
            if (monitorWallControl.LayoutSource == null || monitorWallControl.PanLayout == true) return;
            LayoutGrid layoutControl = monitorWallControl.LayoutSource;

            if (e.Button == MouseButtons.Left)
            {
                layoutControl.DragSelectMode = false;
                layoutControl.DragObjectsMode = false;
                virtualMouseLocation = monitorWallControl.GetVirtualMouseLocation(e);
                // Here the absolute location is taken in screen coordinates from
                // Control.MousePosition, not from the event's control-relative e.X and e.Y. It is
                // then used as the dialog's screen Location.
                absoluteMouseLocation = new Point(Control.MousePosition.X, Control.MousePosition.Y);
                LayoutObject layoutObject = layoutControl.Contains(virtualMouseLocation);
                
                if (layoutObject != null)
                {
                    layoutControl.UnselectAll();
                    layoutControl.SelectObject(layoutObject);
                    monitorWallControl.Invalidate();

                    // Only a display that references a device opens the override dialog; a
                    // double-click on an unassigned display only selects it.
                    if (layoutObject is DisplayObject)
                    {
                        if (layoutObject.ReferencedObject != null)
                        {
                            layoutMenuObject = layoutObject;
                            DisplayObject displayObj = (DisplayObject)layoutObject;
                            // The section under the cursor chooses which device of a multi-section
                            // display is edited: the device is looked up by port, serial number on
                            // the TSI and section number.
                            int selected_display = displayObj.GetSelectedSection(virtualMouseLocation);

                            UMDDevice softUmdDevice = (UMDDevice)layoutObject.ReferencedObject;
                            UMDDevice assignDevice = Tables.GetUMDDevice(softUmdDevice.Port, softUmdDevice.SerialNumberOnTSI, selected_display);
                            // A NoDisplay with no device for the clicked section falls back to the
                            // highest section number that has one, checking 3, 2 and then 1. For
                            // example, with devices on sections 1 and 2, section 2 is used.
                            if (assignDevice == null && displayObj is NoDisplay)
                            {
                                for (int i = 3; i >= 1; i--)
                                {
                                    assignDevice = Tables.GetUMDDevice(softUmdDevice.Port, softUmdDevice.SerialNumberOnTSI, i);
                                    if (assignDevice != null)
                                        break;
                                }
                            }
                            if (assignDevice != null)
                            {
                                // Any earlier override dialog still alive is disposed before a new
                                // one replaces it in the field, so at most one is held there.
                                if (rawOverrideForm != null && !rawOverrideForm.IsDisposed)
                                {
                                    rawOverrideForm.Dispose();
                                }
                                rawOverrideForm = new frmUMDOverride(Config.DisplayObjectOverrideMethod, assignDevice);
                                rawOverrideForm.StartPosition = FormStartPosition.Manual;

                                // use the absolute (screen) mouse loaction to determine where the dialog should be displayed
                                int x = absoluteMouseLocation.X;
                                int y = absoluteMouseLocation.Y;
                                // The dialog is moved back when it would reach the right or bottom
                                // edge of this form's size, leaving a MACRO_EDITOR_TAB gap. For
                                // example, with a width of 1000, a dialog 300 wide and x = 800,
                                // 800 + 300 >= 1000, so x becomes 1000 - 300 - MACRO_EDITOR_TAB.
                                if (x + rawOverrideForm.Width >= this.Width)
                                {
                                    x = this.Width - rawOverrideForm.Width - MACRO_EDITOR_TAB;
                                }
                                if (y + rawOverrideForm.Height >= this.Height)
                                {
                                    y = this.Height - rawOverrideForm.Height - MACRO_EDITOR_TAB;
                                }
                                rawOverrideForm.Location = new Point(x, y);

                                DialogResult result = rawOverrideForm.ShowDialog(this);

                                // Any result other than Cancel is applied, provided the dialog has
                                // not been disposed. In every mode a value is applied only when it
                                // differs, by ordinal string comparison, from what the device
                                // already holds.
                                if (!rawOverrideForm.IsDisposed && result != DialogResult.Cancel)
                                {
                                    // In text-only mode an unchanged text does nothing, even if
                                    // the raw control changed in the dialog.
                                    if(Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.TEXT_OVERRIDE
                                        && rawOverrideForm.UserTextOverride != assignDevice.ControlOverride)
                                    {
                                        ApplyTextOverrideAndUpdateTSI(assignDevice, rawOverrideForm.UserTextOverride);
                                        return;
                                    }
                                    else if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.RAW_CONTROL
                                                && rawOverrideForm.UserRawControl != assignDevice.UserDefinedRawControl)
                                    {
                                        ApplyRawControlAndUpdateTSI(assignDevice, rawOverrideForm.UserRawControl);
                                        return;
                                    }
                                    else if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.TEXT_AND_RAW_CONTROL)
                                    {
                                        if (rawOverrideForm.UserTextOverride != assignDevice.ControlOverride)
                                        {
                                            ApplyTextOverrideAndUpdateTSI(assignDevice, rawOverrideForm.UserTextOverride);
                                        }
                                        if(rawOverrideForm.UserRawControl != assignDevice.UserDefinedRawControl)
                                        {
                                            ApplyRawControlAndUpdateTSI(assignDevice, rawOverrideForm.UserRawControl);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (layoutObject is Quad16x9Object)
                    {
                        Quad16x9Object q = (Quad16x9Object)layoutObject;
                        // The quad's sub-displays are scanned in index order. A hit on a
                        // sub-display with no device only sets layoutMenuObject, and the scan goes
                        // on; the loop stops once a sub-display with a device has been handled.
                        for (int i = 0; i < q.TotalObjects; i++)
                        {
                            if (q.GetContainerItem(i).displayObject.Contains(virtualMouseLocation))
                            {
                                layoutMenuObject = q.GetContainerItem(i).displayObject;
                                DisplayObject displayObject = q.GetContainerItem(i).displayObject;
                                UMDDevice umdDevice = (UMDDevice)q.GetContainerItem(i).displayObject.ReferencedObject;

                                if (umdDevice != null)
                                {
                                    // The dialog is built, placed and applied here in the same way
                                    // as in the single-display branch, using the sub-display's
                                    // device.
                                    if (rawOverrideForm != null && !rawOverrideForm.IsDisposed)
                                    {
                                        rawOverrideForm.Dispose();
                                    }
                                    rawOverrideForm = new frmUMDOverride(Config.DisplayObjectOverrideMethod, umdDevice);
                                    rawOverrideForm.StartPosition = FormStartPosition.Manual;

                                    // use the absolute (screen) mouse loaction to determine where the dialog should be displayed
                                    int x = absoluteMouseLocation.X;
                                    int y = absoluteMouseLocation.Y;
                                    if (x + rawOverrideForm.Width >= this.Width)
                                    {
                                        x = this.Width - rawOverrideForm.Width - MACRO_EDITOR_TAB;
                                    }
                                    if (y + rawOverrideForm.Height >= this.Height)
                                    {
                                        y = this.Height - rawOverrideForm.Height - MACRO_EDITOR_TAB;
                                    }
                                    rawOverrideForm.Location = new Point(x, y);

                                    DialogResult result = rawOverrideForm.ShowDialog(this);

                                    if (!rawOverrideForm.IsDisposed && result != DialogResult.Cancel)
                                    {
                                        if(Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.TEXT_OVERRIDE
                                            && rawOverrideForm.UserTextOverride != umdDevice.ControlOverride)
                                        {
                                            ApplyTextOverrideAndUpdateTSI(umdDevice, rawOverrideForm.UserTextOverride);
                                            return;
                                        }
                                        else if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.RAW_CONTROL
                                                    && rawOverrideForm.UserRawControl != umdDevice.UserDefinedRawControl)
                                        {
                                            ApplyRawControlAndUpdateTSI(umdDevice, rawOverrideForm.UserRawControl);
                                            return;
                                        }
                                        else if (Config.DisplayObjectOverrideMethod == DisplayObjectOverrideTypes.TEXT_AND_RAW_CONTROL)
                                        {
                                            if (rawOverrideForm.UserTextOverride != umdDevice.ControlOverride)
                                            {
                                                ApplyTextOverrideAndUpdateTSI(umdDevice, rawOverrideForm.UserTextOverride);
                                            }
                                            if (rawOverrideForm.UserRawControl != umdDevice.UserDefinedRawControl)
                                            {
                                                ApplyRawControlAndUpdateTSI(umdDevice, rawOverrideForm.UserRawControl);
                                                return;
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a mouse click to the panel object under the mouse cursor.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Mouse parameters for the event.</param>
        private void RCPLayoutWall_MouseClick(object sender, MouseEventArgs e)
        {
            // The virtual location is computed before the null check; only the grid lookup needs a
            // layout.
            Point virtualMouseLocation = ((MonitorWallControl)sender).GetVirtualMouseLocation(e);
            if (((MonitorWallControl)sender).LayoutSource == null) return;

            LayoutObject layoutObject = ((MonitorWallControl)sender).LayoutSource.Contains(virtualMouseLocation);
            // Clicks on empty space are ignored.
            if (layoutObject == null) return;

            // The layout-coordinate location is stored on the object before the click is
            // forwarded, so the object's handler gets both the raw event and the hit point in
            // layout coordinates. Every mouse button is forwarded.
            layoutObject.VirtualMouseLocation = virtualMouseLocation;
            // The first matching type wins, in the order profile, LCP panel, then any
            // _PanelObject; other layout objects get the click location but no forwarded click.
            if (layoutObject is LCPProfileObject)
            {
                ((LCPProfileObject)layoutObject).OnMouseClick(sender, e);
            }
            else if (layoutObject is LCPPanelObject)
            {
                ((LCPPanelObject)layoutObject).OnMouseClick(sender, e);
            }
            else if (layoutObject is _PanelObject)
            {
                ((_PanelObject)layoutObject).OnMouseClick(sender, e);
            }
        }

        /// <summary>
        /// Processes control point mouse double click.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Mouse parameters for the event.</param>
        /// <see cref="MonitorWallControl.GetVirtualMouseLocation(MouseEventArgs)"/>
        /// <see cref="LayoutGrid.Contains(Point)"/>
        /// <see cref="_PanelObject.GetButtonOverlay(Point)"/>
        /// <see cref="frmRCPButtonProperties.ShowDialog()"/>
        private void RCPLayoutWall_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // No button editing is done while a group is being reordered.
            if (((CPLayoutControl)sender).ReOrderGroupFlag) return;

            ((CPLayoutControl)sender).DragOverButtons = false;
            // DragOverButtons is cleared for every button before this check, but only a left
            // double-click goes on to open anything.
            if (e.Button == MouseButtons.Left)
            {
                if (((CPLayoutControl)sender).LayoutSource == null) return;

                Point virtualMouseLocation = ((CPLayoutControl)sender).GetVirtualMouseLocation(e);
                LayoutObject layoutObject = ((CPLayoutControl)sender).LayoutSource.Contains(virtualMouseLocation);

                if (layoutObject != null)
                {
                    // Only RCP panels have a properties dialog; double-clicks on other objects do
                    // nothing here.
                    if (layoutObject is RCPPanelObject)
                    {
                        RCPPanelObject rcpPanel = (RCPPanelObject)layoutObject;
                        RCPButtonOverlay buttonOverlay = (RCPButtonOverlay)rcpPanel.GetButtonOverlay(virtualMouseLocation);
                        // The overlay under the cursor is cast to RCPButtonOverlay, and only a
                        // position with a panel button opens the dialog.
                        if (buttonOverlay.RcpPanelButton != null)
                        {
                            frmRCPButtonProperties frmRCPButtonProperties = new frmRCPButtonProperties(buttonOverlay.RcpPanelButton);
                            // Only a Yes result marks the session as modified; any other result
                            // leaves it unchanged.
                            if (frmRCPButtonProperties.ShowDialog() == DialogResult.Yes)
                            {
                                SetModifiedSession(true, false);
                            }
                        }
                    }
                }
            }
        }

       private void RCPLayoutWall_DragDrop(object sender, DragEventArgs e)
        {
            // Set by whichever handler applies the drop. The session is marked modified once at
            // the end, and only if a change was reported.
            bool appliedButtonChange = false;
            ((CPLayoutControl)sender).DragOverButtons = false;

            if (((CPLayoutControl)sender).LayoutSource == null) return;
            // The drop point arrives in screen coordinates, so it is converted to control
            // coordinates first and then to layout coordinates for hit-testing.
            Point mousePositionRelative = ((CPLayoutControl)sender).PointToClient(new Point(e.X, e.Y));
            Point virtualMouseLocation = ((CPLayoutControl)sender).GetVirtualMouseLocation(mousePositionRelative.X, mousePositionRelative.Y);

            String[] fmts = e.Data.GetFormats();
            // The payload is read from the first data format offered and is expected to be a list
            // of tree nodes.
            if (e.Data.GetDataPresent(fmts[0], false))
            {
                List<TreeNode> selectedNodes = (List<TreeNode>)e.Data.GetData(fmts[0]);
                DragDropObject dragDropRequest = this.BuildDragDropRequest(selectedNodes);
                // An empty or unbuilt request ends the drop without changes. The request's type is
                // taken from its first reference only.
                if (dragDropRequest == null || dragDropRequest.ObjectCount == 0) return;
                DragDropObjectType requestType = dragDropRequest.Reference[0].type;

                LayoutObject layoutObject = null;
                // layoutObject is assigned inside this condition and stays null in the else
                // branches below.
                if ((layoutObject = ((CPLayoutControl)sender).LayoutSource.Contains(virtualMouseLocation)) != null)
                {
                    if (layoutObject is LCPProfileObject)
                    {
                        LCPProfileObject lcpProfile = (LCPProfileObject)layoutObject;
                        _ButtonOverlay buttonOverlay = lcpProfile.GetButtonOverlay(virtualMouseLocation);
                        // Dropping onto a selected button looks up the group with a null button,
                        // so the whole selection is the target. Dropping onto an unselected button
                        // looks up the group for that button. Either way the group's contents are
                        // overwritten.
                        if (lcpProfile.SelectedButtons().Contains(buttonOverlay))
                        {
                            _PanelObject.LCPGroup lcpGroup = lcpProfile.LCPButtonGroupList.FindLcpGroup(lcpProfile, dragDropRequest.Reference, null);
                            if (lcpGroup != null)
                            {
                                lcpGroup.UpdateGroup(lcpProfile, buttonOverlay, dragDropRequest.Reference, _PanelObject.LCPGroup.DropMode.OVERWRITE);
                            }
                        }
                        else
                        {
                            _PanelObject.LCPGroup lcpGroup = lcpProfile.LCPButtonGroupList.FindLcpGroup(lcpProfile, dragDropRequest.Reference, buttonOverlay);
                            if (lcpGroup != null)
                            {
                                lcpGroup.UpdateGroup(lcpProfile, buttonOverlay, dragDropRequest.Reference, _PanelObject.LCPGroup.DropMode.OVERWRITE);
                            }
                        }
                    }
                    else if (layoutObject is RCPPanelObject || layoutObject is LCPPanelObject)
                    {
                        // requestObject is passed by reference to each drop handler below, so a
                        // change made by one handler is seen by the next.
                        object requestObject = layoutObject.ReferencedObject;

                        _PanelObject panelObject = (_PanelObject)layoutObject;
                        _ButtonOverlay buttonOverlay = panelObject.GetButtonOverlay(virtualMouseLocation);
                        // Dropping onto a selected button applies the drop to the selected buttons
                        // of every panel in the layout, not only the panel under the cursor. The
                        // results are combined with OR, so one success marks the session modified.
                        if (panelObject.SelectedButtons().Contains(buttonOverlay))
                        {
                            foreach (LayoutObject layoutItem in ((CPLayoutControl)sender).LayoutSource.GridObjects)
                            {
                                if (layoutItem is _PanelObject)
                                {
                                    appliedButtonChange |= (layoutItem).OnDragDropToSelectedObjects(sender, mousePositionRelative.X, mousePositionRelative.Y, dragDropRequest, ref requestObject);
                                }
                            }
                        }
                        else if (buttonOverlay != null && buttonOverlay.PButton != null && buttonOverlay.PButton.Group != null)
                        {
                            appliedButtonChange = layoutObject.OnDragDropToGroupedObjects(sender, mousePositionRelative.X, mousePositionRelative.Y, dragDropRequest, ref requestObject);
                        }
                        else if (buttonOverlay != null && buttonOverlay.PButton != null && buttonOverlay.PButton.AssignedLcpGroup != null)
                        {
                            appliedButtonChange = layoutObject.OnDragDropToGroupedObjects(sender, mousePositionRelative.X, mousePositionRelative.Y, dragDropRequest, ref requestObject);
                        }
                        else
                        {
                            appliedButtonChange = layoutObject.OnDragDrop(sender, mousePositionRelative.X, mousePositionRelative.Y, dragDropRequest, ref requestObject);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Invalid drop object for this target", "Drag/Drop error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                }
                else if (layoutObject is LCPProfileObject || layoutObject is LCPPanelObject)
                {
                    MessageBox.Show("Please select one or more buttons before assigning a resource", "Drag/Drop error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (requestType == DragDropObjectType.RCP_DEVICE)
                {
                    foreach (TargetReferenceObject dropRef in dragDropRequest.Reference)
                    {
                        if (dropRef.reference is RCPDevice)
                        {
                            // Each device can have only one panel in the layout. A device that
                            // already has one is reported and skipped, while the rest of the
                            // dropped devices are still placed.
                            if (((CPLayoutControl)sender).GetRCPPanelObject((RCPDevice)dropRef.reference) == null)
                            {
                                // The new panel gets an ID one above the current largest RCP panel
                                // ID. Its grid cell comes from integer division of the drop point
                                // by MACRO_EDITOR_TAB: for example, if that step were 20, X = 137
                                // gives cell 6.
                                CameraDelegationPanel panel = new CameraDelegationPanel(CPLayoutWall, (RCPLayout)CPLayoutWall.GetCurrentRCPLayout(),
                                                                                        (RCPDevice)dropRef.reference, GetLargestRCPPanelID() + 1,  /* GridX */ virtualMouseLocation.X/MACRO_EDITOR_TAB, /* GridY */ virtualMouseLocation.Y/MACRO_EDITOR_TAB);
                                // The panel is moved to the free vertical spot the grid finds for
                                // it, and the cell is turned back into pixels on a grid step.
                                Point freeSpot = ((CPLayoutControl)sender).LayoutSource.FindFreeVerticalSpot(panel);

                                panel.Left = freeSpot.X * MACRO_EDITOR_TAB;
                                panel.Top = freeSpot.Y * MACRO_EDITOR_TAB;
                                ((CPLayoutControl)sender).LayoutSource.AddLayoutObject(panel, null);
                                appliedButtonChange = true;
                            }
                            else
                            {
                                MessageBox.Show("RCP device " + ((RCPDevice)dropRef.reference).Name + " has already been assigned to a panel within the Remote Control Panel Layout", "RCP Device Exists", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                    ((CPLayoutControl)sender).UpdateTotalControlSize();
                }
            }

            if (appliedButtonChange == true)
                SetModifiedSession(true, false);

        }

        /// <summary>
        /// Reads the current layout of rcpLayoutControl, whichever control raised the event.
        /// </summary>
        private int GetLargestRCPPanelID()
        {
            return this.rcpLayoutControl.GetCurrentRCPLayout().GetLargestPanelID();
        }

        /// <summary>
        /// Determines the largest LCP panel ID.
        /// </summary>
        /// <returns>The largest panel ID.</returns>
        /// <see cref="LCPLayout.GetLargestPanelID()"/>
        private int GetLargestLCPPanelID()
        {
            return this.lcpPanelLayoutControl.GetCurrentLCPLayout().GetLargestPanelID();
        }
        /// <summary>
        /// Same lookup as for LCP panels, but taken from the profile layout control, so profile IDs
        /// are counted separately from panel IDs.
        /// </summary>
        private int GetLargestLCPProfileID()
        {
            return lcpProfileLayoutControl.GetCurrentLCPLayout().GetLargestPanelID();
        }

        /// <summary>
        /// Sets the flag indicating that the layout contains a button group that is over the mouse cursor.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Drag parameters for the event.</param>
        private void RCPLayoutWall_DragOver(object sender, DragEventArgs e)
        {
            ((CPLayoutControl)sender).DragOverButtons = false;
            // DragOverButtons was cleared above, and it is set again only when the cursor is over
            // an object and the payload has data. Every other path leaves it false.
            LayoutGrid layoutGrid = ((CPLayoutControl)sender).LayoutSource;

            if (layoutGrid != null)
            {
                Point mousePositionRelative = ((CPLayoutControl)sender).PointToClient(new Point(e.X, e.Y));
                Point virtualMouseLocation = ((CPLayoutControl)sender).GetVirtualMouseLocation(mousePositionRelative.X, mousePositionRelative.Y);

                LayoutObject layoutObject;
                if ((layoutObject = layoutGrid.Contains(virtualMouseLocation)) != null)
                {
                    // While hovering an object, mouse-over highlights are cleared on every other
                    // panel, so only the hovered panel keeps its highlights.
                    layoutGrid.UnselectAll();
                    foreach (LayoutObject layoutItem in layoutGrid.GridObjects)
                    {
                        if (layoutItem is _PanelObject)
                        {
                            if (layoutItem != layoutObject)
                                ((_PanelObject)layoutItem).UnhighlightMouseOverButtons();
                        }
                    }

                    String[] fmts = e.Data.GetFormats();
                    if (e.Data.GetDataPresent(fmts[0], false))
                    {
                        List<TreeNode> selectedNodes = (List<TreeNode>)e.Data.GetData(fmts[0]);
                        // The request is rebuilt on every drag-over event, so the hovered object
                        // always gets the current payload.
                        DragDropObject dragDropRequest = this.BuildDragDropRequest(selectedNodes);

                        ((CPLayoutControl)sender).DragOverButtons = true;
                        layoutObject.OnDragOver(sender, virtualMouseLocation.X, virtualMouseLocation.Y, dragDropRequest);
                    }
                }
                else
                {
                    // Over empty space, both mouse-over and assigned-group highlights are cleared
                    // on all panels, and the group and selection hover state is reset.
                    layoutGrid.UnselectAll();

                    foreach (LayoutObject layoutItem in layoutGrid.GridObjects)
                    {
                        if (layoutItem is _PanelObject)
                        {
                            ((_PanelObject)layoutItem).UnhighlightAssignedGroupButtons();
                            ((_PanelObject)layoutItem).UnhighlightMouseOverButtons();
                        }
                    }

                    ((CPLayoutControl)sender).MouseOverGroup = null;
                    ((CPLayoutControl)sender).MouseOverSelection = false;
                }

                ((CPLayoutControl)sender).Invalidate();
            }
        }

        /// <summary>
        /// Verifies the type of object being dragged onto the drop-target.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">Drag parameters for the event.</param>
        /// <see cref="Control.OnDragEnter(DragEventArgs)"/>
        /// <see cref="Control.OnDragLeave(EventArgs)"/>
        private void RCPLayoutWall_DragEnter(object sender, DragEventArgs e)
        {
            // While a group is being reordered, every drag is refused. Otherwise the accepted
            // format names are handed to DoDragAcceptance, which sets the effect through the ref
            // argument.
            if (((CPLayoutControl)sender).ReOrderGroupFlag)
                e.Effect = DragDropEffects.None;
            else
            {
                DoDragAcceptance(
                    ref e, new String[] { "GlobalExpression",
                                              "GPIExpression",
                                              "RCPLEDExpression",
                                              "UMDExpression",
                                              "OutputControlExpression",
                                              "ResourceItemIn",
                                              "InputDefinition",
                                              "Source",
                                              "Destination",
                                              "RCPDevice",
                                              "RCPMacro",
                                              "TallyArea",
                                              "TallyType",
                                              "GPIInput",
                                              "RCPButtonGroups",
                                              "PortsRTR",
                                              "LCPDevice",
                                              "LcpPanelsNode", 
                                              "LcpProfilesNode"});
            }
        }
        /// <summary>
        /// Clears status of layout DragOverButtons.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">General parameters for the event.</param>
        private void RCPLayoutWall_DragLeave(object sender, EventArgs e)
        {
            ((CPLayoutControl)sender).DragOverButtons = false;

            // Leaving the control clears the selection and repaints it, but only when a layout is
            // loaded.
            if (((CPLayoutControl)sender).LayoutSource != null)
            {
                ((CPLayoutControl)sender).LayoutSource.UnselectAll();
                ((CPLayoutControl)sender).Invalidate();
            }
        }

        /// <summary>
        /// Updates the menu item for below tally text.
        /// </summary>
        /// <param name="textIsBelow"><b>True</b> indicates that tally text is below the display</param>
        /// <see cref="DisplayObject.TextIsBelow"/>
        /// <see cref="ToolStripMenuItem.Checked"/>
        private void UpdateBelowDisplayContext(bool textIsBelow)
        {
            // The two position items always show opposite states, so exactly one is checked.
            belowDisplayMenuItem.Checked = textIsBelow;
            aboveDisplayMenuItem.Checked = !belowDisplayMenuItem.Checked;
        }
        /// <summary>
        /// Updates the menu item indicating the display monitor type.
        /// </summary>
        /// <param name="displayType">Type of monitor.</param>
        /// <see cref="LayoutObjectType"/>
        /// <see cref="LayoutObject.LayoutObjectType"/>
        /// <see cref="ToolStripMenuItem.Checked"/>
        private void UpdateDisplayTypeContext(LayoutObjectType displayType)
        {
            // All six type items are cleared first, so at most one is checked afterwards. A layout
            // type not in this list leaves none checked.
            foreach (ToolStripMenuItem displayMenu in new ToolStripMenuItem[] {
                                                                                 noneDisplayMenuItem,
                                                                                 single16x9DisplayMenuItem,
                                                                                 singleDisplayMenuItem,
                                                                                 dualDisplayMenuItem,
                                                                                 tripleDisplayMenuItem,
                                                                                 quad16x9DisplayMenuItem
                                                                              })
            {
                displayMenu.Checked = false;
            }

            if (displayType == LayoutObjectType.UMD_NONE)
            {
                noneDisplayMenuItem.Checked = true;
            }
            else if (displayType == LayoutObjectType.UMD_SINGLE_16x9)
            {
                single16x9DisplayMenuItem.Checked = true;
            }
            else if (displayType == LayoutObjectType.UMD_SINGLE_4x3)
            {
                singleDisplayMenuItem.Checked = true;
            }
            else if (displayType == LayoutObjectType.UMD_DUAL_4x3)
            {
                dualDisplayMenuItem.Checked = true;
            }
            else if (displayType == LayoutObjectType.UMD_TRIPLE_4x3)
            {
                tripleDisplayMenuItem.Checked = true;
            }
            else if (displayType == LayoutObjectType.UMD_QUAD_16x9)
            {
                quad16x9DisplayMenuItem.Checked = true;
            }
        }
        /// <summary>
        /// Updates the menu item indicating the display tally size.
        /// </summary>
        /// <param name="tallySize">Tally size of the selected monitor.</param>
        /// <see cref="DisplayObject.TallySize"/>
        /// <see cref="DisplayObject.TallyTextSize"/>
        /// <see cref="ToolStripMenuItem.Checked"/>
        private void UpdateTallyTextSizeContext(DisplayObject.TallySize tallySize)
        {
            // Each item is compared on its own, so at most one is checked. ENTIRE_DISPLAY is shown
            // by the custom item, and any other size leaves all four unchecked.
            normalToolStripMenuItem.Checked = (tallySize == DisplayObject.TallySize.NORMAL);
            largerToolStripMenuItem.Checked = (tallySize == DisplayObject.TallySize.LARGER);
            largestToolStripMenuItem.Checked = (tallySize == DisplayObject.TallySize.LARGEST);
            customToolStripMenuItem.Checked = (tallySize == DisplayObject.TallySize.ENTIRE_DISPLAY);
        }

        /// <summary>
        /// Form the newer callers use: the flag is true only right after the auto-connect monitor
        /// forced a reconnect. The menu and status text are rebuilt from the live socket states
        /// either way.
        /// </summary>
        public void UpdateConnectionMenu(bool autoReconnect)
        {
            UpdateConnectionMenu();
        }
    }
}
