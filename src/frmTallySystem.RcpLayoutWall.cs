/*
 * Event handlers for the main form. They cover drag and drop from the tree views into the
 * input-definition and GPI input-definition grids, and keeping the GPI tree in step with grid
 * edits. They also hold two helpers that run UI work on the form's own thread, and the mouse and
 * paint handlers of the RCP layout wall, where buttons inside panel objects are selected,
 * rubber-band selected, moved by dragging, re-ordered or used to scroll LCP groups. MouseDown sets
 * up a gesture on the CPLayoutControl and on the panel objects (the MoveButtons* properties and
 * the DragMove/DragSelect flags). MouseMove updates that state and the shared virtualMouseLocation
 * field. Paint draws the dragged buttons from it, and MouseUp commits the move and clears the
 * flags. The Cursors.No state that Paint sets is what MouseUp checks to decide whether a move is
 * applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Clears every tip registered on the shared tooltip before adding this one, so hovering
        /// this button leaves only its own tip attached.
        /// </summary>
        private void tableHelpButton_MouseEnter(object sender, EventArgs e)
        {
            buttonToolTip.RemoveAll();
            buttonToolTip.SetToolTip(tableHelpButton, "Help About Current Page");
        }

        /// <summary>
        /// Compares names with exact, case-sensitive string equality and changes only the first
        /// matching system, because of the break. Any later system with the same name keeps its
        /// address, and if no name matches nothing is changed.
        /// </summary>
        private void SetCurrentSessionTSIIP(string tsiName, string replacedIP)
        {
            foreach (TSISystem tsiSystem in TSISystemList.tsiSystemList)
            {
                if (tsiSystem.Name == tsiName)
                {
                    tsiSystem.IPAddress = replacedIP;
                    break;
                }
            }
        }

        /// <summary>
        /// Reuses the form's resize logic so the layout is recomputed when the splitter moves; the
        /// SplitterEventArgs is passed on as plain EventArgs.
        /// </summary>
        private void splitContainerConsole_SplitterMoved(object sender, SplitterEventArgs e)
        {
            frmTallySystem_Resize(sender, e);
        }

        /// <summary>
        /// The drop point comes from Control.MousePosition rather than e.X/e.Y; both are screen
        /// coordinates, so PointToClient converts either. A drop acts only when it lands on a cell,
        /// the payload builds a non-null request, and the cell is writable. Only the device and
        /// device-IO columns then accept nodes, and only nodes validated as "ResourceItemIn".
        /// </summary>
        private void inputDefnGridView_DragDrop(object sender, DragEventArgs e)
        {
            Point cp = ((DataGridView)sender).PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hit = ((DataGridView)sender).HitTest(cp.X, cp.Y);
            // Only the first format the data object advertises is examined, and its payload is
            // cast below to a list of tree nodes.
            string[] formats = e.Data.GetFormats();
            if (hit.Type == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(formats[0], false))
            {
                List<TreeNode> list = (List<TreeNode>)e.Data.GetData(formats[0]);
                // A null request means the dragged nodes produced nothing to drop, so the handler
                // ends silently without showing any message.
                DragDropObject requests = BuildDragDropRequest(list);
                if (requests != null)
                {
                    if (!inputDefnGridView[hit.ColumnIndex, hit.RowIndex].ReadOnly)
                    {
                        // Drops on other writable columns skip the assignment but still reach the
                        // passive validation below.
                        if (hit.ColumnIndex == inputDefnDeviceColumn.Index || hit.ColumnIndex == inputDefnDeviceIOColumn.Index)
                        {
                            // Every dragged node must come from a "ResourceItemIn" source; a mixed
                            // selection is refused as a whole, with the warning below.
                            if (ValidateDraggedNodeSource(list, new string[] { "ResourceItemIn" }))
                            {
                                // Only the row index and the original event args are passed on, so
                                // the helper reads the dropped data from the args itself.
                                DragDrop_IOSpecToInputDefn(hit.RowIndex, e);
                            }
                            else
                            {
                                MessageBox.Show("Unable to perform drag and drop operation.  Node(s) are not compatible with the column type",
                                    "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                        // Revalidates the row under the drop point whether or not anything was
                        // assigned, so its error state reflects the current cell values.
                        InputDefnGridView_PassiveValidation(sender, hit.RowIndex);
                    }
                    else
                    {
                        // Read-only rows reject every drop with a warning rather than silently
                        // ignoring it.
                        MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only",
                                    "Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Runs repeatedly while a drag moves over the grid. The effect stays None except over a
        /// device or device-IO cell, where DoDragAcceptance decides from the dragged node types.
        /// DragDrop repeats the same column checks itself, because a drop can still arrive where
        /// this handler showed None.
        /// </summary>
        private void inputDefnGridView_DragOver(object sender, DragEventArgs e)
        {
            // DragEventArgs carries screen coordinates, so they are converted to grid client
            // coordinates before the hit test.
            Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
            DataGridView.HitTestInfo hit = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);
            if (hit.Type == DataGridViewHitTestType.Cell)
            {
                if (hit.ColumnIndex == inputDefnDeviceColumn.Index || hit.ColumnIndex == inputDefnDeviceIOColumn.Index)
                {
                    // The args are passed by ref so the helper can set the effect on the same
                    // event object that the framework reads back.
                    DoDragAcceptance(ref e, new string[] { "ResourceItemIn" });
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// When called from another thread, this re-enters itself through Invoke, which runs it
        /// synchronously on the form's thread, where InvokeRequired is false and Activate can run.
        /// </summary>
        public void BringIntoFocus()
        {
            if (!this.InvokeRequired)
            {
                Activate();
            }
            else
            {
                this.Invoke(new MethodInvoker(BringIntoFocus));
            }
        }

        /// <summary>
        /// Uses the same marshalling pattern as BringIntoFocus. Invoke blocks until the dialog
        /// closes on the UI thread and returns the result boxed as object, which is unboxed here,
        /// so callers on any thread get the user's choice.
        /// </summary>
        public DialogResult ShowMessageBox(string msg, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // The initial None is overwritten on both paths; it only gives the variable a definite
            // value.
            DialogResult retDialog= DialogResult.None;
            if (!this.InvokeRequired)
            {
                retDialog = MessageBox.Show(msg, caption, buttons, icon);
            }
            else
            {
                retDialog = (DialogResult)this.Invoke(new ShowMessageBoxDelegate(ShowMessageBox), new object[] {msg, caption, buttons, icon });
            }

            return retDialog;
        }
        #region GPI Input Definition Grid
        /// <summary>
        /// Ignores header events, where an index is negative, and reacts only to edits in the
        /// number, alias or color column. A numeric number edit first recomputes the row's address;
        /// then the GPI tree node for the current parallel interface device and the input status
        /// are refreshed, and the row is revalidated.
        /// </summary>
        private void GPIInputDefinitionGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                if (e.ColumnIndex == gpiInputNumberColumn.Index || e.ColumnIndex == gpiInputAliasColumn.Index || e.ColumnIndex == gpiInputColorSelectColumn.Index)
                {
                    // Read before the address is recomputed; it decides below whether the tree and
                    // status refresh runs.
                    object objGPIColNumber = GPIInputDefinitionGridView[gpiInputNumberColumn.Index, e.RowIndex].Value;
                    // The address is recomputed only when both the device base address and the
                    // entered number are numeric; otherwise the row keeps its old address.
                    if (e.ColumnIndex == gpiInputNumberColumn.Index && Utils.IsNumeric(currentParallelInterfaceDevice.Address) && Utils.IsNumeric((string)GPIInputDefinitionGridView[gpiInputNumberColumn.Index, e.RowIndex].Value))
                    {
                        // The row object is taken from the bound list at the grid's row index, so
                        // the edit is written to the underlying definition rather than to the
                        // cell.
                        GPIInputDefinition retGPIInputDef = (GPIInputDefinition)((IList)GPIInputDefinitionGridView.DataSource)[e.RowIndex];
                         // Numbers are 1-based offsets from the device base address. For example,
                         // base "100" and number "3" give address "102", because 100 + 3 - 1 =
                         // 102.
                         retGPIInputDef.Address = (Convert.ToInt32(currentParallelInterfaceDevice.Address) + Convert.ToInt32((string)GPIInputDefinitionGridView[gpiInputNumberColumn.Index, e.RowIndex].Value) - 1).ToString();
                    }

                    // The refresh runs when the row has a numeric number or the color column
                    // changed. Editing the alias on a row whose number is "4" therefore also
                    // refreshes the tree and status.
                    if (e.ColumnIndex == gpiInputAddressColumn.Index || (objGPIColNumber != null && Utils.IsNumeric(objGPIColNumber.ToString())) || e.ColumnIndex == gpiInputColorSelectColumn.Index)
                    {
                        //Update to be defensive - if something other than refresh is used, we won't have the right tree.
                        foreach (TreeNode findDeviceNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
                        {
                            // Device nodes are matched on display text against the current device
                            // name. There is no break, so every node with that text is refreshed.
                            if (findDeviceNode.Text == currentParallelInterfaceDevice.Name)
                            {
                                // Rebuilds the GPI values under the matching device node from the
                                // current grid contents.
                                UpdateTreeListGPIInputValues(findDeviceNode);
                                int selectedAddress;
                                // TryParse leaves selectedAddress at 0 when the address text is
                                // not an integer, so the status call still runs but with address
                                // 0.
                                int.TryParse(GPIInputDefinitionGridView[gpiInputAddressColumn.Index, e.RowIndex].Value.ToString(), out selectedAddress);
                                string selectedColor = (string)GPIInputDefinitionGridView[gpiInputColorSelectColumn.Index, e.RowIndex].Value;
                                // Passes the row's color string together with the parsed address
                                // so the status for that address can be set across the device.
                                LocateAndSetAllGPIInputStatus(currentParallelInterfaceDevice, selectedAddress, selectedColor);
                            }
                        }
                        //WARNING** THIS REFRESH IS CRITICAL TO BE PERFORMED !
                        GPIInputDefinitionGridView.Invalidate();
                        // Revalidates the edited row and flags the session as modified, so the
                        // change is treated as unsaved.
                        GPIInputDefnGridView_PassiveValidation(sender, e.RowIndex);
                        SetModifiedSession(true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the input-definition DragOver: a drop is offered only over alias or
        /// number cells, and only for nodes DoDragAcceptance accepts as "GPIInput"; everywhere else
        /// the effect is None.
        /// </summary>
        private void GPIInputDefinitionGridView_DragOver(object sender, DragEventArgs e)
        {
            Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
            DataGridView.HitTestInfo hit = ((DataGridView)sender).HitTest(clientPoint.X, clientPoint.Y);
            if (hit.Type == DataGridViewHitTestType.Cell)
            {
                if (hit.ColumnIndex == gpiInputAliasColumn.Index || hit.ColumnIndex == gpiInputNumberColumn.Index)
                {
                    DoDragAcceptance(ref e, new string[] { "GPIInput" });
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Unlike the input-definition drop, this does not write into the hit cell. Each dragged
        /// GPI_INPUTS reference is appended as a new row, and the hit cell only has to be a
        /// writable alias or number cell. Inputs whose physical address lies outside the current
        /// device's min/max range are skipped and reported together once all references are
        /// handled.
        /// </summary>
        private void GPIInputDefinitionGridView_DragDrop(object sender, DragEventArgs e)
        {
            Point cp = ((DataGridView)sender).PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hit = ((DataGridView)sender).HitTest(cp.X, cp.Y);
            string[] formats = e.Data.GetFormats();
            // The grid's data source is expected to be a BindingList of GPIInputDefinition; new
            // rows are added to this list.
            BindingList<GPIInputDefinition> bl = (BindingList<GPIInputDefinition>)GPIInputDefinitionGridView.DataSource;
            if (hit.Type == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(formats[0], false))
            {
                List<TreeNode> list = (List<TreeNode>)e.Data.GetData(formats[0]);
                DragDropObject requests = BuildDragDropRequest(list);
                if (requests != null)
                {
                    if (!GPIInputDefinitionGridView[hit.ColumnIndex, hit.RowIndex].ReadOnly)
                    {
                        if (hit.ColumnIndex == gpiInputAliasColumn.Index || hit.ColumnIndex == gpiInputNumberColumn.Index)
                        {
                            if (ValidateDraggedNodeSource(list, new string[] { "GPIInput" }))
                            {
                                bool entryFailed = false;

                                // References of any other type are skipped without raising the
                                // failure flag.
                                foreach (TargetReferenceObject targetRef in requests.Reference)
                                {
                                    if (targetRef.type == DragDropObjectType.GPI_INPUTS)
                                    {
                                        // Only the first input of the group spec is used to place
                                        // and name the row.
                                        GPIGroupSpec specRef = (GPIGroupSpec)targetRef.reference;

                                        //if GPI input physical address value falls within the parallel interface physical address range
                                        if (specRef.Input[0].PhysicalAddress >= currentParallelInterfaceDevice.MinAddressRange && specRef.Input[0].PhysicalAddress <= currentParallelInterfaceDevice.MaxAddressRange)
                                        {
                                            // The name is the prefix plus count + 1. While that
                                            // key exists, "_" + (count + 1) is appended again. For
                                            // example, with prefix "GPI" and 4 rows the name is
                                            // "GPI5"; if taken it becomes "GPI5_5", then
                                            // "GPI5_5_5", until it is unique.
                                            GPIInputDefinition retVal = new GPIInputDefinition();
                                            retVal.Name = GPIInputDefinitionGridView.PrefixKey + (bl.Count + 1).ToString();
                                            while (GPIInputDefinitionGridView.primaryKeyHashTable.ContainsKey(retVal.Name))
                                            {
                                                retVal.Name = retVal.Name + "_" + (bl.Count + 1).ToString();
                                            }

                                            // Inverse of the CellValueChanged formula: number =
                                            // physical - base + 1. For example, physical 102 on
                                            // base "100" gives "3". Convert.ToInt32 needs the
                                            // device Address to be numeric text here.
                                            retVal.Value = (specRef.Input[0].PhysicalAddress - Convert.ToInt32(currentParallelInterfaceDevice.Address) + 1).ToString();
                                            retVal.Address = specRef.Input[0].PhysicalAddress.ToString();

                                            // The row is added together with the grid's
                                            // primary-key table that the naming loop just checked.
                                            Tables.Add(bl, GPIInputDefinitionGridView.primaryKeyHashTable, null, retVal);

                                            // Validates the last row of the list, which is where
                                            // the new definition is expected to sit after the add.
                                            GPIInputDefnGridView_PassiveValidation(sender, bl.Count - 1);
                                            SetModifiedSession(true, false);
                                        }
                                        else
                                        {
                                            // Failures do not stop the loop; the remaining
                                            // references are still processed and one warning is
                                            // shown at the end.
                                            entryFailed = true;
                                        }
                                    }
                                }

                                //Must perform update on tree after to prevent saved index mismatches
                                foreach (TreeNode findDeviceNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
                                {
                                    // The tree is refreshed once, after all rows are added, so it
                                    // reads the finished grid; the break limits this to the first
                                    // matching device node.
                                    if (findDeviceNode.Text == currentParallelInterfaceDevice.Name)
                                    {
                                        UpdateTreeListGPIInputValues(findDeviceNode);
                                        break;
                                    }
                                }

                                // A single warning covers every skipped input, however many
                                // failed.
                                if (entryFailed)
                                {
                                    // The message names the current device, since every skipped
                                    // input failed that device's address range.
                                    MessageBox.Show("One or more GPI inputs could not be added to the table because their physical addresses do not exist within parallel interface device '" + currentParallelInterfaceDevice.Name + "'",
                                    "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                            else
                            {
                                // Shown when any dragged node is not a GPI input source; in that
                                // case no rows are added at all.
                                MessageBox.Show("Unable to perform drag and drop operation.  Node(s) are not compatible with the column type",
                                    "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }

                        }
                    }
                    else
                    {
                        MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only",
                                    "Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the device's tree node from what remains in the grid after the rows go. It does
        /// nothing when no parallel interface device is current.
        /// </summary>
        private void GPIInputDefinitionGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (currentParallelInterfaceDevice != null)
            {
                //Must perform update on tree after to prevent saved index mismatches (uses current  gridview contents to locate info for nodes)
                foreach (TreeNode findDeviceNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
                {
                    if (findDeviceNode.Text == currentParallelInterfaceDevice.Name)
                    {
                        UpdateTreeListGPIInputValues(findDeviceNode);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same passive validation used after edits and drops. It never sets e.Cancel, so
        /// invalid values do not block leaving the cell.
        /// </summary>
        private void GPIInputDefinitionGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            GPIInputDefnGridView_PassiveValidation(sender, e.RowIndex);
        }

        #endregion

        /// <summary>
        /// Stops an LCP group scroll when the left button is pressed over an LCP panel button that
        /// belongs to an LCP group. Other buttons and empty space leave any scroll running.
        /// </summary>
        private void CancelLcpGroupScroll(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // Hit-tests at virtualMouseLocation, the position last stored by MouseMove, not at the
            // location carried in this event.
            _PanelObject panelObject = ((CPLayoutControl)sender).GetPanelObject(virtualMouseLocation);
            if (panelObject == null)
            {
                return;
            }

            LayoutGrid layoutSource = ((CPLayoutControl)sender).LayoutSource;

            _PanelObject pObj = panelObject;
            _ButtonOverlay bOverlay = pObj.GetButtonOverlay(virtualMouseLocation);
            // The IsLcpObject check is what makes the cast to LCPProfileObject below valid.
            if (bOverlay != null && _PanelObject.IsLcpObject(pObj))
            {
                if (bOverlay.PButton != null && bOverlay.PButton.AssignedLcpGroup != null)
                {
                    Trace.TraceEvent4("lcp scroll stopped on a click ");
                    ((LCPProfileObject)panelObject).ButtonScroll.ScrollLcpGroupStop();
                }
            }
        }

        /// <summary>
        /// Cancels any LCP scroll first, then handles two modes. In normal mode a left click on a
        /// panel picks a gesture: LCP scroll click, rubber-band start over an empty slot, or button
        /// move; it then updates button selection (Ctrl toggles, Shift selects a range, no modifier
        /// selects one). In group re-order mode a click toggles a button of the re-order group in
        /// or out of the pending order.
        /// </summary>
        private void RCPLayoutWall_MouseDown(object sender, MouseEventArgs e)
        {
            // Mouse coordinates are converted to the layout's virtual space, the same space used
            // by the overlay boundaries tested below.
            Point mLoc = ((CPLayoutControl)sender).GetVirtualMouseLocation(e);
            bool hitSelectedObject = false;
            _PanelObject panelObject = null;
            LayoutGrid layoutSource = ((CPLayoutControl)sender).LayoutSource;

            CancelLcpGroupScroll(sender, e);

            if (!((CPLayoutControl)sender).ReOrderGroupFlag)
            {
                if (e.Button == MouseButtons.Left)
                {
                    panelObject = ((CPLayoutControl)sender).GetPanelObject(mLoc);
                    // Button-level handling happens only when the control reports a sub-component
                    // selection; otherwise the click counts as a miss and clears button selections
                    // below.
                    if (panelObject != null && ((CPLayoutControl)sender).SelectedSubComponent)
                    {
                        hitSelectedObject = true;

                        // Without Ctrl, buttons selected in other panels are cleared, so a
                        // selection lives in a single panel; with Ctrl, selections in other panels
                        // are kept.
                        if ((ModifierKeys & Keys.Control) != Keys.Control)
                        {
                            foreach (LayoutObject obj in layoutSource.GridObjects)
                            {
                                if ((obj is _PanelObject) && obj != panelObject)
                                {
                                    ((_PanelObject)obj).UnselectButtons();
                                }
                            }
                        }

                        _PanelObject pObj = panelObject;
                        _ButtonOverlay bOverlay = pObj.GetButtonOverlay(mLoc);

                        if (bOverlay != null)
                        {
                            // On LCP panels a press never starts a move or rubber band; it only
                            // forwards a click to a running scroll.
                            if (_PanelObject.IsLcpObject(pObj))
                            {
                                if (bOverlay.PButton != null && bOverlay.PButton.AssignedLcpGroup != null)
                                {
                                    _PanelObject.LCPGroup lcpGroupScrolling = ((LCPProfileObject)pObj).LcpGroupScrolling;
                                    if (lcpGroupScrolling != null)
                                    {
                                        // The click goes to the scroller only when the pressed
                                        // button belongs to the group that is currently scrolling.
                                        if (lcpGroupScrolling == bOverlay.PButton.AssignedLcpGroup)
                                        {
                                            ((LCPProfileObject)pObj).ButtonScroll.ScrollLcpGroupClick();
                                        }
                                    }
                                }
                            }
                            else if (bOverlay.PButton == null)
                            {
                                // An empty slot starts a rubber-band selection only with no Ctrl
                                // or Shift held; both corners start at the press point, giving a
                                // zero-size box.
                                if ((ModifierKeys & Keys.Control) != Keys.Control &&
                                (ModifierKeys & Keys.Shift) != Keys.Shift)
                                {
                                    pObj.DragSelectSubComponents = true;
                                    pObj.StartDragSelectSubComponentPos = pObj.EndDragSelectSubComponentPos = mLoc;
                                }
                            }
                            else
                            {
                                ((CPLayoutControl)sender).MoveButtonsFromOverlay = ((CPLayoutControl)sender).MoveButtonsToOverlay = bOverlay;
                                ((CPLayoutControl)sender).MoveButtonsFromPanel = ((CPLayoutControl)sender).MoveButtonsToPanel = pObj;
                                ((CPLayoutControl)sender).MoveMouseLocation = mLoc;
                                // Stores where inside the grabbed overlay the press landed, so
                                // Paint can keep the dragged image aligned under the cursor. For
                                // example, an overlay at (40,20) pressed at (55,28) gives offset
                                // (15,8).
                                pObj.MoveMouseOffset = new Point(mLoc.X - bOverlay.Boundary.X, mLoc.Y - bOverlay.Boundary.Y);

                                // Both the panel flag and the control flag are set; MouseMove,
                                // Paint and MouseUp all read them.
                                pObj.DragMoveSubComponents = true;
                                ((CPLayoutControl)sender).InDraggingButtonsMode = true;
                            }

                            // Pressing an empty slot or an unselected button without modifiers
                            // clears the current selection first, so the press starts a new one.
                            if (pObj.SelectedCount > 0)
                            {
                                if (bOverlay.PButton == null || !bOverlay.PButton.PButtonOverlay.Selected)
                                {
                                    if ((ModifierKeys & Keys.Control) != Keys.Control &&
                                    (ModifierKeys & Keys.Shift) != Keys.Shift)
                                    {
                                        panelObject.UnselectButtons();
                                    }
                                }
                            }

                            // Ctrl toggles only the button under the cursor and leaves the rest of
                            // the selection as it is.
                            if ((ModifierKeys & Keys.Control) == Keys.Control)
                            {
                                pObj.FlipSelectionOnButton(mLoc);
                            }
                            else if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                            {
                                // Shift extends from the lowest-indexed selected button to the
                                // clicked one, inclusive. For example, with 2 and 7 selected, a
                                // Shift click on 4 gives first 2 and last 4, so 2, 3 and 4 get
                                // selected and 7 stays selected.
                                if (panelObject.SelectedCount > 0)
                                {
                                    //Determine shortest index of selected objects
                                    _ButtonOverlay first = panelObject.SelectedButtons()[0];
                                    foreach (_ButtonOverlay overlay in panelObject.SelectedButtons())
                                    {
                                        if (overlay.Index < first.Index)
                                        {
                                            first = overlay;
                                        }
                                    }

                                    //Determine highest index of selected objects
                                    _ButtonOverlay last = panelObject.GetButtonOverlay(mLoc);
                                    // A Shift click that is not on an overlay leaves the selection
                                    // unchanged.
                                    if (last != null)
                                    {
                                        // Swaps the ends so the range check below works when the
                                        // click lies before the lowest selected index.
                                        if (first.Index > last.Index)
                                        {
                                            _ButtonOverlay temp = last;
                                            last = first;
                                            first = temp;
                                        }

                                        // Scans every overlay of the panel and selects those whose
                                        // Index lies inside the range; buttons already selected
                                        // outside it are not removed.
                                        foreach (_ButtonOverlay overlay in panelObject.GetButtonOverlays())
                                        {
                                            if (overlay.Index >= first.Index &&
                                            overlay.Index <= last.Index)
                                            {
                                                panelObject.SelectButton(overlay);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no modifier the clicked slot is added to the selection, so
                                // a move drag carries it along with anything already selected.
                                pObj.SelectButton(bOverlay);
                            }
                        }
                    }

                    // A left click that hit no panel, or a panel without a sub-component
                    // selection, clears button selections in every panel.
                    if (!hitSelectedObject)
                    {
                        foreach (LayoutObject lObj in layoutSource.GridObjects)
                        {
                            if (lObj is _PanelObject)
                            {
                                ((_PanelObject)lObj).UnselectButtons();
                            }
                        }
                    }
                }
            }
            else //Reorder Groups
            {
                // In re-order mode only left clicks on buttons of the group being re-ordered
                // count; presses elsewhere are ignored.
                if (e.Button == MouseButtons.Left)
                {
                    panelObject = ((CPLayoutControl)sender).GetPanelObject(mLoc);
                    if (panelObject != null && ((CPLayoutControl)sender).SelectedSubComponent)
                    {
                        // Re-ordering applies to RCP panels, so the overlay is cast to the RCP
                        // overlay type to reach its panel button.
                        RCPButtonOverlay bOverlay = (RCPButtonOverlay)(panelObject.GetButtonOverlay(mLoc));
                        if (bOverlay != null && bOverlay.PButton != null && bOverlay.PButton.Group == ((CPLayoutControl)sender).ReOrderGroup)
                        {
                            // Selection mirrors membership in the pending order: a selected button
                            // is removed and unselected, an unselected one is appended and
                            // selected, so the click sequence sets the new order.
                            if (bOverlay.Selected)
                            {
                                bOverlay.PButton.Group.RemoveFromPendingOrder(bOverlay.RcpPanelButton);
                                panelObject.UnselectButton(bOverlay);
                            }
                            else
                            {
                                bOverlay.PButton.Group.AddToPendingOrder(bOverlay.RcpPanelButton);
                                panelObject.SelectButton(bOverlay);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a left-button gesture on every panel of the layout. The rubber band is stopped and
        /// its corners reset to (0,0). If a move drag was running and Paint has not set the No
        /// cursor, the selected buttons are moved to the target recorded during MouseMove.
        /// Afterwards the drag flags on the panel and the control are cleared.
        /// </summary>
        private void RCPLayoutWall_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A layout with no source is skipped entirely.
                if (((CPLayoutControl)sender).LayoutSource != null)
                    foreach (LayoutObject lObj in ((CPLayoutControl)sender).LayoutSource.GridObjects)
                    {
                        if (lObj is _PanelObject)
                        {
                            _PanelObject pObj = (_PanelObject)lObj;
                            pObj.DragSelectSubComponents = false;
                            pObj.StartDragSelectSubComponentPos = pObj.EndDragSelectSubComponentPos = new Point();

                            // Paint sets Cursors.No when the dragged image has left the drawing
                            // area, and this check turns that state into a cancelled move.
                            if (pObj.DragMoveSubComponents && (mainFormControl.Cursor != Cursors.No))
                            {
                                pObj.MoveButtonPosition(sender, ((CPLayoutControl)sender).MoveButtonsFromOverlay, ((CPLayoutControl)sender).MoveButtonsToPanel, ((CPLayoutControl)sender).MoveButtonsToOverlay);
                                // After the move, selected slots that no longer hold a button are
                                // removed. The index is stepped back after each RemoveAt so the
                                // element that shifts into slot i is still checked.
                                for (int i = 0; i < pObj.SelectedButtons().Count; i++)
                                {
                                    if (pObj.SelectedButtons()[i].PButton == null)
                                    {
                                        pObj.SelectedButtons()[i].Selected = false;
                                        pObj.SelectedButtons().RemoveAt(i);
                                        i--;
                                    }
                                }
                            }

                            ((_PanelObject)lObj).DragMoveSubComponents = false;
                            ((CPLayoutControl)sender).InDraggingButtonsMode = false;
                        }
                    }
            }
        }

        /// <summary>
        /// Stores the virtual mouse position for this and other handlers, including
        /// CancelLcpGroupScroll. In normal mode it walks every panel to update hover highlights,
        /// the move-drag target, rubber-band and layout-wide drag selection, and LCP group
        /// scrolling. It then clears the control's hover selection and hover group unless a panel
        /// set them during this pass. In re-order mode it only picks the cursor shape.
        /// </summary>
        private void RCPLayoutWall_MouseMove(object sender, MouseEventArgs e)
        {
            virtualMouseLocation = ((CPLayoutControl)sender).GetVirtualMouseLocation(e);

            if (!((CPLayoutControl)sender).ReOrderGroupFlag)
            {
                // These locals record whether any panel set the control's hover state during this
                // pass; the reset at the end depends on them.
                bool mouseOverGroup = false;
                bool mouseOverSelection = false;

                if (((CPLayoutControl)sender).LayoutSource != null)
                {
                    LayoutGrid layoutSource = ((CPLayoutControl)sender).LayoutSource;

                    foreach (LayoutObject lObj in layoutSource.GridObjects)
                    {
                        if (lObj is _PanelObject)
                        {
                            _PanelObject pObj = (_PanelObject)lObj;
                            // Set when this move starts a scroll on this panel, so the cancel
                            // check further down does not stop it again in the same pass.
                            bool dontCancelLcpScroll = false;
                            if (pObj.Contains(virtualMouseLocation))
                            {
                                if (pObj.SelectedSubComponents(virtualMouseLocation))
                                {
                                    _ButtonOverlay bOverlay = pObj.GetButtonOverlay(virtualMouseLocation);
                                    // The control is told the cursor is over a selected button
                                    // only when that exact overlay is part of the panel's
                                    // selection.
                                    if (bOverlay != null && pObj.SelectedButtons().Contains(bOverlay))
                                    {
                                        ((CPLayoutControl)sender).MouseOverSelection = true;
                                        mouseOverSelection = true;
                                    }
                                    if (bOverlay != null && bOverlay.PButton != null)
                                    {
                                        ((CPLayoutControl)sender).MouseOverGroup = bOverlay.PButton.Group;
                                        mouseOverGroup = true;
                                    }
                                }

                                // Covers plain hovering, with no left button, and any drag already
                                // in progress. Holding the left button without a drag goes to the
                                // else branch, which only tracks the move target and hover
                                // highlight.
                                if (e.Button != MouseButtons.Left ||
                                    pObj.DragMoveSubComponents || pObj.DragSelectSubComponents)
                                {
                                    _ButtonOverlay[] buttonOverlays = pObj.GetButtonOverlays();
                                    // Outside a rubber band, assigned-group highlights are cleared
                                    // first and then rebuilt only for the overlay under the
                                    // cursor.
                                    if (!pObj.DragSelectSubComponents)
                                    {
                                        ((_PanelObject)lObj).UnhighlightAssignedGroupButtons();

                                        foreach (_ButtonOverlay bOverlay in buttonOverlays)
                                        {
                                            if (bOverlay.Boundary.Contains(virtualMouseLocation))
                                            {
                                                // While moving buttons, the hovered panel becomes
                                                // the single selected layout object and the hovered
                                                // overlay becomes the drop target.
                                                if (((CPLayoutControl)sender).InDraggingButtonsMode)
                                                {
                                                    if (!pObj.Selected)
                                                    {
                                                        ((CPLayoutControl)sender).LayoutSource.UnselectAll();
                                                        ((CPLayoutControl)sender).LayoutSource.SelectObject(pObj);
                                                    }

                                                    ((CPLayoutControl)sender).MoveButtonsToOverlay = bOverlay;
                                                    ((CPLayoutControl)sender).MoveButtonsToPanel = pObj;
                                                    ((CPLayoutControl)sender).MoveMouseLocation = virtualMouseLocation;

                                                }

                                                // A regular button group takes precedence; the LCP
                                                // group branch runs only for buttons with no Group,
                                                // and it casts both the panel and the overlay to
                                                // their LCP types.
                                                if (bOverlay.PButton != null && bOverlay.PButton.Group != null)
                                                {
                                                    ((_PanelObject)lObj).HighlightAssignedGroupButtons(bOverlay.PButton.Group);
                                                }
                                                else if (bOverlay.PButton != null && bOverlay.PButton.AssignedLcpGroup != null)
                                                {
                                                    ((LCPProfileObject)lObj).HighlightAssignedGroupButtons(bOverlay.PButton.AssignedLcpGroup);

                                                    //Scroll Groups with this optional feature
                                                    LCPButtonOverlay lcpOverlay = (LCPButtonOverlay)bOverlay;
                                                    LCPProfileObject lcpObject = (LCPProfileObject)lObj;

                                                    // Hovering an LCP group button starts scrolling that
                                                    // group and records it as the panel's scrolling
                                                    // group, which MouseDown compares against on a
                                                    // click.
                                                    lcpObject.ButtonScroll.ScrollLcpGroupStart(lcpOverlay);
                                                    lcpObject.LcpGroupScrolling = bOverlay.PButton.AssignedLcpGroup;

                                                    dontCancelLcpScroll = true;
                                                }
                                                // Exactly the overlay under the cursor gets the
                                                // hover highlight; every other overlay in the panel
                                                // is unhighlighted.
                                                bOverlay.MouseOverHighlightButton();
                                            }
                                            else
                                                bOverlay.MouseOverUnhighlightButton();
                                        }
                                    }
                                    else
                                    {
                                        // The rubber band is rebuilt from the fixed start corner
                                        // and the current point, so dragging in any direction
                                        // gives a valid rectangle. For example, start (50,40) and
                                        // end (20,70) give X=20, Y=40, W=30, H=30.
                                        pObj.EndDragSelectSubComponentPos = virtualMouseLocation;

                                        Rectangle selectAreaBoundary = new Rectangle();

                                        selectAreaBoundary.X = pObj.StartDragSelectSubComponentPos.X < pObj.EndDragSelectSubComponentPos.X ? pObj.StartDragSelectSubComponentPos.X : pObj.EndDragSelectSubComponentPos.X;
                                        selectAreaBoundary.Y = pObj.StartDragSelectSubComponentPos.Y < pObj.EndDragSelectSubComponentPos.Y ? pObj.StartDragSelectSubComponentPos.Y : pObj.EndDragSelectSubComponentPos.Y;
                                        selectAreaBoundary.Width = Math.Abs(pObj.StartDragSelectSubComponentPos.X - pObj.EndDragSelectSubComponentPos.X);
                                        selectAreaBoundary.Height = Math.Abs(pObj.StartDragSelectSubComponentPos.Y - pObj.EndDragSelectSubComponentPos.Y);

                                        foreach (_ButtonOverlay bOverlay in buttonOverlays)
                                        {
                                            // Selection is recomputed on every move, so shrinking
                                            // the box unselects buttons it no longer touches.
                                            if (bOverlay.Boundary.IntersectsWith(selectAreaBoundary))
                                            {
                                                pObj.SelectButton(bOverlay);
                                            }
                                            else
                                            {
                                                pObj.UnselectButton(bOverlay);
                                            }

                                            // Hover highlighting keeps following the cursor while
                                            // the box is being drawn.
                                            if (bOverlay.Boundary.Contains(virtualMouseLocation))
                                                bOverlay.MouseOverHighlightButton();
                                            else
                                                bOverlay.MouseOverUnhighlightButton();
                                        }
                                    }
                                    ((CPLayoutControl)sender).Invalidate();
                                }
                                else
                                {

                                    // Left button held but no drag flag is set on this panel, as
                                    // happens when a move started in another panel; this panel is
                                    // still made the target.
                                    if (((CPLayoutControl)sender).InDraggingButtonsMode)
                                    {
                                        if (!pObj.Selected)
                                        {
                                            ((CPLayoutControl)sender).LayoutSource.UnselectAll();
                                            ((CPLayoutControl)sender).LayoutSource.SelectObject(pObj);
                                        }
                                        ((CPLayoutControl)sender).MoveButtonsToPanel = pObj;
                                    }

                                    // Highlights the overlay under the cursor and, while moving
                                    // buttons, makes it the drop target.
                                    if (pObj.SelectedSubComponents(virtualMouseLocation))
                                    {
                                        foreach (_ButtonOverlay bOverlay in pObj.GetButtonOverlays())
                                        {
                                            if (bOverlay.Boundary.Contains(virtualMouseLocation))
                                            {
                                                bOverlay.MouseOverHighlightButton();
                                                if (((CPLayoutControl)sender).InDraggingButtonsMode)
                                                {
                                                    ((CPLayoutControl)sender).MoveButtonsToOverlay = bOverlay;
                                                }
                                            }
                                            else
                                                bOverlay.MouseOverUnhighlightButton();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The cursor is outside this panel. During a move drag the
                                // location is still updated so Paint keeps drawing the dragged
                                // image, and this panel's hover and group highlights are removed.
                                if (((CPLayoutControl)sender).InDraggingButtonsMode)
                                {
                                    ((CPLayoutControl)sender).MoveMouseLocation = virtualMouseLocation;
                                }
                                ((_PanelObject)lObj).UnhighlightAssignedGroupButtons();
                                ((_PanelObject)lObj).UnhighlightMouseOverButtons();
                                ((CPLayoutControl)sender).Invalidate();
                            }

                            // A layout-level drag rectangle selects buttons in every panel,
                            // including panels the cursor is not over.
                            if (((CPLayoutControl)sender).LayoutSource.DragSelectMode)
                            {
                                foreach (_ButtonOverlay bOverlay in pObj.GetButtonOverlays())
                                {
                                    if (((CPLayoutControl)sender).LayoutSource.GetDragRectangle().IntersectsWith(bOverlay.Boundary))
                                    {
                                        pObj.SelectButton(bOverlay);
                                    }
                                    else
                                    {
                                        pObj.UnselectButton(bOverlay);
                                    }
                                }
                            }

                            if (lObj is LCPProfileObject)
                            {
                                LCPProfileObject lcpProfileObject = (LCPProfileObject)lObj;

                                // A running scroll on an LCP panel is stopped unless the cursor is
                                // over the first or last button of an LCP group in that panel, or
                                // the scroll was started during this same move.
                                if (lcpProfileObject.LcpGroupScrolling != null && !dontCancelLcpScroll)
                                {
                                    //Cancel Scroll If LCPGroup not found within Panel Bounds
                                    bool hitGroupButton = false;
                                    // Every overlay on an LCP panel is cast to LCPButtonOverlay by
                                    // the foreach.
                                    foreach (LCPButtonOverlay bOverlay in pObj.GetButtonOverlays())
                                    {
                                        if (bOverlay.Boundary.Contains(virtualMouseLocation))
                                        {
                                            if (bOverlay.PButton != null && bOverlay.PButton.AssignedLcpGroup != null)
                                            {
                                                if (bOverlay.PButton.AssignedLcpGroup.ButtonIsFirst(bOverlay.PButton.Index) ||
                                                bOverlay.PButton.AssignedLcpGroup.ButtonIsLast(bOverlay.PButton.Index))
                                                {
                                                    hitGroupButton = true;
                                                }
                                            }
                                        }
                                    }
                                    // Stops the scroll when no first or last group button is under
                                    // the cursor in this panel.
                                    if (!hitGroupButton)
                                    {
                                        Trace.TraceEvent4("LCP SCroll stopped (1) ");
                                        (lcpProfileObject).ButtonScroll.ScrollLcpGroupStop();
                                    }
                                }
                            }
                        }
                    }
                }
                // Clears the control's hover state unless some panel set it during this pass.
                if (!mouseOverSelection)
                    ((CPLayoutControl)sender).MouseOverSelection = false;
                if (!mouseOverGroup)
                    ((CPLayoutControl)sender).MouseOverGroup = null;
            }
            else // ReOrderGroupMode is ON
            {
                // In re-order mode the Hand cursor shows only over buttons of the group being
                // re-ordered; anywhere else on a panel shows the default cursor.
                _PanelObject panelObject = ((CPLayoutControl)sender).GetPanelObject(virtualMouseLocation);
                if (panelObject != null)
                {
                    if (panelObject.SelectedSubComponents(virtualMouseLocation))
                    {
                        _ButtonOverlay bOverlay = panelObject.GetButtonOverlay(virtualMouseLocation);
                        if (bOverlay != null && bOverlay.PButton != null && bOverlay.PButton.Group == ((CPLayoutControl)sender).ReOrderGroup)
                            Cursor = Cursors.Hand;
                        else
                            Cursor = Cursors.Default;
                    }
                    else
                        Cursor = Cursors.Default;
                }
            }
        }

        private void assignRCPControlRoomButton_Click(object sender, EventArgs e)
        {
            LayoutGrid layoutSource = CPLayoutWall.LayoutSource;
            if (layoutSource.MainSelectedObject != null)
            {
                _PanelObject pObj = layoutSource.MainSelectedObject as _PanelObject;

            }
        }

        private void assignRCPCameraButton_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// While a move drag is in progress, draws a floating copy of the selected buttons that
        /// follows the cursor, as long as the move location lies inside the visible clip. It also
        /// sets Cursors.No when the copy is dragged too far left or up, which MouseUp reads to
        /// cancel the move.
        /// </summary>
        private void RCPLayoutWall_Paint(object sender, PaintEventArgs e)
        {
            foreach (LayoutObject lObj in ((CPLayoutControl)sender).LayoutSource.GridObjects)
            {
                if (lObj is _PanelObject)
                {
                    _PanelObject pObj = (_PanelObject)lObj;

                    //Draw selected buttons in addition to hovering button
                    if (pObj.DragMoveSubComponents)
                    {
                        if (e.Graphics.VisibleClipBounds.Contains(((CPLayoutControl)sender).MoveMouseLocation))
                        {
                            // The sentinels are narrowed to the bounding box of the selected
                            // overlays that hold a button; empty selected slots are not drawn and
                            // do not widen the box.
                            int least_x = int.MaxValue;
                            int least_y = int.MaxValue;
                            int highest_x = int.MinValue;
                            int highest_y = int.MinValue;
                            foreach (_ButtonOverlay bOverlay in pObj.SelectedButtons())
                            {
                                if (bOverlay.PButton != null)
                                {
                                    if (bOverlay.Boundary.X < least_x)
                                        least_x = bOverlay.Boundary.X;
                                    if (bOverlay.Boundary.Y < least_y)
                                        least_y = bOverlay.Boundary.Y;
                                    if ((bOverlay.Boundary.X + bOverlay.Boundary.Width) > highest_x)
                                        highest_x = bOverlay.Boundary.X + bOverlay.Boundary.Width;
                                    if ((bOverlay.Boundary.Y + bOverlay.Boundary.Height) > highest_y)
                                        highest_y = bOverlay.Boundary.Y + bOverlay.Boundary.Height;
                                }
                            }

                            if (((CPLayoutControl)sender).MoveButtonsFromOverlay != null)
                            {
                                // The bitmap covers just that bounding box. For example, overlays
                                // at (40,20) and (80,20), each 30x20, give least (40,20), highest
                                // (110,40) and a 70x20 bitmap.
                                Rectangle copyRange = new Rectangle(0, 0, (highest_x - least_x), (highest_y - least_y));
                                Bitmap copyMap = new Bitmap(copyRange.Width, copyRange.Height);
                                Graphics newGraphics = Graphics.FromImage(copyMap);

                                foreach (_ButtonOverlay bOverlay in pObj.SelectedButtons())
                                {
                                    if (bOverlay.PButton != null)
                                    {
                                        // Each overlay is drawn shifted by the box origin, so the
                                        // top-left of the box maps to (0,0) in the bitmap.
                                        Rectangle boundary = new Rectangle(bOverlay.Boundary.X - least_x, bOverlay.Boundary.Y - least_y,
                                        bOverlay.Width, bOverlay.Height);
                                        bOverlay.PaintOverlay(newGraphics, boundary);
                                    }
                                }
                                {
                                    // Mouse minus grab offset is where the grabbed overlay's
                                    // top-left should be; subtracting that overlay's position
                                    // inside the bitmap gives the bitmap origin. For example,
                                    // mouse (200,100), offset (15,8), grabbed overlay at (80,20)
                                    // and least (40,20) give (145,92).
                                    Point copyLocation = new Point((((CPLayoutControl)sender).MoveMouseLocation.X - pObj.MoveMouseOffset.X) - (((CPLayoutControl)sender).MoveButtonsFromOverlay.Boundary.X - least_x),
                                        (((CPLayoutControl)sender).MoveMouseLocation.Y - pObj.MoveMouseOffset.Y) - (((CPLayoutControl)sender).MoveButtonsFromOverlay.Boundary.Y - least_y));

                                    // The copy counts as out of bounds once it is more than one
                                    // button width left of, or one button height above, the
                                    // panel's button drawing area.
                                    if ((copyLocation.X <= pObj.ButtonsDrawingArea.X - _ButtonOverlay.ButtonWidth) ||
                                    (copyLocation.Y <= pObj.ButtonsDrawingArea.Y - _ButtonOverlay.ButtonHeight))
                                    {
                                        Cursor = Cursors.No;
                                    }
                                    else
                                    {
                                        Cursor = Cursors.Default;
                                    }

                                    // The bitmap and its Graphics are disposed right after
                                    // drawing, so a new copy is built on every paint.
                                    e.Graphics.DrawImageUnscaled(copyMap, copyLocation);
                                    newGraphics.Dispose();
                                    copyMap.Dispose();
                                }
                            }
                            else
                            {
                                // With no source overlay recorded no copy is drawn, and the cursor
                                // is reset so an earlier No state does not remain.
                                Cursor = Cursors.Default;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles edits to macro rows, ignoring header events. When the primary column changes,
        /// the RCP button group whose assigned macro list is the very object bound to the grid,
        /// compared by reference, has its macro names refreshed in the tree; only the first such
        /// group is updated. The row is then revalidated and the session marked modified for any
        /// column.
        /// </summary>
        private void macroEditorGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                if (e.ColumnIndex == macroEditorGridView.PrimaryColumnIndex)
                {
                    foreach (RCPButtonGroup bg in Tables.RCPButtonGroupList)
                    {
                        if (bg.GetAssignedMacroList() == macroEditorGridView.DataSource)
                        {
                            UpdateTreeListRCPMacroDefinitionNames(bg);
                            break;
                        }
                    }
                }
                RCPMacroDefnGridView_PassiveValidation(sender, e.RowIndex);
                SetModifiedSession(true, false);
            }
        }
    }
}
