/*
 * Models one configured device port as a table entry: its device type, the device template that
 * goes with that type, two network addresses, serial settings and a set of flags. Setting Type,
 * TypeName or Protocol loads a template from the status or resource device libraries reached
 * through frmTallySystem.mainFormControl. PortUsage reads that template, and the IP octet and port
 * setters use it to choose between override ports, template default ports and the current port. A
 * static table maps third-party GPI names to types and is filled the first time a PortDevice is
 * constructed. Clone gives the copy its own address list, while CopyTo shares references with the
 * target.
 */
using System;
using System.ComponentModel;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Every instance starts with type NONE, an empty alias, two new address objects and a new
	/// Guid. The type name table, the third-party lookup and the static helpers are shared by all
	/// instances.
	/// </summary>
	public class PortDevice : TableEntry, ICloneable, ITableEntry
	{
		public      const int TcpIdCHar = 12;             // Index at which TCP/IP is supported
		/// <summary>
		/// PrimaryPortIdx checks for third-party GPI before TCP/IP, so a third-party GPI device
		/// that also uses TCP/IP gets 15, not 12.
		/// </summary>
		public      const int Gpi3rdPartyIdChar = 15;     // Index at which 3rd Party GPI is supported

        /// <summary>
        /// TypeName casts between an index into this array and PortDeviceType. Entry i must
        /// therefore name the enum value whose integer is i, and any reordering changes what every
        /// stored type name means.
        /// </summary>
        private     static  string[] portTypeList = {   "Switcher", "Router", "UMD", "4211", "TXI-Series", "RCP", "None", "Virtual GPI (TCP/IP)", "Virtual GPI (Serial)", "Ember+", "GrassValleyLDK", "ModBusRtu", "ModBusAscii", "Smpte2110", "Future", "LCP" };

        /// <summary>
        /// The order must match the third-party names in portTypeList, because the constructor
        /// pairs them by position. The same six values are also hard-coded in
        /// isThirdPartyGPIPortDeviceType and in PortUsage.
        /// </summary>
        public      static  PortDeviceType[]
                                thirdPartyGpiTypes = { PortDeviceType.PARALLEL_EMBER_PLUS, PortDeviceType.PARALLEL_GRASS_VALLEY_LDK, 
                                    PortDeviceType.PARALLEL_MODBUS_RTU, PortDeviceType.PARALLEL_MODBUS_ASCII, PortDeviceType.PARALLEL_SMPTE_2110, PortDeviceType.PARALLEL_FUTURE };
        /// <summary>
        /// Static initializers run in textual order, so these two counts must stay above
        /// firstThirdPartyGpiType. If they were moved below it, that field would be computed from
        /// zeros.
        /// </summary>
        private     static  int numThirdPartyGpiTypes = thirdPartyGpiTypes.Length;
        private     static  int numGpiTypes = portTypeList.Length;
        /// <summary>
        /// Assumes the third-party GPI names sit just before the last entry ("LCP") of portTypeList,
        /// in the same order as thirdPartyGpiTypes. With 16 names and 6 types this gives 9, so the
        /// first third-party name taken is "Ember+". Adding a name to portTypeList or a type to
        /// thirdPartyGpiTypes shifts every name this lookup maps.
        /// </summary>
        private     static  int firstThirdPartyGpiType = numGpiTypes - numThirdPartyGpiTypes - 1;

        /// <summary>
        /// One name-to-type pair in the third-party GPI lookup. It holds no behaviour of its own.
        /// </summary>
        private     struct  portTypeLookup_struct
        {
            public  string              name;
            public  PortDeviceType      type;
        }
        /// <summary>
        /// Stays null until the first PortDevice constructor runs, and that constructor fills it
        /// once for the whole process.
        /// </summary>
        private     static  portTypeLookup_struct[] 
                            portTypeLookup = null;

        /// <summary>
        /// Linear search over the six pairs, returning null when pdt is not a third-party GPI type.
        /// The caller must have constructed at least one PortDevice first; otherwise portTypeLookup
        /// is null and the foreach throws.
        /// </summary>
        public static string getThirdPartyGPIPortTypeName(PortDeviceType pdt)
        {   foreach (portTypeLookup_struct ptls in portTypeLookup)
            {   if (pdt == ptls.type)
                    return ptls.name;
            }
            return null;
        }

        /// <summary>
        /// The name must match exactly, including case, so "ember+" returns NONE. The same
        /// precondition applies as for the name lookup: some PortDevice must already have been
        /// constructed.
        /// </summary>
        public static PortDeviceType getThirdPartyGPIPortType(string name)
        {   foreach (portTypeLookup_struct ptls in portTypeLookup)
            {   if (name == ptls.name)
                    return ptls.type;
            }
            return PortDeviceType.NONE;
        }

        /// <summary>
        /// This switch does not read thirdPartyGpiTypes. Adding a third-party type means updating
        /// this switch, that array and the name list together.
        /// </summary>
        public static bool isThirdPartyGPIPortDeviceType(PortDeviceType Type)
        {   switch (Type)
            {   case PortDeviceType.PARALLEL_EMBER_PLUS:
                case PortDeviceType.PARALLEL_GRASS_VALLEY_LDK:
                case PortDeviceType.PARALLEL_MODBUS_RTU:
                case PortDeviceType.PARALLEL_MODBUS_ASCII:
                case PortDeviceType.PARALLEL_SMPTE_2110:
                case PortDeviceType.PARALLEL_FUTURE:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Applies the same six-case test to the separate ParallelInterfaceDeviceType enum, so both
        /// enums have to keep these members in step.
        /// </summary>
        public static bool isParallelInterfaceDeviceType(ParallelInterfaceDeviceType Type)
        {
            switch (Type)
            {
                case ParallelInterfaceDeviceType.PARALLEL_EMBER_PLUS:
                case ParallelInterfaceDeviceType.PARALLEL_GRASS_VALLEY_LDK:
                case ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU:
                case ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII:
                case ParallelInterfaceDeviceType.PARALLEL_SMPTE_2110:
                case ParallelInterfaceDeviceType.PARALLEL_FUTURE:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Name-based form of the test above. It is true exactly when the name is one of the six
        /// looked-up third-party names.
        /// </summary>
        private bool isThirdPartyGPIPortDeviceType(string Type)
        {   return getThirdPartyGPIPortType(Type) != PortDeviceType.NONE;
        }

        /// <summary>
        /// Normally written through the Type setter, which also loads a template. The TypeName
        /// setter writes it directly on an unknown name, leaving deviceInfo as it was.
        /// </summary>
        private     PortDeviceType          _type;
		/// <summary>
		/// Public and reassigned by the Type, Protocol and Device setters. Clone does not copy the
		/// object this points to, so a clone and its source point at the same template.
		/// </summary>
		public		DeviceTemplateInfo      deviceInfo;
        /// <summary>
        /// The TSIName getter replaces this with a fresh lookup by name on every read.
        /// </summary>
        private     TSISystem               _tsi;
        private     string                  _routerLevel;
		private     string                  _VIPGroupName;
		private     string                  _aliasName;
        /// <summary>
        /// Only read and written through Gpi3rdPartyId and copied by CopyTo.
        /// </summary>
        private     int                     _gpi3rdPartyPortId;

		# region Device settings

		/// <summary>
		/// Starts as an empty string, so DeviceAddress returns "" rather than null until it is set.
		/// </summary>
		private     string                  _devAddress = "";

		/// <summary>
		/// These lists are read only by CommSettings. A stored value must equal an entry exactly,
		/// so for example "9600.0" is reset to "9600".
		/// </summary>
		private     readonly string []      commBaudRate = { "9600", "19200", "38400", "57600", "76800", "115200" };
		private     readonly string []      commDataBits = { "5", "6", "7", "8" };
		private     readonly string []      commStopBits = { "1", "1.5", "2" };
		/// <summary>
		/// CommSettings compares only the first letter of each entry with the stored parity.
		/// </summary>
		private     readonly string []      commParity = { "Even", "Odd", "None" };

		/// <summary>
		/// Router sizes are kept as strings; both default to "2048".
		/// </summary>
		private     string                  _devRouterInputSize = (2048).ToString();
		private     string                  _devRouterOutputSize = (2048).ToString();
		private     string                  _userName;
		private     string                  _passWord;
		private     string                  _deviceUrl;
		/// <summary>
		/// The constructor creates both address objects, and the octet and port setters then change
		/// them in place through SetAddress.
		/// </summary>
		private     IPAddress               _devIP1;
		private     IPAddress               _devIP2;
		private     string                  _devPrimaryCOM;
		private     string                  _devSecondaryCOM;
		private     string                  _devBaudRate;
		private     string                  _devDataBits;
		private     string                  _devStopBits;
		private     string                  _devParity;
		private     string                  _devGPIBaseAddr;
		/// <summary>
		/// Set false in the constructor and otherwise changed only through ModifiedDefaultReEntries
		/// or CopyTo.
		/// </summary>
		private     bool                    _modifiedDefaultReEntries;
		private     bool                    _devUseDefaultReEntries;
		private     bool                    _devAsShortNameSource;
		private     bool                    _devAsLongNameSource;
		private     bool                    _devAsConfigurationSource;

		private     bool                    _devCreatesAllInputs;
		private     bool                    _devCreatesAllOutputs;
		private     bool                    _devNonVolatile;
		/// <summary>
		/// Only stored here and shown in EntryInfo; none of the comm setters in this class read it.
		/// </summary>
		private     bool                    _overrideDefaultCommSettings;
		private     bool                    _overridePrimaryIPPort;
		private     bool                    _overrideSecondaryIPPort;
		/// <summary>
		/// Applied to the address only while the matching Override…IPPort flag is true. Setting
		/// either string re-applies the port straight away.
		/// </summary>
		private     string                  _primaryOverridePort;
		private     string                  _secondaryOverridePort;

		#endregion

		private     string                  _uniqueIndex;

		public      BindingList<string>     MVPIPAddressList;						// Holds list of MultiViewer Pro IP Addresses

		/// <summary>
		/// A new Guid is made per constructor call, but Clone and CopyTo both carry it over. A copy
		/// therefore reports the same UniqueID as its source.
		/// </summary>
		private     Guid    _uniqueID;
        private     PrimaryKeyType _pkType;
        /// <summary>
        /// Becomes true only when the primary octet or port setter takes the template's default
        /// port. Both setters clear it first, and CopyTo does not copy it.
        /// </summary>
        private     bool    _isUsingDefaultPrimaryNetworkPort;

		#region Routines that define the objects behavior

        /// <summary>
        /// The explicit interface form forwards to the typed virtual Clone, so subclasses that
        /// override Clone are honoured through ICloneable too.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// MemberwiseClone copies every field, and the lines that follow replace the reference
        /// fields that must not be shared. Strings need no such step.
        /// </summary>
        public virtual PortDevice Clone()
        {
            PortDevice retObj = (PortDevice)MemberwiseClone();
            // Without a new list the clone and the source would share one BindingList, and adding
            // an address to either would show in both.
            retObj.MVPIPAddressList = new BindingList<string>();            // Clear list so it's not a shallow clone...

            foreach (string p in MVPIPAddressList)                          // Add entries to newly allocated list...
                retObj.MVPIPAddressList.Add((string)p.Clone());
            
            // The TSI system and both addresses are replaced by whatever their own Clone methods
            // return. deviceInfo is left pointing at the source's template.
            if (_tsi != null)
                retObj._tsi = _tsi.Clone();
            if (_devIP1 != null)
                retObj._devIP1 = _devIP1.Clone();
            if (_devIP2 != null)
                retObj._devIP2 = _devIP2.Clone();

            return retObj;
        }

		/// <summary>
		/// Sets the defaults for a new entry and, on the first construction only, builds the static
		/// name/type lookup.
		/// </summary>
		public PortDevice()
		{   _modifiedDefaultReEntries = false;
            _tsi = new TSISystem();
			MVPIPAddressList = new BindingList<string>();					// Create default BindingList
			_devIP1 = new IPAddress();
			_devIP2 = new IPAddress();
			_type = PortDeviceType.NONE;
            _aliasName = "";
            _uniqueID = Guid.NewGuid();
            // With 6 types, firstThirdPartyGpiType is 9. So i = 0 pairs portTypeList[9] with
            // PARALLEL_EMBER_PLUS, and i = 5 pairs portTypeList[14], "Future", with
            // PARALLEL_FUTURE.
            if (portTypeLookup == null)
            {   portTypeLookup = new portTypeLookup_struct[thirdPartyGpiTypes.Length];
                for (int i = 0;  i < thirdPartyGpiTypes.Length;  i++)
                {   portTypeLookup[i] = new portTypeLookup_struct();
                    portTypeLookup[i].type = thirdPartyGpiTypes[i];
                    portTypeLookup[i].name = portTypeList[firstThirdPartyGpiType + i];
                }
            }
        }
        /// <summary>
        /// Unlike Clone, this assigns references. Afterwards e shares this entry's TSI system, both
        /// address objects and the MVP address list, so editing them through e changes this entry
        /// too. e must be a PortDevice, or the casts throw once base.CopyTo has run. The user name,
        /// password, device URL and default-port flag are not copied, so e keeps its own values for
        /// them.
        /// </summary>
        public override void CopyTo(TableEntry e)
        {
            base.CopyTo(e);

			((PortDevice)e)._type = _type;
			((PortDevice)e).deviceInfo = deviceInfo;
            ((PortDevice)e)._tsi = _tsi;
            ((PortDevice)e)._routerLevel = _routerLevel;
            ((PortDevice)e)._aliasName = _aliasName;
            ((PortDevice)e)._VIPGroupName = _VIPGroupName;
            ((PortDevice)e)._devAddress = _devAddress;
            ((PortDevice)e)._devIP1 = _devIP1;
            ((PortDevice)e)._devIP2 = _devIP2;
            ((PortDevice)e)._devPrimaryCOM = _devPrimaryCOM;
            ((PortDevice)e)._devSecondaryCOM = _devSecondaryCOM;
            ((PortDevice)e)._devBaudRate = _devBaudRate;
            ((PortDevice)e)._devDataBits = _devDataBits;
            ((PortDevice)e)._devStopBits = _devStopBits;
            ((PortDevice)e)._devParity = _devParity;
            ((PortDevice)e)._devGPIBaseAddr = _devGPIBaseAddr;
            ((PortDevice)e)._modifiedDefaultReEntries = _modifiedDefaultReEntries;
            ((PortDevice)e)._devUseDefaultReEntries = _devUseDefaultReEntries;
            ((PortDevice)e)._devAsShortNameSource = _devAsShortNameSource;
            ((PortDevice)e)._devAsLongNameSource = _devAsLongNameSource;
            ((PortDevice)e)._devAsConfigurationSource = _devAsConfigurationSource;
            ((PortDevice)e)._devRouterInputSize = _devRouterInputSize;
            ((PortDevice)e)._devRouterOutputSize = _devRouterOutputSize;
            ((PortDevice)e)._devCreatesAllInputs = _devCreatesAllInputs;
            ((PortDevice)e)._devCreatesAllOutputs = _devCreatesAllOutputs;
            ((PortDevice)e)._devNonVolatile = _devNonVolatile;
            ((PortDevice)e)._overrideDefaultCommSettings = _overrideDefaultCommSettings;
            ((PortDevice)e)._overridePrimaryIPPort = _overridePrimaryIPPort;
            ((PortDevice)e)._overrideSecondaryIPPort = _overrideSecondaryIPPort;
            ((PortDevice)e)._primaryOverridePort = _primaryOverridePort;
            ((PortDevice)e)._secondaryOverridePort = _secondaryOverridePort;
            ((PortDevice)e)._uniqueIndex = _uniqueIndex;
            ((PortDevice)e).MVPIPAddressList = MVPIPAddressList;
            ((PortDevice)e)._uniqueID = _uniqueID;
            ((PortDevice)e)._pkType = _pkType;
            ((PortDevice)e)._gpi3rdPartyPortId = _gpi3rdPartyPortId;
        }

		/// <summary>
		/// Uses Guid.ToString with no format, which gives 32 hex digits in five hyphenated groups.
		/// </summary>
		public override string UniqueID
		{   get
			{   return _uniqueID.ToString();
			}
		}

        public TSISystem TSISystem
        {   get
            {   return _tsi;
            }
        }

        public PrimaryKeyType PrimaryKeyType
        {   get
            {   return _pkType;
            }
        }
		/// <summary>
		/// Returns the shared static array itself, not a copy. Writing into it would change
		/// TypeName results for every instance.
		/// </summary>
		public static string[] GetPortTypeList()
		{
			return portTypeList;
		}

        public PortDeviceType GetPortDeviceType()
        {   return _type;
        }

		/// <summary>
		/// Direct cast: this throws if deviceInfo holds a template of another kind, so it is only
		/// safe for the types whose template is a resource template. It returns null when no
		/// template is set.
		/// </summary>
		public ResourceDeviceTemplate.ResourceDeviceInfo GetResourceDeviceInfo()
		{
            if (deviceInfo != null)
                return (ResourceDeviceTemplate.ResourceDeviceInfo) deviceInfo;
            return null;
		}

		/// <summary>
		/// Same rule as above for status templates. PortUsage calls this only for the status-device
		/// types.
		/// </summary>
		public StatusDeviceTemplate.StatusDeviceInfo GetStatusDeviceInfo()
		{
            if (deviceInfo != null)
                return (StatusDeviceTemplate.StatusDeviceInfo) deviceInfo;
            return null;
		}

        /// <summary>
        /// Strips a suffix only for Router or NONE ports whose template is one of the two Encore
        /// router device IDs. All other ports return Name unchanged.
        /// </summary>
        public string BasePortName
        {
            get
            {
                if (Type == PortDeviceType.ROUTER || Type == PortDeviceType.NONE)
                {
                    ResourceDeviceTemplate.ResourceDeviceInfo DeviceInfo = GetResourceDeviceInfo();

                    if (DeviceInfo != null && (DeviceInfo.DeviceID == "GVG_ENCORE_RTR_COM" || DeviceInfo.DeviceID == "GVG_ENCORE_RTR_IP"))
                    {
                        if (Name.Contains("&"))
                        {
                            // The cut uses the last '&', so "A&B&1" becomes "A&B". A name without
                            // '&' is returned whole.
                            int index = Name.LastIndexOf('&');
                            return Name.Substring(0, index);
                        }
                    }
                }

                return Name;
            }
        }

		public PortDeviceType Type 
		{   get 
			{	return _type;
			} 
			// Each listed type loads its own fixed template. UMD, Router, Switcher and NONE keep
			// whatever deviceInfo already held, so for these types the Protocol setter chooses the
			// template. RCP is the only type here taken from the resource library.
			set 
			{   _type = value;
				if (_type == PortDeviceType.PARALLEL_4211)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["4211_PARALLEL_INTERFACE"];
				else if (_type == PortDeviceType.PARALLEL_4212)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["PARALLEL_INTERFACE"];
                else if (_type == PortDeviceType.PARALLEL_EMBER_PLUS) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["EMBER_PLUS_PARALLEL_INTERFACE"];
				else if (_type == PortDeviceType.PARALLEL_GRASS_VALLEY_LDK)
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["GRASS_VALLEY_LDK_PARALLEL_INTERFACE"];
				else if (_type == PortDeviceType.PARALLEL_MODBUS_RTU) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["MODBUS_RTU_PARALLEL_INTERFACE"];
				else if (_type == PortDeviceType.PARALLEL_MODBUS_ASCII) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["MODBUS_ASCII_PARALLEL_INTERFACE"];
                else if (_type == PortDeviceType.PARALLEL_SMPTE_2110) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["SMPTE_2110_PARALLEL_INTERFACE"];
                else if (_type == PortDeviceType.PARALLEL_FUTURE) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["FUTURE_PARALLEL_INTERFACE"];
                else if (_type == PortDeviceType.RCP)
					deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceTable()["IMAGE_VIDEO_RCP_COM"];
				else  if (_type == PortDeviceType.LCP)
					deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["IMAGE_VIDEO_LCP"];
                else if (_type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["VIRTUAL_GPI_RCVR"];
                else if (_type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["4211_VIRTUAL_GPI_OUTPUT_COM"];
            } 
		}

		/// <summary>
		/// The enum value is used as an index into portTypeList. A value whose integer is 2 gives
		/// "UMD", while NONE and any value past the end give "".
		/// </summary>
		public string TypeName 
		{   get 
			{   if (_type == PortDeviceType.NONE)
					return "";
				else if ((int)_type < portTypeList.Length)
					return portTypeList[(int)_type];
				else
					return "";
			} 
			// The loop looks for an exact, case-sensitive match. A match goes through the Type
			// setter, so the template is reloaded as well.
			set 
			{	bool found = false;
				for (int i = 0; i < portTypeList.Length; i++)
				{
					if (portTypeList[i] == value)
					{	Type = (PortDeviceType)i;
						found = true;
						break;
					}
				}
				// An unknown name sets _type to NONE directly, without going through the Type
				// setter, so deviceInfo keeps its previous template.
				if (!found)
					_type = PortDeviceType.NONE;
			} 
		}

		/// <summary>
		/// Returns the template's protocol name, or null when no template is set.
		/// </summary>
		public string Protocol 
		{   get 
			{	if (deviceInfo != null)
					return deviceInfo.ProtocolName;
				return null;
			} 
			// Set Type before Protocol. Only UMD, Router, Switcher and NONE use the alias passed in here;
			// every other type ignores the value and loads its fixed template. Types not listed
			// clear deviceInfo.
			set 
			{	if (Type == PortDeviceType.PARALLEL_4211)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["4211_PARALLEL_INTERFACE"];
				else if (Type == PortDeviceType.PARALLEL_4212)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["PARALLEL_INTERFACE"];
                else if (Type == PortDeviceType.PARALLEL_EMBER_PLUS)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["EMBER_PLUS_PARALLEL_INTERFACE"];
				else if (Type == PortDeviceType.PARALLEL_GRASS_VALLEY_LDK) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["GRASS_VALLEY_LDK_PARALLEL_INTERFACE"];
				else if (Type == PortDeviceType.PARALLEL_MODBUS_RTU) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["MODBUS_RTU_PARALLEL_INTERFACE"];
				else if (Type == PortDeviceType.PARALLEL_MODBUS_ASCII) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["MODBUS_ASCII_PARALLEL_INTERFACE"];
				else if (Type == PortDeviceType.PARALLEL_SMPTE_2110) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["SMPTE_2110_PARALLEL_INTERFACE"];
				else if (Type == PortDeviceType.PARALLEL_FUTURE) 
					deviceInfo = (DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["FUTURE_PARALLEL_INTERFACE"];
				else if (Type == PortDeviceType.UMD) 
					deviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfoByAlias(value);
                else if (Type == PortDeviceType.RCP)
					deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceTable()["IMAGE_VIDEO_RCP_COM"];
                else if (Type == PortDeviceType.LCP)
					deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["IMAGE_VIDEO_LCP"];
                else if (Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["VIRTUAL_GPI_RCVR"];
                else if (Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                    deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["4211_VIRTUAL_GPI_OUTPUT_COM"];
                else if (Type == PortDeviceType.ROUTER || Type == PortDeviceType.SWITCHER || Type == PortDeviceType.NONE)
					deviceInfo = frmTallySystem.mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceInfoByAlias(value);
				else
					deviceInfo = null;
			}
		}

        /// <summary>
        /// Replaces the template directly, without checking it against Type. PortUsage's later
        /// casts rely on the two agreeing.
        /// </summary>
        public DeviceTemplateInfo Device
        {   get
            {   return deviceInfo;
            }
            set
            {   deviceInfo = value;
            }
        }
        
		/// <summary>
		/// Copies the four default serial settings from another port's template as strings and
		/// leaves them untouched when that port has no PortUsage. defaultPort itself must not be
		/// null.
		/// </summary>
		public void SetDefaultCommParameters(PortDevice defaultPort)
		{
			if (defaultPort.PortUsage != null)
			{
				_devBaudRate = defaultPort.PortUsage.DefaultBaudRate.ToString();
				_devParity = defaultPort.PortUsage.DefaultParity.ToString();
				_devDataBits = defaultPort.PortUsage.DefaultDataBits.ToString();
				_devStopBits = defaultPort.PortUsage.DefaultStopBits.ToString();
			}
		}

        public string TSIName
        {   get
            {
                // Each read looks the system up again by the stored name. Once a lookup fails,
                // _tsi stays null, and every later read returns "" until the setter assigns a
                // system again.
                if (_tsi != null)
                {   _tsi = TSISystemList.GetTSISystem(_tsi.Name);
                    if (_tsi != null)                         // Still have a valid system...
                        return _tsi.Name;
                }
                return "";  // Couldn't find it - Good until we see if this is valid...
            }

            // Stores whatever TSISystemList returns for the name.
            set
            {   _tsi = TSISystemList.GetTSISystem(value);
            }
        }

		public int Gpi3rdPartyId
        {   get
            {	return _gpi3rdPartyPortId;
            }

            set
            {	_gpi3rdPartyPortId = value;
            }
        }

		public string AliasName
		{   get
			{	return _aliasName;
			}

			set
			{	_aliasName = value;
			}
		}

		public string DeviceAddress
		{   get
			{	return _devAddress;
			}

			set
			{	_devAddress = value;
			}
		}

        public string RouterLevel
        {   get
            {   return _routerLevel;
            }

            set
            {   _routerLevel = value;
            }
        }

		public bool UseDefaultReEntries
		{   get
			{	return _devUseDefaultReEntries;
			}

			set
			{	_devUseDefaultReEntries = value;
			}
		}

		public bool UsedAsShortNameSource
		{   get
			{	return _devAsShortNameSource;
			}

			set
			{	_devAsShortNameSource = value;
			}
		}

		public bool UsedAsLongNameSource
		{   get
			{	return _devAsLongNameSource;
			}

			set
			{	_devAsLongNameSource = value;
			}
		}

		public bool UsedAsConfigurationSource
		{   get
			{	return _devAsConfigurationSource;
			}

			set
			{	_devAsConfigurationSource = value;
			}
		}

		public bool CreatesAllInputs
		{   get
			{	return _devCreatesAllInputs;
			}

			set
			{	_devCreatesAllInputs = value;
			}
		}

		public bool CreatesAllOutputs
		{   get
			{	return _devCreatesAllOutputs;
			}

			set
			{	_devCreatesAllOutputs = value;
			}
		}

		public string RouterInputSize
		{   get
			{	return _devRouterInputSize;
			}

			set
			{	_devRouterInputSize = value;
			}
		}

		public string RouterOutputSize
		{   get
			{	return _devRouterOutputSize;
			}

			set
			{	_devRouterOutputSize = value;
			}
		}

		public bool NonVolatile
		{   get
			{	return _devNonVolatile;
			}

			set
			{	_devNonVolatile = value;
			}
		}

		public string IPAddress1
		{   get  
			{	return _devIP1.ToString();
			}

			// Parses the full string into a temporary address and then goes through the octet and
			// port setters, so the override and default-port rules apply. The octets go first
			// because the port setter rebuilds the address from PrimaryIPOctets.
			set 
			{	IPAddress addr1 = new IPAddress(value); 
				PrimaryIPOctets = addr1.GetOctetAddress(); 
				PrimaryIPPort = addr1.PortValue;
			}
		}

		public string IPAddress2
		{   get
			{	return _devIP2.ToString();
			}

			set
			{	IPAddress addr1 = new IPAddress(value);
				SecondaryIPOctets = addr1.GetOctetAddress();
				SecondaryIPPort = addr1.PortValue;
			}
		}

		public string UserName
		{   get
			{	return _userName;
			}

			set
			{	_userName = value;
			}
		}

		public string Password
		{   get
			{	return _passWord;
			}

			set
			{	_passWord = value;
			}
		}

		public string DeviceUrl
		{   get
			{	return _deviceUrl;
			}

			set
			{	_deviceUrl = value;
			}
		}

		public string PrimaryIPOctets
		{   get
			{	return _devIP1.GetOctetAddress();
			}

			set
			{
                _isUsingDefaultPrimaryNetworkPort = false;

                if (OverridePrimaryIPPort)
				{	if (!string.IsNullOrEmpty(PrimaryOverridePort))
						_devIP1.SetAddress(value, PrimaryOverridePort);
					else
						_devIP1.SetAddress(value);
				}
				else
				{	if (PortUsage.DefaultPrimaryNetworkPort > 0)
                    {   _devIP1.SetAddress(value, PortUsage.DefaultPrimaryNetworkPort.ToString());
                        _isUsingDefaultPrimaryNetworkPort = true;
                    }
					else
						_devIP1.SetAddress(value, PrimaryIPPort);
				}
			}
		}

        public bool IsUsingDefaultPrimaryNetworkPort
        {   get
            {   return _isUsingDefaultPrimaryNetworkPort;
            }
        }

        /// <summary>
        /// Reads the port straight from the stored address, so it reflects whichever rule the last
        /// setter applied.
        /// </summary>
        public string PrimaryIPPort
		{   get
			{	return _devIP1.PortValue;
			}

			// value is used only in the last branch. With the override on and PrimaryOverridePort
			// "7000", setting "9000" still stores 7000.
			set
			{
                _isUsingDefaultPrimaryNetworkPort = false;

				if (OverridePrimaryIPPort)
				{	if (!string.IsNullOrEmpty(PrimaryOverridePort))
						_devIP1.SetAddress(PrimaryIPOctets, PrimaryOverridePort);
					else
						_devIP1.SetAddress(PrimaryIPOctets);
				}
				else
				{	if (PortUsage.DefaultPrimaryNetworkPort > 0)
                    {   _devIP1.SetAddress(PrimaryIPOctets, PortUsage.DefaultPrimaryNetworkPort.ToString());
                        _isUsingDefaultPrimaryNetworkPort = true;
                    }
					else
						_devIP1.SetAddress(PrimaryIPOctets, value);
				}
			}
		}

		/// <summary>
		/// Follows the same rules as the primary octets, except that no default-port flag is kept
		/// for the secondary address.
		/// </summary>
		public string SecondaryIPOctets
		{   get
			{	return _devIP2.GetOctetAddress();
			}

			set
			{   if (OverrideSecondaryIPPort)
				{   if (!string.IsNullOrEmpty(SecondaryOverridePort))
						_devIP2.SetAddress(value, SecondaryOverridePort);
					else
						_devIP2.SetAddress(value);
				}
				else
				{	if (PortUsage.DefaultSecondaryNetworkPort > 0)
						_devIP2.SetAddress(value, PortUsage.DefaultSecondaryNetworkPort.ToString());
					else
						_devIP2.SetAddress(value, SecondaryIPPort);
				}
			}
		}

		public string SecondaryIPPort
		{   get
			{	return _devIP2.PortValue;
			}

			// As with the primary port, value is used only when there is no override and the
			// template default is 0 or less.
			set
			{	if (OverrideSecondaryIPPort)
				{	if (!string.IsNullOrEmpty(SecondaryOverridePort))
						_devIP2.SetAddress(SecondaryIPOctets, SecondaryOverridePort);
					else
						_devIP2.SetAddress(SecondaryIPOctets);
				}
				else
				{	if (PortUsage.DefaultSecondaryNetworkPort > 0)
						_devIP2.SetAddress(SecondaryIPOctets, PortUsage.DefaultSecondaryNetworkPort.ToString());
					else
						_devIP2.SetAddress(SecondaryIPOctets, value);
				}
			}
		}

		public string PrimaryCOMPort
		{   get
			{	return _devPrimaryCOM;
			}

			set
			{	_devPrimaryCOM = value;
			}
		}

		public string SecondaryCOMPort
		{   get
			{	return _devSecondaryCOM;
			}

			set
			{	_devSecondaryCOM = value;
			}
		}

		public string GPIBaseAddress
		{   get
			{	return _devGPIBaseAddr;
			}

			set
			{	_devGPIBaseAddr = value;
			}
		}

		public string BaudRate
		{   get
			{	return _devBaudRate;
			}

			set
			{	_devBaudRate = value;
			}
		}

		public string DataBits
		{   get
			{	return _devDataBits;
			}

			set
			{	_devDataBits = value;
			}
		}

		public string StopBits
		{   get
			{	return _devStopBits;
			}

			set
			{	_devStopBits = value;
			}
		}

		public string Parity
		{   get
			{	return _devParity;
			}

			set
			{	_devParity = value;
				// Stored lowercase, so CommSettings returns "none" even after it assigns "None".
				if (_devParity != null)
					_devParity = _devParity.ToLower();
			}
		}

		public bool OverrideCommSettings
		{   get
			{	return _overrideDefaultCommSettings;
			}

			set
			{	_overrideDefaultCommSettings = value;
			}
		}

		/// <summary>
		/// The setter passes a port only to trigger the re-apply. When the override is on, the port
		/// setter ignores that value and uses PrimaryOverridePort. When it is off, the null passed
		/// in reaches the address only if the template has no default primary port.
		/// </summary>
		public bool OverridePrimaryIPPort
		{   get
			{	return _overridePrimaryIPPort;
			}

			set
			{	_overridePrimaryIPPort = value;
				if (_overridePrimaryIPPort)
					PrimaryIPPort = _primaryOverridePort;
				else
					PrimaryIPPort = null;
			}
		}

		public bool OverrideSecondaryIPPort
		{   get
			{	return _overrideSecondaryIPPort;
			}

			set
			{	_overrideSecondaryIPPort = value;
				if (_overrideSecondaryIPPort)
					SecondaryIPPort = _secondaryOverridePort;
				else
					SecondaryIPPort = null;
			}
		}

		/// <summary>
		/// The self-assignment below runs the PrimaryIPPort setter. It rebuilds the address with
		/// the current octets under the new override value.
		/// </summary>
		public string PrimaryOverridePort
		{   get
			{	return _primaryOverridePort;
			}

			set
			{	_primaryOverridePort = value;
				PrimaryIPPort = PrimaryIPPort;
			}
		}

		/// <summary>
		/// Works the same way as PrimaryOverridePort, for the secondary address.
		/// </summary>
		public string SecondaryOverridePort
		{   get
			{	return _secondaryOverridePort;
			}

			set
			{	_secondaryOverridePort = value;
				SecondaryIPPort = SecondaryIPPort;
			}
		}

		public IPAddress GetIPAddress1()
		{	return _devIP1;
		}

		public IPAddress GetIPAddress2()
		{	return _devIP2;
		}

		/// <summary>
		/// This getter also writes. Each empty or unlisted field is reset through its setter, to
		/// 9600, 8, None and 1 in turn. For example, "4800", empty, "even" and "2" are stored as
		/// "9600", "8", "even" and "2", and the getter returns "9600/8/even/2".
		/// </summary>
		public string CommSettings
		{   get
			{	bool	found = false;
				if (!string.IsNullOrEmpty(BaudRate))
				{	foreach (string c in commBaudRate)
					{	if (c == BaudRate)
						{	found = true;
							break;
						}
					}
					if (!found)
						BaudRate = "9600";
				}
				else
					BaudRate = "9600";

				found = false;
				if (!string.IsNullOrEmpty(DataBits))
				{	foreach (string c in commDataBits)
					{	if (c == DataBits)
						{	found = true;
							break;
						}
					}
					if (!found)
						DataBits = "8";
				}
				else
					DataBits = "8";

				found = false;
				// Only the first character is compared, without regard to case, so any parity
				// starting with e, o or n is kept as given.
				if (!string.IsNullOrEmpty(Parity))
				{	foreach (string c in commParity)
					{	if (c.ToLower()[0] == Parity.ToLower()[0])
						{	found = true;
							break;
						}
					}
					if (!found)
						Parity = "None";
				}
				else
					Parity = "None";

				found = false;
				if (!string.IsNullOrEmpty(StopBits))
				{	foreach (string c in commStopBits)
					{	if (c == StopBits)
						{	found = true;
							break;
						}
					}
					if (!found)
						StopBits = "1";
				}
				else
					StopBits = "1";

				return BaudRate + "/" + DataBits + "/" + Parity + "/" + StopBits;
			}
		}

		/// <summary>
		/// Router, Switcher, NONE and RCP take their port usage from the resource template; status-device
		/// types take it from the status template. Anything else, or a missing template, gives a
		/// new empty PortUsage.
		/// </summary>
		public PortUsage PortUsage
		{   get
			{   PortDeviceType deviceType = GetPortDeviceType();

				if (deviceType == PortDeviceType.ROUTER || deviceType == PortDeviceType.SWITCHER || deviceType == PortDeviceType.NONE || deviceType == PortDeviceType.RCP)
				{	ResourceDeviceTemplate.ResourceDeviceInfo rdi = GetResourceDeviceInfo();
					if (rdi != null)
						return rdi.Port;
				}
				else if (deviceType == PortDeviceType.UMD || deviceType == PortDeviceType.PARALLEL_4211 || deviceType == PortDeviceType.PARALLEL_4212
                    || deviceType == PortDeviceType.VIRTUAL_GPI_TCPIP || deviceType == PortDeviceType.VIRTUAL_GPI_SERIAL
					|| deviceType == PortDeviceType.PARALLEL_EMBER_PLUS || deviceType == PortDeviceType.PARALLEL_GRASS_VALLEY_LDK
					|| deviceType == PortDeviceType.PARALLEL_MODBUS_RTU || deviceType == PortDeviceType.PARALLEL_MODBUS_ASCII
					|| deviceType == PortDeviceType.PARALLEL_SMPTE_2110 || deviceType == PortDeviceType.PARALLEL_FUTURE)
				{	StatusDeviceTemplate.StatusDeviceInfo sdi = GetStatusDeviceInfo();
					if (sdi != null)
						return sdi.Port;
				}
				// A new, unsaved PortUsage is returned on each such call. Changes made to it are
				// not kept, and callers such as the IP setters then read its defaults.
				return new PortUsage();
			}
		}

		/// <summary>
		/// This and ParallelAddressBlock are other names for the primary COM port and the GPI base
		/// address; they share the same storage.
		/// </summary>
		public string ParallelPort
		{
			get { return PrimaryCOMPort; }
			set { PrimaryCOMPort = value; }
		}

		public string ParallelAddressBlock
		{
			get { return GPIBaseAddress; }
			set { GPIBaseAddress = value; }
		}

		#endregion

		/// <summary>
		/// Returns the entry's Name, the same value BasePortName falls back to.
		/// </summary>
		public override string ToString()
        {   return Name;
        }

		public string VIPGroupName
		{   get
			{	return _VIPGroupName;
			}

			set
			{	_VIPGroupName = value;
			}
		}

		public string UniqueIndex
		{   get
			{	return _uniqueIndex;
			}

			set
			{	_uniqueIndex = value;
			}
		}

		public bool ModifiedDefaultReEntries
		{   get
			{	return _modifiedDefaultReEntries;
			}

			set
			{	_modifiedDefaultReEntries = value;
			}
		}

        /// <summary>
        /// Fetches PortUsage up to three times. Third-party GPI gives 15; otherwise TCP/IP gives
        /// 12; otherwise a serial port gives its number minus one; otherwise the result is -1.
        /// </summary>
        public int PrimaryPortIdx
        {   get
            {   if (PortUsage.DeviceIs3rdPartyGPI)
                    return Gpi3rdPartyIdChar;
                if (PortUsage.UseTCPIP)
					return TcpIdCHar;
				if (PortUsage.UseComm && PrimaryCOMPort != null) {
					// Skips the first three characters, so "COM3" gives 2. "COM", or a name
					// shorter than three characters, throws inside the try and falls through to
					// -1.
					try
					{   return Convert.ToInt32(PrimaryCOMPort.Substring(3)) - 1;
					}
					catch
					{ }
				}
				return -1;
			}
		}

        /// <summary>
        /// Two format strings are joined after the base entry's text, with null TSI or address
        /// objects shown as empty. Because it reads CommSettings, building this text also resets
        /// any invalid serial settings.
        /// </summary>
        public override string EntryInfo
        {   get
            {   return string.Format("{0}\r\nTSI: {1}\r\nRouter Level: {2}\r\nVIP Group Name: {3}\r\nDevice Address: {4}\r\nPrimary IP: {5}\r\nSecondary IP: {6}\r\nPrimary COM: {7}\r\nSecondary COM: {8}\r\nComm Settings: {9}\r\n",
                                base.EntryInfo, _tsi != null ? _tsi.Name : "", _routerLevel, _VIPGroupName, _devAddress, (_devIP1 != null) ? _devIP1.ToString() : "", (_devIP2 != null) ? _devIP2.ToString() : "", 
                                    _devPrimaryCOM, _devSecondaryCOM, CommSettings) +
                       string.Format("GPI Base Address: {0}\r\n" + "Use As Short Name Source: {1}\r\n" +  "Use As Long Name Source: {2}\r\n" + "Override Comm Settings?: {3}\r\n" + "Override Primary Port?: {4}\r\n" + 
                                "Primary Override Port: {5}\r\n" + "Override Secondary Port?: {6}\r\n" + "Secondary Override Port: {7}\r\n" + "Create All Inputs: {8}\r\n" +  "Create All Outputs: {9}\r\n" +
                                "Use As Configuration Source: {10}\r\n" + "Non-Volatile: {11}\r\n" + "Router Input Size: {12}\r\n" + "Router Output Size: {13}\r\n", 
                                _devGPIBaseAddr, _devAsShortNameSource.ToString(), _devAsLongNameSource.ToString(), _overrideDefaultCommSettings.ToString(), _overridePrimaryIPPort.ToString(), 
                                _primaryOverridePort, _overrideSecondaryIPPort.ToString(), _secondaryOverridePort, _devCreatesAllInputs.ToString(), _devCreatesAllOutputs.ToString(),
                                _devAsConfigurationSource.ToString(), _devNonVolatile.ToString(), _devRouterInputSize.ToString(), _devRouterOutputSize.ToString());
            }
        }
    }
}
