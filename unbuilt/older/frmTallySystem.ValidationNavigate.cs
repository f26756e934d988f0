/*
 * Drives the form's table navigation. It binds the parallel device grid to a supplied list and
 * selects the matching GPI tree node, rebuilds a tally area grid's destination columns from its
 * entries, and jumps from a validation error to the failing cell. Several form fields are shared
 * across these steps: currentGridView, paintTree, overrideShowPortConfigurationPanel and
 * allowTallyAreaUpdateOfRawExpressions. SessionValidationNavigate calls NavigateToTable and then
 * acts on whichever grid that left in currentGridView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using DataTable = System.Data.DataTable;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Rebinds ParallelDeviceGridView to the given list and column sources, sets the lookup
        /// tables and key prefix, and passively validates the first ListCount rows. It then selects
        /// the tree node named ParallelDeviceNodeName under "parallelDevices". When showTable is
        /// false, the grid still becomes currentGridView, but the title and tab are left unchanged.
        /// </summary>
        void NavigateToThirdPartyGPITable<T>(Hashtable ParallelDeviceGridView_primaryKeyHashTable, Hashtable ParallelDeviceGridView_nameKeyHashTable, string[] ParallelDeviceSizeColumn_DataSource, string[] ParallelDevicePortColumn_DataSource, SortableBindingList<T> ParallelDeviceGridView_DataSource, string ParallelDeviceGridView_PrefixKey, string ParallelDeviceTitle, string ParallelDeviceNodeName, int ListCount, bool showTable)
        {
            ParallelDeviceGridView.primaryKeyHashTable = ParallelDeviceGridView_primaryKeyHashTable;
            ParallelDeviceGridView.nameKeyHashTable = ParallelDeviceGridView_nameKeyHashTable;

            // Show the updated parallel device panel
            if (!overrideShowPortConfigurationPanel)
            {
                portConfigurationPanel.Visible = true;
                MVPConfigurationPanel.Visible = false;
            }
            // Captured before rebinding and passed back to SetModifiedSession at the end, so the
            // session's modified flag reflects its state before this navigation.
            bool isChanged = Session.Modified;

            // When ColumnVisibilityOverride is set, the grid's current column layout is kept as it
            // is.
            if (!ParallelDeviceGridView.ColumnVisibilityOverride)
            {
                ParallelDeviceGridView.ShowColumns(new DataGridViewColumn[] {
                    ParallelDeviceIPAddressColumn,
                    ParallelDeviceDeviceAddressColumn,
                    ParallelDeviceIPPortColumn
                });
                ParallelDeviceGridView.HideColumns(new DataGridViewColumn[] {
                    ParallelDeviceRCPSerialColumn,
                    ParallelDeviceSizeColumn,
                    ParallelDeviceTXITypeColumn,
                    ParallelDeviceTCPColumn,
                    ParallelDeviceGroupNameColumn
                });
            }

            // Tree painting and tree updates stay off while the old data source is removed and the
            // new one is attached, and are switched back on afterwards.
            paintTree = false;
            ParallelDeviceGridView.UpdateTree = false;

            RemoveParallelDeviceGridViewDataSource();

            ParallelDeviceSizeColumn.DataSource = ParallelDeviceSizeColumn_DataSource;
            ParallelDevicePortColumn.DataSource = ParallelDevicePortColumn_DataSource;
            // ResetBindings is called on the list before it is assigned, so the grid reads the
            // list's current contents.
            ParallelDeviceGridView_DataSource.ResetBindings();
            ParallelDeviceGridView.DataSource = ParallelDeviceGridView_DataSource;

            ParallelDeviceGridView.PrefixKey = ParallelDeviceGridView_PrefixKey;
            ParallelDeviceGridView.UpdateTree = true;
            if (showTable)
            {
                // Without AccessToTable, the title, tab and current grid are all left as they
                // were.
                if (ParallelDeviceGridView.AccessToTable)
                {
                    TitleText = ParallelDeviceTitle;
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
            // Runs only over rows 0 to ListCount-1, so a ListCount of 0 validates nothing.
            for (int i = 0; i < ListCount; ++i)
            {
                ParallelDeviceGridView_PassiveValidation(ParallelDeviceGridView, i);
            }

            SelectAreaTabPage(GPIsTabPage);
            UnselectAllNodesForAllTreeViews(GPIInputTree);
            GPIInputTree.UnselectAll();
            _currentSelectedTreeNode = GPIInputTree.Nodes["parallelDevices"].Nodes[ParallelDeviceNodeName];
            GPIInputTree.SelectNode(_currentSelectedTreeNode);

            SetModifiedSession(isChanged, false);
        }

        /// <summary>
        /// Detaches the data source before clearing and repainting, so Clear works on an unbound
        /// grid.
        /// </summary>
        private void RemoveParallelDeviceGridViewDataSource()
        {
            ParallelDeviceGridView.DataSource = null;
            ParallelDeviceGridView.Clear();
            ParallelDeviceGridView.Refresh();
        }

        /// <summary>
        /// Rebuilds a tally area grid's destination columns from its entries. Every dynamic column
        /// is removed, then one column is added per destination position, up to the longest
        /// destination list. When no entry has any destinations, a single empty Destination column
        /// is added instead.
        /// </summary>
        public void UpdateTallyAreaDynamicColumns(DynamicTableGridView tgv, TallyArea tallyArea)
        {
            for (int i = 0; i < tallyArea._entryTable.Count; i++)
            {
                // Each destination list is copied before the columns are removed and assigned back
                // afterwards. This way the entries end up with their pre-removal lists, whatever
                // removing columns does to them.
                tallyArea._entryTable[i]._backupDestList = new List<Destination>(tallyArea._entryTable[i]._destinationList);
            }
            while (tgv.DynamicColumnCount > 0)
            {
                tgv.RemoveDynamicColumn(tgv.DynamicColumnIndex);
            }
            for (int i = 0; i < tallyArea._entryTable.Count; i++)
            {
                tallyArea._entryTable[i]._destinationList = tallyArea._entryTable[i]._backupDestList;
            }
            bool allEntriesEmpty = true;
            for (int i = 0; i < tallyArea._entryTable.Count; i++)
            {
                if (tallyArea._entryTable[i]._destinationList.Count > 0)
                {
                    allEntriesEmpty = false;
                    break;
                }
            }
            if (allEntriesEmpty)
            {
                tgv.AddDynamicColumn("Destination", "1", 0);
            }
            else
            {
                // Switched off while cell values are written and switched back on afterwards. Raw
                // expressions are therefore not updated once per assignment.
                allowTallyAreaUpdateOfRawExpressions = false;
                for (int entryIdx = 0; entryIdx < tallyArea._entryTable.Count; entryIdx++)
                {
                    // Iterates over a copy, so changes to the entry's list that are triggered by
                    // writing cells do not alter this loop.
                    List<Destination> destCopy = new List<Destination>(tallyArea._entryTable[entryIdx]._destinationList);
                    for (int destIdx = 0; destIdx < destCopy.Count; destIdx++)
                    {
                        // Columns grow on demand. For example, with entries holding 2 and 3
                        // destinations, the first entry creates columns 1 and 2 and the second
                        // adds column 3.
                        if (destIdx >= tgv.DynamicColumnCount)
                        {
                            tgv.AddDynamicColumn("Destination", "1", 0);
                        }
                        tgv[destIdx + 1, entryIdx].Value = destCopy[destIdx]; // column offset 1 to skip the SrcGPIDef column.
                    }
                }
                allowTallyAreaUpdateOfRawExpressions = true;
            }
            tgv.AllDynamicColumnsVisible = tgv.AllDynamicColumnsVisible; // To set the correct page size on the DGT

        }
        delegate void SessionValidationNavigateDelegate(ValidationResult result, int errorItemIdx);
        /// <summary>
        /// Can be called from any thread. Off the UI thread, it queues itself with BeginInvoke and
        /// returns before navigation happens.
        /// </summary>
        public void SessionValidationNavigate(ValidationResult result, int errorItemIdx)
        {
            if (InvokeRequired == false)
            {
                foreach (DynamicTableGridView g in gridViewList)
                {
                    // Every grid's selection and cell-group range is cleared first, so only the
                    // error cell ends up selected.
                    g.CurrentCell = null; // this will reset the bolding for the rows on each gridview
                    g.selectedCellGroupStart = g.selectedCellGroupEnd = null;
                }

                ValidationResult.ErrorEntry e = result.GetErrorList()[errorItemIdx];
                TableType ttype = GetCurrentTableType(result.DataSource);
                // Legacy and multi tally area types are mapped to their list table types before
                // navigating. An unrecognised type (0) is traced but navigation still proceeds.
                if (ttype == TableType.LEGACY_TALLY_AREAS)
                    ttype = TableType.SINGLE_CR_TALLY_AREA_LIST;
                else if (ttype == TableType.MULTI_TALLY_AREAS)
                    ttype = TableType.MULTI_CR_TALLY_AREA_LIST;
                if (ttype == 0)
                    Trace.WriteException(new Exception("Unrecognized table type in SessionValidationNavigate"), false, false, "", "", "");

                NavigateToTable(ttype, result.TableParams, true);
                currentGridView.SelectPage(e._errPage);
                // Displays a 1-based page number, so CurrentPageIndex 0 shows as page 1.
                ShowGridViewPageStatus(currentGridView.CurrentPageIndex + 1, currentGridView.PageCount, true);

                // A column index of -1 selects the row at the grid column mapped from logical
                // column 0. Only this path goes on to the port device panel logic below.
                if (e._errColIdx == -1)
                {
                    currentGridView.CurrentCell = currentGridView[currentGridView._mappedColumn.ToIdx(0), e._errRowIdx];
                }
                else
                {
                    // A specific column ends navigation here. If the cell is hidden, the user is
                    // told why instead.
                    if (currentGridView[e._errColIdx, e._errRowIdx].Visible)
                        currentGridView.CurrentCell = currentGridView[e._errColIdx, e._errRowIdx];
                    else
                        MessageBox.Show("Cell cannot be shown because it is not visible on any page.  Please remove any applied\ncustom interfaces first or manually making the column visible in the table.",
                                         "Cell Not Accessible", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The error row index is used directly against the bound list, and the cast
                // requires the current grid to hold PortDevice items.
                PortDevice pd = (PortDevice)((IList)currentGridView.DataSource)[e._errRowIdx];
                if(pd.PortUsage != null)
                {
                    // UMD devices whose legacy device index equals TALLY_MAP_INPUTS_TAB show the
                    // MVP panel and refresh only its list.
                    if (pd.Type == PortDeviceType.UMD && pd.GetStatusDeviceInfo().LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB)
                    {
                        if (!overrideShowPortConfigurationPanel)
                        {
                            MVPConfigurationPanel.Visible = true;
                            portConfigurationPanel.Visible = false;
                        }
                        portDeviceConfigPanel_MVPList_CellChangeLogic();
                        return;
                    }
                    else
                    {
                        // Hide the MVP Config panel
                        if (!overrideShowPortConfigurationPanel)
                        {
                            MVPConfigurationPanel.Visible = false;
                            portConfigurationPanel.Visible = true;
                        }

                        // Each usage flag refreshes the matching field on the port configuration
                        // panel. Fields whose flags are off are left untouched.
                        if (pd.PortUsage.UseUsernamePassword)
                        {
                            portDeviceConfigPanel_Password_CellChangeLogic();
                        }

                        if (pd.PortUsage.UseUsernamePassword)
                        {
                            portDeviceConfigPanel_UserName_CellChangeLogic();
                        }

                        if (pd.PortUsage.UseDeviceUrl)
                        {
                            portDeviceConfigPanel_DeviceUrl_CellChangeLogic();
                        }

                        if (pd.PortUsage.UseDeviceAddress)
                        {
                            portDeviceConfigPanel_DeviceAddress_CellChangeLogic();
                        }

                        if (pd.PortUsage.UseComm)
                        {

                            portDeviceConfigPanel_PrimaryCOM_CellChangeLogic();
                        }

                        if (pd.PortUsage.UseSecondaryComm)
                        {
                            portDeviceConfigPanel_SecondaryCOM_CellChangeLogic();
                        }

                        if (pd.PortUsage.UseTCPIP)
                        {
                            portDeviceConfigPanel_PrimaryIP_CellChangeLogic();
                        }
                        if (pd.PortUsage.UseSecondaryTCPIP)
                        {
                            portDeviceConfigPanel_SecondaryIP_CellChangeLogic();
                        }
                    }
                }
            }
            else
                BeginInvoke(new SessionValidationNavigateDelegate(SessionValidationNavigate), new object[] { result, errorItemIdx });
        }
    }
}
