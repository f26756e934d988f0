/*
 * Extends the WinForms TreeView so that several nodes can be selected: native selection is always
 * cancelled, and the "selection" is a list of nodes whose colors are swapped to the system
 * highlight colors. Mouse down and mouse click work as a pair: OnMouseDown builds Shift ranges and
 * replaces the selection on plain or right clicks, then OnMouseClick clears, toggles or expands
 * based on the same node and modifier keys. Header nodes are kept in a separate wrapper list that
 * changes the cursor, expand-glyph clicks and Ctrl behaviour. Hidden nodes are kept in a third
 * list that blocks expansion and plain clicks. The arrow keys and Return act on the most recently
 * added selected node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class MultiselectTreeView : TreeView
    {
        /// <summary>
        /// Kept in insertion order, which matters: the last entry is the keyboard anchor in
        /// OnKeyDown and the end of the run found by GetLastContiguousSelectedNodes.
        /// </summary>
        private List<TreeNode> _selectedNodes;
        /// <summary>
        /// Wrappers are found by reference equality on their Node, not by the wrapper itself.
        /// </summary>
        private List<HeaderNode> _headerNodes;
        /// <summary>
        /// Nodes stay in the tree; membership only blocks expansion in OnBeforeExpand and plain
        /// clicks in OnMouseClick. Nothing in this class removes a node from this list.
        /// </summary>
        private List<TreeNode> _hiddenNodes;

        /// <summary>
        /// Message ids and the extended-style flag used in OnHandleCreated to turn on the native
        /// control's own double buffering.
        /// </summary>
        private const int TVM_SETEXTENDEDSTYLE = 4396;
        private const int TVM_GETEXTENDEDSTYLE = 4397;
        private const int TVS_EX_DOUBLEBUFFER = 4;

        /// <summary>
        /// Used by VScrollVisible to read the window style bits and test the vertical scrollbar
        /// flag.
        /// </summary>
        private const int GWL_STYLE = (-16);
        private const int WS_VSCROLL = 0x00200000;
         
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, 
        IntPtr wp, IntPtr lp);

        [DllImport ("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport ("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        public MultiselectTreeView() : base()
        {
            _selectedNodes = new List<TreeNode>();
            _headerNodes = new List<HeaderNode>();
            _hiddenNodes = new List<TreeNode>();

            // Managed double buffering covers painting done through WinForms; the native tree gets
            // its own flag once its handle exists.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.AllPaintingInWmPaint, true);
        }

        // For Mono: before a node is owner drawn its TreeView paints the node's bounds white, where
        // Windows leaves the tree background. The background is put back first.
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Mono is detected by the presence of its runtime type, and only the OwnerDrawAll mode
            // paints the full row, so only that case needs the fill.
            if (Type.GetType("Mono.Runtime") != null && DrawMode == TreeViewDrawMode.OwnerDrawAll)
            {
                using (SolidBrush brush = new SolidBrush(BackColor))
                {
                    e.Graphics.FillRectangle(brush, e.Node.Bounds);
                }
            }
            base.OnDrawNode(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            // Both the mask and the value carry the same flag, so only that bit is switched on.
            // This runs on every handle creation, so a recreated handle gets the style again.
            SendMessage(this.Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// A 32-bit process calls the GetWindowLong export and a 64-bit one calls GetWindowLongPtr,
        /// because user32 exports GetWindowLongPtr only in 64-bit builds.
        /// </summary>
        public static IntPtr GetWindowLong(IntPtr hWnd, int nIndex)
        {
            if (IntPtr.Size == 4)
                return GetWindowLong32(hWnd, nIndex);

            else
                return GetWindowLongPtr64(hWnd, nIndex);
        }

        public bool VScrollVisible()
        {

            try
            {
                // Only the low 32 bits are tested, where the scrollbar style bit lives.
                return (GetWindowLong(this.Handle, GWL_STYLE).ToInt32() & WS_VSCROLL) != 0;
            }
            catch (EntryPointNotFoundException)
            {
                // Mono has no user32 window styles: the bar is shown when the expanded nodes
                // don't fit.
                int shown = 0;
                // Counts every row reachable by walking expanded nodes from the first root. For
                // example, 12 such rows with VisibleCount 10 reports a scrollbar; an empty tree
                // counts 0 and reports none.
                for (TreeNode node = Nodes.Count > 0 ? Nodes[0] : null; node != null; node = node.NextVisibleNode)
                {
                    shown++;
                }
                return shown > VisibleCount;
            }
        }
        public List<TreeNode> GetSelectedNodes()
        {
            // Returns the live list, not a copy, so a caller that edits it changes the selection
            // without changing any node's colors.
            return _selectedNodes;
        }

        /// <summary>
        /// Returns whether the TreeNode passed in is hidden or not.
        /// </summary>
        /// <param name="n">The TreeNode to determine hidden status</param>
        /// <returns></returns>
        public bool NodeIsHidden(TreeNode n)
        {
            return _hiddenNodes.Contains(n);
        }

        public bool NodeIsSelected(TreeNode n)
        {
            return _selectedNodes.Contains(n);
        }

        public void HideNode(TreeNode n)
        {
            // A null node is ignored, and a node already in the list is not added again.
            if (n != null)
                if (_hiddenNodes.Contains(n) == false)
                    _hiddenNodes.Add(n);
        }

        public void SelectNode(TreeNode n)
        {
            try
            {
                if (n != null)
                {
                    // Adding and highlighting happen together, which keeps the list and the colors
                    // in step. A duplicate call leaves both unchanged.
                    if (_selectedNodes.Contains(n) == false)
                    {
                        _selectedNodes.Add(n);
                        HighlightNode(n);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is passed to the Trace helper and not rethrown, so callers never
                // see a failure from here.
                Trace.WriteException(ex, false, false, "", "", "");
            }
        }

        public void UnselectNode(TreeNode n)
        {
            try
            {
                if (n != null)
                {
                    if (_selectedNodes.Contains(n) == true)
                    {
                        // The colors are reset while the node is still known to be selected, and
                        // then it is dropped from the list.
                        UnHighlightNode(n);
                        _selectedNodes.Remove(n);
                        Trace.TraceEvent("TreeNode: Removed node.  Total # nodes: " + _selectedNodes.Count);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false, false, "", "", "");
            }
        }

        /// <summary>
        /// Walks backward from the newest selection and keeps going while each earlier entry's
        /// Index is exactly one below the last one kept. It returns the run in ascending order; an
        /// empty selection gives an empty list.
        /// </summary>
        private List<TreeNode> GetLastContiguousSelectedNodes()
        {
            int currNodeIndex, lastNodeIndex = -1;
            List<TreeNode> retList = new List<TreeNode>();

            for (int i = _selectedNodes.Count - 1; i >= 0; i--)
            {
                currNodeIndex = _selectedNodes[i].Index;

                if (lastNodeIndex == -1)
                {
                    lastNodeIndex = currNodeIndex;
                    // Insert at 0 keeps the result ordered by ascending index. For example,
                    // selections in the order 7, 2, 3, 4 give 4, 3, 2 and then stop at 7,
                    // returning [2, 3, 4].
                    retList.Insert(0, _selectedNodes[i]);
                }
                // previous index must be one less than current index to be contiguous
                else if (currNodeIndex + 1 == lastNodeIndex)
                {
                    lastNodeIndex = currNodeIndex;
                    retList.Insert(0, _selectedNodes[i]);
                }
                // we've reached a node that is not contiguous, return nodes
                else
                {
                    return retList;
                }
            }

            return retList;
        }

        public void UnselectAll()
        {
            // Colors are reset while the list is still intact; RemoveAllNodes only clears the list
            // and touches no colors.
            foreach (TreeNode n in _selectedNodes)
            {
                UnHighlightNode(n);
            }

            RemoveAllNodes();
        }
        
        private void ToggleNode(TreeNode tn)
        {
            if (NodeIsSelected(tn) == true)
            {
                UnselectNode(tn);
            }
            else
            {
                SelectNode(tn);
            }
        }

        private void RemoveAllNodes()
        {
            _selectedNodes.Clear();
        }

        private void HighlightNode(TreeNode n)
        {
            n.BackColor = SystemColors.Highlight;
            n.ForeColor = SystemColors.HighlightText;
        }

        private void UnHighlightNode(TreeNode n)
        {
            // Color.Empty lets the node fall back to the tree's own colors.
            n.BackColor = Color.Empty;
            n.ForeColor = Color.Empty;
        }
        
        public void AddHeaderNode(TreeNode n)
        {
            // Duplicates are not checked, so one node can be wrapped twice; RemoveHeaderNode then
            // drops only the first match.
            _headerNodes.Add(new HeaderNode(n));

            Trace.TraceEvent("TreeNode: Added header node '" + n.Text + "'.  Total header nodes: " + _headerNodes.Count);
        }

        public void RemoveHeaderNode(TreeNode n)
        {
            if (IsHeaderNode(n) == true)
            {
                // The index is looked up again after IsHeaderNode confirmed a match, so it is
                // never -1 here.
                _headerNodes.RemoveAt(GetHeaderNodeIndex(n));
                Trace.TraceEvent("TreeNode: Removed header node '" + n.Text + "'.  Total header nodes: " + _headerNodes.Count);
            }
        }

        public void ClearHeaderNodes()
        {
            _headerNodes.Clear();
            Trace.TraceEvent("TreeNode: All header nodes cleared");
        }

        public bool IsHeaderNode(TreeNode n)
        {
            foreach (HeaderNode hn in _headerNodes)
                if( hn.Node == n )
                    return true;

            return false;
        }

        public HeaderNode GetHeaderNode(TreeNode n)
        {
            int index = GetHeaderNodeIndex(n);

            if (index >= 0)
                return _headerNodes[index];

            return null;
        }

        private int GetHeaderNodeIndex(TreeNode n)
        {
            for (int z = 0; z < _headerNodes.Count; z++)
                if (_headerNodes[z].Node == n)
                    return z;

            return -1;
        }

        public void GetNodeOnRow(int x, int y)
        { 
            System.Collections.IEnumerator myEnumerator = this.Nodes.GetEnumerator();
            while (myEnumerator.MoveNext())        
            {
                TreeNode n = ((TreeNode)myEnumerator.Current);
                Trace.TraceEvent(myEnumerator.Current.ToString());
            }        
        }
        #region Overridden Methods

        /// <summary>
        /// We override OnBeforeSelect so that the TreeView does not show the cue that the
        /// node has been selected.  We don't actually ever select a node, we simple highlight
        /// it and perform operations on those selected nodes.  This also allows the developer 
        /// to hook into the MouseClick event to determine when the node has been selected
        /// rather than the TVN_SELECTIONCHANGEDA event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Cancel is set before the base call, so BeforeSelect subscribers receive the event
            // already cancelled.
            e.Cancel = true;
            base.OnBeforeSelect(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The hand cursor over header rows is shown only in FullRowSelect mode; outside that
            // mode the cursor is left as it is.
            if (this.FullRowSelect == true)
            {
                TreeNode n = this.GetNodeAt(e.X, e.Y);

                if (n != null)
                {
                    if (this.IsHeaderNode(n) == true)
                    {
                        this.Cursor = Cursors.Hand;
                    }
                    else
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }

            base.OnMouseMove(e);
        }
        
        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeNode n = this.GetNodeAt(e.X, e.Y);

            if (n != null)
            {
                // Ctrl+right-click toggles only header nodes; on other nodes it does nothing here.
                if (e.Button == MouseButtons.Right && Control.ModifierKeys == Keys.Control)
                {
                    if (this.IsHeaderNode(n))
                    {
                        ToggleNode(n);
                    }
                }
                else if (e.Button == MouseButtons.Right && Control.ModifierKeys != Keys.Shift)
                {
                    UnselectAll();
                    SelectNode(n);
                }
                else if (Control.ModifierKeys != Keys.Control)
                {
                    if (Control.ModifierKeys == Keys.Shift)
                    {
                        // A Shift range is built only between child nodes. The first selected node
                        // (if any) and the clicked node must share a parent.
                        if ((_selectedNodes.Count < 1 || _selectedNodes[0].Parent != null) && n.Parent != null)
                        {
                            if (_selectedNodes.Count < 1 || _selectedNodes[0].Parent == n.Parent)
                            {
                                List<TreeNode> lastNodes = new List<TreeNode>();

                                // The anchor is the last contiguous run when several nodes are
                                // selected, the first sibling when none are, or the single
                                // selected node.
                                if (_selectedNodes.Count > 1)
                                {
                                    lastNodes = GetLastContiguousSelectedNodes();
                                }
                                else if (_selectedNodes.Count < 1)
                                {
                                    lastNodes.Add(n.Parent.Nodes[0]);
                                }
                                else
                                {
                                    lastNodes.Add(_selectedNodes[0]);
                                }
                                UnselectAll();
                                // The selection is rebuilt in three parts: the nodes from the
                                // click up to the anchor, then the anchor run, then the nodes
                                // after the anchor up to the click. For an anchor at 3..5, a click
                                // on 1 selects 1, 2, 3, 4, 5 and a click on 8 selects 3, 4, 5, 6,
                                // 7, 8.
                                if (n.Index < lastNodes[0].Index)
                                {
                                    for (int i = n.Index; i < lastNodes[0].Index; i++)
                                    {
                                        SelectNode(n.Parent.Nodes[i]);
                                    }
                                }

                                foreach (TreeNode tn in lastNodes)
                                {
                                    SelectNode(tn);
                                }

                                if (n.Index > lastNodes[lastNodes.Count - 1].Index)
                                {
                                    for (int i = lastNodes[lastNodes.Count - 1].Index + 1; i <= n.Index; i++)
                                    {
                                        SelectNode(n.Parent.Nodes[i]);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (_selectedNodes.Count > 0)
                        {
                            // Clicking a node that is already selected keeps the group here;
                            // OnMouseClick then decides what remains.
                            if (_selectedNodes.Contains(n) == false)
                            {
                                UnselectAll();
                                SelectNode(n);
                            }
                        }
                        else
                        {
                            SelectNode(n);
                        }
                    }
                }
            }

            base.OnMouseDown(e);
        }

        public bool ClickedOnExpandGlyph(HeaderNode hn, Point p)
        {
            TreeNode n = hn.Node;

            // A node without children gets false before any hit test.
            if (n.Nodes.Count == 0)
                return false;

            Rectangle rect = hn.GlyphPosition;
            // The stored glyph rectangle supplies X and size; only its Y is replaced, using the
            // click's Y and the header's top margin.
            rect.Y = (p.Y / n.TreeView.ItemHeight) * n.TreeView.ItemHeight + p.Y % n.TreeView.ItemHeight + hn.GlyphTopMargin;

            if (rect.Contains(p.X, p.Y))
            {
                return true;
            }
 
            return false;
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            if (e.Node != null)
            {
                // For a hidden node, and for a null node, the base call is skipped, so
                // BeforeExpand is not raised.
                if (NodeIsHidden(e.Node))
                {
                    e.Cancel = true;
                }
                else
                {
                    base.OnBeforeExpand(e);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            TreeNode n = this.GetNodeAt(e.X, e.Y);

            if (n != null)
            {
                // Outside FullRowSelect nothing happens, and base.OnMouseClick is not called, so
                // no MouseClick event is raised.
                if (this.FullRowSelect == true)
                {
                    if (Control.ModifierKeys != Keys.Control)
                    {
                        if (!NodeIsHidden(n))
                        {
                            // MouseClick is raised before the selection changes, and only for
                            // plain or Shift clicks on nodes that are not hidden; Ctrl clicks
                            // never raise it.
                            base.OnMouseClick(e);

                            HeaderNode hn = this.GetHeaderNode(n);

                            if (hn != null)
                            {
                                if (ClickedOnExpandGlyph(hn, new Point(e.X, e.Y)) == true)
                                {
                                    if (n.IsExpanded == true)
                                    {
                                        n.Collapse();
                                    }
                                    else
                                    {
                                        n.Expand();
                                    }
                                }

                                // A plain click on a header never changes the selection; it only
                                // expands or collapses through the glyph.
                                return;
                            }
                            else if (Control.ModifierKeys != Keys.Shift)
                            {
                                UnselectAll();
                            }
                            else
                            {
                                // A Shift click stops here because OnMouseDown has already built
                                // the range.
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (this.IsHeaderNode(n))
                    {
                        return;
                    }

                    // Children of different parents are never selected together: if any selected
                    // node has another parent, the selection is cleared first. Root nodes skip
                    // this check.
                    if (n.Parent != null)
                    {
                        bool unselectAll = false;

                        foreach (TreeNode selectedNode in _selectedNodes)
                        {
                            if (selectedNode.Parent != n.Parent)
                            {
                                unselectAll = true;
                                break;
                            }
                        }

                        if (unselectAll == true)
                        {
                            UnselectAll();
                        }
                    }

                    // After a plain click the selection is empty, so this always selects the node.
                    // After a Ctrl click it flips the node's state.
                    ToggleNode(n);
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (_selectedNodes.Count > 0)
            {
                // The most recently added node is the anchor, which after a Shift range can be the
                // end of the anchor run, not the clicked node.
                TreeNode tn = _selectedNodes[_selectedNodes.Count - 1];

                if (e.KeyCode == Keys.Down)
                {
                    if (tn.NextVisibleNode != null)
                    {
                        UnselectAll();
                        // Up and Down replace the whole selection with the single neighbouring
                        // visible row. At the first or last row nothing changes.
                        SelectNode(tn.NextVisibleNode);
                    }
                }
                else if (e.KeyCode == Keys.Up)
                {
                    if (tn.PrevVisibleNode != null)
                    {
                        UnselectAll();
                        SelectNode(tn.PrevVisibleNode);
                    }
                }
                else if (e.KeyCode == Keys.Right)
                {
                    if (tn.IsExpanded == false)
                    {
                        tn.Expand();
                    }
                }
                else if (e.KeyCode == Keys.Left)
                {
                    if (tn.IsExpanded == true)
                    {
                        tn.Collapse();
                    }
                }
                else if (e.KeyCode == Keys.Return)
                {
                    // Return raises MouseClick for a left click at the node's top-left corner,
                    // going straight to the base class so the selection logic in OnMouseClick is
                    // skipped.
                    MouseEventArgs mea = new MouseEventArgs(MouseButtons.Left, 1, tn.Bounds.Left, tn.Bounds.Top, 0);
                    base.OnMouseClick(mea);

                    // Marking the key handled and returning skips base.OnKeyDown for Return. Other
                    // keys, and any key with nothing selected, go to the base class.
                    e.Handled = true;
                    return;
                }
            }

            base.OnKeyDown(e);
        }
        #endregion
    }
}
