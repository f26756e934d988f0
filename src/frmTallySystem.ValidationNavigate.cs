/*
 * Switches the parallel-device grid to a given data set and tree node, rebuilds a tally area's
 * destination columns from each entry's destination list, and jumps to the table, page and cell
 * named by a validation error. The parallel-device path unbinds the grid, swaps column sources and
 * the data source while tree painting is off, then validates each row and selects the matching
 * node under "parallelDevices". The session's modified flag is read at the start of that path and
 * handed back to SetModifiedSession at the end. The validation path reposts itself to the UI
 * thread when called from elsewhere. For row-level errors on port devices it also shows the
 * matching configuration panel and runs the cell-change logic for each feature the device's port
 * usage enables.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TallyConsoleApplication.Properties;
using System.Collections;
using System.ComponentModel.Design;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        #region 3.8 Compatibility

        /// <summary>
        /// Rebinds ParallelDeviceGridView to the given lists and hash tables and selects the tree
        /// node keyed ParallelDeviceNodeName under "parallelDevices". Column visibility is only
        /// changed when ColumnVisibilityOverride is false. The title, tab and current cell are only
        /// changed when showTable is true and the grid reports AccessToTable. With showTable false,
        /// only currentGridView is repointed.
        /// </summary>
        private void NavigateToThirdPartyGPITable<T>(Hashtable ParallelDeviceGridView_primaryKeyHashTable, Hashtable ParallelDeviceGridView_nameKeyHashTable, string[] ParallelDeviceSizeColumn_DataSource, string[] ParallelDevicePortColumn_DataSource, SortableBindingList<T> ParallelDeviceGridView_DataSource, string ParallelDeviceGridView_PrefixKey, string ParallelDeviceTitle, string ParallelDeviceNodeName, int ListCount, bool showTable)
        {
            ParallelDeviceGridView.primaryKeyHashTable = ParallelDeviceGridView_primaryKeyHashTable;
            ParallelDeviceGridView.nameKeyHashTable = ParallelDeviceGridView_nameKeyHashTable;
            if (!overrideShowPortConfigurationPanel)
            {
                portConfigurationPanel.Visible = true;
                MVPConfigurationPanel.Visible = false;
            }
            // Read before any rebinding or validation so the flag as it stood on entry is what
            // SetModifiedSession receives at the end.
            bool sessionModified = Session.Modified;

            if (!ParallelDeviceGridView.ColumnVisibilityOverride)
            {
                ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[]
                {
                    ParallelDeviceIPAddressColumn,
                    ParallelDeviceDeviceAddressColumn,
                    ParallelDeviceIPPortColumn
                });
                ParallelDeviceGridView.HideColumns(new DataGridViewColumn[]
                {
                    ParallelDeviceRCPSerialColumn,
                    ParallelDeviceSizeColumn,
                    ParallelDeviceTXITypeColumn,
                    ParallelDeviceTCPColumn,
                    ParallelDeviceGroupNameColumn
                });
            }
            // Tree painting and grid tree updates stay off while the data source is swapped.
            // UpdateTree is restored once the new source is bound, and paintTree just before
            // validation.
            paintTree = false;
            ParallelDeviceGridView.UpdateTree = false;
            // The old binding is removed before the column sources and the new list are set, so
            // the grid is never bound to the old list while the new column sources are in place.
            RemoveParallelDeviceGridViewDataSource();
            ParallelDeviceSizeColumn.DataSource = ParallelDeviceSizeColumn_DataSource;
            ParallelDevicePortColumn.DataSource = ParallelDevicePortColumn_DataSource;
            ParallelDeviceGridView_DataSource.ResetBindings();
            ParallelDeviceGridView.DataSource = ParallelDeviceGridView_DataSource;
            ParallelDeviceGridView.PrefixKey = ParallelDeviceGridView_PrefixKey;
            ParallelDeviceGridView.UpdateTree = true;
            if (showTable)
            {
                if (ParallelDeviceGridView.AccessToTable)
                {
                    this.TitleText = ParallelDeviceTitle;
                    // Selects the resource tab at index 7.
                    resourceTableTab.SelectedIndex = 7;
                    currentGridView = ParallelDeviceGridView;
                    currentGridView.CurrentCell = null;
                }
            }
            else
            {
                currentGridView = ParallelDeviceGridView;
            }
            paintTree = true;
            // Passive validation runs for row indexes 0 to ListCount - 1. A ListCount of 0
            // validates nothing.
            for (int n = 0; n < ListCount; ++n)
            {
                ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, n);
            }
            SelectAreaTabPage(GPIsTabPage);
            UnselectAllNodesForAllTreeViews(GPIInputTree);
            GPIInputTree.UnselectAll();
            _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes[ParallelDeviceNodeName];
            GPIInputTree.SelectNode(_currentSelectedTreeNode);

            SetModifiedSession(sessionModified, false);
        }

        /// <summary>
        /// Unbinds the grid, then clears and repaints it. Callers rebind afterwards.
        /// </summary>
        private void RemoveParallelDeviceGridViewDataSource()
        {
            ParallelDeviceGridView.DataSource = null;
            ParallelDeviceGridView.Clear();
            ParallelDeviceGridView.Refresh();
        }

        /// <summary>
        ///     UpdateTallyAreaDynamicColumns repopulates the dynamic columns for a specific TallyArea.  When a dynamic column is repopulated,
        ///     a Redo is generated for each column due to TallyAreaGridView calling ReconcileDynamicColumn.  In order to prevent
        ///     excessive Redo generation, we store the backup dest list in the entry objects instead of in each individual column,
        ///     and then repopulate the dynamic columns with the same backup list, reading in the number of dest separators set to 0.
        ///     This makes it so that there's one Redo entry that is then Invoked multiple times to repopulate each column.
        /// </summary>
        /// <param name="tgv">the dynamic column to be repopulated</param>
        /// <param name="tallyArea">The TallyArea object that will be used to repopulate the table</param>
        public void UpdateTallyAreaDynamicColumns(DynamicTableGridView tgv, TallyArea tallyArea)
        {
            // backup dest lists first

            for (int i = 0; i < tallyArea._entryTable.Count; ++i)
            {
                // A separate copy of the list, so changes made to _destinationList while columns
                // are removed below do not reach the backup.
                tallyArea._entryTable[i]._backupDestList = new List<Destination>(tallyArea._entryTable[i]._destinationList);
            }

            // then clear entire table
            while (tgv.DynamicColumnCount > 0)
            {
                tgv.RemoveDynamicColumn(tgv.DynamicColumnIndex);
            }

            // then resume adding dest columns by getting destinationList from backup list (this prevents Redos from building up when ReconcileDynamicColumn is invoked)
            for (int i = 0; i < tallyArea._entryTable.Count; ++i)
            {
                // Assigns the backup list object itself, so after this loop _destinationList and
                // _backupDestList refer to the same list.
                tallyArea._entryTable[i]._destinationList = tallyArea._entryTable[i]._backupDestList;
            }

            // must first handle error cases:
            bool emptyDestLists = true;

            // The scan stops at the first entry with at least one destination. With no entries at
            // all, emptyDestLists stays true.
            for (int i = 0; i < tallyArea._entryTable.Count; ++i)
            {
                if (tallyArea._entryTable[i]._destinationList.Count > 0)
                {
                    emptyDestLists = false;
                    break;
                }
            }

            if (emptyDestLists)
            {
                // When every list is empty, one destination column is still added, so the table
                // never ends with zero dynamic columns.
                tgv.AddDynamicColumn("Destination", "1", 0);
            }
            else
            {
                // Turned off for the cell writes below and back on after them.
                allowTallyAreaUpdateOfRawExpressions = false;

                for (int i = 0; i < tallyArea._entryTable.Count; ++i)
                {
                    // Iterates a snapshot, so cell writes that change the entry's list do not
                    // alter this loop.
                    List<Destination> destList = new List<Destination>(tallyArea._entryTable[i]._destinationList);

                    for (int j = 0; j < destList.Count; j++)
                    {
                        // Columns are added lazily, so the count grows to the longest list. For
                        // example, with entries holding 2 and 3 destinations, the first entry adds
                        // two columns and the second adds only the third.
                        if (j >= tgv.DynamicColumnCount)
                        {
                            tgv.AddDynamicColumn("Destination", "1", 0);
                        }
                        // Destination j of entry i is written to column j + 1 of row i.
                        tgv[j + 1, i].Value = destList[j];
                    }
                }

                allowTallyAreaUpdateOfRawExpressions = true;
            }
            // Assigning the property its own value runs its setter again over the columns that now
            // exist.
            tgv.AllDynamicColumnsVisible = tgv.AllDynamicColumnsVisible;
        }

        /// <summary>
        /// Selects the error's table, page and cell. Calls from a non-UI thread are reposted
        /// through BeginInvoke and return at once. Every grid's current cell and cell-group
        /// selection is cleared first, so no earlier selection remains.
        /// </summary>
        public void SessionValidationNavigate(ValidationResult result, int errorItemIdx)
        {
            if (!this.InvokeRequired)
            {
                DynamicTableGridView[] gridViews = gridViewList;
                foreach (DynamicTableGridView tgv in gridViews)
                {
                    tgv.CurrentCell = null;
                    tgv.selectedCellGroupStart = tgv.selectedCellGroupEnd = null;
                }

                ValidationResult.ErrorEntry tableCellError = result.GetErrorList()[errorItemIdx];

                TableType currentTableType = GetCurrentTableType(result.DataSource);

                // Legacy and multi tally-area types are mapped to their list table types before
                // navigating.
                if (currentTableType == TableType.LEGACY_TALLY_AREAS)
                {
                    currentTableType = TableType.SINGLE_CR_TALLY_AREA_LIST;
                }
                else if (currentTableType == TableType.MULTI_TALLY_AREAS)
                {
                    currentTableType = TableType.MULTI_CR_TALLY_AREA_LIST;
                }

                // An unknown table type is only traced and navigation still goes ahead with
                // UNKNOWN.
                if (currentTableType == TableType.UNKNOWN)
                {
                    Trace.WriteException(new Exception("Unrecognized table type in SessionValidationNavigate"), false, false);
                }

                NavigateToTable(currentTableType, result.TableParams, true);

                // The page is selected before the status is shown. The index is zero-based, so
                // CurrentPageIndex 0 with PageCount 3 is shown as page 1 of 3.
                this.currentGridView.SelectPage(tableCellError._errPage);
                this.ShowGridViewPageStatus(this.currentGridView.CurrentPageIndex + 1, this.currentGridView.PageCount, true);

                // A column index of -1 marks an error on the whole row. Any other value names the
                // exact cell.
                if (tableCellError._errColIdx != -1)
                {
                    // A hidden cell is not made current. A message is shown instead.
                    if (this.currentGridView[tableCellError._errColIdx, tableCellError._errRowIdx].Visible)
                    {
                        this.currentGridView.CurrentCell = this.currentGridView[tableCellError._errColIdx, tableCellError._errRowIdx];
                    }
                    else
                    {
                        MessageBox.Show("Cell cannot be shown because it is not visible on any page.  Please remove any applied\n" +
                                        "custom interfaces first or manually making the column visible in the table.", "Cell Not Accessible", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    // For row errors, the cell at the mapped index of column 0 in the error row
                    // becomes current.
                    this.currentGridView.CurrentCell = this.currentGridView[this.currentGridView._mappedColumn.ToIdx(0), tableCellError._errRowIdx];
                    // The row item is cast to PortDevice, so row-level errors must come from a
                    // grid whose data source is an IList of PortDevice. Any other item type throws
                    // InvalidCastException.
                    PortDevice currentServer = (PortDevice)((IList)this.currentGridView.DataSource)[tableCellError._errRowIdx];

                    // With no PortUsage, neither panel nor any cell-change logic is touched.
                    if (currentServer.PortUsage != null)
                    {
                        // UMD devices whose legacy device index equals TALLY_MAP_INPUTS_TAB get
                        // the MVP panel. All other devices get the port panel plus logic for each
                        // enabled feature.
                        if (currentServer.Type == PortDeviceType.UMD && currentServer.GetStatusDeviceInfo().LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB)
                        {
                            if (!overrideShowPortConfigurationPanel)
                            {
                                MVPConfigurationPanel.Visible = true;
                                portConfigurationPanel.Visible = false;
                            }
                            portDeviceConfigPanel_MVPList_CellChangeLogic();
                        }
                        else
                        {
                            if (!overrideShowPortConfigurationPanel)
                            {
                                MVPConfigurationPanel.Visible = false;
                                portConfigurationPanel.Visible = true;
                            }
                            // Both the password and user-name logic depend on UseUsernamePassword.
                            // Password runs first.
                            if (currentServer.PortUsage.UseUsernamePassword)
                            {
                                this.portDeviceConfigPanel_Password_CellChangeLogic();
                            }
                            if (currentServer.PortUsage.UseUsernamePassword)
                            {
                                this.portDeviceConfigPanel_UserName_CellChangeLogic();
                            }
                            if (currentServer.PortUsage.UseDeviceUrl)
                            {
                                this.portDeviceConfigPanel_DeviceUrl_CellChangeLogic();
                            }
                            if (currentServer.PortUsage.UseDeviceAddress)
                            {
                                this.portDeviceConfigPanel_DeviceAddress_CellChangeLogic();
                            }
                            if (currentServer.PortUsage.UseComm)
                            {
                                this.portDeviceConfigPanel_PrimaryCOM_CellChangeLogic();
                            }
                            if (currentServer.PortUsage.UseSecondaryComm)
                            {
                                this.portDeviceConfigPanel_SecondaryCOM_CellChangeLogic();
                            }
                            if (currentServer.PortUsage.UseTCPIP)
                            {
                                this.portDeviceConfigPanel_PrimaryIP_CellChangeLogic();
                            }
                            if (currentServer.PortUsage.UseSecondaryTCPIP)
                            {
                                this.portDeviceConfigPanel_SecondaryIP_CellChangeLogic();
                            }
                        }
                    }
                }
            }
            else
            {
                // Reposts the same call with the same arguments onto the form's UI thread.
                this.BeginInvoke(new SessionValidationNavigateDelegate(SessionValidationNavigate), new object[] { result, errorItemIdx });
            }
        }
        #endregion 3.8 Compatibility
    }
}
