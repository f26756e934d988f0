/*
 * Writes and reads the destination and source sections of a session XML file, along with GPI
 * interface device entries, resource items, control expressions and expression parameters. The
 * save methods walk the unsorted lists behind the grid views, skip read-only or unnamed rows, and
 * emit nested elements through WriteXMLElementSet and CDATA blocks. The load methods walk an
 * XmlTextReader node by node, build Destination or Source objects, and hand each one to
 * InsertTableMethod. Destination parameters are stored in a separate destination_description
 * section whose entries are found by name, so the destinations must already be in the table when
 * it loads. Source loading clears Config.FilterDADevice and restores it on each return path, and
 * it matches saved device inputs to dynamic grid columns by target name and device instance.
 */
using Newtonsoft.Json;
using Renci.SshNet;
using StackExchange.Redis;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml;

namespace TallyConsoleApplication
{
    //******************************************
    //  Session
    //******************************************
    public partial class Session
    {
        // ****************************************************************************
        //  SaveSessionInterfaceDevice ()
        // ****************************************************************************
        void SaveSessionInterfaceDevice(XmlTextWriter writer, ParallelInterfaceDevice device)
        {
            // This grid view is used only to write the sort and filter attributes of the device's
            // GPI input definition table; the definitions themselves come from the device.
            DynamicTableGridView gridView = frmTallySystem.GetGridView(GridType.GPI_INPUT_DEFINITIONS);

            // A read-only or unnamed device produces no output at all, not even an empty
            // interface_device_entry element.
            if (!device.ReadOnly && !String.IsNullOrEmpty(device.Name))
            {
                // An empty PortName only triggers Utils.Breakpoint; the entry is still written,
                // with that empty value in port_name.
                if (String.IsNullOrEmpty(device.PortName))
                    Utils.Breakpoint();

                writer.WriteStartElement("interface_device_entry");
                WriteXMLElementSet(writer, "device_type", device.DeviceType.ToString());
                WriteXMLElementSet(writer, "name", device.Name);
                // The set of child elements depends on DeviceType: RCP writes serial and omits
                // ip_address, LCP adds group_name, and the two Modbus types add ip_port and
                // device_address. For example, a PARALLEL_MODBUS_RTU device with a null
                // ParallelIPPort and DeviceAddress "5" writes ip_address, ip_port "0" and
                // device_address "5".
                if (device.DeviceType == ParallelInterfaceDeviceType.RCP)
                    WriteXMLElementSet(writer, "serial", device.Serial);
                WriteXMLElementSet(writer, "port_name", device.PortName);
                WriteXMLElementSet(writer, "alias_name", device.AliasName);
                if (device.DeviceType != ParallelInterfaceDeviceType.RCP)
                    WriteXMLElementSet(writer, "ip_address", device.ParallelIPAddress);
                if (device.DeviceType == ParallelInterfaceDeviceType.LCP)
                    WriteXMLElementSet(writer, "group_name", device.GroupName);
                if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII)
                    WriteXMLElementSet(writer, "ip_port", device.ParallelIPPort != null ? device.ParallelIPPort : "0");
                if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU)
                    WriteXMLElementSet(writer, "ip_port", device.ParallelIPPort != null ? device.ParallelIPPort : "0");
                if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_ASCII)
                    WriteXMLElementSet(writer, "device_address", device.DeviceAddress != null ? device.DeviceAddress : "0");
                if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_MODBUS_RTU)
                    WriteXMLElementSet(writer, "device_address", device.DeviceAddress != null ? device.DeviceAddress : "0");
                // Booleans are lowercased, so True is written as "true", matching the XML Schema
                // boolean form.
                WriteXMLElementSet(writer, "tcp", device.IsTCP.ToString().ToLower());
                WriteXMLElementSet(writer, "active", device.IsActive.ToString().ToLower());
                WriteXMLElementSet(writer, "size", device.Size);

                //
                //  Write the GPIInputDefinitions ...
                //
                writer.WriteStartElement("gpi_input_definitions");


                // Write the filtering/sorting attributes, if there are any
                WriteSectionSortAttributes(writer, gridView, device.GPIInputDefTable);

                // The unsorted list keeps the underlying table order in the file; the grid's
                // current sort is saved separately as attributes, so it can be reapplied after
                // loading.
                IList list = device.GPIInputDefTable.GetUnsortedList();
                foreach (GPIInputDefinition gpiInputDef in list)
                {
                    // Each definition becomes one alias element that carries its name, gpi_input
                    // value and color as attributes and has no child content.
                    writer.WriteStartElement("alias");
                    writer.WriteStartAttribute("name");
                    writer.WriteString(gpiInputDef.Name);
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("gpi_input");
                    writer.WriteString(gpiInputDef.Value);
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("color");
                    writer.WriteString(gpiInputDef.SelectedColor);
                    writer.WriteEndAttribute();
                    writer.WriteEndElement();
                }
                // This closes gpi_input_definitions, and the next WriteEndElement closes
                // interface_device_entry. Both must stay paired with their start calls, or later
                // sections would nest inside this entry.
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }
        // ****************************************************************************
        //  WriteResourceItem ()
        // ****************************************************************************
        void WriteResourceItem(XmlTextWriter writer, ResourceItem ri)
        {
            // Writes only the children of an element that the caller has already opened. The order
            // of the elements matters: ReadSourceProperties checks for them in this same fixed
            // sequence and leaves any element that arrives out of order unread.
            WriteXMLElementSet(writer, "name", ri.Name);
            // The short, long and alias names go into CDATA so that characters such as < or & in a
            // name are stored without escaping.
            writer.WriteStartElement("short_name");
            writer.WriteCData(ri.ShortName);
            writer.WriteEndElement();
            writer.WriteStartElement("long_name");
            writer.WriteCData(ri.LongName);
            writer.WriteEndElement();
            writer.WriteStartElement("alias_name");
            writer.WriteCData(ri.SourceAlias);
            writer.WriteEndElement();
            WriteXMLElementSet(writer, "styleA", ri.StyleA);
            WriteXMLElementSet(writer, "styleB", ri.StyleB);
            WriteXMLElementSet(writer, "input_type", ri.InputType);
            // Boolean.ToString writes "True" or "False", which Boolean.Parse accepts when
            // ReadSourceProperties reads the value back.
            WriteXMLElementSet(writer, "reentry_modified", ri.ReentryModified.ToString());
            WriteXMLElementSet(writer, "redirect", ri.RedirectStyle);
            WriteXMLElementSet(writer, "redirect_modified", ri.RedirectModified.ToString());
            // These modifier elements are written only when their value is not UNKNOWN. A missing
            // element therefore means UNKNOWN when the file is read back.
            if (ri.ShortNameModified != Modifier.UNKNOWN)
                WriteXMLElementSet(writer, "short_name_modified", ri.ShortNameModified.ToString());
            if (ri.LongNameModified != Modifier.UNKNOWN)
                WriteXMLElementSet(writer, "long_name_modified", ri.LongNameModified.ToString());
            if (ri.AliasNameModified != Modifier.UNKNOWN)
                WriteXMLElementSet(writer, "alias_name_modified", ri.AliasNameModified.ToString());
        }
        // ****************************************************************************
        //  WriteControlExpression ()
        // ****************************************************************************
        void WriteControlExpression(XmlTextWriter writer, ControlExpression ce)
        {
            // The expression's Name is stored as control_style. The free-text members follow in
            // CDATA because expressions and descriptions may contain characters that are special
            // in XML.
            WriteXMLElementSet(writer, "control_style", ce.Name);
            writer.WriteStartElement("control_expression");
            writer.WriteCData(ce.Expression);
            writer.WriteEndElement();
            writer.WriteStartElement("secondary_control_expression");
            writer.WriteCData(ce.SecondaryExpression);
            writer.WriteEndElement();

            writer.WriteStartElement("control_description");
            writer.WriteCData(ce.Description);
            writer.WriteEndElement();
            writer.WriteStartElement("secondary_control_description");
            writer.WriteCData(ce.SecondaryDescription);
            writer.WriteEndElement();

            writer.WriteStartElement("tally_mapper_input_label");
            writer.WriteCData(ce.TallyMapperInputLabel);
            writer.WriteEndElement();

            writer.WriteStartElement("comment");
            writer.WriteCData(ce.Comment);
            writer.WriteEndElement();

        }
        // ****************************************************************************
        //  WriteParameterObjects ()
        // ****************************************************************************
        void WriteParameterObjects(XmlTextWriter writer, DescriptiveExpression control)
        {
            // A null expression writes nothing, so the caller's surrounding element stays empty.
            if (control == null)
                return;

            // The entries are written in whatever order the parameter table's enumerator returns
            // them.
            IDictionaryEnumerator enumerator = control.GetParameterHashTable().GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Keys that start with "%" are never written; only the other parameters are
                // stored.
                if (!enumerator.Key.ToString().StartsWith("%"))
                {
                    // Each value is cast to InputParameter, so a value of any other type throws
                    // InvalidCastException and stops the save.
                    InputParameter parameter = (InputParameter)enumerator.Value;

                    // This form stores the name, target and node type as attributes of
                    // expression_params. WriteDescriptiveExpressionParams writes the same data as
                    // child elements instead.
                    writer.WriteStartElement("expression_params");

                    writer.WriteStartAttribute("parameter_name");
                    writer.WriteValue(enumerator.Key.ToString());
                    writer.WriteEndAttribute();

                    writer.WriteStartAttribute("target");
                    // A parameter with no object reference gets an empty target attribute rather
                    // than an omitted one.
                    writer.WriteValue(parameter.objectReference == null ? "" : parameter.objectReference.ToString());
                    writer.WriteEndAttribute();

                    writer.WriteStartAttribute("node_type");
                    writer.WriteValue(parameter.objectType);
                    writer.WriteEndAttribute();

                    writer.WriteEndElement();
                }
            }
        }
        // ****************************************************************************
        //  WriteDescriptiveExpressionParams ()
        // ****************************************************************************
        void WriteDescriptiveExpressionParams(XmlTextWriter writer, DescriptiveExpression control)
        {
            // A null expression writes nothing. Otherwise the parameters are filtered on the same
            // "%" key rule as in WriteParameterObjects.
            if (control == null)
                return;

            IDictionaryEnumerator enumerator = control.GetParameterHashTable().GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!enumerator.Key.ToString().StartsWith("%"))
                {
                    InputParameter parameter = (InputParameter)enumerator.Value;

                    // Tally map input parameter objects are not written out here
                    if (!(parameter.objectReference is TallyMapInputParameterObject))
                    {
                        // The children are written in the order parameter_name, target, node_type,
                        // which is the only order LoadSessionDestinationDescParams reads them in.
                        writer.WriteStartElement("descriptive_expression_params");
                        WriteXMLElementSet(writer, "parameter_name", enumerator.Key.ToString());
                        // A null object reference is written as an empty target. The loader drops
                        // any parameter whose target is empty, so such a parameter is not restored
                        // on load.
                        WriteXMLElementSet(writer, "target", parameter.objectReference == null ? "" : parameter.objectReference.ToString());
                        WriteXMLElementSet(writer, "node_type", parameter.objectType);
                        writer.WriteEndElement();
                    }
                }
            }
        }

        // ****************************************************************************
        //  LoadSessionDestination ()
        // ****************************************************************************
        bool LoadSessionDestination(XmlTextReader reader, String s, Boolean loadFileAsReadOnly, ref Exception ex)
        {
            // The reader must be positioned on the <destination> start tag. Any other node causes
            // an exception that is caught below, stored in ex, and turned into a false result.
            String section = "destination";
            Destination destination = null;  

            // The destination grid receives any sort and filter attributes saved on the section
            // element.
            DynamicTableGridView dynTgv = frmTallySystem.GetGridView(GridType.DESTINATION);

            try
            {
                if (reader.Name == section)
                {
                    // An empty <destination/> is stepped over with Read, and the method returns
                    // true without inserting anything.
                    if (!reader.IsEmptyElement)
                    {
                        // Read any sort/filter attributes first, if there are any
                        if (!ReadSectionSortAttributes(reader, dynTgv, Tables.destList))
                            reader.ReadStartElement(section);

                        // The loop works as a flat state machine. Each start tag is consumed and
                        // then dispatched by name: destination_entry starts a new Destination, the
                        // following children fill it in, and the closing </destination_entry>
                        // inserts it.
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string name = reader.Name;
                                // IsEmptyElement must be captured before ReadStartElement, because
                                // the reader has moved past the tag afterwards. Empty children
                                // leave their properties unset, and an empty <destination_entry/>
                                // creates no destination at all.
                                bool empty = reader.IsEmptyElement;
                                reader.ReadStartElement(name);

                                if (empty)
                                    continue;

                                if (name == "destination_entry")
                                {
                                    destination = new Destination();
                                    destination.ReadOnly = loadFileAsReadOnly;
                                    continue;
                                }
                                // Child elements that appear outside any open entry, or after an
                                // entry has been inserted, are skipped together with their
                                // content.
                                if (destination == null)
                                {
                                    reader.Skip();
                                    continue;
                                }
                                switch (name)
                                {
                                    case "name":
                                        destination.Name = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    // The short, long and alias names and the styles are read and
                                    // discarded. Destinations keep only the name, control style,
                                    // device output and raw control.
                                    case "short_name":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "long_name":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "alias_name":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "styleA":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "styleB":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "control_style":
                                        // The saved name is the original style chosen by
                                        // SaveSessionDestination, so a control that was morphed to
                                        // a raw style is reloaded with its generic style name.
                                        String style = reader.ReadString();
                                        destination.ControlStyleName = style;
                                        reader.ReadEndElement();
                                        break;
                                    case "device_output":
                                        destination.DeviceOutput = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "raw_control":
                                        destination.UserDefinedRawControl = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    // Old deprecated items
                                    case "dependent_gpis":
                                        reader.ReadEndElement();
                                        break;
                                    case "dependent_umds":
                                        reader.ReadEndElement();
                                        break;
                                    default:
                                        // An unknown element is logged under the current method's
                                        // name and skipped with Skip, which consumes its whole
                                        // subtree.
                                        Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + name + ">.  Skipping...");
                                        reader.Skip();
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // At the end of an entry, the built destination is inserted
                                // through InsertTableMethod with the caller's string s. A
                                // CANCELLED result stops the load with false, and entries inserted
                                // before it remain in the table.
                                if (reader.Name == "destination_entry")
                                {
                                    if (destination != null)
                                    {
                                        if (InsertTableMethod(s, Tables.destList.GetUnfilteredList(), destination, false) == TableOperationResult.CANCELLED)
                                            return false;
                                        // Clearing the reference means that stray children before
                                        // the next destination_entry are skipped instead of
                                        // overwriting the inserted object.
                                        destination = null;
                                    }
                                }
                                else if (reader.Name == section)
                                {
                                    reader.ReadEndElement();  //It's the </destination> element that caused us to exit the above while loop...
                                    return true;
                                }
                                // Every other end tag, including </destination_entry> after its
                                // insertion and the end tags of children read with ReadString, is
                                // consumed here.
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                    else
                        reader.Read();
                }
                else
                    throw new Exception("Missing <" + section + "> tag in XML file");
                // This line is reached after an empty section, or when the document ends before a
                // closing </destination> tag.
                return true;

            }
            catch (Exception e)
            {
                // Failures are logged, handed back through ex, and reported as false. Destinations
                // inserted before the failure stay in the table.
                Trace.WriteException(e);
                ex = e;
            }
            return false;
        }
        // ****************************************************************************
        //  SaveSessionDestination ()
        // ****************************************************************************
        void SaveSessionDestination(XmlTextWriter writer, DynamicTableGridView tgv)
        {
            // tgv.DataSource must be a SortableBindingList<Destination>; otherwise the as cast
            // yields null and the foreach throws NullReferenceException.
            writer.WriteStartElement("destination");

            // Write the sort/filter attributes, if there are any
            WriteSectionSortAttributes(writer, tgv, Tables.destList);

            foreach (Destination d in (tgv.DataSource as SortableBindingList<Destination>).GetUnsortedList())
            {
                // Null, read-only and unnamed destinations are skipped. The same three filters are
                // used in SaveSessionDestinationParameterObjects, so both sections list the same
                // destinations.
                if (d != null && !d.ReadOnly && !String.IsNullOrEmpty(d.Name))
                {
                    // We don't write out DA destinatinos because they are created automatically by DA when the session is opened
                    if (String.IsNullOrEmpty(d.DeviceOutput) || !d.DeviceOutput.StartsWith(DADeviceName + "::"))
                    {
                        writer.WriteStartElement("destination_entry");
                        WriteXMLElementSet(writer, "name", d.Name);

                        // Check if the control has been "morphed" from a MAIN_GENERIC or SECONDARY_GENERIC style to a MAIN_RAW or SECONDARY_RAW style
                        // which can occur if the user changes the control expression to be a simple device output
                        // If so we want to write out the original style, not the modified style!                                        
                        String controlStyleNameToSave = d.GetOriginalStyleControl().ControlStyleName;
                        // When there is no original style name, the current ControlStyleName is
                        // saved instead.
                        if (controlStyleNameToSave == null)
                            controlStyleNameToSave = d.ControlStyleName;
                        WriteXMLElementSet(writer, "control_style", controlStyleNameToSave);
                        // device_output is written as a plain element and raw_control as CDATA;
                        // LoadSessionDestination reads both back by element name, in any order.
                        WriteXMLElementSet(writer, "device_output", d.DeviceOutput);                        
                        writer.WriteStartElement("raw_control");
                        writer.WriteCData(d.UserDefinedRawControl);
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }
        // ****************************************************************************
        //  SaveSessionDestinationParameterObjects ()
        // ****************************************************************************
        void SaveSessionDestinationParameterObjects(XmlTextWriter writer)
        {
            // Iterates Tables.destList directly rather than the grid's unsorted list. Each
            // controls block is matched to its destination by name on load, so the two sections do
            // not need the same order.
            writer.WriteStartElement("destination_description");
            foreach (Destination d in Tables.destList)
            {
                if (d != null && !d.ReadOnly && !String.IsNullOrEmpty(d.Name))
                {
                    // We don't write out DA destinatinos because they are created automatically by DA when the session is opened
                    if (String.IsNullOrEmpty(d.DeviceOutput) || !d.DeviceOutput.StartsWith(DADeviceName + "::"))
                    {
                        // The name must come before the parameters, because the loader looks up
                        // the destination at name and applies every later parameter to it.
                        writer.WriteStartElement("controls");
                        WriteXMLElementSet(writer, "name", d.Name);
                        WriteDescriptiveExpressionParams(writer, d.GetExpressionLevelParameters());
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }
        // ****************************************************************************
        //  LoadSessionDestinationDescParams ()
        // ****************************************************************************
        bool LoadSessionDestinationDescParams(XmlTextReader reader, ref Exception ex)
        {
            // The current destination is carried across elements: the last name lookup decides
            // which destination receives the parameters that follow it.
            Destination destination = null;
            String section = "destination_description";

            try
            {
                if (reader.Name == section)
                {
                    if (!reader.IsEmptyElement)
                    {
                        // Unlike the destination section, this section carries no sort attributes,
                        // so its start tag is consumed directly.
                        reader.ReadStartElement(section);
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string name = reader.Name;
                                bool empty = reader.IsEmptyElement;
                                reader.ReadStartElement(name);

                                if (empty)
                                    continue;
                                switch (name)
                                {
                                    // controls is only a container. Breaking out of the switch
                                    // lets the loop continue into its children, and its end tag is
                                    // handled below.
                                    case "controls":
                                        break;
                                    case "name":
                                        // Only the text is read here, leaving the reader on
                                        // </name>, which the EndElement branch consumes. If the
                                        // lookup yields no destination, the parameters that follow
                                        // are read but not applied.
                                        destination = Tables.GetDestinationEntry(reader.ReadString());
                                        break;
                                    // The three children are each optional but are read only in
                                    // the order parameter_name, target, node_type. A child out of
                                    // that order is left for the main loop, which treats it as
                                    // unrecognised.
                                    case "descriptive_expression_params":
                                        string target = "";
                                        string nodeType = "";
                                        string parameterName = "";
                                        if (reader.Name == "parameter_name")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                parameterName = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }
                                        if (reader.Name == "target")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                target = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }
                                        if (reader.Name == "node_type")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                nodeType = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }
                                        // A parameter is restored only when all three values are
                                        // non-empty. For example, a target written as empty for a
                                        // null object reference causes the whole parameter to be
                                        // dropped.
                                        if (!String.IsNullOrEmpty(parameterName) && !String.IsNullOrEmpty(nodeType) && !String.IsNullOrEmpty(target))
                                        {
                                            // Files whose Version is "1.0" have their target text
                                            // patched before it is resolved into an object.
                                            DragDropObjectType ddot = NodeName.ConvertToDragDropType(nodeType);
                                            if (Version == "1.0")
                                                target = SessionPatch.Patch_1_0_GPIInputObject( target, ddot );
                                            // The target object is generated even when no
                                            // destination was found; it is simply not used in that
                                            // case.
                                            object targetObject = frmTallySystem.GenerateTargetObject(target, ddot);
                                            // It is possible for the target to be <empty> in the XML file, for example if the session includes 
                                            // a UMD or GPI device that was subsequently deleted.
                                            if (destination != null)
                                            {
                                                DescriptiveExpression expressionParams = destination.GetExpressionLevelParameters();
                                                InputParameter param = new InputParameter();
                                                param.objectReference = targetObject;
                                                param.objectType = nodeType;
                                                // delete any existing parameter first so we get a FRESH COPY of our replacement parameter!
                                                if (expressionParams.GetParameterHashTable().ContainsKey(parameterName))
                                                    expressionParams.GetParameterHashTable().Remove(parameterName);
                                                // The fresh InputParameter, holding the resolved
                                                // object and the node type text, replaces any
                                                // parameter of the same name that was removed just
                                                // before.
                                                expressionParams.ReassignParameter(parameterName, param, false);
                                            }
                                        }
                                        break;
                                    default:
                                        Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + name + ">.  Skipping...");
                                        reader.Skip();
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // The closing </destination_description> ends the section and
                                // returns true, leaving the reader on the node that follows it.
                                if (reader.Name == section)
                                {
                                    reader.ReadEndElement();  //It's the </destination_description> element that caused us to exit the above while loop...
                                    return true;
                                }
                                else if (reader.Name == "controls" && destination != null)
                                {
                                    // When a destination's controls block closes, GetDescription
                                    // is called once on its expression parameters, after all of
                                    // them have been reassigned; its return value is not used.
                                    destination.GetExpressionLevelParameters().GetDescription();
                                }
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                    else
                        reader.Read();
                }
                else
                    throw new Exception("Missing <" + section + "> tag in XML file");
                // This line is reached after an empty section, or when the document ends before
                // the section's closing tag.
                return true;

            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }
            return false;
        }

        // ****************************************************************************
        //  ReadSignalProperties ()
        // ****************************************************************************
        bool ReadSignalProperties(XmlTextReader reader, ref Exception ex, Interconnect path)
        {
            // Reads the optional name, signal_origin and tally_type elements, in that order, from
            // the reader's current position into path. tally_type is read and discarded, and an
            // empty element is consumed without changing path.
            try
            {
                if (reader.Name == "name")
                {
                    if (!reader.IsEmptyElement)
                    {
                        path.Name = reader.ReadString();
                        reader.ReadEndElement();
                    }
                    else
                        reader.ReadStartElement(reader.Name);
                }
                if (reader.Name == "signal_origin")
                {
                    if (!reader.IsEmptyElement)
                    {
                        path.OriginName = reader.ReadString();
                        reader.ReadEndElement();
                    }
                    else
                        reader.ReadStartElement(reader.Name);
                }
                if (reader.Name == "tally_type")
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadString();
                        reader.ReadEndElement();
                    }
                    else
                        reader.ReadStartElement(reader.Name);
                }
                // The result is true even when none of the elements are present; in that case the
                // reader has not moved.
                return true;

            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }
            return false;
        }
        // ****************************************************************************
        //  ReadSourceProperties ()
        // ****************************************************************************
        bool ReadSourceProperties(XmlTextReader reader, ref Exception ex, Source src )
        {
            // Reads the optional children of a source_entry in the exact order WriteResourceItem
            // writes them, followed by priority. Each present element is consumed, and an empty
            // one is stepped over without changing src.
            try
            {
                    if (reader.Name == "name")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.Name = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "short_name")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.ShortName = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "long_name")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.LongName = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "alias_name")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.SourceAlias = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "styleA")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.StyleA = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "styleB")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.StyleB = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "input_type")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.InputType = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "reentry_modified")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            // Boolean.Parse ignores case and accepts "True" or "true". Any other
                            // text throws, which the catch below turns into a false result with ex
                            // set.
                            src.ReentryModified = Boolean.Parse(reader.ReadString());
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "redirect")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.RedirectStyle = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "redirect_modified")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.RedirectModified = Boolean.Parse(reader.ReadString());
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "short_name_modified")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            // Enum.Parse must match a Modifier member name exactly, including
                            // case. A missing element leaves the property unchanged, which
                            // SaveSessionSource uses to stand for UNKNOWN.
                            src.ShortNameModified = (Modifier)Enum.Parse(typeof(Modifier), reader.ReadString());
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "long_name_modified")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.LongNameModified = (Modifier)Enum.Parse(typeof(Modifier), reader.ReadString());
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    if (reader.Name == "alias_name_modified")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.AliasNameModified = (Modifier)Enum.Parse(typeof(Modifier), reader.ReadString());
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                    // For backwards compatability, even though we don't need
                    // to load up these lists
                    if (reader.Name == "dependent_umds")
                    {
                        // Skip discards the whole obsolete list, including all of its children.
                        reader.Skip();
                    }
                    if (reader.Name == "dependent_gpis")
                    {
                        reader.Skip();
                    }
                    if (reader.Name == "priority")
                    {
                        if (!reader.IsEmptyElement)
                        {
                            src.Priority = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else
                            reader.ReadStartElement(reader.Name);
                    }
                // On success the reader is left on the first node this method does not recognise,
                // normally a device_input element or the </source_entry> end tag.
                return true;

            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }
            return false;
        }
        // ****************************************************************************
        //  ReadSourceDeviceInputValue ()
        // ****************************************************************************
        bool ReadSourceDeviceInputValue(XmlTextReader reader, ref Exception ex, ref DynamicColumnInfo dynamicColumn, ref string inputValue)
        {
            // The source grid is used to map a saved target and device instance onto one of its
            // dynamic columns.
            DynamicTableGridView dynTgv = frmTallySystem.GetGridView(GridType.SOURCE);

            String section = "device_input";
            try
            {
                if (reader.Name == section)
                {
                    // The device_input start tag is consumed on the assumption that it has
                    // content. The caller only calls this method when the reader is on
                    // device_input.
                    reader.ReadStartElement(section);

                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Both locals are reset for every child, and inputValue is overwritten
                            // after each one. The value child must therefore come last: a
                            // target_id after value would reset inputValue to "".
                            // SaveSessionSource writes target_id first and value second.
                            string nameAttr = "";
                            string objectValue = "";
                            // Backwards compatible, obsolete column name support
                            if (reader.Name == "column_name")
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    nameAttr = reader.ReadString();
                                    String sessionDevicePrefix = null;
                                    int len = nameAttr.IndexOf("-");
                                    int index = nameAttr.IndexOf(":");
                                    if (index > 0)
                                    {
                                        // Non-numeric text between "-" and ":" throws
                                        // FormatException, which fails the load. Without a "-",
                                        // the parse starts at the beginning of the string.
                                        int childIndex = Convert.ToInt32(nameAttr.Substring(len + 1, index - len - 1));
                                        sessionDevicePrefix = nameAttr.Substring(index + 1);
                                        DynamicColumnInfo info = dynTgv.FindDynamicColumnTarget(sessionDevicePrefix, childIndex);
                                        if (info != null)
                                        {
                                            dynamicColumn = info;
                                        }
                                    }
                                    reader.ReadEndElement();
                                }
                                else
                                    reader.ReadStartElement(reader.Name);
                            }
                            // Actual, current target_id support
                            else if (reader.Name == "target_id")
                            {
                                string localSessionTargetDevice = null;
                                int localSessionDeviceInstance = 0;
                                // A missing device_instance attribute leaves the instance at 0. A
                                // missing target attribute leaves dynamicColumn as the caller
                                // passed it, which is null.
                                if (reader.MoveToAttribute("device_instance"))
                                {
                                    reader.ReadAttributeValue();
                                    localSessionDeviceInstance = Convert.ToInt32(reader.Value);
                                    localSessionTargetDevice = null;
                                }
                                if (reader.MoveToAttribute("target"))
                                {
                                    reader.ReadAttributeValue();
                                    localSessionTargetDevice = reader.Value;
                                }

                                // If we have a valid SESSION device name, then look for a matching LOCAL device name and device_instance index
                                if (localSessionTargetDevice != null)
                                {
                                    // The first lookup requires an exact match on both the device
                                    // name and the device instance.
                                    DynamicColumnInfo info = dynTgv.FindDynamicColumnTarget(localSessionTargetDevice, localSessionDeviceInstance);
                                    if (info != null)
                                    {
                                        dynamicColumn = info;
                                    }
                                    else
                                    {
                                        // Found a matching target but no matching device_instance, see if there is a matching can_drag_as_multiple 
                                        // column we can use instead
                                        DynamicColumnInfo newInfo = dynTgv.FindDynamicColumnTarget(localSessionTargetDevice);
                                        if (newInfo != null)
                                        {
                                            // A new dynamic column is added with the grid's column
                                            // prefix, the device name and the base index of the
                                            // column that was found. The returned column name is
                                            // then used to fetch that column's info.
                                            String s = dynTgv.AddDynamicColumn(dynTgv.DynamicColumnPrefix, localSessionTargetDevice, newInfo.BaseIndex);
                                            dynamicColumn = dynTgv.FindDynamicColumnName(s);
                                        }
                                        else
                                            // Not found, skip this one 
                                            dynamicColumn = null;
                                    }
                                }
                                // Read moves from the current attribute to the next node after
                                // target_id. This relies on target_id being an empty element,
                                // which is how SaveSessionDestination's counterpart
                                // SaveSessionSource writes it.
                                reader.Read();
                            }
                            else if (reader.Name == "value")
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    objectValue = reader.ReadString();
                                    reader.ReadEndElement();
                                }
                                else
                                    reader.ReadStartElement(reader.Name);
                            }
                            else
                            {
                                // An unknown child is logged as an error and skipped together with
                                // its subtree, and it also resets inputValue to "".
                                Trace.LogError(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + reader.Name + ">.  Skipping...");
                                reader.Skip();
                            }
                            inputValue = objectValue;

                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            // Reaching </device_input> returns true with the reader on the
                            // following node, so the caller can check for another device_input.
                            if (reader.Name == section)
                            {
                                reader.ReadEndElement();
                                return true;
                            }
                            else
                            {
                                Trace.LogError(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + reader.Name + ">.  Skipping...");
                                reader.Skip();
                            }
                        }
                        else
                            reader.Skip();
                    }
                }
                else
                    reader.Skip();

            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }
            return false;
        }

        // ****************************************************************************
        //  LoadSessionSource ()
        // ****************************************************************************
        bool LoadSessionSource(XmlTextReader reader, String s, Boolean loadFileAsReadOnly, ref Exception ex)
        {
            // Two grids are involved: the source grid holds the device input values for each
            // source, and the signals grid receives the same values keyed by the source's
            // interconnect.
            DynamicTableGridView dynColTgv = frmTallySystem.GetGridView(GridType.SOURCE);
            DynamicTableGridView dynTgv = frmTallySystem.GetGridView(GridType.SIGNALS);
            Source source = null;
            String section = "source";
            // The current filter setting is saved here so that every return path can restore it
            // after it is cleared below.
            Boolean filterDADevice = Config.FilterDADevice;
            Boolean foundDASource = false;

            // If we're loading from a file - do NOT active filtering of the DA device names, we 
            // need to import ALL signals and sources, including those belonging to the DA device in order to make
            // session files fully portable for users who don't have access to a particular GPI or UMD device to which
            // external signals are defined
            Config.FilterDADevice = false;

            try
            {
                if (reader.Name == section)
                {
                    if (!reader.IsEmptyElement)
                    {
                        // Read any sort/filter attributes first, if there are any
                        if (!ReadSourceSortAttributes(reader, dynColTgv, Tables.sourceList))
                            reader.ReadStartElement(section);

                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                String name = reader.Name;
                                bool empty = reader.IsEmptyElement;
                                // The start tag is consumed before dispatching, so
                                // ReadSourceProperties starts directly on the entry's first child.
                                reader.ReadStartElement(name);

                                if (empty)
                                    continue;
                                switch (name)
                                {
                                    // For backwards compatability, even though we don't need
                                    // to load up this list since it is calculated when loading
                                    // destination entries
                                    case "column":
                                        // The text of a column element is read and its end tag
                                        // consumed. The continue returns to the loop without any
                                        // of the source creation below.
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "source_entry":
                                        source = new Source();
                                        source.ReadOnly = loadFileAsReadOnly;
                                        // If reading the properties fails, the stored exception is
                                        // rethrown so that the catch below logs it once more and
                                        // returns false.
                                        if (!ReadSourceProperties(reader, ref ex, source))
                                            throw ex;
                                        break; 
                                    default:
                                        Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + name + ">.  Skipping...");
                                        reader.Skip();
                                        continue;
                                }
                                // Create a DA device if we haven't done so already!
                                // Note we need to create this device regardless of whether it is actually used or not, since it is part of the session!!
                                if (!foundDASource)
                                {
                                    frmTallySystem.mainFormControl.AddInternalDAResourceDevice();
                                    foundDASource = true;
                                }
                                // Always create sources and signals and destinations when importing or loading a session
                                frmTallySystem.mainFormControl.CreateSourceSignalsAndOutputControls(source);

                                // The source is inserted only after its signals and output
                                // controls have been created. A CANCELLED result restores the
                                // filter flag and aborts the load.
                                TableOperationResult result = InsertTableMethod(s, Tables.sourceList, source, false);
                                if (result == TableOperationResult.CANCELLED)
                                {
                                    Config.FilterDADevice = filterDADevice;
                                    return false;
                                }
                                // This loop consumes every consecutive device_input after the
                                // source's properties. When the insertion was IGNORED or FAILED,
                                // each device_input is skipped whole, so no values are attached to
                                // that source.
                                while (reader.Name == "device_input")
                                {
                                    if (result != TableOperationResult.IGNORED && result != TableOperationResult.FAILED)
                                    {
                                        string objectValue = "";
                                        DynamicColumnInfo dynamicColumn = null;
                                        if (!ReadSourceDeviceInputValue(reader, ref ex, ref dynamicColumn, ref objectValue))
                                            throw ex;
                                        // Valid session device name and device instance match, now store the value!
                                        if (dynamicColumn != null)
                                        {
                                            // The value is stored under the source's primary key
                                            // in the matched source column. It is then mirrored to
                                            // the signals column that has the same target and
                                            // child index, keyed by the source's interconnect, so
                                            // referencedInterconnect must be set at this point.
                                            dynColTgv.AddKeyValue(source.PrimaryKey, dynamicColumn.Name, objectValue);

                                            // Now see if there is a matching reference in the signals path table
                                            DynamicColumnInfo newDynInfo = dynTgv.FindDynamicColumnTarget(dynamicColumn.Target, dynamicColumn.ChildIndex);
                                            if (newDynInfo != null)
                                            {
                                                dynTgv.AddKeyValue(source.referencedInterconnect.PrimaryKey, newDynInfo.Name, objectValue);
                                            }
                                            else
                                                Trace.LogError("Cannot locate dynamic column having target=" + dynamicColumn.Target + " and device instance=" + dynamicColumn.ChildIndex.ToString() + " in signals table.  Ignoring...");
                                        }
                                    }
                                    else
                                        reader.Skip();
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // Sort attributes are applied only when the closing </source> is
                                // reached. An empty section or a document that ends early returns
                                // without calling ProcessSourceSortAttributes.
                                if (reader.Name == section)
                                {
                                    reader.ReadEndElement();  //It's the </source> element that caused us to exit the above while loop...
                                    Config.FilterDADevice = filterDADevice;
                                    ProcessSourceSortAttributes();
                                    return true;
                                }
                                // Other end tags, such as </source_entry> after its device inputs,
                                // are consumed here.
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                    else
                        reader.Read();
                }
                else
                    throw new Exception("Missing <" + section + "> tag in XML file");
                Config.FilterDADevice = filterDADevice;
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }
            // The filter flag is restored even after a failure, so a failed load does not leave DA
            // filtering turned off.
            Config.FilterDADevice = filterDADevice;
            return false;
        }
        // ****************************************************************************
        //  SaveSessionSource ()
        // ****************************************************************************
        void SaveSessionSource(XmlTextWriter writer, DynamicTableGridView tgv)
        {
            // LogContext records the last step reached, so an exception can be logged with its
            // position inside the save.
            String LogContext = "";
            bool writeDDI = true;

            // If for some reason the source table is out of sync, do not try to write out the device inputs
            if (tgv.DynamicColumnCount > 0 && tgv.DynamicColumnIndex < 0)
            {
                Utils.WriteErrorLog(String.Format("dynCidx={0} dynCcnt={1} GvColCnt={2} ",
                    tgv.DynamicColumnIndex, tgv.DynamicColumnCount, tgv.ColumnCount), Utils.__FUNCTION__("SaveSessionSource"), Utils.__LINE__(9599), Utils.ErrorLogMode.FILE, true);
                writeDDI = false;
            }
            if (tgv.DynamicColumnIndex + tgv.DynamicColumnCount != tgv.ColumnCount)
            {
                Utils.WriteErrorLog(String.Format("dynCidx={0} dynCcnt={1} GvColCnt={2} ",
                    tgv.DynamicColumnIndex, tgv.DynamicColumnCount, tgv.ColumnCount), Utils.__FUNCTION__("SaveSessionSource"), Utils.__LINE__(9606), Utils.ErrorLogMode.FILE, true);
                writeDDI = false;
            }

            try
            {
                writer.WriteStartElement("source");

                // Write the sort/filter attributes, if there are any
                WriteSectionSortAttributes(writer, tgv, Tables.sourceList);

                LogContext = Utils.__LINE__(9615);
                foreach (Source src in (tgv.DataSource as SortableBindingList<Source>).GetUnsortedList())
                {
                    // Read-only and unnamed sources are not saved.
                    if (!src.ReadOnly && !String.IsNullOrEmpty(src.Name))
                    {
                        LogContext = Utils.__LINE__(9621);
                        writer.WriteStartElement("source_entry");
                        // The resource item fields come first and priority last, which is the same
                        // order in which ReadSourceProperties looks for them.
                        WriteResourceItem(writer, src);
                        WriteXMLElementSet(writer, "priority", src.Priority);

                        // Write a target ID entry for each session device name column
                        LogContext = Utils.__LINE__(9629);
                        if (writeDDI)
                        {
                            for (int i = 0; i < tgv.DynamicColumnCount; i++)
                            {
                                // Each dynamic column value is fetched by the source's primary key
                                // and the column name. A null value writes no device_input for
                                // that column.
                                object obj = tgv.GetValue(src.PrimaryKey, tgv.Columns[tgv.DynamicColumnIndex + i].Name);
                                DynamicColumnInfo dc = tgv.FindDynamicColumnName(tgv.Columns[tgv.DynamicColumnIndex + i].Name);
                                LogContext = Utils.__LINE__(9639);
                                if (obj != null)
                                {
                                    LogContext = Utils.__LINE__(9643);
                                    writer.WriteStartElement("device_input");
                                    LogContext = Utils.__LINE__(9650);
                                    // target_id is written as an empty element whose attributes
                                    // hold the column's child index and target. On load, these two
                                    // values are matched back to a column through
                                    // FindDynamicColumnTarget.
                                    writer.WriteStartElement("target_id");
                                    writer.WriteStartAttribute("device_instance");
                                    writer.WriteString(dc.ChildIndex.ToString());
                                    writer.WriteEndAttribute();
                                    writer.WriteStartAttribute("target");
                                    writer.WriteString(dc.Target);
                                    writer.WriteEndAttribute();
                                    writer.WriteEndElement();
                                    LogContext = Utils.__LINE__(9664);
                                    // value is written after target_id, because the reader keeps
                                    // only the value of the last child of device_input.
                                    WriteXMLElementSet(writer, "value", obj.ToString());
                                    writer.WriteEndElement();
                                }
                            }
                        }
                        LogContext = Utils.__LINE__(9672);
                        writer.WriteEndElement();
                    }
                }
                LogContext = Utils.__LINE__(9678);
                writer.WriteEndElement();
            }
            catch (Exception e)
            {
                // Any exception is logged with the last recorded LogContext and then passed on to
                // the caller. The writer may be left with unclosed elements, so the caller has to
                // treat the file as incomplete.
                Trace.WriteException(e, false, false, LogContext, Utils.__LINE__(9685));
                throw;
            }
        }
    }
}
