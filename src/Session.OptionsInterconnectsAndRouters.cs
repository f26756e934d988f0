/*
 * Reads and writes sections of a session XML file: grid view hidden column pages, option key/value
 * entries, interconnects with their per-column signal inputs, switcher/router devices, and the
 * resource items of each device level. Most Load methods start with the reader on their section's
 * start tag and walk child nodes until the matching end tag. They report failure by returning
 * false and storing the exception in the ref parameter. Interconnect signal inputs are kept as
 * key/value pairs on the SIGNALS grid, keyed by entry PrimaryKey and dynamic column name, which is
 * also how the save side reads them. Resource items are matched by name to devices already in
 * Tables.switcherRouterDeviceList, so the device section has to be loaded before them. The two
 * public Set methods write into cells of the SOURCE grid view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Diagnostics;
//
//  Tally System - Tally configuration and communication software.
//
//  This class is used to save session data which has built up over
//  time and is being used by multiple syvebex and the static system configuration
//  that is defined on program startup for a specific production environment.
//
//  Private Method:
//
//      LoadDefaultTsiGridViewColumnPages - If a tsi file doesn't have a tsi gridview
//                                          hidden column page defined, then it will use the default.
//
//      LoadGridViewHiddenColumnPages - Reads the gridview hidden column page
//                                      save information.
//
//      ReadSignalInputValue - This reads back signal spreadsheet information that
//                             is packaged as key/value pairs.
// 
//  Public Method:
//
//      SetSourceDefinitionInputCellValue - Used in source definition spreadsheet 
//                                          to set a device input column value.
//
//      SetSourceDefinitionOverideNameValue -Used in source definition spreadsheet
//                                           to replace a sources display name.
//

namespace TallyConsoleApplication
{
    public partial class Session
    {
        //
        //  Description:
        //
        //      This is used to record hidden columns that have been made
        //      invisible that are dynamic for intended future use.
        //

        private static bool LoadGridViewHiddenColumnPages(XmlTextReader reader, bool isLibraryFile, bool customInterfaceApplied, ref Exception ex)
        {
            // grid_table holds the table name of the previous column_page. A new list is started
            // only when the table name changes, so consecutive pages for the same table add to one
            // list. For example, pages for SOURCE, SOURCE, SIGNALS give one two-entry list for
            // SOURCE and a fresh list for SIGNALS.
            string grid_table = "";
            string hidden_columns;
            // Stays null until the first column_page whose table attribute differs from the empty
            // starting value of grid_table.
            List<string[]> hiddenDynamicCols = null;
            try
            {
                //Clear out previous hidden column data for each gridview
                if (!isLibraryFile && !customInterfaceApplied)
                {
                    // For a regular session load (not a library file and no custom interface
                    // applied), earlier hidden column state is dropped. The static lists are
                    // replaced and every grid view's pages are cleared, so the file's pages
                    // replace the old ones instead of adding to them.
                    _hiddenSrcDynamicCol = new List<string[]>();
                    _hiddenSigDynamicCol = new List<string[]>();
                    frmTallySystem.mainFormControl.ClearColumnPagesForAllGridViews();
                }

                // Each pass consumes one column_page through the reader.Read() below. The loop
                // ends at the first node with any other name, and it reads nothing if the reader
                // is not on a column_page at entry.
                while (reader.Name == "column_page")
                {
                    // MoveToAttribute puts the reader on the attribute node, and
                    // ReadAttributeValue steps onto its text, so reader.Value gives the
                    // attribute's text.
                    reader.MoveToAttribute("table");
                    reader.ReadAttributeValue();
                    if (reader.Value != grid_table)
                        hiddenDynamicCols = new List<string[]>();
                    grid_table = reader.Value;

                    // hidden_columns is a comma-separated list of integer column indexes and may
                    // be absent or empty.
                    reader.MoveToAttribute("hidden_columns");
                    reader.ReadAttributeValue();
                    hidden_columns = reader.Value;

                    // hidden_dynamic_columns is optional. When it is present, each page adds
                    // exactly one entry to the list: the split names, or null when the attribute
                    // is empty. That keeps entries in page order. When it is absent, the page adds
                    // nothing.
                    if (reader.MoveToAttribute("hidden_dynamic_columns"))
                    {
                        reader.ReadAttributeValue();
                        if (reader.Value.Length > 0)
                        {
                            string[] values = reader.Value.Split(',');
                            hiddenDynamicCols.Add(values);
                        }
                        else {
                            hiddenDynamicCols.Add(null);
                        }
                    }
                    // Moves from the attribute node on to the node after this column_page element,
                    // which ends the loop once it is no longer another column_page.
                    reader.Read();

                    // Pages are applied only for a regular session load and only when the table
                    // attribute exactly matches a GridType member name. Enum.IsDefined with a
                    // string is case-sensitive, so other names are read and then ignored.
                    if (!isLibraryFile && !customInterfaceApplied && Enum.IsDefined(typeof(GridType), grid_table))
                    {
                        DynamicTableGridView g;
                        g = frmTallySystem.GetGridView((GridType)Enum.Parse(typeof(GridType), grid_table));

                        //
                        //  Only apply hiddenColumns column pages here.
                        //  Once setting lay down has occurred, they are then defined.
                        //
                        if (!string.IsNullOrEmpty(hidden_columns))
                        {
                            // Each piece is parsed with Convert.ToInt32. "2,5,7" becomes one
                            // hidden page {2,5,7}. An empty piece, as in "2,,7", throws
                            // FormatException, which the outer catch turns into a false return.
                            String[] hc = hidden_columns.Split(',');
                            if (hc.Length > 0)
                            {
                                int[] hcol = new int[hc.Length];
                                for (int t = 0; t < hc.Length; t++)
                                {
                                    hcol[t] = Convert.ToInt32(hc[t]);
                                }
                                g.AddHiddenColumnPage(hcol); //create the hidden column page
                            }
                        }
                        //
                        //  Save the dynamic hidden columns info.  For source and signals only.  
                        //  The dynamic tally area names are not saved.
                        //
                        if (hiddenDynamicCols != null)
                        {

                            // Only SOURCE and SIGNALS keep the dynamic hidden column names. The
                            // list is assigned by reference, so later pages for the same table
                            // keep adding to the stored list. For TALLY_AREA the names are dropped
                            // and only the grid's all-visible flag is cleared.
                            if (g == frmTallySystem.GetGridView(GridType.SOURCE))
                            {
                                _hiddenSrcDynamicCol = hiddenDynamicCols;
                            }
                            else if (g == frmTallySystem.GetGridView(GridType.SIGNALS))
                            {
                                _hiddenSigDynamicCol = hiddenDynamicCols;
                            }
                            else if (g == frmTallySystem.GetGridView(GridType.TALLY_AREA))
                            {
                                g.AllDynamicColumnsVisible = false; //default for Tally Area gridview
                            }
                        }
                    }
                }
                if (!isLibraryFile && !customInterfaceApplied)
                {
                    // Runs after all pages are loaded, so each grid view's current page is chosen
                    // from the complete set.
                    frmTallySystem.mainFormControl.ResetCurrentColumnPageForGridViews();
                }
            }
            catch (Exception e)
            {
                // On failure the exception is traced and handed back through ex. The TSI default
                // pages below are not added on this path.
                Trace.WriteException(e);
                ex = e;
                return false;
            }
            // Reached only on success. It fills in the TSI_SYSTEMS defaults when the file gave
            // that grid no pages.
            LoadDefaultTsiGridViewColumnPages();
            return true;
        }

        /// <summary>
        /// Gives the TSI_SYSTEMS grid view default hidden column pages, but only when it has none
        /// at all, so pages loaded from the file always take precedence.
        /// </summary>
        private static void LoadDefaultTsiGridViewColumnPages()
        {
            // The left page hides columns 5 to 9 plus the columns named by the SECTION_*
            // constants. The right page hides columns 5, 6, 3 and 4. The order within each array
            // is the order passed to AddHiddenColumnPage.
            int[] sectionLeftCols = { 5, 6, 7, 8, 9,
                SECTION_SOURCES, SECTION_DESTINATION, SECTION_INTERCONNECTS, SECTION_MONITOR_WALL, SECTION_RCP_LAYOUTS};
            int[] sectionRightCols = { 5, 6, 3, 4 };

            DynamicTableGridView g = frmTallySystem.GetGridView(GridType.TSI_SYSTEMS);
            // Any existing page, whether from the file or an earlier call, stops both defaults
            // from being added.
            if (g.GetHiddenColumnPages().Count != 0)
                return;
            // The left page is always added first. The right page is added second, and only when
            // Config.EnableTsiControl is set.
            g.AddHiddenColumnPage(sectionLeftCols);
            /*
             *      Preserve compatibility with older/non-custom interfaces
             */
            if (Config.EnableTsiControl)
                g.AddHiddenColumnPage(sectionRightCols);
        }

        /// <summary>
        /// Reads the option_data section into optionEntries. If the reader is not on option_data,
        /// it returns true without reading or clearing anything.
        /// </summary>
        private bool LoadSessionOptionData(XmlTextReader reader, ref Exception ex)
        {
            string tag_name = "option_data";
            try
            {
                if (reader.Name == tag_name)
                {
                    // Clearing happens as soon as the section is found, so a present but empty
                    // option_data still removes all earlier options.
                    optionEntries.Clear();
                    // An empty <option_data/> has no end tag; the else branch just reads past it.
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(tag_name);
                        // Walks the section's children until </option_data>. Text, whitespace and
                        // comment nodes are skipped, and nested end tags are consumed so the walk
                        // keeps moving.
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string element_name = reader.Name;
                                // Handles a run of consecutive option elements. Each pass ends
                                // with reader.Read(), which moves past the current option.
                                while (reader.Name == "option")
                                {
                                    string option_key;
                                    string option_value;
                                    // All three attributes are optional. description may stay
                                    // null, but an entry is added only when both key and value
                                    // attributes exist.
                                    string option_description = null;

                                    option_value = null;
                                    option_key = null;

                                    if (reader.MoveToAttribute("key"))
                                    {
                                        reader.ReadAttributeValue();
                                        option_key = reader.Value;
                                    }

                                    if (reader.MoveToAttribute("value"))
                                    {
                                        reader.ReadAttributeValue();
                                        option_value = reader.Value;
                                    }

                                    if (reader.MoveToAttribute("description"))
                                    {
                                        reader.ReadAttributeValue();
                                        option_description = reader.Value;
                                    }

                                    reader.Read();

                                    // An attribute that is present but empty still counts as
                                    // non-null here. Such an entry is loaded, but
                                    // SaveSessionOptionData will not write it back.
                                    if (option_key != null && option_value != null)
                                        AddReplaceOptionData(new OptionParameterEntry(option_key, option_value, option_description));
                                }
                            }
                            else if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                // The section's own end tag is consumed before returning, leaving
                                // the reader on the next section. Any other end tag is consumed
                                // and the walk continues.
                                if (reader.Name == tag_name)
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
                        reader.Read();
                }
                // Reached when the reader was not on option_data or when the section was an empty
                // element.
                return true;
            }
            catch (Exception e)
            {
                // optionEntries may already hold the options read before the failure.
                Trace.WriteException(e);
                ex = e;
            }
            return false;
        }

        /// <summary>
        /// Writes optionEntries as an option_data element with one option child per entry. Each
        /// child carries key, value and description attributes in the format LoadSessionOptionData
        /// reads.
        /// </summary>
        private void SaveSessionOptionData(XmlTextWriter writer)
        {
            writer.WriteStartElement("option_data");
            foreach (OptionParameterEntry option in optionEntries)
            {
                // Entries with an empty or null Key or Value are left out of the file.
                if(!string.IsNullOrEmpty(option.Key) && !string.IsNullOrEmpty(option.Value))
                {
                    writer.WriteStartElement("option");
                    writer.WriteStartAttribute("key");
                    writer.WriteString(option._key);
                    writer.WriteEndAttribute();
                    writer.WriteStartAttribute("value");
                    writer.WriteString(option._value);
                    writer.WriteEndAttribute();
                    // description is always written. A null description ends up as an empty
                    // attribute, so after a reload it is "" rather than null.
                    writer.WriteStartAttribute("description");
                    writer.WriteString(option._description);
                    writer.WriteEndAttribute();
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Puts inputName into a device input column of the SOURCE grid for the row whose primary
        /// column equals signalName. The first phase searches the rows and fills the first empty
        /// instance column of that device, or returns if an instance already holds inputName. If no
        /// row matches, or the first phase throws, the second phase inserts src, stores the value
        /// as a key/value pair, writes the cell of the last source row, and mirrors the value to
        /// the SIGNALS grid.
        /// </summary>
        public void SetSourceDefinitionInputCellValue(frmTallySystem ts, string s, Source src, string signalName, string deviceName, string level, string inputName)
        {
            Utils.__LINE__(3054);
            // The level is added in brackets: device "RTR1" with level "B" gives "RTR1[B]".
            string levelDeviceStr = level != null && level.Length > 0 ? string.Format("{0}[{1}]", deviceName, level) : string.Format("{0}", deviceName);
            DynamicTableGridView signalGridView = frmTallySystem.GetGridView(GridType.SOURCE);
            // The base column is looked up with levelDeviceStr, which is the device name alone
            // when the level is empty. If the lookup fails, inp_devCol is null and reading
            // BaseIndex throws.
            DynamicColumnInfo inp_devCol = signalGridView.FindDynamicColumnTarget(levelDeviceStr);
            Utils.__LINE__(3062);

            try
            {
                Utils.__LINE__(3067);
                // Rows are scanned top to bottom. Rows whose primary cell is null are passed over,
                // and only the first row matching signalName is handled.
                for (int t = 0; t < signalGridView.RowCount; t++)
                {
                    if (signalGridView[signalGridView.PrimaryColumnIndex, t].Value != null)
                    {
                        Utils.__LINE__(3074);
                        if (signalName == signalGridView[signalGridView.PrimaryColumnIndex, t].Value.ToString())
                        {
                            if (signalName == "STATION PGM")
                            {
                                Utils.Breakpoint();
                            }
                            Utils.__LINE__(3083);
                            // i is the device instance index, tried as 0, 1, 2 and so on. The loop
                            // only ends through a return or the throw below.
                            int i = 0;
                            for (;;)
                            {
                                string deviceStr = string.Format("{0}{1}-{2}:{3}", inp_devCol.Prefix, inp_devCol.BaseIndex, i.ToString(), levelDeviceStr);
                                DynamicColumnInfo dynamicColumn;
                                // When instance i has no column yet, one more dynamic column for
                                // this target is added, using the base column's index. The second
                                // lookup is then expected to find it.
                                if ((dynamicColumn = signalGridView.FindDynamicColumnTarget(levelDeviceStr, i)) == null)
                                {
                                    signalGridView.AddDynamicColumn(signalGridView.DynamicColumnPrefix, levelDeviceStr, inp_devCol.BaseIndex);
                                }

                                Utils.__LINE__(3100);
                                if ((dynamicColumn = signalGridView.FindDynamicColumnTarget(levelDeviceStr, i)) != null)
                                {
                                    Object o = signalGridView[dynamicColumn.ColumnIndex, t].Value;
                                    Utils.__LINE__(3108);
                                    // A non-empty cell that differs from inputName is kept, and
                                    // the loop moves on to the next instance. For example,
                                    // instance 0 holds "IN 3", instance 1 is empty, and inputName
                                    // is "IN 5": i becomes 1 and the empty cell receives "IN 5".
                                    if (o != null && !string.IsNullOrEmpty(o.ToString()))
                                    {
                                        if (o.ToString() == inputName)
                                        {
                                            //
                                            //  No change in input value so already set.
                                            //
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        Utils.__LINE__(3118);
                                        // The cell here is null or empty. The session is marked
                                        // modified when it is null or when its empty text differs
                                        // from inputName, so only an empty inputName leaves the
                                        // flag alone.
                                        if (signalGridView[dynamicColumn.ColumnIndex, t].Value == null)
                                        {
                                            frmTallySystem.SetModifiedSession(true);
                                        }
                                        else
                                        {
                                            if (signalGridView[dynamicColumn.ColumnIndex, t].Value.ToString() != inputName)
                                            {
                                                frmTallySystem.SetModifiedSession(true);
                                            }
                                        }
                                        Utils.WriteDebugOutput31(string.Format("{0}:{1} col={2} row={3} inp={4} ",
                                            Utils.__FUNCTION__("SetSourceDefinitionInputCellValue"), Utils.__LINE__(3130), dynamicColumn.ColumnIndex, t, inputName), true);
                                        // Writing the cell and returning means the second phase,
                                        // with its insert and key/value store, does not run for an
                                        // existing row.
                                        signalGridView[dynamicColumn.ColumnIndex, t].Value = inputName;
                                        return;
                                    }
                                }
                                else
                                {
                                    // The ArgumentException is caught just below, after which the
                                    // second phase runs.
                                    throw new ArgumentException("Could not create signalGridView column"); //Checkpoint for errors
                                }
                                i++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the first phase are traced and then ignored, so execution falls
                // through to the second phase.
                Utils.Breakpoint();
                Trace.WriteException(e);
            }

            // Second phase: reached when no grid row's primary column matched signalName, or when
            // the first phase threw.
            try
            {
                Utils.__LINE__(3168);
                DynamicColumnInfo dynamicColumn;
                // Makes sure instance 0 of the device column exists. Creating it marks the session
                // modified, and the column is then looked up again.
                if ((dynamicColumn = signalGridView.FindDynamicColumnTarget(levelDeviceStr, 0)) == null)
                {
                    signalGridView.AddDynamicColumn(signalGridView.DynamicColumnPrefix, levelDeviceStr, inp_devCol.BaseIndex);
                    frmTallySystem.SetModifiedSession(true);
                    dynamicColumn = signalGridView.FindDynamicColumnTarget(levelDeviceStr, 0);
                }

                /* 
                 * This will create output signals based on source (row) data and source defined output signal name list
                 */
                frmTallySystem.mainFormControl.CreateSourceSignalsAndOutputControls(src);

                Utils.__LINE__(3179);
                // Inserts src into Tables.sourceList. The result is not checked.
                InsertTableMethod(s, Tables.sourceList, src, false);

                Utils.__LINE__(3183);
                // Stores inputName under src.PrimaryKey and the instance 0 column name, whether or
                // not the cell below gets written.
                signalGridView.AddKeyValue(src.PrimaryKey, dynamicColumn.Name, inputName);

                Utils.__LINE__(3187);
                // The cell is written only when the grid has more rows than sourceList has
                // entries. Row sourceList.Count - 1 is treated as the new source's row. For
                // example, 4 sources and 5 grid rows means row 3 is written.
                if (Tables.sourceList.Count <= (signalGridView.RowCount - 1))
                {
                    // Marks the session modified when the target cell is empty or holds different
                    // text than inputName.
                    if (signalGridView[dynamicColumn.ColumnIndex, Tables.sourceList.Count - 1].Value == null)
                    {
                        frmTallySystem.SetModifiedSession(true);
                    }
                    else
                    {
                        if (signalGridView[dynamicColumn.ColumnIndex, Tables.sourceList.Count - 1].Value.ToString() != inputName)
                        {
                            frmTallySystem.SetModifiedSession(true);
                        }
                    }
                    Utils.WriteDebugOutput31(string.Format("{0}:{1} sn={2} ln={3} ",
                        Utils.__FUNCTION__("SetSourceDefinitionInputCellValue"), Utils.__LINE__(3200), src.ShortName, src.LongName), true);
                    int index = Tables.sourceList.Count - 1;
                    signalGridView[dynamicColumn.ColumnIndex, index].Value = inputName;

                    /*
                     *      Need to update respective signal device column if it was a dynamic column.
                     */
                    DynamicTableGridView signalGridView2 = frmTallySystem.GetGridView(GridType.SIGNALS);
                    // Looks in the SIGNALS grid for a dynamic column with the same Target and
                    // ChildIndex. That column exists only when the SIGNALS grid has a matching
                    // device instance.
                    DynamicColumnInfo dynamicColumn2 = signalGridView2.FindDynamicColumnTarget(dynamicColumn.Target, dynamicColumn.ChildIndex);
                    if (dynamicColumn2 != null)
                    {
                        // Add and overwrite the dynamic signal source value since the user wants to override
                        // from the device.
                        signalGridView2.AddKeyValue(src.referencedInterconnect.PrimaryKey, dynamicColumn2.Name, inputName);
                    }
                }
                else
                {
                    // Too few grid rows: no cell is written, and only the key/value stored above
                    // holds the input.
                    Utils.Breakpoint();
                }
            }
            catch (Exception e)
            {
                // Errors are traced and not reported, so the caller cannot tell whether the value
                // was stored.
                Utils.Breakpoint();
                Trace.WriteException(e);
            }
        }


        /// <summary>
        /// Finds the first SOURCE grid row whose primary column text equals signalName and has ts
        /// write src.ShortName and src.LongName into it. Nothing changes when no row matches.
        /// </summary>
        public void SetSourceDefinitionOverideNameValue(frmTallySystem ts, string s, Source src, string signalName)
        {
            Utils.__LINE__(3256);
            DynamicTableGridView signalGridView = frmTallySystem.GetGridView(GridType.SOURCE);
            Utils.__LINE__(3262);
            try
            {
                Utils.__LINE__(3267);
                for (int t = 0; t < signalGridView.RowCount; t++)
                {
                    Utils.__LINE__(3273);
                    Object o;
                    // Rows with a null primary cell are skipped; the Breakpoint call does not stop
                    // the scan.
                    if ((o = signalGridView[signalGridView.PrimaryColumnIndex, t].Value) == null)
                    {
                        Utils.Breakpoint();
                        continue;
                    }
                    else
                    {
                        if (o.ToString() == signalName)
                        {
                            Utils.__LINE__(3284);

                            ts.UpdateSourceCellShortName(signalGridView, t, src.ShortName);
                            Utils.__LINE__(3288);
                            ts.UpdateSourceCellLongName(signalGridView, t, src.LongName);
                            // Only the first matching row is updated.
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are traced and swallowed; the caller gets no indication.
                Utils.Breakpoint();
                Trace.WriteException(e);
            }
        }

        //
        //  This procedure requires an existing interconnect skeleton
        //  with signal inputs, thus needs to be separated out to a
        //  topology version.
        //
        private bool ReadSignalInputValue(XmlTextReader reader, ref Exception ex, ref DynamicColumnInfo dynamicColumn, ref string inputValue)
        {
            // The SIGNALS grid is used to turn a saved target and instance into one of its dynamic
            // columns.
            DynamicTableGridView signalGridView = frmTallySystem.GetGridView(GridType.SIGNALS);
            string tag_name = "signal_input";
            try
            {
                // When the reader is not on signal_input, the node is skipped and false is
                // returned with ex unchanged.
                if (reader.Name == tag_name)
                {
                    reader.ReadStartElement(tag_name);
                    // Each Element node starts a pass that handles, in this order, an optional
                    // column_name, an optional target_id and an optional value child. The method
                    // returns true once it consumes </signal_input>.
                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // These are reset on every pass, so inputValue ends as "" for a pass
                            // that has no value element.
                            string dynamic_col_name = "";
                            string dynamic_value = "";
                            if (reader.Name == "column_name")
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    // Parses a name shaped like the deviceStr built in
                                    // SetSourceDefinitionInputCellValue,
                                    // "{Prefix}{BaseIndex}-{i}:{target}". The text between the
                                    // first '-' and the first ':' is the instance, and the rest is
                                    // the target. For example, "X2-1:RTR1[B]" gives instance 1 and
                                    // target "RTR1[B]".
                                    dynamic_col_name = reader.ReadString();
                                    string tge = null;
                                    int device_inst_index_start = dynamic_col_name.IndexOf("-");
                                    int device_inst_index_end = dynamic_col_name.IndexOf(":");
                                    // Without a ':' after the first character the name is kept as
                                    // read. A non-numeric instance throws and makes the method
                                    // return false.
                                    if (device_inst_index_end > 0)
                                    {
                                        int device_instance = Convert.ToInt32(dynamic_col_name.Substring(device_inst_index_start + 1, device_inst_index_end - device_inst_index_start - 1));
                                        tge = dynamic_col_name.Substring(device_inst_index_end + 1);
                                        DynamicColumnInfo dynamicColumn1;
                                        if ((dynamicColumn1 = signalGridView.FindDynamicColumnTarget(tge, device_instance)) != null)
                                        {
                                            dynamic_col_name = dynamicColumn1.Name;
                                        }
                                    }
                                    reader.ReadEndElement();
                                }
                                else
                                {
                                    // An empty <column_name/> has no text or end tag, so consuming
                                    // its start tag is enough.
                                    reader.ReadStartElement(reader.Name);
                                }
                            }
                            if (reader.Name == "target_id")
                            {
                                // device_instance defaults to 0 when the attribute is missing.
                                // Without a target attribute, dynamicColumn keeps the value the
                                // caller passed in.
                                int device_instance = 0;
                                string tge = null;
                                if (reader.MoveToAttribute("device_instance"))
                                {
                                    reader.ReadAttributeValue();
                                    device_instance = Convert.ToInt32(reader.Value);
                                    tge = null;
                                }
                                if (reader.MoveToAttribute("target"))
                                {
                                    reader.ReadAttributeValue();
                                    tge = reader.Value;
                                }
                                if (tge != null)
                                {
                                    DynamicColumnInfo dynamicColumn1;

                                    // Uses the column for the exact target and instance when the
                                    // grid already has it.
                                    if ((dynamicColumn1 = signalGridView.FindDynamicColumnTarget(tge, device_instance)) != null)
                                    {
                                        dynamicColumn = dynamicColumn1;
                                    }
                                    else
                                    {
                                        DynamicColumnInfo dynamicColumn2; //backup find a Dynamic Column for this target
                                        if ((dynamicColumn2 = signalGridView.FindDynamicColumnTarget(tge)) != null)
                                        {
                                            // When that instance is missing but the target has
                                            // some column, one new dynamic column is added with
                                            // the same base index and then used. The grid grows to
                                            // hold instances saved in the file.
                                            String add_name = signalGridView.AddDynamicColumn(signalGridView.DynamicColumnPrefix, tge, dynamicColumn2.BaseIndex);
                                            dynamicColumn = signalGridView.FindDynamicColumnName(add_name);
                                        }
                                        else
                                        {
                                            // No column at all for this target means the value is
                                            // dropped by the caller, which only stores it when a
                                            // column was resolved.
                                            dynamicColumn = null;
                                        }
                                    }
                                }
                                // Moves from the attribute node past the target_id element, which
                                // the save side writes with attributes only.
                                reader.Read();
                            }
                            if (reader.Name == "value")
                            {
                                if (!reader.IsEmptyElement)
                                {
                                    // ReadString takes the element's text, and ReadEndElement
                                    // consumes </value>.
                                    dynamic_value = reader.ReadString();
                                    reader.ReadEndElement();
                                }
                                else
                                {
                                    reader.ReadStartElement(reader.Name);
                                }
                            }
                            inputValue = dynamic_value;
                        }
                        else
                        {
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == tag_name)
                                {
                                    // Consumes </signal_input> so the caller's loop sees the next
                                    // sibling.
                                    reader.ReadEndElement();
                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    reader.Skip();
                }
            }
            catch (Exception e)
            {
                // The exception is handed back through ex. The caller rethrows it.
                Trace.WriteException(e);
                ex = e;
            }
            return false;
        }

        /// <summary>
        /// Reads the interconnects section. Each interconnect_entry becomes an Interconnect
        /// inserted into interconnectList's unfiltered list, and the signal_input elements after
        /// its properties become SIGNALS grid key/values. A missing section tag throws and gives
        /// false.
        /// </summary>
        private bool LoadSessionInterconnects(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            DynamicTableGridView signalGridView = frmTallySystem.GetGridView(GridType.SIGNALS);
            Interconnect entry = null;
            string tag_name = "interconnects";

            // origVal keeps the caller's FilterDADevice setting so it can be put back after
            // filtering is turned off for the load.
            bool origVal = Config.FilterDADevice;
            TableOperationResult r = TableOperationResult.NONE;
            Config.FilterDADevice = false;

            try
            {
                if (reader.Name == tag_name)
                {
                    if (!reader.IsEmptyElement)
                    {
                        // When ReadSectionSortAttributes returns true the start tag is not read
                        // here; otherwise it is consumed here.
                        if (!ReadSectionSortAttributes(reader, signalGridView, Tables.interconnectList))
                            reader.ReadStartElement(tag_name);

                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                // The start tag is consumed before dispatch. For an empty element
                                // there is nothing more to read, and the loop moves on.
                                string element_name = reader.Name;
                                Boolean bEmptyElement = reader.IsEmptyElement;
                                reader.ReadStartElement(element_name);
                                if (!bEmptyElement)
                                {
                                    switch (element_name)
                                    {
                                        // Text of column elements is read and discarded.
                                        case "column":
                                            reader.ReadString();
                                            reader.ReadEndElement();
                                            continue;
                                        case "interconnect_entry":
                                            // Every entry gets ReadOnly from the load flag. That
                                            // flag decides whether SaveSessionInterconnects writes
                                            // it back.
                                            entry = new Interconnect();
                                            entry.ReadOnly = loadFileAsReadOnly;
                                            Exception ex1 = new Exception();
                                            // ReadSignalProperties fills the entry's properties.
                                            // Its exception is rethrown into the outer catch,
                                            // which turns it into a false return.
                                            if (!ReadSignalProperties(reader, ref ex1, entry))
                                            {
                                                throw ex1;
                                            }
                                            break;
                                        default:
                                            // Unknown elements are logged with this method's name
                                            // and skipped whole.
                                            Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + element_name + ">.  Skipping...");
                                            reader.Skip();
                                            continue;
                                    }
                                    {
                                    // The insert happens after the properties are read but before
                                    // the signal inputs, so entry.PrimaryKey is available when the
                                    // inputs are stored. A CANCELLED result stops the whole load
                                    // and returns false without setting ex.
                                    r = InsertTableMethod(s, Tables.interconnectList.GetUnfilteredList(), entry, false);
                                        if (r == TableOperationResult.CANCELLED)
                                        {
                                            Config.FilterDADevice = origVal;
                                            return false;
                                        }
                                    }

                                    // Signal inputs follow the entry's properties. When the insert
                                    // was IGNORED, each signal_input is skipped whole; otherwise
                                    // each is parsed.
                                    while (reader.Name == "signal_input")
                                    {
                                        if (r != TableOperationResult.IGNORED)
                                        {
                                            string inputValue="";
                                            DynamicColumnInfo dynamicColumn = null;

                                            if (!ReadSignalInputValue(reader, ref ex, ref dynamicColumn, ref inputValue))
                                            {
                                                throw ex;
                                            }

                                            if (dynamicColumn != null)
                                            {
                                                // Stored under the entry's PrimaryKey and the column
                                                // name. SaveSessionInterconnects reads values back
                                                // with the same pair.
                                                signalGridView.AddKeyValue(entry.PrimaryKey, dynamicColumn.Name, inputValue);
                                            }
                                        }
                                        else
                                            reader.Skip();
                                    }
                                }
                            }
                            else
                            if (reader.NodeType == XmlNodeType.EndElement)
                            {
                                if (reader.Name == tag_name)
                                {
                                    reader.ReadEndElement();
                                    // The DA device filter setting is put back on every exit path:
                                    // a normal end, an empty section, an exception, and a
                                    // cancelled insert.
                                    Config.FilterDADevice = origVal;
                                    return true;
                                }
                                // End tags other than </interconnects> are consumed so the walk
                                // continues.
                                reader.ReadEndElement();
                            }
                        }
                    }
                    else
                    {
                        // An empty <interconnects/> is just read past.
                        reader.Read();
                    }
                }
                else
                {
                    // Unlike option_data, this section is required.
                    throw new Exception("Missing <" + tag_name + "> tag in XML file");
                }
                Config.FilterDADevice = origVal;
                return true;
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
                ex = e;
            }

            Config.FilterDADevice = origVal;
            return false;
        }

        /// <summary>
        /// Writes the interconnects section: sort attributes, then one interconnect_entry per saved
        /// entry, holding its name, origin, and one signal_input for every dynamic column that has
        /// a stored value.
        /// </summary>
        private void SaveSessionInterconnects(XmlTextWriter writer)
        {
            DynamicTableGridView signalGridView = frmTallySystem.GetGridView(GridType.SIGNALS);
            writer.WriteStartElement("interconnects");

            // Sort attributes go on the section start tag, where LoadSessionInterconnects looks
            // for them through ReadSectionSortAttributes.
            WriteSectionSortAttributes(writer, signalGridView, Tables.interconnectList);
            // Entries are written in unsorted list order.
            foreach (Interconnect entry in Tables.interconnectList.GetUnsortedList())
            {
                // Read-only entries, unnamed entries, and entries whose origin begins with the DA
                // device name and "::" are not saved. An entry without an origin device has a
                // null OriginName and is saved with an empty origin.
                if (entry != null && entry.ReadOnly == false && !string.IsNullOrEmpty(entry.Name) && !(entry.OriginName ?? "").StartsWith(DADeviceName + "::")) //don't save DA device objects (should be discovered)
                {
                    writer.WriteStartElement("interconnect_entry");
                    WriteXMLElementSet(writer, "name", entry.Name);
                    WriteXMLElementSet(writer, "signal_origin", entry.OriginName);
                    // Visits every dynamic column of the SIGNALS grid, starting at
                    // DynamicColumnIndex. For example, DynamicColumnIndex 6 and DynamicColumnCount
                    // 3 gives columns 6, 7 and 8.
                    for (int t = 0; t < signalGridView.DynamicColumnCount; t++)
                    {
                        Object o = signalGridView.GetValue(entry.PrimaryKey, signalGridView.Columns[signalGridView.DynamicColumnIndex + t].Name);
                        DynamicColumnInfo dynamicColInfo = signalGridView.FindDynamicColumnName(signalGridView.Columns[signalGridView.DynamicColumnIndex + t].Name);
                        // Columns without a stored value for this entry produce no signal_input.
                        if (o != null)
                        {
                            writer.WriteStartElement("signal_input");
                            // target_id records the column's Target and ChildIndex rather than its
                            // name, so loading finds or adds the column by target and instance.
                            writer.WriteStartElement("target_id");
                            writer.WriteStartAttribute("device_instance");
                            writer.WriteString(dynamicColInfo.ChildIndex.ToString());
                            writer.WriteEndAttribute();
                            writer.WriteStartAttribute("target");
                            writer.WriteString(dynamicColInfo.Target);
                            writer.WriteEndAttribute();
                            writer.WriteEndElement();
                            // The value is written as text and read back as a string by
                            // ReadSignalInputValue.
                            WriteXMLElementSet(writer, "value", o.ToString());
                            writer.WriteEndElement();
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the swr_rtr_devices section. Each device element's children fill a TopologyObject,
        /// and at &lt;/device&gt; the object is inserted into switcherRouterDeviceList unless an
        /// entry with that name already exists. For routers, the level names are also copied to the
        /// matching port device.
        /// </summary>
        private bool LoadSessionSwitcherRouterDevices(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            TopologyObject entry = null;
            string tag_name = "swr_rtr_devices";

            TableOperationResult r = TableOperationResult.NONE;

            try
            {
                if (reader.Name == tag_name)
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(tag_name);
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string element_name = reader.Name;
                                Boolean bEmptyElement = reader.IsEmptyElement;
                                // The start tag is consumed first, so the following checks see the
                                // element's content or the next node.
                                reader.ReadStartElement(element_name);
                                if (!bEmptyElement)
                                {
                                    // A device start tag begins a new entry, and its children are
                                    // handled on later passes. An empty <device/> creates no
                                    // entry.
                                    if (element_name == "device")
                                    {
                                        entry = new TopologyObject();
                                        entry.ReadOnly = loadFileAsReadOnly;
                                        continue;
                                    }

                                    // Child elements found outside a device are skipped.
                                    if (entry == null)
                                    {
                                        reader.Skip();
                                        continue;
                                    }

                                    switch (element_name)
                                    {
                                        // Each simple child's text is copied into the entry, and
                                        // its end tag is consumed.
                                        case "name":
                                            entry.Name = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "port_name":
                                            entry.PortName = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "alias_name":
                                            entry.AliasName = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "level":
                                            entry.LevelNames = reader.ReadString(); //READ ALL LEVELS (',' delimited)
                                            reader.ReadEndElement();
                                            break;
                                        case "max_inputs":
                                            entry.MaxDeviceInputs = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "max_outputs":
                                            entry.MaxDeviceOutputs = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        // Bus destinations and the tally area are kept only as
                                        // names here. The save side writes the Name of each linked
                                        // object.
                                        case "program_bus_destination":
                                            entry.ProgramBusName = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "preset_bus_destination":
                                            entry.PresetBusName = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        case "output_bus_tallyarea":
                                            entry.BusTallyAreaName = reader.ReadString();
                                            reader.ReadEndElement();
                                            break;
                                        // Optional level text, then optional input and output item
                                        // lists, each filled into entry[levelName] by
                                        // LoadSessionResourceItemIO. levelName stays "" when there
                                        // is no level element.
                                        case "resource_device":
                                            string levelName = "";
                                            if (reader.Name == "level")
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                levelName = reader.ReadString();
                                                reader.ReadEndElement();
                                            }
                                            if (reader.Name == "resource_item_input") //should only occur once
                                            {
                                                if (reader.IsEmptyElement)
                                                {
                                                    reader.Read();
                                                }
                                                else
                                                {
                                                    reader.ReadStartElement(reader.Name);
                                                    // The level's input list is passed by ref so
                                                    // LoadSessionResourceItemIO fills that list.
                                                    BindingList<ResourceItemIO> r1 = entry[levelName]._resourceItemInList;
                                                    if (!LoadSessionResourceItemIO(reader, s, loadFileAsReadOnly, ref entry, ref r1, levelName, ResourceItemType.INPUT, "resource_item_input", ref ex))
                                                    {
                                                        throw ex;
                                                    }
                                                }
                                            }
                                            if (reader.Name == "resource_item_output")
                                            {
                                                if (reader.IsEmptyElement)
                                                {
                                                    reader.Read();
                                                }
                                                else
                                                {
                                                    reader.ReadStartElement(reader.Name);
                                                    // The level's output list is filled the same way as
                                                    // the input list above.
                                                    BindingList<ResourceItemIO> r1 = entry[levelName]._resourceItemOutList;
                                                    if (!LoadSessionResourceItemIO(reader, s, loadFileAsReadOnly, ref entry, ref r1, levelName, ResourceItemType.OUTPUT, "resource_item_output", ref ex))
                                                    {
                                                        throw ex;
                                                    }
                                                }
                                            }

                                            break;
                                        default:
                                            // Unknown children of a device are logged and skipped.
                                            Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + element_name + ">.  Skipping...");
                                            reader.Skip();
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                if (reader.NodeType == XmlNodeType.EndElement)
                                {
                                    if (reader.Name == "device")
                                    {
                                        if (entry != null)
                                        {
                                            // A device whose name is already in the table is not
                                            // inserted again. The router level update below still
                                            // runs for it.
                                            if(Tables.GetSwitcherRouterEntry(entry.Name) == null)
                                            {
                                                r = InsertTableMethod(s, Tables.switcherRouterDeviceList.GetUnfilteredList(), entry, false);
                                            }
                                            // A cancelled insert stops the load and returns false
                                            // without setting ex.
                                            if (r == TableOperationResult.CANCELLED)
                                                return false;
                                            // Copies the comma-delimited level names to the first
                                            // router port device with the same name.
                                            if (entry.GetDeviceType() == PortDeviceType.ROUTER) //populate router level data for PortGridView
                                            {
                                                for (int i = 0; i < PortDeviceList.rtrPortDeviceList.GetUnfilteredList().Count; i++)
                                                {
                                                    PortDevice rtrPort = PortDeviceList.rtrPortDeviceList.GetUnfilteredList()[i];
                                                    if (rtrPort.Name == entry.Name)
                                                    {
                                                        rtrPort.RouterLevel = entry.LevelNames;
                                                        break;
                                                    }
                                                }
                                            }
                                            // Cleared so child elements after this device but
                                            // before the next device start are skipped.
                                            entry = null;
                                        }
                                    }
                                    else if (reader.Name == tag_name)
                                    {
                                        reader.ReadEndElement();
                                        return true;
                                    }
                                    // The device end tag and any other end tag are consumed here.
                                    reader.ReadEndElement();
                                }
                            }
                        }
                    }
                    else
                    {
                        reader.Read();
                    }
                }
                else
                {
                    // This section is required, so a missing tag gives false.
                    throw new Exception("Missing <" + tag_name + "> tag in XML file");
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
        /// Writes one device element per entry that is not read-only, has a name, and is not named
        /// DADeviceName. Resource items are not written here; SaveSessionResourceItems puts them in
        /// their own section.
        /// </summary>
        private void SaveSessionSwitcherRouterDevices(XmlTextWriter writer)
        {
            writer.WriteStartElement("swr_rtr_devices");
            foreach (TopologyObject entry in Tables.switcherRouterDeviceList)
            {
                if (entry != null && entry.ReadOnly == false && !string.IsNullOrEmpty(entry.Name) && entry.Name != DADeviceName) //don't save DA device objects (should be discovered)
                {
                    writer.WriteStartElement("device");
                    WriteXMLElementSet(writer, "name", entry.Name);
                    WriteXMLElementSet(writer, "port_name", entry.PortName);
                    WriteXMLElementSet(writer, "alias_name", entry.AliasName);
                    WriteXMLElementSet(writer, "level", entry.LevelNames);
                    WriteXMLElementSet(writer, "max_inputs", entry.MaxDeviceInputs);
                    WriteXMLElementSet(writer, "max_outputs", entry.MaxDeviceOutputs);
                    // Each bus link is written only when set, as the linked object's Name.
                    if (entry.DefaultProgramBusDestination != null)
                    {
                        WriteXMLElementSet(writer, "program_bus_destination", entry.DefaultProgramBusDestination.Name);
                    }
                    if (entry.DefaultPresetBusDestination != null)
                    {
                        WriteXMLElementSet(writer, "preset_bus_destination", entry.DefaultPresetBusDestination.Name);
                    }
                    if (entry.OutputBusTallyArea != null)
                    {
                        WriteXMLElementSet(writer, "output_bus_tallyarea", entry.OutputBusTallyArea.Name);
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the resource_device_items section: one resource_device per level of each saved
        /// device. Each carries device and level attributes, sort attributes, name and level
        /// elements, and the input and output item lists. Read-only devices are included here,
        /// unlike in SaveSessionSwitcherRouterDevices.
        /// </summary>
        private void SaveSessionResourceItems(XmlTextWriter writer)
        {
            DynamicTableGridView signalGridView = frmTallySystem.GetGridView(GridType.RESOURCE_IO_ITEMS);
            writer.WriteStartElement("resource_device_items");
            foreach (TopologyObject entry in Tables.switcherRouterDeviceList)
            {
                if (entry != null  && !string.IsNullOrEmpty(entry.Name) && entry.Name != DADeviceName) //don't save DA device objects (should be discovered)
                {
                    if (entry.Levels.Count > 0)
                    {
                        // A device with two levels gives two resource_device elements with the
                        // same device attribute.
                        foreach (string level in entry.Levels.GetLevels())
                        {
                            writer.WriteStartElement("resource_device");
                            writer.WriteAttributeString("device", entry.Name);
                            writer.WriteAttributeString("level", level);
                            WriteResourceIOSortAttributes(writer, signalGridView, entry[level]._resourceItemInList, entry[level]._resourceItemOutList);
                            WriteXMLElementSet(writer, "name", entry.Name);
                            WriteXMLElementSet(writer, "level", level);
                            SaveSessionResourceItemIO(writer, entry[level]._resourceItemInList, "input_items");
                            SaveSessionResourceItemIO(writer, entry[level]._resourceItemOutList, "output_items");
                            writer.WriteEndElement();
                        }
                    }
                    else //An exception is when there is no level allocated.  Then we fall back to a empty level and process it.
                    {
                        /*
                         * What if there are no levels?  This occurs with some hardware.
                         */
                        writer.WriteStartElement("resource_device");
                        // Without levels, the first resource device's lists are written and both
                        // the level attribute and level element are left out. On load this gives a
                        // null level attribute and an empty levelName.
                        writer.WriteAttributeString("device", entry.Name);
                        WriteResourceIOSortAttributes(writer, signalGridView, entry._swrResourceDevices[0]._resourceItemInList, entry._swrResourceDevices[0]._resourceItemOutList);
                        WriteXMLElementSet(writer, "name", entry.Name);
                        SaveSessionResourceItemIO(writer, entry._swrResourceDevices[0]._resourceItemInList, "input_items");
                        SaveSessionResourceItemIO(writer, entry._swrResourceDevices[0]._resourceItemOutList, "output_items");
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads resource_device_items and matches each resource_device by name to a device already
        /// in Tables.switcherRouterDeviceList, filling that level's input and output lists. Items
        /// for devices or levels not in the table are not loaded, so the device section must be
        /// read first.
        /// </summary>
        private bool LoadSessionResourceItems(XmlTextReader reader, string s, bool loadFileAsReadOnly, ref Exception ex)
        {
            TopologyObject entry = null;
            string tag_name = "resource_device_items";
            DynamicTableGridView signalGridView = frmTallySystem.GetGridView(GridType.RESOURCE_IO_ITEMS);
            try
            {
                if (reader.Name == tag_name)
                {
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement(tag_name);
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string element_name = reader.Name;
                                Boolean bEmptyElement = reader.IsEmptyElement;
                                if (element_name == "resource_device")
                                {
                                    // Sort attributes are applied only when the device and level
                                    // exist. ReadResourceIOSortAttributes consumes the start tag
                                    // when it returns true; every other path consumes it here.
                                    string device_attr = reader.GetAttribute("device");
                                    string level_attr = reader.GetAttribute("level");
                                    if (!string.IsNullOrEmpty(device_attr))
                                    {
                                        TopologyObject swrDevice;
                                        if ((swrDevice = Tables.GetSwitcherRouterEntry(device_attr)) != null)
                                        {
                                            if (swrDevice[level_attr] != null)
                                            {
                                                if (!ReadResourceIOSortAttributes(reader, signalGridView, swrDevice[level_attr]._resourceItemInList, swrDevice[level_attr]._resourceItemOutList))
                                                    reader.ReadStartElement(element_name);
                                            }
                                            else
                                            {
                                                reader.ReadStartElement(element_name);
                                            }
                                        }
                                        else
                                        {
                                            reader.ReadStartElement(element_name);
                                        }
                                    }
                                    else
                                    {
                                        reader.ReadStartElement(element_name);
                                    }
                                }
                                if (!bEmptyElement)
                                {
                                    if (element_name == "resource_device")
                                    {
                                        string device_name="";
                                        string levelName = "";
                                        // entry is looked up again from the name element.
                                        // levelName stays "" when there is no level element, which
                                        // matches the no-level case of SaveSessionResourceItems.
                                        entry = null;
                                        if (reader.Name == "name")
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            device_name = reader.ReadString();
                                            reader.ReadEndElement();

                                            entry = Tables.GetSwitcherRouterEntry(device_name);
                                        }
                                        if (reader.Name == "level")
                                        {
                                            reader.ReadStartElement(reader.Name);
                                            levelName = reader.ReadString();
                                            reader.ReadEndElement();
                                        }
                                        if (reader.Name == "input_items")
                                        {
                                            if (reader.IsEmptyElement)
                                            {
                                                reader.Read();
                                            }
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                // The list's start tag is always consumed, but items
                                                // are loaded only when both the device and its level
                                                // exist.
                                                if (entry != null && entry[levelName] != null)
                                                {
                                                    BindingList<ResourceItemIO> sd = entry[levelName]._resourceItemInList;
                                                    if (!LoadSessionResourceItemIO(reader, s, loadFileAsReadOnly, ref entry, ref sd, levelName, ResourceItemType.INPUT, "input_items", ref ex))
                                                    {
                                                        throw ex;
                                                    }
                                                }
                                            }
                                        }
                                        if (reader.Name == "output_items")
                                        {
                                            if (reader.IsEmptyElement)
                                            {
                                                reader.Read();
                                            }
                                            else
                                            {
                                                reader.ReadStartElement(reader.Name);
                                                // Output items follow the same rule as the input
                                                // items above.
                                                if (entry != null && entry[levelName] != null)
                                                {
                                                    BindingList<ResourceItemIO> sd = entry[levelName]._resourceItemOutList;
                                                    if (!LoadSessionResourceItemIO(reader, s, loadFileAsReadOnly, ref entry, ref sd, levelName, ResourceItemType.OUTPUT, "output_items", ref ex))
                                                    {
                                                        throw ex;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Elements other than resource_device are logged and
                                        // skipped whole.
                                        Trace.Write1(new StackFrame(0, true).GetMethod().Name + ": Unrecognized element <" + element_name + ">.  Skipping...");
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
                                if (reader.NodeType == XmlNodeType.EndElement)
                                {
                                    if (reader.Name == tag_name)
                                    {
                                        reader.ReadEndElement();
                                        return true;
                                    }
                                    // End tags other than the section's own are consumed so the
                                    // walk continues.
                                    reader.ReadEndElement();
                                }
                            }
                        }
                    }
                    else
                    {
                        reader.Read();
                    }
                }
                else
                {
                    // This section is also required; a missing tag gives false with ex set.
                    throw new Exception("Missing <" + tag_name + "> tag in XML file");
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

    }
}
