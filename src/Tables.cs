/*
 * Holds the program's configuration tables as static binding lists and keeps each list in step
 * with a primary-key hashtable and a name hashtable. GetAssociatedHashTable resolves a list to
 * that pair: top-level lists are matched by reference, and sub-lists are matched through the owner
 * of their first row. The Add, Merge, Insert, Clear and remove methods then change rows and hash
 * keys together. Duplicate handling reads the global merge mode and the shared duplicate dialog,
 * whose apply-to-all flags and LastTable carry decisions from one call to the next. Merge records
 * each name hash it touches so ResetAccessedNameHashTables can drop owner IDs later. The rest are
 * linear lookups by name, key or reference.
 */
using System.Collections;
using System.ComponentModel;
using System;
namespace TallyConsoleApplication
{
    /// <summary>
    /// All members are static, so every list and hashtable reached here is one process-wide copy
    /// shared by all callers. None of the methods take a lock.
    /// </summary>
    public class Tables
    {
        /// <summary>
        /// Pair returned by GetAssociatedHashTable. Callers treat a null PrimaryKey as an
        /// unrecognised table and test only that field before using both.
        /// </summary>
        public class KeyHTStruct
        {
            /// <summary>
            /// Maps an entry's PrimaryKey string to the entry object held in the list.
            /// </summary>
            public Hashtable PrimaryKey;
            /// <summary>
            /// Maps PrimaryName to a NameKey after Add, Insert or Merge. Remove and RemoveAt can
            /// store the bare entry object instead, so a reader cannot assume every value is a
            /// NameKey.
            /// </summary>
            public Hashtable Name;
        }
        /// <summary>
        /// Value stored in a name hash: the name, the import owner that added it, and the row
        /// object the name currently resolves to.
        /// </summary>
        public class NameKey
        {
            /// <summary>
            /// Copy of the hashtable key under which this NameKey is stored.
            /// </summary>
            public string Name;
            /// <summary>
            /// Set to the owner string passed to Merge; Add and Insert leave it null, and
            /// ResetAccessedNameHashTables clears it. Merge compares it with its own owner string
            /// to choose between a silent append and duplicate handling.
            /// </summary>
            public string OwnerID;
            /// <summary>
            /// The list row that Merge locates with IndexOf when it replaces a duplicate by name,
            /// so it must be the very object reference that sits in the list.
            /// </summary>
            public object Entry;
        }

        /// <summary>
        /// Filter lists expose a filtered view plus GetUnfilteredList. Both views resolve to the
        /// same hashes in GetAssociatedHashTable, and every GetSwitcherRouterEntry overload scans
        /// the unfiltered one.
        /// </summary>
        public static FilterBindingList<TopologyObject> switcherRouterDeviceList;
        /// <summary>
        /// Merge treats a replacement in this list specially: it carries the old source's
        /// interconnect, destination and input rows over to the incoming source.
        /// </summary>
        public static SortableBindingList<Source> sourceList;
        /// <summary>
        /// During a source replace, Merge re-points the incoming source at an existing row here and
        /// re-keys the destination PK and name hashes directly.
        /// </summary>
        public static FilterBindingList<Destination> destList;
        /// <summary>
        /// During a source replace, its GetUnfilteredList is searched instead of the list itself
        /// whenever Config.FilterDADevice is set.
        /// </summary>
        public static FilterBindingList<Interconnect> interconnectList;
        public static SortableBindingList<UMDDevice> umdDeviceList;
        /// <summary>
        /// GetInputDefinitionEntry finds input definitions through their PK hash rather than by
        /// scanning this list.
        /// </summary>
        public static SortableBindingList<InputDefinition> inputDefinitionList;
        /// <summary>
        /// Each button group owns its own macro list and macro hashes; RemoveAt and GetRCPMacro
        /// reach them through the group.
        /// </summary>
        public static SortableBindingList<RCPButtonGroup> RCPButtonGroupList;

        /// <summary>
        /// The Get...FromFilteredTable lookups scan only the rows these lists currently expose.
        /// Output expressions also have a lookup over the unfiltered list.
        /// </summary>
        public static FilterBindingList<ControlExpression> outputControlExpList;
        public static FilterBindingList<UMDControlExpression> umdControlExpList;
        public static FilterBindingList<GPIOutputControlExpression> gpiControlExpList;
        public static FilterBindingList<LEDControlExpression> LEDControlExpList;

        /// <summary>
        /// Interface device lists. Remove, RemoveAt and TotalCountOfInterfaceDevice search all of
        /// them except interfaceDeviceVGPIList.
        /// </summary>
        public static SortableBindingList<Parallel4211Device> interfaceDevice4211List;
        public static SortableBindingList<Parallel4212Device> interfaceDevice4212List;
        public static SortableBindingList<RCPDevice> interfaceDeviceRCPList;
        /// <summary>
        /// Remove, RemoveAt, TotalCountOfInterfaceDevice and GetFirstInterfaceDevice never search
        /// this list. Remove reaches virtual GPI input definitions through the interface units in
        /// gpiOutList instead.
        /// </summary>
        public static SortableBindingList<VirtualGPIDevice> interfaceDeviceVGPIList;
        public static SortableBindingList<ParallelEmberPlusDevice> interfaceDeviceEmberPlusList;
        public static SortableBindingList<ParallelGrassValleyLDKDevice> interfaceDeviceGrassValleyLDKList;
        public static SortableBindingList<ParallelModbusRtuDevice> interfaceDeviceModbusRtuList;
        public static SortableBindingList<ParallelModbusAsciiDevice> interfaceDeviceModbusAsciiList;
        public static SortableBindingList<ParallelSmpte2110Device> interfaceDeviceSmpte2110List;
        public static SortableBindingList<ParallelFutureDevice> interfaceDeviceFutureList;
        /// <summary>
        /// Serves both as a device table with its own hashes and as the list that
        /// LCPPanelLayoutListUpdate walks to create panel layouts.
        /// </summary>
        public static SortableBindingList<LCPDevice> LCPDeviceList;

        public static SortableBindingList<LCPProfile> LCPProfileList;
        /// <summary>
        /// Two lists of the same element type with separate hashes. Profile layouts are created per
        /// LCP profile, and panel layouts per LCP device.
        /// </summary>
        public static SortableBindingList<LCPLayout> LCPProfileLayoutList;
        public static SortableBindingList<LCPLayout> LCPPanelLayoutList;
        /// <summary>
        /// Plain BindingLists without the sortable or filter wrappers. gpiOutList is also the route
        /// to virtual GPI input definition lists in Remove and RemoveAt.
        /// </summary>
        public static BindingList<GPIOutputUnit> gpiOutList;
        /// <summary>
        /// Each control panel owns an LED list and LED hashes, used by Remove, RemoveAt and
        /// GetLEDOutput.
        /// </summary>
        public static BindingList<CPanel> controlPanelList;
        public static BindingList<TallyType> tallyTypeList;
        /// <summary>
        /// Two tally area lists with separate hashes and separate TableDescription labels. The name
        /// lookups below each search one list explicitly.
        /// </summary>
        public static SortableBindingList<TallyArea> multiCRTallyAreaList;
        public static SortableBindingList<TallyArea> legacyTallyAreaList;
        public static SortableBindingList<MonitorWall> monitorWallList;
        public static SortableBindingList<RCPLayout> RCPLayoutList;
        /// <summary>
        /// Each tally map owns its input list and input hashes, which GetAssociatedHashTable finds
        /// through row 0 of that input list.
        /// </summary>
        public static SortableBindingList<TallyMap> tallyMapList;
        /// <summary>
        /// Each ExtendedGlobalTable here owns its own filtered list of GlobalExpression rows, and
        /// all such sub-lists share the single globalControlExp hash pair.
        /// </summary>
        public static SortableBindingList<ExtendedGlobalTable> extendedGlobalExpList;
        /// <summary>
        /// GetAssociatedHashTable matches this list by reference, but TableDescription has no entry
        /// for it and labels it "&lt;unknown&gt;".
        /// </summary>
        public static SortableBindingList<LCPVariable> lcpConfigurationVariablesList;

        /// <summary>
        /// The index is a position in the list's current order, which sorting can change. No range
        /// check is made here.
        /// </summary>
        public static Source GetSource(int index)
        {
            return sourceList[index];
        }
        /// <summary>
        /// Used as a set of the name hashtables that Merge touched in the current session. Each key
        /// is also its own value, and Hashtable compares these keys by reference.
        /// </summary>
        private static Hashtable accessedHashTable = new Hashtable();
        /// <summary>
        /// Walks each recorded name hash and nulls OwnerID in place, leaving the hashes' contents
        /// otherwise intact. No stored name then matches a non-null owner string on the next Merge,
        /// so a repeated name goes through duplicate handling instead of the silent same-owner
        /// append.
        /// </summary>
        public static void ResetAccessedNameHashTables()
        {
            // Reset the ownerID field in all name-hash table entries - since a new session is starting, a new import will
            // cause tables to try and merge
            foreach (DictionaryEntry de in accessedHashTable)
            {
                // The key is the name hashtable itself, exactly as Merge recorded it.
                Hashtable ht = (Hashtable)de.Key;
                foreach (DictionaryEntry nameKeyEntry in ht)
                {
                    // The type test skips values that Remove or RemoveAt stored as bare entries
                    // rather than NameKey objects.
                    if (nameKeyEntry.Value is NameKey)
                        ((NameKey)nameKeyEntry.Value).OwnerID = null;
                }
            }
            // Emptied last, so the next session records only the name hashes its own merges touch.
            // Changing a NameKey field inside the loops does not alter either hashtable, so both
            // enumerations stay valid.
            accessedHashTable.Clear();
        }

        /// <summary>
        /// Builds a flat array of alternating list objects and labels on every call and matches the
        /// argument by reference, so a filtered view and its unfiltered list get the same label.
        /// switcherRouterDeviceList, destList, interconnectList and the four control expression
        /// lists must be non-null, because GetUnfilteredList is called on each of them while the
        /// array is built. LCPDeviceList, for example, is not in the array and yields
        /// "&lt;unknown&gt;".
        /// </summary>
        public static string TableDescription(Object table)
        {
           Object[] table2Name = new Object[] { switcherRouterDeviceList, "Switcher/Router",
            switcherRouterDeviceList.GetUnfilteredList(), "Switcher/Router",
            sourceList, "Source Definitions",
            inputDefinitionList, "Input Definitions",
            destList, "Destination Definitions",
            destList.GetUnfilteredList(), "Destination Definitions",
            interconnectList, "Interconnects",
            interconnectList.GetUnfilteredList(), "Interconnects",
            umdDeviceList, "UMD Devices",
            outputControlExpList, "Output Control Expressions",
            outputControlExpList.GetUnfilteredList(), "Output Control Expressions",
            umdControlExpList, "UMD Control Expressions",
            umdControlExpList.GetUnfilteredList(), "UMD Control Expressions",
            gpiControlExpList, "GPI Control Expressions",
            gpiControlExpList.GetUnfilteredList(), "GPI Control Expressions",
            LEDControlExpList, "LED Control Expressions",
            LEDControlExpList.GetUnfilteredList(), "LED Control Expressions",
            interfaceDevice4211List, "4211 Interfaces",
            interfaceDevice4212List, "TXI Interfaces",
            interfaceDeviceRCPList, "RCP Interfaces",
            interfaceDeviceVGPIList, "Virtual GPI Receivers",
            interfaceDeviceEmberPlusList, "Ember+ GPI Control Interfaces",
            interfaceDeviceGrassValleyLDKList, "Grass Valley LDK Camera Tally Protocol Interfaces",
            interfaceDeviceModbusRtuList, "ModBus (RTU) Device Interfaces",
            interfaceDeviceModbusAsciiList, "ModBus (ASCII) Device Interfaces",
            interfaceDeviceSmpte2110List, "Smpte 2110 GPI Interfaces",
            interfaceDeviceFutureList, "Future GPI Interfaces",
            gpiOutList, "GPI Output Units",
            tallyTypeList, "Tally Types",
            legacyTallyAreaList, "Single Control Room",
            multiCRTallyAreaList, "Multiple Control Rooms",
            monitorWallList, "Monitor Wall Layouts",
            RCPLayoutList, "RCP Layouts",
            controlPanelList, "Control Panels",
            TSISystemList.tsiSystemList, "TSI Systems",
            PortDeviceList.umdPortDeviceList, "UMD Display Ports",
            PortDeviceList.gpiPortDeviceList, "GPI Ports",
            PortDeviceList.rtrPortDeviceList, "Router Ports",
            PortDeviceList.swrPortDeviceList, "Switcher Ports",
            PortDeviceList.lcpPortDeviceList, "LCP Ports",
            PortDeviceList.allPortDeviceList, "All Ports",
            RCPButtonGroupList, "RCP Button Groups",
            tallyMapList, "Tally Maps",
            extendedGlobalExpList, "Global Subroutines"
           };

            // Stays null unless a reference match is found, which is the condition that enables
            // the element-type fallback below.
            Object key = null;
            String tableDescription = "<unknown>";
            // Steps by two: even slots hold list objects and odd slots hold their labels. For
            // example, slot 4 is sourceList and slot 5 is "Source Definitions".
            for (int i = 0; i < table2Name.Length; i += 2)
                if (table == table2Name[i])
                {
                    key = table2Name[i];
                    tableDescription = (String)table2Name[i + 1];
                    break;
                }
            // Sub-lists owned by other objects are not in the array, so they are recognised by
            // element type. A TallyAreaEntry list gets the same label as tallyTypeList, and
            // anything else unmatched keeps "<unknown>".
            if (key == null)
                if (table is BindingList<GlobalExpression>) return "Global Subroutines";
                else if (table is BindingList<TallyAreaEntry>) return "Tally Types";
                else if (table is BindingList<GPIOutput>) return "GPI Outputs";
                else if (table is BindingList<CPanelLED>) return "LED Outputs";
                else if (table is BindingList<TallyMapInput>) return "Tally Map Inputs";
            return tableDescription;
        }

