/*
 * Defines the shared base for parallel interface devices, each tied to one PortDevice, and a
 * helper that tracks occupied GPI input addresses. The base class derives a physical address range
 * from its Address and Size strings and recomputes it whenever either is set. It exposes a logical
 * range shifted according to Config.GPIInputBeginAtZero. GPI input definitions live in a sortable
 * binding list alongside two hashtables created empty in the constructor. CopyTo shares these
 * collections with the target, while Clone copies the hashtables and the port. GPIInputMapping
 * keeps one byte per address and refuses blocks that overlap addresses already marked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace TallyConsoleApplication
{
    // The class is parallel to a PortDevice.
    public abstract class ParallelInterfaceDevice : TableEntry, ITableEntry, ICloneable
    {
        protected ParallelInterfaceDeviceType _deviceType;
        // The port device must be unique for each PortDevice; one-to-one
        protected PortDevice _port;
        protected string _aliasName;
        protected string _groupName;

        protected string _protocol;
        protected string _size;
        protected string _dipSwitch;
        protected string _address;
        protected string _serial;

        /// <summary>
        /// Physical range bounds set only by CalculateRanges. The logical fields below are copied
        /// by CopyTo, but the logical range properties compute from _minRange and Size instead.
        /// </summary>
        protected int _minRange;
        protected int _maxRange;
        protected int _logicalMinRange;
        protected int _logicalMaxRange;

        protected string _selectedColor;

        protected LiveStatus _triggerLiveUpdate;

        // List of:
        // Name
        // Address
        // Color
        // DisplayName (could be empty)
        protected SortableBindingList<GPIInputDefinition> _gpiInputDefinitions;
        /// <summary>
        /// Both hashtables start empty in the constructor and are returned as-is by the getters
        /// below, so callers fill and read them directly.
        /// </summary>
        protected Hashtable _pkGPIInputDefHash;
        protected Hashtable _nameGPIInputDefHash;

        //GPI code masks
        protected char __reservedDeviceCode;
        protected char __reservedGPOcode;

        // User editable.
        public abstract string Serial { get; set; }
        public abstract string PortName { get; set; }
        public abstract string AliasName { get; set; }
        public abstract string GroupName { get; set; }
        public abstract string DeviceAddress { get; set; }
        public abstract string ParallelIPAddress { get; set; }
        public abstract string ParallelIPPort { get; set; }
        public abstract string ParallelSubType { get; set; }
        public abstract bool IsTCP { get; set; }
        public abstract bool IsActive { get; set; }

        public ParallelInterfaceDevice(char rp, char rgpo)
        {  
            // The two reserved codes come from the derived class constructor and can later be
            // changed through their properties; the definition list and both hashtables start
            // empty.
            __reservedDeviceCode = rp;
            __reservedGPOcode = rgpo;

            _gpiInputDefinitions = new SortableBindingList<GPIInputDefinition>();
            _pkGPIInputDefHash = new Hashtable();
            _nameGPIInputDefHash = new Hashtable();
        }

        /// <summary>
        /// Entries are keyed by name: PrimaryKey below reads and writes Name.
        /// </summary>
        private PrimaryKeyType _pkType = PrimaryKeyType.NAME;

        public TSISystem TsiSystem
        {
            // Both TSI properties dereference the port, so they throw NullReferenceException while
            // Port is unassigned.
            get { return _port.TSISystem; }
        }

        public int TsiInterfaceNumberIndex
        {
            get { return _port.TSISystem.InterfaceNumberIndex; }
        }


        public char ReservedDeviceCode
        {
            get
            { return __reservedDeviceCode; }
            set
            { __reservedDeviceCode = value; }
        }

        public char ReservedGPOcode
        {
            get
            { return __reservedGPOcode; }
            set
            { __reservedGPOcode = value; }
        }

        //Copies this object's fields, including the reserved character fields, into the given entry
        public override void CopyTo(TableEntry e)
        {
            // Reference fields are assigned, not copied: the target shares the same port,
            // definition list and both hashtables, so changes made through either entry show in
            // the other.
            base.CopyTo(e);
            ((ParallelInterfaceDevice)e)._deviceType = this._deviceType;
            ((ParallelInterfaceDevice)e)._port = this._port;
            ((ParallelInterfaceDevice)e)._aliasName = this._aliasName;
            ((ParallelInterfaceDevice)e)._groupName = this._groupName;
            ((ParallelInterfaceDevice)e)._protocol = this._protocol;
            ((ParallelInterfaceDevice)e)._size = this._size;
            ((ParallelInterfaceDevice)e)._dipSwitch = this._dipSwitch;
            ((ParallelInterfaceDevice)e)._address = this._address;
            ((ParallelInterfaceDevice)e)._serial = this._serial;
            ((ParallelInterfaceDevice)e)._minRange = this._minRange ;
            ((ParallelInterfaceDevice)e)._maxRange = this._maxRange ;
            ((ParallelInterfaceDevice)e)._logicalMinRange = this._logicalMinRange;
            ((ParallelInterfaceDevice)e)._logicalMaxRange = this._logicalMaxRange;
            ((ParallelInterfaceDevice)e)._gpiInputDefinitions = this._gpiInputDefinitions;
            ((ParallelInterfaceDevice)e)._pkGPIInputDefHash = this._pkGPIInputDefHash;
            ((ParallelInterfaceDevice)e)._nameGPIInputDefHash = this._nameGPIInputDefHash;
            ((ParallelInterfaceDevice)e)._pkType = this._pkType;
            ((ParallelInterfaceDevice)e).__reservedDeviceCode = this.__reservedDeviceCode;
            ((ParallelInterfaceDevice)e).__reservedGPOcode = this.__reservedGPOcode;
        }

        public virtual ParallelInterfaceDeviceType DeviceType
        {
            get { return _deviceType; }
        }

        public override string PrimaryKey
        {
            get { return Name; }
            set { Name = value; }
        }

        public PrimaryKeyType PrimaryKeyType
        {
            get { return _pkType; }
        }

        public virtual PortDevice Port
        {
            get { return _port; }
            // Setting Port does not recompute ranges, so Port must be assigned before Size or
            // Address for CalculateRanges to take effect.
            set { _port = value; }
        }

        public virtual string Size
        {
            get { return _size; }
            set
            {
                _size = value;
                CalculateRanges();
            }
        }

        public virtual string DIPSwitch
        {
            get { return _dipSwitch; }
            set { _dipSwitch = value; }
        }

        public virtual string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                CalculateRanges();
            }
        }

        public virtual int MinAddressRange
        {
            get { return _minRange; }
        }

        public virtual int MaxAddressRange
        {
            get { return _maxRange; }
        }

        public virtual int LogicalMinRange
        {
            // Worked example: Address "16" and Size "8" give physical 16 to 23. With
            // GPIInputBeginAtZero false the logical range is 17 to 24, and with it true the
            // logical range is 16 to 23.
            get { return _minRange + (Config.GPIInputBeginAtZero ? 0 : 1); }
        }

        public virtual int LogicalMaxRange
        {
            // Size is converted on every read, so a non-numeric Size throws FormatException here
            // even though CalculateRanges swallows the same error.
            get { return LogicalMinRange + Convert.ToInt32(Size) - 1; }
        }

        protected void CalculateRanges()
        {
            try
            {
                // Nothing happens without a port or a size, which leaves the previous range in
                // place.
                if ((_port != null) && !String.IsNullOrEmpty(_size))
                {
                    // An empty address is written back as "0", so the Address getter returns "0"
                    // afterwards.
                    if ((_address == null) || (_address == ""))
                        _address = "0";
                    // If either string is not an integer, Convert throws, the empty catch below
                    // ignores it, and both bounds keep their previous values.
                    int a = Convert.ToInt32(_address);
                    int s = Convert.ToInt32(_size);
                    _minRange = a;
                    _maxRange = _minRange + s - 1;

                }
            }
            catch
            { }
        }

        public Hashtable GetGPIInputDefHash()
        {
            return _pkGPIInputDefHash;
        }

        public Hashtable GetGPIInputDefNameHash()
        {
            return _nameGPIInputDefHash;
        }

        public SortableBindingList<GPIInputDefinition> GPIInputDefTable
        {
            get { return _gpiInputDefinitions; }
            set { _gpiInputDefinitions = value; }
        }

        public string GetGPIInputAlias(int gpiInputAddress)
        {
            // The lookup compares strings, so a definition stored as "016" does not match address
            // 16. The first match wins, and null means no definition has that address.
            string addInStr = gpiInputAddress.ToString();
            string rStr = null;

            foreach (GPIInputDefinition gpiInputDef in _gpiInputDefinitions)
            {
                if (gpiInputDef.Address == addInStr)
                {
                    rStr = gpiInputDef.Name;
                    break;
                }
            }

            return rStr;
        }

        public LiveStatus TriggerLiveUpdate
        {
            get { return _triggerLiveUpdate; }
            set { _triggerLiveUpdate = value; }
        }

        public string SelectedColor
        {
            get { return _selectedColor; }
            set { _selectedColor = value; }
        }

        public override string ToString()
        {
            return Name;
        }


        public override string EntryInfo
        {
            get
            {
                return String.Format("{0}\r\nPort: {1}\r\nSize: {2}\r\nAddress: {3}\r\n",
                    base.EntryInfo, PortName, Size, Address, SelectedColor);
            }
        }
        public object Clone(Dictionary<Object, Object> cloneMap = null)
        {

            if (cloneMap == null)
            { cloneMap = new Dictionary<Object, Object>(); }
            // Check if this object is already cloned.
            if (cloneMap.ContainsKey(this))
            {
                return cloneMap[this];
            }
            // MemberwiseClone copies every field, including the definition list, which stays
            // shared; the lines that follow replace the port and the two hashtables.
            ParallelInterfaceDevice cloned = (ParallelInterfaceDevice)this.MemberwiseClone();
            // Store it in the clonemap.
            cloneMap[this] = cloned;

            // Now clone all referenced objects.
            cloned._port = (this._port != null) ? this._port.Clone() : null;
            // Hashtable.Clone is shallow: the clone gets new tables holding the same key and value
            // objects. The port above is cloned with its own Clone, outside this cloneMap.
            cloned._pkGPIInputDefHash = (Hashtable)(this._pkGPIInputDefHash.Clone());
            cloned._nameGPIInputDefHash = (Hashtable)(this._nameGPIInputDefHash.Clone());
            return cloned;
        }

        public object Clone()
        {
            // A new map is created for each call, so each top-level clone is copied independently.
            return Clone(new Dictionary<Object, Object>());
        }

        public ParallelInterfaceDevice CloneTyped()
        {
            return (ParallelInterfaceDevice)(Clone());
        }
    }

    /// <summary>
    /// Marks occupied addresses in a byte array indexed by address, where 1 means taken and 0 means
    /// free; the array grows only as far as the end of the highest block added.
    /// </summary>
    internal class GPIInputMapping
    {
        private byte[] addressSpace;

        public GPIInputMapping()
        {
            addressSpace = new byte[0];
        }

        private void EnlargeAddressSpaceBy(int amount)
        {
            byte[] newspace = new byte[addressSpace.Length + amount];
            Array.Copy(addressSpace, newspace, addressSpace.Length);
            addressSpace = newspace;
        }

        private void EnlargeAddressSpaceTo(int amount)
        {
            // Only grows the array. Array.Copy keeps the existing marks, and the new tail starts
            // at zero.
            if (amount > addressSpace.Length)
            {
                byte[] newspace = new byte[amount];
                Array.Copy(addressSpace, newspace, addressSpace.Length);
                addressSpace = newspace;
            }
        }

        public void Clear()
        {
            // Replaces the array with an empty one, which frees every address.
            addressSpace = new byte[0];
        }

        public void AddBlock(int startAddress, int length)
        {
            // A conflicting block is dropped entirely; the caller gets no return value, only the
            // error that BlockConflicts passes to Trace.LogError.
            if (!BlockConflicts(startAddress, length))
            {
                if (startAddress + length > addressSpace.Length)
                {
                    EnlargeAddressSpaceTo(startAddress + length);
                }

                // Worked example: AddBlock(0, 8) and then AddBlock(4, 8) conflicts at 4 and is
                // skipped. A following AddBlock(8, 4) finds no marks, grows the array to 12 and
                // marks 8 to 11.
                for (int i = startAddress; (i < startAddress + length); i++)
                {
                    addressSpace[i] = 1;
                }
            }
        }

        private bool BlockConflicts(int startAddress, int length)
        {
            // The loop stops at the array end, since addresses past it have never been marked and
            // count as free.
            for (int i = startAddress; (i < addressSpace.Length) && (i < startAddress + length); i++)
            {
                if (addressSpace[i] == 1)
                {
                    Trace.LogError("GPI Input block conflict from address " + startAddress.ToString() + " with length " + length.ToString());
                    return true;
                }
            }
            return false;
        }
    }
}
