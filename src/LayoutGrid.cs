using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// The canvas of one layout table (monitor wall, RCP/LCP layout, tally map): the objects placed
    /// on it, which of them are selected, and the drag modes the layout control is in. Positions
    /// are in layout (virtual) pixels; the grid unit is 15 pixels.
    /// </summary>
    public class LayoutGrid
    {
        public const int GRID_UNIT = 15;

        /// <summary>
        /// The layout table the grid belongs to.
        /// </summary>
        private LayoutTable _layoutTable;
        private List<LayoutObject> _gridObjects = new List<LayoutObject>();
        private List<LayoutObject> _selectedObjects = new List<LayoutObject>();
        private LayoutObject _mainSelectedObject;
        private bool _dragSelectMode;
        private bool _dragObjectsMode;
        private Point _dragSelectStart;
        private Point _dragSelectEnd;

        public LayoutGrid(LayoutTable layoutTable)
        {
            _layoutTable = layoutTable;
        }

        /// <summary>
        /// Objects in drawing order; later objects are drawn over earlier ones.
        /// </summary>
        public List<LayoutObject> GridObjects
        {
            get { return _gridObjects; }
        }

        public List<LayoutObject> SelectedObjects
        {
            get { return _selectedObjects; }
        }

        public int SelectedCount
        {
            get { return _selectedObjects.Count; }
        }

        /// <summary>
        /// The object selected last by a click (or the first one of a drag selection); null when
        /// nothing is selected.
        /// </summary>
        public LayoutObject MainSelectedObject
        {
            get { return _mainSelectedObject; }
        }

        /// <summary>
        /// Set while a rubber band selection is being dragged.
        /// </summary>
        public bool DragSelectMode
        {
            get { return _dragSelectMode; }
            set { _dragSelectMode = value; }
        }

        /// <summary>
        /// Set while the selected objects are being dragged to a new position.
        /// </summary>
        public bool DragObjectsMode
        {
            get { return _dragObjectsMode; }
            set { _dragObjectsMode = value; }
        }

        #region Adding and removing objects

        public void AddLayoutObject(LayoutObject layoutObject, object referencedObject = null)
        {
            if (layoutObject == null)
                return;
            layoutObject.ParentGrid = this;
            if (referencedObject != null)
                layoutObject.ReferencedObject = referencedObject;
            if (!_gridObjects.Contains(layoutObject))
                _gridObjects.Add(layoutObject);
        }

        public void Remove(LayoutObject layoutObject)
        {
            UnSelectObject(layoutObject);
            _gridObjects.Remove(layoutObject);
        }

        /// <summary>
        /// Creates a display object of the given type at the layout origin, owned by this grid but
        /// not yet placed on it. Returns null for a type that is not a single display (quads and
        /// panels are built by their own classes).
        /// </summary>
        public DisplayObject CreateDisplayLayoutObject(LayoutObjectType type, bool textIsBelow, DisplayObject.TallySize tallyTextSize, int customFontSize)
        {
            Point origin = new Point(0, 0);
            DisplayObject displayObject;
            switch (type)
            {
                case LayoutObjectType.UMD_NONE:
                    displayObject = new NoDisplay(origin, textIsBelow);
                    break;
                case LayoutObjectType.UMD_SINGLE_16x9:
                    displayObject = new Single16x9Display(origin, textIsBelow);
                    break;
                case LayoutObjectType.UMD_SINGLE_4x3:
                    displayObject = new Single4x3Display(origin, textIsBelow);
                    break;
                case LayoutObjectType.UMD_DUAL_4x3:
                    displayObject = new Dual4x3Display(origin, textIsBelow);
                    break;
                case LayoutObjectType.UMD_TRIPLE_4x3:
                    displayObject = new Triple4x3Display(origin, textIsBelow);
                    break;
                case LayoutObjectType.UMD_SOLLENEX16_4x3:
                    displayObject = new SolleNex16Display(origin, textIsBelow);
                    break;
                default:
                    return null;
            }
            displayObject.ParentGrid = this;
            displayObject.CustomFontSize = customFontSize;
            displayObject.TallyTextSize = tallyTextSize;
            return displayObject;
        }

        /// <summary>
        /// Creates a display object for the UMD device and places it at the grid position (in grid
        /// units). Returns null when the type is not a single display.
        /// </summary>
        public DisplayObject AddDisplayObject(int xUnit, int yUnit, LayoutObjectType type, bool textIsBelow, DisplayObject.TallySize tallyTextSize, int customFontSize, UMDDevice umdDevice)
        {
            DisplayObject displayObject = CreateDisplayLayoutObject(type, textIsBelow, tallyTextSize, customFontSize);
            if (displayObject == null)
                return null;
            displayObject.Left = xUnit * GRID_UNIT;
            displayObject.Top = yUnit * GRID_UNIT;
            AddLayoutObject(displayObject, umdDevice);
            return displayObject;
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// The topmost object containing the point, or null.
        /// </summary>
        public LayoutObject Contains(Point p)
        {
            for (int i = _gridObjects.Count - 1; i >= 0; i--)
            {
                if (_gridObjects[i].Contains(p))
                    return _gridObjects[i];
            }
            return null;
        }

        /// <summary>
        /// True when the rectangle overlaps any object other than ignoreObject.
        /// </summary>
        public bool IntersectsWith(Rectangle area, LayoutObject ignoreObject)
        {
            foreach (LayoutObject o in _gridObjects)
            {
                if (o != ignoreObject && o.Boundary.IntersectsWith(area))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Grid position (in grid units) at or below the object's current position where it
        /// overlaps no other object: the column is kept and the row is moved down until it fits.
        /// </summary>
        public Point FindFreeVerticalSpot(LayoutObject layoutObject)
        {
            int x = Math.Max(0, layoutObject.Left / GRID_UNIT);
            int y = Math.Max(0, layoutObject.Top / GRID_UNIT);
            Rectangle area = new Rectangle(x * GRID_UNIT, y * GRID_UNIT, layoutObject.Width, layoutObject.Height);
            while (IntersectsWith(area, layoutObject))
            {
                y++;
                area.Y = y * GRID_UNIT;
            }
            return new Point(x, y);
        }

        public LayoutObject FindUMDDeviceReference(UMDDevice umdDevice)
        {
            foreach (LayoutObject o in _gridObjects)
            {
                if (o.HasUMDDeviceReference(umdDevice))
                    return o;
            }
            return null;
        }

        #endregion

        #region Selection

        public void SelectObject(LayoutObject layoutObject)
        {
            if (layoutObject == null || !layoutObject.Selectable)
                return;
            if (!_selectedObjects.Contains(layoutObject))
                _selectedObjects.Add(layoutObject);
            layoutObject.Selected = true;
            _mainSelectedObject = layoutObject;
        }

        /// <summary>
        /// Adds the object to the selection without making it the main selected object (unless
        /// nothing else is selected); used while dragging over objects.
        /// </summary>
        public void AddToSelectedObjects(LayoutObject layoutObject)
        {
            if (layoutObject == null)
                return;
            if (!_selectedObjects.Contains(layoutObject))
                _selectedObjects.Add(layoutObject);
            if (!layoutObject.Selected)
                layoutObject.Selected = true;
            if (_mainSelectedObject == null)
                _mainSelectedObject = layoutObject;
        }

        public void UnSelectObject(LayoutObject layoutObject)
        {
            if (layoutObject == null)
                return;
            _selectedObjects.Remove(layoutObject);
            layoutObject.Selected = false;
            if (_mainSelectedObject == layoutObject)
                _mainSelectedObject = (_selectedObjects.Count > 0) ? _selectedObjects[_selectedObjects.Count - 1] : null;
        }

        public void UnselectAll()
        {
            foreach (LayoutObject o in _selectedObjects)
                o.Selected = false;
            _selectedObjects.Clear();
            _mainSelectedObject = null;
        }

        #endregion

        #region Drag selection

        internal void BeginDragSelect(Point p)
        {
            _dragSelectStart = _dragSelectEnd = p;
            _dragSelectMode = true;
        }

        internal void UpdateDragSelect(Point p)
        {
            _dragSelectEnd = p;
        }

        /// <summary>
        /// The rubber band of the drag selection, normalised so Width and Height are not negative.
        /// </summary>
        public Rectangle GetDragRectangle()
        {
            return new Rectangle(Math.Min(_dragSelectStart.X, _dragSelectEnd.X),
                Math.Min(_dragSelectStart.Y, _dragSelectEnd.Y),
                Math.Abs(_dragSelectStart.X - _dragSelectEnd.X),
                Math.Abs(_dragSelectStart.Y - _dragSelectEnd.Y));
        }

        #endregion

        /// <summary>
        /// Draws every object in order. The graphics must already be translated to layout
        /// coordinates.
        /// </summary>
        public void Paint(PaintEventArgs e)
        {
            foreach (LayoutObject o in _gridObjects)
                o.Paint(e.Graphics);
        }
    }
}