        /// <summary>
        /// Resolves a list to its primary-key and name hashtables. Top-level lists are matched by
        /// reference in a table built on each call from the two PrimaryKeyTables on the main form
        /// control, which must therefore exist. GlobalExpression and LCPVariable sub-lists share
        /// one fixed pair each. TallyAreaEntry, GPIOutput, CPanelLED and TallyMapInput lists use
        /// hashes held by the owner of their first row. If such a sub-list is empty, or its first
        /// row has no owner, both fields come back null, so an Add, Merge or Clear on it reports an
        /// unrecognised table.
        /// </summary>
        public static KeyHTStruct GetAssociatedHashTable(object table)
        {
            // Both stay null unless a match is found, and every branch sets them together.
            Hashtable h = null;
            Hashtable n = null;
            // Two instances of the same type: fields of this one fill KeyHTStruct.PrimaryKey, and
            // the matching fields of nameTables fill KeyHTStruct.Name.
            PrimaryKeyTables pkTables = frmTallySystem.mainFormControl.uniqueIDPKTables;
            PrimaryKeyTables nameTables = frmTallySystem.mainFormControl.namePKTables;

            // Each row is list, PK hash, name hash. Filtered views and their GetUnfilteredList
            // results both appear with the same pair, so an operation through either view updates
            // the same hashes. lcpConfigurationVariablesList matches here by reference, while
            // other LCPVariable lists reach the same pair through the type test below.
            Object[][] table2PKName = new Object[][] { new Object[] { switcherRouterDeviceList, pkTables.switcherRouterDevices, nameTables.switcherRouterDevices },
                                            new Object[] { switcherRouterDeviceList.GetUnfilteredList(), pkTables.switcherRouterDevices, nameTables.switcherRouterDevices },
                                            new Object[] { sourceList, pkTables.sources, nameTables.sources },
                                            new Object[] { inputDefinitionList, pkTables.inputDefinitions, nameTables.inputDefinitions },
                                            new Object[] { destList, pkTables.destinations, nameTables.destinations },
                                            new Object[] { destList.GetUnfilteredList(), pkTables.destinations, nameTables.destinations },
                                            new Object[] { interconnectList, pkTables.interconnects, nameTables.interconnects },
                                            new Object[] { interconnectList.GetUnfilteredList(), pkTables.interconnects, nameTables.interconnects }, 
                                            new Object[] { umdDeviceList, pkTables.displayUnits, nameTables.displayUnits },
                                            new Object[] { outputControlExpList, pkTables.outputControlExp, nameTables.outputControlExp },
                                            new Object[] { outputControlExpList.GetUnfilteredList(), pkTables.outputControlExp, nameTables.outputControlExp },
                                            new Object[] { umdControlExpList, pkTables.umdControlExp, nameTables.umdControlExp },
                                            new Object[] { umdControlExpList.GetUnfilteredList(), pkTables.umdControlExp, nameTables.umdControlExp },
                                            new Object[] { gpiControlExpList, pkTables.gpiControlExp, nameTables.gpiControlExp },
                                            new Object[] { gpiControlExpList.GetUnfilteredList(), pkTables.gpiControlExp, nameTables.gpiControlExp },
                                            new Object[] { LEDControlExpList, pkTables.LEDControlExp, nameTables.LEDControlExp },
                                            new Object[] { LEDControlExpList.GetUnfilteredList(), pkTables.LEDControlExp, nameTables.LEDControlExp },
                                            new Object[] { interfaceDevice4211List, pkTables.interfaceDevice4211, nameTables.interfaceDevice4211 },
                                            new Object[] { interfaceDevice4212List, pkTables.interfaceDevice4212, nameTables.interfaceDevice4212 },
                                            new Object[] { interfaceDeviceRCPList, pkTables.interfaceDeviceRCP, nameTables.interfaceDeviceRCP },
                                            new Object[] { LCPDeviceList, pkTables.interfaceDeviceLCP, nameTables.interfaceDeviceLCP },
                                            new Object[] { interfaceDeviceVGPIList, pkTables.interfaceDeviceVGPI, nameTables.interfaceDeviceVGPI },
                                            new Object[] { interfaceDeviceEmberPlusList, pkTables.interfaceDeviceEmberPlus, nameTables.interfaceDeviceEmberPlus },
                                            new Object[] { interfaceDeviceGrassValleyLDKList, pkTables.interfaceDeviceGrassValleyLDK, nameTables.interfaceDeviceGrassValleyLDK },
                                            new Object[] { interfaceDeviceModbusRtuList, pkTables.interfaceDeviceModbusRtu, nameTables.interfaceDeviceModbusRtu },
                                            new Object[] { interfaceDeviceModbusAsciiList, pkTables.interfaceDeviceModbusAscii, nameTables.interfaceDeviceModbusAscii },
                                            new Object[] { interfaceDeviceSmpte2110List, pkTables.interfaceDeviceSmpte2110, nameTables.interfaceDeviceSmpte2110 },
                                            new Object[] { interfaceDeviceFutureList, pkTables.interfaceDeviceFuture, nameTables.interfaceDeviceFuture },
                                            new Object[] { gpiOutList, pkTables.gpiOutputs, nameTables.gpiOutputs },
                                            
                                            new Object[] { tallyTypeList, pkTables.tallyTypes, nameTables.tallyTypes },
                                            new Object[] { legacyTallyAreaList, pkTables.legacyTallyAreas, nameTables.legacyTallyAreas },
                                            new Object[] { multiCRTallyAreaList, pkTables.newTallyAreas, nameTables.newTallyAreas },
                                            new Object[] { monitorWallList, pkTables.monitorWalls, nameTables.monitorWalls },
                                            new Object[] { RCPLayoutList, pkTables.RCPLayouts, nameTables.RCPLayouts },
                                            new Object[] { controlPanelList, pkTables.controlPanels, nameTables.controlPanels },
                                            new Object[] { TSISystemList.tsiSystemList, pkTables.tsiSystems, nameTables.tsiSystems },

                                            new Object[] { LCPProfileLayoutList, pkTables.profileLayoutLCP, nameTables.profileLayoutLCP },
                                            new Object[] { LCPPanelLayoutList, pkTables.panelLayoutLCP, nameTables.panelLayoutLCP },
                                            new Object[] { LCPProfileList, pkTables.profileSetupLCP, nameTables.profileSetupLCP },

                                            new Object[] { PortDeviceList.lcpPortDeviceList, pkTables.portLCP, nameTables.portLCP },
                                            new Object[] { PortDeviceList.umdPortDeviceList, pkTables.portDisplays, nameTables.portDisplays},
                                            new Object[] { PortDeviceList.gpiPortDeviceList, pkTables.portGPIs, nameTables.portGPIs },
                                            new Object[] { PortDeviceList.rtrPortDeviceList, pkTables.portRouters, nameTables.portRouters},
                                            new Object[] { PortDeviceList.swrPortDeviceList, pkTables.portSwitchers, nameTables.portSwitchers},
                                            new Object[] { PortDeviceList.allPortDeviceList, pkTables.portAll, nameTables.portAll},

                                            new Object[] { RCPButtonGroupList, pkTables.RCPButtonGroups, nameTables.RCPButtonGroups },
                                            new Object[] { tallyMapList, pkTables.tallyMaps, nameTables.tallyMaps },
                                            new Object[] { extendedGlobalExpList, pkTables.extendedGlobalTables, nameTables.extendedGlobalTables },
                                            new Object[] { lcpConfigurationVariablesList, pkTables.lcpConfigurationVariables, nameTables.lcpConfigurationVariables },
                                        };
            // Linear scan in which the first reference match wins.
            foreach (Object[] tableSet in table2PKName)
                if (table == tableSet[0])
                {
                    h = (Hashtable)tableSet[1];
                    n = (Hashtable)tableSet[2];
                    break;
                }

            // Only reached when no top-level list matched by reference.
            if (h == null) // Perhaps its a subtable
                if (table is BindingList<GlobalExpression>)
                {
                    h = pkTables.globalControlExp;
                    n = nameTables.globalControlExp;
                }
                else if (table is BindingList<LCPVariable>)
                {
                    h = pkTables.lcpConfigurationVariables;
                    n = nameTables.lcpConfigurationVariables;
                }
                else if (((IList)table).Count > 0)
                {
                  // Only row 0 is inspected; its TallyArea supplies the hash pair for the whole
                  // list, and a row 0 without a TallyArea leaves both null.
                  if (table is BindingList<TallyAreaEntry>)
                    {
                        if (((TallyAreaEntry)((IBindingList)table)[0]).TallyArea != null)
                        {
                            h = ((TallyAreaEntry)((IBindingList)table)[0]).TallyArea.pkTallyTypesHash;
                            n = ((TallyAreaEntry)((IBindingList)table)[0]).TallyArea.nameTallyTypesHash;
                        }

                    }
                    else if (table is BindingList<GPIOutput>)
                    {
                        // Same pattern: the GPIOutputUnit of row 0 supplies the output hash pair.
                        if (((GPIOutput)((IBindingList)table)[0]).GPIOutputUnit != null)
                        {
                            h = ((GPIOutput)((IBindingList)table)[0]).GPIOutputUnit.pkGPIOutputHash;
                            n = ((GPIOutput)((IBindingList)table)[0]).GPIOutputUnit.nameGPIOutputHash;
                        }
                    }
                    else if (table is BindingList<CPanelLED>)
                    {
                        // Row 0's ControlPanel supplies the LED hash pair for the whole list.
                        if (((CPanelLED)((IBindingList)table)[0]).ControlPanel != null)
                        {
                            h = ((CPanelLED)((IBindingList)table)[0]).ControlPanel.pkCPanelLEDHash;
                            n = ((CPanelLED)((IBindingList)table)[0]).ControlPanel.nameCPanelLEDHash;
                        }
                    }
                    else if (table is BindingList<TallyMapInput>)
                    {
                        // Row 0's TallyMap supplies the input hash pair for the whole list.
                        if (((TallyMapInput)((IBindingList)table)[0]).TallyMap != null)
                        {
                            h = ((TallyMapInput)((IBindingList)table)[0]).TallyMap.pkTallyMapHash;
                            n = ((TallyMapInput)((IBindingList)table)[0]).TallyMap.nameTallyMapHash;
                        }
                    }
                }
            // Both fields are null when the table was not recognised, which is the signal every
            // caller checks.
            return new KeyHTStruct { PrimaryKey = h, Name=n };
        }
        /// <summary>
        /// Confirms the list is recognised, then empties the list and both of its hashes. If the
        /// list is not recognised, it logs, returns false and leaves everything untouched. It uses
        /// the same resolution as Add, so an empty owner-based sub-list is reported as unrecognised
        /// even though there is nothing to clear.
        /// </summary>
        public static bool Clear(Object table)
        {
            KeyHTStruct hashTables = GetAssociatedHashTable(table);
            if (hashTables.PrimaryKey == null)
            {
                Trace.LogError("Cannot clear table.  Unrecognized object type " + table.GetType().ToString());
                return false;
            }
            ((IList)table).Clear();
            // The hashes are cleared after the list, so key and name lookups for the removed rows
            // stop resolving as well.
            hashTables.PrimaryKey.Clear();
            hashTables.Name.Clear();

            Trace.TraceEvent("Cleared tables and PK hash for " + table.ToString());
            return true;
        }
        /// <summary>
        /// Every Add, Merge and Insert overload calls this first, so they all share one
        /// Utils.Breakpoint call site.
        /// </summary>
        static void TableBreakpoint()
        {
            Utils.Breakpoint();
        }

