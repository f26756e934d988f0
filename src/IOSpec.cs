/*
 * Holds a reference to one input or output of a switcher or router: the device entry resolved
 * through Tables, the IO name and an optional level. The spec counts as valid when the device
 * resolves and the IO is non-empty, and the property setters recompute this each time they run.
 * ToString renders "Device::IO[Level]", or echoes the original text when the device did not
 * resolve. UpdateLeveList follows a renamed level using the topology object's level nodes.
 */
namespace TallyConsoleApplication
{
	public class IOSpec
	{
		public IOSpec()
		{
			_valid = false;
		}
		public IOSpec(string iospec)
		{
			// The raw text is kept before parsing, so ToString can return it unchanged when
			// parsing fails.
			_originalString = iospec;
			SetIOSpec(iospec);
		}
		public void SetIOSpec(string iospec)
		{
			_originalString = iospec;
			_valid = Parse(iospec);
		}
		public void SetIOSpec(string resourceDevice, string io, string level)
		{
			_originalString = "";
			_resourceDevice = Tables.GetSwitcherRouterEntry(resourceDevice);
			_io = io;
			_level = level;
			// Unlike the property setters, this overload sets validity only from whether the
			// device resolves, whatever the IO is.
			_valid = (_resourceDevice == null) ? false : true;
		}
		public string ResourceDevice
		{
			get
			{
				if (_resourceDevice != null)
				{
					// The device is looked up again by name on every read, so a device that is no
					// longer in the table gives "". When a level is set, the device must also
					// still have that level.
					TopologyObject switcherRouter = Tables.GetSwitcherRouterEntry(_resourceDevice.Name);
					if (switcherRouter != null)
					{
						if (!string.IsNullOrEmpty(_level))
						{
							if (switcherRouter.Levels.HasLevel(_level))
							{
								return switcherRouter.Name;
							}
						}
						else
						{
							return switcherRouter.Name;
						}
					}
				}
				return "";
			}
			set
			{
				_resourceDevice = Tables.GetSwitcherRouterEntry(value);
				if (_resourceDevice != null && !string.IsNullOrEmpty(_io))
				{
					_valid = true;
					return;
				}
				_valid = false;
			}
		}
		public string Level
		{
			get { return _level; }
			set
			{
				_level = value;
				if (_resourceDevice != null && !string.IsNullOrEmpty(_io))
				{
					_valid = true;
					return;
				}
				_valid = false;
			}
		}
		public string IO
		{
			get { return _io; }
			set
			{
				_io = value;
				if (_resourceDevice != null && !string.IsNullOrEmpty(_io))
				{
					_valid = true;
					return;
				}
				_valid = false;
			}
		}
		private bool Parse(string iospec)
		{
			string resourceDevice = "";
			string level = "";
			string io = "";

			// The fields change only when the text can be read as a switcher or router name;
			// otherwise the previous device, IO and level remain.
			if (Utils.ReadSwitcherRouterName(iospec, ref resourceDevice, ref level, ref io))
			{
				
				_resourceDevice = Tables.GetSwitcherRouterEntry(resourceDevice);
				_io = io;
				_level = level;
				if (_resourceDevice != null && !string.IsNullOrEmpty(_io))
				{
					return true;
				}
			}
			return false;
		}
		public bool IsValidFormat()
		{
			return _valid;
		}
		public override string ToString()
		{
			if (_resourceDevice != null)
			{
                string str = _resourceDevice.Name + "::" + _io;
				if (!string.IsNullOrEmpty(_level))
				{
					str = str + "[" + _level + "]";
				}
				return str;
			}
			else
			{
				return _originalString;
			}
		}
		/// <summary>
		/// Update level of IOSpec to match what is currently in the list of level nodes...
		/// </summary>
		public void UpdateLeveList(TopologyObject to)
		{
			if (to == null)
				return;
			// A spec whose device failed to resolve belongs to no topology object and is left as is.
			if (to.Name == null || _resourceDevice == null || to.Name != _resourceDevice.Name)
				return;
			// A level that is no longer listed is replaced by the name of the node whose OldName
			// equals it; for example, "V" becomes "Video" after a rename.
			if (to.Levels.HasLevel(_level))
				return;
			foreach (LevelNode ln in to.LevelNodeNames)
			{
				if (_level == ln.OldName)
				{
					_level = ln.Name;
				}
			}
		}
        protected string _io;
		protected string _level;
		protected bool _valid;
		protected string _originalString;
		protected TopologyObject _resourceDevice;
    }
}
