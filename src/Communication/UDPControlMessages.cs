/*
 * Builds the byte datagrams that find devices and change their settings, and returns them to the
 * caller, which does the sending. Each public method puts a new UDPProtocol in the shared static
 * _control, sets its header values, attaches text-encoded control and field data, and returns
 * Serialize(). The per-device setters all use the same test: if the TSIConfigureEntry has a MAC
 * address the device is addressed by MAC, otherwise by IP. That one choice sets both the address
 * bitmap given to UDPControlDataQuery and the address field at the end of the payload. The
 * configuration-directory commands carry no control data and no address field, only one directory
 * field.
 */
using System;


namespace TallyConsoleApplication.Communication
{
    class UDPControlMessages
    {
        /// <summary>
        /// Every builder replaces this before using it, so no value from an earlier call reaches a
        /// later datagram; it only holds the message between construction and Serialize within one
        /// call.
        /// </summary>
        private static UDPProtocol _control;

        // address field bitmap values
        private const int ADDRESS_FIELD_IP = 0x00000020;
        /// <summary>
        /// Passed as the address field bitmap to UDPControlDataQuery. The IP value is used when the
        /// entry has no MAC address and the payload ends with FLD_IPADDRESS; the MAC value is used
        /// when the payload ends with FLD_MAC_ADDRESS.
        /// </summary>
        private const int ADDRESS_FIELD_MAC = 0x00001000;

        /// <summary>
        /// Builds the discovery query: QUERY class with no control or field data, so the serialized
        /// length value is only the five-byte control header. Command 65 is the same value as the
        /// 0x41 that the setters write.
        /// </summary>
        public static byte[] DeviceDiscoveryQuery()
        {
            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.WHO_IS_ONLINE;
            _control.messageClass        = UDPProtocol.MessageClass.QUERY; 
            _control.flags               = UDPProtocol.CB_DATA;

            _control.command = 65;
            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;



            return _control.Serialize();
        }

        /// <summary>
        /// Builds a SAVE_SETTING command that gives the device a new unit ID. newID must parse as
        /// an integer, because Convert.ToInt32 throws FormatException otherwise. It is written as
        /// lowercase hex with a minimum width of two, so "7" gives "0f:07" and "300" gives
        /// "0f:12c".
        /// </summary>
        public static byte[] SetTSI_ID(TSIConfigureEntry entry, string newID)
        {
            int fldCount;
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                fldCount = ADDRESS_FIELD_MAC;
            }
            else
            {
                fldCount = ADDRESS_FIELD_IP;
            }

            // Inclusion bitmap for UDPControlDataQuery. Each setter passes its own single-bit
            // value (here 16384, 0x4000), which becomes the last four hex digits of the control
            // data.
            int inclBitmap = 16384;
          
            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;
            _control.controlData         = UDPControlDataQuery(fldCount, inclBitmap);
            _control.command = 0x41;
            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;

            // payload

            // <FLD_UNIT_ID> + ":" + <ID> - used for single tsi configuration 
            // 15:xx

            // <FLD_NET_INFO> + ":" + <Instance> + <NetType> + <TSIInterfaceID>:<DeviceID>
            // 16:xx:xx,aa,ip

            // <FLD_MAC_ADDRESS> + ":" + <MAC Address> - used if direct messaging
            // 13:xx.xx.xx.xx.xx.xx
            
            var fieldData = new byte[0];
          
            // The unit ID field goes first and the target's address field second. The address
            // field is picked by the same MAC-or-IP test as fldCount, so the control bitmap and
            // the payload always agree.
            ArrayOps.ByteAppendSZ(ref fieldData, string.Format("{0:x2}:{1:x2}", UDPProtocol.FLD_UNIT_ID, Convert.ToInt32(newID)));
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                ArrayOps.ByteAppendSZ(ref fieldData, string.Format("{0:x2}:{1}", UDPProtocol.FLD_MAC_ADDRESS, entry.MACAddress));
            }
            else
            {
                // option to use ip address for Power Console
                ArrayOps.ByteAppendSZ(ref fieldData, string.Format("{0:x2}:{1}", UDPProtocol.FLD_IPADDRESS, entry.IPAddress));
            }

            _control.fieldData = fieldData;
        
