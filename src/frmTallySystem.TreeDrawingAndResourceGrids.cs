/*
 * Handles menu, drawing, drag-and-drop and cell-edit events for the form's resource trees and
 * editable grids. Owner-drawn tree nodes all go through DrawNodesForTrees, which sizes each row
 * from the tree's width and item height and paints header nodes and item nodes in distinct styles.
 * Edits in the resource I/O grid and the status-output grid follow one path: tie the row to the
 * currently selected device, unit or panel, adjust dependent fields, run passive validation, and
 * for valid rows queue configuration updates through UpdateTSIConfiguration before marking the
 * session modified. The paste flag, the paintTree flag and the current device, unit and panel
 * fields are shared form state that these handlers read but do not set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TallyConsoleApplication.Properties;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem
    {
        /// <summary>
        /// Shows the save-as dialog modally and adjusts TopMost on both windows before and after
        /// ShowDialog.
        /// </summary>
        private void saveAsRemoteSessiontoolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmTSISaveAs frmTSISaveAs = new frmTSISaveAs(this, true);
            // Before the dialog opens, the form drops TopMost only when dialogs are configured to
            // stay on top; otherwise it keeps its current value.
            this.TopMost = (!Config.KeepDialogBoxesOnTop && this.TopMost);
            Form form = frmTSISaveAs;
            // The dialog is on top either by configuration or because the form was. Example: with
            // KeepDialogBoxesOnTop true and the form on top, the form becomes not-topmost and the
            // dialog topmost.
            bool topMost = Config.KeepDialogBoxesOnTop || this.TopMost;
            form.TopMost = topMost;
            frmTSISaveAs.ShowDialog();
            // After ShowDialog returns, the same pair of expressions runs again. With
            // KeepDialogBoxesOnTop true the form ends up TopMost even if it was not before; with
            // it false the form's value is left unchanged.
            frmTSISaveAs.TopMost = (!Config.KeepDialogBoxesOnTop && this.TopMost);
            Form form2 = this;
            topMost = (Config.KeepDialogBoxesOnTop || this.TopMost);
            form2.TopMost = topMost;
        }

        /// <summary>
        /// Column insertion and removal are delegated to whichever grid is current, so
        /// currentGridView must be set before these menu items are used.
        /// </summary>
        private void removeColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.currentGridView.removeColumn_Click(sender, e);
        }

        private void insertColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.currentGridView.insertColumn_Click(sender, e);
        }

        /// <summary>
        /// Cell validation here only refreshes the row's passive validation state. e.Cancel is
        /// never set, so an invalid value never keeps the user in the cell; the source and
        /// destination grids below behave the same way.
        /// </summary>
        private void signalGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            this.signalGridView_PassiveValidation(sender, e.RowIndex);
        }

        private void sourceGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            this.sourceGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// Marshals to the UI thread. When called from another thread it posts itself through
        /// BeginInvoke and returns at once, so the availability list is refreshed later, not before
        /// this call returns. Nothing happens while mainFormControl is null.
        /// </summary>
        public void UpdateAvailabilityResourceDeviceList()
        {
            if (frmTallySystem.mainFormControl != null)
            {
                if (frmTallySystem.mainFormControl.InvokeRequired)
                {
                    frmTallySystem.mainFormControl.BeginInvoke(new MethodInvoker(UpdateAvailabilityResourceDeviceList));
                    return;
                }
                frmTallySystem.availableResourceDevices.UpdateAvailabilityList();
            }
        }

        /// <summary>
        /// Uses the same marshalling pattern for the tally map input style availability list, so
        /// the refresh is asynchronous when called off the UI thread.
        /// </summary>
        public void UpdateAvailabilityTallyMapInputStyles()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.BeginInvoke(new MethodInvoker(UpdateAvailabilityTallyMapInputStyles));
                return;
            }
            frmTallySystem.availableTallyMapInputStyles.UpdateAvailabilityList();
        }

        private void destGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            this.destGridView_PassiveValidation(sender, e.RowIndex);
        }

        private void resourceTreeTab_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// After a header click the grid is repainted and the first selected row, if any, is
        /// deselected. When several rows are selected, only that one is cleared. The two handlers
        /// below do the same for their grids.
        /// </summary>
        private void signalGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            this.signalGridView.Refresh();
            if (this.signalGridView.SelectedRows.Count > 0)
            {
                this.signalGridView.SelectedRows[0].Selected = false;
            }
        }

        private void tallyAreaGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            this.tallyAreaGridView.Refresh();
            if (this.tallyAreaGridView.SelectedRows.Count > 0)
            {
                this.tallyAreaGridView.SelectedRows[0].Selected = false;
            }
        }

        private void sourceGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            this.sourceGridView.Refresh();
            if (this.sourceGridView.SelectedRows.Count > 0)
            {
                this.sourceGridView.SelectedRows[0].Selected = false;
            }
        }

        /// <summary>
        /// Paints one node of an owner-drawn MultiselectTreeView in one of three styles. Visible
        /// header nodes get a rounded bar, an expand glyph and text. Hidden header nodes get a dark
        /// bar with no text. Item nodes get a selection background, an optional icon, a colored bar
        /// and text. Row geometry comes from the tree's width and ItemHeight, not from the node's
        /// own bounds.
        /// </summary>
        private void DrawNodesForTrees(MultiselectTreeView mtv, DrawTreeNodeEventArgs e)
        {
            // text holds a progress marker that is updated as drawing proceeds and is passed to
            // the trace log if an exception escapes.
            string text = Utils.__LINE__(18647);
            try
            {
                text = Utils.__LINE__(18651);
                // Nodes with empty bounds are skipped entirely.
                if (!e.Bounds.IsEmpty)
                {
                    text = Utils.__LINE__(18655);
                    // Rows are narrowed by 18 px when the vertical scroll bar is showing, so the
                    // bar does not cover their right edge.
                    int scrollBarWidth = 0;
                    if (mtv.VScrollVisible())
                    {
                        scrollBarWidth = 18;
                    }
                    if (mtv.IsHeaderNode(e.Node))
                    {
                        text = Utils.__LINE__(18664);
                        HeaderNode headerNode = mtv.GetHeaderNode(e.Node);
                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        if (!mtv.NodeIsHidden(e.Node))
                        {
                            text = Utils.__LINE__(18672);
                            Rectangle rectangle = NodeBounds(mtv, e.Node);
                            rectangle.X = 0;
                            rectangle.Y = e.Bounds.Y;
                            // Width example: a 300 px tree with the scroll bar visible gives 300 -
                            // 5 - 18 = 277 px. The height leaves 4 px of the item height as a gap
                            // below each bar.
                            rectangle.Width = mtv.Width - 5 - scrollBarWidth;
                            rectangle.Height = mtv.ItemHeight - 4;
                            // Top-level headers use the oversampled rounded fill with the node's
                            // own colors, or fixed highlight colors when selected.
                            if (e.Node.Parent == null)
                            {
                                text = Utils.__LINE__(18686);
                                if (!mtv.NodeIsSelected(e.Node))
                                {
                                    UIGraphics.DrawFilledRoundRectOversampled(e.Graphics, new Pen(e.Node.ForeColor), new SolidBrush(e.Node.BackColor), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, 5f);
                                }
                                else
                                {
                                    UIGraphics.DrawFilledRoundRectOversampled(e.Graphics, new Pen(Color.FromArgb(119, 157, 165)), new SolidBrush(Color.FromArgb(50, 57, 69)), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, 5f);
                                }
                            }
                            else
                            {
                                text = Utils.__LINE__(18701);
                                // Nested headers are indented 20 px per level and lose that much
                                // width. At level 2, with the 277 px width above, X becomes 40 and
                                // the width becomes 237.
                                rectangle.X += 20 * e.Node.Level;
                                rectangle.Width -= rectangle.X;
                                if (!mtv.NodeIsSelected(e.Node))
                                {
                                    UIGraphics.DrawFilledRoundRect(e.Graphics, new Pen(mtv.BackColor), new SolidBrush(Color.FromArgb(57, 63, 72)), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, 5f);
                                }
                                else
                                {
                                    UIGraphics.DrawFilledRoundRect(e.Graphics, new Pen(Color.FromArgb(119, 157, 165)), new SolidBrush(Color.FromArgb(50, 57, 69)), rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, 5f);
                                }
                            }
                            text = Utils.__LINE__(18719);
                            // The expand arrow is drawn only for headers that have children. It
                            // sits at the header's glyph X position and is centered vertically:
                            // with a 20 px bar and a 12 px tall image, the arrow starts 4 px below
                            // the bar's top.
                            if (e.Node.Nodes.Count > 0)
                            {
                                if (e.Node.IsExpanded)
                                {
                                    e.Graphics.DrawImage(Resources.down_arrow_12, new Point(headerNode.GlyphPosition.X, rectangle.Y + (rectangle.Height - Resources.down_arrow_12.Height) / 2));
                                }
                                else
                                {
                                    e.Graphics.DrawImage(Resources.right_arrow_12, new Point(headerNode.GlyphPosition.X, rectangle.Y + (rectangle.Height - Resources.right_arrow_12.Height) / 2));
                                }
                            }
                            text = Utils.__LINE__(18730);
                            Rectangle bounds;
                            bounds = e.Bounds;
                            // Text starts 7 px after the glyph's right edge and is shortened by
                            // the glyph extent plus 7 px on each side, so it fits between the
                            // glyph and the end of the bar. It is raised 2 px to sit inside the
                            // bar, which is 4 px shorter than the row.
                            bounds.X = bounds.X + headerNode.GlyphPosition.X + headerNode.GlyphPosition.Width + 7;
                            bounds.Width = bounds.Width - (headerNode.GlyphPosition.X + headerNode.GlyphPosition.Width + 7 + 7);
                            bounds.Y -= 2;
                            StringFormat format = new StringFormat
                            {
                                LineAlignment = StringAlignment.Center
                            };
                            Font font = e.Node.NodeFont;
                            if (font == null)
                            {
                                font = mtv.Font;
                            }
                            // Top-level nodes use 11 pt and nested nodes use 9 pt, bold when
                            // selected; only the font family comes from the node or tree font.
                            font = new Font(font.FontFamily, e.Node.Parent == null ? 11f : 9f, mtv.NodeIsSelected(e.Node) ? FontStyle.Bold : FontStyle.Regular);
                            e.Graphics.DrawString(e.Node.Text, font, Brushes.White, bounds, format);
                        }
                        else
                        {
                            text = Utils.__LINE__(18751);
                            // A hidden header still occupies its row, so it is painted as a plain
                            // dark bar of the same geometry with no glyph or text.
                            Rectangle rectangle2 = NodeBounds(mtv, e.Node);
                            rectangle2.X = 0;
                            rectangle2.Y = e.Bounds.Y;
                            rectangle2.Width = mtv.Width - 5 - scrollBarWidth;
                            rectangle2.Height = mtv.ItemHeight - 4;
                            UIGraphics.DrawFilledRoundRect(e.Graphics, new Pen(mtv.BackColor), new SolidBrush(Color.FromArgb(39, 42, 48)), rectangle2.X, rectangle2.Y, rectangle2.Width, rectangle2.Height, 5f);
                        }
                    }
                    else
                    {
                        text = Utils.__LINE__(18768);
                        // Item nodes first get a background at the node's indentation, using the
                        // full item height: a flat fill in the tree's back color when unselected,
                        // or a rounded highlight when selected.
                        Rectangle rectangle3 = NodeBounds(mtv, e.Node);
                        rectangle3.X = e.Bounds.X;
                        rectangle3.Y = e.Bounds.Y;
                        rectangle3.Width = mtv.Width - 5 - scrollBarWidth;
                        rectangle3.Height = mtv.ItemHeight;
                        rectangle3.X += 20 * e.Node.Level;
                        rectangle3.Width -= rectangle3.X;
                        text = Utils.__LINE__(18780);
                        if (!mtv.NodeIsSelected(e.Node))
                        {
                            UIGraphics.DrawFilledRectangle(e.Graphics, new Pen(mtv.BackColor), new SolidBrush(mtv.BackColor), rectangle3.X, rectangle3.Y, rectangle3.Width, rectangle3.Height);
                        }
                        else
                        {
                            // The outline color has zero alpha, so only the fill of the highlight
                            // is visible.
                            UIGraphics.DrawFilledRoundRectOversampled(e.Graphics, new Pen(Color.FromArgb(0, 119, 157, 165)), new SolidBrush(Color.FromArgb(93, 164, 211)), rectangle3.X, rectangle3.Y, rectangle3.Width, rectangle3.Height, 5f);
                        }
                        int iconWidth = 0;
                        // The icon is drawn only when an ImageList exists and the node has a
                        // non-negative ImageIndex. iconWidth then shifts the text right by the icon
                        // width plus a 6 px gap.
                        if (mtv.ImageList != null && e.Node.ImageIndex >= 0)
                        {
                            Image image = mtv.ImageList.Images[e.Node.ImageIndex];
                            Rectangle destRect = new Rectangle(rectangle3.X + 6, rectangle3.Y + (rectangle3.Height - image.Height) / 2, image.Width, image.Height);
                            e.Graphics.DrawImageUnscaled(image, destRect);
                            iconWidth += image.Width + 6;
                        }
                        text = Utils.__LINE__(18805);
                        text = Utils.__LINE__(18827);
                        Rectangle bounds2 = e.Bounds;
                        // Text is offset past the indentation, a 10 px margin, and the icon with
                        // its gap. For example, a level-1 node (X = 20) with a 16 px icon
                        // (iconWidth 22) moves the text 52 px to the right.
                        bounds2.X += rectangle3.X + 10 + iconWidth;
                        bounds2.Width -= rectangle3.X + 10 + 7;
                        StringFormat format2 = new StringFormat
                        {
                            LineAlignment = StringAlignment.Center
                        };
                        Font font2 = e.Node.NodeFont;
                        if (font2 == null)
                        {
                            font2 = mtv.Font;
                        }
                        font2 = new Font(font2.FontFamily, e.Node.Parent == null ? 11f : 9f, mtv.NodeIsSelected(e.Node) ? FontStyle.Bold : FontStyle.Regular);
                        text = Utils.__LINE__(18842);
                        // The indented geometry is then replaced by a full-width bar, like a
                        // top-level header's, filled with the node's own fore and back colors
                        // before the text is drawn on top.
                        rectangle3.X = 0;
                        rectangle3.Y = e.Bounds.Y;
                        rectangle3.Width = mtv.Width - 5 - scrollBarWidth;
                        rectangle3.Height = mtv.ItemHeight - 4;
                        UIGraphics.DrawFilledRoundRect(e.Graphics, new Pen(e.Node.ForeColor), new SolidBrush(e.Node.BackColor), rectangle3.X, rectangle3.Y, rectangle3.Width, rectangle3.Height, 5f);
                        text = Utils.__LINE__(18854);
                        // Nodes with neither color set get white text; otherwise the text uses the
                        // node's ForeColor.
                        if (e.Node.ForeColor == Color.Empty && e.Node.BackColor == Color.Empty)
                        {
                            e.Graphics.DrawString(e.Node.Text, font2, new SolidBrush(Color.White), bounds2, format2);
                        }
                        else
                        {
                            e.Graphics.DrawString(e.Node.Text, font2, new SolidBrush(e.Node.ForeColor), bounds2, format2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the last progress marker and then rethrown, so the
                // paint caller still sees the failure.
                Trace.WriteException(ex, Utils.__FUNCTION__("DrawNodesForTrees"), Utils.__LINE__(18867), text);
                throw;
            }
        }

        /// <summary>
        /// Returns the node's bounds widened to the right to make room for its Tag text, and
        /// narrowed by 10 px when the vertical scroll bar is visible. The measuring font uses 11 pt
        /// for header nodes and 9 pt otherwise, bold when the node is selected.
        /// </summary>
        private Rectangle NodeBounds(MultiselectTreeView mtv, TreeNode node)
        {
            Rectangle result = node.Bounds;
            Font font;
            if (node.NodeFont != null)
            {
                font = new Font(node.NodeFont.FontFamily, mtv.IsHeaderNode(node) ? 11f : 9f, node.IsSelected ? FontStyle.Bold : FontStyle.Regular);
            }
            else
            {
                font = new Font(mtv.Font.FontFamily, mtv.IsHeaderNode(node) ? 11f : 9f, node.IsSelected ? FontStyle.Bold : FontStyle.Regular);
            }
            int scrollBarWidth = mtv.VScrollVisible() ? 10 : 0;
            if (node.Tag != null)
            {
                // A temporary Graphics is created only to measure the tag text and is disposed
                // right after.
                Graphics graphics = mtv.CreateGraphics();
                int tagWidth = (int)graphics.MeasureString(node.Tag.ToString(), font).Width + 6;
                // Shifting right by half and then inflating by half on both sides leaves the left
                // edge fixed and adds the full measured width on the right. For example, a 40 px
                // tag gives tagWidth = 46, so the width grows by 46.
                result.Offset(tagWidth / 2, 0);
                result = Rectangle.Inflate(result, tagWidth / 2, 0);
                graphics.Dispose();
            }
            // Example: 100 px node bounds, a tag measuring 40 px and a visible scroll bar give 100
            // + 46 - 10 = 136 px. An odd tagWidth grows the width by one pixel less, because the
            // half is truncated before it is doubled.
            result.Width -= scrollBarWidth;
            return result;
        }

        /// <summary>
        /// This handler paints nothing while paintTree is false. The same shared drawing routine
        /// serves both the GPI input tree and the expression tree.
        /// </summary>
        private void GPIInputTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (this.paintTree)
            {
                this.DrawNodesForTrees(this.GPIInputTree, e);
            }
        }

        private void expressionTree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (this.paintTree)
            {
                this.DrawNodesForTrees(this.expressionTree, e);
            }
        }

        /// <summary>
        /// Accepts a list of tree nodes dropped onto a resource I/O cell. The hit test uses the
        /// current mouse position converted to grid coordinates, and only the first data format
        /// offered is read; its payload must be a List&lt;TreeNode&gt; for the cast to succeed.
        /// </summary>
        private void resIOGridView_DragDrop(object sender, DragEventArgs e)
        {
            Point p = this.resIOGridView.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hitTestInfo = this.resIOGridView.HitTest(p.X, p.Y);
            string[] formats = e.Data.GetFormats();
            if (hitTestInfo.Type == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(formats[0], false))
            {
                List<TreeNode> list = (List<TreeNode>)e.Data.GetData(formats[0]);
                // A null request from BuildDragDropRequest ends the drop without any message.
                DragDropObject dragDropObject = this.BuildDragDropRequest(list);
                if (dragDropObject != null)
                {
                    // The short and long name columns take the dropped specification as literal
                    // text, without checking which tree the nodes came from.
                    if (hitTestInfo.ColumnIndex == this.ResourceIOShortNameColumn.Index || hitTestInfo.ColumnIndex == this.ResourceIOLongNameColumn.Index)
                    {
                        this.DragDrop_IOSpecAsVerbatim(this.resIOGridView, hitTestInfo.RowIndex, hitTestInfo.ColumnIndex, dragDropObject);
                        return;
                    }
                    // Otherwise the grid's mode decides the allowed source: input mode takes only
                    // ResourceItemIn nodes and output mode only ResourceItemOut nodes, and only a
                    // drop on the primary column is applied. A valid drop on any other column does
                    // nothing, while a wrong source shows an error whatever the column.
                    if (this.resIOSelectedInput)
                    {
                        if (this.ValidateDraggedNodeSource(list, new string[]
                        {
                            "ResourceItemIn"
                        }))
                        {
                            if (hitTestInfo.ColumnIndex == this.resIOGridView.PrimaryColumnIndex)
                            {
                                this.DragDrop_IOSpecObjectToIOName(this.resIOGridView, hitTestInfo.RowIndex, hitTestInfo.ColumnIndex, dragDropObject, true);
                                return;
                            }
                        }
                        else
                        {
                            MessageBox.Show("Unable to perform drag and drop operation.  Column only accepts resource device inputs.", "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                    else if (this.ValidateDraggedNodeSource(list, new string[]
                    {
                        "ResourceItemOut"
                    }))
                    {
                        if (hitTestInfo.ColumnIndex == this.resIOGridView.PrimaryColumnIndex)
                        {
                            this.DragDrop_IOSpecObjectToIOName(this.resIOGridView, hitTestInfo.RowIndex, hitTestInfo.ColumnIndex, dragDropObject, true);
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show("Unable to perform drag and drop operation.  Column only accepts resource device outputs.", "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        private void resIOGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            this.ResourceIOGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// Clicking a row first ties its item to the selected resource device. On the name column,
        /// when the list resolves to a switcher or router entry and the cell is neither being
        /// edited nor read-only, an I/O selection form opens listing outputs or inputs to match the
        /// entry's node type.
        /// </summary>
        private void resIOGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            TopologyObject topologyObject = null;
            string text = null;
            IOTreeNodeType iotreeNodeType = IOTreeNodeType.INPUT;
            if (e.RowIndex >= 0)
            {
                ((BindingList<ResourceItemIO>)this.resIOGridView.DataSource)[e.RowIndex].ResourceDevice = this.currentResourceDevice;
                if (e.ColumnIndex == this.ResourceIONameColumn.Index && (topologyObject = Tables.GetSwitcherRouterEntry((BindingList<ResourceItemIO>)this.resIOGridView.DataSource, ref text, ref iotreeNodeType)) != null)
                {
                    this.lastCellClicked = this.resIOGridView[e.ColumnIndex, e.RowIndex];
                    if (!this.lastCellClicked.IsInEditMode && !((ResourceItemIO)((IList)this.resIOGridView.DataSource)[e.RowIndex]).ReadOnly)
                    {
                        // The title combines the entry name with the qualifier returned through
                        // text; for example, name R and qualifier L give "R[L]". An empty
                        // qualifier leaves the bare name.
                        string text2 = topologyObject.Name;
                        if (!string.IsNullOrEmpty(text))
                        {
                            text2 = text2 + "[" + text + "]";
                        }
                        this.DisplayIOSelectionForm(this.resIOGridView, Utils.MakeDynamicColumnName(this.resIOGridView.DynamicColumnPrefix, 0, 0, text2), iotreeNodeType == IOTreeNodeType.OUTPUT ? IOListType.OUTPUT : IOListType.INPUT, false);
                    }
                }
            }
        }

        /// <summary>
        /// Handles an edited resource I/O cell in one of two ways, depending on the column. A name
        /// edit sets the row's direction, normalizes the name, validates the row, pushes the item
        /// to the configuration and resyncs the I/O tree. Edits to other columns adjust dependent
        /// fields and push the same updates. In both cases the row is revalidated at least once and
        /// the session is flagged as modified.
        /// </summary>
        private void resIOGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            TopologyObject topologyObject = null;
            string text = null;
            IOTreeNodeType iotreeNodeType = IOTreeNodeType.INPUT;
            ValidationResult validationResult = null;
            if (e.RowIndex >= 0)
            {
                ((BindingList<ResourceItemIO>)this.resIOGridView.DataSource)[e.RowIndex].ResourceDevice = this.currentResourceDevice;
                if (e.ColumnIndex == this.ResourceIONameColumn.Index)
                {
                    // A null or empty name skips direction, normalization and configuration
                    // updates, and leaves validationResult null so the fallback validation at the
                    // end runs.
                    if (this.resIOGridView[e.ColumnIndex, e.RowIndex].Value != null && this.resIOGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                    {
                        string nameAndNumber = "";
                        // The entry and its node type are resolved from the whole list, not from
                        // the edited row, and the node type decides whether the row becomes an
                        // input or an output.
                        if ((topologyObject = Tables.GetSwitcherRouterEntry((BindingList<ResourceItemIO>)this.resIOGridView.DataSource, ref text, ref iotreeNodeType)) != null)
                        {
                            IONameCheck ioNameCheck = new IONameCheck();
                            if (iotreeNodeType == IOTreeNodeType.INPUT)
                            {
                                ((BindingList<ResourceItemIO>)this.resIOGridView.DataSource)[e.RowIndex].IOType = ResourceItemType.INPUT;
                                // When the name is recognized, the canonical name and number
                                // replace the typed text. Setting the cell's Value raises
                                // CellValueChanged again for the same cell.
                                if (ioNameCheck.ValidDeviceInput(topologyObject.Name, this.resIOGridView[e.ColumnIndex, e.RowIndex].Value.ToString(), ref nameAndNumber))
                                {
                                    this.resIOGridView[e.ColumnIndex, e.RowIndex].Value = nameAndNumber;
                                }
                            }
                            else
                            {
                                ((BindingList<ResourceItemIO>)this.resIOGridView.DataSource)[e.RowIndex].IOType = ResourceItemType.OUTPUT;
                                if (ioNameCheck.ValidDeviceOutput(topologyObject.Name, this.resIOGridView[e.ColumnIndex, e.RowIndex].Value.ToString(), ref nameAndNumber))
                                {
                                    this.resIOGridView[e.ColumnIndex, e.RowIndex].Value = nameAndNumber;
                                }
                            }
                            validationResult = this.ResourceIOGridView_PassiveValidation(sender, e.RowIndex);
                            // Only a valid row reaches the configuration. The item is always sent
                            // through UpdateTSIResourceItem, and a second update through
                            // UpdateTSIPropertiesInput follows when a redirect style is set or the
                            // redirect or reentry settings were edited.
                            if (validationResult.IsValid)
                            {
                                frmTallySystem.UpdateResourceItemWrapper updateResourceItemWrapper = default(frmTallySystem.UpdateResourceItemWrapper);
                                updateResourceItemWrapper.item = ((BindingList<ResourceItemIO>)this.resIOGridView.DataSource)[e.RowIndex];
                                updateResourceItemWrapper.resourceDevice = topologyObject;
                                updateResourceItemWrapper.level = this.currentResourceDevice.Level;
                                updateResourceItemWrapper.ioType = updateResourceItemWrapper.item.IOType;
                                this.UpdateTSIConfiguration(false, new frmTallySystem.TSIUpdate[]
                                {
                                    new frmTallySystem.TSIUpdate(new frmTallySystem.UpdateTSIFunctionDelegate(this.UpdateTSIResourceItem), new object[]
                                    {
                                        updateResourceItemWrapper
                                    })
                                });
                                Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("resIOGridView_CellValueChanged"), Utils.__LINE__(19103), Utils.ErrorLogMode.FILE);
                                if (ResourceItem.GetRedirectStyle(updateResourceItemWrapper.item.RedirectStyle) != RedirectItemStyle.NONE || updateResourceItemWrapper.item.RedirectModified || updateResourceItemWrapper.item.ReentryModified)
                                {
                                    this.UpdateTSIConfiguration(false, new frmTallySystem.TSIUpdate[]
                                    {
                                        new frmTallySystem.TSIUpdate(new frmTallySystem.UpdateTSIFunctionDelegate(this.UpdateTSIPropertiesInput), new object[]
                                        {
                                            updateResourceItemWrapper
                                        })
                                    });
                                }
                            }
                        }
                    }
                    // During a paste the tree resync is skipped. Otherwise the I/O tree is
                    // rebuilt, tree entries with no matching table row are removed, and table
                    // names missing from the tree are added, in that order.
                    if (!this.pasteOperationActive)
                    {
                        this.UpdateResourceInOutTree();
                        this.RemoveNamedIOTreeItemsNotInResourceIOTable((BindingList<ResourceItemIO>)this.resIOGridView.DataSource);
                        this.AddNamedIONotInIOTree((BindingList<ResourceItemIO>)this.resIOGridView.DataSource);
                    }
                }
                else
                {
                    ResourceItemIO resourceItemIO = (ResourceItemIO)((IList)this.resIOGridView.DataSource)[e.RowIndex];
                    // A redirect style change clears the name fields the style no longer uses:
                    // SHORT_NAME clears the long name, LONG_NAME clears the short name, and NONE
                    // clears both. Setting RedirectModified ensures the properties update is sent
                    // later.
                    if (e.ColumnIndex == this.ResourceIORedirectColumn.Index)
                    {
                        resourceItemIO.RedirectModified = true;
                        RedirectItemStyle redirectStyle = ResourceItem.GetRedirectStyle(resourceItemIO.RedirectStyle);
                        if (redirectStyle == RedirectItemStyle.SHORT_NAME)
                        {
                            resourceItemIO.LongName = null;
                        }
                        else if (redirectStyle == RedirectItemStyle.LONG_NAME)
                        {
                            resourceItemIO.ShortName = null;
                        }
                        else if (redirectStyle == RedirectItemStyle.NONE)
                        {
                            resourceItemIO.ShortName = null;
                            resourceItemIO.LongName = null;
                        }
                    }
                    else if (e.ColumnIndex == this.ResourceIOReentryColumn.Index)
                    {
                        // Setting ReentryModified makes the later properties update go out even
                        // when no redirect style is set.
                        resourceItemIO.ReentryModified = true;
                        this.UpdateTreeListResourceInputIcon(resourceItemIO);
                    }
                    else if (e.ColumnIndex == this.ResourceIOShortNameColumn.Index || e.ColumnIndex == this.ResourceIOLongNameColumn.Index)
                    {
                        // Edits to the name columns refresh the tree text immediately, except
                        // during a paste.
                        if (!this.pasteOperationActive)
                        {
                            this.UpdateTreeListResourceItemDisplayedText(resourceItemIO);
                        }
                    }
                    // For every non-name column, the configuration push is the same as for name
                    // edits, including the conditional properties update, but it happens only when
                    // a switcher or router entry is found and the row validates.
                    topologyObject = Tables.GetSwitcherRouterEntry((BindingList<ResourceItemIO>)this.resIOGridView.DataSource, ref text, ref iotreeNodeType);
                    if (topologyObject != null)
                    {
                        validationResult = this.ResourceIOGridView_PassiveValidation(sender, e.RowIndex);
                        if (validationResult.IsValid)
                        {
                            frmTallySystem.UpdateResourceItemWrapper updateResourceItemWrapper = default(frmTallySystem.UpdateResourceItemWrapper);
                            updateResourceItemWrapper.item = resourceItemIO;
                            updateResourceItemWrapper.resourceDevice = topologyObject;
                            updateResourceItemWrapper.level = this.currentResourceDevice.Level;
                            updateResourceItemWrapper.ioType = updateResourceItemWrapper.item.IOType;
                            this.UpdateTSIConfiguration(false, new frmTallySystem.TSIUpdate[]
                            {
                                new frmTallySystem.TSIUpdate(new frmTallySystem.UpdateTSIFunctionDelegate(this.UpdateTSIResourceItem), new object[]
                                {
                                    updateResourceItemWrapper
                                })
                            });
                            Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("resIOGridView_CellValueChanged"), Utils.__LINE__(19193), Utils.ErrorLogMode.FILE);
                            if (ResourceItem.GetRedirectStyle(resourceItemIO.RedirectStyle) != RedirectItemStyle.NONE || resourceItemIO.RedirectModified || resourceItemIO.ReentryModified)
                            {
                                this.UpdateTSIConfiguration(false, new frmTallySystem.TSIUpdate[]
                                {
                                    new frmTallySystem.TSIUpdate(new frmTallySystem.UpdateTSIFunctionDelegate(this.UpdateTSIPropertiesInput), new object[]
                                    {
                                        updateResourceItemWrapper
                                    })
                                });
                            }
                        }
                    }
                    // The column-specific follow-up logic runs for every non-name edit, whether or
                    // not the row was valid or pushed.
                    this.resIOGridView_CellChangeLogic(resourceItemIO, e.RowIndex);
                }
                // Validation is rerun here only if no branch above validated the row, so the row's
                // error state is always refreshed at least once.
                if (validationResult == null)
                {
                    this.ResourceIOGridView_PassiveValidation(sender, e.RowIndex);
                }
                // The session is marked modified for every edit on a data row, even when
                // validation failed.
                frmTallySystem.SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// Handles edits to the status-output grid, whose rows are either GPI outputs or
        /// control-panel LEDs, both used through their common StatusIndicatorOutputs type. Each
        /// column branch updates dependent state and validates the row, and its result decides the
        /// configuration push. Every edit except to the live display column repaints the grid and
        /// marks the session modified.
        /// </summary>
        private void GPIOutGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            ValidationResult validationResult = null;
            // The debug line reads Rows[e.RowIndex] only inside the bounds check, so header-row
            // and out-of-range indexes log just the row number.
            if (e.RowIndex >= 0 && e.RowIndex < this.GPIOutGridView.Rows.Count)
            {
                Utils.WriteDebugOutput63(string.Format("{0}-{1}: row={2} col={3} newrow={4} ", new object[]
                {
                    Utils.__FUNCTION__("GPIOutGridView_CellValueChanged"),
                    Utils.__LINE__(19228),
                    e.RowIndex,
                    e.ColumnIndex,
                    this.GPIOutGridView.Rows[e.RowIndex].IsNewRow
                }), true);
            }
            else
            {
                Utils.WriteDebugOutput63(string.Format("{0}-{1}: row={2} ", Utils.__FUNCTION__("GPIOutGridView_CellValueChanged"), Utils.__LINE__(19230), e.RowIndex), true);
            }
            if (e.RowIndex >= 0 && !this.GPIOutGridView.Rows[e.RowIndex].IsNewRow)
            {
                StatusIndicatorOutputs statusIndicatorOutputs = (StatusIndicatorOutputs)((IList)((DynamicTableGridView)sender).DataSource)[e.RowIndex];
                // The edited row is tied back to the unit or panel currently shown, depending on
                // which list type is bound.
                if (this.GPIOutGridView.DataSource is BindingList<GPIOutput>)
                {
                    ((BindingList<GPIOutput>)this.GPIOutGridView.DataSource)[e.RowIndex].GPIOutputUnit = this.currentGPIOutputUnit;
                }
                else if (this.GPIOutGridView.DataSource is BindingList<CPanelLED>)
                {
                    ((BindingList<CPanelLED>)this.GPIOutGridView.DataSource)[e.RowIndex].ControlPanel = this.currentRCP;
                }
                // An edit to the primary column renames the output, so the tree's output names are
                // refreshed before validation.
                if (e.ColumnIndex == this.GPIOutGridView.PrimaryColumnIndex)
                {
                    this.UpdateTreeListGPIOutputNames();
                    validationResult = this.GPIOutGridView_PassiveValidation(sender, e.RowIndex);
                }
                else if (e.ColumnIndex == this.GPIOutSizeColumn.Index || e.ColumnIndex == this.GPIOutSendVirtualColumn.Index)
                {
                    validationResult = this.GPIOutGridView_PassiveValidation(sender, e.RowIndex);
                }
                else if (e.ColumnIndex == this.GPIOutAddressColumn.Index)
                {
                    // Address edits rebuild the raw expression first. For an LED with a numeric
                    // address, the button referenced by its "%BT" parameter is moved to the
                    // overlay at that address index, but only when the index is below the panel's
                    // overlay count.
                    statusIndicatorOutputs.UpdateRawExpression();
                    if (statusIndicatorOutputs is CPanelLED)
                    {
                        CPanelLED cPanelLED = (CPanelLED)statusIndicatorOutputs;
                        if (Utils.IsNumeric(cPanelLED.Address))
                        {
                            InputParameter inputParameter = (InputParameter)cPanelLED.GetExpressionLevelParameters().GetParameterHashTable()["%BT"];
                            if (inputParameter != null)
                            {
                                RCPButton rCPButton = (RCPButton)inputParameter.objectReference;
                                if (rCPButton != null && Convert.ToInt32(cPanelLED.Address) < rCPButton.Panel.GetButtonOverlays().Length)
                                {
                                    RCPButtonOverlay buttonOverlay = (RCPButtonOverlay)rCPButton.Panel.GetButtonOverlays()[Convert.ToInt32(cPanelLED.Address)];
                                    rCPButton.Panel.MoveButtonPosition(null, rCPButton.PButtonOverlay, buttonOverlay, 1);
                                }
                            }
                        }
                    }
                    validationResult = this.GPIOutGridView_PassiveValidation(sender, e.RowIndex);
                    GPIOutput gPIOutput = statusIndicatorOutputs as GPIOutput;
                    // A GPI output loaded from file and then readdressed is flagged as being
                    // renamed. When the restart option is on, the session is also marked modified
                    // with the second flag set to true.
                    if (gPIOutput != null && gPIOutput.WasReadFromFile)
                    {
                        gPIOutput.RenameInProgress = true;
                        if (Config.RestartSystemOnStatusDeviceRename)
                        {
                            frmTallySystem.SetModifiedSession(true, true);
                        }
                    }
                }
                else if (e.ColumnIndex == this.GPIOutStyleColumn.Index || e.ColumnIndex == this.GPIOutTallyAreaColumn.Index)
                {
                    // The original style control is reset only when the style name differs from
                    // the value held before the edit, or when no such value was recorded; a tally
                    // area change alone keeps it.
                    if (e.ColumnIndex == this.GPIOutStyleColumn.Index && (this.GPIOutGridView.OriginalValue == null || statusIndicatorOutputs.ControlStyleName != this.GPIOutGridView.OriginalValue.ToString()))
                    {
                        statusIndicatorOutputs.ResetOriginalStyleControl();
                    }
                    statusIndicatorOutputs.UpdateRawExpression();
                    validationResult = this.GPIOutGridView_PassiveValidation(sender, e.RowIndex);
                }
                else if (e.ColumnIndex == this.GPIOutRawControlColumn.Index || e.ColumnIndex == this.GPIOutColorColumn.Index)
                {
                    // Clearing a raw control or color cell also clears the user-defined raw
                    // control before the change logic runs.
                    if (this.GPIOutGridView[e.ColumnIndex, e.RowIndex].Value == null)
                    {
                        statusIndicatorOutputs.UserDefinedRawControl = null;
                    }
                    this.GPIOutGridView_CellChangeLogic(statusIndicatorOutputs, e.RowIndex);
                    validationResult = this.GPIOutGridView_PassiveValidation(sender, e.RowIndex);
                }
                // LED rows reapply their panel and button parameters after a change in any column.
                if (this.GPIOutGridView.DataSource is BindingList<CPanelLED>)
                {
                    statusIndicatorOutputs.ApplyPanelAndButtonObjectParameters();
                }
                // The configuration update is sent only for valid rows.
                if (validationResult != null && validationResult.IsValid)
                {
                    this.GPIOutGridView_UpdateTSI(e.RowIndex, false);
                }
                // Edits to the live display column neither repaint the grid nor mark the session
                // modified. For other columns, validation runs here if no branch above did it.
                if (e.ColumnIndex != this.GPIOutLiveDispColumn.Index)
                {
                    this.GPIOutGridView.Invalidate(true);
                    if (validationResult == null)
                    {
                        this.GPIOutGridView_PassiveValidation(sender, e.RowIndex);
                    }
                    frmTallySystem.SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// Finds the unit or panel that owns the bound list by reference, then updates or removes
        /// the row's item in the configuration. Nothing happens when no owner matches. For LED
        /// lists the remove flag is not consulted and the LED is updated.
        /// </summary>
        private void GPIOutGridView_UpdateTSI(int rowIndex, bool remove = false)
        {
            if (this.GPIOutGridView.DataSource is BindingList<GPIOutput>)
            {
                foreach (GPIOutputUnit gpiOutputUnit in Tables.gpiOutList)
                {
                    if (gpiOutputUnit.GPIOutput == this.GPIOutGridView.DataSource)
                    {
                        if (!remove)
                        {
                            this.UpdateTSIConfiguration(((BindingList<GPIOutput>)this.GPIOutGridView.DataSource)[rowIndex], "GPIOutGridView_UpdateTSI", 19400);
                            break;
                        }
                        this.RemoveTSIConfiguration(((BindingList<GPIOutput>)this.GPIOutGridView.DataSource)[rowIndex], "GPIOutGridView_UpdateTSI", 19402);
                        break;
                    }
                }
                return;
            }
            if (this.GPIOutGridView.DataSource is BindingList<CPanelLED>)
            {
                foreach (CPanel cPanel in Tables.controlPanelList)
                {
                    if (cPanel.PanelLEDs == this.GPIOutGridView.DataSource)
                    {
                        this.UpdateTSIConfiguration(((BindingList<CPanelLED>)this.GPIOutGridView.DataSource)[rowIndex], "GPIOutGridView_UpdateTSI", 19413);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Combo box and check box edits are committed as soon as they become dirty, so
        /// CellValueChanged fires on selection or toggle instead of waiting until the cell loses
        /// focus.
        /// </summary>
        private void GPIOutGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell || ((DynamicTableGridView)sender).CurrentCell is DataGridViewCheckBoxCell)
            {
                this.GPIOutGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
    }
}
