/*
 * Draws and edits a tally map crosspoint grid of 30-pixel cells, with tally map inputs along one
 * axis and output devices along the other, taken from two axis overlays. A left click toggles a
 * crosspoint through SelectCrossPoint, which adds or removes a TallyMapInputParameterObject
 * parameter in the output device's monitor control and backs up or restores its style parameters
 * around the first and last assignment. The right-click menu handlers run CrosspointSelected and
 * SelectCrossPoint over a diagonal, a column, a row or the whole grid. Paint resizes the grid from
 * the axis item counts and draws the visible cells, the selection cross, a round button for each
 * assigned crosspoint and a hint box. MoveViewingWindow clamps the scroll offset and stores the
 * translation matrix that Paint applies and the offset that OnMouseClick subtracts, so it has to
 * run before hit tests line up with what is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Shared with TallyMapControl: SetParentControl should be called before right clicks or
    /// bounded scrolling, because the context menu is shown on, and MoveViewingWindow with
    /// limitToOverlay reads the size of, that scroll control.
    /// </summary>
    public class TallyMapGridOverlay : ObjectOverlay, ITallyMapComponent
    {       
        /// <summary>
        /// Cell width in pixels; hit testing, GetGridCellRect and the grid size all multiply a
        /// column index by it, e.g. column 4 starts at x = 120.
        /// </summary>
        public const int TALLYMAP_GRID_WIDTH = 30;
        /// <summary>
        /// Cell height in pixels; Paint also steps rows by TALLYMAP_GRID_WIDTH and builds the
        /// selection cross from it, so cells stay square and aligned only while both constants are
        /// equal.
        /// </summary>
        public const int TALLYMAP_GRID_HEIGHT = 30;

        /// <summary>
        /// Owner control; supplies virtual mouse coordinates, auto-scroll and grid scroll
        /// positions, the TallyMap default styles and the Invalidate target after each edit.
        /// </summary>
        private TallyMapControl _parentTallyMapCtl;
        /// <summary>
        /// Null until SetParentControl is called; SetGridSize and OnMouseClick check for null
        /// before using it, while GetSafeTextBoxDrawingPos and the limitToOverlay branch of
        /// MoveViewingWindow read it directly.
        /// </summary>
        private TallyMapScrollControl _parentScrollControl;
        /// <summary>
        /// Which of the two overlays holds outputs is read from its AxisIOType and which one lies
        /// horizontally from its AxisOrientation, so the field names do not fix what the rows or
        /// columns contain.
        /// </summary>
        private TallyMapAxisOverlay _verticalAxisOverlay;
        private TallyMapAxisOverlay _horizontalAxisOverlay;
      
        /// <summary>
        /// Column and row counts, taken from the axis item counts in SetGridSize; they bound hit
        /// tests, selection and the bulk menu actions.
        /// </summary>
        private int _xCount;
        private int _yCount;
        /// <summary>
        /// Pixel size of the whole grid, count times cell size, e.g. 5 columns give 150;
        /// GetGridCellRect and Paint clamp against these.
        /// </summary>
        private int gridWidth;
        private int gridHeight;

        /// <summary>
        /// Row and column of the selected cell, or -1 when nothing is selected; Paint draws the
        /// highlight cross and the hint box only when both are non-negative.
        /// </summary>
        public int selectedRow = -1;
        public int selectedCol = -1;

        /// <summary>
        /// Cell under the most recent right click, or null when the click fell outside the grid;
        /// the diagonal, vertical and horizontal menu actions start from it and do nothing when it
        /// is null.
        /// </summary>
        private TallyMapScrollControl.XYPair rightClickGridIndex;

        /// <summary>
        /// Reassigned for each crosspoint button in Paint and disposed right after that button is
        /// drawn, so it holds no value between paints.
        /// </summary>
        private LinearGradientBrush solidButtonBrush;
        private LinearGradientBrush buttonSpecularHighlightBrush;

        /// <summary>
        /// Built anew on each right click in OnMouseClick; the RightClickMenu property returns null
        /// before the first right click.
        /// </summary>
        private ContextMenuStrip rightClickMenu = null;

        /// <summary>
        /// Offset last returned by MoveViewingWindow; both values are zero or negative, and
        /// OnMouseClick subtracts it so clicks map to the scrolled grid.
        /// </summary>
        private Point scrollingOffset;

        /// <summary>
        /// Translation applied to the Graphics at the start of Paint; identity until
        /// MoveViewingWindow replaces it.
        /// </summary>
        private System.Drawing.Drawing2D.Matrix mx = new System.Drawing.Drawing2D.Matrix();

        /// <summary>
        /// Both axis overlays have to be non-null, because SetGridAxis reads their item lists
        /// straight away to size the grid.
        /// </summary>
        public TallyMapGridOverlay(TallyMapControl parentCtrl, int x, int y, TallyMapAxisOverlay verticalAxisOverlay, TallyMapAxisOverlay horizontalAxisOverlay)
        {                       
            // With no scroll control yet, SetGridSize leaves Top and Left alone, so the overlay
            // stays at the origin set below.
            _parentScrollControl = null;
            _parentTallyMapCtl = parentCtrl;
            
            SetGridAxis(horizontalAxisOverlay, verticalAxisOverlay);
            Left = 0;
            Top = 0;
        }

        /// <summary>
        /// The next SetGridSize, which Paint runs on every repaint, moves the overlay to this
        /// control's Top and Left.
        /// </summary>
        public void SetParentControl(TallyMapScrollControl parentCtl)
        {
            _parentScrollControl = parentCtl;
        }

        /// <summary>
        /// Re-reads the item counts of the stored axes, for use after items are added to or removed
        /// from an axis.
        /// </summary>
        public void UpdateGridDimensions()
        {
            SetGridAxis(_horizontalAxisOverlay, _verticalAxisOverlay);
        }

        /// <summary>
        /// Takes the horizontal overlay first, the reverse of the constructor's order; the
        /// constructor swaps them when it calls here.
        /// </summary>
        public void SetGridAxis(TallyMapAxisOverlay horizontalAxisOverlay, TallyMapAxisOverlay verticalAxisOverlay)
        {
            _verticalAxisOverlay = verticalAxisOverlay;
            _horizontalAxisOverlay = horizontalAxisOverlay;

            // Columns and rows are resolved through the orientation check in GetColumnItems and
            // GetRowItems, so a flipped axis swaps the counts too.
            SetGridSize(this.GetColumnItems().Count, this.GetRowItems().Count);
        }

        /// <summary>
        /// Stores the counts and derives the pixel size, e.g. 5 columns and 3 rows give a 150 by 90
        /// overlay.
        /// </summary>
        public void SetGridSize(int xCount, int yCount)
        {
            _xCount = xCount;
            _yCount = yCount;

            gridWidth = _xCount * TallyMapGridOverlay.TALLYMAP_GRID_WIDTH;
            gridHeight = _yCount * TallyMapGridOverlay.TALLYMAP_GRID_HEIGHT;

            Width = gridWidth;
            Height = gridHeight;

            // When a scroll control is attached, the overlay keeps its position in step with that
            // control on every resize.
            if (_parentScrollControl != null)
            {
                Top = _parentScrollControl.Top;
                Left = _parentScrollControl.Left;
            }
        }

        /// <summary>
        /// Only the upper bounds are checked, so an index at or past the count leaves the old
        /// selection in place; a negative index is stored and Paint then shows no selection.
        /// </summary>
        public void SelectRowCol(int r, int c)
        {
            if (r < _yCount && c < _xCount)
            {
                selectedRow = r;
                selectedCol = c;
            }            
        }

        public void Unselect()
        {
            // Both parts go back to -1 together, the value Paint and OnDragOver read as no
            // selection.
            selectedRow = selectedCol = -1;
        }

        public ContextMenuStrip RightClickMenu
        {
            get 
            {
                return rightClickMenu;    
            }
        }

        public void HighlightItem(int i)
        {
        }

        /// <summary>
        /// For the grid, removing a highlight means dropping the selected cell.
        /// </summary>
        public void Unhighlight()
        {
            Unselect();
        }

        /// <summary>
        /// Turns a point in the parent's coordinates into cell indexes by subtracting the overlay
        /// origin and dividing by the cell size: with Left = Top = 0, the point (95, 40) gives
        /// column 3, row 1.
        /// </summary>
        public TallyMapScrollControl.XYPair GetHitPointIndexes(Point mousePosition)
        {
            // C# integer division truncates toward zero, so an offset of -10 also yields index 0.
            int c = (mousePosition.X - Left) / TallyMapGridOverlay.TALLYMAP_GRID_WIDTH;
            int r = (mousePosition.Y - Top) / TallyMapGridOverlay.TALLYMAP_GRID_HEIGHT;

            // A point past the last column or row yields null; callers test for null before using
            // the pair, whose x is the column and y the row.
            if (c < _xCount && r < _yCount)
            {
                return new TallyMapScrollControl.XYPair(c, r);
            }

            return null;
        }

        /// <summary>
        /// Returns the cell's rectangle in overlay coordinates (without Left and Top); row 2,
        /// column 1 gives (30, 60, 30, 30).
        /// </summary>
        public Rectangle GetGridCellRect(int r, int c)
        {
            if ((c * TallyMapGridOverlay.TALLYMAP_GRID_WIDTH) < gridWidth && (r * TallyMapGridOverlay.TALLYMAP_GRID_HEIGHT) < gridHeight)
            {
                return new Rectangle(c * TallyMapGridOverlay.TALLYMAP_GRID_WIDTH, r * TallyMapGridOverlay.TALLYMAP_GRID_HEIGHT,
                    TallyMapGridOverlay.TALLYMAP_GRID_WIDTH, TallyMapGridOverlay.TALLYMAP_GRID_HEIGHT);
            }

            // Cells outside the current grid size come back as Rectangle.Empty, which Paint tests
            // to skip drawing them.
            return Rectangle.Empty;
        }

        //returns the column items as specified by the orientation of the axis overlay for that set of items
        public System.Collections.IList GetColumnItems()
        {
            // A HORIZONTAL orientation on the vertical overlay means the axes have been switched,
            // so the vertical overlay's items run across as columns.
            if (_verticalAxisOverlay.AxisOrientation == TallyMapAxisOverlay.Orientation.HORIZONTAL)
            {
                return _verticalAxisOverlay.GetItems();
            }

            return _horizontalAxisOverlay.GetItems();
        }

        //returns the row items as specified by the orientation of the axis overlay for that set of items
        public System.Collections.IList GetRowItems()
        {
            // Mirror of GetColumnItems: rows come from whichever overlay is not supplying the
            // columns.
            if (_verticalAxisOverlay.AxisOrientation == TallyMapAxisOverlay.Orientation.HORIZONTAL)
            {
                return _horizontalAxisOverlay.GetItems();
            }

            return _verticalAxisOverlay.GetItems();
        }

        /// <summary>
        /// True only when the enum value matches the object's runtime type; UNKNOWN never matches,
        /// and a null object fails every is test.
        /// </summary>
        public bool IsMatchingOutputDeviceType(TallyMapInput.OPDeviceType outputDeviceType, object statusDeviceOutput)
        {
            if ((outputDeviceType == TallyMapInput.OPDeviceType.UMD_DEVICE && statusDeviceOutput is UMDDevice) ||            
               (outputDeviceType == TallyMapInput.OPDeviceType.GPI_OUTPUT && statusDeviceOutput is GPIOutput) ||
               (outputDeviceType == TallyMapInput.OPDeviceType.LED_OUTPUT && statusDeviceOutput is CPanelLED) ||
               (outputDeviceType == TallyMapInput.OPDeviceType.OUTPUT_CTRL && statusDeviceOutput is Destination))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inverse of IsMatchingOutputDeviceType; the first type test that passes decides, and an
        /// unrecognised or null object gives UNKNOWN.
        /// </summary>
        private TallyMapInput.OPDeviceType GetOutputDeviceType(object statusDeviceOutput)
        {
            if (statusDeviceOutput is UMDDevice)
            {
                return TallyMapInput.OPDeviceType.UMD_DEVICE;
            }
            else if (statusDeviceOutput is GPIOutput)
            {
                return TallyMapInput.OPDeviceType.GPI_OUTPUT;
            }
            else if (statusDeviceOutput is CPanelLED)
            {
                return TallyMapInput.OPDeviceType.LED_OUTPUT;
            }
            else if(statusDeviceOutput is Destination)
            {
                return TallyMapInput.OPDeviceType.OUTPUT_CTRL;
            }

            return TallyMapInput.OPDeviceType.UNKNOWN;
        }

        /// <summary>
        /// Reports whether the output device at a cell already carries a parameter that points to
        /// the tally map input for that device type; the bulk menu actions use it so that the
        /// toggle in SelectCrossPoint only adds or only removes.
        /// </summary>
        public bool CrosspointSelected(int rowIndex, int colIndex)
        {
            // Indexes past the counts from the last SetGridSize simply report false.
            if (rowIndex < _yCount && colIndex < _xCount)
            {
                TallyMapInput tallyMapInput;
                object outputDevice;

                // When the vertical overlay holds outputs, the column item is the tally map input
                // and the row item the output device; otherwise the roles swap.
                if (_verticalAxisOverlay.AxisIOType == TallyMapAxisOverlay.IOType.OUTPUT)
                {
                    tallyMapInput = (TallyMapInput)GetColumnItems()[colIndex];
                    outputDevice = GetRowItems()[rowIndex];
                }
                else
                {
                    tallyMapInput = (TallyMapInput)GetRowItems()[rowIndex];
                    outputDevice = GetColumnItems()[colIndex];
                }

                TallyMapInput.OPDeviceType outputType = GetOutputDeviceType(outputDevice);

                // The axis item supplies only a name and its owning TallyMap; the entry compared
                // below is the one this lookup returns for the device's output type, and null
                // means no entry exists for that type.
                TallyMapInput tmu = tallyMapInput.TallyMap.FindTallyMapInput(tallyMapInput.Name, outputType);

                if (tmu != null)
                {
                    // The cast requires every output item to implement IMonitorControl; the search
                    // runs over its expression-level parameters.
                    List<ParameterStructure> paramList = ((IMonitorControl)outputDevice).GetMonitorControl().GetExpressionLevelParameters().GetParameterList();

                    for (int i = 0; i < paramList.Count; i++)
                    {
                        ParameterStructure p = paramList[i];
                        // Only parameters whose Reference is a TallyMapInputParameterObject count,
                        // and the first one holding this exact entry ends the search.
                        if (p.Reference is TallyMapInputParameterObject)
                        {
                            if (((TallyMapInputParameterObject)p.Reference).TallyMapInput == tmu)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// Toggles one crosspoint: it removes the tally map input from the output device's
        /// parameters if present, otherwise adds it, then rebuilds the device expression, updates
        /// the configuration and marks the session as modified.
        /// </summary>
        public void SelectCrossPoint(int rowIndex, int colIndex) 
        {   
            // Bounds are checked against fresh item counts rather than the cached _xCount and
            // _yCount.
            if (colIndex < GetColumnItems().Count && rowIndex < GetRowItems().Count)
            {
                TallyMapInput tallyMapInput;
                object outputDevice;
                TallyMapAxisOverlay outputAxisOverlay;

                // Same role choice as in CrosspointSelected, and it also keeps the output overlay,
                // which holds the lock state of each output.
                if (_verticalAxisOverlay.AxisIOType == TallyMapAxisOverlay.IOType.OUTPUT)
                {
                    outputAxisOverlay = _verticalAxisOverlay;
                    tallyMapInput = (TallyMapInput)GetColumnItems()[colIndex];                    
                    outputDevice = GetRowItems()[rowIndex];
                }
                else
                {
                    outputAxisOverlay = _horizontalAxisOverlay;
                    tallyMapInput = (TallyMapInput) GetRowItems()[rowIndex];                                        
                    outputDevice = GetColumnItems()[colIndex];
                }

                // A locked output ignores the click silently; nothing is changed or repainted.
                if (outputAxisOverlay.GetOutputItemProperty(outputDevice).IsLocked())
                {
                    return;
                }

                TallyMapInput.OPDeviceType outputType = GetOutputDeviceType(outputDevice);

                // With no entry for this device type the edit stops and the error box at the end
                // of this method is shown.
                TallyMapInput tmu = tallyMapInput.TallyMap.FindTallyMapInput(tallyMapInput.Name, outputType);

                if (tmu != null)
                {
                    MonitorControl ctl = ((IMonitorControl)outputDevice).GetMonitorControl();                    
                    bool removed = false;                    

                    List<ParameterStructure> paramList = ctl.GetExpressionLevelParameters().GetParameterList();

                    // Counts tally map parameters that point to other entries; zero means this
                    // toggle is the first assignment, or the last removal, on this device.
                    int tmUnitCount = 0;
                    for (int i = 0; i < paramList.Count; i++)
                    {
                        ParameterStructure p = paramList[i];
                        if (p.Reference is TallyMapInputParameterObject)
                        {
                            // Every parameter holding this entry is removed, so a duplicate
                            // assignment is cleared in one toggle.
                            if (((TallyMapInputParameterObject)p.Reference).TallyMapInput == tmu)
                            {
                                ctl.GetExpressionLevelParameters().RemoveParameter(p.ParameterName);
                                removed = true;
                            }
                            else
                            {
                                tmUnitCount++;
                            }
                        }
                    }

                    // Nothing was removed, so this toggle adds the crosspoint.
                    if (!removed)
                    {
                        // Style parameters are backed up only before the first tally map input
                        // goes onto a device, so later additions keep the first backup.
                        if (tmUnitCount == 0)
                        {
                            //store original value into monitor control parameters
                            ((IMonitorControl)outputDevice).BackupStyleParameters();
                        }

                        // The default style comes from the owning control's TallyMap, one per
                        // output type; it stays null for an UNKNOWN type or when no default is
                        // configured.
                        ControlExpression exprStyle = null;

                        if (outputType == TallyMapInput.OPDeviceType.UMD_DEVICE)
                        {
                            exprStyle = this._parentTallyMapCtl.TallyMap.DefaultUMDTallyMapStyle;
                        }
                        else if (outputType == TallyMapInput.OPDeviceType.GPI_OUTPUT)
                        {
                            exprStyle = this._parentTallyMapCtl.TallyMap.DefaultGPITallyMapStyle;
                        }
                        else if (outputType == TallyMapInput.OPDeviceType.LED_OUTPUT)
                        {
                            exprStyle = this._parentTallyMapCtl.TallyMap.DefaultLEDTallyMapStyle;
                        }
                        else if (outputType == TallyMapInput.OPDeviceType.OUTPUT_CTRL)
                        {
                            exprStyle = this._parentTallyMapCtl.TallyMap.DefaultOpCtlTallyMapStyle;
                        }

                        //if control style has not been configured, try to automatically select one
                        if (string.IsNullOrEmpty(ctl.ControlStyleName))
                        {
                            // A device without a style takes the default's name; with neither a
                            // style nor a default the user is told where to set it and nothing is
                            // added.
                            if (exprStyle != null)
                            {
                                ((IMonitorControl)outputDevice).ControlStyleName = exprStyle.Name;
                            }
                            else
                            {
                                string deviceTypeName = "";
                                if (outputType == TallyMapInput.OPDeviceType.UMD_DEVICE)
                                    deviceTypeName = "UMDs";
                                else if (outputType == TallyMapInput.OPDeviceType.GPI_OUTPUT)
                                    deviceTypeName = "GPI Outputs";
                                else if (outputType == TallyMapInput.OPDeviceType.LED_OUTPUT)
                                    deviceTypeName = "RCP LED Outputs";
                                else if (outputType == TallyMapInput.OPDeviceType.OUTPUT_CTRL)
                                    deviceTypeName = "Output Controls";
                                else
                                    deviceTypeName = "Unknown";

                                frmTallySystem.mainFormControl.ShowMessageBox("No default output Tally Map style was selected in the Tally Logic expressions." +
                                    "\nCheck the default style for " + deviceTypeName + " under the Tally Map Profile settings.", "Crosspoint Assignment Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Stop);

                                return;
                            }
                        }

                        // The entry is wrapped as a drag-and-drop target of type TALLY_MAP_INPUTS,
                        // the form AddParameterToTallyMapOutput takes.
                        TallyMapInputParameterObject tmInputEntry = new TallyMapInputParameterObject(tmu);

                        TargetReferenceObject tmuRef = new TargetReferenceObject();
                        tmuRef.reference = tmInputEntry;
                        tmuRef.type = DragDropObjectType.TALLY_MAP_INPUTS;

                        // A device whose style name lacks "Tally Map" is switched to the default
                        // tally map style when one exists, so the new parameter lands in a tally
                        // map expression.
                        if (!ctl.ControlStyleName.Contains("Tally Map") && ctl != null && exprStyle != null)
                        {                            
                            ((IMonitorControl)outputDevice).ControlStyleName = exprStyle.Name;                            
                        }

                        // The parameter is added under the name "TallyMapInputs"; the lookups in
                        // this class match on the Reference object, not on this name.
                        ctl.AddParameterToTallyMapOutput(tmuRef, "TallyMapInputs");                       
                    }
                    else
                    {
                        // When the removed entry was the device's last tally map input, the style
                        // parameters saved when the first one was added are restored.
                        if (tmUnitCount == 0)
                        {
                            //Restore original value and re-enter the command expression
                            ((IMonitorControl)outputDevice).RestoreStyleParameters();
                        }
                    }

                    ((IMonitorControl)outputDevice).ApplyPredefinedObjectParameters(((IMonitorControl)outputDevice).GetMonitorControl()); 
                    
                    // After either change the predefined parameters are reapplied, the expression
                    // parameters propagated, the description rebuilt and the raw expression
                    // updated; the IRawExpression cast means output items must also implement that
                    // interface.
                    ctl.PropagateExpressionParameters();
                    ((IMonitorControl)outputDevice).GetMonitorControl().GetExpressionLevelParameters().GetDescription();
                    ((IRawExpression)outputDevice).UpdateRawExpression();

                    // Tells the main form that this device's configuration changed, naming this
                    // method as the source.
                    frmTallySystem.mainFormControl.UpdateTSIConfiguration(outputDevice, "SelectCrossPoint", 484);

                    // Repaints the owning control so the button for this cell appears or
                    // disappears.
                    this._parentTallyMapCtl.Invalidate();

                    frmTallySystem.SetModifiedSession(true, false);
                }
                else
                {
                    // Reached when the TallyMap has no input entry of the clicked name for this
                    // output type.
                    frmTallySystem.mainFormControl.ShowMessageBox("No tally map input entry has been created for this type of output device.", "Crosspoint Assignment Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
        }
        public void OnMouseDoubleClick(MouseEventArgs e)
        {            
        }

        /// <summary>
        /// Left click toggles the crosspoint under the pointer; right click records the cell and
        /// opens the bulk-action menu; both repaint the scroll control afterwards.
        /// </summary>
        public void OnMouseClick(MouseEventArgs e)
        {
            // The virtual location is shifted by the boundary origin and the auto-scroll position
            // and has the scrolling offset removed: with Boundary.Left 0, AutoScrollPosition.X -60
            // and scrollingOffset.X -90, X grows by 0 - 60 + 90 = 30.
            Point p = _parentTallyMapCtl.GetVirtualMouseLocation(e);            

            //account for scroll offset
            p.X += (Boundary.Left - -_parentTallyMapCtl.AutoScrollPosition.X + -scrollingOffset.X);
            p.Y += (Boundary.Top - -_parentTallyMapCtl.AutoScrollPosition.Y + -scrollingOffset.Y);

            if (e.Button == MouseButtons.Left)
            {
                // gridPos.y is the row and gridPos.x the column, hence the reversed argument order
                // below.
                TallyMapScrollControl.XYPair gridPos = GetHitPointIndexes(p);

                if (gridPos != null)
                {
                    this.SelectCrossPoint(gridPos.y, gridPos.x);

                }
            }
            else if (e.Button == MouseButtons.Right)
            {                
                // Stored even when null, so the diagonal, vertical and horizontal actions do
                // nothing after a right click outside the grid.
                rightClickGridIndex = this.GetHitPointIndexes(p);
        
                // A new menu is built each time, bound to the handlers at the end of this class.
                rightClickMenu = new System.Windows.Forms.ContextMenuStrip();
                rightClickMenu.Closing += new ToolStripDropDownClosingEventHandler(rightClickMenu_Closing);
                rightClickMenu.Items.Add(new ToolStripMenuItem("&Switch Input and Output Axis", null, new EventHandler(FlipAxis)));
                rightClickMenu.Items.Add(new ToolStripSeparator());
                rightClickMenu.Items.Add(new ToolStripMenuItem("Select &Diagonal Crosspoints", null, new System.EventHandler(SetDiagonalCrosspoints)));
                rightClickMenu.Items.Add(new ToolStripMenuItem("Select &Vertical Crosspoints", null, new System.EventHandler(SetVerticalCrosspoints)));
                rightClickMenu.Items.Add(new ToolStripMenuItem("Select &Horizontal Crosspoints", null, new System.EventHandler(SetHorizontalCrosspoints)));
                rightClickMenu.Items.Add(new ToolStripSeparator());
                rightClickMenu.Items.Add(new ToolStripMenuItem("&Remove All Crosspoints", null, new System.EventHandler(RemoveAllCrosspoints)));

                // The menu opens at the mouse location relative to the scroll control, and only
                // when one is attached.
                if (_parentScrollControl != null)
                {
                    rightClickMenu.Show(_parentScrollControl, e.Location);
                }
                    
            }

            if (_parentScrollControl != null)
            {
                _parentScrollControl.Invalidate();
            }
        }

        /// <summary>
        /// Hides the menu whenever it closes, for any close reason.
        /// </summary>
        void rightClickMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {            
            rightClickMenu.Visible = false;
        }        

        /// <summary>
        /// The pointer turns into a hand when pressed inside the overlay boundary; nothing here
        /// sets it back.
        /// </summary>
        public void OnMouseDown(MouseEventArgs e)
        {
            Point p = _parentTallyMapCtl.GetVirtualMouseLocation(e);

            if (Boundary.Contains(p))
            {
                frmTallySystem.mainFormControl.Cursor = Cursors.Hand;
            }
        }

        public void OnDragLeave(EventArgs e)
        {
            
        }

        public void OnDragOver(DragEventArgs drgevent)
        {            
        }

        /// <summary>
        /// Any drag over the grid drops the selection, and the owner is repainted only when there
        /// was one, not on every mouse move.
        /// </summary>
        public void OnDragOver(Point mousePosition, object dragDropObject)
        {
            if (selectedCol >= 0 && selectedRow >= 0)
            {
                Unselect();
                this._parentTallyMapCtl.Invalidate();
            }
        }

        public void OnDragEnter(DragEventArgs drgevent)
        {            
        }

        public void OnDragDrop(DragEventArgs drgevent)
        {            
        }

        /// <summary>
        /// Paints in overlay coordinates: resizes the grid, fills and rules only the visible cells,
        /// drops the selection cross, draws a button for each assigned crosspoint and finally one
        /// hint box for the selected cell.
        /// </summary>
        public override void Paint(Graphics g)
        {
            System.Collections.IList rows, cols;
            TallyMapAxisOverlay colAxisOv, rowAxisOv;            
            
            bool selected = false;
            Font f = new Font("Tahoma", 9);
            
            // The translation from MoveViewingWindow is set first, so the clip bounds read below
            // are already in overlay coordinates.
            g.Transform = mx;

            // Resizing on every paint keeps the grid in step with items added to or removed from
            // either axis.
            SetGridSize(this.GetColumnItems().Count, this.GetRowItems().Count);
            
            // The visible range is widened to whole cells and clamped to the grid: clip Left 45
            // and width 100 give left 30 and right (4 + 1) * 30 = 150, cut to gridWidth if
            // smaller.
            int left = ((int)g.VisibleClipBounds.Left / TALLYMAP_GRID_WIDTH) * TALLYMAP_GRID_WIDTH;
            int right = ((int)((g.VisibleClipBounds.Left + g.VisibleClipBounds.Width) / TALLYMAP_GRID_WIDTH) + 1) * TALLYMAP_GRID_WIDTH;
            if (right > this.gridWidth)
            {
                right = this.gridWidth;
            }

            // Rows are snapped the same way, using the width constant for the vertical step.
            int top = ((int)g.VisibleClipBounds.Top / TALLYMAP_GRID_WIDTH) * TALLYMAP_GRID_WIDTH;
            int bottom = ((int)((g.VisibleClipBounds.Top + g.VisibleClipBounds.Height) / TALLYMAP_GRID_WIDTH) + 1) * TALLYMAP_GRID_WIDTH;
            if (bottom > this.gridHeight)
            {
                bottom = this.gridHeight;
            }
                        
            // Unlike GetColumnItems, here cols always holds the output items and rows the tally
            // map inputs, whichever way the axes are drawn.
            if (_verticalAxisOverlay.AxisIOType == TallyMapAxisOverlay.IOType.OUTPUT)
            {
                colAxisOv = this._verticalAxisOverlay;
                rowAxisOv = this._horizontalAxisOverlay;
            }
            else
            {
                colAxisOv = this._horizontalAxisOverlay;
                rowAxisOv = this._verticalAxisOverlay;
            }
            
            rows = rowAxisOv.GetItems();
            cols = colAxisOv.GetItems();

            Rectangle r = Rectangle.Empty;
            Rectangle adjacentHighlightRect = Rectangle.Empty;
            Rectangle monitorControlHighlightRect = Rectangle.Empty;
            Rectangle selectedCellRect = Rectangle.Empty;
            // Visible, cell-aligned part of the grid; backgrounds, shadows and grid lines are
            // limited to it.
            Rectangle drawingBounds = new Rectangle(left, top, right - left, bottom - top);

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            // An empty grid, or a clip region that misses the grid, skips the background, lines
            // and scroll-arrow updates.
            if (this.gridWidth > 0 && this.gridHeight > 0 && drawingBounds.Width > 0 && drawingBounds.Height > 0)
            {
                // A 30-pixel strip at the top of the visible area; it sizes the shadows and the
                // background gradient.
                Rectangle headerLabels = new Rectangle(drawingBounds.X, drawingBounds.Y, drawingBounds.Width, 30);
                Rectangle controlLabels = new Rectangle(drawingBounds.X, drawingBounds.Y, 30, drawingBounds.Height);

                //draw bottom drop shadow
                GraphicsPath path2 = UIGraphics.MakeRoundedRect(headerLabels.X, drawingBounds.Y + drawingBounds.Height - headerLabels.Height + 9, drawingBounds.Width + 5, headerLabels.Height, 5);
                // Black fades to alpha 30 toward the edge of a rounded strip 9 pixels below the
                // bottom and 5 pixels wider than the visible area.
                System.Drawing.Drawing2D.PathGradientBrush pgb2 = new System.Drawing.Drawing2D.PathGradientBrush(path2);
                pgb2.CenterColor = System.Drawing.Color.Black;
                pgb2.SurroundColors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(30, System.Drawing.Color.Black) };
                g.FillPath(pgb2, path2);   
                path2.Dispose();

                //draw right drop shadow
                path2 = UIGraphics.MakeRoundedRect(headerLabels.X + drawingBounds.Width - TALLYMAP_GRID_WIDTH + 9, drawingBounds.Y, TALLYMAP_GRID_WIDTH, drawingBounds.Height + 5, 5);
                // Same shading for a one-cell-wide strip 9 pixels past the right edge and 5 pixels
                // taller than the visible area.
                pgb2 = new System.Drawing.Drawing2D.PathGradientBrush(path2);
                pgb2.CenterColor = System.Drawing.Color.Black;
                pgb2.SurroundColors = new System.Drawing.Color[] { System.Drawing.Color.FromArgb(30, System.Drawing.Color.Black) };
                g.FillPath(pgb2, path2);
                pgb2.Dispose();
                pgb2 = null;
                path2.Dispose();
                path2 = null;

                // The gradient is defined over the 30-pixel strip only; LinearGradientBrush tiles
                // by default, so filling the whole area repeats it once per row.
                LinearGradientBrush headingBrush = new LinearGradientBrush(headerLabels, Color.FromArgb(70, 73, 80), Color.FromArgb(60, 60, 70), LinearGradientMode.Vertical);
                g.FillRectangle(headingBrush, drawingBounds);
                             
                //only draw grid lines within the boundary of the overlay
                for (int y = top; y <= bottom; y += TALLYMAP_GRID_HEIGHT)                                
                {
                    // The <= bound also draws the closing line on the bottom edge, and likewise
                    // the right edge below.
                    g.DrawLine(new Pen(Color.Black), left, y, right, y);
                }

                for (int x = left; x <= right; x += TALLYMAP_GRID_WIDTH)
                {
                    g.DrawLine(new Pen(Color.Black), x, top, x, bottom);                   
                }

                //check if scrolled up or scrolled left
                int gridScrollLeft = _parentTallyMapCtl.GetGridScrollPos().X;
                // A negative scroll position means the grid has been scrolled down or right.
                int gridScrollTop = _parentTallyMapCtl.GetGridScrollPos().Y;

                //gridScrollTop < 0 means that the view is scrolled to the bottom, so show the scroll up arrows to scroll to top
                if (gridScrollTop < 0)
                {
                    // The arrow flag is changed, and the axis control invalidated, only when the
                    // state flips, so an ordinary grid repaint does not repaint the axis as well.
                    if(!_horizontalAxisOverlay.ShowScrollUpArrows)
                    {
                        _horizontalAxisOverlay.ShowScrollUpArrows = true;
                        _horizontalAxisOverlay.GetParentControl().Invalidate();
                    }                    
                }
                else
                {
                    if (_horizontalAxisOverlay.ShowScrollUpArrows)
                    {
                        _horizontalAxisOverlay.ShowScrollUpArrows = false;
                        _horizontalAxisOverlay.GetParentControl().Invalidate();
                    }                    
                }

                //gridScrollLeft < 0 means that the view is scrolled to the right, so show the scroll left arrows to scroll to left
                if (gridScrollLeft < 0)
                {
                    // The same rule for horizontal scrolling, on the vertical axis overlay.
                    if (!_verticalAxisOverlay.ShowScrollLeftArrows)
                    {
                        _verticalAxisOverlay.ShowScrollLeftArrows = true;
                        _verticalAxisOverlay.GetParentControl().Invalidate();
                    }
                }
                else
                {
                    if (_verticalAxisOverlay.ShowScrollLeftArrows)
                    {
                        _verticalAxisOverlay.ShowScrollLeftArrows = false;
                        _verticalAxisOverlay.GetParentControl().Invalidate();
                    }
                }
            }

            // The selection cross shades the selected row from the left edge up to and including
            // the cell, and the column from the top down to it: row 2, column 3 gives (0, 60, 120,
            // 30) and (90, 0, 30, 89).
            if (this.selectedRow >= 0 && this.selectedCol >= 0)
            {
                // The cross is translucent, so the selected cell, covered by both rectangles,
                // comes out darker.
                SolidBrush highlightBrush = new SolidBrush(Color.FromArgb(150, 100, 100, 115));

                Rectangle rectFillH = new Rectangle(0, selectedRow * TALLYMAP_GRID_WIDTH, (selectedCol + 1) * TALLYMAP_GRID_WIDTH, TALLYMAP_GRID_WIDTH);
                Rectangle rectFillV = new Rectangle(selectedCol * TALLYMAP_GRID_WIDTH, 0, TALLYMAP_GRID_WIDTH, (selectedRow + 1) * TALLYMAP_GRID_WIDTH - 1);

                g.FillRectangles(highlightBrush, new Rectangle[] { rectFillH, rectFillV });

                // Kept to place the hint box beside the selected cell.
                selectedCellRect = this.GetGridCellRect(selectedRow, selectedCol);

                highlightBrush.Dispose();
            }

            // For each output item two kinds of marks are drawn: a button where a tally map input
            // is assigned directly, and a muted button where the output's own expression shares a
            // parameter reference with a tally map input.
            for (int i = 0; i < cols.Count; i++)
            {
                MonitorControl mc = ((IMonitorControl)cols[i]).GetMonitorControl();

                //search within the tally map inputs that is encapsulated within the expression-level parameters
                foreach (ParameterStructure p in mc.GetExpressionLevelParameters().GetParameterList())
                {
                    // First kind: the parameter points to a tally map input entry.
                    if (p.Reference is TallyMapInputParameterObject)
                    {
                        TallyMapInputParameterObject tmuObj = (TallyMapInputParameterObject)p.Reference;

                        if (tmuObj.TallyMapInput != null)
                        {
                            bool tmoFound = false;
                            // Finds the row whose input name equals the entry's name, then the
                            // first input in that TallyMap matching the output's device type; the
                            // button goes in that row, and only the first match per parameter is
                            // drawn.
                            for (int j = 0; j < rows.Count && !tmoFound; j++)
                            {
                                if (((TallyMapInput)rows[j]).Name == tmuObj.TallyMapInput.Name)
                                {
                                    SortableBindingList<TallyMapInput> tmInputs = ((TallyMapInput)rows[j]).TallyMap.GetTallyMapInputs();

                                    for (int k = 0; k < tmInputs.Count; k++)
                                    {
                                        TallyMapInput tmi = tmInputs[k];
                                        if (IsMatchingOutputDeviceType(tmi.GetOutputDeviceType(), cols[i]))
                                        {
                                            // Output index i is the row when the vertical overlay
                                            // holds outputs, otherwise the column; the selection
                                            // test uses the same order.
                                            if (_verticalAxisOverlay.AxisIOType == TallyMapAxisOverlay.IOType.OUTPUT)
                                            {
                                                r = GetGridCellRect(i, j);
                                                selected = (i == this.selectedRow) && (j == this.selectedCol);
                                            }
                                            else
                                            {                                            
                                                r = GetGridCellRect(j, i);
                                                selected = (j == this.selectedRow) && (i == this.selectedCol);
                                            }

                                            // Empty means the cell lies outside the grid size set
                                            // at the start of this paint.
                                            if (r != Rectangle.Empty)
                                            {
                                                TallyMapAxisOverlay.OutputItemProperties prop = colAxisOv.GetOutputItemProperty(cols[i]);

                                                // Colour depends on selection, on whether the
                                                // output's expression parameters are complete, and
                                                // on the lock state; locked buttons start from
                                                // near-black.
                                                if (!selected)
                                                {
                                                    if (((IMonitorControl)cols[i]).GetExpressionLevelParameters().IsComplete())
                                                    {
                                                        if (!prop.IsLocked()) 
                                                        {
                                                            solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(130, 50, 120, 200), Color.FromArgb(230, 100, 120, 180), -90.0f);
                                                        }
                                                        else
                                                        {
                                                            solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(10, 10, 10), Color.FromArgb(90, 150, 170, 250), -90.0f);
                                                        }
                                                        
                                                    }
                                                    else
                                                    {
                                                        if (!prop.IsLocked())
                                                        {
                                                            solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(150, 50, 50), Color.FromArgb(150, 20, 50), -90.0f);
                                                        }
                                                        else
                                                        {
                                                            solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(10, 10, 10), Color.FromArgb(90, 150, 20, 50), -90.0f);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    if (((IMonitorControl)cols[i]).GetExpressionLevelParameters().IsComplete())
                                                    {
                                                        if (!prop.IsLocked())
                                                        {
                                                            solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(50, 70, 90), Color.FromArgb(150, 200, 250), -90.0f);
                                                        }
                                                        else
                                                        {
                                                            solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(30, 30, 30), Color.FromArgb(120, 150, 170, 250), -90.0f);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (!prop.IsLocked())
                                                        {
                                                            solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(180, 80, 50), Color.FromArgb(220, 50, 50), -90.0f);
                                                        }
                                                        else
                                                        {
                                                            solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(10, 10, 10), Color.FromArgb(120, 220, 50, 50), -90.0f);
                                                        }
                                                        // Set only for a selected cell whose parameters are
                                                        // incomplete, so the error hint appears only while
                                                        // such a cell is selected.
                                                        monitorControlHighlightRect = r;
                                                    }
                                                }

                                                // The full cell is kept for the lock dimming; the
                                                // button itself is inset 3 pixels, e.g. cell (30,
                                                // 60, 30, 30) gives button (33, 63, 24, 24).
                                                Rectangle rOrig = r;

                                                r.Inflate(-3, -3);

                                                // The highlight is a third of the button's height
                                                // plus one, 10 pixels narrower and set 5 in and 1
                                                // down: (38, 64, 14, 9) for the example above.
                                                Rectangle specularHighlight = new Rectangle(r.Left, r.Top, r.Width, r.Height);
                                                specularHighlight.Height = specularHighlight.Height / 3 + 1;
                                                specularHighlight.Width -= 10;
                                                specularHighlight.X += 5;
                                                specularHighlight.Y += 1;

                                                if (!selected)
                                                {
                                                    buttonSpecularHighlightBrush = new LinearGradientBrush(specularHighlight, Color.FromArgb(20, 50, 50, 50), Color.FromArgb(180, 200, 200, 250), -90.0f);
                                                }
                                                else
                                                {
                                                    buttonSpecularHighlightBrush = new LinearGradientBrush(specularHighlight, Color.FromArgb(20, 50, 50, 50), Color.FromArgb(180, 220, 220, 250), -90.0f);
                                                }

                                                // A locked output also gets its whole cell darkened
                                                // under the button.
                                                if (prop.IsLocked())
                                                {
                                                    g.FillRectangle(new SolidBrush(Color.FromArgb(100, Color.Black)), rOrig);                                                    
                                                }
                                               
                                                // The shadow is the button ellipse moved 3 pixels
                                                // right and down, drawn first so the button covers
                                                // most of it.
                                                GraphicsPath path3 = new GraphicsPath();                                                
                                                Rectangle shadowRect = new Rectangle(r.Location, r.Size); 
                                                shadowRect.Offset(3, 3);
                                                path3.AddEllipse(shadowRect);

                                                //draw bottom drop shadow
                                                PathGradientBrush pgb = new PathGradientBrush(path3);                                                
                                                pgb.CenterColor = Color.Black;
                                                pgb.SurroundColors = new Color[] { Color.FromArgb(30, Color.Black) };
                                                g.FillEllipse(pgb, shadowRect);
                                                pgb.Dispose();
                                                path3.Dispose();

                                                // Drawn in this order: body, highlight, then
                                                // outline.
                                                g.FillEllipse(solidButtonBrush, r);
                                                g.FillEllipse(buttonSpecularHighlightBrush, specularHighlight);
                                                g.DrawEllipse(new Pen(Color.FromArgb(30, 30, 30), 1), r);

                                                // Both brushes are disposed right away; the next
                                                // button creates new ones.
                                                solidButtonBrush.Dispose();
                                                buttonSpecularHighlightBrush.Dispose();
                                            }

                                            // Ends both the entry scan and the row scan for this
                                            // parameter.
                                            tmoFound = true;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        
                    }
                    else if (mc.GetControlExpressionObject() != null && mc.GetControlExpressionObject().GetStyleType() != ExpressionStyleType.TALLY_MAP_OUTPUT
                        && p.Reference != null && !p.ParameterName.StartsWith("%"))
                    {
                        // Second kind: a referenced, non-% parameter on an output whose style is
                        // not a tally map style gets a muted button in every row where an input of
                        // the same name and device type lists the same reference.
                        bool tmoFound = false;

                        for (int j = 0; j < rows.Count && !tmoFound; j++)
                        {                           
                            SortableBindingList<TallyMapInput> tmInputs = ((TallyMapInput)rows[j]).TallyMap.GetTallyMapInputs();

                            foreach (TallyMapInput tmi in tmInputs)
                            {
                                // Only entries named like the row and matching the output's device
                                // type are checked.
                                if (tmi.Name == ((TallyMapInput)rows[j]).Name && IsMatchingOutputDeviceType(tmi.GetOutputDeviceType(), cols[i]))
                                {
                                    bool foundParam = false;

                                    // Parameters are compared by reference identity, and names
                                    // beginning with % are ignored on both sides.
                                    foreach (ParameterStructure np in tmi.GetExpressionLevelParameters().GetParameterList())
                                    {
                                        if (!np.ParameterName.StartsWith("%") && np.Reference == p.Reference)
                                        {
                                            foundParam = true;
                                            break;
                                        }
                                    }

                                    if (foundParam)
                                    {
                                        if (_verticalAxisOverlay.AxisIOType == TallyMapAxisOverlay.IOType.OUTPUT)
                                        {
                                            r = GetGridCellRect(i, j);
                                            selected = (i == this.selectedRow) && (j == this.selectedCol);
                                        }
                                        else
                                        {
                                            r = GetGridCellRect(j, i);
                                            selected = (j == this.selectedRow) && (i == this.selectedCol);
                                        }

                                        if (r != Rectangle.Empty)
                                        {
                                            TallyMapAxisOverlay.OutputItemProperties prop = colAxisOv.GetOutputItemProperty(cols[i]);

                                            // Same colour rules as the direct buttons, in muted
                                            // greys and reds so shared-reference marks read
                                            // differently from real assignments.
                                            if (!selected)
                                            {
                                                if (((IMonitorControl)cols[i]).GetExpressionLevelParameters().IsComplete())
                                                {
                                                    if (!prop.IsLocked())
                                                    {
                                                        solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(130, 50, 30, 30), Color.FromArgb(100, 70, 70, 70), -90.0f);
                                                    }
                                                    else
                                                    {
                                                        solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(10, 10, 10), Color.FromArgb(90, 150, 170, 250), -90.0f);
                                                    }
                                                }
                                                else
                                                {
                                                    if (!prop.IsLocked())
                                                    {
                                                        solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(130, 100, 30, 30), Color.FromArgb(100, 120, 70, 70), -90.0f);
                                                    }
                                                    else
                                                    {
                                                        solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(10, 10, 10), Color.FromArgb(90, 150, 20, 50), -90.0f);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (((IMonitorControl)cols[i]).GetExpressionLevelParameters().IsComplete())
                                                {
                                                    if (!prop.IsLocked())
                                                    {
                                                        solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(150, 100, 80, 80), Color.FromArgb(140, 110, 110, 110), -90.0f);
                                                    }
                                                    else
                                                    {
                                                        solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(30, 30, 30), Color.FromArgb(120, 150, 170, 250), -90.0f);
                                                    }
                                                }
                                                else
                                                {
                                                    if (!prop.IsLocked())
                                                    {
                                                        solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(160, 100, 30, 35), Color.FromArgb(140, 120, 70, 75), -90.0f);
                                                    }
                                                    else
                                                    {
                                                        solidButtonBrush = new LinearGradientBrush(r, Color.FromArgb(10, 10, 10), Color.FromArgb(120, 220, 50, 50), -90.0f);
                                                    }
                                                }

                                                // Recorded for every selected shared-reference cell,
                                                // so the in-use hint has priority over the error
                                                // hint.
                                                adjacentHighlightRect = r;
                                            }
                                            
                                            // Button, highlight and shadow geometry match the
                                            // direct-assignment buttons.
                                            Rectangle rOrig = r;

                                            r.Inflate(-3, -3);

                                            Rectangle specularHighlight = new Rectangle(r.Left, r.Top, r.Width, r.Height);
                                            specularHighlight.Height = specularHighlight.Height / 3 + 1;
                                            specularHighlight.Width -= 10;
                                            specularHighlight.X += 5;
                                            specularHighlight.Y += 1;

                                            if (!selected)
                                            {
                                                buttonSpecularHighlightBrush = new LinearGradientBrush(specularHighlight, Color.FromArgb(20, 50, 50, 50), Color.FromArgb(180, 200, 200, 250), -90.0f);
                                            }
                                            else
                                            {
                                                buttonSpecularHighlightBrush = new LinearGradientBrush(specularHighlight, Color.FromArgb(20, 50, 50, 50), Color.FromArgb(180, 220, 220, 250), -90.0f);
                                            }

                                            if (prop.IsLocked())
                                            {
                                                g.FillRectangle(new SolidBrush(Color.FromArgb(100, Color.Black)), rOrig);
                                            }

                                            GraphicsPath path3 = new GraphicsPath();                                            
                                            Rectangle shadowRect = new Rectangle(r.Location, r.Size);                                            
                                            shadowRect.Offset(3, 3);
                                            path3.AddEllipse(shadowRect);

                                            PathGradientBrush pgb = new PathGradientBrush(path3);                                                                                        
                                            pgb.CenterColor = Color.Black;
                                            pgb.SurroundColors = new Color[] { Color.FromArgb(30, Color.Black) };
                                            g.FillEllipse(pgb, shadowRect);
                                            pgb.Dispose();
                                            path3.Dispose();
                                            
                                            g.FillEllipse(solidButtonBrush, r);
                                            g.FillEllipse(buttonSpecularHighlightBrush, specularHighlight);
                                            g.DrawEllipse(new Pen(Color.FromArgb(30, 30, 30), 1), r);

                                            solidButtonBrush.Dispose();
                                            buttonSpecularHighlightBrush.Dispose();
                                        }

                                        // The first matching entry ends the scan for this row, and
                                        // tmoFound ends the row loop.
                                        tmoFound = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // At most one hint box is drawn, checked in this order: the in-use warning, the
            // missing-parameters error, then the names of the selected cell.
            if (!adjacentHighlightRect.IsEmpty)
            {
                string s = "Output device is in use.  No tally map assignment has been applied yet.";                
                // The box starts one cell plus 5 pixels to the right of the cell's left edge,
                // level with its top.
                Point l = new Point(adjacentHighlightRect.X + TALLYMAP_GRID_WIDTH + 5, adjacentHighlightRect.Y);
                Point scaledCoord = GetSafeTextBoxDrawingPos(g, l, f, s);
                UIGraphics.DrawShadedTextBox(g, scaledCoord, f, s, 250);
            }
            else if (!monitorControlHighlightRect.IsEmpty)
            {
                string s = "Error or missing parameters required by tally map assignment styles.";                
                Point l = new Point(monitorControlHighlightRect.X + TALLYMAP_GRID_WIDTH + 5, monitorControlHighlightRect.Y);
                Point scaledCoord = GetSafeTextBoxDrawingPos(g, l, f, s);
                UIGraphics.DrawShadedTextBox(g, scaledCoord, f, s, 250);
            }
            else if (this.selectedRow >= 0 && this.selectedCol >= 0)
            {
                //paint btn hover with colored tab                
                Point l = new Point(selectedCellRect.X + TALLYMAP_GRID_WIDTH + 5, selectedCellRect.Y);
                string s1 = "";
                string s2 = "";

                // s1 names the selected row's item and s2 the column's; when the vertical overlay
                // holds outputs the rows index the output list.
                if (_verticalAxisOverlay.AxisIOType == TallyMapAxisOverlay.IOType.OUTPUT)
                {
                    if (selectedRow < cols.Count)
                    {
                        s1 = ((ITableEntry)cols[selectedRow]).DisplayedName;
                    }

                    if (selectedCol < rows.Count)
                    {
                        s2 = ((TallyMapInput)rows[selectedCol]).Name;
                    }
                }
                else
                {
                    if (selectedRow < rows.Count)
                    {
                        s1 = ((TallyMapInput)rows[selectedRow]).Name;
                    }

                    if (selectedCol < cols.Count)
                    {
                        s2 = ((ITableEntry)cols[selectedCol]).DisplayedName;
                    }
                }

                string s = s1 + "," + s2;
                Point scaledCoord = GetSafeTextBoxDrawingPos(g, l, f, s);

                // The box is drawn only when both names were found, so a selection past either
                // list shows nothing.
                if(!string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
                    UIGraphics.DrawShadedTextBox(g, scaledCoord, f, s, 250);
            }

            // The font is created on every paint and disposed here at the end.
            f.Dispose();
        }
        
        /// <summary>
        /// Moves a hint box so it stays inside the overlay and the visible work area, measuring the
        /// box at a width of 250 like the drawing call does.
        /// </summary>
        private Point GetSafeTextBoxDrawingPos(Graphics g, Point p, Font f, string s)
        {
            RectangleF r = UIGraphics.GetTextBoxBoundary(g, p, f, s, 250);
            Point newp = new Point(p.X, p.Y);

            // By default the work area is the main layout view; with frozen axes it ends at the
            // scroll control's right and bottom edges, less 18 pixels for each visible scroll bar.
            int workAreaWidth = frmTallySystem.mainFormControl.GetLayoutViewRectangle().Width;
            int workAreaHeight = frmTallySystem.mainFormControl.GetLayoutViewRectangle().Height;

            int vscrollWidth = 0;
            int hscrollHeight = 0;

            if (_parentTallyMapCtl.FreezeAxisFlag)
            {
                workAreaWidth = _parentScrollControl.Left + _parentScrollControl.Width;
                workAreaHeight = _parentScrollControl.Top + _parentScrollControl.Height;
                vscrollWidth = _parentScrollControl.VerticalScroll.Visible ? 18 : 0;
                hscrollHeight = _parentScrollControl.HorizontalScroll.Visible ? 18 : 0;
            }

            // First the box is kept inside the overlay with a 15-pixel margin: overlay width 300
            // and box width 250 at X 200 end at 300 - 250 - 15 = 35.
            if (r.Left + r.Width > this.Width)
            {
                newp.X = this.Width - (int)r.Width - 15;
                r.X = newp.X;
            }

            if (r.Top + r.Height > this.Height)
            {
                newp.Y = this.Height - (int)r.Height - 15;
                r.Y = newp.Y;
            }

            // The grid scroll position is negative when scrolled, so its negation is the first
            // visible overlay pixel; a box starting before it is moved there, otherwise one
            // running past the work area is pulled back with a 15-pixel margin.
            if(r.Left < -_parentTallyMapCtl.GetGridScrollPos().X)
            {
                newp.X = -_parentTallyMapCtl.GetGridScrollPos().X;               
            }
            else if (r.Left + r.Width + _parentScrollControl.Left + _parentTallyMapCtl.GetGridScrollPos().X + vscrollWidth > workAreaWidth)
            {
                newp.X = workAreaWidth - _parentScrollControl.Left - _parentTallyMapCtl.GetGridScrollPos().X -  (int)r.Width - 15 - vscrollWidth;
            }

            // The same pair of checks vertically, using the top edge and the horizontal scroll bar
            // height.
            if (r.Top < -_parentTallyMapCtl.GetGridScrollPos().Y)
            {
                newp.Y = -_parentTallyMapCtl.GetGridScrollPos().Y;
            }
            else if (r.Top + r.Height + _parentScrollControl.Top + _parentTallyMapCtl.GetGridScrollPos().Y + hscrollHeight> workAreaHeight)
            {
                newp.Y = workAreaHeight - _parentScrollControl.Top - _parentTallyMapCtl.GetGridScrollPos().Y - (int)r.Height - 15 - hscrollHeight;
            }

            return newp;
        }

        /// <summary>
        /// Adds crosspoints from the right-clicked cell down and to the right until either edge,
        /// e.g. from column 1, row 0 on a 4 by 3 grid: (1,0), (2,1), (3,2).
        /// </summary>
        private void SetDiagonalCrosspoints(object sender, EventArgs e)
        {
            if (rightClickGridIndex == null)
            {
                return;
            }

            for (int c = rightClickGridIndex.x, r = rightClickGridIndex.y; c < _xCount && r < _yCount; c++, r++)
            {
                // SelectCrossPoint toggles, so cells already set are skipped to keep them set.
                if (!this.CrosspointSelected(r, c))
                {
                    this.SelectCrossPoint(r, c);
                }
            }

            // Refresh repaints at once, after the whole batch.
            this._parentTallyMapCtl.Refresh();
        }

        /// <summary>
        /// Adds every missing crosspoint in the right-clicked column, top to bottom.
        /// </summary>
        private void SetVerticalCrosspoints(object sender, EventArgs e)
        {
            if (rightClickGridIndex == null)
            {
                return;
            }

            for (int r = 0; r < _yCount; r++)
            {
                if (!this.CrosspointSelected(r, rightClickGridIndex.x))
                {
                    this.SelectCrossPoint(r, rightClickGridIndex.x);
                }
            }

            this._parentTallyMapCtl.Refresh();
        }

        /// <summary>
        /// Adds every missing crosspoint in the right-clicked row, left to right.
        /// </summary>
        private void SetHorizontalCrosspoints(object sender, EventArgs e)
        {
            if (rightClickGridIndex == null)
            {
                return;
            }

            for (int c = 0; c < _xCount; c++)
            {
                if (!this.CrosspointSelected(rightClickGridIndex.y, c))
                {
                    this.SelectCrossPoint(rightClickGridIndex.y, c);
                }
            }

            this._parentTallyMapCtl.Refresh();
        }

        /// <summary>
        /// Toggles off every set crosspoint; it needs no right-clicked cell, and locked outputs
        /// keep theirs because SelectCrossPoint returns early for them.
        /// </summary>
        private void RemoveAllCrosspoints(object sender, EventArgs e)
        {
            for (int r = 0; r < _yCount; r++)
            {
                for (int c = 0; c < _xCount; c++)
                {
                    if (this.CrosspointSelected(r, c))
                    {
                        this.SelectCrossPoint(r, c);
                    }
                }
            }

            this._parentTallyMapCtl.Refresh();
        }

        /// <summary>
        /// Switching axes is handed to the layout editor's toolbar button, so the menu and the
        /// toolbar share one toggle.
        /// </summary>
        public void FlipAxis(object sender, EventArgs e)
        {
            frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip().ToggleFlipAxisButton();
        }

        /// <summary>
        /// Clamps a requested scroll offset, stores it as the paint translation and returns it;
        /// offsets are zero or negative because the grid only moves left and up, and each clamp
        /// sets a boundary flag in the optional result.
        /// </summary>
        public Point MoveViewingWindow(int x, int y, bool limitToOverlay = false, TallyMapScrollControl.MoveResult result = null)
        {
            TallyMapScrollControl.MoveResultFlags resultFlags = TallyMapScrollControl.MoveResultFlags.NONE;

            //Only want to exceeded in the negative (only require scrolling to the right and below)
            if (x > 0)
            {
                x = 0;
                resultFlags |= TallyMapScrollControl.MoveResultFlags.BOUNDARY_LEFT;
            }

            if (y > 0)
            {
                y = 0;
                resultFlags |= TallyMapScrollControl.MoveResultFlags.BOUNDARY_TOP;
            }

            if (!limitToOverlay)
            {
                //If grid width is not zero and it is not enough to display within the area and scrolling right is required to view the rest.
                if (Height > 0 && y < (-Height + TALLYMAP_GRID_HEIGHT))
                {
                    y = -Height + TALLYMAP_GRID_HEIGHT;
                    resultFlags |= TallyMapScrollControl.MoveResultFlags.BOUNDARY_BOTTOM;
                }

                if (Width > 0 && x < (-Width + TALLYMAP_GRID_WIDTH))
                {
                    x = -Width + TALLYMAP_GRID_WIDTH;
                    resultFlags |= TallyMapScrollControl.MoveResultFlags.BOUNDARY_RIGHT;
                }
            }
            else
            {
                // Bounded scrolling stops once the grid's right edge would come inside the scroll
                // control: Width 600, control width 400 and x -300 give x -200, or -217 with a
                // vertical scroll bar.
                if (Width > 0 && Width < (-x + _parentScrollControl.Width))
                {
                    //if the grid with is smaller than the scroll control, then do not perform any horizontal scrolling
                    if (Width < _parentScrollControl.Width)
                    {
                        // A grid narrower than the control stays at 0 and sets no boundary flag.
                        x = 0;
                    }
                    else
                    {
                        //if the the grid width is larger than the scroll control, then perform the usual horizontal scrolling, but adjust
                        //it by 17 if the vertical scrolling bar is visible becuase of the vertical scrollbar overlapping some of the grid overlay.
                        x = -Width + _parentScrollControl.Width;
                        if (_parentScrollControl.VerticalScroll.Visible)
                        {
                            x += -17;
                        }
                        resultFlags |= TallyMapScrollControl.MoveResultFlags.BOUNDARY_RIGHT;
                    }
                }

                // The same vertical bound, with 17 pixels more when the horizontal scroll bar is
                // visible.
                if (Height > 0 && Height < (-y + _parentScrollControl.Height))
                {
                    //if the grid height is smaller than the size of the scrollcontrol, then do not perform any vertical scrolling
                    if (Height < _parentScrollControl.Height)
                    {
                        y = 0;
                    }
                    else
                    {
                        y = -Height + _parentScrollControl.Height;
                        //movement is bounded by the scroll control and the horizontal scrolling bar is visible, then adjust this by 17 pixels.
                        if (_parentScrollControl.HorizontalScroll.Visible)
                        {
                            y += -17;
                        }
                        resultFlags |= TallyMapScrollControl.MoveResultFlags.BOUNDARY_BOTTOM;
                    }
                }
            }

            // Pure translation by the clamped offset; Paint sets it on the Graphics before reading
            // clip bounds.
            mx = new System.Drawing.Drawing2D.Matrix(1, 0, 0, 1, x, y);

            if (result != null)
            {
                result.moveResult = resultFlags;
            }

            // Stored for OnMouseClick, which subtracts it when mapping a click to a cell.
            scrollingOffset.X = x;
            scrollingOffset.Y = y;

            return scrollingOffset;
        }
    }
}
