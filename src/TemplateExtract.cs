/*
 * Copies from a template XML file only the device definitions that the loaded port devices use,
 * and later writes them back out. Each Extract*Templates call streams one section through
 * ExtractDeviceTemplates, which records a device's nodes into the current group via storeToXmlBuf.
 * At the device's end tag, the group is kept if FindUsedDeviceId finds its id in the matching
 * PortDeviceList, and otherwise it is cleared for reuse. WriteUsedTemplates replays the kept
 * groups of ts.usedTemplates into an XmlTextWriter. Every public step does nothing unless
 * Config.ExtractUsedTemplates is set.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
    public class TemplateExtract
    {
        /// <summary>
        /// One recorded reader node. Attributes, when present, holds names and values alternately,
        /// e.g. ["id","3","mode","a"]; it stays null for nodes stored without a reader.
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
        /// Each array starts with 200 groups and grows when full. The matching Put field is the index of the group
        /// being filled, which is also the number of finished groups.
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
        /// A linear scan of the unsorted list with an exact, case-sensitive match on
        /// deviceInfo.DeviceID that returns at the first hit. Devices with no deviceInfo are
        /// written to the error log file and skipped, so they never match.
        /// </summary>
        public bool FindUsedDeviceId(SortableBindingList<PortDevice> portdev, string DeviceId)
        {
            foreach (PortDevice dev in portdev.GetUnsortedList())
            {
                if (dev.deviceInfo == null)
                {
                    Utils.WriteErrorLog(String.Format("Unknown port type in device [{0}]: unkown <device_id> in tc2 file? ", dev.DisplayedName), Utils.__FUNCTION__("FindUsedDeviceId"), Utils.__LINE__(64), Utils.ErrorLogMode.FILE, true);
                    continue;
                }
                if (DeviceId == dev.deviceInfo.DeviceID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Allocates a fresh 200-slot array and resets its count before parsing, so a second call
        /// drops what the first kept. When extraction is off it returns OK and leaves the previous
        /// buffers as they were.
        /// </summary>
        public LoadDefinitionResult ExtractResourceDeviceTemplates(string templateFile)
        {
            if (Config.ExtractUsedTemplates == false)
            {
                return LoadDefinitionResult.OK;
            }
            xmlBufferResourceDevice = new List<xmlBuffer>[200];
            xmlBufferResourceDevicePut = 0;
            // "ResourceDevices" must be the name of the file's root element.
            return (ExtractDeviceTemplates(templateFile, "ResourceDevices", ref xmlBufferResourceDevice, ref xmlBufferResourceDevicePut));
        }
 
        public LoadDefinitionResult ExtractDeviceIOListTemplates(string templateFile)
        {
            if (Config.ExtractUsedTemplates == false)
            {
                return LoadDefinitionResult.OK;
            }
            xmlBufferDeviceIOList = new List<xmlBuffer>[200];
            xmlBufferDeviceIOListPut = 0;
            return (ExtractDeviceTemplates(templateFile, "DeviceIOList", ref xmlBufferDeviceIOList, ref xmlBufferDeviceIOListPut));
        }

        public LoadDefinitionResult ExtractStatusDeviceTemplates(string templateFile)
        {
            if (Config.ExtractUsedTemplates == false)
            {
                return LoadDefinitionResult.OK;
            }
            xmlBufferStatusDevice = new List<xmlBuffer>[200];
            xmlBufferStatusDevicePut = 0;
            return (ExtractDeviceTemplates(templateFile, "StatusDevices", ref xmlBufferStatusDevice, ref xmlBufferStatusDevicePut));
        }

        /// <summary>
        /// The array and count are passed by ref because keeping a device can double the array, and
        /// the caller's field must then refer to the new one. Any exception goes to the caller,
        /// including the one ReadStartElement raises when the root is not named StartElement.
        /// PARSE_ERROR is returned only when end tags outnumber the path segments.
        /// </summary>
        public LoadDefinitionResult ExtractDeviceTemplates(string templateFile, string StartElement, ref List<xmlBuffer>[] xmlBuffer, ref int xmlBufferPut)
        {
            string path = "";
            string Name = "";
            string Value = "";

            string DeviceId = "";
            string deviceType = "";
            string dynamicDisplayId = "";
            string isScreenDevice = "";

            // DeviceId, deviceType and isScreenDevice are reset after each device, so a device
            // that lacks one of them does not inherit the previous device's value.
            bool isIncluded = false;

            try
            {
                FileInfo templateFileInfo = new FileInfo(templateFile);
                Utils.ValidateFile(templateFileInfo, "", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(141));

                // If the file does not exist, nothing is read, the count stays as the caller set
                // it and OK is returned.
                if (templateFileInfo.Exists)
                {
                    XmlTextReader reader;

                    reader = new XmlTextReader(templateFile);
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    // With no resolver, external resources the file refers to are not loaded.
                    reader.XmlResolver = null;
                    reader.MoveToContent();
                    xmlBufferPut = 0;
                    // Group 0 is the first device's group; storeToXmlBuf appends to whichever
                    // group xmlBufferPut indexes.
                    xmlBuffer[xmlBufferPut] = new List<xmlBuffer>();

                    // path starts as the root's name, e.g. "/StatusDevices"; that segment is
                    // removed after the loop.
                    path += "/" + reader.Name;
                    Utils.WriteDebugOutput10(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(154), path));

                    // Consumes the section's start tag without storing it, so the Write methods
                    // emit the section element themselves.
                    reader.ReadStartElement(StartElement);

                    // Each pass handles a start tag, then any text the reader reached, then any
                    // end tag, so one pass can consume several nodes.
                    while (!(reader.NodeType == XmlNodeType.EndElement && reader.Name == StartElement))
                    {
                        // Set whenever a branch has already advanced the reader, so the Read at
                        // the end of the pass is skipped.
                        bool didContinue = false;

                        if (reader.IsStartElement())
                        {
                            didContinue = true;

                            // Every element with content extends the path. Empty elements have no
                            // end tag, so they do not extend it and their end is stored at once.
                            if (!reader.HasAttributes)
                            {
                                Name = reader.Name;
                                bool isEmpty = reader.IsEmptyElement;

                                if (!isEmpty)
                                {
                                    path += "/" + reader.Name;
                                }
                                Utils.WriteDebugOutput10(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(174), path));

                                storeToXmlBuf(Name, "", reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__(175));
                                if (isEmpty)
                                {
                                    storeToXmlBuf(Name, "", XmlNodeType.EndElement, false, ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__(175));
                                }
                                // There is no continue after this Read, so text or an end tag that
                                // follows is handled in the same pass.
                                reader.Read();
                            }
                            else
                            {
                                Name = reader.Name;
                                bool isEmpty = reader.IsEmptyElement;
                                if (!isEmpty)
                                {
                                    path += "/" + reader.Name;
                                }

                                // The IsStartElement argument is evaluated before storeToXmlBuf
                                // moves the reader onto the attributes.
                                storeToXmlBuf(Name, "", reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__(183), reader);
                                if (isEmpty)
                                {
                                    storeToXmlBuf(Name, "", XmlNodeType.EndElement, false, ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__(183));
                                }
                                reader.Read();
                                // Skips the text and end checks below for this element. Its end
                                // tag, if any, pops the segment pushed above.
                                continue;
                            }
                        }
                        // Text is matched against the device's known child paths. For
                        // StatusDevices, text inside <device><device_id> has the path
                        // "/StatusDevices/device/device_id" and becomes DeviceId. The text entry
                        // is stored under the name of the last start tag.
                        if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA)
                        {
                            didContinue = true;
                            if (path == "/" + StartElement + "/device/device_id")
                            {
                                DeviceId = reader.Value;
                            }
                            if (path == "/" + StartElement + "/device/type")
                            {
                                deviceType = reader.Value;
                            }
                            if (path == "/" + StartElement + "/device/dynamic_display_id")
                            {
                                dynamicDisplayId = reader.Value;
                            }
                            if (path == "/" + StartElement + "/device/is_screen_device")
                            {
                                isScreenDevice = reader.Value;
                            }

                            // Value is kept so the following end-tag entry carries it too; it is
                            // cleared once that entry is stored.
                            Value = reader.Value;
                            storeToXmlBuf(Name, Value, reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__(215));
                            reader.Read();
                        }
                        if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            didContinue = true;

                            // The end of a <device> decides whether the group holding all its
                            // nodes is kept.
                            if (reader.Name == "device")
                            {
                                storeToXmlBuf(reader.Name, Value, reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__(225));
                                Value = "";
                                // Type names are compared case-insensitively; an unknown type or
                                // an empty id keeps nothing, and gpi and rcp both look in the GPI
                                // list.
                                if (deviceType.Length > 0 && DeviceId.Length > 0)
                                {
                                    // A UMD is kept if its id is in the UMD port list, or if
                                    // dynamic_display_id is populated, equals its own id and
                                    // is_screen_device is exactly lowercase "false".
                                    if (deviceType.ToLower() == "umd")
                                    {
                                        //If isScreenDevice == False && DynamicDisplay == DeviceId
										if (Utils.StringIsPopulated(dynamicDisplayId) && isScreenDevice == "false" && dynamicDisplayId == DeviceId)
										{
											isIncluded = true;
											dynamicDisplayId = ""; // this device id type (UMD) . 
										}
                                        if (FindUsedDeviceId(PortDeviceList.umdPortDeviceList, DeviceId))
                                        {
                                            isIncluded = true;
                                        }
                                        else
                                        {
											dynamicDisplayId = ""; // this device id type (UMD) . 
										}
                                    }
                                    else if (deviceType.ToLower() == "gpi" || deviceType.ToLower() == "rcp")
                                    {
                                        if (FindUsedDeviceId(PortDeviceList.gpiPortDeviceList, DeviceId))
                                        {
                                            isIncluded = true;
                                        }
                                    }
                                    else if (deviceType.ToLower() == "lcp")
                                    {
                                        if (FindUsedDeviceId(PortDeviceList.lcpPortDeviceList, DeviceId))
                                        {
                                            isIncluded = true;
                                        }
                                    }
                                    else if (deviceType.ToLower() == "router")
                                    {
                                        if (FindUsedDeviceId(PortDeviceList.rtrPortDeviceList, DeviceId))
                                        {
                                            isIncluded = true;
                                        }
                                    }
                                    else if (deviceType.ToLower() == "switcher")
                                    {
                                        if (FindUsedDeviceId(PortDeviceList.swrPortDeviceList, DeviceId))
                                        {
                                            isIncluded = true;
                                        }
                                    }
                                }

                                if (deviceType.Length == 0 && DeviceId.Length > 0)
                                {
                                    //This ID could be used by either a router or switcher
                                    if (FindUsedDeviceId(PortDeviceList.rtrPortDeviceList, DeviceId))
                                    {
                                        isIncluded = true;
                                    }
                                    if (FindUsedDeviceId(PortDeviceList.swrPortDeviceList, DeviceId))
                                    {
                                        isIncluded = true;
                                    }
                                }

                                // Keeping a device advances to a new empty group and doubles the
                                // array when full. For example, keeping the 200th device makes the
                                // count 200, the array grows to 400 slots and slot 200 becomes the
                                // new group. A dropped device's group is cleared and refilled by
                                // the next device, so nodes stored between devices belong to the
                                // next device to end.
                                if (isIncluded)
                                {
                                    xmlBufferPut++;
                                    if (xmlBufferPut >= xmlBuffer.Length)
                                    {
                                        Array.Resize(ref xmlBuffer, xmlBuffer.Length * 2);
                                    }
                                    xmlBuffer[xmlBufferPut] = new List<xmlBuffer>();
                                    isIncluded = false;
                                }
                                else
                                {
                                    xmlBuffer[xmlBufferPut].Clear();
                                }
                                DeviceId = "";
                                deviceType = "";
                                isScreenDevice = "";

                                reader.Read();
                            }
                            else
                            {
                                storeToXmlBuf(reader.Name, Value, reader.NodeType, reader.IsStartElement(), ref xmlBuffer, ref xmlBufferPut, Utils.__LINE__(313));
                                Value = "";
                                reader.Read();
                            }
                            // Every handled end tag removes the last path segment, e.g.
                            // "/StatusDevices/device/type" becomes "/StatusDevices/device". A path
                            // with no '/' left means more end tags than start tags, which is
                            // reported with a message box and PARSE_ERROR.
                            int indexOfCharlastIndex = path.LastIndexOf("/");
                            if (indexOfCharlastIndex < 0)
                            {
                                MessageBox.Show(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), StartElement, "Parse Error"), "Parse Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return LoadDefinitionResult.PARSE_ERROR;
                            }
                            path = path.Substring(0, indexOfCharlastIndex);
                            Utils.WriteDebugOutput10(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(326), path));
                        }
                        // Reached only when no branch consumed a node, so every pass moves the
                        // reader forward.
                        if (!didContinue)
                        {
                            reader.Read();
                        }
                    }
                    // Consumes the section's end tag and drops its path segment, leaving the path
                    // empty for a well-formed section.
                    reader.ReadEndElement();
                    int indexOfChar = path.LastIndexOf("/");
                    if (indexOfChar < 0)
                    {
                        MessageBox.Show(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), StartElement, "Parse Error"), "Parse Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return LoadDefinitionResult.PARSE_ERROR;
                    }
                    path = path.Substring(0, indexOfChar);
                    Utils.WriteDebugOutput10(String.Format("{0} {1} {2} ", Utils.__FUNCTION__("ExtractDeviceTemplates"), Utils.__LINE__(348), path));
                    reader.Close();
                }
            }  // end try
            catch (Exception)
            {
                throw;
            }
            Utils.WriteDebugOutput10("Used Templates extracted ");
            return (LoadDefinitionResult.OK);
        }

        /// <summary>
        /// Appends one entry to the group at xmlBufferPut. When a reader with attributes is passed,
        /// their names and values are copied in order, leaving the reader on the last attribute;
        /// the caller's following Read moves on from there.
        /// </summary>
        void storeToXmlBuf(string elementName, string elementValue, XmlNodeType elementType, bool isStartElement, ref List<xmlBuffer>[] xmlBuffer, ref int xmlBufferPut, string line, XmlTextReader reader = null)
        {
            Utils.WriteDebugOutput09(String.Format("{0} <{1}> <{2}> <{3}> <{4}> ", line, elementName, elementValue, elementType, isStartElement ? "StartElement" : ""));

            xmlBuffer thisBuf = new xmlBuffer();
            thisBuf.Name = elementName;
            thisBuf.NodeType = elementType;
            thisBuf.Value = elementValue;
            thisBuf.isStartElement = isStartElement;
            if (reader != null && reader.HasAttributes)
            {
                if (reader.HasAttributes)
                {
                    thisBuf.Attributes = new List<string>();
                    for (int i = 0; i < reader.AttributeCount; i++)
                    {
                        reader.MoveToNextAttribute();
                        thisBuf.Attributes.Add(reader.Name);
                        thisBuf.Attributes.Add(reader.Value);
                    }
                }
            }
            xmlBuffer[xmlBufferPut].Add(thisBuf);
        }

        /// <summary>
        /// Writes a &lt;UsedTemplates&gt; element holding the ResourceDevices, DeviceIOList and
        /// StatusDevices sections in that order, taken from ts.usedTemplates rather than from this
        /// instance.
        /// </summary>
        public void WriteUsedTemplates(XmlTextWriter writer, frmTallySystem ts)
        {
            if (Config.ExtractUsedTemplates == false)
            {
                return;
            }
            writer.WriteStartElement("UsedTemplates");

            ts.usedTemplates.WriteUsedResourceDeviceTemplates(writer);
            ts.usedTemplates.WriteUsedDeviceIOListTemplates(writer);
            ts.usedTemplates.WriteUsedStatusDeviceTemplates(writer);

            writer.WriteEndElement(); // End usedtemplates 

            Utils.WriteDebugOutput10("Templates written to TC2 file");
        }

        /// <summary>
        /// The section element is written even when no device was kept; it is then empty.
        /// </summary>
        public void WriteUsedStatusDeviceTemplates(XmlTextWriter writer)
        {
            if (Config.ExtractUsedTemplates == false)
            {
                return;
            }
            writer.WriteStartElement("StatusDevices");
            WriteUsedDeviceTemplates(writer, xmlBufferStatusDevice, xmlBufferStatusDevicePut);
            writer.WriteEndElement();
        }

        public void WriteUsedResourceDeviceTemplates(XmlTextWriter writer)
        {
            if (Config.ExtractUsedTemplates == false)
            {
                return;
            }
            writer.WriteStartElement("ResourceDevices");
            WriteUsedDeviceTemplates(writer, xmlBufferResourceDevice, xmlBufferResourceDevicePut);
            writer.WriteEndElement();
        }

        public void WriteUsedDeviceIOListTemplates(XmlTextWriter writer)
        {
            if (Config.ExtractUsedTemplates == false)
            {
                return;
            }
            writer.WriteStartElement("DeviceIOList");
            WriteUsedDeviceTemplates(writer, xmlBufferDeviceIOList, xmlBufferDeviceIOListPut);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Replays groups 0 to xmlBufferPut - 1, which are exactly the kept devices; the group at
        /// xmlBufferPut is still open or cleared and is left out. Start tags open elements, text
        /// and CDATA are written as stored, and each EndElement entry closes the innermost open
        /// element, so the output follows the recorded nesting. Entries with other node types are
        /// dropped.
        /// </summary>
        void WriteUsedDeviceTemplates(XmlTextWriter writer, List<xmlBuffer>[] xmlBuffer, int xmlBufferPut)
        {
            if (Config.ExtractUsedTemplates == false)
            {
                return;
            }
            for (int i = 0; i < xmlBufferPut; i++)
            {
                foreach (xmlBuffer buf in xmlBuffer[i])
                {

                    switch (buf.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (buf.isStartElement)
                            {
                                if (buf.Attributes == null)
                                {
                                    writer.WriteStartElement(buf.Name);
                                }
                                else
                                {
                                    // An element with attributes is closed by its stored end tag,
                                    // like any other element.
                                    int attrPtr = 0;
                                    string attrName = "";
                                    string attrValue = "";
                                    writer.WriteStartElement(buf.Name);
                                    foreach (string attrstr in buf.Attributes)
                                    {
                                        // Even positions are names and odd positions values; each
                                        // attribute is written when its value arrives, so a
                                        // trailing name with no value is not written.
                                        if ((attrPtr & 1) == 0)
                                        {
                                            attrName = attrstr;
                                        }
                                        else
                                        {
                                            attrValue = attrstr;
                                            writer.WriteAttributeString(attrName, attrValue);
                                        }
                                        attrPtr++;
                                    }
                                }
                            }
                            break;

                        case XmlNodeType.CDATA:
                            writer.WriteCData(buf.Value);
                            break;

                        case XmlNodeType.Text:
                            writer.WriteString(buf.Value);
                            break;

                        case XmlNodeType.EndElement:
                            writer.WriteEndElement();
                            break;

                        case XmlNodeType.Attribute:
                            break;
                    }
                }
            }
        }

    }
}
