/*
 * Represents a named tally area that keeps a sortable table of per-tally-type entries, a list of
 * tally types and two hashtables. The entry table drives the rest: GetAssociatedTallyTypes
 * rebuilds the type list from entry names, and GetTallyType and EntryInfo scan the same table.
 * CopyTo makes the target share this instance's collections. Clone instead builds new collections,
 * clones each entry and copies the hashtable pairs, so changes to a clone's collections do not
 * reach the original.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace TallyConsoleApplication
{
    public class TallyArea : TableEntry, ICloneable
    {
        private string _aliasName = null;
        /// <summary>
        /// GetAssociatedTallyTypes rebuilds this list from scratch, so types added through
        /// AddTallyType are dropped on its next call.
        /// </summary>
        private List<TallyType> _associatedTallyTypes = new List<TallyType>();
        public SortableBindingList<TallyAreaEntry> _entryTable = new SortableBindingList<TallyAreaEntry>();
        public Hashtable pkTallyTypesHash = new Hashtable();
        public Hashtable nameTallyTypesHash = new Hashtable();

        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;


        public TallyArea() { }
        public TallyArea(string _name)
        {
            this.Name = _name;
        }

        /// <summary>
        /// The copy is by reference: afterwards the target and this area share the same list, entry
        /// table and hashtables, so a change made through either shows in both. The cast throws if
        /// e is not a TallyArea.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);

            ((TallyArea)e)._associatedTallyTypes = _associatedTallyTypes;
            ((TallyArea)e)._entryTable = _entryTable;
            ((TallyArea)e).pkTallyTypesHash = pkTallyTypesHash;
            ((TallyArea)e).nameTallyTypesHash = nameTallyTypesHash;
            ((TallyArea)e)._pkType = _pkType;
            ((TallyArea)e)._aliasName = _aliasName;
        }

        // See: http://msdn.microsoft.com/en-us/library/system.icloneable.aspx
        object ICloneable.Clone()
        {
            return Clone();
        }

        public virtual TallyArea Clone()
        {
            // MemberwiseClone copies the name, alias and key type. The collection fields are then
            // replaced so the clone does not share them with the source.
            var clone = (TallyArea)this.MemberwiseClone();

            clone._associatedTallyTypes = new List<TallyType>();
            clone._entryTable = new SortableBindingList<TallyAreaEntry>();

            Utils.Valid(!(ReferenceEquals(_associatedTallyTypes, clone._associatedTallyTypes)), "Unexpected self reference in clone");
            Utils.Valid(!(ReferenceEquals(_entryTable, clone._entryTable)), "Unexpected self reference in clone");

            for (int i = 0; i < _associatedTallyTypes.Count; i++)
            {
                clone._associatedTallyTypes.Add(_associatedTallyTypes[i]);
            }

            // Each entry is cloned, which gives every cloned entry its own destination lists.
            var entryListArr = _entryTable.ToList<TallyAreaEntry>().ToArray();
            for (int i = 0; i < entryListArr.Length; i++)
            {
                clone._entryTable.Add(entryListArr[i].Clone());
            }

            // The new hashtables receive the same key/value pairs, while the value objects
            // themselves stay shared with the source.
            clone.pkTallyTypesHash = new Hashtable();
            foreach (DictionaryEntry de in pkTallyTypesHash)
            {
                clone.pkTallyTypesHash[de.Key] = de.Value;
            }

            clone.nameTallyTypesHash = new Hashtable();
            foreach (DictionaryEntry de in nameTallyTypesHash)
            {
                clone.nameTallyTypesHash[de.Key] = de.Value;
            }

            return clone;
        }


        public override string PrimaryKey
        {
            get { return (this.Name); }
            set
            {
                this.Name = value;
            }
        }
        /// <summary>
        /// The key type has no setter here and stays NAME, matching PrimaryKey, which maps to Name.
        /// </summary>
        public PrimaryKeyType PrimaryKeyType
        {
            get { return (_pkType); }
        }

        public string AliasName
        {
            get { return (_aliasName); }
            set
            {
                _aliasName = value;
            }
        }

        public void AddTallyType(TallyType tt)
        {
            // Null types and types already in the list are ignored, so repeated calls add a type
            // at most once.
            if ((tt != null) && (!_associatedTallyTypes.Contains(tt)))
            {
                _associatedTallyTypes.Add(tt);
            }
        }

        public void RemoveTallyType(TallyType tt)
        {
            if (tt != null)
            {
                _associatedTallyTypes.Remove(tt);
            }
        }

        public List<TallyType> GetAssociatedTallyTypes()
        {
            // return the tally types that are automatically generated based upon the 
            // ones already in _entryTable

            _associatedTallyTypes.Clear();

            // Entries with a null or empty tally type name are skipped. For example, entries named
            // Red, empty and Blue produce a list of two types.
            foreach (TallyAreaEntry e in _entryTable)
            {
                if (!String.IsNullOrEmpty(e.TallyTypeName))
                {
                    AddTallyType(new TallyType(e.TallyTypeName));
                }
            }

            return (_associatedTallyTypes);
        }

        public override string ToString()
        {
            return (this.Name);
        }

        /// <summary>
        /// Returns the first entry whose name matches exactly, case-sensitively, or null when no
        /// entry matches.
        /// </summary>
        public TallyAreaEntry GetTallyType(string tallyTypeName)
        {
            foreach (TallyAreaEntry tae in _entryTable)
            {
                if (tae.TallyTypeName == tallyTypeName)
                {
                    return (tae);
                }
            }

            return (null);
        }

        public override string EntryInfo
        {
            get
            {
                string retStr = string.Format("{0}\r\n", base.EntryInfo);
                retStr += "Tally Types / Destinations:\r\n";

                foreach (TallyAreaEntry tae in _entryTable)
                {
                    retStr += tae.TallyTypeName + ": ";
                    // Destinations are joined with commas and no trailing comma, so an entry Red
                    // with destinations D1 and D2 gives the line "Red: D1,D2". A null destination
                    // leaves an empty slot between the commas.
                    for (int i = 0; i < tae._destinationList.Count; i++)
                    {
                        retStr += tae._destinationList[i]?.ToString() + (((i + 1) == tae._destinationList.Count) ? "" : ",");
                    }

                    retStr += "\r\n";
                }

                return (retStr);
            }
        }

    }
}
