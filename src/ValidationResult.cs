using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.NetworkInformation;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Collects table validation errors; the result stays valid only until the first error is
    /// added, and nothing here sets it back to valid.
    /// </summary>
    public class ValidationResult
    {
        bool _valid;
        List<ErrorEntry> _errorEntryList;
        DynamicTableGridView _gridView;
        System.Collections.IList _datasource;
        private string _tableParams;

        public ValidationResult()
        {
            _datasource = null;
            _tableParams = null;

            // A new result starts valid with an empty error list, so a table with no checks run
            // counts as valid.
            _valid = true;
            _errorEntryList = new List<ErrorEntry>();
        }

        /// <summary>
        /// Adds error to validation result
        /// </summary>
        /// <param name="page">the page index</param>
        /// <param name="colIndex">destination physical column to highlight on error</param>
        /// <param name="rowIndex">commands row index to highlight on error</param>
        /// <param name="dispColIndex">commands column to highlight on error</param>
        /// <param name="errDescription">Reason for the error</param>
        public void AddError(int page, int colIndex, int rowIndex, int dispColIndex, string errDescription)
        {
            // Any added error, with or without a description, makes the whole result invalid.
            _valid = false;
            _errorEntryList.Add(new ErrorEntry(page, colIndex, rowIndex, dispColIndex, errDescription));
        }

        /// <summary>
        /// Appends a listt of errors to the current Error List
        /// </summary>
        /// <param name="_errorList">List of errors to append</param>
        public void AppendListOfErrors(List<ErrorEntry> _errorList)
        {
            // A null list is ignored, so appending it leaves the validity unchanged.
            if (_errorList != null)
            {
                foreach (ErrorEntry e in _errorList)
                {
                    // Going through AddError rather than adding the entries directly ensures that
                    // appending even one entry marks this result invalid.
                    AddError(e._errPage, e._errColIdx, e._errRowIdx, e._displayedErrColIdx, e._reason);
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that add to it bypass the validity flag.
        /// </summary>
        public List<ErrorEntry> GetErrorList()
        {
            return _errorEntryList;
        }

        public bool IsValid
        {
            get { return _valid; }
        }

        public System.Collections.IList DataSource
        {
            get { return _datasource; }
            set { _datasource = value; }
        }

        public DynamicTableGridView GridView
        {
            get { return _gridView; }
            set { _gridView = value; }
        }

        public string TableParams
        {
            get { return _tableParams; }
            set { _tableParams = value; }
        }

        /// <summary>
        /// Structure that represents an error entry
        /// </summary>
        public class ErrorEntry
        {
            public int _errPage;
            public int _errColIdx;
            public int _errRowIdx;
            public int _displayedErrColIdx;
            public string _reason;

            public ErrorEntry(int page, int colIdx, int rowIdx, int dispColIdx, string errDescription)
            {
                _errPage = page;
                _errColIdx = colIdx;
                _errRowIdx = rowIdx;
                _displayedErrColIdx = dispColIdx;
                _reason = errDescription;
            }

            public ErrorEntry(int page, int colIdx, int rowIdx, int dispColIdx)
                : this(page, colIdx, rowIdx, dispColIdx, null)
            {
            }

            /// <summary>
            /// Row-only error; page and both column indexes are -1, meaning no column to highlight.
            /// </summary>
            public ErrorEntry(int rowIdx, string errDescription)
                : this(-1, -1, rowIdx, -1, errDescription)
            {
            }
        }
    }
}
