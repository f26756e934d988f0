/*
 * Named macro entry whose Name is its primary key, with a value and a comment. ToString and
 * EntryInfo format it for display.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class RCPMacroDefinition : TableEntry, ITableEntry
    {
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
        private String _macroValue;
        private String _comment;

        /// <summary>
        /// The target must be an RCPMacroDefinition or the cast throws. The value, comment and key
        /// type are copied after the base fields.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);
            ((RCPMacroDefinition)e)._macroValue = this._macroValue;
            ((RCPMacroDefinition)e)._comment = this._comment;
            ((RCPMacroDefinition)e)._pkType = this._pkType;
        }

        public override String PrimaryKey
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        public PrimaryKeyType PrimaryKeyType
        {
            get
            {
                return _pkType;
            }
        }

        public String Value
        {
            get
            {
                return _macroValue;
            }
            set
            {
                _macroValue = value;
            }
        }

        public String Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
            }
        }

        /// <summary>
        /// With Name Cam1 and Value F1 this gives "Cam1 (F1)"; an empty or null value gives the
        /// name alone.
        /// </summary>
        public override String ToString()
        {
            if (!String.IsNullOrEmpty(Value))
            {
                return Name + " (" + Value + ")";
            }
            else
                return Name;
        }

        /// <summary>
        /// Appends the macro value and comment to the base text, each on its own CRLF-terminated
        /// line.
        /// </summary>
        public override string EntryInfo
        {
            get
            {
                return String.Format("{0}\r\nMacro Value: {1}\r\nComment: {2}\r\n",
                    base.EntryInfo,
                    Value,
                    Comment);
            }
        }
    }
}
