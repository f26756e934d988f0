using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

#nullable disable
namespace TallyConsoleApplication.Communication;

/// <summary>
/// Holds no state besides the prefix table, so one instance can build any number of messages in any
/// order; each builder starts from a fresh empty array and returns it.
/// </summary>
internal class TSIProtocol
{
  /// <summary>
  /// Byte value 3 that AddETX puts at the end of each finished message; a builder that skips its
  /// item returns an empty array with no ETX at all.
  /// </summary>
  private const byte ETX = 3;
  /// <summary>
  /// Indexes into outputNamespacePrefix: 0 picks the GPI prefix, 1 the UMD prefix, 2 the RCP prefix
  /// and 3 the TXI prefix.
  /// </summary>
  private const int GPI_PREFIX = 0;
  private const int UMD_PREFIX = 1;
  private const int RCP_PREFIX = 2;
  private const int TXI_PREFIX = 3;
  /// <summary>
  /// Version digit written right after PRR by UpdatePropertiesRouter: 3 when the enableC extension
  /// fields follow, otherwise 2.
  /// </summary>
  private const int PROPERTIES_MESSAGE_PREV_VER = 2;
  private const int PROPERTIES_MESSAGE_VER = 3;
  private const int IO_PROP_NONE = 0;
  /// <summary>
  /// Bits OR-ed into the rebuild digit of PRI and PRO messages: a changed redirect sets 1 and a
  /// changed reentry on an input sets 2, so both together give the digit 3.
  /// </summary>
  private const int IO_PROP_REDIRECT = 1;
  private const int IO_PROP_REENTRY = 2;
  private const int IO_PROP_RESERVED = 4;
  /// <summary>
  /// Byte limit that UpdateInterconnect checks before adding each destination pair; reaching it
  /// starts a new DS message.
  /// </summary>
  private const int MAX_MESSAGE_LENGTH = 320 /*0x0140*/;
  private const int NULL_CHAR_LENGTH = 1;
  /// <summary>
  /// Name prefixes placed before device names when Config.AddStatusDevicePrefix is on, picked by
  /// the *_PREFIX indexes; for example a display unit named Cam1 is sent as UMD~Cam1.
  /// </summary>
  private string[] outputNamespacePrefix = new string[4]
  {
    "GPI~",
    "UMD~",
    "RCP~",
    "TXI~"
  };

  /// <summary>
  /// Gives the same prefix that the display-unit builders put before names, or an empty string when
  /// prefixes are off, so callers can match the names this class sends.
  /// </summary>
  public string GetUmdNamesPrefix() => Config.AddStatusDevicePrefix ? this.outputNamespacePrefix[UMD_PREFIX] : "";

  /// <summary>
  /// Arrays cannot grow in place, so the helper takes the array by ref and the caller's variable
  /// ends up holding the lengthened copy with byte 3 last.
  /// </summary>
  public static void AddETX(ref byte[] s) => ArrayOps.ByteAppend(ref s, ETX);

  /// <summary>
  /// Writes the session ID as decimal digits with no padding, so 7 adds one character and 1234 adds
  /// four.
  /// </summary>
  private void AddSessionID(ref byte[] s, int sessionID) => ArrayOps.ByteAppend(ref s, sessionID.ToString());

  /// <summary>
  /// Fixed message: the six characters ZPING1 encoded with Encoding.Default, then ETX.
  /// </summary>
  public byte[] Ping()
  {
    byte[] tsiMessage = Encoding.Default.GetBytes("ZPING1".ToCharArray());
    TSIProtocol.AddETX(ref tsiMessage);
    return tsiMessage;
  }

  /// <summary>
  /// Sends the caller's command text unchanged, followed by ETX, only when
  /// Config.ConfigOpenCloseMsgs is on and the text is not null or empty; otherwise the result is an
  /// empty array. The trace line names ZCFG:START whatever text was passed.
  /// </summary>
  public byte[] StartUpload(string cmdData)
  {
    byte[] tsiMessage = new byte[0];
    if (Config.ConfigOpenCloseMsgs && !string.IsNullOrEmpty(cmdData))
    {
      tsiMessage = Encoding.Default.GetBytes(cmdData.ToCharArray());
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Start Upload: Sending ZCFG:START");
    }
    return tsiMessage;
  }

  /// <summary>
  /// Same gating as StartUpload: an empty array unless Config.ConfigOpenCloseMsgs is on and cmdData
  /// has text. The trace line always names ZCFG:END.
  /// </summary>
  public byte[] StopUpload(string cmdData)
  {
    byte[] tsiMessage = new byte[0];
    if (Config.ConfigOpenCloseMsgs && !string.IsNullOrEmpty(cmdData))
    {
      tsiMessage = Encoding.Default.GetBytes(cmdData.ToCharArray());
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("End Upload: Sending ZCFG:END");
    }
    return tsiMessage;
  }

  /// <summary>
  /// Appends the session ID in decimal after ZZREG1, so session 42 gives ZZREG142 and then ETX;
  /// UnRegisterID differs only in the digit 0.
  /// </summary>
  public byte[] RegisterID(int sessionID)
  {
    byte[] tsiMessage = Encoding.Default.GetBytes(("ZZREG1" + sessionID.ToString()).ToCharArray());
    TSIProtocol.AddETX(ref tsiMessage);
    return tsiMessage;
  }

  public byte[] UnRegisterID(int sessionID)
  {
    byte[] tsiMessage = Encoding.Default.GetBytes(("ZZREG0" + sessionID.ToString()).ToCharArray());
    TSIProtocol.AddETX(ref tsiMessage);
    return tsiMessage;
  }

  /// <summary>
  /// Fixed message ZCONSOL1 plus ETX; UnRegisterConsole sends ZCONSOL0 instead.
  /// </summary>
  public byte[] RegisterConsole()
  {
    byte[] tsiMessage = Encoding.Default.GetBytes("ZCONSOL1");
    TSIProtocol.AddETX(ref tsiMessage);
    return tsiMessage;
  }

  public byte[] UnRegisterConsole()
  {
    byte[] tsiMessage = Encoding.Default.GetBytes("ZCONSOL0");
    TSIProtocol.AddETX(ref tsiMessage);
    return tsiMessage;
  }

  /// <summary>
  /// Takes no input, so it builds the same bytes on every call.
  /// </summary>
  public byte[] ConsoleCapability()
  {
    byte[] tsiMessage = new byte[0];
    int resourceCapability = 3;
    // The capability word 3 is sent one nibble at a time, lowest first, after a two-digit version
    // of 2. With resourceCapability = 3 the nibbles are 3, 0, 0, 0, so the message reads
    // "ZCONV:202;3000". Bits 12 to 15 are never sent, because the last shift is 16 and not 12.
    ArrayOps.ByteAppend(ref tsiMessage, string.Format("ZCONV:2{0:d2};{1:x}{2:x}{3:x}{4:x}", 2, (resourceCapability & 15), (resourceCapability >> 4 & 15), (resourceCapability >> 8 & 15), (resourceCapability >> 16 /*0x10*/ & 15)));
    TSIProtocol.AddETX(ref tsiMessage);
    return tsiMessage;
  }

