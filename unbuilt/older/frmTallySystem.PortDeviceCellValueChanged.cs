/*
 * Keeps the form's shared tables, trees and dynamic grid columns consistent after a cell in the
 * port device grid is edited. The handler branches on the edited column: name, protocol, port
 * type, router level, parallel port or parallel address. The name branch renames or creates
 * switcher/router topology entries and GPI output units. The port type branch moves parallel
 * interface devices between the static interface tables and carries their outputs or panel LEDs
 * along. For any row index of zero or more, common steps then run after the branch: virtual GPI
 * sizing, GPI input tree refresh, creation of a missing topology entry, UMD index assignment,
 * passive validation, and marking the session modified. Two helpers clear the port settings combo
 * boxes and text boxes.
 */
namespace TallyConsoleApplication
{
  public partial class frmTallySystem
  {
    /// <summary>
    /// Recomputes parallel interface addresses for one table at a time, in that table's current
    /// sort order; used after name and address edits.
    /// </summary>
    public ParallelInterfaceAddressMap parallelAddressMap;

    private MultiselectTreeView GPIInputTree;
    private DynamicTableGridView signalGridView;
    private DynamicTableGridView portDeviceGridView;
    /// <summary>
    /// The handler reads this grid's OriginalValue near its end to decide whether a switcher/router
    /// topology entry may be created automatically.
    /// </summary>
    public DynamicTableGridView currentGridView;

    private System.Windows.Forms.ComboBox portParity;
    private System.Windows.Forms.ComboBox portStopBits;
    private System.Windows.Forms.ComboBox portDataBits;
    private System.Windows.Forms.ComboBox portBaud;
    private System.Windows.Forms.ComboBox portPrimaryCOM;
    private System.Windows.Forms.ComboBox portSecondaryCOM;
    private System.Windows.Forms.CheckBox overridePort2Box;
    private System.Windows.Forms.CheckBox overridePort1Box;
    private System.Windows.Forms.TextBox portPortNum2;
    private System.Windows.Forms.TextBox portPortNum1;
    private System.Windows.Forms.TextBox portIP2;
    private System.Windows.Forms.TextBox portIP1;
    private System.Windows.Forms.TextBox portDeviceAddress;
    private DynamicTableGridView sourceGridView;
    private System.Windows.Forms.TextBox Password_textBox;
    private System.Windows.Forms.TextBox UserName_textBox;
    private System.Windows.Forms.TextBox DeviceUrl_textbox;

    /// <summary>
    /// Passed to each temporary Session that assigns a unique id char to a newly created interface
    /// device.
    /// </summary>
    static public frmTallySystem mainFormControl;

    private System.Windows.Forms.DataGridViewComboBoxColumn PortTypeColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn RouterLevelColumn;
    private System.Windows.Forms.DataGridViewComboBoxColumn PortProtocolColumn;
    private System.Windows.Forms.DataGridViewComboBoxColumn ParallelPortColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn ParallelAddressColumn;

    /// <summary>
    /// Key tables that must be renamed in step whenever a switcher/router or GPI output unit
    /// changes its name.
    /// </summary>
    public PrimaryKeyTables uniqueIDPKTables;

    /// <summary>
    /// Refreshed after any change that adds, renames or reconfigures a switcher or router.
    /// </summary>
    static public AvailableResourceDevices availableResourceDevices = new AvailableResourceDevices();

