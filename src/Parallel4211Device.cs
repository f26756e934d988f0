using System.Windows.Forms;

namespace TallyConsoleApplication
{
	/// <summary>
	/// Uses port codes 'P' and 'Q', which are passed to the base constructor.
	/// </summary>
	public class Parallel4211Device : ParallelInterfaceDevice
	{
		#region construction

		public Parallel4211Device()
			:base(_reservedGPIOdevice,_reservedGPOcode)
		{
			_deviceType = ParallelInterfaceDeviceType.PARALLEL_4211;
		}

		#endregion

		#region virtual accessor method overrides

		//this device type has no serial number, so nothing is stored here
		public override string Serial { get { return null;} set { } }

		public override string AliasName 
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
		
		public override string GroupName 
		{	
			get	
			{	
				return _groupName;
			}
			set
			{
				_groupName = value;
			}	

		}
		
		public override string DeviceAddress 
		{
			get { return null;}
			set { }
		}
		public override string ParallelIPAddress 
		{ 
			get { return null;}
			set { }
		}
		public override string ParallelIPPort 
		{
			get { return null;}
			set { }
		}
		
		public override string ParallelSubType 
		{
			get { return null;}
			set { }
		}
		
		public override bool IsTCP 
		{ 
			get { return false;}
			set { }
		}
			
		public override bool IsActive 
		{ 
			// Always reports active, whatever is assigned.
			get { return true;}
			set { }
		}
		//default value is this->port
		//setter reads the port named, then recalculates the ranges
		public override string PortName
		{
			get
			{
				if(_port != null)
				{
					//for the 4211 we need to get the device's unique backplane port first
					_port = PortDeviceList.GetPortDevice(_port.Name,PortDeviceType.PARALLEL_4211);
					if(_port != null)
					{
						return(_port.Name);
					}
					else
					{
						return("");
					}
				}
                else
                {
					return "";
                }
			}


			set
			{
				// An unknown name sets _port to null before the ranges are recalculated.
				_port = PortDeviceList.GetPortDevice(value,PortDeviceType.PARALLEL_4211);
                CalculateRanges();
			}
		}

		#endregion	//accessor method implementations

		#region	static fields

		//this is the unique port code for this device type
		private static char _reservedGPIOdevice	=	'P';
		private static char _reservedGPOcode	=	'Q';

		#endregion	//static fields

	}	//end class definition Parallel4211Device

}	//end namespace TallyConsoleApplication
