using System;

namespace TallyConsoleApplication
{
	// takes a string and returns if it is a valid ip address

	public class IPAddress : ICloneable
	{
		public IPAddress()
		{
			_octetValueArray = new int[4];								
			_validIPAddress = false;
			_validIPPort = false;										
		}
		public IPAddress(string ip)
		{
			_octetValueArray = new int[4];
			if (string.IsNullOrEmpty(ip))
			{
				SetAddress("0.0.0.0");
				return;
			}
			SetAddress(ip);
		}
		public IPAddress(string ipa, string ipport)
		{
			_octetValueArray = new int[4];
			ipa = string.IsNullOrEmpty(ipa) ? "0.0.0.0" : ipa;
			string theaddress = ipa + ":" + ipport;

			if (!string.IsNullOrEmpty(theaddress))
			{
				SetAddress(theaddress);
				return;
			}
			// must be empty ip and no port
			_validIPAddress = false;
			_validIPPort = true;										
		}
		public void SetAddress(string ipOctets, string portValue)
		{
			if (string.IsNullOrEmpty(ipOctets))
				ipOctets = "0.0.0.0";

			if (!string.IsNullOrEmpty(portValue))
			{
				// Any port already in the address text is cut off first, so the separate port
				// value replaces it.
				int colonIndex = ipOctets.IndexOf(':');
				if (colonIndex >= 0)
				    ipOctets= ipOctets.Substring(0, colonIndex);
				SetAddress(ipOctets + ":" + portValue);
				return;
			}
			// port is empty
			SetAddress(ipOctets);
		}
		private bool _validIPAddress = true;
		private bool _validIPPort = true;

		public void SetAddress(string ip)
		{
			_validIPAddress = true;
			_validIPPort = true;
			if (string.IsNullOrEmpty(ip))
			{
				_ipaddress = "0.0.0.0";
				_port = null;
				_validIPPort = false;
			}
			else
			{
				if (ip[0] == ':')
				{
					ip = "0.0.0.0" + ip;
				}

				int position = ip.LastIndexOf(':');
				if (position >= 0)
				{
					// get the port
					_ipaddress = ip.Substring(0, position);
					_port = ip.Substring(position + 1);
					if (!string.IsNullOrEmpty(_port))
					{ 
						// The port must be numeric and from 0 to 65535; for example, 70000 marks
						// the port invalid.
						if (Utils.IsNumeric(_port))
						{
							int portvalue = Convert.ToInt32(_port);
							if (portvalue < 0 || portvalue > 65535)
								_validIPPort = false;
						}
						else
						{
							_validIPPort = false;
						}
					}
                }
                else
				{
					_ipaddress = ip;
					_port = null; //no port value
					_validIPPort = true;
				}
			}
			// Any exception from octet conversion, such as numeric overflow, marks the address
			// invalid instead of propagating.
			try
			{
				if (!ValidIpAddress(_ipaddress))
					_validIPAddress = false;
			}
			catch
			{
				_validIPAddress = false;
            }
        }
		public bool ValidIpAddress(string ipa)
		{
			// Requires exactly four numeric parts. Octets are stored as they are read, so
			// _octetValueArray reflects the most recent check.
			string[] octetString = ipa.Split('.');
			if (octetString.Length == 4)
			{
				int i = 0;
				foreach (string octet in octetString)
				{
					if (Utils.IsNumeric(octet))
					{
						int value = Convert.ToInt32(octet);
						_octetValueArray[i++] = value;
						if (value < 0 || value > 255)
						{
							return false;
						}
                    }
					else
					{
						return false;
					}
				}
			}
			else
			{
				return false;
            }
			return true;
		}
		public override string ToString()
		{
			string result = _ipaddress;
			if (string.IsNullOrEmpty(result))
				result = "0.0.0.0";
			if (!string.IsNullOrEmpty(_port))
			{
				result = result + ":" + _port;
			}
			return result;
        }
		public string GetOctetAddress()
		{
			_ipaddress = string.IsNullOrEmpty(_ipaddress) ? "0.0.0.0" : _ipaddress;
			return _ipaddress;
        }
		/// <summary>
		/// An address and port that are both empty count as valid.
		/// </summary>
		public bool IsValidAddress()
		{
			// allow empty address and port
			if (string.IsNullOrEmpty(_ipaddress) && string.IsNullOrEmpty(_port))
				return true;
			return (_validIPAddress == true && _validIPPort == true);
		}
		public bool IsValidOctetAddress()
		{
			if (_ipaddress == "0.0.0.0" || string.IsNullOrEmpty(_ipaddress))				
				return true;

			return (_validIPAddress == true); 
		}
		public bool IsValidPrimaryOctetAddress()
		{
			// A primary address must be a real, non-zero address. This check runs ValidIpAddress
			// again, which also rewrites the stored octets.
			return (string.IsNullOrEmpty(_ipaddress) == false && _ipaddress != "0.0.0.0" && ValidIpAddress(_ipaddress) == true);
		}
		public bool IsValidPort()
		{
			return (_validIPPort == true);
        }
		public bool HasPort()
		{
			return (string.IsNullOrEmpty(_port) == false);
		}
		public string Hex
		{
			get 
			{
				// An invalid address always gives "00000000" rather than stale octet values.
				if (_validIPAddress == true)
				{
					string s =
						String.Format("{0:X2}", _octetValueArray[0]) +
						String.Format("{0:X2}", _octetValueArray[1]) +
						String.Format("{0:X2}", _octetValueArray[2]) +
						String.Format("{0:X2}", _octetValueArray[3]);
					return s;
				}
				else
					return "00000000";
			}
		}
		public string HexWithPort
		{
			get
			{
				if (_validIPAddress == true)
				{
					if (HasPort())
					{
						string s =
							String.Format("{0:X2}", _octetValueArray[0]) +
							String.Format("{0:X2}", _octetValueArray[1]) +
							String.Format("{0:X2}", _octetValueArray[2]) +
							String.Format("{0:X2}", _octetValueArray[3]) + ":" +
                        String.Format("{0:X4}", PortValueHex);
						return s;
					}
					else
					{
						string s =
							String.Format("{0:X2}", _octetValueArray[0]) +
							String.Format("{0:X2}", _octetValueArray[1]) +
							String.Format("{0:X2}", _octetValueArray[2]) +
							String.Format("{0:X2}", _octetValueArray[3]);
						return s;
					}
				}
				else
					return "00000000";
			}
		}
		public string PortValue
		{
			get { return _port; }
		}
		public string PortValueHex
		{
			get
			{
				// Formats the port as four hex digits, so 8080 gives "1F90"; with no port or a
				// non-numeric port the result is null.
				if (HasPort() && Utils.IsNumeric(PortValue))
				{
					int portValue = Convert.ToInt32(PortValue);
					String result = String.Format("{0:X4}", portValue);
					return result;
				}
				return null;
			}
		}
		object ICloneable.Clone()
		{
			return this.Clone();
		}
		public virtual IPAddress Clone()
		{
			int i = 0;
			// MemberwiseClone would share the octet array, so a new array is created and filled
			// with the same values.
			IPAddress clone = (IPAddress)this.MemberwiseClone();
			clone._octetValueArray = new int[4];
			foreach (int n in _octetValueArray)
			{
				clone._octetValueArray[i++] = n;
			}
			return clone;
        }
		string _ipaddress;
		string _port;
		private int[] _octetValueArray;
	}
}
