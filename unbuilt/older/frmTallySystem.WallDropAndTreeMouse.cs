/*
 * Handles the form's monitor wall drag and drop, the port device text boxes, cleanup after a
 * destination row is deleted, and mouse events on several tree views. Trees start a drag with a
 * List<TreeNode> payload. The monitor wall handlers rebuild a DragDropObject from that list
 * through BuildDragDropRequest. A drop either hands the request to the layout object under the
 * cursor or places new layout objects in a grid, then queues TSI configuration updates. Text box
 * handlers recolour fields by validity and call SetModifiedDevice. Tree handlers store the clicked
 * node in _currentSelectedTreeNode and open tables through NavigateToTable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using StackExchange.Redis;
using Newtonsoft.Json.Linq;
using TallyConsoleApplication.Services;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
        /// <summary>
        /// A drop takes one of two paths. If it lands on an existing layout object, that object
        /// applies the request through OnDragDrop and the affected devices are then refreshed. If
        /// it lands on empty space, new display objects are built and laid out in a roughly square
        /// grid starting at the drop point.
        /// </summary>
        private void monitorWallControl_DragDrop(object sender, DragEventArgs e)
        {
            // Without a LayoutSource the drop is ignored entirely, with no repaint.
            if (monitorWallControl.LayoutSource != null)
            {
                // DragEventArgs gives screen coordinates; these are turned into client
                // coordinates, then into the control's virtual layout coordinates, which Contains,
                // OnDragDrop and the placement code below all use.
                Point pClient = monitorWallControl.PointToClient(new Point(e.X, e.Y));
                pClient = monitorWallControl.GetVirtualMouseLocation(pClient.X, pClient.Y);
                LayoutObject target;
                // Contains returns the layout object under the point, or null when the point is
                // over empty space, which selects the second branch.
                if ((target = monitorWallControl.LayoutSource.Contains(pClient)) != null)
                {
                    // Only the first data format is read, and its data is cast to List<TreeNode>,
                    // matching the payload that displaysTree_ItemDrag passes to DoDragDrop.
                    String[] formats = e.Data.GetFormats();
                    if (e.Data.GetDataPresent(formats[0], false) == true)
                    {
                        List<TreeNode> nodeList = (List<TreeNode>)e.Data.GetData(formats[0]);
                        // When BuildDragDropRequest returns null nothing is applied, but the
                        // selection is still cleared and the control repainted below.
                        DragDropObject request = BuildDragDropRequest(nodeList);
                        if (request != null)
                        {
                            // Only the first reference's type decides which refresh branch runs
                            // after a successful drop, whatever types the later references have.
                            DragDropObjectType dragDropType = request.Reference[0].type;
                            Object originalReference = target.ReferencedObject;
                            // The session is marked modified and TSI updates are sent only when
                            // the target reports that it accepted the drop.
                            if (target.OnDragDrop(sender, pClient.X, pClient.Y, request, ref originalReference) == true)
                            {
                                SetModifiedSession(true, false);
                                // A drop of something other than a display unit pushes the
                                // target's current devices to TSI configuration. A display unit
                                // drop instead requests status for the devices now shown.
                                if (dragDropType != DragDropObjectType.DISPLAY_UNIT)
                                {
                                    if (target is DisplayObject)
                                    {
                                        // ReferencedObject is read after OnDragDrop, so it
                                        // reflects whatever the target now references.
                                        UpdateTSIConfiguration((UMDDevice)target.ReferencedObject);
                                    }
                                    else if (target is Quad16x9Object)
                                    {
                                        // The array holds one entry per container slot, in slot
                                        // order, so all slots of the container go out in a single
                                        // TSIUpdate.
                                        Object[] referenceList = new Object[((Quad16x9Object)target).TotalObjects];
                                        for (int index = 0; index < ((Quad16x9Object)target).TotalObjects; index++)
                                        {
                                            ContainerItem childTarget = ((Quad16x9Object)target).GetContainerItem(index);
                                            referenceList[index] = childTarget.displayObject.ReferencedObject;
                                        }
                                        UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIDisplayUnitStatusDeviceMessage, false, StatusDeviceControlSelection.NoSelection, referenceList));
                                    }
                                }
                                else
                                {
                                    if (target is DisplayObject)
                                    {
                                        UMDDevice umdDevice = (UMDDevice)target.ReferencedObject;
                                        // Every table entry with the same Port and SerialID as the
                                        // dropped device gets its own status request, not only the
                                        // object the display references.
                                        for (int index = 0; index < Tables.umdDeviceList.Count; index++)
                                        {
                                            if ((Tables.umdDeviceList[index].Port == umdDevice.Port) && (Tables.umdDeviceList[index].SerialID == umdDevice.SerialID))
                                            {
                                                UpdateTSIConfiguration(false, new TSIUpdate(GetTSIStatusDeviceRequestMessage, Tables.umdDeviceList[index]));
                                            }
                                        }
                                    }
                                    else if (target is Quad16x9Object)
                                    {
                                        // A container sends one status request per slot, with each
                                        // slot's referenced device.
                                        for (int index = 0; index < ((Quad16x9Object)target).TotalObjects; index++)
                                        {
                                            ContainerItem childTarget = ((Quad16x9Object)target).GetContainerItem(index);
                                            UpdateTSIConfiguration(false, new TSIUpdate(GetTSIStatusDeviceRequestMessage, (UMDDevice)childTarget.displayObject.ReferencedObject));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Clears the highlight that DragOver left on the target.
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.Invalidate();
                }
                else
                {
                    // Empty space: the dragged display units are turned into new layout objects
                    // placed at the drop point.
                    String[] formats = e.Data.GetFormats();
                    if (e.Data.GetDataPresent(formats[0], false) == true)
                    {
                        List<TreeNode> nodeList = (List<TreeNode>)e.Data.GetData(formats[0]);
                        DragDropObject request = BuildDragDropRequest(nodeList);
                        if (request != null)
                        {
                            // UT_SVXV devices are grouped by SerialID into sollenexList, one
                            // Quad16x9Object per group. Every other display unit goes into
                            // nonSollenexList and becomes one DisplayObject.
                            List<UMDDevice> deviceList = new List<UMDDevice>();
                            List<List<UMDDevice>> sollenexList = new List<List<UMDDevice>>();
                            List<UMDDevice> nonSollenexList = new List<UMDDevice>();
                            // Work out dimensions for positioning vertices
                            Point currentPoint = new Point(pClient.X, pClient.Y);
                            // Integer division snaps the drop point down to whole units of
                            // MACRO_EDITOR_TAB. All later position steps are in the same units.
                            currentPoint.X /= MACRO_EDITOR_TAB;
                            currentPoint.Y /= MACRO_EDITOR_TAB;
                            // References that are not DISPLAY_UNIT are skipped in this path.
                            for (int index = 0; index < request.ObjectCount; index++)
                            {
                                if (request.Reference[index].type == DragDropObjectType.DISPLAY_UNIT)
                                {
                                    UMDDevice umdDevice = (UMDDevice)request.Reference[index].reference;
                                    // One portless display aborts the whole drop with a warning.
                                    // Nothing has been added to the wall yet, because objects are
                                    // only created after this loop.
                                    if (umdDevice.Port != null)
                                    {
                                        int legacyDeviceIndex = umdDevice.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
                                        LayoutObjectType osType = DisplayObject.GetDisplayObjectType(Tables.GetMaxSectionsInUMDDevice(umdDevice.SerialID));
                                        // Display units whose port reports UT_SVXV are collected
                                        // into a group per serial ID.
                                        if (legacyDeviceIndex == (int)StatusDeviceTypes.UT_SVXV)
                                        {
                                            // this umd device is part of a 4x3
                                            if (sollenexList.Exists(group => (group.Count > 0) && (group[0].SerialID == umdDevice.SerialID)))
                                            {
                                                // Because the seed group already holds the table's
                                                // sections 4 and below for this serial, the Contains
                                                // check keeps those from being added twice. A
                                                // dragged entry not already in the group is
                                                // appended.
                                                for (int index2 = 0; index2 < sollenexList.Count; index2++)
                                                {
                                                    List<UMDDevice> existingDeviceList = sollenexList[index2] as List<UMDDevice>;
                                                    if (existingDeviceList.Count > 0)
                                                    {
                                                        if ((existingDeviceList[0].SerialID == umdDevice.SerialID) && (existingDeviceList.Contains(umdDevice) == false))
                                                        {
                                                            existingDeviceList.Add(umdDevice);
                                                            sollenexList[index2] = existingDeviceList;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The first UT_SVXV display of each device seeds a group with every
                                                // known section of its device numbered 4 or lower,
                                                // not just the dragged ones.
                                                deviceList = new List<UMDDevice>();
                                                foreach (UMDDevice uDevice in Tables.umdDeviceList)
                                                {
                                                    if ((uDevice.SerialID == umdDevice.SerialID) && (uDevice.Section <= 4))
                                                    {
                                                        deviceList.Add(uDevice);
                                                    }
                                                }
                                                sollenexList.Add(deviceList);
                                            }
                                        }
                                        else
                                        {
                                            // Duplicate references to the same device produce only
                                            // one display object.
                                            if (!nonSollenexList.Contains(umdDevice))
                                            {
                                                nonSollenexList.Add(umdDevice);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("Cannot add display '" + umdDevice.Name + "' to the monitor wall when no port has been assigned", "Add Display Failure", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        return;
                                    }
                                }
                            }
                            // Row length is the floor of the square root of the total object
                            // count. For example, 5 objects give floor(2.236) = 2 per row, so rows
                            // of 2, 2 and 1; 3 objects give 1, so a single column. With no objects
                            // both loops below are skipped.
                            int itemsPerRow = (int)Math.Floor(Math.Sqrt(sollenexList.Count + nonSollenexList.Count));
                            int startX = currentPoint.X;
                            // The counter is shared by both placement loops, so single displays
                            // continue the row the container groups left off.
                            int currentRowItemCount = 0;
                            for (int groupIndex = 0; groupIndex < sollenexList.Count; groupIndex++)
                            {
                                List<UMDDevice> umdList = sollenexList[groupIndex] as List<UMDDevice>;
                                // Each group becomes one container at the current position. Its
                                // devices are assigned before it is added to the layout, and then
                                // each device gets a status request.
                                Quad16x9Object quad16x9 = new Quad16x9Object(currentPoint.X, currentPoint.Y);
                                quad16x9.ParentGrid = monitorWallControl.LayoutSource;
                                foreach (UMDDevice uDevice in umdList)
                                {
                                    quad16x9.AssignDisplay(uDevice);
                                }
                                monitorWallControl.LayoutSource.AddLayoutObject(quad16x9, null);
                                foreach (UMDDevice uDevice in umdList)
                                {
                                    UpdateTSIConfiguration(false, new TSIUpdate(GetTSIStatusDeviceRequestMessage, uDevice));
                                }
                                currentRowItemCount++;
                                // When a row fills, X returns to the starting column and Y moves
                                // down by this object's height in grid units. Otherwise X moves
                                // right by the object's width plus a one-unit gap.
                                if (currentRowItemCount >= itemsPerRow)
                                {
                                    currentPoint.X = startX;
                                    currentPoint.Y += quad16x9.Height / MACRO_EDITOR_TAB;
                                    currentRowItemCount = 0;
                                }
                                else
                                {
                                    currentPoint.X += (quad16x9.Width / MACRO_EDITOR_TAB) + 1;
                                }
                            }
                            for (int index = 0; index < nonSollenexList.Count; index++)
                            {
                                UMDDevice umdDevice = nonSollenexList[index] as UMDDevice;
                                if (umdDevice.Port != null)
                                {
                                    // The port's legacy index, cast to StatusDeviceTypes, chooses
                                    // both the object type override and how section references are
                                    // filled.
                                    StatusDeviceTypes deviceIndex = (StatusDeviceTypes)umdDevice.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
                                    LayoutObjectType osType = DisplayObject.GetDisplayObjectType(Tables.GetMaxSectionsInUMDDevice(umdDevice.SerialID));
                                    // UT_SVXV and UT_SVXVN displays that were placed singly still
                                    // use the 4x3 SOLLENEX16 object type instead of the one derived
                                    // from their section count.
                                    if ((deviceIndex == StatusDeviceTypes.UT_SVXV) || (deviceIndex == StatusDeviceTypes.UT_SVXVN))
                                    {
                                        osType = LayoutObjectType.UMD_SOLLENEX16_4x3;
                                    }
                                    // AddDisplayUnitToMonitorWall may return null. The status
                                    // request below is still sent, but the position does not
                                    // advance.
                                    DisplayObject displayObject = AddDisplayUnitToMonitorWall(umdDevice, currentPoint.X, currentPoint.Y, osType, true, (DisplayObject.TallySize)Config.DefaultTallyTextSize, Config.CustomTallyFontSize, currentMonitorWall);
                                    if (displayObject != null)
                                    {
                                        // A UT_D3CH display gets the device only in section slot
                                        // 0. Other types fill their section slots through
                                        // AssignDisplaySectionReferences.
                                        if (deviceIndex == StatusDeviceTypes.UT_D3CH)
                                        {
                                            displayObject.SectionReference[0] = umdDevice;
                                        }
                                        else
                                        {
                                            displayObject.AssignDisplaySectionReferences(umdDevice);
                                        }
                                    }
                                    UpdateTSIConfiguration(false, new TSIUpdate(GetTSIStatusDeviceRequestMessage, umdDevice));
                                    if (displayObject != null)
                                    {
                                        currentRowItemCount++;
                                        if (currentRowItemCount >= itemsPerRow)
                                        {
                                            currentPoint.X = startX;
                                            currentPoint.Y += displayObject.Height / MACRO_EDITOR_TAB;
                                            currentRowItemCount = 0;
                                        }
                                        else
                                        {
                                            currentPoint.X += (displayObject.Width / MACRO_EDITOR_TAB) + 1;
                                        }
                                    }
                                }
                            }
                            // The control's total size is recalculated once after all objects are
                            // added, so its extent covers the new objects.
                            monitorWallControl.UpdateTotalControlSize();
                            SetModifiedSession(true, false);
                        }
                    }
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Runs on every drag movement. It clears all selection first, so only the object currently
        /// under the cursor is highlighted. It rebuilds the request from the tree node payload each
        /// time and passes it to that object's OnDragOver, even when it is null.
        /// </summary>
        private void monitorWallControl_DragOver(object sender, DragEventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                Point pClient = monitorWallControl.PointToClient(new Point(e.X, e.Y));
                pClient = monitorWallControl.GetVirtualMouseLocation(pClient.X, pClient.Y);
                LayoutObject target;
                if ((target = monitorWallControl.LayoutSource.Contains(pClient)) != null)
                {
                    monitorWallControl.LayoutSource.UnselectAll();
                    String[] formats = e.Data.GetFormats();
                    if (e.Data.GetDataPresent(formats[0], false) == true)
                    {
                        List<TreeNode> nodeList = (List<TreeNode>)e.Data.GetData(formats[0]);
                        DragDropObject request = BuildDragDropRequest(nodeList);
                        target.OnDragOver(sender, pClient.X, pClient.Y, request);
                    }
                }
                else
                {
                    monitorWallControl.LayoutSource.UnselectAll();
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Leaving the control clears any drag highlight and repaints.
        /// </summary>
        private void monitorWallControl_DragLeave(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                monitorWallControl.LayoutSource.UnselectAll();
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Removes a switcher/router dynamic tally area column if it contains the target switcher/router.
        /// </summary>
        /// <param name="tgv">The table grid view from which to remove the column</param>
        /// <param name="deviceName">The name of the switcher/router</param>
        private void RemoveSwitcherRouterDynamicColumn(DynamicTableGridView tgv, String deviceName)
        {
            // Removes only the first column whose Target string equals deviceName, then stops. If
            // no column matches, the grid is left unchanged.
            for (int index = 0; index < tgv.dynamicColumnList.Count; index++)
            {
                if (tgv.dynamicColumnList[index].Target == deviceName)
                {
                    tgv.RemoveDynamicColumn(tgv.dynamicColumnList[index].ColumnIndex);
                    return;
                }
            }
        }

        /// <summary>
        /// Every text change re-runs the user name validity logic.
        /// </summary>
        private void UserName_textBox_TextChanged(object sender, System.EventArgs e)
        {
            portDeviceConfigPanel_UserName_CellChangeLogic();
        }

        /// <summary>
        /// Only letters, digits and punctuation mark the device modified. Backspace, space, and
        /// symbol characters such as '+' or '$' (which Char.IsPunctuation does not count) do not.
        /// </summary>
        private void UserName_textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
            {
                SetModifiedDevice();
            }
        }

        private void UserName_textBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Every text change re-runs the URL check, which recolours the URL box.
        /// </summary>
        private void DeviceUrl_textBox_TextChanged(object sender, System.EventArgs e)
        {
            portDeviceConfigPanel_DeviceUr_CellChangeLogic();
        }

        private void DeviceUrl_textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
            {
                SetModifiedDevice();
            }
        }

        private void DeviceUrl_textBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Returns true when the URL box text is not null or empty, and colours the box to match.
        /// Whitespace-only text counts as valid because only IsNullOrEmpty is tested.
        /// </summary>
        private bool portDeviceConfigPanel_DeviceUr_CellChangeLogic()
        {
            bool success;

            if (string.IsNullOrEmpty(DeviceUrl_textbox.Text) == false)
            {
                // basic test was successful - continue                
                success = true;
                portDeviceConfigPanel_DeviceUrl_SetColoursValid(success);
            }
            else
            {
                // basic test failed - don't continue              
                success = false;
                portDeviceConfigPanel_DeviceUrl_SetColoursValid(success);
            }

            return success;
        }
        private void Password_textBox_TextChanged(object sender, System.EventArgs e)
        {
            // Every text change re-runs the password validity logic.
            portDeviceConfigPanel_Password_CellChangeLogic();
        }

        private void Password_textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
            {
                SetModifiedDevice();
            }
        }

        private void Password_textBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void portDeviceAddress_TextChanged(object sender, System.EventArgs e)
        {
            // Every address change re-runs the device address validity logic.
            portDeviceConfigPanel_DeviceAddress_CellChangeLogic();
        }

        /// <summary>
        /// Colours the first IP box: PaleGreen when the address is valid, Pink when not, and the
        /// default Control colour when the box is disabled. With override ticked, the port number
        /// text is validated together with the address. This handler only recolours portIP1, and
        /// portPortNum1_TextChanged only recolours the port box, so editing one does not refresh
        /// the other's colour.
        /// </summary>
        private void portIP1_TextChanged(object sender, EventArgs e)
        {
            if (portIP1.Enabled)
            {
                IPAddress testIP = new IPAddress();
                if (overridePort1Box.Checked == true)
                {
                    testIP.SetAddress(portIP1.Text, portPortNum1.Text);
                }
                else
                {
                    testIP.SetAddress(portIP1.Text);
                }
                if (testIP.IsValidAddress())
                {
                    portIP1.BackColor = Color.PaleGreen;
                }
                else
                {
                    portIP1.BackColor = Color.Pink;
                }
            }
            else
            {
                portIP1.BackColor = Color.FromKnownColor(KnownColor.Control);
            }
        }

        /// <summary>
        /// Same check as portIP1_TextChanged, using the second address, port number and override
        /// box.
        /// </summary>
        private void portIP2_TextChanged(object sender, EventArgs e)
        {
            if (portIP2.Enabled)
            {
                IPAddress testIP = new IPAddress();
                if (overridePort2Box.Checked == true)
                {
                    testIP.SetAddress(portIP2.Text, portPortNum2.Text);
                }
                else
                {
                    testIP.SetAddress(portIP2.Text);
                }
                if (testIP.IsValidAddress())
                {
                    portIP2.BackColor = Color.PaleGreen;
                }
                else
                {
                    portIP2.BackColor = Color.Pink;
                }
            }
            else
            {
                portIP2.BackColor = Color.FromKnownColor(KnownColor.Control);
            }
        }

        /// <summary>
        /// Runs the same address plus optional port check as portIP1_TextChanged, but colours the
        /// port number box. When override is unticked the port text plays no part in the result.
        /// </summary>
        private void portPortNum1_TextChanged(object sender, EventArgs e)
        {
            if (portPortNum1.Enabled)
            {
                IPAddress testIP = new IPAddress();
                if (overridePort1Box.Checked == true)
                {
                    testIP.SetAddress(portIP1.Text, portPortNum1.Text);
                }
                else
                {
                    testIP.SetAddress(portIP1.Text);
                }
                if (testIP.IsValidAddress())
                {
                    portPortNum1.BackColor = Color.PaleGreen;
                }
                else
                {
                    portPortNum1.BackColor = Color.Pink;
                }
            }
            else
            {
                portPortNum1.BackColor = Color.FromKnownColor(KnownColor.Control);
            }
        }

        /// <summary>
        /// Unlike the text box handlers, any key here, including backspace, marks the device
        /// modified.
        /// </summary>
        private void portPortNum1_KeyPress(object sender, KeyPressEventArgs e)
        {
            SetModifiedDevice();
        }

        private void portPortNum2_KeyPress(object sender, KeyPressEventArgs e)
        {
            SetModifiedDevice();
        }

        /// <summary>
        /// Second port number box, using the same validity rule and colours as
        /// portPortNum1_TextChanged.
        /// </summary>
        private void portPortNum2_TextChanged(object sender, EventArgs e)
        {
            if (portPortNum2.Enabled)
            {
                IPAddress testIP = new IPAddress();
                if (overridePort2Box.Checked == true)
                {
                    testIP.SetAddress(portIP2.Text, portPortNum2.Text);
                }
                else
                {
                    testIP.SetAddress(portIP2.Text);
                }
                if (testIP.IsValidAddress())
                {
                    portPortNum2.BackColor = Color.PaleGreen;
                }
                else
                {
                    portPortNum2.BackColor = Color.Pink;
                }
            }
            else
            {
                portPortNum2.BackColor = Color.FromKnownColor(KnownColor.Control);
            }
        }

        private void destGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // first we need to work out the destination object that is associated with the row that is being deleted. You can NOT do this
            // after the object has already been deleted. Instead you need to handle this event and obtain a reference to the deleted
            // object (in DynamicTableGridView) first.
            Destination dest = (Destination)destGridView.LastRowDeleted;
            // LastRowDeleted can be null, and then no cleanup is done.
            if (dest != null)
            {
                // clear any switcher/router default bus destinations that reference the deleted destination
                for (int index = 0; index < Tables.switcherRouterDeviceList.Count; index++)
                {
                    // Only devices whose type is SWR have their default program and preset bus
                    // destinations checked. A default equal to the deleted destination is cleared
                    // to null.
                    if ((int)Tables.switcherRouterDeviceList[index].GetDeviceType() == (int)ControllableDeviceType.SWR)
                    {
                        if (Tables.switcherRouterDeviceList[index].DefaultProgramBusDestination == dest)
                        {
                            Tables.switcherRouterDeviceList[index].DefaultProgramBusDestination = null;
                        }
                        if (Tables.switcherRouterDeviceList[index].DefaultPresetBusDestination == dest)
                        {
                            Tables.switcherRouterDeviceList[index].DefaultPresetBusDestination = null;
                        }
                    }
                }
                // remove all tally area cells that reference the deleted destination
                tallyAreaGridView.RemoveAllWithValue(dest);
                // check the legacy tally map area list, removing parameters that use the deleted destination
                foreach (TallyArea tArea in Tables.legacyTallyAreaList)
                {
                    foreach (TallyAreaEntry tEntry in tArea._entryTable)
                    {
                        // After RemoveAt the index steps back so the element that shifted into
                        // this slot is tested too. For example, [dest, dest, other] becomes
                        // [other] rather than leaving the second dest behind.
                        for (int index = 0; index < tEntry._destinationList.Count; index++)
                        {
                            if (tEntry._destinationList[index] == dest)
                            {
                                tEntry._destinationList.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                }
                // check the MultiCR tally map area list, removing parameters that use the deleted destination
                foreach (TallyArea tArea in Tables.multiCRTallyAreaList)
                {
                    foreach (TallyAreaEntry tEntry in tArea._entryTable)
                    {
                        for (int index = 0; index < tEntry._destinationList.Count; index++)
                        {
                            if (tEntry._destinationList[index] == dest)
                            {
                                tEntry._destinationList.RemoveAt(index);
                                index--;
                            }
                        }
                    }
                }
                // check all tally maps, remove the output items from the output axis list for the deleted destination if required
                foreach (TallyMap tMap in Tables.tallyMapList)
                {
                    // Each tally map's output axis overlay drops any item for the destination.
                    tMap.GetTallyMapControl().GetOutputAxisOverlay().RemoveItem(dest);
                }
                // Only destinations with a raw expression have their control style cleared, their
                // expression rebuilt and their TSI configuration updated.
                if (String.IsNullOrEmpty(dest.RawExpression) == false)
                {
                    dest.ControlStyleName = null;
                    dest.UpdateRawExpression();
                    UpdateTSIConfiguration(dest);
                }
                // The tally area tree is rebuilt last, after all lists have been cleaned.
                UpdateTallyAreaTree();
            }
        }

        private void destGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Adding rows only refreshes the tally area tree; no other tables are touched.
            UpdateTallyAreaTree();
        }

        private void displaysTree_DrawNode(Object sender, DrawTreeNodeEventArgs e)
        {
            // Node drawing is skipped while paintTree is false.
            if (paintTree == true) DrawNodesForTrees(displaysTree, e);
        }

        private void displaysTree_MouseDown(Object sender, MouseEventArgs e)
        {
            // A press in this tree clears the selections of all multiselect trees, passing this
            // tree as the argument.
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        private void displaysTree_MouseClick(Object sender, MouseEventArgs e)
        {
            // The node under the cursor is stored even when it is null. The displays table opens
            // only when the click is on a header node and not on its plus/minus glyph.
            TreeNode currentNode = displaysTree.GetNodeAt(e.Location);
            _currentSelectedTreeNode = currentNode;
            if (currentNode != null)
            {
                HeaderNode hNode = displaysTree.GetHeaderNode(currentNode);
                if (hNode != null)
                {
                    if (displaysTree.ClickedOnPlusMinus(hNode, e.Location) == false)
                    {
                        NavigateToTable(TableType.DISPLAYS, null, true);
                    }
                }
            }
        }

        private void displaysTree_MouseDoubleClick(Object sender, MouseEventArgs e)
        {
            TreeNode currentNode;
            if ((currentNode = displaysTree.GetNodeAt(e.Location)) != null)
            {
                // set the currentNode to the parent if this node is not a header. Then we can pick up on all click events even if not over the header
                HeaderNode hNode = displaysTree.GetHeaderNode(currentNode);
                // A double click on a non-header node always opens the displays table. On a header
                // node the table opens only when the click missed the plus/minus glyph and the
                // header node is not hidden.
                if (hNode == null)
                {
                    currentNode = currentNode.Parent;
                }
                if ((hNode == null) || (hNode != null && !displaysTree.ClickedOnPlusMinus(hNode, e.Location) && !displaysTree.NodeIsHidden(hNode.Node)))
                {
                    NavigateToTable(TableType.DISPLAYS, null, true);
                }
            }
        }

        private void displaysTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The node name is parsed with NodeName.Read. Only nodes with a non-empty destNodeName
            // start a drag, and the drag carries every selected node, not just the one under the
            // cursor, as a copy.
            NodeName.NodeNameStruct nodeName = NodeName.Read(((TreeNode)e.Item).Name);
            // A null destNodeName indicates that this node is a parent node - and we don't want to allow it to be dragged becuase it is pointless
            if (nodeName.destNodeName != null && nodeName.destNodeName != "")
            {
                List<TreeNode> selectedNodeList = displaysTree.GetSelectedNodes();
                DoDragDrop(selectedNodeList, DragDropEffects.Copy);
            }
        }

        private void expressionTree_MouseDown(Object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        private void expressionTree_MouseClick(Object sender, MouseEventArgs e)
        {
            // The node under the cursor is stored even when null. Navigation happens only for
            // header nodes clicked away from the plus/minus glyph.
            TreeNode currentNode = expressionTree.GetNodeAt(e.Location);
            _currentSelectedTreeNode = currentNode;
            if (currentNode != null)
            {
                HeaderNode hNode = expressionTree.GetHeaderNode(currentNode);
                if (hNode != null)
                {
                    if (expressionTree.ClickedOnPlusMinus(hNode, e.Location) == false)
                    {
                        // The header node's Name picks the expression table to open. Names
                        // starting with "globalControlNode" open global expressions.
                        switch (currentNode.Name)
                        {
                            case "umdControlNode":
                                NavigateToTable(TableType.UMD_EXPRESSIONS, null, true);
                                break;
                            case "gpiControlNode":
                                NavigateToTable(TableType.GPI_EXPRESSIONS, null, true);
                                break;
                            case "LEDControlNode":
                                NavigateToTable(TableType.LED_EXPRESSIONS, null, true);
                                break;
                            case "outputControlNode":
                                NavigateToTable(TableType.CROSSPOINT_EXPRESSIONS, null, true);
                                break;
                            default:
                                if (currentNode.Name.StartsWith("globalControlNode"))
                                {
                                    String allButtonsTallyAreaTableName;
                                    // With the colon form, the text from character offset
                                    // TALLY_AREAS_TAB onward is passed as the tally area table
                                    // name. Without the colon, an empty name is passed.
                                    if (currentNode.Name.StartsWith("globalControlNode:"))
                                    {
                                        allButtonsTallyAreaTableName = currentNode.Name.Substring(TALLY_AREAS_TAB);
                                    }
                                    else
                                    {
                                        allButtonsTallyAreaTableName = "";
                                    }
                                    NavigateToTable(TableType.GLOBAL_EXPRESSIONS, allButtonsTallyAreaTableName, true);
                                }
                                break;
                        }
                    }
                }
            }
        }

        private void expressionTree_MouseDoubleClick(Object sender, MouseEventArgs e)
        {
            TreeNode currentNode;
            if ((currentNode = expressionTree.GetNodeAt(e.Location)) != null)
            {
                // set the currentNode to the parent if this node is not a header. Then we can pick up on all click events even if not over the header
                HeaderNode hNode = expressionTree.GetHeaderNode(currentNode);
                // A non-header node is replaced by its parent before the switch, so
                // double-clicking a child opens the table of its parent header.
                if (hNode == null)
                {
                    currentNode = currentNode.Parent;
                }
                // Headers navigate only when the click missed the plus/minus glyph and the header
                // node is not hidden. Non-header nodes always go on to the switch.
                if ((hNode == null) || (hNode != null && !expressionTree.ClickedOnPlusMinus(hNode, e.Location) && !expressionTree.NodeIsHidden(hNode.Node)))
                {
                    switch (currentNode.Name)
                    {
                        case "umdControlNode":
                            NavigateToTable(TableType.UMD_EXPRESSIONS, null, true);
                            break;
                        case "gpiControlNode":
                            NavigateToTable(TableType.GPI_EXPRESSIONS, null, true);
                            break;
                        case "LEDControlNode":
                            NavigateToTable(TableType.LED_EXPRESSIONS, null, true);
                            break;
                        case "outputControlNode":
                            NavigateToTable(TableType.CROSSPOINT_EXPRESSIONS, null, true);
                            break;
                        default:
                            if (currentNode.Name.StartsWith("globalControlNode"))
                            {
                                String allButtonsTallyAreaTableName;
                                if (currentNode.Name.StartsWith("globalControlNode:"))
                                {
                                    allButtonsTallyAreaTableName = currentNode.Name.Substring(TALLY_AREAS_TAB);
                                }
                                else
                                {
                                    allButtonsTallyAreaTableName = "";
                                }
                                NavigateToTable(TableType.GLOBAL_EXPRESSIONS, allButtonsTallyAreaTableName, true);
                            }
                            break;
                    }
                }
            }
        }

        private void GPIInputTree_MouseDown(Object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        private void GPIInputTree_MouseClick(Object sender, MouseEventArgs e)
        {
            // The node under the cursor is stored even when null. The switch below runs only for
            // header nodes clicked away from the plus/minus glyph.
            TreeNode currentNode = GPIInputTree.GetNodeAt(e.Location);
            _currentSelectedTreeNode = currentNode;
            if (currentNode != null)
            {
                HeaderNode hNode = GPIInputTree.GetHeaderNode(currentNode);
                if (hNode != null)
                {
                    if (GPIInputTree.ClickedOnPlusMinus(hNode, e.Location) == false)
                    {
                        // Device-type headers open their device table. The three grouping headers
                        // toggle expansion instead.
                        switch (currentNode.Name)
                        {
                            case "device4211":
                                NavigateToTable(TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES, null, true);
                                break;
                            case "device4212":
                                NavigateToTable(TableType.TXI_PARALLEL_INTERFACE_DEVICES, null, true);
                                break;
                            case "deviceRCP":
                                NavigateToTable(TableType.RCP_DEVICES, null, true);
                                break;
                            case "deviceLCP":
                                NavigateToTable(TableType.LCP_DEVICES, null, true);
                                break;
                            case "deviceVGPI":
                                NavigateToTable(TableType.VIRTUAL_GPI_RECEIVERS, null, true);
                                break;
                            case "deviceEmberPlus":
                                NavigateToTable(TableType.EMBER_PLUS_DEVICES, null, true);
                                break;
                            case "deviceLDK":
                                NavigateToTable(TableType.GRASS_VALLEY_LDK_DEVICES, null, true);
                                break;
                            case "deviceModbusRtu":
                                NavigateToTable(TableType.MODBUS_RTU_DEVICES, null, true);
                                break;
                            case "deviceModbusAscii":
                                NavigateToTable(TableType.MODBUS_ASCII_DEVICES, null, true);
                                break;
                            case "device2110":
                                NavigateToTable(TableType.SMPTE_2110_DEVICES, null, true);
                                break;
                            case "deviceFuture":
                                NavigateToTable(TableType.FUTURE_DEVICES, null, true);
                                break;
                            case "parallelDevices":
                            case "GPIInNode":
                            case "GPIOutNode":
                                if (currentNode.IsExpanded == true)
                                {
                                    currentNode.Collapse();
                                }
                                else
                                {
                                    currentNode.Expand();
                                }
                                break;
                            default:
                                // Other headers are routed by their parent. Under GPIOutNode, the
                                // node text is looked up first in gpiOutputs, then in
                                // controlPanels. Under GPIInNode, it opens GPI input definitions
                                // when found. Headers with any other parent toggle expansion.
                                // Top-level headers do nothing.
                                if (currentNode.Parent != null)
                                {
                                    if (currentNode.Parent.Name == "GPIOutNode")
                                    {
                                        if (uniqueIDPKTables.gpiOutputs.ContainsKey(currentNode.Text))
                                        {
                                            NavigateToTable(TableType.GPI_OUTPUTS, currentNode.Text, true);
                                        }
                                        else if (uniqueIDPKTables.controlPanels.ContainsKey(currentNode.Text))
                                        {
                                            NavigateToTable(TableType.LED_OUTPUTS, currentNode.Text, true);
                                        }
                                    }
                                    else if (currentNode.Parent.Name == "GPIInNode")
                                    {
                                        // This single-click check accepts names from the 4211,
                                        // 4212 and RCP tables and from either virtual GPI port
                                        // type.
                                        if ((uniqueIDPKTables.interfaceDevice4211.ContainsKey(currentNode.Text)) ||
                                            (uniqueIDPKTables.interfaceDevice4212.ContainsKey(currentNode.Text)) ||
                                            (uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(currentNode.Text)) ||
                                            (PortDeviceList.GetVgpiPortDevice(currentNode.Text, PortDeviceType.VIRTUAL_GPI_TCPIP) != null) ||
                                            (PortDeviceList.GetVgpiPortDevice(currentNode.Text, PortDeviceType.VIRTUAL_GPI_SERIAL) != null))
                                        {
                                            NavigateToTable(TableType.GPI_INPUT_DEFINITIONS, currentNode.Text, true);
                                        }
                                    }
                                    else
                                    {
                                        if (currentNode.IsExpanded == true)
                                        {
                                            currentNode.Collapse();
                                        }
                                        else
                                        {
                                            currentNode.Expand();
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        private void GPIInputTree_MouseDoubleClick(Object sender, MouseEventArgs e)
        {
            TreeNode currentNode;
            if ((currentNode = GPIInputTree.GetNodeAt(e.Location)) != null)
            {
                // set the currentNode to the parent if this node is not a header. Then we can pick up on all click events even if not over the header
                HeaderNode hNode = GPIInputTree.GetHeaderNode(currentNode);
                // A non-header node is replaced by its parent, so a double click on a child is
                // routed as if its parent header was double-clicked.
                if (hNode == null)
                {
                    currentNode = currentNode.Parent;
                }
                if ((hNode == null) || (hNode != null && !GPIInputTree.ClickedOnPlusMinus(hNode, e.Location) && !GPIInputTree.NodeIsHidden(hNode.Node)))
                {
                    // On double click, "parallelDevices" does nothing and only three device
                    // headers open tables. Other names fall through to parent-based routing.
                    switch (currentNode.Name)
                    {
                        case "parallelDevices":
                            break;
                        case "device4211":
                            NavigateToTable(TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES, null, true);
                            break;
                        case "device4212":
                            NavigateToTable(TableType.TXI_PARALLEL_INTERFACE_DEVICES, null, true);
                            break;
                        case "deviceRCP":
                            NavigateToTable(TableType.RCP_DEVICES, null, true);
                            break;
                        default:
                            if (currentNode.Parent != null)
                            {
                                if (currentNode.Parent.Name == "GPIOutNode")
                                {
                                    if (uniqueIDPKTables.gpiOutputs.ContainsKey(currentNode.Text))
                                    {
                                        NavigateToTable(TableType.GPI_OUTPUTS, currentNode.Text, true);
                                    }
                                    else if (uniqueIDPKTables.controlPanels.ContainsKey(currentNode.Text))
                                    {
                                        NavigateToTable(TableType.LED_OUTPUTS, currentNode.Text, true);
                                    }
                                }
                                else if (currentNode.Parent.Name == "GPIInNode")
                                {
                                    // This double-click check also accepts the Ember+, LDK, Modbus
                                    // RTU, Modbus ASCII, SMPTE 2110 and future device tables, in
                                    // addition to those accepted on single click.
                                    if ((uniqueIDPKTables.interfaceDevice4211.ContainsKey(currentNode.Text)) ||
                                        (uniqueIDPKTables.interfaceDevice4212.ContainsKey(currentNode.Text)) ||
                                        (uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(currentNode.Text)) ||
                                        (uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(currentNode.Text)) ||
                                        (uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(currentNode.Text)) ||
                                        (uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(currentNode.Text)) ||
                                        (uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(currentNode.Text)) ||
                                        (uniqueIDPKTables.interfaceDeviceSmpte2110.ContainsKey(currentNode.Text)) ||
                                        (uniqueIDPKTables.interfaceDeviceFuture.ContainsKey(currentNode.Text)) ||
                                        (PortDeviceList.GetVgpiPortDevice(currentNode.Text, PortDeviceType.VIRTUAL_GPI_TCPIP) != null) ||
                                        (PortDeviceList.GetVgpiPortDevice(currentNode.Text, PortDeviceType.VIRTUAL_GPI_SERIAL) != null))
                                    {
                                        NavigateToTable(TableType.GPI_INPUT_DEFINITIONS, currentNode.Text, true);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        private void hardwareTree_DrawNode(Object sender, DrawTreeNodeEventArgs e)
        {
            // Same gating as displaysTree_DrawNode: nodes are drawn only while paintTree is true.
            if (paintTree == true) DrawNodesForTrees(hardwareTree, e);
        }

        private void hardwareTree_MouseDown(Object sender, MouseEventArgs e)
        {
            // A press in the hardware tree clears the selections of all multiselect trees, passing
            // this tree as the argument.
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        private void DisableMoreColumnBtn()
        {
            // Calls ShowGridViewPageStatus with two zeros and false.
            ShowGridViewPageStatus(0, 0, false);
        }
	}
}
