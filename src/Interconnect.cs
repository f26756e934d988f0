/*
 * Describes a table entry for an interconnect whose origin is held as an IOSpec of device, level
 * and IO, with an optional reference to a Source. The string properties OriginName,
 * AvailableDeviceName and AvailableDeviceIO are views onto that single IOSpec, reading and writing
 * its parts. EntryInfo reports the device and IO views. Each instance gets a GUID at construction
 * that replaces the base sequential unique ID, and CopyTo carries that GUID over to the copy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public class Interconnect : TableEntry, ITableEntry, ITempSortIndex
    {
        public Source referencedSource;
        private System.Guid _uniqueID;

        // the following are used if the source is a target or another interconnect
        private IOSpec _originIOSpec = new IOSpec();


        private string _tempSortIndex;

        //Data members for table
        private PrimaryKeyType _pkType;

        public Interconnect()
        {
            // A fresh GUID for each constructed instance; CopyTo overwrites it, so a copied entry
            // reports the same UniqueID as its source.
            _uniqueID = Guid.NewGuid();
            _originIOSpec = new IOSpec();
        }

        // OriginIOSpec on a multi-level corresponds to the source NOT the destination we're converting to an IOSpec
        // OriginIOSpec will contain either null, or non-null device or io strings.
        // An 'empty' IOSpec will contain: null device, zero level list, null io.
        public IOSpec OriginIOSpec
        {
            get { return _originIOSpec; }
            set { _originIOSpec = value; }
        }

        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);
            IOSpec spec = null;
            if (this._originIOSpec != null)
            {
                spec = new IOSpec();
                // The copy gets a separate IOSpec object filled from the source's string form
                // rather than sharing it; a null origin stays null, while referencedSource is
                // shared as-is.
                spec.SetIOSpec(this._originIOSpec.ToString());
            }
            ((Interconnect)e)._originIOSpec = spec;
            ((Interconnect)e).referencedSource = this.referencedSource;
            ((Interconnect)e)._uniqueID = this._uniqueID;
            ((Interconnect)e)._tempSortIndex = this._tempSortIndex;
            ((Interconnect)e)._pkType = this._pkType;
        }

        // Replace the tableentry's sequential unique ID
        public override string UniqueID
        {
            get { return _uniqueID.ToString(); }
        }

        public PrimaryKeyType PrimaryKeyType
        {
            get { return _pkType; }
        }

        public string OriginName
        {
            get
            {
                // OriginName reads and writes the whole spec as one string, while the two
                // properties below edit its device and level part and its IO part separately.
                return _originIOSpec.ToString();
            }
            set
            {
                _originIOSpec.SetIOSpec(value);
            }
        }

        public void UpdateLevelList(TopologyObject to)
        {
            _originIOSpec.UpdateLeveList(to);
        }

        public string AvailableDeviceName
        {
            get
            {
                string d = _originIOSpec.ResourceDevice;
                string l = _originIOSpec.Level;
                
                // Worked example: device "Switcher" with level "2" gives "Switcher Level 2",
                // without a level just "Switcher", and with no device the result is empty even if
                // an IO is set.
                if (!string.IsNullOrEmpty(d))
                {
                    if (!string.IsNullOrEmpty(l))
                        return d + " Level " + l;
                    else
                        return d;
                }
                else
                    return "";
                
            }
            set
            {
                if (value != null)
                {
                    // p > 0 means the separator must follow a non-empty device name, and 7 is the
                    // length of " Level ". So "Switcher Level 2" splits into device "Switcher" and
                    // level "2", while text without the separator becomes the device with an empty
                    // level.
                    int p = value.IndexOf(" Level ");
                    string d = value;
                    string l = "";
                    if (p > 0)
                    {
                        d = value.Substring(0, p);
                        l = value.Substring(p + 7);
                        
                    }
                    else
                    {
                        d = value;
                    }
                    // The current IO is passed back in, so changing the device or level keeps the
                    // selected IO.
                    _originIOSpec.SetIOSpec(d, _originIOSpec.IO, l);
                }
                else
                {
                    // A null value rebuilds the whole spec from an empty string instead of passing
                    // the current IO back in.
                    _originIOSpec.SetIOSpec("");
                }
                Trace.TraceEvent("Origin device set to " + _originIOSpec?.ToString());
            }
        }

        public string AvailableDeviceIO
        {
            get
            {
                return _originIOSpec.IO;
            }
            set
            {
                // Only the IO part is assigned; device and level are left as they are.
                _originIOSpec.IO = value;
                Trace.TraceEvent("Origin device set to " + _originIOSpec?.ToString());
            }
        }

        public string TempSortIndex
        {
            get { return _tempSortIndex; }
            set { _tempSortIndex = value; }
        }

        public override string EntryInfo
        {
            get
            {

                return String.Format("{0}\r\nOrigin Device: {1}\r\nOrigin IO: {2}\r\n",
                    base.EntryInfo, this.AvailableDeviceName, this.AvailableDeviceIO);

            }
        }
    }
}
