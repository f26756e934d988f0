using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Base of every object placed on a layout grid (monitor wall displays, RCP/LCP panels). The
    /// object owns an area in layout (virtual) coordinates and a list of overlays that are drawn
    /// on top of each other; moving the object moves its overlays with it.
    /// </summary>
    public abstract class LayoutObject
    {
        protected Rectangle _area;
        protected List<ObjectOverlay> _layers = new List<ObjectOverlay>();

        /// <summary>
        /// Position the overlays were last moved to; UpdatePosition shifts them by the difference
        /// to the current Left/Top.
        /// </summary>
        private Point _layersPosition;
        private bool _selected;
        private LayoutGrid _parentGrid;
        private object _referencedObject;
        private Point _virtualMouseLocation;

        /// <summary>
        /// Size of the square handle in the lower right corner that resizes a resizable object.
        /// </summary>
        private const int RESIZE_GRIP_SIZE = 8;

        public LayoutObjectType LayoutObjectType { get; set; }

        /// <summary>
        /// The object can be resized with the handle in its lower right corner.
        /// </summary>
        public bool Resizable { get; set; }

        /// <summary>
        /// The object can be selected by clicking on it.
        /// </summary>
        public bool Selectable { get; set; }

        /// <summary>
        /// The object is selected by the rubber band of a drag selection.
        /// </summary>
        public bool DragSelectable { get; set; }

        /// <summary>
        /// Object the layout item stands for, e.g. the UMD device of a display.
        /// </summary>
        public virtual object ReferencedObject
        {
            get { return _referencedObject; }
            set { _referencedObject = value; }
        }

        /// <summary>
        /// Last mouse position, in layout coordinates, handed to the object by the layout control
        /// before a click is passed on; the context menu handlers use it to find the clicked part.
        /// </summary>
        public Point VirtualMouseLocation
        {
            get { return _virtualMouseLocation; }
            set { _virtualMouseLocation = value; }
        }

        public virtual LayoutGrid ParentGrid
        {
            get { return _parentGrid; }
            set { _parentGrid = value; }
        }

        public virtual bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public virtual int Left
        {
            get { return _area.X; }
            set
            {
                _area.X = value;
                UpdatePosition();
            }
        }

        public virtual int Top
        {
            get { return _area.Y; }
            set
            {
                _area.Y = value;
                UpdatePosition();
            }
        }

        public virtual int Width
        {
            get { return _area.Width; }
            set { _area.Width = value; }
        }

        public virtual int Height
        {
            get { return _area.Height; }
            set { _area.Height = value; }
        }

        public Rectangle Boundary
        {
            get { return new Rectangle(Left, Top, Width, Height); }
        }

        /// <summary>
        /// Moves the overlays by the distance the object moved since they were last placed, so
        /// they keep their offset inside the object.
        /// </summary>
        public void UpdatePosition()
        {
            int dx = _area.X - _layersPosition.X;
            int dy = _area.Y - _layersPosition.Y;
            if (dx != 0 || dy != 0)
            {
                foreach (ObjectOverlay overlay in _layers)
                {
                    overlay.Left += dx;
                    overlay.Top += dy;
                }
            }
            _layersPosition = _area.Location;
        }

        public virtual bool Contains(Point p)
        {
            return Boundary.Contains(p);
        }

        /// <summary>
        /// True when the point is on the lower right resize handle of a resizable object.
        /// </summary>
        internal bool InResizeHandle(Point p)
        {
            if (!Resizable)
                return false;
            Rectangle r = Boundary;
            return new Rectangle(r.Right - RESIZE_GRIP_SIZE, r.Bottom - RESIZE_GRIP_SIZE, RESIZE_GRIP_SIZE, RESIZE_GRIP_SIZE).Contains(p);
        }

        /// <summary>
        /// True when the point is on a part of the object that handles clicks itself (e.g. the
        /// buttons of a panel); the layout control then does not select or move the object.
        /// </summary>
        public virtual bool SelectedSubComponents(Point p)
        {
            return false;
        }

        public virtual bool HasUMDDeviceReference(UMDDevice umdDevice)
        {
            return false;
        }

        /// <summary>
        /// Called before the object is taken off its layout.
        /// </summary>
        public virtual void OnRemove()
        {
        }

        /// <summary>
        /// Moves the object from its current grid to the grid of another layout table.
        /// </summary>
        public virtual void MoveToLayout(LayoutTable layoutWall)
        {
            LayoutGrid sourceGrid = ParentGrid;
            layoutWall.Layout.AddLayoutObject(this, null);
            if (sourceGrid != null && sourceGrid != layoutWall.Layout)
            {
                sourceGrid.UnSelectObject(this);
                sourceGrid.GridObjects.Remove(this);
            }
        }

        /// <summary>
        /// Draws the object body, then its overlays in order, then the frame (highlighted when
        /// selected) and, for a selected resizable object, the resize handle.
        /// </summary>
        public virtual void Paint(Graphics g)
        {
            Rectangle r = Boundary;
            using (SolidBrush body = new SolidBrush(Color.FromArgb(56, 56, 60)))
            {
                g.FillRectangle(body, r);
            }
            foreach (ObjectOverlay overlay in _layers)
            {
                overlay.Paint(g);
            }
            using (Pen frame = new Pen(Selected ? Color.LightSteelBlue : Color.FromArgb(100, 100, 104), Selected ? 2 : 1))
            {
                g.DrawRectangle(frame, r);
            }
            if (Selected && Resizable)
            {
                g.FillRectangle(Brushes.LightSteelBlue, r.Right - RESIZE_GRIP_SIZE, r.Bottom - RESIZE_GRIP_SIZE, RESIZE_GRIP_SIZE, RESIZE_GRIP_SIZE);
            }
        }

        #region Mouse handlers forwarded by the layout control

        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnMouseLeave(EventArgs e)
        {
        }

        public virtual void OnMouseClick(MouseEventArgs e)
        {
        }

        public virtual void OnMouseClick(object sender, MouseEventArgs e)
        {
        }

        public virtual void OnMouseDoubleClick(MouseEventArgs e)
        {
        }

        #endregion

        #region Drag and drop handlers

        public virtual void OnDragOver(object sender, int x, int y, DragDropObject ddObject)
        {
        }

        public virtual void OnDragLeave(object sender, int x, int y)
        {
        }

        /// <summary>
        /// The object takes the first dropped item as its referenced object; updateObject receives
        /// it too. Returns false when nothing was dropped.
        /// </summary>
        public virtual bool OnDragDrop(object sender, int x, int y, DragDropObject ddObject, ref object updateObject)
        {
            if (ddObject == null || ddObject.ObjectCount <= 0)
                return false;
            ReferencedObject = ddObject.Reference[0].reference;
            updateObject = ReferencedObject;
            return true;
        }

        public bool OnDragDrop(object sender, int x, int y, DragDropObject ddObject)
        {
            object updateObject = ReferencedObject;
            return OnDragDrop(sender, x, y, ddObject, ref updateObject);
        }

        /// <summary>
        /// A drop onto a grouped part of the object; objects without groups treat it as a plain
        /// drop.
        /// </summary>
        public virtual bool OnDragDropToGroupedObjects(object sender, int x, int y, DragDropObject ddObject, ref object updateObject)
        {
            return OnDragDrop(sender, x, y, ddObject, ref updateObject);
        }

        /// <summary>
        /// A drop onto a selected part of the object; objects without selectable parts treat it as
        /// a plain drop.
        /// </summary>
        public virtual bool OnDragDropToSelectedObjects(object sender, int x, int y, DragDropObject ddObject, ref object updateObject)
        {
            return OnDragDrop(sender, x, y, ddObject, ref updateObject);
        }

        #endregion
    }
}
