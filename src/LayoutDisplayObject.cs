using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Used with InputParameters.  Contains information for a specific status device input
    /// for a device parameter.
    /// </summary>
    public class InputParameter : ICloneable
    {
        /// <summary>
        /// A reference to the status device driving the input.
        /// </summary>
        public object objectReference = null;
        /// <summary>
        /// A string describing the name of the status device parameter of objectReference.
        /// </summary>
        public string objectDestination = null;
        /// <summary>
        /// A string of the InputParameter.
        /// </summary>
        public string objectType = null;
        /// <summary>
        /// Create a new InputParameter object.
        /// </summary>
        public InputParameter()
        {}
        /// <summary>
        /// Create a new InputParameter object.
        /// </summary>
        /// <param name="objRef">A reference to the object driving the input.</param>
        ///  <param name="objType">A string describing the statue device.</param>
        public InputParameter(object objRef, string objType)
        {
            objectReference = objRef;
            objectType = objType;
        }
        /// <summary>
        /// Used with ICloneable.
        /// </summary>
        /// <returns>Information for device parameter.</returns>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
        /// <summary>
        /// Provides ICloneable functionality.
        /// </summary>
        /// <returns>Information for device parameter.</returns>
        public virtual InputParameter Clone()
        {
            return (InputParameter)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Container object for binding a display object to a relative location in a larger graphic.
    /// </summary>
    public class ContainerItem
    {
        /// <summary>
        /// Relative coordinates to display object given as ratio of Unit / Total Units.
        /// </summary>
        public int relativeX, relativeY;
        public DisplayObject displayObject;

        public ContainerItem(int x, int y, DisplayObject d)
        {
            relativeX = x;
            relativeY = y;
            displayObject = d;
        }
    }

    /// <summary>
    /// Base class for overlays that are a descendent of DisplayObject type.
    /// </summary>
    public abstract class DisplayOverlay : ObjectOverlay
    {
        protected DisplayObject _displayObject;
        /// <summary>
        /// Get an array of all the display areas.  These do not include border edges.
        /// </summary>
        /// <returns></returns>
        public abstract Rectangle[] GetDisplayAreas();
        /// <summary>
        /// Get an array of all display areas to display the status info in.
        /// </summary>
        /// <returns></returns>
        public abstract Rectangle[] GetInfoDisplayAreas();
        /// <summary>
        /// Reset all of the overlay items sizes and positions.
        /// </summary>
        public abstract void SetDisplayAreas();
    }

    /// <summary>
    /// Compound 16x9 display object made up of 4 smaller unit objects.
    /// </summary>
    public class Quad16x9Object : LayoutObject
    {
        /// <summary>
        /// An array of all container items.
        /// </summary>
        private ContainerItem[] _containerObjects;
        /// <summary>
        /// Create a new Quad16x9 display object.
        /// </summary>
        /// <param name="xUnit">Grid unit left position.</param>
        /// <param name="yUnit">Grid unit top position.</param>
        public Quad16x9Object(int xUnit, int yUnit)
        {
            // Left and Top are set while _containerObjects is still null, so the overrides only
            // store the base value here; the sections get their own positions from their
            // constructors.
            this.Left = xUnit * 15;
            this.Top = yUnit * 15;
            /* 16x9 aspect for TVONE with Dual-SolleNex-4 monitors */
            DisplayObject umdPVW = new Single16x9Display(xUnit, yUnit, true); /* Preview */
            // Grid positions of the other three sections are derived from the first section's
            // pixel size divided by the 15-pixel grid unit, so the four sections tile a 2 x 2
            // block starting at (xUnit, yUnit).
            DisplayObject umdRDY = new Single16x9Display(xUnit + (umdPVW.Width / 15), yUnit, true); /* Ready */
            DisplayObject umdISO = new Single16x9Display(xUnit, yUnit + (umdPVW.Height / 15), true); /* ISO */
            DisplayObject umdCSP = new Single16x9Display(xUnit + (umdISO.Width / 15), yUnit + (umdRDY.Height / 15), true); /* CLEAN SWITCH PGM */
            _containerObjects = new ContainerItem[]
                {
                    new ContainerItem(0, 0, umdPVW), 
                    new ContainerItem(umdPVW.Width, 0, umdRDY), 
                    new ContainerItem(0, umdPVW.Height, umdISO), 
                    new ContainerItem(umdISO.Width, umdRDY.Height, umdCSP)
                };
            // Overall width is twice one section's width, rounded down to a whole 15-pixel grid
            // unit; e.g. a 160-wide section gives 320 / 15 = 21 units, so 315 pixels.
            this.Width = (_containerObjects[0].displayObject.Width * 2 / 15) * 15;
            this.Height = (_containerObjects[0].displayObject.Height * 2 / 15) * 15;
            this.LayoutObjectType = LayoutObjectType.UMD_QUAD_16x9;
            this.Resizable = true;
            this.Selectable = true;
            this.DragSelectable = true;
        }

        /// <summary>
        /// Returns null for an out-of-range index rather than throwing.
        /// </summary>
        public ContainerItem GetContainerItem(int i)
        {
            if ((i < 0) || (i >= _containerObjects.Length))
            {
                return null;
            }
            return _containerObjects[i];
        }

        /// <summary>
        /// Get the total number of display objects.
        /// </summary>
        public int TotalObjects
        {
            get
            {
                return _containerObjects.Length;
            }
        }

        /// <summary>
        /// Get or set the parent grid of all display objects.
        /// </summary>
        public override LayoutGrid ParentGrid
        {
            get
            {
                return base.ParentGrid;
            }
            set
            {
                // Base is set first so that the getter passes the new grid on to each section.
                base.ParentGrid = value;
                for (int i = 0; i < this.TotalObjects; i++)
                {
                    GetContainerItem(i).displayObject.ParentGrid = this.ParentGrid;
                }
            }
        }
        /// <summary>
        /// Set the text of a single section (1 - 4).
        /// </summary>
        /// <param name="section">Section index.</param>
        /// <param name="text">Text for section.</param>
        public void SetSectionText(int section, string text)
        {
            // Sections outside 1 to 4 are ignored. The text always goes to sub-section 1 of the
            // chosen display.
            if ((section >= 1) && (section <= 4))
            {
                _containerObjects[section - 1].displayObject.SetSectionText(1, text);
            }
        }
        /// <summary>
        /// Get or set the left position.
        /// </summary>
        public override int Left
        {
            get
            {
                return base.Left;
            }
            set
            {
                if (_containerObjects != null)
                {
                    foreach (ContainerItem i in _containerObjects)
                    {
                        i.displayObject.Left = i.relativeX + value;
                    }
                }
                base.Left = value;
            }
        }
        /// <summary>
        /// Get or set the top position.
        /// </summary>
        public override int Top
        {
            get
            {
                return base.Top;
            }
            set
            {
                if (_containerObjects != null)
                {
                    foreach (ContainerItem i in _containerObjects)
                    {
                        i.displayObject.Top = i.relativeY + value;
                    }
                }
                base.Top = value;
            }
        }
        /// <summary>
        /// Get or set the width.
        /// </summary>
        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                if (_containerObjects != null)
                {
                    // Integer halving puts any odd pixel into the right-hand column; e.g. value
                    // 315 gives 157 for sections 0 and 2 and 158 for sections 1 and 3.
                    int newWidth = value / 2;
                    _containerObjects[1].relativeX = _containerObjects[3].relativeX = newWidth;
                    _containerObjects[0].displayObject.Width = _containerObjects[2].displayObject.Width = newWidth;
                    _containerObjects[1].displayObject.Width = _containerObjects[3].displayObject.Width = value - newWidth;
                    /* Resize position of objects after adjusting it's new width */
                    _containerObjects[1].displayObject.Left = _containerObjects[3].displayObject.Left = _containerObjects[0].displayObject.Left + _containerObjects[0].displayObject.Width;
                }
                base.Width = value;
            }
        }
        /// <summary>
        /// Get or set the height.
        /// </summary>
        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                if (_containerObjects != null)
                {
                    // Same split as Width: an odd pixel goes to the bottom row; e.g. value 181
                    // gives 90 for the top row and 91 for the bottom row.
                    int newHeight = (value / 2);
                    _containerObjects[2].relativeY = _containerObjects[3].relativeY = newHeight;
                    _containerObjects[0].displayObject.Height = _containerObjects[1].displayObject.Height = newHeight;
                    _containerObjects[2].displayObject.Height = _containerObjects[3].displayObject.Height = value - newHeight;
                    /* Resize position of objects after adjusting it's height */
                    _containerObjects[2].displayObject.Top = _containerObjects[3].displayObject.Top = _containerObjects[0].displayObject.Top + _containerObjects[0].displayObject.Height;
                }
                base.Height = value;
            }
        }
        /// <summary>
        /// Get or set the current selected state of display object.
        /// </summary>
        public override bool Selected
        {
            get
            {
                // The quad counts as selected only when every section is selected; one unselected
                // section makes it report false.
                foreach (ContainerItem i in _containerObjects)
                {
                    if (!i.displayObject.Selected)
                    {
                        return false;
                    }
                }
                return true;
            }
            set
            {
                foreach (ContainerItem i in _containerObjects)
                {
                    i.displayObject.Selected = value;
                }
            }
        }
        /// <summary>
        /// Draw (Paint) method used to draw the object on a Graphics panel.
        /// </summary>
        /// <param name="g">Graphics panel.</param>
        public override void Paint(Graphics g)
        {
            foreach (ContainerItem i in _containerObjects)
            {
                i.displayObject.Paint(g);
            }
        }
        /// <summary>
        /// Used with drag n drop operations so inputs can be made.
        /// </summary>
        /// <param name="sender">Object making method call.</param>
        /// <param name="x">X position of mouse.</param>
        /// <param name="y">Y position of mouse.</param>
        /// <param name="ddObject">Drag drop object with contained items being dragged.</param>
        public override void OnDragOver(object sender, int x, int y, DragDropObject ddObject)
        {
            Point pos = new Point(x, y);
            /* Count total number of displays being dragged */
            int dispUnitsLength = 0;
            for (int i = 0; i < ddObject.ObjectCount; i++)
            {
                if (ddObject.Reference[i].type == DragDropObjectType.DISPLAY_UNIT)
                {
                    // A dragged display unit with legacy device index 22 highlights all four
                    // sections at once and ends the count; other display units add one section
                    // each.
                    if (((UMDDevice)ddObject.Reference[i].reference).Port.GetStatusDeviceInfo().LegacyDeviceIndex == 22)
                    {
                        dispUnitsLength = this.TotalObjects;
                        break;
                    }
                    dispUnitsLength++;
                }
                else if (dispUnitsLength == 0)
                {
                    dispUnitsLength = 1;
                }
            }
            /* Protect against exceeding actual size of array */
            if (dispUnitsLength > this.TotalObjects)
            {
                dispUnitsLength = this.TotalObjects;
            }
            // One unit highlights the section under the cursor; if no section contains the point,
            // nothing is highlighted.
            if (dispUnitsLength == 1)
            {
                /* Only one display === world order dependant */
                for (int i = 0; i < TotalObjects; i++)
                {
                    if (_containerObjects[i].displayObject.Contains(pos))
                    {
                        _containerObjects[i].displayObject.ParentGrid.AddToSelectedObjects(_containerObjects[i].displayObject);
                        break;
                    }
                }
            }
            else
            {
                /* Prioritize by order of dispUnit[] being dragged */
                for (int i = 0; i < dispUnitsLength; i++)
                {
                    _containerObjects[i].displayObject.ParentGrid.AddToSelectedObjects(_containerObjects[i].displayObject);
                }
            }
        }
        /// <summary>
        /// Used with drag n drop operations so objects can be dropped.
        /// </summary>
        /// <param name="sender">Object making the method call.</param>
        /// <param name="x">X position of mouse.</param>
        /// <param name="y">Y position of mouse.</param>
        /// <param name="ddObject">Drag n drop object containing the items being dropped.</param>
        /// <param name="updateObject">The object used during the update process.</param>
        /// <returns>true indicates success, false indicates failure.</returns>
        public override bool OnDragDrop(object sender, int x, int y, DragDropObject ddObject, ref object updateObject)
        {
            // itemIndex stays 0 when the drop point lies in no section, so expression and
            // parameter drops then fall back to section 0; it also carries over between loop
            // iterations.
            int itemIndex = 0;
            Point pos = new Point(x, y);
            for (int i = 0; i < ddObject.ObjectCount; i++)
            {
                if (ddObject.Reference[i].type == DragDropObjectType.DISPLAY_UNIT)
                {
                    UMDDevice umdChange = (UMDDevice)ddObject.Reference[i].reference;
                    // Every entry in the device table whose serial ID matches the dragged unit is
                    // assigned, so one dragged unit can fill several sections; the first failed
                    // assignment aborts the whole drop.
                    foreach (UMDDevice umd in Tables.umdDeviceList)
                    {
                        if (umd.SerialID == umdChange.SerialID)
                        {
                            if (!this.AssignDisplay(umd))
                            {
                                return false;
                            }
                        }
                    }
                }
                else if (ddObject.Reference[i].type == DragDropObjectType.UMD_EXPRESSION)
                {
                    /* Set the UMD control style... */
                    for (int j = 0; j < _containerObjects.Length; j++)
                    {
                        if (_containerObjects[j].displayObject.Contains(pos))
                        {
                            itemIndex = j;
                            break;
                        }
                    }
                    DisplayObject d = _containerObjects[itemIndex].displayObject;
                    if (d.ReferencedObject == null)
                    {
                        MessageBox.Show("Unable to set the expression because no display unit has been assigned to this UMD.", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    UMDDevice umdDevice = (UMDDevice) d.ReferencedObject;
                    // The earlier null check already returns, so this branch is always entered
                    // once a reference exists.
                    if (umdDevice != null)
                    {
                        if (!umdDevice.ReadOnly)
                        {
                            umdDevice.ControlStyleName = ((StatusDeviceControlExpression)ddObject.Reference[i].reference).Name;
                            umdDevice.UpdateRawExpression();
                        }
                        else
                        {
                            MessageBox.Show("Cannot set the control style for " + umdDevice.Name + " because this entry is read-only.", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < _containerObjects.Length; j++)
                    {
                        if (_containerObjects[j].displayObject.Contains(pos))
                        {
                            itemIndex = j;
                            break;
                        }
                    }
                    DisplayObject d = _containerObjects[itemIndex].displayObject;
                    if (d.ReferencedObject == null)
                    {
                        MessageBox.Show("Unable to set the expression because no display unit has been assigned to this UMD.", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    UMDDevice umdDevice = (UMDDevice)d.ReferencedObject;
                    if (umdDevice != null)
                    {
                        if (!umdDevice.ReadOnly)
                        {
                            // The default expression is looked up by the type of the first dragged
                            // item, Reference[0], not the current item i.
                            StatusDeviceControlExpression sdce = Tables.GetDefaultUMDExpression(ddObject.Reference[0].type);
                            // With no default expression, the drop goes on only if the unit
                            // already has a style name; otherwise it is refused.
                            if (sdce == null)
                            {
                                if (String.IsNullOrEmpty(umdDevice.ControlStyleName))
                                {
                                    MessageBox.Show("Unable to associate UMD with dragged object because no control expression was selected or no control expression with Default field set was found", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return false;
                                }
                            }
                            else if (Config.SelectDefaultStyleOnDragDrop || String.IsNullOrEmpty(umdDevice.ControlStyleName))
                            {
                                umdDevice.ControlStyleName = sdce.Name;
                            }
                            // A failed parameter add aborts the drop before the raw expression is
                            // rebuilt, but parameters and styles set for earlier items in this
                            // drop stay applied.
                            if (!umdDevice.GetExpressionLevelParameters().AddParameter(ddObject.Reference[i], NodeName.ConvertFromDragDropType(ddObject.Reference[i].type)))
                            {
                                return false;
                            }
                            umdDevice.UpdateRawExpression();
                        }
                        else
                        {
                            MessageBox.Show("Unable to associate UMD with dragged object for " + umdDevice.Name + " because this entry is read-only.", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Assign a display unit to a section of UMD.
        /// </summary>
        /// <param name="umd">Reference to display unit.</param>
        /// <returns>true on success, false on failure.</returns>
        public bool AssignDisplay(UMDDevice umd)
        {
            int selection = 0;
            // Only devices with legacy device index 22 can be placed in a quad section.
            if (umd.Port.GetStatusDeviceInfo().LegacyDeviceIndex != 22)
            {
                MessageBox.Show("Cannot assign display unit " + this.GetUMDInfoString(umd) + " to UMD.  Display unit is not a SolleNex-4 device.", "Display Unit Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            string id = umd.SerialID;
            // Device section numbers are 1-based (1 to 4); the section number picks the quad slot
            // directly, so a unit always lands in the slot matching its section.
            int index = umd.Section - 1;
            if ((index < 0) || (index > 3))
            {
                MessageBox.Show("Cannot assign display unit " + this.GetUMDInfoString(umd) + " to UMD.  Display section not within range of 1 to 4.", "Display Unit Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            /* Is a device with another serial ID already in this quad? */
            for (int i = 0; i < TotalObjects; i++)
            {
                ContainerItem cItem = this.GetContainerItem(i);
                if (cItem.displayObject.ReferencedObject != null)
                {
                    string itemId = ((UMDDevice)cItem.displayObject.ReferencedObject).SerialID;
                    /* Only display units sharing one serial ID may be assigned to the same quad display */
                    if (itemId != id)
                    {
                        MessageBox.Show("Cannot assign display unit " + this.GetUMDInfoString(umd) + " to UMD.  Only display units with Serial ID:" + itemId + " can be assigned to this quad display object.", "Display Unit Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    // The first occupied section decides; later sections are not compared.
                    break;
                }
            }
            /* Assign to a preferred area */
            selection = index;
            // index was already limited to 0..3 above, so this test never fails.
            if (selection > 3)
            {
                return false;
            }
            /* Assign a section to this display object */
            DisplayObject disp = _containerObjects[selection].displayObject;
            // Assigning a section whose slot is already used overwrites the previous device
            // without a message.
            disp.ReferencedObject = umd;
            if (umd != null)
            {
                // Only section slot 0 of the sub-display is filled; the info overlay reads
                // SectionReference by info area index.
                disp.SectionReference[0] = umd; //Assumes section 1 is what is used to set status information
            }
            return true;
        }
        /// <summary>
        /// Unassign a display unit from a UMD.
        /// </summary>
        /// <param name="umd">Reference to display unit to remove.</param>
        public void UnassignDisplay(UMDDevice umd)
        {
            // Removal matches by reference, not serial ID, and clears only the first matching
            // section.
            for (int i = 0; i < TotalObjects; i++)
            {
                if (GetContainerItem(i).displayObject.ReferencedObject == umd)
                {
                    GetContainerItem(i).displayObject.ClearSectionReferences();
                    GetContainerItem(i).displayObject.ReferencedObject = null;
                    break;
                }
            }
        }
        /// <summary>
        /// Check to see if a UMD device is part of this display object.
        /// </summary>
        /// <param name="umdDevice">UMD device to check for.</param>
        /// <returns>Indicates if found (true) or not found (false).</returns>
        public override bool HasUMDDeviceReference(UMDDevice umdDevice)
        {
            for (int i = 0; i < TotalObjects; i++)
            {
                if ((GetContainerItem(i).displayObject.ReferencedObject != null) && GetContainerItem(i).displayObject.ReferencedObject is UMDDevice)
                {
                    UMDDevice tUMD = (UMDDevice)GetContainerItem(i).displayObject.ReferencedObject;
                    // A match needs both port name and serial ID, unlike AssignDisplay, which
                    // compares serial IDs only.
                    if ((tUMD.PortName == umdDevice.PortName) &&
                        (tUMD.SerialID == umdDevice.SerialID))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private string GetUMDInfoString(UMDDevice umd)
        {
            if (umd != null)
            {
                return umd.Name + " (Serial ID:" + umd.SerialID + ", Section #" + umd.Section + ")";
            }
            return "[no UMD object]";
        }
    }
    
    /// <summary>
    /// Display UMD status information.
    /// </summary>
    public class UMDInfoOverlay : ObjectOverlay
    {
        /// <summary>
        /// Display object that references displayOverlay.
        /// </summary>
        protected DisplayObject _displayObject;
        /// <summary>
        /// DisplayOverlay object that is displayed.
        /// </summary>
        protected DisplayOverlay _displayOverlay;
        /// <summary>
        /// Initial display area while creating info image.
        /// </summary>
        protected Rectangle _initialDisplayArea;
        /// <summary>
        /// Create a new UMDInfoOverlay object.
        /// </summary>
        /// <param name="display">The display object to create information for.</param>
        /// <param name="displayOverlay">The DisplayOverlay that this display object references.</param>
        public UMDInfoOverlay(DisplayObject display, DisplayOverlay displayOverlay)
        {
            _displayObject = display;
            _displayOverlay = displayOverlay;
            // The bitmap size is fixed: 120 x 90 for non-single layouts, 160 x 90 for the single
            // 16:9 layout, or a 1 x 1 placeholder when there are no info areas. The bitmap is then
            // scaled into each target area.
            if (_displayOverlay.GetInfoDisplayAreas().Length > 0)
            {
                if (_displayObject.LayoutObjectType != LayoutObjectType.UMD_SINGLE_16x9)
                {
                    _initialDisplayArea = new Rectangle(0, 0, 120, 90);
                }
                else
                {
                    _initialDisplayArea = new Rectangle(0, 0, 160, 90);
                }
            }
            else
            {
                _initialDisplayArea = new Rectangle(0, 0, 1, 1);
            }
        }
        /// <summary>
        /// Draws information in the regions defined with display overlay.
        /// </summary>
        /// <param name="g">Graphics object used to draw the display overlay.</param>
        public override void Paint(Graphics g)
        {
            /* Get an array of areas to display UMD status information */
            Rectangle[] displayAreas = _displayOverlay.GetInfoDisplayAreas();
            // Alpha 200 lets the unit beneath show faintly through the info panel.
            SolidBrush back = new SolidBrush(Color.FromArgb(200, 30, 30, 30));
            SolidBrush fore = new SolidBrush(Color.GhostWhite);
            /* Paint images to specific areas corresponding to display unit position */
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            for (int i = 0; i < displayAreas.Length; i++)
            {
                Rectangle destRect = displayAreas[i];
                // Zero or negative sized areas are skipped; Bitmap and DrawImage would do nothing
                // useful with them.
                if ((destRect.Width > 0) && (destRect.Height > 0))
                {
                    Bitmap bitmap = new Bitmap(this._initialDisplayArea.Width, this._initialDisplayArea.Height);
                    Graphics gfx = Graphics.FromImage(bitmap);
                    gfx.FillRectangle(back, this._initialDisplayArea);
                    // Info area i is paired with SectionReference[i], so the overlay's area order
                    // must match the section reference order.
                    UMDDevice umdDevice = ((UMDDevice)_displayObject.SectionReference[i]);
                    /* Draw UMD status information on top of image */
                    if (umdDevice != null)
                    {
                        RectangleF rectF = new RectangleF();
                        rectF.X = 0;
                        rectF.Y = 0;
                        rectF.Width = this._initialDisplayArea.Width;
                        rectF.Height = this._initialDisplayArea.Height;
                        /* Write text. */
                        using (Font font = new Font("Arial", 8f))
                        {
                            gfx.DrawString(umdDevice.Name + "\nSection #" + umdDevice.Section + "\nStyle: " + umdDevice.ControlStyleName + "\n" + umdDevice.ControlDescription, font, fore, rectF);
                        }
                    }
                    /* Paint display unit information image to UMD display object area on user display grid */
                    g.DrawImage(bitmap, destRect.X, destRect.Y, destRect.Width, destRect.Height);
                    // Disposing each bitmap is needed because one is created per area on every
                    // paint.
                    gfx.Dispose();
                    bitmap.Dispose();  /* Need to call at end of using. */
                }
            }
        }
    }
}
