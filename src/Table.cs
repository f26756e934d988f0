using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Base of the table collection classes: a list of table rows with clone and copy.
    /// </summary>
    public abstract class Table
    {
        private List<TableEntry> _tableEntries = new List<TableEntry>();

        public List<TableEntry> TableEntries
        {
            get { return _tableEntries; }
        }

        public abstract Table Clone();

        public abstract void CopyTo(Table t);
    }
}