        /// <summary>
        /// Resolves the hash pair and forwards to the four-argument Add. FAILED means the table was
        /// not recognised and nothing was added.
        /// </summary>
        public static TableOperationResult Add(Object table, Object entryToAdd)
        {
            TableBreakpoint();
            KeyHTStruct hashTables = GetAssociatedHashTable(table);
            if (hashTables.PrimaryKey == null)
            {
                Trace.LogError("Cannot add table.  Unrecognized object type " + table.GetType().ToString());
                return TableOperationResult.FAILED;
            }

            return Add(table, hashTables.PrimaryKey, hashTables.Name, entryToAdd);
        }

        /// <summary>
        /// Resolves the hash pair and forwards to the full Merge. s is the owner string stored in
        /// NameKey.OwnerID and compared on later merges. forceMerge bypasses both the same-owner
        /// shortcut and the dialog.
        /// </summary>
        public static TableOperationResult Merge(String s, Object table, Object entryToAdd, bool forceMerge = false)
        {
            TableBreakpoint();
            KeyHTStruct hashTables = GetAssociatedHashTable(table);
            if (hashTables.PrimaryKey == null)
            {
                Trace.LogError("Cannot merge to table.  Unrecognized object type " + table.GetType().ToString());
                return TableOperationResult.FAILED;
            }

            return Merge(s, table, hashTables.PrimaryKey, hashTables.Name, entryToAdd, forceMerge);
        }

        /// <summary>
        /// Resolves the hash pair and forwards to the full Insert. A false result covers both an
        /// unrecognised table and a cancelled duplicate, and the return value cannot tell them
        /// apart.
        /// </summary>
        public static bool Insert(int rowIndex, object table, object entryToAdd)
        {
            TableBreakpoint();
            KeyHTStruct hashTables = GetAssociatedHashTable(table);
            if (hashTables.PrimaryKey == null)
            {
                Trace.LogError("Cannot insert to table.  Unrecognized object type " + table.GetType().ToString());
                return false;
            }


            return Insert(rowIndex, table, hashTables.PrimaryKey, hashTables.Name, entryToAdd);
        }
        /// <summary>
        /// Adds an imported entry, detecting duplicates by PrimaryName through the name hash rather
        /// than by PrimaryKey. A name already added by the same owner s is appended again without
        /// asking. A name from another owner, or any name when forceMerge is set, goes to replace,
        /// skip or cancel. Replacing copies the incoming data into the existing row object with
        /// CopyTo rather than swapping objects, so other references to that row keep seeing it.
        /// Returns ADDED for appends and replacements, IGNORED for a skip and CANCELLED when the
        /// whole import should stop.
        /// </summary>
        public static TableOperationResult Merge(string s, Object table, Hashtable pkHash, Hashtable _nameHash, Object entryToAdd, bool forceMerge = false)
        { // Same as add, but add to name hash and allow merging
            TableBreakpoint();
            Hashtable hash = pkHash;
            // sourceList always updates IndexedIOItem in Source (for merging)
            ITableEntry otherEntry = (ITableEntry)entryToAdd;
            IList bindTable = (IList)table;
            DuplicateDialogResultTypes dupResult = DuplicateDialogResultTypes.CANCEL;
            // Records this name hash in the session set so ResetAccessedNameHashTables can clear
            // its owners later. Because it assigns by key, repeated merges into the same table add
            // nothing new here.
            accessedHashTable[_nameHash] = _nameHash;       // remember for reset later
            // A null or empty PrimaryName never counts as a duplicate, so such an entry always
            // takes the plain append branch.
            if (!string.IsNullOrEmpty(otherEntry.PrimaryName) && _nameHash.ContainsKey(otherEntry.PrimaryName))
            {
                // May need to replace item in existing table, depending on user's duplicate results
                NameKey key = (NameKey)_nameHash[otherEntry.PrimaryName];
                // Same owner and not forced: the entry is appended as a new row and both hashes
                // are pointed at it. The earlier row with this name stays in the list but is no
                // longer what the name resolves to.
                if (!forceMerge && key.OwnerID == s)
                { // Same owner for both items - this was previously imported - so merge them as we bind the table
                    bindTable.Add(entryToAdd);
                    hash[otherEntry.PrimaryKey] = entryToAdd;
                    NameKey updateKey = new NameKey() { Name = otherEntry.PrimaryName, OwnerID = s, Entry = entryToAdd };
                    _nameHash[otherEntry.PrimaryName] = updateKey;
                }
                else if (forceMerge || key.OwnerID != s)
                {
                    // Only ASK_USER consults the apply-to-all flags and the dialog. OVERWRITE and
                    // LEAVE are decided below without any prompt.
                    if (frmTallySystem.currentMergeMode == MergeType.ASK_USER)
                    {
                        // A forced merge ignores the apply-to-all flags and never opens the
                        // dialog, leaving dupResult at CANCEL. The forceMerge term in the replace
                        // condition still makes it replace.
                        if (!forceMerge)
                        {
                            if (frmTallySystem.duplicateDialog.ApplyReplaceToAll)
                                dupResult = DuplicateDialogResultTypes.REPLACE_ALL;
                            else if (frmTallySystem.duplicateDialog.ApplySkipToAll)
                                dupResult = DuplicateDialogResultTypes.SKIP_ALL;
                        }
                        // && binds tighter than ||, so the dialog opens when no apply-to-all flag
                        // is set, or when ApplyToCurrentTable is set and this table differs from
                        // LastTable. Example: after a prompt on sourceList with ApplyReplaceToAll
                        // and ApplyToCurrentTable both set, a duplicate in destList prompts again,
                        // while the next duplicate in sourceList is replaced silently.
                        if (!forceMerge && (dupResult != DuplicateDialogResultTypes.REPLACE_ALL && dupResult != DuplicateDialogResultTypes.SKIP_ALL || frmTallySystem.duplicateDialog.ApplyToCurrentTable && table != frmTallySystem.duplicateDialog.LastTable))
                        {
                            // The existing side is read from the NameKey's Entry, the row the name
                            // currently resolves to, and shown beside the incoming entry's
                            // EntryInfo.
                            frmTallySystem.duplicateDialog.SetDuplicateDescriptionText(TableDescription(table), otherEntry.PrimaryName);
                            frmTallySystem.duplicateDialog.PopulateEntryInfo(
                                ((TableEntry)key.Entry).EntryInfo,
                                ((TableEntry)entryToAdd).EntryInfo);
                            // Stored before the dialog opens, so the ApplyToCurrentTable test on
                            // the next duplicate can tell whether that duplicate is in the same
                            // table.
                            frmTallySystem.duplicateDialog.LastTable = table;
                            frmTallySystem.duplicateDialog.ShowDialog();

                            // The user's answer overrides any value set from the apply-to-all
                            // flags.
                            dupResult = frmTallySystem.duplicateDialog.DuplicateDialogResult;
                        }
                    }
                    // Replace runs when the merge is forced, when the mode is OVERWRITE, or when
                    // the user chose REPLACE or REPLACE_ALL in ASK_USER mode. Any other ASK_USER
                    // result falls through to skip or cancel. dupResult starts as CANCEL, so an
                    // ASK_USER pass with no dialog and no "all" flag cancels.
                    if (forceMerge || frmTallySystem.currentMergeMode == MergeType.OVERWRITE || (frmTallySystem.currentMergeMode == MergeType.ASK_USER && (dupResult == DuplicateDialogResultTypes.REPLACE || dupResult == DuplicateDialogResultTypes.REPLACE_ALL)))
                    {
                        // The row to overwrite is the one the name currently resolves to. Its old
                        // key is kept so the PK hash can be re-keyed afterwards.
                        Object replacedObject = ((NameKey)_nameHash[otherEntry.PrimaryName]).Entry;
                        string oldPK = ((ITableEntry)replacedObject).PrimaryKey;
                        // IndexOf runs on the list object that was passed in, and a negative
                        // result means the row is not in it. Only GlobalExpression sub-lists get a
                        // second search; any other table logs and returns FAILED.
                        int idx = bindTable.IndexOf(replacedObject);
                        if (idx < 0)
                        {
                            String eStr = "Unable to replace item - item in originating table cannot be found (table is filtered?)";
                            if (table is BindingList<GlobalExpression>)
                            {
                                // Its a sub item, try to find it in other tables
                                ExtendedGlobalTable t = GetGlobalExpressionTableContainingStyle(otherEntry.PrimaryKey);
                                // The search passes the incoming PrimaryKey as the style name and
                                // scans every global table's unfiltered rows. No match means the
                                // replace stops with FAILED.
                                if (t == null)
                                {
                                    Trace.TraceEvent(eStr);
                                    return TableOperationResult.FAILED;
                                }
                                else
                                {
                                    // From here bindTable points at the unfiltered sub-list that
                                    // was found, so the CopyTo and PK re-keying below act on that
                                    // list's row, even one the filter hides.
                                    bindTable = t.globalExpressionTableEntries.GetUnfilteredList();
                                    idx = bindTable.IndexOf(replacedObject);
                                }
                            }
                            else
                            {
                                Trace.TraceEvent(eStr);
                                return TableOperationResult.FAILED;
                            }
                        }
                        // A source refers to an interconnect, a destination and an input on the
                        // device named by Session.DADeviceName. The incoming source is re-pointed
                        // at the existing rows of those tables, which then receive the incoming
                        // values.
                        if (table == sourceList)
                        { // Handle updating of SourceGridView grid IndexedIOItem
                            String newPK = ((Source)entryToAdd).PrimaryKey;
                            Source oldSource = (Source)replacedObject;
                            // -1 marks a related row that was not found, and each later block runs
                            // only when its index is zero or more.
                            int idxInterconnect = -1, idxDest = -1, idxInput = -1;
                            // Positions are read from the old source's references before any list
                            // changes. The unfiltered list is searched when Config.FilterDADevice
                            // is set, and the list itself otherwise.
                            if (oldSource.referencedInterconnect != null)
                            {
                                if (!Config.FilterDADevice)
                                    idxInterconnect = interconnectList.IndexOf(oldSource.referencedInterconnect);
                                else
                                    idxInterconnect = interconnectList.GetUnfilteredList().IndexOf(oldSource.referencedInterconnect);
                            }
                            if (oldSource.referencedDestination != null)
                            {
                                if (!Config.FilterDADevice)
                                    idxDest = destList.IndexOf(oldSource.referencedDestination);
                                else
                                    idxDest = destList.GetUnfilteredList().IndexOf(oldSource.referencedDestination);
                            }
                            // The input is found by reference in the null-level input list of the
                            // device named Session.DADeviceName. If no such device exists,
                            // idxInput stays -1.
                            if (oldSource.referencedResourceItem != null)
                            { // Need to replace item in the device table as well
                                TopologyObject device = GetSwitcherRouterEntry(Session.DADeviceName);
                                if (device != null)
                                {
                                    for (int i = 0; i < device[null]._resourceItemInList.Count; i++)
                                        if (device[null]._resourceItemInList[i] == oldSource.referencedResourceItem)
                                        { // Found it
                                            idxInput = i;
                                            break;
                                        }
                                }
                            }
                            // RemoveRowKey is called on the source and signal grid views with the
                            // old source key and, when present, the old interconnect key, before
                            // any table below is changed.
                            DynamicTableGridView gridViewSource = frmTallySystem.GetGridView(GridType.SOURCE);
                            DynamicTableGridView interconnectGridView = frmTallySystem.GetGridView(GridType.SIGNALS);

                            gridViewSource.RemoveRowKey(oldPK);
                            if (oldSource.referencedInterconnect != null)
                                interconnectGridView.RemoveRowKey(oldSource.referencedInterconnect.PrimaryKey);

                            // Makes the same filtered-or-unfiltered choice used when the indexes
                            // were taken, so each index addresses the list it was measured in.
                            IList targetInterconnectList;
                            IList targetDestList;
                            if (!Config.FilterDADevice)
                            {
                                targetInterconnectList = interconnectList;
                                targetDestList = destList;
                            }
                            else
                            {
                                targetInterconnectList = interconnectList.GetUnfilteredList();
                                targetDestList = destList.GetUnfilteredList();
                            }
                            // Order matters: the incoming source's own interconnect is removed,
                            // the source is pointed at the existing row found earlier, and the
                            // incoming values are copied into that row. The existing object stays
                            // in the list, now holding the new data.
                            if (idxInterconnect >= 0)
                            {
                                Interconnect old = ((Source)entryToAdd).referencedInterconnect;
                                targetInterconnectList.Remove(old);
                                ((Source)entryToAdd).referencedInterconnect = ((Interconnect)targetInterconnectList[idxInterconnect]);
                                old.CopyTo(((Interconnect)targetInterconnectList[idxInterconnect]));
                                // The PK hash is re-keyed to the imported key, and both hashes
                                // point at the list row the data was copied into. The name hash
                                // is rebuilt with a null OwnerID, so a later merge in this
                                // session treats the name as owned by someone else.
                                frmTallySystem.mainFormControl.uniqueIDPKTables.interconnects.Remove(oldSource.referencedInterconnect.PrimaryKey);
                                frmTallySystem.mainFormControl.uniqueIDPKTables.interconnects[old.PrimaryKey] = targetInterconnectList[idxInterconnect];
                                frmTallySystem.mainFormControl.namePKTables.interconnects[old.PrimaryName] = new NameKey() { Name = old.PrimaryName, OwnerID = null, Entry = targetInterconnectList[idxInterconnect] };
                            }
                            // Same order as the interconnect block, applied to the destinations
                            // list and its two hashes.
                            if (idxDest >= 0)
                            {
                                Destination old = ((Source)entryToAdd).referencedDestination;
                                targetDestList.Remove(old);
                                ((Source)entryToAdd).referencedDestination = ((Destination)targetDestList[idxDest]);
                                old.CopyTo(((Destination)targetDestList[idxDest]));
                                frmTallySystem.mainFormControl.uniqueIDPKTables.destinations.Remove(oldSource.referencedDestination.PrimaryKey);
                                frmTallySystem.mainFormControl.uniqueIDPKTables.destinations[old.PrimaryKey] = targetDestList[idxDest];
                                frmTallySystem.mainFormControl.namePKTables.destinations[old.PrimaryName] = new NameKey() { Name = old.PrimaryName, OwnerID = null, Entry = targetDestList[idxDest] };
                            }
                            // Same order for the input row on the device's null level. It uses
                            // that device's own pkInputs and nameInputsHash, and the device is
                            // looked up again by name.
                            if (idxInput >= 0)
                            { // Need to replace item in the device table as well
                                ResourceItemIO old = ((Source)entryToAdd).referencedResourceItem;
                                TopologyObject device = GetSwitcherRouterEntry(Session.DADeviceName);
                                IList inList = device[null]._resourceItemInList;
                                inList.Remove(old);
                                ((Source)entryToAdd).referencedResourceItem = ((ResourceItemIO)inList[idxInput]);
                                old.CopyTo(((ResourceItemIO)inList[idxInput]));
                                device[null].pkInputs.Remove(oldSource.referencedResourceItem.PrimaryKey);
                                device[null].pkInputs[old.PrimaryKey] = inList[idxInput];
                                device[null].nameInputsHash[old.PrimaryName] = new NameKey() { Name = old.PrimaryName, OwnerID = null, Entry = inList[idxInput] };
                            }
                            ((Source)entryToAdd).CopyTo(((Source)bindTable[idx]));    // Don't remove old from gridview, just replace the entry it points to
                            // The source's PK hash entry moves from the old key to the incoming
                            // key and still points at the existing row object. The name hash needs
                            // no change, because its NameKey already holds that same object.
                            hash.Remove(oldPK);
                            hash[newPK] = bindTable[idx];
                        }
                        else
                        {
                            ((ITableEntry)entryToAdd).CopyTo(((TableEntry)bindTable[idx]));
                            // Generic replace: copy into the existing row, then move the PK hash
                            // entry from the old key to the incoming one. The name entry is left
                            // as is, since it already refers to this row object.
                            hash.Remove(oldPK);
                            hash[otherEntry.PrimaryKey] = bindTable[idx];
                        }
                        // Both availability lists are refreshed after every replace, not only
                        // after source replacements.
                        frmTallySystem.availableResourceDevices.UpdateAvailabilityList();
                        frmTallySystem.availableTallyMapInputStyles.UpdateAvailabilityList();
                    }
                    else if (frmTallySystem.currentMergeMode == MergeType.LEAVE || (frmTallySystem.currentMergeMode == MergeType.ASK_USER && (dupResult == DuplicateDialogResultTypes.SKIP || dupResult == DuplicateDialogResultTypes.SKIP_ALL)))
                        return TableOperationResult.IGNORED;  // Don't import this item, but continue to add/remove others
                    else // Cancel
                        return TableOperationResult.CANCELLED;       // Don't import any additional entries or anything else during this import
                }
            }
            else
            {
                // Table does not have this item
                bindTable.Add(entryToAdd);
                // Keys are registered only when both key and name are non-null; otherwise the row
                // sits in the list but is reachable through neither hash. The new NameKey records
                // s as owner, which enables the same-owner path on a later merge in this session.
                if (otherEntry.PrimaryKey != null && otherEntry.PrimaryName != null)
                {
                    hash[otherEntry.PrimaryKey] = entryToAdd;
                    NameKey key = new NameKey() { Name = otherEntry.PrimaryName, OwnerID = s, Entry = entryToAdd };
                    _nameHash[otherEntry.PrimaryName] = key;             // Add or update name hash
                }
            }
            // Reached after a plain append, a same-owner append or a completed replace.
            return TableOperationResult.ADDED;
        }


