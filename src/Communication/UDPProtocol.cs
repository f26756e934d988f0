/*
 * Holds one protocol datagram as public fields and converts it to and from bytes. Serialize writes
 * the fixed header text, the command byte, four 16-bit header values, a computed 16-bit length,
 * then function code, message class, flags, the combined data length, control data and field data.
 * The 16-bit values use BitConverter's machine byte order. Deserialize reads the same sequence
 * back from a stream. The enums and constants name the codes used in those bytes and in the text
 * fields that UDPControlMessages builds.
 */
using System;
using System.Text;
using System.IO;

namespace TallyConsoleApplication.Communication
{
    public class UDPProtocol
    {       
        /// <summary>
        /// Filled only by Deserialize; Serialize writes the literal header text instead of this
        /// array.
        /// </summary>
        public byte[] IVHeader;     // 8 bytes
        public byte command;
        public ushort messageSequence;
        public ushort ackSequence;
        public ushort destinationDeviceIdx;
        public ushort sourceDeviceIdx;
        /// <summary>
        /// Set only by Deserialize; Serialize computes its own length and ignores this field.
        /// </summary>
        public ushort length;
        public FunctionCode functionCode;
        public MessageClass messageClass;
        public byte flags;
        public byte[] controlData;
        public byte[] fieldData;

        /// <summary>
        /// Counts the bytes of function code, message class and flags (one each) plus the two-byte
        /// data length: 1+1+1+2 = 5.
        /// </summary>
        int controlHeaderLength = 5;

        public enum FunctionCode
        {
            WHO_IS_ONLINE = 0x10,
            SELECT_UNIT = 0x11,
            UNSELECT_UNIT = 0x12,
            SAVE_SETTING = 0x13
        };

        public enum MessageClass
        {
            CMD = 1,
            QUERY = 4,
            QUERY_REPLY = 5,
            NOTIFICATION = 6
        }

        // Field identifiers
        public const int FLD_VENDOR = 1;
        public const int FLD_APPNAME = 2;
        public const int FLD_SOFTWARE_VER = 3;
        public const int FLD_HARDWARE_VER = 4;
        public const int FLD_SERIAL = 5;
        public const int FLD_IPADDRESS = 6;
        public const int FLD_SAVED_IPADDRESS = 7;
        public const int FLD_SUBNET_MASK = 8;
        public const int FLD_GATEWAY = 9;
        public const int FLD_DHCP_SERVER = 10;
        public const int FLD_DNS_SERVER = 11;
        public const int FLD_DHCP_HOSTNAME = 12;
        public const int FLD_MAC_ADDRESS = 13;
        public const int FLD_DIP_SETTINGS = 14;
        public const int FLD_UNIT_ID = 15;
        public const int FLD_NET_INFO = 16;
        public const int FLD_DISK_INFO = 17;
        public const int FLD_FILE_CONTROL = 18;
        public const int FLD_CONFIG_STATUS = 19;
        public const int FLD_CONFIG_DIRECTORY = 21;
        public const int FLD_MSG_ORIGIN_IPADDRESS = 22;

        public enum FileControlClass
        {
            RESERVED = 0,
            CONSOLE_BACKUP,
            TSI_BINARY_CFG,
            TSI_EXECUTABLE,
            TSI_SYSTEM_FILES,
            TSI_UTILITY_FILES,
            TSI_CHKDSK,
            TSI_UNKNOWN_FILES,
            TSI_EXEC_BACKUP_FILES,
            CONSOLE_MULTI_FILE_BACKUP,
            CONFIG_SUB_DIRECTORY
        }

        public enum FileControlActionValidateStatus
        {
            /// <summary>
            /// NONE is 0xFF, outside the sequential range that starts at RESERVED = 0.
            /// </summary>
            NONE = 0xFF,
            RESERVED = 0,
            FILE_OK,
            FILE_CRC_BAD,
            FILE_SIZE_BAD,
            FILE_NONEXISTENT
        }

        public enum FileControlAction
        {
            RESERVED = 0,
            VALIDATE,
            GET_FILE,
            DELETE_FILE,
            INTERNAL_BACKUP,
            INTERNAL_RETRIEVE,
            GET_FILESIZE,
            GET_FILEDATE,
            GET_FILECRC,
            TC2_REBOOT_FILE,
            FILE_DIRECTORY_REPORTED,
            FILE_DIRECTORY_SELECTED,
            SOURCE_FILE_RENAME,
            DESTINATION_FILE_RENAME,
            SOURCE_COPY,
            DESTINATION_COPY
        }

