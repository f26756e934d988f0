/*
 * Sets the per-row cell state and passive validation for the form's configuration grids and port
 * device panel, and keeps the navigation tree in step with the device lists. The CellChangeLogic
 * methods read the entry bound to a row and then enable, disable, lock or recolour that row's
 * cells. The panel checks colour one field and return whether it is filled. Each PassiveValidation
 * method asks InitializePassiveValidation whether to run, appends the row's errors and the table's
 * uniqueness errors, and shows them on the grid. Tree updates run on the UI thread, clear
 * paintTree while they work, drop nodes with no matching entry and insert missing ones.
 */
using System;
using TallyConsoleApplication;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Summary description for Form1.
    /// The global tallySystem variable in this class is the focus of the Tally
    /// Application It collects the binary objects that constitute the tally
    /// system.
    /// </summary>
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /// <summary>
        /// The user name is valid when the box holds at least one character. Only null or empty
        /// text fails, so a box holding just spaces counts as valid. The result both colours the
        /// field and is returned, so a caller can combine the panel checks.
        /// </summary>
        private bool portDeviceConfigPanel_UserName_CellChangeLogic()
        {
            // we have no idea how long UserName might be, just enforce that it's not ""

            bool isValid = (String.IsNullOrEmpty(UserName_textBox.Text)) ? false : true;

            // Colouring happens on every call, so the field's colour follows each edit, both when
            // the box becomes empty and when it is filled again.
            portDeviceConfigPanel_UserName_SetColoursValid(isValid);
            return (isValid);
        }

        /// <summary>
        /// Same rule as the user name: any non-empty text, whitespace included, is valid. The
        /// password's content and length are not examined here.
        /// </summary>
        private bool portDeviceConfigPanel_Password_CellChangeLogic()
        {
            // we have no idea how long Password might be, just enforce that it's not ""

            bool isValid = (String.IsNullOrEmpty(Password_textBox.Text)) ? false : true;

            portDeviceConfigPanel_Password_SetColoursValid(isValid);
            return (isValid);
        }

        /// <summary>
        /// The device URL only has to be non-empty. No URL syntax is checked, so text such as "abc"
        /// passes.
        /// </summary>
        private bool portDeviceConfigPanel_DeviceUrl_CellChangeLogic()
        {
            // we have no idea how long the device URL might be, just enforce that it's not ""

            bool isValid = (String.IsNullOrEmpty(DeviceUrl_textbox.Text)) ? false : true;

            portDeviceConfigPanel_DeviceUrl_SetColoursValid(isValid);
            return (isValid);
        }

        /// <summary>
        /// The device address passes on any non-empty text; its format is not examined.
        /// </summary>
        private bool portDeviceConfigPanel_DeviceAddress_CellChangeLogic()
        {
            // we have no idea how long the device address might be, just enforce that it's not ""

            bool isValid = (String.IsNullOrEmpty(portDeviceAddress.Text)) ? false : true;

            portDeviceConfigPanel_DeviceAddress_SetColoursValid(isValid);
            return (isValid);
        }

        /// <summary>
        /// The primary COM name passes on any non-empty text; nothing here checks that the named
        /// port exists.
        /// </summary>
        private bool portDeviceConfigPanel_PrimaryCOM_CellChangeLogic()
        {
            // we have no idea how long the primary COM name might be, just enforce that it's not ""

            bool isValid = (String.IsNullOrEmpty(portPrimaryCOM.Text)) ? false : true;

            portDeviceConfigPanel_PrimaryCOM_SetColoursValid(isValid);
            return (isValid);
        }

        /// <summary>
        /// The secondary COM name follows the same non-empty rule and is checked on its own, so
        /// nothing here stops it from matching the primary name.
        /// </summary>
        private bool portDeviceConfigPanel_SecondaryCOM_CellChangeLogic()
        {
            // we have no idea how long the secondary COM name might be, just enforce that it's not ""

            bool isValid = (String.IsNullOrEmpty(portSecondaryCOM.Text)) ? false : true;

            portDeviceConfigPanel_SecondaryCOM_SetColoursValid(isValid);
            return (isValid);
        }

        /// <summary>
        /// Validates the primary address and port as one pair. Both text boxes go into a single
        /// IPAddress, and its single verdict colours both fields. If only the port is bad, the
        /// address field is marked invalid too, so the colours do not show which half failed.
        /// </summary>
        private bool portDeviceConfigPanel_PrimaryIP_CellChangeLogic()
        {

            // A new IPAddress is built on each call, so nothing from an earlier check carries into
            // this one.
            IPAddress ipAddress = new IPAddress();
            

            ipAddress.SetAddress(portIP1.Text, portPortNum1.Text);

            bool isValid = ipAddress.IsValidAddress();

            portDeviceConfigPanel_PrimaryIP_SetColoursValid(isValid);
            portDeviceConfigPanel_PrimaryIPPort_SetColoursValid(isValid);

            return (isValid);
        }

        /// <summary>
        /// Mirror of the primary check, for the secondary address and port boxes. The two pairs are
        /// checked separately, so one pair can be valid while the other is not.
        /// </summary>
        private bool portDeviceConfigPanel_SecondaryIP_CellChangeLogic()
        {
            IPAddress ipAddress = new IPAddress();
            
            ipAddress.SetAddress(portIP2.Text, portPortNum2.Text);

            bool isValid = ipAddress.IsValidAddress();

            portDeviceConfigPanel_SecondaryIP_SetColoursValid(isValid);
            portDeviceConfigPanel_SecondaryIPPort_SetColoursValid(isValid);

            return (isValid);
        }

        /// <summary>
        /// Adjusts one port device row after an edit, branching on the device type of the bound
        /// entry. UMD rows gate the group-name and primary-IP cells on the device template.
        /// Parallel, RCP and the remaining non-third-party rows lock the parallel port cell only
        /// for one particular port type. Third-party GPI rows always have it locked to "Network".
        /// The entry must be a PortDevice, or the cast throws.
        /// </summary>
        private void portDeviceGridView_CellChangeLogic(object entry, int rowIndex)
        {

            PortDevice device = (PortDevice)entry;

            if (device.Type == PortDeviceType.UMD)
            {
                // make sure we cover the case the DLL template fails to load

                StatusDeviceTemplate.StatusDeviceInfo templateInfo = device.GetStatusDeviceInfo();

                // When there is no template info, the group-name and IP cells stay exactly as they
                // were, neither enabled nor disabled.
                if (templateInfo != null)
                {
                    // The group-name cell is editable only when the template sets UseGroupName.
                    if (templateInfo.UseGroupName == true)
                    {
                        portDeviceGridView.EnableCell(portDeviceGridView[UMDGroupNameColumn.Index, rowIndex]);
                    }
                    else
                    {
                        portDeviceGridView.DisableCell(portDeviceGridView[UMDGroupNameColumn.Index, rowIndex]);
                        // The value is cleared as the cell is disabled, so a group name entered
                        // earlier does not stay in a row whose template no longer uses one.
                        portDeviceGridView[UMDGroupNameColumn.Index, rowIndex].Value = null;
                    }

                    // UMD with network address, so use the address fields.

                    if ((templateInfo.Port.UseTCPIP == true) && (templateInfo.Port.PrimaryIPFieldEnable == true))
                    {
                        portDeviceGridView.EnableCell(portDeviceGridView[UMDPrimaryIPColumn.Index, rowIndex]);
                    }
                    else
                    {
                        // Reached when either flag is false. For example, UseTCPIP true with
                        // PrimaryIPFieldEnable false still disables the cell and clears the stored
                        // address.
                        portDeviceGridView.DisableCell(portDeviceGridView[UMDPrimaryIPColumn.Index, rowIndex]);
                        portDeviceGridView[UMDPrimaryIPColumn.Index, rowIndex].Value = null;
                    }
                }

            }
            else if ((device.Type == PortDeviceType.PARALLEL_4211) || (device.Type == PortDeviceType.PARALLEL_4212) || (device.Type == PortDeviceType.RCP))
            {
                // display \ and lock options depend on the type

                if (portDeviceGridView[PortTypeColumn.Index, rowIndex].Value != null)
                {
                    // Exact, case-sensitive match on the port type text. For "TXI-Series" the
                    // parallel port cell is forced to that same text and locked.
                    if (portDeviceGridView[PortTypeColumn.Index, rowIndex].Value.ToString() == "TXI-Series")
                    {
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].Value = "TXI-Series";
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = true;
                    }
                    else
                    {
                        // Any other type unlocks the cell but keeps its value, including a
                        // "TXI-Series" value left over from before the type changed.
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = false;
                    }
                }
            }
            else if (PortDevice.isThirdPartyGPIPortDeviceType(device.Type) == true) // third party types
            {
                // For third-party GPI types the cell is forced to "Network" and locked. The port
                // type column is not read in this branch.
                portDeviceGridView[ParallelPortColumn.Index, rowIndex].Value = "Network";
                portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = true;
            }
            else
            {
                // A null port type leaves the parallel port cell's value and lock unchanged.
                if (portDeviceGridView[PortTypeColumn.Index, rowIndex].Value != null)
                {
                    if (portDeviceGridView[PortTypeColumn.Index, rowIndex].Value.ToString() == "Virtual GPI (TCP/IP)")
                    {
                        // "Virtual GPI (TCP/IP)" is paired with a fixed "Virtual GPI" parallel
                        // port value, which is written and then locked so it cannot be edited.
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].Value = "Virtual GPI";
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = true;
                    }
                    else
                    {
                        // Other port types release the lock without clearing the value.
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = false;
                    } 
                }
            }
        }

        /// <summary>
        /// Chooses which of a source row's two name cells are editable, from its redirect style.
        /// SHORT_NAME disables the short-name cell and leaves the long name editable; LONG_NAME is
        /// the mirror; BOTH disables both; any other style enables both. Disabling here does not
        /// clear values, unlike the UMD group-name cell.
        /// </summary>
        private void sourceGridView_CellChangeLogic(object entry, int rowIndex)
        {
            Source sourceEntry = (Source)entry;

            // Example: a source whose style maps to SHORT_NAME ends with short name disabled and
            // long name enabled, whatever the two cells held before.
            if (ResourceItem.GetRedirectStyle(sourceEntry.RedirectStyle) == RedirectItemStyle.SHORT_NAME)
            {
                sourceGridView.DisableCell(sourceGridView[SourceShortNameColumn.Index, rowIndex]);
                sourceGridView.EnableCell(sourceGridView[SourceLongNameColumn.Index, rowIndex]);
            }
            else if (ResourceItem.GetRedirectStyle(sourceEntry.RedirectStyle) == RedirectItemStyle.LONG_NAME)
            {
                sourceGridView.EnableCell(sourceGridView[SourceShortNameColumn.Index, rowIndex]);
                sourceGridView.DisableCell(sourceGridView[SourceLongNameColumn.Index, rowIndex]);
            }
            else if (ResourceItem.GetRedirectStyle(sourceEntry.RedirectStyle) == RedirectItemStyle.BOTH)
            {
                sourceGridView.DisableCell(sourceGridView[SourceShortNameColumn.Index, rowIndex]);
                sourceGridView.DisableCell(sourceGridView[SourceLongNameColumn.Index, rowIndex]);
            }
            else
            {
                // The fallback for any style not matched above re-enables both cells, undoing an
                // earlier lock once the style changes.
                sourceGridView.EnableCell(sourceGridView[SourceShortNameColumn.Index, rowIndex]);
                sourceGridView.EnableCell(sourceGridView[SourceLongNameColumn.Index, rowIndex]);
            }
        }

        /// <summary>
        /// Same redirect-style rule as the source grid, applied to the resource I/O grid's short
        /// and long name columns. The entry must be a ResourceItemIO.
        /// </summary>
        private void resIOGridView_CellChangeLogic(object entry, int rowIndex)
        {
            ResourceItemIO resEntry = (ResourceItemIO)entry;

            if (ResourceItem.GetRedirectStyle(resEntry.RedirectStyle) == RedirectItemStyle.SHORT_NAME)
            {
                resIOGridView.DisableCell(resIOGridView[ResourceIOShortNameColumn.Index, rowIndex]);
                resIOGridView.EnableCell(resIOGridView[ResourceIOLongNameColumn.Index, rowIndex]);
            }
            else if (ResourceItem.GetRedirectStyle(resEntry.RedirectStyle) == RedirectItemStyle.LONG_NAME)
            {
                resIOGridView.EnableCell(resIOGridView[ResourceIOShortNameColumn.Index, rowIndex]);
                resIOGridView.DisableCell(resIOGridView[ResourceIOLongNameColumn.Index, rowIndex]);
            }
            else if (ResourceItem.GetRedirectStyle(resEntry.RedirectStyle) == RedirectItemStyle.BOTH)
            {
                // BOTH locks both names, so neither can be edited while that style is set.
                resIOGridView.DisableCell(resIOGridView[ResourceIOShortNameColumn.Index, rowIndex]);
                resIOGridView.DisableCell(resIOGridView[ResourceIOLongNameColumn.Index, rowIndex]);
            }
            else
            {
                resIOGridView.EnableCell(resIOGridView[ResourceIOShortNameColumn.Index, rowIndex]);
                resIOGridView.EnableCell(resIOGridView[ResourceIOLongNameColumn.Index, rowIndex]);
            }
        }

        /// <summary>
        /// Greys the control style and description cells of a destination that has a user-defined
        /// raw control string. Greying changes only the colour; the cells are not disabled here,
        /// and the existing comments note that the control string stays editable.
        /// </summary>
        private void destGridView_CellChangeLogic(object entry, int rowIndex)
        {

            Destination destEntry = (Destination)entry;

            // Example: UserDefinedRawControl "X" greys both cells, while null or "" restores the
            // normal colour. Clearing the raw string therefore undoes the grey on the next call.
            if (String.IsNullOrEmpty(destEntry.UserDefinedRawControl) == false)
            {
                // grey-out , user can update control string
                destGridView.GreyOutCell(destGridView[DestControlStyleColumn.Index, rowIndex]);
                destGridView.GreyOutCell(destGridView[DestStyleDescColumn.Index, rowIndex]);
            }
            else
            {
                // normal colour, user can update control string
                destGridView.SetNormalCellColour(destGridView[DestControlStyleColumn.Index, rowIndex]);
                destGridView.SetNormalCellColour(destGridView[DestStyleDescColumn.Index, rowIndex]);
            }
        }

        /// <summary>
        /// Recolours a UMD row's style cells, then sets the section cell from the template of the
        /// UMD's port. The entry must be a UMDDevice.
        /// </summary>
        private void UMDGridView_CellChangeLogic(object entry, int rowIndex)
        {
            UMDDevice umdEntry = (UMDDevice)entry;

            // Either a user-defined raw control or a control override is enough to grey the cells;
            // both must be empty for the normal colour.
            if ((String.IsNullOrEmpty(umdEntry.UserDefinedRawControl) == false) ||
                (String.IsNullOrEmpty(umdEntry.ControlOverride) == false))
            {
                // grey-out, use can update control string
                UMDGridView.GreyOutCell(UMDGridView[UMDStyleDescColumn.Index, rowIndex]);
                UMDGridView.GreyOutCell(UMDGridView[UMDControlStyleColumn.Index, rowIndex]);
            }
            else
            {
                // normal colour, user can update control string
                UMDGridView.SetNormalCellColour(UMDGridView[UMDStyleDescColumn.Index, rowIndex]);
                UMDGridView.SetNormalCellColour(UMDGridView[UMDControlStyleColumn.Index, rowIndex]);
            }

            // Section handling runs after the colouring and does not depend on it.
            if (umdEntry.Port != null)
            {
                StatusDeviceTemplate.StatusDeviceInfo templateInfo = umdEntry.Port.GetStatusDeviceInfo();

                // When the template allows only one section, the section is forced to "1" and
                // locked. When the template allows more sections the cell is enabled. When the
                // template is null, the cell keeps its current enabled state.
                if ((templateInfo != null) && (templateInfo.MaxSections == 1))
                {
                    UMDGridView[UMDSectionColumn.Index, rowIndex].Value = "1";      // set cell value to 1
                    UMDGridView.DisableCell(UMDGridView[UMDSectionColumn.Index, rowIndex]);    // disable the cell

                }
                else if (templateInfo != null)
                {
                    UMDGridView.EnableCell(UMDGridView[UMDSectionColumn.Index, rowIndex]);    // enable the cell
                }
            }
            else
            {
                // A UMD with a null Port gets its section cell enabled. A cell locked to "1" under
                // a one-section template is therefore freed, though its value stays "1".
                UMDGridView.EnableCell(UMDGridView[UMDSectionColumn.Index, rowIndex]);    // enable the cell
            }


        }

        /// <summary>
        /// Greys a GPI output row's style and description cells when it has a user-defined raw
        /// control, the same rule as the destination grid. The cast is inline, so an entry of the
        /// wrong type throws.
        /// </summary>
        private void GPIOutGridView_CellChangeLogic(object entry, int rowIndex)
        {

            if (String.IsNullOrEmpty(((StatusIndicatorOutputs)entry).UserDefinedRawControl) == false)
            {
                // grey-out , user can update control string
                GPIOutGridView.GreyOutCell(GPIOutGridView[GPIOutStyleColumn.Index, rowIndex]);
                GPIOutGridView.GreyOutCell(GPIOutGridView[GPIOutStyleDescColumn.Index, rowIndex]);
            }
            else
            {
                // normal colour, user can update control string
                GPIOutGridView.SetNormalCellColour(GPIOutGridView[GPIOutStyleColumn.Index, rowIndex]);
                GPIOutGridView.SetNormalCellColour(GPIOutGridView[GPIOutStyleDescColumn.Index, rowIndex]);
            }
        }

        /// <summary>
        /// Colours a device-expression row as a comment or as a normal row, depending on its name,
        /// across all ten listed columns. Read-only rows are skipped entirely, so they keep
        /// whatever colour they already had.
        /// </summary>
        private void DeviceExpGridView_CellChangeLogic(object entry, int rowIndex)
        {

            StatusDeviceControlExpression obj = (StatusDeviceControlExpression)entry;

            // The filler column is in the list, so it changes colour together with the data cells.
            int[] columns = { deviceExpNameColumn.Index,
                              deviceExpStyleTypeColumn.Index,
                              deviceExpDefaultColumn.Index,
                              deviceExpControlColumn.Index,
                              deviceExpDescColumn.Index,
                              deviceExpTallyMapCtrlColumn.Index,
                              deviceExpTallyMapInputLabelColumn.Index,
                              deviceExpRCPButtonNameColumn.Index,
                              deviceExpCommentColumn.Index,
                              deviceExpFillerColumn.Index
            };

            DynamicTableGridView grid = deviceExpGridView;



            if (grid.Rows[rowIndex].ReadOnly == false)
            {
                if (String.IsNullOrEmpty(obj.Name) == false)
                {
                    // Example: when the name starts with COMMENT_SYMBOL, every listed cell takes
                    // the comment colour. Removing that prefix returns them to normal on the next
                    // call.
                    if (obj.Name.StartsWith(Constants.COMMENT_SYMBOL) == true)
                    {
                        foreach (int column in columns)
                        {
                            grid.SetCommentCellColour(grid[column, rowIndex]);
                        }
                    }
                    else
                    {
                        foreach (int column in columns)
                        {
                            grid.SetNormalCellColour(grid[column, rowIndex]);
                        }
                    }
                }
                else
                {
                    // A null or empty name is treated as a normal row, not a comment.
                    foreach (int column in columns)
                    {
                        grid.SetNormalCellColour(grid[column, rowIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Recolours an output-control row the same way as the device-expression grid. It then
        /// locks the grid row bound to the first INTERNAL_SYSTEM_STYLE_COPY entry in the full list.
        /// </summary>
        private void OutputCtrlGridView_CellChangeLogic(object entry, int rowIndex)
        {

            ControlExpression obj = (ControlExpression)entry;

            int[] columns = { outCtrlStyleColumn.Index,
                              outCtrlControlColumn.Index,
                              outCtrlDescColumn.Index,
                              outCtrlCommentColumn.Index,
                              outCtrlFillerColumn.Index
            };

            DynamicTableGridView grid = outCtrlGridView;

            if (grid.Rows[rowIndex].ReadOnly == false)
            {
                if (String.IsNullOrEmpty(obj.Name) == false)
                {
                    if (obj.Name.StartsWith(Constants.COMMENT_SYMBOL) == true)
                    {
                        foreach (int column in columns)
                        {
                            grid.SetCommentCellColour(grid[column, rowIndex]);
                        }
                    }
                    else
                    {
                        foreach (int column in columns)
                        {
                            grid.SetNormalCellColour(grid[column, rowIndex]);
                        }
                    }

                    //Is the option set to copy the red and green
                    //styles available to it? Make sure the refence for them stays read-only.

                    int i = 0;
                    // Counts matching entries so that only the first can lock its row. Example:
                    // with matches at list positions 2 and 5, only position 2's row is locked, and
                    // only if that entry's ReadOnly is false. If it is true, position 5 is not
                    // locked either, because the count is already past 1.
                    int numTimesVisited = 0;
                    // This scan covers the whole unfiltered list, not only the edited row. Each
                    // list entry is matched to the grid row bound to it, if that row is shown.
                    for (i = 0; i < Tables.outputControlExpList.GetUnfilteredList().Count; i++)
                    {
                        // The match is on the exact, case-sensitive name text, and the unfiltered
                        // list is fetched again on each step.
                        if (Tables.outputControlExpList.GetUnfilteredList()[i].Name == "INTERNAL_SYSTEM_STYLE_COPY")
                        {
                            numTimesVisited += 1;
                            if ((!Tables.outputControlExpList.GetUnfilteredList()[i].ReadOnly) && (numTimesVisited == 1))
                            {
                                foreach (DataGridViewRow gridRow in grid.Rows)
                                {
                                    // A reference comparison with DataBoundItem finds the row
                                    // showing this entry; if no shown row is bound to it, nothing
                                    // is locked. Only the grid row becomes read-only; the entry's
                                    // own ReadOnly flag is left as it is.
                                    if (gridRow.DataBoundItem == Tables.outputControlExpList.GetUnfilteredList()[i])
                                        gridRow.ReadOnly = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The lock scan runs only when the edited row has a name; an unnamed row just
                    // returns to the normal colour.
                    foreach (int column in columns)
                    {
                        grid.SetNormalCellColour(grid[column, rowIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Comment-or-normal colouring for the global expression grid over its four columns. It
        /// uses the same read-only skip and empty-name rule as the device-expression grid.
        /// </summary>
        private void GlobalExpGridView_CellChangeLogic(object entry, int rowIndex)
        {

            GlobalExpression obj = (GlobalExpression)entry;

            int[] columns = { SubroutineNameColumn.Index,
                              SubroutineExpressionColumn.Index,
                              SubroutineCommentColumn.Index,
                              globExpFillerColumn.Index
            };

            DynamicTableGridView grid = globExpGridView;



            if (grid.Rows[rowIndex].ReadOnly == false)
            {
                if (String.IsNullOrEmpty(obj.Name) == false)
                {
                    if (obj.Name.StartsWith(Constants.COMMENT_SYMBOL) == true)
                    {
                        foreach (int column in columns)
                        {
                            grid.SetCommentCellColour(grid[column, rowIndex]);
                        }
                    }
                    else
                    {
                        foreach (int column in columns)
                        {
                            grid.SetNormalCellColour(grid[column, rowIndex]);
                        }
                    }
                }
                else
                {
                    foreach (int column in columns)
                    {
                        grid.SetNormalCellColour(grid[column, rowIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Pattern shared by every PassiveValidation method below. InitializePassiveValidation
        /// builds the result and decides through doUpdate whether the checks run. When they do, the
        /// edited row's own errors and the whole table's uniqueness errors are appended and then
        /// shown on the grid. The result is returned either way and holds no added errors when
        /// doUpdate is false.
        /// </summary>
        public ValidationResult TSIGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                // The row check gets the row index. The uniqueness check gets only the list,
                // because a duplicate can involve any pair of rows.
                validation.AppendListOfErrors(SessionValidate_TSISystemsTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_TSISystemsTable_UniqueCheck(dataSource).GetErrorList());
                // The errors are shown after both appends, so the grid displays row and uniqueness
                // errors together.
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        /// <summary>
        /// Port devices add a third check, on the configuration panel for the edited row, appended
        /// after the two table checks.
        /// </summary>
        public ValidationResult portDeviceGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_PortDeviceTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_PortDeviceTable_UniqueCheck(dataSource).GetErrorList());
                // Panel errors go into the same result, so ShowValidationErrorsOnTable shows them
                // alongside the table errors.
                validation.AppendListOfErrors(SessionValidate_PortConfigPanel(dataSource, row).GetErrorList());
                ShowValidationErrorsOnTable(validation);

            }

            return (validation);
        }

        public ValidationResult signalGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                // The signal grid is validated with the interconnect table's row and uniqueness
                // rules.
                validation.AppendListOfErrors(SessionValidate_InterconnectTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_InterconnectTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult sourceGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_SourceTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_SourceTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult destGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_DestinationTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_DestinationTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult InputDefnGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_InputDefinitionTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_InputDefinitionTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult GPIOutGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_GPIOutputTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_GPIOutputTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult UMDGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_UMDDeviceTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_UMDDeviceTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult ParallelDeviceGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;


                // Parallel device rows are checked against the parallel interface table's rules,
                // in the same row-then-uniqueness order.
                validation.AppendListOfErrors(SessionValidate_ParallelInterfaceTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_ParallelInterfaceTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult lcpProfileSetupGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_LcpProfileSetupTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_LcpProfileSetupTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult ResourceIOGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_ResourceIOTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_ResourceIOTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        /// <summary>
        /// Only the uniqueness check runs for the tally areas list, so the row index reaches
        /// InitializePassiveValidation and nothing else.
        /// </summary>
        public ValidationResult TallyAreasListGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_TallyAreasListTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult TallyAreaEntryGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_TallyAreaEntryTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_TallyAreaEntryTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);

            }

            return (validation);
        }

        public ValidationResult DeviceExpGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                // Device-expression errors come from these checks. The comment colouring of the
                // same rows is done separately by DeviceExpGridView_CellChangeLogic.
                validation.AppendListOfErrors(SessionValidate_StatusDeviceControlExpressionsTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult OutputCtrlExpGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_OutputControlExpressionsTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_OutputControlExpressionsTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult GlobalExpGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_GlobalExpressionsTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_GlobalExpressionsTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult MonitorWallGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_MonitorWallTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_MonitorWallTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult LcpPanelLayoutGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_LcpPanelLayoutTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_LcpPanelLayoutTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult LcpProfileLayoutGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_LcpProfileLayoutTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_LcpProfileLayoutTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult GPIInputDefnGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_GPIInputDefinitionTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_GPIInputDefinitionTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult RCPMacroDefnGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_RCPMacroDefinitionTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_RCPMacroDefinitionTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        /// <summary>
        /// Tally map inputs get only the uniqueness check; no per-row rule is applied to the edited
        /// row.
        /// </summary>
        public ValidationResult TallyMapInputsGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_TallyMapInputTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        public ValidationResult RCPButtonGroupsGridView_PassiveValidation(object sender, int row)
        {
            bool doUpdate;

            ValidationResult validation = InitializePassiveValidation(sender, row, out doUpdate);

            if (doUpdate == true)
            {
                //  add errors to validation result

                IList dataSource = validation.DataSource;

                validation.AppendListOfErrors(SessionValidate_RCPButtonGroupsTable(dataSource, row).GetErrorList());
                validation.AppendListOfErrors(SessionValidate_RCPButtonGroupsTable_UniqueCheck(dataSource).GetErrorList());
                ShowValidationErrorsOnTable(validation);
            }

            return (validation);
        }

        // Function to add nodes to the tree for TSI settings
        public void UpdateTreeListTSINames()
        {
            // Works only when the grid's UpdateTree flag is set and the call is on the UI thread.
            // Called from another thread, it returns without queuing itself, unlike
            // UpdateTreeListInterfaceDeviceNames.
            if (TSIGridView.UpdateTree == true) // if update tree has been set, do this step
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    // paintTree stays false for the whole removal and insertion pass and is set
                    // true again only at the end.
                    paintTree = false;      // stop tree from being painted

                    //Remove nodes with no grid line representation
                    TSISystem ent;
                    for (int j = 0; j < TSIGridView.ParentTreeListNode.Nodes.Count; j++)
                    {
                        TreeNode node = TSIGridView.ParentTreeListNode.Nodes[j];
                        // Node names are TSI system names. A node whose name no longer finds a
                        // system is dropped.
                        ent = TSISystemList.GetTSISystem(node.Name);
                        if (ent == null)
                        {
                            TSIGridView.ParentTreeListNode.Nodes.Remove(node);
                            // Removing node j shifts the next node into slot j, so j steps back to
                            // check it. Example: nodes A, B, C with A stale; A is removed at j 0,
                            // B moves to slot 0, and j goes to -1 and then back to 0, so B is
                            // checked.
                            j -= 1;
                        }
                    }

                    //Add grid line entries with no tree representation
                    for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                    {
                        ent = TSISystemList.tsiSystemList[i];
                        // Entries with an empty name are skipped and get no node, but they still
                        // count toward the index i used for insertion.
                        if (!String.IsNullOrEmpty(ent.Name))
                        {
                            String tsiName = ent.Name;
                            if (TSIGridView.ParentTreeListNode.Nodes.ContainsKey(tsiName) == false)
                            {
                                // Inserted at the entry's list position, with the name as both key
                                // and text. The key is what ContainsKey matches on the next pass,
                                // so a named entry gets one node.
                                TSIGridView.ParentTreeListNode.Nodes.Insert(i, tsiName, ent.Name);
                            }
                        }
                    }
                    paintTree = true;       // ok, now paint the tree
                }
            }
        }

        /// <summary>
        /// Refreshes each interface device branch and the GPI input and output unit branches of the
        /// tree, in a fixed order. Off the UI thread it queues itself on mainFormControl with
        /// BeginInvoke and returns at once, so the refresh runs later and asynchronously.
        /// </summary>
        public void UpdateTreeListInterfaceDeviceNames()
        {
            if (mainFormControl.InvokeRequired == false)
            {
                UpdateTreeList4211InterfaceDevice();
                UpdateTreeList4212InterfaceDevice();
                UpdateTreeListRCPInterfaceDevice();
                UpdateTreeListLCPInterfaceDevice();
                UpdateTreeListLCPProfileSetups();
                UpdateTreeListVGPIInterfaceDevice();
                UpdateTreeListEmberPlusInterfaceDevice();
                UpdateTreeListGrassValleyLDKInterfaceDevice();
                UpdateTreeListModbusRtuInterfaceDevice();
                UpdateTreeListModbusAsciiInterfaceDevice();
                UpdateTreeListSmpte2110InterfaceDevice();
                UpdateTreeListFutureInterfaceDevice();

                UpdateTreeListGPIInputUnits();
                UpdateTreeListGPIOutputUnits();
            }
            else
            {
                mainFormControl.BeginInvoke(new MethodInvoker(UpdateTreeListInterfaceDeviceNames));
            }
        }

        /// <summary>
        /// Syncs the "device4211" child of the parallel device grid's tree node with the 4211
        /// interface list, only while that grid's UpdateTree flag is set. Off the UI thread it
        /// queues itself again with BeginInvoke.
        /// </summary>
        public void UpdateTreeList4211InterfaceDevice()
        {
            if (ParallelDeviceGridView.UpdateTree == true)
            {

                if (mainFormControl.InvokeRequired == false)
                {

                    paintTree = false;
                    ParallelInterfaceDevice ent;
                    // Indexing Nodes by key gives null when there is no "device4211" node. In that
                    // case no nodes change, though paintTree is still toggled.
                    TreeNode parentNode4211 = ParallelDeviceGridView.ParentTreeListNode.Nodes["device4211"];
                    //Remove nodes with no grid line representation

                    if (parentNode4211 != null)
                    {
                        for (int j = 0; j < parentNode4211.Nodes.Count; j++)
                        {
                            TreeNode node = parentNode4211.Nodes[j];
                            ent = Tables.Get4211InterfaceDevice(node.Name);
                            if (ent == null)
                            {
                                parentNode4211.Nodes.Remove(node);
                                // Step back after a removal, so the node that slid into slot j is
                                // not skipped.
                                j -= 1;
                            }
                        }

                        for (int i = 0; i < Tables.interfaceDevice4211List.Count; i++)
                        {
                            ent = Tables.interfaceDevice4211List[i];
                            if (!String.IsNullOrEmpty(ent.Name))
                            {
                                String interfaceDeviceName = ent.Name;
                                if (parentNode4211.Nodes.ContainsKey(interfaceDeviceName) == false)
                                {
                                    // Inserted at the list index with the name as its key, so on
                                    // later passes Get4211InterfaceDevice(node.Name) finds the
                                    // entry and the node is kept.
                                    parentNode4211.Nodes.Insert(i, interfaceDeviceName, ent.Name);
                                }
                            }
                        }
                    }

                    paintTree = true;

                }
                else
                {
                    BeginInvoke(new MethodInvoker(UpdateTreeList4211InterfaceDevice));
                }
            }

        }

        /// <summary>
        /// Walks the 4212 interface list one entry per call: returns the entry at index and
        /// advances index, or returns null once index reaches the count. Example with two entries:
        /// index 0 returns the first and becomes 1, index 1 returns the second and becomes 2, then
        /// null is returned and index stays at 2.
        /// </summary>
        public ParallelInterfaceDevice DeviceList4212Iterate(string name, ref int index)
        {
            if (index < Tables.interfaceDevice4212List.Count)
            {
                return (Tables.interfaceDevice4212List[index++]);
            }
            return (null);
        }

        /// <summary>
        /// Same stepping over LCP profiles, but the entry comes out through device and the bool
        /// says whether one was produced. On false, device keeps the value it had before the call.
        /// </summary>
        public static bool LCPProfileListIterate(string name, ref int index, ref LCPProfile device)
        {
            if (index < Tables.LCPProfileList.Count)
            {
                device = Tables.LCPProfileList[index++];
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// The same walk over LCPProfileLayoutList, handing out each layout through lobj.
        /// </summary>
        public static bool LCPProfileLayoutListIterate(string name, ref int index, ref LCPLayout lobj)
        {
            if (index < Tables.LCPProfileLayoutList.Count)
            {
                lobj = Tables.LCPProfileLayoutList[index++];
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// The same walk over LCPPanelLayoutList, handing out each layout through lobj.
        /// </summary>
        public static bool LCPPanelLayoutListIterate(string name, ref int index, ref LCPLayout lobj)
        {
            if (index < Tables.LCPPanelLayoutList.Count)
            {
                lobj = Tables.LCPPanelLayoutList[index++];
                return (true);
            }
            return (false);
        }

        private void UpdateTreeListLCPPanelLayout(string name)
        {

        }

        private void UpdateTreeListLCPProfileLayout(string name)
        {

        }

        /// <summary>
        /// Builds a fresh LCPDevice only to pass its IterateList, GetObject and GetName methods as
        /// delegates to UpdateTreeListLCP, together with the name and the parallel device grid.
        /// </summary>
        private void UpdateTreeListLCPPanel(string name)
        {
            LCPDevice device = new LCPDevice();

            UpdateTreeListLCP<LCPDevice>(device.IterateList, device.GetObject, device.GetName, name, ParallelDeviceGridView);
        }

        /// <summary>
        /// Profile version of the same call, passing LCPProfile's methods and the LCP profile setup
        /// grid instead.
        /// </summary>
        private void UpdateTreeListLCPProfile(string name)
        {
            LCPProfile device = new LCPProfile();

            UpdateTreeListLCP<LCPProfile>(device.IterateList, device.GetObject, device.GetName, name, lcpProfileSetupGridView);
        }


    }       // End of frmTallySystem class
}       // End of TallyConsoleApplication namespace
