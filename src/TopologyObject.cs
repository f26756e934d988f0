using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TallyConsoleApplication
{
    /// <summary>
    /// The TopologyObject class defines an object that provides state and control of an endpoint device such as video switcher or router.
    /// </summary>
    public class TopologyObject : TableEntry, ITableEntry, IPortDevice
    {
        private PortDevice _port;
        private string _maxInputs;
        private string _maxOutputs;
        protected CrossPointLevels _crossPointLevels;
        /// <summary>
        /// The routing resource devices of this topology object.
        /// </summary>
        public List<ResourceDevice> _rtrResourceDevices;
        /// <summary>
        /// The switching resource device of this topology object.
        /// </summary>
        public List<ResourceDevice> _swrResourceDevices;

        private Destination _defaultProgramBusDest;
        private Destination _defaultPresetBusDest;
        private Destination _defaultExternalBusDest;

        private TallyArea _outputBusTallyArea;
        private string _pgmBusName;
        private string _pstBusName;
        private string _extBusName;
        private string _outBusTallyAreaName;
        private string _aliasName;
        private Guid _uniqueID; // This items will be a GUID string which is guaranteed be unique on all systems and processes
        private PrimaryKeyType _pkType; // This defines the type of the unique primary key for this object

        /// <summary>
        /// A constructor.
        /// </summary>
        public TopologyObject()
        {
            _crossPointLevels = new CrossPointLevels();
            _rtrResourceDevices = new List<ResourceDevice>();
            // The switching list always starts with one entry, so the indexer can return its first
            // item for an empty or null level name.
            _swrResourceDevices = new List<ResourceDevice> { new ResourceDevice(this) };
            // Input and output limits are kept as strings; nothing here parses or checks them.
            _maxInputs = "256"; 
            _maxOutputs = "256";
            _port = new PortDevice();
            _uniqueID = Guid.NewGuid();
        }

        /// <summary>
        /// Copies this Topology object to a target Topology object.
        /// </summary>
        /// <param name="e">This is the target object.</param>
        public override void CopyTo(TableEntry e)
        {
            // Every reference field is assigned by reference, so the target shares the same port,
            // level object and resource device lists with this object; changing levels on either
            // one changes both.
            base.CopyTo(e);
            ((TopologyObject)e)._port = _port;
            ((TopologyObject)e)._aliasName = _aliasName;
            ((TopologyObject)e)._maxInputs = _maxInputs;
            ((TopologyObject)e)._maxOutputs = _maxOutputs;
            ((TopologyObject)e)._crossPointLevels = _crossPointLevels;
            ((TopologyObject)e)._rtrResourceDevices = _rtrResourceDevices;
            ((TopologyObject)e)._swrResourceDevices = _swrResourceDevices;
            ((TopologyObject)e)._defaultProgramBusDest = _defaultProgramBusDest;
            ((TopologyObject)e)._defaultPresetBusDest = _defaultPresetBusDest;
            ((TopologyObject)e)._defaultExternalBusDest = _defaultExternalBusDest;
            ((TopologyObject)e)._outputBusTallyArea = _outputBusTallyArea;
            ((TopologyObject)e)._pgmBusName = _pgmBusName;
            ((TopologyObject)e)._pstBusName = _pstBusName;
            ((TopologyObject)e)._extBusName = _extBusName;
            ((TopologyObject)e)._outBusTallyAreaName = _outBusTallyAreaName;
            ((TopologyObject)e)._uniqueID = _uniqueID;
            ((TopologyObject)e)._pkType = _pkType;
        }

        /// <summary>
        /// This is a string interface to the GUID which uniquely identifies this object.
        /// </summary>
        public override string UniqueID
        {
            get
            {
                // The GUID is made once in the constructor and only changes through CopyTo, so the
                // string stays stable for the life of the object.
                return _uniqueID.ToString();
            }
        }

        /// <summary>
        /// Gets the type of the primary key of this object (with respect to the database record ID field).
        /// </summary>
        public PrimaryKeyType PrimaryKeyType
        {
            get { return _pkType; }
        }

        /// <summary>
        /// The Port Object of this Topology Object
        /// </summary>
        public PortDevice Port
        {
            get
            {
                return _port;
            }
            // The setter ignores its value; assign the port through PortName instead.
            set
            {
                // Not used
            }
        }

        /// <summary>
        /// Gets a string representation of the level names of the crosspoint levels of this device
        /// </summary>
        public virtual string LevelNames
        {
            get
            {
                return _crossPointLevels.ToString();
            }

            set
            {
                // The level string is stored before any check, so a null or empty value still
                // replaces the levels even though the resource devices are then left as they were.
                _crossPointLevels.Levels = value;

                // Resource devices are only brought in step once the device has a name; Name's
                // setter runs this setter again, so devices made before naming are caught up then.
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(Name))
                {
                    List<string> levels = _crossPointLevels.GetLevels();

                    // Delete any resource devices with a non-exitent name
                    for (int j = 0; j < _rtrResourceDevices.Count; j++)
                    {
                        // The index steps back after a removal so the item that moves into slot j
                        // is still checked.
                        if (!levels.Contains(_rtrResourceDevices[j].Level))
                        {
                            _rtrResourceDevices.RemoveAt(j);
                            j--;
                        }
                    }

                    // Confirm that there is a resource device for each path Level defined
                    foreach (string levelName in levels)
                    {
                        bool found = false;
                        foreach (ResourceDevice resourceDevice in _rtrResourceDevices)
                        {
                            if (levelName == resourceDevice.Level)
                            {
                                found = true;
                                break;
                            }
                        }

                        // Each level with no resource device gets a new one, so after this loop
                        // there is exactly one device per level, provided the list held no
                        // duplicates before.
                        if (!found)
                        {
                            ResourceDevice rd = new ResourceDevice(this, levelName);
                            _rtrResourceDevices.Add(rd);
                        }
                    }
                    TallyConsoleApplication.Trace.TraceEvent("Resource device count for " + Name + ": " + _rtrResourceDevices.Count);
                }
            }
        }


        /// <summary>
        /// Gets the object reference to the crosspoint levels of this device.
        /// </summary>
        public CrossPointLevels Levels
        {
            get
            {
                return _crossPointLevels;
            }
        }

        /// <summary>
        /// Returns the resource device object for the specified level of this device/port.
        /// Note that a null object is returned if the level name is not valid.
        /// </summary>
        public ResourceDevice this[string level]
        {
            get
            {
                // A non-empty level is looked up only among the routing devices and returns null
                // when no match is found; only a null or empty level reaches the switching device.
                if (!string.IsNullOrEmpty(level))
                {
                    // Routing resource level
                    for (int j = 0; j < _rtrResourceDevices.Count; j++)
                        if (_rtrResourceDevices[j].Level == level)
                            return _rtrResourceDevices[j];
                    return null;
                }

                // Switching resource level
                return _swrResourceDevices[0];
            }
        }


        /// <summary>
        /// Gets or sets the name of this topology table item.
        /// </summary>
        public override string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                // Reading LevelNames and writing it back again runs the resource device sync in
                // the LevelNames setter, which needs a non-empty Name.
                this._name = value;
                // Update Level Node Names
                string cachedLevelNames = this.LevelNames;
                this.LevelNames = cachedLevelNames;
            }
        }

        /// <summary>
        /// Gets or sets the port name of this Topology object.
        /// </summary>
        public string PortName
        {
            get
            {
                if (_port != null)
                {
                    // Each read looks the port up again by name and type, so a port dropped from
                    // PortDeviceList turns _port to null and the name reads as empty from then on.
                    _port = PortDeviceList.GetPortDevice(_port.Name, _port.GetPortDeviceType());
                    if (_port != null) return _port.Name;
                }
                return "";
            }
            set
            {
                // A name is tried as a router first and only then as a switcher, so if both types
                // share a name the router wins; an unknown name leaves _port null.
                _port = PortDeviceList.GetPortDevice(value, PortDeviceType.ROUTER);
                if (_port == null)
                    _port = PortDeviceList.GetPortDevice(value, PortDeviceType.SWITCHER);
            }
        }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <returns></returns>
        public PortDeviceType GetDeviceType()
        {
            if (_port != null)
                return _port.GetPortDeviceType();
            return PortDeviceType.NONE;
        }

        /// <summary>
        /// Gets resource device info for this port.
        /// </summary>
        /// <returns></returns>
        public ResourceDeviceTemplate.ResourceDeviceInfo GetResourceDeviceInfo()
        {
            if (_port != null)
                return _port.GetResourceDeviceInfo();
            // With no port an empty info struct is returned instead of null, so callers need no
            // null check.
            return new ResourceDeviceTemplate.ResourceDeviceInfo();
        }

        /// <summary>
        /// Gets or sets the maximum number of inputs supported by this topology object.
        /// </summary>
        public string MaxDeviceInputs
        {
            get
            {
                return _maxInputs;
            }
            set
            {
                _maxInputs = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of outputs supported by this topology object.
        /// </summary>
        public string MaxDeviceOutputs
        {
            get
            {
                return _maxOutputs;
            }
            set
            {
                _maxOutputs = value;
            }
        }

        /// <summary>
        /// Gets or sets the alias name assigned to this topology object.
        /// </summary>
        public string AliasName
        {
            get
            {
                return _aliasName;
            }
            set
            {
                _aliasName = value;
            }
        }

        /// <summary>
        /// Gets or sets the default destination object referenced by the Program bus of this topology object.
        /// </summary>
        public Destination DefaultProgramBusDestination
        {
            get
            {
                return _defaultProgramBusDest;
            }
            set
            {
                _defaultProgramBusDest = value;
            }
        }

        /// <summary>
        /// Gets or sets the default destination object referenced by the Preset bus of this topology object.
        /// </summary>
        public Destination DefaultPresetBusDestination
        {
            get
            {
                return _defaultPresetBusDest;
            }
            set
            {
                _defaultPresetBusDest = value;
            }
        }


        /// <summary>
        /// Gets or sets the default destination object referenced by the External bus of this topology object.
        /// </summary>
        public Destination DefaultExternalBusDestination
        {
            get
            {
                return _defaultExternalBusDest;
            }
            set
            {
                _defaultExternalBusDest = value;
            }
        }

        /// <summary>
        /// Gets or sets the tally area object referenced by this topology object.
        /// </summary>
        public TallyArea OutputBusTallyArea
        {
            get
            {
                return _outputBusTallyArea;
            }
            set
            {
                _outputBusTallyArea = value;
            }
        }

        /// <summary>
        /// Gets or sets the Program bus object name of this topology object.
        /// </summary>
        public string ProgramBusName
        {
            get
            {
                return _pgmBusName;
            }
            set
            {
                _pgmBusName = value;
            }
        }

        /// <summary>
        /// Gets or sets the Preset bus object name of this topology object.
        /// </summary>
        public string PresetBusName
        {
            get
            {
                return _pstBusName;
            }
            set
            {
                _pstBusName = value;
            }
        }

        /// <summary>
        /// Gets or sets the External bus object name of this topology object.
        /// </summary>
        public string ExternalBusName
        {
            get
            {
                return _extBusName;
            }
            set
            {
                _extBusName = value;
            }
        }

        /// <summary>
        /// Gets or sets the tally area name of this topology object.
        /// </summary>
        public string BusTallyAreaName
        {
            get
            {
                return _outBusTallyAreaName;
            }
            set
            {
                _outBusTallyAreaName = value;
            }
        }

        /// <summary>
        /// Assigns the switcher input-assignable bus objects (i.e. program, preset, external) based on their names.
        /// </summary>
        public void AssignDefaultSwitcherBusFromNames()
        {
            // An empty bus name leaves the current destination unchanged rather than clearing it.
            if (!string.IsNullOrEmpty(ProgramBusName))
                DefaultProgramBusDestination = Tables.GetDestinationEntry(ProgramBusName);

            if (!string.IsNullOrEmpty(PresetBusName))
                DefaultPresetBusDestination = Tables.GetDestinationEntry(PresetBusName);

            if (!string.IsNullOrEmpty(ExternalBusName))
                DefaultExternalBusDestination = Tables.GetDestinationEntry(ExternalBusName);

            if (!string.IsNullOrEmpty(BusTallyAreaName))
                OutputBusTallyArea = Tables.GetMultiCRTallyArea(BusTallyAreaName);
        }

        /// <summary>
        /// Gets a string representation of the information contained in this object.
        /// </summary>
        public override string EntryInfo
        {
            get
            {
                return $"{base.EntryInfo}\r\nPort: {PortName}\r\nLevels: {LevelNames}\r\nProgram Bus: {ProgramBusName}\r\nPreset Bus: {PresetBusName}\r\nExternal Bus: {ExternalBusName}\r\nRaw Control: \r\n";
            }
        }

        /// <summary>
        /// This method initializes the level names to the defaul level names based on the destination levels.
        /// </summary>
        public void InitLevelNodeNames()
        {
            _crossPointLevels.InitUniqueLevelList();
        }

        /// <summary>
        /// Gets or sets a list of level names assigned to this topology object.
        /// </summary>
        public List<LevelNode> LevelNodeNames
        {
            get
            {
                return _crossPointLevels.UniqueLevelList;
            }
            set
            {
                _crossPointLevels.UniqueLevelList = value;
                // The level list is stored before the resource devices are updated, and a null
                // list stores null but leaves the devices untouched.
                UpdateResourceDevices(value);
            }
        }

        /// <summary>
        /// Gets the resource device of this topology object with the specified resource device name.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public ResourceDevice GetResourceDevice(string deviceName)
        {
            foreach (ResourceDevice rd in _rtrResourceDevices)
            {
                // Routing devices are searched before switching ones, so if a name appears in both
                // lists the routing device is returned.
                if (deviceName == rd.ResourceDeviceObject.Name) return rd;
            }
            foreach (ResourceDevice rd in _swrResourceDevices)
            {
                if (deviceName == rd.ResourceDeviceObject.Name) return rd;
            }
            return null;
        }

        /// <summary>
        /// Updates the resource device associated with this topology object.  UpdateResourceDevices is called after
        /// the level position list is changed.
        /// </summary>
        /// <param name="_levelPositionList">The list of new level nodes.</param>
        private void UpdateResourceDevices(List<LevelNode> _levelPositionList)
        {
            if (_levelPositionList == null)
                return;

            // Remove any level positions that aren't in the list
            int j;
            // The loop runs backwards so Remove does not shift entries that are still to be
            // checked.
            for (j = _rtrResourceDevices.Count - 1; j >= 0; j--)
            {
                bool found = false;
                // Locate this level in the list
                foreach (LevelNode levelNode in _levelPositionList)
                {
                    // A renamed node matches on its old name, and its device takes the new name,
                    // so the device object is kept instead of being rebuilt.
                    string levelName = levelNode.IsRename ? levelNode.OldName : levelNode.Name;
                    if (_rtrResourceDevices[j].Level == levelName)
                    {
                        _rtrResourceDevices[j].Level = levelNode.Name;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    // Remove this resource device because its parent level has been deleted
                    _rtrResourceDevices.Remove(_rtrResourceDevices[j]);
                }
            }

            // Check if we need to add any device levels
            foreach (LevelNode levelNode in _levelPositionList)
            {
                bool found = false;
                // Renamed nodes are skipped here because the loop above already gave their devices
                // the new names.
                if (!levelNode.IsRename)
                {
                    foreach (ResourceDevice device in _rtrResourceDevices)
                    {
                        // Locate this level in the list
                        if (levelNode.Name == device.Level)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // Add this resource device because its parent level has no resource device yet
                        ResourceDevice rd = new ResourceDevice(this, levelNode.Name);
                        _rtrResourceDevices.Add(rd);
                    }
                }
            }

            TallyConsoleApplication.Trace.TraceEvent("Resource device count for " + Name + ": " + _rtrResourceDevices.Count);
        }
    }
}
