/*
 * Keeps the signal grid and the source grid in step with the TSI configuration, destinations,
 * control expressions and a DA router device whose name is Session.DADeviceName. An edit to a
 * signal cell is validated, then its TSI configuration is pushed, replaced or removed, and used IO
 * names may be added to the resource trees. Source rows drive the DA device: adding sources
 * creates the device when no entry exists and rebuilds the signals whose origins carry the
 * device-name-plus-"::" prefix. Removing the last source deletes the device entry and the shared
 * copy expression. Tables, Session and the Config flags are the shared state that every handler
 * reads and changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /*----------------SIGNALS-------------------*/
        private void signalGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The handler takes one of three branches: the primary (name) column, the origin
            // device or IO column, or a dynamic TSI category column. result stays null whenever no
            // branch validated, and the check at the end relies on that.
            string devname = "", iodir = "", ionumber = "", ionew = "";
            ValidationResult result = null;
            // A negative row index, such as one from a header cell, is ignored entirely, so the
            // session is not marked modified either.
            if (e.RowIndex >= 0)
            {
                if (e.ColumnIndex == signalGridView.PrimaryColumnIndex)
                {
                    //If they edited the name column
                    if (signalGridView.OriginalValue != null && signalGridView.OriginalValue.ToString() != "")//If original value wasn't empty
                    {
                        // A rename from a non-empty name to a non-empty name pushes the new
                        // configuration first and only then removes the old one, and only if the
                        // row validates. An invalid rename leaves the old TSI entry in place.
                        if (signalGridView[e.ColumnIndex, e.RowIndex].Value != null && signalGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                        {
                            //if new value in the cell isn't empty
                            result = signalGridView_PassiveValidation(sender, e.RowIndex);
                            if (result.IsValid)
                            {
                                // This stub carries only the old name, which is enough to identify
                                // the entry to remove. For example, a rename from CAM1 to CAM2
                                // pushes the config for CAM2 and then removes a stub named CAM1.
                                Interconnect replaceConfig = new Interconnect();
                                replaceConfig.Name = signalGridView.OriginalValue.ToString();
                                UpdateTSIConfiguration(Tables.interconnectList[e.RowIndex]);
                                RemoveTSIConfiguration(replaceConfig);
                            }
                        }
                        else//If name was cleared
                        {
                            //erase TSI config
                            Interconnect eraseConfig = new Interconnect();
                            // Clearing a name removes the old configuration without validating.
                            // result stays null, so the row is still validated at the end.
                            eraseConfig.Name = signalGridView.OriginalValue.ToString();
                            RemoveTSIConfiguration(eraseConfig);
                        }
                    }
                    else//original value was empty
                    {
                        // A first-time name is only pushed when the row validates. Nothing needs
                        // removing because no earlier name existed.
                        result = signalGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            UpdateTSIConfiguration(Tables.interconnectList[e.RowIndex]);
                        }
                    }
                    // The tree refresh runs for every name-column edit, whether or not validation
                    // passed.
                    UpdateTreeListSignalNames();
                }
                else if (e.ColumnIndex == SignalOriginDeviceColumn.Index || e.ColumnIndex == SignalOriginIOColumn.Index)//If origin deviceoutput was changed or the IO was changed
                {
                    // Both origin cells must be non-empty. Otherwise this branch does nothing and
                    // only the validation at the end runs.
                    if (signalGridView[SignalOriginDeviceColumn.Index, e.RowIndex].Value != null &&
                       signalGridView[SignalOriginIOColumn.Index, e.RowIndex].Value != null &&
                       signalGridView[SignalOriginDeviceColumn.Index, e.RowIndex].Value.ToString() != "" &&
                       signalGridView[SignalOriginIOColumn.Index, e.RowIndex].Value.ToString() != "")
                    {
                        //Validate IOName
                        Utils.ReadSwitcherRouterName(Tables.interconnectList[e.RowIndex].OriginName, ref devname, ref iodir, ref ionumber);
                        // devname, iodir and ionumber were parsed from the row's OriginName above,
                        // so the checks below use the interconnect's stored origin rather than the
                        // raw cell text.
                        IONameCheck ioCheck = new IONameCheck();
                        // Only an edit to the IO column is normalised. ionew replaces the cell
                        // text only when ValidDeviceOutput returns true.
                        if (e.ColumnIndex == SignalOriginIOColumn.Index)
                        {
                            if (ioCheck.ValidDeviceOutput(devname, Tables.interconnectList[e.RowIndex].AvailableDeviceIO, ref ionew))
                            {
                                signalGridView[SignalOriginIOColumn.Index, e.RowIndex].Value = ionew;
                            }
                        }
                        if (Config.AddDefaultIONameWhenUsed)
                        {
                            // The destination name joins the trimmed IO with "_on_" and the device
                            // cell, which is not trimmed. For example, IO " OUT3" on device RTR1
                            // gives "OUT3_on_RTR1".
                            string s = signalGridView[SignalOriginIOColumn.Index, e.RowIndex].Value.ToString().Trim();
                            string tempConnName = s + "_on_" + signalGridView[SignalOriginDeviceColumn.Index, e.RowIndex].Value.ToString();
                            Destination foundDestination = Tables.GetDestinationEntry(tempConnName);
                            // An existing destination with that name is reused, so repeated edits
                            // never create duplicates. In both cases its DeviceOutput is pointed
                            // at this signal's origin.
                            if (foundDestination == null)
                            {
                                Destination newDestination = new Destination();
                                newDestination.Name = tempConnName;
                                Tables.Add(Tables.destList, newDestination);
                                foundDestination = newDestination;
                            }
                            foundDestination.DeviceOutput = Tables.interconnectList[e.RowIndex].OriginName;
                            UpdateTreeListDestinationNames();
                            // The output tree only gains a node when AddToResourceOutputItem
                            // returns true. The iodir parsed from the origin selects the IO group
                            // through the topology object's indexer.
                            if (this.AddToResourceOutputItem(devname, iodir, s))
                            {
                                //Add to output tree
                                TopologyObject foundObject = Tables.GetSwitcherRouterEntry(devname);
                                ResourceItemIO newio = new ResourceItemIO(foundObject[iodir]);
                                newio.IOType = ResourceItemType.OUTPUT;
                                newio.Name = s;
                                this.AddNamedOutputToTree(foundObject, iodir, newio);
                            }

                        }
                        // Validation comes after the IO cell may have been rewritten, so any
                        // configuration pushed uses the corrected name.
                        result = signalGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            UpdateTSIConfiguration(Tables.interconnectList[e.RowIndex]);
                        }
                    }
                }
                else if (signalGridView.DynamicColumnCount > 0 && e.ColumnIndex >= signalGridView.DynamicColumnIndex)//If this is a dynamic column for TSI categories
                {
                    // The column's Name is mapped to its DynamicColumnInfo, and that info's Target
                    // supplies the device and IO group.
                    Interconnect ict = Tables.interconnectList[e.RowIndex];
                    string destName = signalGridView.Columns[e.ColumnIndex].Name;
                    string signalName = ict.Name;
                    devname = signalGridView.FindDynamicColumnName(destName).Target;
                    // The target is split at the brackets: "RTR2[A]" gives devname "RTR2" and
                    // iodir "A". Without "[" the whole target is the device and iodir stays "".
                    // With "[" but no "]", devname is still cut at "[" and iodir stays "".
                    int startidx = devname.IndexOf("[");
                    if (startidx >= 0)
                    {
                        int endidx = devname.IndexOf("]", startidx);
                        if (endidx > 0)
                        {
                            iodir = devname.Substring(startidx + 1, endidx - startidx - 1);
                        }
                        devname = devname.Substring(0, startidx);
                    }
                    IONameCheck ioCheck = new IONameCheck();
                    // A cleared dynamic cell skips the IO checks and resource additions but still
                    // reaches validation below.
                    if (signalGridView[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        if (signalGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                        {
                            if (ioCheck.ValidDeviceInput(devname, signalGridView[e.ColumnIndex, e.RowIndex].Value.ToString(), ref ionew))
                            {
                                signalGridView[e.ColumnIndex, e.RowIndex].Value = ionew;
                            }
                            // s is read after the possible rewrite, so the resource item gets the
                            // normalised, trimmed name.
                            string s = signalGridView[e.ColumnIndex, e.RowIndex].Value.ToString().Trim();
                            if (Config.AddDefaultIONameWhenUsed)
                            {
                                if (this.AddToResourceInputItem(devname, iodir, s))
                                {
                                    //Add to input tree
                                    TopologyObject foundObject = Tables.GetSwitcherRouterEntry(devname);
                                    ResourceItemIO newio = new ResourceItemIO(foundObject[iodir]);
                                    newio.IOType = ResourceItemType.INPUT;
                                    newio.Name = s;
                                    this.AddNamedInputToTree(foundObject, iodir, newio);
                                }
                            }
                        }
                    }
                    // When PassiveValidate is off, result stays null. The row is then validated at
                    // the end, but no TSI update is pushed.
                    if (signalGridView.PassiveValidate)
                    {
                        result = signalGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            UpdateTSIConfiguration(Tables.interconnectList[e.RowIndex]);
                        }
                    }
                }
                // This covers a cleared name, incomplete origin cells, PassiveValidate being off,
                // and columns that match no branch. The row is validated but the result is
                // ignored, so no TSI configuration changes.
                if (result == null)
                    signalGridView_PassiveValidation(sender, e.RowIndex);
                // Any edit to a data row marks the session modified, even when validation fails.
                SetModifiedSession(true);
            }
        }
        /*----------------SIGNALS-------------------*/

        /*----------------SOURCES-------------------*/

        public void CreateCopyExpression()
        {
            // The search runs over the unfiltered list, so a filtered-out expression still counts.
            // The early return means repeated calls add at most one. The same name is used as the
            // destinations' ControlStyleName and is searched for again when the last source is
            // removed.
            for (int i = 0; i < Tables.outputControlExpList.GetUnfilteredList().Count; i++)
            {
                if (Tables.outputControlExpList.GetUnfilteredList()[i].Name == "INTERNAL_SYSTEM_STYLE_COPY")
                {
                    return;
                }
            }
            ControlExpression ce = new ControlExpression();
            ce.Name = "INTERNAL_SYSTEM_STYLE_COPY";
            ce.Expression = "<P1.ioname>";
            ce.Description = "<P1.ioname>";
            // The new expression uses the same text for both its expression and its description.
            Tables.Add(Tables.outputControlExpList, ce);
            // The filter and the tree are refreshed only when an expression was actually added.
            Tables.outputControlExpList.ApplyFilter();
            UpdateTreeListOutputControlExpressions();
        }

        public void CreatePanelLEDOnOffExpressions()
        {
            // One pass over the unfiltered list sets both flags, and only the missing entries are
            // created. This keeps the method repeatable: a second call adds nothing.
            bool foundOn = false;
            bool foundOff = false;
            for (int i = 0; i < Tables.LEDControlExpList.GetUnfilteredList().Count; i++)
            {
                if (Tables.LEDControlExpList.GetUnfilteredList()[i].Name == "ON")
                {
                    foundOn = true;
                }
                else if (Tables.LEDControlExpList.GetUnfilteredList()[i].Name == "OFF")
                {
                    foundOff = true;
                }
            }
            if (!foundOn)
            {
                LEDControlExpression ce = new LEDControlExpression();
                ce.Name = "ON";
                ce.Expression = "1";
                ce.Description = "Turn on LED";
                ce.Comment = "Internally created by application";
                Tables.Add(Tables.LEDControlExpList, ce);
            }
            if (!foundOff)
            {
                LEDControlExpression ce = new LEDControlExpression();
                ce.Name = "OFF";
                ce.Expression = "0";
                ce.Description = "Turn off LED";
                ce.Comment = "Internally created by application";
                Tables.Add(Tables.LEDControlExpList, ce);
            }
            // The filter and the tree are refreshed even when both entries already existed.
            Tables.LEDControlExpList.ApplyFilter();
            UpdateTreeListLEDExpressions();
        }

        public bool AddInternalDAResourceDevice()
        {
            // All of the work happens only when no switcher/router entry has the DA device name.
            // The return value tells callers whether the device was just created, and
            // sourceGridView_RowsAdded rebuilds the DA signals only in that case.
            if (Tables.GetSwitcherRouterEntry(Session.DADeviceName) == null)
            {
                // An existing port device with that name is reused. Otherwise a new one is built
                // from the library entry keyed "VIRTUAL_ROUTER" and added to the router port
                // device list.
                PortDevice foundDevice = PortDeviceList.GetPortDevice(Session.DADeviceName);
                if (foundDevice == null)
                {
                    foundDevice = new PortDevice();
                    foundDevice.deviceInfo = (DeviceTemplateInfo)(mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceTable())["VIRTUAL_ROUTER"];
                    foundDevice.SetDefaultCommParameters(foundDevice);
                    foundDevice.Name = Session.DADeviceName;
                    foundDevice.Type = PortDeviceType.ROUTER;
                    Tables.Add(PortDeviceList.rtrPortDeviceList, foundDevice);
                    PortDeviceList.rtrPortDeviceList.ApplyFilter();
                }
                // There are three outcomes for the TSI choice. With the flag on and an active TSI,
                // the first active system in list order is used. With the flag on and none active,
                // "_VIRTUAL_TSI" is used. With the flag off, "_VIRTUAL_TSI" is always used and
                // forced active.
                if (Config.UseActiveTSIForDAInterface)
                {
                    if (TSISystemList.ActiveCount > 0)//if at least one TSI sys is Active, use it
                    {
                        foreach (TSISystem ts in TSISystemList.tsiSystemList)
                        {
                            if (ts.Active)
                            {
                                foundDevice.TSIName = ts.Name;
                                break;
                            }
                        }
                    }
                    else//if no TSI systems are Active, use virtual TSI
                    {
                        // In this branch only a newly created virtual TSI is marked Active. The
                        // branch below also sets Active on one that already exists.
                        TSISystem foundTSI = TSISystemList.GetTSISystem("_VIRTUAL_TSI");
                        if (foundTSI == null)
                        {
                            TSISystem tsi = new TSISystem();
                            tsi.Active = true;
                            tsi.Name = "_VIRTUAL_TSI";
                            Tables.Add(TSISystemList.tsiSystemList, tsi);
                            foundTSI = tsi;
                        }
                        // The interface number is stored as text, taken from
                        // Config.DAInterfaceNumber each time this path runs.
                        foundTSI.InterfaceNumber = Config.DAInterfaceNumber.ToString();
                        foundDevice.TSIName = foundTSI.Name;
                    }
                }
                else//hardcode virtual TSI
                {
                    TSISystem foundTSI = TSISystemList.GetTSISystem("_VIRTUAL_TSI");
                    if (foundTSI == null)
                    {
                        TSISystem tsi = new TSISystem();
                        tsi.Active = true;
                        tsi.Name = "_VIRTUAL_TSI";
                        Tables.Add(TSISystemList.tsiSystemList, tsi);
                        foundTSI = tsi;
                    }
                    else
                    {
                        foundTSI.Active = true;//Enforce activation
                    }
                    foundTSI.InterfaceNumber = Config.DAInterfaceNumber.ToString();
                    foundDevice.TSIName = foundTSI.Name;
                }
                // The topology entry shares the port device's name through PortName. It allows 256
                // inputs and 256 outputs, which are stored as strings.
                TopologyObject topObject = new TopologyObject();
                topObject.PortName = Session.DADeviceName;
                topObject.Name = Session.DADeviceName;
                topObject.MaxDeviceInputs = 256.ToString();
                topObject.MaxDeviceOutputs = 256.ToString();
                topObject.Port.Type = PortDeviceType.ROUTER;
                Tables.Add(Tables.switcherRouterDeviceList, topObject);
                Tables.switcherRouterDeviceList.ApplyFilter();
                // The resources and the port and TSI trees are refreshed after the new entry is
                // filtered in.
                UpdateResourcesForDADevice();
                UpdateTreeListAllPortNames();
                UpdateTreeListTSINames();
                return true;
            }
            return false;
        }

        private void sourceGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Nothing happens while the source list is empty, so an addition that leaves the list
            // empty creates no DA device.
            if (Tables.sourceList.Count > 0)
            {
                // Signals are rebuilt only when the DA device was just created. The copy
                // expression is ensured on every addition because CreateCopyExpression returns
                // early if it exists.
                if (AddInternalDAResourceDevice())
                {
                    RebuildDAInterconnectsFromSource();
                }
                CreateCopyExpression();
            }
        }

        private void sourceGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Only a single-row delete that the grid and the source table agree on (grid count
            // includes the new-row placeholder, hence the minus one) cleans up the linked signal,
            // destination and resource item; multi-row or mismatched removals skip this cleanup.
            // For Mono: so does the drop of a new row's unedited entry, which records no deleted row.
            if (e.RowCount == 1 && (sourceGridView.RowCount - 1) == Tables.sourceList.Count && sourceGridView.LastRowDeleted != null)//actually delete
            {
                // Each linked object has its TSI configuration removed before it leaves its table.
                Source src = (Source)sourceGridView.LastRowDeleted;
                if (src.referencedInterconnect != null)
                {
                    RemoveTSIConfiguration(src.referencedInterconnect);
                    // This flag chooses between the list object and its unfiltered list. The same
                    // flag is passed to SetFilterEnable on the signal and destination lists when
                    // sources are built.
                    if (!Config.FilterDADevice)
                    {
                        Tables.Remove(Tables.interconnectList, src.referencedInterconnect);
                    }
                    else
                    {
                        Tables.Remove(Tables.interconnectList.GetUnfilteredList(), src.referencedInterconnect);
                    }
                }
                if (src.referencedDestination != null)
                {
                    RemoveTSIConfiguration(src.referencedDestination);
                    if (!Config.FilterDADevice)
                    {
                        Tables.Remove(Tables.destList, src.referencedDestination);
                    }
                    else
                    {
                        Tables.Remove(Tables.destList.GetUnfilteredList(), src.referencedDestination);
                    }
                }
                if (src.referencedResourceItem != null)
                {
                    // The resource item is found by reference in the DA device's null IO group.
                    // That is the same group CreateSourceSignalsAndOutputControls adds it to.
                    TopologyObject foundSwitcher = Tables.GetSwitcherRouterEntry(Session.DADeviceName);
                    if (foundSwitcher != null)
                    {
                        // i advances only when there is no match, and the loop stops after the
                        // first removal, so at most one item is removed.
                        for (int i = 0; i < foundSwitcher[null]._resourceItemInList.Count; )
                        {
                            if (foundSwitcher[null]._resourceItemInList[i] == src.referencedResourceItem)
                            {
                                Tables.Remove(foundSwitcher[null]._resourceItemInList, foundSwitcher[null]._resourceItemInList[i]);
                                break;
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }
                }
            }
            // This runs after every removal, including multi-row removals that skipped the cleanup
            // above. Once the source list is empty, the DA device entry and the copy expression
            // are removed. The port device and the virtual TSI are left in place.
            if (Tables.sourceList.Count == 0)
            {
                for (int i = 0; i < Tables.switcherRouterDeviceList.GetUnfilteredList().Count; i++)
                {
                    if (Tables.switcherRouterDeviceList.GetUnfilteredList()[i].Name == Session.DADeviceName)
                    {
                        if (!Config.FilterDADevice)
                        {
                            Tables.Remove(Tables.switcherRouterDeviceList, Tables.switcherRouterDeviceList.GetUnfilteredList()[i]);
                        }
                        else
                        {
                            Tables.Remove(Tables.switcherRouterDeviceList.GetUnfilteredList(), Tables.switcherRouterDeviceList.GetUnfilteredList()[i]);
                        }
                        // The filter is re-applied and the DA resources refreshed only when the
                        // device entry was found and removed.
                        Tables.switcherRouterDeviceList.ApplyFilter();
                        UpdateResourcesForDADevice();
                        break;
                    }
                }
                for (int i = 0; i < Tables.outputControlExpList.GetUnfilteredList().Count; i++)
                {
                    ControlExpression ectest = Tables.outputControlExpList.GetUnfilteredList()[i];
                    if (ectest.Name == "INTERNAL_SYSTEM_STYLE_COPY")
                    {
                        // The expression is removed from the unfiltered list, so it is found even
                        // when filtered out of view.
                        Tables.Remove(Tables.outputControlExpList.GetUnfilteredList(), ectest);
                        UpdateTreeListOutputControlExpressions();
                        break;
                    }
                }
            }
            // The resource tree is refreshed only when the grid is bound to a data source.
            if (sourceGridView.DataSource != null)
            {
                UpdateResourceInOutTree();
            }
        }

        /// <summary>
        /// This works in two passes. First, every signal whose origin starts with the DA name plus
        /// "::" is dropped from the unfiltered list and from the grid's row keys. Then one signal
        /// is created or reused for each named source, and that source's dynamic column values are
        /// copied across.
        /// </summary>
        public void RebuildDAInterconnectsFromSource()
        {
            if (Tables.interconnectList != null)
            {
                for (int j = 0; j < Tables.interconnectList.GetUnfilteredList().Count; j++)
                {
                    if (!string.IsNullOrEmpty(Tables.interconnectList.GetUnfilteredList()[j].OriginName))
                    {
                        if (Tables.interconnectList.GetUnfilteredList()[j].OriginName.StartsWith(Session.DADeviceName + "::"))
                        {
                            // The row key is removed first, while the entry that holds it is still
                            // in the list.
                            signalGridView.RemoveRowKey(Tables.interconnectList.GetUnfilteredList()[j].PrimaryKey);
                            Tables.RemoveAt(Tables.interconnectList.GetUnfilteredList(), j);
                            // For example, removing index 2 shifts the next entry into index 2.
                            // Decrementing makes the loop's increment return to it.
                            j--;//Since removing decreases count of list, decrement row index
                        }
                    }
                    else
                    {
                        // Signals with no origin are not from sources and are kept as they are.
                    }
                }
                Tables.interconnectList.ApplyFilter();
            }
            // Sources with an empty name get no signal and no resource item.
            for (int i = 0; i < Tables.sourceList.Count; i++)
            {
                Source src = Tables.sourceList[i];
                if (!string.IsNullOrEmpty(src.Name))
                {
                    //check if signal exists, if it doesn't add it
                    Interconnect foundInterconnect = Tables.GetSignalEntry(Session.DADeviceName + "::" + src.Name);
                    // After the first pass, a signal is found here only if one is named with the
                    // DA prefix but carries a different origin, or was created by an earlier
                    // source with the same name. In either case its origin is overwritten with the
                    // DA form.
                    if (foundInterconnect == null)
                    {
                        foundInterconnect = new Interconnect();
                        foundInterconnect.OriginName = Session.DADeviceName + "::" + src.Name;
                        foundInterconnect.Name = foundInterconnect.OriginName;
                        Tables.Add(Tables.interconnectList, foundInterconnect);
                    }
                    else
                    {
                        foundInterconnect.OriginName = Session.DADeviceName + "::" + src.Name;

                    }

                    //Merge dynamic columns
                    if (sourceGridView.HasDynamicColumns())
                    {
                        // Each non-empty source dynamic cell is copied to the signal column that
                        // has the same Target and ChildIndex. If there is none, the value goes to
                        // the parent column's children. If no parent column has that Target, the
                        // value is dropped.
                        for (int x = sourceGridView.DynamicColumnIndex; x < sourceGridView.ColumnCount; x++)
                        {
                            DynamicColumnInfo destInfo = sourceGridView.FindDynamicColumnName(sourceGridView.Columns[x].Name);
                            object value = sourceGridView.GetValue(src.PrimaryKey, destInfo.Name);//cell value for this column
                            if (value != null && value.ToString() != "")//value for this column exists
                            {
                                DynamicColumnInfo sigInfo = null;//attempt to find a matching column in the signal list
                                foreach (DynamicColumnInfo info in this.signalGridView.dynamicColumnList)
                                {
                                    if (info.Target == destInfo.Target && info.ChildIndex == destInfo.ChildIndex)
                                    {
                                        sigInfo = info;
                                        break;
                                    }
                                }
                                if (sigInfo != null)//if matching column was found, set the column's value
                                {
                                    signalGridView.AddKeyValue(foundInterconnect.PrimaryKey, sigInfo.Name, value);
                                }
                                else//if matching columns not already existing in signalgrid
                                {
                                    sigInfo = signalGridView.FindDynamicColumnTarget(destInfo.Target);//Find parent column
                                    if (sigInfo != null)//If parent column found, create any needed children
                                    {
                                        DynamicColumnInfo currChild = signalGridView.FindLargestChildIndexCol(sigInfo.BaseIndex);
                                        // Child columns are added until the largest child index
                                        // reaches the source's index. For example, source child 2
                                        // against signal children up to 0 adds two columns. If the
                                        // largest child is already past the source's index, the
                                        // value goes into that largest child.
                                        while (currChild.ChildIndex < destInfo.ChildIndex)
                                        {
                                            signalGridView.AddDynamicColumn(signalGridView.DynamicColumnPrefix, destInfo.Target, sigInfo.BaseIndex);
                                            currChild = signalGridView.FindLargestChildIndexCol(sigInfo.BaseIndex);
                                        }
                                        signalGridView.AddKeyValue(foundInterconnect.PrimaryKey, currChild.Name, value);
                                    }
                                }
                            }
                        }
                    }

                    //Add resource item for source name to DA Resource
                    if (Config.AddDefaultIONameWhenUsed)
                    {
                        // The DA resource input item gets the source name, with a null IO group.
                        AddToResourceInputItem(Session.DADeviceName, null, src.Name);
                    }
                }
            }
            // The signal list's filter is enabled or disabled according to Config.FilterDADevice
            // once the rebuild is done.
            Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);
        }

        public void CreateSourceSignalsAndOutputControls(Source src)
        {
            // Empty styles take their defaults from the Constants arrays. The configured default
            // indexes must lie within those arrays, or the indexing throws.
            if (string.IsNullOrEmpty(src.StyleA))
            {
                src.StyleA = Constants.STYLEA_TYPES[Config.StyleADefaultIdx];
            }
            if (string.IsNullOrEmpty(src.StyleB))
            {
                src.StyleB = Constants.STYLEB_TYPES[Config.StyleBDefaultIdx];
            }
            if (string.IsNullOrEmpty(src.RedirectStyle))
            {
                src.RedirectStyle = Constants.REDIRECT_TYPES[0];
            }
            //Create signal unconditionally
            Interconnect icSignal = new Interconnect();
            icSignal.ReadOnly = src.ReadOnly;
            // The naming scheme is the DA device name, then "::", then the source name. For
            // example, device "DA" and source "CAM1" give "DA::CAM1". This matches the prefix test
            // and the signal lookup in RebuildDAInterconnectsFromSource. No existing entry is
            // checked for here, unlike in that method.
            icSignal.OriginName = Session.DADeviceName + "::" + src.Name;
            icSignal.Name = icSignal.OriginName;
            Tables.Add(Tables.interconnectList, icSignal);
            // While pasteOperationActive is set, enabling the filter is skipped for both the
            // signal list and the destination list.
            if (!pasteOperationActive)
            {
                Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);
            }

            //Check if copy expression exists and create it if it doesn't exist
            CreateCopyExpression();

            //Create destination for output unconditionally
            Destination destControl = new Destination();
            destControl.ReadOnly = src.ReadOnly;
            // The destination's output and name mirror the signal's origin name, so all three
            // objects share the "DA::source" key.
            destControl.DeviceOutput = Session.DADeviceName + "::" + src.Name;
            destControl.ControlStyleName = "INTERNAL_SYSTEM_STYLE_COPY";
            destControl.Name = destControl.DeviceOutput;
            DragDropObject drop;
            drop = new DragDropObject();
            // A single IOSpec reference to the output is wrapped as a drag-drop object and added
            // as the destination's expression parameter. UpdateRawExpression is called only after
            // that parameter is in place.
            drop.AddObjectReference(new IOSpec(destControl.DeviceOutput), destControl.DeviceOutput, DragDropObjectType.RESOURCE_OUT_IOSPEC);
            destControl.GetExpressionLevelParameters().AddParameter(drop.Reference[0], NodeName.ConvertFromDragDropType(drop.Reference[0].type));
            destControl.UpdateRawExpression();
            Tables.Add(Tables.destList, destControl);
            if (!pasteOperationActive)
            {
                Tables.destList.SetFilterEnable(Config.FilterDADevice);
            }
            // These back references are what sourceGridView_RowsRemoved follows to clean up. The
            // signal also points back to its source.
            src.referencedInterconnect = icSignal;
            src.referencedInterconnect.referencedSource = src;
            src.referencedDestination = destControl;


            ////ADD TO RESOURCE
            if (Config.AddDefaultIONameWhenUsed)
            {
                // The output item is added only under AddDefaultIONameWhenUsed, but the input item
                // below is added every time.
                this.AddToResourceOutputItem(Session.DADeviceName, null, src.Name);
            }
            // The entry is used without a null check. The DA device must therefore already exist,
            // for example after AddInternalDAResourceDevice.
            TopologyObject foundObject = Tables.GetSwitcherRouterEntry(Session.DADeviceName);
            ResourceItemIO newio = new ResourceItemIO(foundObject[null]);
            newio.ReadOnly = src.ReadOnly;
            newio.Name = src.Name;
            newio.ShortName = src.ShortName;
            newio.LongName = src.LongName;
            newio.SourceAlias = src.SourceAlias;
            newio.StyleA = src.StyleA;
            newio.StyleB = src.StyleB;
            newio.RedirectStyle = src.RedirectStyle;
            newio.RedirectModified = src.RedirectModified;
            newio.ReentryModified = src.ReentryModified;
            newio.AliasNameModified = src.AliasNameModified;
            newio.ShortNameModified = src.ShortNameModified;
            newio.LongNameModified = src.LongNameModified;

            newio.Priority = src.Priority;
            newio.IOType = ResourceItemType.INPUT;
            // The item goes into the null IO group's input list, together with that group's key
            // and name-hash tables. Removal later looks for it in that same list by reference.
            Tables.Add(foundObject[null]._resourceItemInList, foundObject[null].pkInputs, foundObject[null].nameInputsHash, newio);
            src.referencedResourceItem = newio;
        }

        /*----------------SOURCES-------------------*/

    }
}
