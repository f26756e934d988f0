/*
 * Extends DataGridView with a trailing block of dynamic columns, grouped by base and child index,
 * whose values live outside the bound entries in two multi-level tables keyed by column name and
 * row key. Column adds, shifts, renames and removals rename or drop those keys and refresh a name
 * hash and a target hash. keyIndexHashTable maps row keys to row indexes through the row and value
 * events. Mouse and key handlers keep a rectangular cell range for delete, paste, replication and
 * the context menu, while pages of hidden column indexes drive visibility and the visibility code
 * rebuilds _mappedColumn for display-order moves.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using ExtensionMethods;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Most of the grid's state lives in the fields below and is read and written by several
    /// overrides, so the field comments give the rules those handlers share.
    /// </summary>
    public class DynamicTableGridView : DataGridView
    {
        /// <summary>
        /// Win32 SendMessage from user32, declared with an IntPtr lParam; CharSet.Auto lets the
        /// marshaller choose the wide or ANSI entry point for the platform.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Win32 message numbers; the EM_ values are offsets from WM_USER (0x400), so
        /// EM_GETEVENTMASK is 0x43B and EM_SETEVENTMASK is 0x445.
        /// </summary>
        const int WM_SETREDRAW = 0x000B;
        const int WM_USER = 0x400;
        const int EM_GETEVENTMASK = (WM_USER + 59);
        const int EM_SETEVENTMASK = (WM_USER + 69);
        /// <summary>
        /// Checked against IntPtr.Zero in OnMouseClick and in the Left and Right arrow handling of
        /// ProcessCmdKey before the rich-text editor's repaint is restarted.
        /// </summary>
        IntPtr eventMask = IntPtr.Zero;
        /// <summary>
        /// Handed to FunctionAssist.StartRTFEditBoxRepaint when a key other than the navigation
        /// keys handled in ProcessCmdKey reaches an expression editor.
        /// </summary>
        IntPtr resetEventMask = new System.IntPtr(79626255);
   
        /// <summary>
        /// When false, OnCellValidating skips the base call, so no CellValidating handler runs; the
        /// application shutdown flag has the same effect.
        /// </summary>
        bool _cellContentValidate = true;
        /// <summary>
        /// When false, OnCellValueChanged skips its key-table bookkeeping and the base event,
        /// though its earlier runtime-specific steps still run. OnCellValidated turns it off around
        /// its own rewrite of an RTF value so that rewrite is not handled as a user change.
        /// </summary>
        bool _cellContentOnChange = true;
        /// <summary>
        /// Value of a cell when it was entered or began editing. Escape in an expression editor
        /// puts it back, DeleteRowConfirm shows it in the dialog title and writes it into the
        /// primary column when a delete is declined, and the delete paths set it from the delete
        /// column before confirming.
        /// </summary>
        object _originalValue;
        /// <summary>
        /// Row key captured when a cell is entered or starts editing. OnCellValueChanged moves
        /// value-table and hash entries from this key to the row's new key, and DeleteRowConfirm
        /// falls back to it when the row's key has already been cleared.
        /// </summary>
        object _originalPrimaryKey;
        /// <summary>
        /// Row name captured at the start of an edit; OnCellValueChanged uses it to move the row's
        /// nameKeyHashTable entry to its new name.
        /// </summary>
        object _originalNameKey;
        /// <summary>
        /// Last value given to AllDynamicColumnsVisible, also passed to each new DynamicColumnInfo;
        /// it does not follow columns hidden one by one through HideColumns.
        /// </summary>
        bool _dynamicColumnVisible = true;
        /// <summary>
        /// Entry of the last row removed by DeleteRowConfirm, exposed through LastRowDeleted;
        /// DropMonoUneditedNewEntry nulls it while it removes its own entry and then puts it back.
        /// </summary>
        object _lastRowDeleted;
        bool _accessToTable = true;
        /// <summary>
        /// Switched off while UpdateCellValuesForDynamicColumns writes cells and switched on again
        /// afterwards.
        /// </summary>
        bool _passiveValidate = true;
        /// <summary>
        /// Set by AddKeyValue, SetPendingDynamicColumnValueUpdate and the tree rebuild after a
        /// sort. OnPaint then runs UpdateCellValuesForDynamicColumns, which copies stored values
        /// into the cells and clears the flag, so many AddKeyValue calls cost one refill.
        /// </summary>
        bool _pendingDynamicColumnValueUpdate = false;

        /// <summary>
        /// When false, UpdateTreeList runs none of its callbacks.
        /// </summary>
        bool _updateTree = true;
        /// <summary>
        /// When true, AddDynamicColumn places a new group among the others in case-insensitive
        /// order of target; when false the group goes after the last one.
        /// </summary>
        bool _sortDynamicColumns = true;
        bool _columnVisibilityOverride = false;
        /// <summary>
        /// Set by SortColumn: true after a dynamic column was sorted through the helper index,
        /// false after a built-in sort of a fixed column.
        /// </summary>
        bool _isDynamicColumnSorted = false;

        /// <summary>
        /// Rebuilt by BuildMap after visibility changes. The code here uses its indexer to turn a
        /// grid column index into a position among displayed columns, ToIdx to turn such a position
        /// back into a grid index, and Map for the displayed columns in order.
        /// </summary>
        public MappedColumn _mappedColumn = new MappedColumn();
        /// <summary>
        /// Name of the dynamic column last sorted by SortColumn; removing the sort does not clear
        /// it.
        /// </summary>
        string _sortedDynamicColumnName = string.Empty;

        /// <summary>
        /// Index into _pages of the page currently applied; SelectPage sets it and
        /// SelectNextColumnPage steps it with wrap-around.
        /// </summary>
        int _currentPageIndex = 0;
        /// <summary>
        /// Grid index of the first dynamic column, or -1 when there are none. The dynamic columns
        /// are treated as filling every index from here to the end of Columns; when a fixed column
        /// is added or removed, OnColumnAdded and OnColumnRemoved reset it to Columns.Count minus
        /// the number of dynamic columns.
        /// </summary>
        int _dynamicColumnIndex = -1;
        /// <summary>
        /// Column chosen by a header click, or -1. OnPaint draws it highlighted, the context menu
        /// bases its column actions on it, and cell clicks and most keys clear it.
        /// </summary>
        int _selectedColumnIndex = -1;
        /// <summary>
        /// Grid index of the column holding the row key; while it is negative, OnRowsAdded leaves
        /// keyIndexHashTable and row styling alone.
        /// </summary>
        int _primaryColumnIndex = -1;
        /// <summary>
        /// Grid index of the column whose cell, when cleared outside edit mode, asks to delete the
        /// whole row.
        /// </summary>
        int _deleteColumnIndex = -1;
        int _descriptionColumnIndex = -1;
        /// <summary>
        /// One list per page, each holding the grid column indexes hidden on that page. Indexes are
        /// stored rather than column objects, so an index refers to whatever column sits at that
        /// position when the page is applied.
        /// </summary>
        public List<List<int>> _pages = new List<List<int>>();
        /// <summary>
        /// OnPaint highlights these columns, when visible, while a drag is over a cell.
        /// </summary>
        List<int> _dragDropColumnIndexList = new List<int>();

        /// <summary>
        /// Anchor and moving end of the cell range as the user drags or shift-selects; they may be
        /// in any order, so painting and the region helpers normalise them.
        /// </summary>
        private DataGridViewCell _dragStartPaintingCell;
        private DataGridViewCell _dragEndPaintingCell;
        /// <summary>
        /// Normalised corners of that range, top-left and bottom-right, from TopLeftRegion and
        /// BottomRightRegion; delete, paste, replication and the context menu read these.
        /// </summary>
        public DataGridViewCell selectedCellGroupStart;
        public DataGridViewCell selectedCellGroupEnd;
        /// <summary>
        /// True from a left press on a cell until the button is released or the next press;
        /// OnMouseMove extends the range only while it is set, and OnCellEnter keeps the range
        /// while it is set.
        /// </summary>
        private bool _dragSelect;
        /// <summary>
        /// Cell under a drag in progress, or -1 for both when the drag is not over a cell; OnPaint
        /// shades that row, column and cell.
        /// </summary>
        private int _dragOverRow = -1;
        private int _dragOverCol = -1;
        string _lastTextSearchString;

        /// <summary>
        /// Tree node whose children mirror this grid's rows; its TreeView is frozen during tree
        /// callbacks and value changes, and ClearAndUpdateTreeListOnSort clears its nodes.
        /// </summary>
        TreeNode _parentTreeListNode;

        /// <summary>
        /// TableType to InterfaceTemplate lookup read by SetCurrentInterface.
        /// </summary>
        Hashtable interfaceList = new Hashtable();
        /// <summary>
        /// Prefix for generated row keys; GetNextRowSequence seeds the sequence with it followed by
        /// "00" when there is no usable row above.
        /// </summary>
        string _prefixKey;
        string _dynamicColumnPrefix;
        InterfaceTemplate currentInterface;
        DynamicColumnType _dynamicColumnType;
        /// <summary>
        /// Column shown only while there are no dynamic columns; the column add and remove handlers
        /// and SelectPage set its visibility.
        /// </summary>
        DataGridViewColumn _fillerColumn;
        /// <summary>
        /// Column used as the sort key for dynamic-column sorts; SelectPage keeps it hidden.
        /// </summary>
        DataGridViewColumn _sortIndexColumn;

        /// <summary>
        /// Columns holding expressions, edited in a rich text box; clicks, keys, validation and the
        /// function assistant treat their cells specially.
        /// </summary>
        List<DataGridViewColumn> _expressionColumns = new List<DataGridViewColumn>();

        /// <summary>
        /// Chooses whether pasted text is checked as a device input or output name before it is
        /// written to a dynamic column; NONE writes it unchanged.
        /// </summary>
        DynamicColumnCellValidationType _pasteCellValidationType;
        /// <summary>
        /// While true, ReplicateRow only moves down (adding a row where needed) instead of copying
        /// the value above; ProcessCmdKey sets it around Ctrl+Shift+Insert.
        /// </summary>
        bool _isReplicateEmptyRows;

        /// <summary>
        /// Dynamic cell values by column name and row key. AddKeyValue, RemoveValue and the key and
        /// column renames keep it in step with valueLevelHashTable.
        /// </summary>
        public MultiLevelHashTable.L2Hashtable multiKeyTable = new MultiLevelHashTable.L2Hashtable();
        /// <summary>
        /// Reverse index of the same values: AddKeyValue files each under value, column name and
        /// row key, so a value can be found or removed by the column and row that hold it.
        /// </summary>
        public MultiLevelHashTable.L3Hashtable valueLevelHashTable = new MultiLevelHashTable.L3Hashtable();

        /// <summary>
        /// Dynamic column info by current column Name; the code rebuilds or re-keys it whenever
        /// names change.
        /// </summary>
        Hashtable _dynamicColumnNameHash = new Hashtable();
        /// <summary>
        /// Dynamic column info keyed by child index, a dash and the target, so child 2 of target X
        /// is stored under "2-X"; FindDynamicColumnTarget builds the same key.
        /// </summary>
        Hashtable _dynamicColumnTargetHash = new Hashtable();
        /// <summary>
        /// Row key string to grid row index. Maintained by the row added and removed handlers and
        /// by primary key changes; RemoveValue uses it to find which cell to clear.
        /// </summary>
        public Hashtable keyIndexHashTable = new Hashtable();
        /// <summary>
        /// Not created here, so both may be null and the update methods check first.
        /// primaryKeyHashTable maps a row key to its entry, nameKeyHashTable a row name to a
        /// Tables.NameKey wrapping the entry.
        /// </summary>
        public Hashtable primaryKeyHashTable;
        public Hashtable nameKeyHashTable;
        /// <summary>
        /// Selection length of the rich-text editor at the last repaint it caused; -1 after an edit
        /// ends, so the next selection change always repaints.
        /// </summary>
        int _lastSelectionLength = -1;

        /// <summary>
        /// Confirmation dialog shared by every delete path; its YesToAll and NoToAll flags carry
        /// over between rows until ResetAllFlags.
        /// </summary>
        public frmDeleteRow deleteRowDialog = new frmDeleteRow();
        /// <summary>
        /// One entry per dynamic column. List order follows insertion, which need not match grid
        /// order (the three-argument AddDynamicColumn appends even when it inserts mid-block), so
        /// grid positions are read from ColumnIndex.
        /// </summary>
        public List<DynamicColumnInfo> dynamicColumnList = new List<DynamicColumnInfo>();
        private System.ComponentModel.IContainer components;

        public delegate string ColumnHeaderTextDelegate(DynamicTableGridView tgv, string columnName);
        public delegate void UpdateTreeListDelegate();
        private delegate void SetColumnWidthDelegate(int columnIndex, int width);

        /// <summary>
        /// Header text formatter for dynamic columns; the default shows the column name unchanged.
        /// </summary>
        ColumnHeaderTextDelegate FormatHeaderText = (DynamicTableGridView tgv, string columnName) => columnName;

        /// <summary>
        /// Turns on double buffering through both the control styles and the property, hooks Scroll
        /// to repaint, and applies the dark colours. EnableHeadersVisualStyles is off because
        /// header style colours are ignored while visual styles are on.
        /// </summary>
        public DynamicTableGridView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true; // Use double buffering for rendering...
            
            InitializeComponent();
            this.Scroll += new ScrollEventHandler(this.DynamicTableGridView_Scroll);

            this.BorderStyle = BorderStyle.None;
            this.EnableHeadersVisualStyles = false;
            this.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(57, 63, 72);
            this.ColumnHeadersDefaultCellStyle.ForeColor = Color.FromArgb(121, 121, 121);
            this.DefaultCellStyle.BackColor = Color.FromArgb(57, 63, 72);
            this.DefaultCellStyle.ForeColor = Color.White;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but the grid is first added to the
        /// container so it is disposed with it.
        /// </summary>
        public DynamicTableGridView(IContainer container)
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            container.Add(this);
            DoubleBuffered = true; // Use double buffering for rendering...

            InitializeComponent();
            this.Scroll += new ScrollEventHandler(this.DynamicTableGridView_Scroll);

            this.BorderStyle = BorderStyle.None;
            this.EnableHeadersVisualStyles = false;
            this.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(57, 63, 72);
            this.ColumnHeadersDefaultCellStyle.ForeColor = Color.FromArgb(121, 121, 121);
            this.DefaultCellStyle.BackColor = Color.FromArgb(57, 63, 72);
            this.DefaultCellStyle.ForeColor = Color.White;
        }

        private void DynamicTableGridView_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // Need to call Invalidate() here since the scroll event
            // does a better job of updating content from double buffering
            // than OnPaint()...  Some parts get updated quickly and
            // others get updated slowly due to Paint event not being called.
            Invalidate();
       }

        /// <summary>
        /// Resets dynamic-column bookkeeping, both value tables, the column selection and the saved
        /// original values; grid columns, pages, keyIndexHashTable and _originalNameKey are left as
        /// they are.
        /// </summary>
        public void Clear()
        {
            multiKeyTable.Clear();
            valueLevelHashTable.Clear();
            dynamicColumnList.Clear();
            _dynamicColumnNameHash.Clear();
            _dynamicColumnTargetHash.Clear();
            _selectedColumnIndex = -1;
            _originalValue = null;
            _originalPrimaryKey = null;
            _dynamicColumnIndex = -1;
            _lastRowDeleted = null;
            LastTextSearchString = null;
        }

        /// <summary>
        /// Looks up the template registered for the table type; an unregistered type sets
        /// currentInterface to null rather than keeping the previous one.
        /// </summary>
        public void SetCurrentInterface(TableType tableType)
        {
            if (interfaceList.ContainsKey(tableType))
            {
                currentInterface = (InterfaceTemplate)interfaceList[tableType];
            }
            else
            {
                currentInterface = null;
            }
        }

        public bool AllDynamicColumnsVisible
        {
            // Sets every dynamic column to the same visibility and rebuilds the display map; the
            // getter returns the last value set, not the columns' current state.
            set
            {
                _dynamicColumnVisible = value;

                foreach (DynamicColumnInfo dci in dynamicColumnList)
                {
                    dci.Column.Visible = value;
                }
                _mappedColumn.BuildMap(this);
            }
            get { return _dynamicColumnVisible; }
        }

        public bool ColumnVisibilityOverride
        {
            set
            {
                _columnVisibilityOverride = value;
            }
            get { return _columnVisibilityOverride; }
        }

        public bool AccessToTable
        {
            set
            {
                _accessToTable = value;
            }
            get { return _accessToTable; }
        }

        public bool PassiveValidate
        {
            set
            {
                _passiveValidate = value;
            }
            get { return _passiveValidate; }
        }

        public bool UpdateTree
        {
            set
            {
                _updateTree = value;
            }
            get { return _updateTree; }
        }

        public bool SortDynamicColumns
        {
            get { return _sortDynamicColumns; }
            set { _sortDynamicColumns = value; }
        }
        public string SortedDynamicColumnName
        {
            get { return _sortedDynamicColumnName; }
        }

        public bool IsDynamicColumnSorted
        {
            get { return _isDynamicColumnSorted; }
        }
        public string LastTextSearchString
        {
            get { return _lastTextSearchString; }
            set { _lastTextSearchString = value; }
        }

        public DataGridViewCell StartDragCell
        {
            get { return _dragStartPaintingCell; }
            set { _dragStartPaintingCell = value; }
        }
        public DataGridViewCell EndDragCell
        {
            get { return _dragEndPaintingCell; }
            set { _dragEndPaintingCell = value; }
        }

        /// <summary>
        /// Returns the live list, so a caller that changes it changes the pages SelectPage applies.
        /// </summary>
        public List<List<int>> GetHiddenColumnPages()
        {
            return _pages;
        }

        /// <summary>
        /// Appends a page; its page number is its position in _pages.
        /// </summary>
        public void AddHiddenColumnPage(int[] columnIdx)
        {
            List<int> cols = new List<int>();
            foreach (int c in columnIdx) cols.Add(c);
            _pages.Add(cols);
        }

        /// <summary>
        /// List.Remove drops only the first occurrence of the index on the current page; with no
        /// pages nothing happens.
        /// </summary>
        public void RemoveColumnFromCurrentExclusionPage(int columnIdx)
        {
            // Remove the column index from the current exclusion page...
            if (_pages.Count > 0)
            {
                _pages[CurrentPageIndex].Remove(columnIdx);
            }
        }
        public void IncludeColumnToCurrentExclusionPage(int columnIdx)
        {
            IncludeColumnToExclusionPage(columnIdx, CurrentPageIndex);
        }
        /// <summary>
        /// Grows _pages with empty pages until pageNum exists: with one page and pageNum 3, pages
        /// 1, 2 and 3 are added before the index goes on page 3. A negative pageNum does nothing,
        /// and an index already present is added again.
        /// </summary>
        public void IncludeColumnToExclusionPage(int columnIdx, int pageNum)
        {
            if (pageNum >= 0)
            {
                while (pageNum >= _pages.Count)
                {
                    // Adding empty page structures by default...
                    AddHiddenColumnPage(new int[] { });
                }
                _pages[pageNum].Add(columnIdx);
            }
        }

        /// <summary>
        /// Returns the first page whose list does not contain the index, -1 when every page
        /// contains it, and 0 when there are no pages. With pages [4] and [5] and index 4, the
        /// result is 1.
        /// </summary>
        public int GetExclusionPageWithColumn(int columnIndex)
        {
            if (_pages.Count > 0)
            {
                for (int pageIdx = 0; pageIdx < _pages.Count; pageIdx++)
                {
                    if (_pages[pageIdx].Contains(columnIndex) == false)
                    {
                        return pageIdx;
                    }
                }
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Empties the page list only; _currentPageIndex and the columns' current visibility stay
        /// as they are.
        /// </summary>
        public void ClearHiddenPages()
        {
            _pages.Clear();
        }

        /// <summary>
        /// Shows every fixed column (index below _dynamicColumnIndex), or every column when there
        /// are no dynamic columns; each ShowColumns call rebuilds the display map.
        /// </summary>
        public void UnhideNonDynamicColumns()
        {
            for (int i = 0; i < ColumnCount; i++)
            {
                if ( DynamicColumnCount > 0 )
                {
                    // Only perform this operation on columns that are not dynamic...
                    if (Columns[i].Index < _dynamicColumnIndex)
                    {
                        ShowColumns(Columns[i]);
                    }
                }
                else // No dynamic columns, so just unhide regardless...
                {
                    ShowColumns(Columns[i]);
                }
            }
        }
        public int PageCount
        {
            get { return _pages.Count; }
        }
        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
        }
        /// <summary>
        /// Moves to the next page, wrapping to page 0 after the last: with 3 pages, page 2 goes to
        /// 0. With no pages it stays at 0, and SelectPage only reapplies the invisible-column list.
        /// </summary>
        public void SelectNextColumnPage()
        {
            if (CurrentPageIndex + 1 < PageCount)
            {
                _currentPageIndex++;
                SelectPage(CurrentPageIndex);
            }
            else
            {
                _currentPageIndex = 0;
                SelectPage(0);
            }
        }

        public int SelectedColumnIndex
        {
            get { return _selectedColumnIndex; }
        }

        /// <summary>
        /// Starting at grid index startColNumIndex, counts visible columns and returns the one at
        /// which the count passes columnNumberIdx, the (columnNumberIdx+1)th visible column. With
        /// columns 2 and 4 visible and 3 hidden, start 2 and index 1 give column 4. Null when too
        /// few columns are visible.
        /// </summary>
        public DataGridViewColumn GetColumnFromColNumIdx(int startColNumIndex, int columnNumberIdx)
        {
            int i = startColNumIndex;
            int count = 0;
            while (i < ColumnCount)
            {
                if (Columns[i].Visible == true)
                {
                    count++;
                }
                if (count > columnNumberIdx)
                {
                    return Columns[i];
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// Counts visible columns from startColNumIndex up to endColNumIndex, counting the end
        /// column even if it is hidden; if the end is never reached, it counts visible columns to
        /// the last one.
        /// </summary>
        public int GetColumnsBetweenColNumIdx(int startColNumIndex, int endColNumIndex)
        {
            int count = 0;
            for (int i = startColNumIndex; i < ColumnCount; i++)
            {
                if (Columns[i].Index != endColNumIndex)
                {
                    if (Columns[i].Visible == true)
                    {
                        count++;
                    }
                }
                else
                {
                    count++;
                    break;
                }
            }
            return count;
        }

        /// <summary>
        /// Applies a page: shows the fixed columns, shows or hides the dynamic block, hides the
        /// columns DynamicGridViewColumnNames lists as invisible, then hides the page's own
        /// indexes. The session's modified and restart flags are saved first and restored at the
        /// end, so changing visibility does not mark the session modified.
        /// </summary>
        public void SelectPage(int page)
        {
            bool flag = Session.Modified;
            bool restart = Session.RequiresTSIRestart;

            if ( page >= 0 && page < PageCount)
            {
                
                // With dynamic columns, page 0 shows the whole dynamic block and other pages hide
                // all of it, but only while AllDynamicColumnsVisible is set; otherwise the dynamic
                // columns keep their visibility.
                if (HasDynamicColumns())
                {
                    for (int col = 0; col < _dynamicColumnIndex; col++)
                    {
                        Columns[col].Visible = true;
                    }
                    if (AllDynamicColumnsVisible == true)
                    {
                        if (SortIndexColumn != null)
                        {
                            SortIndexColumn.Visible = false;
                        }
                        if (page == 0)
                        {
                            if (FillerColumn != null)
                            {
                                // The filler column stands in for the dynamic block, so it is
                                // hidden whenever there is at least one dynamic column.
                                FillerColumn.Visible = (DynamicColumnCount > 0 ? false : true);
                            }
                            for (int i = _dynamicColumnIndex; i < ColumnCount; i++)
                            {
                                Columns[i].Visible = true;
                            }
                        }
                        else
                        {
                            for (int i = _dynamicColumnIndex; i < ColumnCount; i++)
                            {
                                Columns[i].Visible = false;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < ColumnCount; i++)
                    {
                        Columns[i].Visible = true;
                    }
                }

                // These hides run after the shows above, so a column listed as invisible stays
                // hidden on every page.
                DynamicGridViewColumnNames dnam = new DynamicGridViewColumnNames();
                List<DataGridViewColumn> invisCols = dnam.GetInvisibleColumns(this);
                foreach (DataGridViewColumn dgvc in invisCols)
                {
                    dgvc.Visible = false;
                }

                // Indexes past the end of Columns are skipped, so a page holding an index that is
                // no longer in range does not throw.
                foreach (int c in _pages[page])
                {
                    if (c < Columns.Count) Columns[c].Visible = false;
                }
                _currentPageIndex = page;
                _mappedColumn.BuildMap(this);
            }
            else
            {
                // Out-of-range page: only the invisible-column list is reapplied; the page index
                // and the display map stay unchanged.
                DynamicGridViewColumnNames dnam = new DynamicGridViewColumnNames();
                List<DataGridViewColumn> invisCols = dnam.GetInvisibleColumns(this);
                foreach (DataGridViewColumn dgvc in invisCols)
                {
                    dgvc.Visible = false;
                }
            }
            frmTallySystem.SetModifiedSession(flag, restart);
        }

        // Hide all columns listed...
        public void HideColumns(params DataGridViewColumn[] columns)
        {
            // Hides every listed column, then rebuilds the display map once for the whole call.
            foreach (DataGridViewColumn c in columns)
            {
                c.Visible = false;
            }
            _mappedColumn.BuildMap(this);
        }

        // Show all columns listed...
        public void ShowColumns(params DataGridViewColumn[] columns)
        {
            // Shows every listed column, then rebuilds the display map once.
            foreach (DataGridViewColumn c in columns)
            {
                c.Visible = true;
            }
            _mappedColumn.BuildMap(this);
        }

        //
        // This function is used to set all dynamic columns on/off...
        // active/non-active...
        //   TRUE -> Set all dynamic columns to active...
        //   FALSE -> Set all dynamic columns to non-active...
        public void SetDynamicColumnsActive(bool activeState)
        {
            // Marks each dynamic column active or inactive; visibility and values are not touched.
            for (int i = 0; i < dynamicColumnList.Count; i++)
            {
                dynamicColumnList[i].Active = activeState;
            }
        }

        public void SetDynamicColumnActiveState(int dynamicColIdx, bool activeState)
        {
            // Matches by grid ColumnIndex and stops at the first match; an index with no dynamic
            // column changes nothing.
            for (int i = 0; i < dynamicColumnList.Count; i++)
            {
                if (dynamicColumnList[i].ColumnIndex == dynamicColIdx)
                {
                    dynamicColumnList[i].Active = activeState;
                    break;
                }
            }
        }

        /// <summary>
        /// Setting it true makes the next OnPaint refill the dynamic cells from the value tables.
        /// </summary>
        public void SetPendingDynamicColumnValueUpdate(bool state)
        {
            _pendingDynamicColumnValueUpdate = state;
        }
        public object OriginalValue
        {
            get
            {
                return _originalValue;
            }
            set { _originalValue = value; }
        }

        public object OriginalPrimaryKey
        {
            get
            {
                return _originalPrimaryKey;
            }
            set { _originalPrimaryKey = value; }
        }

        public object OriginalNameKey
        {
            get
            {
                return _originalNameKey;
            }
            set { _originalNameKey = value; }
        }

        public bool CellContentValidate
        {
            get
            {
                return _cellContentValidate;
            }
            set
            {
                _cellContentValidate = value;
            }
        }

        public bool CellContentOnChange
        {
            get
            {
                return _cellContentOnChange;
            }
            set
            {
                _cellContentOnChange = value;
            }
        }

        /// <summary>
        /// Sets an empty string rather than null, so checks such as DeleteRowConfirm's
        /// _originalValue != null still pass after a clear.
        /// </summary>
        public void ClearOriginalValue()
        {
            _originalValue = "";
        }

        public void ClearLastDeletedRow()
        {
            _lastRowDeleted = null;
        }

        public DataGridViewColumn FillerColumn
        {
            get { return _fillerColumn; }
            set { _fillerColumn = value; }
        }

        public DataGridViewColumn SortIndexColumn
        {
            get { return _sortIndexColumn; }
            set { _sortIndexColumn = value; }
        }

        public List<DataGridViewColumn> ExpressionColumns
        {
            get { return _expressionColumns; }
        }

        public int DescriptionColumnIndex
        {
            get { return _descriptionColumnIndex; }
            set { _descriptionColumnIndex = value; }
        }

        public TreeNode ParentTreeListNode
        {
            get { return _parentTreeListNode; }
            set { _parentTreeListNode = value; }
        }
        public ColumnHeaderTextDelegate GetDynamicColumnHeaderTextCallback()
        {
            return FormatHeaderText;
        }
        public void SetDynamicColumnHeaderTextCallback(ColumnHeaderTextDelegate callback)
        {
            FormatHeaderText = callback;
        }

        /// <summary>
        /// Tree update callbacks, run in order by UpdateTreeList; SetUpdatetreeListCallback
        /// replaces the whole list.
        /// </summary>
        List<UpdateTreeListDelegate> UpdateTreeListCallback = new List<UpdateTreeListDelegate>();

        public void SetUpdatetreeListCallback(params UpdateTreeListDelegate[] callback)
        {
            UpdateTreeListCallback.Clear();
            foreach (UpdateTreeListDelegate d in callback)
            {
                UpdateTreeListCallback.Add(d);
            }
        }

        /// <summary>
        /// Row callbacks set together by SetRowOperationCallbackFunctions; either may be null, and
        /// the callers here check before calling.
        /// </summary>
        Func<DynamicTableGridView,int, ValidationResult> _passiveValidateRow = null;
        Action<object, int> _updateCellColourInRow = null;

        public void SetRowOperationCallbackFunctions(Func<DynamicTableGridView, int, ValidationResult> validateFunc,
                                                     Action<object, int> cellColourFunc)
        {
            _passiveValidateRow = validateFunc;
            _updateCellColourInRow = cellColourFunc;
        }

        public Func<DynamicTableGridView, int, ValidationResult> PassiveValidateRow
        {
            get { return _passiveValidateRow;  }
        }

        public Action<object, int> UpdateCellColourInRow
        {
            get { return _updateCellColourInRow; }
        }

        public DynamicColumnType DynamicColumnType
        {
            get { return _dynamicColumnType; }
            set { _dynamicColumnType = value; }
        }

        public string PrefixKey
        {
            get { return _prefixKey; }
            set { _prefixKey = value; }
        }

        public string DynamicColumnPrefix
        {
            get { return _dynamicColumnPrefix; }
            set { _dynamicColumnPrefix = value; }
        }

        // Index that refers to what column number is the
        // that beginning dynamic column...
        public int DynamicColumnIndex
        {
            // The setter is not checked against the columns; OnColumnAdded and OnColumnRemoved
            // recompute the value on their own.
            get { return _dynamicColumnIndex; }
            set { _dynamicColumnIndex = value; }
        }

        // Returns the number of dynamic columns defined...
        public int DynamicColumnCount
        {
            // Counts dynamicColumnList, whereas HasDynamicColumns tests _dynamicColumnIndex;
            // AddDynamicColumn sets the index before the first entry exists, so for a moment the
            // two disagree.
            get { return dynamicColumnList.Count; }
        }

        public bool HasDynamicColumns()
        {
            // True once the start index is set, which happens before the first dynamic column is
            // listed; OnColumnAdded and OnColumnRemoved set it back to -1 when the list is empty.
            return _dynamicColumnIndex >= 0;
        }

        public object LastRowDeleted
        {
            get { return _lastRowDeleted; }
        }

        public int PrimaryColumnIndex
        {
            get { return _primaryColumnIndex; }
            set { _primaryColumnIndex = value; }
        }

        public int DeleteColumnIndex
        {
            get { return _deleteColumnIndex; }
            set { _deleteColumnIndex = value; }
        }

        public List<int> DragDropColumnIndexList
        {
            get { return _dragDropColumnIndexList; }
        }

        /// <summary>
        /// Highest BaseIndex in the list, or -1 when empty, so callers adding one get 0 for the
        /// first group.
        /// </summary>
        private int FindLargestBaseIndex()
        {
            int baseIndex = -1;
            foreach (DynamicColumnInfo dci in dynamicColumnList)
            {
                if (dci.BaseIndex > baseIndex)
                {
                    baseIndex = dci.BaseIndex;
                }
            }
            return baseIndex;
        }

        /// <summary>
        /// Returns the entry with the highest ChildIndex in the given group, the first one found on
        /// ties, or null when the group has no entries.
        /// </summary>
        public DynamicColumnInfo FindLargestChildIndexCol(int baseIndex)
        {
            DynamicColumnInfo dciChild = null;
            foreach (DynamicColumnInfo dci in dynamicColumnList)
            {
                if (dci.BaseIndex == baseIndex)
                {
                    if (dciChild == null)
                    {
                        dciChild = dci;
                    }
                    else
                    {
                        if (dci.ChildIndex > dciChild.ChildIndex)
                        {
                            dciChild = dci;
                        }
                    }
                }
            }
            return dciChild;
        }

        /// <summary>
        /// Builds a probe copy with the next child index and asks the name hash whether a column of
        /// that name exists. Name is derived from the index, prefix and target fields, as the
        /// renames elsewhere rely on.
        /// </summary>
        private bool HasMoreChildIndexes(DynamicColumnInfo dci)
        {
            DynamicColumnInfo dciNext = new DynamicColumnInfo();
            dciNext.BaseIndex = dci.BaseIndex;
            dciNext.ChildIndex = dci.ChildIndex + 1;
            dciNext.Prefix = dci.Prefix;
            dciNext.Target = dci.Target;
            dciNext.Value = dci.Value;
            if (this.FindDynamicColumnName(dciNext.Name) == null)
            {
                return false;
            }
            return true;
        }

        public DynamicColumnCellValidationType PasteCellValidationType
        {
            get
            {
                return _pasteCellValidationType;
            }
            set
            {
                _pasteCellValidationType = value;
            }
        }

        /// <summary>
        /// Writes each entry's current Name into its column's Name and runs the header formatter on
        /// it, after index shifts or renames have changed the derived names.
        /// </summary>
        private void UpdateDynamicColumnNames()
        {
            for (int i = 0; i < dynamicColumnList.Count; i++)
            {
                DynamicColumnInfo dci = dynamicColumnList[i];
                dci.Column.Name = dci.Name;
                dci.Column.HeaderText = FormatHeaderText(this, dci.Column.Name);
                dynamicColumnList[i] = dci; // Make sure we update the stored item in the list...
            }
        }

        /// <summary>
        /// Clears and refills the name hash from the list; with duplicate names the later entry
        /// wins.
        /// </summary>
        private void RebuildHashDynamicColumnNames(Hashtable hash)
        {
            hash.Clear();
            foreach (DynamicColumnInfo dci in dynamicColumnList)
            {
                hash[dci.Name] = dci;
            }
        }

        /// <summary>
        /// Clears and refills the target hash with keys of child index, dash and target, for
        /// example "0-X" for the first column of target X.
        /// </summary>
        private void RebuildHashDynamicColumnTargets(Hashtable hash)
        {
            hash.Clear();
            foreach (DynamicColumnInfo dci in dynamicColumnList)
            {
                hash[dci.ChildIndex.ToString() + "-" + dci.Target] = dci;
            }
        }

        struct NameDynamicColumnPair
        {
            public string name;
            public DynamicColumnInfo dynamicColumn;
        }

        /// <summary>
        /// Re-keys every entry under its info's current Name. The pairs are copied out first
        /// because a Hashtable cannot be changed while it is being enumerated; each old key is then
        /// removed and the entry stored under the new one.
        /// </summary>
        private void UpdateHashDynamicColumnNames(ref Hashtable hash)
        {
            List<NameDynamicColumnPair> removeList = new List<NameDynamicColumnPair>();

            IDictionaryEnumerator ide = hash.GetEnumerator();
            while (ide.MoveNext())
            {
                NameDynamicColumnPair item;
                item.name = (string)ide.Key;
                item.dynamicColumn = (DynamicColumnInfo)ide.Value;
                removeList.Add(item);
            }
            for (int i = 0; i < removeList.Count; i++)
            {
                hash.Remove(removeList[i].name);
                hash[removeList[i].dynamicColumn.Name] = removeList[i].dynamicColumn;
            }
        }

        /// <summary>
        /// Same re-keying for the target hash, using the child index and target key.
        /// </summary>
        private void UpdateHashDynamicColumnTargets(ref Hashtable hash)
        {
            List<NameDynamicColumnPair> removeList = new List<NameDynamicColumnPair>();

            IDictionaryEnumerator ide = hash.GetEnumerator();
            while (ide.MoveNext())
            {
                NameDynamicColumnPair item;
                item.name = (string)ide.Key;
                item.dynamicColumn = (DynamicColumnInfo)ide.Value;
                removeList.Add(item);
            }
            for (int i = 0; i < removeList.Count; i++)
            {
                hash.Remove(removeList[i].name);
                hash[removeList[i].dynamicColumn.ChildIndex.ToString() + "-" + removeList[i].dynamicColumn.Target] = removeList[i].dynamicColumn;
            }
        }
        private delegate void ColumnInsertDelegate(int indexPosition, DataGridViewColumn column);

        /// <summary>
        /// Inserts on the UI thread, marshalling the same call through Invoke when the main form
        /// reports InvokeRequired.
        /// </summary>
        public void ColumnInsert(int indexPosition, DataGridViewColumn column)
        {
            if (!frmTallySystem.mainFormControl.InvokeRequired)
            {
                // For Mono: its grid sizes the columns before the new-row placeholder has a cell
                // for the new column (see OnColumnAdded), so the placeholder gets it first.
                if (Type.GetType("Mono.Runtime") != null && NewRowIndex >= 0 && column.CellTemplate != null)
                    Rows.SharedRow(NewRowIndex).Cells.Insert(indexPosition, (DataGridViewCell)column.CellTemplate.Clone());
                // Inserting raises OnColumnAdded, which decides from dynamicColumnList whether
                // this is a dynamic column, so the dynamic callers add the info to the list before
                // calling here.
                Columns.Insert(indexPosition, column);
            }
            else
            {
                this.Invoke(new ColumnInsertDelegate(ColumnInsert), new object[] { indexPosition, column });
            }
        }

        /// <summary>
        /// Looks up by the column's Name; a fixed column, or one whose name is stale, yields null
        /// because a Hashtable indexer returns null for a missing key.
        /// </summary>
        public DynamicColumnInfo FindDynamicColumn(DataGridViewColumn column)
        {
            return (DynamicColumnInfo)_dynamicColumnNameHash[column.Name];
        }
        public DynamicColumnInfo FindDynamicColumnName(string columnName)
        {
            return (DynamicColumnInfo)_dynamicColumnNameHash[columnName];
        }

        public DynamicColumnInfo FindDynamicColumnTarget(string targetName, int childIndex)
        {
            return (DynamicColumnInfo)_dynamicColumnTargetHash[childIndex.ToString() + "-" + targetName];
        }
        /// <summary>
        /// Shortcut for child index 0, the first column of a target's group.
        /// </summary>
        public DynamicColumnInfo FindDynamicColumnTarget(string targetName)
        {
            return (DynamicColumnInfo)_dynamicColumnTargetHash["0-" + targetName];
        }

        /// <summary>
        /// Linear search by column reference, not by name, so it works while names are being
        /// changed.
        /// </summary>
        private bool DynamicColumnContains(DataGridViewColumn col)
        {
            foreach (DynamicColumnInfo dci in dynamicColumnList)
            {
                if (dci.Column == col)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Records a dynamic cell value under the row and column keys; only dynamic columns with a
        /// non-null row key are stored. The previous value's reverse-index entry goes before the
        /// new one is added: replacing "3" with "5" in column C of row R removes ("3", C, R) and
        /// adds ("5", C, R). The pending flag makes the next paint refill cells.
        /// </summary>
        public void AddKeyValue(object rowKey, string columnKey, object cellValue)
        {
            DataGridViewColumn col = Columns[columnKey];
            if (rowKey != null && col != null && _dynamicColumnIndex >= 0 && col.Index >= _dynamicColumnIndex )
            {
                object prevVal = multiKeyTable.GetRowColValue(rowKey, columnKey);                
                multiKeyTable.Add(columnKey, rowKey.ToString(), cellValue);
                _pendingDynamicColumnValueUpdate = true;
                if (prevVal != null && prevVal.ToString() != "")
                {
                    valueLevelHashTable.RemoveLevel3Key(prevVal, columnKey, rowKey);
                }
                valueLevelHashTable.Add(cellValue, columnKey, rowKey.ToString(), cellValue);
            }
        }
        public object GetValue(string rowKey, string columnKey)
        {
            return multiKeyTable.GetRowColValue(rowKey, columnKey);
        }
        public int GetValueCount(string rowKey)
        {
            return multiKeyTable.GetValueCountForRow(rowKey);
        }

        /// <summary>
        /// Clears every dynamic cell whose value is the given object and drops it from both tables.
        /// The == on object is reference equality, so equal values held in different objects do not
        /// match. Rows with no value in the primary column are cleared in the grid only.
        /// </summary>
        public void RemoveAllWithValue(object value)
        {
            if (HasDynamicColumns())
            {
                for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
                {
                    for (int colIndex = _dynamicColumnIndex; colIndex < Columns.Count; colIndex++)
                    {
                        if (this[colIndex, rowIndex].Value == value)
                        {
                            this[colIndex, rowIndex].Value = null;
                            if (this[_primaryColumnIndex, rowIndex].Value != null && Columns[colIndex] != null)
                            {
                                string rowKey = this[_primaryColumnIndex, rowIndex].Value.ToString();
                                string colKey = Columns[colIndex].Name;
                                multiKeyTable.RemoveRowColValue(rowKey, colKey);
                                valueLevelHashTable.RemoveLevel3Key(value, colKey, rowKey);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears one dynamic value: the grid cell when keyIndexHashTable knows the row, then the
        /// reverse index and the value table. The reverse index goes first because finding its
        /// entry needs the stored value still present.
        /// </summary>
        public void RemoveValue(string rowKey, string colKey)
        {
            int rowIndex = -1;
            DataGridViewColumn col = Columns[colKey];

            if (keyIndexHashTable.ContainsKey(rowKey))
            {
                rowIndex = (int)keyIndexHashTable[rowKey];
            }
            if (rowIndex >= 0 && col != null)
            {
                this[col.Index, rowIndex].Value = null;
            }
            object val = multiKeyTable.GetRowColValue(rowKey, colKey);
            valueLevelHashTable.RemoveLevel3Key(val, colKey, rowKey);
            multiKeyTable.RemoveRowColValue(rowKey, colKey);
        }
        /// <summary>
        /// Drops a row key from both tables; grid cells are not cleared here.
        /// </summary>
        public void RemoveRowKey(string rowKey)
        {
            multiKeyTable.RemoveRowKey(rowKey);
            valueLevelHashTable.RemoveLevel3Key(rowKey);
        }
        /// <summary>
        /// Drops every value of a column from both tables; OnColumnRemoved calls this before
        /// renaming later columns onto the freed name.
        /// </summary>
        public void RemoveColumnKey(string colKey)
        {
            multiKeyTable.RemoveColKey(colKey);
            valueLevelHashTable.RemoveLevel2Key(colKey);
        }
        /// <summary>
        /// Moves a row's values to a new key in both tables.
        /// </summary>
        public void RenameRowKey(string oldKey, string newKey)
        {
            multiKeyTable.RenameRowKey(oldKey, newKey);
            valueLevelHashTable.RenameLevel3Key(oldKey, newKey);
        }

        /// <summary>
        /// Inserts numColumns new columns left of the dynamic column at startingColumnIndex.
        /// ShiftChildIndexesDown moves that column and its later siblings up one child index,
        /// changing the same info object dci holds, so the new column takes the original index:
        /// from child 2, the old one becomes 3 and the new one 2. startingColumnIndex advances so
        /// each pass finds the original column again, and the returned index is its final position.
        /// </summary>
        public int InsertDynamicColumnLeft(int startingColumnIndex, int numColumns)
        {
            if (_dynamicColumnIndex >= 0 && startingColumnIndex >= 0)
            {
                for (int i = 0; i < numColumns; i++)
                {
                    DynamicColumnInfo dci = FindDynamicColumnName(Columns[startingColumnIndex].Name);
                    // Renames the value-table keys of the shifted columns; the hashes hold the old
                    // names until the rebuild below.
                    ShiftChildIndexesDown(dci.BaseIndex, dci.ChildIndex);
                    DynamicColumnInfo dciNew = new DynamicColumnInfo(_dynamicColumnType, _dynamicColumnVisible);
                    dciNew.BaseIndex = dci.BaseIndex;
                    dciNew.ChildIndex = dci.ChildIndex - 1;
                    dciNew.Prefix = dci.Prefix;
                    dciNew.Target = dci.Target;
                    dciNew.Active = true;
                    InsertDynamicColumn(dciNew);
                    // Column names, then both hashes, are refreshed after each insert because each
                    // shift changed names.
                    UpdateDynamicColumnNames();
                    RebuildHashDynamicColumnNames(_dynamicColumnNameHash);
                    RebuildHashDynamicColumnTargets(_dynamicColumnTargetHash);
                    startingColumnIndex++;
                }
            }
            return startingColumnIndex;
        }
        /// <summary>
        /// Inserts numColumns new columns right after the column at startingColumnIndex. Later
        /// siblings move up one child index and each new column takes child+1, so the newest ends
        /// up nearest the original: inserting two after child 0 gives 0, second new, first new. The
        /// index returned is unchanged.
        /// </summary>
        public int InsertDynamicColumnRight(int startingColumnIndex, int numColumns)
        {
            if (_dynamicColumnIndex >= 0 && startingColumnIndex >= 0)
            {
                for (int i = 0; i < numColumns; i++)
                {
                    DynamicColumnInfo dci = FindDynamicColumnName(Columns[startingColumnIndex].Name);
                    ShiftChildIndexesDown(dci.BaseIndex, dci.ChildIndex + 1);
                    DynamicColumnInfo dciNew = new DynamicColumnInfo(_dynamicColumnType, _dynamicColumnVisible);
                    dciNew.BaseIndex = dci.BaseIndex;
                    dciNew.ChildIndex = dci.ChildIndex + 1;
                    dciNew.Prefix = dci.Prefix;
                    dciNew.Target = dci.Target;
                    dciNew.Active = true;
                    InsertDynamicColumn(dciNew);
                    UpdateDynamicColumnNames();
                    RebuildHashDynamicColumnNames(_dynamicColumnNameHash);
                    RebuildHashDynamicColumnTargets(_dynamicColumnTargetHash);
                }
            }
            return startingColumnIndex;
        }

        /// <summary>
        /// Adds the info to the list and both hashes, then inserts its column after the grid column
        /// of the highest (base, child) at or before it, or at the start of the dynamic block when
        /// none is. Marks the session modified and returns dciLargest's ColumnIndex.
        /// </summary>
        private int InsertDynamicColumn(DynamicColumnInfo column)
        {
            DynamicColumnInfo dciLargest = new DynamicColumnInfo(_dynamicColumnType, _dynamicColumnVisible);
            dciLargest.BaseIndex = -1;
            dciLargest.ChildIndex = -1;
            bool flag = false;

            // The first dynamic column starts at the current end of Columns.
            if (_dynamicColumnIndex == -1)
            {
                _dynamicColumnIndex = Columns.Count;
            }
            foreach (DynamicColumnInfo dci in dynamicColumnList)
            {
                if (dci.BaseIndex < column.BaseIndex || (dci.BaseIndex == column.BaseIndex && dci.ChildIndex <= column.ChildIndex))
                {
                    if (dci.BaseIndex > dciLargest.BaseIndex)
                    {
                        dciLargest = dci;
                        flag = true;
                    }
                    else if (dci.BaseIndex == dciLargest.BaseIndex)
                    {
                        if (dci.ChildIndex > dciLargest.ChildIndex)
                        {
                            dciLargest = dci;
                            flag = true;
                        }
                    }
                }
            }
            DynamicColumnInfo dciNew = new DynamicColumnInfo(_dynamicColumnType, _dynamicColumnVisible);
            dciNew.Prefix = column.Prefix;
            dciNew.Target = column.Target;
            dciNew.Column = column.Column;              // Pass back the created column as reference...
            dciNew.BaseIndex = column.BaseIndex;
            dciNew.ChildIndex = column.ChildIndex;
            dciNew.Active = column.Active;
            // Listed before ColumnInsert so OnColumnAdded recognises the column as dynamic and
            // leaves _dynamicColumnIndex alone.
            dynamicColumnList.Add(dciNew);
            _dynamicColumnNameHash[dciNew.Name] = dciNew;
            _dynamicColumnTargetHash[dciNew.ChildIndex.ToString() + "-" + dciNew.Target] = dciNew;
            ColumnInsert(flag ? dciLargest.ColumnIndex + 1 : _dynamicColumnIndex, dciNew.Column);
            frmTallySystem.SetModifiedSession(true);

            return dciLargest.ColumnIndex;
        }

        /// <summary>
        /// Renames every dynamic column whose target, before any bracketed level spec, equals
        /// oldDeviceName, keeping the spec: "DEV[2]" becomes "NEW[2]". Value-table keys follow each
        /// name change; column names and both hashes are re-keyed at the end.
        /// </summary>
        public void RenameDynamicColumn(string oldDeviceName, string newDeviceName)
        {
            for (int i = 0; i < DynamicColumnCount; i++)
            {
                int j = dynamicColumnList[i].Target.IndexOf('[');
                string target, lvlspec;

                // j > 0 splits only when text precedes the bracket; a target starting with '[' is
                // compared whole.
                if ( j > 0 )
                {
                    target = dynamicColumnList[i].Target.Substring(0, j);
                    lvlspec = dynamicColumnList[i].Target.Substring(j);
                }
                else
                {
                    target = dynamicColumnList[i].Target;
                    lvlspec = "";
                }

                if (target == oldDeviceName)
                {
                    string oldColName = dynamicColumnList[i].Name;
                    dynamicColumnList[i].Target = newDeviceName + lvlspec;
                    string newColName = dynamicColumnList[i].Name;
                    multiKeyTable.RenameColKey(oldColName, newColName);
                    valueLevelHashTable.RenameLevel2Key(oldColName, newColName);
                }
            }
            UpdateDynamicColumnNames();
            UpdateHashDynamicColumnNames(ref _dynamicColumnNameHash);
            UpdateHashDynamicColumnTargets(ref _dynamicColumnTargetHash);
        }

        /// <summary>
        /// Retargets the first dynamic column whose whole target equals oldLevelSpecifier, moving
        /// its stored values to the new name before names and hashes are refreshed.
        /// </summary>
        public void RenameDynamicColumnLevelSpecifier(string oldLevelSpecifier, string newLevelSpecifier)
        {
            for (int i = 0; i < DynamicColumnCount; i++)
            {
                if (dynamicColumnList[i].Target == oldLevelSpecifier)
                {
                    string oldColName = dynamicColumnList[i].Name;
                    dynamicColumnList[i].Target = newLevelSpecifier;
                    string newColName = dynamicColumnList[i].Name;
                    multiKeyTable.RenameColKey(oldColName, newColName);
                    valueLevelHashTable.RenameLevel2Key(oldColName, newColName);
                    break;
                }
            }
            UpdateDynamicColumnNames();
            UpdateHashDynamicColumnNames(ref _dynamicColumnNameHash);
            UpdateHashDynamicColumnTargets(ref _dynamicColumnTargetHash);
        }

        /// <summary>
        /// Adds a column for a target, or reuses one: the first existing column with the same
        /// target, of any child index, is made active and its name returned.
        /// </summary>
        public string AddDynamicColumn(string columnPrefix, string target)
        {
            string columnName = null;

            if (_dynamicColumnIndex == -1)
            {
                _dynamicColumnIndex = Columns.Count;
            }

            // First check if there is already an auto-added dynamic column with a level spec attached...
            for (int j = 0; j < dynamicColumnList.Count; j++)
            {
                DynamicColumnInfo dciInfo = dynamicColumnList[j];
                if (dciInfo.Target == target)
                {
                    dciInfo.Active = true;
                    dynamicColumnList[j] = dciInfo;
                    columnName = dciInfo.Name;
                    break;
                }
            }
            if (columnName != null)
            {
                return columnName;
            }

            //
            // Each column belongs to a column group where the
            // _baseIndex refers to the column group and the _childIndex
            // refers to the column subgroup of the base index column group.
            DynamicColumnInfo dci = new DynamicColumnInfo(_dynamicColumnType, _dynamicColumnVisible);
            dci.Prefix = columnPrefix;
            dci.Target = target;

            bool flag = false;
            // Sorted insertion looks only at the first list entry of each group (where BaseIndex
            // changes from the previous entry) and stops at the first group whose target sorts
            // after the new one, ignoring case. That group and all later ones move up one base
            // index, and the new group takes the freed index before that group's column. With A at
            // 0 and C at 1, adding B moves C to 2 and gives B base 1.
            if ( SortDynamicColumns )
            {
                int lastBaseIndex = -1;
                for (int i = 0; i < dynamicColumnList.Count; i++)
                {
                    DynamicColumnInfo dciCurrent = dynamicColumnList[i];
                    if (dciCurrent.BaseIndex != lastBaseIndex)
                    {
                        if (string.Compare(dciCurrent.Target, target, true) > 0)
                        {
                            if (ShiftBaseIndexesDown(dciCurrent.BaseIndex) == false)
                            {
                                break;
                            }
                            // dciCurrent is the object the shift just incremented, so subtracting
                            // one gives the base index it held before.
                            dci.BaseIndex = dciCurrent.BaseIndex - 1;
                            dci.ChildIndex = 0;
                            dci.Active = true;
                            dci.Column.Name = (dci.Name);
                            dci.Column.HeaderText = FormatHeaderText(this, dci.Column.Name);
                            // Inserted into the list at the found position, before the grid
                            // insert, so OnColumnAdded sees a dynamic column.
                            dynamicColumnList.Insert(i, dci);
                            RebuildHashDynamicColumnNames(_dynamicColumnNameHash);
                            RebuildHashDynamicColumnTargets(_dynamicColumnTargetHash);
                            ColumnInsert(dciCurrent.ColumnIndex, dci.Column);

                            UpdateDynamicColumnNames();
                            flag = true;
                            break;
                        }
                        lastBaseIndex = dciCurrent.BaseIndex;
                    }
                }
                if (flag == false)
                {
                    // No group sorts after it: the new group goes last, with base one past the
                    // largest.
                    dci.BaseIndex = FindLargestBaseIndex() + 1;
                    dci.ChildIndex = 0;
                    dci.Active = true;
                    dci.Column.Name = dci.Name;
                    dci.Column.HeaderText = FormatHeaderText(this, dci.Column.Name);
                    dynamicColumnList.Add(dci);
                    RebuildHashDynamicColumnNames(_dynamicColumnNameHash);
                    RebuildHashDynamicColumnTargets(_dynamicColumnTargetHash);
                    // Added to the grid after the list entry, so OnColumnAdded keeps the dynamic
                    // start index; counted as fixed, the column would move the start one index too
                    // far.
                    this.Columns.Add(dci.Column);
                    UpdateDynamicColumnNames();
                }
            }
            else // Otherwise, it is added to the end...
            {
                // Unsorted: the new group goes last, with base 0 when it is the first. The hashes
                // are updated directly rather than rebuilt, since no other names changed.
                int _largestBaseIndex = FindLargestBaseIndex();
                if (_largestBaseIndex != -1)
                {
                    dci.BaseIndex = _largestBaseIndex + 1;
                }
                else
                {
                    dci.BaseIndex = 0;
                }
                dci.ChildIndex = 0;
                dci.Active = true;
                dci.Column.Name = dci.Name;
                dci.Column.HeaderText = FormatHeaderText(this, dci.Column.Name);
                dynamicColumnList.Add(dci);
                _dynamicColumnNameHash[dci.Name] = dci;
                _dynamicColumnTargetHash[dci.ChildIndex.ToString() + "-" + dci.Target] = dci;
                this.Columns.Add(dci.Column);
            }

            return dci.Name;
        }
        /// <summary>
        /// Adds a column for a target to a given group. If the group already has columns, the new
        /// one becomes its next child, right after the group's highest child. Otherwise it becomes
        /// child 0 of a new group, placed by target when SortDynamicColumns is set, or at the given
        /// base index after the columns of lower groups.
        /// </summary>
        public string AddDynamicColumn(string columnPrefix, string target, int baseIndex)
        {
            DynamicColumnInfo dciLargest = new DynamicColumnInfo(_dynamicColumnType, _dynamicColumnVisible);
            dciLargest.BaseIndex = -1;
            dciLargest.ChildIndex = -1;
            bool flag = false;

            if (_dynamicColumnIndex == -1)
            {
                _dynamicColumnIndex = Columns.Count;
            }
            // Finds the highest child already in the requested group; flag records whether the
            // group exists.
            foreach (DynamicColumnInfo dci in dynamicColumnList)
            {
                if (dci.BaseIndex == baseIndex)
                {
                    if (dci.ChildIndex > dciLargest.ChildIndex)
                    {
                        dciLargest = dci;
                        flag = true;
                    }
                }
            }
            DynamicColumnInfo dciNew = new DynamicColumnInfo(_dynamicColumnType, _dynamicColumnVisible);
            dciNew.Prefix = columnPrefix;
            dciNew.Target = target;

            if (flag)
            {
                dciNew.BaseIndex = baseIndex;
                dciNew.ChildIndex = dciLargest.ChildIndex + 1;
                dciNew.Active = true;
                dciNew.Column.Name = dciNew.Name;
                dciNew.Column.HeaderText = FormatHeaderText(this, dciNew.Column.Name);
                dynamicColumnList.Add(dciNew);
                _dynamicColumnNameHash[dciNew.Name] = dciNew;
                _dynamicColumnTargetHash[dciNew.ChildIndex.ToString() + "-" + dciNew.Target] = dciNew;
                // A failed insert is logged and swallowed; the entry stays listed and hashed and
                // its name is still returned.
                try
                {
                    this.ColumnInsert(dciLargest.ColumnIndex + 1, dciNew.Column);
                }
                catch (System.Exception exc)
                {
                    Trace.WriteException(exc);
                }
                return dciNew.Name;
            }
            flag = false;

            if (SortDynamicColumns)
            {
                int lastBaseIndex = -1;
                for (int i = 0; i < dynamicColumnList.Count; i++)
                {
                    DynamicColumnInfo dciCurrent = dynamicColumnList[i];
                    if (dciCurrent.BaseIndex != lastBaseIndex)
                    {
                        if (string.Compare(dciCurrent.Target, target, true) > 0)
                        {
                            if (ShiftBaseIndexesDown(dciCurrent.BaseIndex) == false)
                            {
                                break;
                            }
                            dciNew.BaseIndex = dciCurrent.BaseIndex - 1;
                            dciNew.ChildIndex = 0;
                            dciNew.Active = true;
                            dciNew.Column.Name = dciNew.Name;
                            dciNew.Column.HeaderText = FormatHeaderText(this, dciNew.Column.Name);
                            // Unlike the two-argument overload, this appends to the list, so list
                            // order no longer follows grid order.
                            dynamicColumnList.Add(dciNew);
                            RebuildHashDynamicColumnNames(_dynamicColumnNameHash);
                            RebuildHashDynamicColumnTargets(_dynamicColumnTargetHash);
                            ColumnInsert(dciCurrent.ColumnIndex, dciNew.Column);
                            UpdateDynamicColumnNames();
                            flag = true;
                            break;
                        }
                        lastBaseIndex = dciCurrent.BaseIndex;
                    }
                }
                if (flag == false)
                {
                    dciNew.BaseIndex = FindLargestBaseIndex() + 1;
                    dciNew.ChildIndex = 0;
                    dciNew.Active = true;
                    dciNew.Column.Name = dciNew.Name;
                    dciNew.Column.HeaderText = FormatHeaderText(this, dciNew.Column.Name);
                    dynamicColumnList.Add(dciNew);
                    RebuildHashDynamicColumnNames(_dynamicColumnNameHash);
                    RebuildHashDynamicColumnTargets(_dynamicColumnTargetHash);
                    this.Columns.Add(dciNew.Column);
                }
            }
            else // Otherwise, it is added to the end...
            {
                // Unsorted: the predecessor is the highest (base, child) among lower groups, and
                // the new column goes after it, or first in the dynamic block when there is none.
                // Groups at or above baseIndex are not shifted here.
                dciLargest = new DynamicColumnInfo(_dynamicColumnType, _dynamicColumnVisible);
                dciLargest.BaseIndex = -1;
                dciLargest.ChildIndex = -1;
                foreach (DynamicColumnInfo dci in dynamicColumnList)
                {
                    if (dci.BaseIndex < baseIndex)
                    {
                        if (dci.BaseIndex > dciLargest.BaseIndex || (dci.BaseIndex == dciLargest.BaseIndex && dci.ChildIndex > dciLargest.ChildIndex))
                        {
                            dciLargest = dci;
                            flag = true;
                        }
                    }
                }
                dciNew.BaseIndex = baseIndex;
                dciNew.ChildIndex = 0;
                dciNew.Active = true;
                dciNew.Column.Name = dciNew.Name;
                dciNew.Column.HeaderText = FormatHeaderText(this, dciNew.Column.Name);
                dynamicColumnList.Add(dciNew);
                RebuildHashDynamicColumnNames(_dynamicColumnNameHash);
                RebuildHashDynamicColumnTargets(_dynamicColumnTargetHash);
                this.ColumnInsert(flag ? dciLargest.ColumnIndex + 1 : _dynamicColumnIndex, dciNew.Column);
            }
            return dciNew.Name;
        }

        /// <summary>
        /// Removes a dynamic column from the grid and leaves fixed columns alone; the list, hash
        /// and value-table cleanup happens in OnColumnRemoved. columnIndex must be a valid grid
        /// index.
        /// </summary>
        public void RemoveDynamicColumn(int columnIndex)
        {
            DynamicColumnInfo dci = FindDynamicColumnName(Columns[columnIndex].Name);
            if (dci != null)
            {
                Columns.RemoveAt(columnIndex);
                frmTallySystem.SetModifiedSession(true);
            }
        }

        /// <summary>
        /// Only columns after the first of their group can be removed through the menu; a group's
        /// child 0, any fixed column and an index out of range return false.
        /// </summary>
        public bool CanRemoveDynamicColumn(int columnIndex)
        {
            if (columnIndex >= 0 && columnIndex < Columns.Count)
            {
                DynamicColumnInfo dci = FindDynamicColumnName(Columns[columnIndex].Name);
                if (dci != null)
                {
                    return dci.ChildIndex != 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves every column of the group with child index at or above the start up by one,
        /// renaming their value-table keys. Columns are taken highest first so each rename targets
        /// a free name: with children 2 and 3, 3 becomes 4 before 2 becomes 3. The hashes are not
        /// touched; returns whether anything moved.
        /// </summary>
        public bool ShiftChildIndexesDown(int startBaseIndex, int startChildIndex)
        {
            bool flag = false;
            List<DynamicColumnInfo> renameIndexes = new List<DynamicColumnInfo>();

            for (int i = 0; i < dynamicColumnList.Count; i++)
            {
                DynamicColumnInfo dci = dynamicColumnList[i];
                if (dci.BaseIndex == startBaseIndex && dci.ChildIndex >= startChildIndex)
                {
                    renameIndexes.Add(dci);
                    flag = true;
                }
            }
            while (renameIndexes.Count > 0)
            {
                DynamicColumnInfo dciOld = null;
                foreach (DynamicColumnInfo dci in renameIndexes)
                {
                    if (dciOld == null || dci.ChildIndex > dciOld.ChildIndex)
                    {
                        dciOld = dci;
                    }
                }
                string oldColName = dciOld.Name;
                // The info is changed in place, so the list entry and the hash values see the new
                // index.
                dciOld.ChildIndex++;
                string newColName = dciOld.Name;
                multiKeyTable.RenameColKey(oldColName, newColName);
                valueLevelHashTable.RenameLevel2Key(oldColName, newColName);
                renameIndexes.Remove(dciOld);
            }
            return flag;
        }

        /// <summary>
        /// Moves every column of the group with child index at or above the start down by one,
        /// renaming value-table keys in list order, after a removal has freed the lower index.
        /// Returns whether anything moved.
        /// </summary>
        public bool ShiftChildIndexesUp(int startBaseIndex, int startChildIndex)
        {
            bool flag = false;
            for (int i = 0; i < dynamicColumnList.Count; i++)
            {
                DynamicColumnInfo dci = dynamicColumnList[i];
                if (dci.BaseIndex == startBaseIndex && dci.ChildIndex >= startChildIndex)
                {
                    string oldColName = dci.Name;
                    dci.ChildIndex--;
                    dynamicColumnList[i] = dci;
                    Trace.TraceEvent("shifting child index " + dci.Name + " to index " + dci.ChildIndex.ToString());
                    string newColName = dci.Name;
                    multiKeyTable.RenameColKey(oldColName, newColName);
                    valueLevelHashTable.RenameLevel2Key(oldColName, newColName);
                    flag = true;
                }
            }
            return flag;
        }
        /// <summary>
        /// Moves every column whose group index is at or above the start up one group, renaming
        /// value-table keys in list order, to open a gap for a new group.
        /// </summary>
        public bool ShiftBaseIndexesDown(int startBaseIndex)
        {
            bool flag = false;
            for (int i = 0; i < dynamicColumnList.Count; i++)
            {
                DynamicColumnInfo dci = dynamicColumnList[i];
                if (dci.BaseIndex >= startBaseIndex)
                {
                    string oldColName = dci.Name;
                    dci.BaseIndex++;
                    dynamicColumnList[i] = dci;
                    Trace.TraceEvent("shifting base index " + dci.Name + " to index " + dci.BaseIndex.ToString());
                    string newColName = dci.Name;
                    multiKeyTable.RenameColKey(oldColName, newColName);
                    valueLevelHashTable.RenameLevel2Key(oldColName, newColName);
                    flag = true;
                }
            }
            return flag;
        }
        /// <summary>
        /// Moves every column from the given group onward down one group, closing the gap left by a
        /// group whose last column was removed.
        /// </summary>
        public bool ShiftBaseIndexesUp(int startBaseIndex)
        {
            bool flag = false;
            for (int i = 0; i < dynamicColumnList.Count; i++)
            {
                DynamicColumnInfo dci = dynamicColumnList[i];
                if (dci.BaseIndex >= startBaseIndex)
                {
                    string oldColName = dci.Name;
                    dci.BaseIndex--;
                    dynamicColumnList[i] = dci;
                    Trace.TraceEvent("shifting base index " + dci.Name + " to index " + dci.BaseIndex.ToString());
                    string newColName = dci.Name;
                    multiKeyTable.RenameColKey(oldColName, newColName);
                    valueLevelHashTable.RenameLevel2Key(oldColName, newColName);
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Runs each tree callback in order, unless UpdateTree is false or none are set.
        /// </summary>
        public void UpdateTreeList()
        {
            if (UpdateTreeListCallback != null)
            {
                if (UpdateTreeListCallback.Count > 0)
                {
                    if (_updateTree == true)
                    {
                        // For Mono: a node removed under a collapsed node (a removed row's) has the shown rows after
                        // it numbered from a hidden node's stale row, so they were drawn over the rows above until the
                        // tab was changed. EndUpdate numbers them from the top, also after a callback that throws.
                        TreeView tree = ParentTreeListNode?.TreeView;
                        tree?.BeginUpdate();
                        try
                        {
                            foreach (UpdateTreeListDelegate del in UpdateTreeListCallback)
                            {
                                del();
                            }
                        }
                        finally
                        {
                            tree?.EndUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies stored dynamic values into the grid for each entry of the data source, writing
        /// null where nothing non-empty is stored; rows are matched by list position and keys read
        /// from each entry. Writing cells raises OnCellValueChanged, whose AddKeyValue sets the
        /// pending flag again, so the flag is cleared only at the very end. The session's modified
        /// flag is restored so the refill does not count as a change.
        /// </summary>
        public void UpdateCellValuesForDynamicColumns()
        {
            if (_pendingDynamicColumnValueUpdate == true)
            {
                bool oldFlag = Session.Modified;
                this.PassiveValidate = false;  // Must disable on setting value...
                for (int rowIdx = 0; rowIdx < ((IList)this.DataSource).Count; rowIdx++)
                {
                    ITableEntry entry = (ITableEntry)((IList)this.DataSource)[rowIdx];
                    foreach (DynamicColumnInfo dci in dynamicColumnList)
                    {
                        object val = multiKeyTable.GetRowColValue(entry.PrimaryKey, dci.Name);
                        if (val != null && val.ToString() != "")
                        {
                            Utils.WriteDebugOutput34(string.Format("Row={0} Col={1} set {2} ", rowIdx, entry.PrimaryKey, dci.Name), Utils.__FUNCTION__(), Utils.__LINE__(), true);
                            this[dci.ColumnIndex, rowIdx].Value = val;
                        }
                        else
                        {
                            Utils.WriteDebugOutput34(string.Format("Row={0} Col={1} clr {2} ", rowIdx, entry.PrimaryKey, dci.Name), Utils.__FUNCTION__(), Utils.__LINE__(), true);
                            this[dci.ColumnIndex, rowIdx].Value = null;
                        }
                    }
                }
                this.PassiveValidate = true;

                // Do a passive row update for each row...
                if (PassiveValidateRow != null)
                {
                    // Each row is validated once after all values are in place, not during the
                    // writes made while PassiveValidate was off.
                    for (int rowIdx = 0; rowIdx < this.Rows.Count; rowIdx++)
                    {
                        PassiveValidateRow(this, rowIdx);
                    }
                }

                frmTallySystem.SetModifiedSession(oldFlag);
                _pendingDynamicColumnValueUpdate = false;
            }
        }

        /// <summary>
        /// Skips validation while the application shuts down or CellContentValidate is off; with
        /// the base call skipped, CellValidating handlers do not run.
        /// </summary>
        protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            if (!(frmTallySystem.applicationShuttingDown || _cellContentValidate == false))
            {
                base.OnCellValidating(e);
            }
        }

        /// <summary>
        /// Removes the keys of rows rowIndex to rowIndex+rowCount-1 and shifts later rows up:
        /// removing 2 rows at index 2 drops rows 2 and 3 and moves a key at row 5 to 3. Keys are
        /// collected into lists first because a Hashtable cannot change during enumeration.
        /// </summary>
        public void UpdateKeyIndexHashOnRowsRemove(int rowIndex, int rowCount)
        {
            // Remove any rows found in the index...
            List<string> removalList = new List<string>();
            IDictionaryEnumerator ide = keyIndexHashTable.GetEnumerator();
            while (ide.MoveNext())
            {
                if ((int)ide.Value >= rowIndex && (int)ide.Value < (rowIndex + rowCount))
                {
                    removalList.Add((string)ide.Key);
                }
            }
            foreach (string rowKey in removalList)
            {
                keyIndexHashTable.Remove(rowKey);
            }

            // Shift index value down for remaining values...
            List<string> shiftList = new List<string>();
            ide = keyIndexHashTable.GetEnumerator();
            while (ide.MoveNext())
            {
                if ((int)ide.Value >= (rowIndex + rowCount))
                {
                    shiftList.Add((string)ide.Key);
                }
            }
            foreach (string rowKey in shiftList)
            {
                keyIndexHashTable[rowKey] = (int)keyIndexHashTable[rowKey] - rowCount;
            }
        }
        // Mono's DataGridView raises RowsRemoved when it clears all rows (to rebind, or when the
        // list resets), and when it drops and re-adds its new-row placeholder after the columns or
        // the current row change; the .NET grid the handlers were written for does neither. Those
        // removals are not passed on.
        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            // The call stack is walked on every runtime; a removal from
            // DataGridViewRowCollection.Clear or DataGridView.RemoveEditingRow returns before the
            // key index, tree and base event, so RowsRemoved handlers see nothing.
            foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace().GetFrames())
            {
                System.Reflection.MethodBase method = frame.GetMethod();
                if (method != null && ((method.DeclaringType == typeof(DataGridViewRowCollection) && method.Name == "Clear") || (method.DeclaringType == typeof(DataGridView) && method.Name == "RemoveEditingRow")))
                {
                    return;
                }
            }
            // The key index is shifted before the tree callbacks and the base event, so their
            // handlers see current row numbers.
            UpdateKeyIndexHashOnRowsRemove(e.RowIndex, e.RowCount);
            UpdateTreeList();
            base.OnRowsRemoved(e);
        }

        /// <summary>
        /// Shifts keys at or after rowIndex down by rowCount, then records the new rows' keys from
        /// the data source: inserting one row at 2 moves a key at row 2 to 3 and maps the new row's
        /// key to 2. The new-row placeholder ends the loop, and null or empty keys are not
        /// recorded.
        /// </summary>
        public void UpdateKeyIndexHashOnRowsAdded(int rowIndex, int rowCount)
        {
            List<string> shiftList = new List<string>();
            IDictionaryEnumerator ide = keyIndexHashTable.GetEnumerator();

            while (ide.MoveNext())
            {
                if ((int)ide.Value >= rowIndex)
                {
                    shiftList.Add((string)ide.Key);
                }
            }
            foreach (string rowKey in shiftList)
            {
                keyIndexHashTable[rowKey] = (int)keyIndexHashTable[rowKey] + rowCount;
            }
            for (int i = rowIndex; i < rowIndex + rowCount; i++)
            {
                if (Rows[i].IsNewRow)
                {
                    break;
                }
                object key = ((ITableEntry)((IBindingList)DataSource)[i]).PrimaryKey;
                if (key != null && key.ToString() != "")
                {
                    keyIndexHashTable[key.ToString()] = i;
                }
            }
        }
        protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
        {
            // Base runs first; key tracking and read-only styling follow only when a primary
            // column is set and the event's row index is not negative. Read-only entries get a
            // read-only row with beige background and grey text; others get Color.Empty, which
            // falls back to the inherited styles.
            base.OnRowsAdded(e);
            if (PrimaryColumnIndex >= 0 && e.RowIndex >= 0)
            {
                UpdateKeyIndexHashOnRowsAdded(e.RowIndex, e.RowCount);
                for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
                {
                    if (!Rows[i].IsNewRow)
                    {
                        if (((ITableEntry)((IList)DataSource)[i]).ReadOnly)
                        {
                            Rows[i].ReadOnly = true;
                            Rows[i].DefaultCellStyle.BackColor = Color.Beige;
                            Rows[i].DefaultCellStyle.ForeColor = Color.Gray;
                        }
                        else
                        {
                            Rows[i].ReadOnly = false;
                            Rows[i].DefaultCellStyle.BackColor = Color.Empty;
                            Rows[i].DefaultCellStyle.ForeColor = Color.Empty;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// CurrencyManager whose ListChanged this grid listens to under Mono; replaced on each
        /// binding.
        /// </summary>
        CurrencyManager _monoListManager;
        // For Mono: its grid adds the rows of the bound list without raising RowsAdded, which .NET
        // raises for them and which the key index and the table handlers rely on. The rows of a
        // binding are reported once the new-row placeholder follows them; later ones as the list
        // adds them (the grid's own list handler, subscribed before this, has added the row).
        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            // Each binding moves the ListChanged subscription to the current list's
            // CurrencyManager, removing the old one first so events from an earlier list stop
            // arriving.
            base.OnDataBindingComplete(e);
            if (Type.GetType("Mono.Runtime") == null)
            {
                return;
            }
            if (_monoListManager != null)
            {
                _monoListManager.ListChanged -= MonoListManager_ListChanged;
            }
            _monoListManager = (CurrencyManager)BindingContext[DataSource, DataMember];
            _monoListManager.ListChanged += MonoListManager_ListChanged;
            // For Mono: .NET makes a column bound to a read-only property (Raw Expression) read-only; Mono
            // let it be edited in a plain text box, which the expression key handling casts to a RichTextBox.
            foreach (DataGridViewColumn column in Columns)
            {
                PropertyDescriptor property = _monoListManager.GetItemProperties().Find(column.DataPropertyName, true);
                if (property != null && property.IsReadOnly) column.ReadOnly = true;
            }
            object boundList = DataSource;
            // With a window handle, the row report waits for the message loop so the placeholder
            // has been added; the DataSource check drops the report if the grid was rebound in the
            // meantime.
            MethodInvoker reportRows = delegate
            {
                if (DataSource == boundList && Rows.Count > 0)
                {
                    OnRowsAdded(new DataGridViewRowsAddedEventArgs(0, Rows.Count));
                }
            };
            if (IsHandleCreated)
            {
                BeginInvoke(reportRows);
            }
            else
            {
                reportRows();
            }
        }
        /// <summary>
        /// Ignores stale managers and indexes the grid has no row for yet. An added item reports
        /// one row at its index; a reset reports every row from 0.
        /// </summary>
        private void MonoListManager_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (sender != _monoListManager || DataSource == null || e.NewIndex >= Rows.Count)
            {
                return;
            }
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                OnRowsAdded(new DataGridViewRowsAddedEventArgs(e.NewIndex, 1));
            }
            else if (e.ListChangedType == ListChangedType.Reset && Rows.Count > 0)
            {
                OnRowsAdded(new DataGridViewRowsAddedEventArgs(0, Rows.Count));
            }
        }

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            // With no dynamic columns the start index is -1; a fixed column added while dynamic
            // columns exist moves the start to Columns.Count minus their number, so 10 columns
            // with 3 dynamic give 7. A dynamic column leaves it unchanged.
            if (dynamicColumnList.Count == 0)
            {
                _dynamicColumnIndex = -1;
            }
            else if (!DynamicColumnContains(e.Column))
            {
                _dynamicColumnIndex = this.Columns.Count - dynamicColumnList.Count;
            }

            if (_fillerColumn != null)
            {
                _fillerColumn.Visible = (dynamicColumnList.Count == 0 ? true : false);
            }

            _mappedColumn.BuildMap(this);
            // For Mono: its grid gives every row but the new-row placeholder a cell for the new
            // column and rebuilds the placeholder only after ColumnAdded, so a handler that sizes
            // the column would read past the placeholder's cells. Give it the cell now.
            if (NewRowIndex >= 0 && e.Column.CellTemplate != null && Rows.SharedRow(NewRowIndex).Cells.Count < Columns.Count)
            {
                Rows.SharedRow(NewRowIndex).Cells.Insert(e.Column.Index, (DataGridViewCell)e.Column.CellTemplate.Clone());
            }
            // After the base event the new column gets programmatic sort mode, so a header click
            // only selects it (OnColumnHeaderMouseClick) and sorting goes through SortColumn.
            base.OnColumnAdded(e);

            // Disable sorting by default on columns added, since it prevents
            // certain updates from being processed correctly...
            e.Column.SortMode = DataGridViewColumnSortMode.Programmatic;
        }
        /// <summary>
        /// Keeps the dynamic start index and bookkeeping right after a column leaves the grid. For
        /// a dynamic column, its info is dropped, its values removed and later indexes closed up;
        /// names and both hashes are then refreshed.
        /// </summary>
        protected override void OnColumnRemoved(DataGridViewColumnEventArgs e)
        {
            if (dynamicColumnList.Count == 0)
            {
                _dynamicColumnIndex = -1;
            }
            else if (!DynamicColumnContains(e.Column))
            {
                _dynamicColumnIndex = this.Columns.Count - dynamicColumnList.Count;
            }
            else
            {
                DynamicColumnInfo dci = FindDynamicColumnName(e.Column.Name);
                if (dci != null)
                {
                    dci.Column = null;
                    dynamicColumnList.Remove(dci);

                    if (dynamicColumnList.Count == 0)
                    {
                        _dynamicColumnIndex = -1;
                    }
                    // Dropped before the shifts below, so when the next column is renamed onto
                    // this name its keys are free.
                    RemoveColumnKey(e.Column.Name);

                    // A later child was removed: following siblings move down one; if none moved
                    // and the group is now empty, later groups move down a group.
                    if (dci.ChildIndex > 0)
                    {
                        if (ShiftChildIndexesUp(dci.BaseIndex, dci.ChildIndex + 1) == false)
                        {
                            bool flag = false;
                            foreach (DynamicColumnInfo dciTemp in dynamicColumnList)
                            {
                                if (dciTemp.BaseIndex == dci.BaseIndex)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            if (!flag)
                            {
                                ShiftBaseIndexesUp(dci.BaseIndex + 1);
                            }
                        }
                    }
                    else
                    {
                        // A group's first column was removed: if child 1 exists (found in the name
                        // hash, which still holds pre-removal names), the siblings move down so it
                        // becomes child 0; otherwise the group is gone and later groups move down.
                        // With groups 0, 1 and 2, removing group 1's only column makes group 2
                        // group 1.
                        if (HasMoreChildIndexes(dci))
                        {
                            ShiftChildIndexesUp(dci.BaseIndex, dci.ChildIndex + 1);
                        }
                        else
                        {
                            ShiftBaseIndexesUp(dci.BaseIndex + 1);
                        }
                    }
                    if (_selectedColumnIndex == dci.ColumnIndex)
                    {
                        _selectedColumnIndex = -1;
                    }
                    UpdateDynamicColumnNames();
                    RebuildHashDynamicColumnNames(_dynamicColumnNameHash);
                    RebuildHashDynamicColumnTargets(_dynamicColumnTargetHash);
                }
                Trace.TraceEvent("Removed dynamic column list and column key from multikey table for column " + e.Column.Name);
            }

            if (_fillerColumn != null)
            {
                _fillerColumn.Visible = (dynamicColumnList.Count == 0 ? true : false);
            }

            _mappedColumn.BuildMap(this);
            base.OnColumnRemoved(e);
        }
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // For Mono: it raises a header click for a drag from a cell released over the header (.NET raises none).
            if (_dragSelect) return;
            // A header click selects the whole column: any edit is committed, the current cell and
            // range are cleared, and the repaint draws the highlight.
            _selectedColumnIndex = e.ColumnIndex;
            this.EndEdit();
            this.CurrentCell = null;
            _dragStartPaintingCell = null;
            _dragEndPaintingCell = null;
            selectedCellGroupStart = selectedCellGroupEnd = null;

            Invalidate();
            base.OnColumnHeaderMouseClick(e);
        }

        public struct CellEntry
        {
            public string value;
            public object rowEntry;
            public CellEntry(string v, object o)
            {
                value = v;
                rowEntry = o;
            }
        }

        /// <summary>
        /// Sorts by a dynamic column through a helper index on each entry, since the values live in
        /// multiKeyTable rather than on the entries. Each entry first gets "ZZZZ"; entries with a
        /// non-empty value are insertion-sorted with TokenSort.Compare, inserted before the first
        /// strictly greater value so ties keep list order, then given four-digit positions. Values
        /// b, a and an empty cell give a 0000, b 0001, empty ZZZZ.
        /// </summary>
        private void ManuallySortDynamicColumns(DataGridViewColumn column, ListSortDirection sortDirection)
        {
            List<CellEntry> cellList = new List<CellEntry>();
            foreach (object rowEntry in (IList)DataSource)
            {
                ITableEntry te = (ITableEntry)rowEntry;
                ((ITempSortIndex)rowEntry).TempSortIndex = "ZZZZ";
                // multiKeyTable indexed by column name gives that column's table of values by row
                // key; null when the column has no values.
                Hashtable colHash = (Hashtable)multiKeyTable[column.Name];
                if (colHash != null)
                {
                    object value = (colHash)[te.PrimaryKey];
                    if (value != null && value.ToString() != "")
                    {
                        bool flag = false;
                        for (int i = 0; i < cellList.Count; i++)
                        {
                            if (TokenSort.Compare(value.ToString(), cellList[i].value) < 0)
                            {
                                cellList.Insert(i, new CellEntry(value.ToString(), rowEntry));
                                flag = true;
                                break;
                            }
                        }
                        if (!flag)
                        {
                            cellList.Add(new CellEntry(value.ToString(), rowEntry));
                        }
                    }
                }
            }
            // Both branches give the k-th sorted entry the index k, formatted like 0007; the
            // direction takes effect when the grid sorts on SortIndexColumn.
            for (int i = 0; i < cellList.Count; i++)
            {
                if (sortDirection == ListSortDirection.Ascending)
                {
                    ((ITempSortIndex)cellList[i].rowEntry).TempSortIndex = String.Format("{0:d4}", i);
                }
                else
                {
                    ((ITempSortIndex)cellList[cellList.Count - i - 1].rowEntry).TempSortIndex = String.Format("{0:d4}", cellList.Count - i - 1);
                }
            }
        }

        /// <summary>
        /// Each width change, including one made by code, marks the session modified.
        /// </summary>
        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            frmTallySystem.SetModifiedSession(true);
        }
        protected override void OnLeave(EventArgs e)
        {
            // For Mono: leaving the grid raises no RowLeave, so the entry added on entering the new
            // row and left unedited is dropped here, as .NET does (see OnRowLeave).
            DropMonoUneditedNewEntry();
            // If the grid holds one row with every cell empty, the first list entry is removed
            // through Tables.RemoveAt on leaving. With an empty list that one row is the
            // placeholder, and the Count check skips the removal.
            bool _fieldInRowPresent = false;

            if (this.RowCount == 1)
            {
                for (int c = 0; c < ColumnCount; c++)
                {
                    if (this[c, 0].Value != null && this[c, 0].Value.ToString() != "")
                    {
                        _fieldInRowPresent = true;
                        break;
                    }
                }
                if (_fieldInRowPresent == false)
                {
                    IBindingList list = (IBindingList)this.DataSource;
                    if (list != null)
                    {
                        if (list.Count > 0)
                        {
                            Tables.RemoveAt(list, 0);
                        }
                    }
                }
            }
            base.OnLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Pending dynamic values are copied in during paint, after base drawing, so a burst of
            // AddKeyValue calls leads to one refill.
            base.OnPaint(e);
            if ( _dynamicColumnIndex >= 0 && _pendingDynamicColumnValueUpdate == true)
            {
                UpdateCellValuesForDynamicColumns();
            }

            // A selected index left past the end by column removal is dropped before drawing.
            if ( _selectedColumnIndex >= ColumnCount)
            {
                _selectedColumnIndex = -1;
            }
            // The selected column gets a translucent fill (alpha 50 of 255) and a 2-pixel grey
            // border over the cells already painted.
            if ( _selectedColumnIndex >= 0 )
            {
                Rectangle rect;
                rect = new Rectangle();
                rect = GetColumnDisplayRectangle(_selectedColumnIndex, true);
                SolidBrush myBrush = new SolidBrush(Color.FromArgb(50, Color.LightSlateGray));
                e.Graphics.FillRectangle(myBrush, rect);
                e.Graphics.DrawRectangle(new Pen(Color.Gray, 2), rect);
                myBrush.Dispose();
            }

            // During a drag over a cell, its row, column and cell are shaded, along with any
            // visible drag-drop columns; otherwise a multi-cell range is outlined unless a column
            // is selected.
            if (_dragOverRow != -1 && _dragOverCol != -1)
            {
                if (_dragDropColumnIndexList.Count > 0)
                {
                    foreach ( int i in _dragDropColumnIndexList )
                    {
                        if (Columns[i].Visible == true)
                        {
                            Rectangle iRect = GetColumnDisplayRectangle(i, true);
                            SolidBrush colBrush = new SolidBrush(Color.FromArgb(30, Color.SpringGreen));
                            e.Graphics.FillRectangle(colBrush, iRect);
                            e.Graphics.DrawRectangle(new Pen(Color.LimeGreen, 2), iRect);
                            colBrush.Dispose();
                        }
                    }
                }
                Rectangle colRect = GetColumnDisplayRectangle(_dragOverCol, true);
                Rectangle rowRect = GetRowDisplayRectangle(_dragOverRow, true);
                Rectangle celRect = GetCellDisplayRectangle(_dragOverCol, _dragOverRow, true);

                SolidBrush myBrush = new SolidBrush(Color.FromArgb(50, Color.LightBlue));
                SolidBrush myBrush2 = new SolidBrush(Color.FromArgb(100, Color.LightSkyBlue));

                e.Graphics.FillRectangle(myBrush, colRect);
                e.Graphics.FillRectangle(myBrush, rowRect);
                e.Graphics.FillRectangle(myBrush2, celRect);
                myBrush2.Dispose();
                myBrush.Dispose();
            }
            else if (_dragStartPaintingCell != null && _dragEndPaintingCell != null)
            {
                if (_dragStartPaintingCell != _dragEndPaintingCell && _selectedColumnIndex < 0 )
                {
                    // For Mono: a cell of a deleted row keeps its row index (.NET sets it to -1); it has no grid.
                    if (_dragStartPaintingCell.RowIndex >= 0 && _dragEndPaintingCell.RowIndex >= 0 && _dragStartPaintingCell.DataGridView != null && _dragEndPaintingCell.DataGridView != null)
                    {
                        // The range rectangle is clipped to what is on screen; an empty result
                        // draws nothing.
                        Rectangle rect = GetDisplayedCellRange(_dragStartPaintingCell, _dragEndPaintingCell);
                        if (!rect.IsEmpty)
                        {
                            SolidBrush myBrush = new SolidBrush(Color.FromArgb(50, Color.LightSlateGray));
                            e.Graphics.FillRectangle(myBrush, rect);
                            e.Graphics.DrawRectangle(new Pen(Color.Gray, 2), rect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With a selected column and a range, scrolling repaints so the overlay follows.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs e)
        {
            if (_selectedColumnIndex != -1)
            {
                if (_dragStartPaintingCell != null && _dragEndPaintingCell != null)
                {
                    Invalidate();
                }
            }
            base.OnScroll(e);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // Drag coordinates are in screen space, so they are converted to client space before
            // the hit test.
            Point p = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            HitTestInfo hti = this.HitTest(p.X, p.Y);
            if (hti.Type == DataGridViewHitTestType.Cell)
            {
                _dragOverRow = hti.RowIndex;
                _dragOverCol = hti.ColumnIndex;
                Invalidate();
            }
            else
            {
                _dragOverRow = -1;
                _dragOverCol = -1;
                Invalidate();
            }
            base.OnDragOver(drgevent);
        }

        /// <summary>
        /// Ending a drag clears the hovered cell and repaints to remove the shading, as leaving
        /// does below.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            _dragOverRow = -1;
            _dragOverCol = -1;
            Invalidate();
            base.OnDragDrop(drgevent);
        }
        protected override void OnDragLeave(EventArgs e)
        {
            _dragOverRow = -1;
            _dragOverCol = -1;
            Invalidate();
            base.OnDragLeave(e);
        }

        /// <summary>
        /// Asks for the number of columns and the side, inserts them next to the selected column,
        /// and moves the selection to the position the insert returns; the chosen side becomes the
        /// default for next time.
        /// </summary>
        public void insertColumn_Click(object sender, System.EventArgs e)
        {
            frmColumnInsert fci = new frmColumnInsert(IconStyle.ASTERISK);
            fci.ColumnInsertPosition = frmTallySystem.mainFormControl.defaultColumnInsertPos;
            if (fci.ShowDialog() == DialogResult.OK)
            {
                if (fci.ColumnInsertPosition == ColumnInsertPosition.LEFT)
                {
                    this._selectedColumnIndex = this.InsertDynamicColumnLeft(this._selectedColumnIndex, fci.GetNumberOfColumns());
                }
                else
                {
                    this._selectedColumnIndex = this.InsertDynamicColumnRight(this._selectedColumnIndex, fci.GetNumberOfColumns());
                }
                frmTallySystem.mainFormControl.defaultColumnInsertPos = fci.ColumnInsertPosition;
            }
            fci.Dispose();
            fci = null;
            MonoFocusAfterDialog();
        }

        /// <summary>
        /// Removes the selected column; the menu enables this item only when the selected column
        /// passes CanRemoveDynamicColumn.
        /// </summary>
        public void removeColumn_Click(object sender, System.EventArgs e)
        {
            RemoveDynamicColumn(this._selectedColumnIndex);
        }

        public bool IsDescriptionColumn(int columnIndex)
        {
            return (columnIndex == _descriptionColumnIndex);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // For Mono: a click makes the grid the active control but focuses it only while a control of the window has the
            // focus (.NET focuses it on each left click). An edit ended by a click on the tree or a button above the grid took
            // away the editor that had it, and no control took it, so the keys after a click on a cell were lost.
            if (e.Button == MouseButtons.Left && Type.GetType("Mono.Runtime") != null && !ContainsFocus) Focus();
            // A press ends a drag whose release the grid did not get (under Mono a combo cell's opened list takes it), so
            // a column border drag after it resizes, and a header click selects its column.
            _dragSelect = false;
            // A left press starts or extends a range: Shift extends from the existing anchor to
            // the pressed cell, otherwise the pressed cell becomes both anchor and end. A non-cell
            // press leaves the range cells alone.
            if (e.Button == MouseButtons.Left)
            {
                selectedCellGroupStart = selectedCellGroupEnd = null;
                HitTestInfo hti = this.HitTest(e.X, e.Y);
                
                if (hti.Type != DataGridViewHitTestType.ColumnHeader)
                {
                    _selectedColumnIndex = -1;
                }
                if (hti.Type == DataGridViewHitTestType.Cell)
                {
                    // A press on the cell already being edited as an expression reassigns its text
                    // to itself with repaint stopped, restores the caret, then repaints the box.
                    if (this.CurrentCell == this[hti.ColumnIndex, hti.RowIndex])
                    {
                        if (this.ExpressionColumns.Contains(this.CurrentCell.OwningColumn) && this.EditingControl is RichTextBox)
                        {
                            int selectionStart = ((RichTextBox)this.EditingControl).SelectionStart;
                            FunctionAssist.StopRTFEditBoxRepaint((RichTextBox)this.EditingControl);
                            string ss = ((RichTextBox)this.EditingControl).Text;
                            ((RichTextBox)this.EditingControl).Text = ss;
                            ((RichTextBox)this.EditingControl).SelectionStart = selectionStart;
                            FunctionAssist.StartRTFEditBoxRepaint((RichTextBox)this.EditingControl);
                            ((RichTextBox)this.EditingControl).Invalidate();
                            ((RichTextBox)this.EditingControl).Update();
                        }
                    }
                    
                    // A press on a cell in edit mode returns here, before the range changes and
                    // without the base handler.
                    if ( this[hti.ColumnIndex, hti.RowIndex].IsInEditMode == true )
                    {
                        return;
                    }
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        _dragEndPaintingCell = this[hti.ColumnIndex, hti.RowIndex];
                        selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                        selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                    }
                    else
                    {
                        _dragStartPaintingCell = this[hti.ColumnIndex, hti.RowIndex];
                        _dragEndPaintingCell = _dragStartPaintingCell;
                    }
                    _dragSelect = true;
                    Invalidate();
                }
            }
            // For Mono: its grid makes a right-clicked cell current (.NET leaves the current cell), and entering it dropped
            // the selected range that the context menu, opened on the click, acts on.
            if (e.Button == MouseButtons.Right && Type.GetType("Mono.Runtime") != null) return;
            base.OnMouseDown(e);
            // For Mono: a row header click selects the row but leaves the current cell on the old row (.NET
            // moves it to the row's first cell), so Ctrl+Del and Remove Row deleted the old row.
            HitTestInfo header = this.HitTest(e.X, e.Y);
            // Puts the current cell on the first displayed column (display position 0 through the
            // map) of the selected row.
            if (e.Button == MouseButtons.Left && header.Type == DataGridViewHitTestType.RowHeader && Rows[header.RowIndex].Selected &&
                CurrentCellAddress.Y != header.RowIndex)
            {
                SetCurrentCellAddressCore(_mappedColumn.ToIdx(0), header.RowIndex, true, false, false);
            }
        }
        /// <summary>
        /// Releasing the button ends drag selection; the repaint updates the range outline.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            _dragSelect = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Top-left corner of two cells by smaller row and column: (col 5, row 2) and (col 3, row
        /// 7) give (3, 2). Null when either cell is null.
        /// </summary>
        public DataGridViewCell TopLeftRegion(DataGridViewCell c1, DataGridViewCell c2)
        {
            if (c1 != null && c2 != null)
            {
                int row = c1.RowIndex < c2.RowIndex ? c1.RowIndex : c2.RowIndex;
                int col = c1.ColumnIndex < c2.ColumnIndex ? c1.ColumnIndex : c2.ColumnIndex;
                return this[col, row];
            }
            return null;
        }
        /// <summary>
        /// Bottom-right corner by larger row and column: the same two cells give (5, 7).
        /// </summary>
        public DataGridViewCell BottomRightRegion(DataGridViewCell c1, DataGridViewCell c2)
        {
            if (c1 != null && c2 != null)
            {
                int row = c1.RowIndex > c2.RowIndex ? c1.RowIndex : c2.RowIndex;
                int col = c1.ColumnIndex > c2.ColumnIndex ? c1.ColumnIndex : c2.ColumnIndex;
                return this[col, row];
            }
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // While dragging, extends the range to the cell under the pointer, scrolling when the
            // pointer is past an edge; without a drag only the base handler runs and the grid
            // repaints.
            if (e.Button == MouseButtons.Left && _dragSelect == true)
            {
                HitTestInfo hti;
                int colIndex;
                int rowIndex;
                hti = this.HitTest(e.X, e.Y);
                // For Mono: its grid leaves FirstDisplayedCell null, setting its FirstDisplayedScrolling indexes scrolls nothing
                // (it scrolls only to show the current cell), and its hit test goes on past the grid's edges. Past
                // the cells the range goes on to the row or column beyond the displayed ones at that edge (to the last column past
                // the right edge, as below), and that cell is made current, which scrolls it into view.
                Size cells = new Size(ClientSize.Width - (VerticalScrollBar.Visible ? VerticalScrollBar.Width : 0), ClientSize.Height - (HorizontalScrollBar.Visible ? HorizontalScrollBar.Height : 0));
                // dx and dy are -1, 0 or 1 for the pointer left or right of the cell area (which
                // excludes visible scroll bars), and above the header bottom or below the cell
                // area.
                int dx = e.X < 0 ? -1 : e.X >= cells.Width ? 1 : 0, dy = e.Y <= ColumnHeadersHeight ? -1 : e.Y >= cells.Height ? 1 : 0;
                if (Type.GetType("Mono.Runtime") != null && (dx != 0 || dy != 0))
                {
                    // Hit tests just inside the cell area on the crossed axis. The end column is
                    // the last displayed one past the right, one display position before the edge
                    // column past the left (clamped at 0), else the pointer's column; the end row
                    // is a page below the top row past the bottom, one above it past the top,
                    // clamped to the rows. With 20 rows shown from row 10, past the bottom gives
                    // row 30. Making it current scrolls it into view.
                    HitTestInfo edge = HitTest(dx != 0 ? RowHeadersWidth + 1 : e.X, dy != 0 ? ColumnHeadersHeight + 1 : e.Y);
                    if (edge.Type == DataGridViewHitTestType.Cell)
                    {
                        this.EndEdit();
                        this.CurrentCell = _dragEndPaintingCell = this[_mappedColumn.ToIdx(dx > 0 ? _mappedColumn.Map.Count - 1 : Math.Max(_mappedColumn[edge.ColumnIndex] + dx, 0)),
                                                                       Math.Min(Math.Max(edge.RowIndex + (dy > 0 ? DisplayedRowCount(false) : dy), 0), RowCount - 1)];
                        selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                        selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                        Invalidate();
                    }
                }
                else if ( hti.Type == DataGridViewHitTestType.Cell )
                {
                    // Back over the anchor collapses the range to that single cell; any other cell
                    // becomes the end, ends the edit and becomes current.
                    if (_dragStartPaintingCell != null &&
                        _dragStartPaintingCell.RowIndex == hti.RowIndex &&
                        _dragStartPaintingCell.ColumnIndex == hti.ColumnIndex)
                    {
                        selectedCellGroupStart = selectedCellGroupEnd = _dragStartPaintingCell = _dragEndPaintingCell = this[hti.ColumnIndex, hti.RowIndex];
                    }
                    else
                    {
                        _dragEndPaintingCell = this[hti.ColumnIndex, hti.RowIndex];
                        if (_dragStartPaintingCell == null)
                        {
                            _dragStartPaintingCell = _dragEndPaintingCell;
                        }
                        GetDisplayedCellRange(_dragStartPaintingCell, _dragEndPaintingCell);
                        selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                        selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                        this.EndEdit();
                        this.CurrentCell = this[hti.ColumnIndex, hti.RowIndex];
                    }
                    Invalidate();
                    Update();
                }
                else if ( hti.Type == DataGridViewHitTestType.HorizontalScrollBar )
                {
                    // Over the horizontal scroll bar: scroll down one row and end the range at the
                    // column under the pointer (hit-tested at y 2, in the header) on the last
                    // fully shown row.
                    if ( e.Y > this.Bounds.Y )
                    {
                        this.FirstDisplayedScrollingRowIndex = this.FirstDisplayedCell.RowIndex + 1;

                        colIndex = HitTest(e.X, 2).ColumnIndex;
                        rowIndex = this.FirstDisplayedCell.RowIndex + this.DisplayedRowCount(false) - 1;
                        if (colIndex >= 0 && rowIndex >= 0)
                        {
                            _dragEndPaintingCell = this[colIndex, rowIndex];
                            selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            Invalidate();
                        }
                    }
                }
                else if (hti.Type == DataGridViewHitTestType.VerticalScrollBar)
                {
                    // Over the vertical scroll bar: scroll one displayed column right and end the
                    // range at the pointer's column and row (the row hit-tested at x 2, in the row
                    // headers), using the last displayed column when the pointer's x hits no
                    // column.
                    int firstCol = _mappedColumn[this.FirstDisplayedCell.ColumnIndex];
                    if ( firstCol + 1 < _mappedColumn.Map.Count )
                    {
                        this.FirstDisplayedScrollingColumnIndex = _mappedColumn.ToIdx(firstCol + 1);
                        colIndex = HitTest(e.X, 2).ColumnIndex;
                        rowIndex = HitTest(2, e.Y).RowIndex;
                        if (rowIndex >= 0)
                        {
                            if (colIndex < 0)
                            {
                                colIndex = _mappedColumn.Map[_mappedColumn.Map.Count - 1].Index;
                            }
                            _dragEndPaintingCell = this[colIndex, rowIndex];
                            selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            Invalidate();
                        }
                    }
                }
                else if (hti.Type == DataGridViewHitTestType.ColumnHeader)
                {
                    // Over the header: scroll up one row and end the range on the new top row.
                    if (this.FirstDisplayedCell.RowIndex - 1 >= 0)
                    {
                        this.FirstDisplayedScrollingRowIndex = this.FirstDisplayedCell.RowIndex - 1;
                        colIndex = HitTest(e.X, 2).ColumnIndex;
                        rowIndex = this.FirstDisplayedCell.RowIndex;
                        if (colIndex >= 0 && rowIndex >= 0)
                        {
                            _dragEndPaintingCell = this[colIndex, rowIndex];
                            selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            Invalidate();
                        }
                    }
                }
                else if ( hti.Type == DataGridViewHitTestType.None )
                {
                    // Outside any grid part: the pointer is compared with the control's Top,
                    // Bottom, Left and Width as they stand, scrolling one row or column towards it
                    // and ending the range at the edge cell reached.
                    if (e.Y > this.Bottom) // Then we have moved beyond the lower bound...
                    {
                        // Keep moving down...
                        this.FirstDisplayedScrollingRowIndex = this.FirstDisplayedCell.RowIndex + 1;

                        colIndex = HitTest(e.X, 2).ColumnIndex;
                        rowIndex = this.FirstDisplayedCell.RowIndex + this.DisplayedRowCount(false) - 1;
                        if (colIndex >= 0 && rowIndex >= 0)
                        {
                            _dragEndPaintingCell = this[colIndex, rowIndex];
                            selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            Invalidate();
                        }
                    }
                    else if (e.Y < this.Top) // Then we have moved beyond the upper bound...
                    {
                        if (this.FirstDisplayedCell.RowIndex - 1 >= 0)
                        {
                            // Keep moving up...
                            this.FirstDisplayedScrollingRowIndex = this.FirstDisplayedCell.RowIndex - 1;
                            colIndex = HitTest(e.X, 2).ColumnIndex;
                            rowIndex = this.FirstDisplayedCell.RowIndex;
                            if (colIndex >= 0 && rowIndex >= 0)
                            {
                                _dragEndPaintingCell = this[colIndex, rowIndex];
                                selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                                selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                                Invalidate();
                            }
                        }
                    }

                    
                    if (e.X < this.Left) // Then we have moved beyond the left bound...
                    {
                        int firstCol = _mappedColumn[this.FirstDisplayedCell.ColumnIndex];
                        if (firstCol - 1 >= 0)
                        {
                            // Keep moving left...
                            this.FirstDisplayedScrollingColumnIndex = _mappedColumn.ToIdx(firstCol - 1);
                            colIndex = HitTest(e.X, 2).ColumnIndex;
                            rowIndex = HitTest(2, e.Y).RowIndex;
                            if (colIndex >= 0 && rowIndex >= 0)
                            {
                                _dragEndPaintingCell = this[colIndex, rowIndex];
                                selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                                selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                                Invalidate();
                            }
                        }
                        else if( e.X < 0 )
                        {
                            // At the first column and left of the control, the range ends at the
                            // first scrolled column without scrolling.
                            colIndex = this.FirstDisplayedScrollingColumnIndex;
                            rowIndex = HitTest(2, e.Y).RowIndex;
                            if (colIndex >= 0 && rowIndex >= 0)
                            {
                                _dragEndPaintingCell = this[colIndex, rowIndex];
                                selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                                selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                                Invalidate();
                            }
                        }
                    }
                    else if (e.X > this.Left + this.Width) // then we have moved beyond the right bound...
                    {
                        // Past the right, the range ends at the last displayed-order column on the
                        // pointer's row.
                        colIndex = _mappedColumn.Map[_mappedColumn.Map.Count - 1].Index;
                        rowIndex = HitTest(2, e.Y).RowIndex;
                        if (colIndex >= 0 && rowIndex >= 0)
                        {
                            _dragEndPaintingCell = this[colIndex, rowIndex];
                            selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                            Invalidate();
                        }
                    }
                }
            }
            else
            {
                base.OnMouseMove(e);

                Invalidate();
            }
        }

        /// <summary>
        /// Pastes clipboard lines as parameters of the monitor controls bound to successive rows,
        /// from the range's top row. Each tab-separated field is looked up by name for the chosen
        /// kind and, if found, added under that kind's parameter name; unknown names are skipped.
        /// After each row, it is validated, raw expressions are refreshed, and a valid row's
        /// configuration is pushed.
        /// </summary>
        private void PerformPasteAsOperation(PasteAsType pasteType)
        {
            object controlObj, listObj;
            ValidationResult vr = null;

            // For Mono: an empty clipboard gives no data object (Windows gives an empty one).
            if (Clipboard.GetDataObject()?.GetData(DataFormats.Text) != null)
            {
                // Trim drops a trailing line break so it does not make an extra empty row, and
                // Windows line ends become plain newlines before splitting.
                string[] textLines = Clipboard.GetDataObject().GetData(DataFormats.Text).ToString().Trim().Replace("\r\n", "\n").Split('\n');
                int i = 0;
                int rowIndex = selectedCellGroupStart.RowIndex;
                IBindingList tally_to_append_to = (IBindingList)this.DataSource;
                // Stops at the end of the list or of the pasted lines, whichever comes first;
                // selectedCellGroupStart must be set.
                while ((rowIndex + i) < tally_to_append_to.Count)
                {
                    controlObj = null;
                    // Objects should now be created, so they can be bound to tally table rows...
                    IMonitorControl mc = (IMonitorControl)tally_to_append_to[rowIndex + i];
                    if (i >= textLines.Length)
                    {
                        break;
                    }
                    string[] splitColumns = textLines[i].Split('\t');
                    
                    for (int j = 0; j < splitColumns.Length; j++)
                    {
                        switch (pasteType)
                        {
                            case PasteAsType.SOURCE:
                                {
                                    Source s = Tables.GetSourceEntry(splitColumns[j]);
                                    if (s != null)
                                    {
                                        TargetReferenceObject tro1 = new TargetReferenceObject();
                                        tro1.reference = s;
                                        tro1.target = s.Name;
                                        tro1.type = DragDropObjectType.SOURCE;
                                        mc.GetMonitorControl().AddParameter(tro1, "Source");
                                        frmTallySystem.SetModifiedSession(true);
                                    }
                                    break;
                                }
                            case PasteAsType.DESTINATION:
                                {
                                    Destination d = Tables.GetDestinationEntry(splitColumns[j]);
                                    if (d != null)
                                    {
                                        TargetReferenceObject tro2 = new TargetReferenceObject();
                                        tro2.reference = d;
                                        tro2.target = d.Name;
                                        tro2.type = DragDropObjectType.DESTINATION;
                                        mc.GetMonitorControl().AddParameter(tro2, "Destination");
                                        frmTallySystem.SetModifiedSession(true);
                                    }
                                    break;
                                }
                            case PasteAsType.INPUT_DEFINITION:
                                {
                                    InputDefinition d = Tables.GetInputDefinitionEntry(splitColumns[j]);
                                    if (d != null)
                                    {
                                        TargetReferenceObject tr = new TargetReferenceObject();
                                        tr.reference = d;
                                        tr.target = d.Name;
                                        tr.type = DragDropObjectType.INPUT_DEVICE_DEFINITION;
                                        mc.GetMonitorControl().AddParameter(tr, "InputDefinition");
                                        frmTallySystem.SetModifiedSession(true);
                                    }
                                }
                                break;

                            case PasteAsType.RESOURCE_INPUT:
                                {
                                    IOSpec iod = new IOSpec(splitColumns[j]);
                                    if (iod != null)
                                    {
                                        TargetReferenceObject tro3 = new TargetReferenceObject();
                                        tro3.reference = iod;
                                        tro3.target = iod.ToString();
                                        tro3.type = DragDropObjectType.RESOURCE_IN_IOSPEC;
                                        mc.GetMonitorControl().AddParameter(tro3, "ResourceItemIn");
                                        frmTallySystem.SetModifiedSession(true);
                                    }
                                }
                                break;
                                
                            case PasteAsType.RESOURCE_OUTPUT:
                                {
                                    IOSpec iod = new IOSpec(splitColumns[j]);
                                    if (iod != null)
                                    {
                                        TargetReferenceObject tro4 = new TargetReferenceObject();
                                        tro4.reference = iod;
                                        tro4.target = iod.ToString();
                                        tro4.type = DragDropObjectType.RESOURCE_OUT_IOSPEC;
                                        mc.GetMonitorControl().AddParameter(tro4, "ResourceItemOut");
                                        frmTallySystem.SetModifiedSession(true);
                                    }
                                }
                                break;
                            
                            case PasteAsType.PORT_DEVICE:
                                {
                                    // The port type decides the drag-drop type and the parameter
                                    // name; a port of another type adds nothing but still marks
                                    // the session modified.
                                    PortDevice pdd = PortDeviceList.GetPortDevice(splitColumns[j]);
                                    if (pdd != null)
                                    {
                                        TargetReferenceObject tro5 = new TargetReferenceObject();
                                        tro5.reference = pdd;
                                        tro5.target = pdd.Name;
                                        if (pdd.Type == PortDeviceType.PARALLEL_4211 || pdd.Type == PortDeviceType.PARALLEL_4212)
                                        {
                                            tro5.type = DragDropObjectType.GPI_DEVICE_PORT;
                                            mc.GetMonitorControl().AddParameter(tro5, "PortsGPI");
                                        }
                                        else if (pdd.Type == PortDeviceType.RCP)
                                        {
                                            tro5.type = DragDropObjectType.CPANEL_DEVICE_PORT;
                                            mc.GetMonitorControl().AddParameter(tro5, "PortsCPanel");
                                        }
                                        else if (pdd.Type == PortDeviceType.UMD)
                                        {
                                            tro5.type = DragDropObjectType.UMD_DEVICE_PORT;
                                            mc.GetMonitorControl().AddParameter(tro5, "PortsUMD");
                                        }
                                        else if (pdd.Type == PortDeviceType.ROUTER)
                                        {
                                            tro5.type = DragDropObjectType.ROUTER_DEVICE_PORT;
                                            mc.GetMonitorControl().AddParameter(tro5, "PortsRTR");
                                        }
                                        else if (pdd.Type == PortDeviceType.SWITCHER)
                                        {
                                            tro5.type = DragDropObjectType.SWITCHER_DEVICE_PORT;
                                            mc.GetMonitorControl().AddParameter(tro5, "PortsSWR");
                                        }
                                        frmTallySystem.SetModifiedSession(true);
                                    }
                                }
                                break;

                            case PasteAsType.TALLY_AREA:
                                {
                                    TallyArea ta = Tables.GetLegacyTallyArea(splitColumns[j]);
                                    if (ta == null)
                                    {
                                        ta = Tables.GetMultiCRTallyArea(splitColumns[j]);
                                    }
                                    if (ta != null)
                                    {
                                        TargetReferenceObject tro7 = new TargetReferenceObject();
                                        tro7.reference = ta;
                                        tro7.target = ta.Name;
                                        tro7.type = DragDropObjectType.TALLY_AREA;
                                        mc.GetMonitorControl().AddParameter(tro7, "TallyArea");
                                        frmTallySystem.SetModifiedSession(true);
                                    }
                                }
                                break;
                            case PasteAsType.STYLE:
                                {
                                    // Tried in order: GPI, UMD, LED, output control, then global
                                    // expressions; the first table that knows the name wins.
                                    ControlExpression ce;
                                    
                                    StatusDeviceControlExpression ge = Tables.GetGPIControlExpressionFromFilteredTable(splitColumns[j]);
                                    ce = ge;
                                    if (ge != null)
                                    {
                                        TargetReferenceObject tro9 = new TargetReferenceObject();
                                        tro9.reference = ce;
                                        tro9.target = ce.Name;
                                        tro9.type = DragDropObjectType.GPI_EXPRESSION;
                                        mc.GetMonitorControl().AddParameter(tro9, "GPIExpression");
                                        frmTallySystem.SetModifiedSession(true);
                                    }
                                    else
                                    {
                                        StatusDeviceControlExpression ue = Tables.GetUMDControlExpressionFromFilteredTable(splitColumns[j]);
                                        ce = ue;
                                        if (ue != null)
                                        {
                                            TargetReferenceObject ue1 = new TargetReferenceObject();
                                            ue1.reference = ce;
                                            ue1.target = ce.Name;
                                            ue1.type = DragDropObjectType.UMD_EXPRESSION;
                                            mc.GetMonitorControl().AddParameter(ue1, "UMDExpression");
                                            frmTallySystem.SetModifiedSession(true);
                                        }
                                        else
                                        {
                                            StatusDeviceControlExpression le = Tables.GetLEDControlExpressionFromFilteredTable(splitColumns[j]);
                                            ce = le;
                                            if (le != null)
                                            {
                                                TargetReferenceObject le1 = new TargetReferenceObject();
                                                le1.reference = ce;
                                                le1.target = ce.Name;
                                                le1.type = DragDropObjectType.LED_EXPRESSION;
                                                mc.GetMonitorControl().AddParameter(le1, "RCPLEDExpression");
                                                frmTallySystem.SetModifiedSession(true);
                                            }
                                            else
                                            {
                                                ce = Tables.GetOutputControlExpressionFromFilteredTable(splitColumns[j]);
                                                if (ce != null)
                                                {
                                                    TargetReferenceObject oe1 = new TargetReferenceObject();
                                                    oe1.reference = ce;
                                                    oe1.target = ce.Name;
                                                    oe1.type = DragDropObjectType.OUTPUT_CTL_EXPRESSION;
                                                    mc.GetMonitorControl().AddParameter(oe1, "OutputControlExpression");
                                                    frmTallySystem.SetModifiedSession(true);
                                                }
                                                else
                                                {
                                                    GlobalExpression ge1 = Tables.GetGlobalExpressionFromFilteredTable(splitColumns[j]);
                                                    ce = ge1;
                                                    if (ge1 != null)
                                                    {
                                                        TargetReferenceObject ge2 = new TargetReferenceObject();
                                                        ge2.reference = ce;
                                                        ge2.target = ce.Name;
                                                        ge2.type = DragDropObjectType.SUBROUTINE;
                                                        mc.GetMonitorControl().AddParameter(ge2, "GlobalExpression");
                                                        frmTallySystem.SetModifiedSession(true);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                    // Do a passive row update for each row...
                    if (PassiveValidateRow != null)
                    {
                        // The row's validation result gates the configuration update below.
                        vr = PassiveValidateRow(this, rowIndex + i);
                    }
                    listObj = ((IList)this.DataSource)[rowIndex + i];

                    // GPI output and control panel LED rows are pushed through a wrapper pairing
                    // the status output with its device; destination and UMD rows are pushed as
                    // themselves; other tables push nothing.
                    if (this.DataSource is BindingList<GPIOutput> ||
                        this.DataSource is BindingList<CPanelLED>)
                    {
                        frmTallySystem.UpdateStatusOutputControlWrapper uocw = new frmTallySystem.UpdateStatusOutputControlWrapper();
                        uocw.statusOutput = (StatusIndicatorOutputs)listObj;
                        if (this.DataSource is BindingList<GPIOutput>)
                        {
                            uocw.device = ((GPIOutput)listObj).GPIOutputUnit.InterfaceUnit;
                        }
                        else
                        {
                            uocw.device = ((CPanelLED)listObj).ControlPanel.ControlPanel;
                        }
                        controlObj = uocw;
                    }
                    else if (this.DataSource is BindingList<Destination> ||
                             this.DataSource is BindingList<UMDDevice>)
                    {
                        controlObj = listObj;
                    }
                    if (listObj is IRawExpression)
                    {
                        ((IRawExpression)listObj).UpdateRawExpression();
                    }

                    if (controlObj != null && vr != null && vr.IsValid == true)
                    {
                        frmTallySystem.mainFormControl.UpdateTSIConfiguration(controlObj,"PerformPasteAsOperation",3919);
                        vr = null;
                    }
                    i++;
                }
                // Leaves the current cell in the range's start column on the last row pasted.
                CurrentCell = this[selectedCellGroupStart.ColumnIndex, rowIndex + i - 1];
            }
        }

        /// <summary>
        /// Menu handlers for the Paste Parameters As items, each passing its kind.
        /// </summary>
        private void pasteAsSource_Click(object sender, System.EventArgs e)
        {
            PerformPasteAsOperation(PasteAsType.SOURCE);
        }
        private void pasteAsDestination_Click(object sender, System.EventArgs e)
        {
            PerformPasteAsOperation(PasteAsType.DESTINATION);
        }
        private void pasteAsInputDefinition_Click(object sender, System.EventArgs e)
        {
            PerformPasteAsOperation(PasteAsType.INPUT_DEFINITION);
        }

        private void pasteAsResourceInput_Click(object sender,  System.EventArgs e)
        {
            PerformPasteAsOperation(PasteAsType.RESOURCE_INPUT);
        }

        private void pasteAsResourceOutput_Click(object sender, System.EventArgs e)
        {
            PerformPasteAsOperation(PasteAsType.RESOURCE_OUTPUT);
        }

        private void pasteAsPortDevice_Click(object sender, System.EventArgs e)
        {
            PerformPasteAsOperation(PasteAsType.PORT_DEVICE);
        }

        private void pasteAsTallyArea_Click(object sender, System.EventArgs e)
        {
            PerformPasteAsOperation(PasteAsType.TALLY_AREA);
        }

        private void pasteAsStyle_Click(object sender, System.EventArgs e)
        {
            PerformPasteAsOperation(PasteAsType.STYLE);
        }

        /// <summary>
        /// Shows or hides the column in the clicked menu item's Tag and records it on the current
        /// page. The item is built with Checked equal to the column's visibility and CheckOnClick
        /// left off, so Checked still holds the state before the click: checked means hide.
        /// </summary>
        private void ColumnNameSubmenu_Click(object sender, System.EventArgs e)
        {
            DataGridViewColumn gvc = (DataGridViewColumn)((ToolStripMenuItem)sender).Tag;
            if (((ToolStripMenuItem)sender).Checked)
            {
                if (this.HasDynamicColumns())
                {
                    DynamicColumnInfo dci = FindDynamicColumn(gvc);
                    if (dci != null)
                    {
                        // In the tally area grid all dynamic columns hide together and only the
                        // first dynamic index goes on the page; in other grids each column of the
                        // clicked column's group is hidden and recorded.
                        if (this == frmTallySystem.GetGridView(GridType.TALLY_AREA))
                        {
                            AllDynamicColumnsVisible = false;
                            IncludeColumnToCurrentExclusionPage(this.Columns[DynamicColumnIndex].Index);
                        }
                        else
                        {
                            for (int i = 0; i < dynamicColumnList.Count; i++)
                            {
                                if (dynamicColumnList[i].BaseIndex == dci.BaseIndex)
                                {
                                    HideColumns(dynamicColumnList[i].Column);
                                    IncludeColumnToCurrentExclusionPage(dynamicColumnList[i].Column.Index);
                                }
                            }
                        }
                    }
                    else
                    {
                        HideColumns(gvc);
                        IncludeColumnToCurrentExclusionPage(gvc.Index);
                    }
                }
                else
                {
                    HideColumns(gvc);
                    IncludeColumnToCurrentExclusionPage(gvc.Index);
                }
                // Reports the page as 1-based: page index 0 of 3 shows as 1 of 3.
                frmTallySystem.mainFormControl.ShowGridViewPageStatus(this.CurrentPageIndex + 1, this.PageCount, true);
            }
            else
            {
                if (this.HasDynamicColumns())
                {
                    DynamicColumnInfo dci = this.FindDynamicColumn(gvc);
                    if (dci != null)
                    {
                        // Showing in the tally area grid shows the whole dynamic block and removes
                        // every dynamic index from the current page.
                        if (this == frmTallySystem.GetGridView(GridType.TALLY_AREA))
                        {
                            AllDynamicColumnsVisible = true;
                            for (int i = 0; i < dynamicColumnList.Count; i++)
                            {
                                RemoveColumnFromCurrentExclusionPage(dynamicColumnList[i].Column.Index);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < dynamicColumnList.Count; i++)
                            {
                                if (dynamicColumnList[i].BaseIndex == dci.BaseIndex)
                                {
                                    ShowColumns(dynamicColumnList[i].Column);
                                    RemoveColumnFromCurrentExclusionPage(dynamicColumnList[i].Column.Index);
                                }
                            }
                        }
                    }
                    else
                    {
                        ShowColumns(gvc);
                        RemoveColumnFromCurrentExclusionPage(gvc.Index);
                    }
                }
                else
                {
                    ShowColumns(gvc);
                    RemoveColumnFromCurrentExclusionPage(gvc.Index);
                }
            }
            frmTallySystem.SetModifiedSession(true);
        }

        /// <summary>
        /// Builds a fresh context menu on each call. Item indexes used below: 0 Show/Hide Columns,
        /// 1 Insert Column, 2 Remove Column, 4 Sort Ascending, 5 Sort Descending, 6 Remove Sorting,
        /// 8 Function Assistant, 10 Copy, 11 Paste, 12 Paste Parameters As, 14 Delete Row(s); 3, 7,
        /// 9 and 13 are separators.
        /// </summary>
        private void ShowRightClickMenu(Point e, MouseEventArgs mouseEvtArgs)
        {
            DynamicGridViewColumnNames dna = new DynamicGridViewColumnNames();
            int j = 0;

            ToolStripMenuItem[] pasteParameterMenu = {
                new ToolStripMenuItem("So&urce", null, this.pasteAsSource_Click, Keys.None), 
                new ToolStripMenuItem("&Destination", null, this.pasteAsDestination_Click, Keys.None), 
                new ToolStripMenuItem("&Input Definition", null, this.pasteAsInputDefinition_Click, Keys.None), 
                new ToolStripMenuItem("Resource &Input (IOSpec)", null, this.pasteAsResourceInput_Click, Keys.None), 
                new ToolStripMenuItem("Resource &Output (IOSpec)", null, this.pasteAsResourceOutput_Click, Keys.None), 
                new ToolStripMenuItem("&Port Device", null, this.pasteAsPortDevice_Click, Keys.None), 
                new ToolStripMenuItem("Tally &Area", null, this.pasteAsTallyArea_Click, Keys.None), 
                new ToolStripMenuItem("&Style", null, this.pasteAsStyle_Click, Keys.None)
            };

            DynamicTableGridView gridSRC = frmTallySystem.GetGridView(GridType.SOURCE);
            DynamicTableGridView gridSIGNAL = frmTallySystem.GetGridView(GridType.SIGNALS);
            DynamicTableGridView gridTALLYAREA = frmTallySystem.GetGridView(GridType.TALLY_AREA);
            DynamicTableGridView gridResIO = frmTallySystem.GetGridView(GridType.RESOURCE_IO_ITEMS);

            ToolStripMenuItem[] colLists;

            // The Show/Hide submenu lists the visible columns, then one item per dynamic group
            // (child 0) for the source and signals grids, or a single item for the tally area
            // grid's dynamic block; totColumns sizes the array for both parts.
            List<DataGridViewColumn> visCols = dna.GetVisibleColumns(this);
            int totColumns = visCols.Count;

            if (this.HasDynamicColumns())
            {
                if (this == gridSRC || this == gridSIGNAL)
                {
                    foreach (DynamicColumnInfo dci in dynamicColumnList)
                    {
                        if (dci.ChildIndex == 0)
                        {
                            totColumns++;
                        }
                    }
                }
                else if (this == gridTALLYAREA)
                {
                    totColumns++;
                }
            }

            // Need to check for dynamic column type being enabled on
            // current grid..
            DataGridViewColumn resColCheck = dna.GetColumn("ResIOColInputType");
            colLists = new ToolStripMenuItem[totColumns];
            for (int i = 0; i < visCols.Count; i++)
            {
                colLists[i] = new ToolStripMenuItem(visCols[i].HeaderText, null, this.ColumnNameSubmenu_Click, Keys.None);
                colLists[i].Checked = visCols[i].Visible;
                colLists[i].Tag = visCols[i];

                // The resource column check item is enabled only while the resource input table is
                // selected.
                if (this == gridResIO && visCols[i] == resColCheck)
                {
                    if ( frmTallySystem.mainFormControl.ResourceInputTableSelected == true )
                    {
                        colLists[i].Enabled = true;
                    }
                    else
                    {
                        colLists[i].Enabled = false;
                    }
                }
                j++;
            }
            
            if (this.HasDynamicColumns())
            {
                if (this == gridSRC || this == gridSIGNAL)
                {
                    foreach (DynamicColumnInfo dci in dynamicColumnList)
                    {
                        if (dci.ChildIndex == 0)
                        {
                            colLists[j] = new ToolStripMenuItem(dci.Column.HeaderText, null, this.ColumnNameSubmenu_Click, Keys.None);
                            colLists[j].Checked = dci.Column.Visible;
                            colLists[j].Tag = dci.Column;

                            // Group items are disabled off page 0, reading the page of the main
                            // form's current grid.
                            if (frmTallySystem.mainFormControl.currentGridView.CurrentPageIndex != 0)
                            {
                                colLists[j].Enabled = false;
                            }
                            else
                            {
                                colLists[j].Enabled = true;
                            }
                            j++;
                        }
                    }
                }
                else if (this == gridTALLYAREA)
                {
                    DataGridViewColumn col = gridTALLYAREA.Columns[gridTALLYAREA.DynamicColumnIndex];
                    colLists[j] = new ToolStripMenuItem(col.HeaderText, null, this.ColumnNameSubmenu_Click, Keys.None);
                    colLists[j].Checked = col.Visible;
                    colLists[j].Tag = col;

                    if (frmTallySystem.mainFormControl.currentGridView.CurrentPageIndex != 0)
                    {
                        colLists[j].Enabled = false;
                    }
                    else
                    {
                        colLists[j].Enabled = true;
                    }
                    j++;
                }
            }
            ContextMenuStrip cmsPopup = new ContextMenuStrip();
            cmsPopup.Items.Add(new ToolStripMenuItem("&Show/Hide Columns", TallyConsoleApplication.Properties.Resources.table_columns, colLists));
            cmsPopup.Items.Add(new ToolStripMenuItem("&Insert Column", null, this.insertColumn_Click, Keys.None));
            cmsPopup.Items.Add(new ToolStripMenuItem("Remove Column", null, this.removeColumn_Click, Keys.None));
            cmsPopup.Items.Add(new ToolStripSeparator());
            cmsPopup.Items.Add(new ToolStripMenuItem("Sort &Ascending Order", TallyConsoleApplication.Properties.Resources.sort_ascending, this.sortAscending_Click, Keys.None));
            cmsPopup.Items.Add(new ToolStripMenuItem("Sort &Descending Order", TallyConsoleApplication.Properties.Resources.sort_descending, this.sortDescending_Click, Keys.None));
            cmsPopup.Items.Add(new ToolStripMenuItem("&Remove Sorting", null, this.removeSort_Click, Keys.None));
            cmsPopup.Items.Add(new ToolStripSeparator());
            cmsPopup.Items.Add(new ToolStripMenuItem("&Function Assistant", TallyConsoleApplication.Properties.Resources.small_function, this.showFuncAssist_Click, Keys.F3));
            cmsPopup.Items.Add(new ToolStripSeparator());
            cmsPopup.Items.Add(new ToolStripMenuItem("&Copy", TallyConsoleApplication.Properties.Resources.edit_copy, this.copyItem_Click, Keys.None));
            cmsPopup.Items.Add(new ToolStripMenuItem("&Paste", TallyConsoleApplication.Properties.Resources.edit_paste, this.pasteItem_Click, Keys.None));
            cmsPopup.Items.Add(new ToolStripMenuItem("Pas&te Parameters As", null, pasteParameterMenu));
            cmsPopup.Items.Add(new ToolStripSeparator());
            // Keys.RButton, MButton, Back and Space add up to 46, the Delete key, so the shortcut
            // shown is Ctrl+Delete.
            cmsPopup.Items.Add(new ToolStripMenuItem("D&elete Row(s)", null, this.deleteItem_Click, Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control));
            ToolStripMenuItem tsmi = (ToolStripMenuItem)cmsPopup.Items[0];
            ((ToolStripDropDownMenu)tsmi.DropDown).ShowCheckMargin = true;
            ((ToolStripDropDownMenu)tsmi.DropDown).ShowImageMargin = false;

            // With a custom interface file loaded, showing and hiding columns is disabled.
            if (!string.IsNullOrEmpty(frmTallySystem.mainFormControl.customInterfaceFile))
            {
                ((ToolStripDropDownMenu)tsmi.DropDown).Enabled = false;
            }
            else
            {
                ((ToolStripDropDownMenu)tsmi.DropDown).Enabled = true;
            }

            HitTestInfo hti = HitTest(e.X, e.Y);
            // No column selected: a header right-click selects that column first and enables only
            // the column actions that apply; a cell right-click keeps a range it falls inside, and
            // otherwise selects the clicked cell.
            if (this._selectedColumnIndex < 0)
            {
                if (hti.Type == DataGridViewHitTestType.ColumnHeader)
                {
                    DataGridViewCellMouseEventArgs dgvcmea = new DataGridViewCellMouseEventArgs(hti.ColumnIndex, hti.RowIndex, e.X, e.Y, mouseEvtArgs);
                    OnColumnHeaderMouseClick(dgvcmea);
                    // Insert and Remove apply only to dynamic columns; Remove also needs a
                    // removable column and all dynamic columns visible.
                    if (!HasDynamicColumns() || hti.ColumnIndex < DynamicColumnIndex)
                    {
                        cmsPopup.Items[1].Enabled = false;
                        cmsPopup.Items[2].Enabled = false;
                    }
                    else if (!CanRemoveDynamicColumn(this._selectedColumnIndex) || !this.AllDynamicColumnsVisible)
                    {
                        cmsPopup.Items[2].Enabled = false;
                    }

                    if (((IBindingList)DataSource).IsSorted == false)
                    {
                        cmsPopup.Items[6].Enabled = false;
                    }
                    cmsPopup.Items[12].Enabled = false;
                    cmsPopup.Items[14].Enabled = false;
                    cmsPopup.Items[8].Enabled = false;
                    cmsPopup.Show(this, e);
                }
                else if (hti.Type == DataGridViewHitTestType.Cell)
                {
                    if (selectedCellGroupStart != null && selectedCellGroupEnd != null)
                    {
                        if (selectedCellGroupStart.ColumnIndex >= 0 &&
                            selectedCellGroupStart.RowIndex >= 0 &&
                            selectedCellGroupEnd.ColumnIndex >= 0 &&
                            selectedCellGroupEnd.RowIndex >= 0)
                        {
                            Rectangle rect = GetDisplayedCellRange(selectedCellGroupStart, selectedCellGroupEnd);
                            if (!rect.Contains(e.X, e.Y))
                            {
                                _dragStartPaintingCell = _dragEndPaintingCell = null;
                                Invalidate();
                                CurrentCell = this[hti.ColumnIndex, hti.RowIndex];
                                selectedCellGroupStart = selectedCellGroupEnd = CurrentCell;
                            }
                            else
                            {
                                if (selectedCellGroupStart == selectedCellGroupEnd)
                                {
                                    CurrentCell = selectedCellGroupStart;
                                }
                            }
                        }
                    }
                    else
                    {
                        _dragStartPaintingCell = _dragEndPaintingCell = null;
                        Invalidate();
                        CurrentCell = this[hti.ColumnIndex, hti.RowIndex];
                        selectedCellGroupStart = selectedCellGroupEnd = CurrentCell;
                    }

                    // A read-only cell disables Delete Row(s) and Paste.
                    if (CurrentCell.ReadOnly == true)
                    {
                        cmsPopup.Items[14].Enabled = false;
                        cmsPopup.Items[11].Enabled = false;
                    }
                    cmsPopup.Items[1].Enabled = false;
                    cmsPopup.Items[2].Enabled = false;
                    cmsPopup.Items[4].Enabled = false;
                    cmsPopup.Items[5].Enabled = false;
                    cmsPopup.Items[6].Enabled = false;
                    // Paste Parameters As is offered only in the description column, and the
                    // Function Assistant only in expression columns.
                    if (!IsDescriptionColumn(hti.ColumnIndex))
                    {
                        cmsPopup.Items[12].Enabled = false;
                    }
                    if (CurrentCell == null || !ExpressionColumns.Contains(CurrentCell.OwningColumn))
                    {
                        cmsPopup.Items[8].Enabled = false;
                    }
                    cmsPopup.Show(this, e);
                }
            }
            else 
            {
                // A column is selected, so Delete Row(s) is off. A header click reselects; a cell
                // in the selected column keeps the column actions; a cell elsewhere drops the
                // column selection.
                cmsPopup.Items[14].Enabled = false;
                if (hti.Type == DataGridViewHitTestType.ColumnHeader)
                {
                    DataGridViewCellMouseEventArgs dgvcmea = new DataGridViewCellMouseEventArgs(hti.ColumnIndex, hti.RowIndex, e.X, e.Y, mouseEvtArgs);
                    OnColumnHeaderMouseClick(dgvcmea);
                    if (!HasDynamicColumns() || hti.ColumnIndex < DynamicColumnIndex)
                    {
                        cmsPopup.Items[1].Enabled = false;
                        cmsPopup.Items[2].Enabled = false;
                    }
                    else if (!CanRemoveDynamicColumn(this._selectedColumnIndex) || !AllDynamicColumnsVisible)
                    {
                        cmsPopup.Items[2].Enabled = false;
                    }
                    if (this.DataSource != null)
                    {
                        if (((IBindingList)DataSource).IsSorted == false)
                        {
                            cmsPopup.Items[6].Enabled = false;
                        }
                    }
                    cmsPopup.Items[12].Enabled = false;
                    cmsPopup.Items[8].Enabled = false;
                    cmsPopup.Show(this, e);
                }
                else if (hti.Type == DataGridViewHitTestType.Cell)
                {
                    cmsPopup.Items[4].Enabled = false;
                    cmsPopup.Items[5].Enabled = false;
                    cmsPopup.Items[6].Enabled = false;
                    if (hti.ColumnIndex == _selectedColumnIndex)
                    {
                        if (!HasDynamicColumns() || hti.ColumnIndex < DynamicColumnIndex)
                        {
                            cmsPopup.Items[1].Enabled = false;
                            cmsPopup.Items[2].Enabled = false;
                            if (!IsDescriptionColumn(hti.ColumnIndex))
                            {
                                cmsPopup.Items[12].Enabled = false;
                            }
                        }
                        else if ( !CanRemoveDynamicColumn(this._selectedColumnIndex))
                        {
                            cmsPopup.Items[2].Enabled = false;
                        }
                    }
                    else
                    {
                        _selectedColumnIndex = -1;
                        _dragStartPaintingCell = _dragEndPaintingCell = null;
                        Invalidate();
                        CurrentCell = this[hti.ColumnIndex, hti.RowIndex];
                        selectedCellGroupStart = selectedCellGroupEnd = CurrentCell;
                        cmsPopup.Items[1].Enabled = false;
                        cmsPopup.Items[2].Enabled = false;
                    }

                    if (!IsDescriptionColumn(hti.ColumnIndex))
                    {
                        cmsPopup.Items[12].Enabled = false;
                    }
                    if (CurrentCell == null || !ExpressionColumns.Contains(CurrentCell.OwningColumn))
                    {
                        cmsPopup.Items[8].Enabled = false;
                    }
                    cmsPopup.Show(this, e);
                }
            }
        }

        /// <summary>
        /// A left click on a cell clears the column selection and, for a single-cell range, makes
        /// that cell current. In an expression cell with its editor open, it restarts the repaint
        /// when eventMask is set and marks the cell dirty, which runs the commit and brace matching
        /// in OnCurrentCellDirtyStateChanged. A right click opens the menu at the pointer's current
        /// position.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                HitTestInfo hti = this.HitTest(e.X, e.Y);
                if (hti.Type == DataGridViewHitTestType.Cell)
                {
                    _selectedColumnIndex = -1;

                    //
                    // This operation alone did not fix the selection behaviour target-check 
                    // required for the algorithm operation of mouse-click and drag and from
                    // DoubleClick operations - the additional operations below for the two
                    // topleft-bottomright regions was required...
                    //
                    if (_dragStartPaintingCell != null && _dragStartPaintingCell == _dragEndPaintingCell)
                    {
                        _dragSelect = false;
                        selectedCellGroupStart = selectedCellGroupEnd = this[hti.ColumnIndex, hti.RowIndex];
                        if (CurrentCell != selectedCellGroupStart)
                        {
                            CurrentCell = selectedCellGroupStart;
                        }
                    }
                    if (ExpressionColumns.Contains(this[hti.ColumnIndex, hti.RowIndex].OwningColumn) && this.EditingControl is RichTextBox)
                    {
                        if (eventMask != IntPtr.Zero)
                        {
                            FunctionAssist.StartRTFEditBoxRepaint((RichTextBox)this.EditingControl);
                        }
                        NotifyCurrentCellDirty(true);
                    }
                    this.Invalidate();
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                Point p = this.PointToClient(Control.MousePosition);
                ShowRightClickMenu(p, e);
            }
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Copy and Paste menu items go to the main form's clipboard handling.
        /// </summary>
        private void pasteItem_Click(object sender, System.EventArgs e)
        {
            frmTallySystem.mainFormControl.PasteSelectionFromClipboard();
        }

        private void copyItem_Click(object sender, System.EventArgs e)
        {
            frmTallySystem.mainFormControl.CopySelectionToClipboard();
        }

        /// <summary>
        /// Deletes the current row after confirmation; nothing happens without a current row.
        /// </summary>
        private void deleteItem_Click(object sender, System.EventArgs e)
        {
            if (CurrentRow != null)
            {
                PerformDeleteSingleRowOperation();
            }
        }
       
        /// <summary>
        /// Sorts the selected column; both sort handlers do nothing without a selection.
        /// </summary>
        private void sortAscending_Click(object sender, System.EventArgs e)
        {
            if (_selectedColumnIndex >= 0)
            {
                SortColumn(Columns[this._selectedColumnIndex], ListSortDirection.Ascending);
            }
        }

        private void sortDescending_Click(object sender, System.EventArgs e)
        {
            if (_selectedColumnIndex >= 0)
            {
                SortColumn(Columns[this._selectedColumnIndex], ListSortDirection.Descending);
            }
        }

        /// <summary>
        /// Removes the list's sort and clears dynamic sort glyphs, refills dynamic cells from the
        /// value tables because rows have moved, rebuilds the tree, and revalidates and recolours
        /// every row.
        /// </summary>
        private void removeSort_Click(object sender, System.EventArgs e)
        {
            if (_selectedColumnIndex >= 0 && DataSource != null)
            {
                IBindingList blist = (IBindingList)DataSource;
                if (blist.IsSorted)
                {
                    blist.RemoveSort();

                    if (HasDynamicColumns())
                    {
                        for (int i = 0; i < DynamicColumnCount; i++)
                        {
                            dynamicColumnList[i].Column.HeaderCell.SortGlyphDirection = SortOrder.None;
                        }
                        SetPendingDynamicColumnValueUpdate(true);
                        UpdateCellValuesForDynamicColumns();
                    }

                    ClearAndUpdateTreeListOnSort();

                    for (int i = 0; i < ((IList)DataSource).Count; i++)
                    {
                        if (PassiveValidateRow != null)
                        {
                            PassiveValidateRow(this, i);
                        }
                        if (UpdateCellColourInRow != null)
                        {
                            UpdateCellColourInRow(((IList)DataSource)[i],i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the function assistant on the current expression cell. The value is loaded as RTF,
        /// plain text being converted through a temporary box, so the before and after copies
        /// compare alike. On OK, changed text is written back as RTF or plain text, a placeholder
        /// row being turned into a list entry first, and cell end edit is raised by hand.
        /// </summary>
        private void showFuncAssist_Click(object sender, System.EventArgs e)
        {
            if ( CurrentCell != null )
            {
                if (ExpressionColumns.Contains(CurrentCell.OwningColumn))
                {
                    frmFuncAssist fa = frmTallySystem.mainFormControl.funcAssist;
                    // fa is disposed at the end of this method, so after the first use this branch
                    // builds a new assistant each time, loaded with the function list.
                    if (fa.IsDisposed)
                    {
                        fa = new frmFuncAssist(frmTallySystem.mainFormControl.frmFuncAssistSize, frmTallySystem.mainFormControl.frmFuncAssistFontSize);
                        fa.SetFuncList(frmTallySystem.mainFormControl.expressionDefinition.GetFunctionDefinitionList());
                    }
                    RichEdit50 tb = new RichEdit50();
                    RichEdit50 origTb = new RichEdit50();

                    tb.Font = new System.Drawing.Font("Tahoma", 9);
                    if (CurrentCell != null)
                    {
                        if (CurrentCell.Value != null)
                        {
                            if ((CurrentCell as DataGridViewRichTextBox.DataGridViewRichTextBoxCell) != null)
                            {
                                tb.Rtf = origTb.Rtf = CurrentCell.Value.ToString();
                            }
                            else
                            {
                                RichEdit50 re = new RichEdit50();
                                re.Text = CurrentCell.Value.ToString();
                                tb.Rtf = origTb.Rtf = re.Rtf;
                                re.Dispose();
                                re = null;
                            }
                        }
                        fa.SetExpression(tb.Text);
                        fa.ReadOnly = CurrentCell.OwningRow.ReadOnly || CurrentCell.ReadOnly;
                        if (fa.ShowDialog() == DialogResult.OK)
                        {
                            tb.Text = fa.GetFunctionExpression();
                            frmTallySystem.mainFormControl.frmFuncAssistSize = fa.FrmSize;
                            frmTallySystem.mainFormControl.frmFuncAssistFontSize = fa.FontSize;
                            // Only a change in plain text counts; formatting differences alone are
                            // not written back.
                            if (tb.Text != origTb.Text)
                            {
                                if (this.CurrentCell.OwningRow.ReadOnly)
                                {
                                    MessageBox.Show("Contents are read-only and cannot be modified.", "Modify Cell Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                else
                                {
                                    // The placeholder is replaced by a real entry: the current
                                    // cell is cleared so AddNew commits the new entry, then the
                                    // same cell, now on that entry, is made current again.
                                    if (CurrentCell.OwningRow.IsNewRow)
                                    {
                                        int indexRow = CurrentCell.RowIndex;
                                        int indexCol = CurrentCell.ColumnIndex;
                                        this.CurrentCell = null;
                                        ((IBindingList)this.DataSource).AddNew();
                                        this.CurrentCell = this[indexCol, indexRow];
                                    }
                                    if ((CurrentCell as DataGridViewRichTextBox.DataGridViewRichTextBoxCell) != null)
                                    {
                                        CurrentCell.Value = tb.Rtf;
                                    }
                                    else
                                    {
                                        CurrentCell.Value = tb.Text;
                                    }
                                    // For Mono: its grid leaves the old text in an open editor, which EndEdit below would commit over the value.
                                    RefreshEdit();
                                    // The end-edit handler is raised directly because the value
                                    // was set without an edit session.
                                    frmTallySystem.deviceExpGridViewKeyPress(true);
                                    OnCellEndEdit(new DataGridViewCellEventArgs(this.CurrentCell.ColumnIndex, this.CurrentCell.RowIndex));
                                }
                            }
                        }
                    }
                    origTb.Dispose();
                    origTb = null;
                    tb.Dispose();
                    tb = null;
                    fa.Dispose();
                    // An edit left open by the value write is ended so the value is committed.
                    if (this.CurrentCell.IsInEditMode)
                    {
                        this.EndEdit();
                    }
                    MonoFocusAfterDialog();
                }
            }
        }

        /// <summary>
        /// Clears sort glyphs on all dynamic columns, then sorts fixed columns with the built-in
        /// sort and dynamic ones through the helper index, recording which kind was used.
        /// </summary>
        private void SortColumn(DataGridViewColumn columnToSort, ListSortDirection sortDirection)
        {
            if (HasDynamicColumns())
            {
                for (int i = 0; i < DynamicColumnCount; i++)
                {
                    dynamicColumnList[i].Column.HeaderCell.SortGlyphDirection = SortOrder.None;
                }
                if (columnToSort.Index < DynamicColumnIndex)
                {
                    Sort(columnToSort, sortDirection);
                    _isDynamicColumnSorted = false;
                }
                else
                {
                    SortDynamicColumnManually(columnToSort, sortDirection);
                    _sortedDynamicColumnName = columnToSort.Name;
                    _isDynamicColumnSorted = true;
                }
            }
            else
            {
                Sort(columnToSort, sortDirection);
                _isDynamicColumnSorted = false;
            }
        }

        /// <summary>
        /// Writes each entry's helper index from the chosen column's values, sorts the grid on
        /// SortIndexColumn in the requested direction, and shows the direction on the dynamic
        /// column's header. Without SortIndexColumn nothing happens.
        /// </summary>
        public void SortDynamicColumnManually(DataGridViewColumn columnToSort, ListSortDirection sortDirection)
        {
            if (SortIndexColumn != null)
            {
                if (columnToSort.Index >= DynamicColumnIndex)
                {
                    DynamicColumnInfo dci = FindDynamicColumn(Columns[columnToSort.Index]);
                    if (dci != null)
                    {
                        ManuallySortDynamicColumns(dci.Column, sortDirection);
                        Sort(SortIndexColumn, sortDirection);
                        dci.Column.HeaderCell.SortGlyphDirection = (sortDirection == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending);
                        dci.SortDirection = sortDirection;
                    }
                }
            }
        }
        
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            // For Mono: not for a key pressed with Alt (see ProcessKeyEventArgs).
            if (_monoAltKey) { e.Cancel = true; return; }
            // For Mono: deleting the current last row leaves the current cell on the new-row placeholder with no
            // entry (see OnUserAddedRow). Editing it adds the entry, as entering it does; Mono's edit would go on in
            // the placeholder, now below the entry's row, so it is begun again on that row.
            if (Type.GetType("Mono.Runtime") != null && e.RowIndex == ((IList)DataSource).Count)
            {
                OnUserAddedRow(new DataGridViewRowEventArgs(Rows[e.RowIndex]));
                e.Cancel = true;
                BeginEdit(true);
                return;
            }
            // For Mono: only an edit in its row edits that entry. A click on another row's check box begins an edit there
            // (on the release) before the entry's row, left on the press, is dropped (see OnRowLeave).
            _monoFirstEditNewEntry = ((IList)DataSource)[e.RowIndex] == _monoUneditedNewEntry ? _monoUneditedNewEntry : null;
            if (_monoFirstEditNewEntry != null) _monoUneditedNewEntry = null;
            // Records the cell value, row key and row name before the edit so later handlers can
            // compare and restore them, and clears the current cell's selection.
            _originalValue = this[e.ColumnIndex, e.RowIndex].Value;
            _originalPrimaryKey = ((ITableEntry)((IBindingList)DataSource)[e.RowIndex]).PrimaryKey;
            _originalNameKey = ((ITableEntry)((IBindingList)DataSource)[e.RowIndex]).PrimaryName;
            if (CurrentCell != null)
            {
                CurrentCell.Selected = false;
            }
            base.OnCellBeginEdit(e);
            // For Mono: an edit a handler refuses leaves the entry added on entering the new row unedited.
            if (e.Cancel && _monoFirstEditNewEntry != null) _monoUneditedNewEntry = _monoFirstEditNewEntry;
        }

        protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
        {
            // Reset so the next selection change in an editor always triggers a repaint.
            _lastSelectionLength = -1;
            // For Mono: the first edit of the entry added on entering the new row, ended with no value, leaves
            // the entry unedited, as .NET commits no such row; it goes when the row is left (see OnRowLeave).
            if (_monoFirstEditNewEntry != null) _monoUneditedNewEntry = _monoFirstEditNewEntry;
            base.OnCellEndEdit(e);
        }
        protected override void OnCellValidated(DataGridViewCellEventArgs e)
        {
            if (this.CurrentCell != null)
            {
                if (this.ExpressionColumns.Contains(this.CurrentCell.OwningColumn))
                {
                    // If RTF expression, flatten the value...
                    if ((this.CurrentCell as DataGridViewRichTextBox.DataGridViewRichTextBoxCell) != null)
                    {
                        // Flattens an RTF expression: the RTF is loaded, its plain text taken, the
                        // box cleared and the text set back, leaving single-line RTF without
                        // earlier formatting. CellContentOnChange is off during the write so it
                        // skips the key bookkeeping of a user change.
                        RichEdit50 re = new RichEdit50();
                        re.Font = new System.Drawing.Font("Tahoma", 9);
                        re.Multiline = false;
                        if (this.CurrentCell.Value != null)
                        {
                            re.Rtf = this.CurrentCell.Value.ToString();
                            string tmp = re.Text;
                            re.Clear();
                            re.Text = tmp;
                            CellContentOnChange = false;
                            this.CurrentCell.Value = re.Rtf;
                            CellContentOnChange = true;
                        }
                        re.Dispose();
                        re = null;
                    }
                }
            }
            base.OnCellValidated(e);
        }

        // For Mono: on entering the new-row placeholder its grid drops the placeholder and adds the
        // list entry, so the entry's row counts as the new row; every later current-cell move in
        // that row, and the end of its first edit, raise this again and add more entries. As in
        // .NET, add one entry before the placeholder, which stays below it. It also moves there
        // when the program adds the first entry of an empty list, before that entry's row, and
        // when the current last row's entry is removed, before that row goes: none then. Nor when it is
        // entered (Down, a click) from the unedited entry's row just above, which is then dropped: .NET
        // has that row as its only new row.
        protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
        {
            // No entry is added unless the placeholder sits right after the last list entry, so it
            // has none yet, and the last entry is not already the unedited one; the added entry is
            // remembered as unedited until it gets a value.
            if (Type.GetType("Mono.Runtime") != null && DataSource != null)
            {
                CurrencyManager manager = (CurrencyManager)BindingContext[DataSource, DataMember];
                if (NewRowIndex != manager.Count || (manager.Count > 0 && manager.List[manager.Count - 1] == _monoUneditedNewEntry)) return;
                manager.AddNew();
                _monoUneditedNewEntry = manager.Current;
                return;
            }
            base.OnUserAddedRow(e);
        }
        /// <summary>
        /// _monoUneditedNewEntry is the entry added for the placeholder and not yet given a value;
        /// _monoFirstEditNewEntry is that entry while its first edit is open.
        /// </summary>
        object _monoUneditedNewEntry, _monoFirstEditNewEntry;
        // For Mono: .NET drops the entry added on entering the new row when the row is left
        // unedited. Done once the current cell has moved, and only if it left the row (Mono
        // raises RowLeave for every move of the current cell, also within the row).
        protected override void OnRowLeave(DataGridViewCellEventArgs e)
        {
            // The entry is captured and checked again later, so this row's deferred check cannot
            // drop a newer unedited entry.
            object entry = _monoUneditedNewEntry;
            if (entry != null && e.RowIndex < ((IList)DataSource).Count && ((IList)DataSource)[e.RowIndex] == entry)
            {
                // Deferred with BeginInvoke so CurrentCellAddress already shows where the current
                // cell moved.
                BeginInvoke(new MethodInvoker(delegate { if (_monoUneditedNewEntry == entry && CurrentCellAddress.Y != e.RowIndex) DropMonoUneditedNewEntry(); }));
            }
            base.OnRowLeave(e);
        }
        // For Mono: clearing the current cell (as Save does before writing the session) raises
        // RowLeave, whose drop comes after the write; the entry is dropped at once, as .NET does.
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            // A cleared current cell drops the unedited entry at once.
            if (CurrentCell == null) DropMonoUneditedNewEntry();
            base.OnCurrentCellChanged(e);
        }
        void DropMonoUneditedNewEntry()
        {
            // The field is cleared first so events raised by the removal cannot drop it again.
            object entry = _monoUneditedNewEntry;
            _monoUneditedNewEntry = null;
            if (entry == null || DataSource == null) return;
            // As in .NET, the current cell moves from the entry's row to the row above first; with no row above, it
            // is back on the new row once the entry is gone (no current cell left the keys nowhere).
            int onlyRowColumn = CurrentCellAddress.Y == 0 && ((IList)DataSource).IndexOf(entry) == 0 ? CurrentCellAddress.X : -1;
            if (CurrentCellAddress.Y == ((IList)DataSource).IndexOf(entry)) CurrentCell = CurrentCellAddress.Y > 0 ? this[CurrentCellAddress.X, CurrentCellAddress.Y - 1] : null;
            // No user delete: the RowsRemoved handlers find no deleted row, nor that of an earlier Remove Row.
            object lastRowDeleted = _lastRowDeleted;
            _lastRowDeleted = null;
            ((IList)DataSource).Remove(entry);
            _lastRowDeleted = lastRowDeleted;
            if (onlyRowColumn >= 0) CurrentCell = this[onlyRowColumn, NewRowIndex];
        }
        protected override void OnCellEnter(DataGridViewCellEventArgs e)
        {
            // Without a data source the entry is logged and the base handler is skipped.
            if (DataSource == null)
            {
                Utils.WriteErrorLog("Null DataSource found navigating to table", Utils.__FUNCTION__(), Utils.__LINE__());
                return;
            }
            // Entering a cell records its value and row key for later comparison, and clears the
            // range unless a drag is in progress.
            _originalValue = this[e.ColumnIndex, e.RowIndex].Value;
            // For Mono: it adds the list entry for the new-row placeholder just after CellEnter,
            // not before as .NET does, so the entry and its key may not exist yet.
            _originalPrimaryKey = e.RowIndex < ((IBindingList)DataSource).Count ? ((ITableEntry)((IBindingList)DataSource)[e.RowIndex]).PrimaryKey : null;
 
            base.OnCellEnter(e);
            if (_dragSelect == false)
            {
                selectedCellGroupStart = selectedCellGroupEnd = null;
            }
        }

        /// <summary>
        /// Asks whether to delete a row, unless an earlier YesToAll or NoToAll already decides. No
        /// puts _originalValue back in the primary column; yes removes the row's dynamic values,
        /// the entry, and its references from monitor control parameters. The placeholder row is
        /// never deleted and returns NO.
        /// </summary>
        public DeleteStatus DeleteRowConfirm(int rowIndex)
        {
            DeleteStatus dcr = DeleteStatus.NO;

            if (!this.Rows[rowIndex].IsNewRow)
            {
                if (deleteRowDialog.YesToAll)
                {
                    dcr = DeleteStatus.YES_TO_ALL;
                }
                else if (deleteRowDialog.NoToAll)
                {
                    dcr = DeleteStatus.NO_TO_ALL;
                }
                else
                {
                    if (_originalValue != null)
                    {
                        deleteRowDialog.SetRowNameInTitle(_originalValue.ToString());
                    }
                    else
                    {
                        deleteRowDialog.SetRowNameInTitle("");
                    }
                    dcr = (deleteRowDialog.ShowDialog() == DialogResult.Yes ? DeleteStatus.YES : DeleteStatus.NO);
                }

                if (dcr == DeleteStatus.NO || dcr == DeleteStatus.NO_TO_ALL)
                {
                    this[_primaryColumnIndex, rowIndex].Value = _originalValue;
                }
                else 
                {
                    IBindingList bList = (IBindingList)this.DataSource;
                    object item = bList[rowIndex];
                    object rowKey = ((ITableEntry)item).PrimaryKey;
                    // When an edit has already cleared the row's key and the current cell is on
                    // that row, the key captured at the start of the edit is used.
                    if ((rowKey == null || rowKey.ToString() == "") && CurrentCell != null && CurrentCell.RowIndex == rowIndex)
                    {
                        rowKey = _originalPrimaryKey;
                    }

                    // Dynamic values are dropped only with dynamic columns, a known key and a
                    // non-null _originalValue.
                    if (_dynamicColumnIndex >= 0 && _originalValue != null && rowKey != null)
                    {
                        RemoveRowKey(rowKey.ToString());
                    }
                    _lastRowDeleted = bList[rowIndex];
                    // For Mono: it cannot end an edit whose entry is gone, so a row deleted while its cell was being
                    // edited stayed current, and Esc or the next cell threw on it. The edit goes with the row.
                    if (Type.GetType("Mono.Runtime") != null) CancelEdit();
                    // _lastRowDeleted is set before the entry is removed from the bound list.
                    Tables.RemoveAt(bList, rowIndex);
                    // For Mono: it moves the current cell to the next row before the row goes and leaves CurrentCellAddress
                    // there, a row below the cell drawn as current, so Down skipped a row. Setting the same cell again
                    // takes the address from the cell, as .NET leaves the row that took the deleted one's place current.
                    if (Type.GetType("Mono.Runtime") != null && CurrentCell != null) CurrentCell = CurrentCell;
                    frmTallySystem.mainFormControl.RemoveObjectFromMonitorControlParameters(item);
                }
                MonoFocusAfterDialog();
            }
            return dcr;
        }

        // For Mono: a closed dialog gives the focus back to no control (Windows gives it to the grid), and a click
        // on a cell other than the current one does not focus the grid, so the keys typed next were lost. A window
        // manager then activates the main window: Mono selects its active control, the outer split container, again,
        // which leaves the focus on the inner one; with the grid as the active control it stays.
        internal void MonoFocusAfterDialog()
        {
            if (Type.GetType("Mono.Runtime") != null) { Focus(); FindForm().ActiveControl = this; }
        }

        /// <summary>
        /// Clears the duplicate dialog's flags, if the dialog exists.
        /// </summary>
        public void ResetDuplicateDialogFlags()
        {
            if (frmTallySystem.duplicateDialog != null)
            {
                frmTallySystem.duplicateDialog.ResetAllFlags();
            }
        }
        
        /// <summary>
        /// Returns REPLACE or SKIP at once when an apply-to-all flag is set; otherwise shows the
        /// dialog and maps its all variants to REPLACE or SKIP. Any other outcome clears both
        /// apply-to-all flags and returns CANCEL.
        /// </summary>
        public DuplicateDialogResultTypes ShowDuplicateEntryDialog(string key, int currentKeyIdx)
        {
            if ( frmTallySystem.duplicateDialog.ApplyReplaceToAll )
            {
                return DuplicateDialogResultTypes.REPLACE;
            }
            else if ( frmTallySystem.duplicateDialog.ApplySkipToAll)
            {
                return DuplicateDialogResultTypes.SKIP;
            }
            else if (frmTallySystem.duplicateDialog.ShowDialog() == DialogResult.OK )
            {
                DuplicateDialogResultTypes ddrt = frmTallySystem.duplicateDialog.DuplicateDialogResult;
                if (ddrt == DuplicateDialogResultTypes.REPLACE ||
                    ddrt == DuplicateDialogResultTypes.SKIP)
                {
                    return ddrt;
                }
                else if (ddrt == DuplicateDialogResultTypes.REPLACE_ALL)
                {
                    return DuplicateDialogResultTypes.REPLACE;
                }
                else if (ddrt == DuplicateDialogResultTypes.SKIP_ALL)
                {
                    return DuplicateDialogResultTypes.SKIP;
                }
            }
            frmTallySystem.duplicateDialog.ApplyReplaceToAll = false;
            frmTallySystem.duplicateDialog.ApplySkipToAll = false;
            return DuplicateDialogResultTypes.CANCEL;
        }

        /// <summary>
        /// Moves a row's entry in primaryKeyHashTable from its old key to its new one. With an old
        /// key, the new key is stored whenever it is not null; without one, only a non-empty new
        /// key is stored.
        /// </summary>
        public void UpdatePrimaryKeyHashtable(object rowKey, object newRowKey, DataGridViewCellEventArgs e)
        {
            if (primaryKeyHashTable != null)
            {
                if (rowKey != null)
                {
                    primaryKeyHashTable.Remove(rowKey.ToString());
                    if (newRowKey != null)
                    {
                        primaryKeyHashTable[newRowKey.ToString()] = ((IBindingList)DataSource)[e.RowIndex];
                    }
                }
                else if (newRowKey != null && !string.IsNullOrEmpty(newRowKey.ToString()))
                {
                    primaryKeyHashTable[newRowKey.ToString()] = ((IBindingList)DataSource)[e.RowIndex];
                }
            }
        }

        /// <summary>
        /// Same move for nameKeyHashTable, storing a Tables.NameKey holding the name, no owner and
        /// the row's entry.
        /// </summary>
        public void UpdateNameKeyHashtable(object rowKey, object newRowKey, DataGridViewCellEventArgs e)
        {
            if (nameKeyHashTable != null)
            {
                if (rowKey != null)
                {
                    nameKeyHashTable.Remove(rowKey.ToString());
                    if (newRowKey != null)
                    {
                        Tables.NameKey nameKey = new Tables.NameKey();
                        nameKey.Name = newRowKey.ToString();
                        nameKey.OwnerID = null;
                        nameKey.Entry = ((IBindingList)DataSource)[e.RowIndex];
                        nameKeyHashTable[newRowKey.ToString()] = nameKey;
                    }
                }
                else if (newRowKey != null && !string.IsNullOrEmpty(newRowKey.ToString()))
                {
                    Tables.NameKey nameKey = new Tables.NameKey();
                    nameKey.Name = newRowKey.ToString();
                    nameKey.OwnerID = null;
                    nameKey.Entry = ((IBindingList)DataSource)[e.RowIndex];
                    nameKeyHashTable[newRowKey.ToString()] = nameKey;
                }
            }
        }

        /// <summary>
        /// Keeps row keys, hashes and dynamic values in step with a changed cell; the bookkeeping
        /// and the base event run only while CellContentOnChange is set, with the tree frozen
        /// around the base event.
        /// </summary>
        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            // For Mono: a value given without an edit (as the I/O list gives it) to the entry added on
            // entering the new row keeps that entry, as an edit does (see OnRowLeave). Mono raises this also
            // for an edit ended with nothing typed, with an empty value, which keeps none (see OnCellEndEdit).
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !string.IsNullOrEmpty(Convert.ToString(this[e.ColumnIndex, e.RowIndex].Value)))
                _monoUneditedNewEntry = _monoFirstEditNewEntry = null;
            // Nor is that edit's empty value a value typed, in any cell: .NET changes no value, so it names no row.
            else if (_monoFirstEditNewEntry != null && this[e.ColumnIndex, e.RowIndex].IsInEditMode && ((IList)DataSource)[e.RowIndex] == _monoFirstEditNewEntry)
                return;
            // For Mono: its combo cell commits the picked item's shown text; .NET commits the item's ValueMember value.
            ComboBox cb = this.EditingControl as ComboBox;
            // When the combo has a ValueMember and the cell does not hold the selected value yet,
            // the selected value is written straight into the bound property through its
            // PropertyDescriptor.
            if (cb != null && e.RowIndex == this.CurrentCell.RowIndex && e.ColumnIndex == this.CurrentCell.ColumnIndex && cb.SelectedIndex >= 0 && !string.IsNullOrEmpty(cb.ValueMember) && this.CurrentCell.IsInEditMode && !Equals(cb.SelectedValue, this.CurrentCell.Value))
                TypeDescriptor.GetProperties(this.CurrentRow.DataBoundItem)[this.CurrentCell.OwningColumn.DataPropertyName]?.SetValue(this.CurrentRow.DataBoundItem, cb.SelectedValue);
            if (CellContentOnChange == true)
            {
                if (e.RowIndex >= 0)
                {
                    // Clearing the delete column's cell outside edit mode asks to delete the row.
                    // The base event is raised and the method returns, skipping the key
                    // bookkeeping for a row that may be gone.
                    if (e.ColumnIndex == DeleteColumnIndex && this[e.ColumnIndex, e.RowIndex].Value == null &&
                        this[e.ColumnIndex, e.RowIndex].IsInEditMode == false)
                    {
                        // Did we check yes or yes to all to have deleted the row ?
                        DeleteStatus oldvalue = DeleteRowConfirm(e.RowIndex);
                        if (oldvalue == DeleteStatus.YES || oldvalue == DeleteStatus.YES_TO_ALL)
                        {
                            frmTallySystem.SetModifiedSession(true);
                        }
                        deleteRowDialog.ResetAllFlags();
                        base.OnCellValueChanged(e);
                        return;
                    }
                    else
                    {
                        // A key change moves the row's values, hash entries and key index from the
                        // key captured at edit start to the new one: renaming R1 to R2 maps R2 to
                        // the row and removes R1.
                        if (e.ColumnIndex == PrimaryColumnIndex)
                        {
                            object oldKey = OriginalPrimaryKey;
                            object oldName = OriginalNameKey;
                            object newKey = ((ITableEntry)((IBindingList)DataSource)[e.RowIndex]).PrimaryKey;
                            object newName = ((ITableEntry)((IBindingList)DataSource)[e.RowIndex]).PrimaryName;

                            if (_dynamicColumnIndex >= 0 && oldKey != null)
                            {
                                multiKeyTable.RenameRowKey(oldKey.ToString(), newKey.ToString());
                                valueLevelHashTable.RenameLevel3Key(oldKey.ToString(), newKey.ToString());
                            }
                            UpdatePrimaryKeyHashtable(oldKey, newKey, e);
                            UpdateNameKeyHashtable(oldName, newName, e);
                            
                            if (oldKey == null)
                            {
                                if (newKey != null)
                                {
                                    keyIndexHashTable[newKey.ToString()] = e.RowIndex;
                                }
                            }
                            else
                            {
                                if (newKey != null)
                                {
                                    keyIndexHashTable[newKey.ToString()] = e.RowIndex;
                                }
                                if (oldKey.ToString() != "")
                                {
                                    keyIndexHashTable.Remove(oldKey.ToString());
                                }
                            }
                        }
                        else // A change to any of the non(multikey specific) column values...
                        {
                            // Other columns on real rows: a row getting a value while its key is
                            // empty first gets a generated key registered in both hashes; then a
                            // dynamic value is stored, or removed from the tables when cleared.
                            if (!Rows[e.RowIndex].IsNewRow)
                            {
                                object rowKey = ((ITableEntry)((IBindingList)DataSource)[e.RowIndex]).PrimaryKey;
                                object rowName = ((ITableEntry)((IBindingList)DataSource)[e.RowIndex]).PrimaryName;

                                if (this[e.ColumnIndex, e.RowIndex].Value != null)
                                {
                                    if (this[_primaryColumnIndex, e.RowIndex].Value == null ||
                                                           this[_primaryColumnIndex, e.RowIndex].Value.ToString() == "")
                                    {
                                        // The generated key follows the row above (see
                                        // GetNextRowSequence); rowKey takes it so the dynamic
                                        // store below uses it.
                                        this[_primaryColumnIndex, e.RowIndex].Value = rowKey = GetNextRowSequence(e.RowIndex);
                                        rowName = ((ITableEntry)((IBindingList)DataSource)[e.RowIndex]).PrimaryName;
                                        if (primaryKeyHashTable != null)
                                        {
                                            primaryKeyHashTable[rowKey.ToString()] = ((IBindingList)DataSource)[e.RowIndex];
                                        }
                                        if (nameKeyHashTable != null)
                                        {
                                            Tables.NameKey nameKey = new Tables.NameKey();
                                            nameKey.Name = rowName.ToString();
                                            nameKey.OwnerID = null;
                                            nameKey.Entry = ((IBindingList)DataSource)[e.RowIndex];
                                            nameKeyHashTable[rowName.ToString()] = nameKey;
                                        }
                                    }
                                    if (_dynamicColumnIndex >= 0 && e.ColumnIndex >= _dynamicColumnIndex)
                                    {
                                        AddKeyValue(rowKey.ToString(), Columns[e.ColumnIndex].Name, this[e.ColumnIndex, e.RowIndex].Value);
                                    }
                                }
                                else
                                {
                                    if (_dynamicColumnIndex >= 0 && e.ColumnIndex >= _dynamicColumnIndex)
                                    {
                                        RemoveValue(rowKey.ToString(), Columns[e.ColumnIndex].Name);
                                    }
                                }
                            }
                        }
                    }
                }
                // For Mono: as in UpdateTreeList, for the tree updates of a rename (a renamed row's node removed).
                TreeView tree = ParentTreeListNode?.TreeView;
                tree?.BeginUpdate();
                try
                {
                    base.OnCellValueChanged(e);
                }
                finally
                {
                    tree?.EndUpdate();
                }
            }
        }
        // For Mono: its grid begins an edit on a key message its cell takes (KeyEntersEditMode), Alt held or not; .NET's
        // cells leave a letter with Alt to the menu. An edit begun while a key with Alt is handled is refused (see OnCellBeginEdit).
        bool _monoAltKey;
        protected override bool ProcessKeyEventArgs(ref System.Windows.Forms.Message m)
        {
            // Set only while base key processing runs; finally clears it even if that throws.
            _monoAltKey = Type.GetType("Mono.Runtime") != null && (ModifierKeys & Keys.Alt) == Keys.Alt;
            try { return base.ProcessKeyEventArgs(ref m); }
            finally { _monoAltKey = false; }
        }
        /// <summary>
        /// Base handling runs only with a current cell, and oldCurrCell keeps where it was before
        /// the base moved it. Keys without Ctrl or Shift clear the column selection. Arrow and page
        /// keys with Shift extend the range from its anchor; without Shift, a multi-cell range
        /// moves the current cell from the range's end instead, and the range collapses to the
        /// current cell.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            DataGridViewCell oldCurrCell = null;
            if (this.CurrentCell != null)
            {
                oldCurrCell = this.CurrentCell;
                base.OnKeyDown(e);
            }
            if ((e.Modifiers & Keys.Control) != Keys.Control && (e.Modifiers & Keys.Shift) != Keys.Shift)
            {
                if (_selectedColumnIndex != -1)
                {
                    _selectedColumnIndex = -1;
                    Invalidate();
                }
            }

            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up ||
                e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||
                e.KeyCode == Keys.PageDown || e.KeyCode == Keys.PageUp)
            {
                if (e.Shift == true && this.CurrentCell != null)
                {
                    if (_dragStartPaintingCell == null)
                    {
                        _dragStartPaintingCell = oldCurrCell;
                    }
                    _dragEndPaintingCell = CurrentCell;
                    selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                    selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                    Invalidate();
                }
                else
                {            
                    if (_dragStartPaintingCell != null && _dragEndPaintingCell != null)
                    {
                        // Modify to only do this if selected cell range is defined (i.e. start and end cells are defined...)
                        // For Mono: not a range left on a deleted row (see OnPaint).
                        if (_dragStartPaintingCell.RowIndex >= 0 && _dragEndPaintingCell.RowIndex >= 0 &&
                            _dragStartPaintingCell.DataGridView != null && _dragEndPaintingCell.DataGridView != null &&
                            _dragStartPaintingCell != _dragEndPaintingCell)
                        {
                            // Row moves clamp at the ends: Down on the last row stays, and
                            // PageDown from row 95 with 20 rows shown and 100 rows goes to 99.
                            if (e.KeyCode == Keys.Down)
                            {
                                CurrentCell = this[_dragEndPaintingCell.ColumnIndex, _dragEndPaintingCell.RowIndex + 1 >= this.RowCount ? _dragEndPaintingCell.RowIndex : _dragEndPaintingCell.RowIndex + 1];
                            }
                            else if (e.KeyCode == Keys.Up)
                            {
                                CurrentCell = this[_dragEndPaintingCell.ColumnIndex, _dragEndPaintingCell.RowIndex - 1 < 0 ? 0 : _dragEndPaintingCell.RowIndex - 1];
                            }
                            else if (e.KeyCode == Keys.PageDown)
                            {
                                CurrentCell = this[_dragEndPaintingCell.ColumnIndex, _dragEndPaintingCell.RowIndex + DisplayedRowCount(false) >= this.RowCount ? this.RowCount - 1 : _dragEndPaintingCell.RowIndex + DisplayedRowCount(false)];
                            }
                            else if (e.KeyCode == Keys.PageUp)
                            {
                                CurrentCell = this[_dragEndPaintingCell.ColumnIndex, _dragEndPaintingCell.RowIndex - DisplayedRowCount(false) < 0 ? 0 : _dragEndPaintingCell.RowIndex - DisplayedRowCount(false)];
                            }
                            else if (e.KeyCode == Keys.Left)
                            {
                                // Left and Right step by display position through the map, so
                                // hidden columns are skipped, and stay put at the first or last
                                // displayed column.
                                int displayColumnIndex = _mappedColumn[_dragEndPaintingCell.ColumnIndex];
                                int colIndex;
                                if (displayColumnIndex - 1 < 0)
                                {
                                    colIndex = _mappedColumn.ToIdx(displayColumnIndex);
                                }
                                else
                                {
                                    colIndex = _mappedColumn.ToIdx(displayColumnIndex - 1);
                                }
                                CurrentCell = this[colIndex, _dragEndPaintingCell.RowIndex];
                            }
                            else if (e.KeyCode == Keys.Right)
                            {
                                int displayColumnIndex = _mappedColumn[_dragEndPaintingCell.ColumnIndex];                                
                                int colIndex;
                                if (displayColumnIndex + 1 < _mappedColumn.Map.Count)
                                {
                                    colIndex = _mappedColumn.ToIdx(displayColumnIndex + 1);
                                }
                                else
                                {
                                    colIndex = _mappedColumn.ToIdx(displayColumnIndex);
                                }
                                CurrentCell = this[colIndex, _dragEndPaintingCell.RowIndex];
                            }
                            if (e.Shift == true)
                            {
                                _dragEndPaintingCell = CurrentCell;
                            }
                            else
                            {
                                _dragStartPaintingCell = _dragEndPaintingCell = null;
                            }
                            Invalidate();
                        }
                    }
                    if (e.Shift == true)
                    {
                        selectedCellGroupStart = TopLeftRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                        selectedCellGroupEnd = BottomRightRegion(_dragStartPaintingCell, _dragEndPaintingCell);
                    }
                    else
                    {
                        _dragStartPaintingCell = _dragEndPaintingCell = null;
                        selectedCellGroupStart = selectedCellGroupEnd = CurrentCell;
                    }
                }
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // The Apps key opens the context menu at the bottom-right corner of the current cell,
            // with no mouse event.
            if (e.KeyCode == Keys.Apps && this.CurrentCell != null)
            {
                Rectangle rect = GetCellDisplayRectangle(this.CurrentCell.ColumnIndex, this.CurrentCell.RowIndex, true);
                ShowRightClickMenu(new Point(rect.X + rect.Width - 1, rect.Y + rect.Height - 1), null);
            }
        }

        /// <summary>
        /// Inserts a new entry at rowIndex, created from the type of the list's first entry through
        /// its assembly, which needs a public parameterless constructor; the list must hold at
        /// least one entry.
        /// </summary>
        public void InsertNewRow(int rowIndex)
        {
            IBindingList bList = (IBindingList)DataSource;
            Type rowType = ((IList)DataSource)[0].GetType();
            object newRow = rowType.Assembly.CreateInstance(rowType.FullName);
            // For Mono: its grid ends an open edit only after the insert has moved the current row down, so the
            // edited text went to the new row instead. The edit is ended first, as .NET keeps it on its own row.
            if (Type.GetType("Mono.Runtime") != null) EndEdit();
            bList.Insert(rowIndex, newRow);
        }

        /// <summary>
        /// Opens the command window centred on the main form for a text-box cell, seeded with its
        /// value. On OK the returned lines are pasted from the current cell downward and the
        /// selection moves down by the number pasted, so 3 lines from row 4 select row 7.
        /// </summary>
        public void ShowCommandWindow()
        {
            frmCmdLine cmdLine = new frmCmdLine();
            cmdLine.Left = (frmTallySystem.mainFormControl.Width - cmdLine.Width) / 2;
            cmdLine.Top = (frmTallySystem.mainFormControl.Height - cmdLine.Height) / 2;
            if (CurrentCell != null)
            {
                int rowIndex = CurrentCell.RowIndex;
                int colIndex = CurrentCell.ColumnIndex;
                int rv = 0;
                if (this[colIndex, rowIndex].EditType == typeof(DataGridViewTextBoxEditingControl))
                {
                    if (this[colIndex, rowIndex].Value != null)
                    {
                        cmdLine.SetCurrentCommand(this[colIndex, rowIndex].Value.ToString());
                    }
                    if (cmdLine.ShowDialog() == DialogResult.OK)
                    {
                        if (cmdLine.commandResult != null)
                        {
                            rv = PasteStringArrayToGrid(cmdLine.commandResult, rowIndex, colIndex);
                        }
                        if (rv > 0)
                        {
                            this[colIndex, rowIndex].Selected = false;
                            this[colIndex, rowIndex + rv].Selected = true;
                        }
                    }
                    MonoFocusAfterDialog();
                }
            }
        }
        /// <summary>
        /// Fills the current cell from the cell above passed through Utils.TextSequenceIncrement
        /// (combo values are copied unchanged), then moves down one row; a row above is needed. The
        /// empty-rows mode only moves down. On the placeholder, the row above is made current,
        /// AddNew adds an entry, and the current cell returns so a real row exists to write into.
        /// </summary>
        private void ReplicateRow()
        {
            // For Mono: its grid commits an open editor's old text over the value set below as the current cell
            // moves down, so the row was left empty. The edit is ended first, as Insert > Row does.
            if (Type.GetType("Mono.Runtime") != null) EndEdit();
            if (CurrentCell != null)
            {
                int rowIndex = CurrentCell.RowIndex;
                int colIndex = CurrentCell.ColumnIndex;
                if (rowIndex > 0)
                {
                    if (!this[colIndex, rowIndex].ReadOnly && 
                         this[colIndex, rowIndex - 1].Value != null && 
                         this[colIndex, rowIndex - 1].Value.ToString() != "" &&
                        !_isReplicateEmptyRows)
                    {
                        if (CurrentRow.IsNewRow)
                        {
                            this.CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex - 1];
                            ((IBindingList)DataSource).AddNew();
                            this.CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex + 1];
                        }

                        if (this.Columns[colIndex].GetType() == typeof(DataGridViewComboBoxColumn))
                        {
                            // Handle this type of column differently...
                            this[colIndex, rowIndex].Value = this[colIndex, rowIndex - 1].Value;
                        }
                        else if (ExpressionColumns.Contains(this.Columns[colIndex]) && 
                                 this.Columns[colIndex] as DataGridViewRichTextBox.DataGridViewRichTextBoxColumn != null)
                        {
                            // Replicate a "cleaned" version of the RTF expression...
                            RichEdit50 re = new RichEdit50();
                            re.Font = new System.Drawing.Font("Tahoma", 9);
                            re.Multiline = false;
                            // RTF expressions are incremented as plain text and wrapped back into
                            // single-line RTF.
                            re.Rtf = this[colIndex, rowIndex - 1].Value.ToString();
                            re.Text = Utils.TextSequenceIncrement(re.Text);
                            this[colIndex, rowIndex].Value = re.Rtf;
                            re.Font.Dispose();
                            re.Dispose();
                        }
                        else
                        {
                            this[colIndex, rowIndex].Value = Utils.TextSequenceIncrement(this[colIndex, rowIndex - 1].Value.ToString());
                        }
                        try
                        {
                            this.CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex + 1];
                        }
                        catch
                        {
                            // Attempting to navigate below the row boundary
                            // will cause an exception to be thrown.
                        }
                    }
                    else if (!this[colIndex, rowIndex].ReadOnly && _isReplicateEmptyRows == true)
                    {
                        try
                        {
                            if (CurrentRow.IsNewRow)
                            {
                                this.CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex - 1];
                                ((IBindingList)DataSource).AddNew();
                                this.CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex + 1];
                            }

                            this.CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex + 1];
                        }
                        catch
                        {
                            // Attempting to navigate below the row boundary
                            // will cause an exception to be thrown.
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// In an expression column each dirty change is committed at once, so the cell value
        /// follows each keystroke, and brace matching is redrawn in the editor when the text is not
        /// empty.
        /// </summary>
        protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
        {
            frmTallySystem.frmTallySystemBreakpoint();
            base.OnCurrentCellDirtyStateChanged(e);

            if (this.CurrentCell != null)
            {
                if (this.ExpressionColumns.Contains(this.CurrentCell.OwningColumn))
                {
                    this.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    if (this.CurrentCell.EditedFormattedValue != null)
                    {
                        if (this.CurrentCell.EditedFormattedValue.ToString() != "")
                        {
                            FunctionAssist.UpdateRTFExpressionBraceMatch((RichTextBox)this.EditingControl, FunctionAssist.CursorPreprocess.NONE, this);
                            this.EditingControl.Invalidate(true);
                            this.EditingControl.Update();
                        }
                    }
                }
            }
        }

        private void funcAssist_Activated(object sender, EventArgs e)
        {
            frmTallySystem.mainFormControl.Activate();
        }
     
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            // Header cells (index -1) skip even the base call, so CellPainting handlers never see
            // them. Combo cells are painted here: border and content background by the grid, then
            // a text area 19 pixels narrower than the cell for the drop-down button (a 100 by 22
            // cell at the origin fills 1, 1, 81, 19), with text centred vertically.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // If the cell is a comboBoxCell handle the paint
                if (Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewComboBoxCell)
                {
                    DataGridViewComboBoxCell comboCell = Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewComboBoxCell;

                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Border);
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.ContentBackground);

                    Brush brush;
                    Brush bgBrush;

                    if (comboCell.ReadOnly == true)
                    {
                        brush = new SolidBrush(Color.DimGray);
                        bgBrush = new SolidBrush(Color.FromArgb(38, 42, 47));
                    }
                    else
                    {
                        brush = new SolidBrush(this.DefaultCellStyle.ForeColor);
                        // Read-only combos are drawn dim; others use the rows' default background
                        // on even rows and the alternating one on odd rows.
                        bgBrush = new SolidBrush((e.RowIndex % 2 == 0) ? this.RowsDefaultCellStyle.BackColor : this.AlternatingRowsDefaultCellStyle.BackColor);
                    }
                    using (StringFormat fmt = new StringFormat())
                    {
                        // The rectangle is reduced in size to leave room for the drop-down button.
                        Rectangle rc = new Rectangle(e.CellBounds.X + 1, e.CellBounds.Y + 1, e.CellBounds.Width - 19, e.CellBounds.Height - 3);
                        fmt.LineAlignment = StringAlignment.Center;

                        e.Graphics.FillRectangle(bgBrush, rc);
                        e.Graphics.DrawString(comboCell.FormattedValue.ToString(), e.CellStyle.Font, brush, rc, fmt);
                    }
                    bgBrush.Dispose();
                    brush.Dispose();

                    e.Paint(e.ClipBounds, DataGridViewPaintParts.ErrorIcon);
                    e.Paint(e.ClipBounds, DataGridViewPaintParts.Focus);
                    
                    // Handled stops the default paint; it is set before the base call so handlers
                    // see it.
                    e.Handled = true;
                }
                base.OnCellPainting(e);
            }
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            // Prepares each editor as it appears: combo boxes get a private binding context, the
            // cell's value, owner drawing and a drop-down colour handler; expression editors get a
            // selection handler and select their text.
            if (e.Control is DataGridViewComboBoxEditingControl)
            {
                ComboBox cb = e.Control as ComboBox;
                if (cb != null)
                {
                    // Removing before adding keeps one subscription, since the grid reuses the
                    // same editing control for later edits.
                    cb.DropDown -= new EventHandler(this.DynamicTableGridView_DropDown);
                    cb.DropDown += new EventHandler(this.DynamicTableGridView_DropDown);
                    // For Mono: a bound combo box reads its DisplayMember with the property of the first item's type, which throws on
                    // items of other types (the tally map input styles mix UMD, LED and output control styles); bound to a typed array, it reads it as .NET does.
                    if (cb.DataSource is List<ControlExpression>) cb.DataSource = ((List<ControlExpression>)cb.DataSource).ToArray();
                    // For Mono: its bound editing combo shows the list's current item, not the cell's value as .NET's does (the value set below replaced the cell's,
                    // and an empty cell took the list's item). Each combo opens on a binding of its own, an empty cell's with none chosen: Mono moves a list position
                    // shared with the grid's earlier editing combos, which follow it (a port's Protocol handler then reset that port's comm settings).
                    object value = this.CurrentCell.Value;
                    cb.BindingContext = new BindingContext();
                    if (value != null && value.ToString() != "")
                    {
                        // With no ValueMember the item is chosen by text, otherwise by value; an
                        // empty cell selects nothing.
                        if (string.IsNullOrEmpty(cb.ValueMember)) cb.Text = value.ToString(); else cb.SelectedValue = value;
                    }
                    else
                    {
                        cb.SelectedIndex = -1;
                    }
                    // With text shown, a placeholder row is first made a real entry, then the cell
                    // gets the selected item, or its display text when the bound property is a
                    // string.
                    if (!string.IsNullOrEmpty(e.Control.Text))
                    {
                        int rowIndex = this.CurrentCell.RowIndex;
                        int colIndex = this.CurrentCell.ColumnIndex;
                        if (this.Rows[rowIndex].IsNewRow)
                        {
                            this.CurrentCell = null;
                            ((IBindingList)this.DataSource).AddNew();
                            this.CurrentCell = this[colIndex, rowIndex];
                        }
                        object item = ((DataGridViewComboBoxEditingControl)e.Control).SelectedItem;
                        // For Mono: its grid does not convert the item for a string-typed bound property as .NET does.
                        PropertyDescriptor prop = TypeDescriptor.GetProperties(this.CurrentRow.DataBoundItem)[this.CurrentCell.OwningColumn.DataPropertyName];
                        this.CurrentCell.Value = item != null && prop != null && prop.PropertyType == typeof(string) ? cb.GetItemText(item) : item;
                    }
                    // Items are owner drawn by cb_DrawItem, whose handler is reattached once in
                    // the same way as DropDown.
                    cb.DrawMode = DrawMode.OwnerDrawFixed;
                    cb.DrawItem -= new DrawItemEventHandler(this.cb_DrawItem);
                    cb.DrawItem += new DrawItemEventHandler(this.cb_DrawItem);
                }
            }
            else if (e.Control is DataGridViewRichTextBox.DataGridViewRichTextBoxEditingControl)
            {
                // Expression editors get one SelectionChanged subscription and open with all text
                // selected.
                RichTextBox tb = (RichTextBox)e.Control;
                tb.SelectionChanged -= new EventHandler(this.tb_SelectionChanged);
                tb.SelectionChanged += new EventHandler(this.tb_SelectionChanged);

                if (tb.Text.Length > 0)
                {
                    tb.SelectAll();
                }
            }
            base.OnEditingControlShowing(e);
        }

        /// <summary>
        /// Draws combo items white on dark, lighter when selected; index -1 (no item) gets only the
        /// background.
        /// </summary>
        private void cb_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            Brush brush;
            Brush fbrush;
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                brush = new SolidBrush(Color.FromArgb(67, 74, 86));
                fbrush = new SolidBrush(Color.White);
            }
            else
            {
                brush = new SolidBrush(Color.FromArgb(34, 38, 43));
                fbrush = new SolidBrush(Color.White);
            }
            e.Graphics.FillRectangle(brush, new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            if (e.Index >= 0)
            {
                string text = cb.GetItemText(cb.Items[e.Index]);
                e.Graphics.DrawString(text, e.Font, fbrush, e.Bounds);
            }
            fbrush.Dispose();
            brush.Dispose();
        }

        /// <summary>
        /// Repaints the whole grid synchronously, only when the selection length differs from the
        /// last repaint, which limits how often the full refresh runs.
        /// </summary>
        private void tb_SelectionChanged(object sender, EventArgs e)
        {
            RichTextBox rtb = (RichTextBox)this.EditingControl;
            if (_lastSelectionLength != rtb.SelectionLength)
            {
                Refresh();
                _lastSelectionLength = rtb.SelectionLength;
            }
        }

        /// <summary>
        /// An open drop-down gives the editing combo the system window colour.
        /// </summary>
        private void DynamicTableGridView_DropDown(object sender, EventArgs e)
        {
            ((DataGridViewComboBoxEditingControl)sender).BackColor = Color.FromKnownColor(KnownColor.Window);
        }

        /// <summary>
        /// After a sort the tree is rebuilt, each row revalidated and recoloured, and the session
        /// marked modified, before the Sorted event is raised.
        /// </summary>
        protected override void OnSorted(EventArgs e)
        {
            ClearAndUpdateTreeListOnSort();

            for (int i = 0; i < ((IList)DataSource).Count; i++)
            {
                if (PassiveValidateRow != null)
                {
                    PassiveValidateRow(this, i);
                }
                if (UpdateCellColourInRow != null)
                {
                    UpdateCellColourInRow(((IList)DataSource)[i],i);
                }
            }
            frmTallySystem.SetModifiedSession(true);
            base.OnSorted(e);
        }

        /// <summary>
        /// Clears the tree nodes that mirror this grid, by a rule that depends on which grid this
        /// is, then runs the tree callbacks to rebuild them; nothing happens without a data source.
        /// </summary>
        public void ClearAndUpdateTreeListOnSort()
        {
            if (DataSource == null)
            {
                return;
            }
            TreeNode tn = null;
            if (ParentTreeListNode != null)
            {
                // For these grids only the grandchildren go; the row nodes stay.
                if (this == frmTallySystem.GetGridView(GridType.PARALLEL_DEVICE_INTERFACE) ||
                    this == frmTallySystem.GetGridView(GridType.GPI_OUTPUT))
                {
                    for (int i = 0; i < ParentTreeListNode.Nodes.Count; i++)
                    {
                        if (ParentTreeListNode.Nodes[i] != null)
                        {
                            ParentTreeListNode.Nodes[i].Nodes.Clear();
                        }
                    }
                }
                else if (this == frmTallySystem.GetGridView(GridType.SIGNALS) ||
                         this == frmTallySystem.GetGridView(GridType.SOURCE))
                {
                    // Rows moved, so dynamic cells are also flagged for refill on the next paint.
                    ParentTreeListNode.Nodes.Clear();
                    SetPendingDynamicColumnValueUpdate(true);
                }
                else if (this == frmTallySystem.GetGridView(GridType.TALLY_AREA))
                {
                    // The first entry's tally area picks the singleCRNode branch for legacy areas
                    // and multiCRNode otherwise; that area's header nodes are removed from the
                    // layout tree before its children are cleared and rebuilt.
                    if (((IList)DataSource).Count > 0)
                    {
                        TallyArea ta = ((TallyAreaEntry)((IList)DataSource)[0]).TallyArea;
                        if (Tables.legacyTallyAreaList.Contains(ta))
                        {
                            tn = ParentTreeListNode.Parent.Nodes["singleCRNode"];
                        }
                        else
                        {
                            tn = ParentTreeListNode.Parent.Nodes["multiCRNode"];
                        }

                        for (int i = 0; i < tn.Nodes.Count; i++)
                        {
                            if (tn.Nodes[i] != null && tn.Nodes[i].Text == ta.Name)
                            {
                                for (int j = 0; j < tn.Nodes[i].Nodes.Count; j++)
                                {
                                    frmTallySystem.GetTreeView(TreeListType.LAYOUT).RemoveHeaderNode(tn.Nodes[i].Nodes[j]);
                                }
                                tn.Nodes[i].Nodes.Clear();
                            }
                        }

                        frmTallySystem.mainFormControl.UpdateTreeListTallyTypesForTallyArea(ta);
                        frmTallySystem.mainFormControl.UpdateTallyAreaDynamicColumns(this, ta);
                    }
                }
                else if (this == frmTallySystem.GetGridView(GridType.MONITOR_WALL))
                {
                    // Tally map lists clear their node and every input node, then rebuild the maps
                    // and each map's inputs.
                    if (DataSource is SortableBindingList<TallyMap>)
                    {
                        if (((IList)DataSource).Count > 0)
                        {
                            ParentTreeListNode.Nodes.Clear();
                            tn = frmTallySystem.GetTreeView(TreeListType.LAYOUT).Nodes["tallyMapsInputNode"];
                            for (int i = 0; i < tn.Nodes.Count; i++)
                            {
                                if (tn.Nodes[i] != null)
                                {
                                    frmTallySystem.GetTreeView(TreeListType.LAYOUT).RemoveHeaderNode(tn.Nodes[i]);
                                }
                            }
                            tn.Nodes.Clear();
                            frmTallySystem.mainFormControl.UpdateTreeListTallyMaps();
                            for (int i = 0; i < ((IList)DataSource).Count; i++)
                            {
                                TallyMap tm = (TallyMap)((IList)DataSource)[i];
                                frmTallySystem.mainFormControl.UpdateTreeListTallyMapInputs(tm);
                            }
                        }
                    }
                    else
                    {
                        ParentTreeListNode.Nodes.Clear();
                    }
                }
                else if (this == frmTallySystem.GetGridView(GridType.TALLY_MAP_INPUTS))
                {
                    ParentTreeListNode.Nodes.Clear();
                    if (DataSource is SortableBindingList<TallyMapInput> && ((IList)DataSource).Count > 0)
                    {
                        TallyMap tm = ((TallyMapInput)((IList)DataSource)[0]).TallyMap;
                        frmTallySystem.mainFormControl.UpdateTreeListTallyMapInputs(tm);
                    }
                }
                else if (this == frmTallySystem.GetGridView(GridType.RCP_BUTTON_GROUPS))
                {
                    ParentTreeListNode.Nodes.Clear();

                    tn = frmTallySystem.GetTreeView(TreeListType.LAYOUT).Nodes["RCPGroupPropNode"];
                    for (int i = 0; i < tn.Nodes.Count; i++)
                    {
                        if (tn.Nodes[i] != null)
                        {
                            frmTallySystem.GetTreeView(TreeListType.LAYOUT).RemoveHeaderNode(tn.Nodes[i]);
                        }
                    }
                    tn.Nodes.Clear();
                }
                else if (this == frmTallySystem.GetGridView(GridType.LCP_PROFILE_SETUP))
                {
                    // Do nothing...
                }
                else
                {
                    ParentTreeListNode.Nodes.Clear();
                }
            }
            UpdateTreeList();
        }

        /// <summary>
        /// Replicates into the current cell, or, with no current cell but a range, into each
        /// visible column of the range from its top row, calling ReplicateRow once per range row as
        /// each call moves the current cell down one. The anchor must be below row 0, and rowStart
        /// and rowEnd are read before the loop changes the current cell.
        /// </summary>
        public void SingleRowReplication()
        {
            DataGridViewCell currentRow;
            if (CurrentCell != null)
            {
                currentRow = CurrentCell;
            }
            else if (selectedCellGroupStart != null && selectedCellGroupEnd != null)
            {
                currentRow = selectedCellGroupStart;
            }
            else
            {
                return;
            }
            if (currentRow.RowIndex > 0)
            {
                if (CurrentCell != null)
                {
                    ReplicateRow();
                }
                else
                {
                    int rowStart, rowEnd;
                    rowStart = selectedCellGroupStart.RowIndex;
                    rowEnd = selectedCellGroupEnd.RowIndex;
                    for (int colIndex = selectedCellGroupStart.ColumnIndex; colIndex <= selectedCellGroupEnd.ColumnIndex; colIndex++)
                    {
                        if (Columns[colIndex].Visible)
                        {
                            CurrentCell = this[colIndex, selectedCellGroupStart.RowIndex];
                            for (int rowIndex = rowStart; rowIndex <= rowEnd; rowIndex++)
                            {
                                ReplicateRow();
                            }
                        }
                    }
                    CurrentCell = null;
                }
            }
        }

        /// <summary>
        /// Like SingleRowReplication, except that with a current cell it asks how many rows to fill
        /// and replicates that many times, so "3" fills three rows below; non-numeric input shows
        /// an error.
        /// </summary>
        public void MultipleRowReplication()
        {
            DataGridViewCell currentRow;
            if (CurrentCell != null)
            {
                currentRow = CurrentCell;
            }
            else if (selectedCellGroupStart != null && selectedCellGroupEnd != null)
            {
                currentRow = selectedCellGroupStart;
            }
            else
            {
                return;
            }
            if (currentRow.RowIndex > 0)
            {
                if (CurrentCell != null)
                {
                    InputBox inputBox = new InputBox();
                    string input = inputBox.Show(frmTallySystem.mainFormControl, "Row Replication", "How many rows to replicate?", "");
                    if (!string.IsNullOrEmpty(input))
                    {
                        if (Utils.IsNumeric(input))
                        {
                            int selection = System.Convert.ToInt32(input);
                            for (int i = 0; i < selection; i++)
                            {
                                ReplicateRow();
                            }
                        }
                        else
                        {
                            MessageBox.Show("Not a valid input.  Only numerical values accepted", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    MonoFocusAfterDialog();
                }
                else
                {
                    int rowStart, rowEnd;
                    rowStart = selectedCellGroupStart.RowIndex;
                    rowEnd = selectedCellGroupEnd.RowIndex;
                    for (int colIndex = selectedCellGroupStart.ColumnIndex; colIndex <= selectedCellGroupEnd.ColumnIndex; colIndex++)
                    {
                        if (Columns[colIndex].Visible)
                        {
                            CurrentCell = this[colIndex, selectedCellGroupStart.RowIndex];
                            for (int rowIndex = rowStart; rowIndex <= rowEnd; rowIndex++)
                            {
                                ReplicateRow();
                            }
                        }
                    }
                    CurrentCell = null;
                }
            }
        }
        /// <summary>
        /// Deletes the current row after confirmation when user deletion is allowed and the row is
        /// not read-only; _originalValue is taken from the delete column for the dialog title.
        /// </summary>
        private void PerformDeleteSingleRowOperation()
        {
            if (this.AllowUserToDeleteRows)
            {
                if (CurrentCell != null)
                {
                    if (!CurrentRow.ReadOnly)
                    {
                        _originalValue = this[_deleteColumnIndex, CurrentCell.RowIndex].Value;

                        DeleteStatus oldvalue = DeleteRowConfirm(CurrentCell.RowIndex);
                        if (oldvalue == DeleteStatus.YES || oldvalue == DeleteStatus.YES_TO_ALL)
                        {
                            frmTallySystem.SetModifiedSession(true);
                        }
                        deleteRowDialog.ResetAllFlags();
                    }
                }
            }
        }

        /// <summary>
        /// Delete key handling. With no range, the current selected cell on a real editable row is
        /// cleared, or its row deleted after confirmation if it is in the delete column; a one-cell
        /// range is handled the same way. A larger range is cleared cell by cell, rows from the
        /// bottom up, so deleting a row does not renumber rows still to visit.
        /// </summary>
        private void PerformDeleteOperation()
        {
            DeleteStatus oldvalue;
            DataGridViewColumn ss;

            if (this.selectedCellGroupStart == null && this.selectedCellGroupEnd == null)
            {
                if (CurrentCell != null)
                {
                    if (CurrentCell.Selected && !CurrentCell.IsInEditMode && !CurrentCell.ReadOnly && !this.Rows[CurrentCell.RowIndex].IsNewRow)
                    {
                        if (CurrentCell.ColumnIndex == _deleteColumnIndex)
                        {
                            _originalValue = this[_deleteColumnIndex, CurrentCell.RowIndex].Value;

                            // Did we check yes or yes to all to have deleted the row ?
                            oldvalue = DeleteRowConfirm(CurrentCell.RowIndex);
                            if (oldvalue == DeleteStatus.YES || oldvalue == DeleteStatus.YES_TO_ALL)
                            {
                                frmTallySystem.SetModifiedSession(true);

                                // Row deleted, so set cell ownership attributes to null
                                this.selectedCellGroupStart = this.selectedCellGroupEnd = this.CurrentCell;
                                _dragStartPaintingCell = _dragEndPaintingCell = null;
                            }
                            deleteRowDialog.ResetAllFlags();
                        }
                        else
                        {
                            _originalValue = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex].Value;
                            this[CurrentCell.ColumnIndex, CurrentCell.RowIndex].Value = null;
                        }
                    }
                }
            }
            else if (selectedCellGroupStart.ColumnIndex >= 0 && 
                     selectedCellGroupStart.RowIndex >= 0 && 
                     selectedCellGroupEnd.ColumnIndex >= 0 && 
                     selectedCellGroupEnd.RowIndex >= 0)
            {
                if (CurrentCell == null || CurrentCell.IsInEditMode == false)
                {
                    DataGridViewCell topLeft = TopLeftRegion(selectedCellGroupStart, selectedCellGroupEnd);
                    DataGridViewCell bottomRight = BottomRightRegion(selectedCellGroupStart, selectedCellGroupEnd);
                    if (topLeft == bottomRight)
                    {
                        if (topLeft.ColumnIndex >= 0 && topLeft.RowIndex >= 0)
                        {
                            if (!this[topLeft.ColumnIndex, topLeft.RowIndex].ReadOnly && 
                                 this[topLeft.ColumnIndex, topLeft.RowIndex].IsInEditMode == false &&
                                 this.Rows[topLeft.RowIndex].IsNewRow == false)
                            {
                                if (topLeft.ColumnIndex == _deleteColumnIndex)
                                {
                                    _originalValue = this[_deleteColumnIndex, topLeft.RowIndex].Value;
                                    // Did we check yes or yes to all to have deleted the row ?
                                    oldvalue = DeleteRowConfirm(topLeft.RowIndex);
                                    if (oldvalue == DeleteStatus.YES || oldvalue == DeleteStatus.YES_TO_ALL)
                                    {
                                        frmTallySystem.SetModifiedSession(true);

                                        // Row deleted, so set cell ownership attributes to null
                                        this.selectedCellGroupStart = this.selectedCellGroupEnd = this.CurrentCell;
                                        _dragStartPaintingCell = _dragEndPaintingCell = null;
                                    }
                                    deleteRowDialog.ResetAllFlags();
                                }
                                else
                                {
                                    _originalValue = this[topLeft.ColumnIndex, topLeft.RowIndex].Value;
                                    this[topLeft.ColumnIndex, topLeft.RowIndex].Value = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        bool flag = false;
                        // The current cell is cleared first so no edit is open while cells change.
                        CurrentCell = null;
                        // For Mono: a cell of a deleted row has no column index (.NET keeps it), so the range's
                        // right column and the drag end's column are read before a row goes.
                        int rightColumn = bottomRight.ColumnIndex;
                        if (topLeft.RowIndex <= bottomRight.RowIndex)
                        {
                            // The placeholder row is left out: a range ending on it stops one row
                            // above.
                            int botTmp = this.Rows[bottomRight.RowIndex].IsNewRow ? bottomRight.RowIndex - 1 : bottomRight.RowIndex;

                            if (botTmp < topLeft.RowIndex)
                            {
                                botTmp = topLeft.RowIndex;
                            }

                            for (int row = botTmp; row >= topLeft.RowIndex; row--)
                            {
                                // Columns are taken by visible position from the left column
                                // through GetColumnFromColNumIdx, stopping once the right column
                                // is reached.
                                for (int col = 0; col < ((rightColumn - topLeft.ColumnIndex) + 1); col++)
                                {
                                    ss = GetColumnFromColNumIdx(topLeft.ColumnIndex, col);

                                    if (ss != null)
                                    {
                                        if (!this[ss.Index, row].ReadOnly && this.Rows[row].IsNewRow == false)
                                        {
                                            // Reaching the delete column asks to delete the row;
                                            // the cells to its left in that row were already
                                            // cleared. Whatever the answer, the rest of that row
                                            // is skipped.
                                            if (ss.Index == _deleteColumnIndex)
                                            {
                                                _originalValue = this[_deleteColumnIndex, row].Value;
                                                int dragEndColumn = this._dragEndPaintingCell.ColumnIndex;
                                                // Did we check yes or yes to all to have deleted the row ?
                                                oldvalue = DeleteRowConfirm(row);
                                                if (oldvalue == DeleteStatus.YES || oldvalue == DeleteStatus.YES_TO_ALL)
                                                {
                                                    this._dragEndPaintingCell = this[dragEndColumn, row];
                                                    Invalidate();
                                                    flag = true;
                                                    break;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                _originalValue = this[ss.Index, row].Value;
                                                this[ss.Index, row].Value = null;
                                            }
                                        }
                                        if (ss.Index == rightColumn)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        if (flag)
                        {
                            frmTallySystem.SetModifiedSession(true);

                            // Rows deleted, so set cell ownership attributes to null
                            this.selectedCellGroupStart = this.selectedCellGroupEnd = this.CurrentCell;
                            _dragStartPaintingCell = _dragEndPaintingCell = null;
                        }
                        deleteRowDialog.ResetAllFlags();
                    }
                }
            }
        }

        /// <summary>
        /// Keys handled before the grid. The enum sums name keys: LButton 1 + MButton 4 + Back 8 is
        /// 13, Enter; adding Space 32 gives 45, Insert; Space + RButton 2 + MButton + Back is 46,
        /// Delete; Space + LButton + RButton is 35, End; Space + MButton is 36, Home; Space +
        /// LButton + MButton is 37, Left; Space + LButton + RButton + MButton is 39, Right.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if (this.CurrentCell != null)
            {
                // F3 in an expression column opens the function assistant, in or out of an edit.
                if (keyData == Keys.F3 && this.ExpressionColumns.Contains(this.CurrentCell.OwningColumn))
                {
                    this.showFuncAssist_Click(this, null);
                    return true;
                }
                if (this.CurrentCell.IsInEditMode)
                {
                    if (this.ExpressionColumns.Contains(this.CurrentCell.OwningColumn))
                    {
                        // In an open expression editor: Escape restores the value from before the
                        // edit; Home and End move the caret and redraw brace matching; Shift+End
                        // and Shift+Home select to the end or start; Left and Right move the caret
                        // by one here so the grid does not change cell.
                        TextBoxBase tb = (TextBoxBase)this.EditingControl;
                        if (keyData == Keys.Escape)
                        {
                            // EndEdit commits the typed text first; the assignment then overwrites
                            // it with the original.
                            this.EndEdit();
                            this.CurrentCell.Value = _originalValue;
                            this.CurrentCell.Selected = true;
                            return true;
                        }
                        if (keyData == Keys.Return)
                        {
                            frmTallySystem.deviceExpGridViewKeyPress(true);
                        }
                        else if (keyData == Keys.End)
                        {
                            tb.SelectionLength = 0;
                            tb.SelectionStart = tb.Text.Length;
                            FunctionAssist.UpdateRTFExpressionBraceMatch((RichTextBox)this.EditingControl, FunctionAssist.CursorPreprocess.NONE, this);
                            this.EditingControl.Invalidate();
                            this.EditingControl.Update();
                            return true;
                        }
                        else if (keyData == Keys.Home)
                        {
                            tb.SelectionLength = 0;
                            tb.SelectionStart = 0;
                            FunctionAssist.UpdateRTFExpressionBraceMatch((RichTextBox)this.EditingControl, FunctionAssist.CursorPreprocess.NONE, this);
                            this.EditingControl.Invalidate();
                            this.EditingControl.Update();
                            
                            return true;
                        }
                        else if (keyData == (Keys.Shift | Keys.Space | Keys.LButton | Keys.RButton))
                        {
                            tb.SelectionLength = tb.Text.Length - tb.SelectionStart;
                            this.EditingControl.Invalidate();
                            this.EditingControl.Update();
                            return true;
                        }
                        else if (keyData == (Keys.Shift | Keys.Space | Keys.MButton))
                        {
                            int selStart = tb.SelectionStart;
                            tb.Select(0, selStart);
                            this.EditingControl.Invalidate();
                            this.EditingControl.Update();
                            return true;
                        }
                        else if (keyData == Keys.Left)
                        {
                            tb.SelectionLength = 0;
                            if (tb.SelectionStart > 0)
                            {
                                tb.SelectionStart--;
                            }
                            if (eventMask != IntPtr.Zero)
                            {
                                FunctionAssist.StartRTFEditBoxRepaint((RichTextBox)tb);
                            }
                            NotifyCurrentCellDirty(true);
                            return true;
                        }
                        else if (keyData == Keys.Right)
                        {
                            tb.SelectionLength = 0;
                            if (tb.SelectionStart < tb.TextLength)
                            {
                                tb.SelectionStart++;
                            }
                            if (eventMask != IntPtr.Zero)
                            {
                                FunctionAssist.StartRTFEditBoxRepaint((RichTextBox)tb);
                            }
                            NotifyCurrentCellDirty(true);
                            return true;
                        }
                        else if (keyData != (Keys.Shift | Keys.Space | Keys.LButton | Keys.RButton | Keys.MButton) &&
                                 keyData != (Keys.Shift | Keys.Space | Keys.LButton | Keys.MButton))
                        {
                            // Any other key except Shift+Left and Shift+Right restarts the
                            // editor's repaint with resetEventMask and goes on to the grid.
                            FunctionAssist.StartRTFEditBoxRepaint((RichTextBox)tb, resetEventMask);

                        }
                    }
                    // For Mono: Esc on the first edit of the entry added on entering the new row drops that entry, as .NET
                    // cancels that new row (Mono's CancelEdit cancels only its placeholder row, below the entry). After every
                    // Esc in an edit the grid takes the focus back, as .NET does (Mono's CancelEdit gives it to no control).
                    else if (keyData == Keys.Escape && Type.GetType("Mono.Runtime") != null)
                    {
                        CancelEdit();
                        if (_monoFirstEditNewEntry != null) _monoUneditedNewEntry = _monoFirstEditNewEntry;
                        DropMonoUneditedNewEntry();
                        Focus();
                        return true;
                    }
                }
                else
                {
                    // Outside an edit: Escape cancels, Delete runs the delete operation, Ctrl+C
                    // and Ctrl+V go to the main form, Ctrl+Enter replicates once, Ctrl+Shift+Enter
                    // asks for a count, Ctrl+Shift+Insert adds empty rows, Ctrl+Insert inserts a
                    // row, Ctrl+Delete deletes the row, F1 opens the command window, and Alt+Left
                    // moves focus to the selection tab.
                    if (keyData == Keys.Escape)
                    {
                        CancelEdit();
                        return true;
                    }
                    if (keyData == Keys.Delete)
                    {
                        if (!this.IsCurrentCellInEditMode)
                        {
                            PerformDeleteOperation();
                            return true;
                        }
                    }
                    else if (keyData == (Keys.Control | Keys.C)  ) 
                    {
                        frmTallySystem.mainFormControl.CopySelectionToClipboard();
                        return true;
                    }
                    else if (keyData == (Keys.Control | Keys.V))
                    {
                        frmTallySystem.mainFormControl.PasteSelectionFromClipboard();
                        return true;
                    }
                    else if (keyData == (Keys.Control | Keys.LButton | Keys.MButton | Keys.Back))
                    {
                        SingleRowReplication();
                        return true;
                    }
                    else if (keyData == (Keys.Control | Keys.Shift | Keys.LButton | Keys.MButton | Keys.Back))
                    {
                        _isReplicateEmptyRows = false;
                        MultipleRowReplication();
                        return true;
                    }
                    else if (keyData == (Keys.Control | Keys.Space | Keys.Shift | Keys.LButton | Keys.MButton | Keys.Back))
                    {
                        _isReplicateEmptyRows = true;
                        MultipleRowReplication();
                        _isReplicateEmptyRows = false;
                        return true;
                    }
                    else if (keyData == (Keys.Control | Keys.Space | Keys.LButton | Keys.MButton | Keys.Back))
                    {
                        if (this.CurrentCell != null)
                        {
                            if (this.CurrentCell.RowIndex >= 0 && this.AllowUserToAddRows)
                            {
                                InsertNewRow(this.CurrentCell.RowIndex);
                            }
                        }
                        return true;
                    }
                    else if (keyData == (Keys.Control | Keys.Space | Keys.RButton | Keys.MButton | Keys.Back))
                    {
                        PerformDeleteSingleRowOperation();
                        return true;
                    }
                    else if (keyData == Keys.F1)
                    {
                        ShowCommandWindow();
                        return true;
                    }
                    else if (keyData == Keys.Space || keyData == Keys.F2)
                    {
                        // Space or F2 on a combo cell of the placeholder makes the row a real
                        // entry first; the key then goes on to the base handler.
                        if (this.CurrentCell != null)
                        {
                            int rowIndex = CurrentCell.RowIndex;
                            int colIndex = CurrentCell.ColumnIndex;
                            if (this[colIndex, rowIndex].EditType == typeof(DataGridViewComboBoxEditingControl))
                            {
                                if (this.Rows[rowIndex].IsNewRow)
                                {
                                    this.CurrentCell = null;
                                    ((IBindingList)this.DataSource).AddNew();
                                    this.CurrentCell = this[colIndex, rowIndex];
                                }
                            }
                        }
                    }
                    else if (keyData == (Keys.Space | Keys.Alt | Keys.LButton | Keys.MButton))
                    {
                        this.CurrentCell = null;
                        this._selectedColumnIndex = -1;
                        this._dragStartPaintingCell = _dragEndPaintingCell = null;

                        frmTallySystem.mainFormControl.SetFocusOnSelectionTab();
                        return true;
                    }
                    else if (keyData == Keys.Up || keyData == Keys.Down)
                    {
                        // Flicker stopper...
                        if (CurrentCell != null)
                        {
                            // Repaints the current cell before the move to reduce flicker; the key
                            // still goes on to the base handler.
                            InvalidateCell(CurrentCell);
                            Update();
                        }
                    }

                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Pastes lines into successive rows from row, each tab field into the next visible column
        /// counted from col, skipping read-only cells. A read-only current cell stops the paste
        /// with a warning and 0. Placeholder rows become entries first and fields may be replaced
        /// by validation; the result is the number of lines, or 0 after a logged exception.
        /// </summary>
        public int PasteStringArrayToGrid(string[] textLines, int row, int col)
        {
            try
            {
                for (int rowCount = 0; rowCount < textLines.Length; rowCount++)
                {
                    // Navigation keeps the current cell's column; the target columns come from
                    // col.
                    CurrentCell = base[this.CurrentCell.ColumnIndex, row + rowCount];
                    if (CurrentCell.ReadOnly)
                    {
                        MessageBox.Show("Cannot perform paste operation on a read-only cell.", "Operation Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return 0;
                    }
                    string[] fields = textLines[rowCount].Split('\t');
                    for (int k = 0; k < fields.Length && col + k < this.ColumnCount; k++)
                    {
                        if (Rows[CurrentCell.RowIndex].IsNewRow)
                        {
                            // On the placeholder below an existing row, step up, add an entry and
                            // step back down; on an empty grid just add one with no current cell.
                            if (CurrentCell.RowIndex > 0)
                            {
                                CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex - 1];
                                ((IBindingList)DataSource).AddNew();
                                CurrentCell = this[CurrentCell.ColumnIndex, CurrentCell.RowIndex + 1];
                            }
                            else
                            {
                                CurrentCell = null;
                                ((IBindingList)DataSource).AddNew();
                            }
                        }
                        if (_pasteCellValidationType != DynamicColumnCellValidationType.NONE)
                        {
                            fields[k] = GetFormattedValidatedData(fields[k], CurrentCell.RowIndex, col + k);
                        }
                        if (GetColumnFromColNumIdx(col, k) != null)
                        {
                            if (!this[GetColumnFromColNumIdx(col, k).Index, CurrentCell.RowIndex].ReadOnly &&
                                !this.Columns[GetColumnFromColNumIdx(col, k).Index].ReadOnly)
                            {
                                this[GetColumnFromColNumIdx(col, k).Index, CurrentCell.RowIndex].Value = fields[k];
                            }
                        }
                    }
                }
                return textLines.Length;
            }
            catch (System.Exception exc)
            {
                Trace.WriteException(exc);
            }
            return 0;
        }

        /// <summary>
        /// Checks each line as a device input or output name for a dynamic column. The device is
        /// the column name after the first colon, up to any bracket, so "P:DEV[1]" gives DEV.
        /// Returns false at the first failing line, and true for fixed columns or other validation
        /// types.
        /// </summary>
        private bool ValidateIONameFormatting(string[] textLines, int row, int col)
        {
            string errorExp = "";
            if (HasDynamicColumns())
            {
                if (col >= _dynamicColumnIndex)
                {
                    if (_pasteCellValidationType == DynamicColumnCellValidationType.INPUT ||
                        _pasteCellValidationType == DynamicColumnCellValidationType.OUTPUT)
                    {
                        string s = Columns[col].Name;
                        string dev = s.Substring(s.IndexOf(":") + 1);
                        int ndx = dev.IndexOf("[");
                        if (ndx >= 0)
                        {
                            dev = dev.Substring(0, ndx);
                        }
                        IONameCheck iocheck = new IONameCheck();
                        foreach (string tstr in textLines)
                        {
                            bool cresult;
                            if (_pasteCellValidationType == DynamicColumnCellValidationType.INPUT)
                            {
                                cresult = iocheck.ValidDeviceInput(dev, tstr, ref errorExp);
                            }
                            else
                            {
                                cresult = iocheck.ValidDeviceOutput(dev, tstr, ref errorExp);
                            }
                            if (!cresult)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For a dynamic column under input or output validation, the device is taken from the
        /// column name as in ValidateIONameFormatting and the text is checked; the value returned
        /// is errorExp as the check leaves it, not s. Elsewhere s is returned unchanged.
        /// </summary>
        private string GetFormattedValidatedData(string s, int row, int col)
        {
            string errorExp = "";
            if (HasDynamicColumns())
            {
                if (col >= _dynamicColumnIndex)
                {
                    if (_pasteCellValidationType == DynamicColumnCellValidationType.INPUT || 
                       _pasteCellValidationType == DynamicColumnCellValidationType.OUTPUT)
                    {
                        string hdr = Columns[col].Name;

                        string hdr_lvl = hdr.Substring(hdr.IndexOf(":") + 1);
                        int ndx = hdr_lvl.IndexOf("[");
                        if (ndx >= 0)
                        {
                            hdr_lvl = hdr_lvl.Substring(0, ndx);
                        }
                        IONameCheck iocheck = new IONameCheck();
                        if (_pasteCellValidationType == DynamicColumnCellValidationType.INPUT)
                        {
                            iocheck.ValidDeviceInput(hdr_lvl, s, ref errorExp);
                        }
                        else if (_pasteCellValidationType == DynamicColumnCellValidationType.OUTPUT)
                        {
                            iocheck.ValidDeviceOutput(hdr_lvl, s, ref errorExp);
                        }
                        else
                        {
                            return s;
                        }
                        return errorExp;
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Next row key: the previous row's primary value passed through
        /// Utils.TextSequenceIncrement, or the prefix followed by "00" for row 0 or when the row
        /// above has no value.
        /// </summary>
        public string GetNextRowSequence(int currentRowIndex)
        {
            string seq;

            if (currentRowIndex - 1 >= 0)
            {
                if (this[_primaryColumnIndex, currentRowIndex - 1].Value != null)
                {
                    seq = GetNextAvailableName(this[_primaryColumnIndex, currentRowIndex - 1].Value.ToString(), _prefixKey);
                }
                else
                {
                    seq = GetNextAvailableName(_prefixKey + "00", _prefixKey);
                }
            }
            else
            {
                seq = GetNextAvailableName(_prefixKey + "00", _prefixKey);
            }
            return seq;
        }

        private string GetNextAvailableName(string previousSequence, string prefix)
        {
            return Utils.TextSequenceIncrement(previousSequence);
        }

        /// <summary>
        /// Turns a data error on a real row into the cell's error text and a trace entry, and stops
        /// the exception from being thrown. The base is not called, so DataError handlers and the
        /// default dialog never see it; for the placeholder row nothing happens.
        /// </summary>
        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            if (!this.Rows[e.RowIndex].IsNewRow)
            {
                if (this[e.ColumnIndex, e.RowIndex].Value != null && this[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                {
                    this[e.ColumnIndex, e.RowIndex].ErrorText = "Cell contains value '" + this[e.ColumnIndex, e.RowIndex].Value.ToString() + "' which is not valid/acceptable";
                }
                else
                {
                    this[e.ColumnIndex, e.RowIndex].ErrorText = "Cell contains null value which is not valid/acceptable";
                }
                Trace.WriteException(new Exception("OnDataError() - invalid cell contents in cell[" + e.ColumnIndex.ToString() + "," + e.RowIndex.ToString() + "].  Wrong type."));
                Trace.WriteException(e.Exception);
                e.ThrowException = false;
            }
        }

        // For Mono: its FirstDisplayedScrolling indexes are stored values that do not follow the scroll (and setting them
        // scrolls nothing); the row and column drawn at the top left are read instead.
        public new int FirstDisplayedScrollingRowIndex
        {
            // Declared with new, so only calls through a DynamicTableGridView reference use it,
            // while the base grid's own code reads its own property. Hit testing just inside the
            // header corner finds the top-left displayed row, and the column below likewise.
            get { return Type.GetType("Mono.Runtime") != null ? HitTest(RowHeadersWidth + 1, ColumnHeadersHeight + 1).RowIndex : base.FirstDisplayedScrollingRowIndex; }
            set { base.FirstDisplayedScrollingRowIndex = value; }
        }

        public new int FirstDisplayedScrollingColumnIndex
        {
            get { return Type.GetType("Mono.Runtime") != null ? HitTest(RowHeadersWidth + 1, 1).ColumnIndex : base.FirstDisplayedScrollingColumnIndex; }
            set { base.FirstDisplayedScrollingColumnIndex = value; }
        }

        /// <summary>
        /// Screen rectangle covering the displayed part of a cell range. Corners scrolled out of
        /// view are replaced by the nearest displayed row or column, and the result spans from the
        /// top-left rectangle to the bottom-right one: with them at x 50 and x 200 (width 80), the
        /// width is 230. When neither corner shows and the range does not cross the view, an empty
        /// rectangle comes back.
        /// </summary>
        private Rectangle GetDisplayedCellRange(DataGridViewCell c1, DataGridViewCell c2)
        {
            int col, row;
            // The last displayed row counts partly shown rows: first row 10 with 15 shown gives
            // 24. The last column is found by display position through the map, so hidden columns
            // are skipped.
            int lastDisplayedRow = FirstDisplayedScrollingRowIndex + DisplayedRowCount(true) - 1;
            int lastDisplayedCol = _mappedColumn.ToIdx(_mappedColumn[FirstDisplayedScrollingColumnIndex] + DisplayedColumnCount(true) - 1);
            DataGridViewCell topLeft = TopLeftRegion(c1, c2);
            DataGridViewCell bottomRight = BottomRightRegion(c1, c2);

            Rectangle rect = GetCellDisplayRectangle(topLeft.ColumnIndex, topLeft.RowIndex, false);
            Rectangle rect2 = GetCellDisplayRectangle(bottomRight.ColumnIndex, bottomRight.RowIndex, false);
            // For Mono: a cell scrolled out of view gives a rectangle of no height or width (.NET an empty one).
            if (rect.Height == 0 || rect.Width == 0) rect = Rectangle.Empty;
            if (rect2.Height == 0 || rect2.Width == 0) rect2 = Rectangle.Empty;

            if (rect.IsEmpty && rect2.IsEmpty)
            {
                if (topLeft.RowIndex <= FirstDisplayedScrollingRowIndex && bottomRight.RowIndex >= lastDisplayedRow &&
                    topLeft.ColumnIndex <= FirstDisplayedScrollingColumnIndex && bottomRight.ColumnIndex >= lastDisplayedCol)
                {
                    Rectangle colRect = GetColumnDisplayRectangle(FirstDisplayedScrollingColumnIndex, false);
                    Rectangle rowRect = GetRowDisplayRectangle(FirstDisplayedScrollingRowIndex, false);
                    rect = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                    colRect = GetColumnDisplayRectangle(lastDisplayedCol, false);
                    rowRect = GetRowDisplayRectangle(lastDisplayedRow, false);
                    rect2 = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
                else if (topLeft.RowIndex <= lastDisplayedRow && bottomRight.RowIndex > lastDisplayedRow &&
                         topLeft.ColumnIndex < FirstDisplayedScrollingColumnIndex)
                {
                    if (bottomRight.ColumnIndex > lastDisplayedCol)
                    {
                        col = lastDisplayedCol;
                    }
                    else
                    {
                        col = bottomRight.ColumnIndex;
                    }
                    Rectangle colRect = GetColumnDisplayRectangle(FirstDisplayedScrollingColumnIndex, false);
                    Rectangle rowRect = GetRowDisplayRectangle(topLeft.RowIndex, false);
                    rect = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                    colRect = GetColumnDisplayRectangle(col, false);
                    rowRect = GetRowDisplayRectangle(lastDisplayedRow, false);
                    rect2 = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
                else if (topLeft.RowIndex < FirstDisplayedScrollingRowIndex && bottomRight.RowIndex >= FirstDisplayedScrollingRowIndex &&
                         bottomRight.ColumnIndex > lastDisplayedCol)
                {
                    if (topLeft.ColumnIndex < FirstDisplayedScrollingColumnIndex)
                    {
                        col = FirstDisplayedScrollingColumnIndex;
                    }
                    else
                    {
                        col = topLeft.ColumnIndex;
                    }
                    Rectangle colRect = GetColumnDisplayRectangle(col, false);
                    Rectangle rowRect = GetRowDisplayRectangle(FirstDisplayedScrollingRowIndex, false);
                    rect = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                    colRect = GetColumnDisplayRectangle(lastDisplayedCol, false);
                    rowRect = GetRowDisplayRectangle(bottomRight.RowIndex, false);
                    rect2 = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
                else if (topLeft.ColumnIndex < FirstDisplayedScrollingColumnIndex && bottomRight.ColumnIndex > lastDisplayedCol)
                {
                    Rectangle colRect = GetColumnDisplayRectangle(FirstDisplayedScrollingColumnIndex, false);
                    Rectangle rowRect = GetRowDisplayRectangle(topLeft.RowIndex, false);
                    rect = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                    colRect = GetColumnDisplayRectangle(lastDisplayedCol, false);
                    rowRect = GetRowDisplayRectangle(bottomRight.RowIndex, false);
                    rect2 = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
                else if (topLeft.RowIndex < FirstDisplayedScrollingRowIndex && bottomRight.RowIndex > lastDisplayedRow)
                {
                    Rectangle colRect = GetColumnDisplayRectangle(topLeft.ColumnIndex, false);
                    Rectangle rowRect = GetRowDisplayRectangle(FirstDisplayedScrollingRowIndex, false);
                    rect = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                    colRect = GetColumnDisplayRectangle(bottomRight.ColumnIndex, false);
                    rowRect = GetRowDisplayRectangle(lastDisplayedRow, false);
                    rect2 = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
                else
                {
                    return new Rectangle();
                }
            }
            // Only the top-left is off screen: it moves to the first displayed row of its column,
            // or to the first displayed column of its row.
            if (rect.IsEmpty)
            {
                if (topLeft.RowIndex < FirstDisplayedScrollingRowIndex)
                {
                    Rectangle colRect = GetColumnDisplayRectangle(topLeft.ColumnIndex, false);
                    Rectangle rowRect = GetRowDisplayRectangle(FirstDisplayedScrollingRowIndex, false);
                    rect = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
                else
                {
                    if (topLeft.RowIndex < FirstDisplayedScrollingRowIndex)
                    {
                        row = FirstDisplayedScrollingRowIndex;
                    }
                    else
                    {
                        row = topLeft.RowIndex;
                    }
                    Rectangle colRect = GetColumnDisplayRectangle(FirstDisplayedScrollingColumnIndex, false);
                    Rectangle rowRect = GetRowDisplayRectangle(row, false);
                    rect = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
            }
            // Only the bottom-right is off screen: it moves to the last displayed column (on its
            // row, or on the last displayed row), or to the last displayed row of its column.
            if (rect2.IsEmpty)
            {
                if (bottomRight.ColumnIndex > lastDisplayedCol)
                {
                    if (bottomRight.RowIndex > lastDisplayedRow)
                    {
                        row = lastDisplayedRow;
                    }
                    else
                    {
                        row = bottomRight.RowIndex;
                    }
                    Rectangle colRect = GetColumnDisplayRectangle(lastDisplayedCol, false);
                    Rectangle rowRect = GetRowDisplayRectangle(row, false);
                    rect2 = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
                else
                {
                    Rectangle colRect = GetColumnDisplayRectangle(bottomRight.ColumnIndex, false);
                    Rectangle rowRect = GetRowDisplayRectangle(lastDisplayedRow, false);
                    rect2 = new Rectangle(colRect.X, rowRect.Y, colRect.Width, rowRect.Height);
                }
            }
            return new Rectangle(rect.X, rect.Y, rect2.X - rect.X + rect2.Width, rect2.Y - rect.Y + rect2.Height);
        }

        /// <summary>
        /// Read-only styling goes on the column's default cell style, so row and cell styles still
        /// take precedence over it.
        /// </summary>
        public void MakeColumnReadOnly(int columnIndex)
        {
            this.Columns[columnIndex].ReadOnly = true;
            this.Columns[columnIndex].DefaultCellStyle.BackColor = Color.FromArgb(38, 42, 47);
            this.Columns[columnIndex].DefaultCellStyle.ForeColor = Color.FromArgb(30, 30, 30);
        }

        public void MakeColumnNormal(int columnIndex)
        {
            this.Columns[columnIndex].ReadOnly = false;
            this.Columns[columnIndex].DefaultCellStyle.BackColor = Color.FromArgb(38, 42, 47);
            this.Columns[columnIndex].DefaultCellStyle.ForeColor = Color.White;
        }

        /// <summary>
        /// Greys out and locks a single cell; EnableCell undoes both.
        /// </summary>
        public void DisableCell(DataGridViewCell cell)
        {
            GreyOutCell(cell);
            cell.ReadOnly = true;
        }

        public void EnableCell(DataGridViewCell cell)
        {
            SetNormalCellColour(cell);
            cell.ReadOnly = false;
        }

        public void GreyOutCell(DataGridViewCell cell)
        {
            cell.Style.BackColor = Color.FromArgb(38, 42, 47);
            cell.Style.ForeColor = Color.DimGray;
        }

        public void SetCommentCellColour(DataGridViewCell cell)
        {
            cell.Style.BackColor = Color.FromArgb(90, 116, 158);
            cell.Style.ForeColor = Color.White;
        }

        /// <summary>
        /// Color.Empty makes the cell fall back to the inherited row, column or grid colours.
        /// </summary>
        public void SetNormalCellColour(DataGridViewCell cell)
        {
            cell.Style.BackColor = Color.Empty;
            cell.Style.ForeColor = Color.Empty;
        }

        public void FindUmdRow(string name)
        {
        }

        /// <summary>
        /// Finds the next cell containing the text, ignoring case, scanning displayed columns in
        /// display order from one past the starting cell to the end of its row, then each later row
        /// from the first displayed column. There is no wrap to the top, and null means not found.
        /// From displayed column 2 of row 5 it scans row 5 from column 3, then row 6 from 0; a null
        /// start scans from row 0.
        /// </summary>
        public DataGridViewCell FindNextTextOccurrence(DataGridViewCell startingCell, string text)
        {
            DataGridViewCell result = startingCell;
            IList list = (IList)DataSource;
            int startPosCol = -1;
            int startColIdx;
            int startPosRow;
            // For Mono, whose GetColumnCount(Visible) returns 0, the visible columns are counted here.
            int displayColCount = System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<DataGridViewColumn>(Columns), c => c.Visible);
            int i;

            if (DataSource != null)
            {
                if (((IList)DataSource).Count > 0)
                {
                    if (result != null)
                    {
                        // Positions here are display positions, turned into grid indexes with
                        // ToIdx while scanning.
                        startPosCol = _mappedColumn.DisplayedColumnIndex(result.ColumnIndex);
                        startPosRow = result.RowIndex;
                    }
                    else
                    {
                        startPosRow = 0;
                    }
                    for (int row = startPosRow; row < list.Count; row++)
                    {
                        if (startPosCol == -1)
                        {
                            startColIdx = 0;
                        }
                        else if (startPosCol + 1 < displayColCount)
                        {
                            startColIdx = startPosCol + 1;
                        }
                        else
                        {
                            startColIdx = 0;
                        }

                        for (int col = startColIdx; col < displayColCount; col++)
                        {
                            i = _mappedColumn.ToIdx(col);
                            result = this[i, row];
                            if (result.Value != null)
                            {
                                if (result.Value.ToString().Contains(text, StringComparison.OrdinalIgnoreCase))
                                {
                                    return result;
                                }
                            }
                        }
                        startPosCol = -1;
                    }
                }
            }
            // Search failed
            return null;
        }
        /// <summary>
        /// Disposes the component container created in InitializeComponent, then the base grid.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

    }
}
