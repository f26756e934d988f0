/*
 * Pairs a DataGridView column with the data that names and sorts it. The constructor builds a
 * text-box or combo-box column, turns on text wrapping, sets programmatic sorting and sets
 * visibility. Name joins the prefix, the two indices and the target into one key, and ColumnIndex
 * reports where the column currently sits in its grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class DynamicColumnInfo
    {
        public bool Active;
        public String Prefix;
        public String Target;
        public String Value;
        public int BaseIndex;
        public int ChildIndex;
        public DataGridViewColumn Column;
        public ListSortDirection SortDirection;

        /// <summary>
        /// With no arguments, the result is a visible text-box column.
        /// </summary>
        public DynamicColumnInfo() : this(DynamicColumnType.EDITBOX, true)
        {
        }

        public DynamicColumnInfo(DynamicColumnType columnType, bool visible)
        {
            Initialize(columnType, visible);
        }

        private void Initialize(DynamicColumnType columnType, bool visible)
        {
            Active = false;
            Prefix = null;
            Target = null;
            Value = null;
            BaseIndex = 0;
            ChildIndex = 0;

            // This choice decides which column class the grid shows, either free text or a
            // drop-down list.
            switch (columnType)
            {
                case DynamicColumnType.EDITBOX:
                    Column = new DataGridViewTextBoxColumn();
                    break;
                case DynamicColumnType.DROPDOWN:
                    Column = new DataGridViewComboBoxColumn();
                    break;
            }

            this.Column.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            // With programmatic sorting, clicking the header does not sort the rows by itself.
            // Sorting has to be done in code, and SortDirection holds the direction to apply.
            this.Column.SortMode = DataGridViewColumnSortMode.Programmatic;
            this.Column.Visible = visible;
            this.SortDirection = ListSortDirection.Ascending;
        }

        public string Name
        {
            get
            {
                // Example: Prefix "C", BaseIndex 2, ChildIndex 1 and Target "X" give "C2-1:X". A
                // null Prefix or Target adds nothing to the result.
                return Prefix + BaseIndex.ToString() + "-" + ChildIndex.ToString() + ":" + Target;
            }
        }

        public int ColumnIndex
        {
            get
            {
                // Returns -1 when no column exists. A column that has not been added to a grid
                // also reports -1 through Index.
                if (Column != null)
                    return Column.Index;
                else
                    return -1;
            }
        }
    }
}
