/*
 * A tally type is a table entry keyed by its Name, so reading or writing PrimaryKey reads or
 * writes Name directly.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class TallyType : TableEntry, ITableEntry
    {
        
        PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        public TallyType()
        {
 
        }

        public TallyType(string tallyTypeName)
        {
            this.Name = tallyTypeName;
        }

        public override void CopyTo(TableEntry e)
        {
            // The cast after this call requires e to be a TallyType, otherwise it throws
            // InvalidCastException.
            base.CopyTo(e);
            ((TallyType)e)._pkType = _pkType;
 
        }

        public override String PrimaryKey 
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        public PrimaryKeyType PrimaryKeyType 
        {
            get { return _pkType; }
        }


    }
}
