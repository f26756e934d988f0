/*
 * Merges router configuration import entries into the console's resource lists and its Source and
 * Destination grids. ProcessRouterImportItem takes one imported router input or output and moves
 * itself onto the UI thread with BeginInvoke when needed. It records the item in the level's
 * resource list through a Session, then either matches it to an existing grid row or creates a new
 * entry through AddSource or AddDestination. Router names are copied onto sources by
 * ApplyImportedNameOverrides, which keeps any name marked as edited at the console and marks the
 * names it writes as router-set. Paths that key a row or add an entry call SetModifiedSession, and
 * the resource tree is refreshed after each item that completes without an exception.
 */
using System;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        public void ProcessRouterImportItem(TopologyObject device, TELDEVIAConfigRead.TeldeviaRtrCfgImportIO ioitem, bool isInput)
        {
            // Import items can arrive off the UI thread, so the else branch re-posts the same call
            // with BeginInvoke and all grid and table work below runs on the thread that owns the
            // form. BeginInvoke returns at once, so the caller does not wait for the item to be
            // merged.
            if (!this.InvokeRequired)
            {
                try
                {
                    string levelName = ioitem.level_name;

                    SortableBindingList<ResourceItemIO> resOutList = isInput ? null : device[levelName]._resourceItemOutList;
                    SortableBindingList<ResourceItemIO> resInList = isInput ? device[levelName]._resourceItemInList : null;

                    // A fresh resource item for the device's level carries the router's names; it
                    // is handed to the session's switcher list update and used as the source of
                    // names copied onto grid sources below.
                    ResourceItemIO input = new ResourceItemIO(device[levelName]);
                    // The source name is built from the raw import fields, so it does not depend
                    // on the name flags set on the item below.
                    string srcName = GenerateSourceName(device.Name, input, ioitem);

                    input.Name = ioitem.id_name;
                    // optional modified names
                    if (input.LongNameModified != Modifier.CONSOLE)
                    {
                        input.LongName = ioitem.long_name;
                        // Marking a field ROUTER lets later merges tell router-set names from
                        // names edited at the console, which are left as they are.
                        input.LongNameModified = Modifier.ROUTER;
                    }
                    if (input.ShortNameModified != Modifier.CONSOLE)
                    {
                        input.ShortName = ioitem.short_name;
                        input.ShortNameModified = Modifier.ROUTER;
                    }
                    if (input.AliasNameModified != Modifier.CONSOLE)
                    {
                        input.SourceAlias = ioitem.alias_name;
                        input.AliasNameModified = Modifier.ROUTER;
                    }
                    input.IOType = isInput ? ResourceItemType.INPUT : ResourceItemType.OUTPUT;
                    string detailString = "";

                    // A new Session is built and set up for each item, and isInput decides whether
                    // the item goes into the switcher's input list or its output list.
                    Session session = new Session(mainFormControl);
                    session.SetupSession();
                    if (isInput)
                    {
                        session.SessionTablesSwitcherResourceInputListUpdate(detailString, input.ResourceDevice, input, true);
                    }
                    else
                    {
                        session.SessionTablesSwitcherResourceOutputListUpdate(detailString, input.ResourceDevice, input, true);
                    }
                    if (isInput)
                    {
                        // For an input, every dynamic column of the Source grid is examined, but
                        // only columns whose target is this device and level take part in the
                        // matching.
                        DynamicTableGridView targetGridView = GetGridView(GridType.SOURCE);
                        // The grid is pointed at the sources' ID and name key tables before any
                        // row is read or keyed below.
                        targetGridView.primaryKeyHashTable = mainFormControl.uniqueIDPKTables.sources;
                        targetGridView.nameKeyHashTable = mainFormControl.namePKTables.sources;
                        // Column values given since the grid was last painted (an earlier import
                        // while another table is shown) are written to its cells first, as OnPaint
                        // writes them, so the rows below show them.
                        targetGridView.UpdateCellValuesForDynamicColumns();

                        for (int dynCol = targetGridView.DynamicColumnIndex; dynCol < targetGridView.ColumnCount; dynCol++)
                        {
                            string devTargetName;
                            // find the device/target's column in the Source grid
                            DynamicColumnInfo dest = targetGridView.FindDynamicColumnName(targetGridView.Columns[dynCol].Name);
                            // The column target compared below is the device name alone, or the
                            // device name with the level in brackets; device "RTR1" with level
                            // "VID" gives "RTR1[VID]". It must equal dest.Target exactly for the
                            // column to be used.
                            if (string.IsNullOrEmpty(ioitem.level_name))
                            {
                                devTargetName = device.Name;
                                Utils.MakeDynamicColumnName(targetGridView.DynamicColumnPrefix, 0, 0, devTargetName);
                            }
                            else
                            {
                                devTargetName = device.Name + "[" + ioitem.level_name + "]";
                                Utils.MakeDynamicColumnName(targetGridView.DynamicColumnPrefix, 0, 0, devTargetName);
                            }
                            Utils.WriteDebugOutput35(string.Format("{0}: ColTarget={1} devTargetName={2} ", dynCol, dest.Target, devTargetName), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__());
                            // Columns of other devices or levels are skipped, so this input is
                            // matched or added once for each column that targets this device and
                            // level.
                            if (dest.Target == devTargetName) // src grid
                            {
                                Utils.WriteDebugOutput35(string.Format("found "), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__(), false);
                                // source def found - find the row, then set, otherwise the user will see unnecessary row creations
                                int row;
                                // Rows are searched in order and the first row that passes either
                                // test wins: its cell in this column already holds the router id
                                // name, or its primary column equals srcName.
                                for (row = 0; row < targetGridView.RowCount; row++)
                                {

                                    object cell = targetGridView[dynCol, row].Value;
                                    Utils.WriteDebugOutput35(string.Format("givenInp={0} dynColoVal={1} ", input.Name, cell != null ? cell.ToString() : "(null cell)"), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__());
                                    cell = targetGridView[targetGridView.PrimaryColumnIndex, row].Value;
                                    Utils.WriteDebugOutput35(string.Format("srcName={0} rowName={1}  ", srcName, cell != null ? cell.ToString() : "(null cell)"), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__());
                                    if (targetGridView[dynCol, row].Value != null && targetGridView[dynCol, row].Value.ToString() == input.Name)
                                    {
                                        // Tables.sourceList is indexed with the grid row number,
                                        // so this relies on the grid rows and the source list
                                        // being in the same order.
                                        this.ApplyImportedNameOverrides(Tables.sourceList[row], input);
                                        SetModifiedSession(true, false);
                                        Utils.WriteDebugOutput35(string.Format("(input found in dynamic column, name overrides assigned to this row)"), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__(), false);
                                        break;
                                        
                                    }
                                    else if (targetGridView[targetGridView.PrimaryColumnIndex, row].Value != null && srcName == targetGridView[targetGridView.PrimaryColumnIndex, row].Value.ToString())
                                    {
                                        Utils.WriteDebugOutput35(string.Format("(input override matches src def, assign input {0} to column {1}", ioitem.id_name, dest.Name), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__(), false);
                                        // The row is known by name but not yet tied to this input,
                                        // so the router id name is written into this column under
                                        // the source's primary key. The lookup uses srcName, the
                                        // same value the primary column held.
                                        Source srcTarget = Tables.GetSourceEntry(srcName);
                                        targetGridView.AddKeyValue(srcTarget.PrimaryKey, dest.Name, ioitem.id_name);
                                        this.ApplyImportedNameOverrides(Tables.sourceList[row], input);
                                        SetModifiedSession(true, false);
                                        break;
                                    }
                                }
                                // row equals RowCount only when the loop ended without a break,
                                // meaning no row matched; with an empty grid this holds at once.
                                if (row == targetGridView.RowCount)
                                {
                                    // no matches so create new one.
                                    Utils.WriteDebugOutput35(string.Format("no matches for this input add source {0} for input {1}[{2}] ", srcName, ioitem.id_name, ioitem.level_name), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__());

                                    // The new source is keyed in the matched column. It is then
                                    // fetched again by name so the router names can be copied,
                                    // because AddSource sets only the name. If the add was
                                    // cancelled or re-posted, the lookup finds nothing and the
                                    // names are not copied.
                                    mainFormControl.AddSource("", dest, srcName, ioitem.id_name, ioitem.level_name);
                                    Source addedInput;
                                    if ((addedInput = Tables.GetSourceEntry(srcName)) != null)
                                    {
                                        this.ApplyImportedNameOverrides(addedInput, input);
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        DynamicTableGridView targetGridView = GetGridView(GridType.DESTINATION);
                        // The Destination grid is given the destinations key tables here.
                        targetGridView.primaryKeyHashTable = mainFormControl.uniqueIDPKTables.destinations;
                        targetGridView.nameKeyHashTable = mainFormControl.namePKTables.destinations;

                        // Destinations are matched on the device column and the device I/O column
                        // of the Destination grid.
                        int destDevColumnIndex = DestDeviceOutputColumn.Index;
                        int destDevIOColumnIndex = DestDeviceOutputIOColumn.Index;

                        string dtDevice = input.ResourceDevice.ToString();
                        string dtName = input.Name;

                        string devOutName = device.Name;
                        string devIOTarget = ioitem.id_name;
                        // With a level the device column is compared against "device Level level",
                        // e.g. "RTR1 Level 2"; without one, against the device name alone.
                        if (!string.IsNullOrEmpty(ioitem.level_name))
                        {
                            devOutName = device.Name + " Level " + ioitem.level_name;
                        }
                        else
                        {
                            devOutName = device.Name;
                        }
                        Utils.WriteDebugOutput36(string.Format("{0} Destinations in editor: ", targetGridView.RowCount), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__(), true);
                        int row;
                        // A row matches only when its device cell equals devOutName and its I/O
                        // cell equals the router id name; rows with either cell null are passed
                        // over.
                        for (row = 0; row < targetGridView.RowCount; row++)
                        {
                            if (targetGridView[destDevColumnIndex, row].Value != null && targetGridView[destDevIOColumnIndex, row].Value != null)
                            {
                                Utils.WriteDebugOutput36(string.Format("{0}:dev={1},{2}:I/O={3},{4} ", row, targetGridView[destDevColumnIndex, row].Value.ToString(), devOutName, targetGridView[destDevIOColumnIndex, row].Value.ToString(), devIOTarget), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__(), false);
                                if (targetGridView[destDevColumnIndex, row].Value.ToString() == devOutName && targetGridView[destDevIOColumnIndex, row].Value.ToString() == devIOTarget)
                                {
                                    Utils.WriteDebugOutput36(string.Format("Found! "), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__());
                                    break;
                                }
                            }
                        }
                        // An existing matching destination is left unchanged; only a missing one
                        // is created.
                        if (row == targetGridView.RowCount) // no destination def found
                        {
                            // no matches so create new one.
                            Utils.WriteDebugOutput36(string.Format("no matches for this input - add dsst {0} for input {1}[{2}] ", srcName, ioitem.id_name, ioitem.level_name), Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__());
                            string newSrcName;
                            mainFormControl.AddDestination(out newSrcName, device.Name, ioitem.id_name, ioitem.level_name, ioitem.long_name, ioitem.short_name);
                        }

                    }
                    // The tree is refreshed for inputs and outputs alike once the grid work for
                    // the item is done.
                    this.UpdateResourceInOutTree();

                }
                catch (Exception e)
                {
                    // Any exception while merging this item is logged with its message and ends
                    // the work for this item only, skipping the tree refresh above.
                    Utils.WriteDebugOutput36("Exception " + e.Message, Utils.__FUNCTION__("ProcessRouterImportItem"), Utils.__LINE__());
                    Utils.Breakpoint();
                }
            }
            else
            {
                this.BeginInvoke(new ProcessRouterImportItemDelegate(ProcessRouterImportItem), new object[] { device, ioitem, isInput });

            }
        }

        /// <summary>
        /// True when the router supplied a long or short name; the alias name is not considered.
        /// </summary>
        bool ImportIOHasOverrides(TELDEVIAConfigRead.TeldeviaRtrCfgImportIO ioitem)
        {
            return !string.IsNullOrEmpty(ioitem.long_name) || !string.IsNullOrEmpty(ioitem.short_name);

        }
        /// <summary>
        /// Picks the first non-empty of the long name and the short name. Otherwise it joins the
        /// device name and id name with no separator, so device "RTR1" and id "12" give "RTR112".
        /// The result names new sources and is compared with the Source grid's primary column.
        /// </summary>
        string GenerateSourceName(string deviceName, ResourceItemIO item, TELDEVIAConfigRead.TeldeviaRtrCfgImportIO ioitem)
        {
            string ret = "";
            if (!string.IsNullOrEmpty(ioitem.long_name))
            {
                ret += ioitem.long_name;
            }
            else if (!string.IsNullOrEmpty(ioitem.short_name))
            {
                ret += ioitem.short_name;
            }
            else
            {
                ret += deviceName + ioitem.id_name;
            }
            return ret;
        }

        /// <summary>
        /// Copies the long, short and alias names from the imported item onto a source, each only
        /// when the imported value is non-empty and the source's field is not marked CONSOLE, and
        /// marks each copied field ROUTER. An empty router name therefore never clears a name, and
        /// a console edit survives a re-import.
        /// </summary>
        void ApplyImportedNameOverrides(Source source, ResourceItemIO item)
        {
            Utils.WriteDebugOutput35(String.Format(""), Utils.__FUNCTION__("ApplyImportedNameOverrides"), Utils.__LINE__(), true);
            if (!string.IsNullOrEmpty(item.LongName) && source.LongNameModified != Modifier.CONSOLE)
            {
                Utils.WriteDebugOutput35(String.Format(""), Utils.__FUNCTION__("ApplyImportedNameOverrides"), Utils.__LINE__(), true);
                source.LongName = item.LongName;
                source.LongNameModified = Modifier.ROUTER;

            }
            if (!string.IsNullOrEmpty(item.ShortName) && source.ShortNameModified != Modifier.CONSOLE)
            {
                Utils.WriteDebugOutput35(String.Format(""), Utils.__FUNCTION__("ApplyImportedNameOverrides"), Utils.__LINE__(), true);
                source.ShortName = item.ShortName;
                source.ShortNameModified = Modifier.ROUTER;

            }
            if (!string.IsNullOrEmpty(item.SourceAlias) && source.AliasNameModified != Modifier.CONSOLE)
            {
                Utils.WriteDebugOutput35(String.Format(""), Utils.__FUNCTION__("ApplyImportedNameOverrides"), Utils.__LINE__(), true);
                source.SourceAlias = item.SourceAlias;
                source.AliasNameModified = Modifier.ROUTER;

            }
        }



        /// <summary>
        /// Creates a source named sourceName and keys it with the router id name in the column
        /// given by dci. When a matching Signals column exists, the source's interconnect is also
        /// keyed there. Like the import method, it re-posts itself with BeginInvoke when called off
        /// the UI thread.
        /// </summary>
        public void AddSource(string s, DynamicColumnInfo dci, string sourceName, string idName, string levelName)
        {
            if (!this.InvokeRequired)
            {
                try
                {

                    // construct source objects supporting both destination control channels and output signal processors
                    DynamicTableGridView srcGridView = GetGridView(GridType.SOURCE);
                    DynamicTableGridView signalsGridView = GetGridView(GridType.SIGNALS);

                    Source src = new Source();

                    src.Name = sourceName;
                    // Both calls run before the session update, so the source already has its
                    // signals and output controls when it enters the source list.
                    mainFormControl.AddInternalDAResourceDevice();
                    mainFormControl.CreateSourceSignalsAndOutputControls(src);

                    Session session = new Session(mainFormControl);
                    session.SetupSession();
                    int row;
                    // A cancelled table update returns before any key is written or the session is
                    // marked modified; otherwise row receives the position reported by the update.
                    if (session.SessionTablesSourceListUpdate(s, src, out row, false) == TableOperationResult.CANCELLED)
                        return;
                    // ignore the dci unique ID and make a source reference
                    string srcDefIDName = idName;
                    // This stored id name is what ProcessRouterImportItem's row search compares
                    // against, so a later import of the same input finds this row instead of
                    // adding another.
                    srcGridView.AddKeyValue(src.PrimaryKey, dci.Name, srcDefIDName);
                    object dbg1 = mainFormControl.GetSourceCell(0, TSI_SYSTEMS_TAB);
                    Utils.WriteDebugOutput34(string.Format("pkey={0} dci={1} colv={2},{3},{4},{5} src={6} col={7},{8} row={9} 1stSrc={10},{11},{12} ",
                        src.PrimaryKey, dci.Name, srcDefIDName,
                        srcGridView[dci.ColumnIndex, row - 1].Value, srcGridView.GetValue(src.PrimaryKey, dci.Name),
                        gridViewList[1].Rows[row - 1].Cells[dci.ColumnIndex].Value,
                        sourceName, srcGridView.PrimaryColumnIndex, dci.ColumnIndex, row - 1,
                        srcGridView[TSI_SYSTEMS_TAB, 0].Value, gridViewList[1].Rows[0].Cells[TSI_SYSTEMS_TAB].Value,
                        dbg1 != null ? dbg1.ToString() : "(value is null)"), Utils.__FUNCTION__("AddSource"), Utils.__LINE__());
                    // search for the "Signals" column that matches the destination grid's DC Target
                    // ie. Destination grid's DC101:1, so find the signal group that is assigned to DC101:1
                    DynamicColumnInfo signalGroup = signalsGridView.FindDynamicColumnTarget(dci.Target, dci.ChildIndex);
                    // Without a Signals column for the same target and child index, no
                    // signal-group key is written for the source.
                    if (signalGroup != null)
                    {
                        signalsGridView.AddKeyValue(src.referencedInterconnect.PrimaryKey, signalGroup.Name, srcDefIDName);
                    }
                    SetModifiedSession(true, false);
                }
                catch (Exception)
                {
                    // Any failure ends the add without marking the session modified.
                    Utils.Breakpoint();
                }
            }
            else
            {
                this.BeginInvoke(new AddSourceDelegate(AddSource), new object[] { s, dci, sourceName, idName, levelName });
            }
        }
        public void AssignDestName(string dstDefName)
        {

        }
        /// <summary>
        /// dstDefName is set first, as an out parameter must be, so every return path, including
        /// the cancel and the BeginInvoke branch, hands back at least an empty string.
        /// </summary>
        public void AddDestination(out string dstDefName, string deviceName, string idName, string levelName, string long_name, string short_name)
        {
            dstDefName = "";
            if (!this.InvokeRequired)
            {
                try
                {

                    DynamicTableGridView destGridView = GetGridView(GridType.DESTINATION);
                    Destination dst = new Destination();


                    // DeviceOutput keeps the definition name "device::id[level]", e.g.
                    // "RTR1::5[V]". Name is then replaced by the long name, else the short name,
                    // else "RTR1-5-Level-V".
                    dstDefName = dst.DeviceOutput = dst.Name = string.Format("{0}::{1}[{2}]", deviceName, idName, levelName);
                    if (!string.IsNullOrEmpty(long_name))
                        dst.Name = long_name;
                    else if (!string.IsNullOrEmpty(short_name))
                        dst.Name = short_name;
                    else
                        dst.Name = string.Format("{0}-{1}-Level-{2}", deviceName, idName, levelName);

                    Session session = new Session(mainFormControl);
                    session.SetupSession();
                    int row;
                    // On cancel the method returns with dstDefName already set but the session not
                    // marked modified.
                    if (session.SessionTablesDestinationListUpdate("", dst, out row, false) == TableOperationResult.CANCELLED)
                        return;

                    SetModifiedSession(true, false);
                }
                catch (Exception)
                {
                    Utils.Breakpoint();
                }
            }
            else
            {
                // Off the UI thread the call is re-posted, and the name produced there is
                // discarded, so the caller gets an empty dstDefName.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    string invokedDefName;
                    AddDestination(out invokedDefName, deviceName, idName, levelName, long_name, short_name);
                }));
            }


        }

        /// <summary>
        /// Reads one cell of the second grid in gridViewList by row and column; a row or column out
        /// of range throws.
        /// </summary>
        public object GetSourceCell(int row, int column)
        {
            return gridViewList[1].Rows[row].Cells[column].Value;
        }

        private void routerInputSizeValueChanged(object sender, EventArgs e)
        {

        }

        private void routerOutputSizeValueChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Releases the designer's component container only on an explicit dispose, not from a
        /// finalizer, then lets Form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