        /// <summary>
        /// Adds an entry, detecting duplicates by PrimaryKey rather than by name. A duplicate is
        /// settled by the merge mode: OVERWRITE replaces, LEAVE skips, and ASK_USER uses the
        /// apply-to-all flags or the dialog. Replacing puts the new object into the existing row's
        /// position, so holders of the old object keep one that is no longer in the list. Name keys
        /// are written without an OwnerID.
        /// </summary>
        public static TableOperationResult Add(Object table, Hashtable pkHash, Hashtable _nameHash, Object entryToAdd)
        {
            TableBreakpoint();
            Hashtable hash = pkHash;
            ITableEntry otherEntry = (ITableEntry)entryToAdd;
            IList bindTable = (IList)table;
            DuplicateDialogResultTypes dupResult = DuplicateDialogResultTypes.CANCEL;
            // A null or empty PrimaryKey is never a duplicate. Two entries with the same name but
            // different keys are both added, and the name hash ends up pointing at the later one.
            if (!string.IsNullOrEmpty(otherEntry.PrimaryKey) && hash.ContainsKey(otherEntry.PrimaryKey))
            {
                // May need to replace item in existing table, depending on user's duplicate results
                if (frmTallySystem.currentMergeMode == MergeType.ASK_USER)
                {
                    if (frmTallySystem.duplicateDialog.ApplyReplaceToAll)
                        dupResult = DuplicateDialogResultTypes.REPLACE_ALL;
                    else if (frmTallySystem.duplicateDialog.ApplySkipToAll)
                        dupResult = DuplicateDialogResultTypes.SKIP_ALL;
                    // Same prompt rule as in Merge, without the forceMerge term.
                    if (dupResult != DuplicateDialogResultTypes.REPLACE_ALL && dupResult != DuplicateDialogResultTypes.SKIP_ALL || frmTallySystem.duplicateDialog.ApplyToCurrentTable && table != frmTallySystem.duplicateDialog.LastTable)
                    {
                        frmTallySystem.duplicateDialog.SetDuplicateDescriptionText(TableDescription(table), otherEntry.PrimaryName);
                        frmTallySystem.duplicateDialog.PopulateEntryInfo(
                            ((TableEntry)hash[otherEntry.PrimaryKey]).EntryInfo,
                            ((TableEntry)entryToAdd).EntryInfo);
                        frmTallySystem.duplicateDialog.LastTable = table;
                        frmTallySystem.duplicateDialog.ShowDialog();

                        dupResult = frmTallySystem.duplicateDialog.DuplicateDialogResult;
                    }
                }
                // Any ASK_USER result other than REPLACE, REPLACE_ALL, SKIP or SKIP_ALL falls
                // through to the cancel branch, and so does a merge mode that is none of the
                // three.
                if (frmTallySystem.currentMergeMode == MergeType.OVERWRITE || (frmTallySystem.currentMergeMode == MergeType.ASK_USER && (dupResult == DuplicateDialogResultTypes.REPLACE || dupResult == DuplicateDialogResultTypes.REPLACE_ALL)))
                {
                    // The old row is found through the PK hash and located by reference in the
                    // list passed in.
                    int idx = bindTable.IndexOf(hash[otherEntry.PrimaryKey]);
                    // When the row is not found, nothing is changed and the method still returns
                    // ADDED.
                    if (idx < 0)
                    {
                        // This might occur when a PK is duplicated in a TS6.5 import, so just ignore this error, it appears to function correctly (Bindings, ins/dest range expressions) ??
                        Trace.LogError("Unable to replace item - item in bindTable cannot be found (row is filtered?)");
                    }
                    else
                    {
                        // Assigning by index keeps the replaced row at the same position in the
                        // list.
                        bindTable[idx] = entryToAdd;
                        hash[otherEntry.PrimaryKey] = entryToAdd;
                        NameKey key = new NameKey() { Name = otherEntry.PrimaryName, Entry = entryToAdd };
                        _nameHash[otherEntry.PrimaryName] = key;             // Add or update name hash

                    }                    
                }
                else if (frmTallySystem.currentMergeMode == MergeType.LEAVE || (frmTallySystem.currentMergeMode == MergeType.ASK_USER && (dupResult == DuplicateDialogResultTypes.SKIP || dupResult == DuplicateDialogResultTypes.SKIP_ALL)))
                    return TableOperationResult.IGNORED;  // Don't import this item, but continue to add/remove others
                else // Cancel
                    return TableOperationResult.CANCELLED;       // Don't import any additional entries or anything else during this import
            }
            else
            {
                // A new key is appended at the end, and the hashes are updated only when key and
                // name are both non-null.
                bindTable.Add(entryToAdd);
                if (otherEntry.PrimaryKey != null && otherEntry.PrimaryName != null)
                {
                    hash[otherEntry.PrimaryKey] = entryToAdd;
                    NameKey key = new NameKey() { Name = otherEntry.PrimaryName, Entry = entryToAdd };
                    _nameHash[otherEntry.PrimaryName] = key;             // Add or update name hash
                }
            }
            return TableOperationResult.ADDED;
        }

