/*
 * Shows a pick list of resource inputs or outputs in a read-only grid, six entries per row, and
 * closes as soon as the user clicks a cell, returning that cell's object. Callers fill the list
 * through AddResourceInputOutputs, which merges new entries into a de-duplicated list and redraws
 * the grid. SetTitleInputOutput changes the heading, and SelectInputOutput can move the current
 * cell to a matching entry. After the dialog closes with DialogResult.OK, the caller reads the
 * choice from SelectedObject. The close button and Escape both give DialogResult.Cancel and leave
 * SelectedObject unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmResourceIOSelector : ShadedForm
    {
        public enum SelectionType
        {
            INPUT,
            OUTPUT
        }

        /// <summary>
        /// Entries shown in the grid, in the order they are laid out. The shown code only appends
        /// to this list and never removes from it.
        /// </summary>
        private List<Object> _ioObjects;
        private Object[] _srcObjects;
        private Object[] _destObjects;
        private object _selectedObject;

        public frmResourceIOSelector()
        {
            // Runs before the overrides below, so the size grip and the maximize and minimize
            // boxes set here replace the designer's false values.
            InitializeComponent();
            _ioObjects = new List<object>();
            SizeGripStyle = SizeGripStyle.Show;
            MaximizeBox = true;
            MinimizeBox = true;
        }

        /// <summary>
        /// Set by a cell click. If the dialog is cancelled, it keeps whatever value it held before.
        /// </summary>
        public Object SelectedObject
        {
            get
            {
                return _selectedObject;
            }
            set
            {
                _selectedObject = value;
            }
        }

        public void SetTitleInputOutput(SelectionType selection)
        {
            // Any value other than INPUT, including OUTPUT, gives the outputs heading.
            if (selection == (int)SelectionType.INPUT)
            {
                this.IOSelectionLabel.Text = "INPUTS";
            }
            else
            {
                this.IOSelectionLabel.Text = "OUTPUTS";
            }
        }

        public void SelectInputOutput(Object value)
        {
            // Scans column by column, top to bottom, and stops at the first cell holding an
            // IOSpecShort of exactly the same runtime type with equal ResourceDevice and IO.
            // Values of any other type never match and leave the current cell as it was.
            for (int i = 0; i < this.IOSelectGridView.ColumnCount; i++)
            {
                for (int j = 0; j < (this.IOSelectGridView.RowCount - 1); j++)
                {
                    if (value is IOSpecShort)
                    {
                        if (this.IOSelectGridView[i, j].Value.GetType() == value.GetType()
                            && ((IOSpecShort)this.IOSelectGridView[i, j].Value).ResourceDevice == ((IOSpecShort)value).ResourceDevice
                            && ((IOSpecShort)this.IOSelectGridView[i, j].Value).IO == ((IOSpecShort)value).IO)
                        {
                            this.IOSelectGridView.CurrentCell = this.IOSelectGridView[i, j];
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each incoming entry is cast to IOSpec and skipped if the list already holds one with the
        /// same ResourceDevice, Level and IO. Accepted entries are appended straight away, so
        /// repeats inside IOObjects itself are also dropped after the first. The grid is redrawn
        /// once, at the end.
        /// </summary>
        public void AddResourceInputOutputs(List<Object> IOObjects)
        {
            foreach (Object o in IOObjects)
            {
                IOSpec ioSpecA = (IOSpec)o;
                bool bFound = false;

                for (int i = 0; i < _ioObjects.Count; i++)
                {
                    IOSpec ioSpecB = (IOSpec)_ioObjects[i];

                    if (ioSpecA.ResourceDevice == ioSpecB.ResourceDevice)
                    {
                        if (ioSpecA.Level == ioSpecB.Level)
                        {
                            if (ioSpecA.IO == ioSpecB.IO)
                            {
                                bFound = true;
                                break;
                            }
                        }
                    }
                }

                if (!bFound)
                {
                    // check to make sure that it does not have an IO value of digits only (e.g. if first character is a number)
                    if (!Utils.IsNumeric(((IOSpec)o).IO))
                    {
                        _ioObjects.Add(o);
                    }
                }
            }

            this.UpdateGrid();
        }

        public void AddSources(Source[] sourceObjects)
        {
            _srcObjects = sourceObjects;
            this.UpdateGrid();
        }

        public void AddDestinations(Destination[] destinationObjects)
        {
            _destObjects = destinationObjects;
            this.UpdateGrid();
        }

        public int GetIOCount()
        {
            return _ioObjects.Count;
        }

        /// <summary>
        /// Update the datagrid with the current list of resource inputs.
        /// </summary>
        private void UpdateGrid()
        {
            // Clears every row, then refills row by row: entry i goes to column i % ColumnCount,
            // and a new row starts whenever that column is 0. With six columns, eight entries put
            // entries 0 to 5 in row 0 and entries 6 and 7 in row 1, leaving the rest of row 1
            // empty.
            this.IOSelectGridView.RowCount = 0;
            for (int i = 0; i < _ioObjects.Count; i++)
            {
                if (_ioObjects[i] != null)
                {
                    int c = i % this.IOSelectGridView.ColumnCount;
                    if (c == 0)
                    {
                        this.IOSelectGridView.Rows.Add();
                    }

                    int r = this.IOSelectGridView.RowCount - 1;
                    this.IOSelectGridView[c, r].Value = _ioObjects[i];
                }
            }
        }

        /// <summary>
        /// Close the dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ioCloseButton_Click(object sender, EventArgs e)
        {
            // Cancel tells the caller that no choice was made; SelectedObject is not touched.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Set cursor to default when leaving data grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IOSelectGridView_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Set cursor state when moving in data grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IOSelectGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows the hand cursor only over cells, since a click on a cell is what makes the
            // selection.
            if (this.IOSelectGridView.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.Cell)
            {
                this.Cursor = Cursors.Hand;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Assign selected input object and close the dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IOSelectGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Negative indexes come from header clicks and are ignored.
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                return;
            }
            // Stored before closing so the caller can read it once ShowDialog returns OK.
            this.SelectedObject = this.IOSelectGridView[e.ColumnIndex, e.RowIndex].Value;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void IOSelectGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Allow key commands for this dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmResourceIOSelector_KeyDown(object sender, KeyEventArgs e)
        {
            // Reached even when the grid has focus, because the designer sets KeyPreview on the
            // form.
            if (e.KeyCode == Keys.Escape)
            {
                // close window
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }
    }
}
