using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Timers;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

namespace TallyConsoleApplication{
    //*******************************************
    // ***** TALLY MAP LAYOUT CLASS DEFINITION
    public class TallyMapControl : MonitorWallControl
    {
        /// <summary>
        /// Stored only through SetGridScrollPos; AddTallyControlsToLayout and FlipAxis both reset
        /// it to the top left (0, 0).
        /// </summary>
        private Point gridScrollPosition; //keeps track of the scroll position for the grid when tally map layout is active.
        private Point vAxisScrollPosition; //keeps track of the scroll position for the vAxis when tally map layout is active.
        private Point hAxisScrollPosition; //keeps track of the scroll position for the hAxis when tally map layout is active.

        /// <summary>
        /// Holds one entry per input name, matched by name string rather than by object.
        /// RenameInputLabelItem and UpdateInputLabelingTable keep it aligned with the input axis
        /// items.
        /// </summary>
        private List<InputAxisLabeling> inputLabelingTable = new List<InputAxisLabeling>();

        //**************************************************************
        // CLASS TYPE DEFINITIONS
        public enum InputLabelingType { FROM_NAME, FROM_USER_FOR_UMD, FROM_USER_FOR_GPI, FROM_USER_FOR_RCP, FROM_USER_FOR_OUTPUT_CTRL }; // defines whether the input labels come from the input's name or from user-defined labels
        /// <summary>
        /// Pairs an input name with the rule that picks its label. LabelType exposes that rule as a
        /// display string so a grid or combo box can edit it directly.
        /// </summary>
        public class InputAxisLabeling
        {
            public InputAxisLabeling(String name, InputLabelingType labelType)
            {
                _inputName = name;
                _labelType = labelType;
            }
            public String _inputName;
            public InputLabelingType _labelType;
            /// <summary>
            /// The order of these strings must match the order of InputLabelingType. Both getter
            /// and setter convert between them by index, so reordering either one silently changes
            /// which rule a string selects.
            /// </summary>
            private String[] inputLabelStringTypes = { "Input Name", "User-Defined Label for UMDs", "User-Defined Label for GPI Outputs", "User-Defined Label for RCP LED Outputs", "User-Defined Label for Output Controls"};

            public String InputName
            {
                get { return _inputName; }
            }

            public String LabelType
            {
                get
                {
                    if (_labelType == InputLabelingType.FROM_NAME) return inputLabelStringTypes[0];
                    if (_labelType == InputLabelingType.FROM_USER_FOR_UMD) return inputLabelStringTypes[1];
                    if (_labelType == InputLabelingType.FROM_USER_FOR_GPI) return inputLabelStringTypes[2];
                    if (_labelType == InputLabelingType.FROM_USER_FOR_RCP) return inputLabelStringTypes[3];
                    // Any value past the first four falls through to the last string, so a new
                    // enum member would display as the output-controls label until it gets its own
                    // branch.
                    return inputLabelStringTypes[4]; //from user for output controls
                }
                set
                {
                    // The index of the matching string is cast to the enum. A string that matches
                    // none of the entries returns without changing _labelType, so the previous
                    // rule stays in effect.
                    for(int n=0; n < inputLabelStringTypes.Length; n++) { if (inputLabelStringTypes[n] == value) { _labelType = (InputLabelingType)n; return; } }
                }
            }
        }

        //******************************
        // INITIALIZE THE TALLY MAP CONTROL
        public void InitializeControl()
        {
            this.AllowDrop = true;

            this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Black;
            this.BackgroundImage = null;
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.LayoutSource = null;
            this.Location = new System.Drawing.Point(0, 40);
            this.Name = "tallyMapWall";
            this.PanLayout = false;
            this.FullScreenLayout = false;
            this.FlipAxisLayout = false;
            // Sized from the main form's layout view, less a fixed margin. OnPaintBackground
            // repeats the same calculation on every background paint, so the size follows the
            // window.
            this.Width = frmTallySystem.mainFormControl.GetLayoutViewRectangle().Width-16;
            this.Height = frmTallySystem.mainFormControl.GetLayoutViewRectangle().Height - frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip().Height-9;
            this.TabIndex = 12;
            this.Text = "Tally Map Layout";
        }

        //*******************************************
        // SCROLL POSITION GETTERS/SETTERS
        public Point GetGridScrollPos() { return gridScrollPosition; }
        public Point GetVAxisScrollPos() { return vAxisScrollPosition; }
        public Point GetHAxisScrollPos() { return hAxisScrollPosition; }
        public void SetGridScrollPos(int x, int y) { gridScrollPosition.X = x; gridScrollPosition.Y = y; }
        public void SetVAxisScrollPos(int x, int y) { vAxisScrollPosition.X = x; vAxisScrollPosition.Y = y; }
        public void SetHAxisScrollPos(int x, int y) { hAxisScrollPosition.X = x; hAxisScrollPosition.Y = y; }
        //*******************************************

