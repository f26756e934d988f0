/*
 * Validates the rows of the session's source, destination, input-definition and GPI/LED output
 * tables. Each problem is added to a ValidationResult as an entry tied to a grid exclusion page, a
 * column index, a row and a displayed column index. Each table has two methods. The per-row method
 * takes the bound list and a row index. The UniqueCheck method scans the whole list for repeated
 * names and, for outputs, repeated addresses. Every method builds and returns its own result,
 * using the form's grid views and the shared Tables, Config and Constants data.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /// <summary>
        /// Checks one source row in stages. First come the name's presence, trailing space and
        /// length. Next come the short and long redirect names chosen by the redirect style. Last,
        /// each dynamic tie-grid column's value is checked for format and for reuse of the same
        /// input by other source rows or by signal-path entries. No stage returns early, so one row
        /// can collect several errors.
        /// </summary>
        private ValidationResult SessionValidate_SourceTable(System.Collections.IList table, int row)
        {
            ValidationResult returnResult = new ValidationResult();
            Source src = (Source)table[row];

            // The three name checks form an else-if chain. An empty name reports only the missing
            // name and never reaches the trailing-space or length tests.
            if (string.IsNullOrEmpty(src.Name))
            {
                returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(sourceGridView.PrimaryColumnIndex), sourceGridView.PrimaryColumnIndex, row,
                    sourceGridView._mappedColumn.DisplayedColumnIndex(sourceGridView.PrimaryColumnIndex), "No name assigned to source entry");
            }
            else if (src.Name.EndsWith(" "))
            {
                returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(sourceGridView.PrimaryColumnIndex), sourceGridView.PrimaryColumnIndex, row,
                    sourceGridView._mappedColumn.DisplayedColumnIndex(sourceGridView.PrimaryColumnIndex), "Name cannot end with a space");
            }
            else if ((Constants.DA_DEVICE_NAME + "::").Length + src.Name.Length > Constants.MAX_SOURCE_NAME_LENGTH)
            {
                // The figure in the message is the limit minus the prefix length. That is exactly
                // the longest bare name that passes the condition above.
                int maxSrcNameLength = Constants.MAX_SOURCE_NAME_LENGTH - (Constants.DA_DEVICE_NAME + "::").Length;

                returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(sourceGridView.PrimaryColumnIndex), sourceGridView.PrimaryColumnIndex, row,
                    sourceGridView._mappedColumn.DisplayedColumnIndex(sourceGridView.PrimaryColumnIndex), "Source name cannot exceed " + maxSrcNameLength + " characters");
            }

            // Both stay null unless the redirect style selects them. A null spec skips its block
            // below, so a style that matches none of the three branches validates neither name.
            IOSpec shortIO = null;
            IOSpec longIO = null;

            // GetRedirectStyle is re-evaluated for each comparison. BOTH builds both specs, so
            // both names are validated and each can add its own error.
            if (ResourceItem.GetRedirectStyle(src.RedirectStyle) == RedirectItemStyle.SHORT_NAME)
            {
                shortIO = new IOSpec(src.ShortName);
            }
            else if (ResourceItem.GetRedirectStyle(src.RedirectStyle) == RedirectItemStyle.LONG_NAME)
            {
                longIO = new IOSpec(src.LongName);
            }
            else if (ResourceItem.GetRedirectStyle(src.RedirectStyle) == RedirectItemStyle.BOTH)
            {
                shortIO = new IOSpec(src.ShortName);
                longIO = new IOSpec(src.LongName);
            }

            if (shortIO != null)
            {
                // IsValidFormat must pass before ResourceDevice is used in the lookup. The message
                // shows the expected "{Device Name}::{Input}" form.
                if (!shortIO.IsValidFormat())
                {
                    returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(SourceShortNameColumn.Index), SourceShortNameColumn.Index, row,
                        sourceGridView._mappedColumn.DisplayedColumnIndex(SourceShortNameColumn.Index), "Invalid drag-and-dropped input.  Required format: {Device Name}::{Input}");
                }
                else if (Tables.GetSwitcherRouterEntry(shortIO.ResourceDevice) == null)
                {
                    returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(SourceShortNameColumn.Index), SourceShortNameColumn.Index, row,
                        sourceGridView._mappedColumn.DisplayedColumnIndex(SourceShortNameColumn.Index), "Invalid drag-and-dropped input.  Resource device " + shortIO.ResourceDevice + " has not been defined");
                }
            }

            // Same two checks as for the short name, but the errors go to the long-name column.
            if (longIO != null)
            {
                if (!longIO.IsValidFormat())
                {
                    returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(SourceLongNameColumn.Index), SourceLongNameColumn.Index, row,
                        sourceGridView._mappedColumn.DisplayedColumnIndex(SourceLongNameColumn.Index), "Invalid drag-and-dropped input.  Required format: {Device Name}::{Input}");
                }
                else if (Tables.GetSwitcherRouterEntry(longIO.ResourceDevice) == null)
                {
                    returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(SourceLongNameColumn.Index), SourceLongNameColumn.Index, row,
                        sourceGridView._mappedColumn.DisplayedColumnIndex(SourceLongNameColumn.Index), "Invalid drag-and-dropped input.  Resource device " + longIO.ResourceDevice + " has not been defined");
                }
            }

            #region Check for valid tie grid values in the source table

            // Dynamic columns run from DynamicColumnIndex up to the last grid column. Each one is
            // checked as a device input column for this row.
            if (sourceGridView.HasDynamicColumns())
            {
                for (int v = sourceGridView.DynamicColumnIndex; v < sourceGridView.ColumnCount; v++)
                {
                    // The lookup uses the grid column's name. A null result sends the column to
                    // the "non-existent" error at the end of the loop.
                    DynamicColumnInfo dci = sourceGridView.FindDynamicColumnName(sourceGridView.Columns[v].Name);
                    if (dci != null)
                    {
                        String deviceName = dci.Target;
                        // A target may carry a bracketed suffix, and only the text before "[" is
                        // used as the device name. For example, a target "Router[2]" gives
                        // "Router"; a target without "[" is used whole.
                        int lbrack = dci.Target.IndexOf("[");
                        if (lbrack >= 0)
                        {
                            deviceName = dci.Target.Substring(0, lbrack);
                        }

                        // Check 1: Check if value stored in current table[row][v] is valid
                        if (sourceGridView[v, row].Value != null && sourceGridView[v, row].Value.ToString() != "")
                        {
                            // ValidDeviceInput fills this by reference, but only its boolean
                            // result decides whether an error is added.
                            String fullInputName = "";
                            IONameCheck inputCheck = new IONameCheck();
                            if (!inputCheck.ValidDeviceInput(deviceName, sourceGridView[v, row].Value.ToString(), ref fullInputName))
                            {
                                returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(v), v, row,
                                    sourceGridView._mappedColumn.DisplayedColumnIndex(v), "Invalid input entered for this device.  Format not recognized");
                            }
                        }

                        // Check 2: Check if the current source is added in the signal path
                        object sname;
                        // The duplicate-reference checks look the row up by its key, so rows with
                        // no name skip them.
                        if (!string.IsNullOrEmpty(src.Name))
                        {
                            // Reads this row's cell in the dynamic column through the row's
                            // primary key. A null or empty value means there is nothing to
                            // compare.
                            sname = sourceGridView.GetValue(src.PrimaryKey, dci.Name);
                            if (sname != null && sname.ToString() != "")
                            {
                                // The value-level table maps a cell value to a Hashtable keyed by
                                // column name. Each entry's value is a Hashtable of the row keys
                                // holding that value in that column. Null means no row uses the
                                // value.
                                Hashtable levelhash = (Hashtable)sourceGridView.valueLevelHashTable.GetLevel1Value(sname);
                                if (levelhash != null)
                                {
                                    Hashtable workhash = new Hashtable();
                                    // totRef totals how many row entries share the value across
                                    // columns that address the same device target and base index.
                                    int totRef = 0;
                                    Utils.WriteDebugOutput30(string.Format("{0} row={1} value=={2},{3} ref={4}, BsI={5} (totRef cleared) ", Utils.__LINE__(), row, sourceGridView[v, row].Value, sname, totRef,dci.BaseIndex), true);

                                    // count the # of references to the current input in all sources
                                    IDictionaryEnumerator ide = levelhash.GetEnumerator();
                                    while (ide.MoveNext())
                                    {
                                        object key = ide.Key;
                                        DynamicColumnInfo dci2 = sourceGridView.FindDynamicColumnName(key.ToString());
                                        // Only columns with the same target and base index count.
                                        // The same input text under a different device or base
                                        // index does not clash.
                                        if (dci2 != null && dci2.Target == dci.Target && dci2.BaseIndex == dci.BaseIndex)
                                        {
                                            workhash[key] = levelhash[key];
                                            totRef += ((Hashtable)workhash[key]).Count;
                                            Utils.WriteDebugOutput30(string.Format("{0} row={1} col={2} inp={3} ref={4} Tg={5},{6} BsI={7},{8} devtab[{9}]={10} cnt={11}", Utils.__LINE__(), row, key, sourceGridView[v, row].Value, totRef, dci2.Target, dci.Target, dci2.BaseIndex, dci.BaseIndex, key, workhash[key], ((Hashtable)workhash[key]).Count), true);
                                        }
                                    }

                                    // The current row is itself one of the references, so a count
                                    // above one means another entry uses the same input. For
                                    // example, rows 3 and 7 holding the value in matching columns
                                    // give totRef 2, and both rows are flagged.
                                    if (totRef > 1)
                                    {
                                        // More than one tally or tie grid entry references the same input -- which is an error condition
                                        ide = workhash.GetEnumerator();
                                        while (ide.MoveNext())
                                        {
                                            // indirect: find column name to number
                                            object key = ide.Key;
                                            DynamicColumnInfo dci2 = sourceGridView.FindDynamicColumnName(key.ToString());
                                            // Each inner entry is one referencing row key, and
                                            // each key adds at most one error.
                                            IDictionaryEnumerator ide2 = ((Hashtable)workhash[key]).GetEnumerator();
                                            while (ide2.MoveNext())
                                            {
                                                // A row key found in keyIndexHashTable maps to a
                                                // grid row index. The error goes on that row, so
                                                // every clashing row is marked, not just the current
                                                // one.
                                                if (sourceGridView.keyIndexHashTable[ide2.Key] != null)
                                                {
                                                    Utils.WriteDebugOutput30(string.Format("ERROR: {0} row={1} col={2} inp={3} ht={4},{5} ", Utils.__LINE__(), row, key, sourceGridView[v, row].Value, ide2.Key, sourceGridView.keyIndexHashTable[ide2.Key]), true);
                                                    returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(dci2.ColumnIndex), dci2.ColumnIndex, (int)sourceGridView.keyIndexHashTable[ide2.Key],
                                                            sourceGridView._mappedColumn.DisplayedColumnIndex(dci2.ColumnIndex), "One or more entries cannot have the same input (1)");
                                                }
                                                else if (sourceGridView.primaryKeyHashTable[ide2.Key] != null)
                                                {
                                                    // OK: it's new row
                                                    returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(dci2.ColumnIndex), dci2.ColumnIndex, row,
                                                            sourceGridView._mappedColumn.DisplayedColumnIndex(dci2.ColumnIndex), "One or more entries cannot have the same input (2)");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached only when the source grid shows no clash. The
                                        // same value is then looked up in the signal-path grid's
                                        // value-level table.
                                        levelhash = (Hashtable)signalGridView.valueLevelHashTable.GetLevel1Value(sname);
                                        if (levelhash != null)
                                        {
                                            workhash = new Hashtable();
                                            totRef = 0;

                                            Utils.WriteDebugOutput30(string.Format("{0} row={1} value={2} (totRef cleared) (signalGrid check) ", Utils.__LINE__(), row, sname), true);

                                            // count the # of references to the current input in all sources
                                            ide = levelhash.GetEnumerator();
                                            while (ide.MoveNext())
                                            {
                                                object key = ide.Key;
                                                DynamicColumnInfo dci2 = signalGridView.FindDynamicColumnName(key.ToString());
                                                if (dci2 != null && dci2.Target == dci.Target && dci2.BaseIndex == dci.BaseIndex)
                                                {
                                                    // Unlike the source pass, each matching column gets
                                                    // a filtered set holding only the rows whose
                                                    // interconnect qualifies.
                                                    workhash[key] = new Hashtable();
                                                    // Without a primary-key table no row can be
                                                    // resolved, so the column adds zero to the count.
                                                    if (signalGridView.primaryKeyHashTable != null)
                                                    {
                                                        IDictionaryEnumerator ide2 = ((Hashtable)levelhash[key]).GetEnumerator();
                                                        while (ide2.MoveNext())
                                                        {
                                                            Interconnect ic2 = (Interconnect)signalGridView.primaryKeyHashTable[ide2.Key];
                                                            // Interconnects whose origin name starts with
                                                            // "*_DA::" are left out of the count. A null or
                                                            // empty origin name still counts.
                                                            if (ic2 != null && (string.IsNullOrEmpty(ic2.OriginName) || !ic2.OriginName.StartsWith("*_DA::")))
                                                            {
                                                                ((Hashtable)workhash[key])[ide2.Key] = ide2.Value;
                                                                Utils.WriteDebugOutput30(string.Format("{0} found column {1} row {2}={3} cnt={4} ", Utils.__LINE__(), key, ide2.Key, ide2.Value, ((Hashtable)workhash[key]).Count), true);

                                                            }
                                                        }
                                                    }
                                                    totRef += ((Hashtable)workhash[key]).Count;
                                                    Utils.WriteDebugOutput30(string.Format("{0} row={1} col={2} value={3} ref={4} ", Utils.__LINE__(), row, key, sname, totRef), true);
                                                }
                                            }

                                            // Here a single qualifying reference is enough,
                                            // because the source row being checked is never one of
                                            // the signal-path entries. The error lands on the
                                            // current row in this dynamic column.
                                            if (totRef > 0)
                                            {
                                                DynamicColumnInfo dci2 = dci;
                                                returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(dci2.ColumnIndex), dci2.ColumnIndex, row,
                                                        sourceGridView._mappedColumn.DisplayedColumnIndex(dci2.ColumnIndex), "One or more entries in the Signal Paths table have referenced the same input");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A dynamic column whose name has no DynamicColumnInfo is reported at that
                        // column for whichever row is being validated.
                        returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(v), v, row,
                            sourceGridView._mappedColumn.DisplayedColumnIndex(v), "Resource device " + sourceGridView.Columns[v].Name + " non-existent as column in Source table");
                    }
                }
            }

            #endregion

            return returnResult;
        }

        /// <summary>
        /// Scans all source rows once, remembering the first row index of each non-empty name, and
        /// a repeat adds two errors, one on each row. With the same name on rows 0, 2 and 5, row 2
        /// reports the pair (2, 0) and row 5 reports (5, 0), because the first index is kept; row 0
        /// ends up with two errors. Names are string keys in a Hashtable, so the comparison is
        /// exact and case-sensitive.
        /// </summary>
        private ValidationResult SessionValidate_SourceTable_UniqueCheck(System.Collections.IList table)
        {
            ValidationResult returnResult = new ValidationResult();
            Hashtable names = new Hashtable();

            for (int i = 0; i < table.Count; i++)
            {
                String sourceName = ((Source)table[i]).Name;
                // Empty names are skipped here; the per-row check is the one that reports them.
                if (!string.IsNullOrEmpty(sourceName))
                {

                    if (names.ContainsKey(sourceName))
                    {
                        int o = (int)names[sourceName];
                        returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(SourceNameColumn.Index), SourceNameColumn.Index, i,
                            sourceGridView._mappedColumn.DisplayedColumnIndex(SourceNameColumn.Index), "Duplicate source name was found for row index " + i.ToString() + " and " + o.ToString());
                        returnResult.AddError(sourceGridView.GetExclusionPageWithColumn(SourceNameColumn.Index), SourceNameColumn.Index, o,
                            sourceGridView._mappedColumn.DisplayedColumnIndex(SourceNameColumn.Index), "Duplicate source name was found for row index " + i.ToString() + " and " + o.ToString());
                    }
                    else
                    {
                        names[sourceName] = i;
                    }
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Checks one destination row: its name, its selected device, its device output IO and,
        /// when a control style is set, that the style's expression parameters are complete.
        /// </summary>
        private ValidationResult SessionValidate_DestinationTable(System.Collections.IList table, int row)
        {
            ValidationResult returnResult = new ValidationResult();
            Destination dest = (Destination)table[row];


            #region Check for valid destination name
            // Same empty-then-trailing-space chain as for sources. No length limit is applied to
            // destination names.
            if (string.IsNullOrEmpty(dest.Name))
            {
                returnResult.AddError(destGridView.GetExclusionPageWithColumn(destGridView.PrimaryColumnIndex), destGridView.PrimaryColumnIndex, row,
                    destGridView._mappedColumn.DisplayedColumnIndex(destGridView.PrimaryColumnIndex), "No name assigned to destination entry");
            }
            else if (dest.Name.EndsWith(" "))
            {
                returnResult.AddError(destGridView.GetExclusionPageWithColumn(destGridView.PrimaryColumnIndex), destGridView.PrimaryColumnIndex, row,
                    destGridView._mappedColumn.DisplayedColumnIndex(destGridView.PrimaryColumnIndex), "Name cannot end with a space");
            }
            #endregion

            #region Check for valid device names
            // Device name and IO are checked independently, so a row missing both gets two errors.
            if (String.IsNullOrEmpty(dest.AvailableDeviceName))
            {
                returnResult.AddError(destGridView.GetExclusionPageWithColumn(DestDeviceOutputColumn.Index), DestDeviceOutputColumn.Index, row,
                    destGridView._mappedColumn.DisplayedColumnIndex(DestDeviceOutputColumn.Index), "No resource device specified for destination output");
            }


            if (String.IsNullOrEmpty(dest.AvailableDeviceIO))
	        {
                returnResult.AddError(destGridView.GetExclusionPageWithColumn(DestDeviceOutputIOColumn.Index), DestDeviceOutputIOColumn.Index, row,
                    destGridView._mappedColumn.DisplayedColumnIndex(DestDeviceOutputIOColumn.Index), "No device IO specified for destination output");
            }
            else
            {
                String devOutputName = "";
                // Read the device name, and check if it is present
                String fullOutputName = "";
                // The device name is read from DeviceOutput rather than AvailableDeviceName. If it
                // cannot be read, the IO is not format-checked and no error is added for it.
                if (Utils.ReadSwitcherRouterDeviceName(dest.DeviceOutput, ref devOutputName))
                {
                    IONameCheck outputCheck = new IONameCheck();
                    if (!outputCheck.ValidDeviceOutput(devOutputName, dest.AvailableDeviceIO, ref fullOutputName))
                    {
                        returnResult.AddError(destGridView.GetExclusionPageWithColumn(DestDeviceOutputIOColumn.Index), DestDeviceOutputIOColumn.Index, row,
                            destGridView._mappedColumn.DisplayedColumnIndex(DestDeviceOutputIOColumn.Index), "Invalid output IO entered for this device.  Format not recognized");
                    }
                }

            }

            #endregion

            #region Check the destination control style field
            // Rows without a control style skip the expression completeness check entirely.
            if (!string.IsNullOrEmpty(dest.ControlStyleName))
            {
                dest.GetExpressionLevelParameters().GetDescription();

                if (!dest.GetExpressionLevelParameters().IsComplete())
                {
                    returnResult.AddError(destGridView.GetExclusionPageWithColumn(DestControlStyleColumn.Index), DestControlStyleColumn.Index, row,
                        destGridView._mappedColumn.DisplayedColumnIndex(DestControlStyleColumn.Index), "Description parameters incomplete: referenced dragged-objects do not exist or tally area not selected");
                }

            }
            #endregion

            return returnResult;
        }

        /// <summary>
        /// Same first-index duplicate scan as the source check, applied to destination names and
        /// reported on the destination name column.
        /// </summary>
        private ValidationResult SessionValidate_DestinationTable_UniqueCheck(System.Collections.IList table)
        {
            ValidationResult returnResult = new ValidationResult();
            Hashtable names = new Hashtable();

            for (int i = 0; i < table.Count; i++)
            {
                String destName = ((Destination)table[i]).Name;
                if (!string.IsNullOrEmpty(destName))
                {

                    if (names.ContainsKey(destName))
                    {
                        int o = (int)names[destName];
                        returnResult.AddError(destGridView.GetExclusionPageWithColumn(DestinationNameColumn.Index), DestinationNameColumn.Index, i,
                            destGridView._mappedColumn.DisplayedColumnIndex(DestinationNameColumn.Index), "Duplicate destination name was found for row index " + i.ToString() + " and " + o.ToString());
                        returnResult.AddError(destGridView.GetExclusionPageWithColumn(DestinationNameColumn.Index), DestinationNameColumn.Index, o,
                            destGridView._mappedColumn.DisplayedColumnIndex(DestinationNameColumn.Index), "Duplicate destination name was found for row index " + i.ToString() + " and " + o.ToString());
                    }
                    else
                    {
                        names[destName] = i;
                    }
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Checks one input-definition row the way destinations are checked, minus the control
        /// style. It covers the alias, the device, and the input IO format, using ValidDeviceInput
        /// against the device read from DeviceInput.
        /// </summary>
        private ValidationResult SessionValidate_InputDefinitionTable(System.Collections.IList table, int row)
        {
            ValidationResult returnResult = new ValidationResult();
            InputDefinition inputDef = (InputDefinition)table[row];


            #region Check for valid input definition name
            if (string.IsNullOrEmpty(inputDef.Name))
            {
                returnResult.AddError(inputDefnGridView.GetExclusionPageWithColumn(inputDefnGridView.PrimaryColumnIndex), inputDefnGridView.PrimaryColumnIndex, row,
                    inputDefnGridView._mappedColumn.DisplayedColumnIndex(inputDefnGridView.PrimaryColumnIndex), "No alias assigned to input definition");
            }
            else if (inputDef.Name.EndsWith(" "))
            {
                returnResult.AddError(inputDefnGridView.GetExclusionPageWithColumn(inputDefnGridView.PrimaryColumnIndex), inputDefnGridView.PrimaryColumnIndex, row,
                    inputDefnGridView._mappedColumn.DisplayedColumnIndex(inputDefnGridView.PrimaryColumnIndex), "Name cannot end with a space");
            }
            #endregion

            #region Check for valid device names
            if (String.IsNullOrEmpty(inputDef.AvailableDeviceName))
            {
                returnResult.AddError(inputDefnGridView.GetExclusionPageWithColumn(inputDefnDeviceColumn.Index), inputDefnDeviceColumn.Index, row,
                    inputDefnGridView._mappedColumn.DisplayedColumnIndex(inputDefnDeviceColumn.Index), "No resource device specified for input definition");
            }

            if (String.IsNullOrEmpty(inputDef.AvailableDeviceIO))
            {
                returnResult.AddError(inputDefnGridView.GetExclusionPageWithColumn(inputDefnDeviceIOColumn.Index), inputDefnDeviceIOColumn.Index, row,
                   inputDefnGridView._mappedColumn.DisplayedColumnIndex(inputDefnDeviceIOColumn.Index), "No device IO specified for input definition");
            }
            else
            {
                String devInputName = "";
                // Read the device name, and check if it is present
                String fullInputName = "";
                // If ReadSwitcherRouterDeviceName fails, no IO format error is reported for this
                // row.
                if (Utils.ReadSwitcherRouterDeviceName(inputDef.DeviceInput, ref devInputName))
                {
                    IONameCheck inputCheck = new IONameCheck();
                    if (!inputCheck.ValidDeviceInput(devInputName, inputDef.AvailableDeviceIO, ref fullInputName))
                    {
                        returnResult.AddError(inputDefnGridView.GetExclusionPageWithColumn(inputDefnDeviceIOColumn.Index), inputDefnDeviceIOColumn.Index, row,
                            inputDefnGridView._mappedColumn.DisplayedColumnIndex(inputDefnDeviceIOColumn.Index), "Invalid input IO entered for this device.  Format not recognized");
                    }
                }
            }

            #endregion

            return returnResult;
        }

        /// <summary>
        /// First-index duplicate scan over input-definition names, reported on the primary column
        /// of the input-definition grid.
        /// </summary>
        private ValidationResult SessionValidate_InputDefinitionTable_UniqueCheck(System.Collections.IList table)
        {
            ValidationResult returnResult = new ValidationResult();
            Hashtable names = new Hashtable();

            for (int i = 0; i < table.Count; i++)
            {
                String inputDefName = ((InputDefinition)table[i]).Name;
                if (!string.IsNullOrEmpty(inputDefName))
                {

                    if (names.ContainsKey(inputDefName))
                    {
                        int o = (int)names[inputDefName];
                        returnResult.AddError(inputDefnGridView.GetExclusionPageWithColumn(inputDefnGridView.PrimaryColumnIndex), inputDefnGridView.PrimaryColumnIndex, i,
                            inputDefnGridView._mappedColumn.DisplayedColumnIndex(inputDefnGridView.PrimaryColumnIndex), "Duplicate input definition name was found for row index " + i.ToString() + " and " + o.ToString());
                        returnResult.AddError(inputDefnGridView.GetExclusionPageWithColumn(inputDefnGridView.PrimaryColumnIndex), inputDefnGridView.PrimaryColumnIndex, o,
                            inputDefnGridView._mappedColumn.DisplayedColumnIndex(inputDefnGridView.PrimaryColumnIndex), "Duplicate input definition name was found for row index " + i.ToString() + " and " + o.ToString());
                    }
                    else
                    {
                        names[inputDefName] = i;
                    }
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Validates one row of either a GPI output table or a control-panel LED table; both row
        /// types share StatusIndicatorOutputs and the same grid. The list's runtime type picks the
        /// message wording and how the owning device is found. Checks cover the name, the address
        /// range against the owning device, the size, and the style and tally-area parameters.
        /// </summary>
        private ValidationResult SessionValidate_GPIOutputTable(System.Collections.IList table, int row)
        {
            ValidationResult returnResult = new ValidationResult();
            StatusIndicatorOutputs gpiOut = (StatusIndicatorOutputs)table[row];

            #region Check for valid GPI output name
            if (string.IsNullOrEmpty(gpiOut.Name))
            {
                // If the list is neither a GPIOutput nor a CPanelLED list, an empty name adds no
                // error.
                if (table is BindingList<GPIOutput>)
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutGridView.PrimaryColumnIndex), GPIOutGridView.PrimaryColumnIndex, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutGridView.PrimaryColumnIndex), "No name assigned to GPI output");
                }
                else if (table is BindingList<CPanelLED>)
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutGridView.PrimaryColumnIndex), GPIOutGridView.PrimaryColumnIndex, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutGridView.PrimaryColumnIndex), "No name assigned to LED output");
                }
            }
            else if (gpiOut.Name.EndsWith(" "))
            {
                returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutGridView.PrimaryColumnIndex), GPIOutGridView.PrimaryColumnIndex, row,
                    GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutGridView.PrimaryColumnIndex), "Name cannot end with a space");
            }
            else if (gpiOut.SendVirtualOutput)
            {

                // The virtual output name is the configured prefix plus the row name. It is
                // checked only when the name is non-empty, has no trailing space and
                // SendVirtualOutput is set.
                String virtualGpiOutName = Config.VGPIOutputDefaultPrefix + gpiOut.Name;
                if (virtualGpiOutName.Length > MaxStatusDeviceNameLength())
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutGridView.PrimaryColumnIndex), GPIOutGridView.PrimaryColumnIndex, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutGridView.PrimaryColumnIndex),
                        "Name of Virtual GPI Output '" + virtualGpiOutName + "' exceeds maximum length allowed.\r\nTry changing Virtual GPI Output prefix under Management > Configuration");
                }
            }
            #endregion

            #region Check for valid address
            if (string.IsNullOrEmpty(gpiOut.Address))
            {
                if (table is BindingList<GPIOutput>)
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "No GPI output address was specified");
                }
                else if (table is BindingList<CPanelLED>)
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "No LED # in control panel was specified");
                }
            }
            // check if numeric
            else if (!Utils.IsNumeric(gpiOut.Address))
            {
                returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, row,
                    GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "Numerical value expected");
            }
            else
            {
                int addr = Convert.ToInt32(gpiOut.Address);
                // The device is resolved from the row itself: a GPI output's unit interface, or an
                // LED's control panel device.
                ParallelInterfaceDevice device = null;

                if (table is BindingList<GPIOutput>)
                {
                    device = ((GPIOutput)gpiOut).GPIOutputUnit.InterfaceUnit;
                }
                else if (table is BindingList<CPanelLED>)
                {
                    device = ((CPanelLED)gpiOut).ControlPanel.ControlPanel;
                }

                // An address of -1 is reported with the device's name before any range test is
                // tried.
                if (addr == -1)
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, row,
                                            GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "Invalid size set for device " + device.Name);
                }
                else if (device.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI)
                {
                    // Ports other than the two virtual GPI types leave maxRange at 0, so any
                    // address of 0 or more is then rejected.
                    int maxRange = 0;
                    if (device.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                    {
                        maxRange = device.Port.TSISystem.CalculateVGPISize();
                    }
                    else if (device.Port.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                    {
                        maxRange = device.Port.TSISystem.CalculateV4211Size(device.Port);
                    }

                    // Valid addresses run from 0 to maxRange - 1. With maxRange 16, address 15
                    // passes and 16 fails.
                    if (addr >= maxRange)
                    {
                        returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, row,
                            GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "Output address greater than maximum available to Virtual GPI.  Max size of device is " + maxRange);
                    }
                }
                else if (device.DeviceType == ParallelInterfaceDeviceType.PARALLEL_GRASS_VALLEY_LDK)
                {
                    // For this device type only a negative address is rejected; no upper bound
                    // from the device size is applied.
                    if (string.IsNullOrEmpty(gpiOut.Address) || addr < 0)
                    {
                        returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, row,
                            GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "Output address invalid ");
                    }
                }
                else if (addr >= Convert.ToInt32(device.Size))
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "Output address greater than maximum supported by the device: " + string.Format("dev={0} type={1} addr={2} devSz={3} ", device.Name, device.DeviceType, addr, device.Size));
                }
            }
            #endregion

            #region Check for valid size
            // Size is only required and checked to be numeric here; its value is not compared with
            // the device.
            if (string.IsNullOrEmpty(gpiOut.Size))
            {
                if (table is BindingList<GPIOutput>)
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutSizeColumn.Index), GPIOutSizeColumn.Index, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutSizeColumn.Index), "No size assigned to GPI output");
                }
                else if (table is BindingList<CPanelLED>)
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutSizeColumn.Index), GPIOutSizeColumn.Index, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutSizeColumn.Index), "# of LEDs not specified");
                }
            }

            // check if numeric
            else if (!Utils.IsNumeric(gpiOut.Size))
            {
                returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutSizeColumn.Index), GPIOutSizeColumn.Index, row,
                    GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutSizeColumn.Index), "Numerical value expected");
            }
            #endregion

            #region Check for valid output style
            // Only rows with a control style have their expression parameters checked for
            // completeness.
            if (!string.IsNullOrEmpty(gpiOut.ControlStyleName))
            {
                gpiOut.GetExpressionLevelParameters().GetDescription();

                if (!gpiOut.GetExpressionLevelParameters().IsComplete())
                {
                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutStyleColumn.Index), GPIOutStyleColumn.Index, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutStyleColumn.Index), "Description parameters incomplete: referenced dragged-objects do not exist or tally area not selected");
                }

            }

            // The tally-area test runs whether or not a control style is set, and reports on the
            // tally area column.
            if (gpiOut.GetExpressionLevelParameters().HasTallyAreaCommand()
                && !gpiOut.GetExpressionLevelParameters().IsTallyAreaParameterComplete())
            {
                returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutTallyAreaColumn.Index), GPIOutTallyAreaColumn.Index, row,
                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutTallyAreaColumn.Index), "Tally area has not been selected");
            }

            #endregion
            return returnResult;
        }

        /// <summary>
        /// Scans a whole GPI output or LED list for repeated names and addresses in one pass. The
        /// first occurrence of a name is also searched for in other GPI output units' and control
        /// panels' name tables on the same TSISystem. Later repeats within this list are reported
        /// as pairs, like the other unique checks.
        /// </summary>
        private ValidationResult SessionValidate_GPIOutputTable_UniqueCheck(System.Collections.IList table)
        {
            ValidationResult returnResult = new ValidationResult();
            Hashtable names = new Hashtable();
            Hashtable addresses = new Hashtable();
            int idx;
            // Stays empty for a list of neither kind, so the messages then begin with " for row
            // index".
            String duplicateName = "";

            if (table is BindingList<GPIOutput>)
            {
                duplicateName = "Duplicate GPI output name";
            }
            else if (table is BindingList<CPanelLED>)
            {
                duplicateName = "Duplicate LED output name";
            }

            for (int i = 0; i < table.Count; i++)
            {
                String gpiOutName = ((StatusIndicatorOutputs)table[i]).Name;

                if (!string.IsNullOrEmpty(gpiOutName))
                {
                    if (names.ContainsKey(gpiOutName))
                    {
                        idx = (int)names[gpiOutName];
                        returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutNameColumn.Index), GPIOutNameColumn.Index, i,
                            GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutNameColumn.Index), duplicateName + " for row index " + i.ToString() + " and " + idx.ToString());
                        returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutNameColumn.Index), GPIOutNameColumn.Index, idx,
                            GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutNameColumn.Index), duplicateName + " for row index " + i.ToString() + " and " + idx.ToString());
                    }
                    else
                    {
                        bool found = false;
                        ParallelInterfaceDevice gpiOutputInterfaceUnit = null;

                        // Finds the owning device by matching this list's reference against each
                        // control panel's LED list or each GPI output unit's list.
                        if (table is BindingList<CPanelLED>)
                        {
                            foreach (CPanel c in Tables.controlPanelList)
                            {
                                if (c.PanelLEDs == table)
                                {
                                    gpiOutputInterfaceUnit = c.ControlPanel;
                                    break;
                                }
                            }
                        }
                        else if (table is BindingList<GPIOutput>)
                        {
                            foreach (GPIOutputUnit gpiOut in Tables.gpiOutList)
                            {
                                if (gpiOut.GPIOutput == table)
                                {
                                    gpiOutputInterfaceUnit = gpiOut.InterfaceUnit;
                                    break;
                                }
                            }
                        }

                        // The cross-table checks compare TSISystem through the port, so they need
                        // an owning device that has a port.
                        if (gpiOutputInterfaceUnit != null)
                        {
                            if (gpiOutputInterfaceUnit.Port != null)
                            {
                                for (int j = 0; j < Tables.gpiOutList.Count; j++)
                                {
                                    // The list being scanned is excluded by reference, so only
                                    // other units' tables are searched.
                                    if (Tables.gpiOutList[j].GPIOutput != table) // only check the other name tables
                                    {
                                        if (gpiOutputInterfaceUnit.Port != null)
                                        {
                                            // Those tables are keyed by output name, so
                                            // ContainsKey tests the name directly.
                                            if (Tables.gpiOutList[j].pkGPIOutputHash.ContainsKey(gpiOutName)) // primary key is the name
                                            {
                                                if (Tables.gpiOutList[j].InterfaceUnit.Port.TSISystem == gpiOutputInterfaceUnit.Port.TSISystem)
                                                {
                                                    returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutNameColumn.Index), GPIOutNameColumn.Index, i,
                                                        GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutNameColumn.Index), duplicateName + " for row index " + i.ToString()
                                                          + " found in GPI output unit " + Tables.gpiOutList[j].Name);
                                                    // Setting found ends the GPI loop and skips the
                                                    // control-panel search, and that search also breaks
                                                    // on its first clash. A row therefore gets at most
                                                    // one cross-table error.
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (!found)
                                {
                                    // Control panels are searched the same way: a panel clashes
                                    // when its LED table holds the name and its device's TSISystem
                                    // equals this list's.
                                    for (int j = 0; j < Tables.controlPanelList.Count; j++)
                                    {
                                        if (Tables.controlPanelList[j].PanelLEDs != table) // only check the other name tables
                                        {
                                            if (gpiOutputInterfaceUnit.Port != null)
                                            {
                                                if (Tables.controlPanelList[j].pkCPanelLEDHash.ContainsKey(gpiOutName))
                                                {
                                                    if (Tables.controlPanelList[j].ControlPanel.Port.TSISystem == gpiOutputInterfaceUnit.Port.TSISystem)
                                                    {
                                                        returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutNameColumn.Index), GPIOutNameColumn.Index, i,
                                                            GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutNameColumn.Index), duplicateName + " for row index " + i.ToString()
                                                            + " found in RCP device " + Tables.controlPanelList[j].Name);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The name is recorded only after the cross-table search, so that search
                        // runs just for the first row carrying each name.
                        names[gpiOutName] = i;
                    }
                }

                // Address duplicates are tracked separately from names and checked for every row,
                // including unnamed ones.
                String gpiOutAddress = ((StatusIndicatorOutputs)table[i]).Address;
                // check if duplicate address
                if (!string.IsNullOrEmpty(gpiOutAddress))
                {
                    // Addresses are compared as raw strings, so "5" and "05" are different keys
                    // even though both convert to 5.
                    if (addresses.ContainsKey(gpiOutAddress))
                    {
                        idx = (int)addresses[gpiOutAddress];
                        returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, i,
                            GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "Duplicate address for row index " + i.ToString() + " and " + idx.ToString());
                        returnResult.AddError(GPIOutGridView.GetExclusionPageWithColumn(GPIOutAddressColumn.Index), GPIOutAddressColumn.Index, idx,
                            GPIOutGridView._mappedColumn.DisplayedColumnIndex(GPIOutAddressColumn.Index), "Duplicate address for row index " + i.ToString() + " and " + idx.ToString());
                    }
                    else
                    {
                        addresses[gpiOutAddress] = i;
                    }
                }
            }

            return returnResult;
        }
    }
}