        /// <summary>
        /// Works like the four-argument Add, except that a new entry is placed at rowIndex and the
        /// merge mode is not read. Every duplicate is settled by the apply-to-all flags or the
        /// dialog. Returns true after an insert, a replace or a skip, and false only on cancel.
        /// </summary>
        public static bool Insert(int rowIndex, Object table, Hashtable pkHash, Hashtable _nameHash, Object entryToAdd)
        {
            TableBreakpoint();
            Hashtable hash = pkHash;
            ITableEntry otherEntry = (ITableEntry)entryToAdd;
            IList bindTable = (IList)table;
            DuplicateDialogResultTypes dupResult = DuplicateDialogResultTypes.CANCEL;
            if (!string.IsNullOrEmpty(otherEntry.PrimaryKey) && hash.ContainsKey(otherEntry.PrimaryKey))
            {
                // There is no ASK_USER mode check here, so a duplicate always goes through the
                // dialog unless an "all" flag already decides it.
                if (frmTallySystem.duplicateDialog.ApplyReplaceToAll)
                    dupResult = DuplicateDialogResultTypes.REPLACE_ALL;
                else if (frmTallySystem.duplicateDialog.ApplySkipToAll)
                    dupResult = DuplicateDialogResultTypes.SKIP_ALL;

                if (dupResult != DuplicateDialogResultTypes.REPLACE_ALL && dupResult != DuplicateDialogResultTypes.SKIP_ALL || frmTallySystem.duplicateDialog.ApplyToCurrentTable && table != frmTallySystem.duplicateDialog.LastTable)
                {
                    frmTallySystem.duplicateDialog.SetDuplicateDescriptionText(TableDescription(table), otherEntry.PrimaryName);
                    frmTallySystem.duplicateDialog.PopulateEntryInfo(
                        ((TableEntry)hash[otherEntry.PrimaryKey]).EntryInfo,
                        ((TableEntry)entryToAdd).EntryInfo);
                    frmTallySystem.duplicateDialog.LastTable = table;
                    frmTallySystem.duplicateDialog.ShowDialog();
                    dupResult = frmTallySystem.duplicateDialog.DuplicateDialogResult;
                }
                // A replace keeps the existing row's position; rowIndex is used only for new
                // entries.
                if (dupResult == DuplicateDialogResultTypes.REPLACE || dupResult == DuplicateDialogResultTypes.REPLACE_ALL)
                {
                    int idx = bindTable.IndexOf(hash[otherEntry.PrimaryKey]);
                    if (idx < 0)
                    {
                        // This might occur when a PK is duplicated in a TS6.5 import, so just ignore this error, it appears to function correctly (Bindings, ins/dest range expressions) ??
                        Trace.LogError("Unable to replace item - item in bindTable cannot be found (row is filtered?)");
                    }
                    else
                    {
                        bindTable[idx] = entryToAdd;
                        hash[otherEntry.PrimaryKey] = entryToAdd;
                        NameKey key = new NameKey() { Name = otherEntry.PrimaryName, Entry = entryToAdd };
                        _nameHash[otherEntry.PrimaryName] = key;             // Add or update name hash

                    }
                }
                else if (dupResult == DuplicateDialogResultTypes.SKIP || dupResult == DuplicateDialogResultTypes.SKIP_ALL)
                    return true;  // Don't import this item, but continue to add/remove others
                else // Cancel
                    return false;       // Don't import any additional entries or anything else during this import
            }
            else
            {
                // rowIndex must lie between 0 and Count inclusive for the list insert to accept
                // it.
                bindTable.Insert(rowIndex, entryToAdd);
                if (otherEntry.PrimaryKey != null && otherEntry.PrimaryName != null)
                {
                    hash[otherEntry.PrimaryKey] = entryToAdd;
                    NameKey key = new NameKey() { Name = otherEntry.PrimaryName, Entry = entryToAdd };
                    _nameHash[otherEntry.PrimaryName] = key;             // Add or update name hash
                    // Unlike Add, this path also traces the newly registered key.
                    Trace.TraceEvent("Added PK hash, key = " + otherEntry.PrimaryKey + " for table " + table.ToString());
                }
            }
            return true;
        }

