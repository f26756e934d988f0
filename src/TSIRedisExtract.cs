using System;
using System.Text.RegularExpressions;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Reads one TSI's configuration hashes from Redis and loads them into the console tables. Each
    /// public extract method opens its own connection to tsi.IPAddress1 and logs, rather than
    /// throws, any exception it meets.
    /// </summary>
    class TSIRedisExtract
    {
        private TSIOpenSettings tsi;

        /// <summary>
        /// The settings object supplies both the Redis host and the current configuration name used
        /// to build every hash key.
        /// </summary>
        public TSIRedisExtract(TSIOpenSettings _tsi)
        {
            tsi = _tsi;
        }

        /// <summary>
        /// Joins the DS hash (signal to destination) with the SN hash (names and styles) for
        /// sources whose destination device is Session.DADeviceName. All other DS entries are
        /// skipped.
        /// </summary>
        public void ExtractSources(frmTallySystem ts, String s)
        {
            // Nothing is read unless configuration is mirrored to Redis.
            if (!Config._SendCFGToRedis) return;
            // Keys have the form "config:<current config>:DS". They are never null or empty
            // because of the prefix, so the checks below never return.
            String dbcfgSD1 = "config:" + frmTallySystem.GetTsiCurrentConfig(tsi) + ":DS"; ;
            String dbcfgSD2 = "config:" + frmTallySystem.GetTsiCurrentConfig(tsi) + ":SN";

            if (String.IsNullOrEmpty(dbcfgSD1)) return;
            if (String.IsNullOrEmpty(dbcfgSD2)) return;

            // The internal DA resource device has to exist before any source definition is
            // installed, because installing a source-dest entry can relink the definitions to it.
            frmTallySystem.mainFormControl.AddInternalDAResourceDevice();  
  
            /* This is a diabolically long SET operation that MUST be done before loading the source definitions from the TSI                   
            *   because installing a source-dest entry can actually change the source definition(s) to link to the    
            *   Device destination.  Which function FIRST is potentially important if the function bodies share any data or
            *   state that the functions update.      */

            try
            {
                ConnectionMultiplexer conn;
                RedisConnect rdc = new RedisConnect();
                // A null connection after the 3000 ms timeout ends the load quietly, with nothing
                // changed.
                if ((conn = rdc.Connect(tsi.IPAddress1, "", 3000)) == null) return;

                DynamicTableGridView srcGridView = frmTallySystem.GetGridView(GridType.SOURCE);
                IDatabase db = conn.GetDatabase();
                Interconnect tIntcon = null;
                Source sourceDef = null;


                /* Loading sources is two processes.  The DS extracts a map from source name -> dest name, which is what the tally system model likes
                *   but it does not load source properties.  The 'SN' hash table has the source names with detailed properties.  This function behaves
                *   a lot like a JOIN on a database table SN field.  */
                /* Read SD on the TSI -- it tells all the source definitions */
                StackExchange.Redis.HashEntry[] all = db.HashGetAll(dbcfgSD1);
                /* Get all the source names in the StackExchange.Redis.HashEntry[], then drive the TSI Source Names installers off of the HashValues 
                 *  because the source names do not have any kind of definition association */
                StackExchange.Redis.HashEntry[] snall = db.HashGetAll(dbcfgSD2);  // For supporting class operatios later
                // The record is consumed from the front by each Utils extractor, so the order of
                // the calls below must match the stored field order exactly.
                foreach (StackExchange.Redis.HashEntry sd in all)
                {
                    String keyString = (String)sd.Name;
                    String valueString = (String)sd.Value;

                    /* first byte is interface id  -- ignore */
                    Utils.StringParse(ref valueString, 2);

                    /* terminated string is the signal source name */
                    String signal = Utils.ExtractTerminatedString(ref valueString, false);

                    /* dev-hi-res(1) is ignored */
                    Utils.ExtractDecimalByte(ref valueString, 1);

                    /* number of signal destinations.  each being name and enumerated string (pair) */
                    int numDest = Utils.ExtractHexInteger(ref valueString, 3);

                    /* device type of the dest */
                    String destDeviceName = Utils.ExtractTerminatedString(ref valueString, false);

                    /* dev-physical dev-index(3) */
                    String physAddr = Utils.ExtractTerminatedString(ref valueString, false);

                    // Index [1] is read below only when the split yields at least two parts. A
                    // signal with no "::" is skipped.
                    String[] signalType = Utils.SplitString(signal, "::");

                    /* </vmi114> signal=SH1::KBCs01a nd=SH1 i=s01 */
                    Utils.WriteDebugOutput31(String.Format("{0}:{1} signal={2} numDest={3} ", Utils.__FUNCTION__("ExtractSources"), Utils.__LINE__(), signal, numDest), true);

                    /* this is for debugging (the only source from SW that has nonempty priority */
                    if (signal == "*_DA::PLUS CLEAN 1")
                        Utils.Breakpoint();

                    Utils.__LINE__();


                    /* This is a structural decision - determines what to do with the source based on what the destination device 
                       type is.  In tis case, the Web-TSL is telling the "I see an INTERCONNECT destination device type so I
                       need to create this source as a user source name" */

                    if ( destDeviceName == Session.DADeviceName && signalType.Length >= 2)
                    {
                        // A fresh Interconnect and Source are created for each matching entry, so
                        // no state carries over between signals.
                        tIntcon = new Interconnect();
                        sourceDef = new Source();
                        // Every text field starts empty and every modifier starts UNKNOWN. The SN
                        // lookup below then fills in only the fields it finds.
                        sourceDef.Name = signalType[1];
                        sourceDef.ShortName = "";
                        sourceDef.LongName = "";
                        sourceDef.StyleA = "";
                        sourceDef.StyleB = "";
                        sourceDef.InputType = "";
                        sourceDef.ReentryModified = false;
                        sourceDef.RedirectStyle = "";
                        sourceDef.RedirectModified = false;

                        /* Default Modified state to unknown */

                        sourceDef.AliasNameModified = Modifier.UNKNOWN;
                        sourceDef.LongNameModified = Modifier.UNKNOWN;
                        sourceDef.ShortNameModified = Modifier.UNKNOWN;
                        sourceDef.Priority = "";

                        // A new session is set up per source, and its table updates are keyed on
                        // the ts and s arguments passed through.
                        Session dsrInt = new Session(frmTallySystem.mainFormControl);
                        dsrInt.SetupSession();

                        tIntcon.Name = signal;
                        tIntcon.OriginName = destDeviceName + "::" + physAddr;

                        System.Threading.Thread.Sleep(10);

                        // The SN key is the DA device name concatenated with the physical address,
                        // with no separator.
                        String srcLongNameVal = (String)db.HashGet(dbcfgSD2, (RedisValue)(Session.DADeviceName + physAddr));
                        if (srcLongNameVal != null)
                            SetSrcProperties(ref srcLongNameVal, ref sourceDef);
                        else
                            Utils.WriteDebugOutput31(String.Format("{0}:{1} {2} not found ", Utils.__FUNCTION__("ExtractSources"), Utils.__LINE__(),
                                                        Session.DADeviceName + physAddr), true); 
                        
                        Utils.__LINE__();


                        // Each destination is a pair of terminated strings, direction then signal
                        // name, read in that order, numDest times.
                        for (int idest = 0; idest < numDest; idest++)
                        {
                            String direction = Utils.ExtractTerminatedString(ref valueString, false);
                            String signalName = Utils.ExtractTerminatedString(ref valueString, false);

                            // Splitting on '[' or ']' turns "IN[3]" into {"IN","3",""}. The index
                            // is taken only when exactly three parts come back, and is otherwise
                            // left empty.
                            String[] handleDestIndex = Utils.SplitString(signalName, @"[\[\]]");     /* This represents the input name (trim off trailing brackets and indexes for 
                                                                                              0-based lists e.g. */
                            String input = handleDestIndex[0];
                            String index = handleDestIndex.Length == 3 ? handleDestIndex[1] : "";

                            /* </vmi114> signal=SH1::KBCs01a nd=SH1 i=s01 */
                            Utils.WriteDebugOutput31(String.Format("{0}:{1} signalID={2} input={3} ", Utils.__FUNCTION__("ExtractSources"), Utils.__LINE__(),
                                                        signalType[1], input), true);

                            Utils.__LINE__();

                            /* .......................Source Type is DeviceName so the destination device here ....................
                            */
                            if (signalType.Length == 2)
                            {
                                dsrInt.SetSourceDefinitionInputCellValue(ts, s,
                                    sourceDef,     /* Source */
                                    signalType[1],    /* Switcher */
                                    direction,  /* Direction of source -- the input to the switcher */
                                    index,     /* Index OR Input OR Source Filter - only relevant for Router: empty for switcher */
                                    input);   /* Input OR Destination Filter - only relevant for router. For switch its equal to 'Input'.   */

                                // The grid key is "direction[index]", which gives "dir[]" when
                                // there is no index.
                                srcGridView.AddKeyValue(tIntcon.PrimaryKey, string.Format("{0}[{1}]", direction, index), signalName);
                            }
                            else
                            {  /* Should never arrive here as this is SOURCE so the destinations will ALWAYS have a device name */
                                Utils.WriteDebugOutput31(String.Format("{0}:{1} NOT CALLED ", Utils.__FUNCTION__("ExtractSources"), Utils.__LINE__()), true);
                            }
                        }
                        /* Setup source definitions to determine if user has changed the names (in DataGrid Actions this is hard
                         *  to do */
                        dsrInt.SetSourceDefinitionOverideNameValue(ts, s, sourceDef, signalType[1]);

                    }
                }
            }
            catch (Exception e)
            {
                Utils.WriteDebugOutput31(String.Format("{0}:{1} EXCEPTION {2} ", Utils.__FUNCTION__("ExtractSources"), Utils.__LINE__(),
                         e.Message), true);
            }
        }

        /// <summary>
        /// Installs one resource item per SN entry into the switcher or router that its port name
        /// resolves to.
        /// </summary>
        public void ExtractSN(frmTallySystem ts, String s)
        {
            if (!Config._SendCFGToRedis) return;
            // Same key form as in ExtractSources, with the "SN" suffix.
            String dbcfgSD2 = "config:" + frmTallySystem.GetTsiCurrentConfig(tsi) + ":SN";

            if (String.IsNullOrEmpty(dbcfgSD2)) return;

            frmTallySystem.mainFormControl.AddInternalDAResourceDevice();

            /* ResourceItem definition comes in through SN interaction - So now we're populating the SourceSection lists (for Router SourceSections),
             *    Switcher Sources (For Switchers), and Destinations (also for switchers), so listen carefully for</vmi114>
             *       signal=A1::MIC L srcPort=A01 srcSec=1 inputName=NOT_DISPLAYED
            */

            try
            {
                ConnectionMultiplexer conn;
                RedisConnect rdc = new RedisConnect();
                if ((conn = rdc.Connect(tsi.IPAddress1, "", 3000)) == null) return;

                DynamicTableGridView srcGridView = frmTallySystem.GetGridView(GridType.SOURCE);
                IDatabase db = conn.GetDatabase();


                /* Loading sources is two processes.  The DS extracts a map from source name -> dest name, which is what the tally system model likes
                *   but it does not load source properties.  The 'SN' hash table has the source names with detailed properties.  This function behaves
                *   a lot like a JOIN on a database table SN field.  */

                /* Get all the source names in the StackExchange.Redis.HashEntry[], then drive the TSI Source Names installers off of the HashValues 
                 *  because the source names do not have any kind of definition association */

                StackExchange.Redis.HashEntry[] snall = db.HashGetAll(dbcfgSD2);  // For SN interactions
                // Field order is: interface id (2), port name, port+input, priority (2 hex),
                // source style (1), destination style (1), short name, long name.
                foreach (StackExchange.Redis.HashEntry sn in snall)
                {
                    String keyString = (String)sn.Name;
                    String valueString = (String)sn.Value;

                    /* first byte is interface id  -- ignore */
                    Utils.StringParse(ref valueString, 2);

                    /* terminated string is the filtered port name */
                    String portName = Utils.ExtractTerminatedString(ref valueString, false);
                    /* terminated string is the filtered port name and signal index set */
                    String portNameInput = Utils.ExtractTerminatedString(ref valueString, false);
                    /* two hex digits of priority */
                    int Priority = Utils.ExtractHexInteger(ref valueString, 2);
                    /* source display style */
                    String sSourceStyle = Utils.ExtractEnumeratedString(ref valueString, 1);
                    /* destination display style */
                    String sDestinationStyle = Utils.ExtractEnumeratedString(ref valueString, 1);
                    /* terminated string is the short name */
                    String shortname = Utils.ExtractTerminatedString(ref valueString, false);
                    /* terminated string is the long name primarily used for 2-wire device types */
                    String longname = Utils.ExtractTerminatedString(ref valueString, false);

                    /* <vmi114> signal=A1::MIC L srcPort=A01 srcSec=1 inputName=NOT_DISPLAYED <vmi114> */

                    String[] signalType = Utils.SplitString(portNameInput, @"[\[\]]");       /* This represents the input name (trim off trailing brackets and indexes for *
                                                                                          0-based lists e.g. */
                    TableOperationResult result = TableOperationResult.NONE;
                    // An unknown port name skips this SN entry.
                    TopologyObject targetSwitcherRouter = Tables.GetSwitcherRouterEntry(portName);
                    if (targetSwitcherRouter == null)
                        continue;

                    /* If there is no input section, the port definition is for Global control and resides in 'index'.  Otherwise it is  
                    *    in the 'input' filter field and the destination 'index' (Level for SourceSection) resides in 'input' */
                    String input = signalType.Length == 1 ? "" : signalType[1];
                    ResourceItemIO newResourceItem = new ResourceItemIO(targetSwitcherRouter[input]);


                    newResourceItem.ResourceDevice = targetSwitcherRouter.GetResourceDevice(portName);   // ResourceItem name
                    newResourceItem.Name = portNameInput;   // ResourceItem name
                    // A priority of 0 is stored as empty text, not "0".
                    newResourceItem.Priority = Priority == 0 ? "" : Priority.ToString();
                    newResourceItem.ShortName = shortname;
                    newResourceItem.LongName = longname;

                    // Codes 0 and 1 are kept as they are, 2/3 map to Short/Long, and A/B map to
                    // Style A/B. Any other code leaves StyleA unchanged.
                    switch (sSourceStyle)
                    {
                        case "0": case "1":
                            newResourceItem.StyleA = sSourceStyle;
                            break;
                        case "2":
                            newResourceItem.StyleA = "Short";
                            break;
                        case "3":
                            newResourceItem.StyleA = "Long";
                            break;
                        case "A":
                            newResourceItem.StyleA = "Style A";
                            break;
                        case "B":
                            newResourceItem.StyleA = "Style B";
                            break;
                        default:
                            break;
                    }

                    // Uses the same mapping as the source style, applied to StyleB.
                    switch (sDestinationStyle)
                    {
                        case "0": case "1":
                            newResourceItem.StyleB = sDestinationStyle;
                            break;
                        case "2":
                            newResourceItem.StyleB = "Short";
                            break;
                        case "3":
                            newResourceItem.StyleB = "Long";
                            break;
                        case "A":
                            newResourceItem.StyleB = "Style A";
                            break;
                        case "B":
                            newResourceItem.StyleB = "Style B";
                            break;
                        default:
                            break;
                    }

                    /* .......................Source Type is DeviceName so the destination device here ....................
                    */
                    Session dsrInt = new Session(frmTallySystem.mainFormControl);
                    dsrInt.SetupSession();
                    dsrInt.SessionTablesSwitcherResourceInputListUpdate(s,
                                                                    newResourceItem.ResourceDevice,
                                                                    newResourceItem,
                                                                    true);


                      // Utils.False() gates this block, so result stays NONE whenever it runs.
                      if (Utils.False())
                    {
                        /* Add the rotuing switcher to the source list if it wasn't already there. */
                        if ( Tables.GetSwitcherRouterEntry(targetSwitcherRouter.Name) == null)
                            dsrInt.SessionTablesSwitcherRouterDeviceListUpdate(s, targetSwitcherRouter, false);

                        /* Update the source section values if needed. */
                        if (result != TableOperationResult.CANCELLED && targetSwitcherRouter.GetDeviceType() == PortDeviceType.ROUTER)
                        {
                            for (int li = 0; li < PortDeviceList.rtrPortDeviceList.GetUnfilteredList().Count; li++)
                            {
                                PortDevice tPortDevice = (PortDeviceList.rtrPortDeviceList.GetUnfilteredList())[li];

                                if (tPortDevice.Name == targetSwitcherRouter.Name)
                                {
                                    tPortDevice.RouterLevel = targetSwitcherRouter.LevelNames;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Utils.WriteDebugOutput31(String.Format("{0}:{1} EXCEPTION {2} ", Utils.__FUNCTION__("ExtractSN"), Utils.__LINE__(),
                         e.Message), true);
            }
        }

        /// <summary>
        /// Fills the priority, styles and names of src from one SN record. Both strings are passed
        /// by ref, and srcSN is consumed as it is parsed.
        /// </summary>
        public void SetSrcProperties(ref String srcSN, ref Source src)
        {
            /* first byte is interface id  -- ignore */
            Utils.StringParse(ref srcSN, 2);

            /* terminated string is the filtered port name */
            /* terminated string is the filtered port name and signal index set */
            String dstPortName = Utils.ExtractTerminatedString(ref srcSN, false);
            // The two port-name fields are read only to advance past them.
            String srcPortNameInput = Utils.ExtractTerminatedString(ref srcSN, false);

            // Priority is kept here as two raw characters, whereas ExtractSN parses the same field
            // as hex.
            src.Priority = Utils.ExtractEnumeratedString(ref srcSN, 2);
            src.StyleA = Utils.ExtractEnumeratedString(ref srcSN, 1);
            src.StyleB = Utils.ExtractEnumeratedString(ref srcSN, 1);

            src.ShortName = Utils.ExtractTerminatedString(ref srcSN, false);
            src.LongName = Utils.ExtractTerminatedString(ref srcSN, false);

            Utils.WriteDebugOutput31(String.Format("{0}:{1} sn={2} ln={3} ", Utils.__FUNCTION__("SetSrcProperties"),
                        Utils.__LINE__(), src.ShortName, src.LongName), true);
        }

        /*
         *  Here is the parse for USD:
         *                         cmd         xv1  id1 id2 ... idx  <np> xv2 ... xvnp  <nd> fp   trap  cnt  devices                   res       flag               np sel addr mode sn ln  nd  ic sn ln  /r/n
        * 01SD0001000xxxxx1IN_4B_MAD24_TEST01INT_4A_XPT24             001<np>011<nd>0201<sPort03?tid=1200200114::5cd7498b7276::INT_4A_XPT24><ic>20CCEF0319AA5CCEF0319AA Source External Talent1                                         Source External Talent1               /r/n" 
         *   
         */

        public void ExtractSD(frmTallySystem ts, String s)
        {
            // A running count of SD entries. It is incremented per entry and never read back in
            // this method.
            Int32 sdInfoIndex = 0;
            String portName = null;
            String inputName = null;

            if (!Config._SendCFGToRedis) return;
            // SD holds the UMD device records, and SC holds their control strings, keyed by id +
            // master status + port name.
            String dbcfgSD3 = "config:" + frmTallySystem.GetTsiCurrentConfig(tsi) + ":SD";
            String dbcfgSD4 = "config:" + frmTallySystem.GetTsiCurrentConfig(tsi) + ":SC";

            if (String.IsNullOrEmpty(dbcfgSD3)) return;
            if (String.IsNullOrEmpty(dbcfgSD4)) return;

            try
            {
                ConnectionMultiplexer conn;
                RedisConnect rdc = new RedisConnect();
                if ((conn = rdc.Connect(tsi.IPAddress1, "", 3000)) == null) return;
                IDatabase db = conn.GetDatabase();

                /* Load UMD Status Configuration Information */
          /* NOW...   get all the UMDs, and for each, get its control string UD2 */
                StackExchange.Redis.HashEntry[] umdSD = db.HashGetAll(dbcfgSD3);
                StackExchange.Redis.HashEntry[] umdSC = db.HashGetAll(dbcfgSD4);

                // Each SD record is consumed in field order. The optional tail fields are read
                // only while text remains and the next character is not ETX (0x03).
                foreach (StackExchange.Redis.HashEntry sd in umdSD)
                {
                    // These values are reset per entry so that a record which breaks out early
                    // never reuses the previous record's port or input.
                    portName = null; inputName = null; sdInfoIndex++;    // Boiler plate for SD operations
                    Utils.__LINE__();

                    string keyString = (String)sd.Name;
                    string valueString = (String)sd.Value;

                    /* first byte is interface id  -- ignore */
                    Utils.StringParse(ref valueString, 2);

                    /* A three byte global index - martrix (255) + device type (3) + device index (3)  ex. 118-004-001 */
                    int interfaceId = Utils.ExtractInterfaceId(ref valueString);
                    /* 2 character string - master? or slave? */
                    String master_status = Utils.ExtractEnumeratedString(ref valueString, 1);

                    /* Modifier */
                    String tsiPortName = Utils.ExtractTerminatedString(ref valueString, false);

                    /* Modifier */
                    String deviceTypeStr = Utils.ExtractEnumeratedString(ref valueString, 1);

                    /* hex number of parameters - not relevant to UMD as there are only 4 relevant */
                    /* hex number of decodes - relevant as this is the number of Interfaces that need to be handled */

                    /* Width of control message -- ignored.  Instead, parse according to interface type. */
                    Utils.ExtractHexInteger(ref valueString, 2);
                    // Two 2-digit hex counts are read and discarded, purely to advance the cursor.
                    Utils.ExtractHexInteger(ref valueString, 2);

                    /* This interface name ssubfield - this contains the target device for this UMD </vmi114> it2=tid=1200200114::5cd7498b7276::INT_3B_XPT24 whereas the interfaceId id global and unique  </vmi114> */
                    String interfaceName2 = Utils.ExtractTerminatedString(ref valueString, false);

                    // Returns "" when no SC entry exists, so the device gets an empty raw control
                    // string.
                    String controlString = ExtractControlText(db, dbcfgSD4, String.Format("{0}{1}{2}",interfaceId, master_status, tsiPortName));

                    /* deviceClassNum is a string that represents an internal class representation such as CSS, ProIIRP etc.
                    *   It indexes into the UMD Index Control Configuration table which is a table that has device status definitions
                    *   but in priniciple does nto know any device specifics.  */
                    int deviceClassNum;
                    // A class index is present only when at least 2 characters remain and the
                    // record is not at ETX. Otherwise an empty class index is passed.
                    if (!string.IsNullOrEmpty(valueString) && valueString.Length >= 2 && valueString.Substring(0, 1) != "\x03")
                    {
                        String class_index = Utils.ExtractEnumeratedString(ref valueString, 2);

                        /* JSON format deviceTypeStr and class_index into Type and Class and search the deviceList until the TSIDeviceType matches */
                        deviceClassNum = Utils.ExtractStatusDeviceType(deviceTypeStr, class_index);

                    }
                    else
                    {
                        deviceClassNum = Utils.ExtractStatusDeviceType(deviceTypeStr, "");
                        /* trap on param, cont param, devices */
                    }

                    // Each of these two 4-digit hex fields is skipped only if it is present.
                    if (!string.IsNullOrEmpty(valueString) && valueString.Length >= (2 * 2) && valueString.Substring(0, 1) != "\x03") 
                        Utils.ExtractHexInteger(ref valueString, (2 * 2));
                    if (!string.IsNullOrEmpty(valueString) && valueString.Length >= (2 * 2) && valueString.Substring(0, 1) != "\x03") 
                        Utils.ExtractHexInteger(ref valueString, (2 * 2));
                    /* hex number of devices (all ignored) */
                    Utils.__LINE__();

                    // Only the first template whose TSIDeviceIndex matches is used. The break at
                    // the end stops the search.
                    foreach (StatusDeviceTemplate.StatusDeviceInfo sdInfo in StatusDeviceTemplate.umdDeviceList)
                    {
                        if (sdInfo.TSIDeviceIndex == deviceClassNum)
                        {
                            /* This is the one. */
                            /* In the comments above, radix 10 index of '2' and 2 digits of address has no padding. */
                            /* So take the remainder as the UMD address. */
                            String IDAddress = Utils.ExtractUmdAddress(ref tsiPortName, sdInfo.SerialPaddingValue);
                            int Section = Utils.ExtractDecimalByte(ref tsiPortName, 1);
                            String ipaddr = null;
                            String ipport = null;

                            if (sdInfo.Port.UseTCPIP)
                                Utils.ExtractIpaddress(ref interfaceName2, out ipaddr, out ipport);
                            Utils.__LINE__();

                            /* Get Port and Device objects, updating the port if the correct port is not already in the port table. */
                            String[] tval = System.Text.RegularExpressions.Regex.Split(interfaceName2, "::");

                            // The interface name must be exactly "port::input". Any other form
                            // skips this record without updating a device.
                            if (tval.Length != 2)
                                break;
                            portName = tval[0];
                            inputName = tval[1];
                            /* This is very tricky -- if the device already exists, then this is an update and all we want to do is update 
                            *    the content of the device.
                            *    However I don't want to force a refresh of the view.  If there is no device control string then it won't
                            *    display it. */
                            bool newUmd;
                            // newUmd reports whether the port was just created. The IP address and
                            // port are set only then, so an existing port keeps its settings.
                            PortDevice tPort = TSCTables.GetUMDPort(portName, out newUmd);
                            UMDDevice updDevice = TSCTables.GetUMDDevice(inputName);
                            tPort.Name = portName;
                            Utils.__LINE__();

                            if (newUmd)
                            {
                                tPort.IPAddress1 = ipaddr;
                                tPort.PrimaryIPPort = ipport;
                            }
                            Utils.__LINE__();

                            updDevice.Name = inputName;
                            updDevice.SerialID = IDAddress;
                            updDevice.Section = Section;
                            updDevice.PortName = portName;
                            updDevice.UserDefinedRawControl = controlString;
                            Utils.__LINE__();

                            // Replace-to-all is switched on only around this update so the
                            // duplicate prompt does not appear, then switched off. An exception
                            // inside the update skips the reset.
                            frmTallySystem.duplicateDialog.ApplyReplaceToAll = true;

                            Session dsrInt = new Session(frmTallySystem.mainFormControl);
                            dsrInt.SetupSession();
                            dsrInt.SessionTablesUmdDeviceListUpdate(Session.Filename, updDevice, true);

                            frmTallySystem.duplicateDialog.ApplyReplaceToAll = false;
                            Utils.__LINE__();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteException(e, false, false, "", "", "");
            }
        }

        /// <summary>
        /// Returns the fourth field of the SC record, the control text. An absent key yields "".
        /// </summary>
        private String ExtractControlText(IDatabase db, string ccSC, string scKey)
        {
            String UMDSC = (String)db.HashGet(ccSC, scKey);
            if (UMDSC == null)
                return "";
            
            Utils.StringParse(ref UMDSC, 2);
            /* A three byte global index - martrix (255) + device type (3) + device index (3)  ex. 118-004-001 */
            int interfaceId = Utils.ExtractInterfaceId(ref UMDSC);
            /* 2 character string - master? or slave? */
            String master_status = Utils.ExtractEnumeratedString(ref UMDSC, 1);
            /* Modifier */
            String tsiPortName = Utils.ExtractTerminatedString(ref UMDSC, false);
            /* Modifier */
            return Utils.ExtractTerminatedString(ref UMDSC, false);
        }
    }
}