        //*******************************************
        // OutputAxisControl SETTER/GETTER
        private TallyMapScrollControl outputAxisControl; //For the tally map wall, this is the control holding the horizontal axis overlay
        public TallyMapScrollControl OutputAxisControl
        {
            get { return outputAxisControl; }
            set { outputAxisControl = value; }
        }
        //*******************************************
        // InputAxisControl SETTER/GETTER
        private TallyMapScrollControl inputAxisControl; //For the tally map wall, this is the control holding the vertical axis overlay
        public TallyMapScrollControl InputAxisControl
        {
            get { return inputAxisControl; }
            set { inputAxisControl = value; }
        }
        //*******************************************
        // GridControl SETTER/GETTER
        private TallyMapScrollControl gridControl; //For the tally map layout, this is the control holding the source-destination grid
        public TallyMapScrollControl GridControl
        {
            get { return gridControl; }
            set { gridControl = value; }
        }

        //*******************************************
        // FlipAxisLayout SETTER/GETTER
        private bool _flipAxisLayout = false;
        public bool FlipAxisLayout
        {
            get { return _flipAxisLayout; }
            set { _flipAxisLayout = value; }
        }
        //*******************************************
        // FreezeAxisLayout SETTER/GETTER
        private bool _freezeAxis = false;
        public bool FreezeAxisFlag
        {
            get { return _freezeAxis; }
            set { _freezeAxis = value; }
        }
        //*******************************************

        //*******************************************
        // GetInputAxisOverlay
        public TallyMapAxisOverlay GetInputAxisOverlay()
        {
            if (inputAxisControl != null && inputAxisControl.ObjectOverlay != null)
                return (TallyMapAxisOverlay)inputAxisControl.ObjectOverlay;
            return null;
        }
        //*******************************************
        // GetOutputAxisOverlay
        public TallyMapAxisOverlay GetOutputAxisOverlay()
        {
            if (outputAxisControl != null && outputAxisControl.ObjectOverlay != null)
                return (TallyMapAxisOverlay)outputAxisControl.ObjectOverlay;
            return null;
        }

        //*******************************************
        // GetGridOverlay
        public TallyMapGridOverlay GetGridOverlay()
        {
            if (gridControl != null && gridControl.ObjectOverlay != null)
                return (TallyMapGridOverlay)gridControl.ObjectOverlay;
            return null;
        }

        //*******************************************
        // SETUP AXIS OVERLAYS
        private TallyMapAxisOverlay _verticalAxis = null;    // If the axis were reversed, this would be the output label
        private TallyMapAxisOverlay _horizontalAxis = null;  // If the axis were reversed, this would be the input label
        private TallyMapAxisOverlay _inputAxis = null;       // Not reversed = vertical axis
        private TallyMapAxisOverlay _outputAxis = null;       // Not reversed = horizontal axis
        private TallyMapGridOverlay _gridOverlay = null;
        private TallyMap _tallyMap = null;
        public TallyMap TallyMap { get { return _tallyMap; } }

        //Clears all TallyMapScrollControls from the tally map layout. For example, in case the user doesn't like the layout they're creating,
        //with this, they can clear it and return to a blank state.
        private void ClearControls()
        {
            // Only TallyMapScrollControl children are removed; every other child control stays.
            for (int n = 0; n < this.Controls.Count; n++)
            {
                if (Controls[n] is TallyMapScrollControl)
                {
                    RemoveControl(Controls[n]);
                    // Removing a child shifts the later children down one index, so the index
                    // steps back to recheck the same slot.
                    n--;
                }
            }
        }

