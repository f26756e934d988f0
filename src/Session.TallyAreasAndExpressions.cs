/*
 * Reads and writes the session XML sections for tally areas, status-device and output control
 * expressions, global expressions, input definitions, LCP variables and RCP button groups. Each
 * loader expects the reader to stand on its section's start tag. It walks Element and EndElement
 * nodes, fills one current object from child elements, and inserts that object into its Tables
 * list when the entry's end tag arrives. A CANCELLED insert ends the load with false; a caught
 * exception is traced, stored in ex, and also gives false. Each saver writes the element names its
 * loader reads and leaves out read-only and unnamed items, so content loaded read-only is not
 * written back.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

namespace TallyConsoleApplication
{
    public partial class Session
    {
        /// <summary>
        /// Reads &lt;tally_areas&gt; in two layouts. In the nested layout, &lt;legacy&gt; and
        /// &lt;multi-cr&gt; groups hand each &lt;tally_area_entry&gt; to ReadTallyAreaEntry. In the
        /// flat layout, &lt;tally_area_entry&gt; or &lt;multi_control_room_tally_area_entry&gt;
        /// elements carry &lt;device_output&gt; rows that are parsed here. Returns true once
        /// &lt;/tally_areas&gt; is consumed or the section is empty, and false on a CANCELLED
        /// result or a caught exception.
        /// </summary>
        private bool LoadSessionTallyAreas(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            // Holds the area being built. It is shared by both layouts and by every turn of the
            // outer loop, and is set back to null once the area is indexed by primary key.
            TallyArea tallyArea = null;
            string tallyAreasNode = "tally_areas";
            // Chooses which uniqueIDPKTables map, legacyTallyAreas or newTallyAreas, receives an
            // area when its end tag arrives. It keeps the value set by the latest group or flat
            // entry start.
            bool legacyTallyType = false;

            // Maps each column name, with its prefix cut, to one TallyAreaEntry for the
            // flat-layout area being read. Several <device_output> rows with the same column
            // therefore add destinations to a single entry.
            Hashtable multiCRTallyType = new Hashtable();

            // The area-list grid view receives the sort attributes found on the <legacy> and
            // <multi-cr> group tags.
            DynamicTableGridView tallyAreasGridView = frmTallySystem.GetGridView(GridType.TALLY_AREAS_LIST);
            DynamicTableGridView tallyTypesColumnGridView = frmTallySystem.GetGridView(GridType.TALLY_AREA);

            try
            {
                // The caller must have moved the reader onto <tally_areas>; any other current
                // element ends in the throw below.
                if (reader.Name == tallyAreasNode)
                {
                    // An empty <tally_areas/> holds no areas, so one Read moves past it and the
                    // method returns true.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement(tallyAreasNode);

                        // Leaves only through the break on </tally_areas>, a return, or the end of
                        // the input.
                        while (reader.EOF == false)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // The name and emptiness are taken before the start tag is
                                // consumed, because afterwards the reader sits on the element's
                                // content.
                                string element = reader.Name;
                                bool emptyElement = reader.IsEmptyElement;

                                if (element == "legacy")
                                {
                                    // Sort attributes are read while the reader is still on the
                                    // group tag. When ReadSectionSortAttributes returns false, the
                                    // start tag is consumed here instead.
                                    if (!ReadSectionSortAttributes(reader, tallyAreasGridView, Tables.legacyTallyAreaList))
                                        reader.ReadStartElement(element);
                                }
                                else if (element == "multi-cr")
                                {
                                    // Same handling as the <legacy> tag, but the sort attributes
                                    // apply to multiCRTallyAreaList.
                                    if (!ReadSectionSortAttributes(reader, tallyAreasGridView, Tables.multiCRTallyAreaList))
                                        reader.ReadStartElement(element);
                                }
                                else
                                {
                                    // Every other start tag is consumed here, so both switches
                                    // below find the reader on the element's content.
                                    reader.ReadStartElement(element);
                                }

                                // An empty element such as <legacy/> has no content and no end
                                // tag, so nothing more is read for it.
                                if (emptyElement)
                                    continue;
                                switch (element)
                                {
                                    // In the nested layout, ReadTallyAreaEntry fills tallyArea
                                    // through its ref parameter, and an area that comes back with
                                    // a name is added to the legacy list. Any other node is
                                    // skipped until a node named legacy stops the inner loop.
                                    case "legacy":
                                        legacyTallyType = true;
                                        while (reader.EOF == false)
                                        {
                                            if (reader.Name == "tally_area_entry")
                                            {
                                                if (ReadTallyAreaEntry(reader, s, loadFileAsReadOnly, ref tallyArea, ref ex) == TableOperationResult.CANCELLED)
                                                    return false;
                                                else if (tallyArea != null && !string.IsNullOrEmpty(tallyArea.Name))
                                                    if (InsertTableMethod(s, Tables.legacyTallyAreaList, tallyArea, false) == TableOperationResult.CANCELLED)
                                                        return false;
                                            }
                                            else
                                            {
                                                // Breaking here leaves the reader on the group's end
                                                // tag, so the outer loop's EndElement branch indexes
                                                // the last area and consumes the tag.
                                                if (reader.Name == "legacy")
                                                    break;

                                                reader.Skip();
                                            }
                                        }
                                        // continue rather than break, so the field switch below
                                        // never runs for group elements.
                                        continue;
                                    case "multi-cr":
                                        // Mirrors the legacy group, except that areas go to
                                        // multiCRTallyAreaList and are indexed as new tally areas.
                                        legacyTallyType = false;
                                        while (reader.EOF == false)
                                        {
                                            if (reader.Name == "tally_area_entry")
                                            {
                                                if (ReadTallyAreaEntry(reader, s, loadFileAsReadOnly, ref tallyArea, ref ex) == TableOperationResult.CANCELLED)
                                                    return false;
                                                else if (tallyArea != null && !string.IsNullOrEmpty(tallyArea.Name))
                                                    if (InsertTableMethod(s, Tables.multiCRTallyAreaList, tallyArea, false) == TableOperationResult.CANCELLED)
                                                        return false;
                                            }
                                            else
                                            {
                                                if (reader.Name == "multi-cr")
                                                    break;

                                                reader.Skip();
                                            }
                                        }
                                        continue;
                                    // Column headings are read and thrown away; nothing in this
                                    // method uses them.
                                    case "column":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    case "multiCRColumn":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        continue;
                                    // Flat layout: the area joins the legacy list at once, before
                                    // its <name> child is read. The column map is emptied so rows
                                    // from the previous area do not carry over into this one.
                                    case "tally_area_entry":
                                        tallyArea = new TallyArea();
                                        tallyArea.ReadOnly = loadFileAsReadOnly;
                                        if (InsertTableMethod(s, Tables.legacyTallyAreaList, tallyArea, false) == TableOperationResult.CANCELLED)
                                            return false;

                                        legacyTallyType = true;
                                        multiCRTallyType.Clear();
                                        continue;
                                    // The multi-control-room counterpart of the case above: the
                                    // area goes to multiCRTallyAreaList and is indexed as a new
                                    // tally area.
                                    case "multi_control_room_tally_area_entry":
                                        tallyArea = new TallyArea();
                                        tallyArea.ReadOnly = loadFileAsReadOnly;
                                        if (InsertTableMethod(s, Tables.multiCRTallyAreaList, tallyArea, false) == TableOperationResult.CANCELLED)
                                            return false;

                                        legacyTallyType = false;
                                        multiCRTallyType.Clear();
                                        continue;
                                    // A field met before any flat entry has started has no area to
                                    // attach to, so its content is skipped.
                                    default:
                                        if (tallyArea == null)
                                        {
                                            reader.Skip();
                                            continue;
                                        }
                                        // With an area in progress, control falls through to the
                                        // field switch below.
                                        break;
                                }

                                string rowHeader, destinationName;

                                switch (element)
                                {
                                    case "name":
                                        // The name given here is what the device_output check
                                        // below requires before it accepts any row.
                                        tallyArea.Name = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    // Symbol text is read and discarded.
                                    case "symbol":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    // Expects <column_name> and then <value>. Either may be
                                    // missing or empty, which leaves its variable null.
                                    case "device_output":
                                        rowHeader = null;
                                        destinationName = null;

                                        if (reader.Name == "column_name")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                rowHeader = reader.ReadString();
                                                // Keeps the text after the first colon: "A:B:C" has
                                                // its first colon at index 1, so Substring(2) gives
                                                // "B:C". With no colon IndexOf returns -1 and
                                                // Substring(0) keeps the whole string. Empty text
                                                // gives "", which is not null and passes the check
                                                // below.
                                                rowHeader = rowHeader.Substring(rowHeader.IndexOf(':') + 1);
                                                reader.ReadEndElement();
                                            }
                                            else
                                            {
                                                // An empty <column_name/> is consumed without
                                                // setting rowHeader, so the row is dropped.
                                                reader.ReadStartElement(reader.Name);
                                            }
                                        }

                                        if (reader.Name == "value")
                                        {
                                            if (!reader.IsEmptyElement)
                                            {
                                                // This is the destination's name, looked up in
                                                // Tables below.
                                                destinationName = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                            }
                                        }

                                        // A row without an area name, a column name or a destination
                                        // adds nothing, and neither does a destination that Tables
                                        // does not know.
                                        if (!string.IsNullOrEmpty(tallyArea.Name) && rowHeader != null && !string.IsNullOrEmpty(destinationName))
                                        {
                                            // The lookup is by name; a null result means the row
                                            // is dropped.
                                            Destination destination = Tables.GetDestinationEntry(destinationName);

                                            if (destination != null)
                                            {
                                                // A repeated column adds to the entry already
                                                // created: rows (Prog, D1) and (Prog, D2) yield one
                                                // entry Prog with destinations D1 and D2.
                                                if (multiCRTallyType.ContainsKey(rowHeader))
                                                {
                                                    ((TallyAreaEntry)multiCRTallyType[rowHeader])._destinationList.Add(destination);
                                                }
                                                else
                                                {
                                                    // The entry is tied to its area and takes the load's
                                                    // read-only flag, so the save methods skip it when
                                                    // that flag is set.
                                                    TallyAreaEntry tallyAreaEntry = new TallyAreaEntry(rowHeader, tallyArea);
                                                    tallyAreaEntry.ReadOnly = loadFileAsReadOnly;
                                                    tallyAreaEntry._destinationList.Add(destination);
                                                    multiCRTallyType[rowHeader] = tallyAreaEntry;
                                                }
                                            }
                                        }

                                        // Closes </device_output>, which needs the reader to be on
                                        // that end tag once the optional children are read.
                                        reader.ReadEndElement();
                                        break;
                                    default:
                                        // Unknown fields are traced under this method's name and
                                        // skipped, so one odd element does not stop the load.
                                        Trace.Write1(new System.Diagnostics.StackFrame(0, true).GetMethod().Name +
                                            ": Unrecognized element <" + element + ">.  Skipping...");
                                        reader.Skip();
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // At the end of a flat entry, the collected column entries move
                                // into the area's own table, then the area is indexed by primary
                                // key.
                                if (reader.Name == "tally_area_entry" || reader.Name == "multi_control_room_tally_area_entry")
                                {
                                    if (tallyArea != null)
                                    {
                                        // Hashtable enumeration order is unspecified, so entries
                                        // reach _entryTable in no fixed order, not in file order.
                                        // The map is not cleared here; the next flat entry start
                                        // clears it.
                                        IDictionaryEnumerator e = multiCRTallyType.GetEnumerator();
                                        while (e.MoveNext())
                                        {
                                            // InsertTableMethodEx receives the area's primary-key
                                            // and name hashes along with its entry table, so each
                                            // entry is indexed in both.
                                            if (InsertTableMethodEx(s, tallyArea._entryTable, tallyArea.pkTallyTypesHash, tallyArea.nameTallyTypesHash, (TallyAreaEntry)e.Value, false) == TableOperationResult.CANCELLED)
                                                return false;
                                        }

                                        ITableEntry entry = tallyArea;
                                        // An area with no primary key stays in its list but goes
                                        // into neither uniqueIDPKTables map.
                                        if (!string.IsNullOrEmpty(entry.PrimaryKey))
                                        {
                                            // Indexing by key replaces any area already stored
                                            // under the same key in the chosen map.
                                            if (legacyTallyType)
                                                frmTallySystem.mainFormControl.uniqueIDPKTables.legacyTallyAreas[entry.PrimaryKey] = tallyArea;
                                            else
                                                frmTallySystem.mainFormControl.uniqueIDPKTables.newTallyAreas[entry.PrimaryKey] = tallyArea;
                                        }

                                        // Clearing the area makes later stray fields take the skip
                                        // path instead of editing a finished area.
                                        tallyArea = null;
                                    }
                                }
                                else if (reader.Name == "legacy" || reader.Name == "multi-cr")
                                {
                                    // After a nested group, tallyArea still holds the last area
                                    // ReadTallyAreaEntry returned, and that area is indexed here.
                                    if (tallyArea != null)
                                    {
                                        ITableEntry entry = tallyArea;

                                        if (!string.IsNullOrEmpty(entry.PrimaryKey))
                                        {
                                            if (legacyTallyType)
                                                frmTallySystem.mainFormControl.uniqueIDPKTables.legacyTallyAreas[entry.PrimaryKey] = tallyArea;
                                            else
                                                frmTallySystem.mainFormControl.uniqueIDPKTables.newTallyAreas[entry.PrimaryKey] = tallyArea;
                                        }

                                        tallyArea = null;
                                    }
                                }
                                else if (reader.Name == tallyAreasNode)
                                {
                                    // Consumes </tally_areas> so the reader stands on whatever
                                    // follows the section.
                                    reader.ReadEndElement();
                                    break;
                                }

                                // Every other end tag, including the entry and group ends handled
                                // above, is consumed here.
                                reader.ReadEndElement();
                            }
                        }
                    }
                }
                else
                {
                    // Thrown inside the try so that it takes the same path as a reader error:
                    // traced, stored in ex, and returned as false.
                    throw new Exception("Missing <" + tallyAreasNode + "> tag in XML file");
                }

                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteException(exception, false, false, "", "", "");
                // The caller gets the exception through ex, since the return value alone cannot
                // tell a cancel from a failure.
                ex = exception;
                return false;
            }
        }

        /// <summary>
        /// Writes &lt;tally_areas&gt; with a &lt;legacy&gt; group and a &lt;multi-cr&gt; group,
        /// each carrying its list's sort attributes. This is the nested layout that
        /// LoadSessionTallyAreas hands to ReadTallyAreaEntry. Read-only or unnamed areas and tally
        /// types are left out.
        /// </summary>
        private void SaveSessionTallyAreas(XmlTextWriter writer)
        {
            DynamicTableGridView tallyAreasGridView = frmTallySystem.GetGridView(GridType.TALLY_AREAS_LIST);
            DynamicTableGridView tallyTypesColumnGridView = frmTallySystem.GetGridView(GridType.TALLY_AREA);

            writer.WriteStartElement("tally_areas");
            writer.WriteStartElement("legacy");

            // Sort attributes come right after WriteStartElement, because an XmlWriter accepts
            // attributes only before the element's first child.
            WriteSectionSortAttributes(writer, tallyAreasGridView, Tables.legacyTallyAreaList);

            foreach (TallyArea ta in Tables.legacyTallyAreaList.GetUnsortedList())
            {
                if (!ta.ReadOnly && !string.IsNullOrEmpty(ta.Name))
                {
                    writer.WriteStartElement("tally_area_entry");
                    // Legacy areas carry their name both as an attribute and as a <name> child;
                    // multi-cr areas get the child plus <alias_name> instead.
                    writer.WriteAttributeString("name", ta.Name);

                    // Each area element carries the sort attributes of its own tally-type table.
                    WriteSectionSortAttributes(writer, tallyTypesColumnGridView, ta._entryTable);
                    WriteXMLElementSet(writer, "name", ta.Name);

                    foreach (TallyAreaEntry tae in ta._entryTable.GetUnsortedList())
                    {
                        if (!tae.ReadOnly && !string.IsNullOrEmpty(tae.TallyTypeName))
                        {
                            writer.WriteStartElement("tally_type");
                            WriteXMLElementSet(writer, "name", tae.TallyTypeName);

                            // Destinations are written by name, one element each; null slots in
                            // the list are skipped.
                            foreach (Destination destination in tae._destinationList)
                                if (destination != null)
                                    WriteXMLElementSet(writer, "destination", destination.Name);

                            writer.WriteEndElement();
                        }
                    }

                    writer.WriteEndElement();
                }
            }

            // Closes <legacy> before <multi-cr> opens, so the two groups are siblings.
            writer.WriteEndElement();
            writer.WriteStartElement("multi-cr");

            WriteSectionSortAttributes(writer, tallyAreasGridView, Tables.multiCRTallyAreaList);

            foreach (TallyArea ta in Tables.multiCRTallyAreaList.GetUnsortedList())
            {
                if (!ta.ReadOnly && !string.IsNullOrEmpty(ta.Name))
                {
                    writer.WriteStartElement("tally_area_entry");

                    WriteSectionSortAttributes(writer, tallyTypesColumnGridView, ta._entryTable);
                    WriteXMLElementSet(writer, "name", ta.Name);
                    // Only multi-cr areas write an alias name.
                    WriteXMLElementSet(writer, "alias_name", ta.AliasName);

                    foreach (TallyAreaEntry tae in ta._entryTable.GetUnsortedList())
                    {
                        if (!tae.ReadOnly && !string.IsNullOrEmpty(tae.TallyTypeName))
                        {
                            writer.WriteStartElement("tally_type");
                            WriteXMLElementSet(writer, "name", tae.TallyTypeName);

                            foreach (Destination destination in tae._destinationList)
                                if (destination != null)
                                    WriteXMLElementSet(writer, "destination", destination.Name);

                            writer.WriteEndElement();
                        }
                    }

                    writer.WriteEndElement();
                }
            }

            // Closes <multi-cr>; the next call closes <tally_areas>.
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads one section of device control expressions. section names the wrapper element and
        /// must equal the reader's current element. exp receives the section's sort attributes and,
        /// through its runtime type, decides which expression type is inserted.
        /// </summary>
        private bool LoadSessionControlExpression(XmlTextReader reader, string s, bool loadFileAsReadOnly, ISortableBindingList exp, string section, ref Exception ex)
        {
            StatusDeviceControlExpression cse = null;
            // Holds the insert result so that all four insert paths below share one CANCELLED
            // check.
            TableOperationResult result = TableOperationResult.NONE;

            DynamicTableGridView deviceExpressionGridView = frmTallySystem.GetGridView(GridType.STATUS_DEVICE_EXPRESSION);

            try
            {
                if (reader.Name == section)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        // Sort attributes are read from the section tag before it is consumed; a
                        // false return means the tag is consumed here.
                        if (!ReadSectionSortAttributes(reader, deviceExpressionGridView, exp))
                            reader.ReadStartElement(section);

                        while (reader.EOF == false)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string element = reader.Name;
                                bool emptyElement = reader.IsEmptyElement;

                                // The start tag is consumed first, so reading then happens on the
                                // element's content; empty elements end here.
                                reader.ReadStartElement(element);

                                if (emptyElement)
                                    continue;

                                // Each entry start replaces cse, so fields that follow go to the
                                // new entry.
                                if (element == "device_expression_entry")
                                {
                                    cse = new StatusDeviceControlExpression();
                                    cse.ReadOnly = loadFileAsReadOnly;
                                    continue;
                                }

                                // Fields met before any entry has started are skipped.
                                if (cse == null)
                                {
                                    reader.Skip();
                                    continue;
                                }

                                switch (element)
                                {
                                    case "control_style":
                                        // control_style becomes Name, the value both the save
                                        // filter and the column tests key on.
                                        cse.Name = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "control_expression":
                                        cse.Expression = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "secondary_control_expression":
                                        cse.SecondaryExpression = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "control_description":
                                        cse.Description = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "secondary_control_description":
                                        cse.SecondaryDescription = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "tally_mapper_input_label":
                                        cse.TallyMapperInputLabel = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "comment":
                                        cse.Comment = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "default":
                                        cse.DefaultType = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "style_type":
                                        cse.StyleType = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    // Symbol text is discarded.
                                    case "symbol":
                                        reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    default:
                                        // Unknown elements are logged as errors here, while the
                                        // other loaders only trace them.
                                        Trace.LogError("Unrecognized element <" + element + "> while reading XML file");
                                        reader.Skip();
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == "device_expression_entry")
                                {
                                    if (cse != null)
                                    {
                                        // The runtime type of exp picks the inserted type. A
                                        // BindingList<UMDControlExpression> gets a
                                        // UMDControlExpression built from cse, and GPI-output and
                                        // LED lists work the same way; any other list receives cse
                                        // itself.
                                        if (exp is BindingList<UMDControlExpression>)
                                        {
                                            result = InsertTableMethod(s, exp, new UMDControlExpression(cse), false);
                                        }
                                        else if (exp is BindingList<GPIOutputControlExpression>)
                                        {
                                            result = InsertTableMethod(s, exp, new GPIOutputControlExpression(cse), false);
                                        }
                                        else if (exp is BindingList<LEDControlExpression>)
                                        {
                                            result = InsertTableMethod(s, exp, new LEDControlExpression(cse), false);
                                        }
                                        else
                                        {
                                            result = InsertTableMethod(s, exp, cse, false);
                                        }

                                        // A cancelled insert stops the whole load.
                                        if (result == TableOperationResult.CANCELLED)
                                            return false;
                                    }
                                }
                                else if (reader.Name == section)
                                {
                                    // The section's end tag is consumed and the method returns at
                                    // once.
                                    reader.ReadEndElement();
                                    return true;
                                }

                                // Entry end tags and any other end tags are consumed here.
                                reader.ReadEndElement();
                            }
                        }
                    }
                }
                else
                {
                    // Thrown inside the try, so it is traced and returned through ex like a reader
                    // error.
                    throw new Exception("Missing <" + section + "> tag in XML file");
                }

                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteException(exception, false, false, "", "", "");
                ex = exception;
                return false;
            }
        }

        /// <summary>
        /// Writes exp under an element named id, with exp's sort attributes. To be read back, id
        /// must match the section argument of LoadSessionControlExpression.
        /// </summary>
        private void SaveSessionControlExpression(XmlTextWriter writer, ISortableBindingList exp, string id)
        {
            DynamicTableGridView deviceExpressionGridView = frmTallySystem.GetGridView(GridType.STATUS_DEVICE_EXPRESSION);

            writer.WriteStartElement(id);
            WriteSectionSortAttributes(writer, deviceExpressionGridView, exp);

            // The foreach casts each item to StatusDeviceControlExpression; read-only and unnamed
            // items are not written.
            foreach (StatusDeviceControlExpression cse in exp.GetUnsortedList())
                if (!cse.ReadOnly && !string.IsNullOrEmpty(cse.Name))
                {
                    writer.WriteStartElement("device_expression_entry");
                    WriteControlExpression(writer, cse);
                    // <default> and <style_type> follow WriteControlExpression's output, and the
                    // loader reads them back into DefaultType and StyleType.
                    WriteXMLElementSet(writer, "default", cse.DefaultType);
                    WriteXMLElementSet(writer, "style_type", cse.StyleType);
                    writer.WriteEndElement();
                }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads &lt;global_expression&gt;, whose entries are grouped into ExtendedGlobalTable
        /// objects by their title attribute. Empty &lt;table_info/&gt; elements then attach
        /// comments to tables by name. Returns true when the section is consumed, false on cancel
        /// or a caught exception.
        /// </summary>
        private bool LoadSessionGlobalExpression(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            GlobalExpression ge = null;
            string globalExpressionNode = "global_expression";
            // The title of the entry being read; "" stands for entries that have no title
            // attribute.
            string expressionTitle = "";
            // The table that receives the current entry; it is set from the entry's title and
            // cleared once the entry is inserted.
            ExtendedGlobalTable extendedGlobalExpressionTables = null;
            DynamicTableGridView gexGridView = frmTallySystem.GetGridView(GridType.GLOBAL_EXPRESSION);

            try
            {
                if (reader.Name == globalExpressionNode)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement(globalExpressionNode);

                        while (reader.EOF == false)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string element = reader.Name;

                                // Elements with content are entries or entry fields; empty
                                // elements are either table_info or ignored.
                                if (!reader.IsEmptyElement)
                                {
                                    // StartsWith matches "global_expression_entry" and any longer
                                    // name beginning with it.
                                    if (element.StartsWith("global_expression_entry"))
                                    {
                                        ge = new GlobalExpression();
                                        ge.ReadOnly = loadFileAsReadOnly;

                                        // The title is read while the reader is still on the start
                                        // tag, before ReadStartElement moves past it.
                                        expressionTitle = reader.GetAttribute("title");
                                        if (expressionTitle == null)
                                            expressionTitle = "";

                                        // Finds or creates the table for this title, so every
                                        // untitled entry lands in the one table keyed by "".
                                        if (!frmTallySystem.mainFormControl.uniqueIDPKTables.extendedGlobalTables.ContainsKey(expressionTitle))
                                        {
                                            extendedGlobalExpressionTables = new ExtendedGlobalTable(expressionTitle);
                                            // The insert result is not checked. A later entry with
                                            // the same title reuses this table only if
                                            // InsertTableMethodEx registered it in
                                            // uniqueIDPKTables under the title.
                                            InsertTableMethodEx(s, Tables.extendedGlobalExpList, frmTallySystem.mainFormControl.uniqueIDPKTables.extendedGlobalTables,
                                                frmTallySystem.mainFormControl.namePKTables.extendedGlobalTables, extendedGlobalExpressionTables, false);
                                        }
                                        else
                                        {
                                            extendedGlobalExpressionTables = (ExtendedGlobalTable)frmTallySystem.mainFormControl.uniqueIDPKTables.extendedGlobalTables[expressionTitle];
                                        }

                                        // Each entry element carries its table's sort attributes,
                                        // and they are applied to that table's entry list.
                                        if (!ReadSectionSortAttributes(reader, gexGridView, extendedGlobalExpressionTables.globalExpressionTableEntries))
                                            reader.ReadStartElement(element);
                                        continue;
                                    }

                                    // Fields met before any entry has started are skipped.
                                    if (ge == null)
                                    {
                                        reader.Skip();
                                        continue;
                                    }

                                    switch (element)
                                    {
                                        case "style_name":
                                            // style_name becomes Name, which the save filter
                                            // requires.
                                            ge.Name = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "control_expression":
                                            ge.Expression = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "comment":
                                            ge.Comment = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        default:
                                            Trace.Write1(new System.Diagnostics.StackFrame(0, true).GetMethod().Name +
                                                ": Unrecognized element <" + element + ">.  Skipping...");
                                            reader.Skip();
                                            break;
                                    }
                                }
                                else
                                {
                                    // table_info prefers table_name and falls back to title.
                                    // Comments are set only on a table that already exists, which
                                    // is why the save method writes table_info after all entries.
                                    if (element == "table_info")
                                    {
                                        string currentTableName = reader.GetAttribute("table_name") ?? reader.GetAttribute("title");
                                        string currentTableComments = reader.GetAttribute("comments");
                                        ExtendedGlobalTable ext = Tables.GetExtendedGlobalTable(currentTableName);

                                        if(ext != null)
                                        {
                                            ext.Comments = currentTableComments;
                                        }

                                        // A plain Read is enough to pass an empty element, which
                                        // has no end tag.
                                        reader.Read();
                                    }
                                    else
                                    {
                                        // Any other empty element is consumed with no effect.
                                        reader.ReadStartElement(element);
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // The end-tag match uses the same prefix rule as the start tag
                                // above.
                                if (reader.Name.StartsWith("global_expression_entry"))
                                {
                                    if (ge != null && extendedGlobalExpressionTables != null)
                                    {
                                        // The expression goes into the list returned by
                                        // GetUnfilteredList() of the chosen table; a cancel stops
                                        // the load.
                                        if (InsertTableMethod(s, extendedGlobalExpressionTables.globalExpressionTableEntries.GetUnfilteredList(), ge, false) == TableOperationResult.CANCELLED)
                                            return false;

                                        // Resetting all three keeps the next entry from reusing
                                        // this entry's table or title.
                                        ge = null;
                                        expressionTitle = "";
                                        extendedGlobalExpressionTables = null;
                                    }
                                }
                                else if (reader.Name == globalExpressionNode)
                                {
                                    // The end tag is consumed and the method returns straight
                                    // away.
                                    reader.ReadEndElement();
                                    return true;
                                }

                                reader.ReadEndElement();
                            }
                        }
                    }
                }
                else
                {
                    // Traced and reported through ex like any other failure inside the try.
                    throw new Exception("Missing <" + globalExpressionNode + "> tag in XML file");
                }

                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteException(exception, false, false, "", "", "");
                ex = exception;
                return false;
            }
        }

        /// <summary>
        /// Writes one &lt;global_expression_entry&gt; per saved expression, not one element per
        /// table. Each entry records its table as a title attribute, and the loader regroups
        /// entries by that title.
        /// </summary>
        private void SaveSessionGlobalExpression(XmlTextWriter writer)
        {
            DynamicTableGridView gexGridView = frmTallySystem.GetGridView(GridType.GLOBAL_EXPRESSION);

            writer.WriteStartElement("global_expression");

            foreach (ExtendedGlobalTable ege in Tables.extendedGlobalExpList)
            {
                foreach (GlobalExpression ge in ege.globalExpressionTableEntries.GetUnfilteredList().GetUnsortedList())
                {
                    if (!ge.ReadOnly && !string.IsNullOrEmpty(ge.Name))
                    {
                        writer.WriteStartElement("global_expression_entry");

                        // An untitled table gets no attribute, which the loader reads back as "".
                        if (ege.Name.Length > 0)
                        {
                            writer.WriteAttributeString("title", ege.Name);
                        }

                        // The table's sort attributes are repeated on every entry of that table.
                        WriteSectionSortAttributes(writer, gexGridView, ege.globalExpressionTableEntries.GetUnfilteredList());
                        WriteXMLElementSet(writer, "style_name", ge.Name);

                        writer.WriteStartElement("control_expression");
                        // WriteCData keeps expression text unescaped. Text containing "]]>" makes
                        // XmlTextWriter throw an ArgumentException.
                        writer.WriteCData(ge.Expression);
                        writer.WriteEndElement();

                        writer.WriteStartElement("comment");
                        writer.WriteCData(ge.Comment);
                        writer.WriteEndElement();

                        writer.WriteEndElement();
                    }
                }
            }

            // A second pass runs after every entry, so the loader already holds each table when it
            // meets table_info.
            foreach (ExtendedGlobalTable currentTable in Tables.extendedGlobalExpList)
            {
                if (!string.IsNullOrEmpty(currentTable.Comments))
                {
                    writer.WriteStartElement("table_info");
                    // Writing the start attribute, its value and its end attribute separately
                    // gives the same result as WriteAttributeString.
                    writer.WriteStartAttribute("table_name");
                    writer.WriteString(currentTable.Name);
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("comments");
                    writer.WriteString(currentTable.Comments);
                    writer.WriteEndAttribute();
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes &lt;LcpVariables&gt; only when Config.LcpVariablesSave is set and at least one
        /// LCP port device exists; otherwise nothing at all is written, not even an empty element.
        /// </summary>
        private void SaveLcpConfigurationVariablesList(XmlTextWriter writer)
        {
            if (!Config.LcpVariablesSave)
                return;

            if (PortDeviceList.lcpPortDeviceList.Count == 0)
                return;

            writer.WriteStartElement("LcpVariables");

            // Only unnamed variables are left out; this loop has no ReadOnly filter.
            foreach (LCPVariable lcpv in Tables.lcpConfigurationVariablesList)
            {
                if (!string.IsNullOrEmpty(lcpv.Name))
                {
                    writer.WriteStartElement("lcp_variable_entry");

                    WriteXMLElementSet(writer, "name", lcpv.Name);

                    writer.WriteStartElement("expression");
                    // The expression goes out as CDATA, so the same "]]>" rule as the global
                    // expressions applies.
                    writer.WriteCData(lcpv.Expression);
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads &lt;output_control_expression&gt; with the same pattern as
        /// LoadSessionControlExpression, but with a fixed section name and
        /// &lt;output_control_entry&gt; entries into Tables.outputControlExpList. No sort
        /// attributes are read, and &lt;symbol&gt; is treated as unknown.
        /// </summary>
        private bool LoadSessionOutputControlExpressions(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            ControlExpression oce = null;
            string outputControlExpressionNode = "output_control_expression";

            try
            {
                if (reader.Name == outputControlExpressionNode)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        reader.ReadStartElement(outputControlExpressionNode);

                        while (reader.EOF == false)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string element = reader.Name;
                                bool emptyElement = reader.IsEmptyElement;

                                // The start tag is consumed before the empty check, so an empty
                                // entry creates nothing.
                                reader.ReadStartElement(element);

                                if (emptyElement)
                                    continue;

                                if (element == "output_control_entry")
                                {
                                    // Each entry start replaces oce, so fields that follow go to
                                    // the new expression.
                                    oce = new ControlExpression();
                                    oce.ReadOnly = loadFileAsReadOnly;
                                    continue;
                                }

                                // Fields met before any entry has started are skipped.
                                if (oce == null)
                                {
                                    reader.Skip();
                                    continue;
                                }

                                switch (element)
                                {
                                    case "control_style":
                                        // control_style becomes Name, the value the save method
                                        // requires before writing an entry.
                                        oce.Name = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "control_expression":
                                        oce.Expression = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "secondary_control_expression":
                                        oce.SecondaryExpression = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "control_description":
                                        oce.Description = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "secondary_control_description":
                                        oce.SecondaryDescription = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "tally_mapper_input_label":
                                        oce.TallyMapperInputLabel = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "comment":
                                        oce.Comment = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "default":
                                        oce.DefaultType = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "style_type":
                                        oce.StyleType = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    default:
                                        // Unknown fields are traced and skipped, not logged as
                                        // errors.
                                        Trace.Write1(new System.Diagnostics.StackFrame(0, true).GetMethod().Name +
                                            ": Unrecognized element <" + element + ">.  Skipping...");
                                        reader.Skip();
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == "output_control_entry")
                                {
                                    if (oce != null)
                                    {
                                        // Insertion goes to the list returned by
                                        // GetUnfilteredList() of outputControlExpList; a cancel
                                        // stops the load.
                                        if (InsertTableMethod(s, Tables.outputControlExpList.GetUnfilteredList(), oce, false) == TableOperationResult.CANCELLED)
                                            return false;

                                        // Cleared so that stray fields after the entry are
                                        // skipped.
                                        oce = null;
                                    }
                                }
                                else if (reader.Name == outputControlExpressionNode)
                                {
                                    // The end tag is consumed and the method returns straight
                                    // away.
                                    reader.ReadEndElement();
                                    return true;
                                }

                                reader.ReadEndElement();
                            }
                        }
                    }
                }
                else
                {
                    // Traced and reported through ex like any other failure inside the try.
                    throw new Exception("Missing <" + outputControlExpressionNode + "> tag in XML file");
                }

                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteException(exception, false, false, "", "", "");
                ex = exception;
                return false;
            }
        }

        /// <summary>
        /// Unlike most savers here, this one writes no sort attributes and walks the list returned
        /// by GetUnfilteredList() directly.
        /// </summary>
        private void SaveSessionOutputControlExpressions(XmlTextWriter writer)
        {
            writer.WriteStartElement("output_control_expression");

            foreach (ControlExpression oce in Tables.outputControlExpList.GetUnfilteredList())
                if (!oce.ReadOnly && !string.IsNullOrEmpty(oce.Name))
                {
                    writer.WriteStartElement("output_control_entry");
                    WriteControlExpression(writer, oce);
                    // <default> and <style_type> follow WriteControlExpression's output, and the
                    // loader reads them back into DefaultType and StyleType.
                    WriteXMLElementSet(writer, "default", oce.DefaultType);
                    WriteXMLElementSet(writer, "style_type", oce.StyleType);
                    writer.WriteEndElement();
                }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes &lt;input_definitions&gt; with its sort attributes and one &lt;input_entry&gt;
        /// holding &lt;alias&gt; and &lt;input&gt; for each saved definition.
        /// </summary>
        private void SaveSessionInputDefinitions(XmlTextWriter writer)
        {
            DynamicTableGridView inputDefinitionsGridView = frmTallySystem.GetGridView(GridType.INPUT_DEFINITIONS);

            writer.WriteStartElement("input_definitions");
            WriteSectionSortAttributes(writer, inputDefinitionsGridView, Tables.inputDefinitionList);

            foreach (InputDefinition id in Tables.inputDefinitionList.GetUnsortedList())
            {
                if (!id.ReadOnly && !string.IsNullOrEmpty(id.Name))
                {
                    writer.WriteStartElement("input_entry");

                    // Name is written as <alias>, the element the loader maps back to Name.
                    WriteXMLElementSet(writer, "alias", id.Name);
                    WriteXMLElementSet(writer, "input", id.DeviceInput);

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads &lt;input_definitions&gt; into Tables.inputDefinitionList, turning each
        /// &lt;input_entry&gt; into an InputDefinition from its &lt;alias&gt; and &lt;input&gt;
        /// children.
        /// </summary>
        private bool LoadSessionInputDefinitions(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            InputDefinition id = null;
            string inputDefinitionsNode = "input_definitions";
            DynamicTableGridView inputDefinitionsGridView = frmTallySystem.GetGridView(GridType.INPUT_DEFINITIONS);

            try
            {
                if (reader.Name == inputDefinitionsNode)
                {
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                    }
                    else
                    {
                        // Sort attributes are read from the section tag; a false return means the
                        // tag is consumed here.
                        if (!ReadSectionSortAttributes(reader, inputDefinitionsGridView, Tables.inputDefinitionList))
                            reader.ReadStartElement(inputDefinitionsNode);

                        while (reader.EOF == false)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string element = reader.Name;
                                bool emptyElement = reader.IsEmptyElement;

                                reader.ReadStartElement(element);

                                if (emptyElement)
                                    continue;

                                // Each entry start replaces id, so fields that follow go to the
                                // new definition.
                                if (element == "input_entry")
                                {
                                    id = new InputDefinition();
                                    id.ReadOnly = loadFileAsReadOnly;
                                    continue;
                                }

                                // Fields met before any entry has started are skipped.
                                if (id == null)
                                {
                                    reader.Skip();
                                    continue;
                                }

                                switch (element)
                                {
                                    case "alias":
                                        id.Name = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "input":
                                        id.DeviceInput = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    default:
                                        Trace.Write1(new System.Diagnostics.StackFrame(0, true).GetMethod().Name +
                                            ": Unrecognized element <" + element + ">.  Skipping...");
                                        reader.Skip();
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == "input_entry")
                                {
                                    if (id != null)
                                    {
                                        // The definition is inserted at its end tag; a cancel ends
                                        // the load.
                                        if (InsertTableMethod(s, Tables.inputDefinitionList, id, false) == TableOperationResult.CANCELLED)
                                            return false;

                                        id = null;
                                    }
                                }
                                else if (reader.Name == inputDefinitionsNode)
                                {
                                    // The section's end tag is consumed and the method returns at
                                    // once.
                                    reader.ReadEndElement();
                                    return true;
                                }

                                reader.ReadEndElement();
                            }
                        }
                    }
                }

                // Also reached when the reader is not on <input_definitions>. Unlike the other
                // loaders, nothing is thrown: the method returns true and leaves the reader where
                // it was.
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteException(exception, false, false, "", "", "");
                ex = exception;
                return false;
            }
        }

        /// <summary>
        /// Writes &lt;rcp_button_groups&gt; with its sort attributes. Each saved group holds name,
        /// control_style and comments, plus a &lt;macro_definitions&gt; block with its own sort
        /// attributes.
        /// </summary>
        private void SaveSessionRCPButtonGroups(XmlTextWriter writer)
        {
            DynamicTableGridView rcpButtonGroupsGridView = frmTallySystem.GetGridView(GridType.RCP_BUTTON_GROUPS);
            DynamicTableGridView rcpMacroDefinitionsGridView = frmTallySystem.GetGridView(GridType.RCP_MACRO_DEFINITIONS);

            writer.WriteStartElement("rcp_button_groups");
            WriteSectionSortAttributes(writer, rcpButtonGroupsGridView, Tables.RCPButtonGroupList);

            foreach (RCPButtonGroup rcpButtonGroup in Tables.RCPButtonGroupList.GetUnsortedList())
            {
                if (!rcpButtonGroup.ReadOnly && !string.IsNullOrEmpty(rcpButtonGroup.Name))
                {
                    writer.WriteStartElement("group_entry");

                    WriteXMLElementSet(writer, "name", rcpButtonGroup.Name);
                    WriteXMLElementSet(writer, "control_style", rcpButtonGroup.StyleName);
                    WriteXMLElementSet(writer, "comments", rcpButtonGroup.Comments);

                    writer.WriteStartElement("macro_definitions");
                    // The macro block's sort attributes come from the group's assigned macro list,
                    // the same list the loop below walks.
                    WriteSectionSortAttributes(writer, rcpMacroDefinitionsGridView, rcpButtonGroup.GetAssignedMacroList());

                    foreach (RCPMacroDefinition rcpMacroDefinition in rcpButtonGroup.GetAssignedMacroList().GetUnsortedList())
                    {
                        if (!rcpMacroDefinition.ReadOnly && !string.IsNullOrEmpty(rcpMacroDefinition.Name))
                        {
                            // Each macro is an empty element carrying name, value and comments as
                            // attributes. WriteString writes nothing for null, so a null Value or
                            // Comment still yields the attribute, with an empty value.
                            writer.WriteStartElement("macro_entry");

                            writer.WriteStartAttribute("name");
                            writer.WriteString(rcpMacroDefinition.Name);
                            writer.WriteEndAttribute();

                            writer.WriteStartAttribute("value");
                            writer.WriteString(rcpMacroDefinition.Value);
                            writer.WriteEndAttribute();

                            writer.WriteStartAttribute("comments");
                            writer.WriteString(rcpMacroDefinition.Comment);
                            writer.WriteEndAttribute();

                            writer.WriteEndElement();
                        }
                    }

                    // The first call closes <macro_definitions> and the second closes
                    // <group_entry>.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
            }

            // Closes <rcp_button_groups>.
            writer.WriteEndElement();
        }
    }
}
