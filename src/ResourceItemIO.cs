/*
 * Holds one configured input or output of a hardware device, links it to its ResourceDevice and
 * gives it default styles on construction. GetFallbackName picks a display name by falling back
 * from LongName and ShortName to the name of a matching input definition or destination, and
 * finally to Name.
 */
using System;

namespace TallyConsoleApplication
{
	/// <summary>
	/// ResourceItemIO holds serial configured input/output data for interaction with a hardware resource.
	/// </summary>
    public class ResourceItemIO : ResourceItem, ICloneable, ITableEntry
    {
        private string _priority;
        private ResourceItemType _ioType;
        private ResourceDevice _resourceDevice;

		public ResourceItemIO()
		{
            Initialize();
        }

        public ResourceItemIO(ResourceDevice resourceDevice)
        {
            Initialize();
            _resourceDevice = resourceDevice;
        }

		private void Initialize()
		{
			// Defaults come from the configured style indexes and from the first redirect type and
			// the first input type.
			StyleA = Constants.STYLEA_TYPES[Config.StyleADefaultIdx];
			StyleB = Constants.STYLEB_TYPES[Config.StyleBDefaultIdx];
			RedirectStyle = Constants.REDIRECT_TYPES[0];
			InputType = Constants.INPUT_TYPES[0];
		}
        public virtual ResourceItemIO Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same ResourceDevice object.
            return (ResourceItemIO)this.MemberwiseClone();
        }

        object System.ICloneable.Clone()
        {
            return this.Clone();
        }

        public ResourceDevice ResourceDevice
        {
            get { return _resourceDevice; }
            set { _resourceDevice = value; }
        }

        public override string GetFallbackName()
		{
			if (!string.IsNullOrEmpty(LongName))
				return LongName;
			if (!string.IsNullOrEmpty(ShortName))
				return ShortName;
			if (_resourceDevice != null)
			{
				// Builds a device-qualified name from the device, level and item name, then
				// returns the Name of the first entry whose DeviceInput or DeviceOutput equals it;
				// any IOType other than INPUT searches destinations.
				string name = Utils.MakeSwitcherRouterName(_resourceDevice.ResourceDeviceObject.Name, _resourceDevice.Level, Name, false);
				if (_ioType == ResourceItemType.INPUT)
				{
					for (int i = 0; i < Tables.inputDefinitionList.Count; i++)
					{
						if (Tables.inputDefinitionList[i].DeviceInput == name)
							return Tables.inputDefinitionList[i].Name;
					}
				}
				else
				{
					for (int i = 0; i < Tables.destList.Count; i++)
					{
						if (Tables.destList[i].DeviceOutput == name)
							return Tables.destList[i].Name;
					}
				}
			}
			return Name;
		}

        /// <summary>
        /// Used to prioritize in/out/rei fetches for interpreting IO relationships.
        /// </summary>
        public string Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        /// <summary>
        /// Indicates an input or output type resource
        /// </summary>
        public ResourceItemType IOType
        {
            get { return _ioType; }
            set { _ioType = value; }
        }

    }

}
