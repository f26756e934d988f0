/*
 * Fills a device configuration panel and handles edits in several table grids of the tally system
 * form. When a cell of the port device grid is entered, UpdateDeviceConfigurationPanel unbinds,
 * unchecks and disables every panel control. It then picks the device's template info by which
 * static list the grid shows and calls UpdateDevicePortBindings, which binds the needed controls
 * to the shared BindingSource bs and enables them. The UMD, TSI, global expression and output
 * control handlers run row validation, push changed rows to UpdateTSIConfiguration and mark the
 * session modified. The field portDeviceCellDialogShown is set while a cell-edit dialog is open,
 * so a second begin-edit is refused until it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO.Ports;
using System.Xml.Schema;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.Mail;

using Renci.SshNet;

using StackExchange.Redis;
using Newtonsoft.Json;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem
    {
        /// <summary>
        /// Binds each control group that a PortUsage flag asks for to the property of bs's current
        /// item with the matching name, and enables the group only when enable is true. The caller
        /// must have cleared these controls' bindings first, because adding a second binding for
        /// the same control property throws. A control whose flag is false is neither bound nor
        /// touched here, so it keeps the disabled state and group-box back colour the caller gave
        /// it. Example: a read-only device gives enable false, so its fields are bound and show its
        /// values but stay disabled.
        /// </summary>
        private void UpdateDevicePortBindings(PortUsage device, bool enable)
        {
            PortDevice portConfig = (PortDevice)bs.DataSource;

            // Keep these resets before the Add calls below: with OnPropertyChanged bindings in
            // place, any control value a reset changed afterwards would be written straight into
            // the device.
            ResetPortDropDownSelection();
            ResetTextEntries();

            // Each block below is guarded by one flag of the port's usage. Only the true flags
            // bind controls, so a device that only uses a COM port ends up with just the serial
            // controls live.
            if (device.UseDeviceAddress == true)
            {
                // The true argument turns on formatting, and OnPropertyChanged writes every change
                // of Text back into the device at once, not only when the control is validated.
                portDeviceAddress.DataBindings.Add("Text", bs, "DeviceAddress", true, DataSourceUpdateMode.OnPropertyChanged);

                // With enable false the control stays bound but disabled. Setting BackColor to
                // Color.Empty undoes the group-box colour the caller painted on disabled controls.
                if (enable == true)
                {
                    portDeviceAddress.Enabled = true;
                    portDeviceAddress.BackColor = System.Drawing.Color.Empty;
                }
            }
            // User name and password share one flag, so they are always bound and enabled
            // together.
            if (device.UseUsernamePassword == true)
            {
                UserName_textBox.DataBindings.Add("Text", bs, "UserName", true, DataSourceUpdateMode.OnPropertyChanged);

                if (enable == true)
                {
                    UserName_textBox.Enabled = true;
                    UserName_textBox.BackColor = System.Drawing.Color.Empty;
                }

                Password_textBox.DataBindings.Add("Text", bs, "Password", true, DataSourceUpdateMode.OnPropertyChanged);

                if (enable == true)
                {
                    Password_textBox.Enabled = true;
                    Password_textBox.BackColor = System.Drawing.Color.Empty;
                }
            }
            if (device.UseDeviceUrl == true)
            {
                DeviceUrl_textbox.DataBindings.Add("Text", bs, "DeviceUrl", true, DataSourceUpdateMode.OnPropertyChanged);

                if (enable == true)
                {
                    DeviceUrl_textbox.Enabled = true;
                    DeviceUrl_textbox.BackColor = System.Drawing.Color.Empty;
                }
            }
            // The primary network settings are the address octets, an override checkbox and an
            // override port number. All three are bound whenever UseTCPIP is set, but each part is
            // enabled by its own flag in the template.
            if (device.UseTCPIP == true)
            {
                portIP1.DataBindings.Add("Text", bs, "PrimaryIPOctets", true, DataSourceUpdateMode.OnPropertyChanged);
                overridePort1Box.DataBindings.Add("Checked", bs, "OverridePrimaryIPPort", true, DataSourceUpdateMode.OnPropertyChanged);
                portPortNum1.DataBindings.Add("Text", bs, "PrimaryOverridePort", true, DataSourceUpdateMode.OnPropertyChanged);

                if (enable == true)
                {
                    // Even with enable true, the address field stays disabled unless the template
                    // allows editing it. For example, UseTCPIP true with PrimaryIPFieldEnable
                    // false shows the bound address read-only.
                    if (device.PrimaryIPFieldEnable == true)
                    {
                        portIP1.Enabled = true;
                        portIP1.BackColor = System.Drawing.Color.Empty;
                    }

                    if (device.AllowPrimaryPortOverride == true)
                    {
                        overridePort1Box.Enabled = true;
                        // The port number box follows the checkbox as it stands right now. This
                        // reads Checked only once, so toggling the box later is not handled in
                        // this method.
                        portPortNum1.Enabled = overridePort1Box.Checked;
                        portPortNum1.BackColor = System.Drawing.Color.Empty;
                    }
                }
            }
            // Same pattern as the primary block, using the Secondary properties and the secondary
            // template flags.
            if (device.UseSecondaryTCPIP == true)
            {
                portIP2.DataBindings.Add("Text", bs, "SecondaryIPOctets", true, DataSourceUpdateMode.OnPropertyChanged);
                overridePort2Box.DataBindings.Add("Checked", bs, "OverrideSecondaryIPPort", true, DataSourceUpdateMode.OnPropertyChanged);
                portPortNum2.DataBindings.Add("Text", bs, "SecondaryOverridePort", true, DataSourceUpdateMode.OnPropertyChanged);

                if (enable == true)
                {
                    if (device.SecondaryIPFieldEnable == true)
                    {
                        portIP2.Enabled = true;
                        portIP2.BackColor = System.Drawing.Color.Empty;
                    }

                    if (device.AllowSecondaryPortOverride == true)
                    {
                        overridePort2Box.Enabled = true;
                        portPortNum2.Enabled = overridePort2Box.Checked;
                        portPortNum2.BackColor = System.Drawing.Color.Empty;
                    }
                }
            }
            // Primary and secondary COM ports are bound separately, but they share the one set of
            // serial settings below.
            if (device.UseComm == true)
            {
                portPrimaryCOM.DataBindings.Add("Text", bs, "PrimaryCOMPort", true, DataSourceUpdateMode.OnPropertyChanged);

                if (enable == true)
                {
                    portPrimaryCOM.Enabled = true;
                    portPrimaryCOM.BackColor = System.Drawing.Color.Empty;
                }
            }
            if (device.UseSecondaryComm == true)
            {
                portSecondaryCOM.DataBindings.Add("Text", bs, "SecondaryCOMPort", true, DataSourceUpdateMode.OnPropertyChanged);

                if (enable == true)
                {
                    portSecondaryCOM.Enabled = true;
                    portSecondaryCOM.BackColor = System.Drawing.Color.Empty;
                }
            }
            // The serial settings apply when either COM port is in use. Baud, data bits, stop bits
            // and parity are bound once for both ports.
            if (device.UseComm == true || device.UseSecondaryComm == true)
            {
                overrideCommBox.DataBindings.Add("Checked", bs, "OverrideCommSettings", true, DataSourceUpdateMode.OnPropertyChanged);

                // Templates with fixed serial settings write their defaults into the controls
                // before the bindings exist. These assignments therefore reach the controls only
                // and are not pushed into the device through a binding.
                if (device.PreDefinedComSettings == true)
                {
                    portBaud.Text = device.DefaultBaudRate.ToString();
                    portDataBits.Text = device.DefaultDataBits.ToString();
                    portStopBits.Text = device.DefaultStopBits.ToString();
                    portParity.Text = device.DefaultParity.ToString();

                }
                portBaud.DataBindings.Add("Text", bs, "BaudRate", true, DataSourceUpdateMode.OnPropertyChanged);
                portDataBits.DataBindings.Add("Text", bs, "DataBits", true, DataSourceUpdateMode.OnPropertyChanged);
                portStopBits.DataBindings.Add("Text", bs, "StopBits", true, DataSourceUpdateMode.OnPropertyChanged);
                portParity.DataBindings.Add("Text", bs, "Parity", true, DataSourceUpdateMode.OnPropertyChanged);

                if (enable == true)
                {
                    overrideCommBox.Enabled = true;
                    // The four serial fields are editable only while the override box is checked
                    // at this point. Otherwise they are bound but disabled.
                    portBaud.Enabled = overrideCommBox.Checked;
                    portBaud.BackColor = System.Drawing.Color.Empty;
                    portDataBits.Enabled = overrideCommBox.Checked;
                    portDataBits.BackColor = System.Drawing.Color.Empty;

                    portStopBits.Enabled = overrideCommBox.Checked;
                    portStopBits.BackColor = System.Drawing.Color.Empty;
                    portParity.Enabled = overrideCommBox.Checked;
                    portParity.BackColor = System.Drawing.Color.Empty;
                }
            }
            else
            {
                // Without a COM port the override box is left disabled and unbound. The serial
                // fields keep the disabled state the caller set.
                overrideCommBox.Enabled = false;
            }
            ////////////////////////////////////////////////////////////////////////////
            // USE NAME SOURCE
            ////////////////////////////////////////////////////////////////////////////
            if (device.SupportsNameSource == true)
            {
                // These checkboxes take Enabled straight from enable, so they can be switched off
                // here as well as on. Their back colour is not reset.
                shortNameSourceCheckBox.DataBindings.Add("Checked", bs, "UsedAsShortNameSource", true, DataSourceUpdateMode.OnPropertyChanged);
                shortNameSourceCheckBox.Enabled = enable;

                longNameSourceCheckBox.DataBindings.Add("Checked", bs, "UsedAsLongNameSource", true, DataSourceUpdateMode.OnPropertyChanged);
                longNameSourceCheckBox.Enabled = enable;
            }

            /////////////////////////////////////////////////////////
            // USE AS CONFIGURATION SOURCE
            /////////////////////////////////////////////////////////
            if (device.SupportsCfgImport == true)
            {
                routerCfgImportCheckbox.DataBindings.Add("Checked", bs,
                                                          "UsedAsConfigurationSource",
                                                          true,
                                                          DataSourceUpdateMode.OnPropertyChanged);
                routerCfgImportCheckbox.Enabled = enable;

                // Clearing here before Add means a repeated call can never add a second Text
                // binding to this numeric control, which would throw. The size is bound through
                // Text rather than Value.
                RouterInputSize_UpDownNumeric.DataBindings.Clear();
                RouterInputSize_UpDownNumeric.DataBindings.Add("Text",
                                                               bs,
                                                               "RouterInputSize",
                                                               true,
                                                               DataSourceUpdateMode.OnPropertyChanged);
                RouterInputSize_UpDownNumeric.Enabled = enable;

                RouterOutputSize_UpDownNumeric.DataBindings.Clear();
                RouterOutputSize_UpDownNumeric.DataBindings.Add("Text",
                                                                bs,
                                                                "RouterOutputSize",
                                                                true,
                                                                DataSourceUpdateMode.OnPropertyChanged);
                RouterOutputSize_UpDownNumeric.Enabled = enable;
            }

            /////////////////////////////////////////////////////////
            // CREATE ALL INPUTS
            /////////////////////////////////////////////////////////
            if (device.SupportsRouterCreateAllInputs == true)
            {
                // Each router option checkbox below is bound only when the template supports that
                // option, and its Enabled follows enable.
                routerCreateAllInputsCheckBox.DataBindings.Add("Checked", bs, "CreatesAllInputs",
                                                            true, DataSourceUpdateMode.OnPropertyChanged);
                routerCreateAllInputsCheckBox.Enabled = enable;
            }

            /////////////////////////////////////////////////////////
            // CREATE ALL OUTPUTS
            /////////////////////////////////////////////////////////
            if (device.SupportsRouterCreateAllOutputs == true)
            {
                routerCreateAllOutputsCheckBox.DataBindings.Add("Checked", bs, "CreatesAllOutputs",
                                                            true, DataSourceUpdateMode.OnPropertyChanged);
                routerCreateAllOutputsCheckBox.Enabled = enable;
            }

            if (device.SupportsRouterNonVolatileXpt == true)
            {
                routerNonVolatileXptCheckBox.DataBindings.Add("Checked", bs, "NonVolatile",
                                                            true, DataSourceUpdateMode.OnPropertyChanged);
                routerNonVolatileXptCheckBox.Enabled = enable;
            }

            //////////////////////////////////////////
            //    reentry (dynamics)
            //////////////
            if (device.HasDefaultReEntries == true)
            {
                // The default re-entry checkbox is offered only to templates that have default
                // re-entries.
                reentryCheckBox.DataBindings.Add("Checked", bs, "UseDefaultReEntries", true,
                                                 DataSourceUpdateMode.OnPropertyChanged);
                reentryCheckBox.Enabled = enable;
            }
        }

        /// <summary>
        /// Rebuilds the panel for the device in the given row. It resets every panel control, makes
        /// that device the data source of bs, and then chooses the template info by the list the
        /// grid currently shows. It passes enable as the opposite of the device's ReadOnly flag.
        /// With a null row or no list, the panel is left fully cleared and disabled.
        /// </summary>
        private void UpdateDeviceConfigurationPanel(DataGridViewRow row)
        {
            if (deviceConfigurationPanelControls != null)
            {
                foreach (Control c in deviceConfigurationPanelControls)
                {
                    // Bindings must be cleared before UpdateDevicePortBindings adds new ones,
                    // because adding a second binding for the same property of a control throws.
                    // For Mono: a cleared binding still writes the control's value to its source,
                    // so it is stopped first (the resets below wrote into the previous or next device).
                    foreach (Binding b in c.DataBindings) b.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                    c.DataBindings.Clear();

                    // The checkbox is unchecked only after its bindings were stopped and cleared,
                    // so the uncheck is not written into the device that was bound before.
                    if (c is CheckBox)
                    {
                        ((CheckBox)c).Checked = false;
                    }

                    c.Enabled = false;
                    // Disabled controls take the group box's back colour. UpdateDevicePortBindings
                    // sets Color.Empty again on each control it enables.
                    c.BackColor = CommGroupBox.BackColor;
                }
            }

            BindingList<PortDevice> bindingList = (BindingList<PortDevice>)portDeviceGridView.DataSource;

            if ((bindingList != null) && (row != null))
            {
                // The row index is used as the list index, so the grid must show the list in its
                // own order.
                PortDevice device = bindingList[row.Index];

                // bs gets the new device before any binding is added below, so every new binding
                // reads and writes this device and no longer the previous one.
                bs.DataSource = device;

                /////////////////////////////////////////////////////////////////////////////////
                // switchers tab inputs
                /////////////////////////////////////////////////////////////////////////////////
                if (portDeviceGridView.DataSource == PortDeviceList.swrPortDeviceList)
                {
                    // The type comes from the list the device sits in and is set before binding.
                    // The comm tab branch below relies on this stored type.
                    device.Type = PortDeviceType.SWITCHER;

                    if (device.deviceInfo != null)
                    {
                        ResourceDeviceTemplate.ResourceDeviceInfo info = (ResourceDeviceTemplate.ResourceDeviceInfo)device.deviceInfo;

                        // enable is true unless ReadOnly is true.
                        UpdateDevicePortBindings(info.Port, device.ReadOnly == true ? false : true);
                    }
                    else
                    {
                        // With no template info there is nothing to bind, so only the resets run
                        // and every control stays disabled.
                        ResetPortDropDownSelection();
                        ResetTextEntries();
                    }

                }
                /////////////////////////////////////////////////////////////////////////////////
                // routers tab inputs
                /////////////////////////////////////////////////////////////////////////////////
                else if (portDeviceGridView.DataSource == PortDeviceList.rtrPortDeviceList)
                {
                    device.Type = PortDeviceType.ROUTER;

                    if (device.deviceInfo != null)
                    {
                        ResourceDeviceTemplate.ResourceDeviceInfo info = (ResourceDeviceTemplate.ResourceDeviceInfo)device.deviceInfo;

                        UpdateDevicePortBindings(info.Port, device.ReadOnly == true ? false : true);
                    }
                    else
                    {
                        ResetPortDropDownSelection();
                        ResetTextEntries();
                    }
                }
                /////////////////////////////////////////////////////////////////////////////////
                // umd tab inputs
                /////////////////////////////////////////////////////////////////////////////////
                else if (portDeviceGridView.DataSource == PortDeviceList.umdPortDeviceList)
                {
                    // A UMD row is bound only once its protocol cell has a non-empty value and the
                    // device has template info. Otherwise the panel is just reset.
                    DataGridViewCell cell = row.Cells[PortProtocolColumn.Index];
                    PortDeviceType deviceType = PortDeviceType.UMD;

                    device.Type = deviceType;

                    if ((cell.Value != null) && (cell.Value.ToString() != "") && (device.deviceInfo != null))
                    {
                        StatusDeviceTemplate.StatusDeviceInfo info = (StatusDeviceTemplate.StatusDeviceInfo)device.deviceInfo;

                        if (info != null)
                        {
                            UpdateDevicePortBindings(info.Port, device.ReadOnly == true ? false : true);

                            // Shows this device's MVP address list in the list box while the port
                            // fields are bound.
                            mvpIPListBox.DataSource = device.MVPIPAddressList;

                            // When overrideShowPortConfigurationPanel is set, panel visibility is
                            // left as it is.
                            if (overrideShowPortConfigurationPanel == false)
                            {
                                // Devices whose legacy index equals TALLY_MAP_INPUTS_TAB show the
                                // MVP panel in place of the port panel. That panel is editable
                                // only when the device is not read-only.
                                if (info.LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB)
                                {
                                    MVPConfigurationPanel.Visible = true;
                                    portConfigurationPanel.Visible = false;

                                    if (device.ReadOnly == true)
                                    {
                                        MVPConfigurationPanel.Enabled = false;
                                    }
                                    else
                                    {
                                        MVPConfigurationPanel.Enabled = true;
                                    }
                                }
                                else
                                {
                                    MVPConfigurationPanel.Visible = false;
                                    portConfigurationPanel.Visible = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        ResetPortDropDownSelection();
                        ResetTextEntries();
                    }
                }
                /////////////////////////////////////////////////////////////////////////////////
                // comm tab inputs
                /////////////////////////////////////////////////////////////////////////////////
                else if (portDeviceGridView.DataSource == PortDeviceList.allPortDeviceList)
                {
                    // The comm tab lists all device kinds. It does not set Type; it casts
                    // deviceInfo to the template class that matches the Type stored earlier.
                    DataGridViewCell cell = row.Cells[PortTypeColumn.Index];

                    if ((cell.Value != null) && (cell.Value.ToString() != "") && (device.deviceInfo != null))
                    {
                        if ((device.Type == PortDeviceType.SWITCHER) || (device.Type == PortDeviceType.ROUTER))
                        {
                            ResourceDeviceTemplate.ResourceDeviceInfo info = (ResourceDeviceTemplate.ResourceDeviceInfo)device.deviceInfo;

                            UpdateDevicePortBindings(info.Port, device.ReadOnly == true ? false : true);
                        }
                        else if (device.Type == PortDeviceType.UMD)
                        {
                            StatusDeviceTemplate.StatusDeviceInfo info = (StatusDeviceTemplate.StatusDeviceInfo)device.deviceInfo;

                            UpdateDevicePortBindings(info.Port, device.ReadOnly == true ? false : true);

                            mvpIPListBox.DataSource = device.MVPIPAddressList;
                        }
                        else
                        {
                            // Devices of other types get only the primary COM port bound, without
                            // the text reset used in the other branches.
                            ResetPortDropDownSelection();

                            portPrimaryCOM.DataBindings.Add("Text", bs, "PrimaryCOMPort", true, DataSourceUpdateMode.OnPropertyChanged);

                            if (device.ReadOnly == true ? false : true)
                            {
                                portPrimaryCOM.Enabled = true;
                                portPrimaryCOM.BackColor = System.Drawing.Color.Empty;
                            }
                        }
                    }
                    else
                    {
                        ResetPortDropDownSelection();
                        ResetTextEntries();
                    }
                }
                else
                {
                    // A list not matched above falls back to binding just the primary COM port.
                    ResetPortDropDownSelection();

                    portPrimaryCOM.DataBindings.Add("Text", bs, "PrimaryCOMPort", true, DataSourceUpdateMode.OnPropertyChanged);

                    if (device.ReadOnly == true ? false : true)
                    {
                        portPrimaryCOM.Enabled = true;
                        portPrimaryCOM.BackColor = System.Drawing.Color.Empty;
                    }
                }
            }
        }

        #region Device Import/Format Button Code
        /// <summary>
        /// Validates the current row when the selection changes, but only when the grid has no more
        /// rows than its list has entries, not counting the new-row placeholder. Example: 3 entries
        /// with adding allowed give RowCount 4, and 4 - 1 = 3 ≤ 3 validates. During a removal, 2
        /// entries against RowCount 4 give 3 &gt; 2 and skip. A DataSource that is not an IList
        /// gives a null count, and the comparison is false.
        /// </summary>
        private void portDeviceGridView_SelectionChanged(object sender, EventArgs e)
        {
            // For Mono: removing a row, it unselects the row and moves the current cell off it after the row's
            // entry has left the list but before the row has left the grid (.NET moves the cell once the row is
            // gone); the current row is then one ahead of its entry and is not validated.
            if (portDeviceGridView.CurrentRow != null && portDeviceGridView.RowCount - (portDeviceGridView.AllowUserToAddRows ? 1 : 0) <= ((IList)portDeviceGridView.DataSource)?.Count)
            {
                portDeviceGridView_PassiveValidation(sender, portDeviceGridView.CurrentRow.Index);
            }
        }

        // For Mono: its grid begins the edit again on the typed key's character message, which comes while the
        // dialog of the edit's first begin runs; that second begin is refused, so one dialog opens per edit.
        bool portDeviceCellDialogShown = false;

        /// <summary>
        /// Opens a dialog for two columns before their cell edit starts. On router rows with one of
        /// two listed device IDs, the primary column asks for an optional area and stores it as
        /// name&amp;area. The level column opens the level editor for the router named in the row.
        /// The flag is set around each dialog, so a begin-edit raised while a dialog is open is
        /// cancelled.
        /// </summary>
        private void portDeviceGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (portDeviceCellDialogShown)
            {
                e.Cancel = true;
                return;
            }
            // The new-row placeholder has no list entry, so indexing the list with its row index
            // would fail. It is skipped.
            if (portDeviceGridView.Rows[e.RowIndex].IsNewRow == false)
            {
                PortDevice device = ((BindingList<PortDevice>)portDeviceGridView.DataSource)[e.RowIndex];
                PortDeviceType deviceType = device.GetPortDeviceType();

                if ((deviceType == PortDeviceType.ROUTER) && (e.ColumnIndex == portDeviceGridView.PrimaryColumnIndex) && (device.deviceInfo != null))
                {
                    ResourceDeviceTemplate.ResourceDeviceInfo info = (ResourceDeviceTemplate.ResourceDeviceInfo)device.deviceInfo;

                    if ((info.DeviceID == "GVG_ENCORE_RTR_COM") || (info.DeviceID == "GVG_ENCORE_RTR_IP"))
                    {
                        InputBox inputbox = new InputBox();
                        string name;
                        string area;
                        int index = -1;

                        // The value is split at its first "&". Example: "RTR1&North" gives index
                        // 4, name "RTR1" and area "North". "RTR1" gives index -1 and no area. "&X"
                        // gives index 0, which is not above 0, so the whole "&X" stays the name.
                        if ((portDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null) && (portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != ""))
                        {
                            index = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString().IndexOf("&");
                            name = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
                        }
                        else
                        {
                            name = "";
                        }

                        if (index > 0)
                        {
                            area = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString().Substring((index + 1));
                            name = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString().Substring(0, index);
                        }
                        else
                        {
                            area = "";

                            // An empty cell returns without any dialog, so the edit goes ahead as
                            // usual.
                            if (name == "")
                            {
                                return;
                            }
                        }

                        portDeviceCellDialogShown = true;
                        // The prompt is filled in with the current area, and whatever it returns
                        // replaces the area.
                        area = inputbox.Show("Router Area Name", "Enter area name for Encore router (optional):", area);
                        portDeviceCellDialogShown = false;

                        // An empty or null area stores the bare name and drops any earlier suffix.
                        // For example, clearing the area of "RTR1&North" leaves "RTR1".
                        if ((string.IsNullOrEmpty(area) == false))
                        {
                            portDeviceGridView[e.ColumnIndex, e.RowIndex].Value = name + "&" + area;
                        }
                        else
                        {
                            portDeviceGridView[e.ColumnIndex, e.RowIndex].Value = name;
                        }
                    }
                }

                // A level edit happens in the dialog, not in the cell.
                if (e.ColumnIndex == RouterLevelColumn.Index)
                {
                    // A row with no router name has no levels to edit, so no level editor opens.
                    if (portDeviceGridView[portDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value == null)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Finds the switcher or router entry by the row's primary name. With no entry,
                    // or an entry with no level names, nothing happens and the cell edit goes
                    // ahead.
                    TopologyObject xpt = Tables.GetSwitcherRouterEntry(portDeviceGridView[portDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString());

                    if ((xpt != null) && (String.IsNullOrEmpty(xpt.LevelNames) == false))
                    {
                        // This can occur when table grids are initialized / reloaded. Ensures nodes are initialized to empty strings / default values
                        xpt.InitLevelNodeNames();

                        // The cell is set to the entry's LevelNames before the dialog opens, after
                        // InitLevelNodeNames has run.
                        portDeviceGridView[e.ColumnIndex, e.RowIndex].Value = xpt.LevelNames;

                        // The level editor starts from the entry's current node names, and its
                        // LevelList becomes the new node names once it closes.
                        frmLevelEdit p = new frmLevelEdit(xpt.LevelNodeNames);

                        portDeviceCellDialogShown = true;
                        p.ShowDialog();
                        portDeviceCellDialogShown = false;

                        // Need to forcefully remove node name data
                        xpt.LevelNodeNames = null;
                        xpt.LevelNodeNames = p.LevelList;
                        p.Close();

                        // LevelNames is read again after the node names are replaced, so the cell
                        // shows the value after the edit.
                        portDeviceGridView[e.ColumnIndex, e.RowIndex].Value = xpt.LevelNames;
                        // Briefly selects and then deselects the cell to the right. This needs a
                        // column after the level column, or the indexer throws.
                        portDeviceGridView[e.ColumnIndex + 1, e.RowIndex].Selected = true;
                        portDeviceGridView[e.ColumnIndex + 1, e.RowIndex].Selected = false;
                        // For Mono: that leaves the cell in edit, and the keys went elsewhere after the dialog;
                        // the edit is not begun and the grid gets the keys back.
                        if (Type.GetType("Mono.Runtime") != null) { e.Cancel = true; portDeviceGridView.MonoFocusAfterDialog(); }
                    }
                }
            }
        }

        private void portDeviceGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            Utils.Breakpoint();

        }

        private void portDeviceGridView_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            Utils.Breakpoint();
        }

        private void portDeviceGridView_DataSourceChanged(object sender, EventArgs e)
        {
            frmTallySystemBreakpoint();
        }

        private void portDeviceGridView_CurrentCellChanged(object sender, EventArgs e)
        {
            frmTallySystemBreakpoint();
        }

        private void portDeviceGridView_DataBindingComplete(object sender, EventArgs e)
        {
            frmTallySystemBreakpoint();
        }

        /// <summary>
        /// Static, so it reads no form instance state. The grid event handlers that do nothing else
        /// only call this.
        /// </summary>
        public static void frmTallySystemBreakpoint()
        {
            Utils.Breakpoint();
        }

        /// <summary>
        /// Refreshes the panel for the current row only when the row is real and the grid has focus
        /// or the session validation form is open. Any other entry unbinds and disables the panel.
        /// UMD devices under the tally map inputs index end with the MVP panel shown. Every other
        /// path ends by showing the port panel, unless the override flag is set.
        /// </summary>
        private void portDeviceGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            frmTallySystemBreakpoint();

            if ((portDeviceGridView.Rows[e.RowIndex].IsNewRow == false) &&
                (portDeviceGridView.Focused == true || (sessionValidationForm != null && sessionValidationForm.IsFormOpen() == true)))
            {
                PortDevice device = ((BindingList<PortDevice>)portDeviceGridView.DataSource)[e.RowIndex];
                PortDeviceType deviceType = device.GetPortDeviceType();

                // The panel update works from CurrentRow, while the device above comes from
                // e.RowIndex. These match when the entered cell is on the current row.
                UpdateDeviceConfigurationPanel(portDeviceGridView.CurrentRow);

                if (deviceType == PortDeviceType.UMD)
                {
                    StatusDeviceTemplate.StatusDeviceInfo info = (StatusDeviceTemplate.StatusDeviceInfo)device.deviceInfo; 

                    if (info != null)
                    {
                        mvpIPListBox.DataSource = device.MVPIPAddressList;

                        if ((overrideShowPortConfigurationPanel == false) && (info.LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB))
                        {
                            MVPConfigurationPanel.Visible = true;
                            portConfigurationPanel.Visible = false;
                            // Runs the MVP list logic and returns early, which skips the block at
                            // the end that would hide the MVP panel again.
                            portDeviceConfigPanel_MVPList_CellChangeLogic();
                            return;
                        }
                    }
                }
            }
            else if (deviceConfigurationPanelControls != null)
            {
                // Unlike the panel update, this path leaves each checkbox's Checked value as it
                // was after stopping and clearing its bindings.
                foreach (Control c in deviceConfigurationPanelControls)
                {
                    foreach (Binding b in c.DataBindings) b.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                    c.DataBindings.Clear();
                    c.Enabled = false;
                    c.BackColor = CommGroupBox.BackColor;
                }
            }

            // Reached on every path except the early MVP return, so the port panel is the default
            // view.
            if (overrideShowPortConfigurationPanel == false)
            {
                MVPConfigurationPanel.Visible = false;
                portConfigurationPanel.Visible = true;
            }
        }

        private void portDeviceGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            frmTallySystemBreakpoint();

            // Combo box and checkbox cells are committed as soon as they turn dirty, so
            // CellValueChanged fires at once instead of when the cell is left.
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell || ((DynamicTableGridView)sender).CurrentCell is DataGridViewCheckBoxCell)
            {
                portDeviceGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
        #endregion

        #region UMD Grid Code
        /// <summary>
        /// Handles a drop of tree nodes onto a UMD row. The target cell comes from a hit test at
        /// the current mouse position, converted to grid coordinates. One node dropped on the style
        /// description column is added straight to the row's expression. Several nodes open a menu
        /// where the user picks the action, and the row is then validated again. Read-only rows
        /// only get a warning.
        /// </summary>
        private void UMDGridView_DragDrop(object sender, DragEventArgs e)
        {
            Point point = UMDGridView.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hti = UMDGridView.HitTest(point.X, point.Y);

            // Reads the payload under its first format, without conversion, and expects a list of
            // tree nodes there.
            if ((hti.Type == DataGridViewHitTestType.Cell) && e.Data.GetDataPresent(e.Data.GetFormats()[0], false))
            {
                // get the selected nodes from the drageventargs
                List<TreeNode> indexList = (List<TreeNode>)e.Data.GetData(e.Data.GetFormats()[0]);

                DragDropObject reference = BuildDragDropRequest(indexList);

                if (reference != null)
                {
                    // ReadOnly is checked on the grid's list entry, while the steps below change
                    // Tables.umdDeviceList at the same row index. The two must therefore be in the
                    // same order.
                    if (((ITableEntry)((IList)((DataGridView)sender).DataSource)[hti.RowIndex]).ReadOnly == false)
                    {
                        if (hti.ColumnIndex == UMDStyleDescColumn.Index)
                        {
                            // do our parsing if we only have one node trying to be dropped
                            if (reference.ObjectCount == 1)
                            {
                                NodeName.NodeNameStruct objectNodeName = NodeName.Read(indexList[0].Name);
                                StatusDeviceControlExpression defaultExpression = Tables.GetDefaultUMDExpression(reference.Reference[0].type);

                                // Refuses the drop when there is no default expression for the
                                // dragged object's type and the row has no control style of its
                                // own.
                                if ((defaultExpression == null) && (String.IsNullOrEmpty(Tables.umdDeviceList[hti.RowIndex].ControlStyleName)))
                                {
                                    MessageBox.Show("Unable to associate UMD with dragged object because no control expression was selected or no control expression with Default field set was found", "Set UMD Expression Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    return;
                                }

                                String currentExpr = Tables.umdDeviceList[hti.RowIndex].GetMonitorControl().ControlStyleName;

                                // Switches the style to the default expression when the current
                                // style is empty or names a tally map. Example: with default "X",
                                // a style of "" or "Tally Map 2" becomes "X", while "Custom" is
                                // kept.
                                if ((defaultExpression != null) &&
                                    (((string.IsNullOrEmpty(currentExpr)) && (currentExpr != defaultExpression.Name)) ||
                                    ((currentExpr != null) && (currentExpr.Contains("Tally Map")))))
                                {
                                    Tables.umdDeviceList[hti.RowIndex].GetMonitorControl().ControlStyleName = defaultExpression.Name;
                                }

                                // Adds the dragged object, with its source, as a parameter and
                                // rebuilds the raw expression. It then refreshes the grid, sends
                                // the row to the TSI configuration and marks the session modified.
                                Tables.umdDeviceList[hti.RowIndex].GetMonitorControl().AddParameter(reference.Reference[0], objectNodeName.source);
                                Tables.umdDeviceList[hti.RowIndex].UpdateRawExpression();

                                UMDGridView.Refresh();

                                UpdateTSIConfiguration(Tables.umdDeviceList[hti.RowIndex]);

                                SetModifiedSession(true, false);
                            }
                            else // create drag drop menu and let the user choose the desired action
                            {
                                // The drop data is kept in dragDropNodes for the menu's handlers,
                                // which act on it once the user picks an item.
                                dragDropNodes = new DragDropNodes(Tables.umdDeviceList, indexList, hti.RowIndex);
                                dropTargetMenu.Show(e.X, e.Y);
                            }
                        }

                        // perform a quick check to see if the added node changes our datagridview validity
                        UMDGridView_PassiveValidation(sender, hti.RowIndex);
                    }
                    else
                    {
                        MessageBox.Show("Cannot assign/drop object(s) into a row that is read-only", "Cannot Assign/Drop Object(s)", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        private void UMDGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only runs passive validation and never cancels the edit, so the user can always
            // leave the cell.
            UMDGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// A double click on the style description cell of a row that has a control style opens the
        /// parameter manager. It starts from the row's level parameters and the style's expression
        /// from the filtered table. Only a Yes result commits the change: it copies the
        /// description, rebuilds the raw expression, validates the row and marks the session
        /// modified.
        /// </summary>
        private void UMDGridView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Point point = UMDGridView.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo hti = UMDGridView.HitTest(point.X, point.Y);

            if ((hti.ColumnIndex >= 0) && (hti.RowIndex >= 0))
            {
                if ((hti.ColumnIndex == UMDStyleDescColumn.Index) && (UMDGridView[UMDControlStyleColumn.Index, hti.RowIndex].Value != null))
                {
                    DescriptiveExpression desc = Tables.umdDeviceList[hti.RowIndex].GetExpressionLevelParameters();
                    ControlExpression controlExpr;

                    if (UMDGridView[UMDControlStyleColumn.Index, hti.RowIndex].Value == null)
                    {
                        controlExpr = Tables.GetUMDControlExpressionFromFilteredTable("");
                    }
                    else
                    {
                        controlExpr = Tables.GetUMDControlExpressionFromFilteredTable(UMDGridView[UMDControlStyleColumn.Index, hti.RowIndex].Value.ToString());
                    }


                    // The row's ReadOnly flag goes to the manager, which gets the row's read-only
                    // state.
                    frmDEParameterMgr expMgr = new frmDEParameterMgr(((UMDDevice)((IList)UMDGridView.DataSource)[hti.RowIndex]).ReadOnly);

                    expMgr.SetDescriptiveExpression(controlExpr, desc);

                    if (expMgr.ShowDialog() == DialogResult.Yes)
                    {
                        // The same list element is used both as the monitor control and as the raw
                        // expression.
                        IList umdList = (IList)((DynamicTableGridView)sender).DataSource;
                        IMonitorControl umd = (IMonitorControl)umdList[hti.RowIndex];
                        IRawExpression row = (IRawExpression)umdList[hti.RowIndex];

                        if (controlExpr != null)
                        {
                            // The description is copied only when the lookup found an expression,
                            // so a failed lookup keeps the old description.
                            umd.ControlDescription = controlExpr.Description;
                        }

                        row.UpdateRawExpression();

                        UMDGridView_PassiveValidation(sender, hti.RowIndex);
                        SetModifiedSession(true, false);
                    }
                }
            }
        }

        /// <summary>
        /// After a UMD row is deleted, its entry is removed from the output overlay of each tally
        /// map and from the TSI configuration. The last-deleted record is then cleared so a later
        /// remove event does not handle it again.
        /// </summary>
        private void UMDGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (UMDGridView.LastRowDeleted != null)
            {
                UMDDevice umdLine = (UMDDevice)UMDGridView.LastRowDeleted;

                foreach (TallyMap tmap in Tables.tallyMapList)
                {
                    tmap.GetTallyMapControl().GetOutputAxisOverlay().RemoveItem(umdLine);
                }

                RemoveTSIConfiguration(umdLine);

                UMDGridView.ClearLastDeletedRow();
            }
        }
        #endregion

        #region TSI List Code
        private void TSIGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            frmTallySystemBreakpoint();
            // Same immediate commit for combo box and checkbox cells as in the port device grid.
            if ((((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell) || (((DynamicTableGridView)sender).CurrentCell is DataGridViewCheckBoxCell))
            {
                TSIGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void TSIGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            TSIGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// A name change on the last row counted in nameKeyHashTable makes that TSI active and not
        /// backup. For example, with 3 names, editing row 2 does this. A name change also marks the
        /// session modified with its second flag set, updates the Redis session status and
        /// refreshes the TSI names in the tree. Every change to a real row is then validated and
        /// marks the session modified.
        /// </summary>
        private void TSIGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            frmTallySystemBreakpoint();
            if (e.RowIndex >= 0)
            {
                if (e.ColumnIndex == TSIGridView.PrimaryColumnIndex)
                {
                    if (e.RowIndex == (TSIGridView.nameKeyHashTable.Count - 1))
                    {
                        TSIGridView[ActiveTSIColumn.Index, e.RowIndex].Value = true;
                        TSIGridView[BackupTSIColumn.Index, e.RowIndex].Value = false;
                    }

                    SetModifiedSession(true, true);
                    Utils.WriteDebugOutput17(Utils.__FUNCTION__("TSIGridView_CellValueChanged") + " " + Utils.__LINE__(10405) + " calling UpdateSessionRedisStatus ",true);
                    UpdateSessionRedisStatus(this);

                    UpdateTreeListTSINames();
                }

                TSIGridView_PassiveValidation(sender, e.RowIndex);
                SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// Unhooks the connect-failed handler before stopping discovery. Removing a newly made
        /// delegate for the same method and target drops the earlier subscription, because
        /// delegates with the same method and target are equal.
        /// </summary>
        private void TSIGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (TSIGridView.LastRowDeleted != null)
            {
                TSISystem tsi = (TSISystem)TSIGridView.LastRowDeleted;

                tsi.OnConnectFailed -= new TallyConsoleApplication.Communication.ConnectEventHandler(tsi_OnConnectFailed);
                tsi.StopTSIDiscoveryProcess();
            }
        }
        #endregion

        #region Global Expression Grid Code
        /// <summary>
        /// Sends a blank expression that carries the deleted row's name to the TSI configuration,
        /// then clears the last-deleted record so a later remove event does not send it again.
        /// </summary>
        private void globExpGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (globExpGridView.LastRowDeleted != null)
            {
                GlobalExpression exp = (GlobalExpression)globExpGridView.LastRowDeleted;
                GlobalExpression blankRowExpression = new GlobalExpression();

                blankRowExpression.Name = exp.Name;

                // send a blank expression to update the global expression lookup table to delete the global expression
                UpdateTSIConfiguration(blankRowExpression);

                globExpGridView.ClearLastDeletedRow();
            }
        }

        private void globExpGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            GlobalExpGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// For a name change, refreshes the tree and validates a non-empty name. If it is valid, it
        /// sends a blank expression under the old name and then the renamed expression; the old
        /// value is cleared either way. Example: renaming "A" to "B" validly removes "A" and sends
        /// "B". If "B" is invalid, neither is sent and the "A" entry stays. A subroutine change is
        /// sent only if valid. Every change then runs the cell change logic and marks the session
        /// modified.
        /// </summary>
        private void globExpGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            ValidationResult expressionValidation = null;

            if (e.RowIndex >= 0)
            {
                GlobalExpression expr = (GlobalExpression)((IList)globExpGridView.DataSource)[e.RowIndex];

                if (e.ColumnIndex == globExpGridView.PrimaryColumnIndex)
                {
                    UpdateTreeListExtendedGlobalExpressions();
                    if ((globExpGridView[e.ColumnIndex, e.RowIndex].Value != null) && (globExpGridView[e.ColumnIndex, e.RowIndex].Value.ToString() != ""))
                    {
                        expressionValidation = GlobalExpGridView_PassiveValidation(sender, e.RowIndex);

                        // we've renamed the expression, delete the original name
                        if ((globExpGridView.OriginalValue != null) && globExpGridView.OriginalValue.ToString() != "")
                        {
                            if (expressionValidation.IsValid == true)
                            {
                                GlobalExpression blankRowExpression = new GlobalExpression();

                                blankRowExpression.Name = globExpGridView.OriginalValue.ToString();

                                UpdateTSIConfiguration(blankRowExpression);
                            }
                            globExpGridView.ClearOriginalValue();
                        }


                        // update GlobalExpLookup table
                        if (expressionValidation.IsValid == true)
                        {
                            UpdateTSIConfiguration(((GlobalExpression)((IList)globExpGridView.DataSource)[e.RowIndex]));
                        }
                    }
                }
                else if (e.ColumnIndex == SubroutineExpressionColumn.Index)
                {
                    expressionValidation = GlobalExpGridView_PassiveValidation(sender, e.RowIndex);

                    if (expressionValidation.IsValid == true)
                    {
                        UpdateTSIConfiguration(((GlobalExpression)((IList)globExpGridView.DataSource)[e.RowIndex]));
                    }
                }

                GlobalExpGridView_CellChangeLogic(expr, e.RowIndex);

                // Validation that has not run yet runs here. This covers other columns and a name
                // cell that was emptied.
                if (expressionValidation == null)
                {
                    GlobalExpGridView_PassiveValidation(sender, e.RowIndex);
                }

                SetModifiedSession(true, false);
            }
        }

        private void expressionCellKeyPress(object sender, KeyPressEventArgs e)
        {
        }
        #endregion

        #region Output Ctrl Exp Grid Code
        /// <summary>
        /// Only runs passive validation for the row and never cancels the edit.
        /// </summary>
        private void outCtrlGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            OutputCtrlExpGridView_PassiveValidation(sender, e.RowIndex);
        }
        #endregion
    }
}
