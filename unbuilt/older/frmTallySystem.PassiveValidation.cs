/*
 * Keeps the tally system form's editing screens consistent while the user types. The port
 * configuration checks test individual text boxes and the MVP list, and colour each control pink
 * or normal through setters that move themselves onto the UI thread when needed. The per-row
 * cell-change handlers read the entry bound to a grid row and enable, disable, grey or recolour
 * that row's cells to match it. The passive validation handlers all follow one pattern: start a
 * result, then, in global scope only, add row errors before uniqueness errors and show them on the
 * table. The tree update methods bring the navigation tree's nodes into line with the current
 * system and device lists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Serialization;

using System.Timers;

using StackExchange.Redis;
using System.Threading;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        #region  PortConfig

        /// <summary>
        /// Colours the secondary IP box from the validity flag. When called off the UI thread, it
        /// posts a call to itself with the same flag through BeginInvoke and returns at once, so
        /// the colour changes later on the UI thread and the caller does not wait.
        /// </summary>
        private void portDeviceConfigPanel_SecondaryIP_SetColoursValid(bool valid)
        {
            // Both branches end in the same state, so the method can be called from any thread;
            // only the timing of the colour change differs.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SetColoursValidDelegate(this.portDeviceConfigPanel_SecondaryIP_SetColoursValid), new object[] { valid });
            }
            else
            {
                // Pink marks a failed value; SystemColors.Window restores the default text box
                // background rather than a fixed colour.
                if (valid == false)
                {
                    this.portIP2.BackColor = Color.Pink;
                }
                else
                {
                    this.portIP2.BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Colours the primary port number box; it follows the same thread rule as the IP colour
        /// setter above. It is driven by the primary IP check, which judges address and port
        /// together.
        /// </summary>
        private void portDeviceConfigPanel_PrimaryIPPort_SetColoursValid(bool valid)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SetColoursValidDelegate(this.portDeviceConfigPanel_PrimaryIPPort_SetColoursValid), new object[] { valid });
            }
            else
            {
                if (valid == false)
                {
                    this.portPortNum1.BackColor = Color.Pink;
                }
                else
                {
                    this.portPortNum1.BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// Colours the secondary port number box, using the same posting to the UI thread when
        /// called from another thread.
        /// </summary>
        private void portDeviceConfigPanel_SecondaryIPPort_SetColoursValid(bool valid)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SetColoursValidDelegate(this.portDeviceConfigPanel_SecondaryIPPort_SetColoursValid), new object[] { valid });
            }
            else
            {
                if (valid == false)
                {
                    this.portPortNum2.BackColor = Color.Pink;
                }
                else
                {
                    this.portPortNum2.BackColor = SystemColors.Window;
                }
            }
        }

        /// <summary>
        /// The MVP list passes only when the list box holds at least one item. An empty list
        /// returns false and turns the list pink.
        /// </summary>
        private bool portDeviceConfigPanel_MVPList_CellChangeLogic()
        {
            // Only the item count is tested, so any item, whatever its text, makes the list valid.
            bool valid = (this.mvpIPListBox.Items.Count == 0 ? false : true);
            this.portDeviceConfigPanel_MVPList_SetColoursValid(valid);
            return valid;
        }

        /// <summary>
        /// The user name fails only when null or zero-length. Text of a single space passes,
        /// because IsNullOrEmpty does not trim.
        /// </summary>
        private bool portDeviceConfigPanel_UserName_CellChangeLogic()
        {
            // The ternary simply inverts IsNullOrEmpty; the result drives both the colour and the
            // return value.
            bool valid = (string.IsNullOrEmpty(this.UserName_textBox.Text) ? false : true);
            this.portDeviceConfigPanel_UserName_SetColoursValid(valid);
            return valid;
        }

        /// <summary>
        /// The password follows the same rule as the user name: any non-empty text, including
        /// whitespace, counts as valid.
        /// </summary>
        private bool portDeviceConfigPanel_Password_CellChangeLogic()
        {
            bool valid = (string.IsNullOrEmpty(this.Password_textBox.Text) ? false : true);
            this.portDeviceConfigPanel_Password_SetColoursValid(valid);
            return valid;
        }

        /// <summary>
        /// Only null or empty URL text fails. The device URL colour follows the result.
        /// </summary>
        private bool portDeviceConfigPanel_DeviceUrl_CellChangeLogic()
        {
            // A box holding only a space is therefore valid here.
            bool valid = (string.IsNullOrEmpty(this.DeviceUrl_textbox.Text) ? false : true);
            this.portDeviceConfigPanel_DeviceUrl_SetColoursValid(valid);
            return valid;
        }

        /// <summary>
        /// The device address is checked for presence only; its format is not examined here.
        /// </summary>
        private bool portDeviceConfigPanel_DeviceAddress_CellChangeLogic()
        {
            bool valid = (string.IsNullOrEmpty(this.portDeviceAddress.Text) ? false : true);
            this.portDeviceConfigPanel_DeviceAddress_SetColoursValid(valid);
            return valid;
        }

        /// <summary>
        /// The primary COM port passes when its text is non-empty. The name is not checked against
        /// the ports present on the machine.
        /// </summary>
        private bool portDeviceConfigPanel_PrimaryCOM_CellChangeLogic()
        {
            bool valid = (string.IsNullOrEmpty(this.portPrimaryCOM.Text) ? false : true);
            this.portDeviceConfigPanel_PrimaryCOM_SetColoursValid(valid);
            return valid;
        }

        /// <summary>
        /// The secondary COM port uses the same presence-only rule as the primary.
        /// </summary>
        private bool portDeviceConfigPanel_SecondaryCOM_CellChangeLogic()
        {
            bool valid = (string.IsNullOrEmpty(this.portSecondaryCOM.Text) ? false : true);
            this.portDeviceConfigPanel_SecondaryCOM_SetColoursValid(valid);
            return valid;
        }

        /// <summary>
        /// Checks the primary address and port as one pair, through the IPAddress type used in this
        /// code. Address text and port text are loaded together and judged by a single
        /// IsValidAddress call.
        /// </summary>
        private bool portDeviceConfigPanel_PrimaryIP_CellChangeLogic()
        {
            IPAddress IPConfig = new IPAddress();
            IPConfig.SetAddress(portIP1.Text, portPortNum1.Text);
            // A single result covers both boxes, so a bad port number also turns the address box
            // pink, and the reverse.
            bool valid = IPConfig.IsValidAddress();
            this.portDeviceConfigPanel_PrimaryIP_SetColoursValid(valid);
            this.portDeviceConfigPanel_PrimaryIPPort_SetColoursValid(valid);
            return valid;
        }

        /// <summary>
        /// Secondary counterpart of the primary IP check. It reads portIP2 and portPortNum2 and
        /// colours both of those boxes with the one result.
        /// </summary>
        private bool portDeviceConfigPanel_SecondaryIP_CellChangeLogic()
        {
            IPAddress IPConfig = new IPAddress();
            IPConfig.SetAddress(portIP2.Text, portPortNum2.Text);
            bool valid = IPConfig.IsValidAddress();
            this.portDeviceConfigPanel_SecondaryIP_SetColoursValid(valid);
            this.portDeviceConfigPanel_SecondaryIPPort_SetColoursValid(valid);
            return valid;
        }
        #endregion

        #region UI_Logic
        /// <summary>
        /// Adjusts one row of the port device grid to fit its device type. The entry must be a
        /// PortDevice, or the cast throws. UMD devices gate their group name and primary IP cells
        /// from their status device info. Parallel and RCP types lock the parallel port cell for
        /// the "TXI-Series" port type. Third-party GPI types are fixed to "Network", and the
        /// remaining types lock the cell for "Virtual GPI (TCP/IP)".
        /// </summary>
        private void portDeviceGridView_CellChangeLogic(object entry, int rowIndex)
        {
            PortDevice portDevice = (PortDevice)entry;
            PortDeviceType type = portDevice.Type;
            if (type == PortDeviceType.UMD)
            {
                //Group Name
                StatusDeviceTemplate.StatusDeviceInfo umdDevice = portDevice.GetStatusDeviceInfo();
                // When no status device info is found, the row's cells are left exactly as they
                // were.
                if (umdDevice != null)
                {
                    if (umdDevice.UseGroupName == true)
                    {
                        this.portDeviceGridView.EnableCell(this.portDeviceGridView[UMDGroupNameColumn.Index, rowIndex]);
                    }
                    else
                    {
                        // Disabling is not enough on its own: the value is cleared too, so a group
                        // name typed earlier is not kept for a device that does not use one.
                        this.portDeviceGridView.DisableCell(this.portDeviceGridView[UMDGroupNameColumn.Index, rowIndex]);
                        this.portDeviceGridView[UMDGroupNameColumn.Index, rowIndex].Value = null;
                    }

                    // IP Address
                    if ((umdDevice.Port.UseTCPIP == true) && (umdDevice.Port.PrimaryIPFieldEnable == true))
                    {
                        // The IP cell opens only when the port uses TCP/IP and the primary IP
                        // field is enabled. If either is false, the cell is disabled and its value
                        // cleared.
                        this.portDeviceGridView.EnableCell(this.portDeviceGridView[UMDPrimaryIPColumn.Index, rowIndex]);
                    }
                    else
                    {
                        this.portDeviceGridView.DisableCell(this.portDeviceGridView[UMDPrimaryIPColumn.Index, rowIndex]);
                        this.portDeviceGridView[UMDPrimaryIPColumn.Index, rowIndex].Value = null;
                    }
                }
            }
            else if (type == PortDeviceType.PARALLEL_4211 || type == PortDeviceType.PARALLEL_4212 || type == PortDeviceType.RCP)
            {
                // Set Parallel Port
                if (this.portDeviceGridView[PortTypeColumn.Index, rowIndex].Value != null)
                {
                    // The port type is compared by exact display text. A null cell skips this
                    // block, leaving the parallel port cell untouched.
                    string value = this.portDeviceGridView[PortTypeColumn.Index, rowIndex].Value.ToString();
                    // For "TXI-Series" the parallel port cell copies that text, becomes read-only
                    // and is shaded Gainsboro. Any other port type unlocks it and resets the
                    // colour with Color.Empty, so the cell falls back to its inherited style. The
                    // value itself is not cleared.
                    if (value == "TXI-Series")
                    {
                        this.portDeviceGridView[this.ParallelPortColumn.Index, rowIndex].Value = "TXI-Series";
                        this.portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = true;
                        this.portDeviceGridView[ParallelPortColumn.Index, rowIndex].Style.BackColor = Color.Gainsboro;
                    }
                    else
                    {
                        this.portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = false;
                        this.portDeviceGridView[ParallelPortColumn.Index, rowIndex].Style.BackColor = Color.Empty;
                    }
                }
            }
            else if (PortDevice.isThirdPartyGPIPortDeviceType(type))
            {
                this.portDeviceGridView[this.ParallelPortColumn.Index, rowIndex].Value = "Network";
                portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = true;
                portDeviceGridView[ParallelPortColumn.Index, rowIndex].Style.BackColor = Color.Gainsboro;
            }
            else
            {
                // Lock the parallel port column for Virtual GPI (TCP/IP) devices
                if (this.portDeviceGridView[PortTypeColumn.Index, rowIndex].Value != null)
                {
                    // Any other device type reaches this branch, which again reads the port type
                    // text and does nothing when the cell is null.
                    string value = this.portDeviceGridView[PortTypeColumn.Index, rowIndex].Value.ToString();
                    // The match text "Virtual GPI (TCP/IP)" differs from the value written,
                    // "Virtual GPI". Other port types unlock the cell and reset its colour but
                    // leave its value.
                    if (value == "Virtual GPI (TCP/IP)")
                    {
                        this.portDeviceGridView[this.ParallelPortColumn.Index, rowIndex].Value = "Virtual GPI";
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = true;
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].Style.BackColor = Color.Gainsboro;
                    }
                    else
                    {
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].ReadOnly = false;
                        portDeviceGridView[ParallelPortColumn.Index, rowIndex].Style.BackColor = Color.Empty;

                    }
                }
            }
        }

        /// <summary>
        /// Enables the source row's name cells according to the redirect style returned by
        /// ResourceItem.GetRedirectStyle. SHORT_NAME locks the short name and opens the long name,
        /// and LONG_NAME does the reverse. BOTH locks both, and any other style, including one that
        /// matches none of the three, opens both.
        /// </summary>
        private void sourceGridView_CellChangeLogic(object entry, int rowIndex)
        {
            Source source = (Source)entry;
            string style = ResourceItem.GetRedirectStyle(source.RedirectStyle);
            // The style is compared with RedirectItemStyle values, so an unknown style falls
            // through to the final branch.
            if (style == RedirectItemStyle.SHORT_NAME)
            {
                sourceGridView.DisableCell(sourceGridView[SourceShortNameColumn.Index, rowIndex]);
                sourceGridView.EnableCell(sourceGridView[SourceLongNameColumn.Index, rowIndex]);
            }
            else if (style == RedirectItemStyle.LONG_NAME)
            {
                sourceGridView.EnableCell(sourceGridView[SourceShortNameColumn.Index, rowIndex]);
                sourceGridView.DisableCell(sourceGridView[SourceLongNameColumn.Index, rowIndex]);
            }
            else if (style == RedirectItemStyle.BOTH)
            {
                sourceGridView.DisableCell(sourceGridView[SourceShortNameColumn.Index, rowIndex]);
                sourceGridView.DisableCell(sourceGridView[SourceLongNameColumn.Index, rowIndex]);
            }
            else
            {
                sourceGridView.EnableCell(sourceGridView[SourceShortNameColumn.Index, rowIndex]);
                sourceGridView.EnableCell(sourceGridView[SourceLongNameColumn.Index, rowIndex]);
            }
        }
        /// <summary>
        /// Same rule as the source grid, applied to the resource IO row's short and long name
        /// columns from the entry's redirect style.
        /// </summary>
        private void resIOGridView_CellChangeLogic(object entry, int rowIndex)
        {
            ResourceItemIO resIO = (ResourceItemIO)entry;
            string style = ResourceItem.GetRedirectStyle(resIO.RedirectStyle);
            if (style == RedirectItemStyle.SHORT_NAME)
            {
                resIOGridView.DisableCell(resIOGridView[ResourceIOShortNameColumn.Index, rowIndex]);
                resIOGridView.EnableCell(resIOGridView[ResourceIOLongNameColumn.Index, rowIndex]);
            }
            else if (style == RedirectItemStyle.LONG_NAME)
            {
                resIOGridView.EnableCell(resIOGridView[ResourceIOShortNameColumn.Index, rowIndex]);
                resIOGridView.DisableCell(resIOGridView[ResourceIOLongNameColumn.Index, rowIndex]);
            }
            else if (style == RedirectItemStyle.BOTH)
            {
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
        /// Greys the destination's control style and style description cells once a user-defined
        /// raw control is set; null or empty raw control restores normal colour. Only colours
        /// change here; the cells are not disabled.
        /// </summary>
        private void destGridView_CellChangeLogic(object entry, int rowIndex)
        {
            Destination destination = (Destination)entry;
            if (string.IsNullOrEmpty(destination.UserDefinedRawControl))
            {
                destGridView.SetNormalCellColour(destGridView[DestControlStyleColumn.Index, rowIndex]);
                destGridView.SetNormalCellColour(destGridView[DestStyleDescColumn.Index, rowIndex]);
            }
            else
            {
                destGridView.GreyOutCell(destGridView[DestControlStyleColumn.Index, rowIndex]);
                destGridView.GreyOutCell(destGridView[DestStyleDescColumn.Index, rowIndex]);
            }
        }

        /// <summary>
        /// Greys the UMD style cells when either a user-defined raw control or a control override
        /// is non-empty, and restores them only when both are empty. It then sets the section cell
        /// from the port's status device info.
        /// </summary>
        private void UMDGridView_CellChangeLogic(object entry, int rowIndex)
        {
            UMDDevice umdDevice = (UMDDevice)entry;
            if ((string.IsNullOrEmpty(umdDevice.UserDefinedRawControl) == false) || (string.IsNullOrEmpty(umdDevice.ControlOverride) == false))
            {
                UMDGridView.GreyOutCell(UMDGridView[UMDStyleDescColumn.Index, rowIndex]);
                UMDGridView.GreyOutCell(UMDGridView[UMDControlStyleColumn.Index, rowIndex]);
            }
            else
            {
                UMDGridView.SetNormalCellColour(UMDGridView[UMDStyleDescColumn.Index, rowIndex]);
                UMDGridView.SetNormalCellColour(UMDGridView[UMDControlStyleColumn.Index, rowIndex]);
            }
            // Section
            if (umdDevice.Port != null)
            {
                StatusDeviceTemplate.StatusDeviceInfo sdInfo = umdDevice.Port.GetStatusDeviceInfo();
                // A status device that allows only one section forces the section to "1" and locks
                // the cell. Any other device re-enables the cell, as does having no port at all.
                if ((sdInfo != null) && (sdInfo.MaxSections == 1))
                {
                    // The value is written as the string "1", and then the cell is disabled so it
                    // cannot be changed.
                    UMDGridView[UMDSectionColumn.Index, rowIndex].Value = "1";
                    UMDGridView.DisableCell(UMDGridView[UMDSectionColumn.Index, rowIndex]);
                }
                else
                { UMDGridView.EnableCell(UMDGridView[UMDSectionColumn.Index, rowIndex]); }
            }
            else
            { UMDGridView.EnableCell(UMDGridView[UMDSectionColumn.Index, rowIndex]); }
        }

        /// <summary>
        /// Same colouring rule as the destination grid, applied to the GPI output row's style and
        /// style description cells from its raw control text.
        /// </summary>
        private void GPIOutGridView_CellChangeLogic(object entry, int rowIndex)
        {
            if (string.IsNullOrEmpty(((StatusIndicatorOutputs)entry).UserDefinedRawControl))
            {
                GPIOutGridView.SetNormalCellColour(GPIOutGridView[GPIOutStyleColumn.Index, rowIndex]);
                GPIOutGridView.SetNormalCellColour(GPIOutGridView[GPIOutStyleDescColumn.Index, rowIndex]);
            }
            else
            {
                GPIOutGridView.GreyOutCell(GPIOutGridView[GPIOutStyleColumn.Index, rowIndex]);
                GPIOutGridView.GreyOutCell(GPIOutGridView[GPIOutStyleDescColumn.Index, rowIndex]);
            }
        }

        /// <summary>
        /// Recolours every listed column of a status device expression row. A row that is read-only
        /// in the grid is skipped entirely, so its colours stay as they are. A name starting with
        /// Constants.COMMENT_SYMBOL gets the comment colour. Any other name, or an empty one, gets
        /// the normal colour.
        /// </summary>
        private void DeviceExpGridView_CellChangeLogic(object entry, int rowIndex)
        {
            StatusDeviceControlExpression statusDeviceExp = (StatusDeviceControlExpression)entry;
            // These are the columns recoloured together, so a comment row is shaded across its
            // full width, filler column included.
            int[] colIndexes = new int[]
            {
                this.deviceExpNameColumn.Index, this.deviceExpStyleTypeColumn.Index,  this.deviceExpDefaultColumn.Index, this.deviceExpControlColumn.Index,
                this.deviceExpDescColumn.Index, this.deviceExpTallyMapCtrlColumn.Index, this.deviceExpTallyMapInputLabelColumn.Index,
                this.deviceExpRCPButtonNameColumn.Index, this.deviceExpCommentColumn.Index, this.deviceExpFillerColumn.Index
            };
            // The grid view is fixed here, and only the entry and row index come from the caller.
            DynamicTableGridView gridView = deviceExpGridView;
            if (gridView.Rows[rowIndex].ReadOnly == false)
            {
                if (!String.IsNullOrEmpty(statusDeviceExp.Name))
                {
                    if (statusDeviceExp.Name.StartsWith(Constants.COMMENT_SYMBOL))
                    {
                        foreach (int index in colIndexes)
                        {
                            gridView.SetCommentCellColour(gridView[index, rowIndex]);
                        }
                    }
                    else
                    {
                        foreach (int index in colIndexes)
                        {
                            gridView.SetNormalCellColour(gridView[index, rowIndex]);
                        }
                    }                    
                }
                else
                {
                    foreach (int index in colIndexes)
                    {
                        gridView.SetNormalCellColour(gridView[index, rowIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Recolours an output control expression row on the same comment-or-normal rule as the
        /// device expression grid. When the row has a name, it also locks the first
        /// "INTERNAL_SYSTEM_STYLE_COPY" entry of the unfiltered list.
        /// </summary>
        private void OutputCtrlGridView_CellChangeLogic(object entry, int rowIndex)
        {
            ControlExpression outputCtrlExp = (ControlExpression)entry;
            int[] colIndexes = new int[]
            {
                this.outCtrlStyleColumn.Index, this.outCtrlControlColumn.Index, this.outCtrlDescColumn.Index,
                this.outCtrlCommentColumn.Index, this.outCtrlFillerColumn.Index
            };
            DynamicTableGridView gridView = outCtrlGridView;
            if (gridView.Rows[rowIndex].ReadOnly == false)
            {
                if (!String.IsNullOrEmpty(outputCtrlExp.Name))
                {
                    if (outputCtrlExp.Name.StartsWith(Constants.COMMENT_SYMBOL))
                    {
                        foreach (int index in colIndexes)
                        {
                            gridView.SetCommentCellColour(gridView[index, rowIndex]);
                        }
                    }
                    else
                    {
                        foreach (int index in colIndexes)
                        {
                            gridView.SetNormalCellColour(gridView[index, rowIndex]);
                        }
                    }
                    // The below code will read only the first occurance of the row name "INTERNAL_SYSTEM_STYLE_COPY"
                    int count = 0;
                    for (int i = 0; i < Tables.outputControlExpList.GetUnfilteredList().Count; i++)
                    {
                        if (Tables.outputControlExpList.GetUnfilteredList()[i].Name == "INTERNAL_SYSTEM_STYLE_COPY")
                        {
                            count++;
                            // Example: matches at list index 3 and 7. If entry 3 is not read-only,
                            // grid row 3 is made read-only and the loop stops. If entry 3 is
                            // read-only, nothing is locked.
                            if ((Tables.outputControlExpList.GetUnfilteredList()[i].ReadOnly == false) && count == 1)
                            {
                                // The list position i is used directly as the grid row index.
                                gridView.Rows[i].ReadOnly = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    foreach (int index in colIndexes)
                    {
                        gridView.SetNormalCellColour(gridView[index, rowIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Recolours a global expression row's name, expression, comment and filler cells on the
        /// comment-or-normal rule. Read-only rows are left as they are.
        /// </summary>
        private void GlobalExpGridView_CellChangeLogic(object entry, int rowIndex)
        {
            GlobalExpression globExp = (GlobalExpression)entry;
            int[] colIndexes = new int[]
            {
                this.SubroutineNameColumn.Index, this.SubroutineExpressionColumn.Index, this.SubroutineCommentColumn.Index,
                this.globExpFillerColumn.Index
            };
            DynamicTableGridView gridView = globExpGridView;
            if (gridView.Rows[rowIndex].ReadOnly == false)
            {
                if (!String.IsNullOrEmpty(globExp.Name))
                {
                    if (globExp.Name.StartsWith(Constants.COMMENT_SYMBOL))
                    {
                        foreach (int index in colIndexes)
                        {
                            gridView.SetCommentCellColour(gridView[index, rowIndex]);
                        }
                    }
                    else
                    {
                        foreach (int index in colIndexes)
                        {
                            gridView.SetNormalCellColour(gridView[index, rowIndex]);
                        }
                    }
                }
                else
                {
                    foreach (int index in colIndexes)
                    {
                        gridView.SetNormalCellColour(gridView[index, rowIndex]);
                    }
                }
            }
        }
        #endregion

        #region Passive_Validation
        /// <summary>
        /// Handles passive validation for the TSI systems grid. InitializePassiveValidation
        /// supplies the result and the scope flag. Only in global scope are the row check and then
        /// the table-wide uniqueness check appended, in that order, before the errors are shown on
        /// the table. Otherwise the initial result is returned and nothing is shown here.
        /// </summary>
        public ValidationResult TSIGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                // The data source carried by the result is the table both checks read, so they
                // judge the same list.
                IList table = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_TSISystemsTable(table, row).GetErrorList());

                // The uniqueness check receives the whole table and no row index, so duplicates
                // anywhere in the table are reported, not only those involving the edited row.
                result.AppendListOfErrors(this.SessionValidate_TSISystemsTable_UniqueCheck(table).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }            
            return result;
        }

        /// <summary>
        /// Same pattern as the TSI handler, with a third step: the port configuration panel is
        /// validated against the same table and row. Its errors are appended after the row and
        /// uniqueness errors.
        /// </summary>
        public ValidationResult portDeviceGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList deviceTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_PortDeviceTable(deviceTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_PortDeviceTable_UniqueCheck(deviceTable).GetErrorList());

                // Port Config validation
                result.AppendListOfErrors(this.SessionValidate_PortConfigPanel(deviceTable, row).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }            
            return result;
        }

        /// <summary>
        /// Passive validation for the interconnect (signal) table: row errors first, then
        /// uniqueness errors, shown only in global scope.
        /// </summary>
        public ValidationResult signalGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList interconnectTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_InterconnectTable(interconnectTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_InterconnectTable_UniqueCheck(interconnectTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }            
            return result;
        }

        /// <summary>
        /// Passive validation for the source table, following the same row-then-uniqueness order
        /// under the global scope check.
        /// </summary>
        public ValidationResult sourceGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList sourceTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_SourceTable(sourceTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_SourceTable_UniqueCheck(sourceTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }            
            return result;
        }

        /// <summary>
        /// Passive validation for the destination table; outside global scope the initial result is
        /// returned unchanged.
        /// </summary>
        public ValidationResult destGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList destTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_DestinationTable(destTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_DestinationTable_UniqueCheck(destTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }            
            return result;
        }

        /// <summary>
        /// Passive validation for the input definition table, adding its row and uniqueness errors
        /// in global scope only.
        /// </summary>
        public ValidationResult InputDefnGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList inputDefnTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_InputDefinitionTable(inputDefnTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_InputDefinitionTable_UniqueCheck(inputDefnTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }            
            return result;
        }

        /// <summary>
        /// Passive validation for the GPI output table, with row errors appended before uniqueness
        /// errors.
        /// </summary>
        public ValidationResult GPIOutGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList gpiOutTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_GPIOutputTable(gpiOutTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_GPIOutputTable_UniqueCheck(gpiOutTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }            
            return result;
        }

        /// <summary>
        /// Passive validation for the UMD device table, following the shared global-scope pattern.
        /// </summary>
        public ValidationResult UMDGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList umdTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_UMDDeviceTable(umdTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_UMDDeviceTable_UniqueCheck(umdTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }            
            return result;
        }

        /// <summary>
        /// Passive validation for the parallel interface table: row check, then uniqueness check,
        /// then display.
        /// </summary>
        public ValidationResult ParallelDeviceGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList parallelTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_ParallelInterfaceTable(parallelTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_ParallelInterfaceTable_UniqueCheck(parallelTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for the LCP profile setup table, combining its row and uniqueness
        /// errors before display.
        /// </summary>
        public ValidationResult lcpProfileSetupGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList lcpProfileSetupTable = result.DataSource;
                result.AppendListOfErrors(this.SessionValidate_LcpProfileSetupTable(lcpProfileSetupTable, row).GetErrorList());
                result.AppendListOfErrors(this.SessionValidate_LcpProfileSetupTable_UniqueCheck(lcpProfileSetupTable).GetErrorList());
                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for the resource IO table, following the same two-step pattern.
        /// </summary>
        public ValidationResult ResourceIOGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList resIOTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_ResourceIOTable(resIOTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_ResourceIOTable_UniqueCheck(resIOTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// The tally areas list runs only the uniqueness check. The row number is used only to
        /// start the result, and no per-row check is made here.
        /// </summary>
        public ValidationResult TallyAreasListGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList taInstanceTable = result.DataSource;
                result.AppendListOfErrors(this.SessionValidate_TallyAreasListTable_UniqueCheck(taInstanceTable).GetErrorList());
                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for tally area entries adds both the row check and the uniqueness
        /// check, unlike the tally areas list above.
        /// </summary>
        public ValidationResult TallyAreaEntryGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList entryTable = result.DataSource;
                result.AppendListOfErrors(this.SessionValidate_TallyAreaEntryTable(entryTable, row).GetErrorList());
                result.AppendListOfErrors(this.SessionValidate_TallyAreaEntryTable_UniqueCheck(entryTable).GetErrorList());
                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for status device control expressions: row errors, then uniqueness
        /// errors, in global scope only.
        /// </summary>
        public ValidationResult DeviceExpGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList statusDeviceExpTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_StatusDeviceControlExpressionsTable(statusDeviceExpTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_StatusDeviceControlExpressionsTable_UniqueCheck(statusDeviceExpTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for output control expressions, with row errors appended before
        /// uniqueness errors.
        /// </summary>
        public ValidationResult OutputCtrlExpGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList outputCtrlExpTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_OutputControlExpressionsTable(outputCtrlExpTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_OutputControlExpressionsTable_UniqueCheck(outputCtrlExpTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for global expressions, following the same row-then-uniqueness order.
        /// </summary>
        public ValidationResult GlobalExpGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList globalExpTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_GlobalExpressionsTable(globalExpTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_GlobalExpressionsTable_UniqueCheck(globalExpTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for the monitor wall table, following the shared pattern.
        /// </summary>
        public ValidationResult MonitorWallGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList monitorWallTable = result.DataSource;

                //Validate the passed row
                result.AppendListOfErrors(this.SessionValidate_MonitorWallTable(monitorWallTable, row).GetErrorList());

                //Check that this row is not the same as any others
                result.AppendListOfErrors(this.SessionValidate_MonitorWallTable_UniqueCheck(monitorWallTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for LCP panel layouts, following the shared pattern.
        /// </summary>
        public ValidationResult LcpPanelLayoutGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList lcpPanelLayoutTable = result.DataSource;

                //Validate the passed row
                result.AppendListOfErrors(this.SessionValidate_LcpPanelLayoutTable(lcpPanelLayoutTable, row).GetErrorList());

                //Check that this row is not the same as any others
                result.AppendListOfErrors(this.SessionValidate_LcpPanelLayoutTable_UniqueCheck(lcpPanelLayoutTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for LCP profile layouts, following the shared pattern.
        /// </summary>
        public ValidationResult LcpProfileLayoutGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList lcpProfileLayoutTable = result.DataSource;

                //Validate the passed row
                result.AppendListOfErrors(this.SessionValidate_LcpProfileLayoutTable(lcpProfileLayoutTable, row).GetErrorList());

                //Check that this row is not the same as any others
                result.AppendListOfErrors(this.SessionValidate_LcpProfileLayoutTable_UniqueCheck(lcpProfileLayoutTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for GPI input definitions: row check, then uniqueness check, shown
        /// only in global scope.
        /// </summary>
        public ValidationResult GPIInputDefnGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList gpiInputDefnTable = result.DataSource;

                result.AppendListOfErrors(this.SessionValidate_GPIInputDefinitionTable(gpiInputDefnTable, row).GetErrorList());

                result.AppendListOfErrors(this.SessionValidate_GPIInputDefinitionTable_UniqueCheck(gpiInputDefnTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for RCP macro definitions, following the shared pattern.
        /// </summary>
        public ValidationResult RCPMacroDefnGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList macroTable = result.DataSource;

                //Validate the passed row
                result.AppendListOfErrors(this.SessionValidate_RCPMacroDefinitionTable(macroTable, row).GetErrorList());

                //Check that this row is not the same as any others
                result.AppendListOfErrors(this.SessionValidate_RCPMacroDefinitionTable_UniqueCheck(macroTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Tally map inputs, like the tally areas list, get only the table-wide uniqueness check.
        /// </summary>
        public ValidationResult TallyMapInputsGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList tallyMapInputTable = result.DataSource;
                result.AppendListOfErrors(this.SessionValidate_TallyMapInputTable_UniqueCheck(tallyMapInputTable).GetErrorList());
                ShowValidationErrorsOnTable(result);
            }
            return result;
        }

        /// <summary>
        /// Passive validation for RCP button groups. The local name macroTable holds the button
        /// group table taken from the result.
        /// </summary>
        public ValidationResult RCPButtonGroupsGridView_PassiveValidation(object sender, int row)
        {
            bool isGlobalScope;
            ValidationResult result = this.InitializePassiveValidation(sender, row, out isGlobalScope);
            if (isGlobalScope)
            {
                IList macroTable = result.DataSource;

                //Validate the passed row
                result.AppendListOfErrors(this.SessionValidate_RCPButtonGroupsTable(macroTable, row).GetErrorList());

                //Check that this row is not the same as any others
                result.AppendListOfErrors(this.SessionValidate_RCPButtonGroupsTable_UniqueCheck(macroTable).GetErrorList());

                ShowValidationErrorsOnTable(result);
            }
            return result;
        }
        #endregion
        #region Tree_List_Name_Update
        /// <summary>
        /// Brings the TSI branch of the tree in line with the TSI system list. It does nothing
        /// unless the grid's UpdateTree flag is set and the call is already on the UI thread;
        /// unlike the interface device update, it does not repost itself. First nodes with no
        /// matching system are removed, then systems without a node are inserted.
        /// </summary>
        public void UpdateTreeListTSINames()
        {
            if ((TSIGridView.UpdateTree == true) && (this.mainFormControl.InvokeRequired == false))
            {
                // paintTree is cleared while nodes are removed and inserted, and set back once
                // both passes finish.
                this.paintTree = false;
                //Remove any tree list items that are no longer in the table.
                TSISystem tsiSystem;
                // Node names are looked up as TSI system names; a node whose name no longer
                // resolves to a system is removed.
                for (int i = 0; i < TSIGridView.ParentTreeListNode.Nodes.Count; i++)
                {
                    TreeNode tn = TSIGridView.ParentTreeListNode.Nodes[i];
                    tsiSystem = TSISystemList.GetTSISystem(tn.Name);
                    if (tsiSystem == null)
                    {
                        TSIGridView.ParentTreeListNode.Nodes.Remove(tn);
                        // Stepping back after Remove makes sure the node that shifted into slot i
                        // is checked. Example: nodes A, B, C with B gone: B is removed at i=1, i
                        // drops to 0, then rises to 1, and C is checked.
                        i--;
                    }
                }
                //Insert any new tree list items.
                for (int i = 0; i < TSISystemList.tsiSystemList.Count; i++)
                {
                    // Systems with a null or empty name get no node.
                    tsiSystem = TSISystemList.tsiSystemList[i];
                    if (string.IsNullOrEmpty(tsiSystem.Name) == false)
                    {
                        string newKeyName = tsiSystem.Name;
                        // The name serves as both key and text. ContainsKey stops a second node
                        // for a name already present, so two systems sharing a name yield one
                        // node.
                        if (TSIGridView.ParentTreeListNode.Nodes.ContainsKey(newKeyName) == false)
                        {
                            // Inserting at the system's list index keeps new nodes roughly in
                            // table order.
                            TSIGridView.ParentTreeListNode.Nodes.Insert(i, newKeyName, tsiSystem.Name);
                        }
                    }
                }
                this.paintTree = true;
            }
        }

        /// <summary>
        /// Refreshes every interface device branch of the tree on the UI thread. Off that thread it
        /// posts itself to mainFormControl through BeginInvoke and returns without waiting. On the
        /// UI thread it runs each per-type updater in a fixed sequence, ending with the GPI input
        /// and GPI output units.
        /// </summary>
        public void UpdateTreeListInterfaceDeviceNames()
        {
            if (this.mainFormControl.InvokeRequired == false)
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
                // BeginInvoke queues the same method, so the second call finds InvokeRequired
                // false and runs the updaters itself.
                this.mainFormControl.BeginInvoke(new MethodInvoker(this.UpdateTreeListInterfaceDeviceNames));
                return;
            }
        }
        #endregion
    }
}
