using System;
using System.Collections.Generic;
using System.Linq;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Text form is portname::a|b|c, with each entry an input offset from the port's address block.
    /// </summary>
    public class GPIGroupSpec
	{
		#region	fields

		//a string containing the format of the GPI group spec
		private string _gpiGroupSpec;
		private List<GPISpec> _gpiSpecList = new List<GPISpec>();
		private PortDevice _gpiPortDevice;

		private bool _valid;

		#endregion

		#region construction

		//class constructor from a string
		public GPIGroupSpec(string gpigroupspec)
		{
			_gpiGroupSpec = gpigroupspec;
			// The spec is kept as given even when Parse fails, so ToString may later differ from
			// it.
			_valid = Parse(gpigroupspec);
		}

		#endregion
					
		//public method to add a GPI Spec to the Group Spec - used in the editor
		//this adds the address through to the string and then reparses
		public void AddGPISpec(string gpispec)
		{
			GPISpec newGPISPec = new GPISpec(gpispec);
			// Inputs on a different port device, or in a bad format, are ignored without error.
			if((newGPISPec.IsValidFormat()) && 
				(_gpiPortDevice == newGPISPec.GPIPortDevice)
			  )
			{
				//to get the new address offset :
				//1. get offset of new spec port
				//2. get offset of parent spec port
				//3. subtract the offsets to integer
				int newvalue = newGPISPec.PhysicalAddress - 
						Convert.ToInt32(newGPISPec.GPIPortDevice.GPIBaseAddress);
				//append new value to group spec
				_gpiGroupSpec = _gpiGroupSpec + "|" + newvalue.ToString();
				//reinitialise object with new group spec
				_valid = Parse(_gpiGroupSpec);
			}
		}

		//read-only public properties
		public int InputCount { get {return _gpiSpecList.Count;} }
		/// <summary>
		/// Returns the live list, so changes made by callers alter this group directly.
		/// </summary>
		public List<GPISpec> Input { get {return _gpiSpecList;} }
		public PortDevice GPIPortDevice { get {return _gpiPortDevice;} }

		//private method to parse a GPIGroup Spec string to the spec list
		//expects format of :
		//	(portname)::a[|b][|c][|d]....
		//	where portname is the standard name of a GPI port 
		//	a,b,c,d etc are the offset addresses of the GPI inputs on the port
		private bool Parse(string gpispec)
		{
			//1. find first instance of '::' within the spec
			//   everything before that is the port name
			int	ipos = gpispec.IndexOf("::");
			// A spec with no "::", or one starting with "::", leaves the list empty and returns
			// false.
			bool returnvar = false;

			// Cleared first so a reparse after AddGPISpec does not duplicate inputs.
			_gpiSpecList.Clear();

			//if a match was found
			if(ipos >0)
			{
				//2. keep everything after that in locstr
				string locstr = gpispec.Substring(ipos+2);
				//3. Valid GPI Group specs are |separated lists of integers
				string socketspec = gpispec.Substring(0,ipos);
				//4. split the list, add a GPISpec for each entry and get the GPIPortDevice object
				foreach(string GPIstuff in locstr.Split('|'))
				{
					// Each entry becomes a full "port::offset" spec, so an empty entry still adds
					// a GPISpec.
					_gpiSpecList.Add(new GPISpec(socketspec + "::" + GPIstuff));
				}

				// This can yield a null device, which makes ToString return an empty string.
				_gpiPortDevice = PortDeviceList.GetPortDevice(socketspec);
				returnvar = true;
			}

			return returnvar;
		}
		
		public override string ToString()
		{
			string locstr = "";
			int baseAddress = 0;

			//1. Assemble PortDeviceName::
			if((_gpiPortDevice != null)&&(_gpiSpecList.Count >0))
			{
				locstr = locstr + _gpiPortDevice.Name + "::";
				//1.5 look for interface parallel address block?
				if(Utils.IsNumeric( _gpiPortDevice.ParallelAddressBlock ))
				{
					// Offsets are written back relative to the GPI base address, as AddGPISpec
					// subtracts.
					baseAddress = Convert.ToInt32(_gpiPortDevice.GPIBaseAddress);
					//2. Add first Address (this is always appended)
					for(int i=0;i<_gpiSpecList.Count;i++)
					{
						if(i!=0)
						{
							locstr = locstr + "|";
						}
						locstr = locstr + (_gpiSpecList[i].PhysicalAddress - baseAddress).ToString();
					}
				}
				else
				{
					// When the block is not numeric, no address can be worked out, so the offsets
					// are written as parsed.
					locstr = locstr + _gpiGroupSpec.Substring(_gpiGroupSpec.IndexOf("::") + 2);
				}
			}
			return(locstr);
		}

	}	//end class definition GPIGroupSpec

}	//end namespace TallyConsoleApplication
