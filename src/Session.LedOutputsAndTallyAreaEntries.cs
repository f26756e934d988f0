/*
 * Writes and reads the XML sections of a saved session that hold GPI output entries, control-panel
 * LED outputs, the LED parameter objects and descriptive-expression parameters, and tally-area
 * entries with their tally types and destinations. Each Save method walks the in-memory tables
 * (Tables.gpiOutList, Tables.controlPanelList) and emits elements and attributes. Most Load and
 * Read methods expect the reader on the section's start tag, walk forward node by node, and return
 * once they consume the matching end tag. LEDs have to be loaded before the parameter sections,
 * which find them by name in PanelLEDs, and tally areas have to be in newTallyAreas before LEDs
 * are read, or their tally_area values are dropped. Load methods catch exceptions, log them, hand
 * them back through the ref parameter and report failure as false, null or FAILED, while a
 * CANCELLED insert stops loading at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using System.Drawing;

namespace TallyConsoleApplication
{
    public partial class Session
    {
        /// <summary>
        /// Emits one GPI_outputs element per named GPI output device, each holding a
        /// GPI_output_entry for every writable, named output. There is no enclosing wrapper, so
        /// these elements sit directly under whatever element the caller has open. The GPI_OUTPUT
        /// grid is fetched once and reused for every device's sort attributes.
        /// </summary>
        private void SaveSessionGPIOutputs(XmlTextWriter writer)
        {
            DynamicTableGridView grid = frmTallySystem.GetGridView(GridType.GPI_OUTPUT);

            foreach (GPIOutputUnit gpiOutDevice in Tables.gpiOutList)
            {
                // Devices without a name are left out entirely, together with all of their
                // outputs.
                if (!string.IsNullOrEmpty(gpiOutDevice.Name))
                {
                    writer.WriteStartElement("GPI_outputs");
                    writer.WriteAttributeString("device", gpiOutDevice.Name);
                    // Sort attributes follow the device attribute and precede any child element,
                    // because attributes can only be written while the start tag is still open.
                    WriteSectionSortAttributes(writer, grid, gpiOutDevice.GPIOutput);

                    // Entries are written in the order GetUnsortedList returns them; the grid's
                    // sort state is recorded only through the attributes written above.
                    foreach (GPIOutput gpiOutput in gpiOutDevice.GPIOutput.GetUnsortedList())
                    {
                        // Read-only outputs, such as those from a file loaded as read-only, are
                        // not saved into this session, and unnamed outputs are skipped as well.
                        if (gpiOutput.ReadOnly || string.IsNullOrEmpty(gpiOutput.Name)) continue;

                        writer.WriteStartElement("GPI_output_entry");
                        // associated_device repeats the parent element's device name on every
                        // entry.
                        writer.WriteStartAttribute("associated_device");
                        writer.WriteString(gpiOutDevice.Name);
                        writer.WriteEndAttribute();
                        writer.WriteStartAttribute("send_virtual_GPI_output");
                        // WriteValue on a bool uses the XML schema form, so the attribute reads
                        // "true" or "false".
                        writer.WriteValue(gpiOutput.SendVirtualOutput);
                        writer.WriteEndAttribute();
                        // Each string attribute is opened and closed even when its value is null
                        // or empty, so the attribute is always present; an output with no address
                        // is written as address="" instead of omitting it.
                        writer.WriteStartAttribute("name");
                        if (!string.IsNullOrEmpty(gpiOutput.Name))
                        {
                            writer.WriteValue(gpiOutput.Name);
                        }
                        writer.WriteEndAttribute();
                        writer.WriteStartAttribute("address");
                        if (!string.IsNullOrEmpty(gpiOutput.Address))
                        {
                            writer.WriteValue(gpiOutput.Address);
                        }
                        writer.WriteEndAttribute();
                        writer.WriteStartAttribute("size");
                        if (!string.IsNullOrEmpty(gpiOutput.Size))
                        {
                            writer.WriteValue(gpiOutput.Size);
                        }
                        writer.WriteEndAttribute();
                        writer.WriteStartAttribute("tally_area");
                        if (!string.IsNullOrEmpty(gpiOutput.TallyArea))
                        {
                            writer.WriteValue(gpiOutput.TallyArea);
                        }
                        writer.WriteEndAttribute();
                        writer.WriteStartAttribute("control_style");
                        if (!string.IsNullOrEmpty(gpiOutput.ControlStyleName))
                        {
                            writer.WriteValue(gpiOutput.ControlStyleName);
                        }
                        writer.WriteEndAttribute();
                        // The raw control text goes into a CDATA child instead of an attribute, so
                        // markup characters in it are written without entity escaping.
                        writer.WriteStartElement("raw_control");
                        writer.WriteCData(gpiOutput.UserDefinedRawControl);
                        writer.WriteEndElement();
                        // Closes GPI_output_entry; the WriteEndElement after the inner loop closes
                        // the device's GPI_outputs.
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Builds one CPanelLED for the given panel from an LED_entry element the reader is
        /// positioned on, taking each value from a child element. The LED is returned after the
        /// closing LED_entry tag is consumed; on any exception it is logged, stored in ex and null
        /// is returned, so the caller decides whether to rethrow.
        /// </summary>
        private CPanelLED ReadCPanelLEDEntry(XmlTextReader reader, bool loadFileAsReadOnly, CPanel cpanel, ref Exception ex)
        {
            CPanelLED led = new CPanelLED(cpanel);
            // The read-only flag makes the LED savers in this class skip the LED, so LEDs from a
            // file loaded as read-only are not written back.
            led.ReadOnly = loadFileAsReadOnly;

            try
            {
                // Throws if the current element is not LED_entry; the catch below turns that into
                // a null result.
                reader.ReadStartElement("LED_entry");

                while (!reader.EOF)
                {
                    // Self-closing children such as <size/> carry no value, so they are stepped
                    // over and the LED keeps its default for that property.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        continue;
                    }

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Each known child is read as start tag, text and end tag; unlike the
                        // other readers here, an unknown child is fatal instead of skipped.
                        switch (reader.Name)
                        {
                            case "LED_name":
                                reader.ReadStartElement(reader.Name);
                                led.Name = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            // The LED_number element feeds the Address property.
                            case "LED_number":
                                reader.ReadStartElement(reader.Name);
                                led.Address = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            case "size":
                                reader.ReadStartElement(reader.Name);
                                led.Size = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            case "control_style":
                                reader.ReadStartElement(reader.Name);
                                string controlStyle = reader.ReadString();
                                    led.ControlStyleName = controlStyle;
                                reader.ReadEndElement();
                                break;
                            // The tally area is accepted only if newTallyAreas already has that
                            // key; a value of "Studio B" when only "Studio A" is loaded leaves
                            // TallyArea unset and raises no error.
                            case "tally_area":
                                reader.ReadStartElement(reader.Name);
                                string tallyArea = reader.ReadString();
                                if (frmTallySystem.mainFormControl.uniqueIDPKTables.newTallyAreas.ContainsKey(tallyArea))
                                    led.TallyArea = tallyArea;
                                reader.ReadEndElement();
                                break;
                            case "raw_control":
                                reader.ReadStartElement(reader.Name);
                                led.UserDefinedRawControl = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            default:
                                // The thrown exception ends the read, and the caller receives it
                                // through ex.
                                throw new Exception("Unrecognized tag in <LED_entry>: " + reader.Name);
                        }

                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                        if (reader.Name == "LED_entry")
                        {
                            // Consuming the closing tag leaves the reader on the node after
                            // LED_entry, where LoadSessionControlPanel's loop continues.
                            reader.ReadEndElement();
                            return led;
                        }
                        else continue;
                }
            }
            catch (Exception exx)
            {
                Trace.WriteException(exx);
                ex = exx;

            }
            // Reached after an exception, or if the document ends before the closing LED_entry
            // tag.
            return null;
        }

        /// <summary>
        /// Reads a control_panel section of control_panel_entry blocks; in each block device_name
        /// selects the CPanel, and every following LED_entry is parsed by ReadCPanelLEDEntry and
        /// inserted into that panel's PanelLEDs through InsertTableMethodEx. Returns true after
        /// consuming &lt;/control_panel&gt; or on an empty &lt;control_panel/&gt;, and false if an
        /// insert is cancelled or an exception occurs, with the exception handed back in ex.
        /// </summary>
        private bool LoadSessionControlPanel(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            // rcp holds the panel named by the current block's device_name and is cleared at each
            // block's end, so every block has to name its own device.
            CPanel rcp = null;
            CPanelLED led = null;
            string cPanelStr = "control_panel";

            try
            {
                // The caller must leave the reader on the section's start tag; any other node is
                // reported through ex as a missing tag.
                if (reader.Name == cPanelStr)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        return true;
                    }

                    reader.ReadStartElement(cPanelStr);

                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Name and emptiness are captured before ReadStartElement moves the
                            // reader off this element.
                            string nodeName = reader.Name;
                            bool isEmptyElement = reader.IsEmptyElement;

                            // LED_entry is not consumed here because ReadCPanelLEDEntry reads its
                            // start tag itself.
                            if (reader.Name == "LED_entry")
                            {
                                // The LED is created against rcp, so device_name has to come
                                // before any LED_entry in the block.
                                led = ReadCPanelLEDEntry(reader, loadFileAsReadOnly, rcp, ref ex);
                                // A null result means ReadCPanelLEDEntry caught an exception and
                                // stored it in ex; rethrowing it sends it through this method's
                                // own catch, so one bad LED fails the whole section.
                                if (led != null)
                                {
                                    // CANCELLED ends the section with false and without setting
                                    // ex; any other result lets loading continue.
                                    if (InsertTableMethodEx(s, rcp.PanelLEDs, rcp.pkCPanelLEDHash, rcp.nameCPanelLEDHash, led, false) == TableOperationResult.CANCELLED)
                                    {
                                        return false;
                                    }
                                }
                                else
                                    throw ex;
                            }
                            else
                            {
                                reader.ReadStartElement(nodeName);

                                // control_panel_entry only opens a block, so after its start tag
                                // the loop moves straight to the block's children; empty elements
                                // have nothing further to read.
                                if (isEmptyElement || nodeName == "control_panel_entry")
                                {
                                    continue;
                                }

                                switch (nodeName)
                                {
                                    // The name must first be defined as an RCP interface device,
                                    // or the section fails; only then is the matching control
                                    // panel looked up.
                                    case "device_name":
                                        string rcpName = reader.ReadString();

                                        if (Tables.GetRCPInterfaceDevice(rcpName) == null)
                                            throw new Exception("Could not load RCP parallel interface device " + rcpName + " because it has not been defined");

                                        rcp = Tables.GetControlPanel(rcpName);
                                        // Marking the panel read-only for a read-only file also
                                        // makes SaveSessionRCPDescParams leave it out later.
                                        rcp.ReadOnly = loadFileAsReadOnly;
                                        reader.ReadEndElement();
                                        break;
                                    default:
                                        // Any other non-empty element is accepted only once a
                                        // device is selected; its start tag is already consumed
                                        // and its content is left for the loop to walk.
                                        if (rcp == null)
                                            throw new Exception("<device_name> element is missing");
                                        break;
                                }
                            }
                        }
                        else
                        {
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == cPanelStr)
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }
                                else if (reader.Name == "control_panel_entry")
                                {
                                    // Clearing panel and LED at the end of each block keeps the
                                    // next block from adding LEDs to the previous device.
                                    if (rcp != null)
                                    {
                                        rcp = null;
                                        led = null;
                                    }
                                }

                                // Every other end tag, including </control_panel_entry> and those
                                // of elements passed through the default branch, is consumed here.
                                reader.ReadEndElement();
                            }


                        }
                    }
                }
                else
                    throw new Exception("Missing <" + cPanelStr + "> tag in XML file");
                // Reached only if the document ends inside the section.
                return true;
            }
            catch (Exception exx)
            {
                Trace.WriteException(exx);
                ex = exx;
            }
            return false;
        }

        /// <summary>
        /// Reads the LED_outputs section written by SaveSessionLEDOutputs, where each
        /// LED_output_entry carries the LED's values as attributes and its raw control text in a
        /// raw_control child. The LED is built from the attributes and inserted into its panel
        /// right away, and the raw_control that follows is stored on the same object. Unknown
        /// elements are logged and skipped instead of failing the load.
        /// </summary>
        private bool LoadSessionLEDOutputs(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            CPanel rcp = null;
            CPanelLED led = null;
            string ledStr = "LED_outputs";

            try
            {
                if (reader.Name == ledStr)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        return true;
                    }

                    reader.ReadStartElement(ledStr);

                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "LED_output_entry")
                            {
                                // The owning panel is looked up by the associated_device
                                // attribute; the null check further down covers a panel that
                                // cannot be found.
                                reader.MoveToAttribute("associated_device");
                                reader.ReadAttributeValue();
                                rcp = Tables.GetControlPanel(reader.Value);
                                led = new CPanelLED(rcp);
                                led.ReadOnly = loadFileAsReadOnly;

                                // Each attribute is copied only if present; because the saver
                                // always writes every attribute, an empty address="" still arrives
                                // and sets Address to the empty string.
                                if (reader.MoveToAttribute("name"))
                                {
                                    reader.ReadAttributeValue();
                                    led.Name = reader.Value;
                                }

                                if (reader.MoveToAttribute("address"))
                                {
                                    reader.ReadAttributeValue();
                                    led.Address = reader.Value;
                                }

                                if (reader.MoveToAttribute("size"))
                                {
                                    reader.ReadAttributeValue();
                                    led.Size = reader.Value;
                                }

                                // As in ReadCPanelLEDEntry, the value is kept only when
                                // newTallyAreas already contains it.
                                if (reader.MoveToAttribute("tally_area"))
                                {
                                    reader.ReadAttributeValue();
                                    if (frmTallySystem.mainFormControl.uniqueIDPKTables.newTallyAreas.ContainsKey(reader.Value))
                                        led.TallyArea = reader.Value;
                                }

                                if (reader.MoveToAttribute("control_style"))
                                {
                                    reader.ReadAttributeValue();
                                    led.ControlStyleName = reader.Value;
                                }

                                // An LED is inserted only when its panel was found and it has a
                                // name; otherwise it is not inserted, though its raw_control child
                                // is still read into that object.
                                if (rcp != null && !string.IsNullOrEmpty(led.Name))
                                {
                                    if (InsertTableMethodEx(s, rcp.PanelLEDs, rcp.pkCPanelLEDHash, rcp.nameCPanelLEDHash, led, false) == TableOperationResult.CANCELLED)
                                        return false;
                                }

                                // Read moves from the attribute to the node after the start tag,
                                // which for a non-empty entry is its raw_control child, handled on
                                // the next pass.
                                reader.Read();
                                continue;
                            } // if (reader.Name == "LED_output_entry")
                            else if (reader.Name == "raw_control")
                            {
                                // led still refers to the object just passed to
                                // InsertTableMethodEx, so the raw control text is set on it after
                                // insertion.
                                if (led != null)
                                {
                                    reader.ReadStartElement(reader.Name);
                                    led.UserDefinedRawControl = reader.ReadString();
                                    reader.ReadEndElement();
                                }
                            }
                            else
                            {
                                // The method name in the log message comes from the current stack
                                // frame.
                                Trace.LogError(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + reader.Name + ">.  Skipping...");
                                reader.Skip();
                                continue;
                            }
                        }
                        else
                        {
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // Any other end tag, in practice </LED_output_entry>, closes the
                                // current entry, so panel and LED are cleared before the next one.
                                if (reader.Name == ledStr)
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }
                                rcp = null;
                                led = null;
                                reader.ReadEndElement();
                            }
                        }
                    }
                }
                else
                    throw new Exception("Missing <" + ledStr + "> tag in XML file");
                return true;
            }
            catch (Exception exx)
            {
                Trace.WriteException(exx);
                ex = exx;
            }
            return false;
        }
        /// <summary>
        /// Writes one LED_outputs wrapper holding an LED_output_entry for each named, writable LED
        /// of every named control panel, with values as attributes and raw control text as CDATA.
        /// Element and attribute names match what LoadSessionLEDOutputs reads back.
        /// </summary>
        private void SaveSessionLEDOutputs(XmlTextWriter writer)
        {

            writer.WriteStartElement("LED_outputs");
            
            foreach (CPanel cpanel in Tables.controlPanelList)
            {
                // Only unnamed panels are left out here; a read-only panel is still visited, and
                // its LEDs are filtered one by one below.
                if (string.IsNullOrEmpty(cpanel.Name))
                    continue;

                foreach (CPanelLED led in cpanel.PanelLEDs)
                {
                    if (led.ReadOnly || string.IsNullOrEmpty(led.Name))
                        continue;

                    writer.WriteStartElement("LED_output_entry");
                    // associated_device lets the loader find the owning panel again by name.
                    writer.WriteStartAttribute("associated_device");
                    writer.WriteValue(cpanel.Name);
                    writer.WriteEndAttribute();
                    // As in the GPI saver, every attribute is written even when empty, so an LED
                    // with no size gets size="".
                    writer.WriteStartAttribute("name");
                    if (!string.IsNullOrEmpty(led.Name))
                    {
                        writer.WriteValue(led.Name);
                    }
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("address");
                    if (!string.IsNullOrEmpty(led.Address))
                    {
                        writer.WriteValue(led.Address);
                    }
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("size");
                    if (!string.IsNullOrEmpty(led.Size))
                    {
                        writer.WriteValue(led.Size);
                    }
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("tally_area");
                    if (!string.IsNullOrEmpty(led.TallyArea))
                    {
                        writer.WriteValue(led.TallyArea);
                    }
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("control_style");
                    if (!string.IsNullOrEmpty(led.ControlStyleName))
                    {
                        writer.WriteValue(led.ControlStyleName);
                    }
                    writer.WriteEndAttribute();
                    // raw_control is the only child element, and LoadSessionLEDOutputs reads it
                    // after the entry's attributes.
                    writer.WriteStartElement("raw_control");
                    writer.WriteCData(led.UserDefinedRawControl);
                    writer.WriteEndElement();
                    
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the LED_output_parameter_objects section, where each controls block names a panel,
        /// an LED and its display colour, followed by descriptive_expression_params blocks that
        /// bind parameters of that LED's expression to target objects. The first three children are
        /// expected in the fixed order assigned_device, output_name, display_color, because each is
        /// checked only at the reader's current position. led stays set from the head of a controls
        /// block through its parameter blocks until &lt;/controls&gt;.
        /// </summary>
        private bool LoadSessionLEDOutputParameterObjects(XmlTextReader reader, ref Exception ex)
        {
            CPanel cpanel = null;
            CPanelLED led = null;
            string ledStr = "LED_output_parameter_objects";
            try
            {
                if (reader.Name == ledStr)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        return true;
                    }

                    reader.ReadStartElement(ledStr);

                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string nodeName = reader.Name;
                            bool isEmptyElement = reader.IsEmptyElement;
                            // The start tag is consumed up front for every element, so each case
                            // below begins on the element's first child.
                            reader.ReadStartElement(nodeName);

                            // An empty element has no children to read, and the loop moves on.
                            if (!isEmptyElement)
                                switch (nodeName)
                                {
                                    case "controls":
                                        string output_name = null;
                                        string ledColor = null;

                                        // Each of the three children is read only when the reader
                                        // sits on it; an empty one is stepped over with Read and
                                        // its value stays null.
                                        if (!reader.IsEmptyElement)
                                        {
                                            if (reader.Name == "assigned_device")
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                cpanel = Tables.GetControlPanel(reader.ReadString());
                                                reader.ReadEndElement();
                                            }
                                        }
                                        else
                                            reader.Read();

                                        if (!reader.IsEmptyElement)
                                        {
                                            if (reader.Name == "output_name")
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                output_name = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                        }
                                        else
                                            reader.Read();

                                        if (!reader.IsEmptyElement)
                                        {
                                            if (reader.Name == "display_color")
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                ledColor = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                        }
                                        else
                                            reader.Read();

                                        // The LED is found by exact name within the panel's
                                        // PanelLEDs and gets the display colour at once, null if
                                        // display_color was absent; when no panel was found, led
                                        // is cleared so the block's parameters are ignored.
                                        if (cpanel != null)
                                        {
                                            // With no output_name, led stays null from the
                                            // previous block's end, so this block's parameters are
                                            // ignored.
                                            if (string.IsNullOrEmpty(output_name))
                                                continue;

                                            foreach (CPanelLED l in cpanel.PanelLEDs)
                                            {
                                                if (l.Name == output_name)
                                                {
                                                    led = l;
                                                    l.DisplayColor = ledColor;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                            led = null;

                                        continue;
                                    // A parameter block is expected to hold parameter_name, target
                                    // and node_type in that order; ReadString on each element
                                    // returns its text and leaves the reader on that element's end
                                    // tag.
                                    case "descriptive_expression_params":
                                        string output_param_value = "";
                                        string output_param_type = "";
                                        string output_param_name = "";
                                        if (reader.Name == "parameter_name")
                                        {
                                            // An empty element is consumed with ReadStartElement
                                            // and leaves its value empty, which later drops the
                                            // whole parameter.
                                            if (!reader.IsEmptyElement)
                                            {
                                                output_param_name = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }

                                        if (reader.Name == "target")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                output_param_value = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }

                                        if (reader.Name == "node_type")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                output_param_type = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }

                                        // All three values are required; if any is missing the
                                        // block is ignored without an error.
                                        if (!string.IsNullOrEmpty(output_param_name) && !string.IsNullOrEmpty(output_param_type) && !string.IsNullOrEmpty(output_param_value))
                                        {
                                            DragDropObjectType param_type = NodeName.ConvertToDragDropType(output_param_type);

                                            // When the session's Version is "1.0", the target
                                            // value goes through
                                            // SessionPatch.Patch_1_0_GPIInputObject before it is
                                            // resolved.
                                            if (Version == "1.0")
                                                output_param_value = SessionPatch.Patch_1_0_GPIInputObject(output_param_value, param_type);

                                            // The target string and its drag-drop type are turned
                                            // into the object the parameter will reference.
                                            object param_ref = frmTallySystem.GenerateTargetObject(output_param_value, param_type);
                                            if (led != null)
                                            {
                                                DescriptiveExpression param = led.GetExpressionLevelParameters();
                                                InputParameter input = new InputParameter();
                                                input.objectReference = param_ref;
                                                input.objectType = output_param_type;
                                                // Any existing entry under the same name is removed
                                                // from the parameter hash table before
                                                // ReassignParameter binds the new input under that
                                                // name.
                                                if (param.GetParameterHashTable().ContainsKey(output_param_name))
                                                    param.GetParameterHashTable().Remove(output_param_name);
                                                param.ReassignParameter(output_param_name, input, false);
                                            }
                                        }

                                        // continue leaves the block's end tag for the loop, where
                                        // the EndElement branch consumes it.
                                        continue;
                                    default:
                                        // Unknown elements are logged and passed over with Skip
                                        // instead of failing the load.
                                        Trace.Write1(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + nodeName + ">.  Skipping...");
                                        reader.Skip();
                                        continue;

                                }
                        }
                        else
                        {
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == ledStr)
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }
                                else if (reader.Name == "controls")
                                {
                                    // At </controls> the LED's expression has all its parameters;
                                    // GetDescription is called on it before panel and LED are
                                    // cleared for the next block.
                                    if (led != null)
                                        led.GetExpressionLevelParameters().GetDescription();
                                    cpanel = null;
                                    led = null;
                                }

                                // End tags of the three head children and of parameter blocks are
                                // consumed here.
                                reader.ReadEndElement();

                            }


                        }
                    }
                }
                else
                    throw new Exception("Missing <" + ledStr + "> tag in XML file");
                // Reached only if the document ends inside the section.
                return true;

            }
            catch (Exception exx)
            {
                Trace.WriteException(exx);
                ex = exx;

            }
            return false;
        }

        /// <summary>
        /// Reads the LED_entry_description section written by SaveSessionRCPDescParams. An rcp_name
        /// element selects a panel that stays current for all following controls blocks until the
        /// next rcp_name; each controls block names one LED by output_name, and its
        /// descriptive_expression_params blocks bind parameters of that LED's expression. Unlike
        /// LoadSessionLEDOutputParameterObjects, parameters are matched by ID against the
        /// expression's existing parameter list instead of being replaced by name.
        /// </summary>
        private bool LoadSessionRCPDescParams(XmlTextReader reader, ref Exception ex)
        {
            CPanel cpanel = null;
            CPanelLED led = null;

            string ledStr = "LED_entry_description";

            try
            {
                if (reader.Name == ledStr)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        return true;
                    }

                    reader.ReadStartElement(ledStr);

                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            string nodeName = reader.Name;
                            bool isEmptyElement = reader.IsEmptyElement;
                            reader.ReadStartElement(nodeName);

                            if (!isEmptyElement)
                                switch (nodeName)
                                {
                                    case "rcp_name":
                                        // Only the text is read here; </rcp_name> is consumed by
                                        // the loop's EndElement branch.
                                        cpanel = Tables.GetControlPanel(reader.ReadString());
                                        continue;
                                    case "controls":
                                        string output_name = null;
                                        // Only output_name is expected before the parameter
                                        // blocks; an empty one is stepped over and leaves the name
                                        // null.
                                        if (!reader.IsEmptyElement)
                                        {
                                            if (reader.Name == "output_name")
                                            {
                                                reader.ReadStartElement("output_name");
                                                output_name = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                        }
                                        else
                                            reader.Read();

                                        // With a panel set and a name given, the first LED with
                                        // that exact name becomes current; with no panel, led is
                                        // cleared so the block's parameters are ignored.
                                        if (cpanel != null)
                                        {
                                            if (string.IsNullOrEmpty(output_name))
                                                continue;

                                            foreach (CPanelLED l in cpanel.PanelLEDs)
                                            {
                                                if (l.Name == output_name)
                                                {
                                                    led = l;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                            led = null;

                                        continue;
                                    case "descriptive_expression_params":
                                        string output_param_value = "";
                                        string output_param_type = "";
                                        string output_param_name = "";
                                        if (reader.Name == "parameter_name")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                output_param_name = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }

                                        if (reader.Name == "target")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                output_param_value = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }

                                        if (reader.Name == "node_type")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                output_param_type = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                reader.ReadStartElement(reader.Name);
                                        }

                                        // All three values must be non-empty for the parameter to
                                        // be applied.
                                        if (!string.IsNullOrEmpty(output_param_name) && !string.IsNullOrEmpty(output_param_type) && !string.IsNullOrEmpty(output_param_value))
                                        {
                                            DragDropObjectType param_type = NodeName.ConvertToDragDropType(output_param_type);

                                            if (Version == "1.0")
                                                output_param_value = SessionPatch.Patch_1_0_GPIInputObject(output_param_value, param_type);

                                            object param_ref = frmTallySystem.GenerateTargetObject(output_param_value, param_type);
                                            if (led != null)
                                            {
                                                DescriptiveExpression param = led.GetExpressionLevelParameters();

                                                InputParameter input = new InputParameter();
                                                input.objectReference = param_ref;
                                                input.objectType = output_param_type;

                                                // ReassignParameter is called for each parameter
                                                // whose ID from DescriptiveExpression.GetParameterID
                                                // equals the saved name; if none matches, the saved
                                                // value is dropped without an error.
                                                foreach (ParameterStructure ps in param.GetParameterList())
                                                    if (DescriptiveExpression.GetParameterID(ps.ParameterName) == output_param_name)
                                                        param.ReassignParameter(ps.ParameterName, input, false);
                                            }
                                        }

                                        continue;
                                    default:
                                        Trace.Write1(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + nodeName + ">.  Skipping...");
                                        reader.Skip();
                                        continue;
                                }
                        }
                        else
                        {
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == ledStr)
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }
                                else if (reader.Name == "controls")
                                {
                                    // At </controls> only the LED is cleared; the panel stays
                                    // selected because rcp_name is written once per panel ahead of
                                    // all its controls blocks.
                                    if (led != null)
                                        led.GetExpressionLevelParameters().GetDescription();
                                    led = null;
                                }
                                // Also consumes </rcp_name> and the end tags of parameter blocks.
                                reader.ReadEndElement();
                            }
                        }
                    }
                }
                else
                    throw new Exception("Missing <" + ledStr + "> tag in XML file");
                return true;
            }
            catch (Exception exx)
            {
                Trace.WriteException(exx);
                ex = exx;
            }

            return false;
        }

        /// <summary>
        /// Writes the LED_entry_description section: for each named, writable panel an rcp_name
        /// element, then one controls block per named, writable LED with its output_name and
        /// expression parameters. rcp_name is a sibling of the controls blocks, which is what lets
        /// LoadSessionRCPDescParams keep the panel selected across them.
        /// </summary>
        private void SaveSessionRCPDescParams(XmlTextWriter writer)
        {

            writer.WriteStartElement("LED_entry_description");

            foreach (CPanel cpanel in Tables.controlPanelList)
            {
                // Read-only panels are skipped here, whereas SaveSessionLEDOutputs and
                // SaveSessionLEDOutputParameterObjects only skip read-only LEDs.
                if (cpanel.ReadOnly || string.IsNullOrEmpty(cpanel.Name))
                    continue;

                // rcp_name is written before the LED filter, so a panel whose LEDs are all
                // read-only still gets an rcp_name with no controls after it.
                WriteXMLElementSet(writer, "rcp_name", cpanel.Name);

                foreach (CPanelLED led in cpanel.PanelLEDs)
                {
                    if (led.ReadOnly || string.IsNullOrEmpty(led.Name))
                        continue;

                    writer.WriteStartElement("controls");
                    WriteXMLElementSet(writer, "output_name", led.Name);
                    // The loader reads these back as descriptive_expression_params blocks of
                    // parameter_name, target and node_type.
                    WriteDescriptiveExpressionParams(writer, led.GetExpressionLevelParameters());
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the LED_output_parameter_objects section, one controls block per named, writable
        /// LED of every named panel. Each block repeats the panel name as assigned_device, so the
        /// loader needs no separate panel selector, and the child order assigned_device,
        /// output_name, display_color, then parameters, matches the positional checks in
        /// LoadSessionLEDOutputParameterObjects.
        /// </summary>
        private void SaveSessionLEDOutputParameterObjects(XmlTextWriter writer)
        {

            writer.WriteStartElement("LED_output_parameter_objects");

            foreach (CPanel cpanel in Tables.controlPanelList)
            {
                if (string.IsNullOrEmpty(cpanel.Name))
                    continue;

                foreach (CPanelLED led in cpanel.PanelLEDs)
                {
                    if (led.ReadOnly || string.IsNullOrEmpty(led.Name))
                        continue;

                    writer.WriteStartElement("controls");
                    WriteXMLElementSet(writer, "assigned_device", cpanel.Name);

                    WriteXMLElementSet(writer, "output_name", led.Name);
                    WriteXMLElementSet(writer, "display_color", led.DisplayColor);
                    WriteDescriptiveExpressionParams(writer, led.GetExpressionLevelParameters());
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();

        }


        /// <summary>
        /// Reads one tally_type element into a TallyAreaEntry: name sets TallyTypeName, and each
        /// destination is resolved through Tables.GetDestinationEntry and appended to the
        /// destination list. Destinations that cannot be found are dropped silently, so an entry
        /// listing three of which one is unknown ends up with two. Returns the entry after
        /// consuming &lt;/tally_type&gt;, or null after storing an exception in ex.
        /// </summary>
        private TallyAreaEntry ReadTallyAreaDestinations(XmlTextReader reader, bool loadFileAsReadOnly, ref Exception ex)
        {
            TallyAreaEntry taEntry = new TallyAreaEntry();
            taEntry.ReadOnly = loadFileAsReadOnly;

            try
            {
                reader.ReadStartElement("tally_type");

                while (!reader.EOF)
                {
                    // Empty children carry no value and are stepped over.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        continue;
                    }

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "name":
                                reader.ReadStartElement(reader.Name);
                                taEntry.TallyTypeName = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            case "destination":
                                reader.ReadStartElement(reader.Name);
                                Destination destType = Tables.GetDestinationEntry(reader.ReadString());
                                if (destType != null)
                                    taEntry._destinationList.Add(destType);
                                reader.ReadEndElement();
                                break;
                            // Unknown children are logged and skipped, in contrast to
                            // ReadCPanelLEDEntry, which throws.
                            default:
                                Trace.LogError(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + reader.Name + ">.  Skipping...");
                                reader.Skip();
                                break;
                        }

                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                        if (reader.Name == "tally_type")
                        {
                            reader.ReadEndElement();
                            return taEntry;
                        }
                        else continue;
                }
            }
            catch (Exception exx)
            {
                Trace.WriteException(exx);
                ex = exx;

            }
            return null;
        }

        /// <summary>
        /// Builds a TallyArea from a tally_area_entry element and hands it back through the ref
        /// parameter, which is assigned before parsing, so the caller holds the partly filled area
        /// even on failure. Name and alias come from child elements, and each tally_type child is
        /// read by ReadTallyAreaDestinations and inserted into the area's _entryTable through
        /// InsertTableMethodEx. The result is ADDED once &lt;/tally_area_entry&gt; is consumed,
        /// CANCELLED as soon as an insert is cancelled, and FAILED after an exception.
        /// </summary>
        private TableOperationResult ReadTallyAreaEntry(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref TallyArea tallyArea, ref Exception ex)
        {
            TableOperationResult operationResult = TableOperationResult.NONE;
            DynamicTableGridView taAreaGridView = frmTallySystem.GetGridView(GridType.TALLY_AREA);
            tallyArea = new TallyArea();
            tallyArea.ReadOnly = loadFileAsReadOnly;

            try
            {
                // The start tag is consumed here only when ReadSectionSortAttributes returns
                // false; it receives the TALLY_AREA grid view and the area's entry table.
                if (!ReadSectionSortAttributes(reader, taAreaGridView, tallyArea._entryTable))
                    reader.ReadStartElement("tally_area_entry");

                while (!reader.EOF)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        continue;
                    }

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "name":
                                reader.ReadStartElement(reader.Name);
                                tallyArea.Name = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            case "alias_name":
                                reader.ReadStartElement(reader.Name);
                                tallyArea.AliasName = reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            // symbol is read and its value discarded, so files containing it load
                            // without it affecting the area.
                            case "symbol":
                                reader.ReadStartElement(reader.Name);
                                reader.ReadString();
                                reader.ReadEndElement();
                                break;
                            case "tally_type":
                                // ReadTallyAreaDestinations consumes the whole tally_type element,
                                // including its start tag.
                                TallyAreaEntry tallyAreaType = ReadTallyAreaDestinations(reader, loadFileAsReadOnly, ref ex);
                                if (tallyAreaType != null)
                                {
                                    // The back-reference to the owning area is set before the
                                    // insert.
                                    tallyAreaType.TallyArea = tallyArea;
                                    operationResult = InsertTableMethodEx(s, tallyArea._entryTable, tallyArea.pkTallyTypesHash, tallyArea.nameTallyTypesHash, tallyAreaType, false);
                                    // Any result other than CANCELLED keeps parsing; the closing
                                    // tag later yields ADDED whatever the individual insert
                                    // results were.
                                    if (operationResult != TableOperationResult.CANCELLED)
                                        break;
                                    else
                                        return operationResult;
                                }
                                // A null entry means ReadTallyAreaDestinations stored its
                                // exception in ex; rethrowing routes it to the catch below, which
                                // yields FAILED.
                                throw ex;
                            default:
                                Trace.LogError(new System.Diagnostics.StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + reader.Name + ">.  Skipping...");
                                reader.Skip();
                                break;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                        if (reader.Name == "tally_area_entry")
                        {
                            reader.ReadEndElement();
                            return TableOperationResult.ADDED;
                        }
                        else continue;
                }
            }
            catch (Exception exx)
            {
                Trace.WriteException(exx);
                ex = exx;

            }
            // Also returned if the document ends before </tally_area_entry>.
            return TableOperationResult.FAILED;
        }
    }
}
