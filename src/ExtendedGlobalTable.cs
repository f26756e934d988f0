/*
 * Holds a named table entry with comment text and a bindable, filtered list of GlobalExpression
 * records. The constructor makes the list editable and installs a filter that hides records whose
 * Name starts with Constants.COMMENT_SYMBOL, so comment rows stay in the list but are not listed.
 * PrimaryKey reads and writes Name, and the key type starts as NAME. CopyTo passes the same list
 * object to the target entry.
 */
using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections.Generic;

using System.Windows.Forms;

using static TallyConsoleApplication.frmTallySystem;

namespace TallyConsoleApplication
{
    public class ExtendedGlobalTable : TableEntry, ITableEntry
    {
        private string _comments;

        public FilterBindingList<GlobalExpression> globalExpressionTableEntries;
        /// <summary>
        /// The parameterless constructor chains to the named constructor with a null table name.
        /// </summary>
        public ExtendedGlobalTable() : this(null) { }

        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        //----------------------------------------------------------------
        public ExtendedGlobalTable(string tableName)

        {
            globalExpressionTableEntries = new FilterBindingList<GlobalExpression>();

            globalExpressionTableEntries.AllowEdit = true;
            globalExpressionTableEntries.AllowNew = true;
            globalExpressionTableEntries.AllowRemove = true;

            // Records with a null Name pass the filter; a record named ">>note" is hidden while
            // one named "Cam1" is shown.
            globalExpressionTableEntries.Filter(g =>
            {
                if (g.Name != null && g.Name.StartsWith(Constants.COMMENT_SYMBOL))
                {
                    return (false); /* Make sure comment records are not included in the table */
                }

                return (true);
            });

            // Filtering is switched on only after the predicate above has been installed.
            globalExpressionTableEntries.SetFilterEnable(true);

            this.Name = tableName;
        }

        //----------------------------------------------------------------
        public override void CopyTo(TableEntry e)
        {
            // The target is cast to ExtendedGlobalTable, so passing any other TableEntry throws
            // InvalidCastException. Because the list reference is shared, edits made through
            // either table afterwards affect both.
            base.CopyTo(e);
            ((ExtendedGlobalTable)e)._comments = _comments;
            ((ExtendedGlobalTable)e).globalExpressionTableEntries = globalExpressionTableEntries;
            ((ExtendedGlobalTable)e)._pkType = _pkType;
        }

        //----------------------------------------------------------------
        public override string PrimaryKey
        {
            get
            {
                return (Name);
            }
            set
            {
                Name = value;
            }
        }

        //----------------------------------------------------------------
        public PrimaryKeyType PrimaryKeyType
        {
            get
            {
                return (_pkType);
            }
        }

        //----------------------------------------------------------------
        public string Comments
        {
            get
            {
                return (_comments);
            }
            set
            {
                _comments = value;
            }
        }

        //----------------------------------------------------------------
        public override string EntryInfo
        {
            get
            {
                // Appends a "Comments:" line after the base info, using CRLF line breaks; null
                // comments format as empty text after the label.
                return (string.Format("{0}\r\nComments: {1}\r\n", base.EntryInfo, this.Comments));
            }
        }

    }
}
