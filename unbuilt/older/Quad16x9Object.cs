/*
 * Models a quad display on the layout grid as four Single16x9Display tiles arranged two by two.
 * Each tile is held in a ContainerItem together with its offset from the quad's top-left corner.
 * The position, size, selection and parent-grid overrides pass each change on to all four tiles,
 * so they move, split and highlight together, and painting paints each tile in turn. Drag and drop
 * decides which tiles to highlight. It then either assigns display units to tiles by section
 * number, or applies a control expression or parameter to the device held by the tile under the
 * pointer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class InputParameter : ICloneable
    {
        public Object objectReference;
        public string objectDestination;
        public string objectType;       // this string represents the node name within an expression xml document. (e.g. nodename = <source>{objectReference}</source>)

        public InputParameter() { }

        public InputParameter(Object objRef, string objType) 
        {
            objectReference = objRef;
            objectType = objType;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same objectReference instance.
        /// </summary>
        public virtual InputParameter Clone()
        {
            return (InputParameter)this.MemberwiseClone();
        }

        #endregion
    }

    /// <summary>
    /// The offsets let a move of the quad place each tile at its offset plus the new corner.
    /// </summary>
    public class ContainerItem
    {
        public int relativeX; //relative to upper-left corner of _containerObject
        public int relativeY; //relative to upper-left corner of _containerObject
        public DisplayObject displayObject;

        public ContainerItem(int x, int y, DisplayObject d)
        {
            relativeX = x;
            relativeY = y;
            displayObject = d;
        }
    }

    /// <summary>
    /// Subclasses report the rectangles used for the display and information areas and rebuild them
    /// in SetDisplayAreas.
    /// </summary>
    public abstract class DisplayOverlay : ObjectOverlay
    {
        protected DisplayObject _displayObject;
        public abstract Rectangle[] GetDisplayAreas();
        public abstract Rectangle[] GetInfoDisplayAreas();
        public abstract void SetDisplayAreas();
    }

    /// <summary>
    /// Internal generic class to support quad displays to be represented as the UMDObject.
    /// </summary>
    public class Quad16x9Object : LayoutObject
    {
        /// <summary>
        /// Dragged or assigned display units are checked against this legacy device index. Only
        /// devices with this index fill a whole quad and may be assigned to its sections.
        /// </summary>
        private const int SolleNex4LegacyDeviceIndex = 22;

        /// <summary>
        /// Always holds four tiles in the fixed order top-left, top-right, bottom-left,
        /// bottom-right. The Width, Height and section code depend on these indexes.
        /// </summary>
        ContainerItem[] _containerObjects;

        public Quad16x9Object(int xUnit, int yUnit)
        {
            // Set while _containerObjects is still null, so the Left and Top overrides skip the
            // tiles. The tiles are placed by their own constructor arguments instead.
            this.Left = xUnit * 15;
            this.Top = yUnit * 15;

            DisplayObject topLeft = new Single16x9Display(xUnit, yUnit, true);
            // Tiles are positioned in grid units: a neighbour's width or height divided by 15
            // gives the unit offset for the next tile.
            DisplayObject topRight = new Single16x9Display(xUnit + topLeft.Width / 15, yUnit, true);
            DisplayObject bottomLeft = new Single16x9Display(xUnit, yUnit + topLeft.Height / 15, true);
            DisplayObject bottomRight = new Single16x9Display(xUnit + bottomLeft.Width / 15, yUnit + topRight.Height / 15, true);

            _containerObjects = new ContainerItem[] {
                new ContainerItem (0, 0, topLeft),
                new ContainerItem (topLeft.Width, 0, topRight),
                new ContainerItem (0, topLeft.Height, bottomLeft),
                new ContainerItem (bottomLeft.Width, topRight.Height, bottomRight) };

            // Twice a tile's width, rounded down to a multiple of 15. For a tile 100 wide, 200 /
            // 15 = 13 and 13 * 15 = 195. This goes through the Width override, so it also
            // re-splits the tiles: 97 on the left and 98 on the right, with the right-hand
            // relativeX set to 97.
            this.Width = _containerObjects[0].displayObject.Width * 2 / 15 * 15;
            this.Height = _containerObjects[0].displayObject.Height * 2 / 15 * 15;
            LayoutObjectType = LayoutObjectType.UMD_QUAD_16x9;
            Resizable = true;
            Selectable = true;
            DragSelectable = true;
        }

        /// <summary>
        /// Returns null for an index outside 0 to 3 instead of throwing.
        /// </summary>
        public ContainerItem GetContainerItem(int i)
        {
            if (i < 0 || i >= _containerObjects.Length)
            {
                return null;
            }

            return _containerObjects[i];
        }

        public int TotalObjects
        {
            get
            {
                return _containerObjects.Length;
            }
        }

        public override LayoutGrid ParentGrid
        {
            get
            {
                return base.ParentGrid;
            }
            set
            {
                // Each tile gets the same grid, because the drag-over code calls
                // AddToSelectedObjects on the tile's own ParentGrid.
                base.ParentGrid = value;

                for (int i = 0; i < this.TotalObjects; i++)
                {
                    this.GetContainerItem(i).displayObject.ParentGrid = this.ParentGrid;
                }
            }
        }

        public void SetSectionText(int section, string text)
        {
            // Sections 1 to 4 map to tiles 0 to 3 (top-left, top-right, bottom-left,
            // bottom-right), and the text always goes to that tile's first section. Other numbers
            // are ignored.
            if (section >= 1
                && section <= 4)
            {
                _containerObjects[section - 1].displayObject.SetSectionText(1, text);
            }
        }

        public override int Left
        {
            set
            {
                // The null check covers the constructor's first Left assignment, which runs before
                // the tiles exist.
                if (_containerObjects != null)
                {
                    foreach (ContainerItem c in _containerObjects)
                    {
                        c.displayObject.Left = c.relativeX + value;
                    }
                }
                base.Left = value;
            }
            get
            {
                return base.Left;
            }
        }

        public override int Top
        {
            set
            {
                if (_containerObjects != null)
                {
                    foreach (ContainerItem c in _containerObjects)
                    {
                        c.displayObject.Top = c.relativeY + value;
                    }
                }
                base.Top = value;
            }
            get
            {
                return base.Top;
            }
        }

        public override int Width
        {
            set
            {
                if (_containerObjects != null)
                {
                    // An odd width gives the extra unit to the right column; for example, 195
                    // splits into 97 and 98. The right tiles' relativeX is updated as well, so a
                    // later Left change keeps them beside the left tiles.
                    int halfWidth = value/2;
                    _containerObjects[1].relativeX = halfWidth;
                    _containerObjects[3].relativeX = halfWidth;
                    _containerObjects[0].displayObject.Width = halfWidth;
                    _containerObjects[2].displayObject.Width = halfWidth;
                    _containerObjects[1].displayObject.Width = value - halfWidth;
                    _containerObjects[3].displayObject.Width = value - halfWidth;
                    _containerObjects[1].displayObject.Left = _containerObjects[0].displayObject.Left + _containerObjects[0].displayObject.Width;
                    _containerObjects[3].displayObject.Left = _containerObjects[0].displayObject.Left + _containerObjects[0].displayObject.Width;
                }
                base.Width = value;
            }
            get
            {
                return base.Width;
            }
        }

        public override int Height
        {
            set
            {
                if (_containerObjects != null)
                {
                    // Same split as Width but vertical: the bottom tiles take the remainder, and
                    // their relativeY becomes the top half's height.
                    int halfHeight = value / 2;
                    _containerObjects[2].relativeY = halfHeight;
                    _containerObjects[3].relativeY = halfHeight;
                    _containerObjects[0].displayObject.Height = halfHeight;
                    _containerObjects[1].displayObject.Height = halfHeight;
                    _containerObjects[2].displayObject.Height = value - halfHeight;
                    _containerObjects[3].displayObject.Height = value - halfHeight;
                    _containerObjects[2].displayObject.Top = _containerObjects[0].displayObject.Top + _containerObjects[0].displayObject.Height;
                    _containerObjects[3].displayObject.Top = _containerObjects[0].displayObject.Top + _containerObjects[0].displayObject.Height;
                }
                base.Height = value;
            }
            get
            {
                return base.Height;
            }
        }

        public override bool Selected
        {
            // Selection is stored only in the tiles. The quad reads as selected only when all four
            // tiles are selected.
            set
            {
                foreach (ContainerItem c in _containerObjects)
                {
                    c.displayObject.Selected = value;
                }
            }
            get
            {
                foreach (ContainerItem c in _containerObjects)
                {
                    if (!c.displayObject.Selected) return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Paint this grid object.
        /// </summary>
        /// <param name="g"></param>
        public override void Paint(Graphics g)
        {
            foreach (ContainerItem c in _containerObjects)
            {
                c.displayObject.Paint(g);
            }
        }

        public override void OnDragOver(object sender, int x, int y, DragDropObject ddObject)
        {
            // Works out how many tiles to highlight. A display unit with the legacy index claims
            // all four, other display units count one each, and any non-display item makes the
            // count at least one. The count is capped at four.
            Point pt = new Point(x, y);
            int objCount = 0;

            for (int i = 0; i < ddObject.ObjectCount; i++)
            {
                if (ddObject.Reference[i].type == DragDropObjectType.DISPLAY_UNIT)
                {
                    // check for tiling display units here
                    if (((UMDDevice)ddObject.Reference[i].reference).Port.GetStatusDeviceInfo().LegacyDeviceIndex == SolleNex4LegacyDeviceIndex)
                    {
                        objCount = this.TotalObjects;
                        break;
                    }
                    else
                    {
                        objCount++;
                    }
                }
                else
                {
                    if (objCount == 0)
                    {
                        objCount = 1;
                    }
                }
            }

            if (objCount > this.TotalObjects)
            {
                objCount = this.TotalObjects;
            }

            // A single item highlights only the tile under the pointer. Larger counts highlight
            // tiles from the first onward, so three ordinary display units light the top-left,
            // top-right and bottom-left tiles. With a count of zero, no tile is highlighted.
            if (objCount == 1)
            {
                for (int i = 0; i < this.TotalObjects; i++)
                {
                    if (this._containerObjects[i].displayObject.Contains(pt))
                    {
                        this._containerObjects[i].displayObject.ParentGrid.AddToSelectedObjects(this._containerObjects[i].displayObject);
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < objCount; i++)
                {
                    this._containerObjects[i].displayObject.ParentGrid.AddToSelectedObjects(this._containerObjects[i].displayObject);
                }
            }
        }

        /// <summary>
        /// Handles each dragged reference in turn and returns false as soon as one fails. Most
        /// failure paths show a message box first.
        /// </summary>
        public override bool OnDragDrop(object sender, int x, int y, DragDropObject ddObject, ref Object updateObject)
        {
            int index = 0;
            Point pt = new Point(x, y);

            for (int i = 0; i < ddObject.ObjectCount; i++)
            {
                if (ddObject.Reference[i].type == DragDropObjectType.DISPLAY_UNIT)
                {
                    UMDDevice rUMD = (UMDDevice)ddObject.Reference[i].reference;
                    // Dragged units are matched to the device list by SerialID, and each match is
                    // assigned by its section. The first refused assignment ends the drop with
                    // false, and assignments made earlier in the same drop stay in place.
                    foreach (UMDDevice umd in Tables.umdDeviceList)
                    {
                        if (umd.SerialID == rUMD.SerialID)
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
                    // If no tile contains the point, index keeps its last value, which is 0 on the
                    // first pass.
                    for (int j = 0; j < this._containerObjects.Length; j++)
                    {
                        if (this._containerObjects[j].displayObject.Contains(pt))
                        {
                            index = j;
                            break;
                        }
                    }

                    DisplayObject display = this._containerObjects[index].displayObject;

                    // An expression can only be set on a tile that already holds a device.
                    if (display.ReferencedObject == null)
                    {
                        MessageBox.Show("Unable to set the expression because no display unit has been assigned to this UMD.", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    UMDDevice rUMD = (UMDDevice)display.ReferencedObject;
                    if (rUMD != null)
                    {
                        if (!rUMD.ReadOnly)
                        {
                            // update the 'Control Style' name for this display unit
                            rUMD.ControlStyleName = ((StatusDeviceControlExpression)ddObject.Reference[i].reference).Name;

                            // update the 'Raw Expression' data for this display unit
                            rUMD.UpdateRawExpression();
                        }
                        else
                        {
                            MessageBox.Show("Cannot set the control style for " + rUMD.Name + " because this entry is read-only.", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < this._containerObjects.Length; j++)
                    {
                        if (this._containerObjects[j].displayObject.Contains(pt))
                        {
                            index = j;
                            break;
                        }
                    }

                    DisplayObject display = this._containerObjects[index].displayObject;

                    if (display.ReferencedObject == null)
                    {
                        MessageBox.Show("Unable to set the expression because no display unit has been assigned to this UMD.", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    UMDDevice rUMD = (UMDDevice)display.ReferencedObject;
                    if (rUMD != null)
                    {
                        if (!rUMD.ReadOnly)
                        {
                            // The default expression is chosen by the type of the first dragged
                            // reference. Without a default, the drop needs the device to already
                            // have a style. With one, the style is replaced when the configuration
                            // asks for it or when none is set.
                            StatusDeviceControlExpression sdceDef = Tables.GetDefaultUMDExpression(ddObject.Reference[0].type);
                            if (sdceDef == null)
                            {
                                if (string.IsNullOrEmpty(rUMD.ControlStyleName))
                                {
                                    MessageBox.Show("Unable to associate UMD with dragged object because no control expression was selected or no control expression with Default field set was found", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return false;
                                }
                            }
                            else if (Config.SelectDefaultStyleOnDragDrop ||  string.IsNullOrEmpty(rUMD.ControlStyleName))
                            {
                                // update the 'Control Style' name for this display unit
                                rUMD.ControlStyleName = sdceDef.Name;
                            }


                            // add the appropriate parameter to the 'Parameter List' for this display unit
                            if (!rUMD.GetExpressionLevelParameters().AddParameter(ddObject.Reference[i], NodeName.ConvertFromDragDropType(ddObject.Reference[i].type)))
                            {
                                return false;
                            }

                            // update the 'Raw Expression' data for this display unit
                            rUMD.UpdateRawExpression();
                        }
                        else
                        {
                            MessageBox.Show("Unable to associate UMD with dragged object for " + rUMD.Name + " because this entry is read-only.", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                    }
                }
            }

            // True once every dragged reference has been applied without an error.
            return true;
        }

        /// <summary>
        /// Assign a tiled display section to this UMDObject.
        /// </summary>
        public bool AssignDisplay(UMDDevice umd)
        {
            int freeBitMap = 0;

            // Rejects any device without the quad's legacy index before its section is looked at.
            if (umd.Port.GetStatusDeviceInfo().LegacyDeviceIndex != SolleNex4LegacyDeviceIndex)
            {
                MessageBox.Show("Cannot assign display unit " + GetUMDInfoString(umd) + " to UMD.  Display unit is not a SolleNex-4 device.", "Display Unit Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }


            DisplayObject display;
            String serialID = umd.SerialID;
            // Device sections are 1-based; section 3, for example, becomes index 2, the
            // bottom-left tile.
            int section = umd.Section - 1;

            // check the umd object's section reference
            if (section < 0 || section > 3)
            {
                MessageBox.Show("Cannot assign display unit " + GetUMDInfoString(umd) + " to UMD.  Display section not within range of 1 to 4.", "Display Unit Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Make sure that serial lookups are not catching assignments to other quad displays with the same serial id.
            for (int i = 0; i < TotalObjects; i++)
            {
                // Only the first tile that holds a device is compared, which keeps every assigned
                // tile on the same serial ID. A quad with no devices yet accepts any serial ID.
                ContainerItem container = GetContainerItem(i);
                if (container.displayObject.ReferencedObject != null)
                {   
                    var refId = ((UMDDevice)container.displayObject.ReferencedObject).SerialID;
                    if(refId!=serialID)
                    {
                        MessageBox.Show("Cannot assign display unit " + GetUMDInfoString(umd) + " to UMD.  Only display units with Serial ID:"+ refId +" can be assigned to this quad display object.", "Display Unit Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    break;
                }
            }
            freeBitMap = section;
            if (freeBitMap > 3)
                return false;
            display = this._containerObjects[freeBitMap].displayObject;
            // Assigning to a section that already holds a device replaces that device.
            display.ReferencedObject = umd;
            if (umd != null)
            {
                display.SectionReference[0] = umd;
            }
            
            return true;
        }

        /// <summary>
        /// Unassign the tiled display that references the specified UMD from this UMDObject.
        /// </summary>
        /// <param name="umd"></param>
        public void UnassignDisplay(UMDDevice umd)
        {
            for (int i = 0; i < this.TotalObjects; i++)
            {
                // Matches by reference and clears only the first tile holding that device object.
                if (this.GetContainerItem(i).displayObject.ReferencedObject == umd)
                {
                    this.GetContainerItem(i).displayObject.ClearSectionReferences();
                    this.GetContainerItem(i).displayObject.ReferencedObject = null;
                    break;
                }
            }
        }

        public override bool HasUMDDeviceReference(UMDDevice umdDevice)
        {
            for (int i = 0; i < this.TotalObjects; i++)
            {
                if (this.GetContainerItem(i).displayObject.ReferencedObject != null
                    && this.GetContainerItem(i).displayObject.ReferencedObject is UMDDevice)
                {
                    UMDDevice idu = ((UMDDevice)this.GetContainerItem(i).displayObject.ReferencedObject);

                    // Matches by port name and serial ID, so a different device object with the
                    // same values still counts as referenced.
                    if (idu.PortName == umdDevice.PortName
                        && idu.SerialID == umdDevice.SerialID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the device description used in assignment error messages, with a placeholder when
        /// no device is given.
        /// </summary>
        private string GetUMDInfoString(UMDDevice umd)
        {
            if (umd != null)
            {
                return umd.Name + " (Serial ID:" + umd.SerialID + ", Section #" + umd.Section + ")";
            }
            else
            {
                return "[no UMD object]";
            }
        }
    }
}
