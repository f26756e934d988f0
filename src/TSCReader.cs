/*
 * Loads a sectioned text configuration, made of bracketed headers and key=value lines, into the
 * static lists of TSCTables, showing progress on the shared progress form and announcing the
 * outcome through the Finished event. ReadTSCConfigFile clears the tables and reads the file line
 * by line. On each header it hands the same StreamReader to a section reader, which consumes lines
 * until its section's closing key, appends one record and returns true. Counts read from the
 * [Total] section drive the progress display and set how many lines ReadGPIInput consumes, so that
 * section must come before any GPI input section. The static cancel and failure flags are shared
 * by every reader: Stop raises the first, section readers raise the second when they catch an
 * exception, and ReadTSCConfigFile turns both into the final status.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Parsed records are not kept on the instance; every section reader appends straight into the
    /// static lists in TSCTables, so the instance only carries the event subscribers and the
    /// section being parsed.
    /// </summary>
    public class TSCReader
    {
        /// <summary>
        /// Raised exactly once from the finally block of ReadTSCConfigFile, carrying FINISHED,
        /// FAILED or CANCELLED, so subscribers hear about cancelled and failed reads as well as
        /// completed ones.
        /// </summary>
        public event TSCReaderEndEventHandler Finished;
        /// <summary>
        /// Does nothing when no handler is attached; the handler receives this reader as sender.
        /// </summary>
        protected virtual void OnTSCReaderEnd(TSCReaderEventArgs e)
        {
            if (Finished != null)
                Finished(this, e);
        }

        /// <summary>
        /// Static, so a call to Stop reaches whichever instance is reading without needing a
        /// reference to it. Each section reader tests it before every line it reads.
        /// </summary>
        private static bool cancelFlag;
        /// <summary>
        /// Set by HandleTSCReadingException when a section reader swallows an exception, because
        /// the reader only returns false and ReadTSCConfigFile needs this flag to tell a failure
        /// from a section that just ran out of lines.
        /// </summary>
        private static bool failedFlag;
        private ProgressState TSCReadState;

        /// <summary>
        /// Resets both static flags, so constructing any new reader also clears a cancel or failure
        /// left by a previous read. ReadTSCConfigFile does not reset them itself, so a flag left
        /// set still shapes the status of a later read on the same instance.
        /// </summary>
        public TSCReader()
        {
            cancelFlag = false;
            failedFlag = false;
        }

        /// <summary>
        /// Only raises the flag. The current section reader stops at its next line and returns
        /// false, which ends the main loop, and the finally block in ReadTSCConfigFile then empties
        /// the tables and reports CANCELLED.
        /// </summary>
        public static void Stop()
        {
            Trace.TraceEvent("Calling to stop actively running TSC reader...");
            cancelFlag = true;
        }

        /// <summary>
        /// Shared catch handler for the section readers: it marks the read as failed, logs the
        /// exception, shows it in a modal error box, then brings the main form forward and hides
        /// the progress form. The calling reader returns false afterwards, which stops the main
        /// loop.
        /// </summary>
        private void HandleTSCReadingException(Exception e)
        {
            failedFlag = true;
            Trace.WriteException(e, false, false, "", "", "");

            MessageBox.Show(e.Message, "TSC Reading Failure",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            frmTallySystem.mainFormControl.BringIntoFocus();
            // Skips hiding when the progress form is not currently open.
            if (frmTallySystem.progressForm.IsOpen())
            {
                frmTallySystem.progressForm.HideProgressForm();
            }
        }

        /// <summary>
        /// Pushes a current/total pair to the progress form for the given section kind; the totals
        /// come from the [Total] section, so they stay zero when that section is missing or comes
        /// later.
        /// </summary>
        private void UpdateProgressDisplay(ProgressState state, int currentCount, int totalCount)
        {
            frmTallySystem.progressForm.ProgressIsSendingMode = false;
            frmTallySystem.progressForm.DisplayProgress(state, currentCount, totalCount);
        }

        /// <summary>
        /// A layout section needs only its Name key, which closes the section: the wall is added
        /// and true returned. Other keys are read and ignored. If the stream ends or Stop is called
        /// first, false is returned and nothing is added.
        /// </summary>
        private bool ReadMonitorWall(StreamReader reader)
        {
            TSCReadState = ProgressState.MONITOR_WALLS;
            try
            {
                string buf;
                string[] pair;
                TSCTables.MonitorWallDefinition w = new TSCTables.MonitorWallDefinition();
                while (!cancelFlag && !reader.EndOfStream)
                {
                    buf = reader.ReadLine();
                    // The line is split at its first '=', so a value may itself contain '='; for
                    // example "Name=A=B" yields key "Name" and value "A=B".
                    int index = buf.IndexOf('=');
                    // Requiring index > 0 skips lines with no key, such as "=x", and lines with no
                    // '=' at all, including bracketed headers. A section that lacks its closing
                    // key therefore runs on into the lines of the sections after it.
                    if (index > 0)
                    {
                        pair = new string[2];
                        pair[0] = buf.Substring(0, index);
                        pair[1] = buf.Substring(index + 1);
                    }
                    else
                        pair = null;

                    if (pair != null)
                    {
                        // Name is the closing key here, so any line of the section that follows it
                        // is left for the main loop, which ignores key lines outside [Total].
                        if (pair[0] == "Name")
                        {
                            w.Name = pair[1];
                            TSCTables.monitorWalls.Add(w);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleTSCReadingException(e);
            }
            // Reached on end of stream, on cancel, or after an exception has already been
            // reported; only the exception case sets failedFlag.
            return false;
        }

        /// <summary>
        /// Reads one device: Name and Port are held until Type, which looks up the device template.
        /// The template's Use* flags then decide which of the later keys are stored, and Format
        /// closes the section by adding the device. Port must come before Type, and Type before the
        /// port-specific keys, because each step uses values saved by the one before it.
        /// </summary>
        private bool ReadResourceDevice(StreamReader reader)
        {
            TSCReadState = ProgressState.RESOURCE_DEVICE;
            string buf;
            string[] pair;
            // Until Type is read this is a freshly constructed template, so the Use* checks in
            // UserName, Password, DeviceUrl, Address, IPAddress and Format only reflect the real
            // device once Type has been seen.
            ResourceDeviceTemplate.ResourceDeviceInfo device 
                = new ResourceDeviceTemplate.ResourceDeviceInfo();

            try
            {
                TSCTables.ResourceDeviceDefinition n = new TSCTables.ResourceDeviceDefinition();
                // Port values are only saved here. Type turns the first into the interface index,
                // and Format uses the second as the COM port, so both stay 0 if Port is absent.
                int saveInterfaceNum = 0;
                int saveCommCtrl = 0;

                while (!cancelFlag && !reader.EndOfStream)
                {
                    buf = reader.ReadLine();
                    int index = buf.IndexOf('=');
                    if (index > 0)
                    {
                        pair = new string[2];
                        pair[0] = buf.Substring(0, index);
                        pair[1] = buf.Substring(index + 1);
                    }
                    else
                        pair = null;

                    if (pair != null)
                    {
                        if (pair[0] == "Name")
                        {
                            n.Name = pair[1];
                        }
                        else if (pair[0] == "Port")
                        {
                            // Port holds exactly two space-separated integers, interface then COM
                            // control; any other count throws. A non-numeric token makes Convert
                            // throw, and that is reported the same way.
                            string[] val = pair[1].Split(' ');
                            if (val.Length == 2)
                            {
                                saveInterfaceNum = Convert.ToInt32(val[0]);
                                saveCommCtrl = Convert.ToInt32(val[1]);
                            }
                            else
                                throw new Exception("Invalid # of Port values (expecting 2) in TSC file for Resource Device " + n.Name);
                        }
                        else if (pair[0] == "Type")
                        {
                            n.ProtocolName = pair[1];

                            // An alias that matches no template yields an empty template, which is
                            // treated as fatal for the whole file.
                            device = ResourceDeviceTemplate.FindResourceDeviceByAlias(n.ProtocolName);
                            if (ResourceDeviceTemplate.IsEmpty(device))
                            {
                                throw new Exception("Device \"" + n.ProtocolName + "\" not recognized.  Please check ResourceDevices.xml definition file.");
                            }

                            // TSC will provide zero-indexed interface numbers, but TS3
                            // uses 1-indexing and 0 reserved for internal use.  Increment here
                            // by +1 to accommodate.
                            n.Port.InterfaceIdx = saveInterfaceNum + 1;
                            // After the +1 shift, file values from -1 to 54 pass this check; for
                            // example Port=3 2 gives InterfaceIdx 4, while Port=55 0 gives 56 and
                            // throws.
                            if (n.Port.InterfaceIdx < 0 || n.Port.InterfaceIdx > 55)
                                throw new Exception("Invalid Interface # not in range between 0-55 for Resource Device " + n.Name);
                        }
                        else if (pair[0] == "UserName")
                        {
                            // UserName and Password are dropped silently unless the template uses
                            // credentials; DeviceUrl is likewise gated by UseDeviceUrl.
                            if ((device.Port != null) && device.Port.UseUsernamePassword)
                                n.Port.UserName = pair[1];
                        }
                        else if (pair[0] == "Password")
                        {
                            if ((device.Port != null) && device.Port.UseUsernamePassword)
                                n.Port.Password = pair[1];
                        }
                        else if (pair[0] == "DeviceUrl")
                        {
                            if ((device.Port != null) && device.Port.UseDeviceUrl)
                                n.Port.DeviceUrl = pair[1];
                        }
                        else if (pair[0] == "Address")
                        {
                            // One Address value can feed two fields: the base address when the
                            // template uses a device address, and the secondary COM port when it
                            // uses a secondary link.
                            if ((device.Port != null) && device.Port.UseDeviceAddress)
                                n.Port.BaseAddress = Convert.ToInt32(pair[1]);
                            if ((device.Port != null) && device.Port.UseSecondaryComm)
                            {
                                n.Port.CommPort2Idx = Convert.ToInt32(pair[1]);
                                // A file value of 0 means no secondary port and is stored as -1;
                                // other values are 1-based.
                                if (n.Port.CommPort2Idx == 0)
                                {
                                    n.Port.CommPort2Idx = -1;
                                }
                                else
                                {
                                    // For example Address=3 gives CommPort2Idx 2, and Address=13
                                    // becomes 12 and throws. Only file values 1 to 12 are
                                    // accepted.
                                    n.Port.CommPort2Idx--;     // IO framework requires zero-indexed ports
                                    if (n.Port.CommPort2Idx < 0 || n.Port.CommPort2Idx > 11)
                                        throw new Exception("Invalid Secondary COM port not in range between 0-11 for Resource Device " + n.Name);
                                }
                            }
                        }
                        else if (pair[0] == "IPAddress")
                        {
                            // Two space-separated tokens are required even when the template uses
                            // only one of them. Each token is eight hex digits, two per octet, and
                            // a shorter token makes Substring throw, which is reported as a
                            // reading failure.
                            string[] val = pair[1].Split(' ');
                            if (val.Length == 2)
                            {
                                if (device.Port != null)
                                {
                                    if (device.Port.UseTCPIP)
                                    {
                                        // For example the token C0A80001 gives octets 192, 168, 0
                                        // and 1.
                                        n.Port.IP1.octet1 = Int16.Parse(val[0].Substring(0, 2), NumberStyles.HexNumber);
                                        n.Port.IP1.octet2 = Int16.Parse(val[0].Substring(2, 2), NumberStyles.HexNumber);
                                        n.Port.IP1.octet3 = Int16.Parse(val[0].Substring(4, 2), NumberStyles.HexNumber);
                                        n.Port.IP1.octet4 = Int16.Parse(val[0].Substring(6, 2), NumberStyles.HexNumber);
                                    }
                                    if (device.Port.UseSecondaryTCPIP)
                                    {
                                        n.Port.IP2.octet1 = Int16.Parse(val[1].Substring(0, 2), NumberStyles.HexNumber);
                                        n.Port.IP2.octet2 = Int16.Parse(val[1].Substring(2, 2), NumberStyles.HexNumber);
                                        n.Port.IP2.octet3 = Int16.Parse(val[1].Substring(4, 2), NumberStyles.HexNumber);
                                        n.Port.IP2.octet4 = Int16.Parse(val[1].Substring(6, 2), NumberStyles.HexNumber);
                                    }
                                }
                            }
                            else
                                throw new Exception("Invalid # of IP addresses (expecting 2) in TSC file for Resource Device " + n.Name);
                        }
                        else if (pair[0] == "Format")
                        {
                            // Format closes the device section. For serial devices the COM control
                            // saved from Port becomes the port index and must lie in 0 to 11, and
                            // the value becomes the serial settings string.
                            if ((device.Port != null) && device.Port.UseComm)
                            {
                                n.Port.CommPortIdx = saveCommCtrl;
                                if (n.Port.CommPortIdx >= 0 && n.Port.CommPortIdx <= 11)
                                {
                                    n.Port.CommSettings = pair[1];
                                    // A stop-bit field is appended when the settings do not
                                    // already end in "/1"; for example "9600/8/none" becomes
                                    // "9600/8/none/1", and settings of two characters or fewer are
                                    // stored unchanged.
                                    if ((n.Port.CommSettings.Length > 2) && (n.Port.CommSettings.Substring(n.Port.CommSettings.Length - 2) != "/1"))
                                    {
                                        n.Port.CommSettings += "/1";         // Add stop bits=1 (0) if necessary
                                    }
                                }
                                else
                                    throw new Exception("Invalid COM port not in range between 0-11 for Resource Device " + n.Name);
                            }
                            else
                            {
                                // Devices without a serial link get port 0 and fixed placeholder
                                // settings, so every stored device has a settings string.
                                n.Port.CommPortIdx = 0;
                                n.Port.CommSettings = "9600/7/none/1";      // Unused
                            }
                            // The device is added only here, so a device section cut off before
                            // Format contributes nothing.
                            TSCTables.resourceDevices.Add(n);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleTSCReadingException(e);
            }
            return false;
        }

        /// <summary>
        /// Reads one resource item: Name, Short, Long, Resource, Type and Priority fill fields in
        /// any order, and Style closes the section by validating the style pair and adding the
        /// item.
        /// </summary>
        private bool ReadResourceItem(StreamReader reader)
        {
            TSCReadState = ProgressState.RESOURCE_ITEM_NAME;
            try
            {
                string buf;
                string[] pair;
                TSCTables.ResourceItemDefinition x = new TSCTables.ResourceItemDefinition();

                while (!cancelFlag && !reader.EndOfStream)
                {
                    buf = reader.ReadLine();
                    int index = buf.IndexOf('=');
                    if (index > 0)
                    {
                        pair = new string[2];
                        pair[0] = buf.Substring(0, index);
                        pair[1] = buf.Substring(index + 1);
                    }
                    else
                        pair = null;

                    if (pair != null)
                    {
                        if (pair[0] == "Name")
                        {
                            x.InputName = pair[1];
                        }
                        else if (pair[0] == "Short")
                        {
                            x.ShortName = pair[1];
                        }
                        else if (pair[0] == "Long")
                        {
                            x.LongName = pair[1];
                        }
                        else if (pair[0] == "Resource")
                        {
                            x.ResourceDeviceName = pair[1];
                        }
                        else if (pair[0] == "Type")
                        {
                            // The integer is cast to ResourceType first, so any number converts,
                            // and the check below rejects everything except INPUT, OUTPUT and
                            // INOUT.
                            x.Type = (ResourceType)Convert.ToInt32(pair[1]);
                            if (x.Type != ResourceType.INPUT &&
                                x.Type != ResourceType.OUTPUT &&
                                x.Type != ResourceType.INOUT)
                            {
                                throw new Exception("Unrecognized Type value for Resource Item " + x.InputName);
                            }
                        }
                        else if (pair[0] == "Priority")
                        {
                            x.Priority = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0] == "Style")
                        {
                            // Style holds exactly two integers, A then B, each in 0 to 4.
                            string[] styles = pair[1].Split(' ');
                            if (styles.Length != 2)
                                throw new Exception("Invalid # of Styles (expecting 2) in TSC file for Resource Item " + x.InputName);

                            x.StyleA = Convert.ToInt32(styles[0]);
                            x.StyleB = Convert.ToInt32(styles[1]);
                            // The pair 4 4 is tested before the range checks, so it gets its own
                            // message rather than a range error.
                            if ((x.StyleA == 4) && (x.StyleB == 4))
                            {
                                throw new Exception("Cannot have Style A set to B, and Style B set to A for Resource Item " + x.InputName);
                            }
                            if (x.StyleA < 0 || x.StyleA > 4)
                                throw new Exception("Invalid value for Style A.  Must be between range 0-4 for Resource Item " + x.InputName);
                            if (x.StyleB < 0 || x.StyleB > 4)
                                throw new Exception("Invalid value for Style B.  Must be between range 0-4 for Resource Item " + x.InputName);

                            // Added only after every style check passes, so a rejected item never
                            // reaches the table.
                            TSCTables.resourceItems.Add(x);

                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleTSCReadingException(e);
            }
            return false;
        }

        /// <summary>
        /// Reads one resource output: Name, Resource and Control are stored as text, and TVar
        /// closes the section, is converted to an integer and adds the output.
        /// </summary>
        private bool ReadResourceOutput(StreamReader reader)
        {
            TSCReadState = ProgressState.RESOURCE_OUTPUT_CONTROL;
            try
            {
                string buf;
                string[] pair;
                TSCTables.ResourceOutputDefinition y = new TSCTables.ResourceOutputDefinition();

                while (!cancelFlag && !reader.EndOfStream)
                {
                    buf = reader.ReadLine();
                    int index = buf.IndexOf('=');
                    if (index > 0)
                    {
                        pair = new string[2];
                        pair[0] = buf.Substring(0, index);
                        pair[1] = buf.Substring(index + 1);
                    }
                    else
                        pair = null;

                    if (pair != null)
                    {
                        if (pair[0] == "Name")
                        {
                            y.OutputName = pair[1];
                        }
                        else if (pair[0] == "Resource")
                        {
                            y.ResourceDeviceName = pair[1];
                        }
                        else if (pair[0] == "Control")
                        {
                            y.Control = pair[1];
                        }
                        else if (pair[0] == "TVar")
                        {
                            // A non-numeric TVar throws before the Add, so the output is not
                            // recorded.
                            y.TVar = Convert.ToInt32(pair[1]);
                            TSCTables.resourceOutputs.Add(y);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleTSCReadingException(e);
            }
            return false;
        }

        /// <summary>
        /// Returns the text before the first "::" of an endpoint, or null when the endpoint is
        /// shorter than four characters, starts with "::" or has nothing after it. Exceptions are
        /// logged and also give null.
        /// </summary>
        private string GetSignalResource(string connectionPoint)
        {
            var doubleColon = connectionPoint.IndexOf("::");
            try
            {
                // For example "AB::C" has "::" at index 2, and 2 < 3, so "AB" is returned; "AB::"
                // fails the second test and "::AB" the first, so both give null.
                if (connectionPoint.Length >= 4 && doubleColon > 0 &&
                    doubleColon < connectionPoint.Length - 2)
                {
                    return connectionPoint.Substring(0, doubleColon);
                }
                return null;
            }
            catch (Exception e)
            {
                Trace.WriteException(e, false, false, "", "", "");
            }
            return null;
        }

        /// <summary>
        /// Uses the same checks as GetSignalResource but returns the part after the first "::", so
        /// the two calls split one endpoint into resource and input/output name.
        /// </summary>
        private string GetSignalInOutName(string connectionPoint)
        {
            var doubleColon = connectionPoint.IndexOf("::");
            try
            {
                if (connectionPoint.Length >= 4 && doubleColon > 0 && 
                    doubleColon < connectionPoint.Length - 2) 
                {
                    // Only the first "::" splits, so "AB::C::D" gives "C::D".
                    return connectionPoint.Substring(doubleColon + 2);
                }
                return null;
            }
            catch (Exception e)
            {
                Trace.WriteException(e, false, false, "", "", "");
            }
            return null;
        }

        /// <summary>
        /// Reads one signal section: Name and Type are stored, and Connect closes the section with
        /// one endpoint. Sections sharing a Name are merged into one entry of signalPaths, so a
        /// path with one origin and several destinations is built from several sections.
        /// </summary>
        private bool ReadInterconnect(StreamReader reader)
        {
            TSCReadState = ProgressState.INTERCONNECT;
            try
            {
                string buf;
                string[] pair;
                bool isOrigination;
                // Keep a temp structure for parsing and updating the signal path(s)
                TSCTables.SignalPathDefinition newPath = new TSCTables.SignalPathDefinition();
                newPath.Destinations = new List<TSCTables.SignalDestination>();

                while (!cancelFlag && !reader.EndOfStream)
                { 
                    buf = reader.ReadLine();
                    int index = buf.IndexOf('=');
                    if (index > 0)
                    {
                        pair = new string[2];
                        pair[0] = buf.Substring(0, index);
                        pair[1] = buf.Substring(index + 1);
                    }
                    else
                        pair = null;

                    if (pair != null)
                    {
                        if (pair[0] == "Name")
                        {
                            newPath.Name = pair[1];
                        }
                        else if (pair[0] == "Type")
                        {
                            // Type+0x10 is origination
                            newPath.Type = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0] == "Connect")
                        {
                            string endpoint = pair[1];
                            // Bit 0x10 of Type marks the endpoint as the origin, and the low four
                            // bits give the signal usage; for example Type=19 (0x13) is an origin
                            // with usage 3. Type must precede Connect, otherwise it is 0 and the
                            // endpoint counts as a destination.
                            isOrigination = Convert.ToBoolean(newPath.Type & 0x0010);
                            newPath.SignalUsage = (SignalUsageType)(newPath.Type & 0x000F);
                            bool foundExisting = false;
                            // Names are compared exactly, and the first match wins.
                            for (int i = 0; i < TSCTables.signalPaths.Count; i++)
                            {
                                if (TSCTables.signalPaths[i].Name == newPath.Name)
                                {
                                    TSCTables.SignalPathDefinition existingPath = TSCTables.signalPaths[i];
                                    if (isOrigination)
                                    {
                                        // A later origination for the same name replaces the
                                        // earlier origin. Only the endpoint is merged, so the
                                        // existing entry keeps the Type and SignalUsage of the
                                        // section that created it.
                                        existingPath.OriginResource = GetSignalResource(endpoint);
                                        existingPath.OriginOutputName = GetSignalInOutName(endpoint);
                                        existingPath.Origin = endpoint;
                                        // A path is complete once it has both an origin and at
                                        // least one destination; either order of sections reaches
                                        // this state.
                                        if (existingPath.Destinations.Count > 0)
                                            existingPath.IsCompletePath = true;
                                    }
                                    else
                                    {
                                        bool destinationFound = false;
                                        // Repeated identical destination endpoints are stored only
                                        // once.
                                        for (int j = 0; j < existingPath.Destinations.Count; j++)
                                        {
                                            if (existingPath.Destinations[j].Destination == endpoint)
                                            {
                                                destinationFound = true;
                                                break;
                                            }
                                        }
                                        if (!destinationFound)
                                        {
                                            TSCTables.SignalDestination newDestination = new TSCTables.SignalDestination();
                                            newDestination.DestinationResource = GetSignalResource(endpoint);
                                            newDestination.DestinationInputName = GetSignalInOutName(endpoint);
                                            newDestination.Destination = endpoint;
                                            existingPath.Destinations.Add(newDestination);
                                            if (existingPath.Origin != null)
                                                existingPath.IsCompletePath = true;
                                        }
                                    }
                                    // Stores the edited entry back at index i so the list entry
                                    // holds the merged endpoint.
                                    TSCTables.signalPaths[i] = existingPath;
                                    foundExisting = true;
                                    break;
                                }
                            }
                            // The first section for a name creates the path with just one
                            // endpoint, either the origin or a single destination.
                            if (!foundExisting)
                            {
                                if (isOrigination)
                                {
                                    newPath.OriginResource = GetSignalResource(endpoint);
                                    newPath.OriginOutputName = GetSignalInOutName(endpoint);
                                    newPath.Origin = endpoint;
                                }
                                else
                                {
                                    TSCTables.SignalDestination newDestination = new TSCTables.SignalDestination();
                                    newDestination.DestinationResource = GetSignalResource(endpoint);
                                    newDestination.DestinationInputName = GetSignalInOutName(endpoint);
                                    newDestination.Destination = endpoint;
                                    newPath.Destinations.Add(newDestination);
                                }
                                // A new path has only one endpoint, so it cannot be complete yet.
                                newPath.IsCompletePath = false;
                                TSCTables.signalPaths.Add(newPath);
                            }

                            // Returns after the first Connect, so each Connect line needs its own
                            // [Signal] section.
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleTSCReadingException(e);
            }

            return false;
        }

        /// <summary>
        /// Reads one GPI output: Port, Base, Size, Name and Control fill fields, and TVar closes
        /// the section by adding the output.
        /// </summary>
        private bool ReadGPIOutput(StreamReader reader)
        {
            TSCReadState = ProgressState.MONITOR_WALLS;
            try
            {
                string buf;
                string[] pair;
                int interfaceIndex, commCtrl;
                TSCTables.GPIOutputDefinition gpiOutput = new TSCTables.GPIOutputDefinition();

                while (!cancelFlag && !reader.EndOfStream)
                {
                    buf = reader.ReadLine();
                    int index = buf.IndexOf('=');
                    if (index > 0)
                    {
                        pair = new string[2];
                        pair[0] = buf.Substring(0, index);
                        pair[1] = buf.Substring(index + 1);
                    }
                    else
                        pair = null;

                    if (pair != null)
                    {
                        if (pair[0] == "Name")
                        {
                            gpiOutput.Name = pair[1];
                        }
                        else if (pair[0] == "Port")
                        {
                            string[] val = pair[1].Split(' ');
                            if (val.Length == 2)
                            {
                                // Unlike resource devices and GPI inputs, the interface number is
                                // used as given without the +1 shift, so the accepted file range
                                // is 0 to 55.
                                interfaceIndex = Convert.ToInt32(val[0]);
                                commCtrl = Convert.ToInt32(val[1]);
                                gpiOutput.Port.InterfaceIdx = interfaceIndex;
                                gpiOutput.Port.CommPortIdx = commCtrl;
                                if (gpiOutput.Port.InterfaceIdx < 0 || gpiOutput.Port.InterfaceIdx > 55)
                                    throw new Exception("Invalid Interface # not in range between 0-55 for GPI Output " + gpiOutput.Name);
                                if (gpiOutput.Port.CommPortIdx < 0 || gpiOutput.Port.CommPortIdx > 11)
                                    throw new Exception("Invalid COM port not in range between 0-11 for GPI Output " + gpiOutput.Name);
                            }
                            else
                                throw new Exception("Invalid # of Port values (expecting 2) in TSC file for GPI Output " + gpiOutput.Name);
                        }
                        else if (pair[0] == "Base")
                        {
                            gpiOutput.Port.BaseAddress = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0] == "Size")
                        {
                            gpiOutput.Port.Size = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0] == "Control")
                        {
                            gpiOutput.Control = pair[1];
                        }
                        else if (pair[0] == "TVar")
                        {
                            // The output is added only when TVar converts; missing TVar leaves
                            // nothing added and ends the read.
                            gpiOutput.TVar = Convert.ToInt32(pair[1]);
                            TSCTables.gpiOutputs.Add(gpiOutput);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleTSCReadingException(e);
            }
            return false;
        }

        /// <summary>
        /// Unlike the other readers, this one does not look for a closing key. It consumes exactly
        /// numEntries lines, the GPIInputs count from [Total], and adds one input for each line
        /// whose key starts with "Base".
        /// </summary>
        private bool ReadGPIInput(StreamReader reader, int numEntries)
        {
            TSCReadState = ProgressState.GPIINPUT;
            try
            {
                string buf;
                string[] pair;
                // Every line read uses up one entry, whether or not it is a Base line; with
                // numEntries 0 no line is read and the section's lines are left for the main loop
                // to skip.
                for (int x = 0; x < numEntries; x++)
                {
                    TSCTables.GPIInputDefinition input = new TSCTables.GPIInputDefinition();
                    if (!cancelFlag && !reader.EndOfStream)
                    {
                        buf = reader.ReadLine();
                        int index = buf.IndexOf('=');
                        if (index > 0)
                        {
                            pair = new string[2];
                            pair[0] = buf.Substring(0, index);
                            pair[1] = buf.Substring(index + 1);
                        }
                        else
                            pair = null;

                        // Lines with other keys or without '=' are skipped but still counted.
                        if ((pair != null) && pair[0].StartsWith("Base"))
                        {
                            // The key's suffix only labels error messages; for example "Base5=2 0
                            // 16" gives input 5 with interface 3 after the shift, COM port 0 and
                            // base 16.
                            string inputStr = pair[0].Substring(4);
                            string[] val = pair[1].Split(' ');
                            if (val.Length == 3)
                            {
                                // The idx from the tsc must be incremented, idx 0 is reserved
                                // for internal messages
                                input.Port.InterfaceIdx = Convert.ToInt32(val[0]) + 1;
                                input.Port.CommPortIdx = Convert.ToInt32(val[1]);
                                input.Port.BaseAddress = Convert.ToInt32(val[2]);
                                if (input.Port.InterfaceIdx < 0 || input.Port.InterfaceIdx > 55)
                                    throw new Exception("Invalid Interface # not in range between 0-55 for GPI Input #" + inputStr);
                                if (input.Port.CommPortIdx < 0 || input.Port.CommPortIdx > 11)
                                    throw new Exception("Invalid COM port not in range between 0-11 for GPI Input #" + inputStr);
                            }
                            else
                                throw new Exception("Invalid # of Port values (expecting 3) in TSC file for GPI Input #" + inputStr);

                            // Inputs are appended in line order; the suffix is not stored.
                            TSCTables.gpiInputs.Add(input);
                        }
                    }
                }
                // True is returned even when the stream ended or Stop was called before numEntries
                // lines were read; in the cancel case the next section reader or the finally block
                // picks up the flag.
                return true;
            }
            catch (Exception e)
            {
                HandleTSCReadingException(e);
            }
            return false;
        }

        /// <summary>
        /// Clears TSCTables, then reads the file. Headers dispatch to the section readers and key
        /// lines under [Total] set counts and variable controls. It returns true only when the end
        /// of the file is reached with every section reader succeeding. Stop, an exception, or a
        /// section that hits end of file before its closing key all give false.
        /// </summary>
        public bool ReadTSCConfigFile(string file)
        {
            string buf;
            string section = null;
            string[] pair;
            int numUnits = 0;
            int numResources = 0;
            int numResourceItems = 0;
            int numResourceOutputs = 0;
            int numSignals = 0;
            int numGPIOutputs = 0;
            int totalGPIInputEntries = 0;
            int numSubroutines = 0;
            int signalCount = 0;

            TSCTables.VariableControlDefinition ctrl = new TSCTables.VariableControlDefinition();
            bool continueFlag = true;
            ReadStatus status = ReadStatus.FINISHED;

            frmTallySystem.progressForm.SetFileTitle(file);

            Trace.TraceEvent("Clearing existing TSC configuration...");
            // Clearing comes before the try, so on failure the tables hold whatever was read up to
            // that point; only cancellation clears them again.
            TSCTables.ClearTSCData();

            Trace.TraceEvent("Reading from " + file);

            try
            {
                // The reader is passed down to every section reader, so all of them advance the
                // same position in the file.
                using (StreamReader reader = new StreamReader(file))
                {
                    while ((continueFlag == true) && !reader.EndOfStream)
                    {
                        buf = reader.ReadLine();
                        // A header is any line that starts with '[' and ends with ']'; the section
                        // name is the text between them, for example "[Unit3]" gives "Unit3".
                        if (buf.StartsWith("[") && buf.EndsWith("]"))
                        {
                            section = buf.Substring(1, buf.Length - 2);
                            // Prefix tests let numbered headers such as Unit1 and Unit2 share one
                            // reader.
                            if (section.StartsWith("Unit"))
                            {
                                continueFlag = ReadDisplayUnit(reader);
                                UpdateProgressDisplay(ProgressState.DISPLAY_UNIT,
                                TSCTables.displayUnits.Count, numUnits);
                            }
                            else if (section.StartsWith("Layout"))
                            {
                                continueFlag = ReadMonitorWall(reader);
                                // Layout has no count in [Total], so the walls read so far serve
                                // as both current and total.
                                UpdateProgressDisplay(ProgressState.MONITOR_WALLS,
                                TSCTables.monitorWalls.Count, TSCTables.monitorWalls.Count);
                            }
                            else if (section.StartsWith("ResourceItem"))
                            {
                                continueFlag = ReadResourceItem(reader);
                                UpdateProgressDisplay(ProgressState.RESOURCE_ITEM_NAME,
                                TSCTables.resourceItems.Count, numResourceItems);
                            }
                            else if (section.StartsWith("ResourceOutput"))
                            {
                                continueFlag = ReadResourceOutput(reader);
                                UpdateProgressDisplay(ProgressState.RESOURCE_OUTPUT_CONTROL,
                                TSCTables.resourceOutputs.Count, numResourceOutputs);
                            }
                            else if (section.StartsWith("Resource"))
                            {
                                // Tested after ResourceItem and ResourceOutput because those names
                                // also start with "Resource" and would otherwise be read as
                                // devices.
                                continueFlag = ReadResourceDevice(reader);
                                UpdateProgressDisplay(ProgressState.RESOURCE_DEVICE,
                                TSCTables.resourceDevices.Count, numResources);
                            }
                            else if (section.StartsWith("Signal"))
                            {
                                continueFlag = ReadInterconnect(reader);
                                // Counts Signal sections rather than table entries, because
                                // sections with the same name merge into one path; it is
                                // incremented even if the reader failed.
                                signalCount++;
                                UpdateProgressDisplay(ProgressState.INTERCONNECT,
                                signalCount, numSignals);
                            }
                            else if (section.StartsWith("GPIOutput"))
                            {
                                continueFlag = ReadGPIOutput(reader);
                                UpdateProgressDisplay(ProgressState.GPIOUT,
                                TSCTables.gpiOutputs.Count, numGPIOutputs);
                            }
                            else if (section.StartsWith("GPIInput"))
                            {
                                // Uses the GPIInputs count read so far, so [Total] must come
                                // before this section.
                                continueFlag = ReadGPIInput(reader, totalGPIInputEntries);
                                UpdateProgressDisplay(ProgressState.GPIINPUT,
                                TSCTables.gpiInputs.Count, totalGPIInputEntries);
                            }
                            else if (section != "Total")
                            {
                                // An unknown section is only logged; its key lines then fall
                                // through to the branch below and are ignored because the section
                                // is not Total.
                                Trace.TraceEvent("TSCReader: Unrecognized section " + section);
                            }
                        }
                        else
                        {
                            // Key lines are split at the first '=' like in the section readers.
                            int index = buf.IndexOf('=');
                            if (index > 0)
                            {
                                pair = new string[2];
                                pair[0] = buf.Substring(0, index);
                                pair[1] = buf.Substring(index + 1);
                            }
                            else
                                pair = null;

                            // Key lines outside [Total] are ignored, including stray lines after a
                            // section's closing key.
                            if ((pair != null) && (section == "Total"))
                            {
                                if (pair[0] == "Units")
                                {
                                    numUnits = Convert.ToInt32(pair[1]);
                                    Trace.TraceEvent("# display units:" + numUnits.ToString());
                                }
                                else if (pair[0] == "Resources")
                                {
                                    numResources = Convert.ToInt32(pair[1]);
                                    Trace.TraceEvent("# resource devices: " + numResources.ToString());
                                }
                                else if (pair[0] == "ResourceItems")
                                {
                                    numResourceItems = Convert.ToInt32(pair[1]);
                                    Trace.TraceEvent("# resource IO items: " + numResourceItems.ToString());
                                }
                                else if (pair[0] == "ResourceOutputs")
                                {
                                    numResourceOutputs = Convert.ToInt32(pair[1]);
                                    Trace.TraceEvent("# resource outputs: " + numResourceOutputs.ToString());
                                }
                                else if (pair[0] == "Signals")
                                {
                                    numSignals = Convert.ToInt32(pair[1]);
                                    Trace.TraceEvent("# signals: " + numSignals.ToString());
                                }
                                else if (pair[0] == "GPIOutputs")
                                {
                                    numGPIOutputs = Convert.ToInt32(pair[1]);
                                    Trace.TraceEvent("# GPI outputs: " + numGPIOutputs.ToString());
                                }
                                else if (pair[0] == "GPIInputs")
                                {
                                    // This count is both the progress total and the exact number
                                    // of lines ReadGPIInput consumes.
                                    totalGPIInputEntries = Convert.ToInt32(pair[1]);
                                    Trace.TraceEvent("# GPI input entries: " + totalGPIInputEntries.ToString());
                                }
                                else if (pair[0] == "TVar")
                                {
                                    // Stored and logged only; nothing else in this method uses it.
                                    numSubroutines = Convert.ToInt32(pair[1]);
                                    Trace.TraceEvent("# subroutines: " + numSubroutines.ToString());
                                }
                                else if (pair[0].StartsWith("NVar"))
                                {
                                    // The numeric suffix is not checked; an NVar line starts a new
                                    // control and the next VVar line completes it, so the pairs
                                    // must alternate NVar then VVar.
                                    ctrl = new TSCTables.VariableControlDefinition();
                                    ctrl.Name = pair[1];
                                }
                                else if (pair[0].StartsWith("VVar"))
                                {
                                    // The control is added on VVar, so an NVar with no following
                                    // VVar adds nothing.
                                    ctrl.Control = pair[1];
                                    TSCTables.variableControl.Add(ctrl);
                                }
                                else
                                {
                                    // An unrecognized key in [Total] is only logged, and reading
                                    // continues.
                                    Trace.LogError("TSCReader: Unrecognized pair/value " + pair[0] + ", " + pair[1]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches exceptions raised outside the section readers, such as a missing file or
                // a non-numeric count in [Total]. These are logged but not shown in a message box.
                Trace.WriteException(e, false, false, "", "", "");
                status = ReadStatus.FAILED;
                continueFlag = false;
            }
            finally
            {
                // Cancellation takes precedence over failure: the tables are emptied and CANCELLED
                // is reported even if a reader also failed.
                if (cancelFlag == true)
                {
                    Trace.LogError("TSC Reader processing cancelled.");
                    Trace.LogError("Flushing data tables");
                    TSCTables.ClearTSCData();
                    continueFlag = false;
                    status = ReadStatus.CANCELLED;
                }
                else if (failedFlag == true || status == ReadStatus.FAILED)
                {
                    status = ReadStatus.FAILED;
                }
                else
                {
                    status = ReadStatus.FINISHED;
                }

                // Raised after the status is settled, including when the try block ended in an
                // exception.
                TSCReaderEventArgs e = new TSCReaderEventArgs(status);
                OnTSCReaderEnd(e);
            }

            // A section that ran out of lines without error returns false here while the event
            // reports FINISHED.
            return continueFlag;
        }

        /// <summary>
        /// Reads one display unit. Name, Serial, Base, Size, Intensity, Start, Width and the
        /// numbered ControlN, FormatN, LockN and TVarN keys fill fields. Type resolves the port
        /// from the values saved by Port, and Layout closes the section by adding the unit.
        /// </summary>
        public bool ReadDisplayUnit(StreamReader reader)
        {
            TSCReadState = ProgressState.DISPLAY_UNIT;
            string buf;
            string[] pair;
            // Starts empty, so a Type line before Port makes val[0] throw for devices that need a
            // port, and the unit is reported as a reading failure.
            string[] val = Array.Empty<string>();

            try
            {
                TSCTables.DisplayUnitDefinition n = new TSCTables.DisplayUnitDefinition();
                // Exactly three sections exist; the numbered keys 1 to 3 map to indexes 0 to 2.
                n.Section = new TSCTables.SectionDefinition[3];
                for (int x = 0; x < 3; x++)
                    n.Section[x] = new TSCTables.SectionDefinition();

                while (!cancelFlag && !reader.EndOfStream)
                {
                    buf = reader.ReadLine();
                    int index = buf.IndexOf('=');
                    if (index > 0)
                    {
                        pair = new string[2];
                        pair[0] = buf.Substring(0, index);
                        pair[1] = buf.Substring(index + 1);
                    }
                    else
                        pair = null;

                    if (pair != null)
                    {
                        if (pair[0] == "Name")
                        {
                            n.Name = pair[1];
                        }
                        else if (pair[0] == "Serial")
                        {
                            n.Serial = pair[1];
                        }
                        else if (pair[0] == "Port")
                        {
                            // Only the count is checked here; the two tokens are interpreted by
                            // Type once the device kind is known.
                            val = pair[1].Split(' ');
                            if (val.Length != 2)
                                throw new Exception("Invalid # of Port values (expecting 2) in TSC file for Display Unit " + n.Name);
                        }
                        else if (pair[0] == "Type")
                        {
                            // An unknown type only logs an error at the end of this branch; the
                            // unit keeps default port values and is still added when Layout
                            // arrives.
                            n.Type = (StatusDeviceTypes)Convert.ToInt32(pair[1]);
                            StatusDeviceTemplate.StatusDeviceInfo device = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfo(n.Type);
                            if (device != null)
                            {
                                // Screen-associated devices get a fixed port, and the Port values
                                // are ignored.
                                if (device.IsAssociatedWithScreenDevice)
                                {
                                    // Display device without interface/port is
                                    // associated with screen display device
                                    n.Port.InterfaceIdx = 1;    // First port of first TSNI
                                    n.Port.CommPortIdx = 0;
                                }
                                else
                                {
                                    // Used without the +1 shift that resource devices and GPI
                                    // inputs apply.
                                    n.Port.InterfaceIdx = Convert.ToInt32(val[0]);
                                    if (n.Port.InterfaceIdx < 0 || n.Port.InterfaceIdx > 55)
                                        throw new Exception("Invalid Interface # not in range between 0-55 for Display Unit " + n.Name);

                                    device = frmTallySystem.mainFormControl.GetStatusDeviceLibrary().GetStatusDeviceInfo(n.Type);
                                    if (device == null)
                                    {
                                        frmTallySystem.mainFormControl.BringIntoFocus();
                                        frmTallySystem.progressForm.HideProgressForm();
                                        MessageBox.Show("Unrecognized status device type " + 
                                            ((int)(n.Type)).ToString() + 
                                            ".  Device not found in StatusDevices.xml", "Display Unit " + n.Name,
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        frmTallySystem.progressForm.ShowProgressForm();
                                        Trace.LogError("Unrecognized status device type " + 
                                            ((int)(n.Type)).ToString() + 
                                            ".  Device not found in StatusDevices.xml");
                                    }
                                    else if (device.Port != null && device.Port.UseTCPIP)
                                    {
                                        // For network devices the second Port token is an
                                        // eight-digit hex IP address rather than a COM port.
                                        n.Port.CommPortIdx = 1;      // Since we are not using comm port, set as port 2 instead
                                        if (val[1].Length != 8)
                                        {
                                            frmTallySystem.mainFormControl.BringIntoFocus();
                                            frmTallySystem.progressForm.HideProgressForm();
                                            MessageBox.Show("Invalid length for IP address (expecting 8) in TSC file.",
                                                "Display Unit " + n.Name,
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            frmTallySystem.progressForm.ShowProgressForm();
                                            // The thrown exception is caught by this method and
                                            // passed to HandleTSCReadingException, so the user
                                            // sees a second error box after this one.
                                            throw new Exception("Invalid length for IP address (expecting 8) for Display Unit " + n.Name);
                                        }
                                        // Two hex digits per octet, each within 0 to 255; a
                                        // non-hex digit throws and is reported as a reading
                                        // failure.
                                        int octet1 = Int16.Parse(val[1].Substring(0, 2), NumberStyles.HexNumber);
                                        int octet2 = Int16.Parse(val[1].Substring(2, 2), NumberStyles.HexNumber);
                                        int octet3 = Int16.Parse(val[1].Substring(4, 2), NumberStyles.HexNumber);
                                        int octet4 = Int16.Parse(val[1].Substring(6, 2), NumberStyles.HexNumber);

                                        n.Port.IP1.octet1 = octet1;
                                        n.Port.IP1.octet2 = octet2;
                                        n.Port.IP1.octet3 = octet3;
                                        n.Port.IP1.octet4 = octet4;
                                    }
                                    else
                                    {
                                        // For serial devices the second Port token is a COM port
                                        // index, which must lie in 0 to 11.
                                        n.Port.CommPortIdx = Convert.ToInt32(val[1]);
                                        if (n.Port.CommPortIdx < 0 || n.Port.CommPortIdx > 11)
                                            throw new Exception("Invalid COM port not in range between 0-11 for Display Unit " + n.Name);
                                    }
                                }
                            }
                            else
                            {
                                // Logged without stopping the read, so the rest of the unit is
                                // still parsed.
                                Trace.LogError("ReadDisplayUnit: Unrecognized status device type " + n.Type.ToString());
                            }
                        }
                        else if (pair[0] == "Base")
                        {
                            n.AddressBase = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0] == "Size")
                        {
                            n.Size = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0] == "Intensity")
                        {
                            n.Intensity = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0] == "Start")
                        {
                            string[] starts = pair[1].Split(' ');
                            if (starts.Length == 3)
                            {
                                n.SectionStart = new int[3];
                                n.SectionStart[0] = Convert.ToInt32(starts[0]);
                                n.SectionStart[1] = Convert.ToInt32(starts[1]);
                                n.SectionStart[2] = Convert.ToInt32(starts[2]);
                            }
                            else
                            {
                                throw new Exception("Invalid # of Start values.  Required 3 but only found " + starts.Length.ToString() + " for Display Unit " + n.Name);
                            }
                        }
                        else if (pair[0] == "Width")
                        {
                            string[] widths = pair[1].Split(' ');
                            if (widths.Length == 3)
                            {
                                n.SectionWidth = new int[3];
                                n.SectionWidth[0] = Convert.ToInt32(widths[0]);
                                n.SectionWidth[1] = Convert.ToInt32(widths[1]);
                                n.SectionWidth[2] = Convert.ToInt32(widths[2]);
                            }
                            else
                            {
                                throw new Exception("Invalid # of Width values.  Required 3 but only found " + widths.Length.ToString() + " for Display Unit " + n.Name);
                            }
                        }
                        else if (pair[0].StartsWith("Control"))
                        {
                            // The digits after the seven-letter prefix select the section; for
                            // example "Control2" sets Section[1]. A bare "Control" gives an empty
                            // number and throws.
                            int sectionNumber = Convert.ToInt32(pair[0].Substring(7));
                            if (sectionNumber < 1 || sectionNumber > 3)
                                throw new Exception("Invalid section# specified for " + pair[0]);
                            n.Section[sectionNumber - 1].Control = pair[1];
                        }
                        else if (pair[0].StartsWith("Format"))
                        {
                            int sectionNumber = Convert.ToInt32(pair[0].Substring(6));
                            if (sectionNumber < 1 || sectionNumber > 3)
                                throw new Exception("Invalid section# specified for " + pair[0]);
                            n.Section[sectionNumber - 1].Format = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0].StartsWith("Lock"))
                        {
                            int sectionNumber = Convert.ToInt32(pair[0].Substring(4));
                            if (sectionNumber < 1 || sectionNumber > 3)
                                throw new Exception("Invalid section# specified for " + pair[0]);
                            // The value is read as an integer, so any nonzero number locks the
                            // section and text such as "true" throws.
                            n.Section[sectionNumber - 1].Locked = Convert.ToBoolean(Convert.ToInt32(pair[1]));
                        }
                        else if (pair[0].StartsWith("TVar"))
                        {
                            int sectionNumber = Convert.ToInt32(pair[0].Substring(4));
                            if (sectionNumber < 1 || sectionNumber > 3)
                                throw new Exception("Invalid section# specified for " + pair[0]);
                            n.Section[sectionNumber - 1].TVar = Convert.ToInt32(pair[1]);
                        }
                        else if (pair[0] == "Layout")
                        {
                            // Exactly five integers: wall index, X, Y, rack units and relative
                            // position.
                            string[] layout = pair[1].Split(' ');
                            if (layout.Length == 5)
                            {
                                // Checked against the walls read so far, so [Layout] sections must
                                // precede the units placed on them. For example, with two walls
                                // read, index 3 only logs a warning, and the unit is still added.
                                if (Convert.ToInt32(layout[0]) > TSCTables.monitorWalls.Count)
                                    Trace.LogError("Warning: Display unit " + n.Name + " is on a monitor wall which has not been defined in the TSC file!");
                                n.Layout.LayoutIndex = Convert.ToInt32(layout[0]);
                                n.Layout.X = Convert.ToInt32(layout[1]);
                                n.Layout.Y = Convert.ToInt32(layout[2]);
                                n.Layout.RackUnits = Convert.ToInt32(layout[3]);
                                n.Layout.RelativePos = Convert.ToInt32(layout[4]);
                                // The unit is stored only here, so one with a malformed or missing
                                // Layout is not stored.
                                TSCTables.displayUnits.Add(n);
                                return true;        // got them all, return
                            }
                            else
                                throw new Exception("Invalid # of Layout values (expecting 5) in TSC file for Display Unit " + n.Name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HandleTSCReadingException(e);
            }
            // Returned on end of stream, on cancel, or after a reported exception.
            return false;
        }
    }
}
