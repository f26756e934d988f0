/*
 * Holds a group of GPI inputs on one port device. It is written as a device name, "::" and inputs
 * separated by "|", e.g. "X::1|4", and is expanded into one GPISpec per input, such as "X::1" and
 * "X::4".
 */
namespace TallyConsoleApplication
{
	using System;
	using System.Collections.Generic;

	public class GPIGroupSpec
	{
		private String _gpiGroupSpec;
		private List<GPISpec> _gpiSpecList = new List<GPISpec>();
		private PortDevice _gpiPortDevice = null;
		private bool _valid;

		public GPIGroupSpec(String gpigroupspec)
		{
			_gpiGroupSpec = gpigroupspec;

			_valid = Parse(gpigroupspec);
		}

		public void AddGPISpec(string gpispec)
		{
			GPISpec gpi = new GPISpec(gpispec);

			// Verify valid GPI spec...
			if (gpi.IsValidFormat() && _gpiPortDevice == gpi.GPIPortDevice)
			{
				// The new input is stored relative to the device's GPI base address. The whole
				// string is then parsed again, so the list and the validity flag stay in step.
				int relAddress = gpi.PhysicalAddress - Convert.ToInt32(gpi.GPIPortDevice.GPIBaseAddress);
				_gpiGroupSpec = _gpiGroupSpec + "|" + relAddress;
				_valid = Parse(_gpiGroupSpec);
			}
		}

		public int InputCount
		{
			get { return _gpiSpecList.Count; }
		}

		public List<GPISpec> Input
		{
			get { return _gpiSpecList; }
		}

		public PortDevice GPIPortDevice
		{
			get { return _gpiPortDevice; }
		}

		private bool Parse(string gpispec)
		{
			int index = gpispec.IndexOf("::");
			bool ok = false;
			_gpiSpecList.Clear();

			// A missing "::" or an empty name leaves the list empty and returns false, without
			// changing the port device.
			if (index > 0)
			{
				string input = gpispec.Substring(index + 2);
				string name = gpispec.Substring(0, index);

				string[] inputList = input.Split('|');

				foreach (string i in inputList)
				{
					_gpiSpecList.Add(new GPISpec(name + "::" + i));
				}

				_gpiPortDevice = PortDeviceList.GetPortDevice(name);

				ok = true;
			}
			return ok;
		}

		public override String ToString()
		{
			String result = "";
			int baseAddress = 0;

			if (_gpiPortDevice != null && _gpiSpecList.Count > 0)
			{
				result = result + _gpiPortDevice.Name + "::";

				if (Utils.IsNumeric(_gpiPortDevice.ParallelAddressBlock))
				{
					baseAddress = Convert.ToInt32(_gpiPortDevice.ParallelAddressBlock);
					for (int i = 0; i < _gpiSpecList.Count; i++)
					{
						if (i > 0)
						{
							result += "|";
						}
						// Addresses are written relative to ParallelAddressBlock, so physical 10
						// with a block of 8 gives "2". A non-numeric block writes a single "0".
						result += (_gpiSpecList[i].PhysicalAddress - baseAddress).ToString();
					}
				}
				else
				{
					result += "0";
				}
			}

			return result;
		}
	}
}
