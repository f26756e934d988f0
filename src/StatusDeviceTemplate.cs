using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;


namespace TallyConsoleApplication
{
    /// <summary>
    /// Holds device templates read from the XML template file, keyed by DeviceID, and sorts each
    /// one into a static list by its port type.
    /// </summary>
    public class StatusDeviceTemplate
    {
        // ------ consistent ID strings to use with assigning port definitions to devices ------
        // (used instead of numbers since some of them are 'pseudo' device light types, such
        //  as the Parallel Interface GPIs...but the naming conventions must be consistent
        //  between the driver code & topology config loader code)
        public const string KAYAK_ACOS_ID = "KAYAK_ACOS_PROTOCOL";
        /// <summary>
        /// The ID strings below must match the ones the driver and topology loader use exactly,
        /// since devices are matched by string and not by number.
        /// </summary>
        public const string PARALLEL_4211_ID = "4211_PARALLEL_INTERFACE";
        public const string PARALLEL_4212_ID = "PARALLEL_INTERFACE";
        public const string PARALLEL_EMBER_PLUS_ID = "EMBER_PLUS_PARALLEL_INTERFACE";
        public const string PARALLEL_GRASS_VALLEY_LDK_ID = "GRASS_VALLEY_LDK_PARALLEL_INTERFACE";
        public const string PARALLEL_MODBUS_RTU_ID = "MODBUS_RTU_PARALLEL_INTERFACE";
        public const string PARALLEL_MODBUS_ASCII_ID = "MODBUS_ASCII_PARALLEL_INTERFACE";
        public const string PARALLEL_SMPTE_2110_ID = "SMPTE_2110_PARALLEL_INTERFACE";
        public const string PARALLEL_FUTURE_ID = "FUTURE_PARALLEL_INTERFACE";
        public const string VIRTUAL_GPI_RCVR_ID = "VIRTUAL_GPI_RCVR";
        public const string VIRTUAL_GPI_SERIAL = "4211_VIRTUAL_GPI_OUTPUT_COM";
        public const string IV_RCP_ID = "IMAGE_VIDEO_RCP_COM";
        public const string IV_LCP_ID = "IMAGE_VIDEO_LCP";

        /// <summary>
        /// These lists are static but are replaced by every new instance, so building a second
        /// template object empties the lists of the first.
        /// </summary>
        public static List<StatusDeviceInfo> lcpDeviceTemplateList; //holds LCP device list from templates
        public static List<StatusDeviceInfo> umdDeviceList; // Holds all default UMD devices available from the Tally Manager.
        public static List<StatusDeviceInfo> parallelInterfaceList; // Holds all default Parallel Interface devices available from the Tally Manager.
        public static List<StatusDeviceInfo> otherDevicesList;  // Provides a list for any devices that don't fall under the Display or Parallel Interface devices.

        private Hashtable _statusDevicesTable;

        public StatusDeviceTemplate()
        {
            // Keyed by DeviceID, so a later template with the same DeviceID replaces the earlier
            // one in this table, but both stay in the static lists.
            _statusDevicesTable = new Hashtable();
            lcpDeviceTemplateList = new List<StatusDeviceInfo>();
            umdDeviceList = new List<StatusDeviceInfo>();
            parallelInterfaceList = new List<StatusDeviceInfo>();
            otherDevicesList = new List<StatusDeviceInfo>();
        }

        // return a list of all configured Status Device Information
        public Hashtable GetStatusDeviceTable()
        {
            return _statusDevicesTable;
        }

        // return a pointer to parameters for the corresponding device (null if not found)
        public StatusDeviceInfo GetStatusDeviceInfoByDeviceID(string deviceID)
        {
            // Linear scan over the table rather than a key lookup, so the first match in hashtable
            // order wins if two entries share an ID.
            StatusDeviceInfo sdInfo;
            IDictionaryEnumerator enumerator = _statusDevicesTable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                sdInfo = (StatusDeviceInfo)enumerator.Value;
                if (sdInfo.DeviceID == deviceID)
                {
                    return sdInfo;  // found it!
                }
            }
            return null;
        }

