/*
 * Reads a versioned XML file of resource device definitions into ResourceDeviceInfo records and
 * indexes them in two ways: by type, in three static lists shared by every instance, and by
 * DeviceID, in a per-instance Hashtable. The constructor must run before loading, because it
 * creates the lists and the table, and constructing another instance replaces the static lists.
 * While finishing each router or switcher, the loader asks ResourceIO for that device's IO spec to
 * flag default re-entries, so the ResourceIO definitions are expected to be loaded first. The
 * static alias search and the instance lookups then read what the loader stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace TallyConsoleApplication
{
	public class ResourceDeviceTemplate
	{
		/// <summary>
		/// Resource device template info
        /// ID FIELD != "Device Alias"
		/// </summary>
		public class ResourceDeviceInfo : DeviceTemplateInfo
		{
			/// <summary>
			/// Filled from input_regex_format, output_regex_format and level_regex_format
			/// respectively; the loader stores the text as read and neither compiles nor checks it.
			/// </summary>
			public string InputIORegExFilter;
			public string OutputIORegExFilter;
			public string LevelRegExFilter;
			/// <summary>
			/// Stays MNEMONIC, the enum's zero value, unless an io_type element reads "numeric" in
			/// any letter case.
			/// </summary>
			public IOFormatType IOType;
			/// <summary>
			/// Set from allow_port_sharing; false when that element is absent.
			/// </summary>
			public bool PortSharing;
			/// <summary>
			/// The three default bus names are copied verbatim from default_program_bus,
			/// default_preset_bus and default_external_bus.
			/// </summary>
			public string DefaultProgramBus;
			public string DefaultPresetBus;
			public string DefaultExternalBus;	// A bus external to us.  I.E., panel control/LCP
			/// <summary>
			/// Null until the first io_display_format element; each further one appends, so the
			/// list keeps document order.
			/// </summary>
			public List<string> IODisplayFormat;
			/// <summary>
			/// From io_start, parsed as an XML integer; 0 when absent.
			/// </summary>
			public int IOStartValue;
            public string IODisplayPrefix;
			public bool OptionalLevel;	// indicates a level is optional.  For example, Kayak, GTX, etc Automation controller.
			/// <summary>
			/// Created with the record so device_attrib entries can be added directly; a repeated
			/// attribute name makes Dictionary.Add throw, which fails the whole load.
			/// </summary>
			public Dictionary<string, string> DeviceAttribList = new Dictionary<string, string>();
		}

		/// <summary>
		/// Keyed by each record's DeviceID when the loader finishes a device; a later device with
		/// the same ID replaces the earlier one here, while both stay in the type lists.
		/// </summary>
		private Hashtable _resourceDevicesTable;		//DeviceIndex=resourceDevice

		public const string KAYAK_ACOS_RCVR_ID = "GVG_KAYAK_ACOS_RECEIVER_COM";
		public const string GVG_ENCORE_COM_ID = "GVG_ENCORE_RTR_COM";
		public const string GVG_ENCORE_IP_ID = "GVG_ENCORE_RTR_IP";
		public const string IMAGE_VIDEO_RCP_ID = "IMAGE_VIDEO_RCP_COM";
		public const string LCP = "LCP";

        /// <summary>
        /// Static, so every instance and the static alias search see the same lists; devices of LCP
        /// type are filed in the router list too.
        /// </summary>
        public static List<ResourceDeviceInfo> RDRouterList;
        public static List<ResourceDeviceInfo> RDSwitcherList;
        public static List<ResourceDeviceInfo> RDCPanelList;

        public enum IOFormatType
        {
            MNEMONIC,
            NUMERIC,
        }

        /// <summary>
        /// Returns the live table rather than a copy, so a caller that changes it changes this
        /// instance's lookups as well.
        /// </summary>
        public Hashtable GetResourceDeviceTable()
        {
            return _resourceDevicesTable;
        }

        /// <summary>
        /// True only when the index is 0 and DeviceID, ProtocolName and Port are all null; the
        /// loader gives every record a PortUsage when it creates it, so only records made
        /// elsewhere, such as the fallback from FindResourceDeviceByAlias, can pass.
        /// </summary>
        public static bool IsEmpty(ResourceDeviceInfo rdi)
        {
            if (rdi.LegacyDeviceIndex == 0 && rdi.DeviceID == null && rdi.ProtocolName == null && rdi.Port == null)
                return true;
            return false;
        }

        /// <summary>
        /// Searches switchers, then routers, then RCP panels, comparing ProtocolName (the alias
        /// read from the name element); the first hit in that order wins, so an alias present in
        /// two lists resolves to the switcher. No match yields a new record instead of null, which
        /// IsEmpty can detect.
        /// </summary>
        public static ResourceDeviceInfo FindResourceDeviceByAlias(string protocolName)
        {
            foreach (ResourceDeviceInfo rd in RDSwitcherList)
            {
                if (rd.ProtocolName == protocolName)
                    return rd;
            }
            foreach (ResourceDeviceInfo rd in RDRouterList)
            {
                if (rd.ProtocolName == protocolName)
                    return rd;
            }
            foreach (ResourceDeviceInfo rd in RDCPanelList)
            {
                if (rd.ProtocolName == protocolName)
                    return rd;
            }
            return new ResourceDeviceInfo();
        }

		/// <summary>
		/// Walks every value of the table and compares DeviceID, returning the first hit or null;
		/// since the loader keys the table by DeviceID, at most one stored value can match.
		/// </summary>
		public ResourceDeviceInfo GetResourceDeviceInfoByDeviceID(string deviceID)
		{
			IDictionaryEnumerator en = _resourceDevicesTable.GetEnumerator();
			while (en.MoveNext())
			{
				ResourceDeviceInfo rdi = (ResourceDeviceInfo)en.Value;
				if (rdi.DeviceID == deviceID)
				{
					return rdi;
				}
			}
			return null;
		}

		/// <summary>
		/// Same scan as the device ID lookup but on ProtocolName; Hashtable order is not fixed, so
		/// when two devices share an alias either may be returned. Null when none matches.
		/// </summary>
		public ResourceDeviceInfo GetResourceDeviceInfoByAlias(string deviceAlias)
		{
			IDictionaryEnumerator en = _resourceDevicesTable.GetEnumerator();
			while (en.MoveNext())
			{
				ResourceDeviceInfo rdi = (ResourceDeviceInfo)en.Value;
				if (rdi.ProtocolName == deviceAlias)
				{
					return rdi;
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces the static type lists, so records loaded through any earlier instance disappear
		/// from FindResourceDeviceByAlias, while that earlier instance keeps its own table.
		/// </summary>
		public ResourceDeviceTemplate()
		{
            RDSwitcherList = new List<ResourceDeviceInfo>();
            RDRouterList   = new List<ResourceDeviceInfo>();
            RDCPanelList   = new List<ResourceDeviceInfo>();
			_resourceDevicesTable    = new Hashtable();
		}

        /// <summary>
        /// Parses the file in one forward pass: root ResourceDevices, a version element that must
        /// hold 1, then consecutive device elements. Returns OK after the last device, FILE_MISSING
        /// when the file does not exist, and PARSE_ERROR after showing a message box for any
        /// exception; devices finished before a failure stay in the lists and the table.
        /// </summary>
        public LoadDefinitionResult LoadXMLDefinition(string templateFile)
        {
            ResourceDeviceInfo rdi;
            string strIOType;
            int maxReadLength = 0;
            int version = 0;
            string strProtocol;

            XmlTextReader t = null;
            try
            {
                FileInfo fi = new FileInfo(templateFile);
                Utils.ValidateFile(fi, "", Utils.__FUNCTION__("LoadXMLDefinition"), Utils.__LINE__());
                // A missing file is not treated as an error: FILE_MISSING is returned without any
                // message.
                if (fi.Exists)
                {
                    t = new XmlTextReader(templateFile);
                    t.WhitespaceHandling = WhitespaceHandling.None;
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched.
                    t.XmlResolver = null;
                    // Skips the XML declaration, comments and similar leading nodes so the reader
                    // sits on the root element.
                    t.MoveToContent();

                    // ReadStartElement throws XmlException when the root has another name, which
                    // lands in the error path.
                    t.ReadStartElement("ResourceDevices");

                    t.ReadStartElement("version");
                    version = t.ReadContentAsInt();
                    t.ReadEndElement();
                    if (version != 1)
                    {
                        throw new Exception("Unrecognized/unsupported version " + version.ToString());
                    }

                    // Loops only while the current node is a device element; after a device is
                    // closed, a comment or any other node in that place ends the loop, and nothing
                    // after it is read.
                    while (!t.EOF && t.Name == "device")
                    {
                        t.ReadStartElement("device");

                        rdi = new ResourceDeviceInfo();
                        // Each record gets its own PortUsage before any child is read, because
                        // most of the cases below write into Port.
                        rdi.Port = new PortUsage();
                        // Handles one node per pass until the device's end tag; element names are
                        // lowercased first, so Device_ID and device_id are treated alike.
                        do
                        {
                            if (t.NodeType == System.Xml.XmlNodeType.Element)
                            {
                                string elementName = t.Name.ToLower();
                                // Enters the child so the case below reads its content; the
                                // ReadEndElement after the switch then closes it, so every case
                                // must leave the reader on that end tag.
                                t.ReadStartElement(t.Name);
                                switch (elementName)
                                {
                                    case "device_id":
                                        rdi.DeviceID = t.ReadString();
                                        break;
                                    // value expected to start at 1.  Used to assign switcher on-screen row lables.
                                    case "device_index":
                                    // Both names set the same field and also seed TSIDeviceIndex,
                                    // so order matters: tsi_device_index 7 followed by
                                    // legacy_device_index 3 leaves both at 3, while the reverse
                                    // order gives 3 and 7.
                                    case "legacy_device_index":
                                        rdi.LegacyDeviceIndex = Convert.ToInt32(t.ReadString());
                                        rdi.TSIDeviceIndex = rdi.LegacyDeviceIndex; // default to old index
                                        break;
                                    case "tsi_device_index":
                                        rdi.TSIDeviceIndex = t.ReadContentAsInt();
                                        break;
                                    case "name":	// device alias.  alias cannot be same as device id, even though, normally,  it probably would be.
                                        rdi.ProtocolName = t.ReadString();
                                        break;
                                    case "use_tcpip":
                                        // Boolean elements use XML boolean syntax, so "true",
                                        // "false", "1" and "0" parse, and any other text throws
                                        // and fails the load.
                                        rdi.Port.UseTCPIP = t.ReadContentAsBoolean();
                                        break;
                                    case "use_secondary_ip":
                                        rdi.Port.UseSecondaryTCPIP = t.ReadContentAsBoolean();
                                        break;
                                    case "use_comport":
                                        rdi.Port.UseComm = t.ReadContentAsBoolean();
                                        break;
                                    case "use_secondary_comport":
                                        rdi.Port.UseSecondaryComm = t.ReadContentAsBoolean();
                                        break;
                                    case "use_device_address":
                                        rdi.Port.UseDeviceAddress = t.ReadContentAsBoolean();
                                        break;
                                    case "use_username_password":
                                        rdi.Port.UseUsernamePassword = t.ReadContentAsBoolean();
                                        break;
                                    case "use_device_url":
                                        rdi.Port.UseDeviceUrl = t.ReadContentAsBoolean();
                                        break;
                                    case "type":
                                        // The type text is compared in lower case; an unknown
                                        // value throws and fails the whole file, not only this
                                        // device.
                                        strProtocol = t.ReadString().ToLower();
                                        if (strProtocol == "router")
                                            rdi.Type = PortDeviceType.ROUTER;
                                        else if (strProtocol == "switcher")
                                            rdi.Type = PortDeviceType.SWITCHER;
                                        else if (strProtocol == "rcp")
                                            rdi.Type = PortDeviceType.RCP;
                                        else if (strProtocol == "lcp")
                                            rdi.Type = PortDeviceType.LCP;
                                        else
                                            throw new Exception("Unrecognized port device type: " + strProtocol);

                                        break;
                                    case "default_comm_settings":
                                        // Expects exactly this child order: baud, a data-bits
                                        // element named startbits or databits, parity, then
                                        // stopbits; any other order throws.
                                        t.ReadStartElement("baud");
                                        rdi.Port.DefaultBaudRate = t.ReadContentAsInt();
                                        t.ReadEndElement();
                                        // The data bits value may sit in either a startbits or a
                                        // databits element, and both are stored as
                                        // DefaultDataBits.
                                        if (t.Name == "startbits" || t.Name == "databits")
                                            t.ReadStartElement(t.Name); // startbits or databits
                                        rdi.Port.DefaultDataBits = t.ReadContentAsInt();
                                        t.ReadEndElement();
                                        t.ReadStartElement("parity");
                                        rdi.Port.DefaultParity = t.ReadString();  // parity
                                        t.ReadEndElement();
                                        t.ReadStartElement("stopbits");
                                        rdi.Port.DefaultStopBits = t.ReadContentAsInt(); // stopbits
                                        t.ReadEndElement();
                                        // Marks the port as having file-supplied serial settings;
                                        // it is set only after all four values have parsed.
                                        rdi.Port.PreDefinedComSettings = true;
                                        break;
                                    case "input_regex_format":
                                        rdi.InputIORegExFilter = t.ReadString();
                                        break;
                                    case "output_regex_format":
                                        rdi.OutputIORegExFilter = t.ReadString();
                                        break;
                                    case "level_regex_format":
                                        rdi.LevelRegExFilter = t.ReadString();
                                        break;
                                    case "io_display_format":
                                        if (rdi.IODisplayFormat == null)
                                        {
                                            rdi.IODisplayFormat = new List<string>();
                                        }
                                        rdi.IODisplayFormat.Add(t.ReadString());
                                        break;
                                    case "io_start":
                                        rdi.IOStartValue = t.ReadContentAsInt();
                                        break;
                                    case "io_display_prefix":
                                        rdi.IODisplayPrefix = t.ReadString();
                                        break;
                                    case "io_type":
                                        strIOType = t.ReadString().ToLower();
                                        if (strIOType == "numeric")
                                        {
                                            rdi.IOType = IOFormatType.NUMERIC;
                                        }
                                        else
                                        {	// default
                                            rdi.IOType = IOFormatType.MNEMONIC;
                                        }
                                        break;
                                    case "level_optional":
                                        rdi.OptionalLevel = t.ReadContentAsBoolean();
                                        break;
                                    case "supported_io_msg":
                                        // The content is read and dropped; nothing in the record
                                        // keeps it.
                                        t.ReadString();
                                        break;
                                    case "primary_ip_port_field":
                                        // Only the text "required", in any case, makes the field
                                        // required; any other text, empty included, makes it
                                        // optional.
                                        if (t.ReadString().ToLower() == "required")
                                            rdi.Port.PrimaryIPPortValueState = PortUsage.PortValueState.REQUIRED;
                                        else
                                            rdi.Port.PrimaryIPPortValueState = PortUsage.PortValueState.OPTIONAL;
                                        break;
                                    case "secondary_ip_port_field":
                                        if (t.ReadString().ToLower() == "required")
                                            rdi.Port.SecondaryIPPortValueState = PortUsage.PortValueState.REQUIRED;
                                        else
                                            rdi.Port.SecondaryIPPortValueState = PortUsage.PortValueState.OPTIONAL;
                                        break;
                                    case "default_primary_network_port":
                                        rdi.Port.DefaultPrimaryNetworkPort = t.ReadContentAsInt();
                                        break;
                                    case "default_secondary_network_port":
                                        rdi.Port.DefaultSecondaryNetworkPort = t.ReadContentAsInt();
                                        break;
                                    case "allow_primary_network_port_override":
                                        rdi.Port.AllowPrimaryPortOverride = t.ReadContentAsBoolean();
                                        break;
                                    case "allow_secondary_network_port_override":
                                        rdi.Port.AllowSecondaryPortOverride = t.ReadContentAsBoolean();
                                        break;
                                    case "network_protocol":
                                        // tcp or udp selects that protocol; any other text gives
                                        // NONE rather than an error.
                                        string strProto = t.ReadString().ToLower();
                                        if (strProto == "tcp")
                                            rdi.Port.SupportedNetworkProtocol = PortUsage.NetworkProtocol.TCP;
                                        else if (strProto == "udp")
                                            rdi.Port.SupportedNetworkProtocol = PortUsage.NetworkProtocol.UDP;
                                        else
                                            rdi.Port.SupportedNetworkProtocol = PortUsage.NetworkProtocol.NONE;
                                        break;
                                    case "allow_port_sharing":
                                        rdi.PortSharing = t.ReadContentAsBoolean();
                                        break;
                                    case "secondary_comport_optional":
                                        rdi.Port.IsSecondaryCommOptional = t.ReadContentAsBoolean();
                                        break;
                                    case "secondary_ip_optional":
                                        rdi.Port.IsSecondaryTCPIPOptional = t.ReadContentAsBoolean();
                                        break;
                                    case "use_as_name_source":
                                        rdi.Port.SupportsNameSource = t.ReadContentAsBoolean();
                                        break;
                                    case "use_as_config_source":
                                        rdi.Port.SupportsCfgImport = t.ReadContentAsBoolean();
                                        break;
                                    case "always_create_inputs":
                                        rdi.Port.SupportsRouterCreateAllInputs = t.ReadContentAsBoolean();
                                        break;
                                    case "always_create_outputs":
                                        rdi.Port.SupportsRouterCreateAllOutputs = t.ReadContentAsBoolean();
                                        break;
                                    case "non_volatile":
                                        rdi.Port.SupportsRouterNonVolatileXpt = t.ReadContentAsBoolean();
                                        break;
                                    case "default_program_bus":
                                        rdi.DefaultProgramBus = t.ReadString();
                                        break;
                                    case "default_preset_bus":
                                        rdi.DefaultPresetBus = t.ReadString();
                                        break;
                                    case "default_external_bus":
                                        rdi.DefaultExternalBus = t.ReadString();
                                        break;
                                    case "device_attrib":	// device specific attributes
                                        string attribName;
                                        string attribVal;
                                        // Each device_attrib must hold a name element followed by
                                        // a value element, in that order.
                                        t.ReadStartElement("name");
                                        attribName = t.ReadString();
                                        t.ReadEndElement();
                                        t.ReadStartElement("value");
                                        attribVal = t.ReadString();
                                        t.ReadEndElement();
                                        rdi.DeviceAttribList.Add(attribName, attribVal);
                                        break;
                                    default:
                                        // An unknown element is skipped by moving one node, which
                                        // steps over a plain text value onto the closing tag that
                                        // the shared ReadEndElement expects.
                                        t.Read();	// For those nodes we don't currently read
                                        break;
                                }
                                t.ReadEndElement();

                            }
                            else if (t.NodeType == System.Xml.XmlNodeType.EndElement && t.Name == "device")
                            {
                                // At the device's end tag the record is classified. Routers and
                                // switchers look up the ResourceIO spec with the same DeviceID and
                                // set HasDefaultReEntries when its re-entry list has at least one
                                // name, for example when its reentries text split into two names.
                                if (rdi.Type == PortDeviceType.ROUTER)
                                {
                                    if (!string.IsNullOrEmpty(rdi.DeviceID))
                                    {
                                        // An ID missing from ResourceIO's table returns an empty
                                        // spec with a null ReEntryList, so the flag stays false.
                                        ResourceIO.ResourceIOSpec ss = ResourceIO.GetResourceIOSpec(rdi.DeviceID);
                                        if (ss.ReEntryList != null && ss.ReEntryList.Length > 0)
                                        {
                                            rdi.Port.HasDefaultReEntries = true;
                                        }
                                    }
                                    RDRouterList.Add(rdi);
                                }
                                else if (rdi.Type == PortDeviceType.SWITCHER)
                                {
                                    if (!string.IsNullOrEmpty(rdi.DeviceID))
                                    {
                                        ResourceIO.ResourceIOSpec ss = ResourceIO.GetResourceIOSpec(rdi.DeviceID);
                                        if (ss.ReEntryList != null && ss.ReEntryList.Length > 0)
                                        {
                                            rdi.Port.HasDefaultReEntries = true;
                                        }
                                    }
                                    RDSwitcherList.Add(rdi);
                                }
                                else if (rdi.Type == PortDeviceType.RCP)
                                {
                                    RDCPanelList.Add(rdi);
                                }
                                else
                                {
                                    // Any other type, LCP included, is filed with the routers and
                                    // logged.
                                    RDRouterList.Add(rdi);
                                    Trace.LogError("Device type " + rdi.Type.ToString() + " not a switcher or router.  Assume type router.");
                                }
                                
                                // Hashtable rejects a null key, so a device without a device_id
                                // element throws here after it was already added to a type list,
                                // and the load ends in the error path.
                                _resourceDevicesTable[rdi.DeviceID] = rdi;
                                Trace.TraceEvent("ResourceDevice: Added device ID: " + rdi.DeviceID.ToString() + "  Protocol: " + rdi.ProtocolName + "  Uses TCP/IP? " + rdi.Port.UseTCPIP.ToString());
                                ++maxReadLength;

                                // Consumes the device end tag so the outer loop sees the next
                                // sibling; break leaves the child loop for that check.
                                t.ReadEndElement();
                                break;
                            }
                            else
                            {
                                t.Read();	// comments, processing instructions and other non-element nodes
                            }
                        } while (!t.EOF);

                    }
                    t.Close();
                    return LoadDefinitionResult.OK;
                }
                else
                {
                    return LoadDefinitionResult.FILE_MISSING;
                }
            }
            catch (Exception err)
            {
                // The message reports the reader's current line, or "?" when the reader was never
                // created, for example when opening the file threw.
                MessageBox.Show("Problem encountered while reading definition file: " +
                        templateFile + "\nLine #: " + (t == null ? "?" : t.LineNumber.ToString()) + "\nException: " + err.Message,
                        "Device definition XML parse error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Trace.WriteException(err);
                if (t != null)
                    t.Close();
            }
            // Reached only from the catch block, since both other branches return earlier.
            return LoadDefinitionResult.PARSE_ERROR;
        }
	}

}
