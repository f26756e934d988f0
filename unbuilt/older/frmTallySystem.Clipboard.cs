namespace TallyConsoleApplication
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.IO.Ports;
    using System.Net.Sockets;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Security.Cryptography;
    using System.Web;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;
    using Microsoft.Win32;
    using System.Xml.Schema;
    using ObjectPropertyHelper;
    using GlassButton;
    using DataGridViewAutoFilter;
    using DataGridViewMultiSelectColumn;
    using DataGridViewRichTextBox;
    using DataGridViewCheckedComboBox;
    using DataGridViewNumericUpDown;
    using UserControlEx;
    using Tsc;
    using ConfigFileProperties;
    using CredentialPassphrase;
    using RenciSshClient;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Reflection.Emit;
    using StackExchange.Redis;

    /// <summary>
    /// Main form of Tally System
    /// </summary>
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        public void CopySelectionToClipboard()
        {
            //If caller is different thread, replace call with BeginInvoke to described delegate
            if (!InvokeRequired)
            {
                if (currentGridView.selectedCellGroupStart != null && currentGridView.selectedCellGroupEnd != null
                    && currentGridView.selectedCellGroupStart.ColumnIndex >= 0 && currentGridView.selectedCellGroupStart.RowIndex >= 0
                    && currentGridView.selectedCellGroupEnd.ColumnIndex >= 0 && currentGridView.selectedCellGroupEnd.RowIndex >= 0
                    || currentGridView.SelectedColumnIndex >= 0)//if copy selection is group
                {
                    DataGridViewCell topLeftCell, bottomRightCell;

                    if (currentGridView.SelectedColumnIndex < 0)
                    {
                        topLeftCell = currentGridView.TopLeftRegion(currentGridView.selectedCellGroupStart, currentGridView.selectedCellGroupEnd);
                        bottomRightCell = currentGridView.BottomRightRegion(currentGridView.selectedCellGroupStart, currentGridView.selectedCellGroupEnd);
                    }
                    else
                    {
                        IList bindingList = (IList)currentGridView.DataSource;
                        if (bindingList.Count == 0) return;
                        topLeftCell = currentGridView[currentGridView.SelectedColumnIndex, 0];
                        bottomRightCell = currentGridView[currentGridView.SelectedColumnIndex, bindingList.Count - 1];
                    }

                    if (topLeftCell == bottomRightCell)//area is identically a cell, copy action
                    {
                        DataGridViewCell copiedCell = topLeftCell;
                        if (copiedCell.ColumnIndex >= 0 && copiedCell.RowIndex >= 0)
                        {
                            if (copiedCell.IsInEditMode)//if cell is being edited
                            {
                                if (currentGridView.EditingControl is ComboBox)//if current cell is combo box
                                {
                                    if (!System.String.IsNullOrEmpty(currentGridView.EditingControl.Text))
                                    {
                                        Clipboard.SetText(currentGridView.EditingControl.Text);
                                        return;
                                    }
                                }
                                else if (currentGridView.EditingControl is TextBox)//if current cell is text box
                                {
                                    TextBox editingControl = (TextBox)currentGridView.EditingControl;
                                    if (!System.String.IsNullOrEmpty(editingControl.SelectedText))
                                    {
                                        Clipboard.SetText(editingControl.SelectedText);
                                        return;
                                    }
                                }
                            }
                            else //if not edit mode
                            {
                                if (copiedCell.Value != null && copiedCell.Value.ToString() != "")
                                {
                                    if (currentGridView.ExpressionColumns.Contains(copiedCell.OwningColumn) &&
                                        copiedCell.OwningColumn is DataGridViewRichTextBoxColumn)
                                    {
                                        //use RichTextBox to convert RTF to plain text.
                                        RichTextBox rtBox = new RichTextBox();
                                        rtBox.Rtf = copiedCell.Value.ToString();
                                        if (!System.String.IsNullOrEmpty(rtBox.Text))
                                        {
                                            Clipboard.SetText(rtBox.Text);
                                        }
                                        rtBox.Dispose();
                                        return;
                                    }
                                    if (!System.String.IsNullOrEmpty(copiedCell.Value.ToString()))
                                    {
                                        Clipboard.SetText(copiedCell.Value.ToString());
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else//copy selected block cells including current cell
                    {
                        String finalresult = "";
                        bool firstcopy = true;//flag tha tells whether first copy being made run as a column
                        //the copy is based upon column index, not column display index
                        for (int r = topLeftCell.RowIndex;r <= bottomRightCell.RowIndex; r++)
                        {
                            for (int c = 0; c < bottomRightCell.ColumnIndex - topLeftCell.ColumnIndex + 1; c++)
                            {
                                DataGridViewColumn column = currentGridView.GetColumnFromColNumIdx(topLeftCell.ColumnIndex, c);
                                if (column != null)
                                {
                                    DataGridViewCell selectedCell = currentGridView[column.Index, r];
                                    if (selectedCell.Value != null && selectedCell.Value.ToString() != "")
                                    {
                                        if (!firstcopy)
                                        {
                                            finalresult += "\t";
                                        }
                                        if (currentGridView.ExpressionColumns.Contains(selectedCell.OwningColumn) && selectedCell.OwningColumn is DataGridViewRichTextBoxColumn)
                                        {
                                            //use RichTextBox to convert RTF to plain text.
                                            RichTextBox rtBox = new RichTextBox();
                                            rtBox.Rtf = selectedCell.Value.ToString();
                                            finalresult += rtBox.Text;
                                            rtBox.Dispose();
                                        }
                                        else
                                        {
                                            finalresult += selectedCell.Value.ToString();
                                        }
                                    }
                                    else
                                    {
                                        if (!firstcopy)
                                        {
                                            finalresult += "\t";
                                        }
                                    }
                                    firstcopy = false;
                                }
                                if (column != null && column.Index == bottomRightCell.ColumnIndex)
                                {
                                    break;
                                }
                            }
                            if (r < bottomRightCell.RowIndex)
                            {
                                finalresult += "\r\n";
                            }
                            firstcopy = true;
                        }
                        if (!System.String.IsNullOrEmpty(finalresult))
                        {
                            Clipboard.SetText(finalresult);//result copied to clipboard
                            return;
                        }
                    }
                }
                else //else not group cells, it's one cell, current cell is cell clicked on right mouse button
                {
                    if (currentGridView.CurrentCell != null
                        && currentGridView.CurrentCell.ColumnIndex >= 0
                        && currentGridView.CurrentCell.RowIndex >= 0)
                    {
                        if (currentGridView.CurrentCell.IsInEditMode)//if cell is being edited
                        {
                            if (currentGridView.EditingControl is ComboBox)//if current cell is combo box
                            {
                                if (!System.String.IsNullOrEmpty(currentGridView.EditingControl.Text))
                                {
                                    Clipboard.SetText(currentGridView.EditingControl.Text);
                                }
                                return;
                            }
                            else if (currentGridView.EditingControl is TextBox)//if current cell is text box
                            {
                                TextBox editingControl = (TextBox)currentGridView.EditingControl;
                                if (!System.String.IsNullOrEmpty(editingControl.SelectedText))
                                {
                                    Clipboard.SetText(editingControl.SelectedText);
                                    return;
                                }
                            }
                        }
                        else if (currentGridView.CurrentCell.Value != null && currentGridView.CurrentCell.Value.ToString() != "")
                        {
                            if (currentGridView.ExpressionColumns.Contains(currentGridView.CurrentCell.OwningColumn)
                                && currentGridView.CurrentCell.OwningColumn is DataGridViewRichTextBoxColumn)
                            {
                                //use RichTextBox to convert RTF to plain text.
                                RichTextBox rtBox = new RichTextBox();
                                rtBox.Rtf = currentGridView.CurrentCell.Value.ToString();
                                if (!System.String.IsNullOrEmpty(rtBox.Text))
                                {
                                    Clipboard.SetText(rtBox.Text);
                                }
                                rtBox.Dispose();
                                return;
                            }
                            else if (!System.String.IsNullOrEmpty(currentGridView.CurrentCell.Value.ToString()))
                            {
                                Clipboard.SetText(currentGridView.CurrentCell.Value.ToString());
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                BeginInvoke(new MethodInvoker(CopySelectionToClipboard));
            }
        }

        /// <summary>
        /// Paste the selection from Clipboard. Supports multiple instance paste and ONLY for text
        /// </summary>
        public void PasteSelectionFromClipboard()
        {
            //If caller is different thread, replace call with BeginInvoke to described delegate
            if (!InvokeRequired)
            {
                IDataObject iData = Clipboard.GetDataObject();
                // Determines whether the data is in a format you can use.
                if (iData.GetDataPresent(DataFormats.Text))
                {
                    String[] clipboardText = iData.GetData(DataFormats.Text).ToString().Trim().Replace("\r\n", "\n").Split('\n');

                    if (currentGridView.selectedCellGroupStart != null
                        && currentGridView.selectedCellGroupEnd != null
                        && currentGridView.selectedCellGroupStart.ColumnIndex >= 0
                        && currentGridView.selectedCellGroupStart.RowIndex >= 0
                        && currentGridView.selectedCellGroupEnd.ColumnIndex >= 0
                        && currentGridView.selectedCellGroupEnd.RowIndex >= 0)//if copy selection is group
                    {
                        DataGridViewCell topLeftCell = currentGridView.TopLeftRegion(currentGridView.selectedCellGroupStart, currentGridView.selectedCellGroupEnd);
                        DataGridViewCell bottomRightCell = currentGridView.BottomRightRegion(currentGridView.selectedCellGroupStart, currentGridView.selectedCellGroupEnd);

                        if (topLeftCell == bottomRightCell)//area is identically a cell, paste 
                        {
                            if (topLeftCell.ColumnIndex >= 0 && topLeftCell.RowIndex >= 0)
                            {
                                if (currentGridView[topLeftCell.ColumnIndex, topLeftCell.RowIndex].IsInEditMode)//if cell is in edit mode
                                {
                                    if (currentGridView.EditingControl is DataGridViewTextBoxEditingControl)
                                    {
                                        TextBox editingControl = (TextBox)currentGridView.EditingControl;
                                        if (editingControl != null)
                                        {
                                            editingControl.SelectedText = clipboardText[0];
                                        }
                                    }
                                }
                                else //if cell is not in edit mode
                                {
                                    PasteNoTruncateFromClipboard(topLeftCell.ColumnIndex, topLeftCell.RowIndex);
                                }
                            }
                        }
                        else //paste on selected cells, truncate if necessary
                        {
                            PasteTruncateFromClipboard(topLeftCell.ColumnIndex, topLeftCell.RowIndex, bottomRightCell.ColumnIndex, bottomRightCell.RowIndex);
                        }
                    }
                    else//paste on current cell
                    {
                        if (currentGridView.CurrentCell != null && currentGridView.CurrentCell.ColumnIndex >= 0 && currentGridView.CurrentCell.RowIndex >= 0)
                        {
                            if (currentGridView[currentGridView.CurrentCell.ColumnIndex, currentGridView.CurrentCell.RowIndex].IsInEditMode)//if cell is in edit mode
                            {
                                if (currentGridView.EditingControl is DataGridViewTextBoxEditingControl)
                                {
                                    TextBox editingControl = (TextBox)currentGridView.EditingControl;
                                    if (editingControl != null)
                                    {
                                        editingControl.SelectedText = clipboardText[0];
                                    }
                                }
                            }
                            else //if cell is not in edit mode
                            {
                                PasteNoTruncateFromClipboard(currentGridView.CurrentCell.ColumnIndex, currentGridView.CurrentCell.RowIndex);
                            }
                        }
                    }

                    if (currentGridView == sourceGridView)
                    {
                        Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);
                        Tables.destList.SetFilterEnable(Config.FilterDADevice);
                    }
                    else if (currentGridView == resIOGridView)
                    {
                        UpdateResourceInOutTree();
                        RemoveNamedIOTreeItemsNotInResourceIOTable((BindingList<ResourceItemIO>)resIOGridView.DataSource);
                        AddNamedIONotInIOTree((BindingList<ResourceItemIO>)resIOGridView.DataSource);

                        foreach (TopologyObject to in Tables.switcherRouterDeviceList)
                        {
                            if (to.Levels.Count > 0)
                            {
                                foreach (string level in to.Levels.GetLevels())
                                {
                                    if (to[level]._resourceItemInList == resIOGridView.DataSource)
                                        UpdateTreeListResourceItemDisplayedText(to, ResourceItemType.INPUT);
                                    else if (to[level]._resourceItemOutList == resIOGridView.DataSource)
                                        UpdateTreeListResourceItemDisplayedText(to, ResourceItemType.OUTPUT);
                                }
                            }
                            else
                            {
                                if (to[null]._resourceItemInList == resIOGridView.DataSource)
                                    UpdateTreeListResourceItemDisplayedText(to, ResourceItemType.INPUT);
                                else if (to[null]._resourceItemOutList == resIOGridView.DataSource)
                                    UpdateTreeListResourceItemDisplayedText(to, ResourceItemType.OUTPUT);
                            }
                        }
                    }
                }
            }
            else
            {
                BeginInvoke(new MethodInvoker(PasteSelectionFromClipboard));
            }
        }

        /// <summary>
        /// Paste the content on Clipboard to grid view from the column indexes. NO truncation if paste cell size is more than grid view
        /// </summary>
        /// <param name="columnIndex">Column index to start paste</param>
        /// <param name="rowIndex">Row index to start paste</param>
        private void PasteNoTruncateFromClipboard(int columnIndex, int rowIndex)
        {
            IDataObject iData = Clipboard.GetDataObject();

            String clipboardString = iData.GetData(DataFormats.Text).ToString();
            if (clipboardString.EndsWith("\r\n"))
            {
                clipboardString = clipboardString.Substring(0, clipboardString.Length - 2);
            }
            else if (clipboardString.EndsWith("\n"))
            {
                clipboardString = clipboardString.Substring(0, clipboardString.Length - 1);
            }
            String[] allrows = clipboardString.Replace("\r\n", "\n").Split('\n');
            String[] row;
            int numTotalRows = 0;
            List<int> alteredRows = new List<int>();//to save list of row indexes altered to optimize while working on passive mode

            //we temporarily turn off passive validation for faster pasting processing
            //with disabling passive mode, on cell value changed would not be triggered
            currentGridView.PassiveValidate = false;
            SetUpdateTreeForAllTables(false);
            pasteOperationActive = true;
            for (int r = 0; r < allrows.Length; r++)
            {
                if (r + rowIndex < currentGridView.RowCount)
                {
                    currentGridView.CurrentCell = currentGridView[columnIndex, r + rowIndex];
                    row = allrows[r].Split('\t');
                    for (int c = 0; c < row.Length; c++)
                    {
                        DataGridViewColumn column = currentGridView.GetColumnFromColNumIdx(columnIndex, c);
                        if (column != null)
                        {
                            if (!column.ReadOnly && !currentGridView.CurrentCell.ReadOnly)
                            {
                                if (currentGridView.CurrentCell is DataGridViewTextBoxCell || currentGridView.CurrentCell is DataGridViewComboBoxCell
                                    || currentGridView.CurrentCell is DataGridViewRichTextBoxCell)
                                {
                                    if (currentGridView[column.Index, currentGridView.CurrentCell.RowIndex] is DataGridViewComboBoxCell
                                        && ((DataGridViewComboBoxColumn)currentGridView.Columns[column.Index]).DataSource != null)
                                    {
                                        //only allow valid items in paste
                                        bool isValidItem = false;
                                        IList itemList = (IList)((DataGridViewComboBoxColumn)currentGridView.Columns[column.Index]).DataSource;
                                        for (int i = 0; i < itemList.Count; i++)
                                        {
                                            if (itemList[i].ToString() == row[c])
                                            {
                                                isValidItem = true;
                                                break;
                                            }
                                        }
                                        if (!isValidItem) continue;
                                    }
                                    if (currentGridView.CurrentRow.IsNewRow)
                                    {
                                        int cacheRowIndex = currentGridView.CurrentCell.RowIndex;
                                        currentGridView.CurrentCell = null;
                                        ((IBindingList)currentGridView.DataSource).AddNew();
                                        currentGridView.CurrentCell = currentGridView[column.Index, cacheRowIndex];
                                    }
                                    else
                                    {
                                        currentGridView.CurrentCell = currentGridView[column.Index, currentGridView.CurrentCell.RowIndex];
                                    }

                                    if (row[c] == "")
                                    {
                                        currentGridView.CurrentCell.Value = null;
                                    }
                                    else if (currentGridView.CurrentCell is DataGridViewTextBoxCell
                                        && row[c].Length > ((DataGridViewTextBoxColumn)currentGridView.Columns[currentGridView.CurrentCell.ColumnIndex]).MaxInputLength)
                                    {
                                        currentGridView.CurrentCell.Value = row[c].Substring(0, ((DataGridViewTextBoxColumn)currentGridView.Columns[currentGridView.CurrentCell.ColumnIndex]).MaxInputLength);
                                    }
                                    else if (currentGridView.CurrentCell is DataGridViewRichTextBoxCell)
                                    {
                                        //use RichTextBox to convert plain text to RTF.
                                        RichTextBox rtBox = new RichTextBox();
                                        rtBox.Font = new Font("Tahoma", 9);//set the font to Tahoma to be in accordance with other box
                                        rtBox.Multiline = false;
                                        rtBox.Text = row[c];
                                        currentGridView.CurrentCell.Value = rtBox.Rtf;
                                        rtBox.Dispose();
                                        rtBox = null;
                                    }
                                    else if (currentGridView.CurrentCell is DataGridViewComboBoxCell)
                                    {
                                        if (currentGridView == portDeviceGridView)
                                        {
                                            if (column.Index == PortProtocolColumn.Index)
                                            {
                                                if (currentGridView.DataSource == PortDeviceList.umdPortDeviceList)
                                                {
                                                    StatusDeviceTemplate.StatusDeviceInfo sdi = GetStatusDeviceLibrary().GetStatusDeviceInfoByDeviceID(row[c]);
                                                    currentGridView.CurrentCell.Value = sdi;
                                                }
                                                else if (currentGridView.DataSource == PortDeviceList.rtrPortDeviceList
                                                    || currentGridView.DataSource == PortDeviceList.swrPortDeviceList)
                                                {
                                                    ResourceDeviceTemplate.ResourceDeviceInfo rdi = GetResourceDeviceLibrary().GetResourceDeviceInfoByDeviceID(row[c]);
                                                    currentGridView.CurrentCell.Value = rdi;
                                                }
                                                else
                                                {
                                                    currentGridView.CurrentCell.Value = row[c];
                                                }
                                            }
                                            else
                                            {
                                                currentGridView.CurrentCell.Value = row[c];
                                            }
                                        }
                                        else
                                        {
                                            currentGridView.CurrentCell.Value = row[c];
                                        }
                                    }
                                    else
                                    {
                                        currentGridView.CurrentCell.Value = row[c];
                                    }

                                    if (!alteredRows.Contains(currentGridView.CurrentCell.RowIndex))
                                    {
                                        alteredRows.Add(currentGridView.CurrentCell.RowIndex);
                                    }
                                }
                            }
                        }
                    }
                    numTotalRows++;
                    if (!currentGridView.CurrentRow.IsNewRow)
                    {
                        currentGridView.CurrentCell = currentGridView[currentGridView.CurrentCell.ColumnIndex, currentGridView.CurrentCell.RowIndex + 1];
                    }
                }
            }
            pasteOperationActive = false;
            currentGridView.selectedCellGroupStart = currentGridView.selectedCellGroupEnd = currentGridView.CurrentCell;//select the last paste instance

            //re-enable passive mode and tree list update
            currentGridView.PassiveValidate = true;
            SetUpdateTreeForAllTables(true);

            //passive validate in UI thread
            foreach (int rowInd in alteredRows)
            {
                if (currentGridView.PassiveValidateRow != null)
                {
                    currentGridView.PassiveValidateRow(currentGridView, rowInd);
                }
            }
            //and tree list once
            currentGridView.UpdateTreeList();
        }

        /// <summary>
        /// Paste the content on Clipboard to grid view from the column indexes. With truncation if paste cell size is more than grid view boundaries
        /// </summary>
        /// <param name="columnIndex">Column index to start paste</param>
        /// <param name="rowIndex">Row index to start paste</param>
        /// <param name="boundaryColumnIndex">boundary column index to truncate to</param>
        /// <param name="boundaryRowIndex">boundary row index to truncate to</param>
        private void PasteTruncateFromClipboard(int columnIndex, int rowIndex, int boundaryColumnIndex, int boundaryRowIndex)
        {
            IDataObject iData = Clipboard.GetDataObject();

            String clipboardString = iData.GetData(DataFormats.Text).ToString();
            if (clipboardString.EndsWith("\r\n"))
            {
                clipboardString = clipboardString.Substring(0, clipboardString.Length - 2);
            }
            else if (clipboardString.EndsWith("\n"))
            {
                clipboardString = clipboardString.Substring(0, clipboardString.Length - 1);
            }
            String[] allrows = clipboardString.Replace("\r\n", "\n").Split('\n');
            String[] row;
            int numTotalCols, numTotalRows;
            int numAllRows = 0; //counter for all rows for passing rows
            List<int> alteredRows = new List<int>();//to save list of row indexes altered to optimize while working on post-validate

            //passive mode off for faster
            currentGridView.PassiveValidate = false;
            SetUpdateTreeForAllTables(false);
            pasteOperationActive = true;
            numTotalRows = boundaryRowIndex - rowIndex + 1;
            numTotalRows = ((allrows.Length > numTotalRows) ? numTotalRows : allrows.Length);

            for (int r = 0; r < numTotalRows; r++)
            {
                currentGridView.CurrentCell = currentGridView[columnIndex, rowIndex + r];
                row = allrows[r].Split('\t');
                numTotalCols = currentGridView.GetColumnsBetweenColNumIdx(columnIndex, boundaryColumnIndex);
                numTotalCols = ((row.Length > numTotalCols) ? numTotalCols : row.Length);
                for (int c = 0; c < numTotalCols; c++)
                {
                    DataGridViewColumn column = currentGridView.GetColumnFromColNumIdx(columnIndex, c);
                    if (column != null)
                    {
                        if (!column.ReadOnly && !currentGridView.CurrentCell.ReadOnly)
                        {
                            if (currentGridView.CurrentCell is DataGridViewTextBoxCell || currentGridView.CurrentCell is DataGridViewComboBoxCell
                                || currentGridView.CurrentCell is DataGridViewRichTextBoxCell)
                            {
                                if (currentGridView[column.Index, currentGridView.CurrentCell.RowIndex] is DataGridViewComboBoxCell
                                    && ((DataGridViewComboBoxColumn)currentGridView.Columns[column.Index]).DataSource != null)
                                {
                                    //only allow valid items in paste
                                    bool isValidItem = false;
                                    IList itemList = (IList)((DataGridViewComboBoxColumn)currentGridView.Columns[column.Index]).DataSource;
                                    for (int i = 0; i < itemList.Count; i++)
                                    {
                                        if (itemList[i].ToString() == row[c])
                                        {
                                            isValidItem = true;
                                            break;
                                        }
                                    }
                                    if (!isValidItem) continue;
                                }
                                if (currentGridView.CurrentRow.IsNewRow)
                                {
                                    int cacheRowIndex = currentGridView.CurrentCell.RowIndex;
                                    currentGridView.CurrentCell = null;
                                    ((IBindingList)currentGridView.DataSource).AddNew();
                                    currentGridView.CurrentCell = currentGridView[column.Index, cacheRowIndex];
                                }
                                else
                                {
                                    currentGridView.CurrentCell = currentGridView[column.Index, currentGridView.CurrentCell.RowIndex];
                                }

                                if (row[c] == "")
                                {
                                    currentGridView.CurrentCell.Value = null;
                                }
                                else if (currentGridView.CurrentCell is DataGridViewTextBoxCell
                                        && row[c].Length > ((DataGridViewTextBoxColumn)currentGridView.Columns[currentGridView.CurrentCell.ColumnIndex]).MaxInputLength)
                                {
                                    currentGridView.CurrentCell.Value = row[c].Substring(0, ((DataGridViewTextBoxColumn)currentGridView.Columns[currentGridView.CurrentCell.ColumnIndex]).MaxInputLength);
                                }
                                else if (currentGridView.CurrentCell is DataGridViewRichTextBoxCell)
                                {
                                    //use RichTextBox to convert plain text to RTF.
                                    RichTextBox rtBox = new RichTextBox();
                                    rtBox.Font = new Font("Tahoma", 9);//set the font to Tahoma to be in accordance with other box
                                    rtBox.Multiline = false;
                                    rtBox.Text = row[c];
                                    currentGridView.CurrentCell.Value = rtBox.Rtf;
                                    rtBox.Dispose(); 
                                    rtBox = null;
                                }
                                else if (currentGridView.CurrentCell is DataGridViewComboBoxCell)
                                {
                                    if (currentGridView == portDeviceGridView)
                                    {
                                        if (column.Index == PortProtocolColumn.Index)
                                        {
                                            if (currentGridView.DataSource == PortDeviceList.umdPortDeviceList)
                                            {
                                                StatusDeviceTemplate.StatusDeviceInfo sdi = GetStatusDeviceLibrary().GetStatusDeviceInfoByDeviceID(row[c]);
                                                currentGridView.CurrentCell.Value = sdi;
                                            }
                                            else if (currentGridView.DataSource == PortDeviceList.rtrPortDeviceList
                                                || currentGridView.DataSource == PortDeviceList.swrPortDeviceList)
                                            {
                                                ResourceDeviceTemplate.ResourceDeviceInfo rdi = GetResourceDeviceLibrary().GetResourceDeviceInfoByDeviceID(row[c]);
                                                currentGridView.CurrentCell.Value = rdi;
                                            }
                                            else
                                            {
                                                currentGridView.CurrentCell.Value = row[c];
                                            }
                                        }
                                        else
                                        {
                                            currentGridView.CurrentCell.Value = row[c];
                                        }
                                    }
                                    else
                                    {
                                        currentGridView.CurrentCell.Value = row[c];
                                    }
                                }
                                else
                                {
                                    currentGridView.CurrentCell.Value = row[c];
                                }

                                if (!alteredRows.Contains(currentGridView.CurrentCell.RowIndex))
                                {
                                    alteredRows.Add(currentGridView.CurrentCell.RowIndex);
                                }
                            }
                        }
                    }
                }
                numAllRows++;
                if (!currentGridView.CurrentRow.IsNewRow)
                {
                    currentGridView.CurrentCell = currentGridView[currentGridView.CurrentCell.ColumnIndex, currentGridView.CurrentCell.RowIndex + 1];
                }
            }
            pasteOperationActive = false;
            currentGridView.selectedCellGroupStart = currentGridView.selectedCellGroupEnd = currentGridView.CurrentCell;//select the last paste instance

            //passive update on
            currentGridView.PassiveValidate = true;
            SetUpdateTreeForAllTables(true);

            //passive update in UI thread
            foreach (int rowInd in alteredRows)
            {
                if (currentGridView.PassiveValidateRow != null)
                {
                    currentGridView.PassiveValidateRow(currentGridView, rowInd);
                }
            }

            //and tree list once
            currentGridView.UpdateTreeList();
        }

        private void licenseActivationMenuItem_Click(object sender, System.EventArgs e)
        {
            frmLicenseActivation licenseActivation = new frmLicenseActivation();
            licenseActivation.ShowDialog();
        }

        private void mergeLibrariesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog opFileDlg = new OpenFileDialog();
            opFileDlg.AutoUpgradeEnabled = true;
            opFileDlg.Title = "Merge Tally Console 3.5 Libraries";
            opFileDlg.AddExtension = true;
            opFileDlg.Filter = "Tally Console 3.5 Library (*.lib)|*.lib|All files (*.*)|*.*";
            opFileDlg.DefaultExt = ".lib";
            opFileDlg.InitialDirectory = Config.LibraryFolder;
            opFileDlg.Multiselect = true;
            if (opFileDlg.ShowDialog() == DialogResult.OK)//if user selects a library file
            {
                List<MergeSessionInfo> mergedConf = new List<MergeSessionInfo>();
                foreach (String filename in opFileDlg.FileNames)
                {
                    mergedConf.Add(new MergeSessionInfo(filename, false, MergeType.ASK_USER));
                }
                MergeMultipleLibraries(mergedConf);
                //Always refresh to device list
                NavigateToTable(TableType.NONE, null, false);
            }
        }

        private void mergeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog opFileDlg = new OpenFileDialog();
            opFileDlg.AutoUpgradeEnabled = true;
            opFileDlg.Title = "Merge Tally Configuration Files";
            opFileDlg.AddExtension = true;
            opFileDlg.Filter = "Tally Console 3.5 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
            opFileDlg.DefaultExt = ".tc2";
            opFileDlg.Multiselect = true;
            if (opFileDlg.ShowDialog() == DialogResult.OK)//if user selects a session file
            {
                List<MergeSessionInfo> mergedConf = new List<MergeSessionInfo>();
                foreach (String filename in opFileDlg.FileNames)
                {
                    mergedConf.Add(new MergeSessionInfo(filename, false, MergeType.ASK_USER));
                }
                MergeMultipleSessionsForRegularMode(mergedConf);
                //Always refresh to device list
                NavigateToTable(TableType.NONE, null, false);
            }
        }

        private void mergeAsReadOnlyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog opFileDlg = new OpenFileDialog();
            opFileDlg.AutoUpgradeEnabled = true;
            opFileDlg.Title = "Merge Tally Configuration Files";
            opFileDlg.AddExtension = true;
            opFileDlg.Filter = "Tally Console 3.5 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
            opFileDlg.DefaultExt = ".tc2";
            opFileDlg.Multiselect = true;
            if (opFileDlg.ShowDialog() == DialogResult.OK)//if user selects a session file
            {
                List<MergeSessionInfo> mergedConf = new List<MergeSessionInfo>();
                foreach (String filename in opFileDlg.FileNames)
                {
                    mergedConf.Add(new MergeSessionInfo(filename, true, MergeType.ASK_USER));
                }
                MergeSessionsIntoExistingAsReadOnly(mergedConf);
                //Always refresh to device list
                NavigateToTable(TableType.NONE, null, false);
            }
        }

        /// <summary>
        /// Called the "Assign as Parameters to this Row" menu item is clicked.
        /// </summary>
        private void assignAsParametersToThisRowToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            DragDropNodes dragDropNodes = this.dragDropNodes;
            List<TreeNode> list = (List<TreeNode>)dragDropNodes.dragDropList;
            IBindingList datagridviewDataSource = (IBindingList)dragDropNodes.datasource;

            IMonitorControl monitorControl = (IMonitorControl)datagridviewDataSource[dragDropNodes.dropRowIndex];
            
            GPIGroupSpec gpiGroupSpec = null;
            DragDropObject dragDropRequest = BuildDragDropRequest(list);
            for (int i = 0; i < list.Count && i < dragDropRequest.ObjectCount; i++)
            {
                NodeName.NodeNameStruct nodeName = NodeName.Read(list[i].Name);
                if (nodeName.source == "GPIInput")
                {
                    if (gpiGroupSpec == null)
                    {
                        gpiGroupSpec = new GPIGroupSpec(nodeName.destNodeName);
                    }
                    else
                    {
                        gpiGroupSpec.AddGPISpec(nodeName.destNodeName);
                    }
                }
                else
                {
                    monitorControl.GetMonitorControl().AddParameter(dragDropRequest.Reference[i], nodeName.source);
                }
            }
            if (gpiGroupSpec != null)
            {
                TargetReferenceObject tgo = new TargetReferenceObject();
                tgo.reference = gpiGroupSpec;
                tgo.target = gpiGroupSpec.ToString();
                tgo.type = DragDropObjectType.GPI_INPUTS;
                monitorControl.GetMonitorControl().AddParameter(tgo, "GPIInput");
                gpiGroupSpec = null;
            }

            if (datagridviewDataSource[dragDropNodes.dropRowIndex] is IRawExpression)
            {
                ((IRawExpression)datagridviewDataSource[dragDropNodes.dropRowIndex]).UpdateRawExpression();
            }
            
            currentGridView.Refresh();
            if (currentGridView.PassiveValidateRow(currentGridView, dragDropNodes.dropRowIndex).IsValid)
            {
                if (datagridviewDataSource[dragDropNodes.dropRowIndex] is UMDDevice
                    || datagridviewDataSource[dragDropNodes.dropRowIndex] is Destination)
                {
                    UpdateTSIConfiguration(datagridviewDataSource[dragDropNodes.dropRowIndex]);
                }
                else if (datagridviewDataSource[dragDropNodes.dropRowIndex] is GPIOutput)
                {
                    UpdateStatusOutputControlWrapper output = default(UpdateStatusOutputControlWrapper);
                    output.device = ((GPIOutput)datagridviewDataSource[dragDropNodes.dropRowIndex]).GPIOutputUnit.InterfaceUnit;
                    output.statusOutput = (GPIOutput)datagridviewDataSource[dragDropNodes.dropRowIndex];
                    UpdateTSIConfiguration(output);
                }
                else if (datagridviewDataSource[dragDropNodes.dropRowIndex] is CPanelLED)
                {
                    UpdateStatusOutputControlWrapper output = default(UpdateStatusOutputControlWrapper);
                    output.device = ((CPanelLED)datagridviewDataSource[dragDropNodes.dropRowIndex]).ControlPanel.ControlPanel;
                    output.statusOutput = (CPanelLED)datagridviewDataSource[dragDropNodes.dropRowIndex];
                    UpdateTSIConfiguration(output);
                }
            }
            SetModifiedSession(true, false);
        }

        /// <summary>
        /// Called the "Assign as Single Parameter to Every Row" menu item is clicked.
        /// </summary>
        private void assignAsSingleParameterToEveryRowToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            DragDropNodes dragDropNodes = this.dragDropNodes;
            List<TreeNode> list = (List<TreeNode>)dragDropNodes.dragDropList;
            IBindingList datagridviewDataSource = (IBindingList)dragDropNodes.datasource;
            DragDropObject dragDropRequest = BuildDragDropRequest(list);
            for (int i = 0; i < list.Count && i < dragDropRequest.ObjectCount; i++)
            {
                if (dragDropNodes.dropRowIndex + i < datagridviewDataSource.Count)
                {
                    IMonitorControl monitorControl = (IMonitorControl)datagridviewDataSource[dragDropNodes.dropRowIndex + i];
                    if (!monitorControl.ControlStyleName.Contains("Tally Map")) //No support for Tally Map
                    {
                        NodeName.NodeNameStruct nodeName = NodeName.Read(list[i].Name);
                        monitorControl.GetMonitorControl().AddParameter(dragDropRequest.Reference[i], nodeName.source);

                        if (datagridviewDataSource[dragDropNodes.dropRowIndex + i] is IRawExpression)
                        {
                            ((IRawExpression)datagridviewDataSource[dragDropNodes.dropRowIndex + i]).UpdateRawExpression();
                        }
                        //Refresh DataGridView to display the newly-wrote data
                        if (i % 40 == 0 || i == dragDropRequest.ObjectCount - 1)
                        {
                            currentGridView.Refresh();
                        }
                        if (currentGridView.PassiveValidateRow(currentGridView, dragDropNodes.dropRowIndex + i).IsValid)
                        {
                            if (datagridviewDataSource[dragDropNodes.dropRowIndex + i] is UMDDevice
                                || datagridviewDataSource[dragDropNodes.dropRowIndex + i] is Destination)
                            {
                                UpdateTSIConfiguration(datagridviewDataSource[dragDropNodes.dropRowIndex + i]);
                            }
                            else if (datagridviewDataSource[dragDropNodes.dropRowIndex + i] is GPIOutput)
                            {
                                UpdateStatusOutputControlWrapper output = default(UpdateStatusOutputControlWrapper);
                                output.device = ((GPIOutput)datagridviewDataSource[dragDropNodes.dropRowIndex + i]).GPIOutputUnit.InterfaceUnit;
                                output.statusOutput = (GPIOutput)datagridviewDataSource[dragDropNodes.dropRowIndex + i];
                                UpdateTSIConfiguration(output);
                            }
                            else if (datagridviewDataSource[dragDropNodes.dropRowIndex + i] is CPanelLED)
                            {
                                UpdateStatusOutputControlWrapper output = default(UpdateStatusOutputControlWrapper);
                                output.device = ((CPanelLED)datagridviewDataSource[dragDropNodes.dropRowIndex + i]).ControlPanel.ControlPanel;
                                output.statusOutput = (CPanelLED)datagridviewDataSource[dragDropNodes.dropRowIndex + i];
                                UpdateTSIConfiguration(output);
                            }
                        }
                        SetModifiedSession(true, false);
                    }
                }
            }
        }
        private void columnsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            currentGridView.insertColumn_Click(sender, e);
        }
    }
}