        /// <summary>
        /// Values run sequentially from 0 to DELETE = 7; UDPControlMessages writes them as two hex
        /// digits.
        /// </summary>
        public enum ConfigDirectoryAction
        {
            RESERVED = 0,
            DIRECTORY_REPORTED,
            DIRECTORY_SELECTED,
            SOURCE_RENAME,
            DESTINATION_RENAME,
            SOURCE_COPY,
            DESTINATION_COPY,
            DELETE
        }

        public enum ConfigStatus
        {
             UNKNOWN = 0,
             DELETED,
             FILE_ERROR,
             INITIALIZED,
             WRITTEN
        }

        /// <summary>
        /// Single-bit flag values; every builder in UDPControlMessages sets only CB_DATA.
        /// </summary>
        public const int CB_DATA = 0x01;            // flags
        public const int CB_DATA_ACK = 0x02;
        public const int CB_RESET = 0x04;
        public const int CB_RESET_ACK = 0x08;
        public const int CB_BROADCAST = 0x40;
        public const int CB_SIMPLE_PTCL = 0x80;
      
        public UDPProtocol()
        {
            Initialize();
        }

        private void Initialize() 
        {
            IVHeader = new byte[8];
            command = 0;
            messageSequence = 0;
            ackSequence = 0;
            destinationDeviceIdx = 0;
            sourceDeviceIdx = 0;
            length = 0;
            // Zero is not a named FunctionCode or MessageClass value, so a new instance has no
            // valid code until the caller sets one.
            functionCode = 0;
            messageClass = 0;
            flags = 0;
            controlData = new byte[0];
            fieldData = new byte[0];
        }
      
        /// <summary>
        /// The first length value covers the control header plus both data arrays; the second
        /// covers only the data. For example, 10 control bytes and 20 field bytes give 35 and 30.
        /// Totals above 65535 wrap silently under the ushort casts.
        /// </summary>
        public byte[] Serialize()
        {	
            byte[] e = new byte[0];

            ArrayOps.ByteAppend(ref e, "IVUDP001");
            ArrayOps.ByteAppend(ref e, command);
            ArrayOps.ByteAppend(ref e, BitConverter.GetBytes(messageSequence));
            ArrayOps.ByteAppend(ref e, BitConverter.GetBytes(ackSequence));
            ArrayOps.ByteAppend(ref e, BitConverter.GetBytes(destinationDeviceIdx));
            ArrayOps.ByteAppend(ref e, BitConverter.GetBytes(sourceDeviceIdx));

            int packetLength = controlHeaderLength + controlData.Length + fieldData.Length;

            ArrayOps.ByteAppend(ref e, BitConverter.GetBytes((ushort)packetLength));
            ArrayOps.ByteAppend(ref e, (byte)functionCode);
            ArrayOps.ByteAppend(ref e, (byte)messageClass);
            ArrayOps.ByteAppend(ref e, flags);
            ArrayOps.ByteAppend(ref e, BitConverter.GetBytes((ushort)(controlData.Length + fieldData.Length)));

            // Empty arrays are skipped, so a datagram with neither array ends right after the data
            // length.
            if(controlData.Length != 0)
                ArrayOps.ByteAppend(ref e, controlData);

            if (fieldData.Length != 0)
                ArrayOps.ByteAppend(ref e, fieldData);

            return e;
        }
      
        /// <summary>
        /// Reads in the Serialize order but treats the whole data length as control data; fieldData
        /// is not read and keeps its previous contents. At end of stream ReadByte returns -1, which
        /// the byte and enum casts turn into 0xFF.
        /// </summary>
        public void Deserialize(Stream stream)
        {
            byte[] temp = new byte[2];

            stream.Read(IVHeader, 0, 8);
            command = (byte)stream.ReadByte();
            stream.Read(temp, 0, temp.Length);
            messageSequence = BitConverter.ToUInt16(temp, 0);
            stream.Read(temp, 0, temp.Length);
            ackSequence = BitConverter.ToUInt16(temp, 0);
            stream.Read(temp, 0, temp.Length);
            destinationDeviceIdx = BitConverter.ToUInt16(temp, 0);
            stream.Read(temp, 0, temp.Length);
            sourceDeviceIdx = BitConverter.ToUInt16(temp, 0);
            stream.Read(temp, 0, temp.Length);
            length = BitConverter.ToUInt16(temp, 0);
            functionCode = (UDPProtocol.FunctionCode)stream.ReadByte();
            messageClass = (UDPProtocol.MessageClass)stream.ReadByte();
            flags = (byte)stream.ReadByte();

            // read control field
            stream.Read(temp, 0, temp.Length);
            var count = BitConverter.ToUInt16(temp, 0);
            controlData = new byte[count];
            if (count > 0)
            {
                stream.Read(controlData, 0, count);
            }
        }
   

    }
}
