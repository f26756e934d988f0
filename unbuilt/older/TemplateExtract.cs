/*
 * Keeps the device records of a template XML file whose ids appear in the current port device
 * lists, so they can be written out again later. Each Extract method resets one section's buffer
 * array and count and calls ExtractDeviceTemplates. That method copies the file node by node into
 * the slot of the current device record and tracks the element path. On each closing device tag it
 * either keeps the slot or clears it for reuse. The Write methods replay the kept slots through an
 * XmlTextWriter, so a section must be extracted before it is written. Every public method returns
 * without acting while Config.ExtractUsedTemplates is off.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace TallyConsoleApplication
{
    public class TemplateExtract
    {
        /// <summary>
        /// One recorded reader node. Attributes is set only for start elements that carry
        /// attributes, and it holds names and values alternately.
        /// </summary>
        public class xmlBuffer
        {
            public XmlNodeType NodeType;
            public string Name;
            public string Value;
            public bool isStartElement;
            public List<string> Attributes;
        }

        /// <summary>
        /// Slots 0 to Put-1 hold kept device records, one node list each. Slot Put holds the record
        /// being read, so Put is also the count the writer replays.
        /// </summary>
        public List<xmlBuffer>[] xmlBufferStatusDevice;
        public int xmlBufferStatusDevicePut;

        public List<xmlBuffer>[] xmlBufferResourceDevice;
        public int xmlBufferResourceDevicePut;

        public List<xmlBuffer>[] xmlBufferDeviceIOList;
        public int xmlBufferDeviceIOListPut;

        public TemplateExtract()
        {

        }

        /// <summary>
        /// Linear scan of the unsorted list with an exact, case-sensitive compare against DeviceID.
        /// An empty list gives false.
        /// </summary>
        public bool FindUsedDeviceId(SortableBindingList<PortDevice>  portdev, string DeviceId)
        {
            foreach( PortDevice pp in portdev.GetUnsortedList())
            {
                if (DeviceId == pp.deviceInfo.DeviceID)
                {
                    return true;
                }
            }
            return false;
        }

        public LoadDefinitionResult ExtractResourceDeviceTemplates(string templateFile)
        {
            if (!Config.ExtractUsedTemplates) return LoadDefinitionResult.OK;

            // The array starts with 200 slots; Put moves forward once per kept device, and the
            // array is enlarged when the kept records fill it.
            xmlBufferResourceDevice = new List<xmlBuffer>[200];
            xmlBufferResourceDevicePut = 0;

            return ExtractDeviceTemplates(templateFile, "ResourceDevices", ref xmlBufferResourceDevice, ref xmlBufferResourceDevicePut);
        }

        public LoadDefinitionResult ExtractDeviceIOListTemplates(string templateFile)
        {
            if (!Config.ExtractUsedTemplates) return LoadDefinitionResult.OK;

            xmlBufferDeviceIOList = new List<xmlBuffer>[200];
            xmlBufferDeviceIOListPut = 0;

            return ExtractDeviceTemplates(templateFile, "DeviceIOList", ref xmlBufferDeviceIOList, ref xmlBufferDeviceIOListPut);
        }

        public LoadDefinitionResult ExtractStatusDeviceTemplates(string templateFile)
        {
            if (!Config.ExtractUsedTemplates) return LoadDefinitionResult.OK;

            xmlBufferStatusDevice = new List<xmlBuffer>[200];
            xmlBufferStatusDevicePut = 0;

            return ExtractDeviceTemplates(templateFile, "StatusDevices", ref xmlBufferStatusDevice, ref xmlBufferStatusDevicePut);
        }
        /// <summary>
        /// Worked example: three device records, of which the first and third are used. After the
        /// first closes, Put becomes 1 with a new slot 1. The second fills slot 1 and is cleared.
        /// The third fills slot 1 again and is kept, so Put ends at 2 and the writer replays slots
        /// 0 and 1.
        /// </summary>
        public LoadDefinitionResult ExtractDeviceTemplates(string templateFile ,string StartElement , ref List<xmlBuffer>[] xmlBuffer, ref int xmlBufferPut )
        {
            // currentElement is a slash-separated path of open elements that have no attributes,
            // such as /StatusDevices/device/type. It is used to tell which text belongs to which
            // field.
            string currentElement = "";
            string elementName = "";
            string elementValue = "";

            // Fields of the current device record. They are filled from text nodes and tested when
            // the record's closing device tag is read.
            string device_id = "";
            string type = "";
            string dynamic_display_id = "";
            string is_screen_device = "";

            bool foundUsedDevice = false;

            try
            {
                FileInfo info = new FileInfo(templateFile);
                Utils.ValidateFile(info, "", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__());

                // A missing file leaves Put at 0, so nothing is written for this section, and OK
                // is still returned.
                if (info.Exists)
                {
                    XmlTextReader reader = new XmlTextReader(templateFile);
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    reader.MoveToContent();
                    xmlBufferPut = 0;                    
                    xmlBuffer[xmlBufferPut] = new List<xmlBuffer>();

                    // After MoveToContent the reader sits on the root element, which becomes the
                    // first path segment.
                    currentElement += "/";
                    currentElement += reader.Name;

                    Utils.WriteDebugOutput10(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(), currentElement), true);

                    // Throws if the root element is not named StartElement, and the catch below
                    // passes that on to the caller. The root's own tags are not stored in any
                    // slot.
                    reader.ReadStartElement(StartElement);
                    

                    // Runs until the closing tag of the section root. One pass can handle a start
                    // element, the text after it and an end element, because each branch advances
                    // the reader.
                    while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == StartElement ))
                    {                      
                        bool processed = false;

                        // IsStartElement skips non-content nodes such as comments before testing,
                        // so those nodes are never stored.
                        if (reader.IsStartElement())
                        {
                            processed = true;
                            if (!reader.HasAttributes)
                            {
                                elementName = reader.Name;
                                currentElement += "/";
                                currentElement += reader.Name;

                                Utils.WriteDebugOutput10(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(), currentElement), true);

                                storeToXmlBuf(elementName, "", reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__());

                                // An empty element like <type/> produces no EndElement node from
                                // the reader. A matching end is stored here instead, and its path
                                // segment is popped at once.
                                if (reader.IsEmptyElement)
                                {
                                    storeToXmlBuf(elementName, "", XmlNodeType.EndElement, false, ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__());
                                    currentElement = currentElement.Substring(0, currentElement.LastIndexOf("/"));
                                }

                                reader.Read();
                            }
                            else
                            {
                                // Elements with attributes are stored with those attributes but
                                // add no path segment. The writer closes them right after the
                                // attributes, so they come out empty.
                                elementName = reader.Name;
                                
                                storeToXmlBuf(elementName, "", reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__(), reader);

                                reader.Read();
                                
                                continue;
                            }

                        }
                        // Text and CDATA are stored under the name of the last start element and
                        // keep their node type, so the writer emits CDATA as CDATA.
                        if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA)
                        {
                            processed = true;
                            // Matches only text directly inside a device child with that name, for
                            // example /StatusDevices/device/device_id.
                            if (currentElement == "/" + StartElement + "/device/device_id")
                            {
                                device_id = reader.Value;
                            }
                            if (currentElement == "/" + StartElement + "/device/type")
                            {
                                type = reader.Value;
                            }
                            if (currentElement == "/" + StartElement + "/device/dynamic_display_id")
                            {
                                dynamic_display_id = reader.Value;
                            }
                            if (currentElement == "/" + StartElement + "/device/is_screen_device")
                            {
                                is_screen_device = reader.Value;
                            }

                            elementValue = reader.Value;
                            
                            storeToXmlBuf(elementName, elementValue, reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__());

                            reader.Read();
                        }

                        if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            processed = true;
                            
                            // A closing device tag ends a record. Its end node goes into the slot
                            // before the keep-or-drop decision is made.
                            if (reader.Name == "device")
                            {
                                storeToXmlBuf(reader.Name, elementValue, reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__());
                                elementValue = "";
                                // Type matching ignores case. umd is checked against UMD ports,
                                // gpi and rcp against GPI ports, and lcp, router and switcher
                                // against their own lists.
                                if ((type.Length > 0) && (device_id.Length > 0))
                                {
                                    if (type.ToLower() == "umd")
                                    {
                                        // A UMD that is its own dynamic display and not a screen
                                        // device is kept even when its id is absent from the UMD
                                        // list. For example: device_id 7, dynamic_display_id 7,
                                        // is_screen_device false.
                                        if (Utils.StringIsPopulated(dynamic_display_id) && (is_screen_device == "false") && (dynamic_display_id == device_id))         // check for Dynamic screen device
                                        {
                                            foundUsedDevice = true;
                                            dynamic_display_id = "";
                                        }

                                        if (FindUsedDeviceId(PortDeviceList.umdPortDeviceList, device_id))
                                        {
                                            foundUsedDevice = true;
                                        }
                                        else
                                        {
                                            dynamic_display_id = ""; // forget Dynamic ID 
                                        }
                                    }
                                    else
                                    if (type.ToLower() == "gpi" || type.ToLower() == "rcp")
                                    {
                                        if (FindUsedDeviceId(PortDeviceList.gpiPortDeviceList, device_id))
                                        {
                                            foundUsedDevice = true;
                                        }
                                    }
                                    else
                                    if (type.ToLower() == "lcp")
                                    {
                                        if (FindUsedDeviceId(PortDeviceList.lcpPortDeviceList, device_id))
                                        {
                                            foundUsedDevice = true;
                                        }

                                    }
                                    else
                                    if (type.ToLower() == "router")
                                    {
                                        if (FindUsedDeviceId(PortDeviceList.rtrPortDeviceList, device_id))
                                        {
                                            foundUsedDevice = true;
                                        }

                                    }
                                    else
                                    if (type.ToLower() == "switcher")
                                    {
                                        if (FindUsedDeviceId(PortDeviceList.swrPortDeviceList, device_id))
                                        {
                                            foundUsedDevice = true;
                                        }

                                    }
                                }

                                // A record with an id but no type is kept when the id appears in
                                // either the router list or the switcher list.
                                if ((type.Length == 0) && (device_id.Length > 0))
                                {
                                    // LCP STYLE
                                    if (FindUsedDeviceId(PortDeviceList.rtrPortDeviceList, device_id))
                                    {
                                        foundUsedDevice = true;
                                    }

                                    if (FindUsedDeviceId(PortDeviceList.swrPortDeviceList, device_id))
                                    {
                                        foundUsedDevice = true;
                                    }

                                }

                                if (foundUsedDevice)
                                {
                                    // we found a used device , advance buffer and come back later
                                    xmlBufferPut++;
                                    // The array is enlarged when the kept records fill it.
                                    if (xmlBufferPut >= xmlBuffer.Length)
                                    {
                                        // Doubling keeps the next slot in range. With 200 slots,
                                        // the 200th kept record moves Put to 200 and the array
                                        // grows to 400.
                                        Array.Resize(ref xmlBuffer, xmlBuffer.Length * 2);
                                    }
                                    xmlBuffer[xmlBufferPut] = new List<xmlBuffer>();
                                    foundUsedDevice = false;
                                }
                                else
                                {
                                    // device record is not used , clear current buffer and reuse next port 
                                    xmlBuffer[xmlBufferPut].Clear();
                                }


                                // The device, type and is_screen_device values are reset between
                                // records, so each record is judged on its own fields.
                                // dynamic_display_id is kept from a used UMD record, so the display
                                // record it names is kept too.
                                device_id = "";
                                type = "";
                                is_screen_device = "";
                                reader.Read();
                            }
                            else
                            {
                                // Any other end tag is stored with the last text value, which the
                                // writer ignores, and that value is then reset.
                                storeToXmlBuf(reader.Name, elementValue, reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__());
                                elementValue = "";

                                reader.Read();
                            }
                            // Pops the last path segment. A path with no slash left is reported as
                            // a parse error, and the method returns PARSE_ERROR.
                            int lastIndex = currentElement.LastIndexOf("/");

                            if (lastIndex < 0)
                            {
                                MessageBox.Show(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), StartElement, "Parse Error"), "Parse Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return LoadDefinitionResult.PARSE_ERROR;
                            }
                            currentElement = currentElement.Substring(0, lastIndex);

                            Utils.WriteDebugOutput10(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(), currentElement), true);
                        }
                        if (!processed)
                        {
                            // A node that no branch handled is stepped over, so the loop always
                            // advances.
                            reader.Read();
                        }
                    }

                    // Consumes the section's closing tag, after which the root segment is popped
                    // from the path.
                    reader.ReadEndElement();

                    int lastIndex1 = currentElement.LastIndexOf("/");
                    if (lastIndex1 < 0)
                    {
                        MessageBox.Show(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), StartElement, "Parse Error"), "Parse Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return LoadDefinitionResult.PARSE_ERROR;
                    }
                    currentElement = currentElement.Substring(0, lastIndex1);

                    Utils.WriteDebugOutput10(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(), currentElement), true);

                    reader.Close();

                }
            }
            catch (Exception)
            {
                // Errors are not handled here; they propagate to the caller with their original
                // stack.
                throw;
            }
            Utils.WriteDebugOutput10("Used Templates extracted ", true);
            return LoadDefinitionResult.OK;
        }

        /// <summary>
        /// Appends one node to the slot at Put; line is used only in the debug output. When a
        /// reader is passed, attributes are read as name and value pairs, so id="3" dir="in"
        /// becomes id, 3, dir, in.
        /// </summary>
        private void storeToXmlBuf(string elementName, string elementValue , XmlNodeType elementType , bool isStartElement, ref List<xmlBuffer>[] xmlBuffer, ref int xmlBufferPut, string line, XmlTextReader reader = null)
        {

            Utils.WriteDebugOutput09(String.Format("{0} <{1}> <{2}> <{3}> <{4}> ", line, elementName, elementValue, elementType, isStartElement ? "StartElement" : ""), true);
            
            xmlBuffer tempXmlBuffer = new xmlBuffer();

            tempXmlBuffer.Name = elementName;
            tempXmlBuffer.NodeType = elementType;
            tempXmlBuffer.Value = elementValue;
            tempXmlBuffer.isStartElement = isStartElement;

            // store attributes 
            if (reader != null && reader.HasAttributes)
            {
                if (reader.HasAttributes)
                {
                    tempXmlBuffer.Attributes = new List<string>();
                    for (int i = 0; i < reader.AttributeCount; i++)
                    {
                        // MoveToNextAttribute leaves the reader on an attribute. The caller's
                        // following Read then moves past the element's start tag.
                        reader.MoveToNextAttribute();
                        tempXmlBuffer.Attributes.Add(reader.Name);
                        tempXmlBuffer.Attributes.Add(reader.Value);

                        
                    }
                }
            }    // attributes 

            xmlBuffer[xmlBufferPut].Add(tempXmlBuffer);
        }

        /// <summary>
        /// Writes all three sections inside one UsedTemplates element in the order ResourceDevices,
        /// DeviceIOList, StatusDevices. It uses the instance held by ts, not this one.
        /// </summary>
        public void WriteUsedTemplates(XmlTextWriter writer,frmTallySystem ts)
        {

            if (!Config.ExtractUsedTemplates) return;
            

            writer.WriteStartElement("UsedTemplates");


            ts.usedTemplates.WriteUsedResourceDeviceTemplates(writer);
            ts.usedTemplates.WriteUsedDeviceIOListTemplates(writer);
            ts.usedTemplates.WriteUsedStatusDeviceTemplates(writer);

            writer.WriteEndElement();
            Utils.WriteDebugOutput10("Templates written to TC2 file", true);


        }

        public void WriteUsedStatusDeviceTemplates(XmlTextWriter writer)
        {
            if (!Config.ExtractUsedTemplates) return;
            writer.WriteStartElement("StatusDevices");
            WriteUsedDeviceTemplates(writer, xmlBufferStatusDevice, xmlBufferStatusDevicePut);
            writer.WriteEndElement();
        }
        public void WriteUsedResourceDeviceTemplates(XmlTextWriter writer)
        {
            if (!Config.ExtractUsedTemplates) return;
            writer.WriteStartElement("ResourceDevices");
            WriteUsedDeviceTemplates(writer, xmlBufferResourceDevice, xmlBufferResourceDevicePut );
            writer.WriteEndElement();
        }
        public void WriteUsedDeviceIOListTemplates(XmlTextWriter writer)
        {
            if (!Config.ExtractUsedTemplates) return;
            writer.WriteStartElement("DeviceIOList");
            WriteUsedDeviceTemplates(writer, xmlBufferDeviceIOList,  xmlBufferDeviceIOListPut);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Replays slots 0 to Put-1 in order. Slot Put, which holds the unfinished or dropped
        /// record, is never written.
        /// </summary>
        private void WriteUsedDeviceTemplates(XmlTextWriter writer , List <xmlBuffer>[] xmlBuffer, int xmlBufferPut ) 
        {
            if (!Config.ExtractUsedTemplates) return;
            for (int i = 0; i < xmlBufferPut; i++)
            {

                foreach (xmlBuffer xmlcache in xmlBuffer[i])
                {

                    switch (xmlcache.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xmlcache.isStartElement)
                            {
                                if (xmlcache.Attributes == null)
                                {
                                    writer.WriteStartElement(xmlcache.Name);
                                }
                                else
                                {
                                    // Attributes alternate name and value. An even position is
                                    // kept as the name, and each odd position writes the pair.
                                    int atPairCount = 0;
                                    string tempName = "";
                                    string tempValue = "";

                                    writer.WriteStartElement(xmlcache.Name);
                                    foreach (string s in xmlcache.Attributes)
                                    {
                                        if ((atPairCount & 1) == 0)
                                        {
                                            tempName = s;
                                        }
                                        else
                                        {
                                            tempValue = s;
                                            writer.WriteAttributeString(tempName, tempValue);
                                        }
                                        atPairCount++;
                                    }
                                    // Closed right after its attributes, so an element with
                                    // attributes is written empty.
                                    writer.WriteEndElement();
                                }
                            }
                            break;
                        case XmlNodeType.CDATA: writer.WriteCData(xmlcache.Value);
                            break;
                        // WriteString escapes the text, while CDATA values are written inside a
                        // CDATA section.
                        case XmlNodeType.Text: writer.WriteString(xmlcache.Value);
                            break;

                        // Each stored end node, including the ones added for empty elements,
                        // closes the innermost open element.
                        case XmlNodeType.EndElement: writer.WriteEndElement();
                            break;
                        // storeToXmlBuf is never called with the Attribute type, so this case
                        // writes nothing.
                        case XmlNodeType.Attribute:
                            break;

                    }
                }
            }
        }
    }
}
