/*
 * Validates session configuration rows for the TSI system, interconnect (signal path) and port
 * device tables, returning ValidationResult objects whose errors name a grid page, column, row and
 * displayed column so each problem can be shown on the right cell. Per-row methods check one row
 * at a time, while the UniqueCheck methods scan a whole list for repeated names. Interconnect
 * checks read cell values and the lookup hash tables of signalGridView, and also cross-check
 * inputs against sourceGridView. Router port devices hand their level checks to
 * ValidateRouterLevelName, which looks up the matching device in Tables.switcherRouterDeviceList.
 * Each method builds and returns its own result and keeps no state between calls.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using NARM_Library;
using System.Security.Cryptography;
using System.Linq;
using SNMP_Library;
using BasePortLib;
using TallyIPCConfigure;
using IPCCommon;
using RouterClasses;
using RouterConfiguration;
using TallyStatistics;
using TallyInformation;
using StupidClassApplication;
using Newtonsoft.Json;
using StackExchange.Redis;
using Tally.Tracking;
using System.Collections.Generic;
using iNetStatusLink;


namespace TallyConsoleApplication
{
	public partial class frmTallySystem : System.Windows.Forms.Form
	{
		#region Session data validation

		
		#region SignalPath Table

		/// <summary>
		/// Checks the uniqueness of the TSI system name per row.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		private ValidationResult SessionValidate_TSISystemsTable_UniqueCheck(IList table)
		{
 			// Each name is mapped to the row where it first appeared, and every later repeat is
 			// compared with that first row. For example, names A, B, A, A at rows 0 to 3 give
 			// errors for rows 2 and 0, then rows 3 and 0, so row 0 gets two errors. Null or empty
 			// names are skipped.
 			ValidationResult result = new ValidationResult();
			Hashtable matchTable = new Hashtable();

			for(int i=0; i<table.Count; ++i)
			{
				string name = ((TSISystem)table[i]).Name;
				if(!String.IsNullOrEmpty(name))
				{
					if(matchTable.ContainsKey(name))
					{
						int otherRow = (int)matchTable[name];
						// The same message is added for both rows so that both cells are marked in
						// the grid.
						result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIGridView.PrimaryColumnIndex), TSIGridView.PrimaryColumnIndex, i, TSIGridView._mappedColumn.DisplayedColumnIndex(TSIGridView.PrimaryColumnIndex), "Duplicate TSI system name was found for row index " + i.ToString() + " and " + otherRow.ToString());
						result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIGridView.PrimaryColumnIndex), TSIGridView.PrimaryColumnIndex, otherRow, TSIGridView._mappedColumn.DisplayedColumnIndex(TSIGridView.PrimaryColumnIndex), "Duplicate TSI system name was found for row index " + i.ToString() + " and " + otherRow.ToString());
					}
					else
						matchTable[name] = i;				
				}
			}

			return result;
		}

		

		/// <summary>
		/// Validates one interconnect row: its name, origin device and IO, the IO format in each
		/// dynamic column, and whether an input is reused by other interconnects or by source
		/// definitions. The row must be a valid index into table.
		/// </summary>
		private ValidationResult SessionValidate_InterconnectTable(IList table, int row)
		{
			ValidationResult result = new ValidationResult();

			Interconnect sp = (Interconnect)table[row];

			//Check name

			if (String.IsNullOrEmpty (sp.Name)) {
				result.AddError (signalGridView.GetExclusionPageWithColumn (SignalNameColumn.Index), SignalNameColumn.Index, row, signalGridView._mappedColumn.DisplayedColumnIndex (SignalNameColumn.Index), "No name assigned to interconnect");
			} else if (sp.Name.EndsWith (" ")) {
				result.AddError (signalGridView.GetExclusionPageWithColumn (SignalNameColumn.Index), signalGridView.PrimaryColumnIndex, row, signalGridView._mappedColumn.DisplayedColumnIndex (SignalNameColumn.Index), "Name cannot end with a space");
			}
			else
			{
				// A name that matches a source entry is rejected only when an origin is set and
				// that origin is not on the DA device, which is recognised by the "DADeviceName::"
				// prefix.
				if (!String.IsNullOrEmpty(sp.OriginName) && !sp.OriginName.StartsWith(Session.DADeviceName + "::") && Tables.GetSourceEntry(sp.Name) != null)
				{
					result.AddError (signalGridView.GetExclusionPageWithColumn (SignalNameColumn.Index), SignalNameColumn.Index, row, signalGridView._mappedColumn.DisplayedColumnIndex (SignalNameColumn.Index), "Signal path name cannot be the same name as Source name");
				}
				// The limit is inclusive: a 40-character name passes and a 41-character name is
				// flagged.
				if(!String.IsNullOrEmpty(sp.Name) && sp.Name.Length > 40)
				{
					result.AddError (signalGridView.GetExclusionPageWithColumn(SignalNameColumn.Index), SignalNameColumn.Index, row, signalGridView._mappedColumn.DisplayedColumnIndex (SignalNameColumn.Index), "Signal name cannot exceed " + 40.ToString() + " characters");
				}
			}

			//Check origin device
			if(String.IsNullOrEmpty(sp.AvailableDeviceName))
			{
				result.AddError (signalGridView.GetExclusionPageWithColumn(SignalOriginDeviceColumn.Index), SignalOriginDeviceColumn.Index, row, signalGridView._mappedColumn.DisplayedColumnIndex (SignalOriginDeviceColumn.Index), "No origin specified in path");
			}

			//Check origin IO
			if(String.IsNullOrEmpty(sp.AvailableDeviceIO))
			{
				result.AddError (signalGridView.GetExclusionPageWithColumn(SignalOriginIOColumn.Index), SignalOriginIOColumn.Index, row, signalGridView._mappedColumn.DisplayedColumnIndex (SignalOriginIOColumn.Index), "No origin IO specified in path");
			}

			//Check origin device and IO combination
			if(!String.IsNullOrEmpty(sp.AvailableDeviceName) && !String.IsNullOrEmpty(sp.AvailableDeviceIO))
			{
				// The device name comes from Tables.interconnectList at the same row, and the IO
				// text comes from the grid cell rather than from sp. If
				// ReadSwitcherRouterDeviceName returns false, the format check is skipped.
				string deviceName = "";
				string ioName = "";
				if(Utils.ReadSwitcherRouterDeviceName(Tables.interconnectList[row].OriginName, ref deviceName) == true)
				{
					IONameCheck checkIO = new IONameCheck();
					if(!checkIO.ValidDeviceOutput(deviceName, signalGridView[SignalOriginIOColumn.Index, row].Value.ToString(), ref ioName))
					{
						result.AddError (signalGridView.GetExclusionPageWithColumn(SignalOriginIOColumn.Index), SignalOriginIOColumn.Index, row, signalGridView._mappedColumn.DisplayedColumnIndex (SignalOriginIOColumn.Index), "Invalid origin IO entered for this device.  Format not recognized");
					}
				}
			}

			// Columns from DynamicColumnIndex to the end each stand for one input on a resource
			// device. A column with no matching DynamicColumnInfo is reported as a missing device.
			if(signalGridView.HasDynamicColumns())
			{
				for(int c = signalGridView.DynamicColumnIndex; c < signalGridView.ColumnCount; c++)
				{
					DynamicColumnInfo dynamicInfo = signalGridView.FindDynamicColumnName(signalGridView.Columns[c].Name);
					
					if(dynamicInfo != null)
					{
					
						string name = dynamicInfo.Target;

						// Any bracketed suffix is removed from the target so that ValidDeviceInput
						// gets a plain device name. For example, "RTR1[2]" becomes "RTR1".
						int pos = name.IndexOf("[");
						if(pos >= 0)
							name = name.Substring(0, pos);

						// Empty cells are not format-checked. They can still be checked for
						// uniqueness below if GetValue returns a value.
						if(signalGridView[c,row].Value != null && signalGridView[c,row].Value.ToString() != "")
						{
							//Check device IO format
							string ioName = "";
							IONameCheck checkIO = new IONameCheck();
							if(!checkIO.ValidDeviceInput(name, signalGridView[c,row].Value.ToString(), ref ioName))
							{
								result.AddError (signalGridView.GetExclusionPageWithColumn(c), c, row, signalGridView._mappedColumn.DisplayedColumnIndex (c), "Invalid IO entered for this device.  Format not recognized");
							}
						}

						// The uniqueness checks run only for named rows, because the value is
						// looked up by the row's primary key.
						if(!String.IsNullOrEmpty(sp.Name))
						{
							//Check for uniqueness of inputs
							object value = signalGridView.GetValue(sp.PrimaryKey, dynamicInfo.Name);
							if(value != null && value.ToString() != "")
							{
								// The level table maps a column name to a Hashtable of primary
								// keys for the rows holding this same value in that column.
								Hashtable levelTable = (Hashtable)signalGridView.valueLevelHashTable.GetLevel1Value(value);
								if(levelTable != null)
								{
									Hashtable usedTable = new Hashtable();
									int matchCount = 0;
									IDictionaryEnumerator dictionaryEnum = levelTable.GetEnumerator();
									while(dictionaryEnum.MoveNext())
									{
										object key = dictionaryEnum.Key;
										DynamicColumnInfo info = signalGridView.FindDynamicColumnName(key.ToString());
										if(info != null)
										{
											// Two columns count as the same input only when both
											// Target and BaseIndex match. The same value on a
											// different device or base index is allowed.
											if(info.Target == dynamicInfo.Target && info.BaseIndex == dynamicInfo.BaseIndex)
											{
												// The entry is created before filtering, so a column
												// with no qualifying rows still appears here but
												// adds nothing to matchCount.
												usedTable[key] = new Hashtable();
												if(signalGridView.primaryKeyHashTable != null)
												{
													IDictionaryEnumerator signalTableEnum = ((Hashtable)levelTable[key]).GetEnumerator();
													while(signalTableEnum.MoveNext())
													{
														// When FilterDADevice is set, rows whose origin
														// starts with "*_DA::" are left out of the count.
														// Keys not found in primaryKeyHashTable are also
														// left out.
														if(Config.FilterDADevice == true)
														{
															Interconnect otherentry = (Interconnect)signalGridView.primaryKeyHashTable[signalTableEnum.Key];
															if(otherentry != null && (string.IsNullOrEmpty(otherentry.OriginName) || otherentry.OriginName.StartsWith("*_DA::") == false))
															{
																((Hashtable)usedTable[key])[signalTableEnum.Key] = signalTableEnum.Value;
															}
														}
														else
														{
															((Hashtable)usedTable[key])[signalTableEnum.Key] = signalTableEnum.Value;
														}
													}
												}
												// The count includes the current row itself. A value
												// of 2 therefore means one other interconnect uses
												// the same input.
												matchCount += ((Hashtable)usedTable[key]).Count;
											}
										}
									}

									if(matchCount > 1)
									{
										// Every row that shares the input gets an error, not only
										// the row being validated. The same error can therefore be
										// added again when each of those rows is validated.
										dictionaryEnum = usedTable.GetEnumerator();
										while(dictionaryEnum.MoveNext())
										{
											object key = dictionaryEnum.Key;

											DynamicColumnInfo usedDynamicInfo = signalGridView.FindDynamicColumnName(key.ToString());
											
											IDictionaryEnumerator entryEnum = ((Hashtable)usedTable[key]).GetEnumerator();
											while(entryEnum.MoveNext())
											{
												int columnEntryIndex = usedDynamicInfo.ColumnIndex;

												// keyIndexHashTable turns a primary key back into a
												// grid row index, so the error lands on the other
												// row's cell.
												result.AddError (signalGridView.GetExclusionPageWithColumn(columnEntryIndex), columnEntryIndex, (int)signalGridView.keyIndexHashTable[entryEnum.Key], signalGridView._mappedColumn.DisplayedColumnIndex (columnEntryIndex), "One or more entries cannot have the same input");
											}
										}
									}
									else if (sp.OriginName == null || !sp.OriginName.StartsWith("*_DA::"))
									{
						
										// This source-table check runs only when there is no clash
										// among interconnects and the origin is not a "*_DA::"
										// device. It looks for source definitions that use the
										// same value for the same target and base index.
										levelTable = (Hashtable)sourceGridView.valueLevelHashTable.GetLevel1Value(value);
										if(levelTable != null)
										{
											usedTable = new Hashtable();
											matchCount = 0;
											dictionaryEnum = levelTable.GetEnumerator();
											while(dictionaryEnum.MoveNext())
											{
												object key = dictionaryEnum.Key;

												DynamicColumnInfo entrySourceInfo = sourceGridView.FindDynamicColumnName(key.ToString());

												if(entrySourceInfo != null && entrySourceInfo.Target == dynamicInfo.Target && entrySourceInfo.BaseIndex == dynamicInfo.BaseIndex)
												{
													usedTable[key] = levelTable[key];
													matchCount += ((Hashtable)usedTable[key]).Count;
												}
											}

											// The threshold is above zero here because the current
											// row never appears in the source table. A single
											// source use is already a clash, and only this row is
											// flagged.
											if(matchCount > 0)
											{
												DynamicColumnInfo _dynamicInfo = dynamicInfo;
												result.AddError(signalGridView.GetExclusionPageWithColumn(_dynamicInfo.ColumnIndex), _dynamicInfo.ColumnIndex, row, signalGridView._mappedColumn.DisplayedColumnIndex (_dynamicInfo.ColumnIndex), "One or more entries in the Source Definitions table have referenced the same input");
											}
										}
									}
								}
							}
						}

					}
					else
					{
						result.AddError (signalGridView.GetExclusionPageWithColumn(c), c, row, signalGridView._mappedColumn.DisplayedColumnIndex (c), "Resource device non-existent");
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Checks the uniqueness of the interconnect name per row.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		private ValidationResult SessionValidate_InterconnectTable_UniqueCheck(IList table)
		{
 			// Works the same way as the TSI name check, but on the interconnect list and the
 			// signal name column. Each repeat is paired with the first row that used the name.
 			ValidationResult result = new ValidationResult();
			Hashtable matchTable = new Hashtable();

			for(int i=0; i<table.Count; ++i)
			{
				string name = ((Interconnect)table[i]).Name;
				if(!String.IsNullOrEmpty(name))
				{
					if(matchTable.ContainsKey(name))
					{
						int otherRow = (int)matchTable[name];
						result.AddError (signalGridView.GetExclusionPageWithColumn (SignalNameColumn.Index), SignalNameColumn.Index, i, signalGridView._mappedColumn.DisplayedColumnIndex (SignalNameColumn.Index), "Duplicate interconnect name was found for row index " + i.ToString() + " and " + otherRow.ToString());
						result.AddError (signalGridView.GetExclusionPageWithColumn (SignalNameColumn.Index), SignalNameColumn.Index, otherRow, signalGridView._mappedColumn.DisplayedColumnIndex (SignalNameColumn.Index), "Duplicate interconnect name was found for row index " + i.ToString() + " and " + otherRow.ToString());
					}
					else
						matchTable[name] = i;				
				}
			}

			return result;
		}

		#endregion

		#region Port Device Table

		/// <summary>
		/// Checks the level names of the router attached to the port device.
		/// </summary>
		/// <param name="portDevice"></param>
		/// <param name="result"></param>
		/// <param name="row"></param>
		private void ValidateRouterLevelName(PortDevice portDevice, ValidationResult result, int row)
		{
			// Nothing is checked unless the device template exists and gives a non-empty level
			// regex filter.
			ResourceDeviceTemplate.ResourceDeviceInfo info = portDevice.GetResourceDeviceInfo();

			if (info != null)
			{
				var filter = info.LevelRegExFilter;

				if (!string.IsNullOrEmpty(filter))
				{
					// The pattern comes from the template. An invalid pattern throws
					// ArgumentException from the Regex constructor.
					var regex = new System.Text.RegularExpressions.Regex(filter);

					// Both flags start as true, so a port device with no matching switcher/router
					// device passes.
					bool passedFilter = true;
					bool passedLength = true;

					// Only the first switcher/router device attached to this port is examined,
					// because of the outer break. Its level loop stops at the first failing level,
					// so at most one of the two errors is reported. Later levels are not checked.
					foreach (TopologyObject switcherRouterDevice in Tables.switcherRouterDeviceList)
					{
						if (switcherRouterDevice.Port == portDevice)
						{
							foreach (var level in switcherRouterDevice.Levels.GetLevels())
							{
								// The length test comes before the regex. A level over 40
								// characters is reported for length even if it would also fail the
								// filter.
								if (level.Length  > 40)
								{
									passedLength = false;
									break;
								}

								if (!regex.IsMatch(level))
								{
									passedFilter = false;
									break;
								}
							}

							break;
						}
					}

					if (!passedLength)
					{
						result.AddError(portDeviceGridView.GetExclusionPageWithColumn(RouterLevelColumn.Index), RouterLevelColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(RouterLevelColumn.Index), string.Format("Level name exceeds {0} characters", 40));
					}

					if (!passedFilter)
					{
						result.AddError(portDeviceGridView.GetExclusionPageWithColumn(RouterLevelColumn.Index), RouterLevelColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(RouterLevelColumn.Index), "One or more levels specified are not valid for this type of router");
					}
				}
			}
		}

		/// <summary>
		/// Validates one port device row. ROUTER, IN_SWITCHER and UMD types need a protocol. Other
		/// types, except NONE, need a port type, and non-LCP types also need a port and a GPI
		/// address. NONE is reported as an unspecified type, and every row needs a TSI system.
		/// </summary>
		private ValidationResult SessionValidate_PortDeviceTable(IList table, int row)
		{
			ValidationResult result = new ValidationResult();

			PortDevice pd = (PortDevice)table[row];

			//Check name
			if(String.IsNullOrEmpty(pd.Name))
			{
				result.AddError (portDeviceGridView.GetExclusionPageWithColumn(portDeviceGridView.PrimaryColumnIndex), portDeviceGridView.PrimaryColumnIndex, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (portDeviceGridView.PrimaryColumnIndex), "No name assigned to port device");
			}
			else if (pd.Name.EndsWith (" ")) {
				result.AddError (portDeviceGridView.GetExclusionPageWithColumn (portDeviceGridView.PrimaryColumnIndex), portDeviceGridView.PrimaryColumnIndex, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (portDeviceGridView.PrimaryColumnIndex), "Name cannot end with a space");
			}
			//Check type
			if(pd.Type == PortDeviceType.ROUTER || pd.Type == PortDeviceType.IN_SWITCHER || pd.Type == PortDeviceType.UMD)
			{
				if(String.IsNullOrEmpty(pd.Protocol))
				{
					result.AddError (portDeviceGridView.GetExclusionPageWithColumn(PortProtocolColumn.Index), PortProtocolColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (PortProtocolColumn.Index), "No protocol assigned to port device");
				}

				if(pd.Type == PortDeviceType.ROUTER)
				{
					ResourceDeviceTemplate.ResourceDeviceInfo info = pd.GetResourceDeviceInfo();
					if(info != null)
					{
						// When the template marks the level as required, an empty level is an
						// error. When the level is optional, it is checked only if one was
						// entered. A missing template skips both checks.
						if(!info.OptionalLevel)
						{
							if(String.IsNullOrEmpty(pd.RouterLevel))
							{
								result.AddError (portDeviceGridView.GetExclusionPageWithColumn(RouterLevelColumn.Index), RouterLevelColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (RouterLevelColumn.Index), "No level specified for router");
							}
							else
							{
								ValidateRouterLevelName(pd, result, row);
							}
						}
						else
						{
							if(!String.IsNullOrEmpty(pd.RouterLevel))
							{
								ValidateRouterLevelName(pd, result, row);
							}
						}
					}
				}
				else if(pd.Type == PortDeviceType.UMD)
				{
					StatusDeviceTemplate.StatusDeviceInfo info = pd.GetStatusDeviceInfo();
					if(info != null)
					{
						if (info.Port != null)
						{
							// The IP address is checked only for TCP/IP displays with primary
							// octets entered, so an empty address is allowed.
							if (info.Port.UseTCPIP && !String.IsNullOrEmpty(pd.PrimaryIPOctets) && !pd.GetIPAddress1().IsValidOctetAddress())
							{
								result.AddError(portDeviceGridView.GetExclusionPageWithColumn(UMDPrimaryIPColumn.Index), UMDPrimaryIPColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(UMDPrimaryIPColumn.Index), "Invalid IP address for display");
							}
						}

						if (!String.IsNullOrEmpty(pd.Name) && info.IsScreenDevice)
						{
							// The screen-device name limit is four characters less than
							// MaxStatusDeviceNameLength(). For example, a maximum of 16 flags
							// names longer than 12 characters.
							int maxLength = MaxStatusDeviceNameLength() - 4;
							if(pd.Name.Length > maxLength)
							{
								result.AddError(portDeviceGridView.GetExclusionPageWithColumn(PortNameColumn.Index), PortNameColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex(PortNameColumn.Index), "Name cannot exceed " + maxLength.ToString() + " characters");
							}
						}
					}
				}
			}
			else if (pd.Type != PortDeviceType.NONE)
			{
				if(String.IsNullOrEmpty(pd.TypeName))
				{
					result.AddError (portDeviceGridView.GetExclusionPageWithColumn(PortTypeColumn.Index), PortTypeColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (PortTypeColumn.Index), "No port type has been assigned to port device");
				}

				// LCP devices are exempt from the port and address checks below.
				if(pd.Type != PortDeviceType.LCP && String.IsNullOrEmpty(pd.PrimaryCOMPort))
				{
					result.AddError (portDeviceGridView.GetExclusionPageWithColumn(ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelPortColumn.Index), "No port was specified for this device");
				}

				if(pd.Type != PortDeviceType.LCP)
				{
					if(String.IsNullOrEmpty(pd.GPIBaseAddress))
					{
						result.AddError (portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelAddressColumn.Index), "No starting address for the device was specified");
					}
					else
					{
						if(!Utils.IsNumeric(pd.GPIBaseAddress))
						{
							result.AddError (portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelAddressColumn.Index), "Expecting numerical address value");
						}
						else
						{
							// The address must be numeric, below 4096 and a multiple of 8. For
							// example, 4088 passes, 4096 fails the range check, and 12 fails
							// because 12 % 8 is 4. Only the first failing rule is reported.
							int address = Convert.ToInt32(pd.GPIBaseAddress);
							if(address >= 4096)
							{
								result.AddError (portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelAddressColumn.Index), "Address value must be less than 4096");
							}
							else
							{
								if((address % 8) != 0)
								{
									result.AddError (portDeviceGridView.GetExclusionPageWithColumn(ParallelAddressColumn.Index), ParallelAddressColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelAddressColumn.Index), "Address value should be a multiple of 8");
								}
							}
						}
					}
				}

				if(pd.Type != PortDeviceType.LCP)
				{
					// The branches are tested in order and only the first match applies.
					// Third-party GPI types need the "Network" port, and only PARALLEL_4212 may
					// use "TXI-Series". Types other than VIRTUAL_GPI_TCPIP may not use "Virtual
					// GPI", and VIRTUAL_GPI_TCPIP must use it. A third-party type on "Network"
					// goes on to the later branches.
					if(PortDevice.isThirdPartyGPIPortDeviceType(pd.Type) == true && pd.ParallelPort != "Network")
					{
						result.AddError (portDeviceGridView.GetExclusionPageWithColumn (ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelPortColumn.Index), "Incompatible port for third party GPI device");
					}
					else if(pd.Type != PortDeviceType.PARALLEL_4212 && pd.ParallelPort == "TXI-Series")
					{
						result.AddError (portDeviceGridView.GetExclusionPageWithColumn (ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelPortColumn.Index), "Incompatible port for TXI-series device");
					}
					else if(pd.Type != PortDeviceType.VIRTUAL_GPI_TCPIP)
					{
						if (pd.ParallelPort == "Virtual GPI")
						{
							// The serial virtual GPI type gets its own message so the user is
							// pointed to a COM port instead.
							if (pd.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
							{
								result.AddError (portDeviceGridView.GetExclusionPageWithColumn (ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelPortColumn.Index), "Only a COM port can be selected with this type");
							}
							else
							{
								result.AddError (portDeviceGridView.GetExclusionPageWithColumn (ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelPortColumn.Index), "Incompatible port for the selected type");
							}
						}
					}
					else
					{
						if(pd.ParallelPort != "Virtual GPI")
						{
							result.AddError (portDeviceGridView.GetExclusionPageWithColumn(ParallelPortColumn.Index), ParallelPortColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (ParallelPortColumn.Index), "Only Virtual GPI port can be selected with this type");
						}
					}
				}
			}
			else
			{
				result.AddError (portDeviceGridView.GetExclusionPageWithColumn(PortTypeColumn.Index), PortTypeColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (PortTypeColumn.Index), "Port type not specified");
			}
			// This check runs for every type, including NONE, so a row with no type and no TSI
			// gets both errors.
			if(String.IsNullOrEmpty(pd.TSIName))
			{
				result.AddError (portDeviceGridView.GetExclusionPageWithColumn(PortTSIColumn.Index), PortTSIColumn.Index, row, portDeviceGridView._mappedColumn.DisplayedColumnIndex (PortTSIColumn.Index), "No TSI system associated to port device");
			}

			return result;
		}
		#endregion

        #endregion Session data validation
    }
}
