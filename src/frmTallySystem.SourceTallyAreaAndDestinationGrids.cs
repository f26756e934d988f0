/*
 * Event handlers for the source, tally-area and destination grids of the tally-system form. They
 * write each committed cell value into the in-memory tables (Tables.sourceList, Tables.destList
 * and the current tally area) and into the matching resource-device items. Most edits then follow
 * the same order: update the model, run the grid's PassiveValidation for the row, call
 * UpdateTSIConfiguration only when the result is valid, and finish with SetModifiedSession(true,
 * false). The source grid keeps the signal grid in step: its dynamic columns are added and removed
 * there too, and its values are copied there, matched by target and child index. When no branch
 * has produced a validation result, each CellValueChanged handler runs PassiveValidation at the
 * end, so a committed row edit is always validated at least once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using Renci.SshNet;
using System.Collections;
using StackExchange.Redis;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        #region source table
        /// <summary>
        /// Dispatches on the edited column. The primary (name) column either adds a new source or
        /// renames an existing one. The fixed name, priority, alias, style and redirect columns are
        /// copied onto the matching resource input item. Dynamic columns are checked as device
        /// input names and mirrored into the signal grid. A negative RowIndex, such as a header
        /// cell, is only logged.
        /// </summary>
        private void sourceGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            Interconnect interconnect;
            Destination destination;
            ResourceItemIO resourceItem;
            string sourceName;
            // Starts as null so the check near the end can tell whether any branch already
            // validated the row; only a null result triggers the fallback validation.
            ValidationResult result = null;
            
            if (e.RowIndex >= 0)
            {
                Utils.WriteErrorLog1(String.Format("col={0} row={1} value={2} ", e.ColumnIndex, e.RowIndex, this.sourceGridView[e.ColumnIndex, e.RowIndex].Value),
                                Utils.__FUNCTION__("sourceGridView_CellValueChanged"), Utils.__LINE__(13099), Utils.ErrorLogMode.FILE);
                if (e.ColumnIndex == sourceGridView.PrimaryColumnIndex)
                {
                    // An empty or null original value means the cell was blank before this edit,
                    // so the row is treated as a new source; any earlier value means a rename.
                    if (sourceGridView.OriginalValue == null || sourceGridView.OriginalValue.ToString() == "")
                    {//addition
                        Source source = Tables.sourceList[e.RowIndex];
                        // The TSI pushes below read the last entries of interconnectList, destList
                        // and the device's input list. Those entries belong to this source only if
                        // they are the newest ones appended.
                        CreateSourceSignalsAndOutputControls(source);

                        // For each dynamic column holding a non-empty value on the new row, the
                        // value is copied into the signal-grid column with the same target and
                        // child index. The signal row is keyed by the primary key of the source's
                        // referenced interconnect.
                        foreach (DynamicColumnInfo dynamicSourceColumn in this.sourceGridView.dynamicColumnList)
                        {
                            object sourceDynamicCellValue = this.sourceGridView.GetValue(source.PrimaryKey, dynamicSourceColumn.Name);
                            if (sourceDynamicCellValue != null && sourceDynamicCellValue.ToString() != "")
                            {
                                DynamicColumnInfo dynamicSignalColumn = this.signalGridView.FindDynamicColumnTarget(dynamicSourceColumn.Target, dynamicSourceColumn.ChildIndex);
                                if (dynamicSignalColumn != null)
                                {
                                    this.signalGridView.AddKeyValue(source.referencedInterconnect.PrimaryKey, dynamicSignalColumn.Name, sourceDynamicCellValue);
                                }
                                else
                                {
                                    // A missing counterpart column in the signal grid is logged
                                    // and skipped, so the remaining dynamic values are still
                                    // copied.
                                    Trace.LogError("Cannot locate dynamic column having target=" + dynamicSourceColumn.Target + " and device instance=" + dynamicSourceColumn.ChildIndex +
                                                    " in signals table.  Ignoring...");
                                }
                            }
                        }

                        result = this.sourceGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            TopologyObject resourceDevice = Tables.GetSwitcherRouterEntry(Session.DADeviceName);
                            UpdateResourceItemWrapper updateItemWrapper = new UpdateResourceItemWrapper();
                            // Indexing with null selects the device entry with no router level;
                            // its last input item is taken as the one for the new source.
                            updateItemWrapper.item = resourceDevice[null]._resourceItemInList[resourceDevice[null]._resourceItemInList.Count - 1];
                            updateItemWrapper.resourceDevice = resourceDevice;
                            updateItemWrapper.level = null;
                            updateItemWrapper.ioType = updateItemWrapper.item.IOType;
                            
                            // The new interconnect, its output control and the resource item go
                            // out together in a single UpdateTSIConfiguration call with three
                            // TSIUpdate entries, and only after the row validated.
                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIInterconnect, new object[] { false, Tables.interconnectList.GetUnfilteredList()[Tables.interconnectList.GetUnfilteredList().Count - 1] }),
                                                  new TSIUpdate(UpdateTSIOutputControl, new object[] { Tables.destList.GetUnfilteredList()[Tables.destList.GetUnfilteredList().Count - 1] }),
                                                  new TSIUpdate(UpdateTSIResourceItem, new object[] { updateItemWrapper })
                                                 );

                            Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("sourceGridView_CellValueChanged"), Utils.__LINE__(13152), Utils.ErrorLogMode.FILE);

                        }
                    }
                    else
                    {//name change
                        // Rename path. The interconnect, the destination and the resource item of
                        // this source all take the new name before anything is pushed.
                        sourceName = sourceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
                        
                        interconnect = Tables.sourceList[e.RowIndex].referencedInterconnect;
                        string originInterName = interconnect.Name;
                        // Names are built as "<DA device>::<source name>"; for example, DA device
                        // "DA1" and source "CAM1" give "DA1::CAM1".
                        interconnect.OriginName = Session.DADeviceName + "::" + sourceName;
                        interconnect.Name = interconnect.OriginName;

                        // This single validation result also decides below whether the destination
                        // and the resource item are pushed.
                        result = sourceGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            // A temporary Interconnect that carries only the old name is enough
                            // for RemoveTSIConfiguration to address the stale entry. It is removed
                            // before the renamed interconnect is pushed, so the entry under the
                            // old name does not stay behind.
                            Interconnect tempInter = new Interconnect();
                            tempInter.Name = originInterName;
                            RemoveTSIConfiguration(tempInter);
                            UpdateTSIConfiguration(interconnect);
                        }

                        destination = Tables.sourceList[e.RowIndex].referencedDestination;
                        string originDestName = destination.Name;
                        string originDestIO = destination.DeviceOutput;
                        // The destination's device output gets the same "<DA device>::<name>" form
                        // as the interconnect, and its name is set equal to that output.
                        destination.DeviceOutput = Session.DADeviceName + "::" + sourceName;
                        destination.Name = destination.DeviceOutput;

                        // A drag-drop reference to the renamed output is added as an
                        // expression-level parameter, and the raw expression is then rebuilt, so
                        // the destination's expression points at the new output name.
                        DragDropObject ddObj = new DragDropObject();
                        ddObj.AddObjectReference(new IOSpec(destination.DeviceOutput), destination.DeviceOutput, DragDropObjectType.RESOURCE_OUT_IOSPEC);

                        destination.GetExpressionLevelParameters().AddParameter(ddObj.Reference[0], 
                                                                                        NodeName.ConvertFromDragDropType(ddObj.Reference[0].type));
                        destination.UpdateRawExpression();
                        
                        if (result != null && result.IsValid)
                        {
                            // The old destination is addressed by a temporary object that holds
                            // its previous name and device output, captured before the rename.
                            Destination tempDest = new Destination();
                            tempDest.Name = originDestName;
                            tempDest.DeviceOutput = originDestIO;
                            RemoveTSIConfiguration(tempDest);
                            UpdateTSIConfiguration(destination);
                        }

                        // The source may have no referenced resource item; its name is updated
                        // only when one exists.
                        resourceItem = Tables.sourceList[e.RowIndex].referencedResourceItem;
                        if (resourceItem != null)
                        {
                            resourceItem.Name = sourceName;
                        }
                       
                        if (result != null && result.IsValid)
                        {
                            // The renamed resource item is pushed with level null, matching the
                            // device lookup used for the source's inputs.
                            TopologyObject resourceDevice = Tables.GetSwitcherRouterEntry(Session.DADeviceName);
                            UpdateResourceItemWrapper updateItemWrapper = new UpdateResourceItemWrapper();
                            updateItemWrapper.item = resourceItem;
                            updateItemWrapper.resourceDevice = resourceDevice;
                            updateItemWrapper.level = null;
                            updateItemWrapper.ioType = resourceItem.IOType;

                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIResourceItem, new object[] { updateItemWrapper }));

                            Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("sourceGridView_CellValueChanged"), Utils.__LINE__(13258), Utils.ErrorLogMode.FILE);
                        }
                    }
                    // Runs after both the add path and the rename path, whether or not validation
                    // passed.
                    RunSourceDisplayThread();
                }
                else if (e.ColumnIndex == this.SourceShortNameColumn.Index ||
                        e.ColumnIndex == this.SourceLongNameColumn.Index ||
                        e.ColumnIndex == this.SourcePriorityColumn.Index ||
                        e.ColumnIndex == this.SourceAliasColumn.Index ||
                        e.ColumnIndex == this.SourceStyleAColumn.Index ||
                        e.ColumnIndex == this.SourceStyleBColumn.Index ||
                        e.ColumnIndex == this.SourceRedirectColumn.Index )
                {
                    // These columns are handled only when the row already has a non-empty source
                    // name, because that name is what finds the resource input item.
                    if (this.sourceGridView[this.SourceNameColumn.Index, e.RowIndex].Value != null && 
                        this.sourceGridView[this.SourceNameColumn.Index, e.RowIndex].Value.ToString() != "")
                    {
                        string sourceIOName = this.sourceGridView[this.SourceNameColumn.Index, e.RowIndex].Value.ToString();
                        Source src = Tables.sourceList[e.RowIndex];

                        // Called before the search below, which looks for an input item with
                        // exactly this name in the device's null-level input list.
                        AddToResourceInputItem(Session.DADeviceName, null, sourceIOName);
                        TopologyObject resourceDevice = Tables.GetSwitcherRouterEntry(Session.DADeviceName);
                        foreach (ResourceItemIO resourceIO in resourceDevice[null]._resourceItemInList)
                        {
                            // Only the first input item whose name matches is updated. The break
                            // at the end of this block leaves the loop after it, whether
                            // validation passed or not.
                            if (resourceIO.Name == sourceIOName)
                            {
                                if (e.ColumnIndex == this.SourceShortNameColumn.Index)
                                {
                                    resourceIO.ShortName = src.ShortName;
                                    // The chained assignment marks both the row and the resource
                                    // item as changed from the console, so the two flags stay
                                    // equal.
                                    src.ShortNameModified = resourceIO.ShortNameModified = Modifier.CONSOLE;
                                }
                                else if (e.ColumnIndex == this.SourceLongNameColumn.Index)
                                {
                                    resourceIO.LongName = src.LongName;
                                    src.LongNameModified = resourceIO.LongNameModified = Modifier.CONSOLE;
                                }
                                else if (e.ColumnIndex == this.SourceAliasColumn.Index)
                                {
                                    resourceIO.SourceAlias = src.SourceAlias;
                                    src.AliasNameModified = resourceIO.AliasNameModified = Modifier.CONSOLE;
                                }
                                else if (e.ColumnIndex == this.SourcePriorityColumn.Index)
                                {
                                    // Priority and the two styles are copied without any modified
                                    // flag.
                                    resourceIO.Priority = src.Priority;
                                }
                                else if (e.ColumnIndex == this.SourceStyleAColumn.Index)
                                {
                                    resourceIO.StyleA = src.StyleA;
                                }
                                else if (e.ColumnIndex == this.SourceStyleBColumn.Index)
                                {
                                    resourceIO.StyleB = src.StyleB;
                                }
                                else if (e.ColumnIndex == this.SourceRedirectColumn.Index)
                                {
                                    resourceIO.RedirectStyle = src.RedirectStyle;
                                    // Setting RedirectModified here makes the later check push the
                                    // input properties for every redirect edit.
                                    resourceIO.RedirectModified = true;

                                    // The redirect style decides which names survive. SHORT_NAME
                                    // clears the long name, LONG_NAME clears the short name, and
                                    // NONE clears both. The change is applied to the row and
                                    // to the resource item together so they stay equal.
                                    RedirectItemStyle redirStyle = ResourceItem.GetRedirectStyle(resourceIO.RedirectStyle);
                                    if (redirStyle == RedirectItemStyle.SHORT_NAME)
                                    {
                                        resourceIO.LongName = null;
                                        src.LongName = null;
                                    }
                                    else if (redirStyle == RedirectItemStyle.LONG_NAME)
                                    {
                                        resourceIO.ShortName = null;
                                        src.ShortName = null;
                                    }
                                    else if (redirStyle == RedirectItemStyle.NONE)
                                    {
                                        resourceIO.ShortName = null;
                                        resourceIO.LongName = null;
                                        src.ShortName = null;
                                        src.LongName = null;
                                    }
                                }
                                // Validation runs after the model has already been changed. An
                                // invalid result stops the loop before any push, but the edited
                                // values stay in place.
                                result = this.sourceGridView_PassiveValidation(sender, e.RowIndex);
                                if (result.IsValid == false)
                                {
                                    break;
                                }
                                else
                                {
                                    UpdateResourceItemWrapper updateItemWrapper = new UpdateResourceItemWrapper();
                                    updateItemWrapper.item = resourceIO;
                                    updateItemWrapper.resourceDevice = resourceDevice;
                                    updateItemWrapper.level = null;
                                    updateItemWrapper.ioType = resourceIO.IOType;

                                    UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIResourceItem, new object[] { updateItemWrapper }));

                                    Utils.WriteErrorLog1("Returned from UpdateTSIResourceItem: ", Utils.__FUNCTION__("sourceGridView_CellValueChanged"), Utils.__LINE__(13358), Utils.ErrorLogMode.FILE);

                                    // The input properties are pushed as well when the redirect
                                    // style is not NONE or a redirect or reentry flag is set. A
                                    // short-name edit on an item with style NONE and neither flag
                                    // set pushes only the resource item.
                                    if (ResourceItem.GetRedirectStyle(updateItemWrapper.item.RedirectStyle) != RedirectItemStyle.NONE || resourceIO.RedirectModified || resourceIO.ReentryModified)
                                    {
                                        UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIPropertiesInput, new object[] { updateItemWrapper }));
                                    }
                                }
                                break;
                            }
                        }
                        // Runs for every edit of these columns on a named row, even when no input
                        // item matched or validation failed.
                        this.sourceGridView_CellChangeLogic(Tables.sourceList[e.RowIndex], e.RowIndex);
                    }
                }
                else if (sourceGridView.HasDynamicColumns() && e.ColumnIndex >= sourceGridView.DynamicColumnIndex)
                {
                    string dynamicColumnName = sourceGridView.Columns[e.ColumnIndex].Name;
                    DynamicColumnInfo csSourceDynamicColumnInfo = sourceGridView.FindDynamicColumnName(dynamicColumnName);
                    bool resourceBrowserChanged = false;
                    string resourceDeviceName = "", routerLevel = "", ioType = "";
                    // Splits the dynamic column's target into device name, router level and IO
                    // type through the ref parameters.
                    Utils.ReadSwitcherRouterName(csSourceDynamicColumnInfo.Target, ref resourceDeviceName, ref routerLevel, ref ioType);
                    IONameCheck ioNameCheck = new IONameCheck();
                    string nameToUse = "";
                    if (sourceGridView[e.ColumnIndex, e.RowIndex].Value != null && 
                        sourceGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != "")
                    {
                        // ValidDeviceInput passes back the name to use through nameToUse. When it
                        // returns false, the cell is left as typed and nothing is mirrored into
                        // the signal grid.
                        if(ioNameCheck.ValidDeviceInput(resourceDeviceName, 
                                                                sourceGridView[e.ColumnIndex, e.RowIndex].Value.ToString(), 
                                                                ref nameToUse))
                        
                        {
                            Trace.WriteLine2("PrintGridViewRowCount " + sourceGridView.RowCount.ToString() + " " + Utils.__FUNCTION__("sourceGridView_CellValueChanged") + Utils.__LINE__(13405));
                            this.sourceGridView[e.ColumnIndex, e.RowIndex].Value = nameToUse;

                            // When the option is on and AddToResourceInputItem reports true, a new
                            // INPUT item is built and added to the resource tree. The flag then
                            // causes a full tree refresh further down.
                            if (Config.AddDefaultIONameWhenUsed)
                            {
                                if (AddToResourceInputItem(resourceDeviceName, routerLevel, nameToUse))
                                {
                                    TopologyObject resourceDevice = Tables.GetSwitcherRouterEntry(resourceDeviceName);
                                    ResourceItemIO resourceIO = new ResourceItemIO(resourceDevice[routerLevel]);
                                    resourceIO.IOType = ResourceItemType.INPUT;
                                    resourceIO.Name = nameToUse;

                                    AddNamedInputToTree(resourceDevice, routerLevel, resourceIO);

                                    resourceBrowserChanged = true;
                                }
                            }

                            // The signal-grid cell with the same target and child index receives
                            // the checked name, not the raw text typed into the cell.
                            Source srcRow = Tables.sourceList[e.RowIndex];
                            DynamicColumnInfo dynColInfo = this.sourceGridView.FindDynamicColumn(this.sourceGridView.Columns[e.ColumnIndex]);
                            DynamicColumnInfo targetDynColInfo = this.signalGridView.FindDynamicColumnTarget(dynColInfo.Target, dynColInfo.ChildIndex);
                            if (targetDynColInfo != null)
                            {
                                Interconnect inter = srcRow.referencedInterconnect;
                                this.signalGridView.AddKeyValue(inter.PrimaryKey, targetDynColInfo.Name, nameToUse);
                            }    
                        }
                    }
                    else
                    {
                        // An empty cell leaves nameToUse as "", so the mirrored signal-grid cell
                        // is set to an empty string and its previous value is cleared.
                        Source srcRow = Tables.sourceList[e.RowIndex];
                        DynamicColumnInfo dynColInfo = this.sourceGridView.FindDynamicColumn(this.sourceGridView.Columns[e.ColumnIndex]);
                        DynamicColumnInfo targetDynColInfo = this.signalGridView.FindDynamicColumnTarget(dynColInfo.Target, dynColInfo.ChildIndex);
                        if (targetDynColInfo != null)
                        {
                            Interconnect inter = srcRow.referencedInterconnect;
                            this.signalGridView.AddKeyValue(inter.PrimaryKey, targetDynColInfo.Name, nameToUse);
                        }
                    }

                    // Pushing the interconnect for a dynamic-column edit depends on the grid's
                    // PassiveValidate setting and on a valid result.
                    if (this.sourceGridView.PassiveValidate)
                    {
                        result = this.sourceGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            UpdateTSIConfiguration(Tables.sourceList[e.RowIndex].referencedInterconnect);
                        }
                    }

                    if (resourceBrowserChanged)
                    {
                        UpdateResourceInOutTree();
                    }
                }

                // Fallback validation for column branches that did not validate, such as a fixed
                // column on an unnamed row.
                if (result == null)
                {
                    this.sourceGridView_PassiveValidation(sender, e.RowIndex);
                }

                // The session is marked modified for every committed row edit, even when nothing
                // was pushed.
                SetModifiedSession(true, false);
            }
            else
            {
                Utils.WriteErrorLog1(String.Format("col={0} ", e.ColumnIndex), Utils.__FUNCTION__("sourceGridView_CellValueChanged"), Utils.__LINE__(13494), Utils.ErrorLogMode.FILE);
            }
        }
        /// <summary>
        /// When a dynamic source column with ChildIndex above 0 is added, the signal grid is
        /// extended under the same target. For example, with source child index 3 and a largest
        /// signal child index of 1, the loop adds columns until the signal largest reaches 3. When
        /// the two indexes are already equal, say 2 and 2, one column is added and the signal grid
        /// reaches 3.
        /// </summary>
        private void sourceGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            DataGridViewColumn col = e.Column;
            if (sourceGridView.HasDynamicColumns() && e.Column.Index >= sourceGridView.DynamicColumnIndex)
            {
                DynamicColumnInfo sourceInfo = null;
                // Finds the DynamicColumnInfo for the new column by comparing column references.
                foreach (DynamicColumnInfo dynInfo in sourceGridView.dynamicColumnList)
                {
                    if (dynInfo.Column == col)
                    {
                        sourceInfo = dynInfo;
                        break;
                    }
                }

                if (sourceInfo != null && sourceInfo.ChildIndex > 0)
                {
                    // The base column found for the target supplies the BaseIndex under which
                    // signal children are counted and added.
                    DynamicColumnInfo signalDynamicBase = this.signalGridView.FindDynamicColumnTarget(sourceInfo.Target);
                    DynamicColumnInfo signalDynamicLast = this.signalGridView.FindLargestChildIndexCol(signalDynamicBase.BaseIndex);
                    if (signalDynamicLast.ChildIndex == sourceInfo.ChildIndex)
                    {
                        this.signalGridView.AddDynamicColumn(this.signalGridView.DynamicColumnPrefix, sourceInfo.Target, signalDynamicBase.BaseIndex);
                    }
                    else if (signalDynamicLast.ChildIndex < sourceInfo.ChildIndex)
                    {
                        do
                        {
                            this.signalGridView.AddDynamicColumn(this.signalGridView.DynamicColumnPrefix, sourceInfo.Target, signalDynamicBase.BaseIndex);
                            // The largest child index is read again after each add, because
                            // AddDynamicColumn gives the new column the next index.
                            signalDynamicLast = this.signalGridView.FindLargestChildIndexCol(signalDynamicBase.BaseIndex);
                        } while (signalDynamicLast.ChildIndex < sourceInfo.ChildIndex);
                    }
                }
            }
        }
        /// <summary>
        /// When a dynamic source column is removed, the signal column with the same target and
        /// child index is removed as well. After that, each source's interconnect is pushed again,
        /// because its set of dynamic values has changed.
        /// </summary>
        private void sourceGridView_ColumnRemoved(object sender, DataGridViewColumnEventArgs e)
        {
            DataGridViewColumn col = e.Column;
            if (sourceGridView.HasDynamicColumns() && e.Column.Index >= sourceGridView.DynamicColumnIndex)
            {
                int colIndex = 0, childIndex = 0;
                string target = "";

                // The target and child index are parsed from the removed column's name. If the
                // name does not parse, no signal column is removed, but the interconnects are
                // still pushed.
                if (Utils.ReadDynamicColumnName(col.Name, this.sourceGridView.DynamicColumnPrefix, ref colIndex, ref childIndex, ref target))
                {
                    DynamicColumnInfo deletedSignalInfo = null;
                    foreach (DynamicColumnInfo signalInfo in this.signalGridView.dynamicColumnList)
                    {
                        if (signalInfo.Target == target && signalInfo.ChildIndex == childIndex)
                        {
                            deletedSignalInfo = signalInfo;
                            break;
                        }
                    }

                    if (deletedSignalInfo != null)
                    {
                        this.signalGridView.RemoveDynamicColumn(deletedSignalInfo.ColumnIndex);
                    }
                }

                // Pushes every source's interconnect, not just the row that was being edited.
                foreach (Source src in Tables.sourceList)
                {
                    UpdateTSIConfiguration(src.referencedInterconnect);
                }
            }
        }
        /// <summary>
        /// Clicking a dynamic cell that is not in edit mode, on a row that is not ReadOnly, opens
        /// the IO selection form listing inputs for that column.
        /// </summary>
        private void sourceGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && sourceGridView.DynamicColumnIndex >= 0 &&  e.ColumnIndex >= sourceGridView.DynamicColumnIndex && e.RowIndex >= 0)
            {
                lastCellClicked = sourceGridView[e.ColumnIndex, e.RowIndex];
                if (lastCellClicked.IsInEditMode == false && ((Source)((IList)sourceGridView.DataSource)[e.RowIndex]).ReadOnly == false)
                {
                    DisplayIOSelectionForm(sourceGridView, sourceGridView.Columns[e.ColumnIndex].Name, IOListType.INPUT, true);
                }
            }
        }
        #endregion source table

        #region tally area table
        /// <summary>
        /// Sets up each added dynamic column as a combo box bound to Tables.destList. Each cell's
        /// value is the Destination object itself, shown through LongNameForTallyArea. The
        /// destination list of each entry in the current tally area is then padded so its positions
        /// line up with the dynamic columns.
        /// </summary>
        private void tallyAreaGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            DataGridViewComboBoxColumn dynCol;
            if (tallyAreaGridView.HasDynamicColumns() && e.Column.Index >= tallyAreaGridView.DynamicColumnIndex)
            {
                dynCol = (DataGridViewComboBoxColumn)e.Column;
                dynCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                dynCol.DataPropertyName = "Destination";
                dynCol.DisplayMember = "LongNameForTallyArea";
                dynCol.ValueMember = "This";
                dynCol.DataSource = Tables.destList;

                //pad out null destination
                if (this.currentTallyArea != null)
                {
                    // Example: with DynamicColumnCount 3 after the add, an entry holding one
                    // destination is padded with nulls to 2 by the while loop. It then gets a null
                    // inserted at the new column's offset, which gives a length of 3. An entry
                    // that already holds 3 is left unchanged.
                    for (int i = 0; i < currentTallyArea._entryTable.Count; i++)
                    {
                        while (currentTallyArea._entryTable[i]._destinationList.Count < tallyAreaGridView.DynamicColumnCount - 1)
                        {
                            currentTallyArea._entryTable[i]._destinationList.Add(null);
                        }

                        if (currentTallyArea._entryTable[i]._destinationList.Count < tallyAreaGridView.DynamicColumnCount)
                        {
                            currentTallyArea._entryTable[i]._destinationList.Insert(e.Column.Index - tallyAreaGridView.DynamicColumnIndex, null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs passive validation as the cell is validated. The result is not used, so the edit is
        /// never cancelled here.
        /// </summary>
        private void tallyAreaGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            this.TallyAreaEntryGridView_PassiveValidation(sender, e.RowIndex);
        }
        /// <summary>
        /// Links the edited entry to the current tally area, then handles two kinds of edit. A
        /// tally-type (primary) edit refreshes the tree. A destination-column edit rebuilds that
        /// tally type's destination list and pushes a legacy or multi-CR tally-area update.
        /// </summary>
        private void tallyAreaGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            ValidationResult result = null;

            // Every committed row edit first sets the row's TallyAreaEntry.TallyArea back to
            // currentTallyArea.
            if (e.RowIndex >= 0)
            {
                ((TallyAreaEntry)((IList)tallyAreaGridView.DataSource)[e.RowIndex]).TallyArea = this.currentTallyArea;
                if (e.ColumnIndex == tallyAreaGridView.PrimaryColumnIndex)
                {
                    UpdateTreeListTallyTypesForTallyArea(currentTallyArea);
                }
                else if (e.ColumnIndex >= tallyAreaGridView.DynamicColumnIndex)
                {
                    // Convert.ToString turns a null cell into "", so an empty tally-type cell
                    // skips both the clear and the rebuild below.
                    string tTypeStr = Convert.ToString(tallyAreaGridView[tallyAreaGridView.PrimaryColumnIndex, e.RowIndex].Value);
                    if (tTypeStr != "")
                    {
                        // The tally type's destination list is rebuilt from scratch from all
                        // dynamic cells. Cells that are empty or not a Destination are skipped, so
                        // gaps close up: cells [D1, empty, D3] give the list [D1, D3].
                        currentTallyArea.GetTallyType(tTypeStr)._destinationList.Clear();
                    }

                    for (int i = tallyAreaGridView.DynamicColumnIndex; i < tallyAreaGridView.ColumnCount; i++)
                    {
                        if (tTypeStr != "" && tallyAreaGridView[i, e.RowIndex].Value != null && tallyAreaGridView[i, e.RowIndex].Value is Destination)
                        {
                            currentTallyArea.GetTallyType(tTypeStr)._destinationList.Add((Destination)tallyAreaGridView[i, e.RowIndex].Value);
                        }
                    }

                    if (!(tallyAreaGridView[tallyAreaGridView.PrimaryColumnIndex, e.RowIndex].Value == null ||
                        tallyAreaGridView[tallyAreaGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString() == ""))
                    {
                        // Refreshes the tree under a new TallyType built from the name, only when
                        // the tally-type cell is non-empty.
                        UpdateTreeListTallyDestinations(currentTallyArea, new TallyType(tTypeStr));
                    }

                    // Legacy areas push by row position: row 0 sends "PGM" and any other row sends
                    // "PST", with no validation gate.
                    if (Tables.legacyTallyAreaList.Contains(this.currentTallyArea))
                    {
                        if (e.RowIndex == 0)
                        {
                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSISingleTallyArea, new object[] { "PGM" }));
                        }
                        else
                        {
                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSISingleTallyArea, new object[] { "PST" }));
                        }
                    }
                    else if (Tables.multiCRTallyAreaList.Contains(this.currentTallyArea))
                    {
                        // Multi-CR areas are pushed only after a valid result. The area's position
                        // in multiCRTallyAreaList is found by reference equality and passed in the
                        // wrapper.
                        result = this.TallyAreaEntryGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            UpdateMultiTallyTypeWrapper uWrapper = new UpdateMultiTallyTypeWrapper();
                            uWrapper.tallyArea = this.currentTallyArea;
                            for(int i = 0; i < Tables.multiCRTallyAreaList.Count; i++)
                            {
                                if(Tables.multiCRTallyAreaList[i] == this.currentTallyArea)
                                {
                                    uWrapper.tallyAreaIdx = i;
                                    break;
                                }
                            }
                            uWrapper.tallyArea = this.currentTallyArea;
                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIMultiTallyTypeEntry, new object[] { uWrapper }));
                        }
                    }
                }
                
                // When the flag is set, raw expressions are refreshed in all grids, because
                // destinations chosen here can feed them.
                if (allowTallyAreaUpdateOfRawExpressions)
                {
                    UpdateAllGridViewRawExpressions();
                }
                
                if (result == null)
                {
                    TallyAreaEntryGridView_PassiveValidation(sender, e.RowIndex);
                }
                
                SetModifiedSession(true, false);
            }
        }
        #endregion tally area table

        #region destination table
        /// <summary>
        /// Double-clicking a non-empty style-description cell opens the parameter manager for that
        /// destination's expression. The dialog gets the control expression for the row's control
        /// style, looked up by "" when the style cell is empty. A Yes result applies the changes.
        /// </summary>
        private void destGridView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The hit test uses the current cursor position converted to grid client coordinates,
            // not the event's own coordinates.
            System.Drawing.Point clientPoint = this.destGridView.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hitTest = this.destGridView.HitTest(clientPoint.X, clientPoint.Y);

            if (hitTest.ColumnIndex < 0 || hitTest.RowIndex < 0)
                return;

            if (hitTest.ColumnIndex == this.DestStyleDescColumn.Index &&
                    this.destGridView[this.DestStyleDescColumn.Index, hitTest.RowIndex].Value != null)
            {
                DescriptiveExpression expr = Tables.destList[hitTest.RowIndex].GetExpressionLevelParameters();
                ControlExpression control;
                if(this.destGridView[this.DestControlStyleColumn.Index, hitTest.RowIndex].Value == null)
                {
                    control = Tables.GetOutputControlExpressionFromUnfilteredTable("");
                }
                else
                {
                    control = Tables.GetOutputControlExpressionFromUnfilteredTable(this.destGridView[this.DestControlStyleColumn.Index, hitTest.RowIndex].Value.ToString());
                }
                // The row's ReadOnly flag is handed to the dialog.
                frmDEParameterMgr paramForm = new frmDEParameterMgr(((Destination)((IList)destGridView.DataSource)[hitTest.RowIndex]).ReadOnly);
                paramForm.SetDescriptiveExpression(control, expr);
                if(paramForm.ShowDialog() == DialogResult.Yes)
                {
                    // The same row object is used through both IMonitorControl and IRawExpression:
                    // the first takes the control description, the second rebuilds the raw
                    // expression.
                    IList ilist = (IList)((DynamicTableGridView)sender).DataSource;
                    IMonitorControl monitorControl = (IMonitorControl)ilist[hitTest.RowIndex];
                    IRawExpression rawExpression = (IRawExpression)ilist[hitTest.RowIndex];
                    // When no control expression was found for the style, the description is left
                    // as it was, but the expression is still rebuilt and validated.
                    if(control != null)
                    {
                        monitorControl.ControlDescription = control.Description;
                    }
                    rawExpression.UpdateRawExpression();
                    destGridView_PassiveValidation(sender, hitTest.RowIndex);
                    SetModifiedSession(true, false);
                }
            }
        }
        /// <summary>
        /// Handles destination-grid edits by column. A name change refreshes tree text. A device
        /// output or IO change checks the IO name, may add it as a resource output, and pushes the
        /// destination if valid. A control-style change resets the style control when it changed. A
        /// raw-control change runs the cell-change logic.
        /// </summary>
        private void destGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            string resourceDeviceName = "", resourceLevelName = "", ioType = "";
            string newName = "";
            ValidationResult result = null;

            if (e.RowIndex >= 0)
            {
                // The row's device output is split into device name, level and IO name for every
                // edit, before the column check.
                Utils.ReadSwitcherRouterName(Tables.destList[e.RowIndex].DeviceOutput, ref resourceDeviceName, ref resourceLevelName, ref ioType);

                if (e.ColumnIndex == destGridView.PrimaryColumnIndex)
                {
                    UpdateTreeListDestinationNames();
                    UpdateTreeListLegacyTallyAreaNames();
                    UpdateTreeListMultiCRTallyAreaNames();

                    // After a name change, the output item on the parsed device and level whose
                    // name equals the parsed IO name gets its tree text refreshed; only the first
                    // match is used.
                    if (!String.IsNullOrEmpty(resourceDeviceName))
                    {
                        foreach (TopologyObject resourceDevice in Tables.switcherRouterDeviceList)
                        {
                            if (resourceDevice.Name == resourceDeviceName)
                            {
                                foreach (ResourceItemIO resourceIO in resourceDevice[resourceLevelName]._resourceItemOutList)
                                {
                                    if (resourceIO.Name == ioType)
                                    {
                                        UpdateTreeListResourceItemDisplayedText(resourceIO);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (e.ColumnIndex == this.DestDeviceOutputColumn.Index ||
                    e.ColumnIndex == this.DestDeviceOutputIOColumn.Index)
                {
                    // Both the device column and the IO column must be non-empty before the output
                    // is checked or pushed.
                    if (this.destGridView[this.DestDeviceOutputColumn.Index, e.RowIndex].Value != null &&
                            this.destGridView[this.DestDeviceOutputIOColumn.Index, e.RowIndex].Value != null &&
                            this.destGridView[this.DestDeviceOutputColumn.Index, e.RowIndex].Value.ToString() != "" &&
                            this.destGridView[this.DestDeviceOutputIOColumn.Index, e.RowIndex].Value.ToString() != "")
                    {
                        IONameCheck ioNameCheck = new IONameCheck();
                        // ValidDeviceOutput checks the row's AvailableDeviceIO and passes back a
                        // name. On success that name is written into the IO column, which is read
                        // back on the next step.
                        if (ioNameCheck.ValidDeviceOutput(resourceDeviceName, Tables.destList[e.RowIndex].AvailableDeviceIO, ref newName))
                        {
                            destGridView[DestDeviceOutputIOColumn.Index, e.RowIndex].Value = newName;
                        }

                        string resourceOutput = this.destGridView[this.DestDeviceOutputIOColumn.Index, e.RowIndex].Value.ToString();
                        // When the option is on and AddToResourceOutputItem reports true, a new
                        // OUTPUT item is built and added to the resource tree.
                        if (Config.AddDefaultIONameWhenUsed)
                        {
                            if (AddToResourceOutputItem(resourceDeviceName, resourceLevelName, resourceOutput))
                            {
                                TopologyObject resourceDevice = Tables.GetSwitcherRouterEntry(resourceDeviceName);
                                ResourceItemIO resourceIO = new ResourceItemIO(resourceDevice[resourceLevelName]);
                                resourceIO.IOType = ResourceItemType.OUTPUT;
                                resourceIO.Name = resourceOutput;

                                AddNamedOutputToTree(resourceDevice, resourceLevelName, resourceIO);
                            }
                        }
                        
                        // Output display text is refreshed on every resource device, not only the
                        // one named in this row.
                        foreach (TopologyObject resourceDevice in Tables.switcherRouterDeviceList)
                        {
                            UpdateTreeListResourceItemDisplayedText(resourceDevice, ResourceItemType.OUTPUT);
                        }

                        result = this.destGridView_PassiveValidation(sender, e.RowIndex);
                        if (result.IsValid)
                        {
                            UpdateTSIConfiguration(Tables.destList[e.RowIndex]);
                        }
                    }
                }
                else if (e.ColumnIndex == this.DestControlStyleColumn.Index)
                {
                    // The original style control is reset when there was no original value or the
                    // new style name differs from it. Re-selecting the same style therefore keeps
                    // it.
                    if (this.destGridView.OriginalValue == null || Tables.destList[e.RowIndex].ControlStyleName != this.destGridView.OriginalValue.ToString())
                    {
                        Tables.destList[e.RowIndex].ResetOriginalStyleControl();
                    }
                    ((IRawExpression)((IList)((DynamicTableGridView)sender).DataSource)[e.RowIndex]).UpdateRawExpression();

                    result = this.destGridView_PassiveValidation(sender, e.RowIndex);
                    if (result.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.destList[e.RowIndex]);
                    }
                }
                else if (e.ColumnIndex == this.DestRawControlColumn.Index)
                {
                    // Clearing the raw-control cell also clears the destination's user-defined raw
                    // control before the cell-change logic runs.
                    if (this.destGridView[e.ColumnIndex, e.RowIndex].Value == null)
                    {
                        Tables.destList[e.RowIndex].UserDefinedRawControl = null;
                    }
                    this.destGridView_CellChangeLogic(Tables.destList[e.RowIndex], e.RowIndex);

                    result = this.destGridView_PassiveValidation(sender, e.RowIndex);
                    if (result.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.destList[e.RowIndex]);
                    }
                }

                // Repaints the grid and its child controls so that values changed in the model
                // show up.
                this.destGridView.Invalidate(true);

                // When a branch produced a valid result the destination is pushed here; when no
                // branch validated, the row is only validated now, with no push.
                if (result != null)
                {
                    if (result.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.destList[e.RowIndex]);
                    }
                }
                else
                {
                    this.destGridView_PassiveValidation(sender, e.RowIndex);
                }
                
                SetModifiedSession(true, false);
            }            
        }
        /// <summary>
        /// Commits combo-box edits as soon as the cell becomes dirty, so CellValueChanged fires
        /// when the selection is made rather than when the user leaves the cell.
        /// </summary>
        private void destGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
            {
                ((DynamicTableGridView)sender).CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
        #endregion destination table
    }
}
