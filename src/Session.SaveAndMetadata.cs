/*
 * Writes the whole session to an indented XML file and reads parts of it back. The parts read back
 * are the session_metadata block, the grid column widths, the hidden column pages, and a separate
 * extension XML that overrides source names, source targets and UMD text. SaveSession opens the
 * writer and calls the section savers in a fixed sequence; SaveSessionMetadata emits the metadata,
 * column width and hidden column sections that LoadSessionMetadata, LoadGridViewColumnSizes and
 * PeekLibraryMetadata later consume. The loaders are static and fill static members such as
 * libraryProperties, metadataEntries, tsiActiveEntryAfterMerge and _columnWidthTable, and
 * SaveSessionMetadata writes metadataEntries back out. LoadExtension and LoadExtensionString both
 * hand a reader positioned on the root element to ProcessExtensionXML, which walks the nodes,
 * tracks the element path as a slash-joined string and pushes each finished source or UMD entry
 * into TSCTables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TallyConsoleApplication;

namespace TallyConsoleApplication
{
    public partial class Session
    {
        /// <summary>
        /// Writes the session to filename and returns true only when every section was written and
        /// the file closed; on any exception it logs, stores the exception in ex and returns false.
        /// The sections go inside a root element, and the nested session element is closed before
        /// the used templates and the LCP configuration variables are appended, so those two sit
        /// beside session rather than inside it. When ts is null the used templates are not
        /// written.
        /// </summary>
        public bool SaveSession(string filename, ref Exception ex, frmTallySystem ts = null)
        {
            // Holds the marker of the last step reached; the catch appends it to the logged
            // location so a failure can be placed between two markers.
            string lineTrace = "";
            Utils.WriteDebugOutput46("Track tc2 file thread access", Utils.__FUNCTION__("SaveSession"), Utils.__LINE__(1383), true);
            // Both grids are fetched once, before anything is written, and passed to the source
            // and destination savers further down.
            DynamicTableGridView srcGridView = frmTallySystem.GetGridView(GridType.SOURCE);
            DynamicTableGridView dstGridView = frmTallySystem.GetGridView(GridType.DESTINATION);
            XmlTextWriter sessionWriter = null;
            // Runs before the writer is created, so before the target file is created or
            // truncated; because it sits outside the try, an exception here propagates to the
            // caller instead of being stored in ex.
            BackupSession();
            try
            {
                // A null encoding makes the writer produce UTF-8 and leave the encoding attribute
                // out of the XML declaration.
                using (sessionWriter = new XmlTextWriter(filename, null))
                {
                    sessionWriter.Formatting = Formatting.Indented;
                    sessionWriter.WriteStartDocument();
                    sessionWriter.WriteStartElement("TallyConsoleApplication");
                    // The version written is "3.8" whenever the LCP port list has entries,
                    // regardless of Version; otherwise Version is written, falling back to "3.8"
                    // when it is null. Example: Version "3.5" with one LCP port gives "3.8", and
                    // with no LCP ports gives "3.5".
                    if (PortDeviceList.lcpPortDeviceList.Count != 0)
                    {
                        WriteXMLElementSet(sessionWriter, "version", "3.8");
                    }
                    else if (Version == null)
                    {
                        WriteXMLElementSet(sessionWriter, "version", "3.8");
                    }
                    else
                    {
                        WriteXMLElementSet(sessionWriter, "version", Version);
                    }

                    sessionWriter.WriteStartElement("saved_build_date");
                    // BUILD_DATE is parsed with the en-US culture and reformatted as MM-dd-yyyy,
                    // so the saved text does not depend on the machine culture; if it cannot be
                    // parsed, the FormatException goes to the catch and no section after this
                    // point is written.
                    sessionWriter.WriteString(DateTime.Parse(Build.BUILD_DATE, System.Globalization.CultureInfo.CreateSpecificCulture("en-US")).ToString("MM-dd-yyyy"));
                    sessionWriter.WriteEndElement();

                    // Every section saver up to SaveSessionBackupQueryTypes writes inside this
                    // element, which the first WriteEndElement after them closes.
                    sessionWriter.WriteStartElement("session");
                    // Receives filename so that automerge paths in the metadata can be rewritten
                    // relative to the file being saved.
                    SaveSessionMetadata(sessionWriter, filename);
                    SaveSessionOptionData(sessionWriter);

                    lineTrace = Utils.__LINE__(1443);
                    // Port lists are written one element group each; the LCP list has its own
                    // saver, and the others share SaveSessionPort with only the list and element
                    // name changing.
                    SaveSessionTSI(sessionWriter);
                    SaveSessionInterface(sessionWriter);
                    SaveSessionPort(sessionWriter, PortDeviceList.gpiPortDeviceList, "gpi_port");
                    SaveSessionPort(sessionWriter, PortDeviceList.swrPortDeviceList, "switcher_port");
                    SaveSessionPort(sessionWriter, PortDeviceList.rtrPortDeviceList, "router_port");

                    SaveSessionLCPPort(sessionWriter, PortDeviceList.lcpPortDeviceList, "lcp_port");

                    SaveSessionPort(sessionWriter, PortDeviceList.umdPortDeviceList, "umd_port");

                    lineTrace = Utils.__LINE__(1460);
                    // Each control expression list is saved from what GetUnfilteredList returns,
                    // under its own element name.
                    SaveSessionControlExpression(sessionWriter, Tables.umdControlExpList.GetUnfilteredList(), "umd_control_expression");
                    SaveSessionControlExpression(sessionWriter, Tables.gpiControlExpList.GetUnfilteredList(), "gpi_control_expression");
                    SaveSessionControlExpression(sessionWriter, Tables.LEDControlExpList.GetUnfilteredList(), "RCP_LED_control_expression");
                    SaveSessionGlobalExpression(sessionWriter);
                    SaveSessionOutputControlExpressions(sessionWriter);

                    lineTrace = Utils.__LINE__(1469);
                    SaveSessionSwitcherRouterDevices(sessionWriter);

                    lineTrace = Utils.__LINE__(1473);
                    SaveSessionResourceItems(sessionWriter);

                    lineTrace = Utils.__LINE__(1477);
                    SaveSessionSource(sessionWriter, srcGridView);

                    lineTrace = Utils.__LINE__(1481);
                    SaveSessionDestination(sessionWriter, dstGridView);

                    lineTrace = Utils.__LINE__(1485);
                    SaveSessionInterconnects(sessionWriter);

                    lineTrace = Utils.__LINE__(1489);
                    SaveSessionMonitorWalls(sessionWriter);

                    SaveSessionRCPLayouts(sessionWriter);

                    lineTrace = Utils.__LINE__(1494);
                    SaveSessionTallyAreas(sessionWriter);

                    SaveSessionUMDDevices(sessionWriter);

                    lineTrace = Utils.__LINE__(1500);
                    SaveSessionLayout(sessionWriter);

                    lineTrace = Utils.__LINE__(1504);
                    SaveSessionInterfaceDevices(sessionWriter);

                    SaveSessionLCPProfileSetups(sessionWriter);

                    lineTrace = Utils.__LINE__(1510);
                    SaveSessionLEDOutputs(sessionWriter);

                    SaveSessionGPIOutputs(sessionWriter);

                    SaveSessionInputDefinitions(sessionWriter);

                    lineTrace = Utils.__LINE__(1516);
                    SaveSessionDestinationParameterObjects(sessionWriter);
                    SaveSessionUMDParameterObjects(sessionWriter);
                    SaveSessionLEDOutputParameterObjects(sessionWriter);
                    SaveSessionGPIOutputParameterObjects(sessionWriter);

                    lineTrace = Utils.__LINE__(1526);
                    SaveSessionRCPButtonGroups(sessionWriter);
                    SaveSessionRCPPanelLayout(sessionWriter);

                    SaveSessionLCPPanelLayout(sessionWriter);

                    SaveSessionLCPProfileLayout(sessionWriter);

                    SaveSessionTallyMaps(sessionWriter);
                    SaveSessionTallyMapLayouts(sessionWriter);

                    SaveFunctionKeyAssignment(sessionWriter);
                    SaveConfigurationUpload(sessionWriter);
                    SaveSessionBackupQueryTypes(sessionWriter);

                    lineTrace = Utils.__LINE__(1541);
                    // Closes the session element; anything written after this lands directly under
                    // the root element.
                    sessionWriter.WriteEndElement();

                    // The used templates are written only when a form instance was passed in.
                    if (ts != null)
                    {
                        ts.usedTemplates.WriteUsedTemplates(sessionWriter, ts);
                    }

                    // Runs on every save, with or without ts, immediately before the LCP
                    // configuration variables list is written.
                    LCPProcess.GenerateLCPConfiguration();
                    SaveLcpConfigurationVariablesList(sessionWriter);

                    // Closes the root element opened at the start of the document.
                    sessionWriter.WriteEndElement();

                    // Flushes and releases the file before UpdatePhysicalSessionFile runs; the
                    // dispose at the end of the using block then has nothing left to close.
                    sessionWriter.Close();
                }

                // Reached only after the using block has exited normally, so the file on disk is
                // complete and closed when this is called.
                PhysicalSessionFile.UpdatePhysicalSessionFile(filename, true);

                return true;
            }
            catch (Exception e)
            {
                // By the time this runs, the using block has disposed the writer and released its
                // file handle; the location logged is the catch marker joined with lineTrace.
                Trace.WriteException(e, Utils.__FUNCTION__("SaveSession"), Utils.__LINE__(1574) + ":" + lineTrace);

                // Matches the message text of the IO error raised when another process holds the
                // file open; only that case gets the lock diagnostics below.
                if (e.Message.Contains("being used by another process"))
                {
                    try
                    {
                    // Only the first locking process is reported; if the list is empty, the
                    // procs[0] access throws and the inner catch absorbs it, leaving the result
                    // unchanged.
                    List<System.Diagnostics.Process> procs = Win32Processes.GetProcessesLockingFile(filename);
                    Utils.WriteDebugOutput46(string.Format("File {0} in use by process: id={1} hdl={2} : {3} : {4} : {5} : {6} ",
                        filename, procs[0].Id, procs[0].Handle, procs[0].ProcessName, procs[0].MainWindowTitle,
                        procs[0].MainModule.ModuleName, procs[0].MainModule.FileName), 
                        Utils.__FUNCTION__("SaveSession"), Utils.__LINE__(1582), true);

                    // The current process is logged in the same format so it can be compared with
                    // the locking process above.
                    System.Diagnostics.Process proc = System.Diagnostics.Process.GetCurrentProcess();
                    Utils.WriteDebugOutput46(string.Format("Current process: id={0} hdl={1} : {2} : {3} : {4} : {5} ",
                         proc.Id, proc.Handle, proc.ProcessName, proc.MainWindowTitle,
                         proc.MainModule.ModuleName, proc.MainModule.FileName), 
                         Utils.__FUNCTION__("SaveSession"), Utils.__LINE__(1588), true);
                    }
                    catch (Exception)
                    {
                        // Lock diagnostics are best effort and do not change the result.
                    }
                }
                else
                {
                    Utils.WriteDebugOutput46(string.Format("error: {0}", e.Message), 
                        Utils.__FUNCTION__("SaveSession"), Utils.__LINE__(1592) + ":" + lineTrace, true);
                }
                // ex is assigned only on failure; on success it keeps whatever the caller passed
                // in.
                ex = e;
            }

            return false;
        }

        /// <summary>
        /// Both delegates are bound to Tables.Merge; the compiler picks the Merge overload whose
        /// signature matches each delegate type.
        /// </summary>
        public void SetupSession()
        {
            this.InsertTableMethod = new TableOperation(Tables.Merge);
            this.InsertTableMethodEx = new TableOperationEx(Tables.Merge);
        }

        /// <summary>
        /// Loads the extension file that sits beside sessionFilename and applies its overrides
        /// through ProcessExtensionXML. When Config.SendCFGToRedis is false it returns at once
        /// without looking for the file. Open and parse failures are logged, not thrown.
        /// </summary>
        public static bool LoadExtension(frmTallySystem ts, Session session, string sessionFilename, TSCTables tscTables)
        {
            if (Config.SendCFGToRedis == false)
            {
                return false;
            }

            string linetrace = "";
            Int32 level = 0;
            XmlTextReader xmlReader = null;
            Boolean retValue = false;
            Trace.WriteLine1(Utils.__FUNCTION__("LoadExtension") + " " + Utils.__LINE__(1867));
            Utils.WriteErrorLog1("ENTRY", Utils.__FUNCTION__("LoadExtension"), Utils.__LINE__(1869));
            try{
                // The path keeps the session file's folder and base name and swaps the extension
                // for TsiSSH.default_extension_file_extension, so a session named show.tc2 looks
                // for show plus that extension in the same folder.
                string _filename = Path.GetDirectoryName(sessionFilename) + "\\" + Path.GetFileNameWithoutExtension(sessionFilename)
                                    + SSH_handler.TsiSSH.default_extension_file_extension;

                FileInfo fi = new FileInfo(_filename);
                // A missing file is only written to the file error log; it is not treated as an
                // exception.
                if (fi.Exists == false)
                {
                    Utils.WriteErrorLog4("EXT file not found", Utils.__FUNCTION__("LoadExtension"), Utils.__LINE__(1902), Utils.ErrorLogMode.FILE);
                }
                else
                {
                    using (xmlReader = new XmlTextReader(_filename))
                    {
                        // With no resolver, DTDs or external entities referenced by the file are
                        // not fetched.
                        xmlReader.XmlResolver = null;
                        // Whitespace-only nodes are suppressed, so ProcessExtensionXML meets text
                        // nodes only where an element has real content.
                        xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                        Trace.WriteLine1(string.Format("LoadExtension(1): Name={0}|Type={1}|Value={2}|ValType={3}|Attrib=(4)|ValuePresent={5}|Prefix={6}|Empty={7}|Start={8}",
                            xmlReader.Name, xmlReader.NodeType, xmlReader.Value, xmlReader.ValueType.Name, xmlReader.HasAttributes, xmlReader.HasValue,
                            xmlReader.Prefix, xmlReader.IsEmptyElement, xmlReader.IsStartElement()));

                        // Skips the declaration and any leading comments and leaves the reader on
                        // the root element, which is where ProcessExtensionXML starts with an
                        // empty path.
                        xmlReader.MoveToContent();

                        // Processing errors are caught and logged separately from open errors; in
                        // both cases execution continues to the EXIT log.
                        try
                        {
                            ProcessExtensionXML(ts, session, sessionFilename, xmlReader, ref linetrace, ref level, tscTables);
                        }
                        catch (Exception e)
                        {
                            Utils.WriteErrorLog4(e.Message, Utils.__FUNCTION__("LoadExtension"), Utils.__LINE__(1896), Utils.ErrorLogMode.MESSAGE);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Utils.WriteErrorLog4(exc.Message, Utils.__FUNCTION__("LoadExtension"), Utils.__LINE__(1907), Utils.ErrorLogMode.MESSAGE);
                Trace.WriteException(exc, false, false, "", "", "");
            }

            Utils.WriteErrorLog1("EXIT", Utils.__FUNCTION__("LoadExtension"), Utils.__LINE__(1911));
            return retValue;
        }

        /// <summary>
        /// Same processing as LoadExtension, but it parses XmlString directly, with no
        /// SendCFGToRedis check and no file lookup. It passes the Filename member as the session
        /// file name.
        /// </summary>
        public static bool LoadExtensionString(frmTallySystem ts, Session session, string XmlString, TSCTables tscTables)
        {
            string linetrace = "";
            Int32 level = 0;
            XmlTextReader xmlReader = null;
            Boolean retValue = false;
            Trace.WriteLine1(Utils.__FUNCTION__("LoadExtensionString") + " " + Utils.__LINE__(1926));
            Utils.WriteErrorLog1("ENTRY", Utils.__FUNCTION__("LoadExtensionString"), Utils.__LINE__(1928));

            try
            {
                using (xmlReader = new XmlTextReader(new StringReader(XmlString)))
                {
                    // No resolver and no whitespace nodes, for the same reasons as in
                    // LoadExtension.
                    xmlReader.XmlResolver = null;
                    xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                    Trace.WriteLine1(string.Format("LoadExtension(1): Name={0}|Type={1}|Value={2}|ValType={3}|Attrib=(4)|ValuePresent={5}|Prefix={6}|Empty={7}|Start={8}",
                        xmlReader.Name, xmlReader.NodeType, xmlReader.Value, xmlReader.ValueType.Name, xmlReader.HasAttributes, xmlReader.HasValue,
                        xmlReader.Prefix, xmlReader.IsEmptyElement, xmlReader.IsStartElement()));

                    // Positions the reader on the root element before the walk begins.
                    xmlReader.MoveToContent();

                    try
                    {
                        ProcessExtensionXML(ts, session, Filename, xmlReader, ref linetrace, ref level, tscTables);
                    }
                    catch (Exception exc)
                    {
                        Utils.WriteErrorLog4(exc.Message, Utils.__FUNCTION__("LoadExtensionString"), Utils.__LINE__(1949), Utils.ErrorLogMode.MESSAGE);
                    }
                }
            }
            catch (Exception e)
            {
                Utils.WriteErrorLog4(e.Message, Utils.__FUNCTION__("LoadExtensionString"), Utils.__LINE__(1956), Utils.ErrorLogMode.MESSAGE);
                retValue = false;
                Trace.WriteException(e, false, false, "", "", "");
            }

            Utils.WriteErrorLog1("EXIT", Utils.__FUNCTION__("LoadExtensionString"), Utils.__LINE__(1963));
            return retValue;
        }

        /// <summary>
        /// Walks the extension XML node by node and keeps XmlPath as the slash-joined chain of open
        /// element names. Text values are routed by that full path, and finished entries are pushed
        /// to tscTables when their end tag is reached. Example: for
        /// &lt;extension&gt;&lt;extension_entry&gt;&lt;id&gt;5&lt;/id&gt;, the path grows to
        /// "/extension", then "/extension/extension_entry", then ".../id"; the text "5" sets
        /// XmlEntensionEntry.id; and the end tag pops the path back to
        /// "/extension/extension_entry". The XmlEntension classes are used through static fields,
        /// so values set here persist after the method returns.
        /// </summary>
        private static void ProcessExtensionXML(frmTallySystem ts, Session session, string sessionFilename,
                                                XmlTextReader reader, ref string XmlPath, ref Int32 level, TSCTables tscTables)
        {
            // Holds the target/value pairs collected for the current source entry;
            // xmlEntSrcTargetEntryPtr indexes it directly and is reset when the source entry
            // finishes.
            XmlEntensionSourceTargetEntry[] xmlEntSrcTargetEntry = new XmlEntensionSourceTargetEntry[100]; // Maximum target assignment
            Int32 xmlEntSrcTargetEntryPtr;

            // Every slot is filled up front so the target and value fields can be assigned without
            // null checks.
            for (int i = 0; i < xmlEntSrcTargetEntry.Length; i++)
            {
                xmlEntSrcTargetEntry[i] = new XmlEntensionSourceTargetEntry();
            }

            xmlEntSrcTargetEntryPtr = 0;

            // After the last end tag, Read moves past the end of input and NodeType becomes None,
            // which ends the walk.
            while (reader.NodeType != XmlNodeType.None)
            {
                // Records whether any of the three handlers consumed a node this pass; if none did
                // (any other node type), the fallback Read below advances the reader so the loop
                // cannot stall.
                Boolean unique_xml = false;
                Trace.WriteLine1(string.Format("{0} {1} {2} ", Utils.__FUNCTION__("ProcessExtensionXML"), XmlPath, reader.NodeType));

                if (reader.NodeType == XmlNodeType.Element)
                {
                    unique_xml = true;
                    switch (XmlPath)
                    {
                        case "//extension/extension_entry":
                            XmlEntensionSourceEntry.instance = 0;
                            XmlEntensionUmdEntry.instance = 0;
                            xmlEntSrcTargetEntryPtr = 0;
                            break;
                        case "//extension/extension_entry/umd_devices/":
                            XmlEntensionUmdEntry.instance = 0;
                            break;
                        default:
                            break;
                    }

                    // The path grows only for non-empty elements, because an empty element such as
                    // <name/> produces no EndElement to pop it again.
                    if (!reader.IsEmptyElement)
                    {
                        XmlPath = XmlPath + "/";
                        XmlPath = XmlPath + reader.Name;
                        level++;
                    }
                    // After this Read, the next node may be text or an end tag, and the handlers
                    // below process it in the same pass.
                    reader.Read();
                }

                // A text value is stored according to the full current path, and paths not listed
                // are ignored. Example: "2" inside source_entry/priority sets
                // XmlEntensionSourceEntry.priority to "2".
                if (reader.NodeType == XmlNodeType.Text)
                {
                    unique_xml = true;
                    switch (XmlPath)
                    {
                        case "/extension/version":
                            XmlEntensionFile.version = reader.Value;
                            break;
                        case "/extension/tc2":
                            XmlEntensionFile.tc2 = reader.Value;
                            break;
                        case "/extension/extension_entry/id":
                            XmlEntensionEntry.id = reader.Value;
                            break;
                        case "/extension/extension_entry/name":
                            XmlEntensionEntry.name = reader.Value;
                            break;
                        case "/extension/extension_entry/timestamp":
                            XmlEntensionEntry.timestamp = reader.Value;
                            break;
                        case "/extension/extension_entry/source/source_entry/name":
                            XmlEntensionSourceEntry.name = reader.Value;
                            break;
                        case "/extension/extension_entry/source/source_entry/priority":
                            XmlEntensionSourceEntry.priority = reader.Value;
                            break;
                        case "/extension/extension_entry/source/source_entry/styleA":
                            XmlEntensionSourceEntry.styleA = reader.Value;
                            break;
                        case "/extension/extension_entry/source/source_entry/styleB":
                            XmlEntensionSourceEntry.styleB = reader.Value;
                            break;
                        case "/extension/extension_entry/source/source_entry/short_name":
                            XmlEntensionSourceEntry.short_name = reader.Value;
                            break;
                        case "/extension/extension_entry/source/source_entry/long_name":
                            XmlEntensionSourceEntry.long_name = reader.Value;
                            break;

                        // The target and value of one device_input land in the same slot, because
                        // the pointer only advances when the device_input end tag is reached.
                        case "/extension/extension_entry/source/source_entry/device_input/target_id/target":
                            Trace.WriteLine1(Utils.__FUNCTION__("ProcessExtensionXML") +
                                string.Format(" XmlTargetUpdate: Src={0} put={1} Dev={2} ", XmlEntensionSourceEntry.name, xmlEntSrcTargetEntryPtr, reader.Value));
                            xmlEntSrcTargetEntry[xmlEntSrcTargetEntryPtr].target = reader.Value;
                            break;
                        case "/extension/extension_entry/source/source_entry/device_input/target_id/value":
                            Trace.WriteLine1(Utils.__FUNCTION__("ProcessExtensionXML") +
                                string.Format(" XmlTargetUpdate: Src={0} put={1} Inp={2} ", XmlEntensionSourceEntry.name, xmlEntSrcTargetEntryPtr, reader.Value));
                            xmlEntSrcTargetEntry[xmlEntSrcTargetEntryPtr].value = reader.Value;
                            break;

                        //<extension>
                        //<umd_devices>
                        //    <umd_device_entry>
                        //        <name>Device 0</name>
                        //        <override>unmatched</override>
                        //</umd_device_entry>
                        case "/extension/extension_entry/umd_devices/umd_device_entry/name":
                            // UMD name and override text are held until the umd_device_entry end
                            // tag hands them to tscTables.
                            XmlEntensionUmdEntry.name = reader.Value;
                            break;
                        case "/extension/extension_entry/umd_devices/umd_device_entry/override":
                            XmlEntensionUmdEntry.name_override = reader.Value;
                            break;

                        default:
                            break;
                    }

                    reader.Read();
                }

                // The switch runs before the path is popped, so each case names the element that
                // is being closed.
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    unique_xml = true;

                    switch (XmlPath)
                    {
                        // Counts completed extension entries.
                        case "/extension/extension_entry":
                            XmlEntensionEntry.instance++;
                            break;

                        case "/extension/extension_entry/source/source_entry/name":
                            XmlEntensionSourceEntry.instance++;
                            break;

                        // Advances to the next slot. Example: two device_input blocks fill slots 0
                        // and 1 and leave the pointer at 2 when the source entry closes.
                        case "/extension/extension_entry/source/source_entry/device_input":
                            xmlEntSrcTargetEntryPtr++;
                            break;

                        // When a source entry completes, its name and style overrides are applied
                        // first and its targets second; the pointer passes the count of valid
                        // slots, so slots left over from earlier entries are not read.
                        case "/extension/extension_entry/source/source_entry":
                            //
                            // Call tsiloaders to update name for this entry
                            //
                            tscTables.UpdateSourceOverride(ts, session, Filename,
                                XmlEntensionSourceEntry.name,
                                XmlEntensionSourceEntry.short_name,
                                XmlEntensionSourceEntry.long_name,
                                XmlEntensionSourceEntry.styleA,
                                XmlEntensionSourceEntry.styleB);

                            //
                            // Scan list of name-to-target and call tsiloaders 
                            //
                            tscTables.UpdateSourceTargets(XmlEntensionSourceEntry.name, xmlEntSrcTargetEntry, xmlEntSrcTargetEntryPtr);

                            // The name fields and the pointer are cleared after both updates, so
                            // the next source_entry starts blank and refills the slot array from
                            // index 0.
                            XmlEntensionSourceEntry.name = "";
                            XmlEntensionSourceEntry.short_name = "";
                            XmlEntensionSourceEntry.long_name = "";
                            XmlEntensionSourceEntry.styleA = "";
                            XmlEntensionSourceEntry.styleB = "";
                            xmlEntSrcTargetEntryPtr = 0;
                            break;

                        // Applies the UMD override, then clears only the override text and
                        // advances the UMD instance counter.
                        case "/extension/extension_entry/umd_devices/umd_device_entry":
                            tscTables.UpdateUmdTextOverride(XmlEntensionUmdEntry.name, XmlEntensionUmdEntry.name_override);
                            XmlEntensionUmdEntry.name_override = "";
                            XmlEntensionUmdEntry.instance++;
                            break;
                    }

                    // Pops the last path segment. Example: "/extension/extension_entry/id" becomes
                    // "/extension/extension_entry", and "/extension" becomes "".
                    int t = XmlPath.LastIndexOf("/");

                    XmlPath = XmlPath.Substring(0, t);

                    reader.Read();
                }

                // Fallback advance for node types none of the handlers took.
                if (!unique_xml)
                {
                    reader.Read();
                }

                // Calls Utils.Breakpoint whenever the reader is about to close a device_input
                // element.
                if (XmlPath == "/extension/extension_entry/source/source_entry/device_input" && reader.NodeType == XmlNodeType.EndElement)
                {
                    Utils.Breakpoint();
                }
            }

            // Refresh the UMD and Source Dataview with renamed entries
            try
            {
                // Refresh Source Dataview
                tscTables.InvokeThis(new TSCTables.VoidDelegate(tscTables.RefreshSourceGridView), Utils.__FUNCTION__("ProcessExtensionXML"), Utils.__LINE__(2140));
                // Both grid refreshes are requested through InvokeThis only after the whole
                // document has been applied; a failure in either one is logged, not thrown.
                tscTables.InvokeThis(new TSCTables.VoidDelegate(tscTables.RefreshUmdGridView), Utils.__FUNCTION__("ProcessExtensionXML"), Utils.__LINE__(2141));
            }
            catch (Exception ex)
            {
                Utils.WriteErrorLog4("GridViewRefresh: " + ex.Message, Utils.__FUNCTION__("ProcessExtensionXML"), Utils.__LINE__(2145), Utils.ErrorLogMode.MESSAGE);
            }
        }

        // <element name>element value</element name>
        private void WriteXMLElementSet(XmlTextWriter writer, string elementName, string elementValue)
        {
            // WriteString escapes markup characters, so a value such as A&B is stored as A&amp;B.
            writer.WriteStartElement(elementName);
            writer.WriteString(elementValue);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Load library properties only 
        /// </summary>
        public static bool PeekLibraryMetadata(XmlTextReader reader, ref SessionProperties libProperties, ref Exception ex)
        {
            // Reads the session_metadata section into libProperties only, leaving the session's
            // static members untouched. The reader must be on the session_metadata start tag; on
            // any other node the listed library fields and lists are reset and nothing is
            // consumed. Returns true when the section ends or the input runs out, and returns
            // false with ex set when an exception occurs.
            string xmlSessionMetadata = "session_metadata";
            try
            {
                //
                // session_metadata
                //
                if (reader.Name == xmlSessionMetadata)
                {
                    // An empty <session_metadata/> has no children and no end tag, so a single
                    // Read steps past it.
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(xmlSessionMetadata);
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // The name and emptiness are captured before ReadStartElement
                                // moves the reader; for an empty field, ReadStartElement consumes
                                // the whole element, so the loop simply continues.
                                string session_field_name = reader.Name;
                                bool empty = reader.IsEmptyElement;
                                reader.ReadStartElement(session_field_name);
                                if (empty)
                                {
                                    continue;
                                }

                                // For each known field, ReadString takes the text up to the
                                // field's end tag and ReadEndElement consumes that tag.
                                switch (session_field_name)
                                {
                                    case "lib_version":
                                        libProperties.version = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "lib_name":
                                        libProperties.name = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "lib_description":
                                        libProperties.description = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "lib_notes":
                                        libProperties.notes = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "DA_device_name":
                                        libProperties.DAName = reader.ReadString();
                                        reader.ReadEndElement();
                                        break;
                                    case "merge_file":
                                        //"merge_file"
                                        //"merge_session_file_path_wout_tsi|merge_mix_priority|merge_als_priority|merge_keep_name_deltas"
                                        MergeSessionInfo mergeInfo = MergeSessionInfo.ToMergeSessionInfoObject(reader.ReadString());
                                        // A merge_file string that does not parse gives null and
                                        // is dropped; parsed ones are appended in document order.
                                        if(mergeInfo != null)
                                        {
                                            libProperties.pendingToMergeFileList.Add(mergeInfo);
                                        }
                                        reader.ReadEndElement();
                                        break;
                                    case "active_after_merge":
                                        TSIActiveMergeEntry entry = TSIActiveMergeEntry.ToActiveMergeEntryFromMetadataString(reader.ReadString());
                                        // Active-after-merge entries that do not parse are dropped
                                        // as well.
                                        if(entry != null)
                                        {
                                            libProperties.tsiActiveAfterMerge.Add(entry);
                                        }
                                        reader.ReadEndElement();
                                        break;
                                    default:
                                        // Skips child nodes until the reader sits on the unknown
                                        // field's own end tag, then consumes it. Example: for
                                        // <foo>bar</foo>, the reader is on the text "bar" (name
                                        // empty), Skip moves it to </foo>, the names match and the
                                        // loop stops.
                                        while (reader.Name != session_field_name)
                                        {
                                            reader.Skip();
                                        }
                                        Trace.WriteLine1("Unrecognized element <" + session_field_name
                                                                       + "> in session_metadata section of XML.  Skipping...");
                                        reader.ReadEndElement();
                                        break;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // The section's own end tag ends the peek; end tags of other
                                // fields are consumed and the loop continues.
                                if (reader.Name == xmlSessionMetadata)
                                {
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
                        reader.Read();
                    }
                }
                else
                {
                    // Not positioned on session_metadata: DAName, name, description and version
                    // are nulled and the three lists cleared, so nothing from an earlier peek
                    // survives.
                    libProperties.DAName = null;
                    libProperties.name = null;
                    libProperties.description = null;
                    libProperties.version = null;
                    libProperties.metadataEntries.Clear();
                    libProperties.pendingToMergeFileList.Clear();
                    libProperties.tsiActiveAfterMerge.Clear();
                }

                // Reached after an empty section, after running out of input inside the section,
                // or after the reset branch.
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteException(e, false, false, "", "", "");
                ex = e;
            }

            return false;
        }


        /// <summary>
        /// Loads session metadata
        ///     lib_version/lib_name/lib_description
        ///     column_widths (table + width array)
        /// </summary>
        public static bool LoadSessionMetadata(XmlTextReader reader, bool loadMetadataSection, bool isLibraryFile,  ref Exception ex)
        {
            // Loads session_metadata into static session state. Column widths and hidden column
            // pages are loaded whenever present, while the other fields are read only when
            // loadMetadataSection is true and are otherwise skipped. For a library file, the lib_
            // fields are consumed and discarded so the session's own library properties are kept.
            // Returns false with ex set on an exception or when a grid loader fails.
            string xmlSessionMetadata = "session_metadata";
            try
            {
                //
                // session_metadata
                //
                if (reader.Name == xmlSessionMetadata)
                {
                    // An empty section element is stepped over with a single Read.
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(xmlSessionMetadata);
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string session_field_name = reader.Name;
                                bool empty = reader.IsEmptyElement;
                                reader.ReadStartElement(session_field_name);
                                if (empty)
                                {
                                    continue;
                                }

                                // Column widths and hidden columns are handled ahead of the
                                // loadMetadataSection check, so they load even when the rest of
                                // the metadata is skipped.
                                if (session_field_name == "column_widths")
                                {
                                    // On success the reader is left on </column_widths>; continue
                                    // lets the EndElement branch consume that tag in the next
                                    // pass.
                                    if (!LoadGridViewColumnSizes(reader, isLibraryFile, ref ex))
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else if (session_field_name == "hidden_columns")
                                {
                                    // The third argument is whether Config.CustomInterfaceFile is
                                    // set; SaveGridViewHiddenColumnPages writes no hidden_columns
                                    // element when a custom interface file is in use.
                                    if (!LoadGridViewHiddenColumnPages(reader, isLibraryFile, !string.IsNullOrEmpty(Config.CustomInterfaceFile), ref ex))
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else if (loadMetadataSection)
                                {
                                    switch (session_field_name)
                                    {
                                        case "lib_version":
                                            // In a session file, each lib_ value goes both to
                                            // libraryProperties and to the metadata list through
                                            // AddReplaceSessionMetadata; in a library file it is
                                            // read and thrown away.
                                            if (!isLibraryFile)
                                            {
                                                libraryProperties.version = reader.ReadString();
                                                AddReplaceSessionMetadata(new SessionMetadataEntry(session_field_name, libraryProperties.version));
                                            }
                                            else
                                            {
                                                reader.ReadString();
                                            }
                                            reader.ReadEndElement();
                                            break;
                                        case "lib_name":
                                            if (!isLibraryFile)
                                            {
                                                libraryProperties.name = reader.ReadString();
                                                AddReplaceSessionMetadata(new SessionMetadataEntry(session_field_name, libraryProperties.name));
                                            }
                                            else
                                            {
                                                reader.ReadString();
                                            }
                                            reader.ReadEndElement();
                                            break;
                                        case "lib_description":
                                            if (!isLibraryFile)
                                            {
                                                libraryProperties.description = reader.ReadString();
                                                AddReplaceSessionMetadata(new SessionMetadataEntry(session_field_name, libraryProperties.description));
                                            }
                                            else
                                            {
                                                reader.ReadString();
                                            }
                                            reader.ReadEndElement();
                                            break;
                                        case "lib_notes":
                                            if (!isLibraryFile)
                                            {
                                                libraryProperties.notes = reader.ReadString();
                                                AddReplaceSessionMetadata(new SessionMetadataEntry(session_field_name, libraryProperties.notes));
                                            }
                                            else
                                            {
                                                reader.ReadString();
                                            }
                                            reader.ReadEndElement();
                                            break;
                                        case "DA_device_name":
                                            // DA_device_name is stored whether or not the file is
                                            // a library file.
                                            DADeviceName = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "column_widths":
                                            if (!LoadGridViewColumnSizes(reader, isLibraryFile, ref ex))
                                            {
                                                return false;
                                            }
                                            break;
                                        case "hidden_columns":
                                            if (!LoadGridViewHiddenColumnPages(reader, isLibraryFile, !string.IsNullOrEmpty(Config.CustomInterfaceFile), ref ex))
                                            {
                                                return false;
                                            }
                                            break;
                                        case "merge_file":
                                            //
                                            // Merge file needs to record in order, it cannot overwrite each other like library info
                                            //
                                            string metadataStrValue = reader.ReadString();
                                            // Added directly to metadataEntries rather than
                                            // through AddReplaceSessionMetadata, so repeated
                                            // merge_file fields all stay in the list.
                                            metadataEntries.Add(new SessionMetadataEntry(session_field_name, metadataStrValue));
                                            reader.ReadEndElement();
                                            break;
                                        case "active_after_merge":
                                            // Entries whose text does not parse give null and are
                                            // dropped.
                                            TSIActiveMergeEntry entry = TSIActiveMergeEntry.ToActiveMergeEntryFromMetadataString(reader.ReadString());
                                            if(entry != null)
                                            {
                                                tsiActiveEntryAfterMerge.Add(entry);
                                            }
                                            reader.ReadEndElement();
                                            break;
                                        default:
                                            // Unknown fields are skipped up to their own end tag,
                                            // which is then consumed, as in PeekLibraryMetadata.
                                            while (reader.Name != session_field_name)
                                            {
                                                reader.Skip();
                                            }
                                            Trace.WriteLine1("Unrecognized element <" + session_field_name
                                                                           + "> in session_metadata section of XML.  Skipping...");
                                            reader.ReadEndElement();
                                            break;
                                    }
                                }
                                else
                                {
                                    // With loadMetadataSection false, Skip steps over the field's
                                    // content; its end tag is then consumed by the EndElement
                                    // branch in the next pass.
                                    reader.Skip();
                                    continue;
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == xmlSessionMetadata)
                                {
                                    reader.ReadEndElement();
                                    return true;
                                }

                                // Closes fields whose end tag was left for the loop, such as a
                                // skipped field or column_widths.
                                reader.ReadEndElement();
                            }
                            else
                                reader.Skip();
                        }

                    }
                    else
                    {
                        reader.Read();
                    }
                }
                else
                {
                    // Not positioned on session_metadata: the library name, description and
                    // version are cleared, and nothing is consumed.
                    libraryProperties.name = null;
                    libraryProperties.description = null;
                    libraryProperties.version = null;
                }

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteException(e, false, false, "", "", "");
                ex = e;
            }

            return false;
        }

        /// <summary>
        /// Writes metadataEntries as one child element per entry, each holding its value as CDATA,
        /// followed by the column width and hidden column sections, all inside session_metadata.
        /// </summary>
        private void SaveSessionMetadata(XmlTextWriter writer, string sessionFilename)
        {
            writer.WriteStartElement("session_metadata");
            foreach(SessionMetadataEntry entry in metadataEntries)
            {
                // Entries with an empty name or value are left out, so they are absent when the
                // file is loaded again.
                if(!string.IsNullOrEmpty(entry.FieldName) && !string.IsNullOrEmpty(entry.Value))
                {
                    if(entry.FieldName == GetPropertyName(SessionPropertyType.AUTOMERGE))
                    {
                        //Convert an absolute path to a path relative to the session file.

                        MergeSessionInfo mergeInfo = MergeSessionInfo.ToMergeSessionInfoObject(entry.Value);
                        // Only rooted merge paths are converted; a path that is already relative
                        // is written as it stands.
                        if(mergeInfo != null && Path.IsPathRooted(mergeInfo.Filename))
                        {
                            string relativeMergeFilename = PathUtil.RelativePathTo(sessionFilename, mergeInfo.Filename);
                            mergeInfo.Filename = relativeMergeFilename;
                            // entry is the list element itself, so the relative form stays in
                            // metadataEntries after the save, and later saves skip the conversion
                            // because the path is no longer rooted.
                            entry.Value = MergeSessionInfo.ToMetadataStringExpression(mergeInfo);
                        }                         
                    }

                    writer.WriteStartElement(entry.FieldName);
                    // CDATA keeps the value unescaped; a value containing "]]>" makes WriteCData
                    // throw ArgumentException, which SaveSession catches and reports as a failed
                    // save.
                    writer.WriteCData(entry.Value);
                    writer.WriteEndElement();
                }
            }

            // Both grid sections are nested inside session_metadata, which is where
            // LoadSessionMetadata looks for them.
            SaveGridViewColumnSizes(writer);
            SaveGridViewHiddenColumnPages(writer);

            writer.WriteEndElement();
        }

        private void SaveGridViewColumnSizes(XmlTextWriter writer)
        {
            writer.WriteStartElement("column_widths");

            // Writes one table per GridType member, so GetGridView has to return a grid for every
            // member. Example: a grid with columns 100, 80 and 120 wide gives values "100,80,120",
            // and a grid with no columns gives an empty values element.
            foreach (GridType taleId in (GridType[])Enum.GetValues(typeof(GridType)))
            {
                writer.WriteStartElement("table");
                WriteXMLElementSet(writer, "name", taleId.ToString());

                DynamicTableGridView gridView = frmTallySystem.GetGridView(taleId);

                string widthArray = "";
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    // The comma goes before every width except the first, so the list has no
                    // trailing separator.
                    if (widthArray != "")
                    {
                        widthArray += ",";
                    }
                    widthArray += gridView.Columns[i].Width.ToString();
                }
                WriteXMLElementSet(writer, "values", widthArray);

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads consecutive table blocks and keeps each comma list as raw text in
        /// _columnWidthTable, keyed by grid name. Library files are parsed but stored nowhere.
        /// Returns false with ex set when the block layout does not match.
        /// </summary>
        private static bool LoadGridViewColumnSizes(XmlTextReader reader, bool isLibraryFile, ref Exception ex)
        {
            Utils.WriteDebugOutput16("LoadGridViewColumnSizes lib=" + isLibraryFile.ToString() + Utils.__LINE__(2650), true);
            try
            {
                if (!isLibraryFile)
                {
                    // A fresh table is created only for a session file, so loading a session drops
                    // widths for grids missing from the file, while loading a library leaves the
                    // current widths alone.
                    _columnWidthTable = new Hashtable();
                }

                // Each block must be exactly table, name, values in that order, or the reader
                // throws and the catch returns false; the loop stops at the first node not named
                // table, normally </column_widths>.
                while (reader.Name == "table")
                {
                    Utils.WriteDebugOutput16("LoadGridViewColumnSizes " + Utils.__LINE__(2662), true);
                    reader.ReadStartElement("table");
                    reader.ReadStartElement("name");
                    string name = reader.ReadString();
                    reader.ReadEndElement();
                    reader.ReadStartElement("values");
                    string columnWidths = reader.ReadString();
                    reader.ReadEndElement();
                    reader.ReadEndElement();
                    if (!isLibraryFile)
                    {
                        Utils.WriteDebugOutput16("LoadGridViewColumnSizes " + Utils.__LINE__(2678), true);
                        // The name must match a GridType member name exactly; unknown names are
                        // read and dropped.
                        if (Enum.IsDefined(typeof(GridType), name))
                        {

                            Utils.WriteDebugOutput16("LoadGridViewColumnSizes done on " + name, true);
                            _columnWidthTable[name] = columnWidths;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Trace.WriteException(e, false, false, "", "", "");
                ex = e;
                Utils.WriteDebugOutput16("LoadGridViewColumnSizes " + Utils.__LINE__(2693), true);
                return false;
            }

            Utils.WriteDebugOutput16("LoadGridViewColumnSizes " + Utils.__LINE__(2697), true);
            return true;
        }

        private void SaveGridViewHiddenColumnPages(XmlTextWriter writer)
        {
            // When a custom interface file is in use, the whole hidden_columns element is left
            // out.
            if (string.IsNullOrEmpty(frmTallySystem.mainFormControl.customInterfaceFile))
            {
                writer.WriteStartElement("hidden_columns");

                string fixedColumns, dynamicColumns;
                DynamicTableGridView gridView;

                // Writes one column_page element for each hidden page of each grid, with the table
                // name as an attribute.
                foreach (GridType tableId in (GridType[])Enum.GetValues(typeof(GridType)))
                {
                    gridView = frmTallySystem.GetGridView(tableId);
                    foreach (List<int> hiddenColumnIndeces in gridView.GetHiddenColumnPages())
                    {
                        writer.WriteStartElement("column_page");

                        writer.WriteStartAttribute("table");
                        writer.WriteString(tableId.ToString());
                        writer.WriteEndAttribute();

                        writer.WriteStartAttribute("hidden_columns");

                        fixedColumns = "";
                        dynamicColumns = "";
                        foreach (int hiddenColumnIndex in hiddenColumnIndeces)
                        {
                            // In a grid without dynamic columns, every hidden index is written as
                            // a fixed index.
                            if (!gridView.HasDynamicColumns())
                            {
                                if (fixedColumns.Length > 0)
                                {
                                    fixedColumns += ",";
                                }
                                fixedColumns += hiddenColumnIndex.ToString();
                            }
                            else if (hiddenColumnIndex < gridView.DynamicColumnIndex)
                            {
                                // Indices below DynamicColumnIndex are fixed columns even in grids
                                // that have dynamic ones.
                                if (fixedColumns.Length > 0)
                                {
                                    fixedColumns += ",";
                                }
                                fixedColumns += hiddenColumnIndex.ToString();
                            }
                            else
                            {
                                // In SOURCE and SIGNALS, a hidden dynamic column is stored by its
                                // Target rather than its index, so the record follows the column's
                                // target instead of its position.
                                if (tableId == GridType.SOURCE || tableId == GridType.SIGNALS)
                                {
                                    foreach (DynamicColumnInfo dInfo in gridView.dynamicColumnList)
                                    {
                                        // Every dynamicColumnList entry whose ColumnIndex equals
                                        // the hidden index adds its Target to the list.
                                        if (dInfo.ColumnIndex == hiddenColumnIndex)
                                        {
                                            if (dynamicColumns.Length > 0)
                                            {
                                                dynamicColumns += ",";
                                            }
                                            dynamicColumns += dInfo.Target;
                                        }
                                    }
                                }
                                else if (tableId == GridType.TALLY_AREA && dynamicColumns.Length == 0)
                                {
                                    dynamicColumns = "1"; // TA already contains dynamic columns as a fixed page; no need to record them
                                }
                            }
                        }
                        
                        // Example: a SOURCE grid with DynamicColumnIndex 5 and hidden indices 2
                        // and 6, where column 6 has target X, gives hidden_columns="2" and
                        // hidden_dynamic_columns="X".
                        writer.WriteString(fixedColumns);
                        writer.WriteEndAttribute();

                        // hidden_dynamic_columns is written only for grids with dynamic columns,
                        // and stays empty when nothing was recorded for the page.
                        if (gridView.HasDynamicColumns())
                        {
                            writer.WriteStartAttribute("hidden_dynamic_columns");
                            if (dynamicColumns.Length > 0)
                            {
                                writer.WriteString(dynamicColumns);
                            }
                            writer.WriteEndAttribute();
                        }

                        writer.WriteEndElement();
                    }
                }

                // Closes hidden_columns after every grid's pages have been written.
                writer.WriteEndElement();
            }
        }
    }
}
