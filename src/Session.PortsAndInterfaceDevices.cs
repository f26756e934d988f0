/*
 * Writes a session's port devices and interface-device tables to XML, and reads one
 * interface-device section back into the session's tables. Each save method opens a section
 * element, writes the grid's sort state as attributes on it, then writes one entry per row in the
 * list's unsorted order and closes the section. Loading walks a section node by node and keeps
 * each field of an entry in local variables until the entry's end tag. At that point it builds the
 * device object for the recorded type and sets its reserved codes with SetUniqueIdChar. It then
 * hands the device to AddParallelDeviceEntry and derives GPI addresses from the device's address
 * range. The LCP sections are written only when PortDeviceList.lcpPortDeviceList has entries; both
 * SaveSessionLCPPort and SaveSessionInterfaceDevices check it.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Diagnostics;

namespace TallyConsoleApplication
{
    public partial class Session
    {
        #region PortDevice
        /// <summary>
        /// Save out a <port> element and all the matching fields.
        /// </summary>
        /// <param name="writer">XML writer</param>
        /// <param name="portdev">port device to save</param>
        /// <param name="id">matching element id</param>
        private void SaveSessionPort(XmlTextWriter writer, SortableBindingList<PortDevice> portdev, string id)
        {
            // The grid is used only to supply the sort state that WriteSectionSortAttributes
            // records on the section element; rows are not read from it.
            DynamicTableGridView grid = frmTallySystem.GetGridView(GridType.PORT_DEVICE);

            // The section is named by id and each row by id + "_entry". For example, an id of
            // "ports" gives <ports> holding <ports_entry> children.
            writer.WriteStartElement(id);
            // The sort attributes must come before any child element is written, because
            // XmlTextWriter cannot add attributes to an element once its content has started.
            WriteSectionSortAttributes(writer, grid, portdev);

            // The loop goes over the unsorted list, so entries keep the list's underlying order
            // whatever sort the grid shows; the sort itself travels only as the section
            // attributes.
            foreach (PortDevice objRow in portdev.GetUnsortedList())
            {
                // Null rows, read-only rows and rows with an empty name produce no entry at all,
                // so the section can hold fewer entries than the list has rows.
                if (objRow == null) continue;
                if (objRow.ReadOnly) continue;

                if (string.IsNullOrEmpty(objRow.Name)) continue; // there is no name to save

                // Only a ROUTER row whose name equals DADeviceName is left out; a row of any other
                // type with that same name is still written.
                if (objRow.Type == PortDeviceType.ROUTER && objRow.Name == DADeviceName) // don't save da device, we always generate this for user
                    continue;

                // Every entry gets the same fixed run of child elements, one per property, written
                // in this order.
                writer.WriteStartElement(id + "_entry");

                WriteXMLElementSet(writer, "name", objRow.Name);
                WriteXMLElementSet(writer, "alias_name", objRow.AliasName);
                WriteXMLElementSet(writer, "port_type", objRow.Type.ToString());

                // device_id is written in every entry, as an empty value when the row has no
                // deviceInfo, so the element is never missing.
                if (objRow.deviceInfo != null)
                    WriteXMLElementSet(writer, "device_id", objRow.deviceInfo.DeviceID);
                else
                    WriteXMLElementSet(writer, "device_id", "");

                WriteXMLElementSet(writer, "VIP_group_name", objRow.VIPGroupName);
                WriteXMLElementSet(writer, "tsi", objRow.TSIName);
                WriteXMLElementSet(writer, "device_address", objRow.DeviceAddress);
                WriteXMLElementSet(writer, "ip_address1", objRow.PrimaryIPOctets);
                WriteXMLElementSet(writer, "ip_address2", objRow.SecondaryIPOctets);
                // Boolean flags go through ToString and are stored as "True" or "False".
                WriteXMLElementSet(writer, "override_default_primary_IP_port", objRow.OverridePrimaryIPPort.ToString());
                WriteXMLElementSet(writer, "override_default_secondary_IP_port", objRow.OverrideSecondaryIPPort.ToString());
                WriteXMLElementSet(writer, "primary_IP_override_port", objRow.PrimaryOverridePort);
                WriteXMLElementSet(writer, "secondary_IP_override_port", objRow.SecondaryOverridePort);
                WriteXMLElementSet(writer, "primary_comport", objRow.PrimaryCOMPort);
                WriteXMLElementSet(writer, "secondary_comport", objRow.SecondaryCOMPort);
                WriteXMLElementSet(writer, "override_default_comm_settings", objRow.OverrideCommSettings.ToString());
                WriteXMLElementSet(writer, "baud", objRow.BaudRate);
                WriteXMLElementSet(writer, "data_bits", objRow.DataBits);
                WriteXMLElementSet(writer, "stop_bits", objRow.StopBits);
                WriteXMLElementSet(writer, "parity", objRow.Parity);
                WriteXMLElementSet(writer, "gpi_base_address", objRow.GPIBaseAddress);
                WriteXMLElementSet(writer, "UserName", objRow.UserName);
                WriteXMLElementSet(writer, "Password", objRow.Password);
                WriteXMLElementSet(writer, "DeviceUrl", objRow.DeviceUrl);
                WriteXMLElementSet(writer, "unique_idx", objRow.UniqueIndex);

                // Each address in MVPIPAddressList becomes its own mvp_ip_address element with the
                // same name, so an entry can hold zero or many. An empty list writes none, and the
                // list has to exist because Count is read on it.
                for (int i = 0; i < objRow.MVPIPAddressList.Count; i++)
                {
                    WriteXMLElementSet(writer, "mvp_ip_address", objRow.MVPIPAddressList[i]);
                }

                // The six router_* flags are written only for ROUTER and DOWNSTREAM_KEY rows;
                // other types omit the elements. The int casts compare the underlying enum values,
                // which gives the same result as comparing the enum members directly.
                if (objRow.Type == (PortDeviceType.ROUTER) || (int)objRow.Type == (int)PortDeviceType.DOWNSTREAM_KEY)   // preset to true for both so that the operator can select the item
                    WriteXMLElementSet(writer, "router_as_short_name_source", objRow.UsedAsShortNameSource.ToString());
                if (objRow.Type == (PortDeviceType.ROUTER) || (int)objRow.Type == (int)PortDeviceType.DOWNSTREAM_KEY)   // preset to true for both so that the operator can select the item
                    WriteXMLElementSet(writer, "router_as_long_name_source", objRow.UsedAsLongNameSource.ToString());
                if (objRow.Type == (PortDeviceType.ROUTER) || (int)objRow.Type == (int)PortDeviceType.DOWNSTREAM_KEY)   // preset to true for both so that the operator can select the item
                    WriteXMLElementSet(writer, "router_creates_all_inputs", objRow.CreatesAllInputs.ToString());
                if (objRow.Type == (PortDeviceType.ROUTER) || (int)objRow.Type == (int)PortDeviceType.DOWNSTREAM_KEY)   // preset to true for both so that the operator can select the item
                    WriteXMLElementSet(writer, "router_creates_all_outputs", objRow.CreatesAllOutputs.ToString());
                if (objRow.Type == (PortDeviceType.ROUTER) || (int)objRow.Type == (int)PortDeviceType.DOWNSTREAM_KEY)   // preset to true for both so that the operator can select the item
                    WriteXMLElementSet(writer, "router_non_volatile", objRow.NonVolatile.ToString());
                if (objRow.Type == (PortDeviceType.ROUTER) || (int)objRow.Type == (int)PortDeviceType.DOWNSTREAM_KEY)   // preset to true for both so that the operator can select the item
                    WriteXMLElementSet(writer, "router_as_configuration_source", objRow.UsedAsConfigurationSource.ToString());
                // The input and output sizes are written for ROUTER rows only, not for
                // DOWNSTREAM_KEY, unlike the flags above.
                if (objRow.Type == (PortDeviceType.ROUTER))
                    WriteXMLElementSet(writer, "router_input_size", objRow.RouterInputSize);
                if (objRow.Type == (PortDeviceType.ROUTER))
                    WriteXMLElementSet(writer, "router_output_size", objRow.RouterOutputSize);

                // The two re-entries flags are written for every type, after the type-specific
                // elements.
                WriteXMLElementSet(writer, "use_default_re-entries_list", objRow.UseDefaultReEntries.ToString());
                WriteXMLElementSet(writer, "modified_re-entries_list", objRow.ModifiedDefaultReEntries.ToString());

                writer.WriteEndElement(); // end Port_entry
            }
            // The section element is closed even when no row qualified, which leaves an empty
            // section in the file.
            writer.WriteEndElement(); // end Router_List
        }

        /// <summary>
        /// Writes LCP port rows with the same section, entry and skip rules as SaveSessionPort but
        /// only name, type, device id, group and TSI. The group is stored under LCP_group_name.
        /// </summary>
        private void SaveSessionLCPPort(XmlTextWriter writer, SortableBindingList<PortDevice> portdev, string id)
        {
            DynamicTableGridView grid = frmTallySystem.GetGridView(GridType.PORT_DEVICE);

            // The gate checks PortDeviceList.lcpPortDeviceList rather than the portdev argument;
            // when that list is empty no section element is written at all, not even an empty one.
            if (PortDeviceList.lcpPortDeviceList.Count == 0) return;

            writer.WriteStartElement(id);
            WriteSectionSortAttributes(writer, grid, portdev);

            foreach (PortDevice objRow in portdev.GetUnsortedList())
            {
                if (objRow == null) continue;
                if (objRow.ReadOnly) continue;

                if (string.IsNullOrEmpty(objRow.Name)) continue; // there is no name to save

                if (objRow.Type == PortDeviceType.ROUTER && objRow.Name == DADeviceName) // don't save da device, we always generate this for user
                    continue;

                writer.WriteStartElement(id + "_entry");

                WriteXMLElementSet(writer, "name", objRow.Name);
                WriteXMLElementSet(writer, "port_type", objRow.Type.ToString());

                // When the row has no deviceInfo the literal "IMAGE_VIDEO_LCP" is written as
                // device_id, where SaveSessionPort writes an empty value.
                if (objRow.deviceInfo != null)
                    WriteXMLElementSet(writer, "device_id", objRow.deviceInfo.DeviceID);
                else
                    WriteXMLElementSet(writer, "device_id", "IMAGE_VIDEO_LCP");

                // The LCP group is taken from the VIPGroupName property.
                WriteXMLElementSet(writer, "LCP_group_name", objRow.VIPGroupName);
                WriteXMLElementSet(writer, "tsi", objRow.TSIName);

                writer.WriteEndElement(); // end Port_entry
            }
            writer.WriteEndElement(); // end Router_List
        }

        #endregion PortDevice

        #region ParallelDevice
        /// <summary>
        /// Load in all our Interface Device Table XML entries.
        /// </summary>
        /// <param name="reader">XML reader</param>
        /// <param name="s">session</param>
        /// <param name="loadFileAsReadOnly"></param>
        /// <param name="ex">return exception</param>
        /// <returns>true on success, false on error.</returns>

        private bool LoadSessionInterfaceDevices(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            // The prefix matches every section name the switch below handles, because
            // "interface_devices_..." begins with "interface_device". elementName + "_entry" gives
            // the entry tag "interface_device_entry".
            string elementName = "interface_device";
            // These locals build up one entry's fields between its start and end tags. A field
            // missing from an entry keeps whatever value the local already holds when the device
            // is built.
            ParallelInterfaceDeviceType deviceType = ParallelInterfaceDeviceType.NONE;
            string name = null;
            string portName = null;
            string aliasName = null;
            string group = null;
            string serial = null;
            string ip = null;
            string ipport = null;
            string size = null;
            string addressBlock = null;
            string deviceAddress = null;
            bool tcp = false;
            bool active = true;
            // hasEntry is true only between an entry's start tag and its end tag. While it is
            // false, child elements are skipped instead of being read as fields.
            bool hasEntry = false;


            // These temporaries hold the three attributes of one alias element while its GPI
            // definition is built.
            string tempAlias = null;
            string tempGPIInput = null;
            string tempColor = null;

            // GPI input definitions from the current entry collect here. A device that takes them
            // is given this list, and a fresh list replaces it so the next entry starts empty.
            SortableBindingList<GPIInputDefinition> defTable = new SortableBindingList<GPIInputDefinition>();

            // grid receives the section's sort attributes, and gridInput receives those of the
            // nested gpi_input_definitions element.
            DynamicTableGridView grid = frmTallySystem.GetGridView(GridType.PARALLEL_DEVICE_INTERFACE);
            DynamicTableGridView gridInput = frmTallySystem.GetGridView(GridType.GPI_INPUT_DEFINITIONS);

            try
            {
                // The reader must already sit on the section's start element; anything else
                // throws, and the outer catch turns that into a false return with ex set.
                if (reader.Name.StartsWith(elementName))
                {
                    // An empty section element such as <interface_devices_4211/> is stepped over,
                    // and the method returns true without adding any device.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();  // start or end
                    }
                    else
                    {
                        // Each known section name passes its target table list to
                        // ReadSectionSortAttributes; when that returns false, the start tag is
                        // consumed here instead.
                        string sectionName = reader.Name;
                        switch (sectionName)
                        {
                            case "interface_devices_4211":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDevice4211List))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_4212":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDevice4212List))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_RCP":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDeviceRCPList))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_LCP":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.LCPDeviceList))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_VGPI":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDeviceVGPIList))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_EmberPlus":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDeviceEmberPlusList))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_GrassValleyLDK":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDeviceGrassValleyLDKList))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_ModbusRtu":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDeviceModbusRtuList))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_ModbusAscii":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDeviceModbusAsciiList))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_Smpte2110":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDeviceSmpte2110List))
                                    reader.ReadStartElement(sectionName);
                                break;
                            case "interface_devices_Future":
                                if (!ReadSectionSortAttributes(reader, grid, Tables.interfaceDeviceFutureList))
                                    reader.ReadStartElement(sectionName);
                                break;

                            // For an unlisted name, ReadStartElement expects the element to be
                            // exactly "interface_device". Any other name with that prefix makes it
                            // throw an XmlException, so the load ends in the outer catch and
                            // returns false.
                            default:
                                reader.ReadStartElement(elementName);
                                break;
                        }

                        // Elements and end elements are handled below, and every other node kind
                        // is passed over with Skip. The normal exit is the return at the section's
                        // end tag; reaching EOF first falls through to return true.
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // The name and the empty flag are taken before the start tag is
                                // consumed, because after ReadStartElement the reader sits on the
                                // following node.
                                string s1 = reader.Name;
                                bool isEmptyElement = reader.IsEmptyElement;

                                // Every element's start tag is consumed here.
                                // gpi_input_definitions may also carry sort attributes, which are
                                // read into defTable for the GPI grid.
                                switch (s1)
                                {
                                    case "gpi_input_definitions":
                                        if (!ReadSectionSortAttributes(reader, gridInput, defTable))
                                            reader.ReadStartElement(s1);
                                        break;

                                    default:
                                        reader.ReadStartElement(s1);
                                        break;

                                }
                                try
                                {
                                    // Empty elements have no text to read, so a self-closing tag
                                    // such as <name/> leaves the matching local unchanged.
                                    if (!isEmptyElement)
                                    {

                                        // An entry start tag only arms hasEntry; its fields arrive
                                        // as later elements, one pass of the loop each.
                                        if (s1 == elementName + "_entry")
                                        {
                                            hasEntry = true;
                                        }
                                        else if (!hasEntry)
                                        {
                                            // Outside an entry, the node after the start tag is
                                            // passed over with Skip rather than read as a field.
                                            reader.Skip();
                                        }
                                        else
                                        {
                                            // Text fields are read with ReadString and then closed
                                            // with ReadEndElement. If a field holds child elements
                                            // instead of plain text, ReadEndElement throws and the
                                            // inner catch absorbs the error.
                                            switch (s1)
                                            {
                                                case "device_type":
                                                    // Enum.Parse needs the exact enum member name and
                                                    // throws ArgumentException on anything else; the
                                                    // inner catch absorbs that. The type recorded here
                                                    // decides which device class is built at the entry's
                                                    // end tag.
                                                    deviceType = (ParallelInterfaceDeviceType)Enum.Parse(typeof(ParallelInterfaceDeviceType), reader.ReadString());
                                                    reader.ReadEndElement(); // ending device tag
                                                    break;
                                                case "name":
                                                    name = reader.ReadString();
                                                    reader.ReadEndElement(); // ending name tag
                                                    break;
                                                case "port_name":
                                                    portName = reader.ReadString();
                                                    reader.ReadEndElement(); // ending name tag
                                                    break;
                                                case "alias_name":
                                                    aliasName = reader.ReadString();
                                                    reader.ReadEndElement(); // ending name tag
                                                    break;

                                                case "group_name":
                                                    group = reader.ReadString();
                                                    reader.ReadEndElement(); // ending group tag
                                                    break;
                                                case "serial":
                                                    serial = reader.ReadString();
                                                    reader.ReadEndElement(); // ending serial tag
                                                    break;
                                                case "ip_address":
                                                    ip = reader.ReadString();
                                                    reader.ReadEndElement(); // ending IP tag
                                                    break;
                                                case "ip_port":
                                                    ipport = reader.ReadString();
                                                    reader.ReadEndElement(); // ending IP tag
                                                    break;
                                                case "device_address":
                                                    deviceAddress = reader.ReadString();
                                                    reader.ReadEndElement(); // ending device_address tag
                                                    break;
                                                case "tcp":
                                                    // ReadContentAsBoolean accepts the xs:boolean forms
                                                    // "true", "false", "1" and "0"; other text throws
                                                    // and is absorbed by the inner catch, leaving tcp
                                                    // unchanged.
                                                    tcp = reader.ReadContentAsBoolean();
                                                    reader.ReadEndElement(); // ending tcp tag
                                                    break;
                                                case "active":
                                                    active = reader.ReadContentAsBoolean();
                                                    reader.ReadEndElement(); // ending active tag
                                                    break;
                                                case "size":
                                                    size = reader.ReadString();
                                                    reader.ReadEndElement(); // ending size tag
                                                    break;
                                                case "address_block":
                                                    addressBlock = reader.ReadString();
                                                    reader.ReadEndElement(); // ending address tag
                                                    break;

                                                case "gpi_input_definitions":
                                                    // Each adjacent alias element adds at most one
                                                    // definition, and the loop stops at the first node
                                                    // not named alias. The ReadEndElement after the loop
                                                    // then closes gpi_input_definitions.
                                                    while (reader.Name == "alias")
                                                    {
                                                        // MoveToAttribute positions the reader on the
                                                        // attribute, and ReadAttributeValue plus Value yield
                                                        // its text.
                                                        reader.MoveToAttribute("name");
                                                        reader.ReadAttributeValue();
                                                        tempAlias = reader.Value;
                                                        reader.MoveToAttribute("gpi_input");
                                                        reader.ReadAttributeValue();
                                                        tempGPIInput = reader.Value;
                                                        reader.MoveToAttribute("color");
                                                        reader.ReadAttributeValue();
                                                        tempColor = reader.Value;
                                                        // Read moves past the alias element to the next
                                                        // node, which the while test then checks.
                                                        reader.Read();
                                                        // A definition is kept when its name or its input is
                                                        // non-empty; a color on its own is not enough. For
                                                        // example, name="" gpi_input="3" is kept with Value
                                                        // "3".
                                                        if (!string.IsNullOrEmpty(tempAlias) || !String.IsNullOrEmpty(tempGPIInput))
                                                        {
                                                            GPIInputDefinition def = new GPIInputDefinition();
                                                            def.Name = tempAlias;
                                                            def.Value = tempGPIInput;
                                                            def.SelectedColor = tempColor;
                                                            // Definitions are marked read-only when the whole
                                                            // file is loaded as read-only, the same as the
                                                            // devices that take them.
                                                            def.ReadOnly = loadFileAsReadOnly;
                                                            defTable.Add(def);
                                                        }
                                                    }
                                                    reader.ReadEndElement();
                                                    break;

                                                default:
                                                    {
                                                        // An unknown field is traced with the method's name
                                                        // and then skipped, so the rest of the entry still
                                                        // loads.
                                                        Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + s1 + ">.  Skipping...");
                                                        reader.Skip();
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // An exception while reading one element leaves that field
                                    // unset, and the loop carries on from wherever the reader
                                    // stopped.
                                    Utils.Breakpoint();
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // A device is built only at the entry's end tag, and only if a
                                // start tag armed hasEntry.
                                if (reader.Name == elementName + "_entry")
                                {
                                    if (hasEntry)
                                    {
                                        hasEntry = false;

                                        try
                                        {
                                            // The device class is chosen from deviceType. A type
                                            // with no case here, such as NONE when no device_type
                                            // was read, builds nothing.
                                            switch (deviceType)
                                            {
                                                case ParallelInterfaceDeviceType.PARALLEL_4211:
                                                    // The 4211 type is created directly and gets name,
                                                    // port, alias and size only; it has no IP, TCP or
                                                    // device-address fields and no SetUniqueIdChar call.
                                                    Parallel4211Device dev4 = new Parallel4211Device();
                                                    dev4.ReadOnly = loadFileAsReadOnly;
                                                    dev4.Name = name;
                                                    dev4.PortName = portName;
                                                    dev4.AliasName = aliasName;
                                                    dev4.Size = size;

                                                    // The hash is keyed by PrimaryKey, so when two
                                                    // definitions share a key the later one wins.
                                                    // Replacing defTable afterwards keeps these
                                                    // definitions from reaching the next entry.
                                                    if (defTable.Count > 0)
                                                    {
                                                        dev4.GPIInputDefTable = defTable;
                                                        foreach (GPIInputDefinition adef in defTable)
                                                        {
                                                            dev4.GetGPIInputDefHash()[adef.PrimaryKey] = adef;
                                                        }
                                                        defTable = new SortableBindingList<GPIInputDefinition>();
                                                    }

                                                    // A CANCELLED result from AddParallelDeviceEntry
                                                    // stops the whole load with false. ex is not set in
                                                    // that case, which tells a cancel apart from an
                                                    // error.
                                                    if (AddParallelDeviceEntry(s, deviceType, dev4, loadFileAsReadOnly) ==
                                                        TableOperationResult.CANCELLED) return false;

                                                    // A numeric Value is treated as a 1-based offset
                                                    // from MinAddressRange. For example, MinAddressRange
                                                    // 200 and Value "5" give Address "204". The sum uses
                                                    // MinAddressRange as it stands after the add call;
                                                    // empty or non-numeric values leave Address as it
                                                    // was.
                                                    if (dev4.GPIInputDefTable != null)
                                                    {
                                                        foreach (GPIInputDefinition aDefItem in dev4.GPIInputDefTable)
                                                        {
                                                            if (!string.IsNullOrEmpty(aDefItem.Value) && Utils.IsNumeric(aDefItem.Value))
                                                                aDefItem.Address = (dev4.MinAddressRange + Convert.ToInt32((aDefItem.Value)) - 1).ToString();
                                                        }
                                                    }

                                                    break;

                                                // These seven types share one path.
                                                // GetParallelDevice has a case for each of them, so
                                                // dev is not null here.
                                                case ParallelInterfaceDeviceType.PARALLEL_4212:
                                                case ParallelInterfaceDeviceType.PARALLEL_EMBER_PLUS:
                                                case ParallelInterfaceDeviceType.PARALLEL_GRASS_VALLEY_LDK:
                                                case ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU:
                                                case ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII:
                                                case ParallelInterfaceDeviceType.PARALLEL_SMPTE_2110:
                                                case ParallelInterfaceDeviceType.PARALLEL_FUTURE:
                                                    ParallelInterfaceDevice dev = GetParallelDevice(deviceType);
                                                    dev.ReadOnly = loadFileAsReadOnly;
                                                    dev.Name = name;
                                                    dev.PortName = portName;
                                                    dev.AliasName = aliasName;
                                                    dev.ParallelIPAddress = ip;
                                                    dev.ParallelIPPort = ipport;
                                                    dev.Size = size;
                                                    // Only this branch and the virtual GPI branch use
                                                    // the IP port, and only this branch uses the TCP and
                                                    // active flags.
                                                    dev.IsTCP = tcp;
                                                    dev.IsActive = active;

                                                    // The result of SetUniqueIdChar is not checked. When
                                                    // the port, device or library entry is missing, the
                                                    // reserved codes keep the values the new object was
                                                    // created with.
                                                    SetUniqueIdChar(ref dev);

                                                    // The "0" fallback applies only while deviceAddress
                                                    // is still null. The reset after each entry sets it
                                                    // to an empty string, and an empty string is
                                                    // assigned as it is.
                                                    if (deviceAddress != null)
                                                        dev.DeviceAddress = deviceAddress;
                                                    else
                                                        dev.DeviceAddress = "0";

                                                    // The 4212 subtype is derived from size: "48" gives
                                                    // TXI-48, "80" gives TXI-80 and "16" gives TXI-16.
                                                    // Any other size leaves the subtype as the object
                                                    // was created.
                                                    if (deviceType == ParallelInterfaceDeviceType.PARALLEL_4212)
                                                    {
                                                        if (size == "48")
                                                            dev.ParallelSubType = "TXI-48";
                                                        else if (size == "80")
                                                            dev.ParallelSubType = "TXI-80";
                                                        else if (size == "16")
                                                            dev.ParallelSubType = "TXI-16";
                                                    }

                                                    if (defTable.Count > 0)
                                                    {
                                                        dev.GPIInputDefTable = defTable;
                                                        foreach (GPIInputDefinition adef in defTable)
                                                        {
                                                            dev.GetGPIInputDefHash()[adef.PrimaryKey] = adef;
                                                        }

                                                        defTable = new SortableBindingList<GPIInputDefinition>();
                                                    }

                                                    if (AddParallelDeviceEntry(s, deviceType, dev, loadFileAsReadOnly) == TableOperationResult.CANCELLED) return false;

                                                    if (dev.GPIInputDefTable != null)
                                                    {
                                                        foreach (GPIInputDefinition aDefItem in dev.GPIInputDefTable)
                                                        {
                                                            if (!string.IsNullOrEmpty(aDefItem.Value) && Utils.IsNumeric(aDefItem.Value))
                                                                aDefItem.Address = (dev.MinAddressRange + Convert.ToInt32((aDefItem.Value)) - 1).ToString();
                                                        }
                                                    }

                                                    break;
                                                // LCP devices take the group name and IP address but
                                                // no size, GPI definitions or reserved codes.
                                                case ParallelInterfaceDeviceType.LCP:
                                                    LCPDevice lcpDev = new LCPDevice();
                                                    lcpDev.ReadOnly = loadFileAsReadOnly;
                                                    lcpDev.Name = name;
                                                    lcpDev.AliasName = aliasName;
                                                    lcpDev.PortName = portName;
                                                    lcpDev.ParallelIPAddress = ip;
                                                    lcpDev.GroupName = group;


                                                    if (AddParallelDeviceEntry(s, deviceType, lcpDev, loadFileAsReadOnly) == TableOperationResult.CANCELLED) return false;

                                                    break;

                                                // RCP devices add the serial field and take GPI
                                                // definitions the same way as the parallel types.
                                                case ParallelInterfaceDeviceType.RCP:
                                                    RCPDevice rcpDev = new RCPDevice();
                                                    rcpDev.ReadOnly = loadFileAsReadOnly;
                                                    rcpDev.Name = name;
                                                    rcpDev.AliasName = aliasName;
                                                    rcpDev.PortName = portName;
                                                    rcpDev.Serial = serial;
                                                    rcpDev.Size = size;

                                                    // The RCP overload takes both reserved codes from
                                                    // the device's own library entry.
                                                    SetUniqueIdChar(ref rcpDev);

                                                    if (defTable.Count > 0)
                                                    {
                                                        rcpDev.GPIInputDefTable = defTable;
                                                        foreach (GPIInputDefinition adef in defTable)
                                                        {
                                                            rcpDev.GetGPIInputDefHash()[adef.PrimaryKey] = adef;
                                                        }

                                                        defTable = new SortableBindingList<GPIInputDefinition>();
                                                    }

                                                    if (AddParallelDeviceEntry(s, deviceType, rcpDev, loadFileAsReadOnly) == TableOperationResult.CANCELLED) return false;

                                                    if (rcpDev.GPIInputDefTable != null)
                                                    {
                                                        foreach (GPIInputDefinition aDefItem in rcpDev.GPIInputDefTable)
                                                        {
                                                            if (!string.IsNullOrEmpty(aDefItem.Value) && Utils.IsNumeric(aDefItem.Value))
                                                                aDefItem.Address = (rcpDev.MinAddressRange + Convert.ToInt32((aDefItem.Value)) - 1).ToString();

                                                        }
                                                    }

                                                    break;
                                                case ParallelInterfaceDeviceType.VIRTUAL_GPI:
                                                    if (string.IsNullOrEmpty(ip) || ip == "0.0.0.0")
                                                    {
                                                        defTable = new SortableBindingList<GPIInputDefinition>();
                                                        break;
                                                    }
                                                        // skip, upgrading older sessions that might not have this smartias device completed
                                                    VirtualGPIDevice gpiDev = new VirtualGPIDevice();
                                                    gpiDev.ReadOnly = loadFileAsReadOnly;
                                                    gpiDev.Name = name;
                                                    gpiDev.AliasName = aliasName;
                                                    gpiDev.Size = size;
                                                    // When the entry has no port name, the device name
                                                    // is used as the port name.
                                                    gpiDev.PortName = string.IsNullOrEmpty(portName) ? name : portName;
                                                    gpiDev.ParallelIPAddress = ip;
                                                    gpiDev.ParallelIPPort = ipport;

                                                    SetUniqueIdChar(ref gpiDev);

                                                    if (defTable.Count > 0)
                                                    {
                                                        gpiDev.GPIInputDefTable = defTable;
                                                        foreach (GPIInputDefinition adef in defTable)
                                                        {
                                                            gpiDev.GetGPIInputDefHash()[adef.PrimaryKey] = adef;
                                                        }

                                                        defTable = new SortableBindingList<GPIInputDefinition>();
                                                    }

                                                    if (AddParallelDeviceEntry(s, deviceType, gpiDev, loadFileAsReadOnly) == TableOperationResult.CANCELLED) return false;

                                                    if (gpiDev.GPIInputDefTable != null)
                                                    {
                                                        foreach (GPIInputDefinition aDefItem in gpiDev.GPIInputDefTable)
                                                        {
                                                            if (!string.IsNullOrEmpty(aDefItem.Value) && Utils.IsNumeric(aDefItem.Value))
                                                                aDefItem.Address = (gpiDev.MinAddressRange + Convert.ToInt32((aDefItem.Value)) - 1).ToString();

                                                        }
                                                    }

                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            // A failure while building or adding the device is
                                            // absorbed, and the per-entry reset below still runs,
                                            // so the next entry starts from the defaults.
                                            Utils.Breakpoint();
                                        }

                                        /*
                                         *  Reset all these so that if this is a port for device that does not require them, some defaults are set.
                                         *  Otherwise, we risk leaving the port defaults off as those pertain to the last (bad?) device entry.  A case
                                         *  of which has been seen.
                                         */

                                        serial = "";
                                        // The per-entry values are cleared so that a later entry
                                        // without these fields does not inherit them from this
                                        // one.
                                        name = "";
                                        portName = "";
                                        size = "";
                                        ip = "";
                                        deviceAddress = "";
                                        hasEntry = false;
                                        tcp = false;
                                        active = true;
                                    }
                                }
                                else if (reader.Name.StartsWith(elementName))
                                {
                                    // Reaching the section's own end tag is the normal finish: the
                                    // tag is consumed and the method returns true.
                                    reader.ReadEndElement();
                                    return true;
                                }
                                // Every other end tag, including the entry end tag handled above,
                                // is consumed here so that the loop moves forward.
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                }
                else
                {
                    // The section check throws instead of returning so that the message reaches
                    // the caller through ex.
                    throw new Exception("Missing <" + elementName + "> tag in XML file");
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception is traced and returned through ex, and the method returns false.
                Trace.WriteException(e);
                ex = e;
            }
            return false;
        }

        /// <summary>
        /// Completes the reserved gpi device character set and  reserved gpoutput char of a device object.  The object MUST
        /// be the real device object and not a copy of a device object that is clipped from the PD list.
        /// 
        /// This routine is very sensitive to session initialization and could fail if not loaded with the device library.  
        ///    
        /// </summary>
        /// <param name="pd"></param>
        /// <returns></returns>
        public bool SetUniqueIdChar(ref RCPDevice pd)
        {
            // Each link from the device to its library entry is checked in turn, and the method
            // returns false at the first missing one before any code changes. Unlike the other
            // overloads, one library entry supplies both the device prefix and the output prefix.
            if (pd.Port == null) return false;
            if (pd.Port.Device == null) return false;
            if (pd.Port.Device.DeviceID == null) return false;
            StatusDeviceTemplate library = _mainForm.GetStatusDeviceLibrary();
            if (library == null) return false;

            StatusDeviceTemplate.StatusDeviceInfo deviceInfo = library.GetStatusDeviceInfoByDeviceID(pd.Port.Device.DeviceID);
            if (deviceInfo == null) return false;
            StatusDeviceTemplate.StatusDeviceInfo virtualDeviceInfo = deviceInfo;


            // A '\0' prefix in the library means none is defined, so the device keeps its current
            // code. For example, a prefix of 'A' sets ReservedDeviceCode to 'A', while '\0' leaves
            // it unchanged.
            pd.ReservedDeviceCode = deviceInfo.DeviceAddressPrefixChar == '\0' ? pd.ReservedDeviceCode : deviceInfo.DeviceAddressPrefixChar;
            pd.ReservedGPOcode = virtualDeviceInfo.OutputAddressPrefixChar == '\0' ? pd.ReservedGPOcode : virtualDeviceInfo.OutputAddressPrefixChar;

            // The debug line records the device name, the library output prefix and the resulting
            // GPO code.
            Utils.WriteDebugOutput26(string.Format("{0} {1} {2} (non-virtual) reserved={3} {4} ", Utils.__FUNCTION__("SetUniqueIdChar"), Utils.__LINE__(8061), pd.Name, virtualDeviceInfo.OutputAddressPrefixChar, pd.ReservedGPOcode));
            return true;
        }
        /// <summary>
        /// This overload does two lookups: the device's entry supplies the device prefix, and the
        /// entry named by its GPIOutputDeviceID supplies the output prefix.
        /// </summary>
        public bool SetUniqueIdChar(ref ParallelInterfaceDevice pd)
        {
            if (pd.Port == null) return false;
            if (pd.Port.Device == null) return false;
            if (pd.Port.Device.DeviceID == null) return false;

            StatusDeviceTemplate library = _mainForm.GetStatusDeviceLibrary();
            if (library == null) return false;

            StatusDeviceTemplate.StatusDeviceInfo deviceInfo = library.GetStatusDeviceInfoByDeviceID(pd.Port.Device.DeviceID);
            if (deviceInfo == null) return false;
            string virtualDeviceId = deviceInfo.GPIOutputDeviceID;
            // If the GPI output entry is missing, the method returns false before either code is
            // assigned, so neither reserved code changes, including the device code.
            StatusDeviceTemplate.StatusDeviceInfo virtualDeviceInfo = library.GetStatusDeviceInfoByDeviceID(deviceInfo.GPIOutputDeviceID);
            if (virtualDeviceInfo == null) return false;


            // Each code is overwritten only when its library entry defines a prefix other than
            // '\0'.
            pd.ReservedDeviceCode = deviceInfo.DeviceAddressPrefixChar == '\0' ? pd.ReservedDeviceCode : deviceInfo.DeviceAddressPrefixChar;
            pd.ReservedGPOcode = virtualDeviceInfo.OutputAddressPrefixChar == '\0' ? pd.ReservedGPOcode : virtualDeviceInfo.OutputAddressPrefixChar;

            Utils.WriteDebugOutput26(string.Format("{0} {1} {2} (non-virtual) reserved={3} {4} ", Utils.__FUNCTION__("SetUniqueIdChar"), Utils.__LINE__(8098), pd.Name, virtualDeviceInfo.OutputAddressPrefixChar, pd.ReservedGPOcode));

            return true;
        }
        /// <summary>
        /// This overload has the same two-lookup logic as the ParallelInterfaceDevice overload, but
        /// the library work runs inside a try. An exception there is absorbed, and control falls
        /// through to the final return.
        /// </summary>
        public bool SetUniqueIdChar(ref VirtualGPIDevice pd)
        {
            if (pd.Port == null) return false;
            if (pd.Port.Device == null) return false;
            if (pd.Port.Device.DeviceID == null) return false;

            try
            {
                StatusDeviceTemplate library = _mainForm.GetStatusDeviceLibrary();
                if (library == null) return false;

                StatusDeviceTemplate.StatusDeviceInfo deviceInfo = library.GetStatusDeviceInfoByDeviceID(pd.Port.Device.DeviceID);
                if (deviceInfo == null) return false;
                string virtualDeviceId = deviceInfo.GPIOutputDeviceID;
                StatusDeviceTemplate.StatusDeviceInfo virtualDeviceInfo = library.GetStatusDeviceInfoByDeviceID(deviceInfo.GPIOutputDeviceID);
                if (virtualDeviceInfo == null) return false;


                pd.ReservedDeviceCode = deviceInfo.DeviceAddressPrefixChar == '\0' ? pd.ReservedDeviceCode : deviceInfo.DeviceAddressPrefixChar;
                pd.ReservedGPOcode = virtualDeviceInfo.OutputAddressPrefixChar == '\0' ? pd.ReservedGPOcode : virtualDeviceInfo.OutputAddressPrefixChar;

                Utils.WriteDebugOutput26(string.Format("{0} {1} {2} (virtual) reserved={3} {4} ", Utils.__FUNCTION__("SetUniqueIdChar"), Utils.__LINE__(8134), pd.Name, virtualDeviceInfo.OutputAddressPrefixChar, pd.ReservedGPOcode));
            
            }
            catch (Exception)
            {
                Utils.Breakpoint();
            }

            return true;
        }

        /// <summary>
        /// Create a new parallel interface device object of the given type.
        /// </summary>
        /// <param name="deviceType">type of device to create</param>
        /// <returns>the new device, or null for an unsupported type.</returns>
        private ParallelInterfaceDevice GetParallelDevice(ParallelInterfaceDeviceType deviceType)
        {
            // Only the seven types below have a class here; 4211, RCP, LCP, virtual GPI and any
            // other type get null. The loader creates those types directly.
            switch (deviceType)
            {
                case ParallelInterfaceDeviceType.PARALLEL_EMBER_PLUS:
                    return new ParallelEmberPlusDevice();
                case ParallelInterfaceDeviceType.PARALLEL_GRASS_VALLEY_LDK:
                    return new ParallelGrassValleyLDKDevice();
                case ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU:
                    return new ParallelModbusRtuDevice();
                case ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII:
                    return new ParallelModbusAsciiDevice();
                case ParallelInterfaceDeviceType.PARALLEL_SMPTE_2110:
                    return new ParallelSmpte2110Device();
                case ParallelInterfaceDeviceType.PARALLEL_FUTURE:
                    return new ParallelFutureDevice();
                case ParallelInterfaceDeviceType.PARALLEL_4212:
                    return new Parallel4212Device();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Save out a <interface_type>_list element and all the matching fields.
        /// </summary>
        /// <param name="writer">XML writer</param>
        private void SaveSessionInterfaceDevices(XmlTextWriter writer)
        {
            // Sections are written in a fixed order, using the names the loader's section switch
            // recognizes. The single grid supplies the sort state for every table.
            DynamicTableGridView grid = frmTallySystem.GetGridView(GridType.PARALLEL_DEVICE_INTERFACE);
            try
            {
                // Each table is written the same way: open the section, write its sort attributes,
                // write each device in unsorted order through SaveSessionInterfaceDevice, then
                // close it. An empty table still produces an empty section.
                writer.WriteStartElement("interface_devices_4211");  ///* maps DEVICE_4211_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDevice4211List);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDevice4211List.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("interface_devices_4212");  ///* maps DEVICE_4212_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDevice4212List);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDevice4212List.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("interface_devices_RCP");  ///* maps DEVICE_RCP_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDeviceRCPList);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDeviceRCPList.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                Utils.__LINE__(8203);
                // The LCP section uses the same gate as SaveSessionLCPPort, so both LCP sections
                // are either written together or both left out.
                if (PortDeviceList.lcpPortDeviceList.Count != 0)
                {
                    writer.WriteStartElement("interface_devices_LCP");  ///* maps DEVICE_LCP_TABLE */
                    WriteSectionSortAttributes(writer, grid, Tables.LCPDeviceList);
                    foreach (ParallelInterfaceDevice pd in Tables.LCPDeviceList.GetUnsortedList())
                    {
                        SaveSessionInterfaceDevice(writer, pd);
                    }
                    writer.WriteEndElement();
                }
                
                Utils.__LINE__(8214);
                // The virtual GPI section is always written. The loader later drops any of its
                // entries that have no usable IP address.
                writer.WriteStartElement("interface_devices_VGPI");  ///* maps DEVICE_VGPI_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDeviceVGPIList);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDeviceVGPIList.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("interface_devices_EmberPlus");  ///* maps DEVICE_EMBERPLUS_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDeviceEmberPlusList);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDeviceEmberPlusList.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("interface_devices_GrassValleyLDK");  ///* maps DEVICE_GRASSVALLEYLDK_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDeviceGrassValleyLDKList);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDeviceGrassValleyLDKList.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("interface_devices_ModbusRtu");  ///* maps DEVICE_MODBUSRTU_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDeviceModbusRtuList);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDeviceModbusRtuList.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("interface_devices_ModbusAscii");  ///* maps DEVICE_MODBUSASCII_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDeviceModbusAsciiList);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDeviceModbusAsciiList.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("interface_devices_Smpte2110");  ///* maps DEVICE_SMPTE2110_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDeviceSmpte2110List);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDeviceSmpte2110List.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();

                writer.WriteStartElement("interface_devices_Future");  ///* maps DEVICE_FUTURE_TABLE */
                WriteSectionSortAttributes(writer, grid, Tables.interfaceDeviceFutureList);
                foreach (ParallelInterfaceDevice pd in Tables.interfaceDeviceFutureList.GetUnsortedList())
                {
                    SaveSessionInterfaceDevice(writer, pd);
                }
                writer.WriteEndElement();
            }
            catch (Exception)
            {
                // The catch rethrows with the original stack trace, so any write failure reaches
                // the caller with this document left partly written.
                throw;
            }
        }
        #endregion ParallelDevice
    }
}
