/*
 * Turns imported tally-system definitions, held in static lists, into entries in the application's
 * shared tables, and refreshes the main form's trees and grids to match. An importer fills the
 * nine lists, and each public Map method walks one list, reusing or creating port devices,
 * interface devices, destinations, sources, tally entries, UMD devices and expressions. Each Map
 * method first re-invokes itself synchronously on the main form's UI thread when called from
 * another thread, and traces any exception instead of propagating it. The lists are created by the
 * constructor, and SetMainForm must run before any method that touches _mainForm.
 * MapResourceDevices must run before MapResourceItems and MapResourceOutputs, and MapMonitorWalls
 * before MapDisplayUnits, because the later methods look up entries the earlier ones add.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
#region Using directives
using TallyConsoleApplication;
#endregion

namespace TallyConsoleApplication
{
    /// <summary>
    /// Derives from Control, which gives InvokeThis the IsDisposed, IsHandleCreated, InvokeRequired
    /// and BeginInvoke members it relies on; the mapping methods themselves marshal through
    /// frmTallySystem.mainFormControl instead.
    /// </summary>
    public class TSCTables : Control
    {
        /// <summary>
        /// The nine static lists are shared by every instance and by the static members; an
        /// importer fills them, and the Map methods only read them, except MapDisplayUnits, which
        /// writes changed entries back into displayUnits.
        /// </summary>
        public static List<DisplayUnitDefinition> displayUnits;
        public static List<ResourceDeviceDefinition> resourceDevices;
        public static List<ResourceItemDefinition> resourceItems;
        public static List<ResourceOutputDefinition> resourceOutputs;
        public static List<SignalPathDefinition> signalPaths;
        public static List<GPIOutputDefinition> gpiOutputs;
        public static List<GPIInputDefinition> gpiInputs;
        public static List<MonitorWallDefinition> monitorWalls;
        public static List<VariableControlDefinition> variableControl;
        /// <summary>
        /// Main form used by the private helpers and the Map methods to refresh trees, update
        /// dynamic grid columns and reach the parallel address map; it stays null until SetMainForm
        /// is called, so those methods throw before then and the exception is only traced.
        /// </summary>
        private frmTallySystem _mainForm;

        public void SetMainForm(frmTallySystem mainForm)
        {
            _mainForm = mainForm;
        }

        /// <summary>
        /// Every construction replaces all nine static lists with new empty ones, so a second
        /// instance discards data loaded through the first, and any outside code still holding the
        /// old list objects no longer sees what is added afterwards.
        /// </summary>
        public TSCTables()
        {
            displayUnits = new List<DisplayUnitDefinition>();
            resourceDevices = new List<ResourceDeviceDefinition>();
            resourceItems = new List<ResourceItemDefinition>();
            resourceOutputs = new List<ResourceOutputDefinition>();
            signalPaths = new List<SignalPathDefinition>();
            gpiOutputs = new List<GPIOutputDefinition>();
            gpiInputs = new List<GPIInputDefinition>();
            monitorWalls = new List<MonitorWallDefinition>();
            variableControl = new List<VariableControlDefinition>();
        }

        /// <summary>
        /// Empties the lists in place, so the list objects keep their identity for anyone holding
        /// them. The fields are not initialised at their declaration, so calling this before any
        /// constructor has run throws NullReferenceException.
        /// </summary>
        public static void ClearTSCData()
        {
            displayUnits.Clear();
            resourceDevices.Clear();
            resourceItems.Clear();
            resourceOutputs.Clear();
            signalPaths.Clear();
            gpiOutputs.Clear();
            gpiInputs.Clear();
            monitorWalls.Clear();
            variableControl.Clear();
        }

        /// <summary>
        /// Maps an interface index to a one-character ID by position: 0 to 9 give the digits, 10
        /// gives 'A', 35 gives 'Z' and 36 gives 'g', for 56 characters in total.
        /// PortDefinition.InterfaceID indexes it with InterfaceIdx as is, while MapDisplayUnits
        /// indexes it with InterfaceIdx minus one.
        /// </summary>
        public static string InterfaceIDList = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZghijklmnopqrstuvwxyz";
        /// <summary>
        /// Translates CommPort2Idx into SecondaryPort: index 0 yields 1, index 1 yields 0, and
        /// indices 2 to 11 yield themselves; any other index throws IndexOutOfRangeException.
        /// </summary>
        public static int[] PortIndexList = new[] { 1, 0, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

        /// <summary>
        /// Four octets stored as plain ints with no range check; ToString and the hex properties of
        /// PortDefinition format them as they are.
        /// </summary>
        public struct IPAddress
        {
            public int octet1;

            public int octet2;

            public int octet3;

            public int octet4;

            public override string ToString()
            {
                return String.Format("{0}.{1}.{2}.{3}", octet1, octet2, octet3, octet4);
            }
        }

        /// <summary>
        /// Definition of ports used by different devices 
        /// </summary>
        public struct PortDefinition
        {
            /// <summary>
            /// Zero means no interface: SetPortConfiguration looks up a TSI system only when this
            /// is above zero, while AddTSISystem finds or creates one keyed by this value's decimal
            /// text for every value, zero included.
            /// </summary>
            public int InterfaceIdx;

            public string InterfaceID
            {
                get
                {
                    // Indexes InterfaceIDList with InterfaceIdx directly, so InterfaceIdx 10 gives
                    // "A"; a negative index or one of 56 or more throws. MapGPIInputs and
                    // MapGPIOutputs compare this string with a port's TSISystem.InterfaceID.
                    return InterfaceIDList[InterfaceIdx].ToString();
                }
            }

            /// <summary>
            /// Zero-based COM port index; the code turns it into "COM" + (index + 1), so 0 becomes
            /// "COM1", and a negative value leaves the primary COM port unset.
            /// </summary>
            public int CommPortIdx;

            public int SecondaryPort
            {
                get
                {
                    // Goes through PortIndexList rather than adding one, so CommPort2Idx 0 reads
                    // as 1 and 1 reads as 0, whereas SecondaryCOMPort is built as "COM" +
                    // (CommPort2Idx + 1).
                    return PortIndexList[CommPort2Idx];
                }
            }

            /// <summary>
            /// Zero-based secondary COM port index; a negative value leaves SecondaryCOMPort unset,
            /// and values outside 0 to 11 make SecondaryPort throw.
            /// </summary>
            public int CommPort2Idx;

            /// <summary>
            /// Slash-separated "baud/databits/parity" with an optional fourth "stopbits" part.
            /// "9600/8/N" sets three fields and marks the port as overridden while keeping the
            /// template's default stop bits; a string with fewer than three parts is ignored
            /// entirely and the template defaults stay.
            /// </summary>
            public string CommSettings;

            public IPAddress IP1;

            public string IPAddress1Hex
            {
                get
                {
                    return String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", IP1.octet1, IP1.octet2, IP1.octet3, IP1.octet4);
                }
            }

            public IPAddress IP2;

            public string IPAddress2Hex
            {
                get
                {
                    return String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", IP2.octet1, IP2.octet2, IP2.octet3, IP2.octet4);
                }
            }

            /// <summary>
            /// Copied to a port's DeviceAddress when its template uses device addresses; for 4211
            /// resource ports it moves to GPIBaseAddress instead, and for GPI outputs it becomes
            /// the output's or LED's Address.
            /// </summary>
            public int BaseAddress;

            /// <summary>
            /// Becomes the Size of a GPI output or control panel LED in MapGPIOutputs.
            /// </summary>
            public int Size;

            public string UserName;

            public string Password;

            public string DeviceUrl;
        }

        /// <summary>
        /// One imported switcher, router or control panel; MapResourceDevices turns Port and
        /// ProtocolName into a resource port device and Name into the device's name.
        /// </summary>
        public struct ResourceDeviceDefinition
        {
            public string Name;

            public string ProtocolName;

            public PortDefinition Port;

            public int InputCount 
            {
                get
                {
                    // Fixed at 256 for every device; MapResourceDevices writes it as the text
                    // "256" into TopologyObject.MaxDeviceInputs, and OutputCount does the same for
                    // MaxDeviceOutputs.
                    return 256;
                }
            }

            public int OutputCount
            {
                get
                {
                    return 256;
                }
            }
        }

        /// <summary>
        /// One imported display or UMD. Section, SectionStart and SectionWidth are parallel arrays
        /// read with the same index, so SectionStart and SectionWidth need at least as many entries
        /// as Section or MapDisplayUnits throws.
        /// </summary>
        public struct DisplayUnitDefinition 
        {
            public string Name;

            public string Serial;

            public PortDefinition Port;

            /// <summary>
            /// Selects the status device template and the branch taken in MapDisplayUnits, which
            /// can rewrite a UT_D3C1 type to UT_EVERTZ_RDU1100 and store the changed definition
            /// back into displayUnits.
            /// </summary>
            public StatusDeviceTypes Type;

            public int AddressBase;

            public int Size;

            /// <summary>
            /// Carried with the definition; MapDisplayUnits does not read it.
            /// </summary>
            public int Intensity;

            public int[] SectionStart;

            public int[] SectionWidth;

            /// <summary>
            /// A section whose Control is null or empty is skipped; when no section has a control,
            /// MapDisplayUnits creates one UMD device for the whole unit.
            /// </summary>
            public SectionDefinition[] Section;

            public LayoutDefinition Layout;
        }

        public struct GPIInputDefinition
        {
            public PortDefinition Port;
        }

        public struct GPIOutputDefinition 
        {
            public string Name;

            public PortDefinition Port;

            public string Control;
            
            public int TVar;
        }

        /// <summary>
        /// Placement on a monitor wall. LayoutIndex picks the entry of Tables.monitorWallList and
        /// is used only when below its count; X and Y become grid coordinates (X + 1) * 12 and Y +
        /// 2; RackUnits is cast to LayoutObjectType; a RelativePos of 0 becomes true.
        /// </summary>
        public struct LayoutDefinition 
        {
            public int LayoutIndex;

            public int X;

            public int Y;

            public int RackUnits;

            public int RelativePos;
        }

        /// <summary>
        /// Lets each Map method pass itself to Control.Invoke and rerun synchronously on the UI
        /// thread.
        /// </summary>
        private delegate void MappingDelegate();

        public struct MonitorWallDefinition
        {
            public string Name;
        }

        /// <summary>
        /// One imported input or output of a resource device. StyleA and StyleB index
        /// Constants.STYLEA_TYPES and Constants.STYLEB_TYPES, Type chooses input, output or both,
        /// and an InputName carrying a level in brackets is cut back to the part before '['.
        /// </summary>
        public struct ResourceItemDefinition
        {
            public string InputName;

            public string ShortName;

            public string LongName;

            public string ResourceDeviceName;

            public ResourceType Type;

            public int Priority;

            public int StyleA;

            public int StyleB;
        }

        /// <summary>
        /// One imported output. If ResourceDeviceName names a control panel, the output becomes an
        /// LED whose port's GPIBaseAddress is Control; otherwise "device::output" becomes a
        /// destination whose raw control is Control.
        /// </summary>
        public struct ResourceOutputDefinition
        {
            public string OutputName;

            public string ResourceDeviceName;

            public string Control;

            public int TVar;
        }
        
        /// <summary>
        /// Control is the section's raw expression; a null or empty Control makes MapDisplayUnits
        /// skip that section.
        /// </summary>
        public struct SectionDefinition
        {
            public string Control;

            public int Format;

            public bool Locked;

            public int TVar;
        }
 
        /// <summary>
        /// One destination of a complete signal path; MapInterconnects maps DestinationResource
        /// through the default DA import name and derives a router level from Destination.
        /// </summary>
        public struct SignalDestination
        {
            public string Destination;

            public string DestinationResource;

            public string DestinationInputName;
        }

        /// <summary>
        /// IsCompletePath selects how MapInterconnects treats the path: false turns Origin itself
        /// into a tally destination, true walks Destinations. SignalUsage chooses the program or
        /// preset tally type, and a path with a null or empty OriginOutputName is skipped.
        /// </summary>
        public struct SignalPathDefinition
        {
            public string Name;

            public int Type;

            public string Origin;

            public string OriginResource;

            public string OriginOutputName;

            public List<SignalDestination> Destinations;

            public SignalUsageType SignalUsage;

            public bool IsCompletePath;
        }

        /// <summary>
        /// Becomes a global expression in MapGlobalExpressions, with Name as its key and Control as
        /// its expression text.
        /// </summary>
        public struct VariableControlDefinition
        {
            public string Name;

            public string Control;
        }

        public delegate void VoidDelegate();
        
        /// <summary>
        /// Runs dlg on this control's UI thread. From another thread it queues dlg with BeginInvoke
        /// and returns without waiting; on the UI thread it runs dlg at once. When the control is
        /// disposed or has no window handle yet, dlg is dropped and only a log entry is written;
        /// function and line serve only that log entry.
        /// </summary>
        public void InvokeThis(VoidDelegate dlg, string function, string line)
        {
            if (this.IsDisposed)
            {
                Utils.WriteErrorLog4("This object already disposed", function, line, Utils.ErrorLogMode.MESSAGE);
                return;
            }

            if (this.IsHandleCreated)
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(dlg);
                }
                else
                {
                    dlg.Invoke();
                }
            }
            else
            {
                Utils.WriteErrorLog4("null handle", function, line, Utils.ErrorLogMode.MESSAGE);
            }
        }

        public void RefreshSourceGridView()
        {
            // Only repaints the source grid; no table data changes.
            frmTallySystem.GetGridView(GridType.SOURCE).Refresh();
        }

        public void RefreshUmdGridView()
        {
            frmTallySystem.GetGridView(GridType.UMD_DEVICE).Refresh();
        }

        /// <summary>
        /// Scans every row of Tables.sourceList and, for each row whose Name equals sourceName,
        /// rewrites the long name, short name, StyleA and StyleB cells through ts, using the list
        /// index i as the grid row. There is no break, so duplicate names are all updated; an
        /// exception ends the scan and is traced.
        /// </summary>
        public void UpdateSourceOverride(frmTallySystem ts, Session session, string sessionFilename, string sourceName, string shortName, string longName, string StyleA, string StyleB)
        {
            Source sourceEntry;
            DynamicTableGridView sourceGrid = frmTallySystem.GetGridView(GridType.SOURCE);

            Trace.WriteLine1(Utils.__FUNCTION__("UpdateSourceOverride") + " " + sourceName);
            Utils.WriteDebugOutput12(Utils.__FUNCTION__("UpdateSourceOverride") + " " + string.Format("{0} {1} {2} ", sourceName, shortName, longName), 4);

            try
            {
                for (int i = 0; i < Tables.sourceList.Count; i++)
                {
                    sourceEntry = Tables.sourceList[i];

                    Utils.WriteDebugOutput12(Utils.__FUNCTION__("UpdateSourceOverride") + "SourceEntry=" + sourceEntry.Name, 4);

                    if (sourceEntry.Name == sourceName)
                    {
                        Utils.WriteDebugOutput12(Utils.__FUNCTION__("UpdateSourceOverride") + " " + string.Format("{0} {1} {2} (written) ", sourceName, shortName, longName), 4);
                        ts.UpdateSourceCellLongName(sourceGrid, i, longName);
                        ts.UpdateSourceCellShortName(sourceGrid, i, shortName);
                        ts.UpdateSourceCellStyleA(sourceGrid, i, StyleA);
                        ts.UpdateSourceCellStyleB(sourceGrid, i, StyleB);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        /// <summary>
        /// Writes per-device values into the source grid's dynamic columns for the first
        /// Tables.sourceList row named sourceName. For each of the first TargetCount targets it
        /// scans the dynamic columns, starting at DynamicColumnIndex, and sets the first cell whose
        /// column target device matches; TargetCount larger than Targets.Length throws and ends the
        /// update.
        /// </summary>
        public void UpdateSourceTargets(string sourceName, XmlEntensionSourceTargetEntry[] Targets, int TargetCount)
        {
            DynamicTableGridView sourceGrid = frmTallySystem.GetGridView(GridType.SOURCE);

            Trace.WriteLine1(Utils.__FUNCTION__("UpdateSourceTargets") + " " + sourceName);

            try
            {
                for (int row = 0; row < Tables.sourceList.Count; row++)
                {
                    Source dataEntry = Tables.sourceList[row];

                    Trace.TraceEvent(dataEntry.Name + " " + sourceName);
                    if (dataEntry.Name == sourceName)
                    {
                        for (int target = 0; target < TargetCount; target++)
                        {
                            if (sourceGrid.HasDynamicColumns())
                            {
                                for (int col = sourceGrid.DynamicColumnIndex; col < sourceGrid.ColumnCount; col++)
                                {
                                    // Columns without dynamic-column information are passed over,
                                    // so only dynamic columns can receive a target value.
                                    DynamicColumnInfo columnInfo = sourceGrid.FindDynamicColumnName(sourceGrid.Columns[col].Name);
                                                    
                                    if (null != columnInfo)
                                    {
                                        string colDevice = columnInfo.Target;
                                        // The column target may carry a bracketed suffix; "SW1[2]"
                                        // is cut to "SW1" before being compared with the target's
                                        // device name, while a name without '[' is compared
                                        // unchanged.
                                        int idx = colDevice.IndexOf("[");

                                        if (idx >= 0)
                                        {
                                            colDevice = colDevice.Substring(0, idx);
                                        }

                                        if (colDevice == Targets[target].target)
                                        {
                                            Trace.WriteLine1(Utils.__FUNCTION__("UpdateSourceTargets") + " " + Utils.__LINE__());
                                            try
                                            {
                                                // A failure writing one cell is logged and the
                                                // column scan still stops, so the remaining targets
                                                // are still processed.
                                                sourceGrid[col, row].Value = Targets[target].value;
                                                Trace.WriteLine1(Utils.__FUNCTION__("UpdateSourceTargets") + string.Format(" row={0} col={1} tg={2} Src={3} Dev={4} Inp={5} ", row, col, target, sourceName, colDevice, Targets[target].value));
                                            }
                                            catch (Exception ex)
                                            {
                                                Utils.WriteErrorLog4(ex.Message, Utils.__FUNCTION__("UpdateSourceTargets"), Utils.__LINE__(), Utils.ErrorLogMode.MESSAGE);
                                            }
                                            // Stops at the first matching column, so when several
                                            // columns share a device only the leftmost gets the
                                            // value.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Only the first source row with this name is updated; later rows with the
                        // same name keep their old values.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        /// <summary>
        /// Sets ControlOverride on every UMD device the name matches in any of eight forms: the
        /// device's Name, DisplayedName, PrimaryKey or PrimaryName, alone or prefixed by
        /// "PortName::". For example port "UMD_Port_0" and name "CAM1" also match
        /// "UMD_Port_0::CAM1". Nothing is refreshed here; RefreshUmdGridView does that separately.
        /// </summary>
        public void UpdateUmdTextOverride(string UmdName, string TextOverride)
        {
            frmTallySystem.GetGridView(GridType.UMD_DEVICE);
            UMDDevice dataEntry;

            for (int row = 0; row < Tables.umdDeviceList.Count; row++)
            {
                dataEntry = Tables.umdDeviceList[row];
                if (UmdName == dataEntry.Name)
                {
                    dataEntry.ControlOverride = TextOverride;
                }
                else if (UmdName == (dataEntry.PortName + "::" + dataEntry.Name))
                {
                    dataEntry.ControlOverride = TextOverride;
                }
                else if (UmdName == dataEntry.DisplayedName)
                {
                    dataEntry.ControlOverride = TextOverride;
                }
                else if (UmdName == (dataEntry.PortName + "::" + dataEntry.DisplayedName))
                {
                    dataEntry.ControlOverride = TextOverride;
                }
                else if (UmdName == dataEntry.PrimaryKey)
                {
                    dataEntry.ControlOverride = TextOverride;
                }
                else if (UmdName == (dataEntry.PortName + "::" + dataEntry.PrimaryKey))
                {
                    dataEntry.ControlOverride = TextOverride;
                }
                else if (UmdName == dataEntry.PrimaryName)
                {
                    dataEntry.ControlOverride = TextOverride;
                }
                else if (UmdName == (dataEntry.PortName + "::" + dataEntry.PrimaryName))
                {
                    dataEntry.ControlOverride = TextOverride;
                }
            }
        }

        /// <summary>
        /// Finds a UMD port by exact name. On a miss it returns a new PortDevice that is not in any
        /// list and sets newPort to true, leaving it to the caller to name and add it.
        /// </summary>
        public static PortDevice GetUMDPort(string PortName, out bool newPort)
        {
            PortDevice dataEntry;
            for (int row = 0; row < PortDeviceList.umdPortDeviceList.Count; row++)
            {
                dataEntry = PortDeviceList.umdPortDeviceList[row];

                if (PortName == dataEntry.Name)
                {
                    newPort = false;
                    return dataEntry;
                }
            }
            newPort = true;
            return new PortDevice();
        }

        /// <summary>
        /// Returns the first UMD device whose Name matches. On a miss it returns a new UMDDevice
        /// that is not in Tables.umdDeviceList, never null, so callers cannot test the result
        /// against null.
        /// </summary>
        public static UMDDevice GetUMDDevice(string UmdName)
        {
            UMDDevice dataEntry;
            for (int row = 0; row < Tables.umdDeviceList.Count; row++)
            {
                dataEntry = Tables.umdDeviceList[row];
                if (UmdName == dataEntry.Name)
                {
                    return dataEntry;
                }
            }
            return new UMDDevice();
        }

        /// <summary>
        /// Finds the TSI system whose InterfaceNumber equals interfaceNumber's decimal text and
        /// returns its name; otherwise creates an active one named "TSI_" + (count + 1), so with
        /// two systems present the new one is "TSI_3", adds it and refreshes the TSI tree.
        /// </summary>
        private string AddTSISystem(int interfaceNumber)
        {
            foreach (TSISystem t in TSISystemList.tsiSystemList)
            {
                if (t.InterfaceNumber == interfaceNumber.ToString())
                {
                    return t.Name;
                }
            }

            string name = "TSI_" + (TSISystemList.tsiSystemList.Count + 1).ToString();
            TSISystem tsiSystem = new TSISystem();
            tsiSystem.Active = true;
            tsiSystem.Name = name;
            tsiSystem.InterfaceNumber = interfaceNumber.ToString();

            Tables.Add(TSISystemList.tsiSystemList, tsiSystem);
            // Needs _mainForm, so SetMainForm must already have run whenever a new TSI system can
            // be created.
            _mainForm.UpdateTreeListTSINames();

            return name;
        }

        /// <summary>
        /// Configures portDevice from the status device template for sdType and the imported port.
        /// Template defaults are written first and imported values then overwrite them; it returns
        /// false, leaving portDevice unchanged, when there is no template or the template has no
        /// port information.
        /// </summary>
        private bool SetPortConfiguration(ref PortDevice portDevice, PortDefinition pd, StatusDeviceTypes sdType)
        {
            StatusDeviceTemplate.StatusDeviceInfo info = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfo(sdType);
            if (null != info)
            {
                if (info.Port != null)
                {
                    if (info.Port.UseComm)
                    {
                        // Template defaults are written first, so a port without usable
                        // CommSettings still carries complete serial parameters.
                        portDevice.BaudRate = info.Port.DefaultBaudRate.ToString();
                        portDevice.DataBits = info.Port.DefaultDataBits.ToString();
                        portDevice.StopBits = info.Port.DefaultStopBits.ToString();
                        portDevice.Parity = info.Port.DefaultParity;
                        if (pd.CommSettings != null)
                        {
                            string[] settings = pd.CommSettings.Split('/');
                            if (settings.Length >= 3)
                            {
                                portDevice.BaudRate = settings[0];
                                portDevice.DataBits = settings[1];
                                portDevice.Parity = settings[2];
                                // Marks the serial settings as imported, which later stops
                                // SetDefaultCommParameters from replacing them.
                                portDevice.OverrideCommSettings = true;
                                if (settings.Length > 3)
                                {
                                    portDevice.StopBits = settings[3];
                                }
                            }
                        }
                        if (pd.CommPortIdx >= 0)
                        {
                            // CommPortIdx 0 gives "COM1" and 3 gives "COM4"; negative indices
                            // leave the existing COM port name in place.
                            portDevice.PrimaryCOMPort = "COM" + (pd.CommPortIdx + 1).ToString();
                        }
                        if (pd.CommPort2Idx >= 0)
                        {
                            portDevice.SecondaryCOMPort = "COM" + (pd.CommPort2Idx + 1).ToString();
                        }
                    }
                    if (info.Port.UseUsernamePassword)
                    {
                        portDevice.UserName = pd.UserName;
                        portDevice.Password = pd.Password;
                    }
                    if (info.Port.UseDeviceUrl)
                    {
                        portDevice.DeviceUrl = pd.DeviceUrl;  
                    }
                    if (info.Port.UseTCPIP)
                    {
                        portDevice.IPAddress1 = pd.IP1.ToString();
                        // The address object gets the imported IP together with the template's
                        // default network port, while IPAddress1 keeps the plain dotted string.
                        portDevice.GetIPAddress1().SetAddress(pd.IP1.ToString(), info.Port.DefaultPrimaryNetworkPort.ToString());
                        
                        if (info.Port.UseSecondaryTCPIP)
                        {
                            portDevice.IPAddress2 = pd.IP2.ToString();
                            portDevice.GetIPAddress2().SetAddress(pd.IP2.ToString(), info.Port.DefaultSecondaryNetworkPort.ToString());
                        }
                    }
                    if (info.Port.UseDeviceAddress)
                    {
                        portDevice.DeviceAddress = pd.BaseAddress.ToString();
                    }
                    // A TSI name is set only when InterfaceIdx is above zero and a TSI system with
                    // the matching one-character ID exists; otherwise TSIName keeps its previous
                    // value.
                    if (pd.InterfaceIdx > 0)
                    {
                        TSISystem ti = TSISystemList.GetTSISystemFromID(pd.InterfaceID);
                        if (null != ti)
                        {
                            portDevice.TSIName = ti.Name;
                        }
                    }
                    portDevice.Protocol = info.ProtocolName;
                    portDevice.deviceInfo = info;
                    portDevice.Type = info.Type;
                    // Runs only when no imported CommSettings were applied, and only after
                    // Protocol, deviceInfo and Type have been assigned from the template.
                    if (!portDevice.OverrideCommSettings)
                    {
                        portDevice.SetDefaultCommParameters(portDevice);
                    }
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Reconfigures the UMD port named deviceName from the imported port and returns it, or
        /// returns null when no UMD port has that name. The boolean result of SetPortConfiguration
        /// is ignored, so a missing template leaves the port as it was, apart from the SmartView IP
        /// list.
        /// </summary>
        private PortDevice UpdateStatusPortDevice(string deviceName, PortDefinition pd, StatusDeviceTypes sdType)
        {
            PortDevice dataEntry;
            for (int row = 0; row < PortDeviceList.umdPortDeviceList.Count; row++)
            {
                dataEntry = PortDeviceList.umdPortDeviceList[row];

                if (dataEntry.Name == deviceName)
                {
                    SetPortConfiguration(ref dataEntry, pd, sdType);
                    if (sdType == StatusDeviceTypes.UT_SMVPN)
                    {
                        if (!dataEntry.MVPIPAddressList.Contains(pd.IP1.ToString()))
                        {
                            dataEntry.MVPIPAddressList.Add(pd.IP1.ToString());
                        }
                    }
                    // Stores the entry back into its row after the changes made through the ref
                    // parameter.
                    PortDeviceList.umdPortDeviceList[row] = dataEntry;
                    return dataEntry;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the interface device bound to portDevice, creating one when needed, for seven
        /// parallel port types; each type keeps its own table. An existing device is reused when
        /// its Port compares equal to portDevice with ==; otherwise a new one gets a type prefix
        /// plus (count + 1), Address and DeviceAddress "0", and a per-type Size. Any other port
        /// type returns null.
        /// </summary>
        private ParallelInterfaceDevice AddParallelInterfaceDevice(PortDevice portDevice)
        {
            if (PortDeviceType.PARALLEL_4211 == portDevice.Type)
            {
                Parallel4211Device parallelInterfaceDevice;
                for (int idx = 0; idx < Tables.interfaceDevice4211List.Count; idx++)
                {
                    parallelInterfaceDevice = Tables.interfaceDevice4211List[idx];
                    if (parallelInterfaceDevice.Port == portDevice)
                    {
                        return parallelInterfaceDevice;
                    }
                }

                parallelInterfaceDevice = new Parallel4211Device();
                // With two 4211 devices present the new one is named "4211-3"; 4211 devices get 40
                // as their size, while RCP devices get 20 and Grass Valley LDK devices 256.
                parallelInterfaceDevice.Name = "4211-" + (Tables.interfaceDevice4211List.Count + 1).ToString();
                parallelInterfaceDevice.Port = portDevice;
                parallelInterfaceDevice.Size = "40";
                parallelInterfaceDevice.Address = "0";
                parallelInterfaceDevice.DeviceAddress = "0";
                Tables.Add(Tables.interfaceDevice4211List, parallelInterfaceDevice);

                return parallelInterfaceDevice;
            }
            else if (PortDeviceType.RCP == portDevice.Type)
            {
                RCPDevice parallelInterfaceDevice;
                for (int idx = 0; idx < Tables.interfaceDeviceRCPList.Count; idx++)
                {
                    parallelInterfaceDevice = Tables.interfaceDeviceRCPList[idx];
                    if (parallelInterfaceDevice.Port == portDevice)
                    {
                        return parallelInterfaceDevice;
                    }
                }

                parallelInterfaceDevice = new RCPDevice();
                parallelInterfaceDevice.Name = "RCP-" + (Tables.interfaceDeviceRCPList.Count + 1).ToString();
                parallelInterfaceDevice.Port = portDevice;
                parallelInterfaceDevice.Size = "20";
                parallelInterfaceDevice.Address = "0";
                parallelInterfaceDevice.DeviceAddress = "0";
                Tables.Add(Tables.interfaceDeviceRCPList, parallelInterfaceDevice);

                return parallelInterfaceDevice;
            }
            else if (PortDeviceType.PARALLEL_EMBER_PLUS == portDevice.Type)
            {
                ParallelEmberPlusDevice parallelInterfaceDevice;
                for (int idx = 0; idx < Tables.interfaceDeviceEmberPlusList.Count; idx++)
                {
                    parallelInterfaceDevice = Tables.interfaceDeviceEmberPlusList[idx];
                    if (parallelInterfaceDevice.Port == portDevice)
                    {
                        return parallelInterfaceDevice;
                    }
                }

                parallelInterfaceDevice = new ParallelEmberPlusDevice();
                parallelInterfaceDevice.Name = "EmberPlus-" + (Tables.interfaceDeviceEmberPlusList.Count + 1).ToString();
                parallelInterfaceDevice.Port = portDevice;
                parallelInterfaceDevice.Size = "40";
                parallelInterfaceDevice.Address = "0";
                parallelInterfaceDevice.DeviceAddress = "0";
                Tables.Add(Tables.interfaceDeviceEmberPlusList, parallelInterfaceDevice);

                return parallelInterfaceDevice;
            }
            else if (PortDeviceType.PARALLEL_GRASS_VALLEY_LDK == portDevice.Type)
            {
                ParallelGrassValleyLDKDevice parallelInterfaceDevice;
                for (int idx = 0; idx < Tables.interfaceDeviceGrassValleyLDKList.Count; idx++)
                {
                    parallelInterfaceDevice = Tables.interfaceDeviceGrassValleyLDKList[idx];
                    if (parallelInterfaceDevice.Port == portDevice)
                    {
                        return parallelInterfaceDevice;
                    }
                }

                parallelInterfaceDevice = new ParallelGrassValleyLDKDevice();
                parallelInterfaceDevice.Name = "GrassValleyLDK-" + (Tables.interfaceDeviceGrassValleyLDKList.Count + 1).ToString();
                parallelInterfaceDevice.Port = portDevice;
                parallelInterfaceDevice.Size = "256";
                parallelInterfaceDevice.Address = "0";
                parallelInterfaceDevice.DeviceAddress = "0";
                Utils.WriteDebugOutput49(string.Format("device size is {0} ",  parallelInterfaceDevice.Size), Utils.__FUNCTION__("AddParallelInterfaceDevice"), Utils.__LINE__(727));
                Tables.Add(Tables.interfaceDeviceGrassValleyLDKList, parallelInterfaceDevice);

                return parallelInterfaceDevice;
            }
            else if (PortDeviceType.PARALLEL_MODBUS_RTU == portDevice.Type)
            {
                ParallelModbusRtuDevice parallelInterfaceDevice;
                for (int idx = 0; idx < Tables.interfaceDeviceModbusRtuList.Count; idx++)
                {
                    parallelInterfaceDevice = Tables.interfaceDeviceModbusRtuList[idx];
                    if (parallelInterfaceDevice.Port == portDevice)
                    {
                        return parallelInterfaceDevice;
                    }
                }

                parallelInterfaceDevice = new ParallelModbusRtuDevice();
                parallelInterfaceDevice.Name = "ModbusRtu-" + (Tables.interfaceDeviceModbusRtuList.Count + 1).ToString();
                parallelInterfaceDevice.Port = portDevice;
                parallelInterfaceDevice.Size = "40";
                parallelInterfaceDevice.Address = "0";
                parallelInterfaceDevice.DeviceAddress = "0";
                Tables.Add(Tables.interfaceDeviceModbusRtuList, parallelInterfaceDevice);
                
                return parallelInterfaceDevice;
            }
            else if (PortDeviceType.PARALLEL_MODBUS_ASCII == portDevice.Type)
            {
                ParallelModbusAsciiDevice parallelInterfaceDevice;
                for (int idx = 0; idx < Tables.interfaceDeviceModbusAsciiList.Count; idx++)
                {
                    parallelInterfaceDevice = Tables.interfaceDeviceModbusAsciiList[idx];
                    if (parallelInterfaceDevice.Port == portDevice)
                    {
                        return parallelInterfaceDevice;
                    }
                }

                parallelInterfaceDevice = new ParallelModbusAsciiDevice();
                parallelInterfaceDevice.Name = "ModbusAscii-" + (Tables.interfaceDeviceModbusAsciiList.Count + 1).ToString();
                parallelInterfaceDevice.Port = portDevice;
                parallelInterfaceDevice.Size = "40";
                parallelInterfaceDevice.Address = "0";
                parallelInterfaceDevice.DeviceAddress = "0";
                Tables.Add(Tables.interfaceDeviceModbusAsciiList, parallelInterfaceDevice);

                return parallelInterfaceDevice;
            }
            else if (PortDeviceType.PARALLEL_SMPTE_2110 == portDevice.Type)
            {
                ParallelSmpte2110Device parallelInterfaceDevice;
                for (int idx = 0; idx < Tables.interfaceDeviceSmpte2110List.Count; idx++)
                {
                    parallelInterfaceDevice = Tables.interfaceDeviceSmpte2110List[idx];
                    if (parallelInterfaceDevice.Port == portDevice)
                    {
                        return parallelInterfaceDevice;
                    }
                }

                parallelInterfaceDevice = new ParallelSmpte2110Device();
                parallelInterfaceDevice.Name = "Smpte2110-" + (Tables.interfaceDeviceSmpte2110List.Count + 1).ToString();
                parallelInterfaceDevice.Port = portDevice;
                parallelInterfaceDevice.Size = "40";
                parallelInterfaceDevice.Address = "0";
                parallelInterfaceDevice.DeviceAddress = "0";
                Tables.Add(Tables.interfaceDeviceSmpte2110List, parallelInterfaceDevice);

                return parallelInterfaceDevice;
            }
            else if (PortDeviceType.PARALLEL_FUTURE == portDevice.Type)
            {
                ParallelFutureDevice parallelInterfaceDevice;
                for (int idx = 0; idx < Tables.interfaceDeviceFutureList.Count; idx++)
                {
                    parallelInterfaceDevice = Tables.interfaceDeviceFutureList[idx];
                    if (parallelInterfaceDevice.Port == portDevice)
                    {
                        return parallelInterfaceDevice;
                    }
                }

                parallelInterfaceDevice = new ParallelFutureDevice();
                parallelInterfaceDevice.Name = "Future-" + (Tables.interfaceDeviceFutureList.Count + 1).ToString();
                parallelInterfaceDevice.Port = portDevice;
                parallelInterfaceDevice.Size = "40";
                parallelInterfaceDevice.Address = "0";
                parallelInterfaceDevice.DeviceAddress = "0";
                Tables.Add(Tables.interfaceDeviceFutureList, parallelInterfaceDevice);

                return parallelInterfaceDevice;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates and registers a UMD port configured for sdType. If the template lookup fails it
        /// returns a new PortDevice that is in no list. If a UMD port with the chosen name already
        /// exists, that existing port is returned unchanged and the freshly configured one is
        /// discarded.
        /// </summary>
        private PortDevice AddUMDPortDevice(string deviceName, PortDefinition pd, StatusDeviceTypes sdType)
        {
            PortDevice portDevice = new PortDevice();

            if (SetPortConfiguration(ref portDevice, pd, sdType))
            {
                if (sdType == StatusDeviceTypes.UT_SMVPN)
                {
                    if (!portDevice.MVPIPAddressList.Contains(pd.IP1.ToString()))
                    {
                        portDevice.MVPIPAddressList.Add(pd.IP1.ToString());
                    }
                }

                // Always assigned, so even InterfaceIdx 0 yields a TSI system, and this replaces
                // any TSIName that SetPortConfiguration set.
                portDevice.TSIName = AddTSISystem(pd.InterfaceIdx);

                FilterBindingList<PortDevice> ports = null;

                string portName = "";

                StatusDeviceTemplate.StatusDeviceInfo info = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfo(sdType);

                if (null != info)
                {
                    if (info.Type == PortDeviceType.UMD)
                    {
                        ports = PortDeviceList.umdPortDeviceList;

                        // An empty name is generated from the current count: with three UMD ports
                        // present the new one is "UMD_Port_3". Only templates of type UMD choose
                        // the UMD list and a name here.
                        if (deviceName == "") 
                        {
                            portName = "UMD_Port_" + ports.Count.ToString();
                        }
                        else
                        {
                            portName = deviceName;
                        }
                    }
                }

                // Checked only after configuration, so a port reached by name is returned as it
                // was, without the imported settings.
                PortDevice existingPortDevice = PortDeviceList.Exist(portName, ports);
                if (null != existingPortDevice) 
                {
                    return existingPortDevice;
                }

                portDevice.Name = portName;
                Tables.Add(ports, portDevice);

                return portDevice;
            }

            return new PortDevice();
        }

        /// <summary>
        /// Builds a resource port from the resource template found by protocolName and the imported
        /// port, then reuses an identical port or registers a new one in the list chosen by port
        /// type. An unknown alias returns a new PortDevice that is in no list. The serial, IP,
        /// address and credential rules match SetPortConfiguration, but IP addresses are stored
        /// only as strings here.
        /// </summary>
        private PortDevice AddResourcePortDevice(PortDefinition pd, string protocolName, string portName)
        {
            ResourceDeviceTemplate.ResourceDeviceInfo info = ResourceDeviceTemplate.FindResourceDeviceByAlias(protocolName);

            if (ResourceDeviceTemplate.IsEmpty(info) == false)
            {
                PortDevice portDevice = new PortDevice();

                if (info.Port.UseComm)
                {
                    portDevice.BaudRate = info.Port.DefaultBaudRate.ToString();
                    portDevice.DataBits = info.Port.DefaultDataBits.ToString();
                    portDevice.StopBits = info.Port.DefaultStopBits.ToString();
                    portDevice.Parity = info.Port.DefaultParity;

                    if (pd.CommSettings != null)
                    {
                        string[] settings = pd.CommSettings.Split('/');
                        if (settings.Length >= 3)
                        {
                            portDevice.BaudRate = settings[0];
                            portDevice.DataBits = settings[1];
                            portDevice.Parity = settings[2];
                            portDevice.OverrideCommSettings = true;
                            if (settings.Length > 3)
                            {
                                portDevice.StopBits = settings[3];
                            }
                        }
                    }
                    if (pd.CommPortIdx >= 0)
                    {
                        portDevice.PrimaryCOMPort = "COM" + (pd.CommPortIdx + 1).ToString();
                    }
                    if (pd.CommPort2Idx >= 0)
                    {
                        portDevice.SecondaryCOMPort = "COM" + (pd.CommPort2Idx + 1).ToString();
                    }
                }

                if (info.Port.UseTCPIP)
                {
                    portDevice.IPAddress1 = pd.IP1.ToString();
                    if (info.Port.UseSecondaryTCPIP)
                    {
                        portDevice.IPAddress2 = pd.IP2.ToString();
                    }
                }

                if (info.Port.UseDeviceAddress)
                {
                    portDevice.DeviceAddress = pd.BaseAddress.ToString();
                }

                if (info.Port.UseUsernamePassword)
                {
                    portDevice.UserName = pd.UserName;
                    portDevice.Password = pd.Password;
                }

                if (info.Port.UseDeviceUrl)
                {
                    portDevice.DeviceUrl = pd.DeviceUrl;
                }

                portDevice.Protocol = info.ProtocolName;
                portDevice.deviceInfo = info;
                if (!portDevice.OverrideCommSettings)
                {
                    portDevice.SetDefaultCommParameters(portDevice);
                }
                portDevice.Type = info.Type;
                // Every resource port gets a TSI system through AddTSISystem, including ports
                // imported with InterfaceIdx 0.
                portDevice.TSIName = AddTSISystem(pd.InterfaceIdx);

                BindingList<PortDevice> portlist = null;
                string targetPortName = "";
                if (info.Type == PortDeviceType.SWITCHER)
                {
                    portlist = PortDeviceList.swrPortDeviceList;
                    // Switcher and router names use the count as is, so an empty list yields
                    // "SWR_PORT0", while 4211, RCP and LCP names use count + 1, for example
                    // "4211_PORT1". These names apply only when portName is null.
                    targetPortName = "SWR_PORT" + portlist.Count.ToString();
                }
                else if (info.Type == PortDeviceType.ROUTER)
                {
                    portlist = PortDeviceList.rtrPortDeviceList;
                    targetPortName = "RTR_PORT" + portlist.Count.ToString();
                }
                else if (info.Type == PortDeviceType.PARALLEL_4211)
                {
                    portlist = PortDeviceList.gpiPortDeviceList;
                    // For 4211 ports the base address moves from DeviceAddress to GPIBaseAddress,
                    // so the duplicate check below compares it through GPIBaseAddress.
                    portDevice.DeviceAddress = null; 
                    portDevice.GPIBaseAddress = pd.BaseAddress.ToString();
                    targetPortName = "4211_PORT" + (portlist.Count + 1).ToString();
                }
                else if (info.Type == PortDeviceType.RCP)
                {
                    portlist = PortDeviceList.gpiPortDeviceList;
                    targetPortName = "RCP_PORT" + (portlist.Count + 1).ToString();
                }
                else if (info.Type == PortDeviceType.LCP)
                {
                    portlist = PortDeviceList.lcpPortDeviceList;
                    targetPortName = "LCP_PORT" + (portlist.Count + 1).ToString();
                }

                // Virtual Router ports skip the duplicate search and are always added as new
                // ports.
                if (portDevice.Protocol != "Virtual Router")
                {
                    foreach (PortDevice existingPort in portlist)
                    {
                        // A port counts as the same only when type, protocol, every serial
                        // setting, both COM ports, both IPs, both addresses and TSI name all match
                        // and its Name equals the requested portName; the returned existing port
                        // is not re-added.
                        if ((existingPort.Type == portDevice.Type) &&
                            (existingPort.Protocol == portDevice.Protocol) &&
                            (existingPort.BaudRate == portDevice.BaudRate) &&
                            (existingPort.DeviceAddress == portDevice.DeviceAddress) &&
                            (existingPort.GPIBaseAddress == portDevice.GPIBaseAddress) &&
                            (existingPort.IPAddress1 == portDevice.IPAddress1) &&
                            (existingPort.IPAddress2 == portDevice.IPAddress2) &&
                            (existingPort.Parity == portDevice.Parity) &&
                            (existingPort.PrimaryCOMPort == portDevice.PrimaryCOMPort) &&
                            (existingPort.SecondaryCOMPort == portDevice.SecondaryCOMPort) &&
                            (existingPort.DataBits == portDevice.DataBits) &&
                            (existingPort.StopBits == portDevice.StopBits) &&
                            existingPort.TSIName == portDevice.TSIName &&
                            existingPort.Name == portName) 
                        {
                            return existingPort;
                        }     
                    }
                }

                // MapResourceDevices passes the device's own name, so a generated name is used
                // only when that name is null.
                if (portName == null)
                {
                    portDevice.Name = targetPortName;
                }
                else
                {
                    portDevice.Name = portName;
                }
                Tables.Add(portlist, portDevice);
                _mainForm.UpdateTreeListPortNames(portlist);

                return portDevice;
            }
            
            return new PortDevice();
        }

        /// <summary>
        /// Records that src feeds dest. If an interconnect with OriginName src exists, dest is
        /// added to that row's dynamic column; otherwise a new interconnect named signalName is
        /// appended and dest is added on the last grid row. src is returned in every case, even
        /// when an exception was traced.
        /// </summary>
        private string AddSignalPath(string signalName, string src, string dest, SignalUsageType signalUsage)
        {
            try
            {
                Interconnect sourceEntry;
                for (int i = 0; i < Tables.interconnectList.Count; i++)
                {
                    sourceEntry = Tables.interconnectList[i];

                    if (sourceEntry.OriginName == src)
                    {
                        _mainForm.AddSingleIOSpecToDynamicColumn(GridType.SIGNALS, i, dest, null);
                        return src;
                    }
                }

                sourceEntry = new Interconnect();
                sourceEntry.Name = signalName;
                sourceEntry.OriginName = src;
                Tables.Add(Tables.interconnectList, sourceEntry);

                DynamicTableGridView sourceSignalsGrid = frmTallySystem.GetGridView(GridType.SIGNALS);

                // The new interconnect sits on the grid's last row, at index count - 1; its origin
                // cell is read, set to an empty string and then set back to the value read first,
                // so it ends holding the same content after two assignments.
                object origin = sourceSignalsGrid[sourceSignalsGrid.Columns["SignalOriginIOColumn"].Index, Tables.interconnectList.Count - 1].Value;
                sourceSignalsGrid[sourceSignalsGrid.Columns["SignalOriginIOColumn"].Index, Tables.interconnectList.Count - 1].Value = "";
                sourceSignalsGrid[sourceSignalsGrid.Columns["SignalOriginIOColumn"].Index, Tables.interconnectList.Count - 1].Value = origin;

                _mainForm.AddSingleIOSpecToDynamicColumn(GridType.SIGNALS, Tables.interconnectList.Count - 1, dest, null);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }

            return src;
        }

        /// <summary>
        /// Makes sure a source named sourceName exists and adds ends to its dynamic column. An
        /// existing source only gets ends added; a new one is built, registered under its UniqueID,
        /// written into the newly appended row and then given ends. sourceName is returned even
        /// when an exception was traced.
        /// </summary>
        private string AddSource(string sourceName, string shortName, string longName, string ends)
        {
            DynamicTableGridView sourceGrid = frmTallySystem.GetGridView(GridType.SOURCE);

            try
            {
                Source sourceEntry;

                for (int i = 0; i < Tables.sourceList.Count; i++)
                {
                    sourceEntry = Tables.sourceList[i];
                    if (sourceEntry.Name == sourceName)
                    {
                        _mainForm.AddSingleIOSpecToDynamicColumn(GridType.SOURCE, sourceEntry.PrimaryKey, ends);
                        return sourceName;
                    }
                }

                // The row is appended first so that index count - 1 exists when the next lines
                // register it in the unique-ID table and fill it from sourceEntry.
                Tables.Add(Tables.sourceList, new Source());

                sourceEntry = new Source();
                sourceEntry.Name = sourceName;
                sourceEntry.ShortName = shortName;
                sourceEntry.LongName = longName;
                frmTallySystem.mainFormControl.uniqueIDPKTables.sources[sourceEntry.UniqueID] = Tables.sourceList[Tables.sourceList.Count - 1];
                _mainForm.PopulateSourceTableEntry(sourceEntry, Tables.sourceList.Count - 1);
                _mainForm.AddSingleIOSpecToDynamicColumn(GridType.SOURCE, sourceEntry.PrimaryKey, ends);
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }

            return sourceName;
        }

        /// <summary>
        /// Returns the destination whose DeviceOutput equals destinationOutput, searching the
        /// unfiltered list so entries hidden by the current filter still count. Otherwise it adds
        /// "DEST_" + count, so with four destinations present the new one is "DEST_4", and
        /// reapplies the filter so the list view includes it.
        /// </summary>
        private Destination AddDestination(string destinationOutput)
        {
            foreach (Destination dest in Tables.destList.GetUnfilteredList())
            {
                if (dest.DeviceOutput == destinationOutput)
                {
                    return dest;
                }
            }

            Destination destEntry = new Destination();
            destEntry.Name = "DEST_" + Tables.destList.GetUnfilteredList().Count.ToString();
            destEntry.DeviceOutput = destinationOutput;
            Tables.Add(Tables.destList, destEntry);
            Tables.destList.ApplyFilter();

            return destEntry;
        }

        /// <summary>
        /// Creates a resource port and a device entry for each imported resource device. Switchers
        /// and routers become TopologyObjects sized 256 by 256, RCP devices become control panels,
        /// and other types get only the port. MapResourceItems and MapResourceOutputs look up the
        /// entries made here, so this must run first.
        /// </summary>
        public void MapResourceDevices()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapResourceDevices));
                return;
            }

            try
            {
                foreach (ResourceDeviceDefinition rd in resourceDevices)
                {
                    string targetResourceDeviceName;

                    // The import's default DA device on the Virtual Router protocol becomes the
                    // internal DA device under Session.DADeviceName, and no port is created for
                    // it.
                    if (rd.Name == Config.DefaultDAImportName && rd.ProtocolName == "Virtual Router")
                    {
                        targetResourceDeviceName = Session.DADeviceName;
                        frmTallySystem.mainFormControl.AddInternalDAResourceDevice();
                    }
                    else
                    {
                        targetResourceDeviceName = rd.Name;

                        PortDevice portDevice = AddResourcePortDevice(rd.Port, rd.ProtocolName, targetResourceDeviceName);

                        PortDeviceType portDeviceType = portDevice.GetPortDeviceType();

                        if (portDeviceType == PortDeviceType.SWITCHER || portDeviceType == PortDeviceType.ROUTER)
                        {
                            TopologyObject dataEntry = new TopologyObject();
                            dataEntry.Name = targetResourceDeviceName;
                            dataEntry.PortName = portDevice.Name;
                            dataEntry.MaxDeviceInputs = rd.InputCount.ToString();
                            dataEntry.MaxDeviceOutputs = rd.OutputCount.ToString();
                            Tables.Add(Tables.switcherRouterDeviceList, dataEntry);
                        }
                        else if (portDeviceType == PortDeviceType.RCP)
                        {
                            RCPDevice dataEntry = new RCPDevice();
                            dataEntry.Name = targetResourceDeviceName;
                            dataEntry.Port = portDevice;

                            CPanel panel = new CPanel(dataEntry);
                            Tables.Add(Tables.controlPanelList, panel);
                        }
                    }

                    // Runs inside the loop, so the resource tree is refreshed after every device
                    // rather than once at the end.
                    _mainForm.UpdateResourceInOutTree();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        /// <summary>
        /// Adds each imported item to the first switcher or router whose name matches, with the
        /// default DA import name mapped to Session.DADeviceName. Items whose device is not found
        /// are skipped without a message, and an exception, for example a style index outside its
        /// table, stops all remaining items.
        /// </summary>
        public void MapResourceItems()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapResourceItems));
                return;
            }

            bool update = false;

            try
            {
                foreach (ResourceItemDefinition ri in resourceItems)
                {
                    string targetResourceDeviceName;

                    for (int idx = 0; idx < Tables.switcherRouterDeviceList.GetUnfilteredList().Count; idx++)
                    {
                        TopologyObject dev = Tables.switcherRouterDeviceList.GetUnfilteredList()[idx];

                        if (ri.ResourceDeviceName == Config.DefaultDAImportName)
                        {
                            targetResourceDeviceName = Session.DADeviceName;
                        }
                        else
                        {
                            targetResourceDeviceName = ri.ResourceDeviceName;
                        }

                        if (dev.Name == targetResourceDeviceName)
                        {
                            // The level taken from the input name selects, through dev[level], the
                            // per-level resource device the item is built on and added to.
                            string level = CrossPointLevels.GetLevelFromString(ri.InputName);

                            ResourceItemIO dataEntry = new ResourceItemIO(dev[level]);
                            dataEntry.Name = ri.InputName;
                            dataEntry.LongName = ri.LongName;
                            dataEntry.ShortName = ri.ShortName;
                            // StyleA and StyleB must be valid indices into the style tables; an
                            // index out of range throws and ends the loop through the outer catch.
                            dataEntry.StyleA = Constants.STYLEA_TYPES[ri.StyleA];
                            dataEntry.StyleB = Constants.STYLEB_TYPES[ri.StyleB];
                            dataEntry.Priority = ri.Priority.ToString();

                            if (level != string.Empty)
                            {
                                // A router gains the level the first time an item uses it;
                                // LevelNames is rebuilt and copied to the router port of the same
                                // name, and the update flag refreshes all resource item names once
                                // after the loop.
                                if ((dev.GetDeviceType() == PortDeviceType.ROUTER) && !dev.Levels.HasLevel(level))
                                {
                                    dev.Levels.Add(level);
                                    dev.LevelNames = dev.Levels.ToString();
                                    
                                    update = true;
                                    for (int i = 0; i < PortDeviceList.rtrPortDeviceList.GetUnfilteredList().Count; i++)
                                    {
                                        PortDevice rtrPortDevice = PortDeviceList.rtrPortDeviceList.GetUnfilteredList()[i];
                                        if (rtrPortDevice.Name == dev.Name)
                                        {
                                            rtrPortDevice.RouterLevel = dev.LevelNames;
                                            break;
                                        }
                                    }
                                }
                                // With a level present the name is cut at '[', so "IN1[L2]" is
                                // stored as "IN1"; a name without '[' would make Substring throw.
                                dataEntry.Name = dataEntry.Name.Substring(0, dataEntry.Name.IndexOf('['));
                                
                            }

                            if (ri.Type == ResourceType.INPUT || ri.Type == ResourceType.INOUT)
                            {
                                dataEntry.IOType = ResourceItemType.INPUT;
                                ResourceDevice dev1 = dev[level];
                                Tables.Add(dev1._resourceItemInList, dev1.pkInputs, dev1.nameInputsHash, dataEntry);
                            }

                            // for inout items, use a seperate entry for inputs and outputs
                            dataEntry = dataEntry.Clone();

                            // Outputs get the cloned entry, so an INOUT item ends up as two
                            // separate objects, one in the input list and one in the output list.
                            if (ri.Type == ResourceType.OUTPUT || ri.Type == ResourceType.INOUT)
                            {
                                dataEntry.IOType = ResourceItemType.OUTPUT;
                                ResourceDevice dev1 = dev[level];
                                Tables.Add(dev1._resourceItemOutList, dev1.pkOutputs, dev1.nameOutputsHash, dataEntry);
                            }

                            // Stores dev back into its slot after its levels and item lists may
                            // have changed.
                            Tables.switcherRouterDeviceList.GetUnfilteredList()[idx] = dev;

                            break;
                        }
                    }
                }

                if (update)
                {
                    _mainForm.UpdateAllResourceItemNames();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        /// <summary>
        /// Returns the UMD control expression whose stored Expression equals the given text, or
        /// adds a new one named "UMDEXPR_" + count, so with two present it is "UMDEXPR_2". Before
        /// storing, "DA import name::" is replaced by "Session.DADeviceName::" in the expression,
        /// while the lookup compares the text as passed in.
        /// </summary>
        private StatusDeviceControlExpression AddUMDControlExpression(string controlExpression, string description)
        {
            foreach (StatusDeviceControlExpression controlExp in Tables.umdControlExpList)
            {
                if (controlExp.Expression == controlExpression)
                {
                    return controlExp;
                }
            }

            StatusDeviceControlExpression statusDevControlExp = new StatusDeviceControlExpression();
            statusDevControlExp.Expression = controlExpression;
            statusDevControlExp.Description = description;
            statusDevControlExp.Name = "UMDEXPR_" + Tables.umdControlExpList.Count.ToString();
            statusDevControlExp.DefaultType = "None";
            statusDevControlExp.Expression = statusDevControlExp.Expression.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
            Tables.Add(Tables.umdControlExpList, statusDevControlExp);

            return statusDevControlExp;
        }

        /// <summary>
        /// Same find-or-add as for UMD expressions, but in Tables.LEDControlExpList with the name
        /// prefix "LEDEXPR_".
        /// </summary>
        private StatusDeviceControlExpression AddLEDControlExpression(string controlExpression, string description)
        {
            foreach (StatusDeviceControlExpression controlExp in Tables.LEDControlExpList)
            {
                if (controlExp.Expression == controlExpression)
                {
                    return controlExp;
                }
            }

            StatusDeviceControlExpression statusDevControlExp = new StatusDeviceControlExpression();
            statusDevControlExp.Expression = controlExpression;
            statusDevControlExp.Description = description;
            statusDevControlExp.Name = "LEDEXPR_" + Tables.LEDControlExpList.Count.ToString();
            statusDevControlExp.DefaultType = "None";
            statusDevControlExp.Expression = statusDevControlExp.Expression.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
            Tables.Add(Tables.LEDControlExpList, statusDevControlExp);

            return statusDevControlExp;
        }

        /// <summary>
        /// Same find-or-add as for UMD expressions, but in Tables.gpiControlExpList with the name
        /// prefix "GPIEXPR_".
        /// </summary>
        private StatusDeviceControlExpression AddGPIOutputControlExpression(string controlExpression, string description)
        {
            foreach (StatusDeviceControlExpression controlExp in Tables.gpiControlExpList)
            {
                if (controlExp.Expression == controlExpression)
                {
                    return controlExp;
                }
            }

            StatusDeviceControlExpression statusDevControlExp = new StatusDeviceControlExpression();
            statusDevControlExp.Expression = controlExpression;
            statusDevControlExp.Description = description;
            statusDevControlExp.Name = "GPIEXPR_" + Tables.gpiControlExpList.Count.ToString();
            statusDevControlExp.DefaultType = "None";
            statusDevControlExp.Expression = statusDevControlExp.Expression.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
            Tables.Add(Tables.gpiControlExpList, statusDevControlExp);

            return statusDevControlExp;
        }

        /// <summary>
        /// Always adds a new output control expression, with no duplicate check; the name
        /// "OUTPUTCTRL_" + count follows the list's length, and the DA import prefix is rewritten
        /// as in the other expression helpers.
        /// </summary>
        private ControlExpression AddOutputControlExpression(string controlExpression)
        {
            ControlExpression controlExpressionEntry = new ControlExpression();
            controlExpressionEntry.Expression = controlExpression;
            controlExpressionEntry.Description = "";
            controlExpressionEntry.Name = "OUTPUTCTRL_" + Tables.outputControlExpList.Count.ToString();
            controlExpressionEntry.Expression = controlExpressionEntry.Expression.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
            Tables.Add(Tables.outputControlExpList, controlExpressionEntry);

            return controlExpressionEntry;
        }

        /// <summary>
        /// Maps each imported output either to an LED on a control panel of the same name or to a
        /// destination "device::output" carrying the output's control expression. Control panels
        /// come from MapResourceDevices, so that must run first. The address maps and trees are
        /// refreshed once after the loop.
        /// </summary>
        public void MapResourceOutputs()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapResourceOutputs));
                return;
            }

            bool addedDestination = false;
            bool addedOutput = false;
            bool addedPanelLED = false;

            try
            {
                foreach (ResourceOutputDefinition ro in resourceOutputs)
                {
                    for (int i = 0; i < Tables.controlPanelList.Count; i++)
                    {
                        CPanel panel = Tables.controlPanelList[i];
                        if (panel.Name == ro.ResourceDeviceName)
                        {
                            RCPDevice rcpDevice = new RCPDevice();
                            // The LED is named after the panel and the output, for example panel
                            // "PANEL1" and output "LED3" give "PANEL1-LED3", and the output name
                            // doubles as its serial.
                            rcpDevice.Name = panel.ControlPanel.Name.ToString() + "-" + ro.OutputName.ToString();
                            rcpDevice.Serial = ro.OutputName;
                            rcpDevice.Port = panel.ControlPanel.Port.Clone();
                            // Each LED gets its own copy of the panel's port, so setting
                            // GPIBaseAddress here leaves the panel's port and the other LEDs alone.
                            rcpDevice.Port.GPIBaseAddress = ro.Control;

                            Tables.Add(Tables.interfaceDeviceRCPList, rcpDevice);
                            addedPanelLED = true;
                            addedOutput = true;
                            break;
                        }
                    };

                    // addedOutput is true only when this output just became a panel LED; otherwise
                    // the output is treated as a destination.
                    if (!addedOutput)
                    {
                        bool addedSignal = false;
                        string targetResourceDeviceName;

                        if (ro.ResourceDeviceName == Config.DefaultDAImportName)
                        {
                            targetResourceDeviceName = Session.DADeviceName;
                        }
                        else
                        {
                            targetResourceDeviceName = ro.ResourceDeviceName;
                        }

                        // The destination key is "device::output", with the default DA import name
                        // already replaced by Session.DADeviceName.
                        string resourceAndOutputName = targetResourceDeviceName + "::" + ro.OutputName;

                        string deviceName = "";
                        string levelName = "";
                        string resourceItem = "";

                        Utils.ReadSwitcherRouterName(resourceAndOutputName, ref deviceName, ref levelName, ref resourceItem);

                        for (int i = 0; i < Tables.destList.GetUnfilteredList().Count; i++)
                        {
                            Destination destEntry = Tables.destList.GetUnfilteredList()[i];
                            
                            // An existing destination with this key has its raw control
                            // overwritten rather than getting a second entry, and its expression
                            // is rebuilt only after the DA prefix has been rewritten.
                            if (destEntry.DeviceOutput == resourceAndOutputName)
                            {
                                destEntry.UserDefinedRawControl = ro.Control;
                                destEntry.UserDefinedRawControl = destEntry.UserDefinedRawControl.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
                                destEntry.UpdateRawExpression();
                                addedSignal = true;
                                break;
                            }
                        }

                        // Only when no destination matched is one created by AddDestination, which
                        // repeats the search and then adds "DEST_" + count.
                        if (!addedSignal) 
                        {
                            Destination destEntry = AddDestination(resourceAndOutputName);
                            destEntry.UserDefinedRawControl = ro.Control;
                            destEntry.UserDefinedRawControl = destEntry.UserDefinedRawControl.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
                            destEntry.UpdateRawExpression();
                            addedDestination = true;
                        }
                    }
                    else
                    {
                        // Reset here so that the next output is again checked as a destination
                        // unless it also matches a panel.
                        addedOutput = false;
                    }
                }

                // Parallel addresses are recomputed for both the 4211 and the RCP lists, and only
                // when at least one LED was added.
                if (addedPanelLED)
                {
                    _mainForm.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
                    _mainForm.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDeviceRCPList, Tables.interfaceDeviceRCPList.CurrentSortOrder);
                }

                if (addedDestination)
                {
                    _mainForm.UpdateTreeListDestinationNames();
                }

                // Both refreshes run after every call, even when no output matched anything.
                _mainForm.UpdateTreeListOutputControlExpressions();
                _mainForm.UpdateAllResourceItemNames();
            }

            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        /// <summary>
        /// Turns imported signal paths into destinations, tally entries, interconnects and sources.
        /// A path that is not complete makes its origin a destination under the default tally area.
        /// A complete path is walked per destination: a non-DA origin becomes a signal path, plus a
        /// tally entry for on-air or next-air usage, while an origin on the DA device becomes a
        /// source. Routers gain any new levels met on the way.
        /// </summary>
        public void MapInterconnects()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapInterconnects));
                return;
            }

            bool addedDestination = false;
            bool addedSource = false;
            bool addedSignalPath = false;
            bool addedDeviceLevel = false;
            bool addedTallyType = false;

            try
            {
                // Both grids' switcher and router columns are brought up to date before any path
                // is processed.
                _mainForm.UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                _mainForm.UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);

                foreach (SignalPathDefinition p in signalPaths)
                {
                    if (p.OriginOutputName != null && p.OriginOutputName != "")
                    {
                        String origDevice = "";
                        String origLevel = "";
                        String origResourceItem = "";
                        Utils.ReadSwitcherRouterName(p.OriginOutputName, ref origDevice, ref origLevel, ref origResourceItem);

                        // For a path that is not complete, the origin itself becomes a tally
                        // destination when Origin is set and its device is found; paths failing
                        // either check add nothing.
                        if (!p.IsCompletePath)
                        {
                            if (null != p.Origin)
                            {
                                string level = CrossPointLevels.GetLevelFromString(p.Origin);

                                string origName;
                                if (p.OriginResource == Config.DefaultDAImportName)
                                {
                                    origName = Session.DADeviceName;
                                }
                                else
                                {
                                    origName = p.OriginResource;
                                }

                                TopologyObject origDeviceEntry = Tables.GetSwitcherRouterEntry(origName);
                                if (null != origDeviceEntry)
                                {
                                    // Same level handling as MapResourceItems: a router new to
                                    // this level gets it added, and the router port of the same
                                    // name gets the rebuilt LevelNames.
                                    if ((level != string.Empty) && (origDeviceEntry.GetDeviceType() == PortDeviceType.ROUTER) && !origDeviceEntry.Levels.HasLevel(level))
                                    {
                                        origDeviceEntry.Levels.Add(level);
                                        origDeviceEntry.LevelNames = origDeviceEntry.Levels.ToString();
                                        
                                        addedDeviceLevel = true;
                                        for (int i = 0; i < PortDeviceList.rtrPortDeviceList.GetUnfilteredList().Count; i++)
                                        {
                                            PortDevice rtrPortDevice = PortDeviceList.rtrPortDeviceList.GetUnfilteredList()[i];
                                            if (rtrPortDevice.Name == origDeviceEntry.Name)
                                            {
                                                rtrPortDevice.RouterLevel = origDeviceEntry.LevelNames;
                                                break;
                                            }
                                        }
                                    }

                                    // Reuses any destination whose DeviceOutput equals the origin,
                                    // so repeated paths from one origin share a destination.
                                    Destination destEntry = AddDestination(p.Origin);
                                    addedDestination = true;

                                    TallyArea taEntry = null;

                                    // The default tally area is looked up by name and created
                                    // once; later paths find it in Tables.legacyTallyAreaList.
                                    for (int i = 0; i < Tables.legacyTallyAreaList.Count; i++ )
                                    {
                                        if (Tables.legacyTallyAreaList[i].Name == Config.DefaultTallyArea)
                                        {
                                            taEntry = Tables.legacyTallyAreaList[i];
                                            break;
                                        }
                                    }

                                    if (null == taEntry)
                                    {
                                        taEntry = new TallyArea();
                                        taEntry.Name = Config.DefaultTallyArea;
                                        Tables.Add(Tables.legacyTallyAreaList, taEntry);
                                    }

                                    string tallyTypeName = null;

                                    frmTallySystem.TallyTypePredefStruct[] predefTT = frmTallySystem.mainFormControl.predefinedTallyTypes;

                                    // On-air usage takes the first predefined tally type with
                                    // PROGRAM_IDX and next-air the first with PRESET_IDX. Any
                                    // other usage leaves the name null, so the destination is
                                    // still added but no tally entry is made.
                                    for (int ttIdx = 0; ttIdx < predefTT.Length; ttIdx++)
                                    {
                                        if (p.SignalUsage == SignalUsageType.SIGNAL_ONAIR)
                                        {
                                            if (predefTT[ttIdx].TallyTypeIndex != TallyTypeIndex.PROGRAM_IDX)
                                                continue;
                                            
                                            tallyTypeName = predefTT[ttIdx].TallyTypeName;
                                            break;
                                        }
                                        else if (p.SignalUsage == SignalUsageType.SIGNAL_NEXTAIR)
                                        {
                                            if (predefTT[ttIdx].TallyTypeIndex == TallyTypeIndex.PRESET_IDX)
                                            {
                                                tallyTypeName = predefTT[ttIdx].TallyTypeName;
                                                break;
                                            }
                                        }
                                    }

                                    if ( tallyTypeName != null)
                                    {
                                        TallyAreaEntry targetTallyArea = null;

                                        // The tally type's entry is keyed by name in
                                        // pkTallyTypesHash and created once; the destination is
                                        // added to its list only if not already there, so repeats
                                        // do not duplicate it.
                                        if (!taEntry.pkTallyTypesHash.ContainsKey(tallyTypeName))
                                        {
                                            targetTallyArea = new TallyAreaEntry(tallyTypeName, taEntry);
                                            Tables.Add(taEntry._entryTable, taEntry.pkTallyTypesHash, taEntry.nameTallyTypesHash, targetTallyArea);
                                        }
                                        else
                                        {
                                            targetTallyArea = ((TallyAreaEntry)taEntry.pkTallyTypesHash[tallyTypeName]);
                                        }

                                        if (!targetTallyArea._destinationList.Contains(destEntry))
                                        {
                                            targetTallyArea._destinationList.Add(destEntry);

                                        }

                                        addedTallyType = true;
                                    }
                                }
                            }
                        }
                        else     // add multiple destinations for a source
                        {
                            // A complete path with a null Destinations list throws here, and the
                            // outer catch then ends processing of all remaining paths.
                            foreach (SignalDestination dp in p.Destinations)
                            {
                                string level = CrossPointLevels.GetLevelFromString(p.Origin);

                                string origName;
                                if (p.OriginResource == Config.DefaultDAImportName)
                                {
                                    origName = Session.DADeviceName;
                                }
                                else
                                {
                                    origName = p.OriginResource;
                                }

                                TopologyObject origDeviceEntry = Tables.GetSwitcherRouterEntry(origName);
                                if (null != origDeviceEntry)
                                {
                                    if ((level != string.Empty) && (origDeviceEntry.GetDeviceType() == PortDeviceType.ROUTER) && !origDeviceEntry.Levels.HasLevel(level))
                                    {
                                        origDeviceEntry.Levels.Add(level);
                                        origDeviceEntry.LevelNames = origDeviceEntry.Levels.ToString();

                                        addedDeviceLevel = true;
                                        for (int i = 0; i < PortDeviceList.rtrPortDeviceList.GetUnfilteredList().Count; i++)
                                        {
                                            PortDevice rtrPortDevice = PortDeviceList.rtrPortDeviceList.GetUnfilteredList()[i];
                                            if (rtrPortDevice.Name == origDeviceEntry.Name)
                                            {
                                                rtrPortDevice.RouterLevel = origDeviceEntry.LevelNames;
                                                break;
                                            }
                                        }
                                    }

                                    // The destination's router level is derived from its own name,
                                    // separately from the origin's level above.
                                    String dest = dp.Destination;
                                    level = CrossPointLevels.GetLevelFromString(dest);

                                    string destName;
                                    if (dp.DestinationResource == Config.DefaultDAImportName)
                                    {
                                        destName = Session.DADeviceName;
                                    }
                                    else
                                    {
                                        destName = dp.DestinationResource;
                                    }

                                    TopologyObject destDeviceEntry = Tables.GetSwitcherRouterEntry(destName);

                                    if (null != destDeviceEntry)
                                    {
                                        if ((level != string.Empty) && (destDeviceEntry.GetDeviceType() == PortDeviceType.ROUTER) && !destDeviceEntry.Levels.HasLevel(level))
                                        {
                                            destDeviceEntry.Levels.Add(level);
                                            destDeviceEntry.LevelNames = destDeviceEntry.Levels.ToString();
                                            
                                            addedDeviceLevel = true;
                                            for (int i = 0; i < PortDeviceList.rtrPortDeviceList.GetUnfilteredList().Count; i++)
                                            {
                                                PortDevice rtrPortDevice = PortDeviceList.rtrPortDeviceList.GetUnfilteredList()[i];
                                                if (rtrPortDevice.Name == destDeviceEntry.Name)
                                                {
                                                    rtrPortDevice.RouterLevel = destDeviceEntry.LevelNames;
                                                    break;
                                                }
                                            }
                                        }

                                        // Columns and the resource tree are refreshed right after
                                        // a new level appears, before AddSignalPath or AddSource
                                        // write into the dynamic columns; the flag is then
                                        // cleared, so the final refreshes below do not depend on
                                        // it.
                                        if (addedDeviceLevel)
                                        {
                                            _mainForm.UpdateSwitcherRouterDynamicColumns(GridType.SIGNALS);
                                            _mainForm.UpdateSwitcherRouterDynamicColumns(GridType.SOURCE);
                                            _mainForm.UpdateResourceInOutTree();
                                            addedDeviceLevel = false;
                                        }

                                        // An origin on the DA device becomes a source below; any
                                        // other origin becomes a signal path.
                                        if (origName != Session.DADeviceName)
                                        {
                                            AddSignalPath(p.Name, p.Origin, dest, p.SignalUsage);

                                            if (p.SignalUsage == SignalUsageType.SIGNAL_ONAIR || p.SignalUsage == SignalUsageType.SIGNAL_NEXTAIR)
                                            {
                                                // The destination is keyed by the origin, not by dp,
                                                // so all destinations of one path share the same
                                                // tally destination.
                                                Destination destEntry = AddDestination(p.Origin);
                                                addedDestination = true;

                                                TallyArea taEntry = null;

                                                for (int i = 0; i < Tables.legacyTallyAreaList.Count; i++)
                                                {
                                                    if (Tables.legacyTallyAreaList[i].Name == Config.DefaultTallyArea)
                                                    {
                                                        taEntry = Tables.legacyTallyAreaList[i];
                                                        break;
                                                    }
                                                }

                                                if (null == taEntry)
                                                {
                                                    taEntry = new TallyArea();
                                                    taEntry.Name = Config.DefaultTallyArea;
                                                    Tables.Add(Tables.legacyTallyAreaList, taEntry);
                                                }

                                                string tallyTypeName = null;

                                                frmTallySystem.TallyTypePredefStruct[] predefTT = frmTallySystem.mainFormControl.predefinedTallyTypes;

                                                for (int ttIdx = 0; ttIdx < predefTT.Length; ttIdx++)
                                                {
                                                    if (p.SignalUsage == SignalUsageType.SIGNAL_ONAIR)
                                                    {
                                                        if (predefTT[ttIdx].TallyTypeIndex != TallyTypeIndex.PROGRAM_IDX)
                                                            continue;
                                                        
                                                        tallyTypeName = predefTT[ttIdx].TallyTypeName;
                                                        break;
                                                    }
                                                    else if (p.SignalUsage == SignalUsageType.SIGNAL_NEXTAIR)
                                                    {
                                                        if (predefTT[ttIdx].TallyTypeIndex == TallyTypeIndex.PRESET_IDX)
                                                        {
                                                            tallyTypeName = predefTT[ttIdx].TallyTypeName;
                                                            break;
                                                        }
                                                    }
                                                }

                                                if (tallyTypeName != null)
                                                {
                                                    TallyAreaEntry targetTallyArea = null;

                                                    if (!taEntry.pkTallyTypesHash.ContainsKey(tallyTypeName))
                                                    {
                                                        targetTallyArea = new TallyAreaEntry(tallyTypeName, taEntry);
                                                        Tables.Add(taEntry._entryTable, taEntry.pkTallyTypesHash, taEntry.nameTallyTypesHash, targetTallyArea);
                                                    }
                                                    else
                                                    {
                                                        targetTallyArea = ((TallyAreaEntry)taEntry.pkTallyTypesHash[tallyTypeName]);
                                                    }

                                                    if (!targetTallyArea._destinationList.Contains(destEntry))
                                                    {
                                                        targetTallyArea._destinationList.Add(destEntry);

                                                    }

                                                    addedTallyType = true;
                                                }
                                            }

                                            addedSignalPath = true;
                                        }
                                        else
                                        {
                                            // An origin on the DA device becomes a source whose
                                            // short and long names come from the origin's resource
                                            // input item; they stay null when that item is not
                                            // found.
                                            string gpiLedCadence = null;
                                            string gpiLedState = null;

                                            ResourceItemIO ri = Tables.GetResourceInputItem(origDeviceEntry[null], p.OriginOutputName);
                                            
                                            if (null != ri)
                                            {
                                                gpiLedCadence = ri.ShortName;
                                                gpiLedState = ri.LongName;
                                            }
                                            // Around AddSource the merge mode is forced to
                                            // OVERWRITE, and afterwards it is set to ASK_USER, not
                                            // back to whatever mode was active before. AddSource
                                            // catches its own exceptions, so the reset always
                                            // runs.
                                            frmTallySystem.currentMergeMode = MergeType.OVERWRITE;      //override user
                                            AddSource(p.Name, gpiLedCadence, gpiLedState, dest);
                                            addedSource = true;
                                            frmTallySystem.currentMergeMode = MergeType.ASK_USER;       //back to user mode
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Each tree is refreshed only when something of its kind was added; tally
                // destinations are redrawn for every tally type of every legacy tally area.
                if (addedDestination)
                {
                    _mainForm.UpdateTreeListDestinationNames();
                }
                if (addedSource)
                {
                    _mainForm.UpdateTreeListSourceNames();
                }
                if (addedTallyType)
                {
                    _mainForm.UpdateTreeListLegacyTallyAreaNames();
                    foreach (TallyArea ta in Tables.legacyTallyAreaList) 
                    {
                        foreach (TallyAreaEntry tat in ta._entryTable) 
                        {
                            _mainForm.UpdateTreeListTallyDestinations(ta, new TallyType(tat.TallyTypeName));
                        }
                    }
                }
                if (addedSignalPath)
                {
                    _mainForm.UpdateTreeListSignalNames();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        /// <summary>
        /// Adds one monitor wall per imported name, skipping empty or null names and not checking
        /// for duplicates, so calling it twice adds each wall twice. Display unit layouts index
        /// Tables.monitorWallList, so walls must be mapped before MapDisplayUnits.
        /// </summary>
        public void MapMonitorWalls()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapMonitorWalls));
                return;
            }

            try
            {
                foreach (MonitorWallDefinition dd in monitorWalls)
                {
                    if (!String.IsNullOrEmpty(dd.Name))
                    {
                        MonitorWall dataEntry = new MonitorWall();
                        dataEntry.Name = dd.Name;
                        Tables.Add(Tables.monitorWallList, dataEntry);
                    }
                }
                _mainForm.UpdateTreeListMonitorWalls();
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        /// <summary>
        /// Maps each imported display unit to ports, UMD devices and monitor-wall layout objects
        /// through one of three branches chosen by the template: screen devices only get a port
        /// created or updated, units tied to a screen get UMD devices on the screen's port, and all
        /// others get a UMD port matched by COM port, IP and interface. One UMD device is added per
        /// section with a control, or a single device when none has one. A template that is not
        /// found is logged and that unit is skipped.
        /// </summary>
        public void MapDisplayUnits()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapDisplayUnits));
                return;
            }

            bool addedPort = false;
            bool addedSection = false;
            PortDevice portDevice;

            DisplayObject displayObject = null;
            LayoutObject layoutObject = null;

            try
            {
                for (int i = 0; i < displayUnits.Count; i++)
                {
                    // dd is a copy of the struct, so changes to it reach displayUnits only where
                    // the code writes dd back explicitly.
                    DisplayUnitDefinition dd = displayUnits[i];
                    string umdDeviceName = null; 

                    portDevice = null;

                    // UT_DVIPN units get no screen device name, which leaves umdDeviceName null
                    // for every DVIPN unit.
                    if (dd.Type != StatusDeviceTypes.UT_DVIPN)
                    {
                        umdDeviceName = StatusDeviceTemplate.GetScreenDeviceName(dd.Name);
                    }

                    StatusDeviceTemplate.StatusDeviceInfo info =
                            frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfo(dd.Type);

                    if (null != info)
                    {
                        // Screen devices get only a port: an existing UMD port with the screen
                        // name is reconfigured, otherwise a new one is added.
                        if (info.IsScreenDevice)
                        {
                            if (!String.IsNullOrEmpty(umdDeviceName))
                            {
                                // for SmartViewPlus DVW panels the name may contain a reference to the serial number
                                // the port name is the area upto the '/' character
                                if (dd.Type == StatusDeviceTypes.UT_SMVPN)
                                {
                                    // "WALL1/12345" is cut to "WALL1"; a '/' at position 0 leaves
                                    // the name untouched.
                                    int idx = umdDeviceName.IndexOf('/');
                                    if (idx > 0 && idx < umdDeviceName.Length)
                                    {
                                        umdDeviceName = umdDeviceName.Substring(0, idx);
                                    }
                                }

                                if (null != PortDeviceList.Exist(umdDeviceName, PortDeviceList.umdPortDeviceList))
                                {
                                    portDevice = UpdateStatusPortDevice(umdDeviceName, dd.Port, dd.Type);
                                }
                                else
                                {
                                    portDevice = AddUMDPortDevice(umdDeviceName, dd.Port, dd.Type);
                                    addedPort = true;
                                }
                            }
                        }
                        else if (info.IsAssociatedWithScreenDevice)
                        {
                            // A unit tied to a screen uses that screen's UMD port, which is
                            // created with the associated legacy screen type when missing.
                            if (!String.IsNullOrEmpty(umdDeviceName))
                            {
                                portDevice = PortDeviceList.Exist(umdDeviceName, PortDeviceList.umdPortDeviceList);
                                if (null == portDevice)
                                {
                                    StatusDeviceTypes sdType = StatusDeviceTemplate.GetAssociatedLegacyScreenType(dd.Type);
                                    portDevice = AddUMDPortDevice(umdDeviceName, dd.Port, sdType);
                                    addedPort = true;
                                }

                                // A name prefixed with the screen name is stripped, so
                                // "SCREEN::CAM1" becomes "CAM1"; this change stays in the local
                                // copy dd.
                                if (dd.Name.StartsWith(umdDeviceName + "::"))
                                {
                                    dd.Name = dd.Name.Substring(dd.Name.IndexOf("::") + 2);
                                }
								UMDDevice umdDevice = new UMDDevice();
                                umdDevice.Name = dd.Name;
                                umdDevice.PortName = portDevice.Name;

                                if (dd.Type == StatusDeviceTypes.UT_DMVP)
                                {

                                    // "E000123" loses the 'E' to give "000123", keeps its last
                                    // four characters "0123" and is parsed to "123". A non-numeric
                                    // serial makes Convert.ToInt32 throw, which ends the whole
                                    // loop through the outer catch.
                                    if (dd.Serial.Length > 0)
                                    {
                                        if (dd.Serial[0] == 'E')
                                        {
                                            dd.Serial = dd.Serial.Substring(1);
                                        }
                                        if (dd.Serial.Length > 4)
                                        {
                                            dd.Serial = dd.Serial.Substring(dd.Serial.Length - 4);
                                        }
                                        dd.Serial = Convert.ToInt32(dd.Serial).ToString();
                                    }
                                }
                                
                                umdDevice.SerialID = dd.Serial;

                                // UT_DVXV units take their section number from the name, so "3"
                                // gives section 3; a non-numeric name throws. All other types
                                // start at section 1.
                                if (dd.Type != StatusDeviceTypes.UT_DVXV)
                                {
                                    umdDevice.Section = 1;
                                }
                                else
                                {
                                    umdDevice.Section = Convert.ToInt32(dd.Name);
                                }

                                // A single-section default of start 0 and width 160, kept when the
                                // unit has no section with a control.
                                umdDevice.SectionWidth = 160;
                                umdDevice.SectionStart = 0;

                                bool updated = false;

                                // Each section with a control becomes its own cloned UMD device
                                // with its own number, width, start and expression, and for
                                // non-DVXV units the number is idx + 1.
                                for (int idx = 0; idx < dd.Section.Length; idx++)
                                {
                                    if (null != dd.Section[idx].Control && dd.Section[idx].Control.Length > 0)
                                    {
                                        UMDDevice layoutUMD = umdDevice.Clone();
                                        if (dd.Type != StatusDeviceTypes.UT_DVXV)
                                        {
                                            layoutUMD.Section = idx + 1;
                                        }
                                        layoutUMD.SectionCount = dd.Section.Length;
                                        layoutUMD.SectionWidth = dd.SectionWidth[idx];
                                        layoutUMD.SectionStart = dd.SectionStart[idx];
                                        layoutUMD.UserDefinedRawControl = dd.Section[idx].Control;
                                        layoutUMD.UserDefinedRawControl = layoutUMD.UserDefinedRawControl.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
                                        layoutUMD.UpdateRawExpression();
                                        Tables.Add(Tables.umdDeviceList, layoutUMD);

                                        // A display object is added only when the wall has no
                                        // layout object referring to this section. X 2 and Y 1
                                        // place it at 36, 3, and UT_DVXV units always get the
                                        // UMD_SOLLENEX16_4x3 object type instead of the rack-unit
                                        // type.
                                        if (dd.Layout.LayoutIndex < Tables.monitorWallList.Count)
                                        {
                                            layoutObject = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout.FindUMDDeviceReference(layoutUMD);
                                            if (layoutObject == null)
                                            {
                                                if (dd.Type != StatusDeviceTypes.UT_DVXV)
                                                {
                                                    displayObject = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout.AddDisplayObject(
                                                        (dd.Layout.X + 1) * 12, dd.Layout.Y + 2, (LayoutObjectType)dd.Layout.RackUnits,
                                                        (dd.Layout.RelativePos == 0), (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                                                        Config.CustomTallyFontSize, layoutUMD);
                                                }
                                                else
                                                {
                                                    displayObject = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout.AddDisplayObject(
                                                        (dd.Layout.X + 1) * 12, dd.Layout.Y + 2, LayoutObjectType.UMD_SOLLENEX16_4x3,
                                                        (dd.Layout.RelativePos == 0), (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                                                        Config.CustomTallyFontSize, layoutUMD);
                                                }
                                            }
                                        }

                                        // The object is created only in this iteration and cleared
                                        // after use, so the next section cannot bind to it.
                                        if (displayObject != null)
                                        {
                                            displayObject.AssignDisplaySectionReferences(layoutUMD);
                                            displayObject = null;
                                        }

                                        updated = true;
                                        addedSection = true;
                                    }
                                }

                                // Without any section control, the base device is added once and,
                                // when the wall index is valid, placed on the wall with its full
                                // width.
                                if (!updated)
                                {
                                    if (dd.Layout.LayoutIndex < Tables.monitorWallList.Count)
                                    {
                                        if (dd.Type != StatusDeviceTypes.UT_DVXV)
                                        {
                                            displayObject = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout.AddDisplayObject(
                                                (dd.Layout.X + 1) * 12, dd.Layout.Y + 2, (LayoutObjectType)dd.Layout.RackUnits,
                                                (dd.Layout.RelativePos == 0), (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                                                Config.CustomTallyFontSize, umdDevice);
                                        }
                                        else
                                        {
                                            displayObject = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout.AddDisplayObject(
                                                (dd.Layout.X + 1) * 12, dd.Layout.Y + 2, LayoutObjectType.UMD_SOLLENEX16_4x3,
                                                (dd.Layout.RelativePos == 0), (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                                                Config.CustomTallyFontSize, umdDevice);
                                        }
                                    }
                                    Tables.Add(Tables.umdDeviceList, umdDevice);

                                    if (displayObject != null)
                                    {
                                        displayObject.AssignDisplaySectionReferences(umdDevice);
                                        displayObject = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // make sure the Interface Name is fulfilled
                            string interfaceId;
                            // The index is taken one lower here than in
                            // PortDefinition.InterfaceID: InterfaceIdx 11 gives "A". An index
                            // outside the table falls back to the number as text, so InterfaceIdx
                            // 0 gives "-1".
                            int intId = dd.Port.InterfaceIdx - 1;
                            if (intId >= 0 && intId < InterfaceIDList.Length)
                            {
                                interfaceId = InterfaceIDList[intId].ToString();
                            }
                            else
                            {
                                interfaceId = intId.ToString();
                            }

                            // The COM port is passed as the bare number, so CommPortIdx 0 is
                            // looked up as "1"; no matching UMD port creates one with a generated
                            // name.
                            if (null == (portDevice = PortDeviceList.Exist((dd.Port.CommPortIdx + 1).ToString(), dd.Port.IP1.ToString(), interfaceId, PortDeviceList.umdPortDeviceList)))
                            {

                                // EVERTZ_RDU1100 devices (D3C1 protocol) use a full name a so re-map back to the new protocol with the short name
                                if ( dd.Type == StatusDeviceTypes.UT_D3C1 && dd.Serial != null && dd.Serial.Length > 0 && dd.Serial[0] == 'E' ) 
                                {
                                    dd.Type = StatusDeviceTypes.UT_EVERTZ_RDU1100;
                                    displayUnits[i] = dd;
                                }

                                portDevice = AddUMDPortDevice("", dd.Port, dd.Type);
                                addedPort = true;
                            }

                            UMDDevice umdDevice = new UMDDevice();
                            umdDevice.Name = dd.Name;
                            umdDevice.PortName = portDevice.Name;
                            umdDevice.Section = 1;
                            umdDevice.SectionWidth = 160;
                            umdDevice.SectionStart = 0;

                            // D3C1 and RDU1100 serials are normalised as for UT_DMVP ("E000123"
                            // becomes "123"), and the unit is retyped and written back; an empty
                            // serial leaves type and serial as they were.
                            if (dd.Type == StatusDeviceTypes.UT_D3C1 || dd.Type == StatusDeviceTypes.UT_EVERTZ_RDU1100)
                            {
                                if (!string.IsNullOrEmpty(dd.Serial))
                                {
                                    string serial = dd.Serial;

                                    dd.Type = StatusDeviceTypes.UT_EVERTZ_RDU1100;
                                    if (dd.Serial[0] == 'E')
                                    {
                                        serial = serial.Substring(1);
                                    }
                                    if (serial.Length > 4)
                                    {
                                        serial = serial.Substring(serial.Length - 4);
                                    }
                                    serial = Convert.ToInt32(serial).ToString();
                                    dd.Serial = serial;
                                    displayUnits[i] = dd;
                                }

                            }
                            else if (dd.Type == StatusDeviceTypes.UT_DVXV4)
                            {
                                // A trailing letter A to D in either case picks the section and is
                                // removed from the serial, so "1234c" becomes serial "1234" on
                                // section 3; other endings keep section 1.
                                if (dd.Serial != null && dd.Serial.Length >= 2)
                                {
                                    char lastChar = dd.Serial[dd.Serial.Length - 1];
                                    if ((lastChar >= 'A' && lastChar <= 'D') || (lastChar >= 'a' && lastChar <= 'd'))
                                    {
                                        lastChar = lastChar.ToString().ToUpper()[0];
                                        dd.Serial = dd.Serial.Substring(0, dd.Serial.Length - 1);
                                        umdDevice.Section = lastChar - 'A' + 1;
                                    }
                                }
                            }
                            else if (dd.Type == StatusDeviceTypes.UT_DVIPN)
                            {
                                // DVIPN serials get the same 'E'-strip, last-four and integer
                                // normalisation as the other types, and the change stays in the
                                // local copy.
                                if (!string.IsNullOrEmpty(dd.Serial))
                                {
                                    string serial = dd.Serial;
                                    if (dd.Serial[0] == 'E')
                                    {
                                        serial = serial.Substring(1);
                                    }
                                    if (serial.Length > 4)
                                    {
                                        serial = serial.Substring(serial.Length - 4);
                                    }
                                    serial = Convert.ToInt32(serial).ToString();
                                    dd.Serial = serial;
                                }

                                // Always true for DVIPN units, because umdDeviceName is left null
                                // for that type.
                                if (null == umdDeviceName)
                                {
                                    // the VIP group name is encoded as a prefix in the name
                                    int idx = dd.Name.IndexOf("::");
                                    if (idx > 0)
                                    {
                                        // for Tally systems with no serial ids we set the VIP group name from the UMD_NAME key
                                        umdDevice.Port.VIPGroupName = dd.Name.Substring(0, idx);
                                        // "GROUP::CAM1" becomes "CAM1"; a name starting with "::"
                                        // is left unchanged because the index must be above zero.
                                        dd.Name = dd.Name.Substring(dd.Name.IndexOf("::") + 2);

                                        // if the strip number is not set for the port device then ensure the default is assigned
                                        if (string.IsNullOrEmpty(umdDevice.Port.UniqueIndex))
                                        {
                                            // Runs over all UMD ports whenever this device's port
                                            // has no UniqueIndex yet.
                                            PortDeviceList.AssignUniqueIndexToPorts(PortDeviceList.umdPortDeviceList);
                                        }
                                    }

                                    umdDevice.Name = dd.Name;
                                }
                            }

                            umdDevice.SerialID = dd.Serial;

                            bool updated = false;

                            // UT_DVXV4 units use only their first section and one section count;
                            // every other type walks all sections.
                            int sectionLen = dd.Section.Length;

                            if (dd.Type == StatusDeviceTypes.UT_DVXV4)
                            {
                                sectionLen = 1;
                                umdDevice.SectionCount = 1;
                            }

                            for (int idx = 0; idx < sectionLen; idx++)
                            {
                                if (null != dd.Section[idx].Control && dd.Section[idx].Control.Length > 0)
                                {
                                    UMDDevice layoutUMD = umdDevice.Clone();
                                    if (dd.Type != StatusDeviceTypes.UT_DVXV4)
                                    {
                                        layoutUMD.SectionCount = dd.Section.Length;
                                        layoutUMD.Section = idx + 1;
                                    }
                                    layoutUMD.SectionWidth = dd.SectionWidth[idx];
                                    layoutUMD.SectionStart = dd.SectionStart[idx];
                                    layoutUMD.UserDefinedRawControl = dd.Section[idx].Control;
                                    layoutUMD.UserDefinedRawControl = layoutUMD.UserDefinedRawControl.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
                                    layoutUMD.UpdateRawExpression();

                                    if (dd.Layout.LayoutIndex < Tables.monitorWallList.Count)
                                    {
                                        // An existing layout object is reused: a display object
                                        // gets the section references and a quad gets the display.
                                        // Otherwise a DVXV4 section creates a quad at (X + 1) *
                                        // 16, for example X 1 gives 32, and every other type a
                                        // display object at (X + 1) * 12.
                                        layoutObject = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout.FindUMDDeviceReference(layoutUMD);
                                        if (layoutObject == null)
                                        {
                                            if (dd.Type != StatusDeviceTypes.UT_DVXV4)
                                            {
                                                displayObject = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout.AddDisplayObject(
                                                    (dd.Layout.X + 1) * 12, dd.Layout.Y + 2, (LayoutObjectType)dd.Layout.RackUnits,
                                                    (dd.Layout.RelativePos == 0), (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                                                    Config.CustomTallyFontSize, layoutUMD);
                                            }
                                            else
                                            {
                                                LayoutGrid parent = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout;
                                                Quad16x9Object quad = new Quad16x9Object((dd.Layout.X + 1) * 16, dd.Layout.Y + 2);

                                                parent.AddLayoutObject(quad);
                                                quad.AssignDisplay(layoutUMD);
                                                layoutObject = quad;
                                            }
                                        }
                                        else if (layoutObject is DisplayObject)
                                        {
                                            displayObject = (DisplayObject)layoutObject;
                                        }
                                        else if (layoutObject is Quad16x9Object)
                                        {
                                            ((Quad16x9Object)layoutObject).AssignDisplay(layoutUMD);
                                        }
                                    }

                                    // In this branch the UMD device is added after the layout
                                    // work, whereas the branch for screen-tied units adds it
                                    // before.
                                    Tables.Add(Tables.umdDeviceList, layoutUMD);

                                    if (displayObject != null)
                                    {
                                        displayObject.AssignDisplaySectionReferences(layoutUMD);
                                        displayObject = null;
                                    }
                                    else if (layoutObject != null)
                                    {
                                        // Cleared so the layout object found for this section is
                                        // not carried into the next one.
                                        layoutObject = null;    
                                    }

                                    updated = true;
                                    addedSection = true;
                                }
                            }

                            if (!updated)
                            {
                                if (dd.Layout.LayoutIndex < Tables.monitorWallList.Count)
                                {
                                    displayObject = Tables.monitorWallList[dd.Layout.LayoutIndex].Layout.AddDisplayObject(
                                                    (dd.Layout.X + 1) * 12, dd.Layout.Y + 2, (LayoutObjectType)dd.Layout.RackUnits,
                                                    (dd.Layout.RelativePos == 0), (DisplayObject.TallySize)Config.DefaultTallyTextSize,
                                                    Config.CustomTallyFontSize, umdDevice);
                                }
                                Tables.Add(Tables.umdDeviceList, umdDevice);

                                if (displayObject != null)
                                {
                                    displayObject.AssignDisplaySectionReferences(umdDevice);
                                    displayObject = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only this unit is skipped; the loop goes on with the next display unit.
                        Trace.LogError("MapDisplayUnits: StatusDeviceType=" + dd.Type.ToString() + " was not recognized in the device table");
                    }
                }
                // Port names are refreshed only when a port was added and UMD expressions only
                // when a section was added; UMD names are refreshed on every call.
                if (addedPort)
                {
                    _mainForm.UpdateTreeListPortNames(PortDeviceList.umdPortDeviceList);
                }
                if (addedSection)
                {
                    _mainForm.UpdateTreeListUMDExpressions();
                }
                _mainForm.UpdateTreeListUMDNames();
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

        /// <summary>
        /// Attaches each imported GPI input to the GPI port with the same TSI interface ID and
        /// primary COM port, and adds a 4211 interface device when that port is a 4211 port. Inputs
        /// with no matching port are skipped, and each matching input adds another device without
        /// checking for one already on that port.
        /// </summary>
        public void MapGPIInputs()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapGPIInputs));
                return;
            }


            PortDevice parentPort = null;

            try
            {
                foreach (GPIInputDefinition rGPI in gpiInputs)
                {
                    // for each port type, match TSI system + COM port
                    GPIInputDefinition gpi = rGPI;
                    parentPort = null;
                    foreach (PortDevice pt in PortDeviceList.gpiPortDeviceList)  // PORT_TYPE page
                    {
                        // Ports without a TSI system are never matched.
                        if ( null != pt.TSISystem) 
                        {
                            if (gpi.Port.InterfaceID == pt.TSISystem.InterfaceID)
                            {
                                if ("COM" + (gpi.Port.CommPortIdx + 1).ToString() == pt.PrimaryCOMPort)
                                {
                                    parentPort = pt;
                                    // Written onto the shared port itself, so when several inputs
                                    // match one port, the last one's base address remains.
                                    parentPort.GPIBaseAddress  = gpi.Port.BaseAddress.ToString();
                                    break;
                                }
                            }
                        }
                    }
                    
                    if (null != parentPort && parentPort.Type == PortDeviceType.PARALLEL_4211)
                    {
                        Parallel4211Device ppiDevice = new Parallel4211Device();
                        ppiDevice.Port = parentPort;
                        ppiDevice.PortName = parentPort.Name;
                        // With three 4211 devices present the new one is "4211-4"; its size is 40,
                        // like devices made by AddParallelInterfaceDevice.
                        ppiDevice.Name = "4211-" + (Tables.interfaceDevice4211List.Count + 1).ToString();
                        ppiDevice.Size = "40";
                        Tables.Add(Tables.interfaceDevice4211List, ppiDevice);
                    }
                }

                // The GPI port, 4211 and input trees and the 4211 address map are refreshed after
                // every call, even when nothing was added.
                _mainForm.UpdateTreeListPortNames(PortDeviceList.gpiPortDeviceList);
                _mainForm.UpdateTreeList4211InterfaceDevice();
                _mainForm.parallelAddressMap.UpdateParallelInterfaceAddress(Tables.interfaceDevice4211List, Tables.interfaceDevice4211List.CurrentSortOrder);
                _mainForm.UpdateTreeListGPIInputUnits();
            }

            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }

        }

        /// <summary>
        /// Attaches each imported GPI output to a GPI port matched on TSI interface ID and primary
        /// COM port, creating a 4211 port when none matches. A 4211 port gets a GPI output on its
        /// interface device's output unit, and an RCP port gets an LED on its control panel. Other
        /// port types get an interface device but no output.
        /// </summary>
        public void MapGPIOutputs()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapGPIOutputs));
                return;
            }

            PortDevice parentPort = null;
            ParallelInterfaceDevice parallelInterfaceDevice = null;

            try
            {
                foreach (GPIOutputDefinition go in gpiOutputs)
                {
                    parentPort = null;

                    // Makes sure a TSI system exists for the output's interface before the port
                    // search; its name is used if a new port has to be created.
                    String tsiId = AddTSISystem(go.Port.InterfaceIdx);
                    // for each port type, match TSI system + COM port
                    foreach (PortDevice pt in PortDeviceList.gpiPortDeviceList)  // PORT_TYPE page
                    {
                        if (null != pt.TSISystem)
                        {
                            if (go.Port.InterfaceID == pt.TSISystem.InterfaceID)
                            {
                                if ("COM" + (go.Port.CommPortIdx + 1).ToString() == pt.PrimaryCOMPort)
                                {
                                    parentPort = pt;
                                    break;
                                }
                            }
                        }
                    }

                    // The new port always has type PARALLEL_4211, named "4211_PORT" + (count + 1),
                    // with base address "0" and the default parameters of the
                    // "4211_PARALLEL_INTERFACE" template.
                    if (null == parentPort)
                    {
                        parentPort = new PortDevice();
                        parentPort.Protocol = "4211 Parallel Interface";
                        parentPort.deviceInfo = (DeviceTemplateInfo)frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceTable()["4211_PARALLEL_INTERFACE"];
                        parentPort.SetDefaultCommParameters(parentPort);
                        parentPort.Name = "4211_PORT" + (PortDeviceList.gpiPortDeviceList.Count + 1).ToString();
                        parentPort.TSIName = tsiId;
                        parentPort.PrimaryCOMPort = "COM" + (go.Port.CommPortIdx + 1).ToString();
                        parentPort.Type = PortDeviceType.PARALLEL_4211;
                        parentPort.GPIBaseAddress = "0";
                        Tables.Add(PortDeviceList.gpiPortDeviceList, parentPort);
                    }

                    // Reuses the interface device already on this port or creates one; for the
                    // 4211 and RCP ports handled below the result is never null.
                    parallelInterfaceDevice = AddParallelInterfaceDevice(parentPort);

                    if (parentPort.Type == PortDeviceType.PARALLEL_4211)
                    {
                        GPIOutputUnit gpiOutUnit = null;
                        // One output unit per interface device, looked up by the device's name, so
                        // every output on the same port shares it.
                        gpiOutUnit = Tables.GetGPIOutputUnit(parallelInterfaceDevice.Name);
                        if (null == gpiOutUnit)
                        {
                            gpiOutUnit = new GPIOutputUnit(parallelInterfaceDevice);
                            Tables.Add(Tables.gpiOutList, gpiOutUnit);
                        }

                        GPIOutput gpiOut = new GPIOutput(gpiOutUnit);

                        gpiOut.Name = go.Name;
                        gpiOut.Address = go.Port.BaseAddress.ToString();
                        gpiOut.Size = go.Port.Size.ToString();

                        if (!String.IsNullOrEmpty(go.Control))
                        {
                            gpiOut.UserDefinedRawControl = go.Control;
                            gpiOut.UserDefinedRawControl = gpiOut.UserDefinedRawControl.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
                            gpiOut.UpdateRawExpression();
                        }
                        
                        // Registered both in the unit's list and in its primary-key table, so the
                        // output can be found either way.
                        gpiOutUnit.GPIOutput.Add(gpiOut);
                        gpiOutUnit.pkGPIOutputHash[gpiOut.PrimaryKey] = gpiOut;
                    }
                    else if (parentPort.Type == PortDeviceType.RCP)
                    {
                        // Without a control panel for this port the output is dropped without a
                        // message.
                        CPanel panel = Tables.GetControlPanel(parentPort);

                        if (null != panel)
                        {
                            CPanelLED panelLED;

                            panelLED = new CPanelLED(panel);
                            panelLED.Name = go.Name;
                            panelLED.Address = go.Port.BaseAddress.ToString();
                            panelLED.Size = go.Port.Size.ToString();

                            if (!string.IsNullOrEmpty(go.Control))
                            {
                                panelLED.UserDefinedRawControl = go.Control;
                                panelLED.UserDefinedRawControl = panelLED.UserDefinedRawControl.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");
                                panelLED.UpdateRawExpression();
                            }

                            panel.PanelLEDs.Add(panelLED);
                            panel.pkCPanelLEDHash[panelLED.PrimaryKey] = panelLED;
                        }
                    }
                }

                // All interface, unit and expression trees are refreshed after every call,
                // whatever types the outputs had.
                _mainForm.UpdateTreeListPortNames(PortDeviceList.gpiPortDeviceList);
                _mainForm.UpdateTreeList4211InterfaceDevice();
                _mainForm.UpdateTreeListRCPInterfaceDevice();
                _mainForm.UpdateTreeListGPIOutputUnits();
                _mainForm.UpdateTreeListGPIExpressions();
                _mainForm.UpdateTreeListEmberPlusInterfaceDevice();
                _mainForm.UpdateTreeListGrassValleyLDKInterfaceDevice();
                _mainForm.UpdateTreeListModbusRtuInterfaceDevice();
                _mainForm.UpdateTreeListModbusAsciiInterfaceDevice();
                _mainForm.UpdateTreeListSmpte2110InterfaceDevice();
                _mainForm.UpdateTreeListFutureInterfaceDevice();
                _mainForm.UpdateTreeListGPIInputUnits();
            }

            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }

        }

        /// <summary>
        /// Adds a global expression to the extended global table "" unless one with the same name
        /// is already in the filtered table, so the first definition of a name wins. The DA import
        /// prefix is rewritten before the check.
        /// </summary>
        private void AddGlobalExpression(string name, string expression)
        {
            GlobalExpression g = new GlobalExpression();
            g.Name = name;
            g.Expression = expression;
            g.Expression = g.Expression.Replace(Config.DefaultDAImportName + "::", Session.DADeviceName + "::");

            if (Tables.GetGlobalExpressionFromFilteredTable(g.Name) == null)
            {
                Tables.Add(Tables.GetExtendedGlobalTable("").globalExpressionTableEntries, g);
            }
        }

        /// <summary>
        /// Turns every imported variable control into a global expression, keeping only the first
        /// one of each name, and then refreshes the extended global expression tree.
        /// </summary>
        public void MapGlobalExpressions()
        {
            if (frmTallySystem.mainFormControl.InvokeRequired)
            {
                frmTallySystem.mainFormControl.Invoke(new MappingDelegate(MapGlobalExpressions));
                return;
            }

            try
            {
                foreach (VariableControlDefinition vd in variableControl)
                {
                    AddGlobalExpression(vd.Name, vd.Control);
                }

                _mainForm.UpdateTreeListExtendedGlobalExpressions();
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
        }

    }
}