    /// <summary>
    /// Handles a committed cell change in the port device grid; e.RowIndex selects the PortDevice
    /// in the bound list and e.ColumnIndex selects the branch.
    /// </summary>
    private void portDeviceGridView_CellValueChanged(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
    {
      frmTallySystemBreakpoint();

      // The cast runs before the row check, so a data source that is not a BindingList<PortDevice>
      // throws an InvalidCastException even for header edits.
      var bList = (System.ComponentModel.BindingList<PortDevice>)(portDeviceGridView.DataSource);
      // A negative row index comes from a header cell; there is no PortDevice to update.
      if (e.RowIndex < 0) return;

      PortDevice currentPortDevice = bList[e.RowIndex];

      // The primary column holds the port name, so this branch handles renames and the first
      // naming of a new row.
      if (e.ColumnIndex == portDeviceGridView.PrimaryColumnIndex)
      {
        // Names feed the parallel address map, so tree names are updated first and then addresses
        // are recomputed for each interface table.
        UpdateTreeListPortNames(bList);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4212List, Tables.interfaceDevice4212List.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.LCPDeviceList, Tables.LCPDeviceList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceVGPIList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceEmberPlusList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceGrassValleyLDKList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusRtuList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceModbusAsciiList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceSmpte2110List.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceFutureList, Tables.interfaceDeviceFutureList.CurrentSortOrder);

        // Repaint so the recomputed addresses and names show in the grid.
        portDeviceGridView.Refresh();

        // OriginalValue is the cell text before editing; null or empty means the name was typed
        // into a new row.
        object originalValue = portDeviceGridView.OriginalValue;
        if (portDeviceGridView.DataSource == PortDeviceList.swrPortDeviceList || portDeviceGridView.DataSource == PortDeviceList.rtrPortDeviceList)
        {
          // If the original value is not null and it has a length, we renamed a row
          if (originalValue != null && originalValue.ToString() != "")
          {
            // Dynamic columns in the signal and source grids are keyed by port name, so both are
            // renamed from the old name to the new cell text.
            signalGridView.RenameDynamicColumn(originalValue.ToString(), portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
            sourceGridView.RenameDynamicColumn(originalValue.ToString(), portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
            // The local originalValue keeps the old name for the steps below. Clearing the grid's
            // copy can also satisfy the OriginalValue check near the end of the handler when
            // currentGridView is this grid.
            portDeviceGridView.ClearOriginalValue();
            // The topology entry is found by its old name. Rename reads existingEntry.Name before
            // the next line overwrites it; reversing the two lines would pass the new name as the
            // old one.
            TopologyObject existingEntry = Tables.GetSwitcherRouterEntry(originalValue.ToString());
            if (existingEntry != null)
            {
              uniqueIDPKTables.Rename(uniqueIDPKTables.switcherRouterDevices, existingEntry.Name, portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
              existingEntry.Name = existingEntry.PortName = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
            }
          }
          else // new row
          {
            // A new row takes its type from whichever list is bound: the switcher list gives
            // SWITCHER, and anything else reaching here gives ROUTER.
            if (portDeviceGridView.DataSource == PortDeviceList.swrPortDeviceList)
              bList[e.RowIndex].Type = PortDeviceType.SWITCHER;
            else
              bList[e.RowIndex].Type = PortDeviceType.ROUTER;
            // A new topology entry uses the new cell text as both PortName and Name. ApplyFilter
            // runs afterwards so the filtered switcher/router view includes it.
            TopologyObject newEntry = new TopologyObject();
            newEntry.PortName = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
            newEntry.Name = newEntry.PortName;
            Tables.Add(Tables.switcherRouterDeviceList, newEntry);
            Tables.switcherRouterDeviceList.ApplyFilter();
          }
          // Runs after both a rename and a new row, so availability reflects the current set of
          // switchers and routers.
          availableResourceDevices.UpdateAvailabilityList();
        }
        else if (portDeviceGridView.DataSource == PortDeviceList.umdPortDeviceList)
        {
          // UMD and LCP lists need only the port type set; they have no linked topology or GPI
          // entries.
          bList[e.RowIndex].Type = PortDeviceType.UMD;
        }
        else if (portDeviceGridView.DataSource == PortDeviceList.lcpPortDeviceList)
        {
          bList[e.RowIndex].Type = PortDeviceType.LCP;
        }
        else if (portDeviceGridView.DataSource == PortDeviceList.gpiPortDeviceList)
        {
          // Only a rename (non-empty old name) of a virtual GPI port moves its GPI output unit.
          // Other GPI edits just refresh the trees.
          if (originalValue != null && originalValue.ToString() != "")
          {
            if (bList[e.RowIndex].Type == PortDeviceType.VIRTUAL_GPI_TCPIP || 
              bList[e.RowIndex].Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
            {
              if (portDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null) // can be null when using return from the load menu
              {
                // The output unit is still stored under the old name. It is repointed at this
                // port, given the new name, and its key is renamed from old to new.
                GPIOutputUnit gpiOutput = Tables.GetGPIOutputUnit(originalValue.ToString());
                if (gpiOutput != null)
                {
                  gpiOutput.InterfaceUnit.Port = bList[e.RowIndex];
                  gpiOutput.InterfaceUnit.Name = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
                  uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, originalValue.ToString(), portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                }
              }
            }
          }
          // Both GPI trees are rebuilt for any name edit in the GPI list, whether or not a unit
          // was renamed.
          UpdateTreeListGPIOutputUnits();
          UpdateTreeListGPIInputUnits();
        }
        // Runs after every name edit, whichever list is bound.
        UpdateResourceInOutTree();
      }
      else if (e.ColumnIndex == PortProtocolColumn.Index)
      {
        // A protocol change resets the port's communication parameters to that protocol's
        // defaults. The configuration panel is then redrawn from the current row so it shows the
        // reset values.
        currentPortDevice.SetDefaultCommParameters(currentPortDevice);
        UpdateDeviceConfigurationPanel(portDeviceGridView.CurrentRow);

        // If we changed router or switcher protocol we need a new dynamic columns
        if (currentPortDevice.Device != null)
        {
          // Only when the linked device is a switcher or router do the dynamic columns in both
          // grids, the resource item names and the availability list depend on the protocol.
          if (currentPortDevice.Device.Type == PortDeviceType.SWITCHER || currentPortDevice.Device.Type == PortDeviceType.ROUTER)
          {
            UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
            UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
            UpdateAllResourceItemNames();
            availableResourceDevices.UpdateAvailabilityList();
          }
        }

        portDeviceGridView_CellChangeLogic(currentPortDevice, portDeviceGridView.CurrentCell.RowIndex);
      }
      else if (e.ColumnIndex == PortTypeColumn.Index)
      {
        // Holds the outputs or panel LEDs of a device being moved, so they can be attached to the
        // device created in the target table.
        System.Collections.IList list;
        // These tables are scanned for devices bound to the edited port. Each holds
        // ParallelInterfaceDevice entries and is accessed through IList. The virtual GPI list is
        // not in this array.
        object[] parallelTables = new object[] { Tables.interfaceDevice4211List, Tables.interfaceDevice4212List, Tables.interfaceDeviceRCPList,
          Tables.LCPDeviceList, Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceGrassValleyLDKList,
          Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceSmpte2110List,
          Tables.interfaceDeviceFutureList };
        // Set when any scanned device uses this port. It stops the GPI output unit search below.
        bool lookForAdditionalVGPIDevices = false;
        for (int parallelTable = 0; parallelTable < parallelTables.Length; parallelTable++)
        {
          var table = parallelTables[parallelTable];
          // Count is read again on each pass because entries are removed inside the loop. After a
          // removal, j-- revisits the same index: removing the entry at j=2 shifts entry 3 to
          // index 2, and j-- followed by j++ checks index 2 again.
          for (int j = 0; j < ((System.Collections.IList)table).Count; j++)
          {
            ParallelInterfaceDevice pDevice = ((ParallelInterfaceDevice)((System.Collections.IList)table)[j]);
            // Reference comparison with the edited port. A device whose port type no longer
            // matches the table it sits in is moved to the table for that type.
            if (pDevice.Port == currentPortDevice)
            {
              if (pDevice.Port.Type == PortDeviceType.PARALLEL_4211 && table != Tables.interfaceDevice4211List)
              {
                // An existing 4211 device with the same name is reused; otherwise a new one is
                // created on the same port and added.
                ParallelInterfaceDevice device = Tables.Get4211InterfaceDevice(pDevice.Name);
                if (device == null)
                {
                  device = new Parallel4211Device();
                  device.Name = pDevice.Name;
                  device.Port = pDevice.Port;
                  // The Session is built only to call SetUniqueIdChar. The device is passed by ref
                  // and then added to the table.
                  Session tempSession = new Session(mainFormControl);
                  tempSession.SetUniqueIdChar(ref device);
                  Tables.Add(Tables.interfaceDevice4211List, device);
                }

                // preserve the user defined output
                list = null;
                // Outputs must be captured before the old device is removed. An RCP source keeps
                // its LEDs on the control panel of the same name; other sources keep outputs on
                // the GPI output unit of the same name. If neither lookup succeeds, list stays
                // null.
                if (table == Tables.interfaceDeviceRCPList)
                {
                  CPanel cp = Tables.GetControlPanel(pDevice.Name);
                  if (cp != null)
                    list = cp.PanelLEDs;
                }
                else
                {
                  GPIOutputUnit gpi = Tables.GetGPIOutputUnit(pDevice.Name);
                  if (gpi != null)
                    list = gpi.GPIOutput;
                }
                // The old device is detached from the port and dropped from its table; j-- keeps
                // the scan on the entry that shifted into this index.
                pDevice.Port = null;
                Tables.Remove(table, pDevice);
                j--;

                //Based on the type, we need to also update other GPI grids
                UpdateTreeListInterfaceDeviceNames();
                // The target unit is looked up by the device name after the tree names are
                // updated. The old and new devices share that name.
                GPIOutputUnit toGpi = Tables.GetGPIOutputUnit(pDevice.Name);
                // With no captured outputs, only Utils.Breakpoint runs and nothing is copied.
                if (list == null)
                  Utils.Breakpoint();
                else if (table == Tables.interfaceDeviceRCPList)
                {
                  // Each control panel LED becomes a new GPIOutput with the same Name, Address,
                  // Size and TallyArea, owned by the target unit.
                  foreach (StatusIndicatorOutputs cpLed in list)
                  {
                    GPIOutput newOutput = new GPIOutput();
                    newOutput.Name = cpLed.Name;
                    newOutput.GPIOutputUnit = toGpi;
                    newOutput.Address = cpLed.Address;
                    newOutput.Size = cpLed.Size;
                    newOutput.TallyArea = cpLed.TallyArea;
                    toGpi.GPIOutput.Add(newOutput);
                  }
                }
                else
                {
                  // GPI outputs are not copied; the same GPIOutput objects are appended to the
                  // target unit.
                  foreach (GPIOutput gpiOut in list)
                  {
                    toGpi.GPIOutput.Add(gpiOut);
                  }
                }
              }
              else if (pDevice.Port.Type == PortDeviceType.PARALLEL_4212 && table != Tables.interfaceDevice4212List)
              {
                // Moving to the 4212 table works like the 4211 case above. Here the captured list
                // is read without null checks, so a missing control panel or output unit of that
                // name throws a NullReferenceException.
                ParallelInterfaceDevice device = Tables.Get4212InterfaceDevice(pDevice.Name);
                if (device == null)
                {
                  device = new Parallel4212Device();
                  device.Name = pDevice.Name;
                  device.Port = pDevice.Port;
                  // A new 4212 device is non-TCP. One created from a 4211 entry becomes subtype
                  // "TXI-48" with size "48".
                  device.IsTCP = false;
                  if (table == Tables.interfaceDevice4211List)
                  {
                    device.ParallelSubType = "TXI-48";
                    device.Size = 48.ToString();
                  }
                  else if (table == Tables.interfaceDeviceVGPIList)
                  {
                    // A device coming from the virtual GPI list keeps its parallel IP address.
                    device.ParallelIPAddress = pDevice.ParallelIPAddress;
                  }
                  Session tempSession = new Session(mainFormControl);
                  tempSession.SetUniqueIdChar(ref device);
                  Tables.Add(Tables.interfaceDevice4212List, device);
                }

                // preserve the user defined output
                if (table == Tables.interfaceDeviceRCPList)
                  list = Tables.GetControlPanel(pDevice.Name).PanelLEDs;
                else
                  list = Tables.GetGPIOutputUnit(pDevice.Name).GPIOutput;
                pDevice.Port = null;
                Tables.Remove(table, pDevice);
                j--;

                UpdateTreeListInterfaceDeviceNames();
                // Same output transfer as the 4211 case: LEDs are converted to GPIOutput objects,
                // and GPI outputs are appended as they are.
                GPIOutputUnit toGpi = Tables.GetGPIOutputUnit(pDevice.Name);
                if (table == Tables.interfaceDeviceRCPList)
                {
                  foreach (StatusIndicatorOutputs cpLed in list)
                  {
                    GPIOutput newOutput = new GPIOutput();
                    newOutput.Name = cpLed.Name;
                    newOutput.GPIOutputUnit = toGpi;
                    newOutput.Address = cpLed.Address;
                    newOutput.Size = cpLed.Size;
                    newOutput.TallyArea = cpLed.TallyArea;
                    toGpi.GPIOutput.Add(newOutput);
                  }
                }
                else
                {
                  foreach (GPIOutput gpiOut in list)
                  {
                    toGpi.GPIOutput.Add(gpiOut);
                  }
                }
              }
              else if (pDevice.Port.Type == PortDeviceType.RCP && table != Tables.interfaceDeviceRCPList)
              {
                // Moving to the RCP table reverses the transfer. Outputs are read from the GPI
                // output unit of the same name and rebuilt as LEDs on the control panel of that
                // name.
                ParallelInterfaceDevice device = Tables.GetRCPInterfaceDevice(pDevice.Name);
                if (device == null)
                {
                  device = new RCPDevice();
                  device.Name = pDevice.Name;
                  device.Port = pDevice.Port;
                  Session tempSession = new Session(mainFormControl);
                  tempSession.SetUniqueIdChar(ref device);
                  Tables.Add(Tables.interfaceDeviceRCPList, device);
                }

                // preserve the user defined output
                list = Tables.GetGPIOutputUnit(pDevice.Name).GPIOutput;
                pDevice.Port = null;
                Tables.Remove(table, pDevice);
                j--;

                UpdateTreeListInterfaceDeviceNames();
                CPanel cp2 = Tables.GetControlPanel(pDevice.Name);
                foreach (StatusIndicatorOutputs gpiOut in list)
                {
                  // Each output becomes a new CPanelLED with the same Name, Address, Size and
                  // TallyArea, owned by the panel.
                  CPanelLED cpLed = new CPanelLED();
                  cpLed.Name = gpiOut.Name;
                  cpLed.ControlPanel = cp2;
                  cpLed.Address = gpiOut.Address;
                  cpLed.Size = gpiOut.Size;
                  cpLed.TallyArea = gpiOut.TallyArea;
                  cp2.PanelLEDs.Add(cpLed);
                }
              }
              else if (pDevice.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || pDevice.Port.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
              {
                // For a virtual GPI port, a device already in the virtual GPI list stays put. Any
                // other device is removed, and its outputs go to the GPI output unit named after
                // the port, not after the device.
                if (table != Tables.interfaceDeviceVGPIList)
                {
                  // preserve the user defined output
                  if (table == Tables.interfaceDeviceRCPList)
                    list = Tables.GetControlPanel(pDevice.Name).PanelLEDs;
                  else
                    list = Tables.GetGPIOutputUnit(pDevice.Name).GPIOutput;
                  pDevice.Port = null;
                  Tables.Remove(table, pDevice);
                  j--;

                  UpdateTreeListInterfaceDeviceNames();
                  // Looked up by the port's name after the tree names are updated.
                  GPIOutputUnit newGPI = Tables.GetGPIOutputUnit(currentPortDevice.Name);
                  if (table == Tables.interfaceDeviceRCPList)
                  {
                    foreach (StatusIndicatorOutputs cpLed in list)
                    {
                      GPIOutput newOutput = new GPIOutput();
                      newOutput.Name = cpLed.Name;
                      newOutput.GPIOutputUnit = newGPI;
                      newOutput.Address = cpLed.Address;
                      newOutput.Size = cpLed.Size;
                      newOutput.TallyArea = cpLed.TallyArea;
                      newGPI.GPIOutput.Add(newOutput);
                    }
                  }
                  else
                  {
                    foreach (GPIOutput gpiOut in list)
                    {
                      newGPI.GPIOutput.Add(gpiOut);
                      // When the receiving unit's interface is a virtual GPI, the output just
                      // appended has SendVirtualOutput turned off.
                      if (newGPI.InterfaceUnit.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI)
                        newGPI.GPIOutput[newGPI.GPIOutput.Count - 1].SendVirtualOutput = false;
                    }
                  }
                }
              }

              // Set for every device found on this port, including one already in its matching
              // table.
              lookForAdditionalVGPIDevices = true;   // we must search other devices and create new ones if there were set to use this port in "VGPI" mode
            }
          }
        }

        if (lookForAdditionalVGPIDevices == false)  // don't repeat if we found at least one device already that requires the dual port type switch
        {
          // Fallback used when no scanned table held a device on this port. It finds a GPI output
          // unit whose virtual GPI interface uses this port.
          for (int i = 0; i < Tables.gpiOutList.Count; i++)
          {
            GPIOutputUnit currentGPIDevice = Tables.gpiOutList[i];
            if (currentGPIDevice.InterfaceUnit != null && currentGPIDevice.InterfaceUnit.Port == currentPortDevice && currentGPIDevice.InterfaceUnit.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI)
            {
              ParallelInterfaceDevice device;
              // A device of the port's new type is created and added to the matching table. Only
              // the 4212 case assigns a unique id char. A type not listed here, such as a virtual
              // GPI type, creates no device.
              if (currentPortDevice.Type == PortDeviceType.PARALLEL_4211)
              {
                device = new Parallel4211Device();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Tables.Add(Tables.interfaceDevice4211List, device);
              }
              else if (currentPortDevice.Type == PortDeviceType.PARALLEL_4212)
              {
                device = new Parallel4212Device();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Session tempSession = new Session(mainFormControl);
                tempSession.SetUniqueIdChar(ref device);
                Tables.Add(Tables.interfaceDevice4212List, device);
              }
              else if (currentPortDevice.Type == PortDeviceType.RCP)
              {
                device = new RCPDevice();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Tables.Add(Tables.interfaceDeviceRCPList, device);
              }
              else if (currentPortDevice.Type == PortDeviceType.PARALLEL_EMBER_PLUS)
              {
                device = new ParallelEmberPlusDevice();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Tables.Add(Tables.interfaceDeviceEmberPlusList, device);
              }
              else if (currentPortDevice.Type == PortDeviceType.PARALLEL_GRASS_VALLEY_LDK)
              {
                device = new ParallelGrassValleyLDKDevice();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Tables.Add(Tables.interfaceDeviceGrassValleyLDKList, device);
              }
              else if (currentPortDevice.Type == PortDeviceType.PARALLEL_MODBUS_RTU)
              {
                device = new ParallelModbusRtuDevice();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Tables.Add(Tables.interfaceDeviceModbusRtuList, device);
              }
              else if (currentPortDevice.Type == PortDeviceType.PARALLEL_MODBUS_ASCII)
              {
                device = new ParallelModbusAsciiDevice();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Tables.Add(Tables.interfaceDeviceModbusAsciiList, device);
              }
              else if (currentPortDevice.Type == PortDeviceType.PARALLEL_SMPTE_2110)
              {
                device = new ParallelSmpte2110Device();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Tables.Add(Tables.interfaceDeviceSmpte2110List, device);
              }
              else if (currentPortDevice.Type == PortDeviceType.PARALLEL_FUTURE)
              {
                device = new ParallelFutureDevice();
                device.Name = currentPortDevice.Name;
                device.Port = currentPortDevice;
                Tables.Add(Tables.interfaceDeviceFutureList, device);
              }

              // Tree names are refreshed before the control panel or output unit is looked up by
              // the port name.
              UpdateTreeListInterfaceDeviceNames();

              // For RCP, each output of the found unit is copied into a new LED on the control
              // panel named after the port.
              if (currentPortDevice.Type == PortDeviceType.RCP)
              {
                CPanel cp2 = Tables.GetControlPanel(currentPortDevice.Name);
                foreach (GPIOutput gpiOut in currentGPIDevice.GPIOutput)
                {
                  CPanelLED cpLed = new CPanelLED();
                  cpLed.Name = gpiOut.Name;
                  cpLed.ControlPanel = cp2;
                  cpLed.Address = gpiOut.Address;
                  cpLed.Size = gpiOut.Size;
                  cpLed.TallyArea = gpiOut.TallyArea;
                  cp2.PanelLEDs.Add(cpLed);
                }
              }
              else if (currentPortDevice.Type == PortDeviceType.VIRTUAL_GPI_SERIAL || currentPortDevice.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
              {
              }
              else
              {
                // For other types, the found unit's outputs are appended to the unit named after
                // the port and repointed to it through GPIOutputUnit.
                GPIOutputUnit toGpi = Tables.GetGPIOutputUnit(currentPortDevice.Name);
                foreach (GPIOutput gpiOut in currentGPIDevice.GPIOutput)
                {
                  toGpi.GPIOutput.Add(gpiOut);
                  toGpi.GPIOutput[toGpi.GPIOutput.Count - 1].GPIOutputUnit = toGpi;
                }
              }
              // Only the first matching GPI output unit is handled.
              break;
            }
          }
        }
        // Both GPI trees are rebuilt after every port type change, whether or not anything moved.
        UpdateTreeListGPIOutputUnits();
        UpdateTreeListGPIInputUnits();

        portDeviceGridView_CellChangeLogic(currentPortDevice, e.RowIndex);

      }
      else if (e.ColumnIndex == RouterLevelColumn.Index)
      {
        // The topology entry is found through the name cell of the same row, not through the
        // edited level cell.
        TopologyObject tRouter = Tables.GetSwitcherRouterEntry(portDeviceGridView[portDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString());
        // LevelNames is written only while it is empty. Later edits of the cell leave existing
        // level names unchanged here.
        if (tRouter != null && string.IsNullOrEmpty(tRouter.LevelNames))
        {
          if (portDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
            tRouter.LevelNames = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
          else
            tRouter.LevelNames = null; // this will initialize the default levels
        }
        // Without this, the value is null
        portDeviceGridView[e.ColumnIndex, e.RowIndex].Selected = false;
        UpdateInterconnects(tRouter);
        // If we set a level, we need to update the Resource types
        UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
        UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
        UpdateResourceInOutTree();

        // Must initialize the levelnodes before updating resource IO names, else we destroy map assignments created from other sources (like mapEditor.xml, or xml templates)
        if (tRouter != null)
        {
          foreach (LevelNode level in tRouter.LevelNodeNames)
          {
            level.InitLevelNode();
          }
        }
        // Fixed IO names are rebuilt for every switcher/router entry, not just the edited one,
        // once the level nodes are initialized.
        for (int i = 0; i < Tables.switcherRouterDeviceList.Count; i++)
        {
          // A router with resource info and a non-optional level is handled per level. Any other
          // entry, including a router with no info or an optional level, uses the single null
          // level like a switcher.
          if (Tables.switcherRouterDeviceList[i].GetDeviceType() == PortDeviceType.ROUTER &&
           Tables.switcherRouterDeviceList[i].GetResourceDeviceInfo() != null &&
           !Tables.switcherRouterDeviceList[i].GetResourceDeviceInfo().OptionalLevel) // ROUTER
          {
            // Each level string indexes the entry to reach that level's input and output item
            // lists. These are named and then added to the IO tree if missing.
            if (Tables.switcherRouterDeviceList[i].Levels.Count > 0)
            {
              foreach (string str in Tables.switcherRouterDeviceList[i].Levels.GetLevels())
              {
                UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], str);
                AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][str]._resourceItemInList);
                AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][str]._resourceItemOutList);
              }
            }
            else
            {
              UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], null);
              AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemInList);
              AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemOutList);
            }
          }
          else // SWITCHER (ALWAYS NULL LEVEL)
          {
            UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], null);
            AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemInList);
            AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemOutList);
          }
        }
        // Level changes can change the router's resources, so availability is recomputed.
        availableResourceDevices.UpdateAvailabilityList();
      }
      else if (e.ColumnIndex == ParallelPortColumn.Index)
      {
        // The rules below compare the parallel port cell with the port type cell of the same row;
        // both must hold a value.
        if (portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value != null
          && portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value != null)
        {
          // A "TXI-Series" parallel port is accepted only with the "TXI-Series" type. Any other
          // type shows an error and clears the port cell.
          if (portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value.ToString() == "TXI-Series"
            && portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString() != "TXI-Series")
          {
            System.Windows.Forms.MessageBox.Show("This parallel interface port is only compatible with type TXI-Series", "Port Select Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value = null;
          }
          else if (portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString() == "RCP")
          {
            if (portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value.ToString() == "TXI-Series")
            {
              System.Windows.Forms.MessageBox.Show("Port TXI-Series is only compatible with parallel interface type TXI-Series", "Port Select Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
          }
          else if (portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value.ToString() == "Virtual GPI"
            && portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString() != "Virtual GPI (TCP/IP)" 
            && portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString() != "Virtual GPI (Serial)")
          {
            // A "Virtual GPI" port is accepted only with either virtual GPI type; otherwise the
            // cell is cleared after the error.
            System.Windows.Forms.MessageBox.Show("This interface port is only compatible with type Virtual GPI (TCP/IP)", "Port Select Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value = null;
          }
          else if (PortDevice.getThirdPartyGPIPortType(portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString()) != PortDeviceType.NONE
            && portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value.ToString() != "Network")
          {
            // For a type that getThirdPartyGPIPortType maps to anything but NONE, the cell is not
            // cleared; it is set to "Network".
            System.Windows.Forms.MessageBox.Show("Third party GPI devices must use 'Network' interface", "Port Select Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value = "Network";
          }
        }
      }
      else if (e.ColumnIndex == ParallelAddressColumn.Index)
      {
        // Any address edit recomputes the addresses of every interface table in its current sort
        // order.
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4212List, Tables.interfaceDevice4212List.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceVGPIList, Tables.interfaceDeviceVGPIList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceEmberPlusList, Tables.interfaceDeviceEmberPlusList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceGrassValleyLDKList, Tables.interfaceDeviceGrassValleyLDKList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusRtuList, Tables.interfaceDeviceModbusRtuList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceModbusAsciiList, Tables.interfaceDeviceModbusAsciiList.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceSmpte2110List, Tables.interfaceDeviceSmpte2110List.CurrentSortOrder);
        parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceFutureList, Tables.interfaceDeviceFutureList.CurrentSortOrder);
      }

      // Runs after every edit, since a renamed or retyped port can change virtual GPI sizes and
      // base addresses.
      SetVirtualGPIOutputSizes();
      // Update virtual GPI devices for CPU count, which is based on TSISystem
      foreach (System.Windows.Forms.TreeNode gpiInNode in GPIInputTree.Nodes["GPIInNode"].Nodes)
      {
        // Each node under "GPIInNode" has its values refreshed, so sizes from the step above reach
        // the input tree.
        UpdateTreeListGPIInputValues(gpiInNode);
      }

      // Runs when no original value is held, for example while a new row is filled in or after a
      // rename has cleared it. It creates a missing topology entry for a switcher/router row.
      if (currentGridView.OriginalValue == null) //(quick fix for automatic source adding)
      {
        if (portDeviceGridView.DataSource == PortDeviceList.swrPortDeviceList || portDeviceGridView.DataSource == PortDeviceList.rtrPortDeviceList)
        {
          // The row's entry is matched to topology entries by DisplayedName.
          ITableEntry tableEntry = (ITableEntry)((System.Collections.IList)portDeviceGridView.DataSource)[e.RowIndex];
          if (Tables.GetSwitcherRouterEntry(tableEntry.DisplayedName) == null)
          {
            TopologyObject newEntry = new TopologyObject();
            newEntry.Name = tableEntry.DisplayedName;
            newEntry.PortName = newEntry.Name;
            // A new entry starts with 256 inputs and 256 outputs, stored as strings. Both grids'
            // dynamic columns and the availability list are then rebuilt to include it.
            newEntry.MaxDeviceInputs = (256).ToString();
            newEntry.MaxDeviceOutputs = (256).ToString();
            Tables.Add(Tables.switcherRouterDeviceList, newEntry);
            UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
            UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
            availableResourceDevices.UpdateAvailabilityList();
          }

          // update iotree names
          UpdateResourceInOutTree();
        }
      }

      // set UUID for newly created device on UMD type port
      if ((portDeviceGridView.DataSource == PortDeviceList.umdPortDeviceList)
        && string.IsNullOrEmpty(currentPortDevice.UniqueIndex))
      {
        // When the edited UMD port has no unique index, indexes are assigned across the whole
        // bound UMD list.
        PortDeviceList.AssignUniqueIndexToPorts((FilterBindingList<PortDevice>)portDeviceGridView.DataSource);
      }

      // Occurs when a new port is created in an empty row
      // so that the port can be initialized before other cell editing occurs
      portDeviceGridView_PassiveValidation(sender, e.RowIndex);

      // The session is marked modified after any handled edit, whether or not a value actually
      // changed.
      SetModifiedSession(true, true); // assume we changed somethinge
    }

    /// <summary>
    /// Writes the base address and size of the interface unit on each virtual GPI port's output
    /// unit, found by the port name.
    /// </summary>
    private void SetVirtualGPIOutputSizes()
    {
      foreach (var port in PortDeviceList.gpiPortDeviceList)
      {
        if (port != null)
        {
          if (port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || port.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
          {
            var gpiOutputDevice = Tables.GetGPIOutputUnit(port.Name);
            if (gpiOutputDevice != null)
            {
              // The base address is copied from the port before the size check, so it is written
              // even when no size can be computed.
              gpiOutputDevice.InterfaceUnit.Address = port.GPIBaseAddress;
              // With no port on the interface, only Utils.Breakpoint runs; with no TSISystem, the
              // size is left as it was.
              if (gpiOutputDevice.InterfaceUnit.Port == null)
                Utils.Breakpoint();
              else if (gpiOutputDevice.InterfaceUnit.Port.TSISystem != null)
              {
                int vgpiSize = 0;
                // TCP/IP: one size is computed for the whole system and written to every device in
                // the virtual GPI list, as well as to this unit.
                if (gpiOutputDevice.InterfaceUnit.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                {
                  // the size of all virtual GPI devices for one sytem is all part of one CPU size
                  vgpiSize = gpiOutputDevice.InterfaceUnit.Port.TSISystem.CalculateVGPISize();
                  foreach (VirtualGPIDevice vgpiDevice in Tables.interfaceDeviceVGPIList)
                  {
                    if (vgpiDevice != null)
                      vgpiDevice.Size = vgpiSize.ToString();
                  }
                }
                else
                  vgpiSize = gpiOutputDevice.InterfaceUnit.Port.TSISystem.CalculateV4211Size(port);
                // Serial ports get a size computed for that port by CalculateV4211Size. Either
                // size is stored as a string.
                gpiOutputDevice.InterfaceUnit.Size = vgpiSize.ToString();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Index -1 leaves each combo box with no selection. Both override boxes are also unchecked.
    /// </summary>
    private void ResetPortDropDownSelection()
    {
      portPrimaryCOM.SelectedIndex = -1;
      portSecondaryCOM.SelectedIndex = -1;
      portBaud.SelectedIndex = -1;
      portDataBits.SelectedIndex = -1;
      portStopBits.SelectedIndex = -1;
      portParity.SelectedIndex = -1;
      overridePort1Box.Checked = false;
      overridePort2Box.Checked = false;
    }

    /// <summary>
    /// Empties the address, credential, URL, IP and port number boxes.
    /// </summary>
    private void ResetTextEntries()
    {
      portDeviceAddress.Text = "";
      UserName_textBox.Text = "";
      Password_textBox.Text = "";
      DeviceUrl_textbox.Text = "";
      // Chained assignment: the port number box is emptied, then the IP box is given the same
      // empty text.
      portIP1.Text = portPortNum1.Text = "";
      portIP2.Text = portPortNum2.Text = "";
    }

  }
}
