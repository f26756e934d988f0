/*
 * Loads and saves several sections of a session XML document: the backup-query and
 * configuration-upload flags in Config, the function-key assignments, the TSI system list, and the
 * GPI output units with their outputs and descriptive-expression parameters. Each bool Load method
 * expects the reader on its section's start tag and consumes nodes up to and including the
 * matching end tag, so the caller continues at the next sibling. On failure these methods catch
 * the exception, hand it back through the ref parameter and return false. Loaded TSI systems and
 * GPI outputs go into shared tables through InsertTableMethod or InsertTableMethodEx, and a
 * CANCELLED result from either stops the load with false. The parameter-object loaders only attach
 * data to outputs that already exist in a unit, so the GPI outputs themselves have to be loaded
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Net;
using System.Reflection;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Renci.SshNet;
using Newtonsoft.Json;

namespace TallyConsoleApplication
{
    public partial class Session
    {
        /// <summary>
        /// Reads &lt;auto&gt;, &lt;tcp&gt; and &lt;udp&gt; under &lt;backup_query_types&gt; as
        /// booleans into Config. If the reader is on some other element, nothing is read and true
        /// is returned, so a missing section leaves Config as it was. Child elements with other
        /// names are passed over. They are not an error.
        /// </summary>
        bool LoadSessionBackupQueryTypes(XmlReader reader, ref Exception ex)
        {
            try
            {
                // Only the exact, case-sensitive section name starts parsing. Any other current
                // node counts as an absent section.
                if (reader.Name == "backup_query_types")
                {
                    // A self-closing <backup_query_types/> has no end tag to wait for. Read steps
                    // past it and all three Config flags keep their current values.
                    if (reader.IsEmptyElement)
                    {
                        reader.Read();
                        return true;
                    }

                    // ReadString on a child leaves the reader on that child's end tag. The next
                    // Read moves past it, and the EndElement branch ignores child end tags.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "auto":
                                    // bool.Parse ignores case. "True" or "false" parse, but text
                                    // such as "yes" throws FormatException, which ends the method
                                    // with false. Flags already assigned stay set.
                                    Config.autoBackupQuery = bool.Parse(reader.ReadString());
                                    break;
                                case "tcp":
                                    Config.TCPBackupQuery = bool.Parse(reader.ReadString());
                                    break;
                                case "udp":
                                    Config.UDPBackupQuery = bool.Parse(reader.ReadString());
                                    break;
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            // Only the section's own closing tag ends the loop. Closing tags of
                            // <auto>, <tcp> and <udp> fall through to the next Read.
                            if (reader.Name == "backup_query_types")
                            {
                                // ReadEndElement consumes </backup_query_types> and leaves the
                                // reader on the following sibling, which the caller's dispatch
                                // expects.
                                reader.ReadEndElement();
                                return true;
                            }
                        }
                    }
                }
                // Reached when the reader was not on the section, or when the document ended
                // before the closing tag was found.
                return true;
            }
            catch (System.Exception e)
            {
                // Config keeps any flags parsed before the failure. The caller gets the exception
                // through ex.
                ex = e;
                return false;
            }
        }


        /// <summary>
        /// Reads &lt;configuration_upload&gt; with the same pattern as the backup query types.
        /// Three boolean children set the upload flags in Config, children with other names are
        /// ignored, and a different current element returns true without reading anything.
        /// </summary>
        bool LoadSessionConfigurationUpload(XmlTextReader reader, ref Exception ex)
        {
            try
            {
                if (reader.Name == "configuration_upload")
                {
                    // An empty <configuration_upload/> is handled in the else branch by a single
                    // Read, so the upload flags keep their previous values.
                    if (!reader.IsEmptyElement)
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "upload_destination_definitions":
                                        // The <upload_destination_definitions> text goes through
                                        // bool.Parse. Invalid text throws, and the method returns
                                        // false with ex set.
                                        Config.uploadDestinationDef = bool.Parse(reader.ReadString());
                                        break;
                                    case "upload_input_names":
                                        Config.uploadInputNames = bool.Parse(reader.ReadString());
                                        break;
                                    case "upload_output_names":
                                        Config.uploadOutputNames = bool.Parse(reader.ReadString());
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // Only the section's closing tag stops the loop. The reader then
                                // sits on the next sibling.
                                if (reader.Name == "configuration_upload")
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A self-closing section element has nothing inside. Read simply moves
                        // past it.
                        reader.Read();
                    }

                }
                // True also covers a document that ends inside the section without a closing tag.
                return true;
            }
            catch (System.Exception e)
            {
                ex = e;
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the function-key table from &lt;funcKey_assignment&gt;. The name, table, param
        /// and title children of each &lt;key&gt; are collected, and when &lt;/key&gt; is reached
        /// they are parsed and registered on the main form through its UI-thread helper. After the
        /// whole section closes, the function-key buttons are enabled.
        /// </summary>
        bool LoadSessionFuncKeyAssignment(XmlTextReader reader, ref Exception ex)
        {
            try
            {
                if (reader.Name == "funcKey_assignment")
                {
                    if (!reader.IsEmptyElement)
                    {
                        // These four strings hold the current key's fields. They are not cleared
                        // after each </key>, so a <key> that leaves out, say, <param> reuses the
                        // previous key's parameter text.
                        string funcKeyName = "";
                        string typeTable = "";
                        string parameters = "";
                        string tableTitle = "";

                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    // The <key> start tag carries no data of its own. All the work
                                    // happens at its end tag, once its children are collected.
                                    case "key":
                                        break;
                                    case "name":
                                        funcKeyName = reader.ReadString();
                                        break;
                                    case "table":
                                        typeTable = reader.ReadString();
                                        break;
                                    case "param":
                                        parameters = reader.ReadString();
                                        break;
                                    case "title":
                                        tableTitle = reader.ReadString();
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == "key")
                                {
                                    // Enum.Parse is case-sensitive against the names that
                                    // SaveFunctionKeyAssignment writes with Keys.ToString(), so
                                    // "F5" parses. An unknown name or table type throws, and the
                                    // section ends with false. Keys registered before it stay
                                    // registered, and the buttons are not enabled.
                                    Keys funcKey = (Keys)Enum.Parse(typeof(Keys), funcKeyName);
                                    FuncKeyLookupValue funcKeyLookupValue =
                                        new FuncKeyLookupValue((TableType)Enum.Parse(typeof(TableType), typeTable),
                                                                parameters,
                                                                tableTitle);
                                    // Registration goes through the main form control's UI-thread
                                    // helper rather than changing the lookup directly.
                                    frmTallySystem.mainFormControl.AddFunctionKeyOnUIThread(funcKey, funcKeyLookupValue);
                                }
                                else if (reader.Name == "funcKey_assignment")
                                {
                                    // This is the only place the buttons are enabled. An empty
                                    // section, a failure or a document without the closing tag
                                    // leaves them as they were.
                                    frmTallySystem.mainFormControl.EnableFuncKeyButtonsOnUIThread();
                                    reader.ReadEndElement();
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A self-closing <funcKey_assignment/> is stepped over without registering
                        // any keys or enabling buttons.
                        reader.Read();
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                ex = e;
                return false;
            }
        }


        /// <summary>
        /// Loads &lt;tsi_systems&gt;. Each &lt;system&gt; group is built into a new TSISystem,
        /// inserted through InsertTableMethod and recorded in a TSIOpenSettingsImport. Each
        /// &lt;system_merge&gt; group only copies Active and Backup onto an existing system that
        /// has the same Name. Unlike the flag loaders, a reader that is not on &lt;tsi_systems&gt;
        /// is an error. The read-only flag from the caller is stamped on every system built here,
        /// and the redundant status of the list is recomputed on the successful exit paths.
        /// </summary>
        bool LoadSessionTSI(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            // This grid view is passed with the list to ReadSectionSortAttributes, which handles
            // any sort attributes on the section tag.
            DynamicTableGridView dgv = frmTallySystem.GetGridView(GridType.TSI_SYSTEMS);

            // Holds the group currently being filled. It is null between groups, and child
            // elements found while it is null are skipped.
            TSISystem tsiSystem = null;
            string tsi_systems = "tsi_systems";
            // Collects the inserted systems. Done is called on completion and on the exception
            // path to signal that the import has finished.
            TSIOpenSettingsImport tsiOpenSettingsImport = new TSIOpenSettingsImport();
            try
            {
                if (reader.Name == tsi_systems)
                {
                    if (!reader.IsEmptyElement)
                    {
                        // When ReadSectionSortAttributes returns false, the start tag is consumed
                        // here so the loop begins inside the section.
                        if (!ReadSectionSortAttributes(reader, dgv, TSISystemList.tsiSystemList))
                        {
                            reader.ReadStartElement(tsi_systems);
                        }

                        // The loop runs until </tsi_systems> returns or the reader hits end of
                        // file. In the end-of-file case control falls out to the Done call below
                        // and true is returned.
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string tagName = reader.Name;
                                // Use ReadStart to skip node's attributes
                                bool bIsEmptyElement = reader.IsEmptyElement;
                                reader.ReadStartElement(tagName);
                                if (!bIsEmptyElement)
                                {
                                    // Both group tags open a fresh TSISystem. Their start tag is
                                    // already consumed, so continue goes straight to the first
                                    // child. Any half-built group that was not closed is dropped.
                                    if (tagName == "system_merge" || tagName == "system")
                                    {
                                        tsiSystem = new TSISystem();
                                        tsiSystem.ReadOnly = loadFileAsReadOnly;
                                        continue;
                                    }
                                    else
                                    {
                                        if (tsiSystem == null)
                                        {
                                            // if the parent <system> node is missing, skip everything until we find it.
                                            reader.Skip();
                                            continue;
                                        }
                                    }
                                    // This inner try covers a single field. A bad value is traced
                                    // and the loop carries on with the next node instead of
                                    // abandoning the whole section.
                                    try
                                    {
                                        switch (tagName)
                                        {
                                            case "active":
                                                // ReadContentAsBoolean follows XML Schema rules:
                                                // "true", "false", "1" and "0" are accepted, but
                                                // "True" is not. This is why SaveSessionTSI
                                                // lowercases the values it writes.
                                                tsiSystem.Active = reader.ReadContentAsBoolean();
                                                // ReadEndElement consumes </active>, so the next
                                                // pass sees the following sibling.
                                                reader.ReadEndElement();
                                                break;
                                            case "backup_cfg":
                                                // The stored value is read only to move past it.
                                                // Backup is then set to false whatever the file
                                                // says.
                                                reader.ReadContentAsBoolean();
                                                tsiSystem.Backup = false;
                                                reader.ReadEndElement();
                                                break;
                                            case "name":
                                                // ReadString returns the text up to the closing tag
                                                // and stops on </name>. ReadEndElement then consumes
                                                // that tag.
                                                tsiSystem.Name = reader.ReadString();
                                                reader.ReadEndElement();
                                                break;
                                            case "ip_address":
                                                tsiSystem.IPAddress = reader.ReadString();
                                                reader.ReadEndElement();
                                                break;
                                            case "interface_id":
                                                tsiSystem.InterfaceNumber = reader.ReadString();
                                                reader.ReadEndElement();
                                                break;
                                            case "serial_number":
                                                tsiSystem.SerialNumber = reader.ReadString();
                                                reader.ReadEndElement();
                                                break;
                                            case "network_name":
                                                tsiSystem.NetworkName = reader.ReadString();
                                                reader.ReadEndElement();
                                                break;
                                            default:
                                                // The reader is already inside the unknown element,
                                                // so Skip only passes the node it is on. Any
                                                // remaining content and the closing tag are handled
                                                // by later passes through the loop.
                                                Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + tagName + ">.  Skipping...");
                                                reader.Skip();
                                                break;
                                        }
                                    }
                                    catch (System.Exception ex1)
                                    {
                                        Trace.WriteException(ex1);
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // </system> completes a full entry, which is then added to the
                                // table.
                                if (reader.Name == "system")
                                {
                                    try
                                    {
                                        if (tsiSystem != null)
                                        {
                                            // s is passed through unchanged to InsertTableMethod.
                                            // A CANCELLED result returns false at once, and
                                            // systems inserted earlier stay in the list. The
                                            // system is added to the import tracker before the
                                            // check, so a cancelled one is still recorded.
                                            TableOperationResult result = InsertTableMethod.Invoke(s, TSISystemList.tsiSystemList, tsiSystem, false);
                                            tsiOpenSettingsImport.Add(tsiSystem);
                                            if (result == TableOperationResult.CANCELLED)
                                            {
                                                return false;
                                            }

                                            // Clearing the current system means child elements
                                            // that appear before the next group tag are skipped.
                                            tsiSystem = null;
                                        }
                                    }
                                    catch (System.Exception ex1)
                                    {
                                        Trace.WriteException(ex1);
                                    }
                                }
                                else if (reader.Name == "system_merge")
                                {
                                    try
                                    {
                                        if (tsiSystem != null)
                                        {
                                            // The match is an exact, case-sensitive comparison on
                                            // Name, and only the first match is updated. If no
                                            // existing system has that name, the merge entry is
                                            // dropped and nothing is inserted. Because
                                            // <backup_cfg> always loads as false, the copied
                                            // Backup is false.
                                            foreach (TSISystem tsi in TSISystemList.tsiSystemList)
                                            {
                                                if (tsi.Name == tsiSystem.Name)
                                                {
                                                    tsi.Active = tsiSystem.Active;
                                                    tsi.Backup = tsiSystem.Backup;
                                                    break;
                                                }
                                            }
                                            tsiSystem = null;
                                        }
                                    }
                                    catch (System.Exception ex1)
                                    {
                                        Trace.WriteException(ex1);
                                    }
                                }
                                else if (reader.Name == tsi_systems)
                                {
                                    try
                                    {
                                        // Signals completion before the end tag is consumed.
                                        // SetRedundantStatus then runs inside the try and again
                                        // after it, so it still runs if anything in the try
                                        // throws.
                                        tsiOpenSettingsImport.Done();// Pass to sequence that their settings have been imported
                                        reader.ReadEndElement();
                                        TSISystemList.SetRedundantStatus();
                                    }
                                    catch (Exception ex1)
                                    {
                                        Trace.WriteException(ex1);
                                    }

                                    TSISystemList.SetRedundantStatus();
                                    return true;
                                }
                                // Consumes the end tags of field elements, such as </name> left by
                                // ReadString, and any other closing tag, so the loop always moves
                                // forward.
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                        // Reached only when end of file came before </tsi_systems>.
                        tsiOpenSettingsImport.Done();// Pass to sequence that their settings have been imported
                    }
                    else
                    {
                        // A self-closing <tsi_systems/> loads nothing. The code after this still
                        // calls Done and SetRedundantStatus on the unchanged list.
                        reader.Read();
                    }
                }
                else
                {
                    // Here a missing section tag is an error, unlike the three flag loaders above,
                    // which silently return true.
                    throw new System.Exception("Missing <" + tsi_systems + "> tag in XML file");
                }
                tsiOpenSettingsImport.Done();// Pass to sequence that their settings have been imported
                TSISystemList.SetRedundantStatus();
                return true;
            }
            catch (System.Exception e)
            {

                // The exception is traced and handed back through ex. Systems inserted before the
                // failure stay in the list.
                Trace.WriteException(e);
                ex = e;
            }
            // Done still runs on the exception path, so the import tracker is told the import has
            // finished even when loading failed.
            tsiOpenSettingsImport.Done();// Pass to sequence that their settings have been imported
            return false;
        }


        /// <summary>
        /// Writes the three backup-query flags with bool.ToString(), which gives "True" or "False".
        /// LoadSessionBackupQueryTypes reads these back with bool.Parse, which ignores case. The
        /// loader does not depend on element order.
        /// </summary>
        void SaveSessionBackupQueryTypes(XmlTextWriter writer)
        {
            writer.WriteStartElement("backup_query_types");
            writer.WriteElementString("auto", Config.autoBackupQuery.ToString());
            writer.WriteElementString("tcp", Config.TCPBackupQuery.ToString());
            writer.WriteElementString("udp", Config.UDPBackupQuery.ToString());
            writer.WriteEndElement();
        }


        /// <summary>
        /// Writes the three upload flags as "True" or "False", using the element names
        /// LoadSessionConfigurationUpload matches. Each element reloads with bool.Parse.
        /// </summary>
        void SaveConfigurationUpload(XmlTextWriter writer)
        {
            writer.WriteStartElement("configuration_upload");
            writer.WriteElementString("upload_destination_definitions", Config.uploadDestinationDef.ToString());
            writer.WriteElementString("upload_input_names", Config.uploadInputNames.ToString());
            writer.WriteElementString("upload_output_names", Config.uploadOutputNames.ToString());
            writer.WriteEndElement();
        }


        /// <summary>
        /// Writes one &lt;key&gt; group per FuncKeyLookup entry, with the same name, table, param
        /// and title children that LoadSessionFuncKeyAssignment collects. Keys.ToString() and the
        /// table type's ToString() give the enum names that Enum.Parse needs on reload.
        /// </summary>
        void SaveFunctionKeyAssignment(XmlTextWriter writer)
        {
            writer.WriteStartElement("funcKey_assignment");

            // Keys appear in the dictionary's enumeration order. The loader registers each key
            // independently and does not depend on that order.
            foreach (KeyValuePair<Keys, FuncKeyLookupValue> entry in frmTallySystem.FuncKeyLookup)
            {
                FuncKeyLookupValue funcKeyLookupValue = entry.Value;

                writer.WriteStartElement("key");

                // Every child is written for each key. This matters because the loader carries
                // missing fields over from the previous key.
                WriteXMLElementSet(writer, "name", entry.Key.ToString());
                WriteXMLElementSet(writer, "table", funcKeyLookupValue.TypeTable.ToString());
                WriteXMLElementSet(writer, "param", funcKeyLookupValue.Parameters.ToString());
                WriteXMLElementSet(writer, "title", funcKeyLookupValue.TableTitle.ToString());

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }


        /// <summary>
        /// Writes &lt;tsi_systems&gt;, starting with the grid's sort attributes. Each system that
        /// is not read-only and has a non-empty name is written as &lt;system&gt;. Then, for every
        /// metadata entry that converts to merge session info, each named read-only system is
        /// written as &lt;system_merge&gt;. With two such entries, every read-only system appears
        /// twice.
        /// </summary>
        void SaveSessionTSI(XmlTextWriter writer)
        {
            DynamicTableGridView dgv = frmTallySystem.GetGridView(GridType.TSI_SYSTEMS);
            writer.WriteStartElement("tsi_systems");
            // The sort attributes must be written while the <tsi_systems> start tag is still open,
            // before any child element.
            WriteSectionSortAttributes(writer, dgv, TSISystemList.tsiSystemList);

            // GetUnsortedList is used, so the order written does not depend on how the grid is
            // currently sorted.
            foreach (TSISystem tsiSystem in TSISystemList.tsiSystemList.GetUnsortedList())
            {
                // Read-only systems came from a file loaded as read-only. They are left out here
                // and written only as merge entries below.
                if (!tsiSystem.ReadOnly && !string.IsNullOrEmpty(tsiSystem.Name))
                {
                    writer.WriteStartElement("system");
                    // ToLower turns "True" into "true", the form that ReadContentAsBoolean in
                    // LoadSessionTSI accepts. "True" would fail to parse and be traced.
                    WriteXMLElementSet(writer, "active", tsiSystem.Active.ToString().ToLower());
                    // The Backup value is saved, but LoadSessionTSI reads it only to skip it and
                    // sets Backup to false.
                    WriteXMLElementSet(writer, "backup_cfg", tsiSystem.Backup.ToString().ToLower());
                    WriteXMLElementSet(writer, "name", tsiSystem.Name);
                    WriteXMLElementSet(writer, "ip_address", tsiSystem.IPAddress);
                    // serial_number is written before interface_id. The loader's switch accepts
                    // children in any order, so this is not required.
                    WriteXMLElementSet(writer, "serial_number", tsiSystem.SerialNumber);
                    WriteXMLElementSet(writer, "interface_id", tsiSystem.InterfaceNumber);
                    WriteXMLElementSet(writer, "network_name", tsiSystem.NetworkName);
                    writer.WriteEndElement();
                }
            }

            foreach (SessionMetadataEntry entry in metadataEntries)
            {
                // Metadata entries whose value does not convert give null and produce no merge
                // output.
                if (MergeSessionInfo.ToMergeSessionInfoObject(entry.Value) != null)
                {
                    foreach (TSISystem tsiSystem in TSISystemList.tsiSystemList.GetUnsortedList())
                    {
                        if (tsiSystem.ReadOnly && !string.IsNullOrEmpty(tsiSystem.Name))
                        {
                            // On reload, a <system_merge> group only updates Active and Backup on
                            // an existing system with the same name. Its address and
                            // identification fields are read but then discarded.
                            writer.WriteStartElement("system_merge");
                            WriteXMLElementSet(writer, "active", tsiSystem.Active.ToString().ToLower());
                            WriteXMLElementSet(writer, "backup_cfg", tsiSystem.Backup.ToString().ToLower());
                            WriteXMLElementSet(writer, "name", tsiSystem.Name);
                            WriteXMLElementSet(writer, "ip_address", tsiSystem.IPAddress);
                            WriteXMLElementSet(writer, "serial_number", tsiSystem.SerialNumber);
                            WriteXMLElementSet(writer, "interface_id", tsiSystem.InterfaceNumber);
                            WriteXMLElementSet(writer, "network_name", tsiSystem.NetworkName);
                            writer.WriteEndElement();
                        }
                    }
                }
            }

            writer.WriteEndElement();
        }


        /// <summary>
        /// Reads &lt;GPI_output_parameter_objects&gt;, the section written by
        /// SaveSessionGPIOutputParameterObjects. Each &lt;controls&gt; group starts with
        /// assigned_device, output_name and display_color, and these pick an existing output in an
        /// existing unit. The following descriptive_expression_params groups each build an
        /// InputParameter and reassign it on that output's descriptive expression. Nothing new is
        /// inserted into any table.
        /// </summary>
        bool LoadSessionGPIOutputParameterObjects(XmlTextReader reader, ref Exception ex)
        {
            // Unit and output persist across passes through the loop, carrying the <controls>
            // header to the parameter groups that follow it. They are reset at </controls>.
            GPIOutputUnit gpiOutUnit = null;
            GPIOutput gpiOutput = null;
    
            string descriptive_expression_output = "GPI_output_parameter_objects";
            try
            {

                if (reader.Name == descriptive_expression_output)
                {
                    if (!reader.IsEmptyElement)
                    {
                        // No sort attributes are read for this section. The start tag is consumed
                        // directly.
                        reader.ReadStartElement(descriptive_expression_output);

                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string tagName = reader.Name;
                                // Use ReadStart to skip node's attributes
                                bool bIsEmptyElement = reader.IsEmptyElement;
                                reader.ReadStartElement(tagName);
                                // An empty element is consumed by ReadStartElement and contributes
                                // nothing.
                                if (!bIsEmptyElement)
                                {
                                    switch (tagName)
                                    {
                                        case "controls":
                                            {
                                                string nameGPIOutput = null;
                                                string displayColor = null;
                                                // After ReadStartElement("controls") the reader is
                                                // on the first child. The three header children are
                                                // matched by position: first assigned_device, then
                                                // output_name, then display_color.
                                                if (!reader.IsEmptyElement)
                                                {

                                                    // If the first child is not <assigned_device>,
                                                    // gpiOutUnit keeps its earlier value. That is null
                                                    // after a preceding </controls>.
                                                    if(reader.Name == "assigned_device")
                                                    {
                                                        
                                                        reader.ReadStartElement(reader.Name);
                                                        // The unit is looked up by the name written from
                                                        // GPIOutputUnit.Name. The lookup can return null,
                                                        // and that case is handled below.
                                                        gpiOutUnit = Tables.GetGPIOutputUnit(reader.ReadString());
                                                        reader.ReadEndElement();

                                                    
                                                    }
                                                }
                                                else
                                                {
                                                    // An empty header child is passed over with Read, so
                                                    // the next positional check looks at the following
                                                    // node.
                                                    reader.Read();
                                                }

                                                if (!reader.IsEmptyElement)
                                                {
                                                    if (reader.Name == "output_name")
                                                    {
                                                        reader.ReadStartElement(reader.Name);
                                                        nameGPIOutput = reader.ReadString();
                                                        reader.ReadEndElement();
                                                    }
                                                }
                                                else
                                                {
                                                    reader.Read();
                                                }
                                                if (!reader.IsEmptyElement)
                                                {
                                                    if (reader.Name == "display_color")
                                                    {
                                                        reader.ReadStartElement(reader.Name);
                                                        displayColor = reader.ReadString();
                                                        reader.ReadEndElement();
                                                    }
                                                }
                                                else
                                                {
                                                    reader.Read();
                                                }

                                                // preexisting output
                                                if (gpiOutUnit != null)
                                                {

                                                        // With no output name the loop moves on. gpiOutput
                                                        // stays as it was, which is null after a previous
                                                        // </controls>, so the parameter groups that follow
                                                        // are ignored.
                                                        if (string.IsNullOrEmpty(nameGPIOutput))
                                                            continue;

                                                        // This is a linear search with an exact name
                                                        // comparison. The first match becomes the current
                                                        // output and gets the display color, which is null
                                                        // when <display_color> was absent. With no match,
                                                        // gpiOutput keeps its earlier value.
                                                        foreach (GPIOutput gpi_output in gpiOutUnit.GPIOutput)
                                                        {
                                                            if (gpi_output.Name == nameGPIOutput)
                                                            {
                                                                gpiOutput = gpi_output;
                                                                gpiOutput.DisplayColor = displayColor;
                                                                break;
                                                            }
                                                        }
                                                  
                                                  }
                                                
                                                else
                                                {
                                                    // An unknown unit clears the output, so the
                                                    // following parameters cannot attach to an output
                                                    // from an earlier group.
                                                    gpiOutput = null;
                                                }
                                            }
                                            break;

                                        case "descriptive_expression_params":
                                            {
                                                // Each field stays empty unless its child appears in
                                                // the order parameter_name, target, node_type. If
                                                // any field is empty, the reassignment below is
                                                // skipped.
                                                string targetGPIOInput = "";
                                                string nodeType = "";
                                                string parameterName = "";

                                                // Here the group's start tag is already consumed, so
                                                // the reader is on a child element itself.
                                                // ReadString on an element reads its text and stops
                                                // on its end tag, and ReadEndElement consumes that
                                                // tag. An empty child is consumed whole by
                                                // ReadStartElement.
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
                                                        targetGPIOInput = reader.ReadString();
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


                                                // All three fields are needed. For example, a group
                                                // with a target and node type but an empty
                                                // <parameter_name/> changes nothing.
                                                if ((!String.IsNullOrEmpty(parameterName)) && (!String.IsNullOrEmpty(nodeType)) && (!String.IsNullOrEmpty(targetGPIOInput)))
                                                {
                                                    DragDropObjectType dragDropType = NodeName.ConvertToDragDropType(nodeType);
                                                    // The target text is patched only when the session's
                                                    // Version is exactly "1.0". This happens before the
                                                    // object is resolved.
                                                    if (Version == "1.0")
                                                    {
                                                        targetGPIOInput = SessionPatch.Patch_1_0_GPIInputObject(targetGPIOInput, dragDropType);
                                                    }
                                                    // The target object is resolved even when no output
                                                    // is selected. In that case the result is not used.
                                                    object obj = frmTallySystem.GenerateTargetObject(targetGPIOInput, dragDropType);

                                                    if (gpiOutput != null)
                                                    {
                                                        DescriptiveExpression descriptiveExpression = gpiOutput.GetExpressionLevelParameters();
                                                        InputParameter inputParam = new InputParameter();
                                                        inputParam.objectReference = obj;
                                                        inputParam.objectType = nodeType;
                                                        // Any existing entry under this parameter name is
                                                        // removed from the hash table before
                                                        // ReassignParameter is called with the new
                                                        // InputParameter.
                                                        if (descriptiveExpression.GetParameterHashTable().ContainsKey(parameterName))
                                                            descriptiveExpression.GetParameterHashTable().Remove(parameterName);

                                                        descriptiveExpression.ReassignParameter(parameterName, inputParam, false);
                                                    }
                                                }
                                            }
                                            break;

                                        default:
                                            // Unknown elements are traced and the current node is
                                            // skipped. Their closing tag is consumed later by the
                                            // EndElement branch.
                                            Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + tagName + ">.  Skipping...");
                                            reader.Skip();
                                            break;
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // The section's closing tag ends the read, and the reader is left
                                // on the next sibling.
                                if (reader.Name == descriptive_expression_output)
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }
                                else if (reader.Name == "controls")
                                {
                                    // GetDescription is called on the finished expression and its
                                    // return value is discarded. Then unit and output are both
                                    // cleared, so the next <controls> group starts without
                                    // context.
                                    if (gpiOutput != null)
                                        gpiOutput.GetExpressionLevelParameters().GetDescription();
                                    gpiOutUnit = null;
                                    gpiOutput = null;
                                }
                                // Consumes any other end tag, such as those left by ReadString on
                                // unit_name, so the loop moves on.
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                    else
                    {
                        // A self-closing section changes no outputs.
                        reader.Read();
                    }
                }
                else
                {
                    // As with the TSI loader, a reader that is not on this section is an error. It
                    // is caught below, and the method returns false.
                    throw new System.Exception("Missing <" + descriptive_expression_output + "> tag in XML file");
                }

                // Also reached when end of file came before the closing tag.
                return true;
            }
            catch (System.Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }

            return false;
        }

        /// <summary>
        /// Reads &lt;gpi_output_description&gt;. Here a separate &lt;unit_name&gt; element selects
        /// the unit for all the &lt;controls&gt; groups after it. Each group names an output by
        /// &lt;output_name&gt; only and has no display color. Parameters are matched through
        /// DescriptiveExpression.GetParameterID, and every parameter in the expression's list whose
        /// ID equals the stored name is reassigned.
        /// </summary>
        bool LoadSessionGPIOutputDescParams(XmlTextReader reader, ref Exception ex)
        {
            GPIOutputUnit gpiOutUnit = null;
            GPIOutput gpiOutput = null;
    
            string descriptive_expression_output = "gpi_output_description";
            try
            {

                if (reader.Name == descriptive_expression_output)
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(descriptive_expression_output);

      
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string tagName = reader.Name;
                                // Use ReadStart to skip node's attributes
                                bool bIsEmptyElement = reader.IsEmptyElement;
                                reader.ReadStartElement(tagName);
                                if (!bIsEmptyElement)
                                {
                                    switch (tagName)
                                    {
                                        case "unit_name":
                                            // The unit stays selected until another <unit_name>
                                            // appears, because </controls> clears only the output
                                            // here. ReadString stops on </unit_name>, which the
                                            // EndElement branch consumes.
                                            gpiOutUnit = Tables.GetGPIOutputUnit(reader.ReadString());
                                            break;
                                        case "controls":
                                            {
                                                string nameGPIOutput = null;
                                                // The only header child checked is <output_name>,
                                                // and it must be the first child of <controls>.
                                                if (!reader.IsEmptyElement)
                                                {

                                                    if (reader.Name == "output_name")
                                                    {

                                                        reader.ReadStartElement("output_name");
                                                        nameGPIOutput = reader.ReadString();
                                                        reader.ReadEndElement();
                                                    }
                                                }
                                                else
                                                {
                                                    reader.Read();
                                                }

                                                // preexisting output
                                                if (gpiOutUnit != null)
                                                {

                                                        // A missing output name skips the lookup and leaves
                                                        // gpiOutput as it was, which is null after the
                                                        // previous </controls>.
                                                        if (string.IsNullOrEmpty(nameGPIOutput))
                                                            continue;

                                                        // This uses the same first-match, exact-name search
                                                        // as the other loader, but no display color is set.
                                                        foreach (GPIOutput gpi_output in gpiOutUnit.GPIOutput)
                                                        {
                                                            if (gpi_output.Name == nameGPIOutput)
                                                            {
                                                                gpiOutput = gpi_output;
                                                                break;
                                                            }
                                                        }
                                              
                                                }
                                            

                                                
                                                else
                                                {
                                                    // If no unit has been selected, the output is
                                                    // cleared so the following parameters are ignored.
                                                    gpiOutput = null;
                                                }
                                            }
                                            break;

                                        case "display_name":
                                        // <display_name> and <descriptive_expression_params>
                                        // groups are parsed the same way and feed the same
                                        // reassignment.
                                        case "descriptive_expression_params":
                                            {
                                                string targetGPIOInput = "";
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
                                                        targetGPIOInput = reader.ReadString();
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


                                                // As in the other loader, all of parameter name,
                                                // node type and target must be non-empty before
                                                // anything is resolved or reassigned.
                                                if ((!String.IsNullOrEmpty(parameterName)) && (!String.IsNullOrEmpty(nodeType)) && (!String.IsNullOrEmpty(targetGPIOInput)))
                                                {
                                                    DragDropObjectType dragDropType = NodeName.ConvertToDragDropType(nodeType);
                                                    if (Version == "1.0")
                                                    {
                                                        targetGPIOInput = SessionPatch.Patch_1_0_GPIInputObject(targetGPIOInput, dragDropType);
                                                    }
                                                    object obj = frmTallySystem.GenerateTargetObject(targetGPIOInput, dragDropType);

                                                    if (gpiOutput != null)
                                                    {
                                                        DescriptiveExpression descriptiveExpression = gpiOutput.GetExpressionLevelParameters();
                                                        InputParameter inputParam = new InputParameter();
                                                        inputParam.objectReference = obj;
                                                        inputParam.objectType = nodeType;

                                                      

                                                        // The stored name is compared with the ID derived
                                                        // from each parameter's full name, and each match is
                                                        // reassigned under its full name. For example, if
                                                        // two parameters give the same ID, both receive the
                                                        // same InputParameter instance. Nothing is removed
                                                        // from the hash table first.
                                                        foreach (ParameterStructure param in descriptiveExpression.GetParameterList())
                                                        {
                                                            if (DescriptiveExpression.GetParameterID(param.ParameterName) == parameterName)
                                                            {
                                                                descriptiveExpression.ReassignParameter(param.ParameterName,inputParam, false);
                                                            }
                                                        }
                                                        
                                                    }
                                                }
                                            }
                                            break;

                                        default:
                                            Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + tagName + ">.  Skipping...");
                                            reader.Skip();
                                            break;
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == descriptive_expression_output)
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }
                                else if (reader.Name == "controls")
                                {
                                    // Only the output is cleared. The unit from <unit_name>
                                    // carries over to later <controls> groups.
                                    if (gpiOutput != null)
                                        gpiOutput.GetExpressionLevelParameters().GetDescription();
                                    gpiOutput = null;

               
                                            }
                                // Every end tag other than the section's own is consumed here so
                                // the loop keeps moving.
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                    else
                    {
                        // A self-closing <gpi_output_description/> changes nothing.
                        reader.Read();
                    }
                }
                else
                {
                    // A missing section tag is reported as an error through ex, and the method
                    // returns false.
                    throw new System.Exception("Missing <" + descriptive_expression_output + "> tag in XML file");
                }

                return true;
            }
            catch (System.Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }

            return false;
        }

        /// <summary>
        /// Builds a new GPIOutput for the given unit from one &lt;output_entry&gt; element. The
        /// element's children set name, address, size, control style, raw control and tally area.
        /// The reader must be on &lt;output_entry&gt;, and on success it is left just past
        /// &lt;/output_entry&gt;. The method returns null with ex set on failure, and returns null
        /// without setting ex if the document ends first.
        /// </summary>
        GPIOutput ReadGPIOutputEntry(XmlTextReader reader, bool loadFileAsReadOnly, GPIOutputUnit gpiOutputUnit, ref Exception ex)
        {
            GPIOutput gpiOutput = new GPIOutput(gpiOutputUnit);
            // The read-only flag from the caller is set before any child is read.
            gpiOutput.ReadOnly = loadFileAsReadOnly;

            try
            {
                // ReadStartElement throws if the reader is not on <output_entry>. The exception is
                // caught below, and null is returned.
                reader.ReadStartElement("output_entry");

                while (!reader.EOF)
                {
                    // An empty child element is passed over with Read, so its property keeps the
                    // value the GPIOutput constructor gave it.
                    if (!reader.IsEmptyElement)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "output_name":
                                    // Each child is read the same way: consume the start tag,
                                    // ReadString the text, then consume the end tag. The loop then
                                    // resumes on the next sibling.
                                    reader.ReadStartElement(reader.Name);
                                    gpiOutput.Name = reader.ReadString();
                                    reader.ReadEndElement();
                                    break;
                                case "address":
                                    reader.ReadStartElement(reader.Name);
                                    gpiOutput.Address = reader.ReadString();
                                    reader.ReadEndElement();
                                    break;
                                case "size":
                                    reader.ReadStartElement(reader.Name);
                                    gpiOutput.Size = reader.ReadString();
                                    reader.ReadEndElement();
                                    break;
                                case "control_style":
                                    reader.ReadStartElement(reader.Name);
                                    string controlStyle = reader.ReadString();
                                    // The style is stored by name only. It is not checked against
                                    // anything here.
                                    gpiOutput.ControlStyleName = controlStyle;
                                    reader.ReadEndElement();
                                    break;
                                case "raw_control":
                                    reader.ReadStartElement(reader.Name);
                                    gpiOutput.UserDefinedRawControl = reader.ReadString();
                                    reader.ReadEndElement();
                                    break;
                                case "tally_area":
                                    reader.ReadStartElement(reader.Name);
                                    string tallyArea = reader.ReadString();
                                    // The tally area is kept only when its key exists in
                                    // newTallyAreas. For example, "A1" without a matching key
                                    // leaves TallyArea at its default and the text is dropped.
                                    if (frmTallySystem.mainFormControl.uniqueIDPKTables.newTallyAreas.ContainsKey(tallyArea))
                               
                                        gpiOutput.TallyArea = tallyArea;
                                    reader.ReadEndElement();
                                    break;

                                default:
                                    // Unknown children are logged as errors rather than plain
                                    // traces, and then skipped.
                                    Trace.LogError(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + reader.Name + ">.  Skipping...");
                                    reader.Skip();
                                    break;
                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            // Only </output_entry> completes the entry. The built output is
                            // returned with the reader positioned after the end tag.
                            if (reader.Name == "output_entry")
                            {
                                reader.ReadEndElement();
                                return gpiOutput;
                            }
                        }
                    }
                    else
                    {
                        reader.Read();
                    }
                }
            }
            catch (Exception e)
            {
                // The caller, LoadSessionGPIOutput, throws this same exception again when it gets
                // null back.
                Trace.WriteException(e);
                ex = e;
            }

            // A null result tells the caller that no output was built.
            return null;
        }


        /// <summary>
        /// Reads &lt;GPI_outputs&gt;, the attribute-based format. An optional device attribute
        /// selects the unit for sort attributes. Each &lt;GPI_output_entry&gt; carries its fields
        /// as attributes and names its own unit through associated_device. A &lt;raw_control&gt;
        /// element sets the raw control on the most recently built output. Named outputs whose unit
        /// is found are inserted through InsertTableMethodEx, with the unit's list and its pk and
        /// name hash tables.
        /// </summary>
        bool LoadSessionGPIOutputs(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            GPIOutputUnit gpiOutUnit = null;
            GPIOutput gpiOutput = null;
            string gpi_outputs = "GPI_outputs";
            string deviceName;
            DynamicTableGridView dgv = frmTallySystem.GetGridView(GridType.GPI_OUTPUT);

            try
            {
                if (reader.Name == gpi_outputs)
                {
                    if (!reader.IsEmptyElement)
                    {
                        // GetAttribute reads the attribute without moving the reader off the start
                        // tag, so the sort attributes can still be read afterwards.
                        deviceName = reader.GetAttribute("device");
                        if (!string.IsNullOrEmpty(deviceName))
                        {
                            gpiOutUnit = Tables.GetGPIOutputUnit(deviceName);
                            if (gpiOutUnit != null)
                            {
                                // Sort attributes are read only when the device names an existing
                                // unit. Otherwise the start tag is consumed plainly.
                                if (!ReadSectionSortAttributes(reader, dgv, gpiOutUnit.GPIOutput))
                                {
                                    reader.ReadStartElement(gpi_outputs);
                                }
                            }
                            else
                            {
                                // no output unit found and 'device_name' is missing in all likelihood
                                reader.ReadStartElement(gpi_outputs);
                            }
                        }
                        else
                        {
                            // no output unit found, 'device_name' is missing
                            reader.ReadStartElement(gpi_outputs);
                        }
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string attributeValue = reader.Name;
                                bool bIsEmptyElement = reader.IsEmptyElement;
                                if (reader.Name == "GPI_output_entry")
                                {
                                    // Only an associated_device attribute creates a new output.
                                    // Because the unit is looked up for each entry, one section
                                    // can fill several units.
                                    if (reader.MoveToAttribute("associated_device"))
                                    {
                                        // ReadAttributeValue moves onto the attribute's text node,
                                        // so reader.Value is the attribute value.
                                        reader.ReadAttributeValue();
                                        gpiOutUnit = Tables.GetGPIOutputUnit(reader.Value);
                                        gpiOutput = new GPIOutput(gpiOutUnit);
                                        gpiOutput.ReadOnly = loadFileAsReadOnly;
                                        // WasReadFromFile is set only on outputs created from this
                                        // attribute format.
                                        gpiOutput.WasReadFromFile = true;
                                    }
                                    if (reader.MoveToAttribute("send_virtual_GPI_output"))
                                    {
                                        // bool.Parse ignores case. Text other than true or false
                                        // throws, and the whole section ends with false.
                                        reader.ReadAttributeValue();
                                        if (gpiOutput != null)
                                            gpiOutput.SendVirtualOutput = bool.Parse(reader.Value);
                                    }
                                    if (reader.MoveToAttribute("name"))
                                    {
                                        reader.ReadAttributeValue();
                                        if (gpiOutput != null)
                                            gpiOutput.Name = reader.Value;
                                    }
                                    if (reader.MoveToAttribute("address"))
                                    {
                                        reader.ReadAttributeValue();
                                        if (gpiOutput != null)
                                            gpiOutput.Address = reader.Value;
                                    }
                                    if (reader.MoveToAttribute("size"))
                                    {
                                        reader.ReadAttributeValue();
                                        if (gpiOutput != null)
                                            gpiOutput.Size = reader.Value;
                                    }
                                    if (reader.MoveToAttribute("tally_area"))
                                    {
                                        reader.ReadAttributeValue();
                                        // As in ReadGPIOutputEntry, a tally area is accepted only
                                        // when newTallyAreas contains it.
                                        if ( gpiOutput != null && frmTallySystem.mainFormControl.uniqueIDPKTables.newTallyAreas.ContainsKey(reader.Value))
                                  
                                            gpiOutput.TallyArea = reader.Value;
                                    }
                                    if (reader.MoveToAttribute("control_style"))
                                    {
                                        reader.ReadAttributeValue();
                                        gpiOutput.ControlStyleName = reader.Value;
                                    }
                                    // The output is inserted only if its unit was found and it has
                                    // a non-empty name. Otherwise it is built but never added to
                                    // any table. A CANCELLED insert stops the load with false.
                                    if (gpiOutUnit != null)
                                    {
                                        if (!string.IsNullOrEmpty(gpiOutput.Name))
                                            if (InsertTableMethodEx.Invoke(s, gpiOutUnit.GPIOutput, gpiOutUnit.pkGPIOutputHash, gpiOutUnit.nameGPIOutputHash, gpiOutput, false) == TableOperationResult.CANCELLED)
                                                return false;
                                    }
                                    // Calling Read from an attribute moves to the node after the
                                    // element's start tag, so a nested <raw_control> child is
                                    // reached on the next pass.
                                    reader.Read();
                                }
                                else if (reader.Name == "raw_control")
                                {
                                    // The raw control goes to the last output built, whether or
                                    // not that output was inserted.
                                    if (gpiOutput != null)
                                    {
                                        reader.ReadStartElement(reader.Name);
                                        gpiOutput.UserDefinedRawControl = reader.ReadString();
                                        reader.ReadEndElement();
                                    }
                                }
                                else
                                {
                                    // for any other elements in <GPI_outputs>
                                    reader.Skip();
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // Only </GPI_outputs> ends the read.
                                if (reader.Name == gpi_outputs)
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }
                                // Any other end tag, such as </GPI_output_entry>, clears both unit
                                // and output. A later <raw_control> then has no target.
                                gpiOutUnit = null;
                                gpiOutput = null;
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                    else
                    {
                        // A self-closing <GPI_outputs/> inserts nothing.
                        reader.Read();
                    }

                }
                else
                {
                    // A missing section tag is reported through ex, and false is returned.
                    throw new System.Exception("Missing <" + gpi_outputs + "> tag in XML file");
                }

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }


            return false;
        }

        /// <summary>
        /// Reads &lt;gpi_output&gt;, the element-based format. The unit comes from the device
        /// attribute or from a &lt;device_name&gt; child. Each &lt;output_entry&gt; is parsed by
        /// ReadGPIOutputEntry and inserted into that unit through InsertTableMethodEx. A failed
        /// entry or a cancelled insert stops the whole section.
        /// </summary>
        bool LoadSessionGPIOutput(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
	        GPIOutputUnit gpiOutUnit = null;
            GPIOutput gpiOutput = null;
            string gpi_output = "gpi_output";
            string deviceName;
            DynamicTableGridView dgv = frmTallySystem.GetGridView(GridType.GPI_OUTPUT);

            try
            {

                if (reader.Name == gpi_output)
                {
                    if (!reader.IsEmptyElement)
                    {
                        // The unit named in the attribute also selects the grid's sort attributes,
                        // which are read only when the unit exists.
                        deviceName = reader.GetAttribute("device");
                        if (!string.IsNullOrEmpty(deviceName))
                        {
                            gpiOutUnit = Tables.GetGPIOutputUnit(deviceName);
                            if (gpiOutUnit != null)
                            {
                                if (!ReadSectionSortAttributes(reader, dgv, gpiOutUnit.GPIOutput))
                                {
                                    reader.ReadStartElement(gpi_output);
                                }
                            }
                            else
                            {
                                // no output unit found and 'device_name' is missing in all likelihood
                                reader.ReadStartElement(gpi_output);
                            }
                        }
                        else
                        {
                            // no output unit found, 'device_name' is missing
                            reader.ReadStartElement(gpi_output);
                        }
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string tagName = reader.Name;
                                bool bIsEmptyElement = reader.IsEmptyElement;

                                if (reader.Name == "output_entry")
                                {
                                    // The unit must already be known, from the device attribute or
                                    // an earlier <device_name>, because the insert uses its list
                                    // and both of its hash tables.
                                    gpiOutput = ReadGPIOutputEntry(reader, loadFileAsReadOnly, gpiOutUnit, ref ex);
                                    if (gpiOutput != null)
                                    {
                                        if (InsertTableMethodEx.Invoke(s, gpiOutUnit.GPIOutput, gpiOutUnit.pkGPIOutputHash, gpiOutUnit.nameGPIOutputHash, gpiOutput, false) == TableOperationResult.CANCELLED)
                                            return false;
                                    }
                                    else
                                    {
                                        // A null result means ReadGPIOutputEntry failed. Its
                                        // exception is thrown again so the catch below reports it
                                        // and returns false.
                                        throw ex;
                                    }
                                }
                                else
                                {
                                    // use ReadStart to skip pass node's attributes
                                    reader.ReadStartElement(tagName);
                                    // Empty elements and <gpi_output_entry> have only their start
                                    // tag consumed here. Their content and end tags are handled by
                                    // later passes.
                                    if (!bIsEmptyElement && tagName != "gpi_output_entry")
                                    {
                                        switch (tagName)
                                        {
                                                                                       
                                            case "device_name":
                                                // ReadString leaves the reader on </device_name>,
                                                // which is consumed after the checks.
                                                deviceName = reader.ReadString();
                                                // The name must belong to exactly one interface
                                                // device. For example, a count of 2 throws, and a
                                                // count of 1 continues to the lookup. No device
                                                // defined under the name throws as well.
                                                if (Tables.TotalCountOfInterfaceDevice(deviceName) > 1)
                                                {
                                                    throw new System.Exception("One or more interface devices with the name '" + deviceName + "' already exists");
                                                }
                                                if (Tables.GetFirstInterfaceDevice(deviceName) == null)
                                                {
                                                    throw new System.Exception("Could not load parallel interface device " + deviceName + " because it has not been defined");
                                                }
                                                gpiOutUnit = Tables.GetGPIOutputUnit(deviceName);
                                                // The read-only flag is applied to the unit only
                                                // when it comes from <device_name>. The attribute
                                                // path does not set it.
                                                gpiOutUnit.ReadOnly = loadFileAsReadOnly;
                                                reader.ReadEndElement();
                                                break;
                                            default:
                                                // Any other non-empty element that appears before a
                                                // unit is known throws. Once a unit is set, such
                                                // elements are left for later passes.
                                                if (gpiOutUnit == null)
                                                    throw new System.Exception("<device_name> element is missing");
                                                break;
                                        }
                                    }
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // The end of a <gpi_output_entry> clears the unit and output. The
                                // shared ReadEndElement below then consumes the tag.
                                if (reader.Name == "gpi_output_entry")
                                {
                                    // Completed Entry, Clean up memory
                                    if (gpiOutUnit != null)
                                    {
                                        gpiOutUnit = null;
                                        gpiOutput = null;
                                    }
                                }
                                else if (reader.Name == gpi_output)
                                {
                                    // The section's closing tag ends the read and leaves the
                                    // reader on the next sibling.
                                    reader.ReadEndElement();
                                    return true;
                                }
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }
                    }
                    else
                    {
                        // A self-closing <gpi_output/> inserts nothing.
                        reader.Read();
                    }

                }
                else
                {
                    // A reader that is not on <gpi_output> causes an error, which is reported
                    // through ex.
                    throw new System.Exception("Missing <" + gpi_output + "> tag in XML file");
                }
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }

            return false;
        }


        /// <summary>
        /// Writes one &lt;controls&gt; group for every output that is not read-only and has a
        /// non-empty name, in every unit of Tables.gpiOutList that has a non-empty name. Each group
        /// holds the unit name, the output name, the display color and the descriptive-expression
        /// parameters. This is the layout that LoadSessionGPIOutputParameterObjects reads back.
        /// </summary>
        void SaveSessionGPIOutputParameterObjects(XmlTextWriter writer)
        {
            writer.WriteStartElement("GPI_output_parameter_objects");

            foreach (GPIOutputUnit gpioutUnit in Tables.gpiOutList)
            {
                // Units without a name are skipped, because the loader finds units by name and
                // could not resolve them.
                if (!string.IsNullOrEmpty(gpioutUnit.Name))
                {
                    foreach (GPIOutput gpiOutput in gpioutUnit.GPIOutput)
                    {
                        // Outputs loaded as read-only are left out, which matches how
                        // SaveSessionTSI treats read-only systems.
                        if (!gpiOutput.ReadOnly && !string.IsNullOrEmpty(gpiOutput.Name))
                        {
                            writer.WriteStartElement("controls");
                            // The three header children must keep this order. The loader matches
                            // assigned_device, output_name and display_color by position, not by
                            // name.
                            WriteXMLElementSet(writer, "assigned_device", gpioutUnit.Name);
                            WriteXMLElementSet(writer, "output_name", gpiOutput.Name);
                            WriteXMLElementSet(writer, "display_color", gpiOutput.DisplayColor);
                            // The parameter groups follow the header inside the same <controls>
                            // element, so on reload they attach to the output the header selected.
                            WriteDescriptiveExpressionParams(writer, gpiOutput.GetExpressionLevelParameters());
                            writer.WriteEndElement();
                        }
                    }
                }
            }

            writer.WriteEndElement();
        }
    }
}