            return _control.Serialize();
        }

        /// <summary>
        /// Builds the command that stores a new IP address, using inclusion bit 64 and an
        /// FLD_SAVED_IPADDRESS field: "07:" followed by newIP exactly as given, with no parsing or
        /// checking here.
        /// </summary>
        public static byte[] SetTSI_IPAddress(TSIConfigureEntry entry, string newIP)
        {
            int fldCount;
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                fldCount = ADDRESS_FIELD_MAC;
            }
            else
            {
                fldCount = ADDRESS_FIELD_IP;
            }

            int inclBitmap = 64;

            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;
            _control.controlData         = UDPControlDataQuery(fldCount, inclBitmap);
            _control.command = 0x41;
            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;

            byte[] output = new byte[0];
            ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_SAVED_IPADDRESS, newIP));
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_MAC_ADDRESS, entry.MACAddress));
            }
            else
            {
                // Without a MAC, the device is addressed by its present entry.IPAddress, while
                // newIP travels in the field above.
                ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_IPADDRESS, entry.IPAddress));
            }

            _control.fieldData = output;

            return _control.Serialize();
        }

        /// <summary>
        /// Same layout as SetTSI_IPAddress, but with inclusion bit 128 and an FLD_SUBNET_MASK field
        /// ("08:" plus the text). The parameter named newIP carries the mask.
        /// </summary>
        public static byte[] SetTSI_SubnetMask(TSIConfigureEntry entry, string newIP)
        {
            int fldCount;
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                fldCount = ADDRESS_FIELD_MAC;
            }
            else
            {
                fldCount = ADDRESS_FIELD_IP;
            }

            int inclBitmap = 128;

            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;
            _control.controlData         = UDPControlDataQuery(fldCount, inclBitmap);
            _control.command = 0x41;
            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;

            byte[] output = new byte[0];
            ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_SUBNET_MASK, newIP));
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_MAC_ADDRESS, entry.MACAddress));
            }
            else
            {
                ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_IPADDRESS, entry.IPAddress));
            }

            _control.fieldData = output;

            return _control.Serialize();
        }

        /// <summary>
        /// Same layout again, with inclusion bit 256 and an FLD_GATEWAY field ("09:" plus the
        /// text).
        /// </summary>
        public static byte[] SetTSI_Gateway(TSIConfigureEntry entry, string newIP)
        {
            int fldCount;
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                fldCount = ADDRESS_FIELD_MAC;
            }
            else
            {
                fldCount = ADDRESS_FIELD_IP;
            }

            int inclBitmap = 256;

            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;
            _control.controlData         = UDPControlDataQuery(fldCount, inclBitmap);
            _control.command = 0x41;
            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;

            byte[] output = new byte[0];
            ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_GATEWAY, newIP));
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_MAC_ADDRESS, entry.MACAddress));
            }
            else
            {
                ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1}", UDPProtocol.FLD_IPADDRESS, entry.IPAddress));
            }

            _control.fieldData = output;

            return _control.Serialize();
        }

        /// <summary>
        /// Shared builder for attaching or detaching a networked TSI on the target device. addTSI
        /// selects '+' or '-' inside the net-info field, and inclusion bit 32768 marks the setting.
        /// </summary>
        private static byte[] SetTSI_AddOrRemoveNetworkTSI(TSIConfigureEntry entry, NetInfoType attachedTSIInfo, bool addTSI)
        {
           

            int fldCount;
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                fldCount = ADDRESS_FIELD_MAC;
            }
            else
            {
                fldCount = ADDRESS_FIELD_IP;
            }

            int inclBitmap = 32768; 

            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;
            _control.controlData         = UDPControlDataQuery(fldCount, inclBitmap);
            _control.command = 0x41;
            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;


            var fieldData = new byte[0];
       
            // The net-info field is written only when TSIInterfaceID is numeric; otherwise the
            // datagram carries only the address field. Example: FieldInstance 1, NetType 3,
            // TSIInterfaceID "12" and add give "10:01:3,0c,+" followed by TSIIPAddress. Field ID
            // 16 and the interface ID use two-digit hex, while NetType uses hex with no minimum
            // width.
            if (Utils.IsNumeric(attachedTSIInfo.TSIInterfaceID))
            {
                ArrayOps.ByteAppendSZ(ref fieldData,
                    string.Format("{0:x2}:{1:x2}:{2:x},{3:x2},{4}{5}", UDPProtocol.FLD_NET_INFO,
                        attachedTSIInfo.FieldInstance, (int)attachedTSIInfo.NetType,
                        Convert.ToInt32(attachedTSIInfo.TSIInterfaceID), addTSI ? '+' : '-', attachedTSIInfo.TSIIPAddress));
            }


            // The trailing address field identifies the device that receives the change, not the
            // attached TSI described above.
            if (!string.IsNullOrEmpty(entry.MACAddress))
            {
                ArrayOps.ByteAppendSZ(ref fieldData, string.Format("{0:x2}:{1}", UDPProtocol.FLD_MAC_ADDRESS, entry.MACAddress));
            }
            else
            {
                ArrayOps.ByteAppendSZ(ref fieldData, string.Format("{0:x2}:{1}", UDPProtocol.FLD_IPADDRESS, entry.IPAddress));
            }

            _control.fieldData = fieldData;

            return _control.Serialize();
        }
        /// <summary>
        /// Public entry points that fix addTSI to true or false and pass everything else to
        /// SetTSI_AddOrRemoveNetworkTSI.
        /// </summary>
        public static byte[] SetTSI_AddAttachedTSI(TSIConfigureEntry entry, NetInfoType attachedTSIInfo)
        {
            return SetTSI_AddOrRemoveNetworkTSI(entry, attachedTSIInfo, true);
        }

        public static byte[] SetTSI_RemoveAttachedTSI(TSIConfigureEntry entry, NetInfoType attachedTSIInfo)
        {
            return SetTSI_AddOrRemoveNetworkTSI(entry, attachedTSIInfo, false);
        }


        /// <summary>
        /// Builds the control data that comes before the fields: the version text "001" via
        /// ByteAppendSZ, then controlCount, the address field bitmap and the inclusion bitmap as
        /// uppercase hex with widths 2, 4 and 4. For a MAC-addressed unit-ID change the hex part is
        /// "04", "1000", "4000", giving "0410004000". For an IP-addressed IP change it is
        /// "0400200040". X4 is only a minimum width, so a bitmap above 0xFFFF would make the text
        /// longer.
        /// </summary>
        private static byte[] UDPControlDataQuery(int addressFieldBitmap, int addressInclusionBitmap )
        {
            const int controlCount = 4;

            var outBytes = new byte[0];

            const string versionStr = "001";                                     // UDP Version x.x.x

            ArrayOps.ByteAppendSZ(ref outBytes, versionStr);
            ArrayOps.ByteAppend(ref outBytes, string.Format("{0:X2}{1:X4}{2:X4}", controlCount, addressFieldBitmap, addressInclusionBitmap));
    
            return outBytes;

        }


        /// <summary>
        /// Directory commands take no TSIConfigureEntry, so they set no control data and append no
        /// address field. The field is "15:", then the action as two hex digits, a literal 01, then
        /// the directory name. For example, DIRECTORY_SELECTED (2) with "abc" gives "15:0201abc".
        /// </summary>
        public static byte[] SetTSI_SetConfigurationDirectory(string selectedDirectory)
        {
            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;


            _control.command = 0x41;

            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;

            var output = new byte[0];
            ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1:x2}{2:x2}{3}", UDPProtocol.FLD_CONFIG_DIRECTORY, (int)UDPProtocol.ConfigDirectoryAction.DIRECTORY_SELECTED, 1, selectedDirectory));


            _control.fieldData = output;

            return _control.Serialize();
        }

        /// <summary>
        /// Puts two action groups in one field, separated by a comma, source first: renaming "src"
        /// to "dst" gives "15:0301src,0401dst". Names are inserted as given.
        /// </summary>
        public static byte[] SetTSI_RenameConfigurationDirectory(string sourceDir, string destinationDir)
        {
            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;


            _control.command = 0x41;

            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;

            var output = new byte[0];
            ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1:x2}{2:x2}{3},{4:x2}{5:x2}{6}", UDPProtocol.FLD_CONFIG_DIRECTORY, (int)UDPProtocol.ConfigDirectoryAction.SOURCE_RENAME, 1, sourceDir, (int)UDPProtocol.ConfigDirectoryAction.DESTINATION_RENAME, 1, destinationDir));


            _control.fieldData = output;

            return _control.Serialize();
        }


        /// <summary>
        /// Same layout as the rename command, using SOURCE_COPY (5) and DESTINATION_COPY (6):
        /// "15:0501src,0601dst".
        /// </summary>
        public static byte[] SetTSI_CopyConfigurationDirectory(string sourceDir, string destinationDir)
        {
            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;


            _control.command = 0x41;

            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;

            var output = new byte[0];
            ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1:x2}{2:x2}{3},{4:x2}{5:x2}{6}", UDPProtocol.FLD_CONFIG_DIRECTORY, (int)UDPProtocol.ConfigDirectoryAction.SOURCE_COPY, 1, sourceDir, (int)UDPProtocol.ConfigDirectoryAction.DESTINATION_COPY, 1, destinationDir));


            _control.fieldData = output;

            return _control.Serialize();
        }

        /// <summary>
        /// DELETE is 7, so deleting "abc" gives "15:0701abc".
        /// </summary>
        public static byte[] SetTSI_DeleteConfigurationDirectory(string dir)
        {
            _control = new UDPProtocol();
            _control.functionCode        = UDPProtocol.FunctionCode.SAVE_SETTING;
            _control.messageClass        = UDPProtocol.MessageClass.CMD;
            _control.flags               = UDPProtocol.CB_DATA;


            _control.command = 0x41;

            _control.messageSequence = 0;
            _control.ackSequence     = 0;
            _control.destinationDeviceIdx = 0;
            _control.sourceDeviceIdx = 0;

            var output = new byte[0];
            ArrayOps.ByteAppendSZ(ref output, string.Format("{0:x2}:{1:x2}{2:x2}{3}", UDPProtocol.FLD_CONFIG_DIRECTORY, (int)UDPProtocol.ConfigDirectoryAction.DELETE, 1, dir));


            _control.fieldData = output;

            return _control.Serialize();
        }
    }
}
