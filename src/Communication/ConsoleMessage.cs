/*
 * Decodes one raw console message into a ConsoleMessageStruct whose type tells which payload
 * struct sits in messageData. The first two bytes select the handler. ZR configuration imports are
 * applied to the main form's router tables right away and return an UNKNOWN result; SR yields a
 * device record, DI an interface address change and GR a GPI input status. Any other header, or a
 * failed field check, yields UNKNOWN with null data. Fields after the header are read in order
 * with the ByteOps single-byte and string readers.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Data;

namespace TallyConsoleApplication.Communication
{
    class ConsoleMessage
    {
        public ConsoleMessage()
        {

        }

        /// <summary>
        /// Parses incoming console message, returning the resultant message structure
        /// </summary>
        /// <param name="msg">raw device message received</param>
        /// <returns></returns>
        public static ConsoleMessageStruct ParseMessage(byte[] msg)
        {
            // Left at its default, so a path that never sets it, ZR included, returns UNKNOWN, the
            // first enum member, with null data.
            ConsoleMessageStruct result = new ConsoleMessageStruct();
            byte[] header = new byte[2];

            header[0] = ByteOps.GetByte(ref msg);
            header[1] = ByteOps.GetByte(ref msg);

            if (header[0] == 'Z' && header[1] == 'R')
            {
                //try to parse the rest of the header
                if (ByteOps.GetByte(ref msg) == 'C' && ByteOps.GetByte(ref msg) == 'F' && ByteOps.GetByte(ref msg) == 'G')
                {
                    // The byte after CFG selects append mode when it is 'I'; any other value
                    // passes false to ProcessRouterImportItem.
                    bool append = (ByteOps.GetByte(ref msg) == 'I');
                    byte[] ipAddress = ByteOps.GetString(ref msg);
                    byte[] jsonString = ByteOps.GetString(ref msg);


                    Utils.WriteDebugOutput34(String.Format("{0}:{1} ", System.Text.Encoding.ASCII.GetString(ipAddress), System.Text.Encoding.ASCII.GetString(jsonString)), Utils.__FUNCTION__(), Utils.__LINE__(), true);

                    try
                    {
                        // The JSON payload is decoded as ASCII. Any exception thrown while
                        // decoding or applying the import is traced below, and the message still
                        // returns UNKNOWN.
                        var rtrConfigImport = Newtonsoft.Json.JsonConvert.DeserializeObject<TELDEVIAConfigRead.TeldeviaRtrCfgImportMessage>(new string(System.Text.Encoding.ASCII.GetChars(jsonString)));

                        TopologyObject rRef = Tables.GetSwitcherRouterEntry(rtrConfigImport.resource_device.name);
                        // Set up once for the whole import, before any item is applied.
                        Session s = new Session(frmTallySystem.mainFormControl);
                        s.SetupSession();

                        foreach (TELDEVIAConfigRead.TeldeviaRtrCfgImportIO ioitem in rtrConfigImport.resource_device.ioitems)
                        {
                            frmTallySystem.mainFormControl.ProcessRouterImportItem(rRef, ioitem, append);
                            object src1 = frmTallySystem.mainFormControl.GetSourceCell(0, 11);
                            Utils.WriteDebugOutput34(String.Format("1stSrc={0} ", src1 == null ? "(value is null)" : src1.ToString()), Utils.__FUNCTION__(), Utils.__LINE__(), true);
                        }
                        Utils.Breakpoint();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteException(ex);                                
                    }
                }
            }
            else if (header[0] == 'S' && header[1] == 'R')
            {
                byte tsiID = ByteOps.GetByte(ref msg);
                byte portIndex = ByteOps.GetByte(ref msg);
                
                byte[] serialNumber = ByteOps.GetString(ref msg);
                byte[] displayName = ByteOps.GetString(ref msg);
                byte[] controlText = ByteOps.GetString(ref msg);

                String serialNum = Encoding.Default.GetString(serialNumber);
                String displayNm = Encoding.Default.GetString(displayName);
                String controlTxt = Encoding.Default.GetString(controlText);

                // The last character of the serial field is split off as the section, so an empty
                // field cannot be split and is rejected. Example: 1234B gives serial 1234 and
                // section B.
                if (serialNum.Length == 0)
                {
                    result.messageType = ConsoleMessageType.UNKNOWN;
                    result.messageData = null;
                    return result;
                }

                String section = serialNum.Substring(serialNum.Length - 1);
                serialNum = serialNum.Substring(0, serialNum.Length - 1);

                // The length must exceed four, so a name of exactly UMD~ is kept whole, while
                // UMD~CAM1 becomes CAM1.
                if (displayNm.Length > 4 && displayNm.Substring(0, 4) == "UMD~")
                {
                    //If the device is a routing card realname will have UMD appended and it has to be extracted
                    displayNm = displayNm.Substring(4);
                }

                UMDDeviceMsgStruct umdStruct = new UMDDeviceMsgStruct();
                umdStruct._tsiID = ((char)(tsiID)).ToString();

                // The port arrives as one character. A hex digit gives its value, so 'B' is 11.
                // Otherwise, if Utils accepts it as a third-party GPIO port, the raw byte value is
                // used; failing both, _portIdx stays 0.
                string portStr = ((char)(portIndex)).ToString();
                if (Utils.StringIsHex(portStr))
                    umdStruct._portIdx = Int32.Parse(((char)(portIndex)).ToString(), System.Globalization.NumberStyles.HexNumber);
                else if (Utils.StringIs3rdPartyGpioPort(portStr))
                    umdStruct._portIdx = Convert.ToInt32(portIndex);

                umdStruct._displayName = displayNm;
                umdStruct._section = section;
                umdStruct._serialNumber = serialNum;
                umdStruct._controlText = controlTxt;
                umdStruct._validDevice = true;
                result.messageType = ConsoleMessageType.SR;
                result.messageData = umdStruct;
            }
            else if (header[0] == 'D' && header[1] == 'I')
            {
                byte interfaceID = ByteOps.GetByte(ref msg);
                byte[] newIPAddress = ByteOps.GetString(ref msg);

                // Stays 0 when the ID is not in InterfaceIDList, so an unknown ID reports
                // interface 1.
                int interfaceIndex = 0;
                char interfaceIDValue = (char)interfaceID;
                for (int i = 0; i < TSCTables.InterfaceIDList.Length; i++)
                {
                    if (TSCTables.InterfaceIDList[i] == interfaceIDValue)
                    {
                        interfaceIndex = i;
                        break;
                    }
                }

                string newIPAddressStr = System.Text.Encoding.Default.GetString(newIPAddress);

                string currentIpAddressStr;
                string previousIpAddressStr;
                // The address field carries two addresses as 16 hex characters, the current one
                // first and the previous one at offset 8; if either part is short or not hex, the
                // message is UNKNOWN.
                if (!TryFormatIPAddress(newIPAddressStr, 0, out currentIpAddressStr) ||
                    !TryFormatIPAddress(newIPAddressStr, 8, out previousIpAddressStr))
                {
                    result.messageType = ConsoleMessageType.UNKNOWN;
                    result.messageData = null;
                    return result;
                }
                

                InterfaceDefinitionMsgStruct interfaceMsg = new InterfaceDefinitionMsgStruct();
                // Reported 1-based, so list position 0 becomes "1".
                interfaceMsg._interfaceNumber = (interfaceIndex + 1).ToString();
                interfaceMsg._ipNew = currentIpAddressStr;
                interfaceMsg._ipOld = previousIpAddressStr;

                result.messageType = ConsoleMessageType.DI;
                result.messageData = interfaceMsg;
            }
            else if (header[0] == 'G' && header[1] == 'R')
            {
                //response to a GI message with a G1 status.
                //rc.tsi_id, rc.port, rc.address, rc.legacy, rc.status
                byte tsiID = ByteOps.GetByte(ref msg);
                byte portIndex = ByteOps.GetByte(ref msg);

                byte[] address = ByteOps.GetString(ref msg);
                byte[] legacy = ByteOps.GetString(ref msg);
                byte[] status = ByteOps.GetString(ref msg);

                //passing the data on to a change port GPI msg struct

                String addressStr = System.Text.Encoding.Default.GetString(address);
                String statusStr = System.Text.Encoding.Default.GetString(status);
                int portInt;
                // The port must be a single hex digit character, and the address must be non-empty
                // because its last character is dropped below.
                if (addressStr.Length == 0 ||
                    !Int32.TryParse(((char)(portIndex)).ToString(), System.Globalization.NumberStyles.HexNumber, null, out portInt))
                {
                    result.messageType = ConsoleMessageType.UNKNOWN;
                    result.messageData = null;
                    return result;
                }
                addressStr = addressStr.Substring(0, addressStr.Length - 1);
                GPIInputMsgStruct gpiMsgStruct = new GPIInputMsgStruct();
                gpiMsgStruct._tsiID = ((char)(tsiID)).ToString();
                gpiMsgStruct._portIdx = portInt;
                gpiMsgStruct._inputAddress = addressStr;
                gpiMsgStruct._status = statusStr;

                result.messageType = ConsoleMessageType.GR;
                result.messageData = gpiMsgStruct;
            }
            else
            {
                result.messageType = ConsoleMessageType.UNKNOWN;
                result.messageData = null;
            }

            return result;
        }

        /// <summary>
        /// Reads four two-character hex pairs starting at offset and prints them as dotted decimal,
        /// so FF becomes 255. Returns false with ipAddress null if fewer than offset+8 characters
        /// exist or any pair is not hex.
        /// </summary>
        private static bool TryFormatIPAddress(string hexAddress, int offset, out string ipAddress)
        {
            ipAddress = null;
            if (hexAddress == null || hexAddress.Length < offset + 8)
                return false;

            short[] octets = new short[4];
            for (int i = 0; i < 4; i++)
            {
                if (!Int16.TryParse(hexAddress.Substring(offset + i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out octets[i]))
                    return false;
            }

            ipAddress = String.Format("{0}.{1}.{2}.{3}", octets[0], octets[1], octets[2], octets[3]);
            return true;
        }

        /// <summary>
        /// Console message UMD device message structure
        /// </summary>
        public struct UMDDeviceMsgStruct
        {
            // index "attributes" here (e.g. tsiID from ZRCFG message) are 0-based, even though TSI supports values which are 1-based
            public string _tsiID;                   // which TSI this message was sent from.  0-based.
            /// <summary>
            /// Hex digit value, raw byte value or 0, depending on the port character received.
            /// </summary>
            public int _portIdx;                    // port index
            public string _displayName;
            /// <summary>
            /// Last character of the received serial field.
            /// </summary>
            public string _section;
            public string _serialNumber;
            public string _controlText;
            public bool _validDevice;
        }

        /// <summary>
        /// Console message interface definition structure
        /// </summary>
        public struct InterfaceDefinitionMsgStruct
        {
            /// <summary>
            /// 1-based position of the interface ID in InterfaceIDList, as text.
            /// </summary>
            public string _interfaceNumber;
            public string _ipNew;
            public string _ipOld;
        }

        public struct GPIInputMsgStruct
        {
            public string _tsiID;            // which TSI this message was sent from
            public Int32 _portIdx;
            /// <summary>
            /// Received address with its last character removed.
            /// </summary>
            public string _inputAddress;
            public string _status;
        }

        /// <summary>
        /// Defines console message types
        /// </summary>
        public enum ConsoleMessageType
        {
            UNKNOWN,
            SR,
            GR,
            DI
        }

        /// <summary>
        /// Console message structure type
        /// </summary>
        public struct ConsoleMessageStruct
        {
            public ConsoleMessageType messageType;      // message type
            /// <summary>
            /// A boxed UMDDeviceMsgStruct for SR, GPIInputMsgStruct for GR,
            /// InterfaceDefinitionMsgStruct for DI, and null for UNKNOWN; callers cast according to
            /// messageType.
            /// </summary>
            public object messageData;                          // message data
        }
    }
}
