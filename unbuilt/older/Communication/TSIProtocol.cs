/*
================================================================================
DESCRIPTION: This file contains TSI commands that is to be sent to TSI for resource
and display device status updates
================================================================================
*/
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication.Communication
{

	/// <summary>
	/// Builds TSI command frames as byte arrays and does not send them itself, so the caller
	/// decides what to transmit. Most builders start from an empty array, append ASCII text fields
	/// with ArrayOps.ByteAppend or ByteAppendSZ, and finish with AddETX. A builder can stop early
	/// on a read-only gate, a Config switch, a failed lookup or an exception. It then returns
	/// whatever it had built, often an empty array, so callers should check the length before
	/// sending. Exceptions inside the try blocks are logged through Trace.WriteException and not
	/// rethrown.
	/// </summary>
	internal class TSIProtocol
	{
		/// <summary>
		/// Frame terminator. AddETX appends it as the last byte, so a builder that returns before
		/// reaching AddETX gives back an array without it.
		/// </summary>
		private const byte ETX = 0x03;

		/// <summary>
		/// Indexes into outputNamespacePrefix. The builders use these constants to pick the GPI,
		/// UMD, RCP or TXI prefix, and they prepend it to a name only when
		/// Config.AddStatusDevicePrefix is set.
		/// </summary>
		private const int GPI_PREFIX = 0;
		private const int UMD_PREFIX = 1;
		private const int RCP_PREFIX = 2;
		private const int TXI_PREFIX = 3;
		/// <summary>
		/// The order of this array must match the four index constants above: index 0 is "GPI~", 1
		/// is "UMD~", 2 is "RCP~" and 3 is "TXI~". Reordering either side changes the names the TSI
		/// receives.
		/// </summary>
		private string[] outputNamespacePrefix = new string[4] { "GPI~", "UMD~", "RCP~", "TXI~" };

		/// <summary>
		/// UpdatePropertiesRouter writes this version digit right after "PRR". It is 3 when the
		/// extended enableC payload follows and 2 for the shorter payload.
		/// </summary>
		private const int PROPERTIES_MESSAGE_PREV_VER = 2;
		private const int PROPERTIES_MESSAGE_VER = 3;

		/// <summary>
		/// The bit values mirror the IO_PROP_* constants below. CONTAINS_BOTH is REDIRECT |
		/// REENTRY, that is 0x1 | 0x2 = 0x3.
		/// </summary>
		private enum IOPropertiesInfo
		{
			NONE = 0,
			CONTAINS_REDIRECT = 0x1,
			CONTAINS_REENTRY = 0x2,
			CONTAINS_BOTH = 0x03,
			RESERVED = 0x04,
		};

		/// <summary>
		/// UpdatePropertiesIO ORs these bits into its rebuild value and prints the result as one
		/// decimal digit. Redirect alone gives 1, reentry alone gives 2, and both give 3.
		/// </summary>
		private const int IO_PROP_NONE = 0x00;   //  update no information
		private const int IO_PROP_REDIRECT = 0x01;   //  update redirect information
		private const int IO_PROP_REENTRY = 0x02;   //  update reentry flag
		private const int IO_PROP_RESERVED = 0x04;   //  spare bit

		/// <summary>
		/// Only UpdateInterconnect reads this ceiling, to decide whether another destination still
		/// fits in the current DS frame. A destination is added only while the estimated size stays
		/// below 320.
		/// </summary>
		private const int MAX_MESSAGE_LENGTH = 320;
		private const int NULL_CHAR_LENGTH = 1;

		//--------------------------------------------------------------
		/// <summary>
		/// Return the prefix as a string used in all UMD device names (for all UMD types) to
		/// identify the device as an output device.
		/// </summary>
		public string GetUmdNamesPrefix()
		{
			// Returns an empty string when prefixes are switched off, so callers can always put
			// the result in front of a name without checking the setting themselves.
			if (!Config.AddStatusDevicePrefix)
				return "";

			return outputNamespacePrefix[UMD_PREFIX];
		}

		//--------------------------------------------------------------
		public TSIProtocol()
		{
		}

		//--------------------------------------------------------------
		public static void AddETX(ref byte[] s)
		{
			// Allocates a new array one byte longer, copies the old contents to the front and puts
			// ETX at index s.Length. For example, the 6-byte "ZPING1" becomes 7 bytes ending in
			// 0x03.
			byte[] etx = new byte[s.Length + 1];
			s.CopyTo(etx, 0);
			etx[s.Length] = ETX;
			// Reassigning through ref makes the caller's variable point at the new array. Any
			// other reference to the old array still sees the bytes without ETX.
			s = etx;
		}

		//--------------------------------------------------------------------
		private void AddSessionID(ref byte[] s, int sessionID)
		{
			// Copies s into a fresh array, then appends the session ID as decimal text with no
			// separator. For example, 42 adds the two characters "42" straight after the existing
			// bytes.
			byte[] tsiMessage = new byte[0];
			ArrayOps.ByteAppend(ref tsiMessage, s);
			ArrayOps.ByteAppend(ref tsiMessage, sessionID.ToString());
			s = tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] Ping()
		{
			// Encoding.Default is the platform's default encoding. For plain ASCII text such as
			// this the bytes equal the characters, so the frame is 6 bytes before ETX and 7 after.
			byte[] tsiMessage = System.Text.Encoding.Default.GetBytes("ZPING1".ToCharArray());
			AddETX(ref tsiMessage);
			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] StartUpload(string cmdData)
		{
			byte[] tsiMessage = new byte[0];
			// Nothing is built unless Config.ConfigOpenCloseMsgs is on and the caller supplied
			// text. Otherwise the zero-length result means no upload-start frame should be sent.
			// The command text comes entirely from cmdData; only ETX is added.
			if (Config.ConfigOpenCloseMsgs && !string.IsNullOrEmpty(cmdData))
			{
				tsiMessage = System.Text.Encoding.Default.GetBytes(cmdData.ToCharArray());
				AddETX(ref tsiMessage);
				Trace.TraceEvent("Start Upload: Sending ZCFG:START");
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] StopUpload(string cmdData)
		{
			byte[] tsiMessage = new byte[0];
			// Uses the same gate as StartUpload. Disabled open/close messages or a null or empty
			// cmdData give a zero-length array instead of an end-of-upload frame.
			if (Config.ConfigOpenCloseMsgs && !string.IsNullOrEmpty(cmdData))
			{
				tsiMessage = System.Text.Encoding.Default.GetBytes(cmdData.ToCharArray());
				AddETX(ref tsiMessage);
				Trace.TraceEvent("End Upload: Sending ZCFG:END");
			}
			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] RegisterID(int sessionID)
		{
			// The session ID follows "ZZREG1" directly in decimal, so session 7 gives "ZZREG17"
			// plus ETX. A negative ID would put a minus sign right after the fixed prefix.
			byte[] tsiMessage = System.Text.Encoding.Default.GetBytes(("ZZREG1" + sessionID.ToString()).ToCharArray());
			AddETX(ref tsiMessage);
			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UnRegisterID(int sessionID)
		{
			// Same layout as RegisterID, with the digit after ZZREG set to 0. Session 7 gives
			// "ZZREG07" plus ETX.
			byte[] tsiMessage = System.Text.Encoding.Default.GetBytes(("ZZREG0" + sessionID.ToString()).ToCharArray());
			AddETX(ref tsiMessage);
			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] RegisterConsole()
		{
			// A fixed eight-character frame. UnRegisterConsole differs only in its last digit: 1
			// here, 0 there.
			byte[] tsiMessage = System.Text.Encoding.Default.GetBytes("ZCONSOL1");
			AddETX(ref tsiMessage);
			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UnRegisterConsole()
		{
			byte[] tsiMessage = System.Text.Encoding.Default.GetBytes("ZCONSOL0");
			AddETX(ref tsiMessage);
			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] ConsoleCapability()
		{
			byte[] tsiMessage = new byte[0];
			// The capability value is split into four nibbles below. With the value 3 they come
			// out as 3, 0, 0, 0.
			int resourceCapability = 3;

			// Worked out: {0:d2} of 2 gives "02". The nibbles are taken with shifts of 0, 4, 8 and
			// 16 and each prints as one lowercase hex digit. The resulting text is
			// "ZCONV:202;3000".
			ArrayOps.ByteAppend(ref tsiMessage, string.Format("ZCONV:2{0:d2};{1:x}{2:x}{3:x}{4:x}", 2, (resourceCapability & 0x0F), ((resourceCapability >> 4) & 0x0F), ((resourceCapability >> 8) & 0x0F), ((resourceCapability >> 16) & 0x0F)));
			AddETX(ref tsiMessage);
			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] GetStatusRequest(UMDDevice umd)
		{
			byte[] tsiMessage = new byte[0];
			// The frame is "ZSRQ" followed by the preamble from GenerateDisplayUnitPreamble. If
			// that preamble cannot be built it is an empty string, and the request carries only
			// the command letters.
			ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("ZSRQ{0}", GenerateDisplayUnitPreamble(umd, umd.Section)));
			AddETX(ref  tsiMessage);

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public void BuildResourceDeviceRequest(ref byte[] s, string deviceName, PortDevice port, int maxInputs, int maxOutputs)
		{
			// Only the dual-IP branch below sets these two flags. They later decide whether the
			// peripheral class is the port's CommSettings string or the ":port:port" form.
			bool primaryIsSpecified = false;
			bool secondaryIsSpecified = false;

			try
			{
				// A read-only port adds nothing unless Config.TransmitReadOnlyEntries is on, and s
				// then goes back to the caller unchanged.
				if ((!port.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					ResourceDeviceTemplate.ResourceDeviceInfo resourceDevice = port.GetResourceDeviceInfo();
					// Nothing is appended either when the port has no resource device template.
					if (resourceDevice != null)
					{
						// determine wheter to use COM or COM2 configuration
						int portAssignment;
						// The COM number is parsed from the text after the first three characters
						// and made zero-based, so "COM3" gives 3 - 1 = 2. Ports without COM use
						// index 0. The index selects an entry of TSCTables.PortIndexList, which is
						// written in hex.
						if (resourceDevice.Port.UseComm && port.PrimaryCOMPort != null)
							portAssignment = Convert.ToInt32(port.PrimaryCOMPort.Substring(3)) - 1;
						else
							portAssignment = 0;

						// build the message
						int interfaceDeviceIndex = Convert.ToInt32(port.TSISystem.InterfaceNumber) - 1;
						// Interface numbers are one-based: "1" selects the first character of
						// TSCTables.InterfaceIDList. A number of 0 gives index -1, the lookup
						// throws, and the catch below logs it. s then keeps whatever had already
						// been appended.
						char idChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
						// The header is "DR", the interface character, and the port table entry in
						// unpadded hex. One of three addressing forms follows, and each appends
						// two address fields.
						ArrayOps.ByteAppend(ref s, string.Format("DR{0}{1:X}", idChar, TSCTables.PortIndexList[portAssignment]));

						// Secondary-COM form: the secondary port's table entry as eight hex
						// digits, then an all-zero field.
						if (resourceDevice.Port.UseSecondaryComm)
						{
							if (!string.IsNullOrEmpty(port.SecondaryCOMPort))
							{
								int secondaryPortAssignment = Convert.ToInt32(port.SecondaryCOMPort.Substring(3)) - 1;
								ArrayOps.ByteAppend(ref s, string.Format("{0:X8}", TSCTables.PortIndexList[secondaryPortAssignment]));
							}
							else
							{
								// When no secondary COM port is configured, -1 formatted with
								// {0:X8} prints its two's-complement pattern "FFFFFFFF" as the
								// placeholder.
								ArrayOps.ByteAppend(ref s, string.Format("{0:X8}", -1));
							}
							ArrayOps.ByteAppend(ref s, "00000000");
						}
						else if (resourceDevice.Port.UseDeviceAddress)
						{
							// Device-address form. Over TCP/IP the primary address hex comes first
							// and the device address second. Over serial the device address comes
							// first, followed by a zero field.
							if (resourceDevice.Port.UseTCPIP)
							{
								ArrayOps.ByteAppend(ref s, port.GetIPAddress1().Hex);
								ArrayOps.ByteAppend(ref s, string.Format("{0:X8}", Convert.ToInt32(port.DeviceAddress)));
							}
							else
							{
								ArrayOps.ByteAppend(ref s, string.Format("{0:X8}", Convert.ToInt32(port.DeviceAddress)));
								ArrayOps.ByteAppend(ref s, "00000000");
							}
						}
						else
						{
							// Dual-IP form: both address hex strings are sent. Whether each
							// address carries a port is remembered for the peripheral class below.
							primaryIsSpecified = port.GetIPAddress1().HasPort();
							secondaryIsSpecified = port.GetIPAddress2().HasPort();
							ArrayOps.ByteAppend(ref s, port.GetIPAddress1().Hex);
							ArrayOps.ByteAppend(ref s, port.GetIPAddress2().Hex);
						}

						// Writes the device index as two hex digits, then the input and output
						// counts as three each. For example, 2048 inputs and 512 outputs give
						// "800" and "200". X3 is only a minimum width, which is why
						// UpdateResourceDevice keeps the counts below 4096.
						ArrayOps.ByteAppend(ref s, string.Format("{0:X2}{1:X3}{2:X3}", resourceDevice.LegacyDeviceIndex, maxInputs, maxOutputs));
						ArrayOps.ByteAppendSZ(ref s, deviceName);

						// build peripheral class string 
						string peripheralClass = "";
						// When neither address has a port, the port's serial CommSettings string
						// is sent as the peripheral class.
						if (!(primaryIsSpecified || secondaryIsSpecified))
						{
							peripheralClass = port.CommSettings;
						}
						else
						{

							// With at least one port present the class becomes ":p1:p2". Each part
							// is filled only when that address has a port and its override flag is
							// set, so overriding just the primary at port 5000 gives ":5000:". The
							// single & evaluates both boolean sides and gives the same result as
							// &&.
							peripheralClass += ":";
							if (port.OverridePrimaryIPPort & primaryIsSpecified)
							{
								peripheralClass += port.GetIPAddress1().PortValue;
							}
							peripheralClass += ":";
							if (port.OverrideSecondaryIPPort & secondaryIsSpecified)
							{
								peripheralClass += port.GetIPAddress2().PortValue;
							}
						}

						ArrayOps.ByteAppendSZ(ref s, peripheralClass);
					}
				}
			}
			catch (Exception e)
			{
				// A failure anywhere above stops the build, and s keeps the bytes appended before
				// the exception.
				Trace.WriteException(e);
			}
		}

		//--------------------------------------------------------------
		public byte[] UpdateResourceDevice(PortDevice portDevice)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				// Sizes of 4096 or more are replaced by 2048, not by the three-digit maximum 4095.
				// So 8192 becomes 2048, while 4095 passes through and is sent as "FFF".
				int maxInputs = Convert.ToInt32(portDevice.RouterInputSize) < 4096 ? Convert.ToInt32(portDevice.RouterInputSize) : 2048;
				int maxOutputs = Convert.ToInt32(portDevice.RouterOutputSize) < 4096 ? Convert.ToInt32(portDevice.RouterOutputSize) : 2048;
				// If BuildResourceDeviceRequest appends nothing (read-only port or missing
				// template), AddETX still runs, and the result is a single ETX byte.
				BuildResourceDeviceRequest(ref tsiMessage, portDevice.Name, portDevice, maxInputs, maxOutputs);
				AddETX(ref tsiMessage);
				Trace.TraceEvent("Sending Resource Device ->");
				Trace.WriteBytes(tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] RequestRouterConfigImport(PortDevice portDevice)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				Utils.WriteDebugOutput33("", Utils.__FUNCTION__("RequestRouterConfigImport"), Utils.__LINE__(), true);

				// The format string writes the zero byte explicitly through "\0". The frame is
				// "ZRCFG", the port name, a zero byte and ETX.
				ArrayOps.ByteAppend(ref tsiMessage, string.Format("ZRCFG{0}\0", portDevice.Name));
				AddETX(ref tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateResourceItemName(ResourceItemIO item, ResourceItemType ioType, string deviceName, string level)
		{
			byte[] tsiMessage = new byte[0];

			// _UpdateResourceItemName does all the building. This wrapper only adds a file log
			// entry with the type, device and level, even when the builder returned an empty
			// array.
			tsiMessage = _UpdateResourceItemName(item, ioType, deviceName, level);

			Utils.WriteErrorLog1(
				string.Format("type={0} dev={1} lvl={2} ", ioType, deviceName, level),
				Utils.__FUNCTION__("UpdateResourceItemName"),
				Utils.__LINE__(), Utils.ErrorLogMode.FILE);

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] _UpdateResourceItemName(ResourceItemIO item, ResourceItemType ioType, string deviceName, string level)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				// A read-only item produces an empty array unless read-only entries are
				// transmitted.
				if ((!item.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					string idChar;
					if (ioType == ResourceItemType.INPUT)
					{
						// Items of the device named "*_DA" always send source names. For any other
						// device the uploadInputNames switch decides, and an empty array comes
						// back when it is off.
						if (deviceName == "*_DA")
							idChar = "SN";			// source names
						else
						{
							if (Config.uploadInputNames)
								idChar = "SN";		// source names
							else
								return tsiMessage;	// return empty
						}
					}
					else if (ioType == ResourceItemType.OUTPUT)
					{
						// Output names depend only on uploadOutputNames; when it is off the result
						// is empty.
						if (Config.uploadOutputNames)
							idChar = "DN";			// destination names
						else
							return tsiMessage;		// return empty
					}
					else
					{
						// Any other ResourceItemType throws here. The catch below logs it, so the
						// caller receives an empty array.
						throw (new System.Exception("Unrecognized resource item type"));
					}

					// don't send the message if the item name is null but there is a long or short name
					if (idChar == "SN" && Config.SendOnlySrcWithShortLongName && string.IsNullOrEmpty(item.ShortName) && string.IsNullOrEmpty(item.LongName))
					{
						// Reached only for source names when SendOnlySrcWithShortLongName is on
						// and both the short and the long name are empty. No frame is built in
						// that case.
						return tsiMessage;
					}

					// Fields after the two-letter tag, in order: device name, item name with
					// optional [level], priority, A and B styles, short name, long name, two fixed
					// "00" fields and the source alias, then ETX.
					ArrayOps.ByteAppend(ref tsiMessage, idChar);
					ArrayOps.ByteAppendSZ(ref tsiMessage, deviceName);

					string name = item.Name;
					if (!string.IsNullOrEmpty(level))
					{
						// A level is folded into the name in brackets, so item "Cam1" on level "V"
						// is sent as "Cam1[V]".
						name += ("[" + level + "]");
					}

					ArrayOps.ByteAppendSZ(ref tsiMessage, name);

					// {0:X2} pads to two digits but does not cut longer values. Priority 5 gives
					// "05", while priority 300 gives "12C".
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", Convert.ToInt32(item.Priority)));

					// The styles are narrowed to byte and printed with {0:X}. Values 0 to 15 take
					// one hex digit and larger ones take two, which moves every later field along.
					byte nameAStyle = (byte)ResourceItem.GetItemStyle(item.StyleA);
					byte nameBStyle = (byte)ResourceItem.GetItemStyle(item.StyleB);
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X}", nameAStyle));
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X}", nameBStyle));

					ArrayOps.ByteAppendSZ(ref tsiMessage, item.ShortName);
					ArrayOps.ByteAppendSZ(ref tsiMessage, item.LongName);

					// Two constant "00" fields sit between the long name and the source alias.
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", Convert.ToInt32(0)));
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", Convert.ToInt32(0)));

					ArrayOps.ByteAppendSZ(ref tsiMessage, item.SourceAlias);

					AddETX(ref tsiMessage);
					Trace.TraceEvent("Sending Resource Name ->");
					Trace.WriteBytes(tsiMessage);
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}


		//--------------------------------------------------------------
		public List<byte[]> UpdateInterconnect(Interconnect signal)
		{
			// Produces one DS frame per message, splitting a long destination list over several
			// frames so that none reaches MAX_MESSAGE_LENGTH. If an exception occurs, the list
			// holds the frames built up to that point.
			List<byte[]> interconnectMessages = new List<byte[]>();
			DynamicTableGridView gridView;
			int count = 0;

			try
			{
				if (!signal.ReadOnly || Config.TransmitReadOnlyEntries)
				{
					string deviceName = "";
					string level = "";
					string name = "";
					// The origin text is split into device, level and name. When the device is the
					// DA device, the Source row is used instead of the signal row.
					Utils.ReadSwitcherRouterName(signal.OriginName, ref deviceName, ref level, ref name);

					DynamicTableGridView signalsGridView = frmTallySystem.GetGridView(GridType.SIGNALS);
					DynamicTableGridView sourceGridView = frmTallySystem.GetGridView(GridType.SOURCE);

					// count is the number of destination values the grid holds for the row. For
					// the DA device it comes from the source grid through the referenced source (0
					// when there is none); otherwise it comes from the signals grid for this
					// signal.
					if (deviceName == Session.DADeviceName)
					{
						if (signal.referencedSource != null)
						{
							count = sourceGridView.GetValueCount(signal.referencedSource.UniqueID);
						}
					}
					else
					{
						count = signalsGridView.GetValueCount(signal.UniqueID);
					}

					SignalUsageType signalUsage = SignalUsageType.SIGNAL_NORMAL;
					// These copies are taken here because deviceName, level and name are reused
					// for every destination column later. Without the copies, the frame header
					// would change as destinations are read.
					string originDevice = deviceName;
					string originName = name;

					if ((level != null) && (level != ""))
					{
						originName = originName + ("[" + level + "]");
					}

					string rowID;

					if (deviceName == Session.DADeviceName)
					{
						Source signalSource;
						signalSource = Tables.GetSourceEntry(name);
						// A DA origin whose source entry cannot be found ends the method with null
						// instead of a list, so callers must handle both null and an empty list.
						if (signalSource == null)
							return null;

						gridView = sourceGridView;
						rowID = signalSource.PrimaryKey;
					}
					else
					{
						gridView = signalsGridView;
						rowID = signal.PrimaryKey;
					}

					int total_written = 0;	/* number of dests copied out so far */
					int this_written = 0;	/* number of dests written in this message */
					int start_dest_idx = 0;	/* where to start */
					string actualValueString = string.Empty;

					/* compute the size of the non-dest part of the message */
					int initial_size = "DS".Length + signal.Name.Length + 4
						  + originDevice.Length + originName.Length + 3;

					// initial_size counts "DS", the signal name, 4 characters for the usage digit
					// and three-digit count, both origin fields, and 3 more. Example: names of 6,
					// 5 and 8 characters give 2+6+4+5+8+3 = 28. With 20-byte entries, a
					// destination joins while 28 + buffer + 20 + 3 < 320. So 14 destinations fit
					// (the buffer holds 260 before the 14th), and the 15th opens the next frame.
					while (true)
					{
						byte[] message = new byte[0];
						byte[] buffer = new byte[0];
						// The loop stops once all counted values are written or the column scan is
						// exhausted. message is created fresh on each pass, so the choice rests on
						// count. A positive count ends the loop; a zero count produces exactly one
						// frame with no destinations.
						if ((total_written >= count) || (start_dest_idx >= gridView.DynamicColumnCount))
						{
							if ((count > 0) || (message.Length > 0))
								break;
							else
							{
								/* the signal has no sources assigned.  build a message with 0 sources */
								ArrayOps.ByteAppend(ref message, "DS");
								ArrayOps.ByteAppendSZ(ref message, signal.Name);
								// A signal with no destinations gets the count field "000" and an
								// empty destination list.
								ArrayOps.ByteAppend(ref message, string.Format("{0}{1:X3}", (int)signalUsage, 0));
								ArrayOps.ByteAppendSZ(ref message, originDevice);
								ArrayOps.ByteAppendSZ(ref message, originName);
								ArrayOps.ByteAppend(ref message, new byte[0]);
								AddETX(ref message);

								Trace.TraceEvent("Sending Interconnect ->");
								Trace.WriteBytes(message);

								interconnectMessages.Add(message);

								total_written += this_written;
								break;
							}
						}

						/* build the (variable-length) source list.  continue iterating
							   through until the tentative message is full, or there are no
							   more sources to copy */
						for (int source_idx = start_dest_idx; source_idx < gridView.DynamicColumnCount; source_idx++)
						{
							// Dynamic columns start at gridView.DynamicColumnIndex, so source_idx
							// counts from the first dynamic column, not from column 0.
							DynamicColumnInfo columnData = gridView.FindDynamicColumnName(gridView.Columns[gridView.DynamicColumnIndex + source_idx].Name);

							object value = gridView.GetValue(
								rowID,
								columnData.Name
							);

							// Null or empty cells are passed over without being added to
							// this_written or total_written.
							if ((value != null) && (value.ToString() != ""))
							{
								byte[] source_buffer = new byte[0];

								actualValueString = value.ToString();

								//  source name & level are separated in some rigid control protocols that zoo supports so adding
								//	the level to the end of the name
								Utils.ReadSwitcherRouterName(columnData.Target, ref deviceName, ref level, ref name);
								// The column's target supplies each destination's device and
								// level. A level is added to the cell value in brackets, so "Mon3"
								// on level "A" becomes "Mon3[A]".
								if ((level != null) && (level != ""))
								{
									actualValueString = actualValueString + ("[" + level + "]");
								}
								// Each destination entry is its device name followed by its value,
								// both appended through ByteAppendSZ.
								ArrayOps.ByteAppendSZ(ref source_buffer, deviceName);
								ArrayOps.ByteAppendSZ(ref source_buffer, actualValueString);

								// The extra 3 bytes leave room for the ETX and terminators. A
								// destination that would push the total to 320 or more is not
								// added here. Its column index is saved instead, so the next pass
								// of the outer loop starts a new message with that destination
								// first. A destination too long even for an empty message is
								// left out.
								if ((initial_size + buffer.Length + source_buffer.Length + 3) < MAX_MESSAGE_LENGTH)
								{
									// enough space usable: add the destination to this message
									ArrayOps.ByteAppend(ref buffer, source_buffer);
									// this_written counts the entries in the current frame and
									// later becomes that frame's count field.
									this_written++;
								}
								else if (this_written == 0)
								{
									// this destination cannot fit in any message: leave it out
									Trace.LogError("Interconnect destination too long for one message in signal " + signal.Name);
									// The dropped destination is still counted in total_written,
									// so the outer loop can still reach count.
									total_written++;
								}
								else
								{
									// no more room in this message: remember where to
									// start the next message
									start_dest_idx = source_idx;
									// start_dest_idx is left on the destination that did not fit,
									// and that destination leads the next frame. The header is
									// written next, and a nonzero start_dest_idx gives it the
									// suffixed name.
									break;
								}
							}
							// else if value is null remain in loop
						}

						ArrayOps.ByteAppend(ref message, "DS");

						string theName;
						// A signal that fits in one frame keeps its plain name. Once a split
						// happens, start_dest_idx is already nonzero when the first header is
						// written. So the first frame is named with "_0", the next with "_1", and
						// so on, the suffix being the number of frames already in the list.
						if (start_dest_idx == 0)
						{
							theName = signal.Name;
						}
						else
						{
							theName = signal.Name + "_" + interconnectMessages.Count.ToString();
						}

						ArrayOps.ByteAppendSZ(ref message, theName);
						// The count is this frame's number of entries in three hex digits, so 14
						// entries give "00E".
						ArrayOps.ByteAppend(ref message, string.Format("{0}{1:X3}", (int)signalUsage, this_written));
						ArrayOps.ByteAppendSZ(ref message, originDevice);
						ArrayOps.ByteAppendSZ(ref message, originName);
						ArrayOps.ByteAppend(ref message, buffer);

						AddETX(ref message);

						Trace.TraceEvent("Sending Interconnect ->");
						Trace.WriteBytes(message);

						interconnectMessages.Add(message);

						/* move the bookmark */
						total_written += this_written;
						// Reset so the next frame counts only its own entries. total_written
						// already holds the running sum.
						this_written = 0;
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return interconnectMessages;
		}

		//--------------------------------------------------------------
		public byte[] UpdateResourceOutputControl(Destination dest)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				if ((!dest.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// A frame is built when the destination text contains "*_DA", when it has a
					// control style name, or when it has none but uploadDestinationDef is on. Only
					// a non-DA destination with no style and that switch off gives an empty array.
					if (dest.ToString().Contains("*_DA") ||
						(dest.ControlStyleName != null) ||
						((dest.ControlStyleName == null) && Config.uploadDestinationDef))
					{
						string deviceName = "", level = "", name = "";
						ArrayOps.ByteAppend(ref tsiMessage, "OC");

						// The frame is "OC", the output's device, its name with any [level], then
						// the raw control expression.
						Utils.ReadSwitcherRouterName(dest.DeviceOutput, ref deviceName, ref level, ref name);
						if ((level != null) && (level != ""))
						{
							name = name + ("[" + level + "]");
						}
						ArrayOps.ByteAppendSZ(ref tsiMessage, deviceName);
						ArrayOps.ByteAppendSZ(ref tsiMessage, name);
						ArrayOps.ByteAppendSZ(ref tsiMessage, dest.RawExpression);

						AddETX(ref tsiMessage);

						Trace.TraceEvent("Sending Resource Output Control ->");
						Trace.WriteBytes(tsiMessage);
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		private string GenerateDisplayUnitPreamble(UMDDevice displayUnit, int section)
		{
			// Returns "" when the display unit is null, its UMD port cannot be found or has no TSI
			// system, or the interface number is below 1. Callers then send their command with an
			// empty preamble field.
			string preamble = "";
			try
			{
				if (displayUnit != null)
				{
					PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);

					if (portDevice != null && portDevice.TSISystem != null)
					{
						// The cast expects the port's status device info to be a StatusDeviceInfo.
						// Any exception is logged, and the text built so far is returned.
						StatusDeviceTemplate.StatusDeviceInfo statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)portDevice.GetStatusDeviceInfo();
						int interfaceDeviceIndex = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;

						if (interfaceDeviceIndex >= 0)
						{
							char idChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];

							// printer the port UART on which the serial UMD device resides on
							int portAssignment;
							// Unlike the resource and GPI builders, a port without a COM
							// assignment falls back to table index 1 here, not 0.
							if (portDevice.PortUsage.UseComm && portDevice.PrimaryCOMPort != null)
								portAssignment = Convert.ToInt32(portDevice.PrimaryCOMPort.Substring(3)) - 1;
							else
								portAssignment = 1;

							// The preamble is the interface character, the port table entry in
							// hex, the serial number on the TSI and the section text. For example,
							// serial "12" with section "2" ends in "122".
							preamble += string.Format("{0}{1:X}", idChar, TSCTables.PortIndexList[portAssignment]);
							preamble += displayUnit.SerialNumberOnTSI;

							if ((statusDevice.LegacyDeviceIndex == 22) || (statusDevice.LegacyDeviceIndex == 13))
								preamble += "1";	// fix the section to 1 for these devices since they don't support more than 1 section
							else
								preamble += displayUnit.SectionString;
						}
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return preamble;
		}

		//--------------------------------------------------------------
		private void DisplayUnitPreamble(ref byte[] s, string command, UMDDevice displayUnit, int section)
		{
			// Shared by the SD, SC and SA display builders: the command letters first, then the
			// whole preamble as one ByteAppendSZ field.
			ArrayOps.ByteAppend(ref s, command);

			// build the preamble
			ArrayOps.ByteAppendSZ(ref s, GenerateDisplayUnitPreamble(displayUnit, section));
		}



		//--------------------------------------------------------------
		public byte[] UpdateDisplayUnit(UMDDevice displayUnit, bool removeDevice, bool sendAsScreenDevice)
		{
			string umdDeviceName;
			byte[] tsiMessage = new byte[0];

			try
			{
				if ((!displayUnit.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// get the port to which this display unit is connected to
					PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
					// If the display unit's port is not found, portDevice is null, the dereference
					// throws, and the catch leaves the array empty. An interface number below 1
					// also leaves it empty.
					int interfaceDeviceIndex = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
					if (interfaceDeviceIndex >= 0)
					{
						StatusDeviceTemplate.StatusDeviceInfo statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)portDevice.deviceInfo;
						if (statusDevice != null)
						{
							// special case if the device is a screen or peripheral device
							if (!sendAsScreenDevice && statusDevice.IsScreenDevice)
							{
								// When the unit is not sent as a screen device but its port's
								// device is one, the device description is swapped for the library
								// entry keyed by DynamicDisplayID. The index and device ID used
								// below then come from that entry.
								statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDevice.DynamicDisplayID];
							}

							if (statusDevice.LegacyDeviceIndex != 13)
								DisplayUnitPreamble(ref tsiMessage, "SD", displayUnit, displayUnit.Section);
							else
							{
								DisplayUnitPreamble(ref tsiMessage, "SD", displayUnit, 1);
							}

							// append the device index in base 36
							byte deviceIndex;
							// Encodes the index as one base-36 character. 0 to 9 map to '0' to '9'
							// (0x30 + n) and 10 to 35 map to 'A' to 'Z' (0x41 + n - 10), so 12
							// gives 'C'. Index 36 or more is sent as '/', and the full value
							// follows after the name.
							if (statusDevice.TSIDeviceIndex < 10)
								deviceIndex = (byte)(0x30 + statusDevice.TSIDeviceIndex);
							else if (statusDevice.TSIDeviceIndex < 36)
								deviceIndex = (byte)(0x41 + (statusDevice.TSIDeviceIndex - 10));
							else
								deviceIndex = (byte)'/';
							ArrayOps.ByteAppend(ref tsiMessage, deviceIndex);
							// Section start and width are written as two hex digits each, and
							// removal sends width 0. For example, start 3 with width 16 gives
							// "0310", and when removed "0300".
							ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}{1:X2}", displayUnit.SectionStart, removeDevice ? 0 : displayUnit.SectionWidth));

							// A screen device is named by the unit's own name; otherwise the name
							// is formatted from the device ID. Either name gets the "UMD~" prefix
							// when prefixes are on.
							if (sendAsScreenDevice)
							{
								umdDeviceName = displayUnit.Name;
							}
							else
							{
								umdDeviceName = displayUnit.FormatStatusDeviceNameOnTSI(statusDevice.DeviceID);
							}
							ArrayOps.ByteAppendSZ(ref tsiMessage, (Config.AddStatusDevicePrefix ? outputNamespacePrefix[UMD_PREFIX] : "") + umdDeviceName);

							// This is the extension for the '/' character: index 40, for example,
							// is sent as "28" after the name.
							if (deviceIndex == '/')
								ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", statusDevice.TSIDeviceIndex));

							AddETX(ref tsiMessage);
							Trace.TraceEvent("Sending Display Unit [section " + displayUnit.Section + "] ->");
							Trace.WriteBytes(tsiMessage);
						}
						else
							throw new Exception("Exception! Status Device ID is null ");
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateDisplayUnitIP(UMDDevice displayUnit, bool removeDevice, IPAddress ip, bool sendAsScreenDevice)
		{
			string umdDeviceName;
			byte[] tsiMessage = new byte[0];

			try
			{
				if ((!displayUnit.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// get the port to which this display unit is connected to
					PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
					int interfaceDeviceIndex = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
					if (interfaceDeviceIndex >= 0)
					{
						// Here the SD preamble is appended before the status device is checked. A
						// null device info therefore leaves just "SD" and the preamble, with no
						// ETX.
						DisplayUnitPreamble(ref tsiMessage, "SD", displayUnit, displayUnit.Section);

						StatusDeviceTemplate.StatusDeviceInfo statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)portDevice.deviceInfo;
						if (statusDevice != null)
						{
							// special case if the device is a screen or peripheral device
							if (!sendAsScreenDevice && statusDevice.IsScreenDevice)
							{
								statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDevice.DynamicDisplayID];
							}

							// append the device index in base 36 
							byte deviceIndex;
							// Same base-36 index character as in UpdateDisplayUnit, including the
							// '/' form with a two-digit hex extension after the name.
							if (statusDevice.TSIDeviceIndex < 10)
								deviceIndex = (byte)(0x30 + statusDevice.TSIDeviceIndex);
							else if (statusDevice.TSIDeviceIndex < 36)
								deviceIndex = (byte)(0x41 + (statusDevice.TSIDeviceIndex - 10));
							else
								deviceIndex = (byte)'/';
							ArrayOps.ByteAppend(ref tsiMessage, deviceIndex);
							ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}{1:X2}", displayUnit.SectionStart, removeDevice ? 0 : displayUnit.SectionWidth));

							// The IP address hex follows the section fields. A port suffix is
							// added only in the cases below.
							ArrayOps.ByteAppend(ref tsiMessage, ip.Hex);

							// Without override, ":" and the port in hex are appended only when the
							// port differs from the port type's default. With default 5000,
							// address port "5000" adds nothing, while "5001" adds the suffix. With
							// override, any non-empty port is appended.
							if (ip.HasPort())
							{
								if (!portDevice.OverridePrimaryIPPort)
								{
									if (!string.IsNullOrEmpty(ip.PortValue))
									{
										if (portDevice.PortUsage.DefaultPrimaryNetworkPort.ToString() != ip.PortValue)
											ArrayOps.ByteAppend(ref tsiMessage, ":" + ip.PortValueHex);
									}
								}
								else
								{
									if (!string.IsNullOrEmpty(ip.PortValue))
										ArrayOps.ByteAppend(ref tsiMessage, ":" + ip.PortValueHex);
								}
							}

							if (sendAsScreenDevice)
							{
								umdDeviceName = displayUnit.Name;
							}
							else
							{
								umdDeviceName = displayUnit.FormatStatusDeviceNameOnTSI(statusDevice.DeviceID);
							}
							ArrayOps.ByteAppendSZ(ref tsiMessage, (Config.AddStatusDevicePrefix ? outputNamespacePrefix[UMD_PREFIX] : "") + umdDeviceName);

							if (deviceIndex == '/')
								ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", statusDevice.TSIDeviceIndex));

							AddETX(ref tsiMessage);
							Trace.TraceEvent("Sending Display Unit (w/IP) [section " + displayUnit.Section + "] ->");
							Trace.WriteBytes(tsiMessage);
						}

					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateDisplayUnitDeviceControl(UMDDevice displayUnit, StatusDeviceControlSelection statusSelection)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				if ((!displayUnit.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// get the port to which this display unit is connected to
					PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
					int interfaceDeviceIndex = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
					if (interfaceDeviceIndex >= 0)
					{
						StatusDeviceTemplate.StatusDeviceInfo statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)portDevice.deviceInfo;
						if (statusDevice != null)
						{
							// special case if the device is a screen or peripheral device
							if (statusDevice.IsScreenDevice)
							{
								// Here any screen device is swapped for its DynamicDisplayID
								// entry, because this builder has no sendAsScreenDevice parameter.
								statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDevice.DynamicDisplayID];
							}

							// add special case for legacy devices like the LV1800 CBU
							if (statusDevice.LegacyDeviceIndex != 13)
								DisplayUnitPreamble(ref tsiMessage, "SC", displayUnit, displayUnit.Section);
							else
								DisplayUnitPreamble(ref tsiMessage, "SC", displayUnit, 1);

							// After the SC preamble come the control expression, then the anchor
							// and edit positions as four hex digits each. For example, 5 and 12
							// give "0005000C".
							ArrayOps.ByteAppendSZ(ref tsiMessage, displayUnit.RawExpression);
							ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X4}{1:X4}", statusSelection.AnchorPosition, statusSelection.EditPosition));

							AddETX(ref tsiMessage);
							Trace.TraceEvent("Sending Display Unit Control [section " + displayUnit.Section + "] ->");
							Trace.WriteBytes(tsiMessage);
						}
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateDisplayUnitDeviceAttribute(UMDDevice displayUnit)
		{
			byte[] tsiMessage = new byte[0];
			try
			{
				if ((!displayUnit.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// get the port to which this display unit is connected to
					PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
					// An interface number below 1 skips the frame. A port that cannot be found
					// throws, is logged, and gives an empty array.
					int interfaceDeviceIndex = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
					// first check if port device is on the same TSI
					// build the message if the port is on the same TSI
					if (interfaceDeviceIndex >= 0)
					{
						StatusDeviceTemplate.StatusDeviceInfo statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)portDevice.deviceInfo;
						if (statusDevice != null)
						{
							// special case if the device is a screen or peripheral device
							if (statusDevice.IsScreenDevice)
							{
								statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDevice.DynamicDisplayID];
							}

							// add special case for legacy devices like the LV1800 CBU
							if (statusDevice.LegacyDeviceIndex != 13)
								DisplayUnitPreamble(ref tsiMessage, "SA", displayUnit, displayUnit.Section);
							else
								DisplayUnitPreamble(ref tsiMessage, "SA", displayUnit, 1);

							// The attribute field is constant. "{0:X2}" of 0 gives "00", followed
							// by "0", " 0", " 0", " 0", " " and an empty string. The result is
							// "000 0 0 0 " with a trailing space, sent as one ByteAppendSZ field.
							ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0:X2}{1} {2} {3} {4} {5}", 0x00, 0, 0, 0, 0, ""));

							AddETX(ref tsiMessage);
							Trace.TraceEvent("Sending Display Unit Attribute [section " + displayUnit.Section + "] ->");
							Trace.WriteBytes(tsiMessage);
						}

					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}


		/* ***************** GPI start ****************************/

		//--------------------------------------------------------------
		private void GPIOutputPreamble(ref byte[] s, string command, StatusIndicatorOutputs statusOutput, ParallelInterfaceDevice device)
		{
			try
			{
				// An interface number below 1 appends nothing. Exceptions are logged, and s keeps
				// what was already appended.
				int interfaceDeviceIndex = Convert.ToInt32(device.Port.TSISystem.InterfaceNumber) - 1;
				if (interfaceDeviceIndex >= 0)
				{
					char idChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
					int portAssignment;
					// There is no UseComm check here, so any non-null PrimaryCOMPort is parsed:
					// "COM2" gives index 1, and null gives 0.
					if (device.Port.PrimaryCOMPort != null)
						portAssignment = Convert.ToInt32(device.Port.PrimaryCOMPort.Substring(3)) - 1;
					else
						portAssignment = 0;

					// The base address comes from the port's own GPIBaseAddress, not from a
					// PortAddressMapper as in the other GPI builders.
					int baseAddress = Convert.ToInt32(device.Port.GPIBaseAddress);
					int startAddress = Convert.ToInt32(device.Address);
					int offsetAddress = Convert.ToInt32(statusOutput.Address);

					// Layout: command, interface character and port entry in hex, then the output
					// address relative to the port base in three hex digits. Device address 16
					// minus base 0 plus output 3 gives 19, written "013".
					ArrayOps.ByteAppend(ref s, string.Format("{0}{1}{2:X}", command, idChar, TSCTables.PortIndexList[portAssignment]));
					ArrayOps.ByteAppendSZ(ref s, string.Format("{0:X3}", (startAddress - baseAddress + offsetAddress)));
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}
		}

		//--------------------------------------------------------------
		private char GetReservedGPIOutputCode(ParallelInterfaceDeviceType Type)
		{
			// The 4212 and virtual GPI types share 'S', and each other listed type has its own
			// letter. Any type not listed returns '\0'.
			switch (Type)
			{
				// 0x53 (83) 'S' (reservcode)
				case ParallelInterfaceDeviceType.PARALLEL_4212:
				case ParallelInterfaceDeviceType.VIRTUAL_GPI:
					return 'S';

				//  0x74 (116) 't'
				case ParallelInterfaceDeviceType.PARALLEL_EMBER_PLUS:
					return 't';

				//  0x75 (117) 'u'
				case ParallelInterfaceDeviceType.PARALLEL_GRASS_VALLEY_LDK:
					return 'u';

				//  0x76 (118) 'v'
				case ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU:
					return 'v';

				//  0x77 (119) 'w'
				case ParallelInterfaceDeviceType.PARALLEL_SMPTE_2110:
					return 'w';

				//   0x78 (120) 'x'
				case ParallelInterfaceDeviceType.PARALLEL_FUTURE:
					return 'x';
			}

			// ERROR...
			return '\0';
		}

		//--------------------------------------------------------------
		public byte[] UpdateGPIOutput(StatusIndicatorOutputs statusOutput, bool removeDevice, ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			byte[] tsiMessage = new byte[0];
			char reservCode;
			// The command character is read from device before any null check, so device must not
			// be null when this method is called.
			char commandCode = device.ReservedGPOcode;
			// This stays 0 and is written as the leading "00" pointer field of the size text.
			int deviceIndex = 0;

			int tsiDeviceIndex = -1;

			// A zero reserved code on anything other than 4211 and RCP shows an error box, writes
			// the error log and calls Utils.Breakpoint. Building then carries on with that zero
			// code.
			if ((device.DeviceType != ParallelInterfaceDeviceType.PARALLEL_4211) &&
				(device.DeviceType != ParallelInterfaceDeviceType.RCP) &&
				(Convert.ToInt32(device.ReservedGPOcode) == 0))
			{
				System.Windows.Forms.MessageBox.Show(
					string.Format("ZERO-LENGTH Reserved code in GPO"),
					  "GPO upload error",
					 System.Windows.Forms.MessageBoxButtons.OK,
					 System.Windows.Forms.MessageBoxIcon.Error);
				Utils.WriteErrorLog(
					string.Format("ZERO-LENGTH Reserved code in GPO addr={0} name={1} devname={2} devIPA={3} devAddr={4}, devType={5} devPN={6}",
					statusOutput.Address, statusOutput.DisplayedName, device.Name, device.ParallelIPAddress,device.Address,device.DeviceType,device.PortName),
						Utils.__FUNCTION__("UpdateGPIOutput"),
						Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
				Utils.Breakpoint();
			}

			Utils.WriteDebugOutput26(string.Format("{0} {1} [{2}] reserved=[0x{3:X}] ", Utils.__FUNCTION__("UpdateGPIOutput"), Utils.__LINE__(), statusOutput.Name, Convert.ToInt32(device.ReservedGPOcode)),
			
				true);

			try
			{
				if (statusOutput != null)
				{
					if ((!statusOutput.ReadOnly) || Config.TransmitReadOnlyEntries)
					{
						// get the port to which this display unit is connected to
						if (device != null && device.Port != null && device.Port.TSISystem != null && startPortAddress != null)
						{
							// Without a port, a TSI system or an address mapper, nothing is built
							// and the empty array is returned.
							int interfaceDeviceIndex = Convert.ToInt32(device.Port.TSISystem.InterfaceNumber) - 1;

							// first check if port device is on the same TSI
							// build the message if the port is on the same TSI
							if (interfaceDeviceIndex >= 0)
							{
								// Router, Nexus and RCP ports carry a resource device template,
								// and other ports a status device template. The TSI index comes
								// from whichever one applies.
								if (device.Port.Type == PortDeviceType.ROUTER ||
									device.Port.Type == PortDeviceType.NEXUS ||
									device.Port.Type == PortDeviceType.RCP)
								{
									tsiDeviceIndex = device.Port.GetResourceDeviceInfo().TSIDeviceIndex;
								}
								else
								{
									tsiDeviceIndex = device.Port.GetStatusDeviceInfo().TSIDeviceIndex;
								}

								// append the device index in base 36
								byte deviceIndexChar;
								// Same base-36 character as the display builders: 0 to 35 become
								// one character, and anything larger becomes '/' with a hex
								// extension.
								if (tsiDeviceIndex < 10)
									deviceIndexChar = (byte)(0x30 + tsiDeviceIndex);
								else if (tsiDeviceIndex < 36)
									deviceIndexChar = (byte)(0x41 + (tsiDeviceIndex - 10));
								else
									deviceIndexChar = (byte)'/';

								// Serial 4211, RCP and serial virtual GPI outputs use the
								// COM-based preamble and the name prefix "RCP~" for RCP or "GPI~"
								// otherwise. All other types take the address-mapper layout in the
								// else branch.
								if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_4211 ||
									device.DeviceType == ParallelInterfaceDeviceType.RCP ||
									device.Port.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
								{
									GPIOutputPreamble(ref tsiMessage, "SD", statusOutput, device);
									ArrayOps.ByteAppend(ref tsiMessage, deviceIndexChar);
									// if the device to be imported is of type RCP
									//     1) add RCP prefix to the name of the GPI output
									//     2) append RCP index to end of the RCP GPI output name

									ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0:X2}{1:X2}{2}",
										deviceIndex,
										removeDevice ? 0 : Convert.ToInt32(statusOutput.Size),
										((Config.AddStatusDevicePrefix ? // prefix only if initkey
												(device.DeviceType == ParallelInterfaceDeviceType.RCP ? outputNamespacePrefix[RCP_PREFIX] : outputNamespacePrefix[GPI_PREFIX])
												: "") + statusOutput.Name)));

								}
								else
								{
									// Mapper layout: "SD", the interface character, the port id
									// character, the reserved command character and the output
									// address in four hex digits. For example, device address 32
									// minus base 16 plus output 5 gives 21, written "0015".
									reservCode = TSCTables.InterfaceIDList[interfaceDeviceIndex];
									int baseAddress = startPortAddress.GetBaseAddress(device.Port);
									int startAddress = Convert.ToInt32(device.Address);
									int offsetAddress = Convert.ToInt32(statusOutput.Address);

									// Third-party GPI ports get their id from
									// gpiPortIdMapperTable, looked up by TSI name and port name.
									// All others use the character '0'.
									int id = ((device.Port.PortUsage.DeviceIs3rdPartyGPI) ? PortDeviceList.gpiPortIdMapperTable.Get(
										device.Port.TSIName, device.PortName) :
										(int)'0');

									ArrayOps.ByteAppendSZ(ref tsiMessage,
										string.Format("SD{0}{1}{2}{3:X4}",
											reservCode,
											(char)id,
											commandCode,
											(startAddress - baseAddress + offsetAddress)));

									// When the status device names a GPI output device, the index
									// character is recomputed from that device, using its TCP
									// index for TCP devices. Otherwise an error is logged and the
									// earlier character is kept.
									StatusDeviceTemplate.StatusDeviceInfo statusDevice = device.Port.GetStatusDeviceInfo();
									if (!String.IsNullOrEmpty(statusDevice.GPIOutputDeviceID))
									{
										// only change GPI device type if it is an actual association
										statusDevice = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfoByGPIOutDevID(statusDevice.GPIOutputDeviceID);
										tsiDeviceIndex = device.IsTCP ? statusDevice.TCPDeviceIndex : statusDevice.TSIDeviceIndex;

										// append the device index in base 36
										if (tsiDeviceIndex < 10)
											deviceIndexChar = (byte)(0x30 + tsiDeviceIndex);
										else if (tsiDeviceIndex < 36)
											deviceIndexChar = (byte)(0x41 + (tsiDeviceIndex - 10));
										else
											deviceIndexChar = (byte)'/';
									}
									else
									{
										Trace.LogError("No corresponding GPI Output Device ID was found for status device " + device.PortName + ". Check StatusDevice.dev file.");
									}

									// With the prefix on, the name is "TXI~" plus the output name.
									// Otherwise ports that need qualifying are sent as
									// "Port::Device::Output", for example "P1::Dev::Out3".
									string outputName = "";
									if (Config.AddStatusDevicePrefix)
									{
										outputName = outputNamespacePrefix[TXI_PREFIX] + statusOutput.Name;
									}
									else
									{
										if ((statusDevice.UsePortPrefixInName) || (statusDevice.IsAssociatedWithScreenDevice) || statusDevice.Port.DeviceIs3rdPartyGPI)
											outputName = device.PortName + ("::" + device.Name + "::" + statusOutput.Name);
										else
											outputName = statusOutput.Name;
									}

									ArrayOps.ByteAppend(ref tsiMessage, deviceIndexChar);

									// ANY GV device not just LDK
									ArrayOps.ByteAppendSZ(ref tsiMessage,
										string.Format("{0:X2}{1:X2}{2}",
											deviceIndex,
											removeDevice ? 0 : Convert.ToInt32(statusOutput.Size),
											outputName));
								}
								// This is the same '/' extension as in the display frames: the
								// full TSI index follows as two hex digits.
								if (deviceIndexChar == '/')
									ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", tsiDeviceIndex));


								// Modbus ASCII and RTU devices add their device address as four
								// hex digits, so 17 gives "0011".
								if ((device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII) || (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU))
								{
									int devaddr = Convert.ToInt32(device.DeviceAddress);
									ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X4}", devaddr));
								}

								AddETX(ref tsiMessage);

								// The UTF-8 decode is only for the debug line; the frame itself is
								// not changed.
								string convertedToStr = System.Text.Encoding.UTF8.GetString(tsiMessage, 0, tsiMessage.Length);
								Utils.WriteDebugOutput26(string.Format("{0} {1} {2} ", Utils.__FUNCTION__("UpdateGPIOutput"), Utils.__LINE__(), convertedToStr),
									
									true);

								Trace.TraceEvent("Sending GPI Output/RCP LED define ->");
								Trace.WriteBytes(tsiMessage);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateGPIOutputControl(StatusIndicatorOutputs statusOutput, ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			byte[] tsiMessage = new byte[0];
			char reservCode;
			char commandCode = device.ReservedGPOcode;

			// Both branches only write debug output, and the choice does not affect the frame.
			if (device.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
			{
				Utils.WriteDebugOutput26(string.Format("{0} {1} {2} (vgpo found) ", Utils.__FUNCTION__("UpdateGPIOutputControl"), Utils.__LINE__(), device.Name),
				
					true);
			}
			else
			{
				Utils.WriteDebugOutput26(string.Format("{0} {1} {2} ", Utils.__FUNCTION__("UpdateGPIOutputControl"), Utils.__LINE__(), device.Name),
			
					true);
			}

			try
			{
				if (statusOutput != null)
				{
					if ((!statusOutput.ReadOnly) || Config.TransmitReadOnlyEntries)
					{
						// get the port to which this display unit is connected to
						if (device != null && device.Port != null && device.Port.TSISystem != null && startPortAddress != null)
						{
							int interfaceDeviceIndex = Convert.ToInt32(device.Port.TSISystem.InterfaceNumber) - 1;

							// first check if port device is on the same TSI
							// build the message if the port is on the same TSI
							if (interfaceDeviceIndex >= 0)
							{
								// 4212
								// VGPI TCP/IP
								// any GV device
								if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_4212 ||
									device.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP ||
									PortDevice.isParallelInterfaceDeviceType(device.DeviceType))
								{
									// Mapper layout used for 4212, virtual GPI over TCP/IP and
									// parallel interface types. It is "SC", the interface
									// character, the port id, the reserved code and the four-hex
									// address, then the raw expression and "00000000".
									reservCode = TSCTables.InterfaceIDList[interfaceDeviceIndex];
									int baseAddress = startPortAddress.GetBaseAddress(device.Port);
									int startAddress = Convert.ToInt32(device.Address);
									int offsetAddress = Convert.ToInt32(statusOutput.Address);

									int id = ((device.Port.PortUsage.DeviceIs3rdPartyGPI) ? PortDeviceList.gpiPortIdMapperTable.Get(
										device.Port.TSIName, device.PortName) :
										(int)'0');

									ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("SC{0}{1}{2}{3:X4}",
										reservCode, 
										(char)id, 
										commandCode, 
										startAddress - baseAddress + offsetAddress));
									
									Utils.WriteDebugOutput26(string.Format("{0} {1} {2} I={3} P={4} addr={5} reserved={6}",
										Utils.__FUNCTION__("UpdateGPIOutputControl"), Utils.__LINE__(), 
										device.Name,
										reservCode,
										id,
										commandCode,
										startAddress - baseAddress + offsetAddress),
										
										true);

									ArrayOps.ByteAppendSZ(ref tsiMessage, statusOutput.RawExpression);
									ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X4}{1:X4}", 0, 0));
								}
								else
								{
									// Other devices use the COM-based preamble. {0:X2} does not
									// cut values, so 0xFFFF prints as "FFFF", and the trailing
									// field is "FFFFFFFF", eight characters like the zero field in
									// the other branch.
									GPIOutputPreamble(ref tsiMessage, "SC", statusOutput, device);
									ArrayOps.ByteAppendSZ(ref tsiMessage, statusOutput.RawExpression);
									ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}{1:X2}", 0xFFFF, 0xFFFF));
								}

								AddETX(ref tsiMessage);
								Trace.TraceEvent("Sending GPI Out control ->");
								Trace.WriteBytes(tsiMessage);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelEmberPlusDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			// Every wrapper except the 4212 one passes gpi3rdParty as true. That only affects the
			// name when the prefix is off: it becomes "Port::Device" instead of the bare device
			// name.
			return UpdateParallelDevice(device, startPortAddress, true);
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelGrassValleyLDKDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			return UpdateParallelDevice(device, startPortAddress, true);
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelModbusRtuDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			return UpdateParallelDevice(device, startPortAddress, true);
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelModbusAsciiDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			return UpdateParallelDevice(device, startPortAddress, true);
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelSmpte2110Device(ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			return UpdateParallelDevice(device, startPortAddress, true);
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelFutureDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			return UpdateParallelDevice(device, startPortAddress, true);
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallel4212Device(ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
		{
			// The 4212 wrapper keeps the default false, so the plain device name is sent when the
			// prefix is off.
			return UpdateParallelDevice(device, startPortAddress);
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, bool gpi3rdParty = false)
		{
			byte[] tsiMessage = new byte[0];
			char reservCode;
			// Device definitions use ReservedDeviceCode, not the ReservedGPOcode used for outputs.
			char commandCode = device.ReservedDeviceCode;

			try
			{
				if ((!device.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					PortDevice portDevice = device.Port;

					// get the port to which this display unit is connected to
					int baseAddress = startPortAddress.GetBaseAddress(portDevice);
					// The mapper base address is read before the interface check. The address sent
					// is the device address minus that base, with no output offset.
					int startAddress = Convert.ToInt32(device.Address);
					int interfaceDeviceIndex = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;

					// first check if port device is on the same TSI
					// build the message if the port is on the same TSI
					if (interfaceDeviceIndex >= 0)
					{
						StatusDeviceTemplate.StatusDeviceInfo statusDevice = portDevice.GetStatusDeviceInfo();

						// append the device index in base 36 
						int deviceIndex = (device.IsTCP) ? statusDevice.TCPDeviceIndex : statusDevice.TSIDeviceIndex;

						// TCP devices use the template's TCP index and others its TSI index.
						// Either one then becomes the same base-36 character.
						byte deviceIndexChar;
						if (deviceIndex < 10)
							deviceIndexChar = (byte)(0x30 + deviceIndex);
						else if (deviceIndex < 36)
							deviceIndexChar = (byte)(0x41 + (deviceIndex - 10));
						else
							deviceIndexChar = (byte)'/';

						// compute the reserved character
						reservCode = TSCTables.InterfaceIDList[interfaceDeviceIndex];

						string outputName;
						if (Config.AddStatusDevicePrefix)
						{
							outputName = outputNamespacePrefix[TXI_PREFIX] + device.Name;
						}
						else
						{
							outputName = ((gpi3rdParty) ? device.PortName + "::" + device.Name : device.Name);
						}

						int id = ((device.Port.PortUsage.DeviceIs3rdPartyGPI) ? PortDeviceList.gpiPortIdMapperTable.Get(
									device.Port.TSIName, device.PortName) :
									(int)'0');

						ArrayOps.ByteAppendSZ(ref tsiMessage,
							string.Format("SD{0}{1}{2}{3:X4}",
								reservCode,
								(char)id,
								commandCode,
								startAddress - baseAddress));

						IPAddress ip;

						// A port of "0" means the address is built without a port. Any other value
						// is passed to IPAddress and appears in HexWithPort.
						if (device.ParallelIPPort == "0")
						{
							ip = new IPAddress(device.ParallelIPAddress);
						}
						else
						{
							ip = new IPAddress(device.ParallelIPAddress, device.ParallelIPPort);
						}

						ArrayOps.ByteAppend(ref tsiMessage, deviceIndexChar);

						int maxIOCount = Convert.ToInt32(device.Size);
						// Sizes above 255 are sent as 128 rather than the two-digit maximum, so
						// 300 becomes "80", while 200 stays "C8".
						maxIOCount = maxIOCount > 0xFF ? 128 : maxIOCount;

						int pointerOffset;
						pointerOffset = 0;

						// Field order: pointer offset "00", count, address hex with port, and the
						// output name, all in one ByteAppendSZ field.
						ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0:X2}{1:X2}{2}{3}", pointerOffset, maxIOCount, ip.HexWithPort, outputName));

						if (deviceIndexChar == '/')
							ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", deviceIndex));

						if ((device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII) || (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU))
						{
							int devaddr = Convert.ToInt32(device.DeviceAddress);
							ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X4}", devaddr));
						}
						
						AddETX(ref tsiMessage);
					}
					// These trace lines run even when the interface check failed, and in that case
					// they log an empty frame.
					Trace.TraceEvent("Sending 4212 device definition ->");
					Trace.WriteBytes(tsiMessage);
				}
			}

			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateVirtualGPIDevice(ParallelInterfaceDevice device, int deviceIdx, PortAddressMapper startPortAddress)
		{
			byte[] tsiMessage = new byte[0];
			char reservCode;
			char commandCode = device.ReservedDeviceCode;

			try
			{
				if ((!device.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					PortDevice portDevice = device.Port;

					// get the port to which this display unit is connected to
					int baseAddress = startPortAddress.GetBaseAddress(portDevice);
					int startAddress = Convert.ToInt32(device.Address);
					int interfaceDeviceIndex = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;

					// first check if port device is on the same TSI
					// build the message if the port is on the same TSI
					if (interfaceDeviceIndex >= 0)
					{
						StatusDeviceTemplate.StatusDeviceInfo statusDevice = portDevice.GetStatusDeviceInfo();


						// append the device index in base 36 
						byte deviceIndex;
						if (statusDevice.TSIDeviceIndex < 10)
							deviceIndex = (byte)(0x30 + statusDevice.TSIDeviceIndex);
						else if (statusDevice.TSIDeviceIndex < 36)
							deviceIndex = (byte)(0x41 + (statusDevice.TSIDeviceIndex - 10));
						else
							deviceIndex = (byte)'/';

						// compute the reserved character
						reservCode = TSCTables.InterfaceIDList[interfaceDeviceIndex];

						// The port table index is fixed at 1 for virtual GPI devices.
						int p = 1;

						// The command character is the reserved code shifted by deviceIdx, so code
						// 'a' with deviceIdx 2 gives 'c'. This gives each device on the port its
						// own letter.
						ArrayOps.ByteAppendSZ(ref tsiMessage,
							string.Format("SD{0}{1:X}{2}{3:X4}",
								reservCode,
								TSCTables.PortIndexList[p],
								(char)(commandCode + deviceIdx),
								(startAddress - baseAddress)));

						// The address is built without a port and sent with ip.Hex, not
						// HexWithPort.
						IPAddress ip = new IPAddress(device.ParallelIPAddress);

						ArrayOps.ByteAppend(ref tsiMessage, deviceIndex);
						ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0:X2}{1:X2}{2}{3}", 
												0,
												1,	// 'Count' is always 1 - 1 hardwired status indicator output per Interface device
												ip.Hex, 
												Config.AddStatusDevicePrefix ? outputNamespacePrefix[TXI_PREFIX] + device.Name : device.Name));

						if (deviceIndex == '/')
							ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", statusDevice.TSIDeviceIndex));

						AddETX(ref tsiMessage);

						string convertedToStr = System.Text.Encoding.UTF8.GetString(tsiMessage, 0, tsiMessage.Length);
						Utils.WriteDebugOutput26(string.Format("{0} {1} {2} ", Utils.__FUNCTION__("UpdateVirtualGPIDevice"), Utils.__LINE__(), convertedToStr),
							
								true);
					}
					Trace.TraceEvent("Sending Virtual GPI device definition ->");
					Trace.WriteBytes(tsiMessage);

				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		private byte[] BuildStaticVariableRequest(UMDDevice umd, string variableName, string value)
		{
			char reservCode;
			// This fixed character follows the interface character in the device field.
			char commandCode = 'S';
			byte[] tsiMessage = new byte[0];

			try
			{
				if ((!umd.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// get the port to which this display unit is connected to
					if (umd.Port != null && umd.Port.TSISystem != null)
					{
						// interface index
						int interfaceDeviceIndex = Convert.ToInt32(umd.Port.TSISystem.InterfaceNumber) - 1;

						// The interface index is not range-checked here. An interface number below
						// 1 makes the lookup throw before anything is appended, and the empty
						// array is returned.
						reservCode = TSCTables.InterfaceIDList[interfaceDeviceIndex];

						// Layout: "VS", variable name and value, then the interface character, 'S'
						// and the UMD device name, then the display unit preamble and ETX.
						ArrayOps.ByteAppend(ref tsiMessage, "VS");
						ArrayOps.ByteAppendSZ(ref tsiMessage, variableName);
						ArrayOps.ByteAppendSZ(ref tsiMessage, value);

						StatusDeviceTemplate.StatusDeviceInfo statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)umd.Port.deviceInfo;
						// With no status device the frame stops after the value, with no ETX.
						if (statusDevice != null)
						{
							// special case if the device is a screen or peripheral device
							if (statusDevice.IsScreenDevice)
							{
								statusDevice = (StatusDeviceTemplate.StatusDeviceInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDevice.DynamicDisplayID];
							}

							string umdDeviceName = umd.FormatStatusDeviceNameOnTSI(statusDevice.DeviceID);

							ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}{1}{2}", reservCode, commandCode, (Config.AddStatusDevicePrefix ? outputNamespacePrefix[UMD_PREFIX] : "") + umdDeviceName));
							ArrayOps.ByteAppendSZ(ref tsiMessage, GenerateDisplayUnitPreamble(umd, umd.Section));

							AddETX(ref tsiMessage);
						}
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateStatusDeviceOverride(UMDDevice umd)
		{
			// The override text is sent as the value of the static variable named "__TEXT".
			byte[] tsiMessage = BuildStaticVariableRequest(umd, "__TEXT", umd.ControlOverride);

			Trace.TraceEvent("Sending Status Device __TEXT override ->");
			Trace.WriteBytes(tsiMessage);

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateStatusDeviceStaticVariable(UMDDevice umd, string variableName, string value)
		{
			byte[] tsiMessage = BuildStaticVariableRequest(umd, variableName, value);

			Trace.TraceEvent("Sending Status Device Static Variable ->");
			Trace.WriteBytes(tsiMessage);

			return tsiMessage;
		}
		/* ***************** GPI end ****************************/

		/* ************* Destination start **********************/
		//--------------------------------------------------------------
		public byte[] ClearTallyDestination(Destination dest, TallyTypeIndex tallyTypeIndex)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				if ((!dest.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					ArrayOps.ByteAppend(ref tsiMessage, "DS");
					ArrayOps.ByteAppendSZ(ref tsiMessage, dest.Name);

					SignalUsageType signalUsage = SignalUsageType.SIGNAL_NORMAL;
					// ONAIR maps to SIGNAL_ONAIR, PRESET to SIGNAL_NEXTAIR, and anything else to
					// SIGNAL_NORMAL. The enum's integer value is printed as the usage field.
					if (tallyTypeIndex == TallyTypeIndex.ONAIR_IDX)
					{
						signalUsage = SignalUsageType.SIGNAL_ONAIR;
					}
					else if (tallyTypeIndex == TallyTypeIndex.PRESET_IDX)
					{
						signalUsage = SignalUsageType.SIGNAL_NEXTAIR;
					}

					// The usage value, a fixed "000" count and an empty device name go into one
					// ByteAppendSZ field, followed by an empty name field. The destination is
					// therefore sent with no sources.
					ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}000{1}", (int)signalUsage, ""));
					ArrayOps.ByteAppendSZ(ref tsiMessage, "");

					AddETX(ref tsiMessage);

					Trace.TraceEvent("Sending Clear Tally Destination ->");
					Trace.WriteBytes(tsiMessage);
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateTallyDestination(Destination dest, string signalName, TallyTypeIndex tallyTypeIndex)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				// The DS header and signal name are written before the read-only check. A
				// read-only destination with transmission off leaves just those bytes, with no
				// ETX.
				ArrayOps.ByteAppend(ref tsiMessage, "DS");
				ArrayOps.ByteAppendSZ(ref tsiMessage, signalName);

				SignalUsageType signalUsage = SignalUsageType.SIGNAL_NORMAL;
				if (tallyTypeIndex == TallyTypeIndex.ONAIR_IDX)
				{
					signalUsage = SignalUsageType.SIGNAL_ONAIR;
				}
				else if (tallyTypeIndex == TallyTypeIndex.PRESET_IDX)
				{
					signalUsage = SignalUsageType.SIGNAL_NEXTAIR;
				}

				if (dest != null)
				{
					if ((!dest.ReadOnly) || Config.TransmitReadOnlyEntries)
					{
						// IOSpec splits DeviceOutput. The output name gets any level in brackets,
						// and the resource device follows the usage and the "000" count.
						IOSpec io = new IOSpec(dest.DeviceOutput);
						string level = io.IO;

						if (!string.IsNullOrEmpty(io.Level))
						{
							level += ("[" + io.Level + "]");
						}

						ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}000{1}", (int)signalUsage, io.ResourceDevice));
						ArrayOps.ByteAppendSZ(ref tsiMessage, level);

						AddETX(ref tsiMessage);
					}
				}
				else
				{
					// A null destination sends the same empty fields as ClearTallyDestination,
					// under the given signal name.
					ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}000{1}", (int)signalUsage, ""));
					ArrayOps.ByteAppendSZ(ref tsiMessage, "");

					AddETX(ref tsiMessage);
				}

				Trace.TraceEvent("Sending Tally Destination ->");
				Trace.WriteBytes(tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		/* ************** Destination end ***********************/

		/* ************** Tally Area start **********************/
		//--------------------------------------------------------------
		public byte[] UpdateTallyAreaName(TSISystem tsiSystem, int tallyAreaIdx, TallyArea tallyArea)
		{
			// There is no try block here, so a null tsiSystem or an unparseable interface number
			// throws to the caller.
			int interfaceDeviceIndex = Convert.ToInt32(tsiSystem.InterfaceNumber) - 1;
			byte[] tsiMessage = new byte[0];

			if (interfaceDeviceIndex >= 0)
			{
				char reservCode = TSCTables.InterfaceIDList[interfaceDeviceIndex];
				// The area index is written as two lowercase hex digits, so 10 gives "0a".
				ArrayOps.ByteAppend(ref tsiMessage, string.Format("TAN{0}{1:x2}", reservCode, tallyAreaIdx));
				ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}", tallyArea.Name));
				ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}", tallyArea.AliasName));
				AddETX(ref tsiMessage);
				Trace.TraceEvent("Sending Tally Area Name ->");
				Trace.WriteBytes(tsiMessage);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateTallyArea(TSISystem tsiSystem, int tallyAreaIdx, int tallyTypeIdx, TallyArea tallyArea, bool clearFlag)
		{
			byte[] tsiMessage = new byte[0];
			List<Destination> destinations = null;

			try
			{
				// update only the specified destinations
				if (tallyArea != null)
				{
					// tallyTypeIdx is one-based here: 1 selects _entryTable[0].
					TallyAreaEntry tallyAreaEntries = tallyArea._entryTable[tallyTypeIdx - 1];
					if ((!tallyAreaEntries.ReadOnly) || Config.TransmitReadOnlyEntries)
					{
						// select the tally type to update (program/preview)
						if (clearFlag == true)
						{
							// Clearing sends an empty list with tally type 0, whatever type was
							// passed in.
							destinations = new List<Destination>();
							tallyTypeIdx = 0;
						}
						else
						{
							destinations = tallyAreaEntries._destinationList;
						}
					}
				}
				// remove all assigned destinations from the tally area
				else if (clearFlag == true)
				{
					destinations = new List<Destination>();
					tallyTypeIdx = 0;
				}

				// destinations stays null when tallyArea is null without clearFlag, or when the
				// entries are read-only. The empty array is then returned.
				if (destinations != null)
				{
					int interfaceDeviceIndex = Convert.ToInt32(tsiSystem.InterfaceNumber) - 1;

					if (interfaceDeviceIndex >= 0)
					{
						char reservCode = TSCTables.InterfaceIDList[interfaceDeviceIndex];

						// compute the number of destinations to assign to this tally area
						int total_dest = 0;

						// Null entries are neither counted nor sent, so the count matches the
						// fields that follow.
						foreach (Destination dest in destinations)
						{
							if (dest != null)
							{
								total_dest++;
							}
						}

						// Area, type and count are written as two lowercase hex digits each. Area
						// 3, type 1 with two destinations gives "030102", and clearing area 3
						// gives "030000".
						ArrayOps.ByteAppend(ref tsiMessage, string.Format("TA{0}{1:x2}{2:x2}{3:x2}", reservCode, tallyAreaIdx, tallyTypeIdx, total_dest));

						foreach (Destination d in destinations)
						{
							if (d != null)
							{
								ArrayOps.ByteAppendSZ(ref tsiMessage, d.DeviceOutput);
							}
						}
						AddETX(ref tsiMessage);
						Trace.TraceEvent("Sending Tally Area ->");
						Trace.WriteBytes(tsiMessage);
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		/* ************** Tally Area end **********************/

		/* ************** Variable start **********************/
		//--------------------------------------------------------------
		public byte[] UpdateGlobalExpressions(GlobalExpression variable)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				if ((!variable.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// The frame is "VC", the variable name and its expression, then ETX.
					ArrayOps.ByteAppend(ref tsiMessage, "VC");
					ArrayOps.ByteAppendSZ(ref tsiMessage, variable.Name);
					ArrayOps.ByteAppendSZ(ref tsiMessage, variable.Expression);
					AddETX(ref tsiMessage);
					Trace.TraceEvent("Sending Variable Control ->");
					Trace.WriteBytes(tsiMessage);
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateLcpVariables(LCPVariable variable)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				// The only gate is TransmitReadOnlyEntries, with no per-item read-only check. With
				// that switch off, the result is always empty.
				if (Config.TransmitReadOnlyEntries)
				{
					ArrayOps.ByteAppend(ref tsiMessage, "VC");
					ArrayOps.ByteAppendSZ(ref tsiMessage, variable.Name);
					ArrayOps.ByteAppendSZ(ref tsiMessage, variable.Expression);
					AddETX(ref tsiMessage);
					Trace.TraceEvent("Sending LCP Variable ->");
					Trace.WriteBytes(tsiMessage);
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}
		/* ************** Variable end **********************/

		/* ***************** Property start ********************/
		//--------------------------------------------------------------
		public byte[] UpdatePropertiesRouter(
			PortDevice routerPort,
			bool delete,
			bool enableS,
			bool enableL,
			bool enableC,
			bool createsAllInputs,
			bool createsAllOutputs,
			bool NonVolatileXpt,
			bool routerCfgExportSupportedInFirmware,
			string RouterInputSize,
			string RouterOutputSize,
			string levels)
		{
			byte[] tsiMessage = new byte[0];
			Utils.WriteDebugOutput33("", Utils.__FUNCTION__("UpdatePropertiesRouter"), Utils.__LINE__(), true);
			try
			{
				if ((!routerPort.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// The header is "PRR", version 3 or 2 depending on enableC, then "1" for
					// delete or "0".
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("PRR{0}{1}", enableC ? PROPERTIES_MESSAGE_VER : PROPERTIES_MESSAGE_PREV_VER, delete ? "1" : "0"));
					ArrayOps.ByteAppendSZ(ref tsiMessage, routerPort.Name);


					RedirectItemStyle shortNameRedirectStyle = RedirectItemStyle.NONE;
					RedirectItemStyle longNameRedirectStyle = RedirectItemStyle.NONE;

					// For the DA device with CreateAllSourceOverride on, both create-all flags are
					// forced on regardless of the arguments.
					if (routerPort.Name == Session.DADeviceName && Config.CreateAllSourceOverride)
					{
						createsAllInputs = createsAllOutputs = true;
					}

					// prepare the redirect of short/longname to source names
					if (!(enableS || enableL))
					{
						// Each enable flag turns on only its own redirect style. With neither set
						// both stay NONE; with both set, the short and long names are redirected
						// together.
						shortNameRedirectStyle = RedirectItemStyle.NONE;
						longNameRedirectStyle = RedirectItemStyle.NONE;
					}
					else if (enableS && enableL)
					{
						shortNameRedirectStyle = RedirectItemStyle.SHORT_NAME;
						longNameRedirectStyle = RedirectItemStyle.LONG_NAME;
					}
					else if (enableS)
					{
						shortNameRedirectStyle = RedirectItemStyle.SHORT_NAME;
						longNameRedirectStyle = RedirectItemStyle.NONE;
					}
					else if (enableL)
					{
						shortNameRedirectStyle = RedirectItemStyle.NONE;
						longNameRedirectStyle = RedirectItemStyle.LONG_NAME;
					}

					if (enableC)
					{
						Utils.WriteDebugOutput33("", Utils.__FUNCTION__("UpdatePropertiesRouter"), Utils.__LINE__(), true);
						// Extended payload: the short and long style values, the create-all inputs
						// and outputs flags, the NonVolatileXpt flag, a constant 1, then the input
						// and output sizes as four lowercase hex digits. The levels string and an
						// explicit zero byte follow. Sizes 64 and 32, for example, give
						// "00400020".
						ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0}{1}{2}{3}{4}{5}{6:x4}{7:x4}{8}\0",
							(int)shortNameRedirectStyle,
							(int)longNameRedirectStyle,
							createsAllInputs ? 1 : 0,
							createsAllOutputs ? 1 : 0,
							NonVolatileXpt ? 1 : 0,
							1,
							Convert.ToInt32(RouterInputSize),
							Convert.ToInt32(RouterOutputSize),
							levels
						));
					}
					else
					{
						Utils.WriteDebugOutput33("", Utils.__FUNCTION__("UpdatePropertiesRouter"), Utils.__LINE__(), true);
						// The shorter payload stops after the five single-digit fields.
						ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0}{1}{2}{3}{4}",
							(int)shortNameRedirectStyle,
							(int)longNameRedirectStyle,
							createsAllInputs ? 1 : 0,
							createsAllOutputs ? 1 : 0,
							NonVolatileXpt ? 1 : 0));
					}

					AddETX(ref tsiMessage);
					Trace.TraceEvent("Sending Properties (Router) >");
					Trace.WriteBytes(tsiMessage);
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdatePropertiesIO(ResourceItemIO item, ResourceItemType ioType, string deviceName, string level, bool delete)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				if ((!item.ReadOnly) || Config.TransmitReadOnlyEntries)
				{
					// The item's redirect style sets the short and long styles. NONE or UNKNOWN
					// disables both, and any value other than SHORT_NAME or LONG_NAME enables
					// both.
					RedirectItemStyle nameRedirectStyle = ResourceItem.GetRedirectStyle(item.RedirectStyle);

					RedirectItemStyle shortNameRedirectStyle;
					RedirectItemStyle longNameRedirectStyle;

					int rebuild = 0;

					if ((nameRedirectStyle == RedirectItemStyle.NONE) || (nameRedirectStyle == RedirectItemStyle.UNKNOWN))
					{
						shortNameRedirectStyle = RedirectItemStyle.NONE;
						longNameRedirectStyle = RedirectItemStyle.NONE;
					}
					else if (nameRedirectStyle == RedirectItemStyle.SHORT_NAME)
					{
						shortNameRedirectStyle = RedirectItemStyle.SHORT_NAME;
						longNameRedirectStyle = RedirectItemStyle.NONE;
					}
					else if (nameRedirectStyle == RedirectItemStyle.LONG_NAME)
					{
						shortNameRedirectStyle = RedirectItemStyle.NONE;
						longNameRedirectStyle = RedirectItemStyle.LONG_NAME;
					}
					else // both 
					{
						shortNameRedirectStyle = RedirectItemStyle.SHORT_NAME;
						longNameRedirectStyle = RedirectItemStyle.LONG_NAME;
					}

					// The REDIRECT bit is set when the redirect changed. The REENTRY bit is
					// considered only for inputs.
					if (item.RedirectModified)
					{
						rebuild |= IO_PROP_REDIRECT;
					}

					// The tag is chosen from item.IOType, not from the ioType argument.
					if (item.IOType == ResourceItemType.INPUT)
					{
						if (item.ReentryModified)
						{
							rebuild |= IO_PROP_REENTRY;
						}
						ArrayOps.ByteAppend(ref tsiMessage, "PRI");
					}
					else
					{
						ArrayOps.ByteAppend(ref tsiMessage, "PRO");
					}

					// rebuild is printed in decimal, followed by the delete flag. An input with
					// both changes and no delete gives "PRI30".
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0}{1}", rebuild, delete ? "1" : "0"));
					ArrayOps.ByteAppendSZ(ref tsiMessage, deviceName);

					string name = item.Name;

					if (!string.IsNullOrEmpty(level))
					{
						name += ("[" + level + "]");
					}

					ArrayOps.ByteAppendSZ(ref tsiMessage, name);
					ArrayOps.ByteAppendSZ(ref tsiMessage, item.ShortName);
					ArrayOps.ByteAppendSZ(ref tsiMessage, item.LongName);

					int reentry = 0;

					// The reentry digit is 1 only when the item's input type is REENTRY.
					if (ResourceItem.GetInputType(item.InputType) == ItemInputType.REENTRY)
					{
						reentry = 1;
					}

					// The three trailing digits are the short style, the long style and reentry.
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0}{1}{2}", (int)shortNameRedirectStyle, (int)longNameRedirectStyle, reentry));

					AddETX(ref tsiMessage);
					Trace.TraceEvent("Sending Properties (Inputs) ->");
					Trace.WriteBytes(tsiMessage);
				}

			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}
		/* ************** Property end *********************/

		/* ************** Miscellaneous start **************/
		//--------------------------------------------------------------
		public byte[] UpdatePortDefinition(PortDevice pd, int portIndex)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				int interfaceDeviceIndex = Convert.ToInt32(pd.TSISystem.InterfaceNumber) - 1;
				if (interfaceDeviceIndex >= 0)
				{
					char iChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
					// The port character comes from the same InterfaceIDList table, but it is
					// indexed by portIndex directly rather than by a one-based number minus one.
					char pChar = TSCTables.InterfaceIDList[portIndex];

					ArrayOps.ByteAppend(ref tsiMessage, "PD");
					ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}{1}{2}", iChar, pChar, pd.Name));

					// tcpip
					int port = 0;
					// The tags are numbered by what is present, so a port using only the secondary
					// TCP/IP sends it as "IP1".
					if (pd.PortUsage.UseTCPIP)
					{
						port++;
						ArrayOps.ByteAppendSZ(ref tsiMessage, "IP" + port);
						ArrayOps.ByteAppendSZ(ref tsiMessage, pd.GetIPAddress1().Hex);
					}

					// secondary tcpip
					if (pd.PortUsage.UseSecondaryTCPIP)
					{
						port++;
						ArrayOps.ByteAppendSZ(ref tsiMessage, "IP" + port);
						ArrayOps.ByteAppendSZ(ref tsiMessage, pd.GetIPAddress2().Hex);
					}

					// available ports
					int uart = 0;
					if (pd.PortUsage.UseComm)
					{
						uart++;
						// The serial settings join the port number, baud, first parity letter,
						// data bits and stop bits. COM3 at 9600, "Even", 8, 1 gives "39600E81". An
						// empty Parity string throws, and the catch returns what was built.
						string uartPort = pd.PrimaryCOMPort.Substring(3);
						ArrayOps.ByteAppendSZ(ref tsiMessage, "SP" + uart);
						ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}{1}{2}{3}{4}", uartPort, pd.BaudRate, pd.Parity[0], pd.DataBits, pd.StopBits));
					}

					// secondary serial port
					if (pd.PortUsage.UseSecondaryComm && !string.IsNullOrEmpty(pd.SecondaryCOMPort))
					{
						uart++;
						// The secondary serial port reuses the primary port's baud, parity, data
						// and stop settings.
						string uartSecondaryPort = pd.SecondaryCOMPort.Substring(3);
						ArrayOps.ByteAppendSZ(ref tsiMessage, "SP" + uart);
						ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}{1}{2}{3}{4}", uartSecondaryPort, pd.BaudRate, pd.Parity[0], pd.DataBits, pd.StopBits));
					}

					// tcp ip port
					int udpPort = 0;
					if (pd.PortUsage.UseTCPIP)
					{
						udpPort++;
						ArrayOps.ByteAppendSZ(ref tsiMessage, "PT" + udpPort);
						ArrayOps.ByteAppendSZ(ref tsiMessage, pd.PrimaryIPPort);
					}

					// secondar
					if (pd.PortUsage.UseSecondaryTCPIP)
					{
						udpPort++;
						ArrayOps.ByteAppendSZ(ref tsiMessage, "PT" + udpPort);
						ArrayOps.ByteAppendSZ(ref tsiMessage, pd.SecondaryIPPort);
					}
					int pcol = 0;
					// The "PR0" and "PC0" tags carry fixed zero suffixes. PR0 is followed by the
					// protocol and PC0 by the port type letter.
					ArrayOps.ByteAppendSZ(ref tsiMessage, "PR" + pcol);
					ArrayOps.ByteAppendSZ(ref tsiMessage, pd.Protocol);
					int ptype = 0;
					ArrayOps.ByteAppendSZ(ref tsiMessage, "PC" + ptype);

					string pt;

					// Router and Nexus ports are "R", UMD ports "D", 4211, 4212 and RCP ports "G",
					// and any other type "V".
					if (pd.Type == PortDeviceType.ROUTER || pd.Type == PortDeviceType.NEXUS)
					{
						pt = "R";
					}
					else if (pd.Type == PortDeviceType.UMD)
					{
						pt = "D";
					}
					else if (pd.Type == PortDeviceType.PARALLEL_4211 || pd.Type == PortDeviceType.PARALLEL_4212 || pd.Type == PortDeviceType.RCP)
					{
						pt = "G";
					}
					else
					{
						pt = "V";
					}
					ArrayOps.ByteAppendSZ(ref tsiMessage, pt);

					AddETX(ref tsiMessage);
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateTCPIP(int interfaceNumber, IPAddress currentIP, IPAddress newIP)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				// interfaceNumber is one-based as elsewhere, so 0 or less gives an empty array.
				int interfaceDeviceIndex = interfaceNumber - 1;
				if (interfaceDeviceIndex >= 0)
				{
					char idChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
					ArrayOps.ByteAppend(ref tsiMessage, "DI");
					ArrayOps.ByteAppend(ref tsiMessage, idChar.ToString());
					IPAddress ipa;
					IPAddress ipb;

					if (currentIP == null)
					{
						ipa = new IPAddress("0.0.0.0");
					}
					else
					{
						ipa = currentIP;
					}

					if (newIP == null)
					{
						ipb = new IPAddress("0.0.0.0");
					}
					else
					{
						ipb = newIP;
					}

					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0}{1}", ipa.Hex, ipb.Hex));
					AddETX(ref tsiMessage);
				}
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateDirectDisplay(UMDDevice umd, object text)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				int interfaceDeviceIndex = Convert.ToInt32(umd.Port.TSISystem.InterfaceNumber) - 1;
				if (interfaceDeviceIndex >= 0)
				{
					char reservCode = TSCTables.InterfaceIDList[interfaceDeviceIndex];
					int serialPortIndex;

					// The serial port index comes from the COM name and is 0 when COM is not used.
					if (umd.Port.PortUsage.UseComm && umd.Port.PrimaryCOMPort != null)
						serialPortIndex = Convert.ToInt32(umd.Port.PrimaryCOMPort.Substring(3)) - 1;
					else
						serialPortIndex = 0;

					ArrayOps.ByteAppend(ref tsiMessage, "XD");
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0}{1:X}", reservCode, TSCTables.PortIndexList[serialPortIndex]));
					// The serial number and section are joined into one field, so serial "5" with
					// section 2 gives "52".
					ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0}{1}", umd.SerialNumberOnTSI, umd.Section.ToString()));

					// A byte is sent as that raw byte, and anything else is cast to string. Other
					// object types throw InvalidCastException, which the catch below logs.
					if (text is byte)
					{
						ArrayOps.ByteAppend(ref tsiMessage, (byte)text);
					}
					else
					{
						ArrayOps.ByteAppend(ref tsiMessage, (string)text);
					}

					// A zero byte is written explicitly after the text.
					ArrayOps.ByteAppend(ref tsiMessage, (byte)0x0);
				}

				// AddETX is outside the interface check, so an interface number below 1 yields a
				// frame holding only ETX.
				AddETX(ref tsiMessage);
				Trace.TraceEvent("Sending Direct Display Device Message ->");
				Trace.WriteBytes(tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelPortDeviceType(List<PortDevice> pdList)
		{
			int primaryPortIdx;
			int deviceIdx = -1;
			bool isValidDevice = false;
			byte[] tsiMessage = new byte[0];
			byte[] devices = new byte[0];

			try
			{
				int index;
				char interfaceIdChar = ' ';

				List<PortDevice> devList = new List<PortDevice>();

				// With the legacy spec the global gpiPortDeviceList is copied. Otherwise the given
				// list is used, and a null list leaves it empty.
				if (Config.LegacyGPIDTSpec)
				{
					foreach (PortDevice dev in PortDeviceList.gpiPortDeviceList)
						devList.Add(dev);
				}
				else
				{
					if (pdList != null)
						devList = pdList;
				}

				// Third-party ports get ids counted up from 103 in list order, restarting on every
				// call. Each id is stored on the port itself as Gpi3rdPartyId.
				int _3RD_PARTY_TSI_GPI_ID = 103;

				foreach (PortDevice pd in devList)
				{
					// Ports without a TSI system or interface number are skipped.
					if (pd.TSISystem != null && !String.IsNullOrEmpty(pd.TSISystem.InterfaceNumber))
					{
						index = Convert.ToInt32(pd.TSISystem.InterfaceNumber) - 1;
						// interfaceIdChar is overwritten for each port, so the DT header carries
						// the character of the last port processed.
						interfaceIdChar = TSCTables.InterfaceIDList[index];
						primaryPortIdx = -1;

						// Primary port index: the third-party id, 12 for TCP/IP, or the zero-based
						// COM number for serial. Anything else stays -1, which is only logged.
						if (pd.PortUsage.DeviceIs3rdPartyGPI)
						{
							pd.Gpi3rdPartyId = _3RD_PARTY_TSI_GPI_ID;
							_3RD_PARTY_TSI_GPI_ID++;
							primaryPortIdx = pd.Gpi3rdPartyId;
						}
						else if (pd.PortUsage.UseTCPIP)
						{
							primaryPortIdx = 12;
						}
						else if (pd.PortUsage.UseComm)
						{
							if (pd.PortUsage.UseComm && pd.PrimaryCOMPort != null)
							{
								primaryPortIdx = Convert.ToInt32(pd.PrimaryCOMPort.Substring(3)) - 1;
							}
							else
							{
								primaryPortIdx = 0;
							}
						}

						if (primaryPortIdx >= 0)
						{
							if (pd.Type == PortDeviceType.RCP)
							{
								// RCP ports take their device index from the library entry keyed
								// "IMAGE_VIDEO_RCP_COM".
								deviceIdx = (frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["IMAGE_VIDEO_RCP_COM"] as DeviceTemplateInfo).GPIODeviceIndex;
							}
							else if (pd.Type == PortDeviceType.PARALLEL_4212)
							{
								int gpi4212OnLanSessionCount = 0;

								foreach (Parallel4212Device port4212 in Tables.interfaceDevice4212List)
								{
									if (port4212.Port == pd && port4212.IsTCP)
									{
										gpi4212OnLanSessionCount++;
									}
								}
								// A 4212 port with at least one TCP device in
								// interfaceDevice4212List uses the LAN index instead of its
								// template's index.
								if (gpi4212OnLanSessionCount > 0)
									deviceIdx = (int)DeviceGpiIndexEnum.PARALLEL_4212_LAN;
								else
									deviceIdx = pd.deviceInfo.GPIODeviceIndex;
							}
							else
							{
								deviceIdx = pd.deviceInfo.GPIODeviceIndex;
							}

							try
							{

                               if(pd.PortUsage.DeviceIs3rdPartyGPI)
                               {
									// Entry layout: a third-party port sends its id as a single
									// character, and other ports send the port index in unpadded
									// hex. The device index follows in four hex digits, so COM2
									// with index 5 gives "10005" and TCP/IP gives "C0005".
									ArrayOps.ByteAppend(ref devices, string.Format("{0}{1:X4}", Convert.ToChar(primaryPortIdx), deviceIdx));
								}
								else if (deviceIdx > -1)
									ArrayOps.ByteAppend(ref devices, string.Format("{0:X}{1:X4}", primaryPortIdx, deviceIdx));
								else if (pd.Type == PortDeviceType.PARALLEL_4212)
									ArrayOps.ByteAppend(ref devices, string.Format("{0:X}{1:X4}", primaryPortIdx, deviceIdx = 2));
							}
							catch (Exception e)
							{
								Trace.WriteException(e);
								Utils.WriteErrorLog( "String Format Error",
									Utils.__FUNCTION__("UpdateParallelPortDeviceType"),
									Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
							}
							// isValidDevice becomes true once any port has a port index, even if
							// no entry was written for that port.
							isValidDevice = true;
						}
						else
						{
							Utils.WriteErrorLog(
						"Unkwnown primaryPortIdx",
						Utils.__FUNCTION__("UpdateParallelPortDeviceType"),
						Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
						}
					}
				}
				// terminates the string
				ArrayOps.ByteAppend(ref devices, (byte)0);

				// Nothing is returned unless some port was accepted. The entry list ends with a
				// zero byte and is wrapped by "DT", the interface character and ETX.
				if (isValidDevice)
				{
					ArrayOps.ByteAppend(ref tsiMessage, "DT");
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0}", interfaceIdChar));
					ArrayOps.ByteAppend(ref tsiMessage, devices);
					AddETX(ref tsiMessage);


					Utils.WriteDebugOutput19(string.Format("{0} {1} {2}", Utils.__FUNCTION__("UpdateParallelPortDeviceType"), Utils.__LINE__(),
						System.Text.Encoding.Default.GetString(tsiMessage)),
						
						true);

					Trace.TraceEvent("Sending Device Type Message ->");
					Trace.WriteBytes(tsiMessage);
				}
			}
			catch (Exception e)
			{
				Utils.WriteErrorLog("Unkwnown Processing error",
					Utils.__FUNCTION__("UpdateParallelPortDeviceType"),
					Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] UpdateParallelPortBaseAddress(List<PortDevice> pdList)
		{
			int primaryPortIdx;
			int deviceIdx = -1;
			bool isValidDevice = false;
			byte[] tsiMessage = new byte[0];
			byte[] devices = new byte[0];


			Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
				"", "",
				
				true);
			try
			{
				int index;
				char interfaceIdChar = ' ';

				List<PortDevice> devList = new List<PortDevice>();

				if (Config.LegacyGPIDTSpec)
				{
					Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
						"", "",
						
						true);
					foreach (PortDevice dev in PortDeviceList.gpiPortDeviceList)
					{
						Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
							"", "",
							
						true);
						devList.Add(dev);
					}
				}
				else
				{
					if (pdList != null)
					{
						Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
							"", "",
							
							true);
						devList = pdList;
					}
				}
				int _3RD_PARTY_TSI_GPI_ID = 103;

				PortDeviceList.Gpi3rdPartyInConfiguration();
				foreach (PortDevice pd in devList)
				{
					Utils.WriteDebugOutput47(string.Format("{0}-{1} pt={2} ", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__(), pd.Name),
					
					"", "", true);


					if (pd.TSISystem == null || string.IsNullOrEmpty(pd.TSISystem.InterfaceNumber))
					{
						Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
							"", "",
						
						true);
						continue;
					}
					Utils.WriteDebugOutput47(string.Format("{0}-{1} ipa={2} type={3} vgpi={4} ", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__(),
						pd.TSISystem.IPAddress, pd.Type.ToString(),  pd.Type == PortDeviceType.VIRTUAL_GPI_TCPIP),
					
						"", "", true);

					// A virtual GPI port over TCP/IP is skipped when the TSI firmware at that
					// address lacks third-party GPI support. The skip happens before any id is
					// assigned.
					if (pd.Type == PortDeviceType.VIRTUAL_GPI_TCPIP && !frmTallySystem.TsiFirmware.Gpi3rdPartySupport(pd.TSISystem.IPAddress, frmTallySystem.mainFormControl))
					{
						Utils.WriteDebugOutput47(string.Format("{0}-{1} (continue) ", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
							"", "",
						
							true);
						continue;
					}

					index = Convert.ToInt32(pd.TSISystem.InterfaceNumber) - 1;
					interfaceIdChar = TSCTables.InterfaceIDList[index];
					primaryPortIdx = -1;

					if (pd.PortUsage.DeviceIs3rdPartyGPI)
					{
						pd.Gpi3rdPartyId = _3RD_PARTY_TSI_GPI_ID;
						_3RD_PARTY_TSI_GPI_ID++;
						primaryPortIdx = pd.Gpi3rdPartyId;

						Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
							"", "",
						
							true);
					}
					else if (pd.PortUsage.UseTCPIP)
					{
						primaryPortIdx = 12;
						Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
							"", "",
							
							true);
					}
					else if (pd.PortUsage.UseComm)
					{
						if (pd.PortUsage.UseComm && pd.PrimaryCOMPort != null)
						{
							primaryPortIdx = Convert.ToInt32(pd.PrimaryCOMPort.Substring(3)) - 1;
							Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
								"", "",
								
								true);
						}
						else
						{
							primaryPortIdx = 0;
							Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
								"", "",
								
								true);
						}
					}

					if (primaryPortIdx != -1)
					{
						Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
								"", "",
						
							true);
						// Each entry's four-digit field holds the port's GPI base address, so COM1
						// (index 0) with base 512 gives "00200".
						deviceIdx = Convert.ToInt32(pd.GPIBaseAddress);

						Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
								"", "",
						
							true);

						if (pd.PortUsage.DeviceIs3rdPartyGPI)
						{
							ArrayOps.ByteAppend(ref devices, string.Format("{0}{1:X4}", Convert.ToChar(primaryPortIdx), deviceIdx));
							Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
								"", "",
										
								true);
							Utils.WriteDebugOutput47(string.Format("{0}-{1} p={2} addr={3}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__(),
								primaryPortIdx.ToString(), deviceIdx.ToString()), 
								"", "",
						
								true);
						}
						else
						{
							ArrayOps.ByteAppend(ref devices, string.Format("{0:X}{1:X4}", primaryPortIdx, deviceIdx));
							Utils.WriteDebugOutput47(string.Format("{0}-{1} p={2} addr={3}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__(),
								primaryPortIdx.ToString(), deviceIdx.ToString()), 
								"", "",
						
								true);
						}
						Utils.WriteDebugOutput47(string.Format("{0}-{1} [{2}] ", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__(),
							System.Text.Encoding.ASCII.GetString(devices)),
							"", "",
						
							true);
						isValidDevice = true;
					}
				}
				// terminates the string
				ArrayOps.ByteAppend(ref devices, (byte)0);

				if (isValidDevice)
				{
					// Uses the same framing as the DT message but is tagged "DG".
					ArrayOps.ByteAppend(ref tsiMessage, "DG");
					ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0}", interfaceIdChar));
					ArrayOps.ByteAppend(ref tsiMessage, devices);
					AddETX(ref tsiMessage);



					Utils.WriteDebugOutput47(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__()),
						"", "", true);
					Utils.WriteDebugOutput47(string.Format("msg: [{0}]", Utils.ByteArrayToString(tsiMessage)),
				"", "", true);


					Trace.TraceEvent("Sending Parallel Device Base Address Message ->");
					Trace.WriteBytes(tsiMessage);
				}
			}
			catch (Exception e)
			{
				Utils.WriteDebugOutput47("Exception",
					Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__(),
						true);
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] QueryTSIDate()
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				// The query is just the two letters and ETX, with no arguments.
				ArrayOps.ByteAppend(ref tsiMessage, "QY");
				AddETX(ref tsiMessage);
				Trace.TraceEvent("Sending Query TSI Date ->");
				Trace.WriteBytes(tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] QueryTSITime()
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				ArrayOps.ByteAppend(ref tsiMessage, "QT");
				AddETX(ref tsiMessage);
				Trace.TraceEvent("Sending Query TSI Time ->");
				Trace.WriteBytes(tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] SetTSIDate(int mode, DateTime date)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				ArrayOps.ByteAppend(ref tsiMessage, "YS");
				// The mode is written in uppercase hex without padding, so 10 gives "A".
				ArrayOps.ByteAppend(ref tsiMessage, mode.ToString("X"));
				// The year takes four digits and the month and day two each, followed by a weekday
				// from 1 to 7 computed as DayOfWeek + 1. Sunday is 1 and Saturday is 7.
				ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:d4}{1:d2}{2:d2}{3}", date.Year, date.Month, date.Day, ((int)(date.DayOfWeek) + 1)));

				AddETX(ref tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] SetTSIDate(int mode)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				ArrayOps.ByteAppend(ref tsiMessage, "YS");
				ArrayOps.ByteAppend(ref tsiMessage, mode.ToString("X"));
				// Nine spaces fill the slot of the eight date digits and the weekday digit.
				ArrayOps.ByteAppend(ref tsiMessage, "         ");

				AddETX(ref tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}
			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] SetTSITime(int mode, int hours, int mins, int secs, int frames, int fps)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				ArrayOps.ByteAppend(ref tsiMessage, "TS");
				ArrayOps.ByteAppend(ref tsiMessage, mode.ToString("X"));
				// Each field takes two decimal digits, and the rate is sent as fps - 1, so 25 fps
				// gives "24" and 30 gives "29".
				ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:d2}{1:d2}{2:d2}{3:d2}{4:d2}", hours, mins, secs, frames, (fps - 1)));

				AddETX(ref tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		//--------------------------------------------------------------
		public byte[] SetTSITime(int mode, int fps)
		{
			byte[] tsiMessage = new byte[0];

			try
			{
				ArrayOps.ByteAppend(ref tsiMessage, "TS");
				ArrayOps.ByteAppend(ref tsiMessage, mode.ToString("X"));
				// Eight spaces fill the hours, minutes, seconds and frames slots, leaving only the
				// rate field.
				ArrayOps.ByteAppend(ref tsiMessage, string.Format("        {0:d2}", (fps - 1)));

				AddETX(ref tsiMessage);
			}
			catch (Exception e)
			{
				Trace.WriteException(e);
			}

			return tsiMessage;
		}

		/* ***************** Miscellaneous end ********************/

	}
}
