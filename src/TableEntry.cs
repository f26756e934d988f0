using System;
using System.Threading;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Common base of every table row. It holds the row name, the read-only / read-from-file /
    /// rename flags and a sequential unique ID. Rows keyed by name override PrimaryKey with Name;
    /// rows keyed by unique ID keep the default PrimaryKey, which is UniqueID (usually overridden
    /// with a Guid or a composite key).
    /// </summary>
    public abstract class TableEntry : ITableEntry
    {
        private static int _lastUniqueID;

        private string _uniqueID;

        protected string _name;
        protected bool _readOnly;
        protected bool _wasReadFromFile;
        protected bool _renameInProgress;

        protected TableEntry()
        {
            _uniqueID = Interlocked.Increment(ref _lastUniqueID).ToString();
        }

        /// <summary>
        /// Copies the base fields, including the unique ID, so the target reports the same key
        /// as this entry afterwards.
        /// </summary>
        public virtual void CopyTo(TableEntry e)
        {
            e._uniqueID = _uniqueID;
            e._name = _name;
            e._readOnly = _readOnly;
            e._wasReadFromFile = _wasReadFromFile;
            e._renameInProgress = _renameInProgress;
        }

        /// <summary>
        /// Shallow copy: reference fields are shared with this entry.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public virtual string UniqueID
        {
            get { return _uniqueID; }
            set { _uniqueID = value; }
        }

        public virtual string PrimaryKey
        {
            get { return UniqueID; }
            set { UniqueID = value; }
        }

        public virtual PrimaryKeyType PrimaryKeyType
        {
            get { return PrimaryKeyType.UNIQUE_ID; }
        }

        /// <summary>
        /// Key of the name hash tables.
        /// </summary>
        public virtual string PrimaryName
        {
            get { return Name; }
        }

        /// <summary>
        /// Text shown for this entry in trees, lists and messages.
        /// </summary>
        public virtual string DisplayedName
        {
            get { return Name; }
        }

        public virtual bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        public bool WasReadFromFile
        {
            get { return _wasReadFromFile; }
            set { _wasReadFromFile = value; }
        }

        public bool RenameInProgress
        {
            get { return _renameInProgress; }
            set { _renameInProgress = value; }
        }

        /// <summary>
        /// Multi-line description used by the duplicate dialog; subclasses append their own lines.
        /// </summary>
        public virtual string EntryInfo
        {
            get { return "Name: " + Name; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
