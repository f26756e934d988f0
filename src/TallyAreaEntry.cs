/*
 * Holds one tally type within a tally area. Its name doubles as the TableEntry name and primary
 * key, and it keeps a back-reference to its area plus primary and backup destination lists. Clone
 * gives the copy its own destination lists holding the same Destination objects, while CopyTo
 * makes the target share these lists.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace TallyConsoleApplication
{
    public class TallyAreaEntry : TableEntry, ICloneable
    {
        private TallyArea _tallyArea = null;
        public List<Destination> _destinationList = new List<Destination>();
        public List<Destination> _backupDestList = new List<Destination>();

        /// <summary>
        /// This is fixed at NAME and has no setter, matching PrimaryKey, which returns the tally
        /// type name.
        /// </summary>
        PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        public TallyAreaEntry()
        {}

        public TallyAreaEntry(string ttName, TallyArea ta)
        {
            this.TallyTypeName = ttName;
            this.TallyArea = ta;
        }

        // See: http://msdn.microsoft.com/en-us/library/system.icloneable.aspx
        object ICloneable.Clone()
        {
            return Clone();
        }

        public virtual TallyAreaEntry Clone()
        {
            // MemberwiseClone copies the _tallyArea reference, so a cloned entry still points to
            // the same TallyArea as its source, including when TallyArea.Clone clones its entries.
            var clone = (TallyAreaEntry)this.MemberwiseClone();

            clone._destinationList = new List<Destination>(this._destinationList);
            clone._backupDestList = new List<Destination>(this._backupDestList);

            return clone;
        }

        public override void CopyTo(TableEntry e)
        {
            // The target ends up sharing both destination lists, so adding a destination through
            // either entry affects the other.
            base.CopyTo(e);

            ((TallyAreaEntry)e)._tallyArea = _tallyArea;
            ((TallyAreaEntry)e)._destinationList = _destinationList;
            ((TallyAreaEntry)e)._backupDestList = _backupDestList;
            ((TallyAreaEntry)e)._pkType = _pkType;
        }

        public string TallyTypeName
        {
            get { return (this.Name); }
            set
            {
                this.Name = value;
            }
        }

        public override string PrimaryKey
        {
            get { return (this.TallyTypeName); }
            set
            {
                this.TallyTypeName = value;
            }
        }
        public PrimaryKeyType PrimaryKeyType
        {
            get { return (_pkType); }
        }

        public TallyArea TallyArea
        {
            get { return (_tallyArea); }
            set
            {
                _tallyArea = value;
            }
        }
    }
}
