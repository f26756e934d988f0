/*
 * Keeps the session model in step with edits made in the port device grid. The edit handler
 * chooses a branch from the edited column index and from which PortDeviceList collection is bound
 * to portDeviceGridView, found by comparing references. A name edit spreads into the dynamic grid
 * columns, the switcher/router topology entries, the primary-key tables and the GPI output units.
 * A type edit moves the port's interface device between the typed lists in Tables and carries its
 * outputs or LEDs across. After any row edit the handler resizes the virtual GPI outputs,
 * refreshes the GPI input values, validates the row and marks the session modified.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Drawing;
using Renci.SshNet;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// After a primary-name or address edit, each interface device list is re-addressed through
        /// this map, passing that list's CurrentSortOrder.
        /// </summary>
        public ParallelInterfaceAddressMap parallelAddressMap;


        /// <summary>
        /// Only its OriginalValue is read here, at the end of the edit handler; a null value there
        /// starts the check that adds a missing switcher/router entry.
        /// </summary>
        public DynamicTableGridView currentGridView;

        /// <summary>
        /// Every child of its "GPIInNode" node is refreshed after each row edit, so a node with
        /// that key must exist or the lookup returns null and the loop throws.
        /// </summary>
        MultiselectTreeView GPIInputTree;

        /// <summary>
        /// Holds dynamic columns keyed by switcher/router port name; a rename of such a port
        /// renames the column from the old name to the new one.
        /// </summary>
        DynamicTableGridView signalGridView;


        /// <summary>
        /// It can be bound to the switcher, router, UMD, LCP or GPI port lists, and the edit
        /// handler picks per-type behaviour by comparing DataSource against each of those list
        /// instances by reference.
        /// </summary>
        private DynamicTableGridView portDeviceGridView;
        /// <summary>
        /// These serial and network settings controls are cleared by ResetPortDropDownSelection and
        /// ResetTextEntries below.
        /// </summary>
        private ComboBox portParity;
        private ComboBox portStopBits;
        private ComboBox portDataBits;
        private ComboBox portBaud;
        private ComboBox portPrimaryCOM;
        private ComboBox portSecondaryCOM;
        private CheckBox overridePort2Box;
        private CheckBox overridePort1Box;
        private TextBox portPortNum2;
        private TextBox portPortNum1;
        private TextBox portIP2;
        private TextBox portIP1;
        private TextBox portDeviceAddress;

        /// <summary>
        /// Same dynamic-column renaming as signalGridView; both grids are always renamed together.
        /// </summary>
        DynamicTableGridView sourceGridView;

        /// <summary>
        /// Passed to each new Session that assigns a unique id character to an interface device
        /// created during a type change.
        /// </summary>
        public static frmTallySystem mainFormControl;


        /// <summary>
        /// These credential and URL boxes are emptied by ResetTextEntries together with the port
        /// address fields.
        /// </summary>
        private TextBox Password_textBox;
        private TextBox UserName_textBox;
        private TextBox DeviceUrl_textbox;
        /// <summary>
        /// The handler compares the indexes of these columns with e.ColumnIndex to choose the type,
        /// protocol, router level, parallel port or parallel address branch.
        /// </summary>
        private DataGridViewComboBoxColumn PortTypeColumn;
        private DataGridViewTextBoxColumn RouterLevelColumn;
        private DataGridViewComboBoxColumn PortProtocolColumn;
        private DataGridViewComboBoxColumn ParallelPortColumn;
        private DataGridViewTextBoxColumn ParallelAddressColumn;

        /// <summary>
        /// Entries are renamed here by old name whenever a switcher/router or virtual GPI output
        /// unit is renamed, so the keys follow the displayed names.
        /// </summary>
        public PrimaryKeyTables uniqueIDPKTables;

        /// <summary>
        /// Rebuilt after any change that adds, renames or reconfigures a switcher or router.
        /// </summary>
        public static AvailableResourceDevices availableResourceDevices;

        /// <summary>
        /// Runs each time a port grid cell is committed. The row's PortDevice is taken from the
        /// bound list at e.RowIndex, and one branch runs for the edited column: name, protocol,
        /// type, router level, parallel port or parallel address. After the branch, shared steps
        /// always run: virtual GPI sizing, GPI input refresh, a switcher/router existence check,
        /// UMD index assignment, passive validation and the modified flag.
        /// </summary>
        private void portDeviceGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
frmTallySystemBreakpoint(); 
            // The cast needs the grid to be bound to a BindingList<PortDevice>. Because e.RowIndex
            // indexes this list directly, grid row order must match list order.
            BindingList<PortDevice> portList = (BindingList<PortDevice>)portDeviceGridView.DataSource;

            // Header-row notifications come with RowIndex -1, and none of the handler's work runs
            // for them, including the modified flag.
            if (e.RowIndex >= 0)
            {
                PortDevice currentPort = portList[e.RowIndex];

                // The primary column holds the port name, which other tables use as a key, so a
                // rename must be pushed into every dependent structure.
                if (e.ColumnIndex == portDeviceGridView.PrimaryColumnIndex)
                {
                    // The tree's port names are refreshed from the whole list first, so the trees
                    // show the new name before the dependent tables are updated.
                    UpdateTreeListPortNames(portList);

// Interface addresses depend on the names and their order, so each interface device list is
// recalculated, with each list's own CurrentSortOrder passed back in.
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

                    // Repaints the grid so that values changed by the recalculation above appear
                    // at once.
                    portDeviceGridView.Refresh();

                    // This is taken as the name the cell held before the edit; null or empty means
                    // the row had no name yet, so it is handled as a new device and not as a
                    // rename.
                    object oldValue = portDeviceGridView.OriginalValue;

                    // Switcher and router ports also exist as topology entries and as dynamic
                    // columns, so their names need the widest handling.
                    if (portDeviceGridView.DataSource == PortDeviceList.swrPortDeviceList ||
                        portDeviceGridView.DataSource == PortDeviceList.rtrPortDeviceList)
                    {
                        // A non-empty old name means a rename: the columns, the primary-key table
                        // and the topology entry all move from the old name to the new one.
                        if (oldValue != null && oldValue.ToString() != "")
                        {
                            // Both grids rename the column whose name equals the old port name; if
                            // the rename is missed, the columns stay bound to a name that no
                            // longer exists.
                            signalGridView.RenameDynamicColumn(oldValue.ToString(), portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                            sourceGridView.RenameDynamicColumn(oldValue.ToString(), portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                            // The stored old value is cleared once both grids have used it for the
                            // column rename.
                            portDeviceGridView.ClearOriginalValue();

                            //match switcher/router by old name
                            TopologyObject sr = Tables.GetSwitcherRouterEntry(oldValue.ToString());
                            // If no topology entry carries the old name, only the grid columns are
                            // renamed.
                            if (sr != null)
                            {
                                // Rename reads sr.Name before the next line overwrites it, so the
                                // primary-key entry is found under the old name; swapping these
                                // two lines would break the lookup.
                                uniqueIDPKTables.Rename(uniqueIDPKTables.switcherRouterDevices, sr.Name, portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                                // Name and PortName are kept equal, which lets later lookups by
                                // port name find this entry.
                                sr.Name = sr.PortName = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
                            }
                        }
                        else
                        {
                             // For a row that had no name, the device type comes from which list
                             // is bound: SWITCHER for the switcher list, ROUTER otherwise.
                             if (portDeviceGridView.DataSource == PortDeviceList.swrPortDeviceList)
                             {
                                 portList[e.RowIndex].Type = PortDeviceType.SWITCHER;
                             } else
                             {
                                 portList[e.RowIndex].Type = PortDeviceType.ROUTER;
                             }

                            //add switcher/router
                             TopologyObject sr = new TopologyObject();
                             sr.PortName = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
                             sr.Name = sr.PortName;
                            Tables.Add(Tables.switcherRouterDeviceList, sr);

                            // The filter is applied again so the newly added entry appears in
                            // filtered views of the list.
                            Tables.switcherRouterDeviceList.ApplyFilter();
                        }

                            // Runs after both the rename and the add path, so switcher/router
                            // availability always reflects the change.
                            availableResourceDevices.UpdateAvailabilityList();
                    } else if (portDeviceGridView.DataSource == PortDeviceList.umdPortDeviceList)
                    {
                        // UMD and LCP ports have no dependent tables here; their type is simply
                        // stamped from the bound list.
                        portList[e.RowIndex].Type = PortDeviceType.UMD;
                    }
                    else if (portDeviceGridView.DataSource == PortDeviceList.lcpPortDeviceList)
                    {
                        portList[e.RowIndex].Type = PortDeviceType.LCP;
                    }
                    else if (portDeviceGridView.DataSource == PortDeviceList.gpiPortDeviceList)
                    {
                        // On the GPI list, only a rename of a virtual GPI port (TCP/IP or serial)
                        // has an output unit to carry along.
                        if (oldValue != null && oldValue.ToString() != "")
                        {
                            if (portList[e.RowIndex].Type == PortDeviceType.VIRTUAL_GPI_TCPIP ||
                                portList[e.RowIndex].Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                            {
                                // A cleared cell gives a null value, and calling ToString on it
                                // would throw, so a blanked name leaves the output unit untouched.
                                if (portDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                                {
                                    // The output unit is found by the old name, then pointed back
                                    // at this port and renamed, and its primary-key entry is
                                    // renamed from old to new.
                                    GPIOutputUnit gpiOut = Tables.GetGPIOutputUnit(oldValue.ToString());
                                    if (gpiOut != null)
                                    {
                                        gpiOut.InterfaceUnit.Port = portList[e.RowIndex];
                                        gpiOut.InterfaceUnit.Name = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
                                        uniqueIDPKTables.Rename(uniqueIDPKTables.gpiOutputs, oldValue.ToString(), portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
                                    }
                                }
                            }
                        }

                        // Both GPI trees are refreshed for any name edit on the GPI list, whether
                        // or not a unit was renamed.
                        UpdateTreeListGPIOutputUnits();
                        UpdateTreeListGPIInputUnits();
                    }

                    // The resource in/out tree is rebuilt after every name edit, whatever list is
                    // bound.
                    UpdateResourceInOutTree();

                } else if (e.ColumnIndex == PortProtocolColumn.Index)
                {
                    // A protocol change resets the port's communication parameters to the defaults
                    // for the new protocol. The configuration panel is then redrawn from the
                    // current row so it shows them.
                    currentPort.SetDefaultCommParameters(currentPort);
                    UpdateDeviceConfigurationPanel(portDeviceGridView.CurrentRow);

                    // Ports without an attached Device skip the switcher/router refresh.
                    if (currentPort.Device != null)
                    {
                        // A switcher or router protocol change can change its resources, so the
                        // dynamic columns in both grids, the resource item names and the
                        // availability list are all rebuilt.
                        if (currentPort.Device.Type == PortDeviceType.SWITCHER || currentPort.Device.Type == PortDeviceType.ROUTER)
                        {
                            UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                            UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
                            UpdateAllResourceItemNames();
                            availableResourceDevices.UpdateAvailabilityList();
                        }
                    }

                    // Shared follow-up logic for the edited port; this branch passes the current
                    // cell's row, and the type branch passes e.RowIndex.
                    portDeviceGridView_CellChangeLogic(currentPort, portDeviceGridView.CurrentCell.RowIndex);
                }
                else if (e.ColumnIndex == PortTypeColumn.Index)
                {
                    // Holds the outputs or panel LEDs to carry from the device being replaced to
                    // its new form; it is declared outside the loop, so each branch sets it before
                    // use.
                    IList panelLEDs;

                    // These are the typed lists searched for a device bound to the edited port.
                    // The virtual GPI list is not among them; ports attached to virtual GPI units
                    // are found through gpiOutList further down.
                    object[] parallelDeviceLists =
                    {
                        Tables.interfaceDevice4211List,
                        Tables.interfaceDevice4212List,
                        Tables.interfaceDeviceRCPList,
                        Tables.LCPDeviceList,
                        Tables.interfaceDeviceEmberPlusList,
                        Tables.interfaceDeviceGrassValleyLDKList,
                        Tables.interfaceDeviceModbusRtuList,
                        Tables.interfaceDeviceModbusAsciiList,
                        Tables.interfaceDeviceSmpte2110List,
                        Tables.interfaceDeviceFutureList
                    };

                    // Set once any list holds a device on this port, which skips the virtual GPI
                    // fallback search below.
                    bool handled = false;

                    //look for port in parallel interface device lists and change interface type if necessary
                    for (int l = 0; l < parallelDeviceLists.Length; l++)
                    {
                        var currentList = parallelDeviceLists[l];

                        // Each list element is typed object, so it is cast to the non-generic
                        // IList to read Count and items.
                        for (int i = 0; i < ((System.Collections.IList)currentList).Count; i++)
                        {
                            ParallelInterfaceDevice parallelPortDevice = (ParallelInterfaceDevice)((System.Collections.IList)currentList)[i];

                            // Matching is by reference to the edited PortDevice. The port's Type
                            // is compared with the list the device sits in, and a mismatch means
                            // the device must move to the list of the new type.
                            if (parallelPortDevice.Port == currentPort)
                            {
                                // New type is 4211 and the device is in another list: reuse a 4211
                                // device with the same name if one exists, otherwise create one.
                                if (parallelPortDevice.Port.Type == PortDeviceType.PARALLEL_4211 && currentList != Tables.interfaceDevice4211List)
                                {
                                    ParallelInterfaceDevice parallelDevice = Tables.Get4211InterfaceDevice(parallelPortDevice.Name);

                                    if (parallelDevice == null)
                                    {
                                        // A new 4211 device takes the old device's name and port
                                        // and gets a unique id character before it is added.
                                        parallelDevice = new Parallel4211Device();
                                        parallelDevice.Name = parallelPortDevice.Name;
                                        parallelDevice.Port = parallelPortDevice.Port;
                                        // SetUniqueIdChar takes the device by ref, so the device
                                        // added on the next line is whatever the call leaves in
                                        // the variable.
                                        Session session = new Session(mainFormControl);
                                        session.SetUniqueIdChar(ref parallelDevice);
                                        Tables.Add(Tables.interfaceDevice4211List, parallelDevice);
                                    }

                                    // Reset so outputs gathered for an earlier matching device are
                                    // never copied again.
                                    panelLEDs = null;

                                    // Outputs of a device coming from the RCP list are the LEDs of
                                    // the control panel with the same name; outputs from any other
                                    // list are the GPI outputs of the output unit with the same
                                    // name.
                                    if (currentList == Tables.interfaceDeviceRCPList)
                                    {
                                        //from RCP to 4211              
                                        //add panels, to 4211
                                        CPanel panel = Tables.GetControlPanel(parallelPortDevice.Name);
                                        if (panel != null)
                                        {
                                            panelLEDs = panel.PanelLEDs;
                                        }
                                    }
                                    else
                                    {
                                        //from 4211/4212 to 4211
                                        GPIOutputUnit gpiOut = Tables.GetGPIOutputUnit(parallelPortDevice.Name);
                                        if (gpiOut != null)
                                        {
                                            panelLEDs = gpiOut.GPIOutput;
                                        }
                                    }

                                    //remove from previous list-calls interfaceDevice4212List.Remove(parallelPortDevice)
                                    parallelPortDevice.Port = null;
                                    // Removing at index i shifts the later items down one place,
                                    // so i is decremented and the loop's increment visits the same
                                    // index again. Example: removing item 2 of 5 moves old item 3
                                    // to index 2, and i goes 2, then 1, then back to 2.
                                    Tables.Remove(currentList, parallelPortDevice);
                                    i--;

                                    // Interface device names in the tree are refreshed at once,
                                    // because the old device has just left its list.
                                    UpdateTreeListInterfaceDeviceNames();

                                    // Looked up by the same name after the old device is removed;
                                    // this unit receives the carried outputs.
                                    GPIOutputUnit gpiDevice = Tables.GetGPIOutputUnit(parallelPortDevice.Name);

                                    // If nothing was found to carry, no outputs are copied and the
                                    // debug helper is called.
                                    if (panelLEDs == null)
                                    {
                                        Utils.Breakpoint();
                                    }
                                    else if (currentList == Tables.interfaceDeviceRCPList)
                                    {
                                        //from RCP to 4211
                                        foreach (StatusIndicatorOutputs statusOut in panelLEDs)
                                        {
                                            // RCP LEDs are not GPI outputs, so each one is rebuilt
                                            // as a new GPIOutput that copies Name, Address, Size
                                            // and TallyArea and points at the target unit.
                                            GPIOutput gpi = new GPIOutput();
                                            gpi.Name = statusOut.Name;
                                            gpi.GPIOutputUnit = gpiDevice;
                                            gpi.Address = statusOut.Address;
                                            gpi.Size = statusOut.Size;
                                            gpi.TallyArea = statusOut.TallyArea;
                                            gpiDevice.GPIOutput.Add(gpi);
                                        }
                                    }
                                    else
                                    {
                                        //from 4211/4212 to 4211
                                        foreach (object outputEntry in panelLEDs)
                                        {
                                            ((IList)gpiDevice.GPIOutput).Add(outputEntry);
                                        }
                                    }
                                }
                                else if (parallelPortDevice.Port.Type == PortDeviceType.PARALLEL_4212 && currentList != Tables.interfaceDevice4212List)
                                {
                                    // New type is 4212: reuse a 4212 device with the same name, or
                                    // build one that starts with IsTCP false.
                                    ParallelInterfaceDevice parallelDevice = Tables.Get4212InterfaceDevice(parallelPortDevice.Name);

                                    if (parallelDevice == null)
                                    {
                                        parallelDevice = new Parallel4212Device();
                                        parallelDevice.Name = parallelPortDevice.Name;
                                        parallelDevice.Port = parallelPortDevice.Port;
                                        
                                        parallelDevice.IsTCP = false;

                                        // A device coming from 4211 gets the "TXI-48" sub type and
                                        // size "48". A device coming from the virtual GPI list
                                        // keeps its IP address.
                                        if (currentList == Tables.interfaceDevice4211List) //upgrade from 4211 to 4212
                                        {
                                            parallelDevice.ParallelSubType = "TXI-48";
                                            parallelDevice.Size = "48";
                                        } else if(currentList == Tables.interfaceDeviceVGPIList) //from virtual gpi to 4212
                                        {
                                            parallelDevice.ParallelIPAddress = parallelPortDevice.ParallelIPAddress;
                                        }
                                        // As in the 4211 path, the new device gets its unique id
                                        // character before being added to the 4212 list.
                                        Session session = new Session(mainFormControl);
                                        session.SetUniqueIdChar(ref parallelDevice);

                                        Tables.Add(Tables.interfaceDevice4212List, parallelDevice);
                                    }

                                    // The source of the outputs is chosen in the same way as in
                                    // the 4211 path: panel LEDs from RCP, GPI outputs from any
                                    // other list.
                                    if (currentList == Tables.interfaceDeviceRCPList)
                                    {
                                        //from RCP to 4212               
                                        //add panels, to 4212
                                        CPanel panel = Tables.GetControlPanel(parallelPortDevice.Name);
                                        panelLEDs = panel.PanelLEDs;
                                    }
                                    else
                                    {
                                        //from 4211 to 4212
                                        panelLEDs = Tables.GetGPIOutputUnit(parallelPortDevice.Name).GPIOutput;
                                    }

                                    //remove from previous list-calls interfaceDevice4212List.Remove(parallelPortDevice)
                                    parallelPortDevice.Port = null;
                                    // Same removal and index decrement as above, so the next
                                    // device in this list is not skipped.
                                    Tables.Remove(currentList, parallelPortDevice);
                                    i--;

                                    UpdateTreeListInterfaceDeviceNames();

                                    // The target output unit is found by the shared name; RCP LEDs
                                    // are rebuilt as GPIOutput objects, and GPI outputs are added
                                    // as they are.
                                    GPIOutputUnit gpiDevice = Tables.GetGPIOutputUnit(parallelPortDevice.Name);

                                    if (currentList == Tables.interfaceDeviceRCPList)
                                    {
                                        //from RCP to 4212
                                        foreach (StatusIndicatorOutputs statusOut in panelLEDs)
                                        {
                                            GPIOutput gpi = new GPIOutput();
                                            gpi.Name = statusOut.Name;
                                            gpi.GPIOutputUnit = gpiDevice;
                                            gpi.Address = statusOut.Address;
                                            gpi.Size = statusOut.Size;
                                            gpi.TallyArea = statusOut.TallyArea;
                                            gpiDevice.GPIOutput.Add(gpi);
                                        }
                                    }
                                    else
                                    {
                                        //from 4211 to 4212

                                        foreach (object gpiOut in panelLEDs)
                                        {
                                            ((IList)gpiDevice.GPIOutput).Add(gpiOut);
                                        }
                                    }
                                }
                                else if (parallelPortDevice.Port.Type == PortDeviceType.RCP && currentList != Tables.interfaceDeviceRCPList)
                                {
                                    // New type is RCP: reuse an RCP device with the same name or
                                    // create one, then turn the old GPI outputs into control panel
                                    // LEDs.
                                    ParallelInterfaceDevice parallelDevice = Tables.GetRCPInterfaceDevice(parallelPortDevice.Name);

                                    if (parallelDevice == null)
                                    {
                                        parallelDevice = new RCPDevice();
                                        parallelDevice.Name = parallelPortDevice.Name;
                                        parallelDevice.Port = parallelPortDevice.Port;
                                        Session session = new Session(mainFormControl);
                                        session.SetUniqueIdChar(ref parallelDevice);
                                        Tables.Add(Tables.interfaceDeviceRCPList, parallelDevice);
                                    }

                                    //from 4212 to RCP
                                    panelLEDs = Tables.GetGPIOutputUnit(parallelPortDevice.Name).GPIOutput;

                                    //remove from previous list-calls interfaceDeviceRCPList.Remove(parallelPortDevice)
                                    parallelPortDevice.Port = null;
                                    // The port reference is cleared before removal, then the index
                                    // is stepped back for the shifted list.
                                    Tables.Remove(currentList, parallelPortDevice);
                                    i--;

                                    UpdateTreeListInterfaceDeviceNames();

                                    // The control panel is looked up by name once the device is in
                                    // the RCP list, and it receives one new LED per carried
                                    // output.
                                    CPanel controlPanel = Tables.GetControlPanel(parallelPortDevice.Name);

                                    // foreach casts each element to StatusIndicatorOutputs, so
                                    // every carried output must be of that type or the loop throws
                                    // InvalidCastException.
                                    foreach (StatusIndicatorOutputs statusOut in panelLEDs)
                                    {
                                        CPanelLED panelLED = new CPanelLED();
                                        panelLED.Name = statusOut.Name;
                                        panelLED.ControlPanel = controlPanel;
                                        panelLED.Address = statusOut.Address;
                                        panelLED.Size = statusOut.Size;
                                        panelLED.TallyArea = statusOut.TallyArea;
                                        controlPanel.PanelLEDs.Add(panelLED);
                                    }
                                }
                                else if (parallelPortDevice.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || parallelPortDevice.Port.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                                {
                                    // No new device is created for a virtual GPI type; the old
                                    // device is removed and its outputs go to the GPI output unit
                                    // named after this port.
                                    if (currentList != Tables.interfaceDeviceVGPIList)
                                    {
                                        if (currentList == Tables.interfaceDeviceRCPList)
                                        {
                                            //from RCP to VGPI
                                            panelLEDs = Tables.GetControlPanel(parallelPortDevice.Name).PanelLEDs;
                                        }
                                        else
                                        {
                                            //from 4211/4212 to VGPI
                                            panelLEDs = Tables.GetGPIOutputUnit(parallelPortDevice.Name).GPIOutput;
                                        }

                                        //remove from previous list-calls interfaceDevice4212List.Remove(parallelPortDevice)
                                        parallelPortDevice.Port = null;
                                        Tables.Remove(currentList, parallelPortDevice);
                                        i--;

                                        UpdateTreeListInterfaceDeviceNames();

                                        // Looked up by the port's own name; if no unit exists, the
                                        // outputs gathered above are dropped and nothing is added.
                                        GPIOutputUnit gpiDevice = Tables.GetGPIOutputUnit(currentPort.Name);

                                        //add gpi
                                        if (gpiDevice != null)
                                        {
                                            // From RCP each LED is rebuilt as a GPIOutput. From a
                                            // parallel list the existing output objects are added
                                            // directly.
                                            if (currentList == Tables.interfaceDeviceRCPList)
                                            {
                                                //from RCP to VGPI
                                                foreach (StatusIndicatorOutputs statusOut in panelLEDs)
                                                {
                                                    GPIOutput gpi = new GPIOutput();
                                                    gpi.Name = statusOut.Name;
                                                    gpi.GPIOutputUnit = gpiDevice;
                                                    gpi.Address = statusOut.Address;
                                                    gpi.Size = statusOut.Size;
                                                    gpi.TallyArea = statusOut.TallyArea;
                                                    gpiDevice.GPIOutput.Add(gpi);
                                                }
                                            }
                                            else
                                            {
                                                //from 4211/4212 to VGPI
                                                foreach (object gpiOut in panelLEDs)
                                                {
                                                    ((IList)gpiDevice.GPIOutput).Add(gpiOut);
                                                    // When the receiving unit belongs to a virtual GPI
                                                    // interface, each carried output has
                                                    // SendVirtualOutput switched off; Count - 1
                                                    // addresses the item just added.
                                                    if (gpiDevice.InterfaceUnit.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI)
                                                    {
                                                        gpiDevice.GPIOutput[gpiDevice.GPIOutput.Count - 1].SendVirtualOutput = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // Marked as handled for every device found on the port, even when
                                // its type already matched its list and nothing moved.
                                handled = true;
                            }
                        }
                    }

                    //look for a gpi out unit of virtual GPI interface
                    if (!handled)
                    {

                        // Fallback when no typed list held the port: find a GPI output unit whose
                        // interface is a virtual GPI on this port, and convert it to the port's
                        // new type.
                        for (int u = 0; u < Tables.gpiOutList.Count; u++)
                        {

                           GPIOutputUnit gpiOut = Tables.gpiOutList[u];

                            if (gpiOut.InterfaceUnit != null && gpiOut.InterfaceUnit.Port == currentPort &&
                                gpiOut.InterfaceUnit.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI)
                            {
                                // Assigned only in the branch that matches the port's new type;
                                // for a type with no branch, no device is created.
                                ParallelInterfaceDevice parallelDevice;

                                if (currentPort.Type == PortDeviceType.PARALLEL_4211)//from VGPI to 4211
                                {
                                    // Each branch builds the device class for the new type, named
                                    // after the port and bound to it, and adds it to that type's
                                    // list.
                                    parallelDevice = new Parallel4211Device();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Tables.Add(Tables.interfaceDevice4211List, parallelDevice);
                                }
                                else if (currentPort.Type == PortDeviceType.PARALLEL_4212)//from VGPI to 4212
                                {
                                    parallelDevice = new Parallel4212Device();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Session session = new Session(mainFormControl);
                                    session.SetUniqueIdChar(ref parallelDevice);
                                    Tables.Add(Tables.interfaceDevice4212List, parallelDevice);
                                } else if (currentPort.Type == PortDeviceType.RCP) //from VGPI to RCP
                                {
                                    parallelDevice = new RCPDevice();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Tables.Add(Tables.interfaceDeviceRCPList, parallelDevice);
                                } else if(currentPort.Type == PortDeviceType.PARALLEL_EMBER_PLUS)//from VGPI to Ember Plus
                                {
                                    parallelDevice = new ParallelEmberPlusDevice();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Tables.Add(Tables.interfaceDeviceEmberPlusList, parallelDevice);
                                } else if (currentPort.Type == PortDeviceType.PARALLEL_GRASS_VALLEY_LDK)//from VGPI to GrassValleyLDK
                                {
                                    parallelDevice = new ParallelGrassValleyLDKDevice();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Tables.Add(Tables.interfaceDeviceGrassValleyLDKList, parallelDevice);
                                }
                                else if (currentPort.Type == PortDeviceType.PARALLEL_MODBUS_RTU)//from VGPI to Modbus Rtu
                                {
                                    parallelDevice = new ParallelModbusRtuDevice();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Tables.Add(Tables.interfaceDeviceModbusRtuList, parallelDevice);
                                }
                                else if (currentPort.Type == PortDeviceType.PARALLEL_MODBUS_ASCII)//from VGPI to Modbus Ascii
                                {
                                    parallelDevice = new ParallelModbusAsciiDevice();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Tables.Add(Tables.interfaceDeviceModbusAsciiList, parallelDevice);
                                }
                                else if (currentPort.Type == PortDeviceType.PARALLEL_SMPTE_2110)//from VGPI to SMPTE 2110
                                {
                                    parallelDevice = new ParallelSmpte2110Device();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Tables.Add(Tables.interfaceDeviceSmpte2110List, parallelDevice);
                                }
                                else if (currentPort.Type == PortDeviceType.PARALLEL_FUTURE)//from VGPI to Future
                                {
                                    parallelDevice = new ParallelFutureDevice();
                                    parallelDevice.Name = currentPort.Name;
                                    parallelDevice.Port = currentPort;
                                    Tables.Add(Tables.interfaceDeviceFutureList, parallelDevice);
                                }

                                // Refreshes interface device names once the new device is in its
                                // list.
                                UpdateTreeListInterfaceDeviceNames();

                                // Into RCP: every GPI output becomes a CPanelLED on the control
                                // panel with the port's name, copying Name, Address, Size and
                                // TallyArea.
                                if (currentPort.Type == PortDeviceType.RCP)
                                {
                                    //from VGPI to RCP
                                    CPanel controlPanel = Tables.GetControlPanel(currentPort.Name);

                                    foreach (GPIOutput gpiLed in gpiOut.GPIOutput)
                                    {
                                        CPanelLED panelLED = new CPanelLED();
                                        panelLED.Name = gpiLed.Name;
                                        panelLED.ControlPanel = controlPanel;
                                        panelLED.Address = gpiLed.Address;
                                        panelLED.Size = gpiLed.Size;
                                        panelLED.TallyArea = gpiLed.TallyArea;
                                        controlPanel.PanelLEDs.Add(panelLED);
                                    }

                                    // Only the first matching virtual GPI unit is converted; the
                                    // loop ends here.
                                    break;
                                }else if (currentPort.Type == PortDeviceType.VIRTUAL_GPI_SERIAL || currentPort.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                                {
                                    // The port is still a virtual GPI type, so nothing is
                                    // converted and the search stops.
                                    break;
                                }else
                                {
                                    //from VGPI to parallel interface
                                    GPIOutputUnit gpiNew = Tables.GetGPIOutputUnit(currentPort.Name);

                                    foreach (GPIOutput gpiOutLED in gpiOut.GPIOutput)
                                    {
                                        gpiNew.GPIOutput.Add(gpiOutLED);
                                        gpiNew.GPIOutput[gpiNew.GPIOutput.Count - 1].GPIOutputUnit = gpiNew;
                                    }

                                    // The search stops after the first converted unit, as in the
                                    // other branches.
                                    break;
                                }
                            }
                        }

                    }

                    // Both GPI trees are rebuilt after any type change, so moved outputs appear
                    // under their new unit.
                    UpdateTreeListGPIOutputUnits();
                    UpdateTreeListGPIInputUnits();

                    // Type edits use the same follow-up logic as protocol edits, for the edited
                    // row.
                    portDeviceGridView_CellChangeLogic(currentPort, e.RowIndex);
                }
                else if (e.ColumnIndex == RouterLevelColumn.Index)
                {

                    // The topology entry is found by the row's name cell, not by the edited cell;
                    // a row whose name cell is null would throw on ToString.
                    TopologyObject sr = Tables.GetSwitcherRouterEntry(portDeviceGridView[portDeviceGridView.PrimaryColumnIndex, e.RowIndex].Value.ToString());

                    // The cell value is copied into LevelNames only when the entry has none yet;
                    // existing level names are kept, and a null cell stores null.
                    if(sr != null && String.IsNullOrEmpty(sr.LevelNames))
                    {
                        if (portDeviceGridView[e.ColumnIndex, e.RowIndex].Value != null)
                        {
                            sr.LevelNames = portDeviceGridView[e.ColumnIndex, e.RowIndex].Value.ToString();
                        }
                        else
                        {
                            sr.LevelNames = null;
                        }
                    }

                    //update resource in-out entries
                    portDeviceGridView[e.ColumnIndex, e.RowIndex].Selected = false;



                    // Interconnects are recomputed for this entry before the grids and tree are
                    // rebuilt from it.
                    UpdateInterconnects(sr);


                    // Level changes alter which dynamic columns exist, so both grids and the
                    // resource tree are rebuilt.
                    UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                    UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
                    UpdateResourceInOutTree();

                    if (sr != null)
                    {
                        // Each of the entry's level nodes is initialised again after the level
                        // change.
                        foreach (LevelNode lvl in sr.LevelNodeNames)
                        {
                            lvl.InitLevelNode();
                        }
                    }

                    // Every switcher/router refreshes its fixed I/O names. A router with resource
                    // info and a non-optional level is handled per level when it has any; every
                    // other device uses the null key. Example: a router with levels "A" and "B"
                    // gets two calls, one with each key; a switcher gets one call with null.
                    for(int i = 0; i < Tables.switcherRouterDeviceList.Count; i++)
                    {
                        if(Tables.switcherRouterDeviceList[i].GetDeviceType() == PortDeviceType.ROUTER && Tables.switcherRouterDeviceList[i].GetResourceDeviceInfo() != null && !Tables.switcherRouterDeviceList[i].GetResourceDeviceInfo().OptionalLevel)
                        {
                            if(Tables.switcherRouterDeviceList[i].Levels.Count > 0)
                            {
                                foreach (String str in Tables.switcherRouterDeviceList[i].Levels.GetLevels())
                                {
                                    UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], str);
                                    // Named inputs and outputs not yet in the I/O tree are added
                                    // for each level key processed.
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
                        else
                        {
                            UpdateFixedResourceIONames(Tables.switcherRouterDeviceList[i], null);
                            AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemInList);
                            AddNamedIONotInIOTree(Tables.switcherRouterDeviceList[i][null]._resourceItemOutList);
                        }
                    }

                    // Availability is rebuilt once, after all switchers and routers are updated.
                    availableResourceDevices.UpdateAvailabilityList();

                }else if (e.ColumnIndex == ParallelPortColumn.Index) //Column was changed
                {
                    // Checks the chosen parallel port against the port type, and it runs only when
                    // both cells hold a value.
                    if (portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value != null && portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value != null)
                    {
                        // A "TXI-Series" port needs the "TXI-Series" type; after the message the
                        // port cell is written with "TXI-Series".
                        if (portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value.ToString() == "TXI-Series" && portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString() != "TXI-Series")
                        {
                            MessageBox.Show("This parallel interface port is only compatible with type TXI-Series", "Port Select Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value = "TXI-Series";
                        }else if (portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString() == "RCP")
                        {
                            // For an RCP type, picking the "TXI-Series" port shows an error but
                            // leaves the cell unchanged.
                            if (portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value.ToString() == "TXI-Series")
                            {
                                MessageBox.Show("Port TXI-Series is only compatible with parallel interface type TXI-Series", "Port Select Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }else if (portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value.ToString() == "Virtual GPI" && portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString() != "Virtual GPI (TCP/IP)" && portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString() != "Virtual GPI (Serial)")
                        {
                            MessageBox.Show("This interface port is only compatible with type Virtual GPI (TCP/IP)", "Port Select Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value = "Virtual GPI";
                        }else if(PortDevice.getThirdPartyGPIPortType(portDeviceGridView[PortTypeColumn.Index, e.RowIndex].Value.ToString()) != PortDeviceType.NONE && portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value.ToString() != "Network")
                        {
                            MessageBox.Show("Third party GPI devices must use 'Network' interface", "Port Select Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            portDeviceGridView[ParallelPortColumn.Index, e.RowIndex].Value = "Network";
                        }
                    }
                }else if (e.ColumnIndex == ParallelAddressColumn.Index)
                {
                    // Any address edit recalculates the addresses in each interface device list
                    // named here, using each list's current sort order.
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

                // Runs after every row edit, whatever the column, so virtual GPI base addresses
                // and sizes stay current.
                SetVirtualGPIOutputSizes();

                // Each GPI input node's displayed values are refreshed, because names, types or
                // sizes may have changed above.
                foreach (TreeNode node in GPIInputTree.Nodes["GPIInNode"].Nodes)
                {
                    UpdateTreeListGPIInputValues(node);
                }

                // No stored original value marks a new row; in that case a switcher/router row
                // must have a topology entry, so one is added under the row's displayed name when
                // none exists.
                if (currentGridView.OriginalValue == null)
                {
                    if(portDeviceGridView.DataSource == PortDeviceList.swrPortDeviceList || portDeviceGridView.DataSource == PortDeviceList.rtrPortDeviceList)
                    {
                        // The bound row is read through the non-generic IList and cast to
                        // ITableEntry for its DisplayedName, which serves as the topology key.
                        ITableEntry newDevice = (ITableEntry)((System.Collections.IList)portDeviceGridView.DataSource)[e.RowIndex];
                        if (Tables.GetSwitcherRouterEntry(newDevice.DisplayedName) == null)
                        {
                            TopologyObject sr = new TopologyObject();
                            sr.Name = newDevice.DisplayedName;
                            sr.PortName = sr.Name;
                            // A new entry starts with both input and output maximums set to "256",
                            // stored as strings.
                            sr.MaxDeviceInputs = (256).ToString();
                            sr.MaxDeviceOutputs = (256).ToString();
                            Tables.Add(Tables.switcherRouterDeviceList, sr);
                            UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                            UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
                            availableResourceDevices.UpdateAvailabilityList();
                        }

                        // The resource tree is rebuilt for new switcher/router rows even when the
                        // entry already existed.
                        UpdateResourceInOutTree();
                    }
                }

                // A UMD port with no UniqueIndex causes indexes to be assigned across the whole
                // bound list, which must be a FilterBindingList<PortDevice> for the cast to
                // succeed.
                if (portDeviceGridView.DataSource == PortDeviceList.umdPortDeviceList && String.IsNullOrEmpty(currentPort.UniqueIndex))
                {
                    PortDeviceList.AssignUniqueIndexToPorts((FilterBindingList<PortDevice>)portDeviceGridView.DataSource);
                }

                // Row validation and the modified flag come last, so they see the state after all
                // updates above.
                portDeviceGridView_PassiveValidation(sender, e.RowIndex);
                SetModifiedSession(true, true);
            }
        }

        /// <summary>
        /// For each virtual GPI port on the GPI list, copies its base address into the output
        /// unit's interface and recomputes the interface size, stored as a string.
        /// </summary>
        private void SetVirtualGPIOutputSizes()
        {
            foreach (PortDevice vgpiPort in PortDeviceList.gpiPortDeviceList)
            {
                if (vgpiPort != null)
                {
                    if (vgpiPort.Type == PortDeviceType.VIRTUAL_GPI_TCPIP || vgpiPort.Type == PortDeviceType.VIRTUAL_GPI_SERIAL)
                    {
                        // Ports without a GPI output unit of the same name are skipped.
                        GPIOutputUnit gpiOutput = Tables.GetGPIOutputUnit(vgpiPort.Name);

                        if (gpiOutput != null)
                        {
                            // The address is written before the port checks, so it is updated even
                            // when the size cannot be computed.
                            gpiOutput.InterfaceUnit.Address = vgpiPort.GPIBaseAddress;
  
                            // With no port, or with a port whose TSISystem is null, the size keeps
                            // its previous value.
                            if(gpiOutput.InterfaceUnit.Port == null)
                            {
                                Utils.Breakpoint();
                            }else if (gpiOutput.InterfaceUnit.Port.TSISystem != null)
                            {
                                int size = 0;
                                if (gpiOutput.InterfaceUnit.Port.Type == PortDeviceType.VIRTUAL_GPI_TCPIP)
                                {
                                    // For TCP/IP the size comes from the system and is copied to
                                    // every VirtualGPIDevice. With several TCP/IP ports, the last
                                    // one processed wins: if the first yields 32 and the second
                                    // 64, every device ends with "64".
                                    size = gpiOutput.InterfaceUnit.Port.TSISystem.CalculateVGPISize();

                                    foreach (VirtualGPIDevice vGPIDevice in Tables.interfaceDeviceVGPIList)
                                    {
                                        if (vGPIDevice != null)
                                        {
                                            vGPIDevice.Size = size.ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    // For serial the size is calculated from this port through the
                                    // system's CalculateV4211Size.
                                    size = gpiOutput.InterfaceUnit.Port.TSISystem.CalculateV4211Size(vgpiPort);
                                }

                                gpiOutput.InterfaceUnit.Size = size.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting SelectedIndex to -1 leaves each port combo box with no selection, and both
        /// override boxes are unchecked.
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

        private void ResetTextEntries()
        {
            portDeviceAddress.Text = "";
            UserName_textBox.Text = "";
            Password_textBox.Text = "";
            DeviceUrl_textbox.Text = "";
            portPortNum1.Text = "";
            portPortNum2.Text = "";
            portIP1.Text = "0.0.0.0";
            portIP2.Text = "0.0.0.0";
        }
    }
}
