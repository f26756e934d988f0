/*
 * Holds one GPI input table entry on top of the base TableEntry data: an input value, an address,
 * a selected colour and a live-update status, keyed by the entry's Name. CopyTo and EntryInfo each
 * run the base class version first and then add this type's own fields.
 */
using System;

namespace TallyConsoleApplication
{
    // Represents a GPI input table entry
    public class GPIInputDefinition : TableEntry, ITableEntry
    {
        private string _inputValue;                                     // used by GPI
        private string _address;                                        // used by GPI
        protected string _selectedColor;                                // used by GPI

        protected LiveStatus _triggerLiveUpdate;

        /// <summary>
        /// The target must be a GPIInputDefinition or the casts throw InvalidCastException. Base
        /// fields are copied first, then the input value, the address and the primary-key type.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);
           
            ((GPIInputDefinition)e)._inputValue = this._inputValue;
            ((GPIInputDefinition)e)._address = this._address;

            ((GPIInputDefinition)e)._pkType = this._pkType;
        }

        public PrimaryKeyType PrimaryKeyType
        {
            get
            {
                return _pkType;
            }
        }

        public string Value
        {
            get
            {
                return _inputValue;
            }
            set
            {
                _inputValue = value;
            }
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

        /// <summary>
        /// The primary key is the entry's Name, so setting PrimaryKey renames the entry.
        /// </summary>
        public override string PrimaryKey
        {
            get { return Name; }
            set { Name = value; }
        }

        public LiveStatus TriggerLiveUpdate
        {
            get
            {
                return _triggerLiveUpdate;
            }
            set
            {
                _triggerLiveUpdate = value;
            }
        }

        public string SelectedColor
        {
            get
            {
                return _selectedColor;
            }
            set
            {
                _selectedColor = value;
            }
        }

        public override string EntryInfo
        {
            get
            {
                // Appends three CRLF-terminated lines after the base text, for example "Input #:
                // 3", "Address: 12" and "Color: Red". A null value prints as empty.
                string str = String.Format( 
        "{0}\r\n" +
        "Input #: {1}\r\n" +
        "Address: {2}\r\n" +
        "Color: {3}\r\n", base.EntryInfo, this.Value, this.Address, this.SelectedColor);

                return str;
            }
        }

        /// <summary>
        /// Starts as NAME; the PrimaryKeyType property returns this value.
        /// </summary>
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
    }
}
