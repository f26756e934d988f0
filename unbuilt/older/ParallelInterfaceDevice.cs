/*
 * Base for parallel interface devices kept as named table entries. It holds the port, size and
 * address with the address range derived from them, plus the GPI input definitions and their
 * lookup tables. Setting Size or Address recomputes the physical range through CalculateRanges,
 * which needs both a port and a size. The logical range adds one when inputs are not configured to
 * start at zero. Subclasses supply device-specific properties such as Serial and PortName.
 */
namespace TallyConsoleApplication
{
	using System;
	using System.Collections;
    

	public abstract class ParallelInterfaceDevice : TableEntry, ITableEntry
	{
		protected ParallelInterfaceDeviceType _deviceType;

		/// <summary>
		/// rp and rgpo become the reserved device and GPO codes. The GPI input list and both hash
		/// tables start empty, so their getters return empty collections for a new device.
		/// </summary>
		public ParallelInterfaceDevice(char rp, char rgpo)
		{
            __reservedDeviceCode = rp;
            __reservedGPOcode = rgpo;
            _gpiInputDefinitions = new SortableBindingList<GPIInputDefinition>();
            _pkGPIInputDefHash = new Hashtable();
            _nameGPIInputDefHash = new Hashtable();
        }

        /// <summary>
        /// Both TSI accessors dereference the port, so a port must be set before they are read.
        /// </summary>
        public TSISystem TsiSystem
        {
            get { return _port.TSISystem; }
        }

        public int TsiInterfaceNumberIndex
        {
            get { return _port.TSISystem.InterfaceNumberIndex; }
        }

        protected char __reservedDeviceCode;
        public char ReservedDeviceCode
        {
            get { return __reservedDeviceCode; }
            set { __reservedDeviceCode = value; }
        }

        protected char __reservedGPOcode;
        public char ReservedGPOcode
        {
            get { return __reservedGPOcode; }
            set { __reservedGPOcode = value; }
        }

        /// <summary>
        /// e must be a ParallelInterfaceDevice, or the casts throw InvalidCastException. The
        /// collection fields are assigned by reference, so afterwards both entries share one list
        /// and the same hash tables.
        /// </summary>
        public override void CopyTo(TableEntry e)
		{
			base.CopyTo(e);

			((ParallelInterfaceDevice)e)._deviceType = _deviceType;
			((ParallelInterfaceDevice)e)._port = _port;
			((ParallelInterfaceDevice)e)._aliasName = _aliasName;
			((ParallelInterfaceDevice)e)._groupName = _groupName;
			((ParallelInterfaceDevice)e)._protocol = _protocol;
			((ParallelInterfaceDevice)e)._size = _size;
			((ParallelInterfaceDevice)e)._dipSwitch = _dipSwitch;
			((ParallelInterfaceDevice)e)._address = _address;
			((ParallelInterfaceDevice)e)._serial = _serial;
			((ParallelInterfaceDevice)e)._minRange = _minRange;
			((ParallelInterfaceDevice)e)._maxRange = _maxRange;
			((ParallelInterfaceDevice)e)._logicalMinRange = _logicalMinRange;
			((ParallelInterfaceDevice)e)._logicalMaxRange = _logicalMaxRange;
			((ParallelInterfaceDevice)e)._gpiInputDefinitions = _gpiInputDefinitions;
			((ParallelInterfaceDevice)e)._pkGPIInputDefHash = _pkGPIInputDefHash;
			((ParallelInterfaceDevice)e)._nameGPIInputDefHash = _nameGPIInputDefHash;
			((ParallelInterfaceDevice)e)._pkType = _pkType;
            ((ParallelInterfaceDevice)e).__reservedDeviceCode = __reservedDeviceCode;
            ((ParallelInterfaceDevice)e).__reservedGPOcode = __reservedGPOcode;
		}

		#region Properties

		virtual public ParallelInterfaceDeviceType DeviceType
		{
			get { return _deviceType; }
		}
		 
		/// <summary>
		/// The primary key is the entry Name, so reading or writing one reads or writes the other.
		/// </summary>
		public override String  PrimaryKey
		{
			get { return Name; }
			set { Name = value; }
		}
		private PrimaryKeyType _pkType = PrimaryKeyType.NAME;
		public PrimaryKeyType PrimaryKeyType
		{
			get { return _pkType; }
		}

        virtual public PortDevice Port
        {
            get { return _port; }
            set { _port = value; }
        }

        abstract public string Serial
        {
            get;
            set;
        }

        abstract public string PortName
        {
            get;
            set;
        }

		abstract public string AliasName
		{
			get;
			set;
		}

		abstract public string GroupName
		{
			get;
			set;
		}

        abstract public string DeviceAddress
        {
            get;
            set;
        }

