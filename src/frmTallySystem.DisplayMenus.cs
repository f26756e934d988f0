/*
 * Menu handlers for the monitor-wall layout editor. They add display objects at the snapped mouse
 * position, swap a selected display for another display type, change its tally text placement and
 * size, clear its device assignment, or delete it. Swapping goes through ReplaceDisplayInLayout,
 * which puts a new object into the same slot of the layout's GridObjects list and moves it if it
 * now overlaps a neighbour. Each handler first checks that monitorWallControl.LayoutSource is set.
 * Handlers that change something call SetModifiedSession(true, false), and most finish by
 * invalidating monitorWallControl so it repaints. For a Quad16x9Object selection, the property
 * handlers act on the slot display held in layoutMenuObject, not on the quad as a whole.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TallyConsoleApplication.Properties;
using Timer = System.Windows.Forms.Timer;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Builds a display of layoutObjectType from the settings and device reference of
        /// originalObject and puts it in the same index of layout.GridObjects, so list order is
        /// kept. It returns the new object. It returns originalObject when a quad is asked to
        /// become a quad. It returns null when originalObject is not in the list (matched by
        /// reference, so null never matches) or is neither a DisplayObject nor a Quad16x9Object.
        /// Callers must reselect the result, because the old instance is no longer in the layout.
        /// </summary>
        private LayoutObject ReplaceDisplayInLayout(MonitorWall monitorWall, LayoutObject originalObject, LayoutObjectType layoutObjectType)
        {
            var layout = monitorWall.Layout;

            // Turning a quad into a quad would only lose its other slots, so the same object is
            // handed back unchanged.
            if (originalObject is Quad16x9Object && layoutObjectType == LayoutObjectType.UMD_QUAD_16x9)
                return originalObject;

            for (var i = 0; i < layout.GridObjects.Count; i++)
            {
                var currentObject = layout.GridObjects[i];
                // Matching is by reference, so only the exact selected instance is replaced, even
                // if another object holds equal values.
                if (currentObject != originalObject) continue;

                // Create the new replace object layout
                if (originalObject is DisplayObject)
                {
                    var originalDisplayObj = (DisplayObject)currentObject;
                    LayoutObject newDisplayObj;

                    if (layoutObjectType == LayoutObjectType.UMD_QUAD_16x9)
                    {
                        // The Quad16x9Object constructor takes grid cells, not pixels, so the
                        // pixel position is divided by MACRO_EDITOR_TAB. With a step of 10, Left
                        // 137 becomes cell 13, so the quad snaps to pixel 130.
                        var newObject = new Quad16x9Object(currentObject.Left / MACRO_EDITOR_TAB, currentObject.Top / MACRO_EDITOR_TAB)
                        {
                            ParentGrid = layout,
                        };
                        // Only the first quad slot receives the old display's device, and only
                        // Section1Text is carried over. Section2Text and Section3Text have no
                        // target in a quad slot.
                        newObject.GetContainerItem(0).displayObject.ReferencedObject = originalObject.ReferencedObject;
                        newObject.SetSectionText(1, originalDisplayObj.Section1Text);

                        newDisplayObj = newObject;
                    }
                    else
                    {
                        // For any non-quad target, the layout factory builds the object from the
                        // old display's text placement, tally size and custom font size, so those
                        // settings survive the type change.
                        var newObject = monitorWall.Layout.CreateDisplayLayoutObject(layoutObjectType, originalDisplayObj.TextIsBelow, originalDisplayObj.TallyTextSize,
                            originalDisplayObj.CustomFontSize);
                        // Left and Top are copied in pixels as they stand. The new type may be a
                        // different size, which is why overlap is checked after the swap.
                        newObject.Left = currentObject.Left;
                        newObject.Top = currentObject.Top;
                        newObject.ReferencedObject = currentObject.ReferencedObject;
                        newObject.Section1Text = originalDisplayObj.Section1Text;
                        newObject.Section2Text = originalDisplayObj.Section2Text;
                        newObject.Section3Text = originalDisplayObj.Section3Text;

                        newDisplayObj = newObject;
                    }
                    // The list slot is overwritten before the overlap test, so IntersectsWith sees
                    // the new object and not the old one at the same position.
                    layout.GridObjects[i] = newDisplayObj;
                    // A larger display can now cover a neighbour. In that case
                    // FindFreeVerticalSpot returns a free spot in grid cells, which is multiplied
                    // back to pixels.
                    if (layout.IntersectsWith(newDisplayObj.Boundary, newDisplayObj))
                    {
                        var validLayoutArea = layout.FindFreeVerticalSpot(newDisplayObj);
                        newDisplayObj.Left = validLayoutArea.X * MACRO_EDITOR_TAB;
                        newDisplayObj.Top = validLayoutArea.Y * MACRO_EDITOR_TAB;
                    }
                    this.monitorWallControl.Invalidate();
                    return newDisplayObj;
                }
                // A quad is turned into a single display built from one slot: the first slot that
                // has a device reference. Devices in the other slots are not carried over.
                if (originalObject is Quad16x9Object)
                {
                    var quadObj = (Quad16x9Object) originalObject;
                    for (var j = 0; j < quadObj.TotalObjects; j++)
                    {
                        var containerItem = quadObj.GetContainerItem(j);
                        // Empty quad slots are skipped. If every slot is empty, the first slot is
                        // used.
                        if (containerItem.displayObject.ReferencedObject == null)
                        {
                            // An empty slot that is not the last one is skipped. Reaching the last
                            // slot while it is also empty means no slot had a device, so slot 0
                            // supplies the text settings and the reference stays null.
                            if (j < quadObj.TotalObjects - 1) continue;
                            containerItem = quadObj.GetContainerItem(0);
                        }

                        var originalDisplayObject = containerItem.displayObject;
                        // Settings come from the chosen slot's display object, not the quad. Only
                        // Section1Text is copied, because a slot carries a single text section.
                        var newObject = monitorWall.Layout.CreateDisplayLayoutObject(layoutObjectType, originalDisplayObject.TextIsBelow, originalDisplayObject.TallyTextSize,
                            originalDisplayObject.CustomFontSize);
                        newObject.Left = currentObject.Left;
                        newObject.Top = currentObject.Top;
                        newObject.ReferencedObject = originalDisplayObject.ReferencedObject;
                        newObject.Section1Text = originalDisplayObject.Section1Text;

                        // Same in-place swap and overlap move as for a plain display. Because of
                        // the return inside the loop, at most one slot is ever turned into a
                        // display.
                        layout.GridObjects[i] = newObject;
                        if (layout.IntersectsWith(newObject.Boundary, newObject))
                        {
                            var validLayoutArea = layout.FindFreeVerticalSpot(newObject);
                            newObject.Left = validLayoutArea.X * MACRO_EDITOR_TAB;
                            newObject.Top = validLayoutArea.Y * MACRO_EDITOR_TAB;
                        }
                        this.monitorWallControl.Invalidate();
                        return newObject;
                    }
                }
            }
            // Reached when the object is not in GridObjects or its type is not handled. Every
            // handler checks for null before using the result.
            return null;
        }

        /// <summary>
        /// Turns the selected object into a UMD_NONE display. The cast needs a DisplayObject, so
        /// the result of a quad-to-quad call would not fit here.
        /// </summary>
        private void noneDisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var newDisplayObj = (DisplayObject)ReplaceDisplayInLayout(currentMonitorWall, monitorWallControl.LayoutSource.MainSelectedObject, LayoutObjectType.UMD_NONE);
                if (newDisplayObj != null)
                {
                    // A new display does not yet map its sections to the device, so
                    // AssignDisplaySectionReferences rebinds them from the carried-over UMDDevice.
                    // A display with no device skips this.
                    if (newDisplayObj.ReferencedObject != null)
                    {
                        newDisplayObj.AssignDisplaySectionReferences((UMDDevice)newDisplayObj.ReferencedObject);
                    }
                    // The old instance was removed from the list, so selection is moved to the new
                    // object. Otherwise MainSelectedObject would point at an object that is no
                    // longer in the layout.
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.LayoutSource.SelectObject(newDisplayObj);
                    monitorWallControl.Invalidate();
                    SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// Turns the selection into a 16x9 quad. When the selection is already a quad, the same
        /// object comes back and still goes through the reselect and modified-flag steps below.
        /// </summary>
        private void quad16x9DisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var newDisplayObj = (Quad16x9Object)ReplaceDisplayInLayout(currentMonitorWall, monitorWallControl.LayoutSource.MainSelectedObject, LayoutObjectType.UMD_QUAD_16x9);
                if (newDisplayObj != null)
                {
                    // Only slot 0 can hold a device after a swap, so only its section references
                    // are rebound.
                    if (newDisplayObj.GetContainerItem(0).displayObject.ReferencedObject != null)
                    {
                        newDisplayObj.GetContainerItem(0).displayObject.AssignDisplaySectionReferences((UMDDevice)newDisplayObj.GetContainerItem(0).displayObject.ReferencedObject);
                    }
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.LayoutSource.SelectObject(newDisplayObj);
                    monitorWallControl.Invalidate();
                    SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// Turns the selection into a UMD_SOLLENEX16_4x3 display, rebinding sections and moving the
        /// selection to the new object in the same way as the other type handlers.
        /// </summary>
        private void singleSolleNex16DisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var newDisplayObj = (DisplayObject)ReplaceDisplayInLayout(currentMonitorWall, monitorWallControl.LayoutSource.MainSelectedObject, LayoutObjectType.UMD_SOLLENEX16_4x3);
                if (newDisplayObj != null)
                {
                    if (newDisplayObj.ReferencedObject != null)
                    {
                        newDisplayObj.AssignDisplaySectionReferences((UMDDevice)newDisplayObj.ReferencedObject);
                    }
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.LayoutSource.SelectObject(newDisplayObj);
                    monitorWallControl.Invalidate();
                    SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// Turns the selection into a single 16x9 display. A quad source keeps only its first slot
        /// that has a device.
        /// </summary>
        private void single16x9DisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var newDisplayObj = (DisplayObject)ReplaceDisplayInLayout(currentMonitorWall, monitorWallControl.LayoutSource.MainSelectedObject, LayoutObjectType.UMD_SINGLE_16x9);
                if (newDisplayObj != null)
                {
                    if (newDisplayObj.ReferencedObject != null)
                    {
                        newDisplayObj.AssignDisplaySectionReferences((UMDDevice)newDisplayObj.ReferencedObject);
                    }
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.LayoutSource.SelectObject(newDisplayObj);
                    monitorWallControl.Invalidate();
                    SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// Turns the selection into a single 4x3 display. Text placement, tally size and custom
        /// font size are kept from the old object.
        /// </summary>
        private void singleDisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var newDisplayObj = (DisplayObject)ReplaceDisplayInLayout(currentMonitorWall, monitorWallControl.LayoutSource.MainSelectedObject, LayoutObjectType.UMD_SINGLE_4x3);
                if (newDisplayObj != null)
                {
                    if (newDisplayObj.ReferencedObject != null)
                    {
                        newDisplayObj.AssignDisplaySectionReferences((UMDDevice)newDisplayObj.ReferencedObject);
                    }
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.LayoutSource.SelectObject(newDisplayObj);
                    monitorWallControl.Invalidate();
                    SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// Turns the selection into a dual 4x3 display. From a plain display all three section
        /// texts are copied; from a quad only Section1Text is.
        /// </summary>
        private void dualDisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var newDisplayObj = (DisplayObject)ReplaceDisplayInLayout(currentMonitorWall, monitorWallControl.LayoutSource.MainSelectedObject, LayoutObjectType.UMD_DUAL_4x3);
                if (newDisplayObj != null)
                {
                    if (newDisplayObj.ReferencedObject != null)
                    {
                        newDisplayObj.AssignDisplaySectionReferences((UMDDevice)newDisplayObj.ReferencedObject);
                    }
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.LayoutSource.SelectObject(newDisplayObj);
                    monitorWallControl.Invalidate();
                    SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// Turns the selection into a triple 4x3 display, using the same swap, overlap move and
        /// reselect sequence.
        /// </summary>
        private void tripleDisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var newDisplayObj = (DisplayObject)ReplaceDisplayInLayout(currentMonitorWall, monitorWallControl.LayoutSource.MainSelectedObject, LayoutObjectType.UMD_TRIPLE_4x3);
                if (newDisplayObj != null)
                {
                    if (newDisplayObj.ReferencedObject != null)
                    {
                        newDisplayObj.AssignDisplaySectionReferences((UMDDevice)newDisplayObj.ReferencedObject);
                    }
                    monitorWallControl.LayoutSource.UnselectAll();
                    monitorWallControl.LayoutSource.SelectObject(newDisplayObj);
                    monitorWallControl.Invalidate();
                    SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// Puts the tally text above the display. The session is marked modified only when the
        /// value actually changes from below to above.
        /// </summary>
        private void aboveDisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                if (monitorWallControl.LayoutSource.MainSelectedObject is DisplayObject)
                {
                    if (((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow)
                    {
                        SetModifiedSession(true, false);
                    }
                    ((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow = false;
                    // Refreshes the placement menu state from the value just written.
                    UpdateBelowDisplayContext(((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow);
                }
                else if (monitorWallControl.LayoutSource.MainSelectedObject is Quad16x9Object)
                {
                    // For a quad, the setting goes on the slot display stored in layoutMenuObject,
                    // not on the quad, so each slot keeps its own placement.
                    var quadItem = (DisplayObject)layoutMenuObject;
                    if (quadItem.TextIsBelow)
                    {
                        SetModifiedSession(true, false);
                    }
                    quadItem.TextIsBelow = false;
                    UpdateBelowDisplayContext(quadItem.TextIsBelow);
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Mirror of the above handler. It sets TextIsBelow to true and marks the session modified
        /// only on an actual change.
        /// </summary>
        private void belowDisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                if (monitorWallControl.LayoutSource.MainSelectedObject is DisplayObject)
                {
                    if (!((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow)
                    {
                        SetModifiedSession(true, false);
                    }
                    ((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow = true;
                    UpdateBelowDisplayContext(((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow);
                }
                else if (monitorWallControl.LayoutSource.MainSelectedObject is Quad16x9Object)
                {
                    // Quad branch: the slot display in layoutMenuObject is changed, not the
                    // selected quad.
                    var quadItem = (DisplayObject)layoutMenuObject;
                    if (!quadItem.TextIsBelow)
                    {
                        SetModifiedSession(true, false);
                    }
                    quadItem.TextIsBelow = true;
                    UpdateBelowDisplayContext(quadItem.TextIsBelow);
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Sets tally text size NORMAL. As with placement, the modified flag is raised only when
        /// the size was different before.
        /// </summary>
        private void normalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                if (monitorWallControl.LayoutSource.MainSelectedObject is DisplayObject)
                {
                    if (((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TallyTextSize != DisplayObject.TallySize.NORMAL)
                    {
                        SetModifiedSession(true, false);
                    }
                    ((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TallyTextSize = DisplayObject.TallySize.NORMAL;
                    // In the plain-display branch the placement menu state is refreshed from
                    // TextIsBelow. The quad branch instead refreshes the size menu state through
                    // UpdateTallyTextSizeContext.
                    UpdateBelowDisplayContext(((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow);
                }
                else if (monitorWallControl.LayoutSource.MainSelectedObject is Quad16x9Object)
                {
                    // The size is stored on the quad slot display held in layoutMenuObject, so
                    // other slots of the same quad keep their own sizes.
                    var quadItem = (DisplayObject)layoutMenuObject;
                    if (quadItem.TallyTextSize != DisplayObject.TallySize.NORMAL)
                    {
                        SetModifiedSession(true, false);
                    }
                    quadItem.TallyTextSize = DisplayObject.TallySize.NORMAL;
                    UpdateTallyTextSizeContext(quadItem.TallyTextSize);
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Sets tally text size LARGER on the selected display or quad slot, with the same
        /// modified-only-on-change rule.
        /// </summary>
        private void largerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                if (monitorWallControl.LayoutSource.MainSelectedObject is DisplayObject)
                {
                    if (((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TallyTextSize != DisplayObject.TallySize.LARGER)
                    {
                        SetModifiedSession(true, false);
                    }
                    ((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TallyTextSize = DisplayObject.TallySize.LARGER;
                    UpdateBelowDisplayContext(((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow);
                }
                else if (monitorWallControl.LayoutSource.MainSelectedObject is Quad16x9Object)
                {
                    var quadItem = (DisplayObject)layoutMenuObject;
                    if (quadItem.TallyTextSize != DisplayObject.TallySize.LARGER)
                    {
                        SetModifiedSession(true, false);
                    }
                    quadItem.TallyTextSize = DisplayObject.TallySize.LARGER;
                    UpdateTallyTextSizeContext(quadItem.TallyTextSize);
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Sets tally text size LARGEST on the selected display or quad slot, in the same way as
        /// the other size handlers.
        /// </summary>
        private void largestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                if (monitorWallControl.LayoutSource.MainSelectedObject is DisplayObject)
                {
                    if (((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TallyTextSize != DisplayObject.TallySize.LARGEST)
                    {
                        SetModifiedSession(true, false);
                    }
                    ((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TallyTextSize = DisplayObject.TallySize.LARGEST;
                    UpdateBelowDisplayContext(((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow);
                }
                else if (monitorWallControl.LayoutSource.MainSelectedObject is Quad16x9Object)
                {
                    var quadItem = (DisplayObject)layoutMenuObject;
                    if (quadItem.TallyTextSize != DisplayObject.TallySize.LARGEST)
                    {
                        SetModifiedSession(true, false);
                    }
                    quadItem.TallyTextSize = DisplayObject.TallySize.LARGEST;
                    UpdateTallyTextSizeContext(quadItem.TallyTextSize);
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// This handler sets ENTIRE_DISPLAY, not a font size. The numeric custom size is edited
        /// separately by setCustomFontSizeToolStripMenuItem_Click.
        /// </summary>
        private void customToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                if (monitorWallControl.LayoutSource.MainSelectedObject is DisplayObject)
                {
                    if (((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TallyTextSize != DisplayObject.TallySize.ENTIRE_DISPLAY)
                    {
                        SetModifiedSession(true, false);
                    }
                    ((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TallyTextSize = DisplayObject.TallySize.ENTIRE_DISPLAY;
                    UpdateBelowDisplayContext(((DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject).TextIsBelow);
                }
                else if (monitorWallControl.LayoutSource.MainSelectedObject is Quad16x9Object)
                {
                    var quadItem = (DisplayObject)layoutMenuObject;
                    if (quadItem.TallyTextSize != DisplayObject.TallySize.ENTIRE_DISPLAY)
                    {
                        SetModifiedSession(true, false);
                    }
                    quadItem.TallyTextSize = DisplayObject.TallySize.ENTIRE_DISPLAY;
                    UpdateTallyTextSizeContext(quadItem.TallyTextSize);
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Asks for a new CustomFontSize, pre-filled with the current value, for a plain display or
        /// for the quad slot in layoutMenuObject. Any other selection type, or none, leaves
        /// selectedObject null and does nothing.
        /// </summary>
        private void setCustomFontSizeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                DisplayObject selectedObject = null;
                if (monitorWallControl.LayoutSource.MainSelectedObject is DisplayObject)
                {
                    selectedObject = (DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject;
                }
                else if (monitorWallControl.LayoutSource.MainSelectedObject is Quad16x9Object)
                {
                    selectedObject = (DisplayObject)layoutMenuObject;
                }

                if (selectedObject != null)
                {
                    var inputBox = new InputBox();
                    var value = inputBox.Show(this, "Set Custom Tally Font Size", "Size of font for tally text",
                        selectedObject.CustomFontSize.ToString());

                    // Comparing the returned string with the current value as text means an
                    // unchanged entry skips both validation and the modified flag. An entry of
                    // "12" when the size is 12 is therefore a no-op.
                    if (value != selectedObject.CustomFontSize.ToString())
                    {
                        // Only a numeric string whose value is above zero is stored. "0", "-3" and
                        // "abc" all show the error box and leave the old size in place.
                        if (Utils.IsNumeric(value) && Convert.ToInt32(value) > 0)
                        {
                            selectedObject.CustomFontSize = Convert.ToInt32(value);
                            SetModifiedSession(true, false);
                        }
                        else
                        {
                            MessageBox.Show("Tally font size must be a number greater than 0", "Invalid Input",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }
                    }
                    // Repaints even when the value was rejected or left unchanged.
                    monitorWallControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Clears the device assignment from the selected display, or from every slot of a selected
        /// quad. Text and section references are cleared before the reference itself is dropped.
        /// </summary>
        private void unassignUMDMonitorMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                // Count the references there currently are.
                var referencesCount = 0;
                // Walks every object in the layout before touching the selection. Any referenced
                // display whose UMDDevice has no Port shows an error and ends the whole handler,
                // so nothing is unassigned.
                for (var i = 0; i < monitorWallControl.LayoutSource.GridObjects.Count; i++)
                {
                    var layoutObj = monitorWallControl.LayoutSource.GridObjects[i];
                    if (layoutObj is DisplayObject)
                    {
                        if (layoutObj.ReferencedObject != null)
                        {
                            var reference = (UMDDevice)layoutObj.ReferencedObject;
                            if (reference.Port == null)
                            {
                                MessageBox.Show("Cannot unassign display unit from UMD monitor because no port was assigned", "Unassign Display Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            var tallyType = reference.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
                            // For devices whose LegacyDeviceIndex equals TALLY_AREAS_TAB, a match
                            // needs both SerialID and Section. For other devices SerialID alone is
                            // enough.
                            if (tallyType == TALLY_AREAS_TAB)
                            {
                                if ((((UMDDevice)layoutObj.ReferencedObject).SerialID == ((UMDDevice)layoutMenuObject.ReferencedObject).SerialID)
                                        && ((UMDDevice)layoutObj.ReferencedObject).Section == ((UMDDevice)layoutMenuObject.ReferencedObject).Section)
                                {
                                    referencesCount++;
                                }
                            }
                            else
                            {
                                if ((((UMDDevice)layoutObj.ReferencedObject).SerialID == ((UMDDevice)layoutMenuObject.ReferencedObject).SerialID))
                                {
                                    referencesCount++;
                                }
                            }

                        }
                    }
                    else if (layoutObj is Quad16x9Object)
                    {
                        var quadObject = (Quad16x9Object)layoutObj;
                        // Quad slots are matched on SerialID only, whatever their device type.
                        for (var j = 0; j < quadObject.TotalObjects; j++)
                        {
                            if ((quadObject.GetContainerItem(j).displayObject.ReferencedObject != null) && (((UMDDevice)quadObject.GetContainerItem(j).displayObject.ReferencedObject).SerialID
                                                                                                                    == ((UMDDevice)layoutMenuObject.ReferencedObject).SerialID))
                            {
                                referencesCount++;
                            }
                        }
                    }
                }

                if (monitorWallControl.LayoutSource.MainSelectedObject is DisplayObject)
                {
                    var originalDisplayObj = (DisplayObject)monitorWallControl.LayoutSource.MainSelectedObject;

                    _ = ((UMDDevice)originalDisplayObj.ReferencedObject).Port.GetStatusDeviceInfo().LegacyDeviceIndex;

                    // Clears all three section texts before dropping the section references and
                    // the device, so the display is left fully blank.
                    originalDisplayObj.Section1Text = originalDisplayObj.Section2Text = originalDisplayObj.Section3Text = null;
                    originalDisplayObj.ClearSectionReferences();
                    originalDisplayObj.ReferencedObject = null;
                    SetModifiedSession(true, false);
                }
                else if (monitorWallControl.LayoutSource.MainSelectedObject is Quad16x9Object)
                {
                    var quadObj = (Quad16x9Object)monitorWallControl.LayoutSource.MainSelectedObject;

                    // Each slot's text and section references are cleared even when the slot has
                    // no device. UnassignDisplay is only called for slots that have one, and only
                    // those calls raise the modified flag.
                    for (var i = 0; i < quadObj.TotalObjects; i++)
                    {
                        var displayObj = quadObj.GetContainerItem(i).displayObject;
                        displayObj.SetSectionText(1, null);
                        displayObj.ClearSectionReferences();
                        if (displayObj.ReferencedObject != null)
                        {
                            quadObj.UnassignDisplay((UMDDevice)displayObj.ReferencedObject);
                            SetModifiedSession(true, false);
                        }
                    }
                }
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Removes the selected object from the layout. UpdateTotalControlSize then recomputes the
        /// control's size, since the removed object may have defined the layout's extent.
        /// </summary>
        private void deleteUMDMonitorMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var selectedObject = monitorWallControl.LayoutSource.MainSelectedObject;
                if (selectedObject != null)
                {
                    monitorWallControl.LayoutSource.Remove(selectedObject);
                    SetModifiedSession(true, false);
                    monitorWallControl.UpdateTotalControlSize();
                    monitorWallControl.Invalidate();
                }
            }
        }

        /// <summary>
        /// Adds an empty quad at the right-click point. virtualMouseLocation is divided by
        /// MACRO_EDITOR_TAB because the quad constructor takes grid cells, not pixels.
        /// </summary>
        private void DisplayQuad16x9MenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var layout = monitorWallControl.LayoutSource;
                // Integer division snaps the position down to a whole cell. For example, X 137
                // with a step of 10 becomes cell 13.
                var layoutObject = new Quad16x9Object(virtualMouseLocation.X / MACRO_EDITOR_TAB, virtualMouseLocation.Y / MACRO_EDITOR_TAB);

                // AddLayoutObject is given null as its second argument, so the new object starts
                // with no assignment.
                layout.AddLayoutObject(layoutObject, null);
                SetModifiedSession(true, false);
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Adds a UMD_SOLLENEX16_4x3 display at the right-click point. Text starts below, with
        /// tally size and custom font size taken from Config.
        /// </summary>
        private void DisplaySingleSolleNex16MenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var layout = monitorWallControl.LayoutSource;
                var layoutObject = layout.CreateDisplayLayoutObject(LayoutObjectType.UMD_SOLLENEX16_4x3, true, (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                    Config.CustomTallyFontSize);

                // Dividing and then multiplying by MACRO_EDITOR_TAB rounds the pixel position down
                // to the grid. With a step of 10, Y 87 becomes 80.
                layoutObject.Top = (virtualMouseLocation.Y / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;
                layoutObject.Left = (virtualMouseLocation.X / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;

                layout.AddLayoutObject(layoutObject, null);
                SetModifiedSession(true, false);
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Adds a single 16x9 display with Config defaults, snapped to the grid at the mouse
        /// position.
        /// </summary>
        private void Display16x9MenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var layout = monitorWallControl.LayoutSource;
                var layoutObject = layout.CreateDisplayLayoutObject(LayoutObjectType.UMD_SINGLE_16x9, true, (DisplayObject.TallySize)Config.DefaultTallyTextSize, Config.CustomTallyFontSize);

                layoutObject.Top = (virtualMouseLocation.Y / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;
                layoutObject.Left = (virtualMouseLocation.X / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;

                layout.AddLayoutObject(layoutObject, null);
                SetModifiedSession(true, false);
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Adds a single 4x3 display with Config defaults, snapped to the grid at the mouse
        /// position.
        /// </summary>
        private void DisplaySingle4x3MenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var layout = monitorWallControl.LayoutSource;
                var layoutObject = layout.CreateDisplayLayoutObject(LayoutObjectType.UMD_SINGLE_4x3, true, (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                    Config.CustomTallyFontSize);

                layoutObject.Top = (virtualMouseLocation.Y / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;
                layoutObject.Left = (virtualMouseLocation.X / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;

                layout.AddLayoutObject(layoutObject, null);
                SetModifiedSession(true, false);
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Adds a dual 4x3 display with Config defaults, snapped to the grid at the mouse position.
        /// </summary>
        private void DisplayDual4x3MenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var layout = monitorWallControl.LayoutSource;
                var layoutObject = layout.CreateDisplayLayoutObject(LayoutObjectType.UMD_DUAL_4x3, true, (DisplayObject.TallySize)Config.DefaultTallyTextSize, Config.CustomTallyFontSize);

                layoutObject.Top = (virtualMouseLocation.Y / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;
                layoutObject.Left = (virtualMouseLocation.X / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;

                layout.AddLayoutObject(layoutObject, null);
                SetModifiedSession(true, false);
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Adds a triple 4x3 display with Config defaults, snapped to the grid at the mouse
        /// position.
        /// </summary>
        private void DisplayTriple4x3MenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var layout = monitorWallControl.LayoutSource;
                var layoutObject = layout.CreateDisplayLayoutObject(LayoutObjectType.UMD_TRIPLE_4x3, true, (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                    Config.CustomTallyFontSize);

                layoutObject.Top = (virtualMouseLocation.Y / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;
                layoutObject.Left = (virtualMouseLocation.X / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;

                layout.AddLayoutObject(layoutObject, null);
                SetModifiedSession(true, false);
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Adds a UMD_NONE display. Unlike the other add handlers, its tally size is fixed at
        /// ENTIRE_DISPLAY instead of Config.DefaultTallyTextSize; only the custom font size comes
        /// from Config.
        /// </summary>
        private void NoDisplayMenuItem_Click(object sender, EventArgs e)
        {
            if (monitorWallControl.LayoutSource != null)
            {
                var layout = monitorWallControl.LayoutSource;
                var layoutObject = layout.CreateDisplayLayoutObject(LayoutObjectType.UMD_NONE, true, DisplayObject.TallySize.ENTIRE_DISPLAY, Config.CustomTallyFontSize);

                layoutObject.Top = (virtualMouseLocation.Y / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;
                layoutObject.Left = (virtualMouseLocation.X / MACRO_EDITOR_TAB) * MACRO_EDITOR_TAB;

                layout.AddLayoutObject(layoutObject, null);
                SetModifiedSession(true, false);
                monitorWallControl.Invalidate();
            }
        }

        /// <summary>
        /// Passes the drag event by reference to DoDragAcceptance together with the data format
        /// names the wall accepts: UMD, UMDExpression, resource items in and out, input
        /// definitions, sources and destinations.
        /// </summary>
        private void monitorWallControl_DragEnter(object sender, DragEventArgs e)
        {
            DoDragAcceptance(ref e, new string[]
                       {   "UMD",
                    "UMDExpression",
                                    "ResourceItemIn",

                                    "ResourceItemOut",
                    "InputDefinition",
                           "Source",

                           "Destination"         });

        }
    }
}
