/*
 * Defines a serializable input table entry keyed by its name, with its device input held in an
 * IOSpec. The spec is exposed both as one string and as separate device-name and IO properties for
 * UI binding. Writes through the UI properties change the IOSpec in place and log the new spec
 * through Trace. IOSpecShort prints just the IO part once a resource device is known.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Xml.Serialization;

namespace TallyConsoleApplication
{
    [XmlInclude(typeof(IOSpec)),XmlInclude(typeof(IOSpecShort))]
    public class InputDefinition : TableEntry
    {
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);
            // Builds a fresh IOSpec from this entry's spec string so that the copy does not share
            // the source's IOSpec object.
            IOSpec spec = new IOSpec();
            spec.SetIOSpec(_deviceInput.ToString());
            ((InputDefinition)e)._deviceInput = spec;
            ((InputDefinition)e)._pkType = _pkType;
        }

        public string GetFallbackName() { return Name; }

        public override string PrimaryKey { get { return Name; } set { Name = value; } }

        [XmlIgnore]
        public PrimaryKeyType PrimaryKeyType { get { return _pkType; } }

        public string DeviceInput
        {
            get { return _deviceInput.ToString(); }
            set
            {
                _deviceInput.SetIOSpec(value);
            }
        }
        //UI bindings:
        public string AvailableDeviceName
        {
            get
            {
                string rd = _deviceInput.ResourceDevice;
                string lvl = _deviceInput.Level;
                // Joins device and level: device "Mixer" with level "2" gives "Mixer Level 2".
                // Without a device the result is empty, even if a level is set.
                if( !String.IsNullOrEmpty(rd) )
                {
                    if( !String.IsNullOrEmpty(lvl) )
                        return rd + " Level " + lvl;
                    else
                        return rd;
                }
                return "";
            }
            set
            {
                if (value != null)
                {
                    int levelindex = value.IndexOf(" Level ");
                    string devname = value;
                    string level = "";
                    // 7 is the length of " Level ", so "Mixer Level 2" splits at index 5 into
                    // "Mixer" and "2". A match at index 0 is not split, and the whole text becomes
                    // the device name.
                    if (levelindex > 0)
                    {
                        devname = value.Substring(0, levelindex);
                        level = value.Substring(levelindex + 7);
                    }
                    else
                        devname = value;
                    // Keeps the current IO part; only the device and the level are replaced.
                    _deviceInput.SetIOSpec(devname, _deviceInput.IO, level);
                }
                else _deviceInput.SetIOSpec("");
                Trace.TraceEvent("Input device set to " + _deviceInput);
            }
        }
        public string AvailableDeviceIO
        {
            get { return _deviceInput.IO; }
            set { _deviceInput.IO = value; Trace.TraceEvent("Input device set to " + _deviceInput); }
        }

        public override string ToString()
        {
            return this.Name != null ? this.Name : "";
        }

        [XmlIgnore] 
        public override string EntryInfo
        {
            get
            {
                return String.Format("{0}\r\nDevice: {1}\r\nDevice Input: {2}\r\n", base.EntryInfo, AvailableDeviceName, AvailableDeviceIO);
            }
        }

        private IOSpec _deviceInput = new IOSpec();
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
    }

    class IOSpecShort : IOSpec
    {
        public IOSpecShort() { _valid = false; }
        public IOSpecShort(string iospec) { _originalString = iospec; SetIOSpec(iospec); }
        public override string ToString()
        {
            // Shows only the IO part when a resource device was parsed, and otherwise the string
            // given to the constructor.
            if (_resourceDevice != null)
                return _io;
            else
                return _originalString;
        }
    }
}
