/*
 * Keeps the signal and source grids in step with the routing tables, the TSI configuration and the
 * resource tree. An edit in the signal grid validates its row, then pushes, renames or removes
 * that signal's TSI configuration and can auto-create destinations and named resource IO. Adding
 * sources creates one internal DA router device, rebuilds DA signals from every source and ensures
 * the internal copy control expression exists. Each source gets a linked signal, destination and
 * DA input item, and removing a source uses those links for cleanup; removing the last source also
 * removes the DA router entry and the copy expression. Shared state lives in Tables, Config and
 * Session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using GlassButton;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Handles a changed cell in the signal grid.
        /// </summary>
        private void signalGridView_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // The ref calls below fill deviceName, ioName, remainder and text. result stays null
            // unless a branch runs validation, and the final null check depends on that.
            string deviceName = "";
            string ioName = "";
            string remainder = "";
            string text = "";
            ValidationResult result = null;

            // Ignore header row changes.
            //
            if (e.RowIndex >= 0)
            {
                // The signal name is the internal name in the routing table.
                //
                if (e.ColumnIndex == signalGridView.PrimaryColumnIndex)
                {
                    // A non-empty OriginalValue means an existing signal was renamed or cleared,
                    // not newly named.
                    if (signalGridView.OriginalValue != null && signalGridView.OriginalValue.ToString() != "")
                    {
                        // Rename: the current row's configuration is pushed only when the row
                        // passes validation, and the old name's configuration is then removed.
                        if (signalGridView[e.ColumnIndex, e.RowIndex].Value != null && signalGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                        {
                            result = signalGridView_PassiveValidation(sender, e.RowIndex);
                            if (result.IsValid == true)
                            {
                                // This temporary Interconnect carries only the old name, because
                                // the table entry already holds the new one and so cannot be used
                                // to find the old configuration.
                                Interconnect conn = new Interconnect();
                                conn.Name = signalGridView.OriginalValue.ToString();

                                UpdateTSIConfiguration(Tables.interconnectList[e.RowIndex]);
                                RemoveTSIConfiguration(conn);
                            }
                        }
                        else
                        {
                            // Cleared name: the old configuration is removed without validation.
                            // result stays null here, so validation still runs at the end of the
                            // handler.
                            Interconnect conn = new Interconnect();
                            conn.Name = signalGridView.OriginalValue.ToString();
                            RemoveTSIConfiguration(conn);

                        }
                    }
                    else
                    {
                        // First name for the row: configuration is pushed only when the row
                        // validates.
                        result = signalGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid == true)
                        {
                            UpdateTSIConfiguration(Tables.interconnectList[e.RowIndex]);
                        }
                    }

                    // The tree's signal names are refreshed after every primary-column edit, valid
                    // or not.
                    UpdateTreeListSignalNames();
                }
                else
                if (e.ColumnIndex == SignalOriginDeviceColumn.Index ||
                    e.ColumnIndex == SignalOriginIOColumn.Index)
                {
                    // Nothing happens until both the origin device and the origin IO cells hold
                    // non-empty values.
                    if (signalGridView[SignalOriginDeviceColumn.Index, e.RowIndex].Value != null &&
                        signalGridView[SignalOriginIOColumn.Index, e.RowIndex].Value != null &&
                        signalGridView[SignalOriginDeviceColumn.Index, e.RowIndex].Value.ToString() != "" &&
                        signalGridView[SignalOriginIOColumn.Index, e.RowIndex].Value.ToString() != "")
                    {
                        // Splits the row's stored OriginName into device, IO and remainder parts.
                        // remainder is later used as the index into the switcher entry.
                        Utils.ReadSwitcherRouterName(Tables.interconnectList[e.RowIndex].OriginName, ref deviceName, ref ioName, ref remainder);

                        if (e.ColumnIndex == SignalOriginIOColumn.Index)
                        {
                            // Only for an edit to the IO cell, the checker may return a
                            // replacement name in text, and that name overwrites the cell.
                            if (new IONameCheck().ValidDeviceOutput(deviceName, Tables.interconnectList[e.RowIndex].AvailableDeviceIO, ref text))
                            {
                                signalGridView[SignalOriginIOColumn.Index, e.RowIndex].Value = text;
                            }
                        }

                        // Auto-naming creates or reuses a destination named "<io>_on_<device
                        // cell>". For example, IO " OUT3 " on device "RTR1" is trimmed and gives
                        // "OUT3_on_RTR1".
                        if (Config.AddDefaultIONameWhenUsed == true)
                        {
                            string oi;
                            Destination dstEntry;
                            string newDstName;

                            // Ensure the output name is trimmed.
                            oi = signalGridView[SignalOriginIOColumn.Index, e.RowIndex].Value.ToString().Trim();

                            // Default destination is OI + "_on_" + DSTDevice
                            newDstName = oi + "_on_" + signalGridView[SignalOriginDeviceColumn.Index, e.RowIndex].Value.ToString();

                            // Looking the name up first means repeated edits reuse one destination
                            // rather than adding duplicates.
                            dstEntry = Tables.GetDestinationEntry(newDstName);
                            if (dstEntry == null)
                            {
                                dstEntry = new Destination();
                                dstEntry.Name = newDstName;
                                Tables.Add(Tables.destList, dstEntry);
                            }

                            // This is set for new and existing destinations alike, so re-editing
                            // the origin repoints an existing destination to this signal.
                            dstEntry.DeviceOutput = Tables.interconnectList[e.RowIndex].OriginName;

                            UpdateTreeListDestinationNames();

                            // A tree node is added only when AddToResourceOutputItem returns true;
                            // otherwise the tree is left unchanged.
                            if (AddToResourceOutputItem(deviceName, remainder, oi) == true)
                            {
                                TopologyObject swrtr = Tables.GetSwitcherRouterEntry(deviceName);
                                // The new IO is created from the switcher's remainder-indexed item
                                // and is typed as an output with the trimmed name.
                                ResourceItemIO io = new ResourceItemIO(swrtr[remainder]);

                                io.IOType = ResourceItemType.OUTPUT;
                                io.Name = oi;
                                AddNamedOutputToTree(swrtr, remainder, io);
                            }
                        }

                        // Validation runs after any cell rewrite and auto-naming, so it sees the
                        // final values.
                        result = signalGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            UpdateTSIConfiguration(Tables.interconnectList[e.RowIndex]);
                        }
                    }
                }
                else
                if (signalGridView.DynamicColumnCount > 0 && e.ColumnIndex >= signalGridView.DynamicColumnIndex)
                {
                    // Dynamic columns start at DynamicColumnIndex and exist only when
                    // DynamicColumnCount is positive.
                    Interconnect conn = Tables.interconnectList[e.RowIndex];

                    string colName;                        

                    colName = signalGridView.Columns[e.ColumnIndex].Name;

                    DynamicColumnInfo dynamicInfo = signalGridView.FindDynamicColumnName(colName);
                    deviceName = dynamicInfo.Target;

                    remainder = "";
                    // A Target like "RTR1[2]" yields deviceName "RTR1" and remainder "2". With no
                    // "[" both are left as they are, remainder being "". With "[" but no later
                    // "]", remainder stays "" and the name is still cut at "[".
                    int pos = deviceName.IndexOf("[");
                    if (pos >= 0)
                    {
                        int end = deviceName.IndexOf("]", pos);
                        if (end > 0)
                        {
                            remainder = deviceName.Substring(pos+1, end-pos-1);
                        }

                        deviceName = deviceName.Substring(0, pos);
                    }

                    IONameCheck nameChecker = new IONameCheck();
                    
                    if (signalGridView[e.ColumnIndex, e.RowIndex].Value != null &&
                        signalGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                    {
                        // The checker may supply a replacement input name in text, which then
                        // overwrites the cell.
                        if (nameChecker.ValidDeviceInput(deviceName, signalGridView[e.ColumnIndex, e.RowIndex].Value.ToString(), ref text))
                        {
                            signalGridView[e.ColumnIndex, e.RowIndex].Value = text;
                        }

                        // text is reloaded from the cell whether or not the checker changed it,
                        // then trimmed for resource naming.
                        text = signalGridView[e.ColumnIndex, e.RowIndex].Value.ToString().Trim();
                        if (Config.AddDefaultIONameWhenUsed == true)
                        {
                            // The tree node is added only when the input name is newly recorded on
                            // the device.
                            if (AddToResourceInputItem(deviceName, remainder, text) == true)
                            {
                                TopologyObject swrtr = Tables.GetSwitcherRouterEntry(deviceName);
                                ResourceItemIO io = new ResourceItemIO(swrtr[remainder]);

                                io.IOType = ResourceItemType.INPUT;
                                io.Name = text;
                                AddNamedInputToTree(swrtr, remainder, io);
                            }
                        }
                    }

                    // When PassiveValidate is off, result stays null, so the check below still
                    // validates the row but no configuration update follows.
                    if (signalGridView.PassiveValidate)
                    {
                        result = signalGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            UpdateTSIConfiguration(Tables.interconnectList[e.RowIndex]);
                        }
                    }
                }

                // A null result means no branch validated: a cleared name, an incomplete origin,
                // another column, or passive validation turned off. The row is still validated
                // here, but the outcome is not acted on.
                if (result == null)
                {
                    signalGridView_PassiveValidation(sender, e.RowIndex);
                }

                // Every data-row edit marks the session modified, whatever the validation outcome.
                SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// Creates the internal copy control expression.
        /// </summary>
        public void CreateCopyExpression()
        {
            ControlExpression exp;

            // The unfiltered list is searched so that an existing entry hidden by the filter still
            // counts. This makes repeated calls add only one expression.
            for (int n = 0; n < Tables.outputControlExpList.GetUnfilteredList().Count; n++)
            {
                if (Tables.outputControlExpList.GetUnfilteredList()[n].Name == "INTERNAL_SYSTEM_STYLE_COPY")
                {
                    // Already exists, abort.
                    return;
                }
            }

            exp = new ControlExpression();
            exp.Name = "INTERNAL_SYSTEM_STYLE_COPY";
            // Expression and Description get the same template text.
            exp.Expression = "<P1.ioname>";
            exp.Description = "<P1.ioname>";
            Tables.Add(Tables.outputControlExpList, exp);

            // The filter is reapplied after the add so the filtered view reflects the new entry
            // before the tree is rebuilt.
            Tables.outputControlExpList.ApplyFilter();
            UpdateTreeListOutputControlExpressions();
        }

        /// <summary>
        /// Creates the LED on and off expressions.
        /// </summary>
        public void CreatePanelLEDOnOffExpressions()
        {
            LEDControlExpression exp;
            bool foundON, foundOFF;

            foundON = false;
            foundOFF = false;

            // A single pass over the unfiltered list records which of "ON" and "OFF" exist. Each
            // missing one is created, so repeated calls add nothing. Existing duplicates are left
            // as they are.
            for (int n = 0; n < Tables.LEDControlExpList.GetUnfilteredList().Count; n++)
            {
                if (Tables.LEDControlExpList.GetUnfilteredList()[n].Name == "ON")
                {
                    foundON = true;
                }
                else
                if (Tables.LEDControlExpList.GetUnfilteredList()[n].Name == "OFF")
                {
                    foundOFF = true;
                }

            }

            if (!foundON)
            {
                exp = new LEDControlExpression();
                exp.Name = "ON";
                // ON uses expression "1" and OFF uses "0".
                exp.Expression = "1";
                exp.Description = "Turn on LED";
                exp.Comment = "Internally created by application";
                Tables.Add(Tables.LEDControlExpList, exp);
            }

            if (!foundOFF)
            {
                exp = new LEDControlExpression();
                exp.Name = "OFF";
                exp.Expression = "0";
                exp.Description = "Turn off LED";
                exp.Comment = "Internally created by application";
                Tables.Add(Tables.LEDControlExpList, exp);
            }

            Tables.LEDControlExpList.ApplyFilter();
            UpdateTreeListLEDExpressions();
        }

        /// <summary>
        /// Returns true only when no switcher/router entry named Session.DADeviceName existed and
        /// one was built now. It returns false when the entry is already present, which RowsAdded
        /// uses to decide whether to rebuild DA signals.
        /// </summary>
        public bool AddInternalDAResourceDevice()
        {
            if (Tables.GetSwitcherRouterEntry(Session.DADeviceName) == null)
            {
                // An existing port device with the DA name is reused. Otherwise a router port is
                // built from the library's "VIRTUAL_ROUTER" template and added to the router port
                // list.
                PortDevice port = PortDeviceList.GetPortDevice(Session.DADeviceName);

                if (port == null)
                {
                    port = new PortDevice();
                    port.deviceInfo = (DeviceTemplateInfo)mainFormControl.GetResourceDeviceLibrary().GetResourceDeviceTable()["VIRTUAL_ROUTER"];
                    port.SetDefaultCommParameters(port);
                    port.Name = Session.DADeviceName;
                    port.Type = PortDeviceType.ROUTER;
                    Tables.Add(PortDeviceList.rtrPortDeviceList, port);
                    PortDeviceList.rtrPortDeviceList.ApplyFilter();
                }

                // TSI choice: with UseActiveTSIForDAInterface set, the port binds to the first
                // active TSI in list order, falling back to "_VIRTUAL_TSI" when none is active.
                // Without the setting it always binds to "_VIRTUAL_TSI".
                if (Config.UseActiveTSIForDAInterface == true)
                {
                    if (TSISystemList.ActiveCount > 0)
                    {
                        foreach (TSISystem entry in TSISystemList.tsiSystemList)
                        {
                            if (entry.Active == true)
                            {
                                port.TSIName = entry.Name;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // In this fallback an existing "_VIRTUAL_TSI" keeps its Active flag,
                        // whereas the branch below forces it active.
                        TSISystem tsi = TSISystemList.GetTSISystem("_VIRTUAL_TSI");
                        if (tsi == null)
                        {
                            tsi = new TSISystem();
                            tsi.Active = true;
                            tsi.Name = "_VIRTUAL_TSI";
                            Tables.Add(TSISystemList.tsiSystemList, tsi);
                        }

                        // The interface number is rewritten from Config even when the TSI already
                        // existed.
                        tsi.InterfaceNumber = Config.DAInterfaceNumber.ToString();

                        port.TSIName = tsi.Name;
                    }
                }
                else
                {
                    // "_VIRTUAL_TSI" is created on first use and reused afterwards.
                    TSISystem tsi = TSISystemList.GetTSISystem("_VIRTUAL_TSI");
                    if (tsi == null)
                    {
                        tsi = new TSISystem();
                        tsi.Active = true;
                        tsi.Name = "_VIRTUAL_TSI";
                        Tables.Add(TSISystemList.tsiSystemList, tsi);
                    }
                    else
                    {
                        tsi.Active = true;
                    }

                    tsi.InterfaceNumber = Config.DAInterfaceNumber.ToString();

                    port.TSIName = tsi.Name;
                }

                // The topology entry uses the DA name both as its own name and as its port name,
                // with 256 inputs and 256 outputs stored as strings.
                TopologyObject swrtr = new TopologyObject();
                swrtr.PortName = Session.DADeviceName;
                swrtr.Name = Session.DADeviceName;
                swrtr.MaxDeviceInputs = 256.ToString();
                swrtr.MaxDeviceOutputs = 256.ToString();
                swrtr.Port.Type = PortDeviceType.ROUTER;

                Tables.Add(Tables.switcherRouterDeviceList, swrtr);
                Tables.switcherRouterDeviceList.ApplyFilter();

                // The resource, port and TSI trees are refreshed only after the entry is in the
                // list, so they see the new device.
                UpdateResourcesForDADevice();
                UpdateTreeListAllPortNames();
                UpdateTreeListTSINames();
                return true;
            }
            return false;
        }

        private void sourceGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Runs only while sources exist. When the DA device is created now, DA signals are
            // rebuilt from all sources. The copy expression is ensured on every call, and the
            // check inside it makes repeats harmless.
            if (Tables.sourceList.Count > 0)
            {
                if (AddInternalDAResourceDevice() == true)
                {
                    RebuildDAInterconnectsFromSource();
                }

                CreateCopyExpression();
            }
        }
        
        private void sourceGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Acts only when exactly one row was removed and the grid's row count is one more than
            // the source count after the removal.
            if (e.RowCount == 1 && sourceGridView.RowCount - 1 == Tables.sourceList.Count)
            {
                // The deleted row's Source carries the references set in
                // CreateSourceSignalsAndOutputControls, which identify the signal, destination and
                // input item to remove.
                Source entry  = (Source)sourceGridView.LastRowDeleted;
                if (entry.referencedInterconnect != null)
                {
                    // TSI configuration is removed before the signal leaves the table. With
                    // FilterDADevice on, DA entries may be hidden from the filtered view, so the
                    // unfiltered list is used.
                    RemoveTSIConfiguration(entry.referencedInterconnect);
                    if (!Config.FilterDADevice)
                    {
                        Tables.Remove(Tables.interconnectList, entry.referencedInterconnect);
                    }
                    else
                    {
                        Tables.Remove(Tables.interconnectList.GetUnfilteredList(), entry.referencedInterconnect);
                    }
                }
                if (entry.referencedDestination != null)
                {
                    // The destination follows the same order and the same filtered or unfiltered
                    // choice as the signal above.
                    RemoveTSIConfiguration(entry.referencedDestination);
                    if (!Config.FilterDADevice)
                    {
                        Tables.Remove(Tables.destList, entry.referencedDestination);
                    }
                    else
                    {
                        Tables.Remove(Tables.destList.GetUnfilteredList(), entry.referencedDestination);
                    }
                }
                // The input item is matched by reference among the DA device's null-indexed
                // inputs, and only the first match is removed.
                if (entry.referencedResourceItem != null)
                {
                    int i;

                    TopologyObject swrtr = Tables.GetSwitcherRouterEntry(Session.DADeviceName);
                    if (swrtr != null)
                    {
                        for (i = 0; i < swrtr[null]._resourceItemInList.Count; i++)
                        {
                            ResourceItemIO io = swrtr[null]._resourceItemInList[i];
                            if (io == entry.referencedResourceItem)
                            {
                                Tables.Remove(swrtr[null]._resourceItemInList, io);
                                break;
                            }
                        }
                    }
                }
            }

            // Once the last source is gone, the first DA router entry and the copy expression are
            // removed. The port device and any "_VIRTUAL_TSI" are not touched here.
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

                        Tables.switcherRouterDeviceList.ApplyFilter();

                        UpdateResourcesForDADevice();
                        break;
                    }
                }

                for (int i = 0; i < Tables.outputControlExpList.GetUnfilteredList().Count; i++)
                {
                    ControlExpression ctlExp;

                    ctlExp = Tables.outputControlExpList.GetUnfilteredList()[i];
                    if (ctlExp.Name == "INTERNAL_SYSTEM_STYLE_COPY")
                    {
                        Tables.Remove(Tables.outputControlExpList.GetUnfilteredList(), ctlExp);

                        UpdateTreeListOutputControlExpressions();
                        break;
                    }
                }
            }

            // The resource tree is refreshed only while the source grid is bound.
            if (sourceGridView.DataSource != null)
            {
                UpdateResourceInOutTree();
            }
        }

        /// <summary>
        /// Discards all DA signals and recreates one per named source, copying the source's
        /// dynamic-column values into the signal grid.
        /// </summary>
        public void RebuildDAInterconnectsFromSource()
        {
            // DA is a series of 1<->1 outputs directly connected to a source.
            // Remove the signals that contain the DA device.

            if (Tables.interconnectList != null)
            {
                // Signals whose OriginName starts with "<DA name>::" are removed along with their
                // grid row keys. Signals with an empty OriginName are removed from the table only.
                // n-- keeps the index on the element that moved into the removed slot.
                for (int n = 0; n < Tables.interconnectList.GetUnfilteredList().Count; n++)
                {
                    if (!String.IsNullOrEmpty(Tables.interconnectList.GetUnfilteredList()[n].OriginName))
                    {
                        if (Tables.interconnectList.GetUnfilteredList()[n].OriginName.StartsWith(Session.DADeviceName + "::"))
                        {
                            signalGridView.RemoveRowKey(Tables.interconnectList.GetUnfilteredList()[n].PrimaryKey);
                            Tables.RemoveAt(Tables.interconnectList.GetUnfilteredList(), n);
                            n--;
                        }
                    }
                    else
                    {
                        Tables.RemoveAt(Tables.interconnectList.GetUnfilteredList(), n);
                        n--;
                    }
                }

                Tables.interconnectList.ApplyFilter();
            }

            for (int k = 0; k < Tables.sourceList.Count; k++)
            {
                Source entry = Tables.sourceList[k];

                // Sources with an empty name get no signal.
                if (!String.IsNullOrEmpty(entry.Name))
                {
                    // A signal with the source's name is reused if one exists, otherwise created.
                    // Either way its origin becomes "<DA name>::<source name>"; for example, DA
                    // name "DA" and source "CAM1" give "DA::CAM1".
                    Interconnect conn = Tables.GetSignalEntry(entry.Name);
                    if (conn == null)
                    {
                        conn = new Interconnect();
                        conn.OriginName = Session.DADeviceName + "::" + entry.Name;
                        conn.Name = entry.Name;
                        Tables.Add(Tables.interconnectList, conn);
                    }
                    else
                    {
                        conn.OriginName = Session.DADeviceName + "::" + entry.Name;
                    }

                    // Each non-empty dynamic value is copied to the signal column with the same
                    // Target and ChildIndex.
                    if (sourceGridView.HasDynamicColumns())
                    {
                        for (int i = sourceGridView.DynamicColumnIndex; i < sourceGridView.ColumnCount; i++)
                        {
                            DynamicColumnInfo sourceInfo = sourceGridView.FindDynamicColumnName(sourceGridView.Columns[i].Name);

                            object ovalue = sourceGridView.GetValue(entry.PrimaryKey, sourceInfo.Name);
                            if (ovalue != null && ovalue.ToString() != "")
                            {
                                DynamicColumnInfo signalInfo = null;

                                foreach (DynamicColumnInfo hi in signalGridView.dynamicColumnList)
                                {
                                    if (hi.Target == sourceInfo.Target && hi.ChildIndex == sourceInfo.ChildIndex)
                                    {
                                        signalInfo = hi;
                                        break;
                                    }
                                }

                                if (signalInfo != null)
                                {
                                    signalGridView.AddKeyValue(conn.PrimaryKey, signalInfo.Name, ovalue);
                                }
                                else
                                {
                                    // When no signal column matches but one exists for the Target,
                                    // columns are appended under that base until its largest child
                                    // index reaches the source's, and the value goes into that
                                    // last column. When the Target has no signal column at all,
                                    // the value is dropped.
                                    signalInfo = signalGridView.FindDynamicColumnTarget(sourceInfo.Target);
                                    if (signalInfo != null)
                                    {
                                        // Add columns until the child index exists.
                                        DynamicColumnInfo lastCol = signalGridView.FindLargestChildIndexCol(signalInfo.BaseIndex);
                                        while (lastCol.ChildIndex < sourceInfo.ChildIndex)
                                        {
                                            signalGridView.AddDynamicColumn(signalGridView.DynamicColumnPrefix, sourceInfo.Target, signalInfo.BaseIndex);
                                            lastCol = signalGridView.FindLargestChildIndexCol(signalInfo.BaseIndex);
                                        }

                                        signalGridView.AddKeyValue(conn.PrimaryKey, lastCol.Name, ovalue);
                                    }
                                }
                            }
                        }
                    }

                    // The source name is recorded as a DA input item with no remainder.
                    if (Config.AddDefaultIONameWhenUsed == true)
                    {
                        AddToResourceInputItem(Session.DADeviceName, null, entry.Name);
                    }
                }
            }

            // Filtering of DA signals is re-enabled according to Config once the rebuild is done.
            Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);
        }

        /// <summary>
        /// Builds the DA signal, destination and input item for one source and links them back to
        /// it. The DA switcher entry must already exist, because it is indexed below without a null
        /// check.
        /// </summary>
        public void CreateSourceSignalsAndOutputControls(Source src)
        {
            Interconnect conn;
            Destination dst;
            DragDropObject fieldRef;
            TopologyObject deviceEntry;
            ResourceItemIO io;

            // Missing styles default to the Config-selected entries of the constant style tables,
            // and a missing redirect style defaults to the first redirect type.
            if (String.IsNullOrEmpty(src.StyleA))
            {
                src.StyleA = Constants.STYLEA_TYPES[Config.StyleADefaultIdx];
            }

            if (String.IsNullOrEmpty(src.StyleB))
            {
                src.StyleB = Constants.STYLEB_TYPES[Config.StyleBDefaultIdx];
            }

            if (String.IsNullOrEmpty(src.RedirectStyle))
            {
                src.RedirectStyle = Constants.REDIRECT_TYPES[0];
            }

            conn = new Interconnect();
            conn.ReadOnly = src.ReadOnly;
            // Here the signal's Name equals its OriginName "<DA name>::<source name>", whereas the
            // rebuild names it by the bare source name.
            conn.OriginName = Session.DADeviceName + "::" + src.Name;
            conn.Name = conn.OriginName;
            Tables.Add(Tables.interconnectList, conn);

            // During a paste operation the filter is not re-enabled here.
            if (!pasteOperationActive)
            {
                Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);
            }

            // The copy expression must exist before the destination below names it as its control
            // style.
            CreateCopyExpression();

            dst = new Destination();
            dst.ReadOnly = src.ReadOnly;
            dst.DeviceOutput = Session.DADeviceName + "::" + src.Name;
            dst.ControlStyleName = "INTERNAL_SYSTEM_STYLE_COPY";

            dst.Name = dst.DeviceOutput;

            // Generate the expression containing the output.
            fieldRef = new DragDropObject();
            // The output's IO spec is wrapped as a drag-drop reference and added as an expression
            // parameter. The raw expression is regenerated only after the parameter is in place.
            fieldRef.AddObjectReference(new IOSpec(dst.DeviceOutput), dst.DeviceOutput, DragDropObjectType.RESOURCE_OUT_IOSPEC);
            dst.GetExpressionLevelParameters().AddParameter(fieldRef.Reference[0], NodeName.ConvertFromDragDropType(fieldRef.Reference[0].type));
            dst.UpdateRawExpression();

            Tables.Add(Tables.destList, dst);

            if (!pasteOperationActive)
            {
                Tables.destList.SetFilterEnable(Config.FilterDADevice);
            }

            // These back-links let RowsRemoved find and delete the linked objects. The signal also
            // points back to the source.
            src.referencedInterconnect = conn;
            src.referencedInterconnect.referencedSource = src;
            src.referencedDestination = dst;

            if (Config.AddDefaultIONameWhenUsed == true)
            {
                // The source name is recorded as a DA output item, in addition to the input item
                // created below.
                AddToResourceOutputItem(Session.DADeviceName, null, src.Name);
            }

            deviceEntry = Tables.GetSwitcherRouterEntry(Session.DADeviceName);

            // The input item copies the source's names, styles, modified flags and priority.
            io = new ResourceItemIO(deviceEntry[null]);
            io.ReadOnly = src.ReadOnly;
            io.Name = src.Name;
            io.ShortName = src.ShortName;
            io.LongName = src.LongName;
            io.SourceAlias = src.SourceAlias;
            io.StyleA = src.StyleA;
            io.StyleB = src.StyleB;
            io.RedirectStyle = src.RedirectStyle;
            io.RedirectModified = src.RedirectModified;
            io.ReentryModified = src.ReentryModified;
            io.AliasNameModified = src.AliasNameModified;
            io.ShortNameModified = src.ShortNameModified;
            io.LongNameModified = src.LongNameModified;
            io.Priority = src.Priority;
            io.IOType = ResourceItemType.INPUT;
            // This Tables.Add overload also receives the device's pkInputs and nameInputsHash
            // alongside its input list.
            Tables.Add(deviceEntry[null]._resourceItemInList, deviceEntry[null].pkInputs, deviceEntry[null].nameInputsHash, io);

            // Stored so that deleting this source removes exactly this item from the DA device.
            src.referencedResourceItem = io;
        }

    }
}