  /// <summary>
  /// Wraps the display-unit preamble after ZSRQ. When the preamble cannot be built it is an empty
  /// string, and the message is still produced around it.
  /// </summary>
  public byte[] GetStatusRequest(UMDDevice umd)
  {
    byte[] tsiMessage = new byte[0];
    ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("ZSRQ{0}", this.GenerateDisplayUnitPreamble(umd, umd.Section)));
    TSIProtocol.AddETX(ref tsiMessage);
    return tsiMessage;
  }

  /// <summary>
  /// Appends one DR record to the caller's array without adding ETX, so UpdateResourceDevice can
  /// finish it. The record is DR, the interface character, the primary port index in hex, two
  /// 8-digit hex address fields chosen by how the port connects, the legacy device index and the
  /// input and output counts, the device name, and a peripheral-class field. Nothing is appended
  /// when the port is read-only and read-only entries are not sent, or when the port has no
  /// resource device info.
  /// </summary>
  public void BuildResourceDeviceRequest(
    ref byte[] s,
    string deviceName,
    PortDevice port,
    int maxInputs,
    int maxOutputs)
  {
    // Set only in the plain IP branch below. For serial-secondary and device-address ports both
    // stay false, so their peripheral class is always port.CommSettings.
    bool primaryIsSpecified = false;
    bool secondaryIsSpecified = false;
    try
    {
      if (port.ReadOnly && !Config.TransmitReadOnlyEntries)
        return;
      ResourceDeviceTemplate.ResourceDeviceInfo info = port.GetResourceDeviceInfo();
      if (info == null)
        return;
      int interfaceIndex;
      // A COM port name is read from its fourth character on, so COM4 gives 4 and index 3. Ports
      // not using serial, or with no primary COM port, use index 0. A name whose tail is not a
      // number throws and ends in the catch below.
      if (info.Port.UseComm && port.PrimaryCOMPort != null)
      {
        interfaceIndex = Convert.ToInt32(port.PrimaryCOMPort.Substring(3)) - 1;
      }
      else
      {
        int num = 0;
        interfaceIndex = num;
      }
      // InterfaceNumber is 1-based text, so "1" selects the first character of InterfaceIDList.
      int uniquePos = Convert.ToInt32(port.TSISystem.InterfaceNumber) - 1;
      char interfaceChar = TSCTables.InterfaceIDList[uniquePos];
      // The port table entry is written in hex with no padding, right after the interface
      // character.
      ArrayOps.ByteAppend(ref s, string.Format("DR{0}{1:X}", interfaceChar, TSCTables.PortIndexList[interfaceIndex]));
      // Serial-secondary ports send the secondary port index as 8 hex digits, or FFFFFFFF (the X8
      // form of -1) when no secondary COM port is set. An all-zero second field follows.
      if (info.Port.UseSecondaryComm)
      {
        if (string.IsNullOrEmpty(port.SecondaryCOMPort))
        {
          ArrayOps.ByteAppend(ref s, string.Format("{0:X8}", -1));
        }
        else
        {
          int secondaryInterface = Convert.ToInt32(port.SecondaryCOMPort.Substring(3)) - 1;
          ArrayOps.ByteAppend(ref s, string.Format("{0:X8}", TSCTables.PortIndexList[secondaryInterface]));
        }
        ArrayOps.ByteAppend(ref s, "00000000");
      }
      else if (info.Port.UseDeviceAddress)
      {
        // Device-address ports send the address as 8 hex digits, so address 10 becomes 0000000A.
        // Over TCP/IP it follows the primary IP in hex; over serial it is followed by eight zeros.
        if (info.Port.UseTCPIP)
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
        // Otherwise both IP addresses are sent in hex, and HasPort records whether each carries an
        // explicit port, for the class field built below.
        primaryIsSpecified = port.GetIPAddress1().HasPort();
        secondaryIsSpecified = port.GetIPAddress2().HasPort();
        ArrayOps.ByteAppend(ref s, port.GetIPAddress1().Hex);
        ArrayOps.ByteAppend(ref s, port.GetIPAddress2().Hex);
      }
      // Two hex digits of legacy index, then three each for inputs and outputs; index 5 with 64
      // inputs and 32 outputs gives 05040020. UpdateResourceDevice keeps the counts below 4096 so
      // they fit three digits.
      ArrayOps.ByteAppend(ref s, string.Format("{0:X2}{1:X3}{2:X3}", info.LegacyDeviceIndex, maxInputs, maxOutputs));
      ArrayOps.ByteAppendSZ(ref s, deviceName);
      string peripheralClass = "";
      // With no explicit IP ports the class field is the comm settings text. Otherwise it becomes
      // colon, primary port, colon, secondary port, each port filled in only when its override
      // flag is set and the address has a port. A primary override of port 5000 with no secondary
      // gives :5000:.
      if (!primaryIsSpecified && !secondaryIsSpecified)
      {
        peripheralClass = port.CommSettings;
      }
      else
      {
        string str1 = peripheralClass + ":";
        if (port.OverridePrimaryIPPort & primaryIsSpecified)
          str1 += port.GetIPAddress1().PortValue;
        string str2 = str1 + ":";
        if (port.OverrideSecondaryIPPort & secondaryIsSpecified)
          str2 += port.GetIPAddress2().PortValue;
        peripheralClass = str2;
      }
      ArrayOps.ByteAppendSZ(ref s, peripheralClass);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
  }

  /// <summary>
  /// Sizes below 4096 pass through and 4096 or more become 2048, so 5000 inputs are sent as 800 in
  /// hex while 4095 stays FFF, the largest three-digit value. The DR record is then closed with ETX
  /// and traced; if BuildResourceDeviceRequest appended nothing, the result is the ETX byte alone.
  /// </summary>
  public byte[] UpdateResourceDevice(PortDevice portDevice)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      int maxInputs = Convert.ToInt32(portDevice.RouterInputSize) < 4096 /*0x1000*/ ? Convert.ToInt32(portDevice.RouterInputSize) : 2048 /*0x0800*/;
      int maxOutputs = Convert.ToInt32(portDevice.RouterOutputSize) < 4096 /*0x1000*/ ? Convert.ToInt32(portDevice.RouterOutputSize) : 2048 /*0x0800*/;
      this.BuildResourceDeviceRequest(ref tsiMessage, portDevice.Name, portDevice, maxInputs, maxOutputs);
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Resource Device ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// ZRCFG, then the device name and an explicit NUL from the format string, then ETX. A null name
  /// leaves the name part empty, since string.Format writes null arguments as empty text.
  /// </summary>
  public byte[] RequestRouterConfigImport(PortDevice portDevice)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      Utils.WriteDebugOutput33("", Utils.__FUNCTION__("RequestRouterConfigImport"), Utils.__LINE__(371), true);
      ArrayOps.ByteAppend(ref tsiMessage, string.Format("ZRCFG{0}\0", portDevice.Name));
      TSIProtocol.AddETX(ref tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds the message through _UpdateResourceItemName, then writes the type, device and level to
  /// the error log file whether or not a message was built.
  /// </summary>
  public byte[] UpdateResourceItemName(
    ResourceItemIO item,
    ResourceItemType ioType,
    string deviceName,
    string level)
  {
    byte[] tsiMessage = this._UpdateResourceItemName(item, ioType, deviceName, level);
    Utils.WriteErrorLog1(string.Format("type={0} dev={1} lvl={2} ", ioType, deviceName, level), Utils.__FUNCTION__("UpdateResourceItemName"), Utils.__LINE__(397), Utils.ErrorLogMode.FILE);
    return tsiMessage;
  }

  /// <summary>
  /// Produces one SN (input) or DN (output) name record, or an empty array when the item is
  /// skipped. Inputs on the *_DA device are always sent; other inputs need Config.uploadInputNames,
  /// and outputs need Config.uploadOutputNames. Any other item type throws before a byte is
  /// written, so the catch returns an empty array.
  /// </summary>
  public byte[] _UpdateResourceItemName(
    ResourceItemIO item,
    ResourceItemType ioType,
    string deviceName,
    string level)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (item.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      string s;
      if (ioType == ResourceItemType.INPUT)
      {
        if (deviceName == "*_DA")
        {
          s = "SN";
        }
        else
        {
          if (!Config.uploadInputNames)
            return tsiMessage;
          s = "SN";
        }
      }
      else
      {
        if (ioType != ResourceItemType.OUTPUT)
          throw new Exception("Unrecognized resource item type");
        if (Config.uploadOutputNames)
          s = "DN";
        else
          return tsiMessage;
      }
      // With Config.SendOnlySrcWithShortLongName on, an input with neither a short nor a long name
      // is left out; outputs are never filtered by this rule.
      if (s == "SN" && Config.SendOnlySrcWithShortLongName && string.IsNullOrEmpty(item.ShortName) && string.IsNullOrEmpty(item.LongName))
        return tsiMessage;
      ArrayOps.ByteAppend(ref tsiMessage, s);
      ArrayOps.ByteAppendSZ(ref tsiMessage, deviceName);
      string name = item.Name;
      // A level is attached in brackets, so item Cam1 on level V is sent as Cam1[V].
      if (!string.IsNullOrEmpty(level))
        name = $"{name}[{level}]";
      ArrayOps.ByteAppendSZ(ref tsiMessage, name);
      // Priority takes two hex digits. Each style takes as many hex digits as its value needs, one
      // for values up to 15. The short and long names follow, then two fixed 00 fields and the
      // source alias.
      ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", Convert.ToInt32(item.Priority)));
      byte nameAStyle = (byte) ResourceItem.GetItemStyle(item.StyleA);
      byte nameBStyle = (byte) ResourceItem.GetItemStyle(item.StyleB);
      ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X}", nameAStyle));
      ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X}", nameBStyle));
      ArrayOps.ByteAppendSZ(ref tsiMessage, item.ShortName);
      ArrayOps.ByteAppendSZ(ref tsiMessage, item.LongName);
      ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", Convert.ToInt32(0)));
      ArrayOps.ByteAppend(ref tsiMessage, string.Format("{0:X2}", Convert.ToInt32(0)));
      ArrayOps.ByteAppendSZ(ref tsiMessage, item.SourceAlias);
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Resource Name ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds one or more DS messages listing the destination pairs stored in a signal's grid row.
  /// Signals from the DA device read the source grid through the matching source entry; others read
  /// the signals grid by their own key. The result is empty when the signal is read-only and
  /// skipped, and null when a DA signal has no source entry.
  /// </summary>
  public List<byte[]> UpdateInterconnect(Interconnect signal)
  {
    List<byte[]> interconnectMessages = new List<byte[]>();
    DynamicTableGridView dynamicTableGridView = null;
    int count = 0;
    int initial_size = 0;
    try
    {
      if (signal.ReadOnly && !Config.TransmitReadOnlyEntries)
        return interconnectMessages;
      string deviceName = "";
      string level = "";
      string name = "";
      // Fills device, level and name from OriginName through the ref arguments. The same three
      // variables are reused for each destination column further down.
      Utils.ReadSwitcherRouterName(signal.OriginName, ref deviceName, ref level, ref name);
      DynamicTableGridView signalsGridView = frmTallySystem.GetGridView(GridType.SIGNALS);
      DynamicTableGridView sourceGridView = frmTallySystem.GetGridView(GridType.SOURCE);
      // count is the number of values in the row; a DA signal with no referenced source keeps 0.
      if (deviceName == Session.DADeviceName)
      {
        if (signal.referencedSource != null)
          count = sourceGridView.GetValueCount(signal.referencedSource.UniqueID);
      }
      else
        count = signalsGridView.GetValueCount(signal.UniqueID);
      SignalUsageType signalUsageType = SignalUsageType.SIGNAL_NORMAL;
      // The origin is copied out because the column loop below overwrites deviceName, level and
      // name with each column's target.
      string originDevice = deviceName;
      string originName = name;
      if (level != null && level != "")
        originName = $"{originName}[{level}]";
      string primaryKey;
      if (deviceName == Session.DADeviceName)
      {
        Source sourceEntry = Tables.GetSourceEntry(name);
        if (sourceEntry == null)
          return null;
        dynamicTableGridView = sourceGridView;
        primaryKey = sourceEntry.PrimaryKey;
      }
      else
      {
        dynamicTableGridView = signalsGridView;
        primaryKey = signal.PrimaryKey;
      }
      int total_written = 0;
      int this_written = 0;
      int start_dest_idx = 0;
      // Estimated header bytes: DS, the signal name, 4 (matching a one-digit usage value and a
      // three-digit count), the origin device and name, and 3 more. Signal S1 from device R, input
      // In1, gives 2 + 2 + 4 + 1 + 3 + 3 = 15.
      initial_size += "DS".Length + signal.Name.Length + 4 + originDevice.Length + originName.Length + 3;
      while (true)
      {
        byte[] message = new byte[0];
        byte[] buffer = new byte[0];
        // Ends when every counted value has been sent or the columns run out. If the row had no
        // values at all, one DS message with a count of 000 and no pairs is still sent.
        if (total_written >= count || start_dest_idx >= dynamicTableGridView.DynamicColumnCount)
        {
          if (count > 0)
            break;
          ArrayOps.ByteAppend(ref message, "DS");
          ArrayOps.ByteAppendSZ(ref message, signal.Name);
          ArrayOps.ByteAppend(ref message, string.Format("{0}{1:X3}", (int) signalUsageType, 0));
          ArrayOps.ByteAppendSZ(ref message, originDevice);
          ArrayOps.ByteAppendSZ(ref message, originName);
          ArrayOps.ByteAppend(ref message, new byte[0]);
          TSIProtocol.AddETX(ref message);
          Trace.TraceEvent("Sending Interconnect ->");
          Trace.WriteBytes(message);
          interconnectMessages.Add(message);
          break;
        }
        // Columns are read from start_dest_idx on, offset by DynamicColumnIndex. Empty cells are
        // skipped, and each filled cell gives a pair of target device and value, the value
        // carrying the target's level in brackets.
        for (int index = start_dest_idx; index < dynamicTableGridView.DynamicColumnCount; ++index)
        {
          DynamicColumnInfo columnData = dynamicTableGridView.FindDynamicColumnName(dynamicTableGridView.Columns[dynamicTableGridView.DynamicColumnIndex + index].Name);
          object value = dynamicTableGridView.GetValue(primaryKey, columnData.Name);
          if (value != null && value.ToString() != "")
          {
            byte[] source_buffer = new byte[0];
            string actualValueString = value.ToString();
            Utils.ReadSwitcherRouterName(columnData.Target, ref deviceName, ref level, ref name);
            if (level != null && level != "")
              actualValueString = $"{actualValueString}[{level}]";
            ArrayOps.ByteAppendSZ(ref source_buffer, deviceName);
            ArrayOps.ByteAppendSZ(ref source_buffer, actualValueString);
            // Stop adding pairs once the next one would bring the message to MAX_MESSAGE_LENGTH
            // (320). The extra 3 leaves room for the closing bytes. The index is remembered in
            // start_dest_idx so the next pass of the outer loop resumes at this column. A pair too
            // long even for an empty message is left out.
            if (initial_size + buffer.Length + source_buffer.Length + 3 >= MAX_MESSAGE_LENGTH)
            {
              if (this_written == 0)
              {
                Trace.LogError("Interconnect destination too long for one message in signal " + signal.Name);
                ++total_written;
                continue;
              }
              start_dest_idx = index;
              break;
            }
            ArrayOps.ByteAppend(ref buffer, source_buffer);
            ++this_written;
          }
        }
        ArrayOps.ByteAppend(ref message, "DS");
        // A signal whose values fit in one message keeps its plain name. Once a split happens,
        // start_dest_idx is already non-zero when the header is built, so every chunk is named with
        // the count of messages queued so far. The first chunk becomes "Name_0", the next
        // "Name_1", and so on.
        string theName = start_dest_idx != 0 ? $"{signal.Name}_{interconnectMessages.Count.ToString()}" : signal.Name;
        ArrayOps.ByteAppendSZ(ref message, theName);
        // The usage value is followed by this_written in three hex digits, so 12 pairs give 00C.
        ArrayOps.ByteAppend(ref message, string.Format("{0}{1:X3}", (int) signalUsageType, this_written));
        ArrayOps.ByteAppendSZ(ref message, originDevice);
        ArrayOps.ByteAppendSZ(ref message, originName);
        ArrayOps.ByteAppend(ref message, buffer);
        TSIProtocol.AddETX(ref message);
        Trace.TraceEvent("Sending Interconnect ->");
        Trace.WriteBytes(message);
        interconnectMessages.Add(message);
        // total_written counts the pairs sent so far and is compared against count. This is how
        // the outer loop knows every value has been emitted across the split messages.
        total_written += this_written;
        this_written = 0;
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return interconnectMessages;
  }

  /// <summary>
  /// Builds an OC message with the destination's device, output name with level, and raw control
  /// expression. Once ControlStyleName is null, the condition below reduces to skipping
  /// destinations that are not on *_DA, have no control style and run with
  /// Config.uploadDestinationDef off. Any one of those three being otherwise lets the message
  /// through.
  /// </summary>
  public byte[] UpdateResourceOutputControl(Destination dest)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (dest.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      if (!dest.ToString().Contains("*_DA") && dest.ControlStyleName == null && (dest.ControlStyleName != null || !Config.uploadDestinationDef))
        return tsiMessage;
      ArrayOps.ByteAppend(ref tsiMessage, "OC");
      string deviceName = "";
      string name = "";
      string level = "";
      Utils.ReadSwitcherRouterName(dest.DeviceOutput, ref deviceName, ref level, ref name);
      if (level != null && level != "")
        name = $"{name}[{level}]";
      ArrayOps.ByteAppendSZ(ref tsiMessage, deviceName);
      ArrayOps.ByteAppendSZ(ref tsiMessage, name);
      ArrayOps.ByteAppendSZ(ref tsiMessage, dest.RawExpression);
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Resource Output Control ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds the address text shared by ZSRQ, SD, SC, SA and VS messages. It is the interface
  /// character, the port index in hex, the unit's serial number, then the section string, or the
  /// digit 1 for legacy device indexes 22 and 13. It returns an empty string when the unit is null,
  /// its port device or TSI system is missing, or the interface number is below 1.
  /// </summary>
  private string GenerateDisplayUnitPreamble(UMDDevice displayUnit, int section)
  {
    string preamble = "";
    try
    {
      if (displayUnit != null)
      {
        PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
        if (portDevice != null && portDevice.TSISystem != null)
        {
          StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = portDevice.GetStatusDeviceInfo();
          int interfaceDeviceIndex = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
          if (interfaceDeviceIndex >= 0)
          {
            char idChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
            int portAssignment;
            // Non-serial ports use port index 1 here, whereas the resource and GPI builders use 0
            // in the same case.
            if (portDevice.PortUsage.UseComm && portDevice.PrimaryCOMPort != null)
            {
              portAssignment = Convert.ToInt32(portDevice.PrimaryCOMPort.Substring(3)) - 1;
            }
            else
            {
              int num4 = 1;
              portAssignment = num4;
            }
            int index = portAssignment;
            string str2 = preamble + $"{((object) idChar).ToString()}{TSCTables.PortIndexList[index].ToString("X")}{displayUnit.SerialNumberOnTSI}";
            string str3 = statusDeviceInfo.LegacyDeviceIndex == 22 || statusDeviceInfo.LegacyDeviceIndex == 13 ? str2 + "1" : str2 + displayUnit.SectionString;
            preamble = str3;
          }
        }
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return preamble;
  }

  /// <summary>
  /// Writes the command letters, then the preamble text through ByteAppendSZ.
  /// </summary>
  private void DisplayUnitPreamble(
    ref byte[] s,
    string command,
    UMDDevice displayUnit,
    int section)
  {
    ArrayOps.ByteAppend(ref s, command);
    ArrayOps.ByteAppendSZ(ref s, this.GenerateDisplayUnitPreamble(displayUnit, section));
  }

  /// <summary>
  /// Builds the SD definition of one display-unit section: preamble, device index character,
  /// section start and width, name, and for large indexes the index itself. Nothing is sent for
  /// read-only units when read-only entries are off, or when the interface number is below 1. A
  /// port device without status device info throws before the preamble is written, so an empty
  /// array comes back.
  /// </summary>
  public byte[] UpdateDisplayUnit(
    UMDDevice displayUnit,
    bool removeDevice,
    bool sendAsScreenDevice)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (displayUnit.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
      if (Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1 < 0)
        return tsiMessage;
      StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = portDevice.deviceInfo as StatusDeviceTemplate.StatusDeviceInfo;
      if (statusDeviceInfo == null)
        throw new Exception("Exception! Status Device ID is null ");
      // A screen device is swapped for the status device stored under its DynamicDisplayID, unless
      // the caller asks to send it as a screen device.
      if (!sendAsScreenDevice && statusDeviceInfo.IsScreenDevice)
        statusDeviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDeviceInfo.DynamicDisplayID] as StatusDeviceTemplate.StatusDeviceInfo;
      if (statusDeviceInfo.LegacyDeviceIndex != 13)
        this.DisplayUnitPreamble(ref tsiMessage, "SD", displayUnit, displayUnit.Section);
      else
        this.DisplayUnitPreamble(ref tsiMessage, "SD", displayUnit, 1);
      byte deviceIndex;
      // Indexes 0 to 9 become the characters 0 to 9, and 10 to 35 become A to Z, so 12 is C.
      // Larger indexes send a slash and then repeat the index in two hex digits after the name, so
      // 40 gives / and later 28.
      if (statusDeviceInfo.TSIDeviceIndex < 10)
        deviceIndex = (byte) (48 /*0x30*/ + statusDeviceInfo.TSIDeviceIndex);
      else if (statusDeviceInfo.TSIDeviceIndex < 36)
        deviceIndex = (byte) (65 + statusDeviceInfo.TSIDeviceIndex - 10);
      else
        deviceIndex = 47;
      ArrayOps.ByteAppend(ref tsiMessage, deviceIndex);
      // Start and width take two hex digits each; start 3 and width 8 give 0308, and removing the
      // section sends 0300.
      ArrayOps.ByteAppend(ref tsiMessage, $"{displayUnit.SectionStart:X2}{(!removeDevice ? displayUnit.SectionWidth : 0):X2}");
      string name;
      if (sendAsScreenDevice)
        name = displayUnit.Name;
      else
        name = displayUnit.FormatStatusDeviceNameOnTSI(statusDeviceInfo.DeviceID);
      // Screen devices go out under the unit's own name. Otherwise the name is formatted from the
      // status device ID, with UMD~ in front when prefixes are on.
      ArrayOps.ByteAppendSZ(ref tsiMessage, (Config.AddStatusDevicePrefix ? this.outputNamespacePrefix[UMD_PREFIX] : "") + name);
      if (deviceIndex == 47)
        ArrayOps.ByteAppend(ref tsiMessage, $"{statusDeviceInfo.TSIDeviceIndex:X2}");
      if (Utils.False() && !Config.legacySdMsgFormat)
      {
        ArrayOps.ByteAppend(ref tsiMessage, $"{0:X4}");
        ArrayOps.ByteAppend(ref tsiMessage, $"{0:X4}");
      }
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Display Unit [section " + displayUnit.Section.ToString() + "] ->");
      Trace.WriteBytes(tsiMessage, Utils.WriteDebugOutput62(""));
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Same layout as UpdateDisplayUnit, with the unit's IP address in hex after the section fields.
  /// The preamble always uses the unit's own section, with no special case for legacy index 13.
  /// </summary>
  public byte[] UpdateDisplayUnitIP(
    UMDDevice displayUnit,
    bool removeDevice,
    IPAddress ip,
    bool sendAsScreenDevice)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (displayUnit.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
      if (Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1 < 0)
        return tsiMessage;
      this.DisplayUnitPreamble(ref tsiMessage, "SD", displayUnit, displayUnit.Section);
      StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = portDevice.deviceInfo as StatusDeviceTemplate.StatusDeviceInfo;
      if (statusDeviceInfo != null)
      {
        if (!sendAsScreenDevice && statusDeviceInfo.IsScreenDevice)
          statusDeviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDeviceInfo.DynamicDisplayID] as StatusDeviceTemplate.StatusDeviceInfo;
        byte deviceIndex;
        if (statusDeviceInfo.TSIDeviceIndex < 10)
          deviceIndex = (byte) (48 /*0x30*/ + statusDeviceInfo.TSIDeviceIndex);
        else if (statusDeviceInfo.TSIDeviceIndex < 36)
          deviceIndex = (byte) (65 + statusDeviceInfo.TSIDeviceIndex - 10);
        else
          deviceIndex = 47;
        ArrayOps.ByteAppend(ref tsiMessage, deviceIndex);
        ArrayOps.ByteAppend(ref tsiMessage, $"{displayUnit.SectionStart:X2}{(!removeDevice ? displayUnit.SectionWidth : 0):X2}");
        ArrayOps.ByteAppend(ref tsiMessage, ip.Hex);
        // A port suffix is added only when the address has a port. Without a primary-port override
        // it is sent only if it differs from the port usage's default; with an override any
        // non-empty port is sent. With a default of 5000, an address on port 5000 and no override
        // adds nothing.
        if (ip.HasPort())
        {
          if (!portDevice.OverridePrimaryIPPort)
          {
            if (!string.IsNullOrEmpty(ip.PortValue) && portDevice.PortUsage.DefaultPrimaryNetworkPort.ToString() != ip.PortValue)
              ArrayOps.ByteAppend(ref tsiMessage, ":" + ip.PortValueHex);
          }
          else if (!string.IsNullOrEmpty(ip.PortValue))
            ArrayOps.ByteAppend(ref tsiMessage, ":" + ip.PortValueHex);
        }
        string name;
        if (sendAsScreenDevice)
          name = displayUnit.Name;
        else
          name = displayUnit.FormatStatusDeviceNameOnTSI(statusDeviceInfo.DeviceID);
        ArrayOps.ByteAppendSZ(ref tsiMessage, (Config.AddStatusDevicePrefix ? this.outputNamespacePrefix[UMD_PREFIX] : "") + name);
        if (deviceIndex == 47)
          ArrayOps.ByteAppend(ref tsiMessage, $"{statusDeviceInfo.TSIDeviceIndex:X2}");
        TSIProtocol.AddETX(ref tsiMessage);
        Trace.TraceEvent("Sending Display Unit (w/IP) [section " + displayUnit.Section.ToString() + "] ->");
        Trace.WriteBytes(tsiMessage, Utils.WriteDebugOutput62(""));
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds an SC message carrying the display unit's raw expression, then the anchor and edit
  /// positions in four hex digits each, so 10 and 25 give 000A0019. Screen devices are always
  /// resolved through DynamicDisplayID here, and legacy index 13 is passed section 1.
  /// </summary>
  public byte[] UpdateDisplayUnitDeviceControl(
    UMDDevice displayUnit,
    StatusDeviceControlSelection statusSelection)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (displayUnit.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
      if (Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1 < 0)
        return tsiMessage;
      StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = portDevice.deviceInfo as StatusDeviceTemplate.StatusDeviceInfo;
      if (statusDeviceInfo != null)
      {
        if (statusDeviceInfo.IsScreenDevice)
          statusDeviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDeviceInfo.DynamicDisplayID] as StatusDeviceTemplate.StatusDeviceInfo;
        if (statusDeviceInfo.LegacyDeviceIndex != 13)
          this.DisplayUnitPreamble(ref tsiMessage, "SC", displayUnit, displayUnit.Section);
        else
          this.DisplayUnitPreamble(ref tsiMessage, "SC", displayUnit, 1);
        ArrayOps.ByteAppendSZ(ref tsiMessage, displayUnit.RawExpression);
        ArrayOps.ByteAppend(ref tsiMessage, $"{statusSelection.AnchorPosition:X4}{statusSelection.EditPosition:X4}");
        TSIProtocol.AddETX(ref tsiMessage);
        Trace.TraceEvent("Sending Display Unit Control [section " + displayUnit.Section.ToString() + "] ->");
        Trace.WriteBytes(tsiMessage, Utils.WriteDebugOutput62(""));
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds an SA message whose attribute field is fixed. The format gives 00, a 0, then four
  /// space-separated fields, the last one empty, so the text is 000 0 0 0 followed by a space.
  /// </summary>
  public byte[] UpdateDisplayUnitDeviceAttribute(UMDDevice displayUnit)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (displayUnit.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      PortDevice portDevice = PortDeviceList.GetPortDevice(displayUnit.PortName, PortDeviceType.UMD);
      if (Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1 < 0)
        return tsiMessage;
      StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = portDevice.deviceInfo as StatusDeviceTemplate.StatusDeviceInfo;
      if (statusDeviceInfo != null)
      {
        if (statusDeviceInfo.IsScreenDevice)
          statusDeviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDeviceInfo.DynamicDisplayID] as StatusDeviceTemplate.StatusDeviceInfo;
        if (statusDeviceInfo.LegacyDeviceIndex != 13)
          this.DisplayUnitPreamble(ref tsiMessage, "SA", displayUnit, displayUnit.Section);
        else
          this.DisplayUnitPreamble(ref tsiMessage, "SA", displayUnit, 1);
        ArrayOps.ByteAppendSZ(ref tsiMessage, string.Format("{0:X2}{1} {2} {3} {4} {5}", 0, 0, 0, 0, 0, ""));
        TSIProtocol.AddETX(ref tsiMessage);
        Trace.TraceEvent("Sending Display Unit Attribute [section " + displayUnit.Section.ToString() + "] ->");
        Trace.WriteBytes(tsiMessage, Utils.WriteDebugOutput62(""));
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Appends the command, interface character and port index in hex. The output address follows in
  /// three hex digits: device start minus port base plus the output's offset, so base 0, start 16
  /// and offset 3 give 013. Nothing is added when the interface number is below 1, and errors are
  /// logged without rethrowing.
  /// </summary>
  private void GPIOutputPreamble(
    ref byte[] s,
    string command,
    StatusIndicatorOutputs statusOutput,
    ParallelInterfaceDevice device)
  {
    try
    {
      int interfaceDeviceIndex = Convert.ToInt32(device.Port.TSISystem.InterfaceNumber) - 1;
      if (interfaceDeviceIndex < 0)
        return;
      char idChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
      int portAssignment;
      if (device.Port.PrimaryCOMPort != null)
      {
        portAssignment = Convert.ToInt32(device.Port.PrimaryCOMPort.Substring(3)) - 1;
      }
      else
      {
        int num4 = 0;
        portAssignment = num4;
      }
      int index = portAssignment;
      int baseAddress = Convert.ToInt32(device.Port.GPIBaseAddress);
      int startAddress = Convert.ToInt32(device.Address);
      int offsetAddress = Convert.ToInt32(statusOutput.Address);
      ArrayOps.ByteAppend(ref s, string.Format("{0}{1}{2:X}", command, idChar, TSCTables.PortIndexList[index]));
      ArrayOps.ByteAppendSZ(ref s, string.Format("{0:X3}", (startAddress - baseAddress + offsetAddress)));
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
  }

  /// <summary>
  /// Maps each parallel device type to its reserved code letter; 4212 and virtual GPI share S, and
  /// types not listed give the NUL character.
  /// </summary>
  private char GetReservedGPIOutputCode(ParallelInterfaceDeviceType Type)
  {
    switch (Type)
    {
      case ParallelInterfaceDeviceType.PARALLEL_4212:
      case ParallelInterfaceDeviceType.VIRTUAL_GPI:
        return 'S';
      case ParallelInterfaceDeviceType.PARALLEL_EMBER_PLUS:
        return 't';
      case ParallelInterfaceDeviceType.PARALLEL_GRASS_VALLEY_LDK:
        return 'u';
      case ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU:
        return 'v';
      case ParallelInterfaceDeviceType.PARALLEL_SMPTE_2110:
        return 'w';
      case ParallelInterfaceDeviceType.PARALLEL_FUTURE:
        return 'x';
      default:
        return char.MinValue;
    }
  }

  /// <summary>
  /// Builds the SD definition of one GPI output or RCP LED. A device other than 4211 or RCP with a
  /// zero reserved code raises a message box and an error-log entry, but the build goes on. Inside
  /// the try, any of these gives an empty array: a null output, a read-only output with read-only
  /// entries off, a missing device, port, TSI system or address mapper, or an interface number
  /// below 1.
  /// </summary>
  public byte[] UpdateGPIOutput(
    StatusIndicatorOutputs statusOutput,
    bool removeDevice,
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    byte[] tsiMessage = new byte[0];
    char commandCode = device.ReservedGPOcode;
    // The pointer offset, always sent as 00 before the size.
    int deviceIndex = 0;
    byte deviceIndexChar;
    int tsiDeviceIndex = -1;
    if (device.DeviceType != ParallelInterfaceDeviceType.PARALLEL_4211 && device.DeviceType != ParallelInterfaceDeviceType.RCP && Convert.ToInt32(device.ReservedGPOcode) == 0)
    {
      MessageBox.Show(string.Format("ZERO-LENGTH Reserved code in GPO"), "GPO upload error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      Utils.WriteErrorLog(string.Format("ZERO-LENGTH Reserved code in GPO addr={0} name={1} devname={2} devIPA={3} devAddr={4}, devType={5} devPN={6}", statusOutput.Address, statusOutput.DisplayedName, device.Name, device.ParallelIPAddress, device.Address, device.DeviceType, device.PortName), Utils.__FUNCTION__("UpdateGPIOutput"), Utils.__LINE__(1321), Utils.ErrorLogMode.FILE, true);
      Utils.Breakpoint();
    }
    Utils.WriteDebugOutput26(string.Format("{0} {1} [{2}] reserved=[0x{3:X}] ", Utils.__FUNCTION__("UpdateGPIOutput"), Utils.__LINE__(1328), statusOutput.Name, Convert.ToInt32(device.ReservedGPOcode)), true);
    try
    {
      if (statusOutput != null)
      {
        if (!statusOutput.ReadOnly || Config.TransmitReadOnlyEntries)
        {
          if (device != null && device.Port != null && device.Port.TSISystem != null && startPortAddress != null)
          {
            int interfaceDeviceIndex = Convert.ToInt32(device.Port.TSISystem.InterfaceNumber) - 1;
            if (interfaceDeviceIndex >= 0)
            {
              // Router ports, type 0 and RCP ports take their index from resource device info; all
              // others take it from status device info.
              if (device.Port.Type == PortDeviceType.ROUTER || device.Port.Type == 0 || device.Port.Type == PortDeviceType.RCP)
                tsiDeviceIndex = device.Port.GetResourceDeviceInfo().TSIDeviceIndex;
              else
                tsiDeviceIndex = device.Port.GetStatusDeviceInfo().TSIDeviceIndex;
              if (tsiDeviceIndex < 10)
                deviceIndexChar = (byte) (48 /*0x30*/ + tsiDeviceIndex);
              else if (tsiDeviceIndex < 36)
                deviceIndexChar = (byte) (65 + tsiDeviceIndex - 10);
              else
                deviceIndexChar = 47;
              // 4211, RCP and virtual GPI serial outputs use the shared preamble with a
              // three-digit address and a name prefixed GPI~ or RCP~. Size 8 with prefixes on
              // gives 0008GPI~Tally1 after the index character.
              if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_4211 || device.DeviceType == ParallelInterfaceDeviceType.RCP || device.Port.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
              {
                this.GPIOutputPreamble(ref tsiMessage, "SD", statusOutput, device);
                ArrayOps.ByteAppend(ref tsiMessage, deviceIndexChar);
                ArrayOps.ByteAppendSZ(ref tsiMessage, $"{deviceIndex:X2}{(!removeDevice ? Convert.ToInt32(statusOutput.Size) : 0):X2}{(Config.AddStatusDevicePrefix ? (device.DeviceType == ParallelInterfaceDeviceType.RCP ? this.outputNamespacePrefix[RCP_PREFIX] : this.outputNamespacePrefix[GPI_PREFIX]) : "") + statusOutput.Name}");
              }
              else
              {
                // The other types address the output by interface character, port ID character,
                // reserved code and a four-digit address (start minus base plus offset). The port
                // ID is the character 0 unless the port is a third-party GPI, whose ID comes from
                // gpiPortIdMapperTable.
                char interfaceChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
                int baseAddress = startPortAddress.GetBaseAddress(device.Port);
                int startAddress = Convert.ToInt32(device.Address);
                int offsetAddress = Convert.ToInt32(statusOutput.Address);
                int id = device.Port.PortUsage.DeviceIs3rdPartyGPI ? PortDeviceList.gpiPortIdMapperTable.Get(device.Port.TSIName, device.PortName) : 48 /*0x30*/;
                ArrayOps.ByteAppendSZ(ref tsiMessage, $"SD{interfaceChar}{(char) id}{commandCode}{startAddress - baseAddress + offsetAddress:X4}");
                StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = device.Port.GetStatusDeviceInfo();
                // A GPI output device ID redirects to that device's info. Its TCP or TSI index,
                // chosen by device.IsTCP, replaces the one found above.
                if (!string.IsNullOrEmpty(statusDeviceInfo.GPIOutputDeviceID))
                {
                  statusDeviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfoByGPIOutDevID(statusDeviceInfo.GPIOutputDeviceID);
                  tsiDeviceIndex = device.IsTCP ? statusDeviceInfo.TCPDeviceIndex : statusDeviceInfo.TSIDeviceIndex;
                  if (tsiDeviceIndex < 10)
                    deviceIndexChar = (byte) (48 /*0x30*/ + tsiDeviceIndex);
                  else if (tsiDeviceIndex < 36)
                    deviceIndexChar = (byte) (65 + tsiDeviceIndex - 10);
                  else
                    deviceIndexChar = 47;
                }
                else
                  Trace.LogError("No corresponding GPI Output Device ID was found for status device " + device.PortName + ". Check StatusDevice.dev file.");
                string name;
                // Three name forms. When prefixes are on, it is TXI~ plus the output name. When
                // the info asks for a port prefix, belongs to a screen device, or the port is
                // third-party GPI, it is Port::Device::Output. Otherwise it is the bare output
                // name.
                if (Config.AddStatusDevicePrefix)
                  name = this.outputNamespacePrefix[TXI_PREFIX] + statusOutput.Name;
                else if (statusDeviceInfo.UsePortPrefixInName || statusDeviceInfo.IsAssociatedWithScreenDevice || statusDeviceInfo.Port.DeviceIs3rdPartyGPI)
                  name = device.PortName + "::" + device.Name + "::" + statusOutput.Name;
                else
                  name = statusOutput.Name;
                ArrayOps.ByteAppend(ref tsiMessage, deviceIndexChar);
                ArrayOps.ByteAppendSZ(ref tsiMessage, $"{deviceIndex:X2}{(!removeDevice ? Convert.ToInt32(statusOutput.Size) : 0):X2}{name}");
              }
              // The appended index uses tsiDeviceIndex, which the GPI output device lookup above
              // may have replaced with the TCP or TSI index of another device.
              if (deviceIndexChar == 47)
                ArrayOps.ByteAppend(ref tsiMessage, $"{tsiDeviceIndex:X2}");
              Utils.WriteDebugOutput50(string.Format("{0}-{1}", Utils.__FUNCTION__("UpdateGPIOutput"), Utils.__LINE__(1487)), "", "", true);
              // Modbus devices add their device address in four hex digits after the name, so
              // address 17 gives 0011.
              if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII || device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU)
              {
                int devaddr = Convert.ToInt32(device.DeviceAddress);
                ArrayOps.ByteAppend(ref tsiMessage, $"{devaddr:X4}");
              }
              TSIProtocol.AddETX(ref tsiMessage);
              // The finished bytes are decoded as UTF-8 only for the debug log line.
              string stringInternal = Encoding.UTF8.GetString(tsiMessage, 0, tsiMessage.Length);
              Utils.WriteDebugOutput26(string.Format("{0} {1} {2} ", Utils.__FUNCTION__("UpdateGPIOutput"), Utils.__LINE__(1501), stringInternal), true);
              Trace.TraceEvent("Sending GPI Output/RCP LED define ->");
              Trace.WriteBytes(tsiMessage, Utils.WriteDebugOutput62(""));
            }
          }
        }
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds the SC message that gives a GPI output its control expression. 4212 devices, virtual
  /// GPI over TCP/IP and types accepted by PortDevice.isParallelInterfaceDeviceType use the
  /// four-digit addressed header and two zero position fields. Others use the shared three-digit
  /// preamble and end with FFFFFFFF, since X2 still prints all four digits of 65535. The same gates
  /// as UpdateGPIOutput give an empty array.
  /// </summary>
  public byte[] UpdateGPIOutputControl(
    StatusIndicatorOutputs statusOutput,
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    byte[] tsiMessage = new byte[0];
    char commandCode = device.ReservedGPOcode;
    if (device.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
      Utils.WriteDebugOutput26(string.Format("{0} {1} {2} (vgpo found) ", Utils.__FUNCTION__("UpdateGPIOutputControl"), Utils.__LINE__(1534), device.Name), true);
    else
      Utils.WriteDebugOutput26(string.Format("{0} {1} {2} ", Utils.__FUNCTION__("UpdateGPIOutputControl"), Utils.__LINE__(1536), device.Name), true);
    try
    {
      if (statusOutput != null)
      {
        if (!statusOutput.ReadOnly || Config.TransmitReadOnlyEntries)
        {
          if (device != null && device.Port != null && device.Port.TSISystem != null && startPortAddress != null)
          {
            int interfaceDeviceIndex = Convert.ToInt32(device.Port.TSISystem.InterfaceNumber) - 1;
            if (interfaceDeviceIndex >= 0)
            {
              if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_4212 || device.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || PortDevice.isParallelInterfaceDeviceType(device.DeviceType))
              {
                char interfaceChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
                int baseAddress = startPortAddress.GetBaseAddress(device.Port);
                int startAddress = Convert.ToInt32(device.Address);
                int offsetAddress = Convert.ToInt32(statusOutput.Address);
                int id = device.Port.PortUsage.DeviceIs3rdPartyGPI ? PortDeviceList.gpiPortIdMapperTable.Get(device.Port.TSIName, device.PortName) : 48 /*0x30*/;
                ArrayOps.ByteAppendSZ(ref tsiMessage, $"SC{interfaceChar}{(char) id}{commandCode}{startAddress - baseAddress + offsetAddress:X4}");
                Utils.WriteDebugOutput26(string.Format("{0} {1} {2} I={3} P={4} addr={5} reserved={6}", Utils.__FUNCTION__("UpdateGPIOutputControl"), Utils.__LINE__(1578), device.Name, interfaceChar, id, commandCode, (startAddress - baseAddress + offsetAddress)), true);
                ArrayOps.ByteAppendSZ(ref tsiMessage, statusOutput.RawExpression);
                ArrayOps.ByteAppend(ref tsiMessage, $"{0:X4}{0:X4}");
              }
              else
              {
                this.GPIOutputPreamble(ref tsiMessage, "SC", statusOutput, device);
                ArrayOps.ByteAppendSZ(ref tsiMessage, statusOutput.RawExpression);
                ArrayOps.ByteAppend(ref tsiMessage, $"{ushort.MaxValue:X2}{ushort.MaxValue:X2}");
              }
              TSIProtocol.AddETX(ref tsiMessage);
              Trace.TraceEvent("Sending GPI Out control ->");
              Trace.WriteBytes(tsiMessage, Utils.WriteDebugOutput62(""));
            }
          }
        }
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Ember+ and the five wrappers after it pass true, so without prefixes the device is named
  /// PortName::Name. The 4212 wrapper below passes false and sends the bare name.
  /// </summary>
  public byte[] UpdateParallelEmberPlusDevice(
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    return this.UpdateParallelDevice(device, startPortAddress, true);
  }

  public byte[] UpdateParallelGrassValleyLDKDevice(
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    return this.UpdateParallelDevice(device, startPortAddress, true);
  }

  public byte[] UpdateParallelModbusRtuDevice(
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    return this.UpdateParallelDevice(device, startPortAddress, true);
  }

  public byte[] UpdateParallelModbusAsciiDevice(
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    return this.UpdateParallelDevice(device, startPortAddress, true);
  }

  public byte[] UpdateParallelSmpte2110Device(
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    return this.UpdateParallelDevice(device, startPortAddress, true);
  }

  public byte[] UpdateParallelFutureDevice(
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    return this.UpdateParallelDevice(device, startPortAddress, true);
  }

  public byte[] UpdateParallel4212Device(
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress)
  {
    return this.UpdateParallelDevice(device, startPortAddress, false);
  }

  /// <summary>
  /// Builds the SD definition of a whole parallel device. It holds the addressed header with the
  /// device's start minus the port base, the index character, pointer 00, the I/O count, the IP in
  /// hex with its port, the name, then optional trailing fields. Read-only devices with read-only
  /// entries off give an empty array.
  /// </summary>
  public byte[] UpdateParallelDevice(
    ParallelInterfaceDevice device,
    PortAddressMapper startPortAddress,
    bool gpi3rdParty = false)
  {
    byte[] tsiMessage = new byte[0];
    char commandCode = device.ReservedDeviceCode;
    try
    {
      if (device.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      PortDevice port = device.Port;
      int baseAddress = startPortAddress.GetBaseAddress(port);
      int startAddress = Convert.ToInt32(device.Address);
      int interfaceDeviceIndex = Convert.ToInt32(port.TSISystem.InterfaceNumber) - 1;
      if (interfaceDeviceIndex >= 0)
      {
        StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = port.GetStatusDeviceInfo();
        // TCP devices use the status device's TCP index, others its TSI index; the character is
        // then chosen as in the other builders.
        int deviceIndex = device.IsTCP ? statusDeviceInfo.TCPDeviceIndex : statusDeviceInfo.TSIDeviceIndex;
        byte deviceIndexChar;
        if (deviceIndex < 10)
          deviceIndexChar = (byte) (48 /*0x30*/ + deviceIndex);
        else if (deviceIndex < 36)
          deviceIndexChar = (byte) (65 + deviceIndex - 10);
        else
          deviceIndexChar = 47;
        char interfaceChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
        string name;
        if (Config.AddStatusDevicePrefix)
          name = this.outputNamespacePrefix[TXI_PREFIX] + device.Name;
        else if (gpi3rdParty)
          name = device.PortName + "::" + device.Name;
        else
          name = device.Name;
        int id = device.Port.PortUsage.DeviceIs3rdPartyGPI ? PortDeviceList.gpiPortIdMapperTable.Get(device.Port.TSIName, device.PortName) : 48 /*0x30*/;
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"SD{interfaceChar}{(char) id}{commandCode}{startAddress - baseAddress:X4}");
        IPAddress ip;
        // A port of "0" means the address is built without a port.
        if (device.ParallelIPPort == "0")
        {
          ip = new IPAddress(device.ParallelIPAddress);
        }
        else
        {
          ip = new IPAddress(device.ParallelIPAddress, device.ParallelIPPort);
        }
        ArrayOps.ByteAppend(ref tsiMessage, deviceIndexChar);
        int num6 = Convert.ToInt32(device.Size);
        // Sizes above 255 are sent as 128, so 300 gives 80 and 64 gives 40 in the two-digit count.
        int maxIOCount = num6 > byte.MaxValue ? 128 /*0x80*/ : num6;
        int pointerOffset = 0;
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"{pointerOffset:X2}{maxIOCount:X2}{ip.HexWithPort}{name}");
        if (deviceIndexChar == 47)
          ArrayOps.ByteAppend(ref tsiMessage, $"{deviceIndex:X2}");
        // Modbus devices add their address in four hex digits; other devices add 0000 unless the
        // legacy SD format is set. Outside the legacy format, an active flag of 0001 or 0000
        // follows when the interface's firmware reports GPIO enable support.
        if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII || device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU)
        {
          int devaddr = Convert.ToInt32(device.DeviceAddress);
          ArrayOps.ByteAppend(ref tsiMessage, $"{devaddr:X4}");
        }
        else if (!Config.legacySdMsgFormat)
          ArrayOps.ByteAppend(ref tsiMessage, $"{0:X4}");
        if (!Config.legacySdMsgFormat)
        {
          Utils.WriteDebugOutput50(string.Format("{0}-{1} (calling GpioDeviceEnableSupport) ", Utils.__FUNCTION__("UpdateParallelDevice"), Utils.__LINE__(1790)), "", "", true);
          if (frmTallySystem.TsiFirmware.GpioDeviceEnableSupport(device.Port.TSISystem.IPAddress, frmTallySystem.mainFormControl))
            ArrayOps.ByteAppend(ref tsiMessage, $"{(device.IsActive ? 1 : 0):X4}");
        }
        TSIProtocol.AddETX(ref tsiMessage);
      }
      Trace.TraceEvent("Sending 4212 device definition ->");
      Trace.WriteBytes(tsiMessage, Utils.WriteDebugOutput62(""));
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds the SD definition of one virtual GPI device. The reserved code is shifted by deviceIdx,
  /// so code S with index 2 becomes U. The port is always PortIndexList entry 1, the pointer and
  /// count are 00 and 01, and the IP is sent without a port.
  /// </summary>
  public byte[] UpdateVirtualGPIDevice(
    ParallelInterfaceDevice device,
    int deviceIdx,
    PortAddressMapper startPortAddress)
  {
    byte[] tsiMessage = new byte[0];
    char commandCode = device.ReservedDeviceCode;
    try
    {
      if (device.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      PortDevice port = device.Port;
      int baseAddress = startPortAddress.GetBaseAddress(port);
      int startAddress = Convert.ToInt32(device.Address);
      int interfaceDeviceIndex = Convert.ToInt32(port.TSISystem.InterfaceNumber) - 1;
      if (interfaceDeviceIndex >= 0)
      {
        StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = port.GetStatusDeviceInfo();
        byte deviceIndex;
        if (statusDeviceInfo.TSIDeviceIndex < 10)
          deviceIndex = (byte) (48 /*0x30*/ + statusDeviceInfo.TSIDeviceIndex);
        else if (statusDeviceInfo.TSIDeviceIndex < 36)
          deviceIndex = (byte) (65 + statusDeviceInfo.TSIDeviceIndex - 10);
        else
          deviceIndex = 47;
        char interfaceChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
        int index = 1;
        char ch1 = (char) (commandCode + (uint) deviceIdx);
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"SD{interfaceChar}{TSCTables.PortIndexList[index]:X}{ch1}{startAddress - baseAddress:X4}");
        IPAddress ip = new IPAddress(device.ParallelIPAddress);
        ArrayOps.ByteAppend(ref tsiMessage, deviceIndex);
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"{0:X2}{1:X2}{ip.Hex}{((Config.AddStatusDevicePrefix ? this.outputNamespacePrefix[TXI_PREFIX] : "") + device.Name)}");
        if (deviceIndex == 47)
          ArrayOps.ByteAppend(ref tsiMessage, $"{statusDeviceInfo.TSIDeviceIndex:X2}");
        TSIProtocol.AddETX(ref tsiMessage);
        string stringInternal = Encoding.UTF8.GetString(tsiMessage, 0, tsiMessage.Length);
        Utils.WriteDebugOutput26(string.Format("{0} {1} {2} ", Utils.__FUNCTION__("UpdateVirtualGPIDevice"), Utils.__LINE__(1904), stringInternal), true);
      }
      Trace.TraceEvent("Sending Virtual GPI device definition ->");
      Trace.WriteBytes(tsiMessage, Utils.WriteDebugOutput62(""));
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds a VS message that sets a status device variable. It holds the variable name and value,
  /// then the interface character, S and the formatted device name, then the display preamble. It
  /// returns empty for read-only units with read-only entries off, or when the unit has no port or
  /// TSI system.
  /// </summary>
  private byte[] BuildStaticVariableRequest(
    UMDDevice umd,
    string variableName,
    string value)
  {
    char commandCode = 'S';
    byte[] tsiMessage = new byte[0];
    try
    {
      if (umd.ReadOnly && !Config.TransmitReadOnlyEntries || umd.Port == null || umd.Port.TSISystem == null)
        return tsiMessage;
      int index = Convert.ToInt32(umd.Port.TSISystem.InterfaceNumber) - 1;
      char interfaceChar = TSCTables.InterfaceIDList[index];
      ArrayOps.ByteAppend(ref tsiMessage, "VS");
      ArrayOps.ByteAppendSZ(ref tsiMessage, variableName);
      ArrayOps.ByteAppendSZ(ref tsiMessage, value);
      StatusDeviceTemplate.StatusDeviceInfo statusDeviceInfo = umd.Port.deviceInfo as StatusDeviceTemplate.StatusDeviceInfo;
      if (statusDeviceInfo == null)
        return tsiMessage;
      if (statusDeviceInfo.IsScreenDevice)
        statusDeviceInfo = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()[statusDeviceInfo.DynamicDisplayID] as StatusDeviceTemplate.StatusDeviceInfo;
      string name = umd.FormatStatusDeviceNameOnTSI(statusDeviceInfo.DeviceID);
      ArrayOps.ByteAppendSZ(ref tsiMessage, $"{interfaceChar}{commandCode}{(Config.AddStatusDevicePrefix ? this.outputNamespacePrefix[UMD_PREFIX] : "") + name}");
      ArrayOps.ByteAppendSZ(ref tsiMessage, this.GenerateDisplayUnitPreamble(umd, umd.Section));
      TSIProtocol.AddETX(ref tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Sends the unit's ControlOverride as the value of the __TEXT variable.
  /// </summary>
  public byte[] UpdateStatusDeviceOverride(UMDDevice umd)
  {
    byte[] staticVariableRequest = this.BuildStaticVariableRequest(umd, "__TEXT", umd.ControlOverride);
    Trace.TraceEvent("Sending Status Device __TEXT override ->");
    Trace.WriteBytes(staticVariableRequest);
    return staticVariableRequest;
  }

  /// <summary>
  /// Passes the name and value through unchanged and traces the result.
  /// </summary>
  public byte[] UpdateStatusDeviceStaticVariable(
    UMDDevice umd,
    string variableName,
    string value)
  {
    byte[] staticVariableRequest = this.BuildStaticVariableRequest(umd, variableName, value);
    Trace.TraceEvent("Sending Status Device Static Variable ->");
    Trace.WriteBytes(staticVariableRequest);
    return staticVariableRequest;
  }

  /// <summary>
  /// Builds a DS message naming the destination with no source: the usage digit, 000 and an empty
  /// field. Program maps to SIGNAL_ONAIR, preset to SIGNAL_NEXTAIR, and every other index to
  /// SIGNAL_NORMAL.
  /// </summary>
  public byte[] ClearTallyDestination(
    Destination dest,
    TallyTypeIndex tallyTypeIndex)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (dest.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      ArrayOps.ByteAppend(ref tsiMessage, "DS");
      ArrayOps.ByteAppendSZ(ref tsiMessage, dest.Name);
      SignalUsageType signalUsageType = SignalUsageType.SIGNAL_NORMAL;
      if (tallyTypeIndex == TallyTypeIndex.PROGRAM_IDX)
        signalUsageType = SignalUsageType.SIGNAL_ONAIR;
      else if (tallyTypeIndex == TallyTypeIndex.PRESET_IDX)
        signalUsageType = SignalUsageType.SIGNAL_NEXTAIR;
      ArrayOps.ByteAppendSZ(ref tsiMessage, $"{((int) signalUsageType).ToString()}000");
      ArrayOps.ByteAppendSZ(ref tsiMessage, "");
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Clear Tally Destination ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds a DS message tying signalName to a destination's output. With a null destination it
  /// produces the same empty form as ClearTallyDestination.
  /// </summary>
  public byte[] UpdateTallyDestination(
    Destination dest,
    string signalName,
    TallyTypeIndex tallyTypeIndex)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (dest != null && dest.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      ArrayOps.ByteAppend(ref tsiMessage, "DS");
      ArrayOps.ByteAppendSZ(ref tsiMessage, signalName);
      SignalUsageType signalUsageType = SignalUsageType.SIGNAL_NORMAL;
      if (tallyTypeIndex == TallyTypeIndex.PROGRAM_IDX)
        signalUsageType = SignalUsageType.SIGNAL_ONAIR;
      else if (tallyTypeIndex == TallyTypeIndex.PRESET_IDX)
        signalUsageType = SignalUsageType.SIGNAL_NEXTAIR;
      // A read-only destination, when read-only entries are not transmitted, yields an empty
      // message.
      if (dest != null)
      {
        if (!dest.ReadOnly || Config.TransmitReadOnlyEntries)
        {
          // IOSpec splits DeviceOutput. The resource device follows the usage digit and 000, and
          // the output goes in its own field with any level in brackets.
          IOSpec ioSpec = new IOSpec(dest.DeviceOutput);
          string io = ioSpec.IO;
          if (!string.IsNullOrEmpty(ioSpec.Level))
            io = $"{io}[{ioSpec.Level}]";
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"{((int) signalUsageType).ToString()}000{ioSpec.ResourceDevice}");
          ArrayOps.ByteAppendSZ(ref tsiMessage, io);
          TSIProtocol.AddETX(ref tsiMessage);
        }
      }
      else
      {
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"{((int) signalUsageType).ToString()}000");
        ArrayOps.ByteAppendSZ(ref tsiMessage, "");
        TSIProtocol.AddETX(ref tsiMessage);
      }
      Trace.TraceEvent("Sending Tally Destination ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// TAN, the interface character and the area index in two lowercase hex digits (area 10 gives
  /// 0a), then the name and alias. An interface number below 1 gives an empty array; this builder
  /// has no read-only check.
  /// </summary>
  public byte[] UpdateTallyAreaName(
    TSISystem tsiSystem,
    int tallyAreaIdx,
    TallyArea tallyArea)
  {
    int index = Convert.ToInt32(tsiSystem.InterfaceNumber) - 1;
    byte[] tsiMessage = new byte[0];
    if (index >= 0)
    {
      char interfaceChar = TSCTables.InterfaceIDList[index];
      ArrayOps.ByteAppend(ref tsiMessage, $"TAN{interfaceChar}{tallyAreaIdx:x2}");
      ArrayOps.ByteAppendSZ(ref tsiMessage, $"{tallyArea.Name}");
      ArrayOps.ByteAppendSZ(ref tsiMessage, $"{tallyArea.AliasName}");
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Tally Area Name ->");
      Trace.WriteBytes(tsiMessage);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds the TA message listing a tally area's destinations for one tally type. tallyTypeIdx is
  /// 1-based into _entryTable, so type 1 reads entry 0; with clearFlag the list is emptied and the
  /// type sent as 0. A null area without clearFlag, or a read-only entry with read-only entries
  /// off, yields an empty array.
  /// </summary>
  public byte[] UpdateTallyArea(
    TSISystem tsiSystem,
    int tallyAreaIdx,
    int tallyTypeIdx,
    TallyArea tallyArea,
    bool clearFlag)
  {
    byte[] tsiMessage = new byte[0];
    List<Destination> destinationList = null;
    try
    {
      if (tallyArea != null)
      {
        TallyAreaEntry tallyAreaEntry = tallyArea._entryTable[tallyTypeIdx - 1];
        if (!tallyAreaEntry.ReadOnly || Config.TransmitReadOnlyEntries)
        {
          if (clearFlag)
          {
            destinationList = new List<Destination>();
            tallyTypeIdx = 0;
          }
          else
            destinationList = tallyAreaEntry._destinationList;
        }
      }
      else if (clearFlag)
      {
        destinationList = new List<Destination>();
        tallyTypeIdx = 0;
      }
      if (destinationList != null)
      {
        int index = Convert.ToInt32(tsiSystem.InterfaceNumber) - 1;
        if (index >= 0)
        {
          char interfaceChar = TSCTables.InterfaceIDList[index];
          int total_dest = 0;
          foreach (Destination destination in destinationList)
          {
            if (destination != null)
              ++total_dest;
          }
          // Area, type and destination count each take two lowercase hex digits, counting only
          // non-null destinations. Area 3, type 1 with two destinations gives 030102, followed by
          // one field per destination.
          ArrayOps.ByteAppend(ref tsiMessage, $"TA{interfaceChar}{tallyAreaIdx:x2}{tallyTypeIdx:x2}{total_dest:x2}");
          foreach (Destination destination in destinationList)
          {
            if (destination != null)
              ArrayOps.ByteAppendSZ(ref tsiMessage, destination.DeviceOutput);
          }
          TSIProtocol.AddETX(ref tsiMessage);
          Trace.TraceEvent("Sending Tally Area ->");
          Trace.WriteBytes(tsiMessage);
        }
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// VC message: the variable name, then its expression. It is skipped for read-only variables
  /// unless read-only entries are sent.
  /// </summary>
  public byte[] UpdateGlobalExpressions(GlobalExpression variable)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (variable.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      ArrayOps.ByteAppend(ref tsiMessage, "VC");
      ArrayOps.ByteAppendSZ(ref tsiMessage, variable.Name);
      ArrayOps.ByteAppendSZ(ref tsiMessage, variable.Expression);
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Variable Control ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Same VC layout as UpdateGlobalExpressions, but it is built only when
  /// Config.TransmitReadOnlyEntries is on, whatever the variable's own state.
  /// </summary>
  public byte[] UpdateLcpVariables(LCPVariable variable)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (!Config.TransmitReadOnlyEntries)
        return tsiMessage;
      ArrayOps.ByteAppend(ref tsiMessage, "VC");
      ArrayOps.ByteAppendSZ(ref tsiMessage, variable.Name);
      ArrayOps.ByteAppendSZ(ref tsiMessage, variable.Expression);
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending LCP Variable ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds a PRR message with a router's properties: the version digit chosen by enableC, the
  /// delete flag and the router name. Five single digits follow: short and long redirect style,
  /// then the create-inputs, create-outputs and non-volatile crosspoint flags. With enableC, a 1,
  /// the input and output sizes, the levels text and a NUL come after them.
  /// </summary>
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
    Utils.WriteDebugOutput33("", Utils.__FUNCTION__("UpdatePropertiesRouter"), Utils.__LINE__(2425), true);
    try
    {
      if (routerPort.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      ArrayOps.ByteAppend(ref tsiMessage, $"PRR{(enableC ? PROPERTIES_MESSAGE_VER : PROPERTIES_MESSAGE_PREV_VER).ToString()}{(delete ? "1" : "0")}");
      ArrayOps.ByteAppendSZ(ref tsiMessage, routerPort.Name);
      RedirectItemStyle shortNameRedirectStyle = RedirectItemStyle.NONE;
      RedirectItemStyle longNameRedirectStyle = RedirectItemStyle.NONE;
      // For the DA device, Config.CreateAllSourceOverride forces both create flags on, whatever
      // was passed.
      if (routerPort.Name == Session.DADeviceName && Config.CreateAllSourceOverride)
        createsAllInputs = createsAllOutputs = true;
      // enableS selects the short-name redirect and enableL the long-name one, each independently
      // of the other.
      if (!(enableS | enableL))
      {
        shortNameRedirectStyle = RedirectItemStyle.NONE;
        longNameRedirectStyle = RedirectItemStyle.NONE;
      }
      else if (enableS & enableL)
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
        Utils.WriteDebugOutput33("", Utils.__FUNCTION__("UpdatePropertiesRouter"), Utils.__LINE__(2473), true);
        // Sizes are parsed from text and written in four lowercase hex digits, so 64 and 32 give
        // 00400020.
        ArrayOps.ByteAppend(ref tsiMessage, $"{(int) shortNameRedirectStyle}{(int) longNameRedirectStyle}{(createsAllInputs ? 1 : 0)}{(createsAllOutputs ? 1 : 0)}{(NonVolatileXpt ? 1 : 0)}{1}{Convert.ToInt32(RouterInputSize):x4}{Convert.ToInt32(RouterOutputSize):x4}{levels}\0");
      }
      else
      {
        Utils.WriteDebugOutput33("", Utils.__FUNCTION__("UpdatePropertiesRouter"), Utils.__LINE__(2484), true);
        ArrayOps.ByteAppend(ref tsiMessage, $"{(int) shortNameRedirectStyle}{(int) longNameRedirectStyle}{(createsAllInputs ? 1 : 0)}{(createsAllOutputs ? 1 : 0)}{(NonVolatileXpt ? 1 : 0)}");
      }
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Properties (Router) >");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds a PRI or PRO message with one input's or output's properties: rebuild digit, delete
  /// flag, device, name with level, short and long names, then redirect styles and a reentry flag.
  /// PRI or PRO follows item.IOType, and the reentry bit of the rebuild digit is set only for
  /// inputs.
  /// </summary>
  public byte[] UpdatePropertiesIO(
    ResourceItemIO item,
    ResourceItemType ioType,
    string deviceName,
    string level,
    bool delete)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      if (item.ReadOnly && !Config.TransmitReadOnlyEntries)
        return tsiMessage;
      RedirectItemStyle redirectStyle = ResourceItem.GetRedirectStyle(item.RedirectStyle);
      RedirectItemStyle shortNameRedirectStyle;
      RedirectItemStyle longNameRedirectStyle;
      int rebuild = 0;
      // NONE and UNKNOWN send no redirect, SHORT_NAME and LONG_NAME send one each, and any other
      // style sends both.
      if (redirectStyle == RedirectItemStyle.NONE || redirectStyle == RedirectItemStyle.UNKNOWN)
      {
        shortNameRedirectStyle = RedirectItemStyle.NONE;
        longNameRedirectStyle = RedirectItemStyle.NONE;
      }
      else if (redirectStyle == RedirectItemStyle.SHORT_NAME)
      {
        shortNameRedirectStyle = RedirectItemStyle.SHORT_NAME;
        longNameRedirectStyle = RedirectItemStyle.NONE;
      }
      else if (redirectStyle == RedirectItemStyle.LONG_NAME)
      {
        shortNameRedirectStyle = RedirectItemStyle.NONE;
        longNameRedirectStyle = RedirectItemStyle.LONG_NAME;
      }
      else
      {
        shortNameRedirectStyle = RedirectItemStyle.SHORT_NAME;
        longNameRedirectStyle = RedirectItemStyle.LONG_NAME;
      }
      if (item.RedirectModified)
        rebuild |= IO_PROP_REDIRECT;
      if (item.IOType == ResourceItemType.INPUT)
      {
        if (item.ReentryModified)
          rebuild |= IO_PROP_REENTRY;
        ArrayOps.ByteAppend(ref tsiMessage, "PRI");
      }
      else
        ArrayOps.ByteAppend(ref tsiMessage, "PRO");
      ArrayOps.ByteAppend(ref tsiMessage, $"{rebuild}{(delete ? "1" : "0")}");
      ArrayOps.ByteAppendSZ(ref tsiMessage, deviceName);
      string name = item.Name;
      if (!string.IsNullOrEmpty(level))
        name = $"{name}[{level}]";
      ArrayOps.ByteAppendSZ(ref tsiMessage, name);
      ArrayOps.ByteAppendSZ(ref tsiMessage, item.ShortName);
      ArrayOps.ByteAppendSZ(ref tsiMessage, item.LongName);
      // The reentry flag is 1 only when the item's input type is REENTRY.
      int reentry = 0;
      if (ResourceItem.GetInputType(item.InputType) == ItemInputType.REENTRY)
        reentry = 1;
      ArrayOps.ByteAppend(ref tsiMessage, $"{(int) shortNameRedirectStyle}{(int) longNameRedirectStyle}{reentry}");
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Properties (Inputs) ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds a PD message describing one port. It holds the interface character, the port character
  /// (InterfaceIDList at the 0-based portIndex) and the port name. Tagged entries IP1/IP2, SP1/SP2,
  /// PT1/PT2, PR0 and PC0 follow, each with its value. Tags are numbered by how many of that kind
  /// came before, so a port with only a secondary IP address labels it IP1.
  /// </summary>
  public byte[] UpdatePortDefinition(PortDevice pd, int portIndex)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      int index = Convert.ToInt32(pd.TSISystem.InterfaceNumber) - 1;
      if (index >= 0)
      {
        char iChar = TSCTables.InterfaceIDList[index];
        char pChar = TSCTables.InterfaceIDList[portIndex];
        ArrayOps.ByteAppend(ref tsiMessage, "PD");
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"{iChar}{pChar}{pd.Name}");
        int port = 0;
        if (pd.PortUsage.UseTCPIP)
        {
          ++port;
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"IP{port.ToString()}");
          ArrayOps.ByteAppendSZ(ref tsiMessage, pd.GetIPAddress1().Hex);
        }
        if (pd.PortUsage.UseSecondaryTCPIP)
        {
          ++port;
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"IP{port.ToString()}");
          ArrayOps.ByteAppendSZ(ref tsiMessage, pd.GetIPAddress2().Hex);
        }
        int uart = 0;
        if (pd.PortUsage.UseComm)
        {
          ++uart;
          string uartPort = pd.PrimaryCOMPort.Substring(3);
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"SP{uart.ToString()}");
          // A serial entry is the COM number, baud rate, first character of the parity, data bits
          // and stop bits, so COM2 at 9600 with parity Even, 8 and 1 gives 29600E81.
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"{uartPort}{pd.BaudRate}{pd.Parity[0]}{pd.DataBits}{pd.StopBits}");
        }
        if (pd.PortUsage.UseSecondaryComm)
        {
          ++uart;
          string uartSecondaryPort = pd.SecondaryCOMPort.Substring(3);
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"SP{uart.ToString()}");
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"{uartSecondaryPort}{pd.BaudRate}{pd.Parity[0]}{pd.DataBits}{pd.StopBits}");
        }
        int num6 = 0;
        if (pd.PortUsage.UseTCPIP)
        {
          ++num6;
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"PT{num6.ToString()}");
          ArrayOps.ByteAppendSZ(ref tsiMessage, pd.PrimaryIPPort);
        }
        if (pd.PortUsage.UseSecondaryTCPIP)
        {
          ++num6;
          ArrayOps.ByteAppendSZ(ref tsiMessage, $"PT{num6.ToString()}");
          ArrayOps.ByteAppendSZ(ref tsiMessage, pd.SecondaryIPPort);
        }
        int pcol = 0;
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"PR{pcol.ToString()}");
        ArrayOps.ByteAppendSZ(ref tsiMessage, pd.Protocol);
        int ptype = 0;
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"PC{ptype.ToString()}");
        string s;
        // The closing letter gives the port class: R for routers and type 0, D for UMD, G for
        // 4211, 4212 and RCP, and V for everything else.
        if (pd.Type == PortDeviceType.ROUTER || pd.Type == 0)
          s = "R";
        else if (pd.Type == PortDeviceType.UMD)
          s = "D";
        else if (pd.Type == PortDeviceType.PARALLEL_4211 || pd.Type == PortDeviceType.PARALLEL_4212 || pd.Type == PortDeviceType.RCP)
          s = "G";
        else
          s = "V";
        ArrayOps.ByteAppendSZ(ref tsiMessage, s);
        TSIProtocol.AddETX(ref tsiMessage);
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// DI, the interface character, then the current and new IP in hex; a null address is sent as
  /// 0.0.0.0. interfaceNumber is 1-based, and a value below 1 gives an empty array.
  /// </summary>
  public byte[] UpdateTCPIP(int interfaceNumber, IPAddress currentIP, IPAddress newIP)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      int index = interfaceNumber - 1;
      if (index >= 0)
      {
        char interfaceChar = TSCTables.InterfaceIDList[index];
        ArrayOps.ByteAppend(ref tsiMessage, "DI");
        ArrayOps.ByteAppend(ref tsiMessage, interfaceChar.ToString());
        IPAddress ipAddress1;
        if (currentIP == null)
          ipAddress1 = new IPAddress("0.0.0.0");
        else
          ipAddress1 = currentIP;
        IPAddress ipAddress2;
        if (newIP == null)
          ipAddress2 = new IPAddress("0.0.0.0");
        else
          ipAddress2 = newIP;
        ArrayOps.ByteAppend(ref tsiMessage, $"{ipAddress1.Hex}{ipAddress2.Hex}");
        TSIProtocol.AddETX(ref tsiMessage);
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds an XD message that carries text straight to a display unit. It holds the interface
  /// character, the port index in hex, the serial number and section, then the payload and a 0
  /// before ETX. A byte payload is added as that one byte; any other value is cast to string, and a
  /// value of another type throws and is caught.
  /// </summary>
  public byte[] UpdateDirectDisplay(UMDDevice umd, object text)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      int interfaceDeviceIndex = Convert.ToInt32(umd.Port.TSISystem.InterfaceNumber) - 1;
      if (interfaceDeviceIndex >= 0)
      {
        char interfaceChar = TSCTables.InterfaceIDList[interfaceDeviceIndex];
        int serialPortIndex;
        if (umd.Port.PortUsage.UseComm && umd.Port.PrimaryCOMPort != null)
        {
          serialPortIndex = Convert.ToInt32(umd.Port.PrimaryCOMPort.Substring(3)) - 1;
        }
        else
        {
          int num1 = 0;
          serialPortIndex = num1;
        }
        int index2 = serialPortIndex;
        ArrayOps.ByteAppend(ref tsiMessage, "XD");
        ArrayOps.ByteAppend(ref tsiMessage, $"{interfaceChar}{TSCTables.PortIndexList[index2]:X}");
        ArrayOps.ByteAppendSZ(ref tsiMessage, $"{((object) umd.SerialNumberOnTSI).ToString()}{umd.Section.ToString()}");
        if (text is byte)
          ArrayOps.ByteAppend(ref tsiMessage, (byte) text);
        else
          ArrayOps.ByteAppend(ref tsiMessage, (string) text);
        ArrayOps.ByteAppend(ref tsiMessage, 0);
      }
      // ETX is added outside the interface check, so an interface number below 1 yields the ETX
      // byte alone.
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Direct Display Device Message ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds one DT message listing each GPI port's code and GPIO device index. Under
  /// Config.LegacyGPIDTSpec the ports come from PortDeviceList.gpiPortDeviceList, otherwise from
  /// pdList. Third-party GPI ports get IDs from 103 upward in list order, stored on the port as
  /// Gpi3rdPartyId and written as one character (103 is g). TCP/IP ports use 12, written C, and
  /// serial ports use the COM number minus one in hex.
  /// </summary>
  public byte[] UpdateParallelPortDeviceType(List<PortDevice> pdList)
  {
    bool isValidDevice = false;
    byte[] tsiMessage = new byte[0];
    byte[] devices = new byte[0];
    try
    {
      char interfaceIdChar = ' ';
      List<PortDevice> parallelPortDeviceList = new List<PortDevice>();
      if (Config.LegacyGPIDTSpec)
      {
        foreach (PortDevice gpiPortDevice in PortDeviceList.gpiPortDeviceList)
          parallelPortDeviceList.Add(gpiPortDevice);
      }
      else if (pdList != null)
        parallelPortDeviceList = pdList;
      int _3RD_PARTY_TSI_GPI_ID = 103;
      foreach (PortDevice portDevice in parallelPortDeviceList)
      {
        if (portDevice.TSISystem != null && !string.IsNullOrEmpty(portDevice.TSISystem.InterfaceNumber))
        {
          int index = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
          interfaceIdChar = TSCTables.InterfaceIDList[index];
          int primaryPortIdx = -1;
          if (portDevice.PortUsage.DeviceIs3rdPartyGPI)
          {
            portDevice.Gpi3rdPartyId = _3RD_PARTY_TSI_GPI_ID;
            primaryPortIdx = _3RD_PARTY_TSI_GPI_ID++;
          }
          else if (portDevice.PortUsage.UseTCPIP)
          {
            primaryPortIdx = 12;
          }
          else if (portDevice.PortUsage.UseComm)
          {
            int num7 = 0;
            if (portDevice.PortUsage.UseComm && portDevice.PrimaryCOMPort != null)
              num7 = Convert.ToInt32(portDevice.PrimaryCOMPort.Substring(3)) - 1;
            primaryPortIdx = num7;
          }
          if (primaryPortIdx >= 0)
          {
            int deviceIdx;
            if (portDevice.Type == PortDeviceType.RCP)
            {
              // RCP ports take their index from the IMAGE_VIDEO_RCP_COM entry of the status device
              // table.
              deviceIdx = ((DeviceTemplateInfo) frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["IMAGE_VIDEO_RCP_COM"]).GPIODeviceIndex;
            }
            else if (portDevice.Type == PortDeviceType.PARALLEL_4212)
            {
              int gpi4212OnLanSessionCount = 0;
              foreach (Parallel4212Device port4212 in Tables.interfaceDevice4212List)
              {
                if (port4212.Port == portDevice && port4212.IsTCP)
                  ++gpi4212OnLanSessionCount;
              }
              // A 4212 port with at least one TCP entry for it in interfaceDevice4212List uses
              // index 5; otherwise it uses its template index.
              deviceIdx = gpi4212OnLanSessionCount <= 0 ? portDevice.deviceInfo.GPIODeviceIndex : 5;
            }
            else
              deviceIdx = portDevice.deviceInfo.GPIODeviceIndex;
            try
            {
              if (portDevice.PortUsage.DeviceIs3rdPartyGPI)
              {
                // Each entry is the port code and a four-digit index, so serial COM3 with index 7
                // gives 20007 and TCP/IP gives C0007. A negative index drops the entry, except on
                // 4212 ports, which fall back to 2.
                ArrayOps.ByteAppend(ref devices, $"{(char) primaryPortIdx}{deviceIdx:X4}");
              }
              else if (deviceIdx > -1)
              {
                ArrayOps.ByteAppend(ref devices, $"{primaryPortIdx:X}{deviceIdx:X4}");
              }
              else if (portDevice.Type == PortDeviceType.PARALLEL_4212)
              {
                deviceIdx = 2;
                ArrayOps.ByteAppend(ref devices, $"{primaryPortIdx:X}{deviceIdx:X4}");
              }
            }
            catch (Exception ex)
            {
              Trace.WriteException(ex);
              Utils.WriteErrorLog("String Format Error", Utils.__FUNCTION__("UpdateParallelPortDeviceType"), Utils.__LINE__(2950), Utils.ErrorLogMode.FILE, true);
            }
            // Any device that got a port code marks the message as valid, even if its entry was
            // dropped.
            isValidDevice = true;
          }
          else
            Utils.WriteErrorLog("Unkwnown primaryPortIdx", Utils.__FUNCTION__("UpdateParallelPortDeviceType"), Utils.__LINE__(2957), Utils.ErrorLogMode.FILE, true);
        }
      }
      // A 0 ends the device list. The message is returned only when at least one device qualified,
      // and its interface character is that of the last qualifying device.
      ArrayOps.ByteAppend(ref devices, 0);
      if (isValidDevice)
      {
        ArrayOps.ByteAppend(ref tsiMessage, "DT");
        ArrayOps.ByteAppend(ref tsiMessage, $"{interfaceIdChar}");
        ArrayOps.ByteAppend(ref tsiMessage, devices);
        TSIProtocol.AddETX(ref tsiMessage);
        Utils.WriteDebugOutput19(string.Format("{0} {1} {2}", Utils.__FUNCTION__("UpdateParallelPortDeviceType"), Utils.__LINE__(2970), Encoding.Default.GetString(tsiMessage)), true);
        Trace.TraceEvent("Sending Device Type Message ->");
        Trace.WriteBytes(tsiMessage);
      }
    }
    catch (Exception ex)
    {
      Utils.WriteErrorLog("Unkwnown Processing error", Utils.__FUNCTION__("UpdateParallelPortDeviceType"), Utils.__LINE__(2978), Utils.ErrorLogMode.FILE, true);
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Builds the DG message listing each GPI port's base address, with port codes worked out as in
  /// UpdateParallelPortDeviceType, so COM3 with base 256 gives 20100. Virtual GPI TCP/IP ports are
  /// included only when the interface firmware reports third-party GPI support. Third-party IDs
  /// restart at 103 on each call and are written back to Gpi3rdPartyId.
  /// </summary>
  public byte[] UpdateParallelPortBaseAddress(List<PortDevice> pdList)
  {
    int num = -1;
    bool isValidDevice = false;
    byte[] tsiMessage = new byte[0];
    byte[] devices = new byte[0];
    try
    {
      char interfaceIdChar = ' ';
      List<PortDevice> parallelPortDeviceList = new List<PortDevice>();
      if (Config.LegacyGPIDTSpec)
      {
        foreach (PortDevice gpiPortDevice in PortDeviceList.gpiPortDeviceList)
          parallelPortDeviceList.Add(gpiPortDevice);
      }
      else if (pdList != null)
        parallelPortDeviceList = pdList;
      int _3RD_PARTY_TSI_GPI_ID = 103;
      PortDeviceList.Gpi3rdPartyInConfiguration();
      foreach (PortDevice portDevice in parallelPortDeviceList)
      {
        if (portDevice.TSISystem != null && !string.IsNullOrEmpty(portDevice.TSISystem.InterfaceNumber) && (portDevice.Type != PortDeviceType.VIRTUAL_GPI_TCPIP || frmTallySystem.TsiFirmware.Gpi3rdPartySupport(portDevice.TSISystem.IPAddress, frmTallySystem.mainFormControl)))
        {
          int index = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
          interfaceIdChar = TSCTables.InterfaceIDList[index];
          int primaryPortIdx = -1;
          if (portDevice.PortUsage.DeviceIs3rdPartyGPI)
          {
            portDevice.Gpi3rdPartyId = _3RD_PARTY_TSI_GPI_ID;
            primaryPortIdx = _3RD_PARTY_TSI_GPI_ID++;
          }
          else if (portDevice.PortUsage.UseTCPIP)
          {
            primaryPortIdx = 12;
          }
          else if (portDevice.PortUsage.UseComm)
          {
            int num7 = 0;
            if (portDevice.PortUsage.UseComm && portDevice.PrimaryCOMPort != null)
              num7 = Convert.ToInt32(portDevice.PrimaryCOMPort.Substring(3)) - 1;
            primaryPortIdx = num7;
          }
          if (primaryPortIdx != -1)
          {
            num = Convert.ToInt32(portDevice.GPIBaseAddress);
            if (portDevice.PortUsage.DeviceIs3rdPartyGPI)
              ArrayOps.ByteAppend(ref devices, $"{(char) primaryPortIdx}{num:X4}");
            else
              ArrayOps.ByteAppend(ref devices, $"{primaryPortIdx:X}{num:X4}");
            Utils.WriteDebugOutput50(string.Format("{0}-{1} [{2}] ", Utils.__FUNCTION__("UpdateParallelPortBaseAddress"), Utils.__LINE__(3085), Encoding.ASCII.GetString(devices)), "", "", true);
            isValidDevice = true;
          }
        }
      }
      ArrayOps.ByteAppend(ref devices, 0);
      if (isValidDevice)
      {
        ArrayOps.ByteAppend(ref tsiMessage, "DG");
        ArrayOps.ByteAppend(ref tsiMessage, $"{interfaceIdChar}");
        ArrayOps.ByteAppend(ref tsiMessage, devices);
        TSIProtocol.AddETX(ref tsiMessage);
        Trace.TraceEvent("Sending Parallel Device Base Address Message ->");
        Trace.WriteBytes(tsiMessage);
      }
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Fixed queries: QY asks for the date, and QT, below, for the time.
  /// </summary>
  public byte[] QueryTSIDate()
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      ArrayOps.ByteAppend(ref tsiMessage, "QY");
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Query TSI Date ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  public byte[] QueryTSITime()
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      ArrayOps.ByteAppend(ref tsiMessage, "QT");
      TSIProtocol.AddETX(ref tsiMessage);
      Trace.TraceEvent("Sending Query TSI Time ->");
      Trace.WriteBytes(tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// YS and the mode in hex, then the year in four digits, month and day in two each, and the
  /// weekday, where Sunday is 1 and Saturday 7. Mode 10 is written A.
  /// </summary>
  public byte[] SetTSIDate(int mode, DateTime date)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      ArrayOps.ByteAppend(ref tsiMessage, "YS");
      ArrayOps.ByteAppend(ref tsiMessage, mode.ToString("X"));
      ArrayOps.ByteAppend(ref tsiMessage, $"{date.Year:d4}{date.Month:d2}{date.Day:d2}{((int) date.DayOfWeek + 1).ToString()}");
      TSIProtocol.AddETX(ref tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Nine spaces take the place of the eight date digits and the weekday.
  /// </summary>
  public byte[] SetTSIDate(int mode)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      ArrayOps.ByteAppend(ref tsiMessage, "YS");
      ArrayOps.ByteAppend(ref tsiMessage, mode.ToString("X"));
      ArrayOps.ByteAppend(ref tsiMessage, "         ");
      TSIProtocol.AddETX(ref tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// TS and the mode in hex, then hours, minutes, seconds and frames in two digits each, then the
  /// frame rate minus one. 10:05:30 frame 12 at 25 fps gives 1005301224.
  /// </summary>
  public byte[] SetTSITime(int mode, int hours, int mins, int secs, int frames, int fps)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      ArrayOps.ByteAppend(ref tsiMessage, "TS");
      ArrayOps.ByteAppend(ref tsiMessage, mode.ToString("X"));
      ArrayOps.ByteAppend(ref tsiMessage, $"{hours:d2}{mins:d2}{secs:d2}{frames:d2}{(fps - 1):d2}");
      TSIProtocol.AddETX(ref tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Eight spaces replace the time and frame digits, so only the rate, minus one, is set; 30 fps
  /// gives 29.
  /// </summary>
  public byte[] SetTSITime(int mode, int fps)
  {
    byte[] tsiMessage = new byte[0];
    try
    {
      ArrayOps.ByteAppend(ref tsiMessage, "TS");
      ArrayOps.ByteAppend(ref tsiMessage, mode.ToString("X"));
      ArrayOps.ByteAppend(ref tsiMessage, $"        {(fps - 1):d2}");
      TSIProtocol.AddETX(ref tsiMessage);
    }
    catch (Exception ex)
    {
      Trace.WriteException(ex);
    }
    return tsiMessage;
  }

  /// <summary>
  /// Named forms of the rebuild bits: redirect 1, reentry 2, and both together 3.
  /// </summary>
  private enum IOPropertiesInfo
  {
    NONE = 0,
    CONTAINS_REDIRECT = 1,
    CONTAINS_REENTRY = 2,
    CONTAINS_BOTH = 3,
    RESERVED = 4,
  }
}
