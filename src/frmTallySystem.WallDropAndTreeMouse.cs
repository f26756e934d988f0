/*
 * Handles drag-and-drop from the displays tree onto the monitor wall. A drop onto an existing
 * layout object is handed to that object. A drop onto empty space builds new quad and display
 * objects in a roughly square grid and asks each placed device for its status. The drag starts in
 * displaysTree_ItemDrag, which puts the selected tree nodes into the drag data; DragOver and
 * DragDrop read them back from the first data format and turn them into a DragDropObject through
 * BuildDragDropRequest, and DragOver, DragDrop and DragLeave clear the layout's selection and
 * invalidate so the wall redraws. The file also holds click navigation for the displays,
 * expression and GPI trees, live colouring of connection fields while the user types, and the
 * cleanup that removes a deleted destination from everything that refers to it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using Renci.SshNet.Common;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Completes a drop on the monitor wall. A hit on an existing layout object lets that
        /// object accept or refuse the request and then refreshes the configuration of the devices
        /// it now holds. A miss places new objects on the grid, starting at the drop point.
        /// </summary>
        private void monitorWallControl_DragDrop(object sender, DragEventArgs e)
        {
            // With no layout loaded the drop is ignored entirely, with no selection reset and no
            // repaint.
            if (monitorWallControl.LayoutSource != null)
            {
                // DragEventArgs gives screen coordinates. These are turned into client coordinates
                // and then into the layout's virtual coordinates, because the Contains hit test
                // and the objects' OnDragDrop work in virtual space.
                Point tempPoint = monitorWallControl.PointToClient(new Point(e.X, e.Y));
                tempPoint = monitorWallControl.GetVirtualMouseLocation(tempPoint.X, tempPoint.Y);

                LayoutObject tempObject;
                if ((tempObject = monitorWallControl.LayoutSource.Contains(tempPoint)) != null)
                {
                    // Only the first format on offer is read. ItemDrag puts the selected node list
                    // there, and the cast below expects a List<TreeNode>.
                    string[] formats = e.Data.GetFormats();
                    if (e.Data.GetDataPresent(formats[0], false))
                    {
                        List<TreeNode> draggedNodes = (List<TreeNode>)e.Data.GetData(formats[0]);

                        DragDropObject currentRequest;
                        // A null request means nothing is applied, but the selection is still
                        // cleared and the wall repainted below.
                        if ((currentRequest = BuildDragDropRequest(draggedNodes)) != null)
                        {
                            // The type of the first reference alone decides between the
                            // placeholder-replacement branch and the add-a-real-display branch,
                            // even when several nodes were dragged.
                            DragDropObjectType objType = currentRequest.Reference[0].type;

                            object retObj = tempObject.ReferencedObject;
                            // OnDragDrop returns false when the target refuses the request. In
                            // that case the session is not marked modified and no configuration
                            // update is sent.
                            if (tempObject.OnDragDrop(sender, tempPoint.X, tempPoint.Y, currentRequest, ref retObj))
                            {
                                SetModifiedSession(true, false);
                                // Any first reference that is not a DISPLAY_UNIT takes this
                                // branch, where an existing placeholder object gets its content
                                // replaced.
                                if (objType != DragDropObjectType.DISPLAY_UNIT)
                                {
                                    // replacing placeholder with real display!
                                    if (tempObject is DisplayObject)
                                    {
                                        // By this point OnDragDrop has run, so ReferencedObject is
                                        // read after the object has handled the drop and is cast
                                        // straight to UMDDevice.
                                        UMDDevice tempDevice = (UMDDevice)tempObject.ReferencedObject;
                                        UpdateTSIConfiguration(tempDevice, "monitorWallControl_DragDrop", 22825);
                                    }
                                    // replacing placeholder with quad!
                                    else if (tempObject is Quad16x9Object)
                                    {
                                        // One referenced object is collected from each container
                                        // slot of the quad, and all of them go into a single
                                        // status-device message with NoSelection, not one message
                                        // per slot.
                                        int sections = ((Quad16x9Object)tempObject).TotalObjects;
                                        object[] displaysToSetTempColour = new object[sections];
                                        for (int index = 0; index < sections; index++)
                                        {
                                            ContainerItem tempItem = ((Quad16x9Object)tempObject).GetContainerItem(index);
                                            displaysToSetTempColour[index] = tempItem.displayObject.ReferencedObject;
                                        }
                                        UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIDisplayUnitStatusDeviceMessage, new object[] { false, StatusDeviceControlSelection.NoSelection, displaysToSetTempColour }));
                                    }
                                }
                                else
                                {
                                    // adding a real display!
                                    if (tempObject is DisplayObject)
                                    {
                                        UMDDevice tempDevice = (UMDDevice)tempObject.ReferencedObject;
                                        // Every table entry that matches both Port and SerialID
                                        // gets its own status request. A display with several
                                        // sections stored as separate entries therefore sends
                                        // several requests.
                                        for (int count = 0; count < Tables.umdDeviceList.Count; count++)
                                        {
                                            if (Tables.umdDeviceList[count].Port == tempDevice.Port &&
                                                Tables.umdDeviceList[count].SerialID == tempDevice.SerialID)
                                            {
                                                UpdateTSIConfiguration(false, new TSIUpdate(GetTSIStatusDeviceRequestMessage, new object[] { Tables.umdDeviceList[count] }));
                                            }
                                        }
                                    }
                                    // adding a real quad!
                                    else if (tempObject is Quad16x9Object)
                                    {
                                        // Each container slot of the quad sends its own status
                                        // request, taking the slot's display object's referenced
                                        // object as a UMDDevice.
                                        for (int index = 0; index < ((Quad16x9Object)tempObject).TotalObjects; index++)
                                        {
                                            ContainerItem tempItem = ((Quad16x9Object)tempObject).GetContainerItem(index);
                                            UpdateTSIConfiguration(false, new TSIUpdate(GetTSIStatusDeviceRequestMessage, new object[] { (UMDDevice)tempItem.displayObject.ReferencedObject }));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Runs whether or not the drop was accepted, so highlights left by DragOver
                    // are always cleared once a drop lands on an object.
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.Invalidate();
                }
                else
                {
                    // Drop on empty space: the dragged displays are sorted into quad groups and
                    // single displays, then placed left to right in rows starting at the drop
                    // point.
                    string[] formats = e.Data.GetFormats();

                    if (e.Data.GetDataPresent(formats[0], false))
                    {
                        List<TreeNode> draggedNodes = (List<TreeNode>)e.Data.GetData(formats[0]);

                        DragDropObject currentRequest;
                        if ((currentRequest = BuildDragDropRequest(draggedNodes)) != null)
                        {
                            // tempCollection is replaced by a new list each time a quad group is
                            // started, so each entry in quads is its own list.
                            List<UMDDevice> tempCollection = new List<UMDDevice>();
                            List<List<UMDDevice>> quads = new List<List<UMDDevice>>();
                            List<UMDDevice> nonQuadItems = new List<UMDDevice>();

                            // The virtual drop point is divided by MACRO_EDITOR_TAB with integer
                            // division, so the starting grid cell is truncated toward zero. Object
                            // widths and heights are divided the same way when the cursor moves
                            // on.
                            Point gridPoint = new Point(tempPoint.X, tempPoint.Y);
                            gridPoint.X /= MACRO_EDITOR_TAB;
                            gridPoint.Y /= MACRO_EDITOR_TAB;

                            // build quads (true)
                            // build ward of only display units (false)
                            for (int index = 0; index < currentRequest.ObjectCount; index++)
                            {
                                // References that are not display units are skipped and never
                                // placed.
                                if (currentRequest.Reference[index].type == DragDropObjectType.DISPLAY_UNIT)
                                {
                                    UMDDevice tempDevice = (UMDDevice)currentRequest.Reference[index].reference;

                                    // A device without a port stops the whole drop. Placement only
                                    // starts after this loop, so nothing from the drag is added,
                                    // and the session is not marked modified.
                                    if (tempDevice.Port != null)
                                    {
                                        // LegacyDeviceIndex from the port's status-device info is
                                        // cast to StatusDeviceTypes to decide whether this device
                                        // forms part of a quad.
                                        StatusDeviceTypes device = (StatusDeviceTypes)tempDevice.Port.GetStatusDeviceInfo().LegacyDeviceIndex;

                                        if (device == StatusDeviceTypes.UT_SVXV)
                                        {
                                            // When a group for this SerialID exists, the quad
                                            // section is only appended to a group whose first
                                            // member has the same SerialID, and only if it is not
                                            // already in that group.
                                            if (quads.Exists(q => q.Count > 0 && q[0].SerialID == tempDevice.SerialID))
                                            {
                                                for (int quadCount = 0; quadCount < quads.Count; quadCount++)
                                                {
                                                    List<UMDDevice> tempList = quads[quadCount];
                                                    if (tempList.Count > 0 && tempList[0].SerialID == tempDevice.SerialID)
                                                    {
                                                        // Dragging two sections of the same quad still adds
                                                        // each device to its group only once.
                                                        if (!tempList.Contains(tempDevice))
                                                        {
                                                            tempList.Add(tempDevice);
                                                            quads[quadCount] = tempList;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A quad section with no group yet starts a group made
                                                // from every device in the table with the same
                                                // SerialID and a Section of 4 or less, so the whole
                                                // quad is placed even when only one of its sections
                                                // was dragged.
                                                tempCollection = new List<UMDDevice>();
                                                for (int addCount = 0; addCount < Tables.umdDeviceList.Count; addCount++)
                                                {
                                                    if (Tables.umdDeviceList[addCount].SerialID == tempDevice.SerialID &&
                                                        Tables.umdDeviceList[addCount].Section <= 4)
                                                    {
                                                        tempCollection.Add(Tables.umdDeviceList[addCount]);
                                                    }
                                                }

                                                // The group may hold sections that were never
                                                // dragged. Those sections are placed and queried
                                                // along with the dragged one.
                                                quads.Add(tempCollection);
                                            }
                                        }
                                        else
                                        {
                                            // Non-quad displays are de-duplicated, so selecting
                                            // the same display twice places it once.
                                            if (!nonQuadItems.Contains(tempDevice))
                                            {
                                                nonQuadItems.Add(tempDevice);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("Cannot add display '" + tempDevice.Name + "' to the monitor wall when no port has been assigned", "Add Display Failure", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        return;
                                    }
                                }
                            }

                            // The column count is the floor of the square root of all items, which
                            // gives a near-square block. Five items give floor(2.236) = 2 per row,
                            // nine give 3, and one gives 1. With no items the result is 0 and
                            // neither placement loop runs.
                            int perRow = (int)Math.Floor(Math.Sqrt(quads.Count + nonQuadItems.Count));
                            int initX = gridPoint.X;
                            // columnCounter is shared by the quad loop and the display loop, so
                            // single displays carry on the row the quads left unfinished and do
                            // not start a fresh row.
                            int columnCounter = 0;
                            // quads
                            for (int count = 0; count < quads.Count; count++)
                            {
                                List<UMDDevice> displays = quads[count];

                                // ParentGrid is set, and every section is assigned, before the
                                // quad is added to the layout.
                                Quad16x9Object tempQuadObj = new Quad16x9Object(gridPoint.X, gridPoint.Y);
                                tempQuadObj.ParentGrid = monitorWallControl.LayoutSource;
                                foreach (UMDDevice device in displays)
                                {
                                    tempQuadObj.AssignDisplay(device);
                                }

                                monitorWallControl.LayoutSource.AddLayoutObject(tempQuadObj, null);

                                // After the quad is added, each device in the group, dragged or
                                // pulled in from the table, gets its own status request.
                                foreach (UMDDevice display in displays)
                                {
                                    UpdateTSIConfiguration(false, new TSIUpdate(GetTSIStatusDeviceRequestMessage, new object[] { display }));
                                }

                                // Once perRow objects sit in a row, X goes back to the start
                                // column and Y moves down by the height, in grid units, of the
                                // object that closed the row. Otherwise X moves right by the
                                // object's width plus one cell. For example, an object 3 grid
                                // units wide moves the next one 4 units right, leaving one empty
                                // cell between them.
                                columnCounter++;
                                if (columnCounter >= perRow)
                                {
                                    gridPoint.X = initX;
                                    gridPoint.Y += (tempQuadObj.Height / MACRO_EDITOR_TAB);
                                    columnCounter = 0;
                                }
                                else
                                {
                                    gridPoint.X += (tempQuadObj.Width / MACRO_EDITOR_TAB) + 1;
                                }
                            }

                            // all other displays
                            for (int count = 0; count < nonQuadItems.Count; count++)
                            {
                                // Single displays are placed in the order they were first met
                                // among the dragged references.
                                UMDDevice device = nonQuadItems[count];

                                if (device.Port != null)
                                {
                                    StatusDeviceTypes tempDevice = (StatusDeviceTypes)device.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
                                    // The layout type comes from the largest section count
                                    // recorded for this SerialID. The two SVXV device types always
                                    // take the 4x3 SOLLENEX16 layout instead.
                                    LayoutObjectType type = DisplayObject.GetDisplayObjectType(Tables.GetMaxSectionsInUMDDevice(device.SerialID));
                                    if (tempDevice == StatusDeviceTypes.UT_SVXV ||
                                        tempDevice == StatusDeviceTypes.UT_SVXVN)
                                    {
                                        type = LayoutObjectType.UMD_SOLLENEX16_4x3;
                                    }

                                    // The display is added to currentMonitorWall at the current
                                    // grid cell, using the configured default tally size and
                                    // custom font size. A null result means it was not added.
                                    DisplayObject obj = AddDisplayUnitToMonitorWall(device, gridPoint.X, gridPoint.Y, type, true, (DisplayObject.TallySize)Config.DefaultTallyTextSize, Config.CustomTallyFontSize, currentMonitorWall);
                                    if (obj != null)
                                    {
                                        if (tempDevice == StatusDeviceTypes.UT_D3CH)
                                        {
                                            // there is no linking of 3CH displays
                                            obj.SectionReference[0] = device;
                                        }
                                        else
                                        {
                                            // Every other device type links all of its sections to
                                            // the new display object through
                                            // AssignDisplaySectionReferences.
                                            obj.AssignDisplaySectionReferences(device);
                                        }
                                    }

                                    // The status request goes out even when the display object
                                    // could not be created.
                                    UpdateTSIConfiguration(false, new TSIUpdate(GetTSIStatusDeviceRequestMessage, new object[] { device }));

                                    // A display that failed to be added does not move the cursor,
                                    // so the next display takes the same grid cell.
                                    if (obj == null)
                                    {
                                        continue;
                                    }

                                    columnCounter++;
                                    if (columnCounter >= perRow)
                                    {
                                        gridPoint.X = initX;
                                        gridPoint.Y += (obj.Height / MACRO_EDITOR_TAB);
                                        columnCounter = 0;
                                    }
                                    else
                                    {
                                        gridPoint.X += (obj.Width / MACRO_EDITOR_TAB) + 1;
                                    }
                                }
                            }

                            // Called after all objects are placed so that the control's size takes
                            // in the new objects, including ones placed beyond the earlier edge.
                            monitorWallControl.UpdateTotalControlSize();
                            SetModifiedSession(true, false);
                        }
                    }
                }
                // Repaints after either branch. The early return for a device without a port skips
                // this.
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Gives live hover feedback. The object under the cursor gets the built drag request
        /// through OnDragOver, so it can highlight itself, and all other selection is cleared
        /// first.
        /// </summary>
        private void monitorWallControl_DragOver(object sender, DragEventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                Point tempPoint = monitorWallControl.PointToClient(new Point(e.X, e.Y));
                tempPoint = monitorWallControl.GetVirtualMouseLocation(tempPoint.X, tempPoint.Y);

                LayoutObject tempObject;
                if ((tempObject = monitorWallControl.LayoutSource.Contains(tempPoint)) != null)
                {
                    // Clearing before OnDragOver means only the object currently under the cursor
                    // stays highlighted as the cursor moves from one object to the next.
                    monitorWallControl.LayoutSource.UnselectAll();

                    string[] formats = e.Data.GetFormats();
                    if (e.Data.GetDataPresent(formats[0], false))
                    {
                        List<TreeNode> draggedNodes = (List<TreeNode>)e.Data.GetData(formats[0]);

                        // The request is passed on even when BuildDragDropRequest returns null, so
                        // OnDragOver has to accept a null request.
                        DragDropObject currentRequest = BuildDragDropRequest(draggedNodes);
                        tempObject.OnDragOver(sender, tempPoint.X, tempPoint.Y, currentRequest);
                    }
                }
                else
                {
                    // Moving over empty space clears any highlight left on the object the cursor
                    // just left.
                    monitorWallControl.LayoutSource.UnselectAll();
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Clears drag-over highlights when the drag leaves the control without dropping.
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
        /// Removes the first dynamic column whose Target equals deviceName, comparing ordinal and
        /// case-sensitive. The loop stops after one removal because RemoveDynamicColumn changes
        /// dynamicColumnList, so later entries with the same target stay.
        /// </summary>
        private void RemoveSwitcherRouterDynamicColumn(DynamicTableGridView tgv, string deviceName)
        {
            for (int cur = 0; cur < tgv.dynamicColumnList.Count; cur++)
            {
                if (tgv.dynamicColumnList[cur].Target == deviceName)
                {
                    tgv.RemoveDynamicColumn(tgv.dynamicColumnList[cur].ColumnIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Text changes run the user-name check. Marking the device modified happens in the
        /// KeyPress handler instead.
        /// </summary>
        private void UserName_textBox_TextChanged(object sender, EventArgs e)
        {
            portDeviceConfigPanel_UserName_CellChangeLogic();
        }

        /// <summary>
        /// Only letters, digits and Unicode punctuation mark the device modified. Backspace,
        /// Delete, space and symbol characters such as '+' or '$' change the text without setting
        /// the modified flag.
        /// </summary>
        private void UserName_textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
            {
                SetModifiedDevice();
            }
        }

        private void UserName_textBox_Validating(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Re-checks the URL field on every text change so its colour follows the current content.
        /// </summary>
        private void DeviceUrl_textBox_TextChanged(object sender, EventArgs e)
        {
            portDeviceConfigPanel_DeviceUr_CellChangeLogic();
        }

        private void DeviceUrl_textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
            {
                SetModifiedDevice();
            }
        }

        private void DeviceUrl_textBox_Validating(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// The URL counts as valid for any non-empty text; whitespace alone passes. The field is
        /// recoloured and the same result is returned to the caller.
        /// </summary>
        private bool portDeviceConfigPanel_DeviceUr_CellChangeLogic()
        {
            bool tempResult = !string.IsNullOrEmpty(DeviceUrl_textbox.Text);

            portDeviceConfigPanel_DeviceUrl_SetColoursValid(tempResult);

            return tempResult;
        }

        private void Password_textBox_TextChanged(object sender, EventArgs e)
        {
            portDeviceConfigPanel_Password_CellChangeLogic();
        }

        /// <summary>
        /// Uses the same key rule as the user-name box: only letters, digits and punctuation mark
        /// the device modified.
        /// </summary>
        private void Password_textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ((Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar)))
            {
                SetModifiedDevice();
            }
        }

        private void Password_textBox_Validating(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Re-checks the device address field on every text change.
        /// </summary>
        private void portDeviceAddress_TextChanged(object sender, EventArgs e)
        {
            portDeviceConfigPanel_DeviceAddress_CellChangeLogic();
        }

        /// <summary>
        /// An invalid control is shown in a fixed colour. A valid one takes the CommGroupBox
        /// background so it blends in and is not highlighted.
        /// </summary>
        private void OnValidateSetComponentValidBackColor(Control c, bool valid)
        {
            if (!valid)
            {
                c.BackColor = Color.FromArgb(153, 39, 51);
            }
            else
            {
                c.BackColor = CommGroupBox.BackColor;
            }
        }
        /// <summary>
        /// Used while the user is editing: both outcomes get a fixed colour, so a valid entry is
        /// marked as well as an invalid one. The invalid colour matches the one in
        /// OnValidateSetComponentValidBackColor.
        /// </summary>
        private void OnEditingSetControlValidBackColor(Control c, bool valid)
        {
            if (valid)
            {
                c.BackColor = Color.FromArgb(73, 153, 92);
            }
            else
            {
                c.BackColor = Color.FromArgb(153, 39, 51);
            }
        }

        /// <summary>
        /// Validates the first IP field as the user types. The port text is only part of the check
        /// when overridePort1Box is ticked; otherwise only the address is checked.
        /// </summary>
        private void portIP1_TextChanged(object sender, EventArgs e)
        {
            if (portIP1.Enabled)
            {
                // This IPAddress has SetAddress and IsValidAddress, which System.Net.IPAddress
                // does not, so it is not that class even though System.Net types are used
                // elsewhere in the file.
                IPAddress temp = new IPAddress();

                if (overridePort1Box.Checked)
                {
                    temp.SetAddress(portIP1.Text, portPortNum1.Text);
                }
                else
                {
                    temp.SetAddress(portIP1.Text);
                }

                OnEditingSetControlValidBackColor(portIP1, temp.IsValidAddress());
            }
            else
            {
                // A disabled field goes back to the group box background, so no valid or invalid
                // colour stays on a field the user cannot edit.
                portIP1.BackColor = CommGroupBox.BackColor;
            }
        }

        /// <summary>
        /// Same as portIP1_TextChanged for the second address, using overridePort2Box and
        /// portPortNum2.
        /// </summary>
        private void portIP2_TextChanged(object sender, EventArgs e)
        {
            if (portIP2.Enabled)
            {
                IPAddress temp = new IPAddress();

                if (overridePort2Box.Checked)
                {
                    temp.SetAddress(portIP2.Text, portPortNum2.Text);
                }
                else
                {
                    temp.SetAddress(portIP2.Text);
                }

                OnEditingSetControlValidBackColor(portIP2, temp.IsValidAddress());
            }
            else
            {
                portIP2.BackColor = CommGroupBox.BackColor;
            }
        }

        /// <summary>
        /// Colours the port field by validating the combined address. When the override box is
        /// unticked the port text is ignored, so the port field's colour then depends only on the
        /// IP text.
        /// </summary>
        private void portPortNum1_TextChanged(object sender, EventArgs e)
        {
            if (portPortNum1.Enabled)
            {
                IPAddress temp = new IPAddress();

                if (overridePort1Box.Checked)
                {
                    temp.SetAddress(portIP1.Text, portPortNum1.Text);
                }
                else
                {
                    temp.SetAddress(portIP1.Text);
                }

                OnEditingSetControlValidBackColor(portPortNum1, temp.IsValidAddress());
            }
            else
            {
                portPortNum1.BackColor = CommGroupBox.BackColor;
            }

        }

        /// <summary>
        /// Unlike the text boxes above, every key press here, including Backspace and non-digits,
        /// marks the device modified.
        /// </summary>
        private void portPortNum1_KeyPress(object sender, KeyPressEventArgs e)
        {
            SetModifiedDevice();
        }

        /// <summary>
        /// Same as portPortNum1_TextChanged for the second address and port pair.
        /// </summary>
        private void portPortNum2_TextChanged(object sender, EventArgs e)
        {
            if (portPortNum2.Enabled)
            {
                IPAddress temp = new IPAddress();

                if (overridePort2Box.Checked)
                {
                    temp.SetAddress(portIP2.Text, portPortNum2.Text);
                }
                else
                {
                    temp.SetAddress(portIP2.Text);
                }

                OnEditingSetControlValidBackColor(portPortNum2, temp.IsValidAddress());
            }
            else
            {
                portPortNum2.BackColor = CommGroupBox.BackColor;
            }
        }

        /// <summary>
        /// As with the first port field, any key press marks the device modified.
        /// </summary>
        private void portPortNum2_KeyPress(object sender, KeyPressEventArgs e)
        {
            SetModifiedDevice();
        }

        #region Destination Grid View Specific

        /// <summary>
        /// Removes every reference to a deleted destination. It clears switcher defaults, tally
        /// area grid values, tally area entries in both lists and tally map overlays, updates the
        /// destination's expression and then rebuilds the tally area tree.
        /// </summary>
        private void destGridView_RowsRemoved(object sender, System.Windows.Forms.DataGridViewRowsRemovedEventArgs e)
        {
            // The event arguments only give row positions, so the deleted object is taken from the
            // grid's LastRowDeleted. If it is null, nothing is cleaned up and the tree is not
            // refreshed.
            Destination deletedDestination = (Destination)destGridView.LastRowDeleted;
            if (deletedDestination != null)
            {
                for (int devices = 0; devices < Tables.switcherRouterDeviceList.Count; devices++)
                {
                    // Only devices whose GetDeviceType() is PortDeviceType.NONE have their default
                    // program and preset destinations checked. Other devices keep theirs.
                    if (Tables.switcherRouterDeviceList[devices].GetDeviceType() == PortDeviceType.NONE)
                    {
                        // Matching uses ==, which compares references unless Destination overloads
                        // the operator, so a different Destination object with the same values is
                        // not cleared.
                        if (Tables.switcherRouterDeviceList[devices].DefaultProgramBusDestination == deletedDestination)
                        {
                            Tables.switcherRouterDeviceList[devices].DefaultProgramBusDestination = null;
                        }
                        if (Tables.switcherRouterDeviceList[devices].DefaultPresetBusDestination == deletedDestination)
                        {
                            Tables.switcherRouterDeviceList[devices].DefaultPresetBusDestination = null;
                        }
                    }
                }

                // Clears the destination from every cell in the tally area grid that holds it.
                tallyAreaGridView.RemoveAllWithValue(deletedDestination);

                foreach (TallyArea ta in Tables.legacyTallyAreaList)
                {
                    foreach (TallyAreaEntry tae in ta._entryTable)
                    {
                        // After RemoveAt the next item moves down into index cur, so cur is
                        // stepped back to check that index again. For [D, D, X] with D deleted:
                        // cur 0 removes D, giving [D, X], and cur goes to -1 then 0, which removes
                        // the second D, leaving [X] with no D skipped.
                        for (int cur = 0; cur < tae._destinationList.Count; cur++)
                        {
                            if (tae._destinationList[cur] == deletedDestination)
                            {
                                tae._destinationList.RemoveAt(cur);
                                cur--;
                            }
                        }
                    }
                }

                // The same removal is repeated for the multi-CR tally areas.
                foreach (TallyArea ta in Tables.multiCRTallyAreaList)
                {
                    foreach (TallyAreaEntry tae in ta._entryTable)
                    {
                        for (int cur = 0; cur < tae._destinationList.Count; cur++)
                        {
                            if (tae._destinationList[cur] == deletedDestination)
                            {
                                tae._destinationList.RemoveAt(cur);
                                cur--;
                            }
                        }
                    }
                }
                // Each tally map's output-axis overlay drops the destination, so a removed
                // destination no longer appears on any map.
                foreach (TallyMap tally in Tables.tallyMapList)
                {
                    tally.GetTallyMapControl().GetOutputAxisOverlay().RemoveItem(deletedDestination);
                }

                // Only a destination with a non-empty raw expression has its control style
                // cleared, its expression rebuilt and a configuration update sent.
                if (!string.IsNullOrEmpty(deletedDestination.RawExpression))
                {
                    deletedDestination.ControlStyleName = null;
                    deletedDestination.UpdateRawExpression();

                    UpdateTSIConfiguration(deletedDestination, "destGridView_RowsRemoved", 23452);
                }

                // Rebuilt last, after every list has dropped the destination, so the tree does not
                // show it.
                UpdateTallyAreaTree();
            }
        }

        /// <summary>
        /// Rebuilds the tally area tree so a new destination shows up straight away.
        /// </summary>
        private void destGridView_RowsAdded(object sender, System.Windows.Forms.DataGridViewRowsAddedEventArgs e)
        {
            UpdateTallyAreaTree();
        }

        #endregion

        #region Displays Tree Control Panel Specific

        /// <summary>
        /// Custom drawing only runs while paintTree is set. When it is cleared this handler draws
        /// nothing for the node.
        /// </summary>
        private void displaysTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (paintTree)
            {
                DrawNodesForTrees(displaysTree, e);
            }
        }

        /// <summary>
        /// The clicked tree is passed to UnselectAllNodesForAllTreeViews before its own click
        /// handling runs.
        /// </summary>
        private void displaysTree_MouseDown(object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        /// <summary>
        /// Records the node under the mouse, null included, as the current selection. It then opens
        /// the displays table only for nodes under a header and only when the click was not on that
        /// header's expand glyph, so expanding or collapsing does not switch tables.
        /// </summary>
        private void displaysTree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode tempNode = displaysTree.GetNodeAt(e.Location);
            _currentSelectedTreeNode = tempNode;

            if (tempNode != null)
            {
                HeaderNode tempParent = displaysTree.GetHeaderNode(tempNode);

                if (tempParent != null)
                {
                    if (!displaysTree.ClickedOnExpandGlyph(tempParent, e.Location))
                    {
                        NavigateToTable(TableType.DISPLAYS, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// A node with no header is replaced by its parent. It opens the displays table when there
        /// is no header, or when the click missed the header's expand glyph and the header node is
        /// not hidden.
        /// </summary>
        private void displaysTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tempNode = displaysTree.GetNodeAt(e.Location);

            if (tempNode != null)
            {
                HeaderNode tempParent = displaysTree.GetHeaderNode(tempNode);
                if (tempParent == null)
                {
                    tempNode = tempNode.Parent;
                }

                if (tempParent == null || (tempParent != null && !displaysTree.ClickedOnExpandGlyph(tempParent, e.Location) && !displaysTree.NodeIsHidden(tempParent.Node)))
                {
                    NavigateToTable(TableType.DISPLAYS, null, true);
                }
            }
        }

        /// <summary>
        /// A drag only starts for nodes whose name, as parsed by NodeName.Read, carries a non-empty
        /// destNodeName. The whole current selection is dragged, not only the node the drag began
        /// on.
        /// </summary>
        private void displaysTree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            NodeName.NodeNameStruct tempNode = NodeName.Read(((TreeNode)e.Item).Name);
            if (tempNode.destNodeName != null &&
                tempNode.destNodeName != "")
            {
                // The selection is offered as Copy. The monitor wall drop handlers read it from
                // the first data format and cast it to List<TreeNode>.
                DoDragDrop(displaysTree.GetSelectedNodes(), DragDropEffects.Copy);
            }
        }

        #endregion

        #region Expression Tree Control Panel Specific

        /// <summary>
        /// Passes the expression tree to UnselectAllNodesForAllTreeViews before its own click
        /// handling runs.
        /// </summary>
        private void expressionTree_MouseDown(object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        /// <summary>
        /// Opens the expression table that matches the clicked node's name, for nodes under a
        /// header and when the click missed the expand glyph. Unknown names do nothing.
        /// </summary>
        private void expressionTree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode tempNode = expressionTree.GetNodeAt(e.Location);
            _currentSelectedTreeNode = tempNode;

            if (tempNode != null)
            {
                HeaderNode tempParent = expressionTree.GetHeaderNode(tempNode);

                if (tempParent != null)
                {
                    if (!expressionTree.ClickedOnExpandGlyph(tempParent, e.Location))
                    {
                        switch (tempNode.Name)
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
                                // Any name starting with globalControlNode opens the global
                                // expression table. A name with the colon form passes its text
                                // from index TALLY_AREAS_TAB on as the filter; the bare name
                                // passes an empty filter.
                                if (tempNode.Name.StartsWith("globalControlNode"))
                                {
                                    string filter;
                                    if (tempNode.Name.StartsWith("globalControlNode:"))
                                    {
                                        filter = tempNode.Name.Substring(TALLY_AREAS_TAB);
                                    }
                                    else
                                    {
                                        filter = "";
                                    }

                                    NavigateToTable(TableType.GLOBAL_EXPRESSIONS, filter, true);

                                    return;
                                }

                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same name-to-table mapping as the single click, after swapping a node that
        /// has no header for its parent. It also skips headers that are hidden or whose expand
        /// glyph was hit.
        /// </summary>
        private void expressionTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tempNode = expressionTree.GetNodeAt(e.Location);

            if (tempNode != null)
            {
                HeaderNode tempParent = expressionTree.GetHeaderNode(tempNode);
                if (tempParent == null)
                {
                    tempNode = tempNode.Parent;
                }

                if (tempParent == null || (tempParent != null && !expressionTree.ClickedOnExpandGlyph(tempParent, e.Location) && !expressionTree.NodeIsHidden(tempParent.Node)))
                {
                    switch (tempNode.Name)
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
                            if (tempNode.Name.StartsWith("globalControlNode"))
                            {
                                string filter;
                                if (tempNode.Name.StartsWith("globalControlNode:"))
                                {
                                    filter = tempNode.Name.Substring(TALLY_AREAS_TAB);
                                }
                                else
                                {
                                    filter = "";
                                }

                                NavigateToTable(TableType.GLOBAL_EXPRESSIONS, filter, true);

                                return;
                            }

                            break;
                    }
                }
            }
        }

        #endregion

        #region GPI Input Tree Control Panel Specific

        /// <summary>
        /// Passes the GPI tree to UnselectAllNodesForAllTreeViews before its own click handling
        /// runs.
        /// </summary>
        private void GPIInputTree_MouseDown(object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        /// <summary>
        /// Routes a single click by node name. Device category nodes open their device tables. The
        /// three group nodes toggle expand or collapse. Children of GPIOutNode and GPIInNode open
        /// their definition tables, and any other child toggles.
        /// </summary>
        private void GPIInputTree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode tempNode = GPIInputTree.GetNodeAt(e.Location);
            _currentSelectedTreeNode = tempNode;

            if (tempNode != null)
            {
                HeaderNode tempParent = GPIInputTree.GetHeaderNode(tempNode);

                if (tempParent != null)
                {
                    if (!GPIInputTree.ClickedOnExpandGlyph(tempParent, e.Location))
                    {
                        switch (tempNode.Name)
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
                            // These group nodes expand or collapse on a single click, anywhere on
                            // the row that misses the header's expand glyph, not only on the
                            // glyph.
                            case "parallelDevices":
                            case "GPIInNode":
                            case "GPIOutNode":
                                if (tempNode.IsExpanded)
                                {
                                    tempNode.Collapse();
                                }
                                else
                                {
                                    tempNode.Expand();
                                }
                                break;
                            default:
                                // A node that matches no case and has no parent does nothing.
                                if (tempNode.Parent != null)
                                {
                                    if (tempNode.Parent.Name == "GPIOutNode")
                                    {
                                        // An output name found in gpiOutputs opens GPI outputs.
                                        // Otherwise a control-panel name opens LED outputs, and a
                                        // name found in neither opens nothing.
                                        if (uniqueIDPKTables.gpiOutputs.ContainsKey(tempNode.Text))
                                        {
                                            NavigateToTable(TableType.GPI_OUTPUTS, tempNode.Text, true);
                                        }
                                        else if (uniqueIDPKTables.controlPanels.ContainsKey(tempNode.Text))
                                        {
                                            NavigateToTable(TableType.LED_OUTPUTS, tempNode.Text, true);
                                        }
                                    }
                                    else if (tempNode.Parent.Name == "GPIInNode")
                                    {
                                        // An input opens its definitions when its text is a key in
                                        // any of these interface device tables or names a virtual
                                        // GPI port device over TCP/IP or serial. Otherwise the
                                        // click does nothing.
                                        if (uniqueIDPKTables.interfaceDevice4211.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDevice4212.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceVGPI.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceSmpte2110.ContainsKey(tempNode.Text) ||
                                            PortDeviceList.GetVgpiPortDevice(tempNode.Text, PortDeviceType.VIRTUAL_GPI_TCPIP) != null ||
                                            PortDeviceList.GetVgpiPortDevice(tempNode.Text, PortDeviceType.VIRTUAL_GPI_SERIAL) != null)
                                        {
                                            NavigateToTable(TableType.GPI_INPUT_DEFINITIONS, tempNode.Text, true);
                                        }
                                    }
                                    else
                                    {
                                        // Children of any other parent toggle like the group
                                        // nodes.
                                        if (tempNode.IsExpanded)
                                        {
                                            tempNode.Collapse();
                                        }
                                        else
                                        {
                                            tempNode.Expand();
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Double-click routing for the GPI tree, after swapping a node that has no header for its
        /// parent. It handles a smaller set of category names than the single click, and the group
        /// nodes do not toggle here.
        /// </summary>
        private void GPIInputTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNode tempNode = GPIInputTree.GetNodeAt(e.Location);

            if (tempNode != null)
            {
                HeaderNode tempParent = GPIInputTree.GetHeaderNode(tempNode);
                if (tempParent == null)
                {
                    tempNode = tempNode.Parent;
                }

                if (tempParent == null || (tempParent != null && !GPIInputTree.ClickedOnExpandGlyph(tempParent, e.Location) && !GPIInputTree.NodeIsHidden(tempParent.Node)))
                {
                    switch (tempNode.Name)
                    {
                        // parallelDevices is matched so that a double-click on it does nothing.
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
                            // Output and input children are routed as in the single click.
                            // Children of other parents do nothing on double-click.
                            if (tempNode.Parent != null)
                            {
                                if (tempNode.Parent.Name == "GPIOutNode")
                                {
                                    if (uniqueIDPKTables.gpiOutputs.ContainsKey(tempNode.Text))
                                    {
                                        NavigateToTable(TableType.GPI_OUTPUTS, tempNode.Text, true);
                                    }
                                    else if (uniqueIDPKTables.controlPanels.ContainsKey(tempNode.Text))
                                    {
                                        NavigateToTable(TableType.LED_OUTPUTS, tempNode.Text, true);
                                    }
                                }
                                else if (tempNode.Parent.Name == "GPIInNode")
                                {
                                    // This lookup checks interfaceDeviceFuture but not
                                    // interfaceDeviceVGPI, plus the same two virtual GPI
                                    // port-device lookups.
                                    if (uniqueIDPKTables.interfaceDevice4211.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDevice4212.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceRCP.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceEmberPlus.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceGrassValleyLDK.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceModbusRtu.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceModbusAscii.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceSmpte2110.ContainsKey(tempNode.Text) ||
                                            uniqueIDPKTables.interfaceDeviceFuture.ContainsKey(tempNode.Text) ||
                                            PortDeviceList.GetVgpiPortDevice(tempNode.Text, PortDeviceType.VIRTUAL_GPI_TCPIP) != null ||
                                            PortDeviceList.GetVgpiPortDevice(tempNode.Text, PortDeviceType.VIRTUAL_GPI_SERIAL) != null)
                                    {
                                        NavigateToTable(TableType.GPI_INPUT_DEFINITIONS, tempNode.Text, true);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }

        #endregion

        #region HardwareTree Specific


        /// <summary>
        /// Custom drawing for the hardware tree, gated by paintTree like the displays tree.
        /// </summary>
        private void hardwareTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (paintTree)
            {
                DrawNodesForTrees(hardwareTree, e);
            }
        }

        /// <summary>
        /// Passes the hardware tree to UnselectAllNodesForAllTreeViews before its own click
        /// handling runs.
        /// </summary>
        private void hardwareTree_MouseDown(object sender, MouseEventArgs e)
        {
            UnselectAllNodesForAllTreeViews((MultiselectTreeView)sender);
        }

        #endregion

        /// <summary>
        /// Hands the whole job to ShowGridViewPageStatus, passing 0, 0 and false.
        /// </summary>
        private void DisableMoreColumnBtn()
        {
            ShowGridViewPageStatus(0, 0, false);
        }
    }
}