        /// <summary>
        /// Removes one entry from a list and its hashes. GPIOutput, CPanelLED and ResourceItemIO
        /// lists are resolved through the owner of row 0. GPI input definition lists are resolved
        /// by finding the interface device whose GPIInputDefTable is this list. Other lists go
        /// through GetAssociatedHashTable. An empty list returns true without doing anything.
        /// </summary>
        public static bool Remove(Object table, Object entryToRemove)
        {
            Hashtable h = null;
            Hashtable n = null;
            if (((IList)table).Count > 0)
            {
                if (table is BindingList<GPIOutput>)
                {
                    GPIOutputUnit u = ((BindingList<GPIOutput>)table)[0].GPIOutputUnit;
                    h = u.pkGPIOutputHash;
                    n = u.nameGPIOutputHash;
                }
                else if (table is BindingList<CPanelLED>)
                {
                    CPanel c = ((BindingList<CPanelLED>)table)[0].ControlPanel;
                    h = c.pkCPanelLEDHash;
                    n = c.nameCPanelLEDHash;
                }
                else if (table is BindingList<ResourceItemIO>)
                {
                    // Row 0's IOType chooses the input or output hash pair of its ResourceDevice,
                    // and that choice is made for the whole list from row 0 alone.
                    ResourceItemType type = ((BindingList<ResourceItemIO>)table)[0].IOType;
                    ResourceDevice d = ((BindingList<ResourceItemIO>)table)[0].ResourceDevice;
                    if (type == ResourceItemType.INPUT)
                    {
                        h = d.pkInputs;
                        n = d.nameInputsHash;
                    }
                    else
                    {
                        h = d.pkOutputs;
                        n = d.nameOutputsHash;
                    }
                }
                else if (table is BindingList<GPIInputDefinition>)
                {
                    // A bit more involved
                    for (int i = 0; i < interfaceDevice4211List.Count; i++)
                        if (interfaceDevice4211List[i].GPIInputDefTable == table)
                        {
                            // Owners are matched by reference: the device whose GPIInputDefTable
                            // is this exact list supplies its hash pair through the two getter
                            // methods.
                            h = interfaceDevice4211List[i].GetGPIInputDefHash();
                            n = interfaceDevice4211List[i].GetGPIInputDefNameHash();
                            break;
                        }
                    // Each later list is searched only while no owner has been found, so the order
                    // runs from the 4211 list down to the Future list and then to virtual GPI
                    // units.
                    if (h == null)
                        for (int i = 0; i < interfaceDevice4212List.Count; i++)
                            if (interfaceDevice4212List[i].GPIInputDefTable == table)
                            {
                                h = interfaceDevice4212List[i].GetGPIInputDefHash();
                                n = interfaceDevice4212List[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceRCPList.Count; i++)
                            if (interfaceDeviceRCPList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceRCPList[i].GetGPIInputDefHash();
                                n = interfaceDeviceRCPList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceEmberPlusList.Count; i++)
                            if (interfaceDeviceEmberPlusList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceEmberPlusList[i].GetGPIInputDefHash();
                                n = interfaceDeviceEmberPlusList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceGrassValleyLDKList.Count; i++)
                            if (interfaceDeviceGrassValleyLDKList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceGrassValleyLDKList[i].GetGPIInputDefHash();
                                n = interfaceDeviceGrassValleyLDKList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceModbusRtuList.Count; i++)
                            if (interfaceDeviceModbusRtuList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceModbusRtuList[i].GetGPIInputDefHash();
                                n = interfaceDeviceModbusRtuList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceModbusAsciiList.Count; i++)
                            if (interfaceDeviceModbusAsciiList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceModbusAsciiList[i].GetGPIInputDefHash();
                                n = interfaceDeviceModbusAsciiList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceSmpte2110List.Count; i++)
                            if (interfaceDeviceSmpte2110List[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceSmpte2110List[i].GetGPIInputDefHash();
                                n = interfaceDeviceSmpte2110List[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceFutureList.Count; i++)
                            if (interfaceDeviceFutureList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceFutureList[i].GetGPIInputDefHash();
                                n = interfaceDeviceFutureList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    // Virtual GPI input definitions are reached through the interface unit of each
                    // GPI output unit whose DeviceType is VIRTUAL_GPI, not through
                    // interfaceDeviceVGPIList.
                    if (h == null)
                        for (int i = 0; i < gpiOutList.Count; i++)
                            if (gpiOutList[i].InterfaceUnit.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI && gpiOutList[i].InterfaceUnit.GPIInputDefTable == table)
                            {
                                h = gpiOutList[i].InterfaceUnit.GetGPIInputDefHash();
                                n = gpiOutList[i].InterfaceUnit.GetGPIInputDefNameHash();
                                break;
                            }
                    // If no owner is found in any list, the call is logged as unrecognised and
                    // nothing is removed.
                    if (h == null)
                    {
                        Trace.LogError("Cannot remove table.  Unrecognized table");
                        return false;
                    }
                }
                else
                {
                    KeyHTStruct hashTables = GetAssociatedHashTable(table);
                    if (hashTables.PrimaryKey == null)
                    {
                        Trace.LogError("Cannot remove table.  Unrecognized object type " + table.GetType().ToString());
                        return false;
                    }
                    h = hashTables.PrimaryKey;
                    n = hashTables.Name;
                }

                ITableEntry entry = (ITableEntry)entryToRemove;
                // An entry with a null or empty PrimaryKey is removed from the list without
                // touching either hash.
                if (!string.IsNullOrEmpty(entry.PrimaryKey))
                {
                    if (h != null)
                    { // Remove name/PK from PK hash
                        h.Remove(entry.PrimaryKey);
                        Trace.TraceEvent("Removed PK hash, key = " + entry.PrimaryKey + " for table " + table.ToString());
                    }
                    if (n != null)
                    { // Same for name hash
                        // After the name is removed, another row sharing it is stored directly as
                        // the value rather than wrapped in a NameKey. The entry being removed is
                        // still in the list during this scan, hence the entry != te test. Example:
                        // with two rows named Cam1, removing the first leaves Cam1 mapped to the
                        // second row object.
                        n.Remove(entry.PrimaryName);
                        // Add another item of this type back into hash, if another exists
                        foreach (ITableEntry te in (IList)table)
                            if (entry != te && te.PrimaryName == entry.PrimaryName)
                            {
                                n[entry.PrimaryName] = te;
                                break;
                            }
                    }
                }
                ((IList)table).Remove(entryToRemove);
            }
            // Also returned for an empty list and for an entry that was not in the list.
            return true;
        }
        /// <summary>
        /// Works like Remove but by position, with two differences. A GPIOutput, CPanelLED or
        /// ResourceItemIO list whose row 0 has no owner still loses the row, without any hash
        /// update. RCPMacroDefinition lists are resolved through the button group that owns them.
        /// Returns false for an unrecognised list or an idx at or beyond Count, and true for an
        /// empty list.
        /// </summary>
        public static bool RemoveAt(Object table, int idx)
        {
            Hashtable h = null;
            Hashtable n = null;
            if (((IList)table).Count > 0)
            {
                if (table is BindingList<GPIOutput>)
                {
                    GPIOutputUnit u = ((BindingList<GPIOutput>)table)[0].GPIOutputUnit;
                    // A missing owner leaves h and n null, so the row is removed below without
                    // touching any hash.
                    if (u != null)
                    {
                        h = u.pkGPIOutputHash;
                        n = u.nameGPIOutputHash;
                    }
                }
                else if (table is BindingList<CPanelLED>)
                {
                    CPanel c = ((BindingList<CPanelLED>)table)[0].ControlPanel;
                    if (c != null)
                    {
                        h = c.pkCPanelLEDHash;
                        n = c.nameCPanelLEDHash;
                    }
                }
                else if (table is BindingList<ResourceItemIO>)
                {
                    ResourceItemType type = ((BindingList<ResourceItemIO>)table)[0].IOType;
                    ResourceDevice d = ((BindingList<ResourceItemIO>)table)[0].ResourceDevice;
                    if (d != null)
                    {
                        // The direction for the whole list comes from row 0's IOType: INPUT uses
                        // the input hashes, and any other value uses the output hashes.
                        if (type == ResourceItemType.INPUT)
                        {
                            h = d.pkInputs;
                            n = d.nameInputsHash;
                        }
                        else
                        {
                            h = d.pkOutputs;
                            n = d.nameOutputsHash;
                        }
                    }
                }
                else if (table is BindingList<GPIInputDefinition>)
                {
                    // A bit more involved
                    for (int i = 0; i < interfaceDevice4211List.Count; i++)
                        if (interfaceDevice4211List[i].GPIInputDefTable == table)
                        {
                            // Same owner search as in Remove, matched by reference against each
                            // device's GPIInputDefTable.
                            h = interfaceDevice4211List[i].GetGPIInputDefHash();
                            n = interfaceDevice4211List[i].GetGPIInputDefNameHash();
                            break;
                        }
                    if (h == null)
                        for (int i = 0; i < interfaceDevice4212List.Count; i++)
                            if (interfaceDevice4212List[i].GPIInputDefTable == table)
                            {
                                h = interfaceDevice4212List[i].GetGPIInputDefHash();
                                n = interfaceDevice4212List[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceRCPList.Count; i++)
                            if (interfaceDeviceRCPList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceRCPList[i].GetGPIInputDefHash();
                                n = interfaceDeviceRCPList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceEmberPlusList.Count; i++)
                            if (interfaceDeviceEmberPlusList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceEmberPlusList[i].GetGPIInputDefHash();
                                n = interfaceDeviceEmberPlusList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceGrassValleyLDKList.Count; i++)
                            if (interfaceDeviceGrassValleyLDKList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceGrassValleyLDKList[i].GetGPIInputDefHash();
                                n = interfaceDeviceGrassValleyLDKList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceModbusRtuList.Count; i++)
                            if (interfaceDeviceModbusRtuList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceModbusRtuList[i].GetGPIInputDefHash();
                                n = interfaceDeviceModbusRtuList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceModbusAsciiList.Count; i++)
                            if (interfaceDeviceModbusAsciiList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceModbusAsciiList[i].GetGPIInputDefHash();
                                n = interfaceDeviceModbusAsciiList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceSmpte2110List.Count; i++)
                            if (interfaceDeviceSmpte2110List[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceSmpte2110List[i].GetGPIInputDefHash();
                                n = interfaceDeviceSmpte2110List[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < interfaceDeviceFutureList.Count; i++)
                            if (interfaceDeviceFutureList[i].GPIInputDefTable == table)
                            {
                                h = interfaceDeviceFutureList[i].GetGPIInputDefHash();
                                n = interfaceDeviceFutureList[i].GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                        for (int i = 0; i < gpiOutList.Count; i++)
                            if (gpiOutList[i].InterfaceUnit.DeviceType == ParallelInterfaceDeviceType.VIRTUAL_GPI && gpiOutList[i].InterfaceUnit.GPIInputDefTable == table)
                            {
                                h = gpiOutList[i].InterfaceUnit.GetGPIInputDefHash();
                                n = gpiOutList[i].InterfaceUnit.GetGPIInputDefNameHash();
                                break;
                            }
                    if (h == null)
                    {
                        Trace.LogError("Cannot remove table.  Unrecognized table");
                        return false;
                    }
                }
                else if (table is BindingList<RCPMacroDefinition>)
                {
                    // A bit more involved
                    if (h == null)
                        for (int i = 0; i < RCPButtonGroupList.Count; i++)
                            if (RCPButtonGroupList[i].GetAssignedMacroList() == table)
                            {
                                // The group whose GetAssignedMacroList returns this exact list
                                // owns the macro hash pair. GetRCPMacro later reads the same hash
                                // by macro key.
                                h = RCPButtonGroupList[i].GetAssignedMacroHash();
                                n = RCPButtonGroupList[i].GetAssignedMacroNameHash();
                                break;
                            }
                    if (h == null)
                    {
                        Trace.LogError("Cannot remove table.  Unrecognized table");
                        return false;
                    }
                }
                else
                {
                    KeyHTStruct hashTables = GetAssociatedHashTable(table);
                    if (hashTables.PrimaryKey == null)
                    {
                        Trace.LogError("Cannot remove table.  Unrecognized object type " + table.GetType().ToString());
                        return false;
                    }
                    h = hashTables.PrimaryKey;
                    n = hashTables.Name;
                }

                IList bindTable = (IList)table;
                // Only the upper bound is checked, so idx must not be negative.
                if (idx < bindTable.Count)
                {
                    ITableEntry entry = (ITableEntry)bindTable[idx];
                    if (!string.IsNullOrEmpty(entry.PrimaryKey))
                    {
                        if (h != null)
                        { // Remove name/PK from PK hash
                            h.Remove(entry.PrimaryKey);
                            Trace.TraceEvent("Removed PK hash, key = " + entry.PrimaryKey + " for table " + table.ToString());
                        }
                        // Unlike Remove, an empty PrimaryName also skips the name-hash step.
                        if (n != null && !string.IsNullOrEmpty(entry.PrimaryName))
                        { // Same for name hash
                            n.Remove(entry.PrimaryName);
                            // Add another item of this type back into hash, if another exists
                            foreach (ITableEntry te in (IList)table)
                                if (entry != te && te.PrimaryName == entry.PrimaryName)
                                {
                                    n[entry.PrimaryName] = te;
                                    break;
                                }
                        }
                    }
                    // The row leaves the list only after its keys are handled, which is why the
                    // scan above could still meet it and skip it by reference.
                    bindTable.RemoveAt(idx);
                    return true;
                }
                else
                    return false;
            }
            // Reached only for an empty list, where nothing is removed.
            return true;
        }

        // Value lookup functions
        public static CPanel GetControlPanel(string cpanelName) // Non-filtered not required as control panels are assigned on UMD Port only
        {
            // Linear scan where the first panel with this Name wins; null when none matches.
            foreach (CPanel c in controlPanelList)
                if (c.Name == cpanelName)
                    return c;
            return null;
        }
        public static CPanel GetControlPanel(PortDevice pd)
        {
            // Matches the panel whose ControlPanel.PortName equals the port device's Name, so
            // panel and port are linked by name string, not by object.
            foreach (CPanel c in controlPanelList)
                if (c.ControlPanel.PortName == pd.Name)
                    return c;
            return null;
        }

        public static StatusDeviceControlExpression GetGPIControlExpressionFromFilteredTable(string styleName)
        {
            // Only the rows the filtered list exposes are scanned; an expression it does not
            // expose returns null.
            foreach (StatusDeviceControlExpression ce in gpiControlExpList)
                if (ce.Name == styleName)
                    return ce;
            return null;
        }

        public static StatusDeviceControlExpression GetUMDControlExpressionFromFilteredTable(string styleName)
        {
            // Same filtered-view scan over UMD expressions.
            foreach (StatusDeviceControlExpression ce in umdControlExpList)
                if (ce.Name == styleName)
                    return ce;
            return null;
        }
        public static StatusDeviceControlExpression GetLEDControlExpressionFromFilteredTable(string styleName)
        {
            // Same filtered-view scan over LED expressions.
            foreach (StatusDeviceControlExpression ce in LEDControlExpList)
                if (ce.Name == styleName)
                    return ce;
            return null;
        }
        public static ControlExpression GetOutputControlExpressionFromUnfilteredTable(string styleName)
        {
            // Scans every output expression through GetUnfilteredList, including rows the filtered
            // view leaves out.
            foreach (ControlExpression ce in outputControlExpList.GetUnfilteredList())
                if (ce.Name == styleName)
                    return ce;
            return null;
        }
        public static ControlExpression GetOutputControlExpressionFromFilteredTable(string styleName)
        {
            // Filtered-view counterpart of the lookup above.
            foreach (ControlExpression ce in outputControlExpList)
                if (ce.Name == styleName)
                    return ce;
            return null;
        }

        /// <summary>
        /// Tries UMD, then GPI, then LED, then output expressions, all through their filtered
        /// views, and returns the first match. A name present in both the UMD and GPI tables
        /// resolves to the UMD one.
        /// </summary>
        public static ControlExpression GetAnyControlExpressionsForTallyMapInputs(string styleName)
        {
            ControlExpression e = GetUMDControlExpressionFromFilteredTable(styleName);
            if (e == null)
                e = GetGPIControlExpressionFromFilteredTable(styleName);
            if (e == null)
                e = GetLEDControlExpressionFromFilteredTable(styleName);
            if (e == null)
                e = GetOutputControlExpressionFromFilteredTable(styleName);
            return e;
        }
        // Global expression lookups
        public static GlobalExpression GetGlobalExpressionFromFilteredTable(string styleName)
        {
            // Scans each global table's filtered rows in list order and returns the first
            // expression with the name. The table that owns it is not reported.
            foreach (ExtendedGlobalTable gt in extendedGlobalExpList)
                foreach (GlobalExpression ce in gt.globalExpressionTableEntries)
                    if (ce.Name == styleName) return ce;
            return null;
        }
        public static ExtendedGlobalTable GetGlobalExpressionTableContainingStyle(string styleName)
        {
            // Same search over each global table's unfiltered rows, but it returns the owning
            // table instead of the expression. Merge uses it when a replaced global expression is
            // not in the list it was given.
            foreach (ExtendedGlobalTable gt in extendedGlobalExpList)
                foreach (GlobalExpression ce in gt.globalExpressionTableEntries.GetUnfilteredList())
                    if (ce.Name == styleName) return gt;
            return null;
        }
        public static ExtendedGlobalTable GetExtendedGlobalTable(string tableName)
        {
            // Uses the extendedGlobalTables PK hash directly, so tableName must equal the table's
            // PrimaryKey; returns null when that key is absent.
            if (frmTallySystem.mainFormControl.uniqueIDPKTables.extendedGlobalTables.ContainsKey(tableName))
                return ((ExtendedGlobalTable)frmTallySystem.mainFormControl.uniqueIDPKTables.extendedGlobalTables[tableName]);
            return null;
        }

        public static MonitorWall GetMonitorWall(string wallName) // Non-filtered not required as monitor walls are assigned in level only
        {
            // First wall whose Name matches wins; null when none.
            foreach (MonitorWall w in monitorWallList)
                if (w.Name == wallName) return w;
            return null;
        }

        public static RCPLayout GetRCPLayout(string layoutName) // Non-filtered not required as RCP layouts are assigned in levels ony
        {
            // First RCP layout whose Name matches wins; null when none.
            foreach (RCPLayout w in RCPLayoutList)
                if (w.Name == layoutName) return w;
            return null;
        }

        public static LCPLayout GetLCPPanelLayout(string layoutName)
        {
            // Panel layouts are named after LCP devices by LCPPanelLayoutListUpdate, so this
            // lookup is also how that method tests whether a device already has one.
            foreach (LCPLayout w in LCPPanelLayoutList)
                if (w.Name == layoutName) return w;
            return null;
        }

        public static LCPLayout GetLCPProfileLayout(string layoutName)
        {
            // The profile counterpart, used by LCPProfileLayoutListUpdate to test whether a
            // profile already has a layout.
            foreach (LCPLayout w in LCPProfileLayoutList)
                if (w.Name == layoutName) return w;
            return null;
        }

        public static TallyArea GetMultiCRTallyArea(string tallyAreaName) // Non-filtered not required as tally areas are assigned in level only
        {
            // Searches only the multi-control-room list; the legacy list is separate and has its
            // own lookup.
            foreach (TallyArea w in multiCRTallyAreaList)
                if (w.Name == tallyAreaName) return w;
            return null;
        }

        public static int GetMultiCRTallyAreaIndex(TallyArea ta)
        {
            // Position in the list's current order, or -1 when ta is not found.
            return multiCRTallyAreaList.IndexOf(ta);
        }

        public static TallyArea GetLegacyTallyArea(string tallyAreaName) // Non-filtered not required as tally areas are assigned in level only
        {
            // Searches only the legacy list.
            foreach (TallyArea w in legacyTallyAreaList)
                if (w.Name == tallyAreaName) return w;
            return null;
        }

        public static TallyType GetTallyType(string tallyTypeName) // Non-filtered not required as tally types are defined and assigned in level only
        {
            foreach (TallyType w in tallyTypeList)
                if (w.Name == tallyTypeName) return w;
            return null;
        }

        public static int GetTallyTypeIndex(string tallyTypeName)
        {
            // Position of the first tally type with this name in the list's current order, or -1
            // when none.
            for (int i = 0; i < tallyTypeList.Count; i++)
                if (tallyTypeList[i].Name == tallyTypeName)
                    return i;
            return -1;
        }
        public static UMDDevice GetUMDDevice(string umdDeviceName)
        {
            // If several devices share the Name, the first in list order is returned;
            // GenerateTargetDisplayObject can walk all of them.
            foreach (UMDDevice ud in umdDeviceList)
                if (ud.Name == umdDeviceName) return ud;
            return null;
        }

        public static UMDDevice GetUMDDevice(string displayName, string formattedSerialID, int section)
        {
            // Name, formatted serial on the TSI and section must all match; a match on name alone
            // is not enough.
            foreach (UMDDevice ud in umdDeviceList)
                if (ud.Name == displayName && ud.SerialNumberOnTSI == formattedSerialID && ud.Section == section)
                    return ud;
            return null;
        }

        public static UMDDevice GetUMDDevice(PortDevice portDevice, string formattedSerialID, int section)
        {
            // The port is compared by reference, so the PortDevice passed must be the same object
            // the UMD device holds.
            foreach (UMDDevice ud in umdDeviceList)
                if (ud.Port == portDevice && ud.SerialNumberOnTSI == formattedSerialID && ud.Section == section)
                    return ud;
            return null;
        }
        public static UMDDevice GetUMDDeviceByUnformattedSerial(PortDevice portDevice, string unformattedSerialNumber, int section)
        {
            // Same as the previous overload, but compares SerialID instead of SerialNumberOnTSI.
            foreach (UMDDevice ud in umdDeviceList)
                if (ud.Port == portDevice && ud.SerialID == unformattedSerialNumber && ud.Section == section)
                    return ud;
            return null;
        }

        private static StatusDeviceControlExpression GetUMDExpressionByDefaultType(ExpressionDefaultType defaultType)
        {
            // Asks each expression for the type-name string of defaultType through its own
            // GetDefaultTypeName and returns the first whose DefaultType equals that string. Only
            // the filtered view is scanned.
            foreach (StatusDeviceControlExpression e in umdControlExpList)
            {
                String defType = e.GetDefaultTypeName(defaultType);
                if (e.DefaultType == defType)
                    return e;
            }
            return null;
        }

        private static StatusDeviceControlExpression GetGPIExpressionByDefaultType(ExpressionDefaultType defaultType)
        {
            // Same default-type match over the filtered GPI expressions.
            foreach (StatusDeviceControlExpression e in gpiControlExpList)
            {
                String defType = e.GetDefaultTypeName(defaultType);
                if (e.DefaultType == defType)
                    return e;
            }
            return null;
        }

        private static StatusDeviceControlExpression GetLEDExpressionByDefaultType(ExpressionDefaultType defaultType)
        {
            // Same default-type match over the filtered LED expressions.
            foreach (StatusDeviceControlExpression e in LEDControlExpList)
            {
                String defType = e.GetDefaultTypeName(defaultType);
                if (e.DefaultType == defType)
                    return e;
            }
            return null;
        }

        private static ControlExpression GetOutputControlExpressionByDefaultType(ExpressionDefaultType defaultType)
        {
            // Same default-type match over the filtered output expressions.
            foreach (ControlExpression e in outputControlExpList)
            {
                String defType = e.GetDefaultTypeName(defaultType);
                if (e.DefaultType == defType)
                    return e;
            }
            return null;
        }

        /// <summary>
        /// Signature shared by the four ...ByDefaultType helpers, so GetDefaultExpression picks the
        /// table through the handler it is given.
        /// </summary>
        private delegate ControlExpression GetExpressionByDefaultType(ExpressionDefaultType defaultType);
        /// <summary>
        /// Maps the dragged object kind to a default expression type and asks the handler for it.
        /// Sources, input definitions and input IO specs map to RESOURCE_INPUT. Destinations,
        /// signals and output IO specs map to RESOURCE_OUTPUT. Any kind not listed leaves expr null
        /// without calling the handler.
        /// </summary>
        private static ControlExpression GetDefaultExpression(GetExpressionByDefaultType GetExpressionHandler, DragDropObjectType dragDropType)
        {
            ControlExpression expr=null;
            switch (dragDropType)
            {
                case DragDropObjectType.SOURCE:
                case DragDropObjectType.INPUT_DEVICE_DEFINITION:
                case DragDropObjectType.RESOURCE_IN_IOSPEC:
                    expr = GetExpressionHandler(ExpressionDefaultType.RESOURCE_INPUT);
                    break;
                case DragDropObjectType.DESTINATION:
                case DragDropObjectType.SIGNAL:
                case DragDropObjectType.RESOURCE_OUT_IOSPEC:
                    expr = GetExpressionHandler(ExpressionDefaultType.RESOURCE_OUTPUT);
                    break;
                case DragDropObjectType.GPI_INPUTS:
                    expr = GetExpressionHandler(ExpressionDefaultType.GPI_INPUT);
                    break;
                case DragDropObjectType.TALLY_AREA:
                    expr = GetExpressionHandler(ExpressionDefaultType.TALLY_AREA);
                    break;
                case DragDropObjectType.TALLY_MAP_INPUTS:
                    expr = GetExpressionHandler(ExpressionDefaultType.TALLY_MAP);
                    break;
                case DragDropObjectType.LCP_PROFILE:
                    expr = GetExpressionHandler(ExpressionDefaultType.LCP_PROFILE);
                    break;
            }
            return expr;
        }
        public static ControlExpression GetDefaultOutputControlExpression(DragDropObjectType dragDropType)
        {
            return GetDefaultExpression(GetOutputControlExpressionByDefaultType, dragDropType);
        }

        public static StatusDeviceControlExpression GetDefaultLEDExpression(DragDropObjectType dragDropType)
        {
            // The handler already returns StatusDeviceControlExpression, so casting the result
            // back succeeds for any value, null included; the same holds for the GPI and UMD
            // wrappers.
            return (StatusDeviceControlExpression)GetDefaultExpression(GetLEDExpressionByDefaultType, dragDropType);
        }

        public static StatusDeviceControlExpression GetDefaultGPIExpression(DragDropObjectType dragDropType)
        {
            return (StatusDeviceControlExpression)GetDefaultExpression(GetGPIExpressionByDefaultType, dragDropType);
        }

        public static StatusDeviceControlExpression GetDefaultUMDExpression(DragDropObjectType dragDropType)
        {
            return (StatusDeviceControlExpression)GetDefaultExpression(GetUMDExpressionByDefaultType, dragDropType);
        }

        public static int GetMaxSectionsInUMDDevice(string umdSerial)
        {
            // Returns the highest Section among UMD devices with this SerialID, or 0 when none
            // match. For example, sections 1, 2 and 4 give 4, not a count of 3. Sections at or
            // below 0 never raise the result.
            int maxSec = 0;
            foreach (UMDDevice ud in umdDeviceList)
                if (ud.SerialID == umdSerial && ud.Section > maxSec) maxSec = ud.Section;
            return maxSec;
        }
        public static UMDDevice GetUMDDeviceByUniqueID(string umdDeviceName)
        {
            // Compares UniqueID despite the parameter name; the first match wins.
            foreach (UMDDevice ud in umdDeviceList)
                if (ud.UniqueID == umdDeviceName) return ud;
            return null;
        }
        public static TopologyObject GetSwitcherRouterEntry(string deviceName)
        {
            // Searches GetUnfilteredList rather than the filtered view; the first device with the
            // name wins.
            foreach (TopologyObject rd in switcherRouterDeviceList.GetUnfilteredList())
                if (rd.Name == deviceName)
                    return rd;
            return null;
        }
        public static TopologyObject GetSwitcherRouterEntry(BindingList<ResourceItemIO> itemTable)
        {
            // Finds the device owning a given IO list by reference. A level-less device is checked
            // at the null level. Otherwise, every level is checked for its input and output lists.
            // The else branch also runs for a level-less device whose null-level lists do not
            // match.
            foreach (TopologyObject rd in switcherRouterDeviceList.GetUnfilteredList())
                if (rd.Levels.Count == 0 && (rd[null]._resourceItemInList == itemTable || rd[null]._resourceItemOutList == itemTable))
                    return rd;
                else
                    foreach (String level in rd.Levels.GetLevels())
                        if (rd[level]._resourceItemInList == itemTable || rd[level]._resourceItemOutList == itemTable)
                            return rd;
            return null;
        }

        public static TopologyObject GetSwitcherRouterEntry(BindingList<ResourceItemIO> itemTable, ref String levelName, ref IOTreeNodeType nodeType)
        {
            // Also reports where the list was found: levelName is null for the null level, and
            // nodeType gives INPUT or OUTPUT. Switchers are checked only at the null level even
            // when they have levels. Both ref values are left unchanged when nothing matches.
            foreach (TopologyObject rd in switcherRouterDeviceList.GetUnfilteredList())
                if (rd.GetDeviceType() == PortDeviceType.SWITCHER || rd.Levels.Count == 0)
                {
                    if (rd[null]._resourceItemInList == itemTable)
                    {
                        levelName = null;
                        nodeType = IOTreeNodeType.INPUT;
                        return rd;
                    }
                    else if (rd[null]._resourceItemOutList == itemTable)
                    {
                        levelName = null;
                        nodeType = IOTreeNodeType.OUTPUT;
                        return rd;
                    }
                }
                else
                {
                    foreach (String level in rd.Levels.GetLevels())
                        if (rd[level]._resourceItemInList == itemTable)
                        {
                            levelName = level; nodeType = IOTreeNodeType.INPUT;
                            return rd;
                        }
                        else if (rd[level]._resourceItemOutList == itemTable)
                        {
                            levelName = level; nodeType = IOTreeNodeType.OUTPUT;
                            return rd;
                        }
                }
            return null;
        }

        public static Interconnect GetSignalEntry(string signalName)
        {
            // Scans the filtered view of interconnects, unlike the switcher/router lookups above.
            foreach (Interconnect f in interconnectList)
                if (f.Name == signalName)
                    return f;
            return null;
        }

        public static Source GetSourceEntry(string sourceName)
        {
            // Linear scan of the source list; the first name match wins.
            foreach (Source s in sourceList)
                if (s.Name == sourceName)
                    return s;
            return null;
        }

        public static Destination GetDestinationEntry(string destName)
        {
            // Scans the filtered view of destinations.
            foreach (Destination d in destList)
                if (d.Name == destName)
                    return d;
            return null;
        }

        public static InputDefinition GetInputDefinitionEntry(string aliasName)
        {
            // Looked up in the inputDefinitions PK hash, so aliasName must be the definition's
            // PrimaryKey; null when absent.
            if (frmTallySystem.mainFormControl.uniqueIDPKTables.inputDefinitions.ContainsKey(aliasName))
                return (InputDefinition)frmTallySystem.mainFormControl.uniqueIDPKTables.inputDefinitions[aliasName];
            return null;
        }


        public static GPIOutputUnit GetGPIOutputUnit(string gpiOutUnitName)
        {
            // Units with a null Name are skipped after a Utils.Breakpoint call. Any exception
            // thrown during the scan is caught and reported as not found.
            try
            {
                foreach (GPIOutputUnit g in gpiOutList)
                    if (g.Name != null)
                    {
                        if (g.Name == gpiOutUnitName)
                            return g;
                    }
                    else
                        Utils.Breakpoint();
                return null;
            }
            catch (Exception)
            {
                Utils.Breakpoint();
                return null;
            }
        }
        public static GPIOutput GetGPIOutput(string gpioPort, string gpioDevice, string gpioOutput)
        {
            foreach (GPIOutputUnit g in gpiOutList)
            {
                // Matches the interface port name and the unit name, then uses gpioOutput as a key
                // in that unit's PK hash; the first unit meeting all three wins.
                if (g.InterfaceUnit.PortName == gpioPort && g.Name == gpioDevice && g.pkGPIOutputHash.ContainsKey(gpioOutput))
                    return (GPIOutput)g.pkGPIOutputHash[gpioOutput];
            }
            return null;
        }
        public static GPIOutput GetGPIOutput(string gpioTarget)
        {
            // Splits "device::output" at the first "::". For "Unit1::Out3", idx is 5, giving
            // device "Unit1" and output "Out3". A string without the separator, or one starting
            // with it (idx 0), returns null. Unlike the three-argument overload, the port is not
            // checked.
            int idx = gpioTarget.IndexOf("::");
            if (idx > 0)
            {
                String gpioDevice = gpioTarget.Substring(0, idx);
                String gpioOutput = gpioTarget.Substring(idx + 2);
                foreach (GPIOutputUnit g in gpiOutList)
                {
                    if (g.Name == gpioDevice && g.pkGPIOutputHash.ContainsKey(gpioOutput))
                        return (GPIOutput)g.pkGPIOutputHash[gpioOutput];
                }
            }
            return null;
        }

        public static CPanelLED GetLEDOutput(string ledTarget)
        {
            // Same "panel::led" split as GetGPIOutput; the LED part is looked up in the matching
            // panel's PK hash.
            int idx = ledTarget.IndexOf("::");
            if (idx > 0)
            {
                String ledDevice = ledTarget.Substring(0, idx);
                String ledOutput = ledTarget.Substring(idx + 2);
                foreach (CPanel c in controlPanelList)
                {
                    if (c.Name == ledDevice && c.pkCPanelLEDHash.ContainsKey(ledOutput))
                        return (CPanelLED)c.pkCPanelLEDHash[ledOutput];
                }
            }
            return null;
        }

        public static int TotalCountOfInterfaceDevice(string interfaceName)
        {
            // Counts interface devices with this name across the nine lists other than virtual
            // GPI. LCP devices are not counted, so a result above 1 means the name is repeated
            // within those nine.
            int count = 0;
            foreach (Parallel4211Device i in interfaceDevice4211List)
                if (i.Name == interfaceName) count++;
            foreach (Parallel4212Device i in interfaceDevice4212List)
                if (i.Name == interfaceName) count++;
            foreach (RCPDevice i in interfaceDeviceRCPList)
                if (i.Name == interfaceName) count++;
            foreach (ParallelEmberPlusDevice i in interfaceDeviceEmberPlusList)
                if (i.Name == interfaceName) count++;
            foreach (ParallelGrassValleyLDKDevice i in interfaceDeviceGrassValleyLDKList)
                if (i.Name == interfaceName) count++;
            foreach (ParallelModbusRtuDevice i in interfaceDeviceModbusRtuList)
                if (i.Name == interfaceName) count++;
            foreach (ParallelModbusAsciiDevice i in interfaceDeviceModbusAsciiList)
                if (i.Name == interfaceName) count++;
            foreach (ParallelSmpte2110Device i in interfaceDeviceSmpte2110List)
                if (i.Name == interfaceName) count++;
            foreach (ParallelFutureDevice i in interfaceDeviceFutureList)
                if (i.Name == interfaceName) count++;
            return count;
        }
        public static ParallelInterfaceDevice GetFirstInterfaceDevice(string interfaceName)
        {
            // Returns the first device with this name, trying 4212 before 4211 and ending with LCP
            // devices. Virtual GPI devices are not searched; GetVGPIInterfaceDevice covers them.
            ParallelInterfaceDevice d = Get4212InterfaceDevice(interfaceName);
            if (d != null) return d;
            d = Get4211InterfaceDevice(interfaceName);
            if (d != null) return d;
            d = GetRCPInterfaceDevice(interfaceName);
            if (d != null) return d;
            d = GetEmberPlusInterfaceDevice(interfaceName);
            if (d != null) return d;
            d = GetGrassValleyLDKInterfaceDevice(interfaceName);
            if (d != null) return d;
            d = GetModbusInterfaceRtuDevice(interfaceName);
            if (d != null) return d;
            d = GetModbusInterfaceAsciiDevice(interfaceName);
            if (d != null) return d;
            d = GetSmpte2110InterfaceDevice(interfaceName);
            if (d != null) return d;
            d = GetFutureInterfaceDevice(interfaceName);
            if (d != null) return d;
            d = GetLCPInterfaceDevice(interfaceName);
            if (d != null) return d;
            return null;
        }
        public static ParallelInterfaceDevice Get4211InterfaceDevice(string interfaceName)
        {
            // Searches only the 4211 list; GetFirstInterfaceDevice chains these per-list lookups
            // in its own order.
            foreach (ParallelInterfaceDevice d in interfaceDevice4211List)
                if (d.Name == interfaceName) return d;
            return null;

        }
        public static ParallelInterfaceDevice Get4212InterfaceDevice(string interfaceName)
        {
            foreach (ParallelInterfaceDevice d in interfaceDevice4212List)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static ParallelInterfaceDevice GetEmberPlusInterfaceDevice(string interfaceName)
        {
            foreach (ParallelInterfaceDevice d in interfaceDeviceEmberPlusList)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static ParallelInterfaceDevice GetGrassValleyLDKInterfaceDevice(string interfaceName)
        {
            foreach (ParallelInterfaceDevice d in interfaceDeviceGrassValleyLDKList)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static ParallelInterfaceDevice GetModbusInterfaceRtuDevice(string interfaceName)
        {
            foreach (ParallelInterfaceDevice d in interfaceDeviceModbusRtuList)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static ParallelInterfaceDevice GetModbusInterfaceAsciiDevice(string interfaceName)
        {
            foreach (ParallelInterfaceDevice d in interfaceDeviceModbusAsciiList)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static ParallelInterfaceDevice GetSmpte2110InterfaceDevice(string interfaceName)
        {
            foreach (ParallelInterfaceDevice d in interfaceDeviceSmpte2110List)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static ParallelInterfaceDevice GetFutureInterfaceDevice(string interfaceName)
        {
            foreach (ParallelInterfaceDevice d in interfaceDeviceFutureList)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static bool GetLCPDevice(string name, ref LCPDevice device)
        {
            // On a match, sets device and returns true; otherwise returns false and leaves device
            // unchanged.
            foreach (LCPDevice d in LCPDeviceList)
                if (d.Name == name)
                {
                    device = d;
                    return true;
                }

            return false;
        }
        public static LCPDevice GetLCPDevice(string name)
        {
            foreach (LCPDevice d in LCPDeviceList)
                if (d.Name == name)
                    return d;
            return null;
        }
        public static bool GetLCPProfile(string name, ref LCPProfile device)
        {
            // Same contract as the LCP device overload: device is written only on a match.
            foreach (LCPProfile d in LCPProfileList)
                if (d.Name == name)
                {
                    device = d;
                    return true;
                }

            return false;
        }
        public static string GetLCPPanelLayoutName(LCPPanelLayout device)
        {
            // Reads Name directly, so a null device throws.
            return device.Name;
        }
        public static string GetLCPProfileLayoutName(LCPProfileLayout device)
        {
            return device.Name;
        }
        public static string GetLCPProfileName(LCPProfile device)
        {
            return device.Name;
        }
        public static ParallelInterfaceDevice GetRCPInterfaceDevice(string interfaceName)
        {
            foreach (ParallelInterfaceDevice d in interfaceDeviceRCPList)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static LCPDevice GetLCPInterfaceDevice(string interfaceName)
        {
            // Returns an LCPDevice, which GetFirstInterfaceDevice holds as a
            // ParallelInterfaceDevice.
            foreach (LCPDevice d in LCPDeviceList)
                if (d.Name == interfaceName) return d;
            return null;
        }

        public static int GetLCPInterfaceDeviceIndex(string interfaceName)
        {
            // Index of the first device with the name, found by IndexOf after the match; -1 when
            // none.
            foreach (LCPDevice d in LCPDeviceList)
                if (d.Name == interfaceName) { return LCPDeviceList.IndexOf(d); };
            return -1;
        }

        // Returns TSI ID of LCP port ---  this is necessary for knowing TSI userID
        public static string GetLCPInterfaceDeviceTsiID(string interfaceName)
        {
            // Every link in the chain must exist: an unknown name makes GetLCPInterfaceDevice
            // return null, and the chain then throws.
            return GetLCPInterfaceDevice(interfaceName).Port.TSISystem.InterfaceID;
        }
        public static LCPProfile GetLCPProfile(string interfaceName)
        {
            foreach (LCPProfile d in LCPProfileList)
                if (d.Name == interfaceName) return d;
            return null;
        }
        public static void LCPPanelLayoutListUpdate()
        {
            // Creates a panel layout named after each LCP device that lacks one. Layouts are
            // appended straight to LCPPanelLayoutList, not through Add, so they get no PK or name
            // hash entries. Layouts whose device no longer exists are left in place.
            for (int i = 0; i < LCPDeviceList.Count; ++i)
            {
                if (GetLCPPanelLayout(LCPDeviceList[i].Name) == null)
                {
                    LCPLayout newPanelLayout = new LCPPanelLayout();
                    newPanelLayout.Name = LCPDeviceList[i].Name;
                    LCPPanelLayoutList.Add(newPanelLayout);
                }
            }
        }
        public static void LCPProfileLayoutListUpdate()
        {
            // Returns at once when the profile list has not been created; otherwise it adds a
            // profile layout for each profile lacking one, in the same way as the panel version.
            if (LCPProfileList is null) return;

            for (int i = 0; i < LCPProfileList.Count; ++i)
            {
                if (GetLCPProfileLayout(LCPProfileList[i].Name) == null)
                {
                    LCPLayout newProfileLayout = new LCPProfileLayout();
                    newProfileLayout.Name = LCPProfileList[i].Name;
                    LCPProfileLayoutList.Add(newProfileLayout);
                }
            }
        }
        public static ParallelInterfaceDevice GetVGPIInterfaceDevice(string interfaceName)
        {
            // The only name lookup here for virtual GPI devices, since GetFirstInterfaceDevice
            // skips that list.
            foreach (ParallelInterfaceDevice d in interfaceDeviceVGPIList)
                if (d.Name == interfaceName) return d;
            return null;
        }


        public static ResourceItemIO GetResourceInputItem(ResourceDevice rd, string ioName)
        {
            // Matches DisplayedName, not the PrimaryName used by the hashes; the first match wins.
            foreach (ResourceItemIO r in rd._resourceItemInList)
                if (r.DisplayedName == ioName)
                    return r;
            return null;
        }
        public static ResourceItemIO GetResourceOutputItem(ResourceDevice rd, string ioName)
        {
            foreach (ResourceItemIO r in rd._resourceItemOutList)
                if (r.DisplayedName == ioName)
                    return r;
            return null;
        }

        /// <summary>
        /// This returns null for a null, empty or unknown device name. The device is looked up by
        /// name in the unfiltered list before the level indexer is applied.
        /// </summary>
        public static BindingList<ResourceItemIO> GetResourceInputs(string deviceName, string level)
        {
            if (!string.IsNullOrEmpty(deviceName))
            {
                // A null level selects the device's null-level entry, the one the level-less and
                // switcher paths of GetSwitcherRouterEntry check.
                ResourceDevice rd = GetSwitcherRouterEntry(deviceName)?[level];
                if (rd != null)
                    return rd._resourceItemInList;
            }
            return null;
        }


        public static BindingList<ResourceItemIO> GetResourceOutputs(string deviceName, string level)
        {
            if (!string.IsNullOrEmpty(deviceName))
            {
                // Mirror of GetResourceInputs that returns the output list instead.
                ResourceDevice rd = GetSwitcherRouterEntry(deviceName)?[level];
                if (rd != null)
                    return rd._resourceItemOutList;
            }
            return null;
        }

        public static UMDDevice GenerateTargetDisplayObject(string displayTarget, ref int idx)
        {
            UMDDevice ud = null;
            // Resumable search by exact Name starting at position idx. On a hit, idx becomes one
            // past the match, so repeated calls walk every device with that name. With matches at
            // 2 and 5 and idx starting at 0, the calls return [2] and then [5], leaving idx at 3
            // and then 6. A third call returns null and leaves idx at 6.
            for (int i = idx; i < umdDeviceList.Count; i++)
            {
                ud = umdDeviceList[i];
                // Only route to device, not to section, so names must match
                if (ud.Name == displayTarget)
                {
                    idx = i + 1;
                    return ud;
                }
            }
            return null;
        }


        // RCP Macros

        public static RCPMacroDefinition GetRCPMacro(string macroTarget)
        {
            // Splits "group::macro" at the first "::" and uses the macro part as a key in the
            // group's assigned macro hash. No separator, or an empty group part, returns null.
            int idx = macroTarget.IndexOf("::");
            if (idx > 0)
            {
                String groupName = macroTarget.Substring(0, idx);
                String macroName = macroTarget.Substring(idx + 2);
                foreach (RCPButtonGroup g in RCPButtonGroupList)
                {
                    if (g.Name == groupName && g.GetAssignedMacroHash().ContainsKey(macroName))
                        return (RCPMacroDefinition)g.GetAssignedMacroHash()[macroName];
                }
            }
            return null;
        }

        public static RCPMacroDefinition GetRCPMacro(string groupName, string macroID)
        {
            // Joins the two parts with "::" and reuses the parser, which splits at the first
            // separator. A groupName that itself contains "::" is therefore split inside the group
            // name.
            return GetRCPMacro(groupName + "::" + macroID);
        }

        public static RCPButtonGroup GetRCPButtonGroup(string groupName)
        {
            // First button group whose Name matches; null when none.
            foreach (RCPButtonGroup g in RCPButtonGroupList)
                if (g.Name == groupName) return g;
            return null;
        }


        // Tally maps

        public static TallyMap GetTallyMap(string tallyMapName)
        {
            // First tally map whose Name matches; null when none.
            foreach (TallyMap m in tallyMapList)
                if (m.Name == tallyMapName) return m;
            return null;
        }

        public static TallyMapInput GetTallyMapInput(string inputGUID)
        {
            // Scans every tally map's inputs for one whose PrimaryKey equals inputGUID; the first
            // match wins and null means none.
            foreach (TallyMap t in tallyMapList)
                foreach (TallyMapInput i in t.GetTallyMapInputs())
                    if (i.PrimaryKey == inputGUID) return i;
            return null;
        }
    }
}
