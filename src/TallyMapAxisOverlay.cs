/*
 * Draws one axis of a tally map grid and handles its mouse and drag-and-drop input. The axis lists
 * either tally map inputs or output items, as stacked chipped boxes (vertical) or slanted slots
 * (horizontal). Input items are read from the tally map and deduplicated by name, while output
 * items are held locally with a lock flag each; hit tests and drawing share GraphicsPath shapes
 * that BuildShapeCache rebuilds when the item count changes. Context-menu handlers run later and
 * rely on selectedItems, selectedTallyMapInput, assignObjects and assignDeviceType having been
 * stored before the menu opened. During a drag, OnDragOver records the hovered item, and Paint and
 * the drop-zone painters set dragAndInsert from the cursor position, so the following OnDragDrop
 * either inserts new outputs or adds the dropped objects as parameters of an existing item.
 * MoveViewingWindow clamps the scroll offset and builds the matrix that Paint applies and that the
 * hit tests subtract back out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// One instance serves a single axis. The pair of orientation and IOType picks the layout, the
    /// source of the items, and how a hit-test slot maps onto an item index. On a horizontal output
    /// axis slot 0 is the drop zone, so its items sit one slot to the right of their list index. In
    /// every other case the slot index is the item index.
    /// </summary>
    public class TallyMapAxisOverlay : ObjectOverlay, ITallyMapComponent
    {
        /// <summary>
        /// Static, so every axis instance shares it: a rebuild on one axis waits for a rebuild on
        /// any other, and each clear-and-refill of the two shape lists runs as one step under it.
        /// </summary>
        private static object shapeCacheLock = new object();

        public enum Orientation
        {
            VERTICAL, HORIZONTAL
        }

        public enum IOType
        {
            INPUT,
            OUTPUT
        }

        /// <summary>
        /// Item geometry in pixels. Vertical boxes are 180 wide and 30 tall and stack downward.
        /// Horizontal slots advance 30 pixels each and are 150 long, slanted at 60 degrees, and
        /// V_DRAG_ITEM_OFFSET pushes horizontal shapes 20 pixels down. Width, Height,
        /// BuildShapeCache and Paint derive their positions from these values, so changing one
        /// moves hit testing and drawing together.
        /// </summary>
        public const int V_ITEM_WIDTH = 180;
        public const int V_ITEM_HEIGHT = 30;
        public const int H_ITEM_WIDTH = 30;
        public const int H_ITEM_HEIGHT = 150;
        public const int H_DRAG_ITEM_OFFSET = 20;
        public const int V_DRAG_ITEM_OFFSET = 20;
        /// <summary>
        /// Null until SetParentControl is called; until then GetItems on an input axis returns an
        /// empty list. The drag handlers and Paint dereference it directly, so it has to be set
        /// before the axis takes drag events or is painted.
        /// </summary>
        private TallyMapScrollControl _parentScrollControl = null;
        /// <summary>
        /// The owning tally map control. It supplies the tally map, the scroll positions, virtual
        /// mouse coordinates and the input labeling table. It also owns the grid overlay, which is
        /// resized whenever output items change.
        /// </summary>
        private TallyMapControl _parentTallyMapCtl = null;
        /// <summary>
        /// Per-output-item state kept beside the item rather than in it. AddItem and InsertItem
        /// create an unlocked instance for each new item and RemoveItem drops it, so every item in
        /// itemList has an entry. The lock and unlock menu handlers flip the flag, and Paint draws
        /// the lock icon from it.
        /// </summary>
        public class OutputItemProperties
        {
            private object _outputItem;
            private bool _locked;

            public OutputItemProperties(object outputItem)
            {
                _outputItem = outputItem;
                _locked = false;
            }
            public object OutputItem
            {
                get { return _outputItem; }
            }
            public bool Locked
            {
                set { _locked = value; }
                get { return _locked; }
            }

            public bool IsLocked()
            {
                return _locked;
            }
        }

        private Orientation _orientation;
        private IOType _ioType;
        /// <summary>
        /// Keyed by the item reference itself, so an item's properties are found only through that
        /// same instance. A Hashtable indexer returns null for a key it does not hold, which is why
        /// GetOutputItemProperty and the lock handlers can see null.
        /// </summary>
        private Hashtable outputItemProperties = new Hashtable();
        /// <summary>
        /// Backing list for the output axis only; an input axis reads its items from the tally map
        /// instead. GetItems returns this list as-is, so its order is the on-screen order and
        /// indexes from hit tests refer to it directly.
        /// </summary>
        private List<object> itemList = new List<object>();
        /// <summary>
        /// Items are held in the order they were selected, not in axis order, so selectedItems[0]
        /// is the first one picked. The output context menu, ViewTableEntry and the style and area
        /// handlers take their type and lock state from that first entry.
        /// </summary>
        private List<object> selectedItems = new List<object>();
        /// <summary>
        /// Set by HighlightItem while a drag moves over the input axis and cleared by Unhighlight.
        /// Paint compares output items with it by reference and input items by Name.
        /// </summary>
        private object highlightedItem = null;
        /// <summary>
        /// Output item under the drag cursor, set by OnDragOver. Paint draws the insert ghost, or
        /// selects the item as assign target, only for the item equal to it.
        /// </summary>
        private object dragOverItem = null;
        /// <summary>
        /// Lowest and highest list indexes touched by the current selection, both -1 when nothing
        /// is selected. selectedStartIndex is the anchor from which a Shift-press in OnMouseDown
        /// extends the range.
        /// </summary>
        private int selectedStartIndex = -1;
        private int selectedEndIndex = -1;
        /// <summary>
        /// When set, Paint fades items whose position lies at or beyond this many item lengths past
        /// the current scroll position, in addition to the fade at the scrolled-off start.
        /// </summary>
        private int maxItemsToDraw = -1; // -1 implies draw all
        /// <summary>
        /// Item count at the last shape build. Paint rebuilds the shapes whenever this differs from
        /// GetItems().Count. ClearBufferedShapes sets it to -1, a value no count can equal, so the
        /// next build always refills the lists.
        /// </summary>
        private int previousItemCount = 0;
        /// <summary>
        /// Set from outside to force GetItems to rebuild the deduplicated input list even when the
        /// number of inputs is unchanged; GetItems clears it after rebuilding.
        /// </summary>
        private bool inputItemsChanged = false;
        /// <summary>
        /// Cached, name-deduplicated view of the tally map's inputs, returned by GetItems for an
        /// input axis. The same instance is returned on each call, so a caller holding it also sees
        /// later rebuilds.
        /// </summary>
        private SortableBindingList<TallyMapInput> noDupeInputs = new SortableBindingList<TallyMapInput>();
        /// <summary>
        /// Cache rectangles, to avoid constant rebuilding of chipped rect geometric paths.
        /// Needs to be synced with the orientation.
        /// </summary>
        private List<GraphicsPath> chippedRectangles = new List<GraphicsPath>();
        /// <summary>
        /// Parallel to chippedRectangles, index for index: the upper edge of each vertical box or
        /// the left edge of each horizontal slot. Paint tests the mouse against these outlines to
        /// choose between inserting a new output next to an item and assigning to the item itself.
        /// </summary>
        private List<GraphicsPath> edgeOfRectangles = new List<GraphicsPath>();
        private SolidBrush xAxisBrush = new SolidBrush(Color.FromArgb(74, 74, 76));
        private SolidBrush yAxisBrush = new SolidBrush(Color.FromArgb(74, 74, 88));
        /// <summary>
        /// Shared outline pen. Horizontal painting rewrites its colour with each item's alpha, and
        /// that colour stays on the pen for every later draw that uses it, including drag ghosts
        /// and vertical boxes.
        /// </summary>
        private Pen axisBorder = new Pen(Color.FromArgb(20, 20, 20));
        /// <summary>
        /// True while a drag hovers over something that can take it. Paint draws drag feedback only
        /// when this is set and the item equals dragOverItem.
        /// </summary>
        private bool draggingState = false;
        /// <summary>
        /// Chooses the mode of DragDropItemsToOutputAxis: true inserts new output items, false adds
        /// the dropped objects as parameters of an existing item. Paint and the two drop-zone
        /// painters set it while drawing drag feedback, so the last paint before the drop decides
        /// the mode. DragDropItemsToOutputAxis and OnDragLeave put it back to false.
        /// </summary>
        private bool dragAndInsert = false;
        /// <summary>
        /// The DragDropObject rebuilt on each OnDragOver. It is kept so that Paint can check the
        /// type of the first dropped reference, and it is cleared on drag leave and on drop.
        /// </summary>
        private Object draggedObject = null;
        /// <summary>
        /// True while the drag cursor is over the output drop zone. On a horizontal axis that is
        /// slot 0. On a vertical axis it is the drop box's plus-sign square, or the whole
        /// placeholder when the axis is empty.
        /// </summary>
        private bool mouseOverDragDropOverlay = false;
        /// <summary>
        /// Flags set from outside. Paint draws an up triangle beside each horizontal item or a left
        /// triangle beside each vertical item when the matching flag is on.
        /// RemoveSelectedOutputItems turns them off on the opposite axis once the grid has no
        /// extent left in that direction.
        /// </summary>
        private bool showScrollUpArrows = false;
        private bool showScrollLeftArrows = false;
        /// <summary>
        /// Drop box drawn on a vertical output axis that already has items, in axis coordinates.
        /// vertDragDropBoxRect is its left 40-pixel square with the plus sign, and the drag
        /// handlers test the cursor against that square shifted by the axis position.
        /// </summary>
        private Rectangle vertDragDropRect =  new Rectangle(15, 15, 150, 36);
        private Rectangle vertDragDropBoxRect;
        /// <summary>
        /// Hand-off state for the context-menu handlers, which run after the method that opened the
        /// menu has returned: the input the menu was opened for, the dropped objects and the chosen
        /// output device type. Each is set before the corresponding menu is shown.
        /// </summary>
        private TallyMapInput selectedTallyMapInput = null;
        private DragDropObject assignObjects = null;
        private TallyMapInput.OPDeviceType assignDeviceType;
        /// <summary>
        /// Context menu from the most recent right-click in OnMouseClick, replaced on every
        /// right-click and exposed through RightClickMenu.
        /// </summary>
        private ContextMenuStrip rightClickMenu = null;
        /// <summary>
        /// Current scroll offset. After MoveViewingWindow it is never positive along the scrolling
        /// direction and is zero along the other one. Hit tests subtract it from mouse coordinates
        /// to line them up with the unscrolled cached shapes.
        /// </summary>
        private Point scrollingOffset = new Point(0, 0);
        /// <summary>
        /// Translation matching scrollingOffset; Paint installs it as the Graphics transform before
        /// drawing anything.
        /// </summary>
        private Matrix mx = new Matrix();

        /// <summary>
        /// Left and Top start at 0, and UpdateParentControlPos later copies the scroll control's
        /// position. The scroll control itself stays null until SetParentControl, so an input axis
        /// reports no items at this point.
        /// </summary>
        public TallyMapAxisOverlay(TallyMapControl parentCtrl, int x, int y, Orientation orientation, IOType io)
        {
            _parentScrollControl = null;
            _parentTallyMapCtl = parentCtrl;
            _orientation = orientation; 
            _ioType = io;
            // The plus-sign square shares the drop rectangle's left, top and height but is 40
            // pixels wide. PaintVerticalDragDropOverlay puts the caption in the remaining 110
            // pixels.
            vertDragDropBoxRect = new Rectangle(vertDragDropRect.Left, vertDragDropRect.Top, 40, vertDragDropRect.Height);
            this.Left = 0;
            this.Top = 0;
            // An offset of (0, 0) yields an identity translation, so Paint has a valid transform
            // before any scrolling happens.
            MoveViewingWindow(0, 0);

            UpdateOverlayDimensions(orientation);
        }

        /// <summary>
        /// The setter only stores the value. Paint rebuilds the cached shapes only when the item
        /// count changes, so after an orientation change a BuildShapeCache(true) call is what makes
        /// hit tests and drawing use the new layout.
        /// </summary>
        public Orientation AxisOrientation
        {
            set
            {
                _orientation = value;
            }
            get
            {
                return _orientation;
            }
        }

        /// <summary>
        /// Switching this moves GetItems between the local output list and the tally map's inputs.
        /// The setter rebuilds nothing, so cached shapes follow only when the item count differs or
        /// BuildShapeCache(true) is called.
        /// </summary>
        public IOType AxisIOType
        {
            set
            {
                _ioType = value;
            }
            get
            {
                return _ioType;
            }
        }

        /// <summary>
        /// Provides the tally map for input items and the surface for drag coordinates, overlay
        /// flags and refreshes; see _parentScrollControl for when it is needed.
        /// </summary>
        public void SetParentControl(TallyMapScrollControl parentCtl)
        {
            _parentScrollControl = parentCtl;
        }

        public TallyMapScrollControl GetParentControl()
        {
            return _parentScrollControl;
        }

        public bool ShowScrollUpArrows
        {
            set
            {
                showScrollUpArrows = value;
            }
            get
            {
                return showScrollUpArrows;
            }
        }

        public bool ShowScrollLeftArrows
        {
            set
            {
                showScrollLeftArrows = value;
            }
            get
            {
                return showScrollLeftArrows;
            }
        }

        public bool InputItemsChanged
        {
            get { return inputItemsChanged; }
            set { inputItemsChanged = value; }
        }

        /// <summary>
        /// Hides the nasty details of obtaining items for the axes, whether by
        /// searching the topology or returning the items held in the overlay.
        /// </summary>
        /// <returns></returns>
        public IList GetItems()
        {
            // Output axis: the live local list is returned. Callers index it directly, and it
            // changes under them when items are added or removed.
            if (_ioType == IOType.OUTPUT)
            {
                return itemList;
            }
            else
            {
                // Input axis: items come from the tally map of the parent scroll control. Without
                // a parent or a map there is nothing to show, and a new empty list is returned.
                if (_parentScrollControl != null && _parentScrollControl.TallyMap != null)
                {
                    SortableBindingList<TallyMapInput> allInputs = _parentScrollControl.TallyMap.GetTallyMapInputs();
                    // The cache is rebuilt when the counts differ or the flag is set. If the tally
                    // map holds duplicate or unnamed inputs, the deduplicated list is shorter than
                    // the source, so the counts differ and the list is rebuilt on every call.
                    // Example: inputs A, B, A give a cache of A, B; since 2 differs from 3, the
                    // next call rebuilds again.
                    if (noDupeInputs.Count != allInputs.Count || InputItemsChanged)
                    {
                        noDupeInputs.Clear();
                        Hashtable uniqueInputs = new Hashtable();
                        foreach (TallyMapInput ipt in allInputs)
                        {
                            // The first input of each name is kept, in source order, and inputs
                            // with a null or empty name are dropped, so each name appears once on
                            // the axis.
                            if (!string.IsNullOrEmpty(ipt.Name) && !uniqueInputs.ContainsKey(ipt.Name))
                            {
                                noDupeInputs.Add(ipt);
                                uniqueInputs[ipt.Name] = ipt;
                            }
                        }
                        InputItemsChanged = false;
                    }
                    return noDupeInputs;
                }
                else
                {
                    return new List<TallyMapInput>();
                }
            }
        }

        /// <summary>
        /// Ignored on an input axis and for an item already in the list (List.Contains compares
        /// with Equals). The new item gets a fresh, unlocked OutputItemProperties.
        /// </summary>
        public void AddItem(object item)
        {
            if (_ioType == IOType.OUTPUT && !itemList.Contains(item))
            {
                itemList.Add(item);
                outputItemProperties[item] = new OutputItemProperties(item);
                UpdateOverlayDimensions(_orientation);
            }
        }

        public void InsertItem(int insertIndex, object item)
        {
            if (_ioType == IOType.OUTPUT && !itemList.Contains(item))
            {
                // An index at or past the end appends, so InsertItem(Count, x) behaves like
                // AddItem. A negative index reaches List.Insert, which throws;
                // DragDropItemsToOutputAxis rejects negative offsets before getting here.
                if (insertIndex < itemList.Count)
                {
                    itemList.Insert(insertIndex, item);
                }
                else
                {
                    itemList.Add(item);
                }
                outputItemProperties[item] = new OutputItemProperties(item);
                UpdateOverlayDimensions(_orientation);
            }
        }

        /// <summary>
        /// Output only. Removing an item that is not present leaves both collections unchanged. The
        /// item is not taken out of selectedItems, so callers unselect it first, as
        /// RemoveSelectedOutputItems does.
        /// </summary>
        public void RemoveItem(object item)
        {
            if (_ioType == IOType.OUTPUT)
            {
                itemList.Remove(item);
                outputItemProperties.Remove(item);
                UpdateOverlayDimensions(_orientation);
            }
        }

        public ContextMenuStrip RightClickMenu
        {
            get { return rightClickMenu; }
        }

        /// <summary>
        /// Only the upper bound is checked; the drag-over caller passes an index it has already
        /// checked as non-negative. Any previous highlight is replaced.
        /// </summary>
        public void HighlightItem(int i)
        {
            if (i < this.GetItems().Count)
            {
                this.Unhighlight();
                this.highlightedItem = this.GetItems()[i];
            }
        }

        /// <summary>
        /// Replaces the whole selection with item i and makes i both start and end of the range. An
        /// index at or past Count leaves the selection untouched.
        /// </summary>
        public void SelectSingleItem(int i)
        {
            if (i < this.GetItems().Count)
            {
                this.Unselect();
                this.selectedItems.Add(this.GetItems()[i]);
                this.selectedStartIndex = this.selectedEndIndex = i;
            }
        }

        /// <summary>
        /// Ctrl-press path: item i is added without dropping the others, and the start/end range
        /// only widens. Indexes between start and end are therefore not necessarily all selected.
        /// Example: with {2} selected, adding 5 gives start 2 and end 5 while items 3 and 4 stay
        /// unselected.
        /// </summary>
        public void SelectAdditionalItem(int i)
        {
            if (i < this.GetItems().Count)
            {
                if (!this.selectedItems.Contains(this.GetItems()[i]))
                {
                    this.selectedItems.Add(this.GetItems()[i]);
                }
                if (this.selectedStartIndex > i)
                {
                    this.selectedStartIndex = i;
                }
                if (i > this.selectedEndIndex)
                {
                    this.selectedEndIndex = i;
                }
            }
        }

        /// <summary>
        /// Replaces the selection with every item between the two indexes inclusive, in either
        /// order. Example: (5, 2) selects 2, 3, 4 and 5 with start 2 and end 5. If either index is
        /// at or past Count, nothing changes.
        /// </summary>
        public void SelectItemRange(int startIndex, int endIndex)
        {
            int minIndex, maxIndex;
            if (startIndex < endIndex)
            {
                minIndex = startIndex;
                maxIndex = endIndex;
            }
            else
            {
                minIndex = endIndex;
                maxIndex = startIndex;
            }

            if (startIndex < this.GetItems().Count && endIndex < this.GetItems().Count)
            {
                this.Unselect();
                for (int i = minIndex; i <= maxIndex; i++)
                {
                    this.selectedItems.Add(this.GetItems()[i]);
                }
                this.selectedStartIndex = minIndex;
                this.selectedEndIndex = maxIndex;
            }
        }

        /// <summary>
        /// Removes one item, then recomputes start and end by scanning for the first and last
        /// positions still selected, so the bounds stay right after a Ctrl-press deselect. When
        /// nothing remains selected, both stay at -1.
        /// </summary>
        public void UnselectSingleItem(object item)
        {
            this.selectedItems.Remove(item);
            this.selectedStartIndex = selectedEndIndex = -1;
            if (selectedItems.Count > 0)
            {
                for (int i = 0; i < GetItems().Count; i++)
                {
                    if (selectedItems.Contains(GetItems()[i]))
                    {
                        this.selectedStartIndex = i;
                        break;
                    }
                }
                for (int i = GetItems().Count - 1; i >= 0; i--)
                {
                    if (selectedItems.Contains(GetItems()[i]))
                    {
                        this.selectedEndIndex = i;
                        break;
                    }
                }
            }

        }

        public void Unhighlight()
        {
            this.highlightedItem = null;
        }

        /// <summary>
        /// Clears only the selection; the highlighted item is kept separately and stays until
        /// Unhighlight.
        /// </summary>
        public void Unselect()
        {
            this.selectedItems.Clear();
            this.selectedStartIndex = selectedEndIndex = -1;
        }

        /// <summary>
        /// Computed from the position and the count-driven Width and Height each time it is read;
        /// assigning Boundary has no effect.
        /// </summary>
        public override Rectangle Boundary
        {
            get
            {
                return new Rectangle(Left, Top, Width, Height);
            }
            set { } // ignored
        }


        /// <summary>
        /// Vertical: the fixed box width. Horizontal: one 30-pixel slot per item plus the output
        /// drop slot, plus the horizontal reach of a 150-pixel item slanted at 60 degrees. Example:
        /// 4 outputs give (4 + 1) * 30 + (int)(150 * cos 60°) = 150 + 75 = 225.
        /// </summary>
        public override int Width
        {
            get
            {
                int curWidth;
                if (_orientation == Orientation.VERTICAL)
                {
                    curWidth = V_ITEM_WIDTH;
                }
                else
                {
                    double theta = Math.PI / 3.0;
                    float heightDepth = (float)(H_ITEM_HEIGHT * Math.Cos(theta));
                    int deltaOffset = (_ioType == IOType.OUTPUT ? 1 : 0);
                    curWidth = (GetItems().Count + deltaOffset) * H_ITEM_WIDTH + (int)(heightDepth);
                }
                return curWidth;
            }
            set { } // ignored
        }
        /// <summary>
        /// Vertical: 30 pixels per item, plus one extra row on the output axis, so 3 inputs give 90
        /// and 3 outputs give 120. Horizontal: the vertical reach of the slanted item plus the
        /// 20-pixel drag offset, (int)(150 * sin 60°) + 20 = 129 + 20 = 149, whatever the item
        /// count.
        /// </summary>
        public override int Height
        {
            get
            {
                int calculatedHeight;
                if (_orientation == Orientation.VERTICAL)
                {
                    int deltaOffset = (_ioType == IOType.OUTPUT ? 1 : 0);
                    calculatedHeight = (GetItems().Count + deltaOffset) * V_ITEM_HEIGHT;
                }
                else
                {
                    double theta = Math.PI / 3.0;
                    calculatedHeight = (int)(H_ITEM_HEIGHT * (Math.Sin(theta))) + V_DRAG_ITEM_OFFSET;
                }
                return calculatedHeight;
            }
            set { } // ignored
        }

        public void UpdateOverlayDimensions(Orientation orientation)
        {
        }

        /// <summary>
        /// Copies the scroll control's position so that Left and Top, which the hit tests subtract,
        /// match where the axis is drawn. Without a parent, nothing changes.
        /// </summary>
        public void UpdateParentControlPos()
        {
            if (this._parentScrollControl != null)
            {
                this.Top = _parentScrollControl.Top;
                this.Left = _parentScrollControl.Left;
            }
        }

        /// <summary>
        /// Returns the index of the first cached shape that contains the point, or -1. The result
        /// is a slot index into chippedRectangles, not an item index: slot 0 of a horizontal output
        /// axis is the drop zone, and the cache can hold more slots than items. Callers therefore
        /// check the result against GetItems().Count.
        /// </summary>
        public int GetHitPointIndex(Point mousePosition)
        {
            Point hitPoint;
            if (_parentTallyMapCtl.TallyMap.ProfilePanelCollapsed)
            {
                hitPoint = mousePosition;
            }
            else
            {
                hitPoint = mousePosition;
            }
            // Callers add Left and Top into the point before calling; taking them off here leaves
            // coordinates relative to the axis origin, where the shapes were built.
            hitPoint.X -= this.Left;
            hitPoint.Y -= this.Top;
            // An empty cache, as before the first BuildShapeCache, gives -1 for every point.
            for (int i = 0; i < chippedRectangles.Count; i++)
            {
                if (UIGraphics.PointInPoly(chippedRectangles[i].PathPoints, hitPoint))
                {
                    return i;
                }
            }
            return -1;
        }

        public void SetDraggingState(bool state)
        {
            draggingState = state;
        }

        public int MaxItemsToDraw
        {
            get
            {
                return maxItemsToDraw;
            }
            set
            {
                maxItemsToDraw = value;
            }
        }

        /// <summary>
        /// Runs repeatedly while a drag moves over the axis. Each time it rebuilds the
        /// DragDropObject from the first data format and maps the cursor into axis coordinates. It
        /// then updates the highlight, dragOverItem and drop-zone flags that Paint reads, and the
        /// final Refresh triggers that paint. Data whose first format is not present is ignored.
        /// </summary>
        public void OnDragOver(DragEventArgs drgevent)
        {
            string[] formatArr = drgevent.Data.GetFormats();
            if (drgevent.Data.GetDataPresent(formatArr[0], false))
            {
                List<TreeNode> dataList = (List<TreeNode>)drgevent.Data.GetData(formatArr[0]);
                DragDropObject tn = frmTallySystem.mainFormControl.BuildDragDropRequest(dataList);
                draggedObject = tn;

                // The cursor is converted from screen to scroll-control client coordinates, Left
                // and Top are added (GetHitPointIndex removes them again), and the non-positive
                // scroll offset is subtracted. Example: a horizontal offset of -90 and a client X
                // of 10 give an axis X of 100, three slots into the unscrolled shapes.
                Point coord = this._parentScrollControl.PointToClient(new Point(drgevent.X, drgevent.Y));
                coord.X += (this.Boundary.Left + this.scrollingOffset.X * -1);
                coord.Y += (this.Boundary.Top + this.scrollingOffset.Y * -1);
                int hitPoint = GetHitPointIndex(coord);
                
                // Input axis: a drag over any existing input highlights it, and a drag anywhere
                // else clears the highlight.
                if (_ioType == IOType.INPUT)
                {
                    draggingState = true;
                    if (hitPoint >= 0 && hitPoint < GetItems().Count)
                    {
                        HighlightItem(hitPoint);
                    }
                    else
                    {
                        Unhighlight();
                    }
                }
                else
                {
                    if (_orientation == Orientation.HORIZONTAL)
                    {
                        // Horizontal output: slot 0 is the drop zone, which switches off item drag
                        // feedback. Slot n above 0 maps to item n - 1, and a slot past the last
                        // item leaves dragOverItem null.
                        if (hitPoint == 0)
                        {
                            mouseOverDragDropOverlay = true;
                            draggingState = false;
                        }
                        else if (hitPoint > 0)
                        {
                            mouseOverDragDropOverlay = false;
                            draggingState = true;
                            if (hitPoint - 1 < GetItems().Count)
                            {
                                dragOverItem = GetItems()[hitPoint - 1];
                            }
                            else
                            {
                                dragOverItem = null;
                            }
                        }
                        else
                        {
                            mouseOverDragDropOverlay = false;
                            draggingState = false;
                        }
                    }
                    else // VERTICAL Output Axis
                    {
                        // Vertical output: slots map directly to items. The drop-zone flag is
                        // worked out separately below.
                        if (hitPoint < 0)
                        {
                            mouseOverDragDropOverlay = false;
                            draggingState = false;
                        }
                        else
                        {
                            mouseOverDragDropOverlay = false;
                            draggingState = true;
                            if (hitPoint < GetItems().Count)
                            {
                                dragOverItem = GetItems()[hitPoint];
                            }
                            else
                            {
                                dragOverItem = null;
                            }
                        }

                        // With no items, the single placeholder shape is the drop zone, so any hit
                        // counts. Otherwise only the plus-sign square of the drop box, shifted by
                        // the axis position, counts.
                        if (GetItems().Count == 0)
                        {
                            mouseOverDragDropOverlay = GetHitPointIndex(coord) >= 0;
                        }
                        else
                        {
                            Rectangle boxRect = new Rectangle(vertDragDropBoxRect.Location, vertDragDropBoxRect.Size);
                            boxRect.X += this.Left;
                            boxRect.Y += this.Top;
                            if (boxRect.Contains(coord))
                            {
                                mouseOverDragDropOverlay = true;
                            }
                            else
                            {
                                mouseOverDragDropOverlay = false;
                            }
                        }

                    }
                }
                this._parentScrollControl.Refresh();
            }
        }

        /// <summary>
        /// Clears all drag state, including dragAndInsert, so a later drop cannot inherit the mode
        /// of an earlier drag, then repaints to remove the feedback.
        /// </summary>
        public void OnDragLeave(EventArgs e)
        {
            draggingState = false;
            dragOverItem = null;
            draggedObject = null;
            dragAndInsert = false;
            mouseOverDragDropOverlay = false;
            Unhighlight();
            this._parentScrollControl.Refresh();
        }

        /// <summary>
        /// Acceptance is handed to the main form with the data format names this axis takes,
        /// covering both input-side and output-side objects. Which kinds actually land is decided
        /// by OnDragDrop.
        /// </summary>
        public void OnDragEnter(DragEventArgs drgevent)
        {
            frmTallySystem.mainFormControl.DoDragAcceptance(ref drgevent,
                 new string[] { "UMD", 
                        "Destination", 
                        "GPIOUT", 
                        "CPanelLED", 
                        "ResourceItemOut",
                        "ResourceItemIn", 
                        "InputDefinition", 
                        "Source", 
                        "TallyType",
                        "TallyArea",
                        "GPIInput",
                        "PortsSWR",
                        "PortsRTR",
                        "PortsCPanel",
                        "PortsGPI", 
                        "GPIExpression",
                        "UMDExpression",
                        "RCPLEDExpression",
                        "GlobalExpression"
                }
            );
        }

        /// <summary>
        /// Forces insert mode regardless of what the last paint decided; the drop-zone branches of
        /// OnDragDrop go through here.
        /// </summary>
        public bool InsertItemsToOutputAxis(int insertOffset, object dragDropObject)
        {
            dragAndInsert = true;
            return DragDropItemsToOutputAxis(insertOffset, dragDropObject);
        }

        /// <summary>
        /// Returns false when the offset is negative or some dropped object could not be used; the
        /// other objects in the same drop are still processed. In insert mode, insertOffset is the
        /// list position for the new items. In assign mode, it is the index of the existing item
        /// that receives every dropped object.
        /// </summary>
        public bool DragDropItemsToOutputAxis(int insertOffset, object dragDropObject)
        {
            bool ret = true;
            DragDropObject ddObject = (DragDropObject)dragDropObject;
            if (insertOffset < 0)
            {
                return false;
            }
            if (dragAndInsert)
            {
                foreach (TargetReferenceObject target in ddObject.Reference)
                {
                    if (target.type == DragDropObjectType.DISPLAY_UNIT ||
                         target.type == DragDropObjectType.DESTINATION ||
                         target.type == DragDropObjectType.GPI_OUTPUTS ||
                         target.type == DragDropObjectType.LED_OUTPUTS)
                    {
                        // Items already on the axis are skipped rather than moved, and the offset
                        // advances only after an insert, so the dropped objects keep their
                        // relative order. Example: dropping A and B at offset 2 onto [X, Y, Z]
                        // gives [X, Y, A, B, Z].
                        if (!GetItems().Contains(target.reference))
                        {
                            InsertItem(insertOffset, target.reference);
                            insertOffset++;
                        }
                    }
                    else if (target.type == DragDropObjectType.SOURCE || target.type == DragDropObjectType.RESOURCE_IN_IOSPEC)
                    {
                        // Sources and IO specs cannot sit on the output axis directly, so each is
                        // wrapped in a Destination on a router named DLG_CAM. The router and its
                        // port are created and registered when the lookup finds none, and found by
                        // the lookup afterwards, so repeated drops share one router.
                        TopologyObject router = Tables.GetSwitcherRouterEntry("DLG_CAM");
                        if (router == null)
                        {
                            router = new TopologyObject();
                            PortDevice port = new PortDevice();
                            router.Name = "DLG_CAM";
                            port.Name = "DLG_CAM";
                            port.Type = PortDeviceType.ROUTER;
                            port.deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceTable()["VIRTUAL_ROUTER"];
                            port.SetDefaultCommParameters(port);
                            Tables.Add(PortDeviceList.rtrPortDeviceList, port);
                            router.PortName = port.Name;
                            Tables.Add(Tables.switcherRouterDeviceList, router);
                            frmTallySystem.mainFormControl.UpdateAvailabilityResourceDeviceList();
                        }
                        // The destination name is the source's displayed name or the IO spec's IO
                        // string. An existing Destination with that name is reused; otherwise one
                        // is created whose DeviceOutput is the router name, "::" and the name, for
                        // example DLG_CAM::CAM1.
                        string deviceIOSpec = "";
                        if (target.type == DragDropObjectType.SOURCE)
                        {
                            deviceIOSpec = ((ITableEntry)target.reference).DisplayedName; 
                        }
                        else
                        {
                            deviceIOSpec = ((IOSpec)target.reference).IO;
                        }
                        Destination dest = Tables.GetDestinationEntry(deviceIOSpec);
                        if (dest == null)
                        {
                            dest = new Destination();
                            dest.Name = deviceIOSpec;
                            dest.DeviceOutput = router.Name + "::" + dest.Name;
                            Tables.Add(Tables.destList, dest);
                        }

                        if (!GetItems().Contains(dest))
                        {
                            InsertItem(insertOffset, dest);
                            insertOffset++;
                        }

                    }
                    else
                    {
                        // Any other object kind marks the result as failed; the drop-zone callers
                        // then show a message listing the accepted kinds.
                        ret = false;
                    }
                }
            }
            else
            {
                // Assign mode: every dropped object goes to the same item at insertOffset, so the
                // index has to name an existing item; the callers derive it from a hit on an item.
                foreach (TargetReferenceObject target in ddObject.Reference)
                {
                    object selItem = GetItems()[insertOffset];
                    IMonitorControl monObj = ((IMonitorControl)selItem);
                    ControlExpression expr = monObj.GetControlExpression();
                    // Only items whose control expression has the TALLY_MAP_OUTPUT style take
                    // parameters; for any other item an error box is shown once per dropped
                    // object.
                    if (expr != null && expr.GetStyleType() == ExpressionStyleType.TALLY_MAP_OUTPUT)
                    {
                        // After a parameter is accepted, the style parameters are reapplied, then
                        // propagated, then the raw expression is regenerated, so the expression
                        // text includes the new parameter. The configuration is pushed only once
                        // the parameter set is complete.
                        if (monObj.GetExpressionLevelParameters().AddParameterToTallyMapOutput(target, NodeName.ConvertFromDragDropType(target.type)))
                        {
                            monObj.ApplyPredefinedObjectParameters(monObj.GetMonitorControl());
                            monObj.GetMonitorControl().PropagateExpressionParameters();
                            ((IRawExpression)selItem).UpdateRawExpression();
                            monObj.GetExpressionLevelParameters().GetDescription();
                            if (monObj.GetExpressionLevelParameters().IsComplete())
                            {
                                frmTallySystem.mainFormControl.UpdateTSIConfiguration(selItem, "DragDropItemsToOutputAxis", 859);
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        frmTallySystem.mainFormControl.ShowMessageBox("Object assignment can only be done if output device is assigned a Tally Map Output style",
                                    "Assignment Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            // Every call that gets past the offset check leaves the flag in assign mode, so an
            // insert has to be requested again for the next drop.
            dragAndInsert = false;
            return ret;
        }




        /// <summary>
        /// Completes a drop. It maps the cursor as OnDragOver does, this time also removing the
        /// control's AutoScrollPosition. It then inserts or assigns outputs, or assigns objects to
        /// an input. Afterwards it clears the drag state, grows the parent scroll control by the
        /// change in axis size and repaints. A miss on either axis type only hides the drag-drop
        /// overlay and returns.
        /// </summary>
        public void OnDragDrop(DragEventArgs drgevent)
        {
            string[] formatArr = drgevent.Data.GetFormats();
            if (drgevent.Data.GetDataPresent(formatArr[0], false))
            
            {
                List<TreeNode> dataList = (List<TreeNode>)drgevent.Data.GetData(formatArr[0]);
                DragDropObject ddObject = frmTallySystem.mainFormControl.BuildDragDropRequest(dataList);
                Point coord = this._parentScrollControl.PointToClient(new Point(drgevent.X, drgevent.Y));
                // AutoScrollPosition is zero or negative once the control has scrolled, so
                // subtracting it adds the scrolled distance, just as subtracting scrollingOffset
                // does.
                coord.X += (this.Boundary.Left - this._parentTallyMapCtl.AutoScrollPosition.X + this.scrollingOffset.X * -1);
                coord.Y += (this.Boundary.Top - this._parentTallyMapCtl.AutoScrollPosition.Y + this.scrollingOffset.Y * -1);
                
                int hitPoint = GetHitPointIndex(coord);
                // Sizes before the drop; afterwards the parent grows by the difference. Example: a
                // vertical output axis that gains two items becomes 60 pixels taller, and its
                // scroll control grows with it.
                int oldWidth = this.Width;
                int oldHeight = this.Height;
                if (_ioType == IOType.OUTPUT)
                {
                    if (this._orientation == Orientation.HORIZONTAL)
                    {
                        if (hitPoint == -1)
                        {
                            this._parentScrollControl.ShowDragDropOverlay = false;
                            return;
                        }
                        else if (hitPoint == 0)
                        {
                            // A drop on the drop zone appends at the end in insert mode. On
                            // success the shape cache is rebuilt immediately instead of waiting
                            // for Paint's count check.
                            if (!this.InsertItemsToOutputAxis(GetItems().Count, ddObject))
                            {
                                frmTallySystem.mainFormControl.ShowMessageBox("One or more objects could not be assigned to the Output axis.\n" +
                                     "Only UMDs, GPI outputs, RCP LED outputs, Output Controls, and Sources are acceptable.", "Object Assignment Error",
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                BuildShapeCache(true);
                            }
                            draggingState = false;
                        }
                        else if (hitPoint > 0 && hitPoint <= GetItems().Count)
                        {
                            // A drop on an item slot: slot n is item n - 1. The mode, insert
                            // before that item or assign to it, is whatever dragAndInsert holds
                            // from the last paint.
                            DragDropItemsToOutputAxis(hitPoint - 1, ddObject);
                        }
                    }
                    else // = VERTICAL
                    {
                        // The vertical drop box is shifted by the axis position and the control's
                        // scroll, the same way coord was built above; a drop inside it appends.
                        Rectangle boxRect = new Rectangle(vertDragDropBoxRect.Location, vertDragDropBoxRect.Size);
                        boxRect.X += this.Left + -_parentTallyMapCtl.AutoScrollPosition.X;
                        boxRect.Y += this.Top + -_parentTallyMapCtl.AutoScrollPosition.Y;
                        if (boxRect.Contains(coord))
                        {
                            if (!this.InsertItemsToOutputAxis(GetItems().Count, ddObject))
                            {
                                frmTallySystem.mainFormControl.ShowMessageBox("One or more objects could not be assigned to the Output axis.\n" +
                                     "Only UMDs, GPI outputs, RCP LED outputs, Output Controls, and Sources are acceptable.", "Object Assignment Error",
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                BuildShapeCache(true);
                            }
                            draggingState = false;
                        }
                        else
                        {
                            // Outside the box the slot is an item index; a miss of -1 makes
                            // DragDropItemsToOutputAxis return false straight away.
                            DragDropItemsToOutputAxis(hitPoint, ddObject);
                        }
                    }
                    // A change in outputs changes the grid's extent, so the grid overlay is
                    // resized and the frozen-axis setting reapplied.
                    _parentTallyMapCtl.GetGridOverlay().UpdateGridDimensions();
                    _parentTallyMapCtl.FreezeAxis(_parentTallyMapCtl.FreezeAxisFlag);
                }
                else // INPUT
                {
                    // Input axis: if any dropped object is a display, GPI output or LED output,
                    // the whole drop is refused with a message and nothing is assigned.
                    if (hitPoint == -1)
                    {
                        this._parentScrollControl.ShowDragDropOverlay = false;
                        return;
                    }
                    else if (hitPoint >= 0 && hitPoint < GetItems().Count)
                    {
                        foreach (TargetReferenceObject target in ddObject.Reference)
                        {
                            if (target.type == DragDropObjectType.DISPLAY_UNIT ||
                                 target.type == DragDropObjectType.GPI_OUTPUTS ||
                                 target.type == DragDropObjectType.LED_OUTPUTS)
                            {
                                frmTallySystem.mainFormControl.ShowMessageBox("One or more selected drag and drop objects not accepted for Input objects.", "Object Assignment Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }
                        TallyMapInput itemInput = ((TallyMapInput)GetItems()[hitPoint]);

                        // One input name can have several TallyMapInput rows, one per output
                        // device type; OR-ing their bitmaps gives every type available for the
                        // name. The bits are 1 UMD, 2 GPI output, 4 RCP LED and 8 output control,
                        // matching the menu entries below.
                        int bitMap = 0;
                        foreach (TallyMapInput tmInput in _parentTallyMapCtl.TallyMap.GetTallyMapInputs())
                        {
                            if (tmInput.Name == itemInput.Name)
                            {
                                bitMap = bitMap | tmInput.OutputDeviceTypeBitmap;
                            }
                        }
                        if (bitMap > 0)
                        {
                            // Shifts right while more than one bit remains and ORs in the low bit
                            // each time, so the mask ends non-zero only when some bit below the
                            // highest is set, that is, when two or more types exist. Example: 5
                            // (binary 101) gives 1 and a menu is shown; 4 (binary 100) or 1 gives
                            // 0 and the single type is used.
                            int numBits = bitMap;
                            int bitMask = 0;
                            for (; numBits > 1; numBits = numBits >> 1)
                            {
                                bitMask = bitMask | (numBits & 1);
                            }
                            // Several types: the user picks one from a menu. The handlers read
                            // selectedTallyMapInput and assignObjects, which are stored just
                            // before the menu opens.
                            if (bitMask > 0)
                            {
                                // offer selection of at least two output types to assign the drag-and-drop object(s):
                                ContextMenuStrip quickMenu = new ContextMenuStrip();
                                quickMenu.Items.Add(new ToolStripMenuItem("Object Assignment to Tally Map Input: " + itemInput.Name));
                                quickMenu.Items.Add(new ToolStripSeparator());

                                if ((bitMap & 1) == 1)
                                {
                                    quickMenu.Items.Add(new ToolStripMenuItem("Assign object(s) for &UMD outputs", null, assignDragDrop_UMDOutputs, Keys.None));
                                }
                                if ((bitMap & 2) == 2)
                                {
                                    quickMenu.Items.Add(new ToolStripMenuItem("Assign object(s) for &GPI outputs", null, assignDragDrop_GPIOutputs, Keys.None));
                                }
                                if ((bitMap & 4) == 4)
                                {
                                    quickMenu.Items.Add(new ToolStripMenuItem("Assign object(s) for &LED RCP outputs", null, assignDragDrop_LEDOutputs, Keys.None));
                                }
                                if ((bitMap & 8) == 8)
                                {
                                    quickMenu.Items.Add(new ToolStripMenuItem("Assign object(s) for &Output Controls", null, assignDragDrop_OutputControls, Keys.None));
                                }
                                this.selectedTallyMapInput = itemInput;
                                this.assignObjects = ddObject;
                                quickMenu.Show(_parentTallyMapCtl, coord);
                            }
                            else
                            {
                                // only one selectable OPDevice Type, so assign the object(s) to that option
                                this.selectedTallyMapInput = itemInput;
                                // Single type: the one set bit is found by testing UMD, GPI, LED
                                // and output control in that order, and the objects are assigned
                                // straight away.
                                if ((bitMap & 1) == 1)
                                {
                                    AssignDragDropToInputAxis(ddObject, TallyMapInput.OPDeviceType.UMD_DEVICE);
                                }
                                else if ((bitMap & 2) == 2)
                                {
                                    AssignDragDropToInputAxis(ddObject, TallyMapInput.OPDeviceType.GPI_OUTPUT);
                                }
                                else if ((bitMap & 4) == 4)
                                {
                                    AssignDragDropToInputAxis(ddObject, TallyMapInput.OPDeviceType.LED_OUTPUT);
                                }
                                else if ((bitMap & 8) == 8)
                                {
                                    AssignDragDropToInputAxis(ddObject, TallyMapInput.OPDeviceType.OUTPUT_CTRL);
                                }
                            }
                        }
                    }
                }
                // Reached after every handled drop on either axis, including an input drop that
                // only opened a menu; the menu's later work does not use this drag state.
                draggingState = false;
                dragOverItem = null;
                draggedObject = null;
                mouseOverDragDropOverlay = false;
                Unhighlight();
                // Width and Height are recomputed from the new item count. A horizontal axis can
                // only change Width and a vertical one only Height.
                this._parentScrollControl.Width += (this.Width - oldWidth);
                this._parentScrollControl.Height += (this.Height - oldHeight);
                _parentTallyMapCtl.UpdateTotalControlSize();
                this._parentTallyMapCtl.Refresh();
            }
            // Hides the overlay for drops that reach the end; the miss branches hide it themselves
            // before returning.
            this._parentScrollControl.ShowDragDropOverlay = false;
        }

        public void OnMouseMove(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Handlers for the device-type menu opened after an input drop; each passes the stored
        /// assignObjects along with its own type.
        /// </summary>
        private void assignDragDrop_UMDOutputs(object sender, EventArgs e)
        {
            AssignDragDropToInputAxis(assignObjects, TallyMapInput.OPDeviceType.UMD_DEVICE);
        }

        private void assignDragDrop_GPIOutputs(object sender, EventArgs e)
        {
            AssignDragDropToInputAxis(assignObjects, TallyMapInput.OPDeviceType.GPI_OUTPUT);
        }

        private void assignDragDrop_LEDOutputs(object sender, EventArgs e)
        {
            AssignDragDropToInputAxis(assignObjects, TallyMapInput.OPDeviceType.LED_OUTPUT);
        }

        private void assignDragDrop_OutputControls(object sender, EventArgs e)
        {
            AssignDragDropToInputAxis(assignObjects, TallyMapInput.OPDeviceType.OUTPUT_CTRL);
        }

        /// <summary>
        /// Stores the type and the objects for the follow-up handlers. With more than one object,
        /// it asks whether they all go to this input or one each to consecutive inputs; a single
        /// object goes straight to this input.
        /// </summary>
        private void AssignDragDropToInputAxis(DragDropObject ddObject, TallyMapInput.OPDeviceType deviceType)
        {
            assignDeviceType = deviceType;
            assignObjects = ddObject;
            if (ddObject.ObjectCount > 1)
            {
                // ask to assign all to this item
                ContextMenuStrip quickMenu = new ContextMenuStrip();
                quickMenu.Items.Add(new ToolStripMenuItem("Assign all selected items to this input only", null, AssignToSingle_TallyMapInput, Keys.None));
                quickMenu.Items.Add(new ToolStripMenuItem("Assign each selected item to an individual input", null, AssignToEach_TallyMapInput, Keys.None));
                Point pt = _parentTallyMapCtl.GetVirtualMouseLocation(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y);
                quickMenu.Show(System.Windows.Forms.Control.MousePosition); 
            }
            else
            {
                AssignToSingle_TallyMapInput(this, null);
            }
        }

        /// <summary>
        /// Adds every stored object to the TallyMapInput row that has the selected input's name and
        /// the chosen device type. When no row of that type exists, nothing happens.
        /// </summary>
        private void AssignToSingle_TallyMapInput(object sender, EventArgs e)
        {
            TallyMapInput input = this.selectedTallyMapInput;
            DragDropObject ddObject = this.assignObjects;
            TallyMapInput.OPDeviceType deviceType = this.assignDeviceType;

            TallyMapInput existingInput = this.selectedTallyMapInput.TallyMap.FindTallyMapInput(this.selectedTallyMapInput.Name, deviceType);
            if (existingInput != null)
            {
                // A row without a style first gets the default expression for the type of the
                // first dropped object. If no default is configured, an error is shown and nothing
                // is assigned.
                if (String.IsNullOrEmpty(existingInput.ControlStyleName))
                {
                    ControlExpression expr = null;
                    if (deviceType == TallyMapInput.OPDeviceType.UMD_DEVICE)
                    {
                        expr = Tables.GetDefaultUMDExpression(ddObject[0].type);
                    }
                    else if (deviceType == TallyMapInput.OPDeviceType.GPI_OUTPUT)
                    {
                        expr = Tables.GetDefaultGPIExpression(ddObject[0].type);
                    }
                    else if (deviceType == TallyMapInput.OPDeviceType.LED_OUTPUT)
                    {
                        expr = Tables.GetDefaultLEDExpression(ddObject[0].type);
                    }
                    else if (deviceType == TallyMapInput.OPDeviceType.OUTPUT_CTRL)
                    {
                        expr = Tables.GetDefaultOutputControlExpression(ddObject[0].type);
                    }
                    if (expr == null)
                    {
                        frmTallySystem.mainFormControl.ShowMessageBox("No Default expression was selected in the Tally Logic expression tables for handling the drag-and-drop item(s)", "Drag-and-Drop Assignment Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else
                    {
                        existingInput.ControlStyleName = expr.Name;
                        existingInput.ApplyPredefinedObjectParameters(existingInput.GetMonitorControl());
                        existingInput.UpdateRawExpression();
                    }
                }
                // All objects go to the one row. The style parameters are then reapplied and
                // propagated, and the raw expression is regenerated, so the expression includes
                // the new parameters.
                foreach (TargetReferenceObject target in ddObject.Reference)
                {
                    existingInput.GetMonitorControl().AddParameter(target, NodeName.ConvertFromDragDropType(target.type));
                }
                existingInput.ApplyPredefinedObjectParameters(existingInput.GetMonitorControl());
                existingInput.GetMonitorControl().PropagateExpressionParameters();
                existingInput.UpdateRawExpression();
                // Each device type keeps its output rows in different tables: a single list for
                // UMDs and for output controls, and one list per GPI unit or per control panel for
                // GPI and LED outputs. Every row that references this input is refreshed.
                if (deviceType == TallyMapInput.OPDeviceType.UMD_DEVICE)
                {
                    UpdateTSIRowsContainingTallyMapInputObject(Tables.umdDeviceList, existingInput);
                }
                else if (deviceType == TallyMapInput.OPDeviceType.GPI_OUTPUT)
                {
                    foreach (GPIOutputUnit unit in Tables.gpiOutList)
                    {
                        UpdateTSIRowsContainingTallyMapInputObject(unit.GPIOutput, existingInput);
                    }
                }
                else if (deviceType == TallyMapInput.OPDeviceType.LED_OUTPUT)
                {
                    foreach (CPanel panel in Tables.controlPanelList)
                    {
                        UpdateTSIRowsContainingTallyMapInputObject(panel.PanelLEDs, existingInput);
                    }
                }
                else if (deviceType == TallyMapInput.OPDeviceType.OUTPUT_CTRL)
                {
                    UpdateTSIRowsContainingTallyMapInputObject(Tables.destList, existingInput); 
                }
                // The session is marked modified only when a row of the chosen type exists for the
                // input.
                frmTallySystem.SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// Spreads the dropped objects one per input along the input axis, starting at the selected
        /// input and continuing with the inputs after it in axis order. Example: three objects
        /// dropped on the input at index 4 go to inputs 4, 5 and 6, stopping early if the axis
        /// ends.
        /// </summary>
        private void AssignToEach_TallyMapInput(object sender, EventArgs e)
        {
            TallyMapAxisOverlay inputAxis = this.selectedTallyMapInput.TallyMap.GetTallyMapControl().GetInputAxisOverlay();
            IList itemList = inputAxis.GetItems();
            TallyMapInput input;
            DragDropObject ddObject = this.assignObjects;
            TallyMapInput.OPDeviceType deviceType = this.assignDeviceType;
            int numAssignItems = this.assignObjects.ObjectCount;
            int ddIndex = 0;
            int itemIndex = -1;

            // find starting index:
            for (int i = 0; i < itemList.Count; i++)
            {
                if (itemList[i] == this.selectedTallyMapInput)
                {
                    itemIndex = i;
                    break;
                }
            }

            // assign desired number of assign objects for the selected input and the ones
            // that follow in the same grid vertical list (1:1 assignment):
            if (itemIndex > -1)
            {
                // numAssignItems becomes the exclusive end index, the start index plus the object
                // count.
                numAssignItems += itemIndex;
                for (; itemIndex < itemList.Count; itemIndex++)
                {
                    if (itemIndex >= numAssignItems)
                    {
                        break;
                    }
                    input = (TallyMapInput)inputAxis.GetItems()[itemIndex];
                    TallyMapInput existingInput = this.selectedTallyMapInput.TallyMap.FindTallyMapInput(input.Name, deviceType);
                    // An input without a row of the chosen type is passed over without using an
                    // object, and the index range stays fixed. A skipped input therefore leaves
                    // the last objects unassigned. Example: two objects from index 4 where input 5
                    // has no row: input 4 gets the first object and the second is not used.
                    if (existingInput != null)
                    {
                        if (String.IsNullOrEmpty(existingInput.ControlStyleName))
                        {
                            ControlExpression expr = null;
                            if (deviceType == TallyMapInput.OPDeviceType.UMD_DEVICE)
                            {
                                expr = Tables.GetDefaultUMDExpression(ddObject[ddIndex].type);
                            }
                            else if (deviceType == TallyMapInput.OPDeviceType.GPI_OUTPUT)
                            {
                                expr = Tables.GetDefaultGPIExpression(ddObject[ddIndex].type);
                            }
                            else if (deviceType == TallyMapInput.OPDeviceType.LED_OUTPUT)
                            {
                                expr = Tables.GetDefaultLEDExpression(ddObject[ddIndex].type);
                            }
                            else if (deviceType == TallyMapInput.OPDeviceType.OUTPUT_CTRL)
                            {
                                expr = Tables.GetDefaultOutputControlExpression(ddObject[ddIndex].type);
                            }
                            if (expr == null)
                            {
                                frmTallySystem.mainFormControl.ShowMessageBox("No Default expression was selected in the Tally Logic expression tables for handling the drag-and-drop item(s)", "Drag-and-Drop Assignment Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            else
                            {
                                existingInput.ControlStyleName = expr.Name;
                                existingInput.ApplyPredefinedObjectParameters(existingInput.GetMonitorControl());
                                existingInput.UpdateRawExpression();
                            }
                        }
                        // ddIndex advances only after an assignment, which keeps the objects in
                        // drop order across the inputs that take one.
                        existingInput.GetMonitorControl().AddParameter(ddObject.Reference[ddIndex], NodeName.ConvertFromDragDropType(ddObject.Reference[ddIndex].type));
                        ddIndex++;
                        existingInput.ApplyPredefinedObjectParameters(existingInput.GetMonitorControl());
                        existingInput.GetMonitorControl().PropagateExpressionParameters();
                        existingInput.UpdateRawExpression();
                        UpdateTSIRowsContainingTallyMapInputObject(deviceType, existingInput);
                        frmTallySystem.SetModifiedSession(true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a device type to the output tables that can reference tally map inputs of that
        /// type, and refreshes the matching rows in each.
        /// </summary>
        private void UpdateTSIRowsContainingTallyMapInputObject(TallyMapInput.OPDeviceType deviceType, TallyMapInput selectedTallyMapInput)
        {
            if (deviceType == TallyMapInput.OPDeviceType.UMD_DEVICE)
            {
                UpdateTSIRowsContainingTallyMapInputObject(Tables.umdDeviceList, selectedTallyMapInput);
            }
            else if (deviceType == TallyMapInput.OPDeviceType.GPI_OUTPUT)
            {
                foreach (GPIOutputUnit unit in Tables.gpiOutList)
                {
                    UpdateTSIRowsContainingTallyMapInputObject(unit.GPIOutput, selectedTallyMapInput);
                }
            }
            else if (deviceType == TallyMapInput.OPDeviceType.LED_OUTPUT)
            {
                foreach (CPanel panel in Tables.controlPanelList)
                {
                    UpdateTSIRowsContainingTallyMapInputObject(panel.PanelLEDs, selectedTallyMapInput);
                }
            }
            else if (deviceType == TallyMapInput.OPDeviceType.OUTPUT_CTRL)
            {
                UpdateTSIRowsContainingTallyMapInputObject(Tables.destList, selectedTallyMapInput);
            }
        }

        /// <summary>
        /// For each row, looks for a parameter whose associated input object is a
        /// TallyMapInputParameterObject pointing at this exact TallyMapInput instance. On the first
        /// match the row's description is regenerated and its configuration pushed, then the row is
        /// left, so a row is updated once however many of its parameters match.
        /// </summary>
        private void UpdateTSIRowsContainingTallyMapInputObject(IList table, TallyMapInput paramObject)
        {
            foreach (object item in table)
            {
                foreach (ParameterStructure p in ((IMonitorControl)item).GetExpressionLevelParameters().GetParameterList())
                {
                    if (p.GetAssociatedInputParameter() != null && p.GetAssociatedInputParameter().objectReference is TallyMapInputParameterObject
                        && ((TallyMapInputParameterObject)p.GetAssociatedInputParameter().objectReference).TallyMapInput == paramObject)
                    {
                        ((IMonitorControl)item).GetExpressionLevelParameters().GetDescription();  // update parameters
                        frmTallySystem.mainFormControl.UpdateTSIConfiguration(item, "UpdateTSIRowsContainingTallyMapInputObject", 1309);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Label menu handlers: each sets how the right-clicked input's label is produced, then
        /// clears the selection that was made when the menu opened.
        /// </summary>
        private void SetTallyMapInputLabel_InputName(object sender, EventArgs e)
        {
            SetTallyMapInputLabel(this.selectedTallyMapInput.Name, TallyMapControl.InputLabelingType.FROM_NAME);
            Unselect();
        }

        private void SetTallyMapInputLabel_UMD(object sender, EventArgs e)
        {
            SetTallyMapInputLabel(this.selectedTallyMapInput.Name, TallyMapControl.InputLabelingType.FROM_USER_FOR_UMD);
            Unselect();
        }

        private void SetTallyMapInputLabel_GPIOutput(object sender, EventArgs e)
        {
            SetTallyMapInputLabel(this.selectedTallyMapInput.Name, TallyMapControl.InputLabelingType.FROM_USER_FOR_GPI);
            Unselect();
        }

        private void SetTallyMapInputLabel_LEDOutput(object sender, EventArgs e)
        {
            SetTallyMapInputLabel(this.selectedTallyMapInput.Name, TallyMapControl.InputLabelingType.FROM_USER_FOR_RCP);
            Unselect();
        }

        private void SetTallyMapInputLabel_OutputControl(object sender, EventArgs e)
        {
            SetTallyMapInputLabel(this.selectedTallyMapInput.Name, TallyMapControl.InputLabelingType.FROM_USER_FOR_OUTPUT_CTRL);
            Unselect();
        }

        /// <summary>
        /// Changes the first labeling entry with this input name; an input without an entry is left
        /// alone. Invalidate makes the control repaint, and GetTallyMapInputDisplayedText then
        /// applies the new label type.
        /// </summary>
        private void SetTallyMapInputLabel(String inputName, TallyMapControl.InputLabelingType labelType)
        {
            List<TallyMapControl.InputAxisLabeling> inputLabelingTable = _parentTallyMapCtl.GetInputLabelingTable();
            foreach (TallyMapControl.InputAxisLabeling label in inputLabelingTable)
            {
                if (label.InputName == inputName)
                {
                    label._labelType = labelType;
                    _parentTallyMapCtl.Invalidate();
                    return;
                }
            }
        }

        /// <summary>
        /// Selects every item through one range from the first to the last index; on an empty axis
        /// nothing happens.
        /// </summary>
        private void SelectAllItems(object sender, EventArgs e)
        {
            if (this.GetItems().Count > 0)
            {
                this.SelectItemRange(0, GetItems().Count - 1);
            }
        }

        /// <summary>
        /// Removes every selected output. Each item's style parameters are restored before removal,
        /// keeping the item's assignments for a later re-add. The grid, the scroll control and the
        /// opposite axis's arrows are then brought into line with the shorter axis.
        /// </summary>
        private void RemoveSelectedOutputItems(object sender, EventArgs e)
        {
            if (this.selectedItems.Count > 0)
            {
                frmTallySystem.SetModifiedSession(true, false);
            }
            for (int i = 0; i < selectedItems.Count; i++)
            {
                // Reads index 0 on every pass: i-- makes the loop's i++ come back to 0, and
                // UnselectSingleItem shrinks the list, so the loop ends when the selection is
                // empty. Example: with three selected items it runs three times, each time reading
                // selectedItems[0].
                object removeTallyMapInput = selectedItems[i--];
                UnselectSingleItem(removeTallyMapInput);
                ((IMonitorControl)removeTallyMapInput).RestoreStyleParameters();    // restore parameters but do not destroy them...if they are re-added later, it will remain intact
                RemoveItem(removeTallyMapInput);
            }
            _parentTallyMapCtl.GetGridOverlay().Unselect();
            _parentTallyMapCtl.GetGridOverlay().UpdateGridDimensions();
            _parentTallyMapCtl.FreezeAxis(_parentTallyMapCtl.FreezeAxisFlag);

            // The scroll control takes the new axis length, then the axis is scrolled to the
            // grid's current scroll value so axis and grid stay aligned.
            if (_orientation == Orientation.HORIZONTAL)
            {
                _parentScrollControl.Width = Width;
                _parentScrollControl.MoveHorizontalScroll(_parentTallyMapCtl.GridControl.HorizontalScroll.Value);
            }
            else
            {
                _parentScrollControl.Height = Height;
                _parentScrollControl.MoveVerticalScroll(_parentTallyMapCtl.GridControl.VerticalScroll.Value);
            }

            // When the grid has no width or no height left, the scroll arrows for that direction
            // on the other axis are turned off.
            if (_parentTallyMapCtl.GetGridOverlay().Width == 0)
            {
                if (_ioType == IOType.INPUT)
                {
                    _parentTallyMapCtl.GetOutputAxisOverlay().ShowScrollLeftArrows = false;
                }
                else
                {
                    _parentTallyMapCtl.GetInputAxisOverlay().ShowScrollLeftArrows = false;
                }
            }

            if (_parentTallyMapCtl.GetGridOverlay().Height == 0)
            {
                if (_ioType == IOType.INPUT)
                {
                    _parentTallyMapCtl.GetOutputAxisOverlay().ShowScrollUpArrows = false;
                }
                else
                {
                    _parentTallyMapCtl.GetInputAxisOverlay().ShowScrollUpArrows = false;
                }
            }

            _parentTallyMapCtl.GridControl.Refresh();
            _parentTallyMapCtl.Refresh();
        }

        /// <summary>
        /// Handlers for the Unassign submenu; each removes the assignments of one device type from
        /// the selected inputs.
        /// </summary>
        private void UnassignInputParameter_UMD(object sender, EventArgs e)
        {
            UnassignTallyMapInputParameters(TallyMapInput.OPDeviceType.UMD_DEVICE);
        }

        private void UnassignInputParameter_GPIOutput(object sender, EventArgs e)
        {
            UnassignTallyMapInputParameters(TallyMapInput.OPDeviceType.GPI_OUTPUT);
        }

        private void UnassignInputParameter_LEDOutput(object sender, EventArgs e)
        {
            UnassignTallyMapInputParameters(TallyMapInput.OPDeviceType.LED_OUTPUT);
        }

        private void UnassignInputParameter_OutputControl(object sender, EventArgs e)
        {
            UnassignTallyMapInputParameters(TallyMapInput.OPDeviceType.OUTPUT_CTRL);
        }

        /// <summary>
        /// For each selected input, finds its row for the device type and removes every parameter
        /// except label parameters, regenerating the expression after each removal. Rows are
        /// refreshed and the session marked modified only when something was removed, and inputs
        /// without a row of that type are skipped.
        /// </summary>
        private void UnassignTallyMapInputParameters(TallyMapInput.OPDeviceType deviceType)
        {
            bool hasChanged;
            for (int i = 0; i < selectedItems.Count; i++)
            {
                TallyMapInput unassignTallyMapInput = ((TallyMapInput)selectedItems[i]);
                hasChanged = false;
                unassignTallyMapInput = unassignTallyMapInput.TallyMap.FindTallyMapInput(unassignTallyMapInput.Name, deviceType);
                if (unassignTallyMapInput != null)
                {
                    for (int j = 0; j < unassignTallyMapInput.GetMonitorControl().GetExpressionLevelParameters().GetParameterList().Count; j++)
                    {
                        ParameterStructure paramObj = unassignTallyMapInput.GetMonitorControl().GetExpressionLevelParameters().GetParameterList()[j];
                        if (!paramObj.ParameterName.StartsWith("%"))       // do not delete "%label" parameters
                        {
                            unassignTallyMapInput.GetMonitorControl().GetExpressionLevelParameters().RemoveParameter(paramObj.ParameterName);
                            unassignTallyMapInput.GetMonitorControl().PropagateExpressionParameters();
                            unassignTallyMapInput.UpdateRawExpression();
                            hasChanged = true;
                            // RemoveParameter shortens the list the loop reads, so j steps back to
                            // re-examine the element that moved into slot j. Example: for [%label,
                            // A, B], j = 1 removes A, B moves to slot 1, and j returns to 1 to
                            // remove B.
                            j--;
                        }
                    }
                    if (hasChanged)
                    {
                        UpdateTSIRowsContainingTallyMapInputObject(deviceType, unassignTallyMapInput);
                        frmTallySystem.SetModifiedSession(true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the table that holds the first selected item and moves the grid's current cell to
        /// that item's row. Each item type chooses its grid and its navigation target; an item of
        /// none of these types changes nothing.
        /// </summary>
        private void ViewTableEntry(object sender, EventArgs e)
        {
            DynamicTableGridView gridView = null;
            object item = this.selectedItems[0];
            if (item is TallyMapInput)
            {
                gridView = frmTallySystem.GetGridView(GridType.TALLY_MAP_INPUTS);
                if (((TallyMapInput)item).TallyMap != null)
                {
                    // perform unfiltered search by clearing any search filters and searching by name
                    frmTallySystem.mainFormControl.NavigateToTable(TableType.TALLY_MAP_INPUTS, ((TallyMapInput)item).TallyMap.Name, true);
                }
            }
            else if (item is UMDDevice)
            {
                gridView = frmTallySystem.GetGridView(GridType.UMD_DEVICE);
                frmTallySystem.mainFormControl.NavigateToTable(TableType.DISPLAYS, null, true);
            }
            else if (item is StatusIndicatorOutputs)
            {
                gridView = frmTallySystem.GetGridView(GridType.GPI_OUTPUT);
                if (item is GPIOutput)
                { 
                    if (((GPIOutput)item).GPIOutputUnit != null)
                    {
                        frmTallySystem.mainFormControl.NavigateToTable(TableType.GPI_OUTPUTS, ((GPIOutput)item).GPIOutputUnit.Name, true);
                    }
                }
                else if (item is CPanelLED)
                {
                    if (((CPanelLED)item).ControlPanel != null)
                    {
                        frmTallySystem.mainFormControl.NavigateToTable(TableType.LED_OUTPUTS, ((CPanelLED)item).ControlPanel.Name, true);
                    }
                }
            }
            else if (item is Destination)
            {
                gridView = frmTallySystem.GetGridView(GridType.DESTINATION);
                frmTallySystem.mainFormControl.NavigateToTable(TableType.DESTINATIONS, null, true);
            }

            // Full-screen, pan and flipped layouts are switched off before the table is shown, and
            // the toolbar buttons are updated to the new flags.
            if (gridView != null)
            {
                _parentTallyMapCtl.FullScreenLayout = false;
                _parentTallyMapCtl.PanLayout = false;
                _parentTallyMapCtl.FlipAxisLayout = false;
                frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip().SetFullScreenButtonCheckState(_parentTallyMapCtl.FullScreenLayout);
                frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip().SetPanLayoutButtonCheckState(_parentTallyMapCtl.PanLayout);
                frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip().UpdateSwapAxisButtonImage(_parentTallyMapCtl.FlipAxisLayout);
                frmTallySystem.mainFormControl.GetTallyMapLayoutEditorControlStrip().UpdateFreezeAxisButtonImage(_parentTallyMapCtl.FreezeAxisFlag);
                // The grid's key index maps primary keys to row numbers. The cell moves only when
                // the key is indexed and the row is within RowCount, so a stale index entry is
                // skipped.
                if (gridView.keyIndexHashTable.ContainsKey(((ITableEntry)item).PrimaryKey))
                {
                    int rowIndex = (int)gridView.keyIndexHashTable[((ITableEntry)item).PrimaryKey];
                    if (rowIndex < gridView.RowCount)
                    {
                        gridView.CurrentCell = gridView[gridView._mappedColumn.ToIdx(0), rowIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Shows the parameter dialog modally for the first selected item. After it closes, the
        /// item's description and raw expression are refreshed from the possibly edited parameters.
        /// </summary>
        private void ViewAssignedParameters(object sender, EventArgs e)
        {
            object item = this.selectedItems[0];
            IMonitorControl monitorControl = (IMonitorControl)item;
            frmDEParameterMgr frm = new frmDEParameterMgr(false);
            frm.SetDescriptiveExpression(monitorControl.GetControlExpression(), monitorControl.GetExpressionLevelParameters());
            frm.ShowDialog();

            // must do these steps to make sure icon is displayed properly:
            if (monitorControl.GetControlExpression() != null)
            {
                monitorControl.ControlDescription = monitorControl.GetControlExpression().Description;
            }
            ((IRawExpression)item).UpdateRawExpression();

            monitorControl.GetExpressionLevelParameters().GetDescription();
        }

        /// <summary>
        /// Sets the tally area named by the clicked menu entry on the selected items. Only items of
        /// exactly the first item's runtime type change, so in a mixed selection the items of other
        /// types keep their area.
        /// </summary>
        private void SetTallyAreaInTallyMap(object sender, EventArgs e)
        {
            ToolStripMenuItem mnu = (ToolStripMenuItem)sender;
            foreach (object item in this.selectedItems)
            {
                if (item.GetType() == this.selectedItems[0].GetType()) // restrict to same type of objects for consistency
                {
                    ((StatusIndicatorOutputs)item).TallyArea = mnu.Text;
                }
            }
        }

        /// <summary>
        /// Applies the style named by the clicked entry to the selected items of the first item's
        /// type. It skips items with no parameter tied to a tally map input, and updates each
        /// remaining item once, after its first matching parameter.
        /// </summary>
        private void SetTallyMapStyle(object sender, EventArgs e)
        {
            ToolStripMenuItem mnu = (ToolStripMenuItem)sender;
            foreach (object item in this.selectedItems)
            {
                if (item.GetType() == this.selectedItems[0].GetType()) // restrict to same type of objects for consistency
                {
                    foreach (ParameterStructure p in ((IMonitorControl)item).GetExpressionLevelParameters().GetParameterList())
                    {
                        InputParameter input = p.GetAssociatedInputParameter();
                        if (input != null && input.objectReference is TallyMapInputParameterObject)
                        {
                            ((IMonitorControl)item).ControlStyleName = mnu.Text;
                            ((IMonitorControl)item).ApplyPredefinedObjectParameters(((IMonitorControl)item).GetMonitorControl());
                            ((IMonitorControl)item).GetMonitorControl().PropagateExpressionParameters();
                            ((IMonitorControl)item).GetMonitorControl().GetExpressionLevelParameters().GetDescription();
                            ((IRawExpression)item).UpdateRawExpression();
                            frmTallySystem.mainFormControl.UpdateTSIConfiguration(item, "SetTallyMapStyle", 1635);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A left double-click on an item opens its parameter dialog. The flow is the same as
        /// ViewAssignedParameters, but for the clicked item rather than the selection.
        /// </summary>
        public void OnMouseDoubleClick(MouseEventArgs e)
        {
            // The virtual mouse location is shifted by the axis position, the control's
            // AutoScrollPosition and the negated scroll offset; GetHitPointIndex then removes Left
            // and Top again.
            Point mouseAction = _parentTallyMapCtl.GetVirtualMouseLocation(e);
            mouseAction.X += (this.Boundary.Left + _parentTallyMapCtl.AutoScrollPosition.X + this.scrollingOffset.X * -1);
            mouseAction.Y += (this.Boundary.Top + _parentTallyMapCtl.AutoScrollPosition.Y + this.scrollingOffset.Y * -1);
            // As in the click and press handlers, only the horizontal output axis reserves slot 0.
            int deltaOffset = (_ioType == IOType.OUTPUT && _orientation == Orientation.HORIZONTAL ? 1 : 0);
            int hitPoint = GetHitPointIndex(mouseAction);
            if (hitPoint >= deltaOffset && hitPoint - deltaOffset < GetItems().Count)
            {
                if (e.Button == MouseButtons.Left)
                {
                    IMonitorControl monitorControl = (IMonitorControl)GetItems()[hitPoint - deltaOffset];
                    frmDEParameterMgr frm = new frmDEParameterMgr(false);
                    frm.SetDescriptiveExpression(monitorControl.GetControlExpression(), monitorControl.GetExpressionLevelParameters());
                    frm.ShowDialog();

                    // must do these steps to make sure icon is displayed properly:
                    if (monitorControl.GetControlExpression() != null)
                    {
                        monitorControl.ControlDescription = monitorControl.GetControlExpression().Description;
                    }
                    ((IRawExpression)GetItems()[hitPoint - deltaOffset]).UpdateRawExpression();

                    monitorControl.GetExpressionLevelParameters().GetDescription();
                }
            }
        }

        /// <summary>
        /// A right-click on an item builds and shows a context menu for an input or for an output
        /// selection. A click of any button that hits no item clears the selection.
        /// </summary>
        public void OnMouseClick(MouseEventArgs e) 
        {
            Point mouseAction = _parentTallyMapCtl.GetVirtualMouseLocation(e);
            mouseAction.X += (this.Boundary.Left + _parentTallyMapCtl.AutoScrollPosition.X + this.scrollingOffset.X * -1);
            mouseAction.Y += (this.Boundary.Top + _parentTallyMapCtl.AutoScrollPosition.Y + this.scrollingOffset.Y * -1);
            int deltaOffset = (_ioType == IOType.OUTPUT && _orientation == Orientation.HORIZONTAL ? 1 : 0);
            int hitPoint = GetHitPointIndex(mouseAction);
            if (hitPoint >= deltaOffset && hitPoint - deltaOffset < GetItems().Count)
            {
                // right-clicked item
                if (e.Button == MouseButtons.Right)
                {
                    // Input menu: the item is selected first so that the unassign handlers, which
                    // read selectedItems, act on it. The label handlers use selectedTallyMapInput.
                    if (this._ioType == IOType.INPUT)
                    {
                        SelectSingleItem(hitPoint - deltaOffset);
                        ToolStripMenuItem mnuInputName = new ToolStripMenuItem("&Tally map input name", null, SetTallyMapInputLabel_InputName, Keys.None);
                        ToolStripMenuItem mnuUMD = new ToolStripMenuItem("User-defined label for &UMDs", null, SetTallyMapInputLabel_UMD, Keys.None);
                        ToolStripMenuItem mnuGPI = new ToolStripMenuItem("User-defined label for &GPI Outputs", null, SetTallyMapInputLabel_GPIOutput, Keys.None);
                        ToolStripMenuItem mnuLED = new ToolStripMenuItem("User-defined label for &RCP LED Outputs", null, SetTallyMapInputLabel_LEDOutput, Keys.None);
                        ToolStripMenuItem mnuOutputCtrl = new ToolStripMenuItem("User-defined label for &Output Controls", null, SetTallyMapInputLabel_OutputControl, Keys.None);
                        // The array order has to match the numeric values of InputLabelingType,
                        // because the current label type is cast to an int and used as an index
                        // into this array to check one entry.
                        ToolStripMenuItem[] mnuLabelOptions = { mnuInputName, mnuUMD, mnuGPI, mnuLED, mnuOutputCtrl };

                        ToolStripMenuItem mnuUnassignUMD = new ToolStripMenuItem("from &UMDs", null, UnassignInputParameter_UMD, Keys.None);
                        ToolStripMenuItem mnuUnassignGPI = new ToolStripMenuItem("from &GPI Outputs", null, UnassignInputParameter_GPIOutput, Keys.None);
                        ToolStripMenuItem mnuUnassignLED = new ToolStripMenuItem("from &RCP LED Outputs", null, UnassignInputParameter_LEDOutput, Keys.None);
                        ToolStripMenuItem mnuUnassignOutputControls = new ToolStripMenuItem("from &Output Controls", null, UnassignInputParameter_OutputControl, Keys.None);
                        ToolStripMenuItem[] mnuUnassignOptions = { mnuUnassignUMD, mnuUnassignGPI, mnuUnassignLED, mnuUnassignOutputControls };

                        // determine the TallyMapInput item based on the virtual location, and then the globally selected TallyMap's set of items
                        this.selectedTallyMapInput = ((TallyMapInput)GetItems()[hitPoint - deltaOffset]);
                        rightClickMenu = new ContextMenuStrip();
                        rightClickMenu.Closing += new ToolStripDropDownClosingEventHandler(rightClickMenu_Closing);
                        rightClickMenu.Items.Add(new ToolStripMenuItem("Tally Map Input: " + this.selectedTallyMapInput.Name));
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        rightClickMenu.Items.Add(new ToolStripMenuItem("&Displayed Label", null, mnuLabelOptions));
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        List<TallyMapControl.InputAxisLabeling> inputLabelingTable = _parentTallyMapCtl.GetInputLabelingTable();
                        rightClickMenu.Items.Add(new ToolStripMenuItem("&View Table Entry", null, ViewTableEntry));
                        rightClickMenu.Items.Add(new ToolStripMenuItem("View Assigned &Parameters", null, ViewAssignedParameters));
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        rightClickMenu.Items.Add(new ToolStripMenuItem("&Unassign Input Object(s)", null, mnuUnassignOptions));
                        // Checks the label option that matches the input's labeling entry; an
                        // input without an entry shows none checked.
                        for (int i = 0; i < inputLabelingTable.Count; i++)
                        {
                            TallyMapControl.InputAxisLabeling inputLabeling = inputLabelingTable[i];
                            if (inputLabeling.InputName == this.selectedTallyMapInput.Name)
                            {
                                mnuLabelOptions[(int)inputLabeling._labelType].Checked = true;
                                break;
                            }
                        }
                        if (_parentScrollControl != null)
                        {
                            rightClickMenu.Show(_parentScrollControl, e.Location);
                        }
                    }
                    else
                    {
                        // select if not already selected:
                        if (this.selectedItems.Count > 0)
                        {
                            // Output menu: right-clicking inside an existing selection keeps it,
                            // so the menu acts on all selected items; right-clicking elsewhere
                            // selects only the clicked item.
                            if (!this.selectedItems.Contains(GetItems()[hitPoint - deltaOffset]))
                            {
                                SelectSingleItem(hitPoint - deltaOffset);
                            }
                        }
                        else
                        {
                            SelectSingleItem(hitPoint - deltaOffset);
                        }

                        Object item = GetItems()[hitPoint - deltaOffset];
                        rightClickMenu = new ContextMenuStrip();
                        String itemList = "";
                        foreach (ITableEntry itm in this.selectedItems)
                        {
                            if (itemList.Length > 0) itemList += ", ";
                            itemList += itm.DisplayedName;
                        }
                        // Example: "CAM1, CAM2, CAM3, CAM4, CAM5" becomes "CAM1, CAM2, CAM3, CAM4,
                        // C...".
                        if (itemList.Length > 25) itemList = itemList.Substring(0, 25) + "...";

                        // all possible tally map output controls
                        ToolStripMenuItem mnuChangeTallyStyle = new ToolStripMenuItem("&Change Existing Tally Map Style");
                        // The style list comes from the expression table for the first selected
                        // item's type. Other selected types still count in the header, but
                        // SetTallyMapStyle changes only items of the first type.
                        if (this.selectedItems[0] is UMDDevice)
                        {
                            foreach (UMDControlExpression exp in Tables.umdControlExpList)
                            {
                                mnuChangeTallyStyle.DropDownItems.Add(exp.Name, null, SetTallyMapStyle);
                            }
                        }
                        else if (this.selectedItems[0] is GPIOutput)
                        {
                            foreach (GPIOutputControlExpression exp in Tables.gpiControlExpList)
                            {
                                mnuChangeTallyStyle.DropDownItems.Add(exp.Name, null, SetTallyMapStyle);
                            }
                        }
                        else if (this.selectedItems[0] is CPanelLED)
                        {
                            foreach (LEDControlExpression exp in Tables.LEDControlExpList)
                            {
                                mnuChangeTallyStyle.DropDownItems.Add(exp.Name, null, SetTallyMapStyle);
                            }
                        } else if (this.selectedItems[0] is Destination)
                        {
                            foreach (ControlExpression exp in Tables.outputControlExpList.GetUnfilteredList())
                            {
                                mnuChangeTallyStyle.DropDownItems.Add(exp.Name, null, SetTallyMapStyle);
                            }
                        }

                        // Item positions relied on below: 0 count, 1 names, 2 separator, 3 View
                        // Table Entry, 4 View Assigned Parameters, 5 separator, 6 style submenu.
                        // Reordering these lines changes what the Items[3], Items[4] and Items[6]
                        // lines enable or disable.
                        rightClickMenu.Items.Add(new ToolStripMenuItem("(" + this.selectedItems.Count.ToString() + " Output(s) Selected)"));
                        rightClickMenu.Items.Add(new ToolStripMenuItem("" + itemList));
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        rightClickMenu.Items.Add(new ToolStripMenuItem("&View Table Entry", null, ViewTableEntry));
                        rightClickMenu.Items.Add(new ToolStripMenuItem("View Assigned &Parameters", null, ViewAssignedParameters));
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        rightClickMenu.Items.Add(mnuChangeTallyStyle);
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        rightClickMenu.Items.Add(new ToolStripMenuItem("Select &All", null, SelectAllItems, Keys.None));
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        rightClickMenu.Items.Add(new ToolStripMenuItem("&Remove Selected", null, RemoveSelectedOutputItems, Keys.None));
                        ToolStripMenuItem mnuTallyArea = new ToolStripMenuItem("Change Tally Area");
                        // Destinations take no tally area, so the area submenu is disabled for
                        // them.
                        if (!(this.selectedItems[0] is Destination))
                        {
                            foreach (TallyArea area in Tables.multiCRTallyAreaList)
                            {
                                mnuTallyArea.DropDownItems.Add(area.Name, null, SetTallyAreaInTallyMap);
                            }
                        }
                        else
                        {
                            mnuTallyArea.Enabled = false;
                        }
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        rightClickMenu.Items.Add(mnuTallyArea);
                        rightClickMenu.Items.Add(new ToolStripSeparator());
                        // With one item selected, its current style and area are checked and the
                        // two single-item views are enabled. With several selected, those views
                        // are disabled because they act on selectedItems[0] only.
                        if (this.selectedItems.Count == 1)
                        {
                            for (int i = 0; i < mnuChangeTallyStyle.DropDownItems.Count; i++)
                            {
                                if (mnuChangeTallyStyle.DropDownItems[i].Text == ((IMonitorControl)this.selectedItems[0]).ControlStyleName)
                                {
                                    ((ToolStripMenuItem)mnuChangeTallyStyle.DropDownItems[i]).Checked = true;
                                    break;
                                }
                            }
                            for (int i = 0; i < mnuTallyArea.DropDownItems.Count; i++)
                            {
                                if (mnuTallyArea.DropDownItems[i].Text == ((StatusIndicatorOutputs)this.selectedItems[0]).TallyArea)
                                {
                                    ((ToolStripMenuItem)mnuTallyArea.DropDownItems[i]).Checked = true;
                                    break;
                                }
                            }
                            rightClickMenu.Items[3].Enabled = true;
                            rightClickMenu.Items[4].Enabled = true;
                        }
                        else
                        {
                            rightClickMenu.Items[3].Enabled = false;
                            rightClickMenu.Items[4].Enabled = false;
                        }
                        // Lock state is read from the first selected item. A locked first item
                        // disables style changes and offers Unlock for the whole selection;
                        // otherwise Lock is offered.
                        OutputItemProperties props = (OutputItemProperties)outputItemProperties[this.selectedItems[0]];
                        if (!props.IsLocked())
                        {
                            rightClickMenu.Items[6].Enabled = true;
                            rightClickMenu.Items.Add(new ToolStripMenuItem("&Lock Output(s)", null, LockOutputs));
                        }
                        else
                        {
                            rightClickMenu.Items[6].Enabled = false;
                            rightClickMenu.Items.Add(new ToolStripMenuItem("&Unlock Output(s)", null, UnlockOutputs));
                        }
                        if (_parentScrollControl != null)
                        {
                            rightClickMenu.Show(_parentScrollControl, e.Location);
                        }
                    }
                }
            }
            else // clicked somewhere else on the axis blank space; Unselect
            {
                Unselect();
            }
        }

        private void rightClickMenu_Closing(Object sender, ToolStripDropDownClosingEventArgs e)
        {
            rightClickMenu.Visible = false;
        }

        /// <summary>
        /// Left-button selection: Shift extends from the anchor, Ctrl toggles one item, and a plain
        /// press selects just one. Example: with anchor 2, a Shift-press on 5 selects 2 through 5.
        /// </summary>
        public void OnMouseDown(MouseEventArgs e)
        {
            Point mouseAction = _parentTallyMapCtl.GetVirtualMouseLocation(e.X, e.Y);
            mouseAction.X += (this.Boundary.Left + _parentTallyMapCtl.AutoScrollPosition.X + this.scrollingOffset.X * -1);
            mouseAction.Y += (this.Boundary.Top + _parentTallyMapCtl.AutoScrollPosition.Y + this.scrollingOffset.Y * -1);
            int deltaOffset = (_ioType == IOType.OUTPUT && _orientation == Orientation.HORIZONTAL ? 1 : 0);
            int hitPoint = GetHitPointIndex(mouseAction);
            if (e.Button == MouseButtons.Left && hitPoint >= deltaOffset && hitPoint - deltaOffset < GetItems().Count)
            {
                if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    if (this.selectedItems.Count == 0)
                    {
                        this.SelectSingleItem((hitPoint - deltaOffset));
                    }
                    else
                    {
                        // SelectItemRange makes the lower index the new start, so a Shift-press
                        // below the anchor moves it. Example: anchor 5 and a Shift-press on 2
                        // select 2 through 5 with start 2.
                        this.SelectItemRange(this.selectedStartIndex, (hitPoint - deltaOffset));
                    }
                }
                else if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (this.selectedItems.Count == 0)
                    {
                        this.SelectSingleItem((hitPoint - deltaOffset));
                    }
                    else
                    {
                        if (this.selectedItems.Contains(GetItems()[(hitPoint - deltaOffset)]))
                        {
                            this.UnselectSingleItem(GetItems()[(hitPoint - deltaOffset)]);
                        }
                        else
                        {
                            this.SelectAdditionalItem((hitPoint - deltaOffset));
                        }
                    }
                }
                else
                {
                    this.SelectSingleItem((hitPoint - deltaOffset));
                }
                _parentScrollControl.Invalidate();
            }
        }

        /// <summary>
        /// Sets the lock flag on every selected output that has properties, then repaints. The flag
        /// lives only in outputItemProperties, so removing and re-adding an item leaves it
        /// unlocked.
        /// </summary>
        private void LockOutputs(object sender, EventArgs e)
        {
            if (_ioType == IOType.OUTPUT)
            {
                foreach (object item in this.selectedItems)
                {
                    OutputItemProperties props = (OutputItemProperties)outputItemProperties[item];
                    if (props != null) props.Locked = true;
                }
                _parentTallyMapCtl.Invalidate();
                frmTallySystem.SetModifiedSession(true, false);
            }
        }

        private void UnlockOutputs(object sender, EventArgs e)
        {
            if (_ioType == IOType.OUTPUT)
            {
                foreach (object item in this.selectedItems)
                {
                    OutputItemProperties props = (OutputItemProperties)outputItemProperties[item];
                    if (props != null) props.Locked = false;
                }
                _parentTallyMapCtl.Invalidate();
                frmTallySystem.SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// Disposes and empties both shape lists together so their indexes stay parallel. The -1
        /// count makes the next BuildShapeCache store fresh shapes.
        /// </summary>
        public void ClearBufferedShapes()
        {
            this.previousItemCount = -1;
            foreach (GraphicsPath curRectPath in this.chippedRectangles)
            {
                curRectPath.Dispose();
            }
            chippedRectangles.Clear();
            foreach (GraphicsPath curRectPath in this.edgeOfRectangles)
            {
                curRectPath.Dispose();
            }
            edgeOfRectangles.Clear();
        }

        /// <summary>
        /// Returns an item's DisplayedName, except on the input axis when the labeling table names
        /// another source for the label. In that case the label is taken from another row with the
        /// same input name. Output items show DisplayedName.
        /// </summary>
        private string GetTallyMapInputDisplayedText(Object item)
        {
            ITableEntry itemDisplay = (ITableEntry)item;
            String inputDisplay = itemDisplay.DisplayedName;
            if (_ioType == IOType.INPUT)
            {
                TallyMapInput ipt = (TallyMapInput)item;
                for (int i = 0; i < _parentTallyMapCtl.GetInputLabelingTable().Count; i++)
                {
                    TallyMapControl.InputAxisLabeling inptLabel = _parentTallyMapCtl.GetInputLabelingTable()[i];
                    if (inptLabel._inputName == ipt.Name)
                    {
                        // The label type names a device type, and that type's row for this input
                        // name supplies the label parameters. FROM_NAME, a missing row or an empty
                        // label description all keep DisplayedName.
                        TallyMapInput.OPDeviceType devType = TallyMapInput.OPDeviceType.UNKNOWN;
                        if (inptLabel._labelType == TallyMapControl.InputLabelingType.FROM_NAME)
                        {
                            break;
                        }
                        else if (inptLabel._labelType == TallyMapControl.InputLabelingType.FROM_USER_FOR_UMD)
                        {
                            devType = TallyMapInput.OPDeviceType.UMD_DEVICE;
                        }
                        else if (inptLabel._labelType == TallyMapControl.InputLabelingType.FROM_USER_FOR_GPI)
                        {
                            devType = TallyMapInput.OPDeviceType.GPI_OUTPUT;
                        }
                        else if (inptLabel._labelType == TallyMapControl.InputLabelingType.FROM_USER_FOR_RCP)
                        {
                            devType = TallyMapInput.OPDeviceType.LED_OUTPUT;
                        }
                        else if (inptLabel._labelType == TallyMapControl.InputLabelingType.FROM_USER_FOR_OUTPUT_CTRL)
                        {
                            devType = TallyMapInput.OPDeviceType.OUTPUT_CTRL;
                        }

                        TallyMapInput tgtIpt = ipt.TallyMap.FindTallyMapInput(ipt.Name, devType);
                        if (tgtIpt == null)
                        {
                            break; // no selected destination type defined...use default
                        }
                        inputDisplay = tgtIpt.GetMonitorControl().GetTallyMapInputLabelParameters().GetDescription();
                        if (!string.IsNullOrEmpty(inputDisplay))
                        {
                            break;
                        }
                        inputDisplay = itemDisplay.DisplayedName; // fall back to default
                        break;
                    }
                }
            }
            return inputDisplay;
        }

        /// <summary>
        /// Computes the hit-test and drawing shape for every slot and stores them in the two
        /// parallel lists. The lists are refilled only when forced or when the count has changed;
        /// otherwise the shapes are computed but not stored.
        /// </summary>
        public void BuildShapeCache(bool clearShapes)
        {
            int curX = 0;
            int curY = 0;
            lock (shapeCacheLock)
            {
                // Either a forced clear or a changed count resets previousItemCount to -1, and
                // that reset is what lets the add step below run.
                if (clearShapes)
                {
                    this.ClearBufferedShapes();
                }
                else if (previousItemCount != GetItems().Count)
                {
                    ClearBufferedShapes();
                }

                int i, shapeWidth, shapeHeight;
                // One extra slot by default. On a vertical axis it becomes the placeholder shape
                // when there are no items. On a horizontal axis it is kept, giving Count + 1 slots
                // for inputs and outputs alike. Example: 3 horizontal items give 4 slots, 0
                // vertical items give 1 and 3 vertical items give 3.
                int deltaOffset = 1;
                IList itemList = GetItems();
                GraphicsPath curRectangle, curRectEdge;
                if (_orientation == Orientation.VERTICAL)
                {
                    // Vertical boxes start 30 pixels in and stack 30 pixels apart, so slot i spans
                    // y = 30i to 30i + 30.
                    curX += 30;

                    shapeWidth = V_ITEM_WIDTH;
                    shapeHeight = V_ITEM_HEIGHT;

                    if (itemList.Count > 0) deltaOffset = 0;

                    for (i = 0; i < itemList.Count + deltaOffset; i++)
                    {
                        curRectangle = UIGraphics.MakeChippedRect(curX, curY, shapeWidth, shapeHeight);
                        curRectEdge = UIGraphics.MakeChippedRectUpperEdge(curX, curY, shapeWidth, shapeHeight);
                        if (previousItemCount != GetItems().Count)
                        {
                            chippedRectangles.Add(curRectangle);
                            edgeOfRectangles.Add(curRectEdge);
                        }
                        curY += shapeHeight;
                    }
                    // end VERTICAL
                }
                else
                {
                    // Horizontal slots start 20 pixels down and advance 30 pixels each, slanted at
                    // 60 degrees, so slot i starts at x = 30i.
                    curY += V_DRAG_ITEM_OFFSET;
                    shapeWidth = H_ITEM_WIDTH;
                    shapeHeight = H_ITEM_HEIGHT;

                    for (i = 0; i < itemList.Count + deltaOffset; i++)
                    {
                        curRectangle = UIGraphics.MakeSlantedChippedRect(curX, curY, shapeWidth, shapeHeight, 60.0);
                        curRectEdge = UIGraphics.MakeSlantedChippedRectLeftEdge(curX, curY, shapeWidth, shapeHeight, 60.0);
                        if (previousItemCount != GetItems().Count)
                        {
                            chippedRectangles.Add(curRectangle);
                            edgeOfRectangles.Add(curRectEdge);
                        }
                        curX += shapeWidth;
                    }
                    // end HORIZONTAL;
                }
                // Recorded after the shapes are stored, so later paints skip rebuilding until the
                // count changes again.
                previousItemCount = GetItems().Count;
            }
        }

        /// <summary>
        /// Draws the visible items from the cached shapes. Colours follow selection, highlight and
        /// parameter completeness, and items fade near the scroll edges. Drag feedback is drawn as
        /// well, which also sets dragAndInsert and can change the selection. Items outside the clip
        /// are not drawn but still advance the drawing position.
        /// </summary>
        public override void Paint(Graphics g)
        {
            int curX = 0;                   // beginning positions to draw the axis
            int curY = 0;
            // With the scroll translation on the Graphics, the shapes are drawn from their
            // unscrolled positions.
            g.Transform = mx;

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            Brush curBrush;
            int shapeWidth, shapeHeight;
            int deltaOffset;
            GraphicsPath curRectangle, edgeLineRectangle;
            IList itemList = GetItems();

            String itemDisplay;
            int drawCap;

            // drawCap is the number of item lengths after which items fade; -1 or a value above
            // the count means the full item count.
            if (MaxItemsToDraw == -1 || MaxItemsToDraw > itemList.Count)
            {
                drawCap = itemList.Count;
            }
            else
            {
                drawCap = MaxItemsToDraw;
            }

            // Brings the cache in line with GetItems before the loops index chippedRectangles by
            // slot.
            if (previousItemCount != GetItems().Count)
            {
                BuildShapeCache(true);
            }

            // 1 on an output axis; in the horizontal loop this makes slot 0 the drop zone, with
            // items starting at slot 1.
            deltaOffset = (_ioType == IOType.OUTPUT ? 1 : 0);
            if (_orientation == Orientation.VERTICAL)
            {
                shapeWidth = V_ITEM_WIDTH;
                shapeHeight = V_ITEM_HEIGHT;
                for (int i = 0; i < itemList.Count; i++)
                {
                    Object item = itemList[i];
                    curRectangle = chippedRectangles[i];
                    edgeLineRectangle = edgeOfRectangles[i];

                    // The region test skips all drawing for boxes outside the clip bounds, while
                    // curY still advances below so later boxes keep their positions.
                    Region curRectRegion = new Region(curRectangle);
                    if (curRectRegion.IsVisible(g.VisibleClipBounds))
                    {
                        if (_ioType == IOType.OUTPUT)
                        {
                            IMonitorControl monitorControl = (IMonitorControl)item;

                            // Output colours: blue-grey when highlighted or selected, red-tinted
                            // when the item's parameters are incomplete, and dark otherwise.
                            if ((highlightedItem != null && highlightedItem == item) ||
                                selectedItems.Contains(item))
                            {
                                if (monitorControl.GetExpressionLevelParameters().IsComplete())
                                {
                                    curBrush = new LinearGradientBrush(curRectangle.GetBounds(), Color.FromArgb(120, 120, 135),
                                                                            Color.FromArgb(100, 100, 115), LinearGradientMode.Vertical);
                                }
                                else
                                {
                                    curBrush = new LinearGradientBrush(curRectangle.GetBounds(), Color.FromArgb(170, 120, 135),
                                                                            Color.FromArgb(150, 100, 115), LinearGradientMode.Vertical);
                                }
                            }
                            else if (monitorControl.GetExpressionLevelParameters().IsComplete())
                            {
                                curBrush = new LinearGradientBrush(curRectangle.GetBounds(), Color.FromArgb(74, 74, 82),
                                                                        Color.FromArgb(50, 50, 55), LinearGradientMode.Vertical);
                            }
                            else
                            {
                                curBrush = new LinearGradientBrush(curRectangle.GetBounds(), Color.FromArgb(124, 74, 82),
                                                                        Color.FromArgb(100, 50, 55), LinearGradientMode.Vertical);
                            }
                        }
                        else
                        {
                            // Input items are highlighted by name; selection is painted as a
                            // second fill further down.
                            if (highlightedItem != null && ((TallyMapInput)highlightedItem).Name == ((TallyMapInput)item).Name)
                            {
                                curBrush = new LinearGradientBrush(curRectangle.GetBounds(), Color.FromArgb(120, 120, 135),
                                                                            Color.FromArgb(100, 100, 115), LinearGradientMode.Vertical);
                            }
                            else
                            {
                                curBrush = new LinearGradientBrush(curRectangle.GetBounds(), Color.FromArgb(74, 74, 82),
                                                                        Color.FromArgb(50, 50, 55), LinearGradientMode.Vertical);
                            }
                        }
                        // The gradient's colours are kept so that a faded copy can replace the
                        // brush.
                        Color cc1 = Color.FromArgb(((LinearGradientBrush)curBrush).LinearColors[0].ToArgb());
                        Color cc2 = Color.FromArgb(((LinearGradientBrush)curBrush).LinearColors[1].ToArgb());
                        // diffY is the box top shifted by the axis scroll position, and a negative
                        // value means the box lies above the visible top. The fade alpha is (30 +
                        // diffY) * 8, clamped at 0: diffY -10 gives 160, and -30 or less is fully
                        // transparent.
                        int diffY = curY - (-_parentTallyMapCtl.GetVAxisScrollPos().Y);
                        if (diffY < 0)
                        {
                            int fadeAlpha = ((30 + diffY) * 8);
                            if (fadeAlpha < 0) fadeAlpha = 0;
                            Color ntc1 = Color.FromArgb(fadeAlpha, cc1);
                            Color ntc2 = Color.FromArgb(fadeAlpha, cc2);
                            curBrush.Dispose();
                            curBrush = new LinearGradientBrush(curRectangle.GetBounds(), ntc1, ntc2, LinearGradientMode.Vertical);
                        }
                        else if (MaxItemsToDraw > -1 && diffY + shapeHeight >= drawCap * shapeHeight)
                        {
                            // Bottom fade, only when a cap is set: diffAlpha is how far the box
                            // bottom reaches past drawCap boxes. Example: drawCap 5 (150 px) and
                            // diffY 130 give a bottom of 160, diffAlpha 10 and alpha (30 - 10) * 8
                            // = 160. A diffAlpha of 30 or more is fully transparent.
                            int diffAlpha = (diffY + shapeHeight) - drawCap * shapeHeight;
                            int fadeAlpha = ((30 - diffAlpha) * 8);
                            if (fadeAlpha < 0) fadeAlpha = 0;
                            Color ntc1 = Color.FromArgb(fadeAlpha, cc1);
                            Color ntc2 = Color.FromArgb(fadeAlpha, cc2);
                            curBrush.Dispose();
                            curBrush = new LinearGradientBrush(curRectangle.GetBounds(), ntc1, ntc2, LinearGradientMode.Vertical);
                        }

                        // The possibly faded alpha is reused for the shadow, overlays, arrows and
                        // text, so the whole item fades together.
                        byte colorAlpha = ((LinearGradientBrush)curBrush).LinearColors[0].A;
                        // Drag feedback for the hovered item. Displays, GPI outputs and LED
                        // outputs get the insert ghost. Sources, IO specs and destinations get it
                        // only while the cursor is on the box's upper edge, and otherwise the item
                        // is selected as assign target. Other kinds also select the item. The
                        // choice is left in dragAndInsert for the drop.
                        if (this.draggingState && item == this.dragOverItem)
                        {
                            this.dragAndInsert = false;
                            int dragOverIndex = i;
                            DragDropObject ddObject = (DragDropObject)draggedObject;
                            if ((ddObject != null && ddObject.ObjectCount > 0) && !this.mouseOverDragDropOverlay
                                 || _ioType == IOType.INPUT)
                            {
                                if (ddObject.Reference[0].type == DragDropObjectType.DISPLAY_UNIT ||
                                     ddObject.Reference[0].type == DragDropObjectType.GPI_OUTPUTS ||
                                     ddObject.Reference[0].type == DragDropObjectType.LED_OUTPUTS)
                                {
                                    // The ghost's alpha is the item's alpha scaled by 180/256, so
                                    // 255 gives 179. It is drawn 5 pixels right of and 10 pixels
                                    // above the box.
                                    SolidBrush transpBrush = new SolidBrush(Color.FromArgb(colorAlpha * V_ITEM_WIDTH / 256, Color.OldLace));
                                    GraphicsPath dragRect = UIGraphics.MakeChippedRect(curX + 5, curY - 10, shapeWidth, shapeHeight);
                                    g.FillPath(transpBrush, dragRect);
                                    g.DrawPath(axisBorder, dragRect);
                                    dragRect.Dispose();
                                    transpBrush.Dispose();
                                    this.dragAndInsert = true;
                                }
                                else if (ddObject.Reference[0].type == DragDropObjectType.SOURCE || ddObject.Reference[0].type == DragDropObjectType.RESOURCE_IN_IOSPEC
                                         || ddObject.Reference[0].type == DragDropObjectType.DESTINATION)
                                {
                                    Point mouseCT = _parentTallyMapCtl.PointToClient(Control.MousePosition);
                                    Point mouseAction = _parentTallyMapCtl.GetVirtualMouseLocation(Control.MousePosition.X, Control.MousePosition.Y);
                                    // The cursor is tested in client coordinates against the edge
                                    // outline traced with a 6-pixel pen, so it counts as on the
                                    // edge within about 3 pixels.
                                    if (edgeOfRectangles[dragOverIndex].IsOutlineVisible(mouseCT, new Pen(Color.Black, 6)))
                                    {
                                        Unselect();
                                        SolidBrush transpBrush = new SolidBrush(Color.FromArgb(colorAlpha * V_ITEM_WIDTH / 256, Color.OldLace));
                                        GraphicsPath dragRect = UIGraphics.MakeChippedRect(curX + 5, curY - 10, shapeWidth, shapeHeight);
                                        g.FillPath(transpBrush, dragRect);
                                        g.DrawPath(axisBorder, dragRect);
                                        dragRect.Dispose();
                                        transpBrush.Dispose();
                                        this.dragAndInsert = true;
                                    }
                                    else
                                    {
                                        this.SelectSingleItem(dragOverIndex);
                                        this.dragAndInsert = false;
                                    }
                                }
                                else
                                {
                                    this.SelectSingleItem(dragOverIndex);
                                    this.dragAndInsert = false;
                                }
                            }
                        }

                        // draw drop shadow:
                        GraphicsPath rDropShadow = UIGraphics.MakeChippedRect(curX + 9, curY + 9, shapeWidth - 9, shapeHeight);
                        // The shadow is offset 9 pixels down and right and is 9 pixels narrower.
                        // Its centre has the item's alpha and its border a twelfth of it, so 240
                        // gives 20.
                        PathGradientBrush pthGrBrush = new PathGradientBrush(rDropShadow);
                        pthGrBrush.CenterColor = Color.FromArgb(colorAlpha, Color.Black);
                        pthGrBrush.SurroundColors = new Color[] { Color.FromArgb(colorAlpha / 12, Color.Black) };
                        g.FillPath(pthGrBrush, rDropShadow);
                        pthGrBrush.Dispose(); pthGrBrush = null;
                        rDropShadow.Dispose(); rDropShadow = null;
                        // end draw drop shadow
                        g.FillPath(curBrush, curRectangle);
                        curBrush.Dispose(); curBrush = null;
                        // Selected inputs get a second translucent fill, matched by name, at the
                        // item's faded alpha.
                        if (_ioType == IOType.INPUT)
                        {
                            if (selectedItems.Count > 0 && item != null)
                            {
                                foreach (object selItem in selectedItems)
                                {
                                    if (((TallyMapInput)selItem).Name == ((TallyMapInput)item).Name)
                                    {
                                        curBrush = new LinearGradientBrush(curRectangle.GetBounds(), Color.FromArgb(colorAlpha, 120, 120, 135),
                                                                                Color.FromArgb(colorAlpha, 100, 100, 115), LinearGradientMode.Vertical);
                                        g.FillPath(curBrush, curRectangle);
                                        curBrush.Dispose(); curBrush = null;
                                        break;
                                    }
                                }
                            }
                        }

                        // draw locked image to top right of upper-left corner:
                        if (_ioType == IOType.OUTPUT && i > 0)
                        {
                            OutputItemProperties props = (OutputItemProperties)outputItemProperties[item];
                            if (props != null && props.IsLocked())
                            {
                                Bitmap lockImage = Properties.Resources.lock_image;
                                g.DrawImage(lockImage, new Rectangle(curX + shapeWidth - 12, curY, 32, 32),
                                                        new Rectangle(0, 0, lockImage.Width, lockImage.Height), GraphicsUnit.Pixel);
                                lockImage.Dispose();
                            }
                        }

                        g.DrawPath(axisBorder, curRectangle);
                        if (ShowScrollLeftArrows)
                        {
                            UIGraphics.DrawFilledTriangle(g, new Pen(Color.FromArgb(colorAlpha, Color.Black)), new SolidBrush(Color.FromArgb(colorAlpha, Color.LightSlateGray)),
                                           curX + shapeWidth + 16, curY + 10, 12, UIGraphics.TriangleDirection.LEFT);
                        }
                        // Text goes at a fixed offset inside the box, unrotated, in the axis font
                        // set on the tally map; inputs and outputs have separate fonts.
                        itemDisplay = GetTallyMapInputDisplayedText(item);

                        Font curFont;
                        if (_ioType == IOType.INPUT) curFont = new Font(_parentTallyMapCtl.TallyMap.InputAxisFontName,
                                                                             _parentTallyMapCtl.TallyMap.InputAxisFontSize);
                        else curFont = new Font(_parentTallyMapCtl.TallyMap.OutputAxisFontName, _parentTallyMapCtl.TallyMap.OutputAxisFontSize);
                        UIGraphics.RotateText(g, curFont, itemDisplay, 0, new SolidBrush(Color.FromArgb(colorAlpha, Color.White)), curX + 40, curY + 8);
                        curFont.Dispose(); curFont = null;
                    }
                    curRectRegion.Dispose();
                    curY += shapeHeight;
                } // end for

                // Output drop area: an empty axis shows the placeholder overlay, and a populated
                // axis shows the drop box only while the scroll control's drag-drop overlay is on.
                if (_ioType == IOType.OUTPUT)
                {
                    if (itemList.Count == 0)
                    {
                        PaintChippedDragDropOverlay(g, curX, curY, shapeWidth, shapeHeight);
                    }
                    else
                    {
                        if (_parentScrollControl.ShowDragDropOverlay)
                        {
                            PaintVerticalDragDropOverlay(g, curX, curY, shapeWidth, shapeHeight);
                        }
                    }
                    
                }
            } 
            else
            {
                shapeWidth = H_ITEM_WIDTH;
                shapeHeight = H_ITEM_HEIGHT;
                // Toggles once per slot, skipped or drop slots included, so neighbouring items get
                // slightly different shades.
                bool lightShade = false;
                for (int i = 0; i < itemList.Count + deltaOffset; i++)
                {
                    Object item;
                    // Output axis: slot i shows item i - 1. Slot 0 is the drop zone and is drawn
                    // only while the overlay is on or the axis is empty. When not drawn, it still
                    // uses up its width and a shade toggle, so the items keep their slots.
                    if (deltaOffset != 0)
                    {
                        if (i > 0)
                        {
                            item = itemList[i - 1];
                        }
                        else
                        {
                            if (_parentScrollControl.ShowDragDropOverlay || itemList.Count == 0)
                            {
                                item = null;
                            }
                            else
                            {
                                curX += shapeWidth;
                                lightShade = !lightShade;
                                continue;
                            }    
                        }
                    }
                    else
                    {
                        item = itemList[i];
                    }
                    // Cached shapes are indexed by slot, so the drop zone and the items share one
                    // sequence; after BuildShapeCache the horizontal cache holds Count + 1 slots.
                    curRectangle = chippedRectangles[i];
                    edgeLineRectangle = edgeOfRectangles[i];
                    Region curRectRegion = new Region(curRectangle);
                    if (curRectRegion.IsVisible(g.VisibleClipBounds))
                    {
                        if (_ioType == IOType.OUTPUT)
                        {
                            // Slot 0 is drawn translucent, or in nearly opaque red while the
                            // cursor is over it during a drag.
                            if (i == 0)
                            {
                                if (!mouseOverDragDropOverlay)
                                {
                                    curBrush = new SolidBrush(Color.FromArgb(160, 94, 74, 76));
                                }
                                else
                                {
                                    curBrush = new SolidBrush(Color.FromArgb(250, 114, 74, 76));
                                }
                            }
                            else
                            {
                                IMonitorControl monitorControl = (IMonitorControl)item;
                                if ((highlightedItem != null && highlightedItem == item) || 
                                    selectedItems.Contains(item))
                                {
                                    if (monitorControl.GetExpressionLevelParameters().IsComplete())
                                    {
                                        curBrush = new SolidBrush(Color.FromArgb(100, 100, 100));
                                    }
                                    else
                                    {
                                        curBrush = new SolidBrush(Color.FromArgb(150, 100, 100));
                                    }
                                }
                                else if (monitorControl.GetExpressionLevelParameters().IsComplete())
                                {
                                    curBrush = (lightShade ? new SolidBrush(Color.FromArgb(77, 78, 81)) : new SolidBrush(Color.FromArgb(74, 74, 76)));
                                }
                                else
                                {
                                    curBrush = (lightShade ? new SolidBrush(Color.FromArgb(127, 78, 81)) : new SolidBrush(Color.FromArgb(124, 74, 76)));
                                }
                            }
                        }
                        else
                        {
                            if (highlightedItem != null && ((TallyMapInput)highlightedItem).Name == ((TallyMapInput)item).Name)
                            {
                                curBrush = new SolidBrush(Color.FromArgb(100, 100, 100));
                            }
                            else
                            {
                                curBrush = (lightShade ? new SolidBrush(Color.FromArgb(77, 78, 81)) : new SolidBrush(Color.FromArgb(74, 74, 76)));
                            }
                        }

                        // Fading applies to every input and to output items, but never to the drop
                        // zone.
                        if ((_ioType == IOType.OUTPUT && i != 0) || _ioType == IOType.INPUT)
                        {
                            Color cc1 = Color.FromArgb(((SolidBrush)curBrush).Color.ToArgb());
                            // diffX is the slot's left edge shifted by the scroll position. Inputs
                            // add 30 so that their first item lines up with the first output item,
                            // which sits in slot 1 at x 30. Example: an output item at curX 30
                            // with scroll -10 gives diffX 20 and alpha 160; with scroll 0 it is 30
                            // and not faded.
                            int diffX = curX - (-_parentTallyMapCtl.GetHAxisScrollPos().X) + (deltaOffset > 0 ? 0 : 30);
                            if (diffX < 30)
                            {
                                int fadeAlpha = (diffX * 8);
                                if (fadeAlpha < 0) fadeAlpha = 0;
                                // The brush is replaced only when the alpha actually differs.
                                if (cc1.A != (byte)fadeAlpha)
                                {
                                    Color ntc1 = Color.FromArgb(fadeAlpha, cc1);
                                    curBrush.Dispose();
                                    curBrush = new SolidBrush(ntc1);
                                }
                            }
                            else if (MaxItemsToDraw > -1 && diffX > drawCap * shapeWidth)
                            {
                                // Right-hand fade past drawCap slots. Example: drawCap 5 (150 px)
                                // and diffX 160 give diffAlpha 10 and alpha (30 - 10) * 8 = 160.
                                int diffAlpha = diffX - drawCap * shapeWidth;
                                int fadeAlpha = (30 - diffAlpha) * 8;
                                if (fadeAlpha < 0) fadeAlpha = 0;
                                if (cc1.A != (byte)fadeAlpha)
                                {
                                    Color ntc1 = Color.FromArgb(fadeAlpha, cc1);
                                    curBrush.Dispose();
                                    curBrush = new SolidBrush(ntc1);
                                }
                            }
                        }

                        byte colorAlpha = ((SolidBrush)curBrush).Color.A;

                        if (this.draggingState && item == this.dragOverItem)
                        {
                            this.dragAndInsert = false;
                            // Searches GetItems for the hovered item so that SelectSingleItem gets
                            // the item's list index rather than its slot number.
                            int dragOverIndex = 0;
                            for (int k = 0; k < GetItems().Count; k++)
                            {
                                if (GetItems()[k] == this.dragOverItem)
                                {
                                    dragOverIndex = k;
                                    break;
                                }
                            }
                            DragDropObject ddObject = (DragDropObject)draggedObject;
                            if (ddObject != null && ddObject.ObjectCount > 0)
                            {
                                if (ddObject.Reference[0].type == DragDropObjectType.DISPLAY_UNIT ||
                                     ddObject.Reference[0].type == DragDropObjectType.GPI_OUTPUTS ||
                                     ddObject.Reference[0].type == DragDropObjectType.LED_OUTPUTS)
                                {
                                    SolidBrush transpBrush = new SolidBrush(Color.FromArgb(colorAlpha * V_ITEM_WIDTH / 256, Color.OldLace));
                                    // The horizontal ghost is the slanted shape shifted 25 pixels
                                    // left of the slot.
                                    GraphicsPath dragRect = UIGraphics.MakeSlantedChippedRect(curX - 25, curY, shapeWidth, shapeHeight, 60.0d);
                                    g.FillPath(transpBrush, dragRect);
                                    g.DrawPath(axisBorder, dragRect);
                                    dragRect.Dispose(); dragRect = null;
                                    transpBrush.Dispose(); transpBrush = null;
                                    this.dragAndInsert = true;
                                }
                                else if (ddObject.Reference[0].type == DragDropObjectType.SOURCE || 
                                            ddObject.Reference[0].type == DragDropObjectType.RESOURCE_IN_IOSPEC
                                            || ddObject.Reference[0].type == DragDropObjectType.DESTINATION)
                                {
                                    Point mouseCT = _parentTallyMapCtl.PointToClient(Control.MousePosition);
                                    Point mouseAction = _parentTallyMapCtl.GetVirtualMouseLocation(Control.MousePosition.X, Control.MousePosition.Y);
                                    if (edgeOfRectangles[dragOverIndex].IsOutlineVisible(mouseCT, new Pen(Color.Black, 6)))
                                    {
                                        Unselect();
                                        SolidBrush transpBrush = new SolidBrush(Color.FromArgb(colorAlpha * V_ITEM_WIDTH / 256, Color.OldLace));
                                        GraphicsPath dragRect = UIGraphics.MakeSlantedChippedRect(curX - 25, curY, shapeWidth, shapeHeight, 60.0d);
                                        g.FillPath(transpBrush, dragRect);
                                        g.DrawPath(axisBorder, dragRect);
                                        dragRect.Dispose(); dragRect = null;
                                        transpBrush.Dispose(); transpBrush = null;
                                        this.dragAndInsert = true;
                                    }
                                    else
                                    {
                                        this.SelectSingleItem(dragOverIndex);
                                        this.dragAndInsert = false;
                                    }
                                }
                                else
                                {
                                    this.SelectSingleItem(dragOverIndex);
                                    this.dragAndInsert = false;
                                }
                            }
                        }

                        // draw drop shadow:
                        GraphicsPath rDropShadow = UIGraphics.MakeSlantedChippedRect(curX + 15, curY + 5, shapeWidth, shapeHeight, 60.0d);
                        // The shadow fades from the item's alpha at its centre to a twelfth of it
                        // at the border, so 240 gives 20.
                        PathGradientBrush pthGrBrush = new PathGradientBrush(rDropShadow);
                        pthGrBrush.CenterColor = Color.FromArgb(colorAlpha, Color.Black);
                        pthGrBrush.SurroundColors = new Color[] { Color.FromArgb(colorAlpha / 12, Color.Black) };
                        g.FillPath(pthGrBrush, rDropShadow);
                        pthGrBrush.Dispose(); pthGrBrush = null;
                        rDropShadow.Dispose(); rDropShadow = null;
                        // end draw drop shadow

                        g.FillPath(curBrush, curRectangle);
                        curBrush.Dispose(); curBrush = null;
                        if (_ioType == IOType.INPUT)
                        {
                            if (selectedItems.Count > 0 && item != null)
                            {
                                foreach (object selItem in selectedItems)
                                {
                                    if (((TallyMapInput)selItem).Name == ((TallyMapInput)item).Name)
                                    {
                                        curBrush = new SolidBrush(Color.FromArgb(colorAlpha, 100, 100, 100));
                                        g.FillPath(curBrush, curRectangle);
                                        curBrush.Dispose(); curBrush = null;
                                        break;
                                    }
                                }
                            }
                        }

                        // draw locked image to top right corner:
                        if (_ioType == IOType.OUTPUT && i > 0)
                        {
                            // Lock icon for output items, which start at slot 1; it is drawn
                            // beyond the slot's right side near its lower end.
                            OutputItemProperties props = (OutputItemProperties)outputItemProperties[item];
                            if (props != null && props.IsLocked())
                            {
                                Bitmap lockImage = Properties.Resources.lock_image;
                                g.DrawImage(lockImage, new Rectangle(curX + shapeWidth + 37, curY + shapeHeight - 30, 32, 32),
                                                        new Rectangle(0, 0, lockImage.Width, lockImage.Height), GraphicsUnit.Pixel);
                                lockImage.Dispose(); lockImage = null;
                            }
                        }
                        // The outline takes the item's alpha so that it fades together with the
                        // fill.
                        axisBorder.Color = Color.FromArgb(colorAlpha, 20, 20, 20);
                        g.DrawPath(axisBorder, curRectangle);

                        if (ShowScrollUpArrows)
                        {
                            UIGraphics.DrawFilledTriangle(g, new Pen(Color.FromArgb(colorAlpha, Color.Black)), 
                                new SolidBrush(Color.FromArgb(colorAlpha, Color.LightSlateGray)), curX + shapeWidth + 54,
                                curY + shapeHeight - 14, 12, UIGraphics.TriangleDirection.UP);
                        }

                        // Slot 0 of an output axis shows the drop-zone caption instead of an item
                        // name.
                        if (_ioType == IOType.OUTPUT && i == 0)
                        {
                            itemDisplay = "+  Drag-drop Outputs";
                        }
                        else
                        {
                            itemDisplay = GetTallyMapInputDisplayedText(item);
                        }

                        Font curFont;
                        if (_ioType == IOType.INPUT) curFont = new Font(_parentTallyMapCtl.TallyMap.InputAxisFontName,
                                                                             _parentTallyMapCtl.TallyMap.InputAxisFontSize);
                        else curFont = new Font(_parentTallyMapCtl.TallyMap.OutputAxisFontName, _parentTallyMapCtl.TallyMap.OutputAxisFontSize);

                        // The text is rotated 60 degrees to follow the slanted slot.
                        UIGraphics.RotateText(g, curFont, itemDisplay, 60.0f, new SolidBrush(Color.FromArgb(colorAlpha, Color.White)), curX + 25, curY + 24);
                        curFont.Dispose(); curFont = null;
                    }
                    curRectRegion.Dispose();
                    curX += shapeWidth;
                    lightShade = !lightShade;
                } // end for
            }
        }

        /// <summary>
        /// Placeholder drop area for an empty vertical output axis. It starts at x 30, where the
        /// cached vertical boxes begin, and spans the scroll control's size. While hovered it is
        /// painted red and switches dragAndInsert on, so a drop there inserts.
        /// </summary>
        private void PaintChippedDragDropOverlay(Graphics g, int curX, int curY, int curWidth, int curHeight)
        {
            RectangleF dragDropOverlayRect = new RectangleF (30, 0, _parentScrollControl.Width, _parentScrollControl.Height);
            RectangleF textRect = new RectangleF(dragDropOverlayRect.Left + 6, dragDropOverlayRect.Top + 8, dragDropOverlayRect.Width - 6, dragDropOverlayRect.Height - 4);
            if (!mouseOverDragDropOverlay)
            {
                UIGraphics.DrawFilledChippedRect(g, new Pen(Color.FromArgb(30, Color.White)),
                                        new SolidBrush(Color.FromArgb(30, Color.Gray)), dragDropOverlayRect.X, dragDropOverlayRect.Y, dragDropOverlayRect.Width, dragDropOverlayRect.Height);
            }
            else
            {
                UIGraphics.DrawFilledChippedRect(g, new Pen(Color.FromArgb(30, Color.White)),
                                        new SolidBrush(Color.FromArgb(250, 114, 74, 76)), dragDropOverlayRect.X, dragDropOverlayRect.Y, dragDropOverlayRect.Width, dragDropOverlayRect.Height);
                
                this.dragAndInsert = true;
            }
            UIGraphics.DrawChippedRect(g, new Pen(Color.FromArgb(30, Color.White)),
                                            dragDropOverlayRect.X, dragDropOverlayRect.Y, dragDropOverlayRect.Width, dragDropOverlayRect.Height);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.DrawString("+ Drag-drop Outputs", new Font("Arial", 10), new SolidBrush(Color.FromArgb(255, Color.White)), textRect);
        }

        /// <summary>
        /// Drop box for a populated vertical output axis at the fixed vertDragDropRect position,
        /// made of a plus-sign square and a caption area. While hovered, both turn red and insert
        /// mode is set.
        /// </summary>
        private void PaintVerticalDragDropOverlay(Graphics g, int curX, int curY, int curWidth, int curHeight)
        {
            Rectangle plusBox = vertDragDropBoxRect;
            RectangleF textRect = new RectangleF(plusBox.Left + plusBox.Width, plusBox.Top,
                        vertDragDropRect.Width - plusBox.Width, vertDragDropRect.Height);
            RectangleF textAlignRect = new RectangleF(textRect.Left + 6, textRect.Top + 4, textRect.Width - 6, textRect.Height - 4);
            if (!mouseOverDragDropOverlay)
            {
                g.FillRectangle(new SolidBrush(Color.FromArgb(80, Color.Black)), plusBox);
                g.FillRectangle(new SolidBrush(Color.FromArgb(30, Color.Black)), textRect);
            }
            else
            {
                g.FillRectangle(new SolidBrush(Color.FromArgb(250, 114, 74, 76)), plusBox);
                g.FillRectangle(new SolidBrush(Color.FromArgb(250, 114, 74, 76)), textRect);
                this.dragAndInsert = true;
            }
            UIGraphics.DrawRoundRect(g, new Pen(Color.FromArgb(30, Color.White)), vertDragDropRect, 3);
            if (!mouseOverDragDropOverlay)
            {
                g.DrawLine(new Pen(Color.FromArgb(10, Color.White)), new Point(plusBox.Left + 40,
                            plusBox.Top), new Point(plusBox.Left + 40, plusBox.Top + plusBox.Height));
            }
            else
            {
                g.DrawLine(new Pen(Color.FromArgb(50, Color.Black)), new Point(plusBox.Left + 40,
                            plusBox.Top), new Point(plusBox.Left + 40, plusBox.Top + plusBox.Height));
            }
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.DrawString("+", new Font("Arial Black", 26), new SolidBrush(Color.FromArgb((mouseOverDragDropOverlay ? 255 : 130), Color.White)),
                                                                                     plusBox.Left + 3, plusBox.Top - 6);
            g.DrawString("Drag and drop Output item(s)", new Font("Tahoma", 9), new SolidBrush(Color.FromArgb(255, Color.White)), textAlignRect);
        }

        /// <summary>
        /// Returns null for an item that is not on this output axis, because the Hashtable has no
        /// entry for it.
        /// </summary>
        public OutputItemProperties GetOutputItemProperty(object item)
        {
            return (OutputItemProperties)outputItemProperties[item];
        }

        /// <summary>
        /// Clamps a requested scroll offset and stores it together with its translation matrix.
        /// Only the axis's own direction scrolls: the offset may not go positive and may go no
        /// further than leaves 30 pixels of the axis in view. Example: a vertical axis 180 tall
        /// accepts y from -150 to 0, so -200 becomes -150 and 20 becomes 0.
        /// </summary>
        public Point MoveViewingWindow(int x, int y, bool limitToOverlay = false, TallyMapScrollControl.MoveResult result = null)
        {
            if (AxisOrientation == Orientation.HORIZONTAL)
            {
                int minX = 30;
                if (x > 0) x = 0;
                // The lower clamp is skipped while the size is 0, as for a horizontal input axis
                // with no items.
                if (this.Width > 0 && (x) < -this.Width + minX) x = -this.Width + minX;
                y = 0;
            }
            else
            {
                int minY = 30;
                if (y > 0) y = 0;
                if (this.Height > 0 && (y) < -this.Height + minY) y = -this.Height + minY;
                x = 0;
            }
            mx = new Matrix(1, 0, 0, 1, x, y);
            this.scrollingOffset.X = x;
            this.scrollingOffset.Y = y;
            return this.scrollingOffset;
        }
    }
}