        abstract public string ParallelIPAddress
        {
            get;
            set;
        }

        abstract public string ParallelIPPort
        {
            get;
            set;
        }

        abstract public string ParallelSubType
        {
            get;
            set;
        }

        abstract public bool IsTCP
        {
            get;
            set;
        }

		virtual public string Size
		{
			get { return _size; }
			set { _size = value; CalculateRanges(); }
		}

		/// <summary>
		/// Unlike Size and Address, the DIP switch setting does not affect the address range.
		/// </summary>
		virtual public string DIPSwitch
		{
			get { return _dipSwitch; }
			set { _dipSwitch = value; }
		}

		virtual public string Address
		{
			get { return _address; }
			set { _address = value; CalculateRanges(); }
		}

		virtual public int MinAddressRange
		{
			get { return _minRange; }
		}

		virtual public int MaxAddressRange
		{
			get { return _maxRange; }
		}

        virtual public int LogicalMinRange
		{
			// Adds one when GPI inputs are numbered from one, so a device at physical 8 starts at
			// logical 9.
			get { return _minRange + (Config.GPIInputBeginAtZero ? 0 : 1); }
        }

        virtual public int LogicalMaxRange
        {
			// Counts Size inputs from the logical start, so a start of 9 with Size "16" ends at 9
			// + 16 - 1 = 24. A non-numeric Size throws here.
			get { return LogicalMinRange + Convert.ToInt32(Size) - 1; }
        }

		#endregion

		#region Utility Methods

		protected void CalculateRanges()
		{
			// Conversion errors from non-numeric text are swallowed, which leaves the previous
			// range in place.
			try
			{
				// Without a port or a size, the ranges keep their earlier values.
				if (_port != null && (!String.IsNullOrEmpty(_size)))
				{
					// An empty address is stored as "0", so such a device starts at 0.
					if(_address ==  null || _address == "")
						_address = "0";
					int aBase = Convert.ToInt32(_address);

					int size = Convert.ToInt32(_size);
					_minRange = aBase;
					// Address "8" with Size "16" gives the range 8 to 23.
					_maxRange = _minRange + size - 1;
                    
                }
			}
			catch
			{
			}
		}
        
        /// <summary>
        /// Returns the table itself, so changes made through it show up in the device.
        /// </summary>
        public Hashtable GetGPIInputDefHash()
        {
            return _pkGPIInputDefHash;
        }

        public Hashtable GetGPIInputDefNameHash()
        {
            return _nameGPIInputDefHash;
        }

        protected SortableBindingList<GPIInputDefinition> _gpiInputDefinitions;
        protected Hashtable _pkGPIInputDefHash;
        protected Hashtable _nameGPIInputDefHash;

        public SortableBindingList<GPIInputDefinition> GPIInputDefTable
        {
            get { return _gpiInputDefinitions; }
            set { _gpiInputDefinitions = value; }
        }

        /// <summary>
        /// Finds the first definition whose Address text equals the decimal form of the number, so
        /// "7" matches 7 but "07" does not. Returns null when none match.
        /// </summary>
        public String GetGPIInputAlias(int gpiInputAddress)
        {
            String gpiInputAddressAsString = gpiInputAddress.ToString();
            String Alias = null;
            //we need to find the place
            foreach (GPIInputDefinition gpiInputDef in _gpiInputDefinitions)
            {
                if (gpiInputDef.Address==gpiInputAddressAsString)
                {
                    Alias = gpiInputDef.Name;
                    break;
                }
            }

            return Alias;
        }

		public LiveStatus TriggerLiveUpdate
		{
			get { return _triggerLiveUpdate; }
			set { _triggerLiveUpdate = value; }
		}

		public String SelectedColor
		{
			get { return _selectedColor; }
			set { _selectedColor = value; }
		}

        public override String ToString()
        {
            return Name;
        }
        /// <summary>
        /// Appends color, port name, size and address lines, each ending in CRLF, to the base entry
        /// text.
        /// </summary>
        public override String EntryInfo
        {
            get
            {
                return
                    base.EntryInfo +
                    String.Format(
                        "Color: {0}\r\n" +
                        "Port: {1}\r\n" +
                        "Size: {2}\r\n" +
                        "Address: {3}\r\n",
                        SelectedColor, PortName, Size, Address);
            }
        }
        #endregion

        protected string _aliasName;
        protected string _groupName;
        protected string _protocol;

        protected string _size;
        protected string _dipSwitch;
        protected string _address;
        protected string _serial;
        protected int _minRange;
        protected int _maxRange;
        protected int _logicalMinRange;
        protected int _logicalMaxRange;
        protected PortDevice _port;
        protected String _selectedColor;
        protected LiveStatus _triggerLiveUpdate;
	}
}
