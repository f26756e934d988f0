/*
 * Builds and sends incremental configuration messages to connected TSI units, and holds the form's
 * constructor and window setup. UpdateTSIConfiguration(object) and RemoveTSIConfiguration pick a
 * handler by the entry's runtime type and wrap it with an argument array in a TSIUpdate. The core
 * UpdateTSIConfiguration overload runs every TSIUpdate, in order, against every logged-in
 * connection in currentTSIConnections, and only while Config.IncrementalTSIUpdate is true. Each
 * handler unpacks its object[] by fixed positions and calls tsi.scheduler methods, so the arrays
 * callers build must match the handlers' casts. The constructor creates the controls, asks for a
 * dark title bar, collapses the second split panel and then initialises the remaining state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Resources;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Object used only as a monitor for lock statements; each form instance gets its own.
        /// </summary>
        object updateBackupStatusBarLock = new object();

        /// <summary>
        /// Maps each TableType to the HTML help page for that table. Several types share one page,
        /// for example the two tally area types and the UMD, GPI and LED expression types.
        /// </summary>
        private HelpTopicItem[] helpTopicItems = {
            new HelpTopicItem(TableType.TSI_SYSTEMS, "Hardware-Tally System Interface Units.html"),

            new HelpTopicItem(TableType.SIGNALS, "I-O and Signals-Signal Paths.html"),

            // Hardware
            new HelpTopicItem(TableType.ALL_PORTS, "Hardware-Comm Port Setup.html"),
            new HelpTopicItem(TableType.SWR_PORTS, "Hardware-Comm Port Setup-Production & M-C Switchers.html"),
            new HelpTopicItem(TableType.RTR_PORTS, "Hardware-Comm Port Setup-Routers.html"),
            new HelpTopicItem(TableType.UMD_PORTS, "Hardware-Comm Port Setup-Displays.html"),
            new HelpTopicItem(TableType.PARALLEL_INTERFACE_PORTS, "Hardware-Comm Port Setup-Parallel Interface Ports.html"),

            // Displays
            new HelpTopicItem(TableType.DISPLAYS, "UMDs-Display Devices (UMDs).html"),

            // GPIs 
            new HelpTopicItem(TableType.GPI_OUTPUTS, "GPIs-GPI Outputs for TXI-Series or Model 4211 Parallel Interface Devices.html"),
            new HelpTopicItem(TableType.LED_OUTPUTS, "GPIs-GPI Outputs for Control Panel LEDs.html"),

            // Tally Areas
            new HelpTopicItem(TableType.LEGACY_TALLY_AREAS, "Plant Layout-Tally Areas-Single-Multiple Control Rooms.html"),
            new HelpTopicItem(TableType.MULTI_TALLY_AREAS, "Plant Layout-Tally Areas-Single-Multiple Control Rooms.html"),
            new HelpTopicItem(TableType.SINGLE_CR_TALLY_AREA_LIST, "Plant Layout-Tally Areas-Single Control Rooms-[Tally Area].html"),
            new HelpTopicItem(TableType.MULTI_CR_TALLY_AREA_LIST, "Plant Layout-Tally Areas-Multiple Control Rooms-[Tally Area].html"),

            // Signals
            new HelpTopicItem(TableType.SOURCES, "I-O and Signals-Source Definitions.html"),

            new HelpTopicItem(TableType.MONITOR_WALLS, "Plant Layout-Monitor Walls.html"),

            new HelpTopicItem(TableType.RCP_LAYOUTS, "Plant Layout-Remote Control Panels.html"),
            new HelpTopicItem(TableType.RCP_BUTTON_GROUPS, "Plant Layout-RCP Button Groups.html"),
            new HelpTopicItem(TableType.RCP_MACROS, "Plant Layout-RCP Button Group Properties.html"),

            // Tally Logic
            new HelpTopicItem(TableType.MODEL_4211_PARALLEL_INTERFACE_DEVICES, "GPIs-Parallel Interface Devices-4211.html"),
            new HelpTopicItem(TableType.TXI_PARALLEL_INTERFACE_DEVICES, "GPIs-Parallel Interface Devices-TXI-Series.html"),
            new HelpTopicItem(TableType.RCP_DEVICES, "GPIs-Parallel Interface Devices-RCP.html"),
            new HelpTopicItem(TableType.UMD_EXPRESSIONS, "Tally Logic-UMD-GPI-LED Control Expressions.html"),
            new HelpTopicItem(TableType.GPI_EXPRESSIONS, "Tally Logic-UMD-GPI-LED Control Expressions.html"),
            new HelpTopicItem(TableType.LED_EXPRESSIONS, "Tally Logic-UMD-GPI-LED Control Expressions.html"),
            new HelpTopicItem(TableType.GLOBAL_EXPRESSIONS, "Tally Logic-Subroutines.html"),

            new HelpTopicItem(TableType.CROSSPOINT_EXPRESSIONS, "Tally Logic-Crosspoint Control Expressions.html"),

            // signals
            new HelpTopicItem(TableType.DESTINATIONS, "I-O and Signals-Destination Definitions.html"),
            new HelpTopicItem(TableType.RESOURCE_INPUT_ITEMS, "I-O and Signals-[Router or Switcher]-Input Names.html"),
            new HelpTopicItem(TableType.RESOURCE_OUTPUT_ITEMS, "I-O and Signals-[Router or Switcher]-Output Names.html"),
            new HelpTopicItem(TableType.INPUT_DEFINITIONS, "I-O and Signals-Input Definitions.html"),

            // Layout Designers
            new HelpTopicItem(TableType.MONITOR_WALL_LAYOUT, "Working with the Layout Designer.html"),
            new HelpTopicItem(TableType.RCP_PANEL_LAYOUT, "Working with the RCP Layout Designer.html"),

            // Tally Maps
            new HelpTopicItem(TableType.TALLY_MAPS_LAYOUT, "Tally Map Layout Editor.html"),
            new HelpTopicItem(TableType.TALLY_MAPS, "Plant Layout-Tally Maps.html"),
            new HelpTopicItem(TableType.TALLY_MAP_INPUTS, "Plant Layout-Tally Map Inputs.html")
        };

        public frmFuncAssist funcAssist = new frmFuncAssist();

        /// <summary>
        /// Holds the TSI connections; UpdateTSIConfiguration sends updates to each connection
        /// listed here that is logged in.
        /// </summary>
        public TSIConnections currentTSIConnections = new TSIConnections();

        TallyConsoleApplication.Communication.TSIProtocol tsiProtocol = new TallyConsoleApplication.Communication.TSIProtocol();

        // this is used for the global names TableList, which is where primary key unique ids are stored.
        public PrimaryKeyTables namePKTables = new PrimaryKeyTables();

        private string _titleText = "";

        private bool paintTree = true;
        private bool showMRUItems = true;
        private bool allowTallyAreaUpdateOfRawExpressions = true;
        private int MRUMenuIndex = -1;

        private StringBuilder backupSessionLog = new StringBuilder();
        private TSIRestore restoreProcess = new TSIRestore();

        /// <summary>
        /// Column insertion defaults to the right side until changed.
        /// </summary>
        public ColumnInsertPosition defaultColumnInsertPos = ColumnInsertPosition.RIGHT;

        /// <summary>
        /// Timer object built with the form; its interval, handler and start are set elsewhere.
        /// </summary>
        System.Timers.Timer tmr_CheckMenuColumns = new System.Timers.Timer();
        System.Timers.Timer tmr_UpdateDataComStatusLbl = new System.Timers.Timer();
        bool currentComsLblStatus = true;

        public TemplateExtract usedTemplates = new TemplateExtract();

        /// <summary>
        /// args layout: [0] the PortDevice, [1] and [2] ints for the file index and file count,
        /// passed unchanged to every scheduled display update. Nothing is scheduled unless the
        /// port's device info exists and uses TCP/IP and the device is a screen device.
        /// </summary>
        private void UpdateTSIScreenDevice(TSISystem tsi, object[] args)
        {
            PortDevice port = (PortDevice)args[0];
            // Device info is cast to status-device info, so this handler expects a status device
            // port.
            StatusDeviceTemplate.StatusDeviceInfo sdi = (StatusDeviceTemplate.StatusDeviceInfo)port.deviceInfo;
            int iFileIndex = (int)args[1];
            int iNumFiles = (int)args[2];

            //Screen Device.
            if (sdi != null && sdi.Port != null && sdi.Port.UseTCPIP)
            {
                // Screen Devices have three sections.
                UMDDevice unit = new UMDDevice();
                unit.Name = port.Name;
                unit.Port = port;
                // Index 0 with the D3 format gives "B000"; the multi-address branch overwrites
                // this per address.
                unit.SerialID = string.Format("B{0:D3}", 0);
                if (sdi.IsScreenDevice)
                {
                    // When LegacyDeviceIndex equals TALLY_MAP_INPUTS_TAB, one three-section unit
                    // set is sent to each address in MVPIPAddressList instead of to IPAddress1.
                    if (sdi.LegacyDeviceIndex == TALLY_MAP_INPUTS_TAB)
                    {
                        // Three units per address: with two addresses this schedules six messages,
                        // named Port/1 and Port/2, with serial IDs B000 and B001.
                        for (int i = 0; i < port.MVPIPAddressList.Count; i++)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                UMDDevice newUnit = unit.Clone();
                                newUnit.Name = port.Name + "/" + (i + 1).ToString();
                                newUnit.SerialID = string.Format("B{0:D3}", i);
                                newUnit.Section = j + 1;
                                // Section 1 starts at 0 with width 160; sections 2 and 3 both
                                // start at 160 with width 0.
                                if (j == 0)
                                {
                                    newUnit.SectionStart = 0;
                                    newUnit.SectionWidth = 160;
                                }
                                else
                                {
                                    newUnit.SectionStart = 160;
                                    newUnit.SectionWidth = 0;
                                }
                                tsi.scheduler.ScheduleUpdateDisplayUnitIP(newUnit, false, new IPAddress(newUnit.Port.MVPIPAddressList[i]), true, iFileIndex, iNumFiles);
                            }
                        }
                        // Returning here keeps the branch for a single address from also running
                        // for this port.
                        return;
                    }
                    else
                    {
                        // A screen device on a single address still gets three section messages,
                        // all to IPAddress1 and all with the template's name and serial ID.
                        for (int i = 0; i < 3; i++)
                        {
                            UMDDevice newUnit = unit.Clone();
                            newUnit.Section = i + 1;
                            if (i == 0)
                            {
                                newUnit.SectionStart = 0;
                                newUnit.SectionWidth = 160;
                            }
                            else
                            {
                                newUnit.SectionStart = 160;
                                newUnit.SectionWidth = 0;
                            }

                            tsi.scheduler.ScheduleUpdateDisplayUnitIP(newUnit, false, new IPAddress(newUnit.Port.IPAddress1), true, iFileIndex, iNumFiles);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each arg is a tally area name string; it is scheduled with a null destination at the
        /// normal tally index.
        /// </summary>
        private void UpdateTSIRemoveLegacyTallyArea(TSISystem tsi, object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string strTallyArea = (string)args[i];
                tsi.scheduler.ScheduleUpdateTallyDestination(null, strTallyArea, TallyTypeIndex.NORMAL_IDX);
            }

        }

        /// <summary>
        /// Each arg is an UpdateMultiTallyTypeWrapper. The TSI numbers areas and entries from 1, so
        /// the zero-based list index and the loop index are both shifted by one.
        /// </summary>
        private void UpdateTSIMultiTallyTypeEntry(TSISystem tsi, object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                UpdateMultiTallyTypeWrapper tallyAreaWapper = (UpdateMultiTallyTypeWrapper)args[i];
                // First message uses entry 1 with the flag true; it is sent even when tallyArea is
                // null.
                tsi.scheduler.ScheduleUpdateTallyArea(tsi, tallyAreaWapper.tallyAreaIdx + 1, 1, tallyAreaWapper.tallyArea, true);
                if (tallyAreaWapper.tallyArea != null)
                {
                    // Then one message per entry with the flag false, numbered 1 to the entry
                    // count; an area with three entries gives entries 1, 2 and 3 after the first
                    // message.
                    for (int j = 0; j < tallyAreaWapper.tallyArea._entryTable.Count; j++)
                    {
                        tsi.scheduler.ScheduleUpdateTallyArea(tsi, tallyAreaWapper.tallyAreaIdx + 1, j + 1, tallyAreaWapper.tallyArea, false);
                    }
                }
            }
        }

        /// <summary>
        /// Sends only the first message (entry 1, flag true) for each wrapper and no per-entry
        /// messages; UpdateTSIRemoveTallyArea calls it with a null tallyArea.
        /// </summary>
        private void ClearTSITallyArea(TSISystem tsi, object[] args)
        {
            for(int i = 0;i< args.Length;i++)
            {
                UpdateMultiTallyTypeWrapper tallyAreaWapper = (UpdateMultiTallyTypeWrapper)args[i];
                tsi.scheduler.ScheduleUpdateTallyArea(tsi, tallyAreaWapper.tallyAreaIdx + 1, 1, tallyAreaWapper.tallyArea, true);
            }

        }

        /// <summary>
        /// Each arg must be a UMDDevice; one status request is scheduled per device.
        /// </summary>
        private void GetTSIStatusDeviceRequestMessage(TSISystem tsi, object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                tsi.scheduler.ScheduleGetStatusRequest((UMDDevice)args[i]); // reset device
            }
        }

        /// <summary>
        /// args layout: [0] bool removeOnly, [1] StatusDeviceControlSelection, [2] onward each an
        /// object[] of UMDDevice. The first two slots are read and skipped by the loop; the rest
        /// are iterated as device lists.
        /// </summary>
        private void UpdateTSIDisplayUnitStatusDeviceMessage(TSISystem tsi, object[] args)
        {
            // pars = removeOnly, display control, devices[]
            StatusDeviceControlSelection control = StatusDeviceControlSelection.NoSelection;
            bool removeOnly = false;

            for (int i = 0; i < args.Length; i++)
            {
                if (i == 0)
                {
                    removeOnly = (bool)args[0];
                    continue;
                }
                else if (i == 1)
                {
                    control = (StatusDeviceControlSelection)args[1];
                    continue;
                }
                // Every element of this array is cast to UMDDevice by the foreach.
                foreach (UMDDevice unit in (object[])args[i])
                {
                    if (unit.Port != null)
                    {
                        StatusDeviceTemplate.StatusDeviceInfo sdi = (StatusDeviceTemplate.StatusDeviceInfo)unit.Port.deviceInfo;
                        if (sdi != null)
                        {
                            // A screen device's own info is swapped for its child's entry in the
                            // status device table, found by DynamicDisplayID, so the transport
                            // choice below follows the child.
                            if (sdi.IsScreenDevice)
                            {
                                // get the child device
                                sdi = (StatusDeviceTemplate.StatusDeviceInfo)sd.GetStatusDeviceTable()[sdi.DynamicDisplayID];
                            }
                            Trace.TraceEvent("Schedule Update TSI DisplayUnit Status Device Message");
                            // TCP/IP devices are addressed by the unit port's IPAddress1; others
                            // use the serial update. Both pass 1 and args.Length, the length of
                            // the outer argument array, as the count values.
                            if (sdi.Port.UseTCPIP)
                            {
                                tsi.scheduler.ScheduleUpdateDisplayUnitIP(unit, removeOnly, new IPAddress(unit.Port.IPAddress1), false, 1, args.Length);
                            }
                            else
                            {
                                tsi.scheduler.ScheduleUpdateDisplayUnit(unit, removeOnly, false, 1, args.Length);
                            }

                            // Control and attribute messages are scheduled only when not removing,
                            // and after the display unit message.
                            if (!removeOnly)
                            {
                                tsi.scheduler.ScheduleUpdateDisplayUnitControl(unit, control, 1, args.Length);
                                tsi.scheduler.ScheduleUpdateDisplayUnitAttribute(unit, 1, args.Length);
                            }
                            else
                            {
                                // A removal logs a debug line and schedules nothing further for
                                // this unit.
                                Utils.WriteDebugOutput05(1ul, false, string.Format("removal:{0} ", "", Utils.__LINE__()), true);
                            }

                        }
                        else
                        {
                            // A unit whose port has no device info is only logged and skipped.
                            Utils.WriteDebugOutput05(1ul, false, string.Format("err:{0} ", "", Utils.__LINE__()), true);
                        }
                    }
                    else
                    {
                        Utils.WriteDebugOutput05(1ul, false, string.Format("err:{0} ", "", Utils.__LINE__()), true);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores args; scans every switcher and router device, including filtered-out ones, whose
        /// port has ModifiedDefaultReEntries set, and schedules an input item update for each
        /// re-entry name of the device's IO spec on each level.
        /// </summary>
        private void UpdateTSIDefaultReEntryList(TSISystem tsi, object[] args)
        {
            foreach (TopologyObject resourceItem in Tables.switcherRouterDeviceList.GetUnfilteredList())
            {
                if (resourceItem.Port != null && resourceItem.Port.ModifiedDefaultReEntries)
                {
                    ResourceDeviceTemplate.ResourceDeviceInfo rdi = (ResourceDeviceTemplate.ResourceDeviceInfo)resourceItem.Port.deviceInfo;
                    if (rdi != null)
                    {
                        // The re-entry names come from the IO spec looked up by the device's
                        // DeviceID; a null or empty ReEntryList sends nothing for the device.
                        ResourceIO.ResourceIOSpec ris = ResourceIO.GetResourceIOSpec(rdi.DeviceID);
                        // If we are modifying our default reentry list.
                        if (ris.ReEntryList != null && ris.ReEntryList.Length > 0)
                        {
                            List<string> levelList;

                            // A device with no levels is treated as having one level named by an
                            // empty string, so its re-entries are still sent once.
                            if (resourceItem.Levels.Count == 0)
                            {
                                levelList = new List<string>();
                                levelList.Add("");
                            }
                            else
                                levelList = resourceItem.Levels.GetLevels();

                            ResourceItemIO item;
                            foreach (string level in levelList)
                            {
                                for (int i = 0; i < ris.ReEntryList.Length; i++)
                                {
                                    string reentryName = ris.ReEntryList[i];
                                    // Looks up an existing input item with the re-entry name on
                                    // this level.
                                    item = Tables.GetResourceInputItem(resourceItem[level], reentryName);
                                    // The item already exists
                                    if (item != null)
                                    {
                                        // You can't modify these items.
                                        if (item.ReadOnly || item.ReentryModified || item.RedirectModified)
                                            continue;
                                        else if (!item.ReentryModified && !item.RedirectModified)
                                        {
                                            // An existing unmodified item is replaced by a new
                                            // STANDARD input marked ReentryModified, regardless of
                                            // UseDefaultReEntries.
                                            item = new ResourceItemIO(resourceItem[level]);
                                            item.IOType = ResourceItemType.INPUT;
                                            item.InputType = ResourceItem.GetInputType(ItemInputType.STANDARD);
                                            item.ReentryModified = true;
                                            item.Name = reentryName;
                                            // The i + 1 and ReEntryList.Length pair gives this
                                            // item's position in the device's re-entry list, for
                                            // example 2 of 5.
                                            tsi.scheduler.ScheduleUpdatePropertiesIO(ResourceItemType.INPUT, item, resourceItem.Name, level, false, i + 1, ris.ReEntryList.Length);
                                            continue;
                                        }
                                    }
                                    // No existing item: a new input is built whose type depends on
                                    // UseDefaultReEntries, REENTRY when set and STANDARD
                                    // otherwise.
                                    item = new ResourceItemIO(resourceItem[level]);
                                    item.IOType = ResourceItemType.INPUT;
                                    if (resourceItem.Port.UseDefaultReEntries)
                                    {
                                        item.InputType = ResourceItem.GetInputType(ItemInputType.REENTRY);
                                    }
                                    else
                                    {
                                        item.InputType = ResourceItem.GetInputType(ItemInputType.STANDARD);
                                    }
                                    item.ReentryModified = true;
                                    item.Name = reentryName;
                                    tsi.scheduler.ScheduleUpdatePropertiesIO(ResourceItemType.INPUT, item, resourceItem.Name, level, false, i + 1, ris.ReEntryList.Length);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each arg is a tally type name. All destinations of legacy tally area entries with that
        /// type are gathered first, so a destination listed under several entries is scheduled once
        /// per listing.
        /// </summary>
        private void UpdateTSISingleTallyArea(TSISystem tsi, object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string tallyType = (string)args[i];

                List<Destination> destinationList = new List<Destination>();
                foreach (TallyArea tallyArea in Tables.legacyTallyAreaList)
                    foreach (TallyAreaEntry tallyAreaEntry in tallyArea._entryTable)
                        if (tallyAreaEntry.TallyTypeName == tallyType)
                            foreach (Destination dest in tallyAreaEntry._destinationList)
                                destinationList.Add(dest);
                

                string suffix;
                TallyTypeIndex index;
                for (int j = 0; j < destinationList.Count; j++)
                {
                    Destination destination = destinationList[j];

                    // The suffix is the type code plus the destination's position in the gathered
                    // list: the third destination for "PST" gives "_PST2" with PRESET_IDX. Any
                    // name other than "PGM" or "PST" maps to "_NML" with NORMAL_IDX.
                    if (tallyType == "PGM")
                    {
                        suffix = "_PGM" + j.ToString();
                        index = TallyTypeIndex.PROGRAM_IDX;
                    }
                    else if (tallyType == "PST")
                    {
                        suffix = "_PST" + j.ToString();
                        index = TallyTypeIndex.PRESET_IDX;
                    }
                    else
                    {
                        suffix = "_NML" + j.ToString();
                        index = TallyTypeIndex.NORMAL_IDX;
                    }

                    tsi.scheduler.ScheduleUpdateTallyDestination(destination, suffix, index);
                }
            }
        }

        /// <summary>
        /// Does nothing for a null area. Otherwise it finds the area's position in
        /// multiCRTallyAreaList by ==, stops at the first match, and sends the area and all its
        /// entries to every logged-in TSI.
        /// </summary>
        private void UpdateTSIMultiTallyAreaEntries(TallyArea tallyArea)
        {
            if (tallyArea != null)
            {
                UpdateMultiTallyTypeWrapper tallyAreaWapper = new UpdateMultiTallyTypeWrapper();
                for (int i = 0; i < Tables.multiCRTallyAreaList.Count; i++)
                {
                    // If no element matches, tallyAreaIdx keeps whatever value the new wrapper
                    // started with.
                    if (Tables.multiCRTallyAreaList[i] == tallyArea)
                    {
                        tallyAreaWapper.tallyAreaIdx = i;
                        break;
                    }
                }

                tallyAreaWapper.tallyArea = tallyArea;

                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIMultiTallyTypeEntry, new object[] { tallyAreaWapper }) });
            }
        }

        /// <summary>
        /// Sends a wrapper with a null area and the given zero-based index, so ClearTSITallyArea
        /// only sends the first message for that position.
        /// </summary>
        private void UpdateTSIRemoveTallyArea(int tallyAreaIdx)
        {
            UpdateMultiTallyTypeWrapper tallyAreaWapper = new UpdateMultiTallyTypeWrapper();

            tallyAreaWapper.tallyArea = null;

            tallyAreaWapper.tallyAreaIdx = tallyAreaIdx;

            UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(ClearTSITallyArea, new object[] { tallyAreaWapper }) });
        }

        /// <summary>
        /// Core dispatcher. Each logged-in connection receives every update in array order before
        /// the next connection is processed; the handlers run directly on the calling thread. When
        /// incremental updating is off nothing is sent, and connections that are not logged in are
        /// skipped.
        /// </summary>
        private void UpdateTSIConfiguration(bool visible, bool DebugThis, params TSIUpdate[] functionParameterStruct)
        {
            Utils.WriteDebugOutput63(string.Format("{0}-{1} fncCnt={2} incrUpdate={3} #con'd={4}", Utils.__FUNCTION__("UpdateTSIConfiguration"), Utils.__LINE__(942), functionParameterStruct.Length, Config.IncrementalTSIUpdate, currentTSIConnections.GetCurrentConnections().Count));
            if (Config.IncrementalTSIUpdate == true)
            {
                Utils.WriteDebugOutput63(Utils.__FUNCTION__("UpdateTSIConfiguration") + "-" + Utils.__LINE__(946) + " ");
                foreach (TSISystem tsi in currentTSIConnections.GetCurrentConnections())
                {
                    Utils.WriteDebugOutput63(Utils.__FUNCTION__("UpdateTSIConfiguration") + "-" + Utils.__LINE__(952));
                    if (tsi.TSISocket.IsLoggedIn())
                    {
                        Utils.WriteDebugOutput63(Utils.__FUNCTION__("UpdateTSIConfiguration") + "-" + Utils.__LINE__(956));
                        foreach (TSIUpdate tsiUpdate in functionParameterStruct)
                        {
                            Utils.WriteDebugOutput63(Utils.__FUNCTION__("UpdateTSIConfiguration") + "-" + Utils.__LINE__(961));
                            tsiUpdate.UpdateFunction(tsi, tsiUpdate.updateFunctionArgs);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Convenience overload that passes false for DebugThis.
        /// </summary>
        private void UpdateTSIConfiguration(bool visible, params TSIUpdate[] functionParameterStruct)
        {
            UpdateTSIConfiguration(visible, false, functionParameterStruct);
        }

        /// <summary>
        /// Routes one edited object to its handler by runtime type. The caller's member name and
        /// line are filled in by the compiler attributes and only used in the debug log. Types not
        /// tested here are ignored with no message.
        /// </summary>
        public void UpdateTSIConfiguration(object entry, [System.Runtime.CompilerServices.CallerMemberName] string callerName = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            Utils.WriteDebugOutput63(string.Format("{0}: {1}-{2}", Utils.__FUNCTION__("UpdateTSIConfiguration"), callerName, lineNumber));
            if (entry is Interconnect)
            {
                // The leading false is the handler's remove flag; RemoveTSIConfiguration passes
                // true for the same handler.
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIInterconnect, new object[] { false, (Interconnect)entry }) });
            }
            else if (entry is Destination)
            {
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIOutputControl, new object[] { (Destination)entry }) });
            }
            else if (entry is UMDDevice)
            {
                // Builds the layout UpdateTSIDisplayUnitStatusDeviceMessage expects: removeOnly
                // false, no control selection, then a nested array holding the one device.
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIDisplayUnitStatusDeviceMessage, new object[] { false, StatusDeviceControlSelection.NoSelection, new object[] { (UMDDevice)entry } }) });
            }
            else if (entry is UpdateStatusOutputControlWrapper)
            {
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(
                    UpdateTSIStatusOutputControl, new object[] { (UpdateStatusOutputControlWrapper)entry }) });
            }
            else if (entry is GlobalExpression)
            {
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(
                    UpdateTSIVariableControl, new object[] { (GlobalExpression)entry }) });
            }
            else if (entry is GPIOutput)
            {
                // A GPI output is sent only when it belongs to a unit; otherwise nothing happens.
                if (((GPIOutput)entry).GPIOutputUnit != null)
                {
                    UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIStatusOutputMessages, new object[] {
                    (GPIOutput)entry }) });
                }
            }
            else if (entry is CPanelLED)
            {
                // A panel LED is sent only when it belongs to a control panel.
                if (((CPanelLED)entry).ControlPanel != null)
                {
                    UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIStatusOutputMessages, new object[] {
                    (CPanelLED)entry }) });
                }
            }
            else if (entry is Parallel4212Device)
            {
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIParallelDevice, new object[] { (Parallel4212Device)entry }) });
            }
            else if (entry is UpdateParallel4212DeviceWrapper)
            {
                // The wrapper is unpacked so the same handler as a bare Parallel4212Device
                // receives the device itself.
                Parallel4212Device device = ((UpdateParallel4212DeviceWrapper)entry).device;
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIParallelDevice, new object[] { device }) });
            }
            else if (entry is UpdateVirtualGPIOutputWrapper)
            {
                // Unlike the other branches, the wrapper itself, not an unpacked value, is passed
                // to the handler.
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIVirtualGPIDevice, new object[] { entry }) });
            }
            
        }

        /// <summary>
        /// Mirror of UpdateTSIConfiguration(object) for removals: each supported type is sent with
        /// its remove flag set to true. Unsupported types are reported through Utils.Valid with the
        /// caller's name and line.
        /// </summary>
        public void RemoveTSIConfiguration(object entry, [System.Runtime.CompilerServices.CallerMemberName] string callerName = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            Utils.WriteDebugOutput63(string.Format("{0}: {1}-{2}", Utils.__FUNCTION__("RemoveTSIConfiguration"), callerName, lineNumber));
            // these entries are for messages to remove controls after a topologyobject is edited. prior to that point in time the TSI wants
            // us to remove controls.
            if (entry is UMDDevice)
            {
                // removeOnly true makes the display message handler skip its control and attribute
                // messages.
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIDisplayUnitStatusDeviceMessage, new object[] { true, StatusDeviceControlSelection.NoSelection, new object[] { (UMDDevice)entry } }) });
            }
            else if (entry is StatusIndicatorOutputs)
            {
                StatusIndicatorOutputs indicatorLightOutputs = (StatusIndicatorOutputs)entry;

                // The outputs object is wrapped in a nested array after the true remove flag.
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(
                    UpdateTSIStatusOutput, new object[] { true, new object[] { indicatorLightOutputs } }) });
            }
            else if (entry is Interconnect)
            {
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIInterconnect, new object[] { true, (Interconnect)entry }) });
            }
            else if (entry is Destination)
            {
                // we don't want to remove input and side or it will remove the controls on the TSI.
                Destination destination = new Destination();
                destination.Name = ((Destination)entry).Name;
                destination.DeviceOutput = ((Destination)entry).DeviceOutput;
                UpdateTSIConfiguration(false, new TSIUpdate[] { new TSIUpdate(UpdateTSIOutputControl, new object[] { destination }) });
            }
            else
            {
                Utils.Valid(false, string.Format("{0}: {1}-{2} unknown entry type ", Utils.__FUNCTION__("RemoveTSIConfiguration"), callerName, lineNumber));
            }

        }

        /// <summary>
        /// Sets the DWM dark-title-bar attribute on the window handle: attribute 20 for builds
        /// 18985 and later, 19 for builds 17763 to 18984. Returns true only when
        /// DwmSetWindowAttribute returns 0, and returns false without calling it on older systems.
        /// </summary>
        private static bool UseImmersiveDarkMode(IntPtr handle, bool enabled)
        {
            if (IsWindows10OrGreater(17763))
            {
                var attribute = 19;
                if (IsWindows10OrGreater(18985))
                {
                    attribute = 20;
                }

                var useImmersiveDarkMode = enabled ? 1 : 0;
                return DwmSetWindowAttribute(handle, attribute, ref useImmersiveDarkMode, sizeof(int)) == 0;
            }

            return false;
        }


        /// <summary>
        /// Compares the major version with BLANK_TAB and the build number with build; the default
        /// of -1 makes the build test pass for any build.
        /// </summary>
        private static bool IsWindows10OrGreater(int build = -1)
        {
            return Environment.OSVersion.Version.Major >= BLANK_TAB && Environment.OSVersion.Version.Build >= build;
        }

        public frmTallySystem()
        {
            // Must run first, because it creates mainSplitContainer and the other controls used
            // below.
            InitializeComponent();
            // Reading Handle creates the native window if it does not yet exist; the result of the
            // dark mode call is ignored, so older Windows just keeps the default title bar.
            UseImmersiveDarkMode(this.Handle, true);
            mainSplitContainer.Panel2Collapsed = true;

            // Runs after the controls exist and the right panel is hidden.
            InitializeVariables();
        }
    }    
}
