/*
 * Reads and writes three parts of a session XML file with a forward-only XmlTextReader and an
 * XmlTextWriter: the resource input or output items of one device level, the list of monitor
 * walls, and the placement of display objects on each wall. Each loader walks the file node by
 * node and builds one object per entry element. It commits that object at the entry's end tag,
 * either by inserting it into a table or by adding it to a wall's layout, and a CANCELLED insert
 * stops the load with false. The loaders catch every exception, trace it, pass it back through the
 * ref parameter and return false. The savers leave out read-only and unnamed items, so anything
 * loaded with loadFileAsReadOnly is not written back, and they emit child elements in the order
 * the loaders expect. Layout entries find their wall and devices by lookup in Tables, so walls and
 * UMD devices must already be there for the lookups to find them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using Timer = System.Timers.Timer;

namespace TallyConsoleApplication
{
    public partial class Session
    {

        /// <summary>
        /// Reads resource_item_entry elements until the closing tag named id and inserts each item
        /// into resItemList, using the level's input or output key and name tables depending on
        /// itemType. The reader is expected to be inside the section already. True means the id end
        /// tag was consumed or the file ended. False with ex set means parsing threw; false with ex
        /// untouched means the table insert reported CANCELLED.
        /// </summary>
        private bool LoadSessionResourceItemIO(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref TopologyObject resourceDevice, ref BindingList<ResourceItemIO> resItemList, string level, ResourceItemType itemType, string id, ref System.Exception ex)
        {
            // Holds the entry being built and is null between entries, so child elements that
            // appear outside an entry are skipped instead of applied.
            ResourceItemIO resourceItem_Entry = null;
            try
            {
                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string elementName = reader.Name;
                        // Captured before ReadStartElement, because after that call the reader
                        // sits on the next node and IsEmptyElement no longer describes this
                        // element. An empty element such as <name/> or <resource_item_entry/> is
                        // consumed with nothing assigned or created.
                        bool isEmptyElement = reader.IsEmptyElement;
                        reader.ReadStartElement(elementName);
                        if (!isEmptyElement)
                        {
                            if (elementName == "resource_item_entry")
                            {
                                // Each item is constructed from resourceDevice[level], the same
                                // level object whose key and name tables receive it when it is
                                // inserted.
                                resourceItem_Entry = new ResourceItemIO(resourceDevice[level]);
                                // Items marked read-only here are the ones
                                // SaveSessionResourceItemIO leaves out of the next save.
                                resourceItem_Entry.ReadOnly = loadFileAsReadOnly;
                            }
                            else if (resourceItem_Entry == null)
                                reader.Skip();
                            else
                            {
                                // Each case reads the text content and then its own end tag, and
                                // uses continue so control does not reach the end-tag handling
                                // below. The loop resumes on whatever node follows.
                                switch (elementName)
                                {
                                    case "name":
                                        resourceItem_Entry.Name = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "short_name":
                                        resourceItem_Entry.ShortName = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "long_name":
                                        resourceItem_Entry.LongName = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "alias_name":
                                        resourceItem_Entry.SourceAlias = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "styleA":
                                        resourceItem_Entry.StyleA = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "styleB":
                                        resourceItem_Entry.StyleB = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "input_type":
                                        resourceItem_Entry.InputType = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "reentry_modified":
                                        // bool.Parse accepts True or False in any letter case. Any
                                        // other text throws and fails the whole load through the
                                        // catch below.
                                        resourceItem_Entry.ReentryModified = bool.Parse(reader.ReadString());
                                        reader.ReadEndElement();
                                        continue;
                                    case "redirect":
                                        resourceItem_Entry.RedirectStyle = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "redirect_modified":
                                        resourceItem_Entry.RedirectModified = bool.Parse(reader.ReadString());
                                        reader.ReadEndElement();
                                        continue;
                                    case "alias_name_modified":
                                        // Enum.Parse is case-sensitive here and throws on a name
                                        // that Modifier does not define, which aborts the load.
                                        resourceItem_Entry.AliasNameModified = (Modifier)Enum.Parse(typeof(Modifier), reader.ReadString());
                                        reader.ReadEndElement();
                                        continue;
                                    case "long_name_modified":
                                        resourceItem_Entry.LongNameModified = (Modifier)Enum.Parse(typeof(Modifier), reader.ReadString());
                                        reader.ReadEndElement();
                                        continue;
                                    case "short_name_modified":
                                        resourceItem_Entry.ShortNameModified = (Modifier)Enum.Parse(typeof(Modifier), reader.ReadString());
                                        reader.ReadEndElement();
                                        continue;
                                    case "dependent_umds":
                                        // Dependency lists are passed over, and nothing from them
                                        // is stored on the item.
                                        reader.Skip();
                                        continue;
                                    case "dependent_gpis":
                                        reader.Skip();
                                        continue;
                                    case "priority":
                                        resourceItem_Entry.Priority = reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    default:
                                        // Unknown children are logged with this method's name and
                                        // skipped, so extra elements do not stop the load.
                                        Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + elementName + ">.  Skipping...");
                                        reader.Skip();
                                        continue;
                                }
                            }
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // An entry is committed at its end tag. IOType is set just before the
                        // insert, and control then falls through to the ReadEndElement below,
                        // which consumes this end tag.
                        if (reader.Name == "resource_item_entry")
                        {
                            if (resourceItem_Entry != null)
                            {
                                resourceItem_Entry.IOType = itemType;
                                // INPUT items go to the level's pkInputs and nameInputsHash, and
                                // every other itemType goes to pkOutputs and nameOutputsHash. A
                                // CANCELLED result returns false at once and leaves the rest of
                                // the section unread.
                                if (this.InsertTableMethodEx(s, resItemList, itemType == ResourceItemType.INPUT ? resourceDevice[level].pkInputs : resourceDevice[level].pkOutputs, itemType == ResourceItemType.INPUT ? resourceDevice[level].nameInputsHash : resourceDevice[level].nameOutputsHash, resourceItem_Entry, false) == TableOperationResult.CANCELLED)
                                    return false;
                                // Cleared so that elements between this entry and the next one are
                                // skipped.
                                resourceItem_Entry = null;
                            }
                        }
                        else if (reader.Name == id)
                        {
                            // This is the section's own end tag; consuming it leaves the reader on
                            // the next sibling for the caller.
                            reader.ReadEndElement();
                            return true;
                        }
                        // Consumes any other end tag, including the entry end just handled, so the
                        // loop can advance.
                        reader.ReadEndElement();
                    }
                    else
                        reader.Skip();
                }
            }
            catch (System.Exception ex1)
            {
                // The exception is traced and handed back through ex rather than rethrown, so one
                // bad value ends this load with false.
                Trace.WriteException(ex1, false, false, "", "", "");
                ex = ex1;
                return false;
            }
            // Reached only if the file ends before the section's end tag, and this still counts as
            // success.
            return true;
        }

        /// <summary>
        /// Writes the list as an id element holding one resource_item_entry per item in unsorted
        /// order, which is also the order the loader inserts them back. Items that are read-only or
        /// have no Name are left out. An empty list still writes an empty id element.
        /// </summary>
        private void SaveSessionResourceItemIO(XmlTextWriter writer, SortableBindingList<ResourceItemIO> resItemList, string id)
        {
            writer.WriteStartElement(id);
            foreach (ResourceItemIO resourceItemIo in resItemList.GetUnsortedList())
            {
                if (!resourceItemIo.ReadOnly && !string.IsNullOrEmpty(resourceItemIo.Name))
                {
                    writer.WriteStartElement("resource_item_entry");
                    WriteResourceItem(writer, resourceItemIo);
                    // priority is written after the fields WriteResourceItem emits. The loader
                    // accepts these children in any order, so this position is not required.
                    WriteXMLElementSet(writer, "priority", resourceItemIo.Priority);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }


        /// <summary>
        /// Loads the monitor_walls section into Tables.monitorWallList and reads only each entry's
        /// name. The reader must be on the monitor_walls start tag; otherwise the exception thrown
        /// below is caught and reported through ex. It returns false on any exception or a
        /// CANCELLED insert. It returns true after the end tag is consumed, after an empty
        /// &lt;monitor_walls/&gt;, or if the file ends first.
        /// </summary>
        private bool LoadSessionMonitorWalls(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref System.Exception ex)
        {
            MonitorWall monitorWall_Entry = null;
            string id = "monitor_walls";
            // The wall grid view is used only to pass to ReadSectionSortAttributes along with the
            // wall table.
            DynamicTableGridView gridView = frmTallySystem.GetGridView(GridType.MONITOR_WALL);
            try
            {
                if (reader.Name == id)
                {
                    if (!reader.IsEmptyElement)
                    {
                        // When ReadSectionSortAttributes returns false, the start tag is consumed
                        // here. When it returns true, the loop starts from wherever that call left
                        // the reader.
                        if (!this.ReadSectionSortAttributes(reader, gridView, Tables.monitorWallList))
                            reader.ReadStartElement(id);
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string str = reader.Name;
                                bool isEmptyElement = reader.IsEmptyElement;
                                reader.ReadStartElement(str);
                                if (!isEmptyElement)
                                {
                                    if (str == "monitor_wall_entry")
                                    {
                                        monitorWall_Entry = new MonitorWall();
                                        // Walls created read-only are left out by
                                        // SaveSessionLayout, which checks the same flag.
                                        monitorWall_Entry.ReadOnly = loadFileAsReadOnly;
                                    }
                                    else if (monitorWall_Entry == null)
                                        reader.Skip();
                                    else if (str == "name")
                                    {
                                        // Only the name is taken from an entry, and every other
                                        // child of monitor_wall_entry is skipped. This name is
                                        // what LoadSessionLayout later looks up from
                                        // monitor_wall_name.
                                        monitorWall_Entry.Name = reader.ReadString();
                                        reader.ReadEndElement();
                                    }
                                    else
                                        reader.Skip();
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == "monitor_wall_entry")
                                {
                                    if (monitorWall_Entry != null)
                                    {
                                        // The wall is committed at its end tag. A CANCELLED insert
                                        // stops the load with false and leaves later walls unread.
                                        if (this.InsertTableMethod(s, Tables.monitorWallList, monitorWall_Entry, false) == TableOperationResult.CANCELLED)
                                            return false;
                                        monitorWall_Entry = null;
                                    }
                                }
                                else if (reader.Name == id)
                                {
                                    // Consuming the section end tag before breaking leaves the
                                    // reader on whatever follows the section.
                                    reader.ReadEndElement();
                                    break;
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
                    throw new System.Exception("Missing <" + id + "> tag in XML file");
            }
            catch (System.Exception ex1)
            {
                Trace.WriteException(ex1, false, false, "", "", "");
                ex = ex1;
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Rebuilds each wall's layout from the layout section. Each layout_entry names a wall, and
        /// each of its layout_object elements becomes one object added to that wall's Layout. The
        /// children of layout_object are read in the fixed order SaveSessionLayout writes them, and
        /// each child is optional. Returns false with ex set if anything throws, including a
        /// missing layout start tag.
        /// </summary>
        private bool LoadSessionLayout(XmlTextReader reader, ref System.Exception ex)
        {
            MonitorWall monitorWall_Entry = null;
            LayoutObject layoutObject = null;
            // These three values collect the settings read before object_type, because they are
            // passed in when the display object is created.
            bool bTextIsBelow = false;
            // Start from the configured defaults. Only bTextIsBelow is reset after an object is
            // added, so an object lacking these two elements reuses the previous object's values;
            // e.g. if the first object has tally_text_size 2 and the second has none, both get
            // size 2.
            int tallyTextSize = Config.DefaultTallyTextSize;
            int customFontSize = Config.CustomTallyFontSize;
            // Set once height has been read. Together with a non-null layoutObject, it triggers
            // adding the object to the wall.
            bool isReadUmdWidth = false;
            string id = "layout";
            try
            {
                if (reader.Name == id)
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(id);
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string str = reader.Name;
                                bool isEmptyElement = reader.IsEmptyElement;
                                reader.ReadStartElement(str);
                                if (!isEmptyElement)
                                {
                                    switch (str)
                                    {
                                        // layout_entry has no text of its own, so the loop just
                                        // descends into its children.
                                        case "layout_entry":
                                            continue;
                                        case "monitor_wall_name":
                                            // Looked up by name in Tables, where
                                            // LoadSessionMonitorWalls adds walls. Every following
                                            // layout_object in this entry goes to the wall found
                                            // here.
                                            monitorWall_Entry = Tables.GetMonitorWall(reader.ReadString());
                                            reader.ReadEndElement();
                                            continue;
                                        case "layout_object":
                                            // With no wall there is nowhere to add the object, so
                                            // reading moves on without building it.
                                            if (monitorWall_Entry == null)
                                            {
                                                reader.Skip();
                                                continue;
                                            }
                                            // Breaking out of the switch instead of continuing
                                            // lets the sequence below read this object's children.
                                            break;
                                        default:
                                            Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + str + ">.  Skipping...");
                                            reader.Skip();
                                            continue;
                                    }
                                    // Each step below reads a child only if it is the node the
                                    // reader is on now, in the order SaveSessionLayout writes
                                    // them, and a missing child is passed over. A child out of
                                    // this order is not read here and later reaches the default
                                    // case. For example, if width came before x_pos, width would
                                    // be read, but the following x_pos and height would be logged
                                    // and skipped, so the object would never be added.
                                    if (reader.Name == "text_is_below")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            // ReadContentAsBoolean follows XML Schema rules and
                                            // accepts true, false, 1 or 0, which is why the saver
                                            // writes the value in lower case.
                                            bTextIsBelow = reader.ReadContentAsBoolean();
                                            reader.ReadEndElement();
                                        }
                                    }
                                    if (reader.Name == "tally_text_size")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            // This number is cast to DisplayObject.TallySize when
                                            // the object is created.
                                            tallyTextSize = reader.ReadContentAsInt();
                                            reader.ReadEndElement();
                                        }
                                    }
                                    if (reader.Name == "custom_tally_font_size")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            customFontSize = reader.ReadContentAsInt();
                                            reader.ReadEndElement();
                                        }
                                    }
                                    if (reader.Name == "object_type")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            // Enum.Parse throws on an unknown type name, which
                                            // aborts the whole layout load.
                                            LayoutObjectType layoutObjectType = (LayoutObjectType)Enum.Parse(typeof(LayoutObjectType), reader.ReadString());
                                            // A stored REMOTE_CONTROL_PANEL is mapped to
                                            // RCP_LAYOUT_OBJECT, so both names produce the same
                                            // kind of object.
                                            LayoutObjectType type = layoutObjectType == LayoutObjectType.REMOTE_CONTROL_PANEL ? LayoutObjectType.RCP_LAYOUT_OBJECT : layoutObjectType;
                                            reader.ReadEndElement();
                                            
                                            // Every type except UMD_QUAD_16x9 is created by the
                                            // wall's Layout from the settings read so far and is
                                            // treated as a DisplayObject. A quad is built directly
                                            // at 0,0 and does not use those settings; its place
                                            // comes from x_pos and y_pos.
                                            if (type != LayoutObjectType.UMD_QUAD_16x9)
                                            {
                                                layoutObject = monitorWall_Entry.Layout.CreateDisplayLayoutObject(type, bTextIsBelow, (DisplayObject.TallySize)tallyTextSize, customFontSize);
                                                ((DisplayObject)layoutObject).CustomFontSize = customFontSize;
                                            }
                                            else
                                                layoutObject = new Quad16x9Object(0, 0);
                                        }
                                    }
                                    // reference_name may repeat, since a quad carries one per
                                    // container item. An empty element is read past without
                                    // touching the object. A non-empty one with no object, for
                                    // example after an empty object_type, throws and ends the
                                    // load.
                                    while (!reader.EOF && reader.Name == "reference_name")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            if (layoutObject != null)
                                            {
                                                string uniqueId = reader.ReadString();
                                                reader.ReadEndElement();
                                                if (layoutObject is DisplayObject)
                                                {
                                                    DisplayObject displayObject = (DisplayObject)layoutObject;
                                                    // Each reference replaces the previous one. An ID
                                                    // with no matching device still sets
                                                    // ReferencedObject to the lookup's result.
                                                    layoutObject.ReferencedObject = Tables.GetUMDDeviceByUniqueID(uniqueId);
                                                    if (layoutObject.ReferencedObject != null)
                                                    {
                                                        UMDDevice referencedObject = (UMDDevice)layoutObject.ReferencedObject;
                                                        // Section references are assigned only when the
                                                        // device has a port that reports status device info.
                                                        // Otherwise the object keeps just the device
                                                        // reference.
                                                        if (referencedObject.Port != null && referencedObject.Port.GetStatusDeviceInfo() != null)
                                                        {
                                                            int legacyDeviceIndex = referencedObject.Port.GetStatusDeviceInfo().LegacyDeviceIndex;
                                                            displayObject.AssignDisplaySectionReferences(referencedObject);
                                                        }
                                                    }
                                                }
                                                else if (layoutObject is Quad16x9Object)
                                                {
                                                    UMDDevice umdDeviceByUniqueId = Tables.GetUMDDeviceByUniqueID(uniqueId);
                                                    if (umdDeviceByUniqueId != null)
                                                    {
                                                        // The slot comes from the device's Section, not from
                                                        // the order of the reference_name elements. Sections
                                                        // 1 to 4 map to slots 0 to 3; e.g. Section 3 fills
                                                        // slot 2, and a device with Section 0 or 5 is
                                                        // ignored.
                                                        int slot = umdDeviceByUniqueId.Section - 1;
                                                        if (slot >= 0 && slot <= 3)
                                                        {
                                                            Quad16x9Object quad16x9Object = (Quad16x9Object)layoutObject;
                                                            quad16x9Object.GetContainerItem(slot).displayObject.ReferencedObject = umdDeviceByUniqueId;
                                                            // The device becomes both the slot's referenced
                                                            // object and its first section reference.
                                                            quad16x9Object.GetContainerItem(slot).displayObject.SectionReference[0] = umdDeviceByUniqueId;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                                throw new System.Exception("Cannot set reference to layout object on Monitor Wall.  Layout object does not exist.");
                                        }
                                    }
                                    if (reader.Name == "x_pos")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            if (layoutObject != null)
                                            {
                                                // Each of the four geometry values is followed by
                                                // UpdatePosition. A non-empty x_pos with no object
                                                // throws and ends the load.
                                                layoutObject.Left = reader.ReadContentAsInt();
                                                layoutObject.UpdatePosition();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                throw new System.Exception("Cannot set layout object properties - object type was unrecognized.");
                                        }
                                    }
                                    if (reader.Name == "y_pos")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            if (layoutObject != null)
                                            {
                                                layoutObject.Top = reader.ReadContentAsInt();
                                                layoutObject.UpdatePosition();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                throw new System.Exception("Cannot set layout object properties - object type was unrecognized.");
                                        }
                                    }
                                    if (reader.Name == "width")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            if (layoutObject != null)
                                            {
                                                int val2 = reader.ReadContentAsInt();
                                                // A zero or negative stored width is replaced with
                                                // 180, so width 0 or -5 loads as 180. Height has no
                                                // such floor.
                                                if (val2 <= 0)
                                                    val2 = 180;
                                                layoutObject.Width = val2;
                                                layoutObject.UpdatePosition();
                                                reader.ReadEndElement();
                                            }
                                            else
                                                throw new System.Exception("Cannot set layout object properties - object type was unrecognized.");
                                        }
                                    }
                                    if (reader.Name == "height")
                                    {
                                        if (reader.IsEmptyElement)
                                            reader.Read();
                                        else
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            if (layoutObject != null)
                                            {
                                                layoutObject.Height = reader.ReadContentAsInt();
                                                layoutObject.UpdatePosition();
                                                reader.ReadEndElement();
                                                // Height is the last child the saver writes, so
                                                // reading it marks the object as complete.
                                                isReadUmdWidth = true;
                                            }
                                            else
                                                throw new System.Exception("Cannot set layout object properties - object type was unrecognized.");
                                        }
                                    }
                                    // Adds the object with its own ReferencedObject, then resets
                                    // it, so a later reference_name or position without a new
                                    // object_type throws instead of changing an object already
                                    // added. An object whose height never appears is not added,
                                    // and it is replaced when the next object_type is read.
                                    if (layoutObject != null & isReadUmdWidth)
                                    {
                                        monitorWall_Entry.Layout.AddLayoutObject(layoutObject, layoutObject.ReferencedObject);
                                        layoutObject = null;
                                        bTextIsBelow = false;
                                        isReadUmdWidth = false;
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // Clearing the wall at the end of each entry makes the
                                // layout_object elements of a following entry without
                                // monitor_wall_name be skipped, rather than added to the previous
                                // wall.
                                if (reader.Name == "layout_entry")
                                {
                                    if (monitorWall_Entry != null)
                                        monitorWall_Entry = null;
                                }
                                else if (reader.Name == id)
                                {
                                    reader.ReadEndElement();
                                    break;
                                }
                                // Consumes any other end tag, including that of a layout_object
                                // whose children were read above.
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
                    throw new System.Exception("Missing <" + id + "> tag in XML file");
            }
            catch (System.Exception ex1)
            {
                Trace.WriteException(ex1, false, false, "", "", "");
                ex = ex1;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes each wall that is not read-only and has a name as a layout_entry, followed by one
        /// layout_object per object in Layout.GridObjects, in the element order LoadSessionLayout
        /// reads. A wall with no objects still gets an entry holding only its name.
        /// </summary>
        private void SaveSessionLayout(XmlTextWriter writer)
        {
            writer.WriteStartElement("layout");
            foreach (MonitorWall monitorWall in Tables.monitorWallList.GetUnsortedList())
            {
                if (!monitorWall.ReadOnly && !string.IsNullOrEmpty(monitorWall.Name))
                {
                    writer.WriteStartElement("layout_entry");
                    WriteXMLElementSet(writer, "monitor_wall_name", monitorWall.Name);
                    foreach (LayoutObject gridObject in monitorWall.Layout.GridObjects)
                    {
                        writer.WriteStartElement("layout_object");
                        if (gridObject is DisplayObject)
                        {
                            DisplayObject displayObject = (DisplayObject)gridObject;
                            // Lower-casing gives true or false, which ReadContentAsBoolean accepts
                            // on load; the default True or False would not be accepted.
                            WriteXMLElementSet(writer, "text_is_below", displayObject.TextIsBelow.ToString().ToLower());
                            // The tally size enum is written as its number, which matches the
                            // ReadContentAsInt on load.
                            WriteXMLElementSet(writer, "tally_text_size", ((int)displayObject.TallyTextSize).ToString());
                            WriteXMLElementSet(writer, "custom_tally_font_size", displayObject.CustomFontSize.ToString());
                            // object_type comes after the three settings because the loader must
                            // have read them by the time it creates the object.
                            WriteXMLElementSet(writer, "object_type", gridObject.LayoutObjectType.ToString());
                            if (gridObject.ReferencedObject != null)
                            {
                                // Only these six UMD types store their device's UniqueID. An
                                // object of another type that has a reference gets no
                                // reference_name at all, while an object with no reference gets
                                // one written with null.
                                if (gridObject.LayoutObjectType == LayoutObjectType.UMD_NONE || gridObject.LayoutObjectType == LayoutObjectType.UMD_SINGLE_16x9 || gridObject.LayoutObjectType == LayoutObjectType.UMD_SINGLE_4x3 || gridObject.LayoutObjectType == LayoutObjectType.UMD_DUAL_4x3 || gridObject.LayoutObjectType == LayoutObjectType.UMD_TRIPLE_4x3 || gridObject.LayoutObjectType == LayoutObjectType.UMD_SOLLENEX16_4x3)
                                {
                                    UMDDevice referencedObject = (UMDDevice)gridObject.ReferencedObject;
                                    WriteXMLElementSet(writer, "reference_name", referencedObject.UniqueID);
                                }
                            }
                            else
                                WriteXMLElementSet(writer, "reference_name", null);
                        }
                        else if (gridObject is Quad16x9Object)
                        {
                            Quad16x9Object quad16x9Object = (Quad16x9Object)gridObject;
                            WriteXMLElementSet(writer, "object_type", gridObject.LayoutObjectType.ToString());
                            // A quad writes one reference_name per container item in index order,
                            // and no display settings. On load, each device's Section picks its
                            // slot, not this order.
                            for (int index = 0; index < quad16x9Object.TotalObjects; ++index)
                            {
                                UMDDevice referencedObject = (UMDDevice)quad16x9Object.GetContainerItem(index).displayObject.ReferencedObject;
                                if (referencedObject != null)
                                    WriteXMLElementSet(writer, "reference_name", referencedObject.UniqueID);
                                else
                                    WriteXMLElementSet(writer, "reference_name", null);
                            }
                        }
                        // Geometry is written for every object type, with height last, because
                        // reading height is what makes the loader add the object.
                        WriteXMLElementSet(writer, "x_pos", gridObject.Left.ToString());
                        WriteXMLElementSet(writer, "y_pos", gridObject.Top.ToString());
                        WriteXMLElementSet(writer, "width", gridObject.Width.ToString());
                        WriteXMLElementSet(writer, "height", gridObject.Height.ToString());
                        // Closes layout_object; the loader consumes this end tag after reading the
                        // children.
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }
    }
}