        //Tally Map Layout Initialization Sequence
        public void Initialize(TallyMap tallyMap, TallyMapAxisOverlay.Orientation inputOrientation, int x, int y, int width, int height)
        {
            // Clears the previous axis and grid scroll controls before new ones are built, so
            // repeated initialization does not stack them.
            ClearControls(); //prepare the tally map layout, clear everything if a layout has already been registered with tally map wall

            // The grid always starts at x plus the vertical axis width, whichever of input or
            // output sits on that axis.
            if (inputOrientation == TallyMapAxisOverlay.Orientation.VERTICAL)
            {
                _verticalAxis = new TallyMapAxisOverlay(this, x, y + 150, TallyMapAxisOverlay.Orientation.VERTICAL, TallyMapAxisOverlay.IOType.INPUT);
                _horizontalAxis = new TallyMapAxisOverlay(this, x + 105, y + 15 + 5, TallyMapAxisOverlay.Orientation.HORIZONTAL, TallyMapAxisOverlay.IOType.OUTPUT);
                _gridOverlay = new TallyMapGridOverlay(this, x + _verticalAxis.Width, y + 150, _verticalAxis, _horizontalAxis);
                // _inputAxis and _outputAxis name roles, while _verticalAxis and _horizontalAxis
                // name positions. FlipAxis swaps only the position fields.
                _inputAxis = _verticalAxis;
                _outputAxis = _horizontalAxis;
            }
            else
            {
                _verticalAxis = new TallyMapAxisOverlay(this, x, y + 150, TallyMapAxisOverlay.Orientation.VERTICAL, TallyMapAxisOverlay.IOType.OUTPUT);
                _horizontalAxis = new TallyMapAxisOverlay(this, x + 105, y + 15 + 5, TallyMapAxisOverlay.Orientation.HORIZONTAL, TallyMapAxisOverlay.IOType.INPUT);
                _gridOverlay = new TallyMapGridOverlay(this, x + _verticalAxis.Width, y + 150, _verticalAxis, _horizontalAxis);
                _inputAxis = _horizontalAxis;
                _outputAxis = _verticalAxis;
            }

            InputAxisControl = new TallyMapScrollControl(tallyMap, _inputAxis, inputOrientation == TallyMapAxisOverlay.Orientation.VERTICAL ? TallyMapScrollControl.TallyMapControlType.VERTICAL_AXIS : TallyMapScrollControl.TallyMapControlType.HORIZONTAL_AXIS); //inits the input axis control
            OutputAxisControl = new TallyMapScrollControl(tallyMap, _outputAxis, inputOrientation == TallyMapAxisOverlay.Orientation.VERTICAL ? TallyMapScrollControl.TallyMapControlType.HORIZONTAL_AXIS : TallyMapScrollControl.TallyMapControlType.VERTICAL_AXIS); //inits the output axis control
            GridControl = new TallyMapScrollControl(tallyMap, _gridOverlay, TallyMapScrollControl.TallyMapControlType.GRID); //inits the grid control

            //Make the object overlay (_grid, _vAxis, and _hAxis) have a pointer to the parent scroll control (vAxisControl, hAxisControl, and gridControl, respectively)
            _inputAxis.SetParentControl(InputAxisControl);
            _outputAxis.SetParentControl(OutputAxisControl);
            _gridOverlay.SetParentControl(GridControl);

            _tallyMap = tallyMap;

            //Create an input labeling table based on the inputs in the tallymap (initiate the tally map layout editor input labelings)
            UpdateInputLabelingTable();
        }
        //*******************************************
        // AddTallyControlsToLayout
        // Calculate the locations and bounds of the axis overlay controls and grid overlay controls. Then
        // add them to the MonitorWallControl's control list
        public void AddTallyControlsToLayout()
        {
            // Let the object overlays create the bitmap cache they need so they can appear and the proper size
            // Give the axis overlays pointers to the grid overlay so they can determine where they need to be positioned

            TallyMapScrollControl o = OutputAxisControl;
            TallyMapScrollControl i = InputAxisControl;
            TallyMapScrollControl g = GridControl;

            // Adjust the width and the height of the scroll controls for the axis and grid which wrap
            // The object overlays (their size is adjusted to account for scroll step buttons)
            i.Width = _inputAxis.Width;
            o.Width = _outputAxis.Width;
            g.Width = _gridOverlay.Width;

            i.Height = _inputAxis.Height;
            o.Height = _outputAxis.Height;
            g.Height = _gridOverlay.Height;

            // The output axis sits at the top, and the input axis and grid start just below it at
            // a shared Top.
            o.Top = 5;

            // The overlay for the vertical axis is shifted to the right 30 pixels so it can fit the
            // step left button.
            i.Left = 75;
            i.Top = o.Top + o.Height;

            // Output axis Left is derived from the input axis. For example, i.Left 75 and i.Width
            // 200 give 75 + 200 - 75 - 30 = 170.
            o.Left = i.Left + i.Width - 75-30;

            g.Top = i.Top;
            // The grid's Left is fixed here, before the input control is widened, so the 30 pixels
            // added next extend the input axis leftward and leave the grid in place.
            g.Left = i.Left + i.Width;

            //Add in the right increment for the step buttons for HA and VA
            i.Width += 30;
            i.Left -= 30;


            
            TallyMapAxisOverlay ho = (TallyMapAxisOverlay)o.ObjectOverlay;
            TallyMapAxisOverlay vo = (TallyMapAxisOverlay)i.ObjectOverlay;
            // The shape caches are built before the grid is linked to the axes and the parent
            // controls are repositioned.
            ho.BuildShapeCache(true);
            vo.BuildShapeCache(true);
            // The vertical-axis control is passed first and the horizontal one second. FlipAxis
            // keeps this same order after a swap.
            g.AssignAxisControls(i, o);
            _gridOverlay.SetGridAxis(ho, vo);
            _inputAxis.UpdateParentControlPos();
            _outputAxis.UpdateParentControlPos();

            i.AllowDrop = true;
            o.AllowDrop = true;

            AddControl(i);
            AddControl(o);
            AddControl(g);
            // Must run after the controls are added, because CalculateControlSize only measures
            // children already in Controls.
            UpdateTotalControlSize();
            // Scroll positions start at the top left, so the left and up scroll arrows are hidden
            // on both axes.
            SetGridScrollPos(0, 0); //get here and initialize the scrollposition of the grid to the top left to start.
            SetVAxisScrollPos(0, 0);
            SetHAxisScrollPos(0, 0);
            this._inputAxis.ShowScrollLeftArrows = _inputAxis.ShowScrollUpArrows = false;
            this._outputAxis.ShowScrollLeftArrows = _outputAxis.ShowScrollUpArrows = false;

        }

