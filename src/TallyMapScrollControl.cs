using System;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Hosts one part of a tally map layout inside the TallyMapControl: the horizontal axis, the
    /// vertical axis or the crosspoint grid. It paints the overlay and passes mouse and drag events
    /// on to it. Dragging inside the grid (or the wheel over it) moves the viewing window of the
    /// grid and of both axes together; when the axes are frozen the grid's own scroll bars do the
    /// same.
    /// </summary>
    public class TallyMapScrollControl : Panel
    {
        public enum TallyMapControlType { HORIZONTAL_AXIS, VERTICAL_AXIS, GRID };

        /// <summary>
        /// Edges a viewing window move was stopped at.
        /// </summary>
        [Flags]
        public enum MoveResultFlags
        {
            NONE = 0,
            BOUNDARY_LEFT = 0x01,
            BOUNDARY_RIGHT = 0x02,
            BOUNDARY_TOP = 0x04,
            BOUNDARY_BOTTOM = 0x08
        };

        public class MoveResult
        {
            public MoveResultFlags moveResult = MoveResultFlags.NONE;
        }

        /// <summary>
        /// A column (x) and row (y) index pair.
        /// </summary>
        public class XYPair
        {
            public int x;
            public int y;

            public XYPair(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Pixels the viewing window moves per wheel notch (one axis item).
        /// </summary>
        private const int WHEEL_STEP = 30;

        private TallyMap _tallyMap;
        private ObjectOverlay _overlay;
        private TallyMapControlType _controlType;
        private bool _showDragDropOverlay;

        private TallyMapScrollControl _verticalAxisControl;
        private TallyMapScrollControl _horizontalAxisControl;

        /// <summary>
        /// Viewing window offset (0 or negative) last set through this control; the offsets kept
        /// by the TallyMapControl take precedence, since it also resets them itself.
        /// </summary>
        private Point _viewOffset;
        private Point _previousMovePosition;
        private bool _hasPreviousMovePosition;
        /// <summary>
        /// Set when the grid was dragged since the button went down, so the release is not taken
        /// as a click on a crosspoint.
        /// </summary>
        private bool _movedSinceMouseDown;

        public TallyMapScrollControl(TallyMap tallyMap, ObjectOverlay overlay, TallyMapControlType controlType)
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            _tallyMap = tallyMap;
            _overlay = overlay;
            _controlType = controlType;
            BackColor = Color.Black;
            AutoScroll = false;
        }

        public TallyMap TallyMap
        {
            get { return _tallyMap; }
        }

        public ObjectOverlay ObjectOverlay
        {
            get { return _overlay; }
        }

        public TallyMapControlType ControlType
        {
            get { return _controlType; }
            set { _controlType = value; }
        }

        /// <summary>
        /// Set while something is dragged over the tally map; the output axis then shows its
        /// drop target.
        /// </summary>
        public bool ShowDragDropOverlay
        {
            get { return _showDragDropOverlay; }
            set { _showDragDropOverlay = value; }
        }

        /// <summary>
        /// Gives the grid control the axis controls that scroll with it.
        /// </summary>
        public void AssignAxisControls(TallyMapScrollControl verticalAxisControl, TallyMapScrollControl horizontalAxisControl)
        {
            _verticalAxisControl = verticalAxisControl;
            _horizontalAxisControl = horizontalAxisControl;
        }

        /// <summary>
        /// Forgets the last drag position, so the next drag starts a new move.
        /// </summary>
        public void ClearPreviousMovePosition()
        {
            _hasPreviousMovePosition = false;
        }

        /// <summary>
        /// Shows the content scrolled horizontally by value pixels; on the grid the horizontal axis
        /// follows.
        /// </summary>
        public void MoveHorizontalScroll(int value)
        {
            if (_controlType == TallyMapControlType.GRID)
                MoveGridViewingWindow(-value, CurrentOffset.Y);
            else
                MoveAxisViewingWindow(-value, CurrentOffset.Y);
        }

        /// <summary>
        /// Shows the content scrolled vertically by value pixels; on the grid the vertical axis
        /// follows.
        /// </summary>
        public void MoveVerticalScroll(int value)
        {
            if (_controlType == TallyMapControlType.GRID)
                MoveGridViewingWindow(CurrentOffset.X, -value);
            else
                MoveAxisViewingWindow(CurrentOffset.X, -value);
        }

        private TallyMapControl ParentTallyMapControl
        {
            get { return Parent as TallyMapControl; }
        }

        /// <summary>
        /// Current viewing window offset of this control's overlay.
        /// </summary>
        private Point CurrentOffset
        {
            get
            {
                TallyMapControl tallyMapControl = ParentTallyMapControl;
                if (tallyMapControl == null)
                    return _viewOffset;
                if (_controlType == TallyMapControlType.GRID)
                    return tallyMapControl.GetGridScrollPos();
                if (_controlType == TallyMapControlType.HORIZONTAL_AXIS)
                    return tallyMapControl.GetHAxisScrollPos();
                return tallyMapControl.GetVAxisScrollPos();
            }
        }

        private void MoveAxisViewingWindow(int x, int y)
        {
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component == null)
                return;
            _viewOffset = component.MoveViewingWindow(x, y);
            TallyMapControl tallyMapControl = ParentTallyMapControl;
            if (tallyMapControl != null)
            {
                if (_controlType == TallyMapControlType.HORIZONTAL_AXIS)
                    tallyMapControl.SetHAxisScrollPos(_viewOffset.X, _viewOffset.Y);
                else
                    tallyMapControl.SetVAxisScrollPos(_viewOffset.X, _viewOffset.Y);
            }
            Invalidate();
        }

        /// <summary>
        /// Moves the grid's viewing window, limited to the grid, and moves the axes to the same
        /// offsets.
        /// </summary>
        private MoveResult MoveGridViewingWindow(int x, int y)
        {
            MoveResult result = new MoveResult();
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component == null)
                return result;
            TallyMapControl tallyMapControl = ParentTallyMapControl;
            bool limitToOverlay = (tallyMapControl != null && tallyMapControl.FreezeAxisFlag);
            _viewOffset = component.MoveViewingWindow(x, y, limitToOverlay, result);
            if (tallyMapControl != null)
                tallyMapControl.SetGridScrollPos(_viewOffset.X, _viewOffset.Y);
            if (_horizontalAxisControl != null)
                _horizontalAxisControl.MoveAxisViewingWindow(_viewOffset.X, 0);
            if (_verticalAxisControl != null)
                _verticalAxisControl.MoveAxisViewingWindow(0, _viewOffset.Y);
            Invalidate();
            return result;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_overlay != null)
            {
                System.Drawing.Drawing2D.Matrix transform = e.Graphics.Transform;
                _overlay.Paint(e.Graphics);
                e.Graphics.Transform = transform;
            }
            base.OnPaint(e);
        }

        #region Mouse events

        protected override void OnMouseDown(MouseEventArgs e)
        {
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component != null)
                component.OnMouseDown(e);
            _movedSinceMouseDown = false;
            // With scroll bars (frozen axes) the grid is scrolled with them instead of dragged.
            if (e.Button == MouseButtons.Left && _controlType == TallyMapControlType.GRID && !AutoScroll)
            {
                _previousMovePosition = e.Location;
                _hasPreviousMovePosition = true;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_overlay is TallyMapAxisOverlay)
                ((TallyMapAxisOverlay)_overlay).OnMouseMove(e);

            if (_controlType == TallyMapControlType.GRID && e.Button == MouseButtons.Left && _hasPreviousMovePosition)
            {
                int dx = e.X - _previousMovePosition.X;
                int dy = e.Y - _previousMovePosition.Y;
                // The drag starts only once the pointer has left the system drag rectangle, so a
                // slightly shaky click still toggles the crosspoint.
                bool moving = _movedSinceMouseDown ||
                    Math.Abs(dx) > SystemInformation.DragSize.Width / 2 || Math.Abs(dy) > SystemInformation.DragSize.Height / 2;
                if (moving && (dx != 0 || dy != 0))
                {
                    MoveGridViewingWindow(CurrentOffset.X + dx, CurrentOffset.Y + dy);
                    _previousMovePosition = e.Location;
                    _movedSinceMouseDown = true;
                    if (ParentTallyMapControl != null)
                        ParentTallyMapControl.Invalidate();
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ClearPreviousMovePosition();
                // The grid shows the hand cursor while it is pressed.
                if (frmTallySystem.mainFormControl != null && frmTallySystem.mainFormControl.Cursor == Cursors.Hand)
                    frmTallySystem.mainFormControl.Cursor = Cursors.Default;
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component != null && !_movedSinceMouseDown)
                component.OnMouseClick(e);
            base.OnMouseClick(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component != null)
                component.OnMouseDoubleClick(e);
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// The wheel scrolls the grid (and the vertical axis with it) one row per notch.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (_controlType == TallyMapControlType.GRID && !AutoScroll)
                MoveGridViewingWindow(CurrentOffset.X, CurrentOffset.Y + (e.Delta / 120) * WHEEL_STEP);
            else
                base.OnMouseWheel(e);
        }

        /// <summary>
        /// With the axes frozen the grid control has scroll bars; the overlays follow them.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            if (_controlType == TallyMapControlType.GRID)
                MoveGridViewingWindow(-HorizontalScroll.Value, -VerticalScroll.Value);
        }

        #endregion

        #region Drag events

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component != null)
                component.OnDragEnter(drgevent);
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component != null)
                component.OnDragOver(drgevent);
            base.OnDragOver(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component != null)
                component.OnDragDrop(drgevent);
            base.OnDragDrop(drgevent);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            ITallyMapComponent component = _overlay as ITallyMapComponent;
            if (component != null)
                component.OnDragLeave(e);
            base.OnDragLeave(e);
        }

        #endregion
    }
}
