/*
 * Handles edits and validation for several grids: the output control expression grid, a device
 * expression grid that shows the UMD, GPI or LED list, the UMD device grid, and the parallel
 * device grid. When an expression row changes, the handlers copy its text, description or label to
 * every object that holds that same ControlExpression instance: destinations, tally map inputs and
 * RCP panel buttons. When a UMD row's port, serial ID or section changes, they rebuild its
 * "port/serial/section" key in the grid's hashtables and rename its tree node. Most paths then run
 * cell-change logic and passive validation, and push a TSI configuration update only when
 * validation passes. The shared state is the static Tables lists, the grids' key hashtables and
 * the tree list nodes.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        #region
        /// <summary>
        /// Ignores header events, where RowIndex is -1, then acts on the edited column. The primary
        /// column refreshes the tree list. The control and description columns copy the row's
        /// values into matching monitor controls. The default column keeps its value unique across
        /// rows. The label column pushes the label to tally map inputs. After the branch, every
        /// column shares the same tail: cell-change logic, passive validation and marking the
        /// session modified.
        /// </summary>
        private void outCtrlGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                // Runs for every column change before any branch, so style availability reflects
                // the edit before the other updates read it.
                availableTallyMapInputStyles.UpdateAvailabilityList();

                // The grid's DataSource must be an IList whose items are ControlExpression
                // objects, or this cast throws.
                ControlExpression ctrlExp = (ControlExpression) ((IList) outCtrlGridView.DataSource)[e.RowIndex];

                if (e.ColumnIndex == outCtrlGridView.PrimaryColumnIndex)
                {
                    UpdateTreeListOutputControlExpressions();
                }
                else if (e.ColumnIndex == outCtrlControlColumn.Index || e.ColumnIndex == outCtrlDescColumn.Index)
                {
                    // Gathers every list that can reference an output control expression: the
                    // destinations first, then the inputs of each tally map. Every item is later
                    // cast to IMonitorControl, so each item in these lists must implement it.
                    var objectsWithControlExpressions = new List<IList>();

                    objectsWithControlExpressions.Add(Tables.destList);

                    for (int index = 0; index < Tables.tallyMapList.Count; index++)
                        objectsWithControlExpressions.Add(Tables.tallyMapList[index].GetTallyMapInputs());

                    ControlExpression newCtrlExp = null;

                    // Propagation goes ahead only if the edited row object, compared by reference,
                    // is in the unfiltered output list. If it is not, newCtrlExp stays null and no
                    // monitor control is touched.
                    for (int index = 0; index < Tables.outputControlExpList.GetUnfilteredList().Count; index++)
                    {
                        if (Tables.outputControlExpList.GetUnfilteredList()[index] == (ControlExpression) ((IBindingList) outCtrlGridView.DataSource)[e.RowIndex])
                        {
                            newCtrlExp = (ControlExpression) ((IBindingList) outCtrlGridView.DataSource)[e.RowIndex];
                            break;
                        }
                    }

                    if (newCtrlExp != null)
                    {
                        foreach (IList objectList in objectsWithControlExpressions)
                        {
                            for (int index = 0; index < objectList.Count; index++)
                            {
                                IMonitorControl monitorControl = ((IMonitorControl) objectList[index]);

                                // Matches by object reference, so a control whose expression
                                // merely has the same text, but is a different instance, is left
                                // unchanged.
                                if (monitorControl.GetControlExpression() == newCtrlExp)
                                {
                                    monitorControl.ControlExpression = newCtrlExp.Expression;
                                    monitorControl.ControlDescription = newCtrlExp.Description;
                                }
                            }
                        }

                        // Raw expressions are rebuilt once, after every matching control has its
                        // new text and description, so the tally map inputs and the destination
                        // grid both show the edited expression.
                        UpdateTallyMapInputRawExpressions();
                        UpdateDestinationGridViewRawExpressions();
                    }
                }
                else if (e.ColumnIndex == outCtrlDefaultColumn.Index)
                {
                    // Clearing the default cell to null skips the uniqueness sweep entirely.
                    if (outCtrlGridView[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        string newDefaultName = outCtrlGridView[e.ColumnIndex, e.RowIndex].Value.ToString();

                        // Clears the same default name from every other row. For example, if rows
                        // 0 and 2 both hold "Main" and row 1 is set to "Main", rows 0 and 2 become
                        // null. Setting those cells raises this event again for each of them, and
                        // those calls take the null path.
                        for (int index = 0; index < outCtrlGridView.RowCount; index++)
                        {
                            if (index == e.RowIndex)
                                continue;

                            if (outCtrlGridView[e.ColumnIndex, index].Value != null && outCtrlGridView[e.ColumnIndex, index].Value.ToString() == newDefaultName)
                            {
                                outCtrlGridView[e.ColumnIndex, index].Value = null;
                            }
                        }
                    }
                }
                else if (e.ColumnIndex == outCtrlTallyMapInputLabelColumn.Index)
                {
                    // Any tally map input whose monitor control holds this exact expression object
                    // gets the new label. The search covers every input of every tally map.
                    ControlExpression tempCtrlExp = ctrlExp;

                    for (int index = 0; index < Tables.tallyMapList.Count; index++)
                    {
                        TallyMap tm = Tables.tallyMapList[index];

                        for (int inputIndex = 0; inputIndex < tm.GetTallyMapInputs().Count; inputIndex++)
                        {
                            TallyMapInput tallyMapInput = tm.GetTallyMapInputs()[inputIndex];

                            if (tallyMapInput.GetMonitorControl().GetControlExpressionObject() == tempCtrlExp)
                            {
                                tallyMapInput.GetMonitorControl().TallyMapInputLabel = tempCtrlExp.TallyMapperInputLabel;
                            }
                        }
                    }
                }

                // This tail runs for every column after its branch. Validation comes after the
                // cell-change logic, so it sees the state that logic leaves.
                OutputCtrlGridView_CellChangeLogic(ctrlExp, e.RowIndex);
                OutputCtrlExpGridView_PassiveValidation(sender, e.RowIndex);
                SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// The row's data is taken from the grid's LastRowDeleted, because the event arguments
        /// carry only an index and a count. A null value means no row object was recorded, and then
        /// nothing is done.
        /// </summary>
        private void outCtrlGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            ControlExpression ctrlExpRow = (ControlExpression) outCtrlGridView.LastRowDeleted;

            if (ctrlExpRow != null)
            {
                availableTallyMapInputStyles.UpdateAvailabilityList();
                // Availability is refreshed before the deleted expression's style is removed.
                RemoveControlExpressionStyle(ctrlExpRow);
            }
        }
        #endregion

        #region
        /// <summary>
        /// Only runs passive validation on the row. It never sets e.Cancel, so it never blocks the
        /// edit from being committed.
        /// </summary>
        private void deviceExpGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DeviceExpGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// rowEntry must implement IMonitorControl. Its expression text and description are
        /// replaced only when its current control expression is exactly the newExpression instance.
        /// </summary>
        private void ChangedControlExpressionHandler(object rowEntry, ControlExpression newExpression)
        {
            if (((IMonitorControl) rowEntry).GetControlExpression() == newExpression)
            {
                DescriptiveExpression expData = ((IMonitorControl) rowEntry).GetExpressionLevelParameters();
                string oldDescription = expData.GetDescription();

                ((IMonitorControl) rowEntry).ControlExpression = newExpression.Expression;
                ((IMonitorControl) rowEntry).ControlDescription = newExpression.Description;
            }
        }

        /// <summary>
        /// One grid shows one of three expression lists. The list is identified by comparing
        /// DataSource by reference with each unfiltered list. If none matches, gridViewIndex stays
        /// NO_EXPRESSIONS, so a primary column edit refreshes no tree and the LED button branch is
        /// skipped.
        /// </summary>
        private void deviceExpGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            const int UMD_EXPRESSIONS = 0;
            const int GPI_EXPRESSIONS = 1;
            const int LED_EXPRESSIONS = 2;
            const int NO_EXPRESSIONS = 3;

            int gridViewIndex = NO_EXPRESSIONS;

            frmTallySystemBreakpoint();

            if (e.RowIndex >= 0)
            {
                availableTallyMapInputStyles.UpdateAvailabilityList();

                // Every row bound to this grid must be a StatusDeviceControlExpression, whichever
                // of the three lists is shown.
                StatusDeviceControlExpression ctrlExp = (StatusDeviceControlExpression) ((IList) deviceExpGridView.DataSource)[e.RowIndex];

                if (deviceExpGridView.DataSource == Tables.umdControlExpList.GetUnfilteredList())
                    gridViewIndex = UMD_EXPRESSIONS;
                else if (deviceExpGridView.DataSource == Tables.gpiControlExpList.GetUnfilteredList())
                    gridViewIndex = GPI_EXPRESSIONS;
                else if (deviceExpGridView.DataSource == Tables.LEDControlExpList.GetUnfilteredList())
                    gridViewIndex = LED_EXPRESSIONS;

                if (e.ColumnIndex == deviceExpGridView.PrimaryColumnIndex)
                {
                    if (gridViewIndex == UMD_EXPRESSIONS)
                        UpdateTreeListUMDExpressions();
                    else if (gridViewIndex == GPI_EXPRESSIONS)
                        UpdateTreeListGPIExpressions();
                    else if (gridViewIndex == LED_EXPRESSIONS)
                        UpdateTreeListLEDExpressions();
                }
                else if (e.ColumnIndex == deviceExpTallyMapCtrlColumn.Index || e.ColumnIndex == deviceExpControlColumn.Index || e.ColumnIndex == deviceExpDescColumn.Index)
                {
                }
                else if (e.ColumnIndex == deviceExpTallyMapInputLabelColumn.Index)
                {
                    // The label is propagated the same way as in the output grid: each tally map
                    // input whose monitor control holds this exact expression object receives it.
                    ControlExpression tempCtrlExp = ctrlExp;

                    for (int index = 0; index < Tables.tallyMapList.Count; index++)
                    {
                        TallyMap tm = Tables.tallyMapList[index];

                        for (int inputIndex = 0; inputIndex < tm.GetTallyMapInputs().Count; inputIndex++)
                        {
                            TallyMapInput tallyMapInput = tm.GetTallyMapInputs()[inputIndex];

                            if (tallyMapInput.GetMonitorControl().GetControlExpressionObject() == tempCtrlExp)
                            {
                                tallyMapInput.GetMonitorControl().TallyMapInputLabel = tempCtrlExp.TallyMapperInputLabel;
                            }
                        }
                    }
                }
                else if (e.ColumnIndex == deviceExpDefaultColumn.Index)
                {
                    // Keeps the default column unique within the list that is shown. Clearing a
                    // duplicate raises this event again for that row, and the null value there
                    // skips the sweep.
                    if (deviceExpGridView[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        string newDefaultName = deviceExpGridView[e.ColumnIndex, e.RowIndex].Value.ToString();

                        for (int index = 0; index < deviceExpGridView.RowCount; index++)
                        {

                            if (index == e.RowIndex)
                                continue;

                            if (deviceExpGridView[e.ColumnIndex, index].Value != null && deviceExpGridView[e.ColumnIndex, index].Value.ToString() == newDefaultName)
                            {
                                deviceExpGridView[e.ColumnIndex, index].Value = null;
                            }
                        }
                    }
                }
                else if (e.ColumnIndex == deviceExpRCPButtonNameColumn.Index && gridViewIndex == LED_EXPRESSIONS && e.RowIndex < Tables.LEDControlExpList.Count)
                {
                    ControlExpression sddControlExp = Tables.LEDControlExpList[e.RowIndex];

                    // Walks every RCP layout. Layouts with no Layout are skipped, only panel
                    // objects are examined, and buttons with no LED output entry are skipped.
                    foreach (RCPLayout rcpLayout in Tables.RCPLayoutList)
                    {
                        if (rcpLayout.Layout == null) continue;

                        for (int gridIndex = 0; gridIndex < rcpLayout.Layout.GridObjects.Count; gridIndex++)
                        {
                            LayoutObject lo = rcpLayout.Layout.GridObjects[gridIndex];
                            if (lo is _PanelObject)
                            {
                                foreach (_PButton button in ((_PanelObject) lo).GetPanelButtons())
                                {
                                    if (button.LEDOutputEntry == null)
                                        continue;

                                    // Matches by reference. It copies the expression text and the
                                    // secondary description, not the primary one.
                                    if (button.LEDOutputEntry.GetControlExpression() == sddControlExp)
                                    {
                                        button.LEDOutputEntry.ControlExpression = sddControlExp.Expression;
                                        button.LEDOutputEntry.SecondaryControlDescription = sddControlExp.SecondaryDescription;
                                    }
                                }
                            }
                        }
                    }
                }

                // Same tail as the output grid, except that the device, rather than the session,
                // is marked modified.
                DeviceExpGridView_CellChangeLogic(ctrlExp, e.RowIndex);
                DeviceExpGridView_PassiveValidation(sender, e.RowIndex);
                SetModifiedDevice();
            }
        }

        /// <summary>
        /// LastRowDeleted is checked for null before the cast, so a removal with no recorded row
        /// object does nothing.
        /// </summary>
        private void deviceExpGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (deviceExpGridView.LastRowDeleted != null)
            {
                var ctrlExpRow = (ControlExpression) deviceExpGridView.LastRowDeleted;

                availableTallyMapInputStyles.UpdateAvailabilityList();
                RemoveControlExpressionStyle(ctrlExpRow);
            }
        }

        /// <summary>
        /// Validation only; the edit is never cancelled.
        /// </summary>
        private void GPIOutGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            GPIOutGridView_PassiveValidation(sender, e.RowIndex);
        }
        #endregion

        #region
        /// <summary>
        /// Validation only; the edit is never cancelled.
        /// </summary>
        private void ParallelDeviceGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            ParallelDeviceGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// Scans the wall's grid objects in order and returns the first display whose UMD has the
        /// same port (by reference), serial ID (by string equality) and section. It looks at
        /// top-level displays and at displays held inside Quad16x9 containers. It returns null if
        /// mw is null or nothing matches. Each display's referenced object must be a UMDDevice or
        /// null, otherwise the cast throws.
        /// </summary>
        private DisplayObject FindDisplayObjectInMonitorWall(PortDevice umdPort, string serialID, int section, MonitorWall mw)
        {
            if (mw != null)
            {
                for (int index = 0; index < mw.Layout.GridObjects.Count; index++)
                {
                    LayoutObject lo = mw.Layout.GridObjects[index];

                    if (lo is DisplayObject)
                    {
                        DisplayObject displayObject = (DisplayObject) lo;
                        UMDDevice displayObjUMD = (UMDDevice) displayObject.ReferencedObject;

                        if (displayObjUMD != null)
                        {
                            if (displayObjUMD.Port == umdPort && displayObjUMD.SerialID == serialID)
                            {
                                if (displayObjUMD.Section == section)
                                {
                                    return displayObject;
                                }
                            }
                        }
                    }
                    else if (lo is Quad16x9Object)
                    {
                        // Check if any of the Quad16x9 containers are holding a display:

                        for (int loIndex = 0; loIndex < ((Quad16x9Object) lo).TotalObjects; loIndex++)
                        {
                            // Container slots with no display have a null displayObject and are
                            // passed over.
                            ContainerItem ci = ((Quad16x9Object) lo).GetContainerItem(loIndex);

                            if (ci.displayObject != null)
                            {
                                UMDDevice displayObjUMD = (UMDDevice) ci.displayObject.ReferencedObject;

                                if (displayObjUMD != null)
                                {
                                    if (displayObjUMD.Port == umdPort && displayObjUMD.SerialID == serialID)
                                    {
                                        if (displayObjUMD.Section == section)
                                        {
                                            return ci.displayObject;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as the section overload, but the section is ignored, so it returns the first
        /// display on a matching port and serial ID whatever its section. The section-change path
        /// uses this to find a device's display on each wall.
        /// </summary>
        private DisplayObject FindDisplayObjectInMonitorWall(PortDevice umdPort, string serialID, MonitorWall mw)
        {
            if (mw != null)
            {
                for (int index = 0; index < mw.Layout.GridObjects.Count; index++)
                {
                    LayoutObject lo = mw.Layout.GridObjects[index];

                    if (lo is DisplayObject)
                    {
                        DisplayObject displayObject = (DisplayObject) lo;
                        UMDDevice displayObjUMD = (UMDDevice) displayObject.ReferencedObject;

                        if (displayObjUMD != null)
                        {
                            if (displayObjUMD.Port == umdPort && displayObjUMD.SerialID == serialID)
                            {
                                return displayObject;
                            }
                        }
                    }
                    else if (lo is Quad16x9Object)
                    {
                        // Check if any of the Quad16x9 containers are holding a display:

                        for (int loIndex = 0; loIndex < ((Quad16x9Object) lo).TotalObjects; loIndex++)
                        {
                            ContainerItem ci = ((Quad16x9Object) lo).GetContainerItem(loIndex);

                            if (ci.displayObject != null)
                            {
                                UMDDevice displayObjUMD = (UMDDevice) ci.displayObject.ReferencedObject;

                                if (displayObjUMD != null)
                                {
                                    if (displayObjUMD.Port == umdPort && displayObjUMD.SerialID == serialID)
                                    {
                                        return ci.displayObject;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Hands the placement to the wall's layout. The result is the added display, or null when
        /// mw is null or the layout adds nothing.
        /// </summary>
        private DisplayObject AddDisplayUnitToMonitorWall(UMDDevice umdDevice, int xUnit, int yUnit, LayoutObjectType displayType, bool textBelow, 
            DisplayObject.TallySize tallyTextSize, int customTallyFontSize, MonitorWall mw)
        {
            if (mw != null)
            {
                DisplayObject added = mw.Layout.AddDisplayObject(xUnit, yUnit, displayType, textBelow, tallyTextSize, customTallyFontSize, umdDevice);

                if (added != null)
                {
                    return added;
                }
            }

            return null;
        }

        /// <summary>
        /// Dispatches on the edited column. validated stays null for columns with no branch that
        /// validates, and the tail then validates those rows. UMD rows are keyed as
        /// "port/serial/section", so edits to any of those three columns rebuild the key before the
        /// tree and TSI are updated.
        /// </summary>
        private void UMDGridView_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            ValidationResult validated = null;

            if (e.RowIndex >= 0)
            {
                if (e.ColumnIndex == this.UMDDeviceNameColumn.Index)
                {
                    // The name column refreshes tree names, validates, and pushes this device to
                    // TSI only if it is valid. It marks the session modified with (true, true),
                    // and the tail later marks it again with (true, false).
                    UpdateTreeListUMDNamesOnCellValueChange();

                    validated = UMDGridView_PassiveValidation(sender, e.RowIndex);

                    if (validated.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.umdDeviceList[e.RowIndex]);
                    }

                    SetModifiedSession(true, true);
                }
                else if (e.ColumnIndex == this.UMDDevicePortColumn.Index)
                {
                    // The raw expression is rebuilt first, so validation and the TSI update see
                    // the new port.
                    Tables.umdDeviceList[e.RowIndex].UpdateRawExpression();

                    // OriginalValue holds the cell value from before the edit, and null becomes
                    // "". For example, port "COM1", serial "7" and section 2 give the old key
                    // "COM1/7/2"; changing the port to "COM3" gives the new key "COM3/7/2".
                    object portLocator = this.UMDGridView.OriginalValue;

                    if (portLocator == null)
                        portLocator = "";

                    string oldUniqueName = portLocator.ToString() + "/" + Tables.umdDeviceList[e.RowIndex].SerialID + "/" + Tables.umdDeviceList[e.RowIndex].Section;
                    string newUniqueName = (UMDGridView[e.ColumnIndex, e.RowIndex].Value == null ? "" : UMDGridView[e.ColumnIndex, e.RowIndex].Value.ToString()) + "/" + Tables.umdDeviceList[e.RowIndex].SerialID + "/" + Tables.umdDeviceList[e.RowIndex].Section;

                    // Rekeys only when the key text actually changes. It updates the primary-key
                    // and name hashtables, maps the new key to this row index, and renames the
                    // matching tree node. The bounds check skips the rename when the tree has
                    // fewer nodes than the row index.
                    if (oldUniqueName != newUniqueName)
                    {
                        UMDGridView.UpdatePrimaryKeyHashtable(oldUniqueName, newUniqueName, e);
                        UMDGridView.UpdateNameKeyHashtable(oldUniqueName, newUniqueName, e);

                        UMDGridView.keyIndexHashTable.Remove(oldUniqueName);
                        UMDGridView.keyIndexHashTable[newUniqueName] = e.RowIndex;

                        if (e.RowIndex < UMDGridView.ParentTreeListNode.Nodes.Count)
                        {
                            TreeNode node = UMDGridView.ParentTreeListNode.Nodes[e.RowIndex];
                            node.Name = NodeName.Generate("Hardware", "UMD", Tables.umdDeviceList[e.RowIndex].UniqueID);
                        }

                    }

                    // The tree names are refreshed after rekeying, and this device is pushed to
                    // TSI only if the row validates.
                    UpdateTreeListUMDNamesOnCellValueChange();

                    validated = UMDGridView_PassiveValidation(sender, e.RowIndex);

                    if (validated.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.umdDeviceList[e.RowIndex]);
                    }
                }
                else if (e.ColumnIndex == UMDSerialIDColumn.Index)
                {
                    // We are changing the serial ID used by this UMD...

                    Tables.umdDeviceList[e.RowIndex].UpdateRawExpression();

                    // For a serial ID change, the old serial comes from OriginalValue, while the
                    // port and section come from the device. A null PortName becomes "".
                    object serialID = this.UMDGridView.OriginalValue;

                    if (serialID == null)
                        serialID = "";

                    string oldPort = Tables.umdDeviceList[e.RowIndex].PortName;

                    if (oldPort == null)
                    {
                        oldPort = "";
                    }

                    // For example, PortName "COM1", old serial "12", new serial "14" and section 0
                    // give "COM1/12/0" as the old key and "COM1/14/0" as the new one.
                    string section = Tables.umdDeviceList[e.RowIndex].Section.ToString();
                    string oldUniqueName = oldPort + "/" + serialID + "/" + section;

                    string newUniqueName = oldPort + "/" + (UMDGridView[e.ColumnIndex, e.RowIndex].Value == null ? "" : UMDGridView[e.ColumnIndex, e.RowIndex].Value.ToString()) + "/" + section;

                    if (oldUniqueName != newUniqueName)
                    {
                        UMDGridView.UpdatePrimaryKeyHashtable(oldUniqueName, newUniqueName, e);
                        UMDGridView.UpdateNameKeyHashtable(oldUniqueName, newUniqueName, e);

                        UMDGridView.keyIndexHashTable.Remove(oldUniqueName);
                        UMDGridView.keyIndexHashTable[newUniqueName] = e.RowIndex;

                        if (e.RowIndex < UMDGridView.ParentTreeListNode.Nodes.Count)
                        {
                            var node = UMDGridView.ParentTreeListNode.Nodes[e.RowIndex];
                            node.Name = NodeName.Generate("Hardware", "UMD", Tables.umdDeviceList[e.RowIndex].UniqueID);
                        }
                    }

                    UpdateTreeListUMDNamesOnCellValueChange();

                    validated = UMDGridView_PassiveValidation(sender, e.RowIndex);

                    if (validated.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.umdDeviceList[e.RowIndex]);
                    }
                }
                else if (e.ColumnIndex == UMDSectionColumn.Index)
                {
                    // We are changing the section on the serial bus we are monitoring this section with...

                    Tables.umdDeviceList[e.RowIndex].UpdateRawExpression();

                    // For a section change, the old section comes from OriginalValue and becomes
                    // "" if null. The port and serial ID come from the device.
                    object section = UMDGridView.OriginalValue;

                    if (section == null)
                        section = "";

                    string oldPort = Tables.umdDeviceList[e.RowIndex].PortName;
                    if (oldPort == null)
                    {
                        oldPort = "";
                    }

                    string serialID = Tables.umdDeviceList[e.RowIndex].SerialID;

                    string oldUniqueName = oldPort + "/" + serialID + "/" + section;
                    // For example, "COM1/12/0" becomes "COM1/12/3" when the section is set to 3. A
                    // null cell gives "COM1/12/".
                    string newUniqueName = oldPort + "/" + serialID + "/" + (UMDGridView[e.ColumnIndex, e.RowIndex].Value == null ? "" : UMDGridView[e.ColumnIndex, e.RowIndex].Value.ToString());

                    if (oldUniqueName != newUniqueName)
                    {
                        UMDGridView.UpdatePrimaryKeyHashtable(oldUniqueName, newUniqueName, e);
                        UMDGridView.UpdateNameKeyHashtable(oldUniqueName, newUniqueName, e);

                        UMDGridView.keyIndexHashTable.Remove(oldUniqueName);
                        UMDGridView.keyIndexHashTable[newUniqueName] = e.RowIndex;

                        if (e.RowIndex < UMDGridView.ParentTreeListNode.Nodes.Count)
                        {
                            TreeNode node = UMDGridView.ParentTreeListNode.Nodes[e.RowIndex];
                            node.Name = NodeName.Generate("Hardware", "UMD", Tables.umdDeviceList[e.RowIndex].UniqueID);
                        }

                    }

                    // The monitor wall displays are rebuilt only when the device has a port, that
                    // port's legacy device index is not TALLY_AREAS_TAB, and the serial ID cell is
                    // not empty.
                    UMDDevice changedUMD = Tables.umdDeviceList[e.RowIndex];
                    if (changedUMD.Port != null && changedUMD.Port.GetStatusDeviceInfo().LegacyDeviceIndex != TALLY_AREAS_TAB)
                    {
                        if (UMDGridView[UMDSerialIDColumn.Index, e.RowIndex].Value != null && UMDGridView[UMDSerialIDColumn.Index, e.RowIndex].Value.ToString() != "")
                        {
                            string serialIDInUMDDevice = UMDGridView[UMDSerialIDColumn.Index, e.RowIndex].Value.ToString();

                            // The display type is derived from Tables.GetMaxSectionsInUMDDevice
                            // for this serial ID, so every wall display showing this device is
                            // re-chosen after a section change.
                            int modMinimizedSize = Tables.GetMaxSectionsInUMDDevice(serialIDInUMDDevice);
                            LayoutObjectType newLayoutObjectType = DisplayObject.GetDisplayObjectType(modMinimizedSize);
                            string inputName = UMDGridView[UMDDeviceNameColumn.Index, e.RowIndex].Value == null ? "" : UMDGridView[UMDDeviceNameColumn.Index, e.RowIndex].Value.ToString();
                            string umdSerialID = UMDGridView[UMDSerialIDColumn.Index, e.RowIndex].Value.ToString();

                            // On each wall, the section-less lookup finds the device's display and
                            // replaces it with the new type. Section references are reassigned
                            // only when the replacement returns a display.
                            foreach (MonitorWall mw in Tables.monitorWallList)
                            {
                                DisplayObject displayObject = FindDisplayObjectInMonitorWall(changedUMD.Port, 
                                    umdSerialID, mw);

                                if (displayObject != null)
                                {
                                    displayObject = (DisplayObject) ReplaceDisplayInLayout(mw, displayObject, 
                                        newLayoutObjectType);

                                    if (displayObject != null)
                                        displayObject.AssignDisplaySectionReferences(changedUMD);
                                }
                            }
                        }
                    }


                    // Tree names are refreshed after any relayout, then the row is validated and
                    // this device is pushed to TSI if it is valid.
                    UpdateTreeListUMDNamesOnCellValueChange();

                    validated = UMDGridView_PassiveValidation(sender, e.RowIndex);

                    if (validated.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.umdDeviceList[e.RowIndex]);
                    }
                }
                else if (e.ColumnIndex == this.UMDRawControlColumn.Index)
                {
                    // A non-null raw control greys the style description and control style cells.
                    // A null value clears UserDefinedRawControl and restores the window colours.
                    // Neither change is made while the device has a non-empty ControlOverride.
                    if (UMDGridView[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        if (string.IsNullOrEmpty(Tables.umdDeviceList[e.RowIndex].ControlOverride))
                        {
                            UMDGridView[this.UMDStyleDescColumn.Index, e.RowIndex].Style.BackColor = UMDGridView[this.UMDControlStyleColumn.Index, e.RowIndex].Style.BackColor = Color.Gainsboro;
                            UMDGridView[this.UMDStyleDescColumn.Index, e.RowIndex].Style.ForeColor = UMDGridView[this.UMDControlStyleColumn.Index, e.RowIndex].Style.ForeColor = Color.DimGray;
                            Trace.TraceEvent("Data entered to Raw Control field in the UMD editor");
                        }
                    }
                    else
                    {
                        Tables.umdDeviceList[e.RowIndex].UserDefinedRawControl = null;

                        if (string.IsNullOrEmpty(Tables.umdDeviceList[e.RowIndex].ControlOverride))
                        {
                            UMDGridView[this.UMDStyleDescColumn.Index, e.RowIndex].Style.BackColor = UMDGridView[this.UMDControlStyleColumn.Index, e.RowIndex].Style.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Window);
                            UMDGridView[this.UMDStyleDescColumn.Index, e.RowIndex].Style.ForeColor = UMDGridView[this.UMDControlStyleColumn.Index, e.RowIndex].Style.ForeColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.WindowText);
                        }
                    }

                    validated = UMDGridView_PassiveValidation(sender, e.RowIndex);

                    // When the cell is not in edit mode, no selection is passed. While it is
                    // editing, both constructor arguments are the raw expression's length; for
                    // example, a 12-character expression gives (12, 12).
                    if (validated.IsValid)
                    {
                        StatusDeviceControlSelection rawOverrideSelection;

                        if (UMDGridView.IsCurrentCellInEditMode == false)
                        {
                            rawOverrideSelection = StatusDeviceControlSelection.NoSelection;
                        }
                        else
                        {
                            rawOverrideSelection = new StatusDeviceControlSelection(Tables.umdDeviceList[e.RowIndex].RawExpression.Length, (Tables.umdDeviceList[e.RowIndex]).RawExpression.Length);
                        }

                        // Writes a debug line and a trace event only after validation succeeds.
                        Utils.WriteDebugOutput05(1, true, String.Format("{0} {1} {2} ", "Valid data entered to UMD Raw Control field ", Utils.__FUNCTION__("UMDGridView_CellValueChanged"), Utils.__LINE__()), true);
                        Trace.TraceEvent("Valid data entered to Raw Control field in the UMD editor");

                        // Queues the display unit message update for this single device, passing
                        // false, the selection and an array that holds only this device.
                        UpdateTSIConfiguration(false, true,
                            new TSIUpdate(new UpdateTSIFunctionDelegate(UpdateTSIDisplayUnitStatusDeviceMessage),
                            new object[] { false, rawOverrideSelection, new object[] { 
                                                Tables.umdDeviceList[e.RowIndex] }
                            }) );
                    }
                }
                else if (e.ColumnIndex == UMDControlStyleColumn.Index || e.ColumnIndex == UMDTallyAreaColumn.Index)
                {
                    // For a control style change, the original style control is reset when there
                    // was no original value or when the style name now differs from it. A tally
                    // area change skips this step but still rebuilds the raw expression.
                    if (e.ColumnIndex == UMDControlStyleColumn.Index)
                    {
                        if (UMDGridView.OriginalValue == null || Tables.umdDeviceList[e.RowIndex].ControlStyleName != UMDGridView.OriginalValue.ToString())
                        {
                            Tables.umdDeviceList[e.RowIndex].ResetOriginalStyleControl();
                        }
                    }

                    Tables.umdDeviceList[e.RowIndex].UpdateRawExpression();

                    validated = UMDGridView_PassiveValidation(sender, e.RowIndex);

                    if (validated.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.umdDeviceList[e.RowIndex]);
                    }
                }
                else if (e.ColumnIndex == UMDStyleOverrideColumn.Index)
                {
                    // The style override sends only an override update for this device, and only
                    // when the row is valid.
                    validated = UMDGridView_PassiveValidation(sender, e.RowIndex);

                    if (validated.IsValid)
                    {
                        UpdateTSIConfiguration(false, new TSIUpdate(new UpdateTSIFunctionDelegate(UpdateTSIStatusDeviceOverride),
                                    new object[] { Tables.umdDeviceList[e.RowIndex] }
                                    ));
                    }
                }

                // The SR display column skips the whole tail: it runs no cell-change logic, no
                // repaint, no validation and does not mark the session modified. Invalidate(true)
                // also repaints child controls. Validation runs here only if no branch has already
                // validated.
                if (e.ColumnIndex != UMDSRDisplayColumn.Index)
                {
                    UMDGridView_CellChangeLogic(Tables.umdDeviceList[e.RowIndex], e.RowIndex);
                    UMDGridView.Invalidate(true);

                    if (validated == null)
                        UMDGridView_PassiveValidation(sender, e.RowIndex);

                    SetModifiedSession(true, false);
                }
            }
        }

        /// <summary>
        /// The bound check limits this to rows that exist in umdDeviceList, so an edit ending on a
        /// row past the list does nothing. Finishing a raw control edit pushes a full device update
        /// to TSI without the edit-time selection.
        /// </summary>
        private void UMDGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < Tables.umdDeviceList.Count)
            {
                if (e.ColumnIndex == UMDRawControlColumn.Index)
                {
                    ValidationResult validated = UMDGridView_PassiveValidation(sender, e.RowIndex);

                    if (validated.IsValid)
                    {
                        UpdateTSIConfiguration(Tables.umdDeviceList[e.RowIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Combo box cells are committed as soon as they become dirty, so CellValueChanged fires
        /// when an item is picked rather than when the cell is left. Other cell types commit in the
        /// normal way.
        /// </summary>
        private void UMDGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (((DynamicTableGridView) sender).CurrentCell is DataGridViewComboBoxCell)
            {
                UMDGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Same immediate commit of combo box cells, here for the parallel device grid.
        /// </summary>
        private void ParallelDeviceGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (((DynamicTableGridView) sender).CurrentCell is DataGridViewComboBoxCell)
            {
                ParallelDeviceGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
        #endregion
    }
}