        // retrieve device info by searching "protocol names", which is equivalent to the UMD alias names
        public StatusDeviceInfo GetStatusDeviceInfoByAlias(string deviceAlias)
        {
            // Matches only when the alias is present in RelatedProtocolNames; the first matching
            // template in hashtable order is returned.
            StatusDeviceInfo sdInfo;
            IDictionaryEnumerator enumerator = _statusDevicesTable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                sdInfo = (StatusDeviceInfo)enumerator.Value;
                // look for alias ID in protocol name list
                if (sdInfo.RelatedProtocolNames.Contains(deviceAlias))
                {
                    return sdInfo;  // match
                }
            }
            return null;
        }

        /// <summary>
        /// Compares against DeviceID, the same field used by GetStatusDeviceInfoByDeviceID, so both
        /// methods find the same template.
        /// </summary>
        public StatusDeviceInfo GetStatusDeviceInfoByGPIOutDevID(string gpiOutDevID)
        {
            StatusDeviceInfo sdInfo;
            IDictionaryEnumerator enumerator = _statusDevicesTable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                sdInfo = (StatusDeviceInfo)enumerator.Value;
                if (sdInfo.DeviceID == gpiOutDevID)
                {
                    return sdInfo;  // found it!
                }
            }
            return null;
        }        
        // return a pointer to parameters for the corresponding device (null if not found)
        public StatusDeviceInfo GetStatusDeviceInfo(StatusDeviceTypes sdType)
        {
            // Matches on LegacyDeviceIndex and not TSIDeviceIndex, so a template found here may
            // show a different index in TSI views.
            StatusDeviceInfo sdInfo;
            IDictionaryEnumerator enumerator = _statusDevicesTable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                sdInfo = (StatusDeviceInfo)enumerator.Value;
                if (sdInfo.LegacyDeviceIndex == (int)sdType)
                {
                    return sdInfo;  // found it!
                }
            }
            return null;
        }

        // determine if the specified device is a legacy display-type device
        public static bool IsLegacyDisplayDevice(StatusDeviceTypes deviceIndex)
        {
            if (deviceIndex == StatusDeviceTypes.UT_DVXV ||
                deviceIndex == StatusDeviceTypes.UT_DBH ||
                deviceIndex == StatusDeviceTypes.UT_DK2 ||
                deviceIndex == StatusDeviceTypes.UT_DAL ||
                deviceIndex == StatusDeviceTypes.UT_DMVP)
            {
                return true;
            }
            return false;
        }

        // return line device LED monitor index associated with the specified display device
        public static StatusDeviceTypes GetAssociatedLegacyScreenType(StatusDeviceTypes displayDevice)
        {
            // return original device if it is already a LED display type
            if (IsLegacyDisplayDevice(displayDevice))
            {
                // Relies on the enum order: each display type sits one value above its LED monitor
                // type, e.g. UT_DBH - 1 gives the LED monitor for UT_DBH.
                return (StatusDeviceTypes)((int)displayDevice - 1);  // display and LED monitor are 1 device apart
            }
            else
            {
                return displayDevice;
            }
        }

        // load device information
        public LoadDefinitionResult LoadXMLDefinition(string templateFile)
        {
            // Reads a version-1 template file. Returns OK, FILE_MISSING when the file is absent,
            // or PARSE_ERROR after showing a message box on any exception.
            StatusDeviceInfo newStatDevInfo = null;
            string portType = null;
            string portNetworkProtocol = null;
            ControlText.ColourStyle colourKey;

            XmlTextReader xtr = null;
            try
            {
                FileInfo templstImportFile = new FileInfo(templateFile);
                Utils.ValidateFile(templstImportFile, "", Utils.__FUNCTION__("LoadXMLDefinition"), Utils.__LINE__(305));
                if (templstImportFile.Exists)
                {
                    // start XML file parsing
                    xtr = new XmlTextReader(templateFile);
                    // With no resolver, external entities and DTD references in the template file
                    // are never fetched.
                    xtr.XmlResolver = null;  // never resolve external entities
                    xtr.WhitespaceHandling = WhitespaceHandling.None;  // do not return whitespace as nodes

                    // skip unnecessary XML header info (such as ENCODING declarations)
                    xtr.MoveToContent();

                    // verify we have 'StatusDevices' main heading
                    xtr.ReadStartElement("StatusDevices");

                    // make sure this is the proper schema version
                    xtr.ReadStartElement("version");
                    int FileVersion = xtr.ReadContentAsInt();
                    xtr.ReadEndElement();
                    // Only schema version 1 is accepted; any other value goes to the catch block
                    // and returns PARSE_ERROR.
                    if (FileVersion != 1)
                    {
                        throw new Exception("Unrecognized/unsupported version " + FileVersion);
                    }

                    // loop for each new device definition found
                    while (!xtr.EOF && xtr.Name == "device")
                    {
                        // Each device element gets a fresh info object and PortUsage, so fields
                        // not in the XML keep their constructor defaults.
                        xtr.ReadStartElement("device");

                        // instantiate new object to hold device details
                        newStatDevInfo = new StatusDeviceInfo();
                        newStatDevInfo.Port = new PortUsage();

                        // start processing each device element
                        do
                        {
                            // Element nodes are read as fields. The device end tag commits the
                            // template, and any other node is read past.
                            if (xtr.NodeType == XmlNodeType.Element)
                            {
                                string elementName = xtr.Name.ToLower();

                                // check for tally colour mapping section (not a simple value entry)
                                if (elementName == "live_display_umd_colour")
                                {
                                    // look for associated attribute value (state index)
                                    if (xtr.HasAttributes)
                                    {
                                        // Each attribute maps one icon state to one colour; the
                                        // attribute name picks the colour and its value picks the
                                        // state. For example B="0" makes the NONE state
                                        // transparent.
                                        for (int i = 0; i < xtr.AttributeCount; i++)
                                        {
                                            xtr.MoveToNextAttribute();

                                            // determine the igcon state value this colour is mapped to
                                            if (xtr.Value == "0")
                                                colourKey = ControlText.ColourStyle.NONE;
                                            else if (xtr.Value == "1")
                                                colourKey = ControlText.ColourStyle.ON_AIR;
                                            else if (xtr.Value == "2")
                                                colourKey = ControlText.ColourStyle.NORMAL;
                                            else if (xtr.Value == "3")
                                                colourKey = ControlText.ColourStyle.NEXT_TO_AIR;
                                            else  // invalid state value - default to 'normal' state
                                                colourKey = ControlText.ColourStyle.NORMAL;

                                            // determine the color to associate with this icon state
                                            if (xtr.Name.Equals("B", StringComparison.OrdinalIgnoreCase))
                                                newStatDevInfo.TallyColourTable[(int)colourKey] = Color.Transparent;
                                            else if (xtr.Name.Equals("R", StringComparison.OrdinalIgnoreCase))
                                                newStatDevInfo.TallyColourTable[(int)colourKey] = Color.Red;
                                            else if (xtr.Name.Equals("G", StringComparison.OrdinalIgnoreCase))
                                                newStatDevInfo.TallyColourTable[(int)colourKey] = Color.Lime;
                                            else if (xtr.Name.Equals("A", StringComparison.OrdinalIgnoreCase))
                                                newStatDevInfo.TallyColourTable[(int)colourKey] = Color.Gold;
                                            else if (xtr.Name.Equals("W", StringComparison.OrdinalIgnoreCase))
                                                newStatDevInfo.TallyColourTable[(int)colourKey] = Color.White;
                                            else  // invalid color specified - default to 'green' color
                                                newStatDevInfo.TallyColourTable[(int)colourKey] = Color.Lime;
                                        }
                                        // Advances past the attribute-only colour element, which
                                        // has no separate content to read.
                                        xtr.Read();  // finish reading rest of this element which contains multiple attributes on same node
                                    }
                                    else
                                        xtr.Read();  // element has no attributes to map
                                }
                                else 
                                {
                                    // for all other element types, read contents as a string
                                    xtr.ReadStartElement(xtr.Name);

                                    // Every case must leave the reader on this element's end tag,
                                    // because ReadEndElement follows the switch.
                                    switch (elementName)
                                    {
                                        case "device_id":                                                         
                                            newStatDevInfo.DeviceID = xtr.ReadString();
                                            break;
                                        case "is_screen_device":
                                            newStatDevInfo.IsScreenDevice = xtr.ReadContentAsBoolean();
                                            break;
                                        case "associated_with_screen_device":
                                            newStatDevInfo.IsAssociatedWithScreenDevice = xtr.ReadContentAsBoolean();
                                            break;                                        
                                        case "dynamic_display_id":
                                            newStatDevInfo.DynamicDisplayID = xtr.ReadString();
                                            break;
                                        case "device_index":
                                        case "legacy_device_index":
                                            newStatDevInfo.LegacyDeviceIndex = xtr.ReadContentAsInt();
                                            // Setting the TSI index here means tsi_device_index
                                            // only overrides it if it comes later in the device
                                            // element.
                                            newStatDevInfo.TSIDeviceIndex = newStatDevInfo.LegacyDeviceIndex;   // TSI index starts out the same as legacy (value may be overwritten by tsi_device_index)
                                            break;
                                        case "tsi_device_index":
                                            newStatDevInfo.TSIDeviceIndex = xtr.ReadContentAsInt();             // used to specify an index different from the legacy number to reference the same template (for TSI viz only - not used by driver)
                                            break;
                                        case "tcp_device_index":
                                            newStatDevInfo.TCPDeviceIndex = xtr.ReadContentAsInt();             // used to hard-contrain TCP device types to a specific device number (for TSI viz only - not used by driver)
                                            break;
                                        case "gpio_device_index":
                                            newStatDevInfo.GPIODeviceIndex = xtr.ReadContentAsInt();            // used to specify index associated with Input or Output GPI connection type
                                            break;
                                        case "gpio_device_address_prefix":
                                            // Takes only the first character; an empty element
                                            // here throws IndexOutOfRange and the whole file fails
                                            // as PARSE_ERROR.
                                            newStatDevInfo.DeviceAddressPrefixChar = xtr.ReadString().ToCharArray()[0];       // used to specify prefix char for 3rd-party GPI Output device address
                                            break;
                                        case "gpio_output_address_prefix":
                                            newStatDevInfo.OutputAddressPrefixChar = xtr.ReadString().ToCharArray()[0];       // used to specify prefix char for Output GPI GPI Output address
                                            break;
                                        case "name":
                                            newStatDevInfo.ProtocolName = xtr.ReadString();
                                            break;
                                        case "use_tcpip":
                                            newStatDevInfo.Port.UseTCPIP = xtr.ReadContentAsBoolean();
                                            break;
                                        case "device_is_3rd_party_gpi":
                                            newStatDevInfo.Port.DeviceIs3rdPartyGPI = xtr.ReadContentAsBoolean();
                                            break;
                                        case "use_secondary_ip":
                                            newStatDevInfo.Port.UseSecondaryTCPIP = xtr.ReadContentAsBoolean();
                                            break;
                                        case "use_comport":
                                            newStatDevInfo.Port.UseComm = xtr.ReadContentAsBoolean();
                                            break;
                                        case "use_secondary_comport":
                                            newStatDevInfo.Port.UseSecondaryComm = xtr.ReadContentAsBoolean();
                                            break;
                                        case "use_device_address":
                                            newStatDevInfo.Port.UseDeviceAddress = xtr.ReadContentAsBoolean();
                                            break;
                                        case "use_username_password":
                                            newStatDevInfo.Port.UseUsernamePassword = xtr.ReadContentAsBoolean();
                                            break;
                                        case "use_device_url":
                                            newStatDevInfo.Port.UseDeviceUrl = xtr.ReadContentAsBoolean();
                                            break;                                        
                                        case "primary_ip_port_field":
                                            // Any value other than "required" (case-insensitive),
                                            // including an empty one, is treated as OPTIONAL.
                                            if (xtr.ReadString().ToLower() == "required")
                                                newStatDevInfo.Port.PrimaryIPPortValueState = PortUsage.PortValueState.REQUIRED;
                                            else
                                                newStatDevInfo.Port.PrimaryIPPortValueState = PortUsage.PortValueState.OPTIONAL;
                                            break;
                                        case "secondary_ip_port_field":
                                            if (xtr.ReadString().ToLower() == "required")
                                                newStatDevInfo.Port.SecondaryIPPortValueState = PortUsage.PortValueState.REQUIRED;
                                            else
                                                newStatDevInfo.Port.SecondaryIPPortValueState = PortUsage.PortValueState.OPTIONAL;
                                            break;
                                        case "primary_ip_field_enable":
                                            newStatDevInfo.Port.PrimaryIPFieldEnable = xtr.ReadContentAsBoolean();
                                            break;
                                        case "secondary_ip_field_enable":
                                            newStatDevInfo.Port.SecondaryIPFieldEnable = xtr.ReadContentAsBoolean();
                                            break;
                                        case "default_primary_network_port":
                                            newStatDevInfo.Port.DefaultPrimaryNetworkPort = xtr.ReadContentAsInt();
                                            break;
                                        case "default_secondary_network_port":
                                            newStatDevInfo.Port.DefaultSecondaryNetworkPort = xtr.ReadContentAsInt();
                                            break;
                                        case "allow_primary_network_port_override":
                                            newStatDevInfo.Port.AllowPrimaryPortOverride = xtr.ReadContentAsBoolean();
                                            break;                                        
                                        case "allow_secondary_network_port_override":
                                            newStatDevInfo.Port.AllowSecondaryPortOverride = xtr.ReadContentAsBoolean();
                                            break;
                                        case "network_protocol":
                                            portNetworkProtocol = xtr.ReadString().ToLower();
                                            if (portNetworkProtocol == "tcp")
                                                newStatDevInfo.Port.SupportedNetworkProtocol = PortUsage.NetworkProtocol.TCP;
                                            else if (portNetworkProtocol == "udp")
                                                newStatDevInfo.Port.SupportedNetworkProtocol = PortUsage.NetworkProtocol.UDP;
                                            else
                                                newStatDevInfo.Port.SupportedNetworkProtocol = PortUsage.NetworkProtocol.NONE;
                                            break;
                                        case "type":
                                            // Only umd, gpi and lcp are accepted; any other type
                                            // aborts the whole file load.
                                            portType = xtr.ReadString().ToLower();
                                            if (portType == "umd")
                                                newStatDevInfo.Type = PortDeviceType.UMD;
                                            else if (portType == "gpi")
                                                newStatDevInfo.Type = PortDeviceType.PARALLEL_4211;
                                            else if (portType == "lcp")
                                                newStatDevInfo.Type = PortDeviceType.LCP;
                                            else
                                                throw new Exception("Unrecognized port device type: " + portType);
                                            break;
                                        case "device_type":
                                            newStatDevInfo.DeviceType = xtr.ReadString();
                                            break;
                                        // The child elements must come in the order baud, databits
                                        // (or startbits), parity, stopbits, or the strict reads
                                        // throw.
                                        case "default_comm_settings":
                                            xtr.ReadStartElement("baud");
                                            newStatDevInfo.Port.DefaultBaudRate = xtr.ReadContentAsInt();
                                            xtr.ReadEndElement();
                                            // If neither tag name is present, the reader tries to
                                            // parse the current node as the data-bits integer.
                                            if (xtr.Name == "startbits" || xtr.Name == "databits")  // accept either word as synonym for 'databits'
                                                xtr.ReadStartElement(xtr.Name);
                                            newStatDevInfo.Port.DefaultDataBits = xtr.ReadContentAsInt();
                                            xtr.ReadEndElement();
                                            xtr.ReadStartElement("parity");
                                            newStatDevInfo.Port.DefaultParity = xtr.ReadString();
                                            xtr.ReadEndElement();
                                            xtr.ReadStartElement("stopbits");
                                            newStatDevInfo.Port.DefaultStopBits = xtr.ReadContentAsInt();
                                            xtr.ReadEndElement();
                                            newStatDevInfo.Port.PreDefinedComSettings = true;
                                            break;
                                        case "visible":
                                            newStatDevInfo.Visible = xtr.ReadContentAsBoolean();  // indicated hidden UMD device types
                                            break;
                                        case "colour_code_type":
                                            // Value is read and discarded, so its content is
                                            // consumed without being stored.
                                            xtr.ReadString();
                                            break;
                                        // --------- section content 'formatting' hints (used for TSI viz) ----------
                                        case "single_section":
                                            xtr.ReadContentAsBoolean();
                                            break;
                                        case "max_sections":
                                            newStatDevInfo.MaxSections = xtr.ReadContentAsInt();
                                            break;
                                        case "use_group_name":
                                            newStatDevInfo.UseGroupName = xtr.ReadContentAsBoolean();
                                            break;
                                        case "use_port_prefix_in_name":
                                            newStatDevInfo.UsePortPrefixInName = xtr.ReadContentAsBoolean();
                                            break;
                                        case "use_section_as_name":
                                            newStatDevInfo.UseSectionAsName = xtr.ReadContentAsBoolean();
                                            break;
                                        case "serial_num_padding":
                                            newStatDevInfo.SerialPaddingValue = xtr.ReadContentAsInt();
                                            break;
                                        case "gpi_output_device_id":
                                            newStatDevInfo.GPIOutputDeviceID = xtr.ReadString();
                                            break;
                                        case "grouped_ac_codes":
                                            newStatDevInfo.UseGroupedACCodes = xtr.ReadContentAsBoolean();
                                            break;
                                        case "serialno_is_ipaddress":    //used only when Serial no is IP address & sent to card Grassvalley Kayak GY row5, card1 
                                            newStatDevInfo.SerialnoIsIpaddress = xtr.ReadContentAsBoolean();
                                            break;
                                        case "device_attrib":
                                            xtr.ReadStartElement("name");
                                            string key = xtr.ReadString();
                                            xtr.ReadEndElement();
                                            xtr.ReadStartElement("value");
                                            string value = xtr.ReadString();
                                            xtr.ReadEndElement();
                                            // Dictionary.Add throws on a duplicate attribute name
                                            // within one device, which fails the whole load.
                                            newStatDevInfo.DeviceAttribList.Add(key, value);
                                            break;
                                        default:
                                            // un-recognized tag name - skip it
                                            xtr.Skip();
                                            break;
                                    }
                                    xtr.ReadEndElement();
                                }
                            }
                            else if (xtr.NodeType == XmlNodeType.EndElement)
                            {
                                // Only the device end tag commits the template; other end tags
                                // are read past.
                                if (xtr.Name == "device")  // done processing all 
                                {
                                    // we've finished reading device defintion, so stash it away somewhere safe
                                    _statusDevicesTable[newStatDevInfo.DeviceID] = newStatDevInfo;

                                    // figure out which group type to store this new defintition in
                                    if (newStatDevInfo.Type == PortDeviceType.UMD)
                                    {
                                        // filter out any UMD's that are to be exclusively paired with a particular screen
                                        if (false == newStatDevInfo.IsAssociatedWithScreenDevice)
                                            umdDeviceList.Add(newStatDevInfo);
                                    }
                                    else if (newStatDevInfo.Type == PortDeviceType.PARALLEL_4211)
                                            parallelInterfaceList.Add(newStatDevInfo);
                                    else if (newStatDevInfo.Type == PortDeviceType.LCP)
                                            lcpDeviceTemplateList.Add(newStatDevInfo);
                                    else
                                        otherDevicesList.Add(newStatDevInfo);

                                    // output some info to log file, so I can track down intermittent startup failures...
                                    Trace.TraceEvent("StatusDevice: Added display ID: " + newStatDevInfo.DeviceID + 
                                            "  Protocol: " + newStatDevInfo.ProtocolName +
                                            "  Uses TCP/IP? " + newStatDevInfo.Port.UseTCPIP.ToString());

                                    // get past «/device» trailer
                                    xtr.ReadEndElement();
                                    // Leaves the inner loop so the outer loop can test whether the
                                    // next node is another device element.
                                    break;   // all done  (break is necessary so EOF check is valid)
                                }
                                else
                                    xtr.Read();  // move past nested end tag
                            }
                            else
                                xtr.Read();  // move past comments and other non-element nodes
                        } while (!xtr.EOF);
                    }

                    // done parsing file, so tidy up
                    xtr.Close();                    
                    return LoadDefinitionResult.OK;    
                }
                return LoadDefinitionResult.FILE_MISSING;
            }
            catch (Exception e)
            {
                // Line number comes from the reader's position at the point of failure, or "?" if
                // the reader was never created.
                MessageBox.Show("Problem encountered while reading definition file: " + templateFile +
                    "\nLine #: " + ((xtr == null) ? "?" : xtr.LineNumber.ToString()) +
                    "\nException: " + e.Message,
                    "Device definition XML parse error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Trace.WriteException(e);
                if (xtr != null)
                    xtr.Close();  // close the file before bailing out
            }

            return LoadDefinitionResult.PARSE_ERROR;
        }


        // Given a UMD XML name ("displayUnitName"), strip off the "dynamic recall" extra name part (after "::") & return
        // just the display device name (so it can be matched with the proper display screen & config parameters)
        public static string GetScreenDeviceName(string displayUnitName)
        {
            // pos > 0 keeps a name that starts with "::" whole. For example "CAM1::A" gives "CAM1"
            // and "::A" stays "::A".
            int pos = displayUnitName.IndexOf("::");
            if (pos > 0)
                return displayUnitName.Substring(0, pos);
            else
                return displayUnitName;
        }



        // definition for Status Device device configuration information
        public class StatusDeviceInfo : DeviceTemplateInfo
        {
            // port definition parameters used to determine which UI controls to show on the Edit Device config dialog box
            public bool Visible;

            // user-supplied device port attribute values

            public string DeviceType;

            // used for configuring LPA-314 & EXE-REMhd output address characters
            public char DeviceAddressPrefixChar;
            public char OutputAddressPrefixChar;

            // formatting attributes used to list devices in device type selection dialog box
            public bool UseGroupName;
            public bool UsePortPrefixInName;
            public bool UseSectionAsName;
            public int SerialPaddingValue;

            /// <summary>
            /// Together with IsAssociatedWithScreenDevice, this decides whether a UMD template is
            /// left out of umdDeviceList.
            /// </summary>
            public bool IsScreenDevice;   // device is a display-type device that has an associated line id screen device
            public string DynamicDisplayID;  // if device is a display that can be dynamearly calibrated (Kyrio LCP), this is the actual display id value to use

            public bool IsAssociatedWithScreenDevice;  // device is associated with a UMD-class display screen (not used for standalone)

            public int MaxSections;  // maximum number of sections to be configured (TSI display only - not used by driver)

            public string GPIOutputDeviceID;   // UT_VGA4 only

            // this status device references a set of protocols that can have grouped a/c tally codes
            // only applicable to Sony ACID LCP protocol type, to combined seperate control messages for
            // all UMA devices under this protocol group (based on cut-source-id)
            public bool UseGroupedACCodes;

            public bool SerialnoIsIpaddress; //used only when Serial no is IP address & sent to card Grassvalley Kayak GY row5, card1 

            public Dictionary<string, string> DeviceAttribList = new Dictionary<string, string>();

            public Hashtable TallyColourTable = new Hashtable();

            public StatusDeviceInfo()
            {
                Visible = true;
                // Defaults apply when the XML has no matching element.
                MaxSections = 3;   // maximum number of sections to be configured is really limited by UMD device panel size (TSI UMD tally only)
                UseGroupedACCodes = false;
                SerialnoIsIpaddress = false;

                // default to simple On Air indicator colours
                TallyColourTable[(int)ControlText.ColourStyle.NONE] = Color.Transparent;
                TallyColourTable[(int)ControlText.ColourStyle.ON_AIR] = Color.Red;
                TallyColourTable[(int)ControlText.ColourStyle.NORMAL] = Color.Lime;
                TallyColourTable[(int)ControlText.ColourStyle.NEXT_TO_AIR] = Color.Gold;

            }
        }
    }
}
