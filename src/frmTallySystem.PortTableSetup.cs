/*
 * Handles drag-and-drop of tree nodes onto the source grid, writes parsed IO specs into dynamic
 * router columns, and sets up and reacts to the single port grid. SetupPortTable rebinds that grid
 * to the switcher, router, display, LCP or parallel-interface port list. The grid's current data
 * source then decides what the other handlers do. RowsRemoved compares it with each port list to
 * choose which dependent tables to clean, and the protocol combo handler reads the edited port
 * from it. After a protocol pick or a deletion, the handlers rebuild the dynamic switcher/router
 * columns and the availability list, then run passive validation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;
using Renci.SshNet;
using StackExchange.Redis;
using Newtonsoft.Json;
using System.Xml.Schema;
using System.Security.AccessControl;
using System.Linq;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Handles a drop of tree nodes onto the source grid: it builds one drag-drop request from
        /// the nodes and sends it to a dynamic column or to a name column, depending on which cell
        /// was hit.
        /// </summary>
        private void sourceGridView_DragDrop(object sender, DragEventArgs e)
        {
            // The drop point comes from Control.MousePosition, which is in screen coordinates, and
            // is converted to grid client coordinates before the hit test.
            Point ClientPoint = sourceGridView.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hit = sourceGridView.HitTest(ClientPoint.X, ClientPoint.Y);
            String[] formats = e.Data.GetFormats();
            // Only a drop onto a cell, with data present in the first offered format, is handled;
            // that data is cast to a list of tree nodes, so another payload type in that format
            // would throw on the cast.
            if (hit.Type == DataGridViewHitTestType.Cell && e.Data.GetDataPresent(formats[0], false))
            {
                List<TreeNode> trnodes = (List<TreeNode>)e.Data.GetData((formats[0]));
                // A null request ends the drop with no message and no validation.
                DragDropObject dragDropObject = BuildDragDropRequest(trnodes);
                if (dragDropObject != null)
                {
                    if (!sourceGridView[hit.ColumnIndex, hit.RowIndex].ReadOnly)
                    {
                        // Columns from DynamicColumnIndex onward are dynamic; they accept nodes
                        // only if ValidateDraggedNodeSource clears them against the two listed
                        // source kinds.
                        if (sourceGridView.HasDynamicColumns() && hit.ColumnIndex >= sourceGridView.DynamicColumnIndex)
                        {
                            if (ValidateDraggedNodeSource(trnodes, new string[] { "ResourceItemIn", "InputDefinition" }))
                            {
                                DragDrop_ObjectToDynamicColumn(sourceGridView, hit.RowIndex, hit.ColumnIndex, dragDropObject, true);
                            }
                            else
                            {
                                MessageBox.Show("Unable to perform drag and drop operation.  Node(s) are not compatible with the column type.", "Drag Drop Operation Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                        else if (hit.ColumnIndex == SourceShortNameColumn.Index || hit.ColumnIndex == SourceLongNameColumn.Index)
                        {
                            // The short and long name columns take the spec verbatim; a drop on
                            // any other non-dynamic column writes nothing but still reaches the
                            // validation below.
                            DragDrop_IOSpecAsVerbatim(sourceGridView, hit.RowIndex, hit.ColumnIndex, dragDropObject);
                        }

                        // Validation runs for the hit row after every drop on an editable cell,
                        // including a dynamic-column drop that was refused with a message.
                        sourceGridView_PassiveValidation(sender, hit.RowIndex);
                    }
                    else
                    {
                        MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only", "Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the port part of a dropped node name into the row's dynamic column for its
        /// router. Returns false only when ReadSwitcherRouterName cannot parse the node name.
        /// </summary>
        private bool AddIOSpecToDynamicTable(DynamicTableGridView tgv, int rowIndex, NodeName.NodeNameStruct ns)
        {
            string routerLevel = "";
            string routerName = "";
            string portName = "";

            // AddIOSpecToDynamicTable adds IOSpecs to a table that has a matching NodeSpec (matched by Row)

            if (Utils.ReadSwitcherRouterName(ns.destNodeName, ref routerName, ref routerLevel, ref portName) == false)
            {
                return false;
            }
            string rowRouterName = routerName;
            if (routerLevel != "")
            {
                // Example: router R1 at level 2 gives the column key R1[2]; an empty level leaves
                // the key as just R1.
                rowRouterName = rowRouterName + "[" + routerLevel + "]";
            }
            DynamicColumnInfo matchedTemplateColumn = null;
            DynamicColumnInfo rowMatchedColumn = tgv.FindDynamicColumnTarget(rowRouterName);
            if (rowMatchedColumn != null)
            {
                matchedTemplateColumn = rowMatchedColumn;
                // Check if row matches a column, AND no existing value, in which case we insert here
                if (tgv[rowMatchedColumn.ColumnIndex, rowIndex].Value == null || tgv[rowMatchedColumn.ColumnIndex, rowIndex].Value.ToString() == "")
                {
                    // The cell stores only the port part returned by ReadSwitcherRouterName, not
                    // the whole node name.
                    tgv[rowMatchedColumn.ColumnIndex, rowIndex].Value = portName;
                    return true;
                }
            }

            // A column was found with existing value, or no column found at all

            // Add a fresh new corresponding IOSpec column, with row as the template to match existing columns
            if (matchedTemplateColumn != null)
            {
                // An occupied cell is not overwritten. Instead a new column is added with the same
                // prefix and key, placed using the matched column's BaseIndex, and the port goes
                // into it. If no column matched at all, nothing is written and true is still
                // returned.
                DynamicColumnInfo newDynamicColumnInfo = tgv.FindDynamicColumnName(tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, rowRouterName, matchedTemplateColumn.BaseIndex));  
                tgv[newDynamicColumnInfo.ColumnIndex, rowIndex].Value = portName;
            }
            return true;
        }

        /// <summary>
        /// Works like AddIOSpecToDynamicTable, but the column is found by the caller's expectedID
        /// and the full destNodeName is stored. The parse only decides whether to continue; its
        /// router, level and port outputs are not used afterwards.
        /// </summary>
        private bool AddIOSpecToDynamicTableNoMatch(DynamicTableGridView tgv, string expectedID, int rowIndex, NodeName.NodeNameStruct ns)
        {
            string routerLevel = "", routerName = "", portName = "";

            // AddIOSpecToDynamicTableNoMatch adds incoming IOSpecs to a table that has no matching NodeSpec (not matched by Row)

            if (Utils.ReadSwitcherRouterName(ns.destNodeName, ref routerName, ref routerLevel, ref portName) == false)
            {
                return false;
            }

            DynamicColumnInfo matchedTemplateColumn = null;

            // A column was found with existing value, or no column found at all

            DynamicColumnInfo expectedMatchedColumn = tgv.FindDynamicColumnTarget(expectedID);
            {
                if (expectedMatchedColumn != null)
                {
                    matchedTemplateColumn = expectedMatchedColumn;
                    // Check if row matches a column, AND no existing value, in which case we insert here
                    if (tgv[expectedMatchedColumn.ColumnIndex, rowIndex].Value == null || tgv[expectedMatchedColumn.ColumnIndex, rowIndex].Value.ToString() == "")
                    {
                        tgv[expectedMatchedColumn.ColumnIndex, rowIndex].Value = ns.destNodeName;
                        return true;
                    }
                }
            }

            // Add a fresh new corresponding IOSpec column, with row as the template to match existing columns
            if (matchedTemplateColumn != null)
            {
                // A matched but occupied column lends its BaseIndex to the new column. With no
                // match, a column is added under expectedID with no base index, so the node name
                // is always written once the parse succeeds.
                DynamicColumnInfo newDynamicColumnInfo = tgv.FindDynamicColumnName(tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, expectedID, matchedTemplateColumn.BaseIndex));
                tgv[newDynamicColumnInfo.ColumnIndex, rowIndex].Value = ns.destNodeName;
            }
            else
            {
                DynamicColumnInfo newDynamicColumnInfo = tgv.FindDynamicColumnName(tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, expectedID));
                tgv[newDynamicColumnInfo.ColumnIndex, rowIndex].Value = ns.destNodeName;
            }
            return true;
        }

        /// <summary>
        /// Rebinds the shared port grid to the port list chosen by t, together with that list's
        /// protocol list, type choices, visible columns and side panel. A table type that matches
        /// none of the branches leaves the grid bound as before, but columns are still unlocked and
        /// the panel still refreshed.
        /// </summary>
        private void SetupPortTable(TableType t)
        {
            {
                string strTitle = "";

                // For Mono: a picked Protocol never commits (Mono does not turn its name back into
                // the Device; the pick is already in the port), so its combo is still open here and
                // the TSI items below would be synced into it.
                if (!portDeviceGridView.EndEdit())
                    portDeviceGridView.CancelEdit();
                // The TSI combo is rebuilt from the TSI system list on every call;
                // SafeGridComboBoxAdd skips empty names.
                PortTSIColumn.Items.Clear();
                for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                {
                    SafeGridComboBoxAdd(ref PortTSIColumn, TSISystemList.tsiSystemList[i].Name);
                }

                // All editable port columns are unlocked and the configuration panel enabled
                // before the per-table setup, so a table is never left locked from an earlier
                // state.
                LockPortColumns(false);

                // The session's modified flag from before the rebinding is kept here and handed
                // back to SetModifiedSession at the end.
                bool initialModifiedState = Session.Modified;
                if (t == TableType.SWR_PORTS)
                {
                    strTitle = "Comm Port Setup - Switchers";
                    // Each table's protocol list is set before its rows are bound. For Mono: its
                    // grid gives a combo column's list to the cells it makes from then on only.
                    PortProtocolColumn.DataSource = ResourceDeviceTemplate.RDSwitcherList;
                    portDeviceGridView.DataSource = PortDeviceList.swrPortDeviceList;
                    // Clearing the current cell after each rebinding leaves no cell of the newly
                    // bound list selected.
                    portDeviceGridView.CurrentCell = null;
                    PortTypeColumn.Items.Clear();
                    PortTypeColumn.Items.Add("Switcher");
                    portDeviceGridView.AllowUserToDeleteRows = true;
                    // When ColumnVisibilityOverride is set, the columns keep their current
                    // visibility; only these show and hide calls are skipped.
                    if (!portDeviceGridView.ColumnVisibilityOverride)
                    {
                        portDeviceGridView.ShowColumns(new DataGridViewColumn[] { PortProtocolColumn });
                        portDeviceGridView.HideColumns(new DataGridViewColumn[] { PortAliasColumn, PortTypeColumn, RouterLevelColumn, ParallelPortColumn, ParallelAddressColumn, UMDGroupNameColumn, UMDPrimaryIPColumn });
                    }
                    portsSplitContainer.Panel2Collapsed = false;
                }
                else if (t == TableType.RTR_PORTS)
                {
                    strTitle = "Comm Port Setup - Routers";
                    PortProtocolColumn.DataSource = ResourceDeviceTemplate.RDRouterList;
                    portDeviceGridView.DataSource = PortDeviceList.rtrPortDeviceList;
                    portDeviceGridView.CurrentCell = null;
                    PortTypeColumn.Items.Clear();
                    PortTypeColumn.Items.Add("Router");
                    portDeviceGridView.AllowUserToDeleteRows = true;
                    if (!portDeviceGridView.ColumnVisibilityOverride)
                    {
                        portDeviceGridView.ShowColumns(new DataGridViewColumn[] { PortProtocolColumn, RouterLevelColumn });
                        portDeviceGridView.HideColumns(new DataGridViewColumn[] { PortAliasColumn, PortTypeColumn, ParallelPortColumn, ParallelAddressColumn, UMDGroupNameColumn, UMDPrimaryIPColumn });
                    }
                    portsSplitContainer.Panel2Collapsed = false;
                }
                else if (t == TableType.UMD_PORTS)
                {
                    strTitle = "Comm Port Setup - Displays";
                    PortProtocolColumn.DataSource = StatusDeviceTemplate.umdDeviceList;
                    portDeviceGridView.DataSource = PortDeviceList.umdPortDeviceList;
                    portDeviceGridView.CurrentCell = null;
                    PortTypeColumn.Items.Clear();
                    PortTypeColumn.Items.Add("UMD");
                    portDeviceGridView.AllowUserToDeleteRows = true;
                    if (!portDeviceGridView.ColumnVisibilityOverride)
                    {
                        portDeviceGridView.ShowColumns(new DataGridViewColumn[] { PortProtocolColumn, UMDGroupNameColumn, UMDPrimaryIPColumn });
                        portDeviceGridView.HideColumns(new DataGridViewColumn[] { PortAliasColumn, PortTypeColumn, RouterLevelColumn, ParallelPortColumn, ParallelAddressColumn });
                    }   
                    portsSplitContainer.Panel2Collapsed = false;
                }
                else if (t == TableType.LCP_PORTS)
                {
                    strTitle = "Comm Port Setup - LCP Ports";
                    // LCP ports reuse the switcher protocol list, although the protocol column is
                    // hidden below for this table.
                    PortProtocolColumn.DataSource = ResourceDeviceTemplate.RDSwitcherList;
                    portDeviceGridView.DataSource = PortDeviceList.lcpPortDeviceList;
                    portDeviceGridView.CurrentCell = null;
                    PortTypeColumn.Items.Clear();
                    PortTypeColumn.Items.Add("LCP");
                    portDeviceGridView.AllowUserToDeleteRows = true;
                    if (!portDeviceGridView.ColumnVisibilityOverride)
                    {
                        portDeviceGridView.ShowColumns(new DataGridViewColumn[] { PortNameColumn, PortTSIColumn, PortFillerColumn });
                        portDeviceGridView.HideColumns(new DataGridViewColumn[] { PortAliasColumn, ParallelAddressColumn, ParallelPortColumn, PortProtocolColumn, PortTypeColumn, PortUniqueIDColumn, RouterLevelColumn, UMDGroupNameColumn, UMDPrimaryIPColumn });
                    }
                    portsSplitContainer.Panel2Collapsed = false;
                }
                else if (t == TableType.PARALLEL_INTERFACE_PORTS)
                {
                    strTitle = "Comm Port Setup - Parallel Interface Ports";
                    // Only the parallel table makes the type column writable again and fills it
                    // with several interface kinds; each other table gets one fixed type string.
                    PortTypeColumn.ReadOnly = false;
                    PortTypeColumn.Items.Clear();
                    PortTypeColumn.Items.Add("4211");
                    PortTypeColumn.Items.Add("TXI-Series");
                    PortTypeColumn.Items.Add("RCP");
                    PortTypeColumn.Items.Add("Virtual GPI (TCP/IP)");
                    PortTypeColumn.Items.Add("Virtual GPI (Serial)");
                    PortTypeColumn.Items.Add("Ember+");
                    PortTypeColumn.Items.Add("GrassValleyLDK");
                    PortTypeColumn.Items.Add("ModBusRtu");
                    PortTypeColumn.Items.Add("ModBusAscii");
                    PortTypeColumn.Items.Add("Smpte2110");
                    PortTypeColumn.Items.Add("Future");
                    // The protocol column still gets the parallel interface list, although it is
                    // hidden below for this table.
                    PortProtocolColumn.DataSource = StatusDeviceTemplate.parallelInterfaceList;
                    portDeviceGridView.DataSource = PortDeviceList.gpiPortDeviceList;
                    portDeviceGridView.CurrentCell = null;
                    portDeviceGridView.AllowUserToDeleteRows = true;
                    if (!portDeviceGridView.ColumnVisibilityOverride)
                    {
                        portDeviceGridView.ShowColumns(new DataGridViewColumn[] { PortTypeColumn, ParallelPortColumn, ParallelAddressColumn });
                        portDeviceGridView.HideColumns(new DataGridViewColumn[] { PortAliasColumn, PortProtocolColumn, RouterLevelColumn, UMDGroupNameColumn, UMDPrimaryIPColumn });
                    }
                    // The configuration panel is collapsed only for parallel interface ports.
                    portsSplitContainer.Panel2Collapsed = true;               
                    // Grid row i is taken to be list entry i. Ports of type 4212 get a read-only
                    // grey parallel-port cell; cells of other types are not reset here.
                    for (int i = 0; i < PortDeviceList.gpiPortDeviceList.Count; i++)
                    {
                        if (PortDeviceList.gpiPortDeviceList[i].Type == PortDeviceType.PARALLEL_4212)
                        {
                            portDeviceGridView[ParallelPortColumn.Index, i].ReadOnly = true;
                            portDeviceGridView[ParallelPortColumn.Index, i].Style.BackColor = Color.Gainsboro;
                        }
                    }
                }

                // The title changes only when the grid grants table access; otherwise the previous
                // title stays.
                if (portDeviceGridView.AccessToTable)
                {
                    TitleText = strTitle;
                }

                // The configuration panel is refreshed for whatever row is current after
                // rebinding, which may be none.
                UpdateDeviceConfigurationPanel(portDeviceGridView.CurrentRow);
                SetModifiedSession(initialModifiedState, false);

            }
        }

        /// <summary>
        /// Sets ReadOnly on eight port columns together and enables the configuration panel only
        /// when they are unlocked. The UMD group and primary IP columns are not changed here.
        /// </summary>
        private void LockPortColumns(bool lockColumns)
        {
            PortNameColumn.ReadOnly = lockColumns;
            PortAliasColumn.ReadOnly = lockColumns;
            PortProtocolColumn.ReadOnly = lockColumns;
            PortTSIColumn.ReadOnly = lockColumns;
            PortTypeColumn.ReadOnly = lockColumns;
            RouterLevelColumn.ReadOnly = lockColumns;
            ParallelPortColumn.ReadOnly = lockColumns;
            ParallelAddressColumn.ReadOnly = lockColumns;
            portsSplitContainer.Panel2.Enabled = !lockColumns;
        }

        /// <summary>
        /// Adds s to the column's items unless s is null or empty or the column is null.
        /// </summary>
        private void SafeGridComboBoxAdd(ref DataGridViewComboBoxColumn column, string s)
        {
            if (!String.IsNullOrEmpty(s))
            {
                if (column != null)
                {
                    column.Items.Add(s);
                }
            }
        }

        /// <summary>
        /// Adds each entry of pd with a non-null Name to the all-ports list through Tables.Add.
        /// Entries with a null Name are skipped; entries with an empty name are still added.
        /// </summary>
        private void AddPortDeviceToAllPortsTable(BindingList<PortDevice> pd)
        {
            for (int i = 0; i < pd.Count; i++)
            {
                if (pd[i].Name != null)
                {
                    Tables.Add(PortDeviceList.allPortDeviceList, pd[i]);
                    // After each add, the list's last element gets its Type set from the source
                    // entry.
                    PortDeviceList.allPortDeviceList[PortDeviceList.allPortDeviceList.Count - 1].Type = pd[i].Type;
                }
            }
        }

        private void layoutTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
        }

        private void expressionTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {

        }

        /// <summary>
        /// Runs passive validation of the row on each cell validation; e.Cancel is never set, so
        /// focus is never held in the cell.
        /// </summary>
        private void portDeviceGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            portDeviceGridView_PassiveValidation(sender, e.RowIndex);
         }

        private void portDeviceGridView_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            // Header-row events carry RowIndex -1 and are ignored.
            if (e.RowIndex >= 0)
            {
                PortDevice port = (PortDevice)((IList)portDeviceGridView.DataSource)[e.RowIndex];
                if (e.ColumnIndex == PortProtocolColumn.Index)
                {
                    if (port.Type != PortDeviceType.NONE)
                    {
                        // Given the check above, only UMD and ROUTER ports reach the lookup below.
                        if (port.Type == PortDeviceType.UMD || port.Type == PortDeviceType.ROUTER || port.Type == PortDeviceType.NONE)
                        {
                            // A flat array of type/list pairs, read two at a time: the even slot
                            // holds a device type and the next slot holds its device list.
                            object[] tables = new object[]
                            {
                                PortDeviceType.UMD, Tables.umdDeviceList,
                                PortDeviceType.ROUTER, Tables.destList,
                                PortDeviceType.SWITCHER, Tables.destList
                            };
                            for (int i = 0; i < tables.Length; i += 2)
                            {
                                if ((PortDeviceType)tables[i] == port.Type)
                                {
                                    foreach (object item in ((IList)tables[i + 1]))
                                    {
                                        // Each device in that list bound to this port re-applies
                                        // its predefined parameters, propagates expression
                                        // parameters and rebuilds its raw expression, in that
                                        // order. Each item must implement IPortDevice,
                                        // IMonitorControl and IRawExpression, or the casts throw.
                                        if (((IPortDevice)item).Port == port)
                                        {
                                            ((IMonitorControl)item).ApplyPredefinedObjectParameters(((IMonitorControl)item).GetMonitorControl());
                                            ((IMonitorControl)item).GetMonitorControl().PropagateExpressionParameters();
                                            ((IRawExpression)item).UpdateRawExpression();
                                        }
                                    }
                                    // Only the first pair whose type matches the port's type is
                                    // scanned.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After rows leave the port grid, refreshes tree names and removes or unbinds anything
        /// that referred to the deleted port, which the grid reports through LastRowDeleted.
        /// </summary>
        private void portDeviceGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // The tree names come from currentGridView's source, while the cleanup below branches
            // on portDeviceGridView's source.
            if (currentGridView != null)
            {
                if (currentGridView.DataSource is BindingList<PortDevice>)
                {
                    BindingList<PortDevice> bl = (BindingList<PortDevice>)currentGridView.DataSource;
                    UpdateTreeListPortNames(bl);
                    if (portDeviceGridView.LastRowDeleted != null)
                    {
                        if (portDeviceGridView.DataSource == PortDeviceList.swrPortDeviceList || portDeviceGridView.DataSource == PortDeviceList.rtrPortDeviceList)
                        {
                            // Delete associated switcher router entry
                            for (int i = 0; i < Tables.switcherRouterDeviceList.GetUnfilteredList().Count; i++)
                            {
                                // The first switcher/router entry bound to the deleted port is
                                // removed. The filtered view is then reapplied from the
                                // unfiltered list.
                                if (Tables.switcherRouterDeviceList.GetUnfilteredList()[i].Port == (PortDevice)portDeviceGridView.LastRowDeleted)
                                {
                                    Tables.RemoveAt(Tables.switcherRouterDeviceList.GetUnfilteredList(), i);
                                    Tables.switcherRouterDeviceList.ApplyFilter();
                                    break;
                                }
                            }
                            // The entries of duplicate rows are all bound to the first port of their
                            // name, so the entries of the deleted port's name beyond the switcher and
                            // router ports still so named are removed too, last first.
                            string gone = ((PortDevice)portDeviceGridView.LastRowDeleted).Name;
                            // named is gathered after the bound entry above has been removed.
                            // Example: three entries named SW1 and one switcher or router port
                            // still named SW1 give a loop from 2 down to 1, which removes named[2]
                            // and named[1] and keeps named[0]. If no port of that name is left,
                            // all the entries are removed.
                            List<TopologyObject> named = Tables.switcherRouterDeviceList.GetUnfilteredList().Where(s => s.Name == gone).ToList();
                            for (int i = named.Count - 1; i >= PortDeviceList.swrPortDeviceList.GetUnfilteredList().Concat(PortDeviceList.rtrPortDeviceList.GetUnfilteredList()).Count(p => p.Name == gone); i--)
                                Tables.Remove(Tables.switcherRouterDeviceList.GetUnfilteredList(), named[i]);
                            Tables.switcherRouterDeviceList.ApplyFilter();
                            // With the switcher/router entries gone, both dynamic column sets and
                            // the availability list are rebuilt.
                            UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                            UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
                            availableResourceDevices.UpdateAvailabilityList();
                        }
                        if (portDeviceGridView.DataSource == PortDeviceList.lcpPortDeviceList)
                        {
                            // Removing an LCP row only shows an error message box; no dependent
                            // data is changed.
                            MessageBox.Show("Unhandled case in " + Utils.__FUNCTION__("portDeviceGridView_RowsRemoved"), "Unhandled event", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else if (portDeviceGridView.DataSource == PortDeviceList.gpiPortDeviceList)
                        {
                            // Every interface device list whose entries hold a Port, LCP devices
                            // included; the loop below casts each list's items to
                            // ParallelInterfaceDevice.
                            object[] gpiWithPort = new object[] { Tables.interfaceDevice4211List, Tables.interfaceDevice4212List , Tables.interfaceDeviceRCPList, Tables.LCPDeviceList, Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceFutureList };

                            foreach (object gpiList in gpiWithPort)
                            {
                                foreach (ParallelInterfaceDevice gpi in (IList)gpiList)
                                {
                                    if (gpi.Port == portDeviceGridView.LastRowDeleted)
                                    {
                                        // Devices stay in their lists but lose the port reference;
                                        // the GPI output and input unit trees are then refreshed
                                        // to match.
                                        gpi.Port = null;
                                    }
                                }
                            }
                            UpdateTreeListGPIOutputUnits();
                            UpdateTreeListGPIInputUnits();
                        }
                        // Clearing the record means a later RowsRemoved with no new deletion skips
                        // this cleanup.
                        portDeviceGridView.ClearLastDeletedRow();
                    }
                    // The resource in/out tree is refreshed for any removal from a port list,
                    // whether or not a deleted row was recorded.
                    UpdateResourceInOutTree();
                }
            }
        }

        /// <summary>
        /// The grid reuses its editing combo box, so the handler is removed before it is added,
        /// which leaves it attached exactly once.
        /// </summary>
        private void portDeviceGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (portDeviceGridView.CurrentCell.ColumnIndex == PortProtocolColumn.Index)
            {
                ComboBox cb = e.Control as ComboBox;
                if (cb != null)
                {
                    cb.SelectedIndexChanged -= comboBox_SelectedIndexChanged;
                    cb.SelectedIndexChanged += comboBox_SelectedIndexChanged;
                }
            }
        }

        /// <summary>
        /// Applies a protocol pick as soon as the editing combo's selection changes, before the
        /// cell value is committed.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (((DataGridViewComboBoxEditingControl)sender).EditingControlDataGridView.CurrentCell.ColumnIndex == PortProtocolColumn.Index)
            {
                int i = ((ComboBox)sender).SelectedIndex;
                // The port is the bound list entry at the current row.
                PortDevice port = (PortDevice)((IList)portDeviceGridView.DataSource)[portDeviceGridView.CurrentCell.RowIndex];
                // SelectedIndex -1 means no selection. An index outside the combo items also
                // clears deviceInfo instead of throwing.
                if (i == -1)
                {
                    port.deviceInfo = null;
                }
                // For Mono: a column with a DataSource keeps Items empty; its editing combo holds them.
                else if (i < ((ComboBox)sender).Items.Count)
                {
                    DeviceTemplateInfo r = ((DeviceTemplateInfo)((ComboBox)sender).Items[i]);
                    // The combo item is cast to DeviceTemplateInfo and becomes the port's
                    // template.
                    port.deviceInfo = r;
                }
                else
                {
                    port.deviceInfo = null;
                }
                // Comm parameters are reset to the defaults for the new template, or for no
                // template, before the panel is redrawn.
                port.SetDefaultCommParameters(port);
                UpdateDeviceConfigurationPanel(portDeviceGridView.CurrentRow);

                if (port.Device != null)
                {
                    // Only NONE and ROUTER devices trigger the switcher/router refresh below.
                    if (port.Device.Type == PortDeviceType.NONE || port.Device.Type == PortDeviceType.ROUTER)
                    {
                        // A NONE device with a non-empty primary-column value gets default
                        // PGM, PST and EXT output buses on its switcher/router entry, when one
                        // exists under that name.
                        if ((port.Device.Type == PortDeviceType.NONE) && (portDeviceGridView[portDeviceGridView.PrimaryColumnIndex, portDeviceGridView.CurrentCell.RowIndex].Value != null))
                        {
                            if (portDeviceGridView[portDeviceGridView.PrimaryColumnIndex, portDeviceGridView.CurrentCell.RowIndex].Value.ToString() != "")
                            {
                                TopologyObject swr = Tables.GetSwitcherRouterEntry(portDeviceGridView[portDeviceGridView.PrimaryColumnIndex, portDeviceGridView.CurrentCell.RowIndex].Value.ToString());
                                if (swr != null)
                                {
                                    CreateDefaultSwitcherOutputBus(swr,SwitcherBusType.PGM);
                                    CreateDefaultSwitcherOutputBus(swr,SwitcherBusType.PST);
                                    CreateDefaultSwitcherOutputBus(swr,SwitcherBusType.EXT);
                                }
                            }
                        }
                        // Dynamic columns, resource item names and availability are rebuilt after
                        // any such pick, whether or not buses were added.
                        UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                        UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
                        UpdateAllResourceItemNames();
                        availableResourceDevices.UpdateAvailabilityList();
                    }
                }
                // Every pick, including a cleared one, then runs the cell change logic and the row
                // validation and marks the session modified.
                portDeviceGridView_CellChangeLogic(port, portDeviceGridView.CurrentCell.RowIndex);
                portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentCell.RowIndex);
                SetModifiedSession(true, true);
            }
        }
    }
}
