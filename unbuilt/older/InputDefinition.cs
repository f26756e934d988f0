/*
 * A named input entry that keeps its device input as an IOSpec. DeviceInput reads and writes the
 * whole spec as one string. AvailableDeviceName and AvailableDeviceIO read and write its parts:
 * the device name with an optional level, and the IO. Name doubles as the primary key, and
 * EntryInfo adds device lines to the base text. IOSpecShort is an IOSpec whose text shows only the
 * IO part once a resource device is set.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class InputDefinition : TableEntry, ITableEntry
    {
        IOSpec _deviceInput = new IOSpec();
        /// <summary>
        /// Fixed at NAME: no setter exists, and CopyTo carries it over.
        /// </summary>
        PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        public InputDefinition()
        {
        }

        /// <summary>
        /// Copy entries into another object.
        /// 
        /// Overridden by inheriting classes to add its items.
        /// </summary>
        /// <param name="e">Object creating copy.</param>
        public override void CopyTo(TableEntry e)
        {
            // The copy gets its own IOSpec, so later edits on either entry stay separate.
            base.CopyTo(e);
            ((InputDefinition)e)._deviceInput = new IOSpec();
            ((InputDefinition)e)._deviceInput.SetIOSpec(_deviceInput.ToString());
            ((InputDefinition)e)._pkType = _pkType;
        }

        public string GetFallbackName()
        {
            return Name;
        }

        #region Properties
        public override string PrimaryKey
        {
            get
            {
                return Name;
            }
            set
            {
                // Writing the key renames the entry, since both are the same Name.
                Name = value;
            }
        }
        public PrimaryKeyType PrimaryKeyType
        {
            get
            {
                return _pkType;
            }
        }


        public string DeviceInput
        {
            get
            {
                return _deviceInput.ToString();
            }
            set
            {
                _deviceInput.SetIOSpec(value);
            }
        }


        public string AvailableDeviceName
        {
            get
            {
                // Example: device "Router" with level "A" gives "Router Level A". The same device
                // with no level gives "Router". No device gives "" whatever the level is.
                string dn = _deviceInput.ResourceDevice;
                string lvl = _deviceInput.Level;
                if (!String.IsNullOrEmpty(dn))
                {
                    if (!String.IsNullOrEmpty(lvl))
                    {
                        return dn + " Level " + lvl;
                    }
                    return dn;
                }
                return "";
            }
            set
            {
                if (value != null)
                {
                    // Splits at the first " Level ", which is 7 characters long. "Router Level A"
                    // gives i = 6, n = "Router" and l = "A". Because i must be above 0, a value
                    // starting with " Level " stays whole as the name. The current IO is kept, and
                    // the result matches the getter's format.
                    int i = value.IndexOf(" Level ");
                    string n = value;
                    string l = "";
                    if (i > 0)
                    {
                        n = value.Substring(0, i);
                        l = value.Substring(i + 7);
                    }
                    else
                    {
                        n = value;
                    }
                    _deviceInput.SetIOSpec(n, _deviceInput.IO, l);
                }
                else
                {
                    // A null value resets the whole spec from an empty string instead of keeping
                    // the IO.
                    _deviceInput.SetIOSpec("");
                }
                Trace.TraceEvent("Input device set to " + _deviceInput?.ToString());
            }
        }

        public string AvailableDeviceIO
        {
            get
            {
                return _deviceInput.IO;
            }
            set
            {
                // Changes only the IO part; the device name and level stay.
                _deviceInput.IO = value;
                Trace.TraceEvent("Input device set to " + _deviceInput?.ToString());
            }
        }

        public override string ToString()
        {
            // Gives "" rather than null when Name is unset.
            if (Name != null)
            {
                return Name;
            }
            return "";
        }

        public override string EntryInfo
        {
            get
            {
                // Adds two CRLF-ended lines with the device name and IO.
                return String.Format("{0}\r\nDevice: {1}\r\nDevice Input: {2}\r\n", base.EntryInfo, AvailableDeviceName, AvailableDeviceIO);
            }
        }
        #endregion Properties
    }

    class IOSpecShort : IOSpec
    {
        public IOSpecShort()
        {
            // The default constructor marks the spec not valid.
            _valid = false;
        }
        public IOSpecShort(string iospec)
        {
            // Keeps the raw text before parsing so ToString can fall back to it.
            _originalString = iospec;
            SetIOSpec(iospec);
        }

        public override string ToString()
        {
            // When _resourceDevice is set, only _io is returned; otherwise the string passed to
            // the constructor comes back.
            if (_resourceDevice != null)
                return _io;
            return _originalString;
        }
    }
}