        public List<InputAxisLabeling> GetInputLabelingTable() { return inputLabelingTable; }

        //*******************************************
        // EVENT OVERRIDES
        //*******************************************
        // OnMouseDown
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (this.LayoutSource != null)
            {
                foreach (LayoutObject layout in this.LayoutSource.GridObjects)
                {
                    layout.OnMouseDown(e);
                }
                // Mouse events are forwarded to every layout object, then the wall repaints so
                // their hover and selection state shows.
                this.Invalidate();
            }
            base.OnMouseDown(e);
        }
        //*******************************************
        // OnMouseEnter
        protected override void OnMouseEnter(EventArgs e)
        {
            // Entering the wall's own background means the pointer left the grid and axes, so any
            // grid selection and axis highlight is cleared.
            foreach (Control c in this.Controls)
            {
                if (c is TallyMapScrollControl)
                {
                    if (((TallyMapScrollControl)c).ControlType == TallyMapScrollControl.TallyMapControlType.GRID)
                        ((TallyMapGridOverlay)((TallyMapScrollControl)c).ObjectOverlay).Unselect();
                    else
                        ((ITallyMapComponent)((TallyMapScrollControl)c).ObjectOverlay).Unhighlight();

                    // Refresh paints immediately rather than queueing, and it runs once for each
                    // scroll control found.
                    this.Refresh();
                }
            }
        }
        //*******************************************
        // OnMouseLeave
        protected override void OnMouseLeave(EventArgs e)
        {
            if (this.LayoutSource != null)
            {
                foreach (LayoutObject layout in this.LayoutSource.GridObjects)
                {
                    layout.OnMouseLeave(e);
                }
                this.Invalidate();
            }
            base.OnMouseLeave(e);
        }
        //*******************************************
        // OnMouseMove
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.LayoutSource != null)
            {
                foreach (LayoutObject layout in this.LayoutSource.GridObjects)
                {
                    layout.OnMouseMove(e);
                }
                this.Invalidate();
            }
            base.OnMouseMove(e);
        }
        //*******************************************
        // OnMouseClick
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (this.LayoutSource != null)
            {
                foreach (LayoutObject layout in this.LayoutSource.GridObjects)
                {
                    layout.OnMouseClick(e);
                }
                this.Invalidate();
            }
            // A click ends any pending drop indication on the output axis; OnDragOver turns the
            // indication on and OnDragDrop turns it off.
            if (outputAxisControl != null)
            {
                outputAxisControl.ShowDragDropOverlay = false;
                this.Refresh();
            }
        }
        //*******************************************
        // OnMouseDoubleClick
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (this.LayoutSource != null)
            {
                foreach (LayoutObject layout in this.LayoutSource.GridObjects)
                {
                    layout.OnMouseDoubleClick(e);
                }
                this.Invalidate();
            }
        }
        //*******************************************
        // OnMouseWheel
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (this.LayoutSource != null)
            {
                // Drawing is suspended around the scroll change so the wall is not redrawn partway
                // through the move.
                Utils.SuspendDrawing(this);
                // The AutoScrollPosition getter returns negative offsets and the setter takes
                // positive ones, hence the negation. Delta is positive when the wheel rolls away
                // from the user. For example, a position of -300 with Delta 120 sets Y to 180,
                // which scrolls up.
                this.AutoScrollPosition = new Point(((-this.AutoScrollPosition.X)), ((-this.AutoScrollPosition.Y) - e.Delta));
                Utils.ResumeDrawing(this);
            }
        }
        //*******************************************
        // OnDrag Methods
        // The following events are overwritten to allow group drag/drop requests
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            // Only these data formats are offered to the main form for drag acceptance; any other
            // drag is left to its handling.
            string[] dragFormats = new string[] { "UMD",
            "Destination", "GPIOUT",
             "CPanelLED", "ResourceItemOut",
                "ResourceItemIn", "InputDefinition",
                "Source", "TallyType",
                "TallyArea", "GPIInput",
                "PortsSWR", "PortsRTR",
                "PortsCPanel", "PortsGPI", "GPIExpression",
                "UMDExpression", "RCPLEDExpression",
                "GlobalExpression" };
            frmTallySystem.mainFormControl.DoDragAcceptance(ref drgevent, dragFormats);
        }
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            if (LayoutSource != null)
            {
                String[] formats = drgevent.Data.GetFormats();
                // Only the first format reported by the drag data is read, and its payload is cast
                // to a list of tree nodes.
                if (drgevent.Data.GetDataPresent(formats[0], false)) //Pass off the drag event to the LayoutObjects
                {
                    List<TreeNode> nodesToDrag = (List<TreeNode>)drgevent.Data.GetData(formats[0]);
                    // The dragged nodes are turned into a single request, which every layout
                    // object receives along with the drop coordinates.
                    DragDropObject request = frmTallySystem.mainFormControl.BuildDragDropRequest(nodesToDrag);
                    foreach (LayoutObject layout in LayoutSource.GridObjects)
                        layout.OnDragOver(this, drgevent.X, drgevent.Y, request);
                    this.Invalidate();
                }
            }
            if (outputAxisControl != null)
            {
                outputAxisControl.ShowDragDropOverlay = true;
                this.Refresh();
            }
        }
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            if (LayoutSource != null)
            {
                String[] formats = drgevent.Data.GetFormats();
                if (drgevent.Data.GetDataPresent(formats[0], false)) //Pass off the drag event to the LayoutObjects
                {
                    List<TreeNode> nodesToDrag = (List<TreeNode>)drgevent.Data.GetData(formats[0]);
                    DragDropObject request = frmTallySystem.mainFormControl.BuildDragDropRequest(nodesToDrag);
                    foreach (LayoutObject layout in LayoutSource.GridObjects)
                        layout.OnDragDrop(this, drgevent.X, drgevent.Y, request);
                    this.Invalidate();
                }
            }
            if (outputAxisControl != null)
            {
                outputAxisControl.ShowDragDropOverlay = false;
                this.Refresh();
            }
        }
        protected override void OnDragLeave(EventArgs e)
        {
            if (LayoutSource != null)
            {
                foreach (LayoutObject layout in LayoutSource.GridObjects)
                    layout.OnDragLeave(this, Control.MousePosition.X, Control.MousePosition.Y);
                this.Invalidate();
            }
        }

        //*******************************************
        // OnPaint Methods
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (frmTallySystem.mainFormControl != null)
            {
                this.Width = frmTallySystem.mainFormControl.GetLayoutViewRectangle().Width - 16;
                this.Height = frmTallySystem.mainFormControl.GetLayoutViewRectangle().Height - frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip().Height - 9;
            }

            // The scroll extent is touched only when the cumulative size computed in
            // UpdateTotalControlSize has changed. While frozen, wall scrolling is turned off and
            // the grid control scrolls on its own.
            if(AutoScrollMinSize.Width != _cumulativeWidth || AutoScrollMinSize.Height != _cumulativeHeight)
            {
                if(this.FreezeAxisFlag)
                {
                    AutoScroll = false;
                }
                else
                {
                    AutoScrollMinSize = new Size(_cumulativeWidth, _cumulativeHeight);
                }
            }
            if (fullBgBmp != null) //If we set the background image, we must do this to draw the background
            {
                // The clip rectangle is in client coordinates. Subtracting the negative scroll
                // offset maps it into the full background bitmap. For example, a clip at Y 0 with
                // scroll Y -100 reads the bitmap from Y 100.
                Rectangle section = new Rectangle(e.ClipRectangle.X - this.AutoScrollPosition.X,
                e.ClipRectangle.Y - this.AutoScrollPosition.Y, e.ClipRectangle.Width,
                e.ClipRectangle.Height);
                e.Graphics.DrawImage(fullBgBmp, e.ClipRectangle, section, GraphicsUnit.Pixel);
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Point scroll = this.AutoScrollPosition;
            // After this translation, layout objects draw in content coordinates and never have to
            // account for scrolling themselves.
            e.Graphics.TranslateTransform(scroll.X, scroll.Y); //offset all the drawing routines using the autoscroll (scroll is negative already)
            if (_layoutSource != null)
            {
                this._layoutSource.Paint(e);
              
                if (_layoutSource.DragSelectMode)
                {
                    Rectangle r = _layoutSource.GetDragRectangle();
                    // The drag-selection rectangle uses a translucent fill with a checkerboard
                    // outline. Its brushes and pen are created and disposed on each paint.
                    SolidBrush selectedBrush = new SolidBrush(Color.FromArgb(80, Color.LightSteelBlue));
                    HatchBrush drawBrush = new HatchBrush(HatchStyle.SmallCheckerBoard, Color.WhiteSmoke);
                    Pen p = new Pen(drawBrush);
                    e.Graphics.FillRectangle(selectedBrush, r);
                    e.Graphics.DrawRectangle(p, r);
                    drawBrush.Dispose();
                    p.Dispose();
                    p = null;
                    selectedBrush.Dispose();
                    selectedBrush = null;
                }
            }

        }
        //*******************************************
        // ADD / REMOVE CONTROL
        public void AddControl(Control c)
        {
            // When called from another thread, the call is re-run through Invoke on the control's
            // thread. That second call then takes the direct path.
            if (InvokeRequired)
            {
                this.Invoke(new Action<Control>(AddControl), new object[] { c });
                return;
            }
            this.Controls.Add(c);
        }

        //*********************************************
        // RemoveControl
        public void RemoveControl(Control c)
        {
            if (InvokeRequired)
            {
                this.Invoke(new Action<Control>(RemoveControl), new object[] { c });
                return;
            }
            this.Controls.Remove(c);
        }

        //*******************************************
        // UpdateTotalControlSize
        // The full window size for the scroll bars should be the Square region formed
        // by the intersection of the axis controls and the grid control
        public override void UpdateTotalControlSize()
        {
            // Size bookkeeping runs on the UI thread only; any other thread re-enters this method
            // through Invoke.
            if (!InvokeRequired)
            {
                Size totalSize;
                // While frozen, the scrollable extent is just the visible layout view, because the
                // grid control scrolls internally instead of the wall.
                if (!FreezeAxisFlag)
                {
                    totalSize = CalculateControlSize();
                }
                else
                {
                    Rectangle r = frmTallySystem.mainFormControl.GetLayoutViewRectangle();
                    totalSize = new Size(r.Width, r.Height);
                }
                _cumulativeWidth = totalSize.Width;
                _cumulativeHeight = totalSize.Height;
                // The background image is rebuilt to the new cumulative size, which
                // OnPaintBackground then applies to AutoScrollMinSize.
                RepaintBackgroundImage();
            }
            else
                Invoke(new MethodInvoker(UpdateTotalControlSize));
        }

        //*******************************************
        // CalculateControlSize
        // Based on the current location of all controls, calculate the width and height of the monitor wall so that the user
        // is allowed to scroll down far enough to view all of the controls that are in the wall
        public Size CalculateControlSize()
        {
            int totalW = 0;
            int totalH = 0;
            foreach (Control c in Controls)
            {
                if (c is TallyMapScrollControl)
                {
                    // Left and Top move with scrolling, so adding the negated scroll offset gives
                    // the content position. For example, Left 50 and Width 300 with scroll X -100
                    // give 450.
                    if ((c.Left + c.Width + (-AutoScrollPosition.X)) > totalW)
                        totalW = ((c.Left + c.Width) + (-AutoScrollPosition.X));
                    if ((c.Top + c.Height + (-AutoScrollPosition.Y)) > totalH)
                        totalH = ((c.Top + c.Height) + (-AutoScrollPosition.Y));
                }
            }
            //some extra buffer width and height to show all the contents nicely.
            totalW += 150;
            totalH += 150;

            Rectangle frmwnd = frmTallySystem.mainFormControl.GetLayoutViewRectangle();
            // The extent is never smaller than the layout view, so the scroll bars do not appear
            // when the content fits.
            if (totalH < frmwnd.Height) totalH = frmwnd.Height;
            if (totalW < frmwnd.Width) totalW = frmwnd.Width;
            return new Size(totalW, totalH);
        }
        //*******************************************
        // FLIP AXIS
        /* This method flips the current orientation of the layout's axis making
         * it possible to select the input and output axis overlays independent of the layout.
         * It also maintains the layout accross these changes and adjusts the scrolling accordingly.*/
        public void FlipAxis()
        {

            if (inputAxisControl != null && outputAxisControl != null && gridControl != null)
            {
                // Variables to hold the pointers to the vertical and horizontal axis scroll
                // controls
                TallyMapScrollControl vScroll, hScroll;

                // The flip state is read from the input control's current type. This makes the
                // method a toggle, and FlipAxisLayout just records the result.
                if (inputAxisControl.ControlType == TallyMapScrollControl.TallyMapControlType.HORIZONTAL_AXIS)
                {
                    // Since the input axis control is a horizontal axis control, this means that the axes
                    // are already flipped, we want to flip them back to their original orientation
                    vScroll = inputAxisControl;
                    hScroll = outputAxisControl;
                    FlipAxisLayout = false; //remember that the user flipped their view
                }
                else
                {
                    // Since the input axis control is NOT a horizontal axis control, this means that the axes
                    // are not flipped, we want to flip them so the input axis is the horizontal one and
                    // the output axis is the vertical one
                    vScroll = outputAxisControl;
                    hScroll = inputAxisControl;
                    FlipAxisLayout = true; //remember that the user flipped their view
                }

                TallyMapAxisOverlay vOverlay = (TallyMapAxisOverlay)vScroll.ObjectOverlay;
                TallyMapAxisOverlay hOverlay = (TallyMapAxisOverlay)hScroll.ObjectOverlay;
                TallyMapGridOverlay grid = (TallyMapGridOverlay)gridControl.ObjectOverlay;
                // Each overlay's orientation and each scroll control's type are both inverted so
                // that they stay consistent with each other.
                vOverlay.AxisOrientation = vOverlay.AxisOrientation == TallyMapAxisOverlay.Orientation.HORIZONTAL ? TallyMapAxisOverlay.Orientation.VERTICAL : TallyMapAxisOverlay.Orientation.HORIZONTAL;
                hOverlay.AxisOrientation = hOverlay.AxisOrientation == TallyMapAxisOverlay.Orientation.HORIZONTAL ? TallyMapAxisOverlay.Orientation.VERTICAL : TallyMapAxisOverlay.Orientation.HORIZONTAL;

                vScroll.ControlType = vScroll.ControlType == TallyMapScrollControl.TallyMapControlType.HORIZONTAL_AXIS ? TallyMapScrollControl.TallyMapControlType.VERTICAL_AXIS : TallyMapScrollControl.TallyMapControlType.HORIZONTAL_AXIS;
                hScroll.ControlType = hScroll.ControlType == TallyMapScrollControl.TallyMapControlType.HORIZONTAL_AXIS ? TallyMapScrollControl.TallyMapControlType.VERTICAL_AXIS : TallyMapScrollControl.TallyMapControlType.HORIZONTAL_AXIS;

                // Reset all of the scroll positions as well as the autoscroll positions
                SetGridScrollPos(0, 0);
                SetVAxisScrollPos(0, 0);
                SetHAxisScrollPos(0, 0);
                vOverlay.ShowScrollLeftArrows = vOverlay.ShowScrollUpArrows = false;
                hOverlay.ShowScrollLeftArrows = hOverlay.ShowScrollUpArrows = false;
                vOverlay.MoveViewingWindow(0, 0, false, null);
                hOverlay.MoveViewingWindow(0, 0, false, null);
                grid.MoveViewingWindow(0, 0, false, null);
                vScroll.ClearPreviousMovePosition();
                hScroll.ClearPreviousMovePosition();
                gridControl.ClearPreviousMovePosition();
                this.AutoScrollPosition = new Point(0, 0);


                // Switch the left/top positions of the axis controls so they are in the correct place
                int tmpLeft = vScroll.Left;
                int tmpTop = vScroll.Top;
                vScroll.Left = hScroll.Left;
                hScroll.Left = tmpLeft;
                vScroll.Top = hScroll.Top;
                hScroll.Top = tmpTop;

                // Adjust the width and height of each scroll control to account for the space in each
                // for a step button
                vScroll.Width = vOverlay.Width;
                vScroll.Height = vOverlay.Height;
                hScroll.Width = hOverlay.Width;
                hScroll.Height = hOverlay.Height;

                // The overlay for the vertical axis is shifted to the right 30 pixels so it can fit the
                // step left button.
                if (hScroll.ControlType == TallyMapScrollControl.TallyMapControlType.HORIZONTAL_AXIS && hOverlay.AxisIOType == TallyMapAxisOverlay.IOType.INPUT)
                {
                    hScroll.Left += 30;
                    vScroll.Width += 30;
                }
                else
                {
                    hScroll.Left -= 30;
                    vScroll.Width += 30;
                }

                // AssignAxisControls always takes the vertical control first, and SetGridAxis
                // always takes the horizontal overlay first. These branches choose whichever roles
                // now fill those slots.
                if (hScroll.ControlType == TallyMapScrollControl.TallyMapControlType.VERTICAL_AXIS)
                {
                    gridControl.AssignAxisControls(hScroll, vScroll);
                    grid.SetGridAxis(vOverlay, hOverlay);
                }
                else
                {
                    gridControl.AssignAxisControls(vScroll, hScroll);
                    grid.SetGridAxis(hOverlay, vOverlay);
                }

                vOverlay.UpdateParentControlPos();
                hOverlay.UpdateParentControlPos();

                gridControl.Width = grid.Width;
                gridControl.Height = grid.Height;

                // Update the total control size of the wall and then paint the scroll controls by
                // invalidation
                UpdateTotalControlSize();
                vOverlay.BuildShapeCache(true);
                hOverlay.BuildShapeCache(true);
                vScroll.Invalidate();
                hScroll.Invalidate();
                gridControl.Invalidate();
                //POST: The input/output axes have been flipped, the scroll controls
                //properly updated, and the grid overlay properly swapped
                //*********************************************
                TallyMapLayoutEditorControlStrip strip = frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip();
                // The strip's button image follows FlipAxisLayout, and is marshalled to the
                // strip's thread when necessary.
                if(strip != null)
                {
                    if(!strip.InvokeRequired)
                    {
                        strip.UpdateSwapAxisButtonImage(FlipAxisLayout);
                    }
                    else
                    {
                        strip.Invoke(new Action<bool>(strip.UpdateSwapAxisButtonImage), new object[]{ FlipAxisLayout });
                    }
                }
                //*********************************************
                //swap the variable references as well
                TallyMapAxisOverlay temp = _horizontalAxis;
                _horizontalAxis = _verticalAxis;
                _verticalAxis = temp;
            }
        }
        //*******************************************
        // FreezeAxis
        public void FreezeAxis(bool freezeState)
        {
            if (freezeState)
            {
                Rectangle screenSize = frmTallySystem.mainFormControl.GetLayoutViewRectangle();
                // Counts the whole 30 pixel cells that fit between the grid and the view edge,
                // then subtracts 2. For example, view width 1000, grid Left 200 and no scroll give
                // 800 / 30 = 26, less 2 = 24 columns, or 720 pixels.
                int numHorizontalCols = (((screenSize.Width) - this.GridControl.Left) + AutoScrollPosition.X) / 30 - 2;
                int numVerticalRows = ((screenSize.Height - this.GridControl.Top) + AutoScrollPosition.Y) / 30 - 2;
                int totalGridWidth = this.GetGridOverlay().Width;
                int totalGridHeight = this.GetGridOverlay().Height;
                int setControlWidth = numHorizontalCols * 30;
                int setControlHeight = numVerticalRows * 30;
                GridControl.AutoScroll = true;
                // For Mono: an empty axis gives a zero extent, which Mono's scroll bars reject while the grid is small.
                GridControl.AutoScrollMinSize = new Size(Math.Max(totalGridWidth, 1), Math.Max(totalGridHeight, 1));

                bool verticalScrollBarOn = false;
                bool horizontalScrollBarOn = false;
                // If the grid fits, the control shrinks to the grid's size and no scroll bar is
                // needed in that direction.
                if (setControlWidth < totalGridWidth)
                    horizontalScrollBarOn = true;
                else
                    setControlWidth = totalGridWidth;

                if (setControlHeight < totalGridHeight)
                    verticalScrollBarOn = true;
                else
                    setControlHeight = totalGridHeight;

                //width hight actual bars

                if (verticalScrollBarOn)
                    setControlWidth += 18;

                if (horizontalScrollBarOn)
                    setControlHeight += 18;

                GridControl.Width = setControlWidth;
                GridControl.Height = setControlHeight;
                // The axes draw only as many items as the visible columns and rows. The unfrozen
                // branch restores -1.
                _horizontalAxis.MaxItemsToDraw = numHorizontalCols;
                _verticalAxis.MaxItemsToDraw = numVerticalRows;
                // The wall is returned to the origin and its own scrolling is switched off, so
                // only the grid control scrolls while frozen.
                this.AutoScrollPosition = new Point(0,0);
                this.AutoScroll = false;
            }
            else
            {
                GridControl.AutoScroll = false;
                // Unfrozen, the grid control returns to its overlay size plus a 60 pixel margin.
                GridControl.Width = _gridOverlay.Width + 60;
                GridControl.Height = _gridOverlay.Height + 60;
                _horizontalAxis.MaxItemsToDraw = -1;
                _verticalAxis.MaxItemsToDraw = -1;
                this.AutoScroll = true;
            }


            
            // The flag is set only after the resizing, so any paint triggered during the resize
            // still sees the previous state.
            FreezeAxisFlag = freezeState;

            //*********************************************
            TallyMapLayoutEditorControlStrip strip = frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip();
            if (strip != null)
            {
                if (!strip.InvokeRequired)
                {
                    strip.UpdateFreezeAxisButtonImage(FreezeAxisFlag);
                }
                else
                {
                    strip.Invoke(new Action<bool>(strip.UpdateFreezeAxisButtonImage), new object[] { FreezeAxisFlag });
                }
            }
            //*********************************************

            InputAxisControl.Invalidate();
            OutputAxisControl.Invalidate();
            GridControl.Invalidate();

        }

        //*******************************************
        // RenameInputLabelItem
        // This method will be called if the user changes the item name in the navigator pane,
        // and we must track it on the input axis labeling table.
        public void RenameInputLabelItem(string oldName, string newName)
        {
            for(int n=0; n < inputLabelingTable.Count; n++)
            {
                // Only the first entry with the old name is renamed. If no entry matches, nothing
                // changes.
                if (inputLabelingTable[n]._inputName == oldName) { inputLabelingTable[n]._inputName = newName; break; }
            }
        }

        /// <summary>
        /// This reconciles the table with the current input axis: entries whose name is gone are
        /// dropped, and new names are appended with FROM_NAME. Entries that remain keep their
        /// chosen rule.
        /// </summary>
        public void UpdateInputLabelingTable()
        {
            //remove labels that aren't in the input axis
            for (int n = 0; n < inputLabelingTable.Count; n++)
            {
                bool found = false;
                for (int m = 0; m < _inputAxis.GetItems().Count; m++)
                {
                    if (inputLabelingTable[n]._inputName == ((TallyMapInput)_inputAxis.GetItems()[m]).Name){found = true;break;}
                }
                // The index steps back after a removal so the entry that shifted into this slot is
                // also checked.
                if(!found){inputLabelingTable.RemoveAt(n); n--;}
            }

            //add new labels that aren't in the input axis labeling tab
            for (int n = 0; n < _inputAxis.GetItems().Count; n++)
            {
                bool found = false;
                for (int m = 0; m < inputLabelingTable.Count; m++)
                {
                    if (((TallyMapInput)_inputAxis.GetItems()[n]).Name == inputLabelingTable[m]._inputName ){found = true;break;}
                }
                if (!found){inputLabelingTable.Add(new InputAxisLabeling(((TallyMapInput)_inputAxis.GetItems()[n]).Name, InputLabelingType.FROM_NAME));}
            }
        }

    }
}
