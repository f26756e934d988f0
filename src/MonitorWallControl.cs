using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Scrollable canvas that shows a LayoutGrid (monitor wall, RCP/LCP layouts; base of the tally
    /// map control). Layout (virtual) coordinates are client coordinates plus the scroll offset.
    /// With the left button the control selects objects, drags the selection or a rubber band,
    /// resizes a resizable object by its corner handle, or pans the view when PanLayout is on.
    /// The form's mouse handlers run after this handling (they are raised by the base calls).
    /// </summary>
    public class MonitorWallControl : Panel
    {
        /// <summary>
        /// Margin added right of and below the last object so it can be scrolled fully into view.
        /// </summary>
        private const int LAYOUT_MARGIN = 150;

        protected LayoutGrid _layoutSource;
        protected int _cumulativeWidth;
        protected int _cumulativeHeight;
        /// <summary>
        /// Background (colour and grid dots) of the whole scrollable area; OnPaintBackground copies
        /// the visible part of it.
        /// </summary>
        protected Bitmap fullBgBmp;

        private bool _panLayout;
        private bool _fullScreenLayout;
        private bool _selectedSubComponent;

        private bool _panning;
        private Point _panStartMouse;
        private Point _panStartScroll;

        private Point _dragStart;
        private Dictionary<LayoutObject, Point> _dragStartPositions = new Dictionary<LayoutObject, Point>();
        private LayoutObject _resizeObject;
        private bool _layoutChanged;

        public MonitorWallControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            // Selectable so the control takes the keyboard focus on a click and receives Delete.
            SetStyle(ControlStyles.Selectable, true);
            AutoScroll = true;
        }

        public MonitorWallControl(System.ComponentModel.IContainer container)
            : this()
        {
            if (container != null)
                container.Add(this);
        }

        /// <summary>
        /// The grid shown; null shows an empty canvas. Callers update the scroll size afterwards
        /// with UpdateTotalControlSize.
        /// </summary>
        public LayoutGrid LayoutSource
        {
            get { return _layoutSource; }
            set
            {
                _layoutSource = value;
                _dragStartPositions.Clear();
                _resizeObject = null;
                _panning = false;
                Invalidate();
            }
        }

        /// <summary>
        /// While on, dragging with the left button scrolls the view instead of editing the layout.
        /// </summary>
        public bool PanLayout
        {
            get { return _panLayout; }
            set
            {
                _panLayout = value;
                _panning = false;
                Cursor = _panLayout ? Cursors.Hand : Cursors.Default;
            }
        }

        /// <summary>
        /// Set while the layout is shown full screen; the main form hides its tree views for it.
        /// </summary>
        public bool FullScreenLayout
        {
            get { return _fullScreenLayout; }
            set { _fullScreenLayout = value; }
        }

        /// <summary>
        /// True when the last left mouse press hit a part of an object that handles clicks itself
        /// (e.g. a panel button), so the object was not selected or moved by the control.
        /// </summary>
        public bool SelectedSubComponent
        {
            get { return _selectedSubComponent; }
        }

        public Point GetVirtualMouseLocation(MouseEventArgs e)
        {
            return GetVirtualMouseLocation(e.X, e.Y);
        }

        /// <summary>
        /// Converts a client position to layout coordinates (AutoScrollPosition is negative when
        /// scrolled).
        /// </summary>
        public Point GetVirtualMouseLocation(int x, int y)
        {
            return new Point(x - AutoScrollPosition.X, y - AutoScrollPosition.Y);
        }

        /// <summary>
        /// Sets the scrollable size to the extent of the objects plus a margin, never smaller than
        /// the visible area, and rebuilds the background for it.
        /// </summary>
        public virtual void UpdateTotalControlSize()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(UpdateTotalControlSize));
                return;
            }
            int totalW = 0;
            int totalH = 0;
            if (_layoutSource != null)
            {
                foreach (LayoutObject o in _layoutSource.GridObjects)
                {
                    totalW = Math.Max(totalW, o.Left + o.Width);
                    totalH = Math.Max(totalH, o.Top + o.Height);
                }
            }
            totalW += LAYOUT_MARGIN;
            totalH += LAYOUT_MARGIN;
            _cumulativeWidth = Math.Max(totalW, ClientSize.Width);
            _cumulativeHeight = Math.Max(totalH, ClientSize.Height);
            AutoScrollMinSize = new Size(_cumulativeWidth, _cumulativeHeight);
            RepaintBackgroundImage();
        }

        /// <summary>
        /// Redraws fullBgBmp for the whole scrollable area: the back colour with a dot on every
        /// grid point.
        /// </summary>
        public void RepaintBackgroundImage()
        {
            int w = Math.Max(_cumulativeWidth, ClientSize.Width);
            int h = Math.Max(_cumulativeHeight, ClientSize.Height);
            if (w <= 0 || h <= 0)
                return;
            Bitmap bmp = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(BackColor);
                using (SolidBrush dot = new SolidBrush(Color.FromArgb(70, 70, 76)))
                {
                    for (int y = 0; y < h; y += LayoutGrid.GRID_UNIT)
                    {
                        for (int x = 0; x < w; x += LayoutGrid.GRID_UNIT)
                        {
                            g.FillRectangle(dot, x, y, 1, 1);
                        }
                    }
                }
            }
            Bitmap old = fullBgBmp;
            fullBgBmp = bmp;
            if (old != null)
                old.Dispose();
            Invalidate();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // The background must cover a client area that grew past it.
            if (fullBgBmp != null && (ClientSize.Width > fullBgBmp.Width || ClientSize.Height > fullBgBmp.Height))
                RepaintBackgroundImage();
        }

        #region Painting

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (fullBgBmp == null)
            {
                base.OnPaintBackground(e);
                return;
            }
            using (SolidBrush back = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(back, e.ClipRectangle);
            }
            Rectangle section = new Rectangle(e.ClipRectangle.X - AutoScrollPosition.X, e.ClipRectangle.Y - AutoScrollPosition.Y,
                e.ClipRectangle.Width, e.ClipRectangle.Height);
            e.Graphics.DrawImage(fullBgBmp, e.ClipRectangle, section, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Draws the grid objects and the rubber band in layout coordinates. The translation stays
        /// on the graphics when the Paint event and derived classes draw after this.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            if (_layoutSource != null)
            {
                _layoutSource.Paint(e);
                if (_layoutSource.DragSelectMode)
                {
                    Rectangle r = _layoutSource.GetDragRectangle();
                    using (SolidBrush fill = new SolidBrush(Color.FromArgb(80, Color.LightSteelBlue)))
                    using (HatchBrush hatch = new HatchBrush(HatchStyle.SmallCheckerBoard, Color.WhiteSmoke))
                    using (Pen outline = new Pen(hatch))
                    {
                        e.Graphics.FillRectangle(fill, r);
                        e.Graphics.DrawRectangle(outline, r);
                    }
                }
            }
            base.OnPaint(e);
        }

        #endregion

        #region Mouse and keyboard

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _selectedSubComponent = false;
            if (CanFocus && !Focused)
                Focus();

            if (e.Button == MouseButtons.Left)
            {
                if (_panLayout)
                {
                    _panning = true;
                    _panStartMouse = e.Location;
                    _panStartScroll = new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y);
                }
                else if (_layoutSource != null)
                {
                    Point p = GetVirtualMouseLocation(e);
                    LayoutObject hit = _layoutSource.Contains(p);
                    bool controlKey = (ModifierKeys & Keys.Control) == Keys.Control;

                    if (hit != null && hit.SelectedSubComponents(p))
                    {
                        _selectedSubComponent = true;
                    }
                    else if (hit != null)
                    {
                        if (controlKey && hit.Selected)
                        {
                            _layoutSource.UnSelectObject(hit);
                        }
                        else
                        {
                            if (!hit.Selected && !controlKey)
                                _layoutSource.UnselectAll();
                            _layoutSource.SelectObject(hit);
                        }

                        if (hit.Selected)
                        {
                            _dragStart = p;
                            _dragStartPositions.Clear();
                            if (hit.InResizeHandle(p) && _layoutSource.SelectedCount == 1)
                            {
                                _resizeObject = hit;
                            }
                            else
                            {
                                foreach (LayoutObject o in _layoutSource.SelectedObjects)
                                    _dragStartPositions[o] = new Point(o.Left, o.Top);
                                _layoutSource.DragObjectsMode = true;
                            }
                        }
                    }
                    else
                    {
                        if (!controlKey)
                            _layoutSource.UnselectAll();
                        _layoutSource.BeginDragSelect(p);
                    }
                    Invalidate();
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_panning && e.Button == MouseButtons.Left)
            {
                AutoScrollPosition = new Point(_panStartScroll.X - (e.X - _panStartMouse.X), _panStartScroll.Y - (e.Y - _panStartMouse.Y));
                Invalidate();
            }
            else if (_layoutSource != null && e.Button == MouseButtons.Left)
            {
                Point p = GetVirtualMouseLocation(e);
                if (_resizeObject != null)
                {
                    int w = SnapToGrid(p.X - _resizeObject.Left);
                    int h = SnapToGrid(p.Y - _resizeObject.Top);
                    w = Math.Max(w, 2 * LayoutGrid.GRID_UNIT);
                    h = Math.Max(h, 2 * LayoutGrid.GRID_UNIT);
                    if (w != _resizeObject.Width || h != _resizeObject.Height)
                    {
                        _resizeObject.Width = w;
                        _resizeObject.Height = h;
                        _layoutChanged = true;
                    }
                    Invalidate();
                }
                else if (_layoutSource.DragObjectsMode && _dragStartPositions.Count > 0)
                {
                    // Objects move in whole grid units and not past the top left corner.
                    int dx = SnapToGrid(p.X - _dragStart.X);
                    int dy = SnapToGrid(p.Y - _dragStart.Y);
                    foreach (KeyValuePair<LayoutObject, Point> start in _dragStartPositions)
                    {
                        dx = Math.Max(dx, -start.Value.X);
                        dy = Math.Max(dy, -start.Value.Y);
                    }
                    foreach (KeyValuePair<LayoutObject, Point> start in _dragStartPositions)
                    {
                        if (start.Key.Left != start.Value.X + dx || start.Key.Top != start.Value.Y + dy)
                        {
                            start.Key.Left = start.Value.X + dx;
                            start.Key.Top = start.Value.Y + dy;
                            start.Key.UpdatePosition();
                            _layoutChanged = true;
                        }
                    }
                    Invalidate();
                }
                else if (_layoutSource.DragSelectMode)
                {
                    _layoutSource.UpdateDragSelect(p);
                    Rectangle band = _layoutSource.GetDragRectangle();
                    foreach (LayoutObject o in _layoutSource.GridObjects)
                    {
                        if (!o.DragSelectable)
                            continue;
                        if (o.Boundary.IntersectsWith(band))
                            _layoutSource.AddToSelectedObjects(o);
                        else if ((ModifierKeys & Keys.Control) != Keys.Control)
                            _layoutSource.UnSelectObject(o);
                    }
                    Invalidate();
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _panning = false;
                _resizeObject = null;
                _dragStartPositions.Clear();
                if (_layoutSource != null)
                {
                    _layoutSource.DragObjectsMode = false;
                    _layoutSource.DragSelectMode = false;
                }
                if (_layoutChanged)
                {
                    _layoutChanged = false;
                    UpdateTotalControlSize();
                    frmTallySystem.SetModifiedSession(true, false);
                }
                Invalidate();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Delete removes the selected objects from the layout.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && _layoutSource != null && _layoutSource.SelectedCount > 0)
            {
                foreach (LayoutObject o in new List<LayoutObject>(_layoutSource.SelectedObjects))
                {
                    o.OnRemove();
                    _layoutSource.Remove(o);
                }
                UpdateTotalControlSize();
                Invalidate();
                frmTallySystem.SetModifiedSession(true, false);
            }
            base.OnKeyDown(e);
        }

        private static int SnapToGrid(int value)
        {
            return (int)Math.Round(value / (double)LayoutGrid.GRID_UNIT) * LayoutGrid.GRID_UNIT;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && fullBgBmp != null)
            {
                fullBgBmp.Dispose();
                fullBgBmp = null;
            }
            base.Dispose(disposing);
        }
    }
}
