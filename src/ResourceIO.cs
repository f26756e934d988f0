/*
 * Loads per-device lists of valid input, output and re-entry names from a DeviceIOList XML file
 * into a static table keyed by device ID, and checks IO names against such lists. Bracketed ranges
 * are stored as text like prefix[low-high] and merged with plain comma lists into one string per
 * kind; these are split into arrays and hash lookups when a device ends. The constructor creates
 * the static table, so an instance must exist before GetResourceIOSpec or loading is used. The
 * validators try exact matches, then parse a name's numeric suffix and test it against those
 * ranges.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Xml;

namespace TallyConsoleApplication
{
	internal class ResourceIO
	{
		/// <summary>
		/// A value type: GetResourceIOSpec returns a copy, but its arrays and Hashtables are still
		/// the same objects held in the table.
		/// </summary>
		public struct ResourceIOSpec
		{
			public int DeviceIndex;
			public string DeviceID;
			public string Name;
			public string Inputs;
			public string Outputs;
			public string ReEntries;
			public string[] InputList;
			public string[] OutputList;
			public string[] ReEntryList;
			/// <summary>
			/// Each lookup table maps an entry to itself for exact-name tests; duplicates in a list
			/// collapse to one key.
			/// </summary>
			public Hashtable InputListLookupTable;
			public Hashtable OutputListLookupTable;
			public Hashtable ReEntryListLookupTable;
		}

		/// <summary>
		/// Static and shared by all instances; each constructor call replaces it with an empty
		/// table.
		/// </summary>
		static Hashtable RIOListLookup;

		public ResourceIO()
		{
			RIOListLookup = new Hashtable();
		}

		/// <summary>
		/// A null or empty ID, or one never loaded, yields a default spec whose strings, arrays and
		/// tables are all null and whose DeviceIndex is 0.
		/// </summary>
		public static ResourceIOSpec GetResourceIOSpec(string resourceDeviceID)
		{
            if (!string.IsNullOrEmpty(resourceDeviceID) && RIOListLookup.ContainsKey(resourceDeviceID))
				return (ResourceIOSpec)RIOListLookup[resourceDeviceID];
			return new ResourceIOSpec();
		}

        /// <summary>
        /// Every element of the ArrayList must be a string, since ToArray with typeof(string) can
        /// store nothing else.
        /// </summary>
        public static bool IsValidIO(string io, ArrayList ioList)
        {
            string[] list = (string[])ioList.ToArray(typeof(string));
            return IsValidIO(io, list);
        }

        //Checks when range of IO's specified.
		private static bool MatchNumericPattern(string[] ioList, string io)
		{
			Regex rx = new Regex(@"[a-zA-Z0-9]*[[0-9]+-[0-9]+]$");
			string prefix = "";
			int val = -1;
			// Same suffix scan and range test as the second half of IsValidIO, without the
			// exact-match pass.
			for (int i = io.Length-1; i >= 0; i--)
			{
				if (io[i] < '0' || io[i] > '9')
				{
					prefix = io.Substring(0, i+1);
					break;
				}
				val = Convert.ToInt32(io.Substring(i));
			}
			if (val >= 0)
			{
				foreach (string io2 in ioList)
				{
					if (rx.IsMatch(io2))
					{
						int rangeStart = io2.IndexOf("[");
						int minus = io2.IndexOf("-");
						if (io2.Substring(0, rangeStart) == prefix)
						{
							try
							{
								int low = Convert.ToInt32(io2.Substring(rangeStart+1, minus-rangeStart-1));
								int high = Convert.ToInt32(io2.Substring(minus+1, io2.Length-minus-2));
								if (val >= low && val <= high)
								{
									return true;
								}
							}
							catch {}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Splits range on the dash into low and high and tests val inclusively: val 5 with "1-8"
		/// is true, while a negative val or an unparsable bound gives false.
		/// </summary>
		static bool MatchNumericInput(string[] ioList, int val, string range)
		{
			int lvalue = -1;
			int hvalue = -1;

			if (val >= 0)
			{
				string[] rangeParts = range.Split(new char[] {'-'});
				if (Int32.TryParse(rangeParts[0], out lvalue) && Int32.TryParse(rangeParts[1], out hvalue))
				{
					if (val >= lvalue && val <= hvalue)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Only InputList is consulted, whatever kind of name io is; an empty list or an empty name
		/// is valid at once.
		/// </summary>
		public static bool IsValidInputOutputName(ResourceIOSpec deviceSpecifications, string io)
		{
            if (deviceSpecifications.InputList == null || deviceSpecifications.InputList.Length == 0)
            {
                return true;
            }
            if (string.IsNullOrEmpty(io))   // null IO name valid
                return true;

            // The exact lookup is skipped when the spec has no Name, so the entries are then
            // judged only by the loop.
            if (!string.IsNullOrEmpty(deviceSpecifications.Name) && deviceSpecifications.InputListLookupTable.Contains(io))
            {
                return true;
            }

            bool ret = false;
            // Each entry is tried in turn, and the name is valid when it fits any one of them.
            foreach (string entry in deviceSpecifications.InputList)
            {
                bool bInputTypeNumeric       = false;
                int val = -1;
                // Splitting on both brackets turns "in[1-8]" into "in", "1-8" and an empty tail,
                // so span[1] holds the range when brackets exist.
                string[] span = { "" };
                if (!String.IsNullOrEmpty(entry))    //crash
                    span = entry.Split(new char[] { '[', ']' });

                // A wholly numeric name is taken as it is: "5" gives val 5 against every entry,
                // with no prefix check.
                if (int.TryParse(io, out val))
                {   // XML device definition input list not required and yet all user input is numeric.
                    bInputTypeNumeric = true;
                }
                if (!String.IsNullOrEmpty(span[0]) && !bInputTypeNumeric)
                {   // device def input list exists
                    // Removes the entry's prefix from the name; e.g. "in5" with prefix "in"
                    // leaves "5".
                    string[] parts = io.Split(new string[] {span[0]}, 2, System.StringSplitOptions.None);
                    if (parts.Length > 1 && int.TryParse(parts[1], out val))
                    {   // device def input list exists and user input is numeric
                        bInputTypeNumeric = true;
                    }
                }
                // An entry with no brackets has no range, so the name is judged as a non-numeric one.
                if (bInputTypeNumeric && span.Length > 1)           // user input is numeric
                {
                    // An entry written as prefix[-] accepts every number.
                    if (span[1] == "-") // no input range
                        ret = true;     // all numeric I/O accepted
                    else
                        ret = MatchNumericInput(deviceSpecifications.InputList, val, span[1]);
                }
                else
                {   // user input is not numeric. If input list count is 1, then no '*' shorthand specified, meaning all are acceptable.
                    // With a single entry, such as the list {"in[1-8]"}, a name not read as a
                    // number, such as "aux", is accepted; with two or more entries, such a name is
                    // never accepted here.
                    if (deviceSpecifications.InputList.Length <= 1)  // if no inputList is in XML def (there is ALWAYS a '[' in a valid input list entry)
                        ret = true;     // all alphanumerics accepted
                }
                if (ret)
                    break;
            }
			return ret;
		}

        /// <summary>
        /// IO names that have a numeric suffix such as framestore1 should match range of framestore[0-3]
        /// </summary>
		public static bool IsValidIO(string io, string[] ioList)
		{
			// Matches entries ending in a range such as [0-3]: letters or digits, then a run of
			// digits or '[' characters, a dash, digits and a closing bracket.
			Regex rx = new Regex(@"[a-zA-Z0-9]*[[0-9]+-[0-9]+]$");
			string prefix = "";
			int val = -1;

			foreach (string io2 in ioList)                  // IO's with dashes
			{												// when the dash is not an indicator of a range.
				if (io2 == io)								// For example, foobar-5	
				{											// oppose foobar[1-5]
					return true;	
				}
			}
			// Scans from the end while characters are digits, reparsing the growing suffix each
			// step. "framestore12" gives val 2, then 12, with prefix "framestore"; an all-digit
			// name keeps prefix empty, and a name ending in a non-digit keeps val at -1 and
			// returns false.
			for (int i = io.Length-1; i >= 0; i--)
			{
				if (io[i] < '0' || io[i] > '9')
				{
					prefix = io.Substring(0, i+1);
					break;
				}
				val = Convert.ToInt32(io.Substring(i));
			}
			if (val >= 0)
			{
				foreach (string io2 in ioList)
				{
					if (rx.IsMatch(io2))
					{
						// Entry "framestore[0-3]" has '[' at index 10 and '-' at 12, so low is "0"
						// and high is the single character before the final bracket, "3";
						// "framestore2" therefore passes.
						int rangeStart = io2.IndexOf("[");
						int minus = io2.IndexOf("-");
						if (io2.Substring(0, rangeStart) == prefix)
						{
							try
							{
								int low = Convert.ToInt32(io2.Substring(rangeStart+1, minus-rangeStart-1));
								int high = Convert.ToInt32(io2.Substring(minus+1, io2.Length-minus-2));
								if (val >= low && val <= high)
								{
									return true;
								}
							}
							catch {}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// No version element is read. The root must be DeviceIOList followed by device elements,
		/// read with the same node-by-node pattern as the device template loader; FILE_MISSING is
		/// returned without a message when the file is absent.
		/// </summary>
		public LoadDefinitionResult LoadXMLDefinition(string resourceFile)
		{
			ResourceIOSpec rioSpec;
			string prefix = "";
			string low;
			string high;
			string inputs;
			string outputs;
			string reEntries;
			XmlTextReader t = null;
			try
			{
				FileInfo fi = new FileInfo(resourceFile);
				Utils.ValidateFile(fi, "", Utils.__FUNCTION__("LoadXMLDefinition"), Utils.__LINE__());
				if (fi.Exists)
				{
					t = new XmlTextReader(resourceFile);
					t.WhitespaceHandling = WhitespaceHandling.None;
					t.XmlResolver = null;
					t.MoveToContent();

					t.ReadStartElement("DeviceIOList");
					while (!t.EOF && t.Name == "device")
					{
						t.ReadStartElement("device");
						
						rioSpec = new ResourceIOSpec();
						do
						{
							if (t.NodeType == System.Xml.XmlNodeType.Element)
							{
								string elementName = t.Name.ToLower();
								t.ReadStartElement(t.Name);
								switch (elementName)
								{
									case "device_id":
										rioSpec.DeviceID = t.ReadString();
										break;

                                        // Had been using legacy_device_index as value used to assign switcher on-screen row lables.
									case "device_index":
									case "legacy_device_index":
										rioSpec.DeviceIndex = Convert.ToInt32(t.ReadString());
										break;

									case "name":
										rioSpec.Name = t.ReadString();
										break;

									case "input_range":
										// A range needs prefix, minrange and maxrange children in
										// this order; for example in, 1 and 16 are appended as
										// "in[1-16]", after a comma when the list already has
										// text.
										t.ReadStartElement("prefix");
										prefix = t.ReadString();
										t.ReadEndElement();
										t.ReadStartElement("minrange");
										low = t.ReadString();
										t.ReadEndElement();
										t.ReadStartElement("maxrange");
										high = t.ReadString();
										t.ReadEndElement();
										if (!string.IsNullOrEmpty(rioSpec.Inputs))
											rioSpec.Inputs += ",";
                                        rioSpec.Inputs += prefix + "[" + low + "-" + high + "]";
                                        break;

									case "output_range":
										t.ReadStartElement("prefix");
										prefix = t.ReadString();
										t.ReadEndElement();
										t.ReadStartElement("minrange");
										low = t.ReadString();
										t.ReadEndElement();
										t.ReadStartElement("maxrange");
										high = t.ReadString();
										t.ReadEndElement();
										if (!string.IsNullOrEmpty(rioSpec.Outputs))
											rioSpec.Outputs += ",";
										rioSpec.Outputs += prefix + "[" + low + "-" + high + "]";
										break;

									case "inputs":
										// Only the whole text is trimmed, so spaces after commas
										// stay in the split entries and must then match exactly.
										inputs = t.ReadString().Trim();
										if (inputs.Length > 0)
										{
											if (!string.IsNullOrEmpty(rioSpec.Inputs))
												rioSpec.Inputs += ",";
											rioSpec.Inputs += inputs;
										}
										break;
									case "outputs":
										outputs = t.ReadString().Trim();
										if (outputs.Length > 0)
										{
											if (!string.IsNullOrEmpty(rioSpec.Outputs))
												rioSpec.Outputs += ",";
											rioSpec.Outputs += outputs;
										}
										break;
									case "reentries":
										reEntries = t.ReadString().Trim();
										if (reEntries.Length > 0)
										{
											if (!string.IsNullOrEmpty(rioSpec.ReEntries))
												rioSpec.ReEntries += ",";
											rioSpec.ReEntries += reEntries;
										}
										break;
								}
								// Every child element must be one of the names above; the switch
								// reads nothing from any other element, so when such an element
								// holds text, this call is not on its end tag and throws.
								t.ReadEndElement();
							}
							else if (t.NodeType == System.Xml.XmlNodeType.EndElement && t.Name == "device")
							{
								rioSpec.InputListLookupTable = new Hashtable();
								rioSpec.OutputListLookupTable = new Hashtable();
								rioSpec.ReEntryListLookupTable = new Hashtable();
								// Lists are split here, once per device, so repeated inputs,
								// outputs or range elements all end up in one array.
								if (!string.IsNullOrEmpty(rioSpec.Inputs))
								{
									rioSpec.InputList = rioSpec.Inputs.Split(new char[] {','});
									foreach (string s in rioSpec.InputList)
									{
										rioSpec.InputListLookupTable[s] = s;
									}
								}
								if (!string.IsNullOrEmpty(rioSpec.Outputs))
								{
									rioSpec.OutputList = rioSpec.Outputs.Split(new char[] {','});
									foreach (string s in rioSpec.OutputList)
									{
										rioSpec.OutputListLookupTable[s] = s;
									}
								}
								if (!string.IsNullOrEmpty(rioSpec.ReEntries))
								{
									rioSpec.ReEntryList = rioSpec.ReEntries.Split(new char[] {','});
									foreach (string s in rioSpec.ReEntryList)
									{
										rioSpec.ReEntryListLookupTable[s] = s;
									}
								}
								// A later device with the same ID replaces the earlier spec; a
								// device without device_id makes this throw, since Hashtable keys
								// cannot be null.
								RIOListLookup[rioSpec.DeviceID] = rioSpec;
								Trace.TraceEvent("ResourceIO: Added IO specs for device index " + rioSpec.DeviceIndex.ToString() + "  name: " + rioSpec.Name);
								t.ReadEndElement();
								break;
							}
							else
							{
								t.Read();
							}
						}
						while (!t.EOF);
					}
					t.Close();
				}
				else
				{
					return LoadDefinitionResult.FILE_MISSING;
				}
			}
			catch (Exception err)
			{
				if (t != null)
					t.Close();
				// The message always names DeviceIOList.xml, whatever path was passed in; specs
				// stored before the failure stay in the table.
				MessageBox.Show("Problem encountered while reading DeviceIOList definition file: DeviceIOList.xml",
						"Device definition XML parse error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Trace.WriteException(err);
				return LoadDefinitionResult.PARSE_ERROR;
			}
			return LoadDefinitionResult.OK;
		}
	}
}
