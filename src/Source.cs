/*
 * A named source entry that adds a priority, a temporary sort key and links to an interconnect, a
 * destination and a resource item on top of ResourceItem. Both constructors still run the base
 * constructor, so each new Source gets its own Guid.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication{
    public class Source : ResourceItem, ITableEntry, ITempSortIndex{
        private String _priority;
        /// <summary>
        /// Public fields, copied by plain assignment in CopyTo along with the priority.
        /// </summary>
        public Interconnect referencedInterconnect = null;
        public Destination referencedDestination = null;
        public ResourceItemIO referencedResourceItem = null;

        public Source() : base() { }
        public Source(String _name) {
            Name = _name;
        }
        public override void CopyTo(TableEntry e) {
            base.CopyTo(e);
            ((Source)e)._priority = _priority;
            ((Source)e).referencedInterconnect = referencedInterconnect;
            ((Source)e).referencedDestination = referencedDestination;
            ((Source)e).referencedResourceItem = referencedResourceItem;
        }
        public String Priority {
            get{
				return _priority;	
			}
			set{
				_priority = value;	
			}
		}

        /// <summary>
        /// Returns an empty string rather than null when Name is unset.
        /// </summary>
        public override String ToString() {
            if (Name != null)
                return Name;
            else 
                return "";
        }

        public String TempSortIndex {
            get { return _tempSortIndex; }
            set { _tempSortIndex = value; }
        }
        public override string EntryInfo {
            // String.Format prints a null Priority as an empty value after the label.
            get { return String.Format("{0}\r\nPriority: {1}\r\n", base.EntryInfo, Priority); }
        }
        private String _tempSortIndex;
    }
}
