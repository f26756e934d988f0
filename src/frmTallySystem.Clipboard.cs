/*
 * Copies grid cells to the system clipboard as tab- and line-separated text, and pastes such text
 * back into the current grid view. It also holds menu handlers for license activation, merging
 * libraries and sessions, and assigning dragged tree nodes as parameters of a table row. The copy
 * side joins fields with tabs and rows with CRLF, and both paste paths split on the same
 * separators. A paste goes either to an open-ended writer anchored at one cell or to a writer
 * clipped to the selected rectangle. Both writers turn off passive validation and tree updates and
 * set pasteOperationActive while they write cells, then restore them, validate each row they
 * touched and refresh the tree list. The two public clipboard entry points re-post themselves with
 * BeginInvoke when called off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Reflection;
using System.Xml.Serialization;
using System.ComponentModel;
using StackExchange.Redis;
using Newtonsoft.Json;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Chooses what to copy in priority order: a cell-group rectangle or a whole selected
        /// column first, and the current cell only when neither is set. A single cell being edited
        /// is copied from its editing control. Otherwise the stored value is copied, and rich-text
        /// expression cells are first reduced to plain text. Any exception is traced and swallowed,
        /// so a failed copy leaves the clipboard unchanged and the caller is never told.
        /// </summary>
        public void CopySelectionToClipboard()
        {
            // Clipboard access needs the UI thread. From any other thread the else branch queues
            // this same method with BeginInvoke and returns at once, so the copy happens later and
            // asynchronously.
            if (! this.InvokeRequired)
            {
                try
                {
                    // A group selection counts only when both corner cells exist and neither lies
                    // in a header (every index non-negative). A whole-column selection counts
                    // whenever SelectedColumnIndex is non-negative, whatever the group corners
                    // hold.
                    if ((currentGridView.selectedCellGroupStart != null && currentGridView.selectedCellGroupEnd != null && currentGridView.selectedCellGroupStart.ColumnIndex >= 0 && currentGridView.selectedCellGroupStart.RowIndex >= 0 && currentGridView.selectedCellGroupEnd.ColumnIndex >= 0 && currentGridView.selectedCellGroupEnd.RowIndex >= 0) || (currentGridView.SelectedColumnIndex >= 0))
                    {
                        DataGridViewCell start, end;
                        // A non-negative SelectedColumnIndex wins over any group corners. The row
                        // and column loops below run from start to end, so start must be the
                        // upper-left cell and end the lower-right one.
                        if (currentGridView.SelectedColumnIndex < 0)
                        {
                            start = currentGridView.TopLeftRegion(currentGridView.selectedCellGroupStart, currentGridView.selectedCellGroupEnd);
                            end = currentGridView.BottomRightRegion(currentGridView.selectedCellGroupStart, currentGridView.selectedCellGroupEnd);
                        }
                        else
                        {
                            // The column range is taken from the bound list's Count rather than
                            // the grid's RowCount, so it stops at the last bound item. DataSource
                            // must implement IList, or the cast throws into the catch below.
                            System.Collections.IList j = (System.Collections.IList)currentGridView.DataSource;
                            start = currentGridView[currentGridView.SelectedColumnIndex, 0];
                            end = currentGridView[currentGridView.SelectedColumnIndex, j.Count - 1];
                        }
                        // Reference equality of the two cell objects: a one-cell rectangle takes
                        // the single-cell path, which honours edit mode and the caret selection.
                        if (start == end) // Isolate single cell rather than a rectangle of cells
                        {
                            DataGridViewCell cell = start;
                            if (cell.ColumnIndex >= 0 && cell.RowIndex >= 0) // Ignore headers
                            {
                                // While a cell is being edited, the text the user typed lives in
                                // the editing control and may not yet be committed to Value, so
                                // the editor is read instead.
                                if (cell.IsInEditMode == true) // If we are editing the cell, then use the edit anchor/caret
                                {
                                    // Clipboard.SetText rejects a null or empty string, so each
                                    // copy in this method is guarded by an emptiness check before
                                    // it is called.
                                    if (currentGridView.EditingControl is ComboBox)
                                    {
                                        if (string.IsNullOrEmpty(currentGridView.EditingControl.Text) == false)
                                        {
                                            Clipboard.SetText(currentGridView.EditingControl.Text);
                                        }
                                    }
                                    else if (currentGridView.EditingControl is TextBox)
                                    {
                                        // For a text editor only the highlighted part is copied. A
                                        // caret with no selection copies nothing and leaves the
                                        // clipboard as it was.
                                        TextBox tb = (TextBox)currentGridView.EditingControl; // Editing text cell so need access to its selected value(s)
                                        if (string.IsNullOrEmpty(tb.SelectedText) == false)
                                        {
                                            Clipboard.SetText(tb.SelectedText);
                                        }
                                    }
                                }
                                else
                                {
                                    if (cell.Value != null && cell.Value.ToString() != "")
                                    {
                                        // Rich-text expression cells hold RTF markup in Value.
                                        // Loading it into a throwaway RichTextBox through Rtf and
                                        // reading Text back removes the formatting, so plain text
                                        // reaches the clipboard. The control is disposed right
                                        // after.
                                        if (currentGridView.ExpressionColumns.Contains(cell.OwningColumn) == true && cell.OwningColumn is DataGridViewRichTextBox.DataGridViewRichTextBoxColumn)
                                        {
                                            RichTextBox rTB = new RichTextBox();
                                            rTB.Rtf = cell.Value.ToString();
                                            if (! string.IsNullOrEmpty(rTB.Text))
                                                Clipboard.SetText(rTB.Text);
                                            rTB.Dispose();
                                        }
                                        else
                                        {
                                            if (! string.IsNullOrEmpty(cell.Value.ToString()))
                                                Clipboard.SetText(cell.Value.ToString());
                                        }
                                    }
                                }
                            }
                        }
                        else // Copy text from cells in the selection the cell group attached to the borders
                        {
                            // Rows are joined with CRLF and fields with tabs, which the paste
                            // methods split back apart.
                            string clipboardString = "";
                            // Suppresses the tab before the first field of each row; it is set
                            // back to true after every row.
                            bool firstValue = true;
                            for (int i = start.RowIndex; i <= end.RowIndex; i++)
                            {
                                // k is an offset from the start column that GetColumnFromColNumIdx
                                // maps to a grid column. The break below stops the row at end's
                                // column, so end minus start plus one is only an upper limit on
                                // passes. For example, start column 2 and end column 5 allow at
                                // most 4 passes.
                                for (int k = 0; k < (end.ColumnIndex - start.ColumnIndex) + 1; k++)
                                {
                                    DataGridViewColumn col = currentGridView.GetColumnFromColNumIdx(start.ColumnIndex, k);
                                    if (col != null)
                                    {
                                        DataGridViewCell cell = currentGridView[col.Index, i];
                                        // Empty or null cells still add a separator after the
                                        // first field, so columns stay aligned on paste. Values A,
                                        // empty, C give "A\t\tC", and empty, B gives "\tB".
                                        if (cell.Value != null && cell.Value.ToString() != "")
                                        {
                                            if (firstValue == false)
                                                clipboardString += "\t";
                                            // Rich-text expression cells contribute their plain
                                            // text, extracted the same way as in the single-cell
                                            // case.
                                            if (currentGridView.ExpressionColumns.Contains(cell.OwningColumn) == true && cell.OwningColumn is DataGridViewRichTextBox.DataGridViewRichTextBoxColumn)
                                            {
                                                RichTextBox rTB = new RichTextBox();
                                                rTB.Rtf = cell.Value.ToString();
                                                clipboardString += rTB.Text;
                                                rTB.Dispose();
                                            }
                                            else
                                            {
                                                clipboardString += cell.Value.ToString();
                                            }
                                        }
                                        else if (firstValue == false)
                                        {
                                            clipboardString += "\t";
                                        }
                                        firstValue = false;
                                    }
                                    if (col.Index == end.ColumnIndex)
                                        break;
                                }
                                // CRLF goes only between rows, so the text has no trailing line
                                // break. Three rows give two CRLFs.
                                if (i < end.RowIndex)
                                {
                                    clipboardString += "\r\n";
                                }
                                firstValue = true;
                            }
                            // An all-empty rectangle builds an empty string. The guard skips
                            // SetText then, which would otherwise reject it.
                            if (! string.IsNullOrEmpty(clipboardString))
                                Clipboard.SetText(clipboardString);
                        }
                    }
                    else if (currentGridView.CurrentCell != null && currentGridView.CurrentCell.ColumnIndex >= 0 && currentGridView.CurrentCell.RowIndex >= 0) // Ignore headers
                    {
                        if (currentGridView.CurrentCell.IsInEditMode == true) // If we are editing the cell, then use the edit anchor/caret
                        {
                            if (currentGridView.EditingControl is ComboBox)
                            {
                                // The combo editor's full displayed text is copied here.
                                Clipboard.SetText(currentGridView.EditingControl.Text);
                            }
                            else if (currentGridView.EditingControl is TextBox)
                            {
                                TextBox tb = (TextBox)currentGridView.EditingControl; // Editing text cell so need access to its selected value(s)
                                if (! string.IsNullOrEmpty(tb.SelectedText))
                                {
                                    Clipboard.SetText(tb.SelectedText);
                                }

                            }
                        }
                        else
                        {
                            // Null or empty values copy nothing, leaving the previous clipboard
                            // contents in place.
                            if (currentGridView.CurrentCell.Value != null && currentGridView.CurrentCell.Value.ToString() != "")
                            {
                                if (currentGridView.ExpressionColumns.Contains(currentGridView.CurrentCell.OwningColumn) == true && currentGridView.CurrentCell.OwningColumn is DataGridViewRichTextBox.DataGridViewRichTextBoxColumn)
                                {
                                    RichTextBox rTB = new RichTextBox();
                                    rTB.Rtf = currentGridView.CurrentCell.Value.ToString();
                                    if (! string.IsNullOrEmpty(rTB.Text))
                                        Clipboard.SetText(rTB.Text);
                                    rTB.Dispose();
                                }
                                else
                                {
                                    if (! string.IsNullOrEmpty(currentGridView.CurrentCell.Value.ToString()))
                                        Clipboard.SetText(currentGridView.CurrentCell.Value.ToString());
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Traces the exception with the method name so a copy failure does not reach
                    // the UI event that triggered it.
                    Trace.WriteException(ex, Utils.__FUNCTION__("CopySelectionToClipboard"), Utils.__LINE__(28941));
                }
            }
            else
            {
                this.BeginInvoke(new MethodInvoker(CopySelectionToClipboard));
            }
        }

        /// <summary>
        /// Does nothing unless the clipboard offers text. When the target cell is being edited in a
        /// text box, the first clipboard line replaces the text box selection. Otherwise a single
        /// target cell gets an open-ended paste and a multi-cell rectangle gets a paste clipped to
        /// it. Afterwards the filters or trees tied to the pasted grid are refreshed.
        /// </summary>
        public void PasteSelectionFromClipboard()
        {
            if (! this.InvokeRequired)
            {
                // For Mono: an empty clipboard gives no data object (Windows gives an empty one).
                if (Clipboard.GetDataObject()?.GetDataPresent(DataFormats.Text) == true)
                {
                    string[] clipboardData = new string[0];
                    clipboardData = Clipboard.GetDataObject().GetData(DataFormats.Text).ToString().Trim().Replace("\r\n", "\n").Split("\n".ToCharArray()); ;
                    // Unlike copying, pasting has no whole-column case. Only a group rectangle
                    // with non-header corners, or else the current cell, can be a target.
                    if (currentGridView.selectedCellGroupStart != null && currentGridView.selectedCellGroupEnd != null && currentGridView.selectedCellGroupStart.ColumnIndex >= 0 && currentGridView.selectedCellGroupStart.RowIndex >= 0 && currentGridView.selectedCellGroupEnd.ColumnIndex >= 0 && currentGridView.selectedCellGroupEnd.RowIndex >= 0)
                    {
                        DataGridViewCell start = currentGridView.TopLeftRegion(currentGridView.selectedCellGroupStart, currentGridView.selectedCellGroupEnd);
                        DataGridViewCell end = currentGridView.BottomRightRegion(currentGridView.selectedCellGroupStart, currentGridView.selectedCellGroupEnd);
                        // Two distinct corners send the paste to PasteTruncateFromClipboard with
                        // the rectangle bounds, so nothing is written outside the selection.
                        if (start == end)
                        {
                            if (start.ColumnIndex >= 0 && start.RowIndex >= 0)
                            {
                                // Edit mode is read from the grid cell at the start coordinates.
                                // Only a text-box editing control receives the insert, and other
                                // editors ignore the paste.
                                if (currentGridView[start.ColumnIndex, start.RowIndex].IsInEditMode == true)
                                {
                                    if (currentGridView.EditingControl is DataGridViewTextBoxEditingControl)
                                    {
                                        // Assigning SelectedText replaces the highlighted text, or
                                        // inserts at the caret when nothing is highlighted, and
                                        // keeps the rest of the edit text.
                                        TextBox tb = (TextBox)currentGridView.EditingControl;
                                        if (tb != null)
                                            tb.SelectedText = clipboardData[0];
                                    }
                                }
                                else
                                {
                                    // Not in edit mode: the clipboard block is laid out from this
                                    // cell rightward and downward as far as the data and the grid
                                    // allow.
                                    PasteNoTruncateFromClipboard(start.ColumnIndex, start.RowIndex);
                                }
                            }
                        }
                        else
                            PasteTruncateFromClipboard(start.ColumnIndex, start.RowIndex, end.ColumnIndex, end.RowIndex);
                    }
                    else if (currentGridView.CurrentCell != null && currentGridView.CurrentCell.ColumnIndex >= 0 && currentGridView.CurrentCell.RowIndex >= 0)
                    {
                        // Same edit-mode and anchor logic as the group case, applied to the
                        // current cell when no valid group selection exists.
                        if (currentGridView[currentGridView.CurrentCell.ColumnIndex, currentGridView.CurrentCell.RowIndex].IsInEditMode == true)
                        {
                            if (currentGridView.EditingControl is DataGridViewTextBoxEditingControl)
                            {
                                TextBox tb = (TextBox)currentGridView.EditingControl;
                                if (tb != null)
                                    tb.SelectedText = clipboardData[0];
                            }
                        }
                        else
                        {
                            PasteNoTruncateFromClipboard(currentGridView.CurrentCell.ColumnIndex, currentGridView.CurrentCell.RowIndex);
                        }
                    }
                    // Pasting into the source grid re-applies the DA-device filter setting to the
                    // interconnect and destination lists, since pasted rows can change what those
                    // filters match.
                    if (currentGridView == sourceGridView)
                    {
                        Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);
                        Tables.destList.SetFilterEnable(Config.FilterDADevice);
                    }
                    else if (currentGridView == resIOGridView)
                    {
                        // The resource IO tree is rebuilt, then named IO tree items missing from
                        // the grid's list are removed and list entries missing from the tree are
                        // added. The cast requires the grid to be bound to a BindingList of
                        // ResourceItemIO.
                        UpdateResourceInOutTree();
                        RemoveNamedIOTreeItemsNotInResourceIOTable((BindingList<ResourceItemIO>)resIOGridView.DataSource);
                        AddNamedIONotInIOTree((BindingList<ResourceItemIO>)resIOGridView.DataSource);
                        // Finds which device, and which level, owns the pasted list by reference
                        // comparison against its input and output item lists, then refreshes that
                        // device's displayed input or output texts.
                        foreach (TopologyObject dev in Tables.switcherRouterDeviceList)
                        {
                            if (dev.Levels.Count > 0)
                            {
                                foreach (string level in dev.Levels.GetLevels())
                                {
                                    if (dev[level]._resourceItemInList == resIOGridView.DataSource)
                                        UpdateTreeListResourceItemDisplayedText(dev, ResourceItemType.INPUT);
                                    else if (dev[level]._resourceItemOutList == resIOGridView.DataSource)
                                        UpdateTreeListResourceItemDisplayedText(dev, ResourceItemType.OUTPUT);
                                }
                            }
                            else
                            {
                                // Devices with no levels keep their lists under the null key.
                                if (dev[null]._resourceItemInList == resIOGridView.DataSource)
                                    UpdateTreeListResourceItemDisplayedText(dev, ResourceItemType.INPUT);
                                else if (dev[null]._resourceItemOutList == resIOGridView.DataSource)
                                    UpdateTreeListResourceItemDisplayedText(dev, ResourceItemType.OUTPUT);
                            }
                        }
                    }
                }
            }
            else
            {
                // Off the UI thread the paste is queued with BeginInvoke, so it runs after this
                // call returns.
                this.BeginInvoke(new MethodInvoker(PasteSelectionFromClipboard));
            }
        }

        /// <summary>
        /// Writes clipboard rows into successive grid rows from rowIndex, and each row's tab fields
        /// into successive columns from columnIndex. Rows beyond RowCount are skipped. Fields run
        /// until they are exhausted, with columns that map to null skipped. Each written row index
        /// is collected once and passively validated after the loop.
        /// </summary>
        private void PasteNoTruncateFromClipboard(int columnIndex, int rowIndex)
        {
            string currentClipboardData;
            string[] clipboardRows, clipboardFields;
            int offSet = 0;
            List<int> validatedRowListForDeviceList = new List<int>();

            // Reads the raw clipboard text again, untrimmed, so leading empty fields survive and
            // clear their target cells.
            currentClipboardData = Clipboard.GetDataObject().GetData(DataFormats.Text).ToString();

            // Only one trailing line break is removed, so copied text ending in a newline does not
            // add an empty final row. "a\tb\r\n" becomes the single row "a\tb".
            if (currentClipboardData.EndsWith("\r\n"))
            {
                currentClipboardData = currentClipboardData.Substring(0, currentClipboardData.Length-2);
            }
            else if (currentClipboardData.EndsWith("\n"))
            {
                currentClipboardData = currentClipboardData.Substring(0, currentClipboardData.Length - 1);
            }
            clipboardRows = currentClipboardData.Replace("\r\n", "\n").Split("\n".ToCharArray());
                        
            // Turns off passive validation and tree updates and raises pasteOperationActive for
            // the bulk write. All three are restored after the loop, before the collected rows are
            // validated.
            currentGridView.PassiveValidate = false;
            SetUpdateTreeForAllTables(false);
            pasteOperationActive = true;

            for (int i = 0; i < clipboardRows.Length; i++)
            {
                // The grid's RowCount bounds the paste. When RowCount includes the new-row
                // placeholder, that row is still reachable and is turned into a real item below.
                if (i + rowIndex < currentGridView.RowCount)
                {
                    // Every clipboard row starts back at the anchor column, because the field loop
                    // moves CurrentCell across columns.
                    currentGridView.CurrentCell = currentGridView[columnIndex, i + rowIndex];
                    clipboardFields = clipboardRows[i].Split("\t".ToCharArray());
                    for (int j = 0; j < clipboardFields.Length; j++)
                    {
                        // The field offset j maps through GetColumnFromColNumIdx from the anchor
                        // column. A null column means nothing to write at that offset, so the
                        // field is dropped.
                        DataGridViewColumn col = currentGridView.GetColumnFromColNumIdx(columnIndex, j);
                        if (col != null)
                        {
                            // Read-only columns and cells are skipped, so their fields are
                            // silently lost rather than shifted into the next column.
                            if (!col.ReadOnly && !currentGridView.CurrentCell.ReadOnly)
                            {
                                if (currentGridView.CurrentCell is DataGridViewTextBoxCell || currentGridView.CurrentCell is DataGridViewComboBoxCell || currentGridView.CurrentCell is DataGridViewRichTextBox.DataGridViewRichTextBoxCell)
                                {
                                    // Make sure value pasted to cell is an allowed value when assigned to a ComboBoxCell
                                    if ((currentGridView[col.Index, currentGridView.CurrentCell.RowIndex] is DataGridViewComboBoxCell) && ((DataGridViewComboBoxColumn)currentGridView.Columns[col.Index]).DataSource != null)
                                    {
                                        // Linear scan of the combo column's bound items, comparing
                                        // each item's ToString with the field. With no match,
                                        // continue skips the field and the cell keeps its old
                                        // value. A combo column with no DataSource accepts any
                                        // text.
                                        bool validValue = false;
                                        object dataSource = ((DataGridViewComboBoxColumn)currentGridView.Columns[col.Index]).DataSource;
                                        for (int k = 0; k < ((System.Collections.IList)dataSource).Count; k++)
                                        {
                                            if (((System.Collections.IList)dataSource)[k].ToString() == clipboardFields[j])
                                            {
                                                validValue = true;
                                                break;
                                            }
                                        }
                                        if (validValue == false)
                                        {
                                            continue;
                                        }
                                    }

                                    // Writing into the new-row placeholder first adds a real item
                                    // to the bound list. CurrentCell is cleared before AddNew and
                                    // restored afterwards at the same row index, which now holds
                                    // the new item. DataSource must implement IBindingList.
                                    if (currentGridView.CurrentRow.IsNewRow)
                                    {
                                        int cellRowIndex = currentGridView.CurrentCell.RowIndex;
                                        currentGridView.CurrentCell = null;
                                        ((IBindingList)currentGridView.DataSource).AddNew();
                                        currentGridView.CurrentCell = currentGridView[col.Index, cellRowIndex];
                                    }
                                    else
                                    {
                                        // Moves CurrentCell to the target column within the same
                                        // row, so the Value assignments below write to the right
                                        // cell.
                                        currentGridView.CurrentCell = currentGridView[col.Index, currentGridView.CurrentCell.RowIndex];
                                    }

                                    // An empty field stores null rather than an empty string.
                                    if (clipboardFields[j] == "")
                                    {
                                        currentGridView.CurrentCell.Value = null;
                                    }
                                    else
                                    {
                                        // Text that is too long is cut to the column's
                                        // MaxInputLength. With a limit of 32, a 40-character field
                                        // keeps its first 32 characters. The cast assumes a
                                        // text-box cell sits in a DataGridViewTextBoxColumn.
                                        if (currentGridView.CurrentCell is DataGridViewTextBoxCell && clipboardFields[j].Length > ((DataGridViewTextBoxColumn)currentGridView.Columns[currentGridView.CurrentCell.ColumnIndex]).MaxInputLength)
                                            currentGridView.CurrentCell.Value = clipboardFields[j].Substring(0, ((DataGridViewTextBoxColumn)currentGridView.Columns[currentGridView.CurrentCell.ColumnIndex]).MaxInputLength);
                                        else if (currentGridView.CurrentCell is DataGridViewRichTextBox.DataGridViewRichTextBoxCell)
                                        {
                                            // Plain clipboard text is wrapped as single-line RTF
                                            // in Tahoma 9, because rich-text cells store RTF
                                            // markup, not plain text.
                                            RichTextBox tempRTB = new RichTextBox();
                                            tempRTB.Font = new Font("Tahoma", 9.0f);
                                            tempRTB.Multiline = false;
                                            tempRTB.Text = clipboardFields[j];
                                            currentGridView.CurrentCell.Value = tempRTB.Rtf;
                                            tempRTB.Dispose();
                                            tempRTB = null;
                                        }
                                        else if (currentGridView.CurrentCell is DataGridViewComboBoxCell)
                                        {
                                            // In the port device grid's protocol column, the field
                                            // is treated as a device ID. It is looked up in the
                                            // status device library for umdPortDeviceList, or in
                                            // the resource device library for rtrPortDeviceList
                                            // and swrPortDeviceList, and the returned info object
                                            // is stored. Any other list stores the text as is.
                                            if (currentGridView == portDeviceGridView)
                                            {
                                                if (col.Index == PortProtocolColumn.Index)
                                                {
                                                    if (currentGridView.DataSource == PortDeviceList.umdPortDeviceList)
                                                    {
                                                        StatusDeviceTemplate.StatusDeviceInfo devInfo = GetStatusDeviceLibrary().GetStatusDeviceInfoByDeviceID(clipboardFields[j]);
                                                        currentGridView.CurrentCell.Value = devInfo;
                                                    }
                                                    else if (currentGridView.DataSource == PortDeviceList.rtrPortDeviceList || currentGridView.DataSource == PortDeviceList.swrPortDeviceList)
                                                    {
                                                        ResourceDeviceTemplate.ResourceDeviceInfo devInfo = GetResourceDeviceLibrary().GetResourceDeviceInfoByDeviceID(clipboardFields[j]);
                                                        currentGridView.CurrentCell.Value = devInfo;
                                                    }
                                                    else
                                                        currentGridView.CurrentCell.Value = clipboardFields[j];
                                                }
                                                else
                                                    currentGridView.CurrentCell.Value = clipboardFields[j];
                                            }
                                            else
                                                currentGridView.CurrentCell.Value = clipboardFields[j];
                                        }
                                        else
                                            currentGridView.CurrentCell.Value = clipboardFields[j];
                                    }
                                    // Each written row is recorded once, so every row gets exactly
                                    // one passive validation after the paste however many of its
                                    // fields changed.
                                    if (!validatedRowListForDeviceList.Contains(currentGridView.CurrentCell.RowIndex))
                                        validatedRowListForDeviceList.Add(currentGridView.CurrentCell.RowIndex);
                                }
                            }
                        }
                    }

                    offSet++;

                    // Steps one row down in the current column unless the current row is the
                    // placeholder. After the last clipboard row, this is where CurrentCell, and so
                    // the collapsed selection, ends up.
                    if (! currentGridView.CurrentRow.IsNewRow)
                    {
                        currentGridView.CurrentCell = currentGridView[currentGridView.CurrentCell.ColumnIndex, currentGridView.CurrentCell.RowIndex + 1];
                    }
                }
            }

            // Clears the paste flag before the selection is reset and validation runs, so those
            // steps behave as for ordinary edits.
            pasteOperationActive = false;

            // Collapses the group selection to the single current cell, so a later copy or paste
            // uses it as both corners.
            currentGridView.selectedCellGroupStart = currentGridView.selectedCellGroupEnd = currentGridView.CurrentCell;

            currentGridView.PassiveValidate = true;
            SetUpdateTreeForAllTables(true);

            // Each touched row is validated only after PassiveValidate is back on. If no
            // PassiveValidateRow handler is set, the rows are left unvalidated.
            foreach (int index in validatedRowListForDeviceList)
            {
                if (currentGridView.PassiveValidateRow != null)
                    currentGridView.PassiveValidateRow(currentGridView, index);
            }

            // One tree-list refresh covers the whole paste, instead of one refresh per cell while
            // tree updates were off.
            currentGridView.UpdateTreeList();
        }


        /// <summary>
        /// Works like PasteNoTruncateFromClipboard but stays inside the selected rectangle. Rows
        /// are limited to the smaller of the clipboard row count and the rectangle height. Fields
        /// in each row are limited to the smaller of the field count and the rectangle's column
        /// span. Larger clipboard blocks are cut off and smaller ones fill only the top-left part.
        /// </summary>
        private void PasteTruncateFromClipboard(int columnIndex, int rowIndex, int boundaryColumnIndex, int boundaryRowIndex)
        {
            string currentClipboardData;
            string[] clipboardRows, clipboardFields;
            int rowIndexMax, columnIndexMax;
            int offSet = 0;
            List<int> validatedRowListForDeviceList = new List<int>();

            // Re-reads the raw clipboard text and drops one trailing line break, exactly as the
            // open-ended paste does.
            currentClipboardData = Clipboard.GetDataObject().GetData(DataFormats.Text).ToString();

            if (currentClipboardData.EndsWith("\r\n"))
            {
                currentClipboardData = currentClipboardData.Substring(0, currentClipboardData.Length-2);
            }
            else if (currentClipboardData.EndsWith("\n"))
            {
                currentClipboardData = currentClipboardData.Substring(0, currentClipboardData.Length - 1);
            }
            clipboardRows = currentClipboardData.Replace("\r\n", "\n").Split("\n".ToCharArray());

            // Rectangle height is inclusive. Rows 3 to 5 give 3; with 5 clipboard rows only 3 are
            // pasted, and with 2 rows only 2.
            rowIndexMax = (boundaryRowIndex - rowIndex) + 1;
            rowIndexMax = clipboardRows.Length > rowIndexMax ? rowIndexMax : clipboardRows.Length;
         
            currentGridView.PassiveValidate = false;
            SetUpdateTreeForAllTables(false);
            pasteOperationActive = true;

            // No RowCount check is needed here, because every row up to the rectangle bottom
            // already exists in the grid.
            for (int i = 0; i < rowIndexMax; i++)
            {
                currentGridView.CurrentCell = currentGridView[columnIndex, rowIndex + i];
                clipboardFields = clipboardRows[i].Split("\t".ToCharArray());

                // GetColumnsBetweenColNumIdx gives the rectangle's column span. A span of 2 with 4
                // fields writes 2 fields, and with 1 field writes 1.
                columnIndexMax = currentGridView.GetColumnsBetweenColNumIdx(columnIndex, boundaryColumnIndex);
                columnIndexMax = clipboardFields.Length > columnIndexMax ? columnIndexMax : clipboardFields.Length;
                for (int j = 0; j < columnIndexMax; j++)
                {
                    DataGridViewColumn col = currentGridView.GetColumnFromColNumIdx(columnIndex, j);
                    if (col != null)
                    {
                        if (!col.ReadOnly && !currentGridView.CurrentCell.ReadOnly)
                        {
                            if (currentGridView.CurrentCell is DataGridViewTextBoxCell || currentGridView.CurrentCell is DataGridViewComboBoxCell || currentGridView.CurrentCell is DataGridViewRichTextBox.DataGridViewRichTextBoxCell)
                            {
                                // Make sure value pasted to cell is an allowed value when assigned to a ComboBoxCell
                                if ((currentGridView[col.Index, currentGridView.CurrentCell.RowIndex] is DataGridViewComboBoxCell) && ((DataGridViewComboBoxColumn)currentGridView.Columns[col.Index]).DataSource != null)
                                {
                                    bool validValue = false;
                                    object dataSource = ((DataGridViewComboBoxColumn)currentGridView.Columns[col.Index]).DataSource;
                                    for (int k = 0; k < ((System.Collections.IList)dataSource).Count; k++)
                                    {
                                        if (((System.Collections.IList)dataSource)[k].ToString() == clipboardFields[j])
                                        {
                                            validValue = true;
                                            break;
                                        }
                                    }
                                    if (validValue == false)
                                    {
                                        continue;
                                    }
                                }

                                // A placeholder row inside the rectangle becomes a real bound item
                                // before it is written, as in the open-ended paste.
                                if (currentGridView.CurrentRow.IsNewRow)
                                {
                                    int cellRowIndex = currentGridView.CurrentCell.RowIndex;
                                    currentGridView.CurrentCell = null;
                                    ((IBindingList)currentGridView.DataSource).AddNew();
                                    currentGridView.CurrentCell = currentGridView[col.Index, cellRowIndex];
                                }
                                else
                                {
                                    currentGridView.CurrentCell = currentGridView[col.Index, currentGridView.CurrentCell.RowIndex];
                                }

                                // Empty fields clear the cell to null, so an empty clipboard field
                                // inside the rectangle erases existing data.
                                if (clipboardFields[j] == "")
                                {
                                    currentGridView.CurrentCell.Value = null;
                                }
                                else
                                {
                                    // Long text is truncated to the column's MaxInputLength, and
                                    // rich-text cells receive single-line RTF.
                                    if (currentGridView.CurrentCell is DataGridViewTextBoxCell && clipboardFields[j].Length > ((DataGridViewTextBoxColumn)currentGridView.Columns[currentGridView.CurrentCell.ColumnIndex]).MaxInputLength)
                                        currentGridView.CurrentCell.Value = clipboardFields[j].Substring(0, ((DataGridViewTextBoxColumn)currentGridView.Columns[currentGridView.CurrentCell.ColumnIndex]).MaxInputLength);
                                    else if (currentGridView.CurrentCell is DataGridViewRichTextBox.DataGridViewRichTextBoxCell)
                                    {
                                        RichTextBox tempRTB = new RichTextBox();
                                        tempRTB.Font = new Font("Tahoma", 9.0f);
                                        tempRTB.Multiline = false;
                                        tempRTB.Text = clipboardFields[j];
                                        currentGridView.CurrentCell.Value = tempRTB.Rtf;
                                        tempRTB.Dispose();
                                        tempRTB = null;
                                    }
                                    else if (currentGridView.CurrentCell is DataGridViewComboBoxCell)
                                    {
                                        // Protocol fields in the port device grid are stored as
                                        // library info objects found by device ID. The library is
                                        // chosen by which port device list the grid is bound to.
                                        if (currentGridView == portDeviceGridView)
                                        {
                                            if (col.Index == PortProtocolColumn.Index)
                                            {
                                                if (currentGridView.DataSource == PortDeviceList.umdPortDeviceList)
                                                {
                                                    StatusDeviceTemplate.StatusDeviceInfo devInfo = GetStatusDeviceLibrary().GetStatusDeviceInfoByDeviceID(clipboardFields[j]);
                                                    currentGridView.CurrentCell.Value = devInfo;
                                                }
                                                else if (currentGridView.DataSource == PortDeviceList.rtrPortDeviceList || currentGridView.DataSource == PortDeviceList.swrPortDeviceList)
                                                {
                                                    ResourceDeviceTemplate.ResourceDeviceInfo devInfo = GetResourceDeviceLibrary().GetResourceDeviceInfoByDeviceID(clipboardFields[j]);
                                                    currentGridView.CurrentCell.Value = devInfo;
                                                }
                                                else
                                                    currentGridView.CurrentCell.Value = clipboardFields[j];
                                            }
                                            else
                                                currentGridView.CurrentCell.Value = clipboardFields[j];
                                        }
                                        else
                                            currentGridView.CurrentCell.Value = clipboardFields[j];
                                    }
                                    else
                                        currentGridView.CurrentCell.Value = clipboardFields[j];
                                }
                                // Each written row is recorded once for validation after the loop.
                                if (!validatedRowListForDeviceList.Contains(currentGridView.CurrentCell.RowIndex))
                                    validatedRowListForDeviceList.Add(currentGridView.CurrentCell.RowIndex);
                            }
                        }
                    }
                }

                offSet++;

                // Moves down one row in the current column. The outer loop resets the column on
                // its next pass.
                if (! currentGridView.CurrentRow.IsNewRow)
                {
                    currentGridView.CurrentCell = currentGridView[currentGridView.CurrentCell.ColumnIndex, currentGridView.CurrentCell.RowIndex + 1];
                }
            }

            // Restores the paste flag, selection, validation and tree updates in the same order as
            // the open-ended paste, then validates each touched row and refreshes the tree.
            pasteOperationActive = false;

            currentGridView.selectedCellGroupStart = currentGridView.selectedCellGroupEnd = currentGridView.CurrentCell;

            currentGridView.PassiveValidate = true;
            SetUpdateTreeForAllTables(true);

            foreach (int index in validatedRowListForDeviceList)
            {
                if (currentGridView.PassiveValidateRow != null)
                    currentGridView.PassiveValidateRow(currentGridView, index);
            }

            currentGridView.UpdateTreeList();
        }

        /// <summary>
        /// Shows the license activation dialog modally. The using block disposes the form once
        /// ShowDialog returns.
        /// </summary>
        private void licenseActivationMenuItem_Click(object sender, EventArgs e)
        {
            // For Mono: disposed once closed (see aboutToolStripMenuItem_Click).
            using (frmLicenseActivation frm = new frmLicenseActivation())
            {
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// Lets the user pick several library files, starting in Config.LibraryFolder. Each file
        /// becomes a MergeSessionInfo with the flag false and MergeType.ASK_USER, and all of them
        /// are merged in one MergeMultipleLibraries call. NavigateToTable(TableType.NONE) then
        /// runs. Cancelling the dialog changes nothing.
        /// </summary>
        private void mergeLibrariesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.AutoUpgradeEnabled = true;

            openFileDialog.Title = "Merge Tally Console 3.8 Libraries";
            openFileDialog.AddExtension = true;
            openFileDialog.Filter = "Tally Console 3.8 Library (*.lib)|*.lib|All files (*.*)|*.*";
            openFileDialog.DefaultExt = ".lib";
            openFileDialog.InitialDirectory = Config.LibraryFolder;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                List<MergeSessionInfo> mergeSessionInfoList = new List<MergeSessionInfo>();
                foreach(string fileName in openFileDialog.FileNames)
                {
                    mergeSessionInfoList.Add(new MergeSessionInfo(fileName, false, MergeType.ASK_USER));
                }

                MergeMultipleLibraries(mergeSessionInfoList);
                NavigateToTable(TableType.NONE);
            }
        }

        /// <summary>
        /// Same flow for session files: the flag is false and the list goes to
        /// MergeMultipleSessionsForRegularMode. No initial folder is set, so the dialog opens
        /// wherever its default puts it.
        /// </summary>
        private void mergeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.AutoUpgradeEnabled = true;

            openFileDialog.Title = "Merge Tally Configuration Files";
            openFileDialog.AddExtension = true;
            openFileDialog.Filter = "Tally Console 3.8 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
            openFileDialog.DefaultExt = Constants.tc2File_default_extension;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                List<MergeSessionInfo> mergeSessionInfoList = new List<MergeSessionInfo>();
                foreach(string fileName in openFileDialog.FileNames)
                {
                    mergeSessionInfoList.Add(new MergeSessionInfo(fileName, false, MergeType.ASK_USER));
                }

                MergeMultipleSessionsForRegularMode(mergeSessionInfoList);
                NavigateToTable(TableType.NONE);
            }
        }

        /// <summary>
        /// Differs from the regular session merge only in passing true as the MergeSessionInfo flag
        /// and calling MergeSessionsIntoExistingAsReadOnly.
        /// </summary>
        private void mergeAsReadOnlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.AutoUpgradeEnabled = true;

            openFileDialog.Title = "Merge Tally Configuration Files";
            openFileDialog.AddExtension = true;
            openFileDialog.Filter = "Tally Console 3.8 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
            openFileDialog.DefaultExt = Constants.tc2File_default_extension;
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                List<MergeSessionInfo> mergeSessionInfoList = new List<MergeSessionInfo>();
                foreach(string fileName in openFileDialog.FileNames)
                {
                    mergeSessionInfoList.Add(new MergeSessionInfo(fileName, true, MergeType.ASK_USER));
                }

                MergeSessionsIntoExistingAsReadOnly(mergeSessionInfoList);
                NavigateToTable(TableType.NONE);
            }
        }

        /// <summary>
        /// Takes the tree nodes held in dragDropNodes and adds them as parameters to the item at
        /// the drop row. The bound list entry at dropRowIndex must implement IMonitorControl, or
        /// the cast throws. All GPIInput nodes are gathered into one GPIGroupSpec parameter, and
        /// every other node becomes its own parameter. The row is then revalidated and, if valid,
        /// pushed to the TSI configuration. The session is marked modified either way.
        /// </summary>
        private void assignAsParametersToThisRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DragDropNodes copyOfDragDropNodes = dragDropNodes;
            List<TreeNode> nodes = (List<TreeNode>)copyOfDragDropNodes.dragDropList;
            IBindingList theList = (IBindingList)copyOfDragDropNodes.datasource;
            IMonitorControl mcDev = (IMonitorControl)theList[copyOfDragDropNodes.dropRowIndex];

            GPIGroupSpec start = null;
            // BuildDragDropRequest builds one reference per node in order. The loop stops at the
            // shorter of the node list and req.ObjectCount, so index cnt lines up a node with its
            // reference.
            DragDropObject req = BuildDragDropRequest(nodes);

            for (int cnt = 0; cnt < nodes.Count && cnt < req.ObjectCount; cnt++)
            {
                // NodeName.Read parses the node's Name. Its source field decides whether the node
                // joins the GPI group or is added directly under that source name.
                NodeName.NodeNameStruct nNNS = NodeName.Read(nodes[cnt].Name);

                if (nNNS.source == "GPIInput")
                {
                    // The first GPI input starts the group and later ones are appended. Three GPI
                    // nodes yield a single group parameter, not three separate ones.
                    if (start == null)
                    {
                        start = new GPIGroupSpec(nNNS.destNodeName);
                    }
                    else
                    {
                        start.AddGPISpec(nNNS.destNodeName);
                    }
                }
                else
                    mcDev.GetMonitorControl().AddParameter(req.Reference[cnt], nNNS.source);
            }

            // Add GPIGroup
            if (start != null)
            {
                // The collected group is wrapped as a TargetReferenceObject with the GPI_INPUTS
                // type and its string form as target, then added once under the "GPIInput" source.
                TargetReferenceObject ob = new TargetReferenceObject();
                ob.reference = start;
                ob.target = start.ToString();
                ob.type = DragDropObjectType.GPI_INPUTS;
                mcDev.GetMonitorControl().AddParameter(ob, "GPIInput");
                start = null;
            }

            // Items that keep a raw expression text rebuild it from the updated parameters.
            if (theList[copyOfDragDropNodes.dropRowIndex] is IRawExpression)
            {
                ((IRawExpression)(theList[copyOfDragDropNodes.dropRowIndex])).UpdateRawExpression();
            }

            // Repaints the grid so the changed row shows its new parameters before validation.
            currentGridView.Refresh();

            // PassiveValidateRow is called here without a null check, and only a valid row is
            // pushed on. UMDDevice and Destination items go to UpdateTSIConfiguration directly.
            if ((currentGridView.PassiveValidateRow(currentGridView, copyOfDragDropNodes.dropRowIndex).IsValid))
            {
                if ((theList[copyOfDragDropNodes.dropRowIndex] is UMDDevice) || (theList[copyOfDragDropNodes.dropRowIndex] is Destination))
                {
                    UpdateTSIConfiguration(theList[copyOfDragDropNodes.dropRowIndex], "assignAsParametersToThisRowToolStripMenuItem_Click", 29670);
                }
                else if (theList[copyOfDragDropNodes.dropRowIndex] is GPIOutput)
                {
                    // GPI outputs are sent wrapped together with their owning interface unit, so
                    // the update carries both the device and the output.
                    UpdateStatusOutputControlWrapper wrapper = new UpdateStatusOutputControlWrapper();
                    wrapper.device = ((GPIOutput)(theList[copyOfDragDropNodes.dropRowIndex])).GPIOutputUnit.InterfaceUnit;
                    wrapper.statusOutput = ((GPIOutput)(theList[copyOfDragDropNodes.dropRowIndex]));
                    UpdateTSIConfiguration(wrapper, "assignAsParametersToThisRowToolStripMenuItem_Click", 29680);
                }
                else if (theList[copyOfDragDropNodes.dropRowIndex] is CPanelLED)
                {
                    // Control panel LEDs are wrapped the same way, with the panel's ControlPanel
                    // as the device.
                    UpdateStatusOutputControlWrapper wrapper = new UpdateStatusOutputControlWrapper();
                    wrapper.device = ((CPanelLED)(theList[copyOfDragDropNodes.dropRowIndex])).ControlPanel.ControlPanel;
                    wrapper.statusOutput = ((CPanelLED)(theList[copyOfDragDropNodes.dropRowIndex]));
                    UpdateTSIConfiguration(wrapper, "assignAsParametersToThisRowToolStripMenuItem_Click", 29690);
                }
            }

            // The session is marked modified even when validation failed, because the parameters
            // were already added to the item.
            SetModifiedSession(true);
        }
    }
}
