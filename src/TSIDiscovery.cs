/*
 * Finds devices over UDP, sends them configuration commands, and turns their replies into
 * TSIDiscoveryInfo events. InitializeUDP or StartSingleQuery creates the one shared UDPNetwork and
 * subscribes to its receive event. StartBroadcastQuery or StartSingleQuery then send a discovery
 * query and start a timer that repeats it, raising ElapsedTimer on each tick. Incoming packets go
 * through _udpNetwork_OnReceive into WhoIsOnlineReplyParser, and any non-null result raises
 * DiscoveredTSI. Config flags choose between unicast, per-interface broadcast and plain broadcast,
 * and Stop unhooks the receiver before shutting the endpoint down on a background task.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Threading.Tasks;
using TallyConsoleApplication.Communication;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Holds one UDP endpoint and one repeat timer per instance; the command methods return
    /// silently until InitializeUDP or StartSingleQuery has created the endpoint.
    /// </summary>
    public class TSIDiscovery
    {
        /// <summary>
        /// Created lazily and set back to null by StopDiscoveryProcess; the public command methods
        /// check it and do nothing while it is null.
        /// </summary>
        private UDPNetwork _udpNetwork;
        /// <summary>
        /// Created once and then reused, so its Elapsed handler is fixed by whichever of
        /// StartBroadcastQuery or StartSingleQuery(repeatTimer true) creates it first; a later call
        /// of the other method restarts the same handler.
        /// </summary>
        private System.Timers.Timer t_TSIDiscovery;
        /// <summary>
        /// Unicast target saved by StartSingleQuery so each repeat tick resends to the same
        /// address.
        /// </summary>
        private string _host;
        /// <summary>
        /// Timer period in milliseconds, read once in the constructor, so later config changes do
        /// not alter it.
        /// </summary>
        private int _tsiDiscoveryInterval;
        /// <summary>
        /// Set only after an endpoint exists; Stop acts only while it is true, so a second Stop
        /// returns null.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// Counted query limit; once the shared count reaches it, each further unicast tick also
        /// reports a failure record.
        /// </summary>
        public const int MAX_DISCOVERY_QUERIES = 5;

        /// <summary>
        /// Static, so every instance shares it, and the static parser resets it to zero on any
        /// reply or notification.
        /// </summary>
        private static int _singleTSIQueryCount;

        /// <summary>
        /// Raised at the start of each timer tick, before the query is resent.
        /// </summary>
        public event ElapsedTimerHandler ElapsedTimer;
        /// <summary>
        /// Raised with parsed reply data and also with an error record from the unicast timer once
        /// the query limit is reached.
        /// </summary>
        public event DiscoveredTSIHandler DiscoveredTSI;
        /// <summary>
        /// Interface snapshot from the latest InitializeUDP or StartSingleQuery, passed to
        /// SendBroadcastInterfaces in directed-broadcast mode; null before either call.
        /// </summary>
        NetworkInterface[] nics;

        public TSIDiscovery()
        {
            _isRunning = false;
            // Because the count is static, constructing any instance clears a count built up by
            // another.
            _singleTSIQueryCount = 0;
            
            // Example: UdpQueryInterval 3 gives 3 * 1000 = 3000 ms; with the flag off the period
            // is 1000 ms.
            if(Config.UseUdpQueryIntval) _tsiDiscoveryInterval = Config.UdpQueryInterval*1000;
            else _tsiDiscoveryInterval = 1000;
        }

        public bool IsRunning()
        {
            return _isRunning;
        }

        /// <summary>
        /// Reads the shared static count, not a per-instance value.
        /// </summary>
        public int TSIQueryCount
        {
            get { return _singleTSIQueryCount; }
        }

        /// <summary>
        /// Logs every interface, then creates the endpoint once and hooks its receive handler;
        /// sends nothing and starts no timer. Returns false with the endpoint left null if creation
        /// throws, and repeat calls keep the existing endpoint and only rescan interfaces.
        /// </summary>
        public bool InitializeUDP()
        {
            nics = NetworkInterface.GetAllNetworkInterfaces();
            // Finding no interfaces is logged but does not stop setup.
            if (nics == null || nics.Length < 1)
            {
                Trace.LogError("No network interfaces found.");
            }
            else
            {
                foreach (NetworkInterface adapter in nics)
                {
                    Trace.TraceEvent("Found interface " + adapter.Description + "(" + adapter.GetPhysicalAddress().ToString() + "):  [" + adapter.OperationalStatus.ToString() + "]");
                }
            }

            // Guarding creation also prevents a second OnReceive subscription, which would raise
            // DiscoveredTSI twice per packet.
            if (_udpNetwork == null)
            {
                try
                {
                    _udpNetwork = new UDPNetwork();

                    _udpNetwork.OnReceive += _udpNetwork_OnReceive;                      
                }
                catch (SocketException)
                {
                    _udpNetwork = null;
                    return false;
                }
                catch(Exception ex)
                {
                    _udpNetwork = null;
                    Trace.WriteException(ex);
                    return false;
                }
            }

            // Reached only when an endpoint exists, either new or from an earlier call.
            _isRunning = true;

            return true;
        }
        
        /// <summary>
        /// Sends one discovery query at once and starts the repeating timer for the rest. Returns
        /// true even when no endpoint exists, in which case nothing is sent or started, so
        /// InitializeUDP must come first.
        /// </summary>
        public bool StartBroadcastQuery()
        {
            if (_udpNetwork != null)
            {
                if (t_TSIDiscovery == null)
                {
                    t_TSIDiscovery = new System.Timers.Timer();
                    t_TSIDiscovery.Interval = _tsiDiscoveryInterval;
                    t_TSIDiscovery.Elapsed += new ElapsedEventHandler(t_TSIDiscovery_Elapsed);
                }
                
                // Directed mode sends over the interfaces from the latest scan; otherwise a single
                // plain broadcast is sent.
                if (!Config.DirectedNICBroadcastDiscovery)
                {
                    _udpNetwork.SendBroadcast(UDPControlMessages.DeviceDiscoveryQuery());
                }
                else
                {
                    _udpNetwork.SendBroadcastInterfaces(UDPControlMessages.DeviceDiscoveryQuery(), nics);
                }

                // Starting after the first send means the first repeat comes one full interval
                // later.
                t_TSIDiscovery.Start();
            }

            return true;
        }

        /// <summary>
        /// Unicast variant: rescans interfaces, creates the endpoint if needed, sends one query to
        /// ip and counts it, then optionally starts a timer whose ticks resend to the same host.
        /// Returns false, with the error logged, only when the endpoint cannot be created.
        /// </summary>
        public bool StartSingleQuery(string ip, bool repeatTimer)
        {
            nics = NetworkInterface.GetAllNetworkInterfaces();
            if (nics == null || nics.Length < 1)
            {
                Trace.LogError("UDP Single Query: No network interfaces found.");
            }
            else
            {
                foreach (NetworkInterface adapter in nics)
                {
                    Trace.TraceEvent("UDP Single Query: Found interface " + adapter.Description + "(" + adapter.GetPhysicalAddress().ToString() + "):  [" + adapter.OperationalStatus.ToString() + "]");
                }
            }

            if (_udpNetwork == null)
            {
                try
                {
                    _udpNetwork = new UDPNetwork();
                    _udpNetwork.OnReceive += _udpNetwork_OnReceive;
                }
                catch (SocketException)
                {
                    _udpNetwork = null;
                    Trace.LogError("UDP message sending Error: System.Net.Sockets.SocketException");
                    return false;
                }
                catch (Exception ex)
                {
                    _udpNetwork = null;
                    Trace.WriteException(ex);
                    Trace.LogError("UDP message sending Error: " + ex.Message + Environment.NewLine);
                    return false;
                }
            }

            _isRunning = true;
            _host = ip;

            _udpNetwork.Send(UDPControlMessages.DeviceDiscoveryQuery(), _host);

            // The first send makes the count 1; ticks raise it to 2, 3, 4 and 5, and from the
            // fifth tick on each tick reports failure until a reply resets the count.
            _singleTSIQueryCount++;

            // Without the timer only one query goes out and no failure record is ever raised,
            // since that comes from ticks.
            if (repeatTimer)
            {
                if (t_TSIDiscovery == null)
                {
                    t_TSIDiscovery = new System.Timers.Timer();
                    t_TSIDiscovery.Interval = _tsiDiscoveryInterval;
                    t_TSIDiscovery.Elapsed += new ElapsedEventHandler(t_TSIDiscovery_NoBroadcastElapsed);
                }
                t_TSIDiscovery.Start();
            }
            return true;
        }

        /// <summary>
        /// Routing shared by the attach and modify methods: direct mode unicasts to the entry's
        /// IPAddress, otherwise directed or plain broadcast is used; the message is built inside
        /// each branch.
        /// </summary>
        public void RemoveAttachedTSI(TSIConfigureEntry selectedTSIEntry, NetInfoType attachedTSI)
        {
            if(_udpNetwork != null)
            {
                if (Config.TSIDirectCommunicationMode)
                {
                    _udpNetwork.Send(UDPControlMessages.SetTSI_RemoveAttachedTSI(selectedTSIEntry, attachedTSI), selectedTSIEntry.IPAddress);
                }
                else if (Config.DirectedNICBroadcastDiscovery)
                {
                    _udpNetwork.SendBroadcastInterfaces(UDPControlMessages.SetTSI_RemoveAttachedTSI(selectedTSIEntry, attachedTSI), nics);
                }
                else
                {
                    _udpNetwork.SendBroadcast(UDPControlMessages.SetTSI_RemoveAttachedTSI(selectedTSIEntry, attachedTSI));
                }
            }
        }

        /// <summary>
        /// Same three-way routing as RemoveAttachedTSI, with the add message built from the same
        /// two arguments.
        /// </summary>
        public void AddAttachedTSI(TSIConfigureEntry selectedTSIEntry, NetInfoType attachedTSI)
        {
            if (_udpNetwork != null)
            {
                if (Config.TSIDirectCommunicationMode)
                {
                    _udpNetwork.Send(UDPControlMessages.SetTSI_AddAttachedTSI(selectedTSIEntry, attachedTSI), selectedTSIEntry.IPAddress);
                }
                else if (Config.DirectedNICBroadcastDiscovery)
                {
                    _udpNetwork.SendBroadcastInterfaces(UDPControlMessages.SetTSI_AddAttachedTSI(selectedTSIEntry, attachedTSI), nics);
                }
                else
                {
                    _udpNetwork.SendBroadcast(UDPControlMessages.SetTSI_AddAttachedTSI(selectedTSIEntry, attachedTSI));
                }
            }
        }
        
        /// <summary>
        /// Builds the command once, then applies the same direct, directed or plain broadcast
        /// choice.
        /// </summary>
        public void ModifyTSIInterfaceID(TSIConfigureEntry selectedTSIEntry, string newID)
        {
            if (_udpNetwork != null)
            {
                byte[] cmd = UDPControlMessages.SetTSI_ID(selectedTSIEntry, newID);

                if (Config.TSIDirectCommunicationMode)
                {
                    _udpNetwork.Send(cmd, selectedTSIEntry.IPAddress);
                }
                else if (Config.DirectedNICBroadcastDiscovery)
                {
                    _udpNetwork.SendBroadcastInterfaces(cmd, nics);
                }
                else
                {
                    _udpNetwork.SendBroadcast(cmd);
                }
            }
        }

        /// <summary>
        /// In direct mode the command goes to selectedTSIEntry.IPAddress, not to newIP.
        /// </summary>
        public void ModifyTSIIPAddress(TSIConfigureEntry selectedTSIEntry, string newIP)
        {
            if (_udpNetwork != null)
            {
                byte[] cmd = UDPControlMessages.SetTSI_IPAddress(selectedTSIEntry, newIP);

                if (Config.TSIDirectCommunicationMode)
                {
                    _udpNetwork.Send(cmd, selectedTSIEntry.IPAddress);
                }
                else if (Config.DirectedNICBroadcastDiscovery)
                {
                    _udpNetwork.SendBroadcastInterfaces(cmd, nics);
                }
                else
                {
                    _udpNetwork.SendBroadcast(cmd);
                }
            }
        }

        /// <summary>
        /// Same build-once routing as the other modify methods, carrying the new subnet mask.
        /// </summary>
        public void ModifyTSISubnetMask(TSIConfigureEntry selectedTSIEntry, string newSubnetMask)
        {
            if (_udpNetwork != null)
            {
                byte[] cmd = UDPControlMessages.SetTSI_SubnetMask(selectedTSIEntry, newSubnetMask);

                if (Config.TSIDirectCommunicationMode)
                {
                    _udpNetwork.Send(cmd, selectedTSIEntry.IPAddress);
                }
                else if (Config.DirectedNICBroadcastDiscovery)
                {
                    _udpNetwork.SendBroadcastInterfaces(cmd, nics);
                }
                else
                {
                    _udpNetwork.SendBroadcast(cmd);
                }
            }
        }

        /// <summary>
        /// Same build-once routing as the other modify methods, carrying the new gateway.
        /// </summary>
        public void ModifyTSIGateway(TSIConfigureEntry selectedTSIEntry, string newGateway)
        {
            if (_udpNetwork != null)
            {
                byte[] cmd = UDPControlMessages.SetTSI_Gateway(selectedTSIEntry, newGateway);

                if (Config.TSIDirectCommunicationMode)
                {
                    _udpNetwork.Send(cmd, selectedTSIEntry.IPAddress);
                }
                else if (Config.DirectedNICBroadcastDiscovery)
                {
                    _udpNetwork.SendBroadcastInterfaces(cmd, nics);
                }
                else
                {
                    _udpNetwork.SendBroadcast(cmd);
                }
            }
        }

        /// <summary>
        /// The config directory commands always unicast to the selectedTSI address and ignore the
        /// direct and broadcast mode flags.
        /// </summary>
        public void SetTSIConfigDirectory(string selectedTSI, string selectedDirectory)
        {
            if (_udpNetwork != null)
            {
                byte[] cmd = UDPControlMessages.SetTSI_SetConfigurationDirectory(selectedDirectory);

                _udpNetwork.Send(cmd, selectedTSI);
            }
        }
        
        /// <summary>
        /// Unicast to selectedTSI, like SetTSIConfigDirectory; the message carries both the old and
        /// the new name.
        /// </summary>
        public void RenameTSIConfigDirectory(string selectedTSI, string oldName, string newName)
        {
            if (_udpNetwork != null)
            {
                byte[] cmd = UDPControlMessages.SetTSI_RenameConfigurationDirectory(oldName, newName);
                
                _udpNetwork.Send(cmd, selectedTSI);
            }
        }

        /// <summary>
        /// Unicast to selectedTSI; the message carries the source and destination directory names.
        /// </summary>
        public void CopyTSIConfigDirectory(string selectedTSI, string sourceDir, string destDir)
        {
            if (_udpNetwork != null)
            {
                byte[] cmd = UDPControlMessages.SetTSI_CopyConfigurationDirectory(sourceDir, destDir);
                
                _udpNetwork.Send(cmd, selectedTSI);
            }
        }

        /// <summary>
        /// Unicast to selectedTSI with only the directory name in the message.
        /// </summary>
        public void DeleteTSIConfigDirectory(string selectedTSI, string directName)
        {
            if (_udpNetwork != null)
            {
                byte[] cmd = UDPControlMessages.SetTSI_DeleteConfigurationDirectory(directName);
                
                _udpNetwork.Send(cmd, selectedTSI);
            }
        }

        /// <summary>
        /// Stops the timer, unhooks the receive handler and clears the running flag on the calling
        /// thread, then shuts the endpoint down on a task. Returns that task, or null when not
        /// running, so callers must check for null before waiting.
        /// </summary>
        public Task Stop()
        {
            if (_isRunning)
            {
                if (t_TSIDiscovery != null)
                {
                    t_TSIDiscovery.Stop();
                }

                if (_udpNetwork != null)
                {
                    // Unhooking before shutdown means no packets are parsed while the endpoint
                    // closes.
                    _udpNetwork.OnReceive -= _udpNetwork_OnReceive;
                }

                _isRunning = false;

                return Task.Factory.StartNew(StopDiscoveryProcess);
            }

            return null;
        }

        /// <summary>
        /// Nulling the endpoint after shutdown makes the next InitializeUDP or StartSingleQuery
        /// create a new one.
        /// </summary>
        private void StopDiscoveryProcess()
        {
            if(_udpNetwork != null)
            {
                _udpNetwork.Shutdown();
                _udpNetwork = null;
            }
        }

        /// <summary>
        /// Broadcast tick: notifies ElapsedTimer subscribers, then resends the query with the same
        /// mode choice as StartBroadcastQuery.
        /// </summary>
        private void t_TSIDiscovery_Elapsed(object sender, ElapsedEventArgs e)
        {
            OnElapsedTimer(new ElapsedTimerEventArgs());

            if (!Config.DirectedNICBroadcastDiscovery)
            {
                _udpNetwork.SendBroadcast(UDPControlMessages.DeviceDiscoveryQuery());
            }
            else
            {
                _udpNetwork.SendBroadcastInterfaces(UDPControlMessages.DeviceDiscoveryQuery(), nics);
            }
        }

        /// <summary>
        /// Repeats the unicast query to the single host. The count caps at MAX_DISCOVERY_QUERIES,
        /// after which each tick reports an error to DiscoveredTSI subscribers until a reply resets
        /// the count.
        /// </summary>
        private void t_TSIDiscovery_NoBroadcastElapsed(object sender, ElapsedEventArgs e)
        {
            // ElapsedTimer fires on every tick, including ticks past the query limit.
            OnElapsedTimer(new ElapsedTimerEventArgs());

            if (_udpNetwork != null)
            {
                // The query is sent before the limit check, so ticks that report failure still
                // send a query.
                _udpNetwork.Send(UDPControlMessages.DeviceDiscoveryQuery(), _host);

                if (_singleTSIQueryCount < MAX_DISCOVERY_QUERIES) {
                    _singleTSIQueryCount++;
                    // The first tick takes the count from 1 to 2, so the trace of tries starts at
                    // 2.
                    if (_singleTSIQueryCount > 1) {
                        Trace.TraceEvent("Discovery query Try: " + _singleTSIQueryCount);
                    }
                }
                else {
                    string reportedError = "No Response from TSI to the UDP discovery query." + Environment.NewLine +
                                            "Number of discovery query trys: " + _singleTSIQueryCount + Environment.NewLine;
                    Trace.TraceEvent(reportedError);
                    // The failure record has isUDPComError true and the error text as its status,
                    // with file control fields set to fixed values and one NONE status.
                    TSIDiscoveryInfo tsiDiscoveryInfo = new TSIDiscoveryInfo();
                    tsiDiscoveryInfo.FileControlClass = UDPProtocol.FileControlClass.CONSOLE_BACKUP;
                    tsiDiscoveryInfo.FileControlAction = UDPProtocol.FileControlAction.VALIDATE;
                    tsiDiscoveryInfo.FileControlValidatedStatus = new List<UDPProtocol.FileControlActionValidateStatus>();
                        tsiDiscoveryInfo.FileControlValidatedStatus.Add(UDPProtocol.FileControlActionValidateStatus.NONE);
                    tsiDiscoveryInfo.isUDPComError = true ;
                    tsiDiscoveryInfo.UDPComStatus = reportedError;
                    OnDiscoveredTSI(new DiscoveredTSIEventArgs(tsiDiscoveryInfo));
                }
                        
            }
        }

        /// <summary>
        /// Traces the raw bytes, drops packets once the sender reports closed, parses the rest and
        /// raises DiscoveredTSI for a non-null result. Exceptions inside the try are traced and
        /// swallowed, so a malformed packet is dropped without stopping later receives.
        /// </summary>
        private void _udpNetwork_OnReceive(object sender, ReceiveEventArgs e)
        {
            TSIDiscoveryInfo tsiDiscoveryInfo = null;

            byte[] receivedData = e.ReceivedData;

            UDPNetwork udpReceived = (UDPNetwork)sender;

            Trace.TraceEvent("Receiving UDP message:");
            Trace.WriteBytes(receivedData);

            try
            {
                if (udpReceived.IsClosed())
                {
                    return;
                }

                tsiDiscoveryInfo = WhoIsOnlineReplyParser(receivedData);

                if (tsiDiscoveryInfo != null)
                {
                    OnDiscoveredTSI(new DiscoveredTSIEventArgs(tsiDiscoveryInfo));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);    
            }
        }

        /// <summary>
        /// Deserializes a packet and, for QUERY_REPLY or NOTIFICATION only, splits its control data
        /// into objects keyed by a two-digit hex ID. Returns a TSIDiscoveryInfo only when objects
        /// 6, 15 and 2 exist and object 2 starts with "TSI", and returns null if object 22 is set
        /// and differs from object 6. Parse errors throw to the caller.
        /// </summary>
        public static TSIDiscoveryInfo WhoIsOnlineReplyParser(byte[] receivedData)
        {
            string objectID;
            string classId;
            int numericValues;

            TSIDiscoveryInfo tsiDiscoveryInfo = null;
            
            using (MemoryStream ms = new MemoryStream(receivedData))
            {
                UDPProtocol udpProtocol = new UDPProtocol();
                udpProtocol.Deserialize(ms);

                if (udpProtocol.messageClass == UDPProtocol.MessageClass.QUERY_REPLY || udpProtocol.messageClass == UDPProtocol.MessageClass.NOTIFICATION)
                {
                    // Reset happens for any reply or notification, even one that later yields
                    // null.
                    _singleTSIQueryCount = 0;

                    if (udpProtocol.controlData.Length != 0)
                    {
                        string hextext = "";
                        List<string> tlvObjectList = new List<string>();

                        // Each byte becomes one char and a zero byte ends an object; text after
                        // the last zero byte is never added, so every object needs a terminator.
                        foreach (byte t in udpProtocol.controlData)
                        {
                            if (t != 00)
                            {
                                hextext = hextext + (char)(t);
                            }
                            else
                            {
                                tlvObjectList.Add(hextext);
                                hextext = "";
                            }
                        }

                        Hashtable hs = new Hashtable();
                        foreach (string controlObject in tlvObjectList)
                        {
                            objectID = controlObject.Substring(0, 2);
                            classId = controlObject.Substring(3);
                            int object_Id = Int32.Parse(objectID, NumberStyles.HexNumber);
                            if (object_Id == 16)
                            {
                                // Values without a two-char instance and a colon at index 2 are
                                // skipped silently.
                                if (classId.Length > 3 && classId[2] == ':')
                                {
                                    string finstanceStr = classId.Substring(0, 2);
                                    classId = classId.Substring(3);
                                    int finstance = Int32.Parse(finstanceStr, NumberStyles.HexNumber);

                                    string[] data = classId.Split(',');
                                    // Parts with fewer than three comma fields are skipped; fields
                                    // past the third are ignored.
                                    if (data.Length >= 3)
                                    {
                                        List<NetInfoType> niList;
                                        if (hs.ContainsKey(object_Id))
                                        {
                                            niList = (List<NetInfoType>)hs[object_Id];
                                        }
                                        else
                                        {
                                            niList = new List<NetInfoType>();
                                        }

                                        // A repeated instance number overwrites the earlier entry
                                        // instead of adding a second one.
                                        bool found = false;
                                        for (int j = 0; j < niList.Count; j++)
                                        {
                                            if (niList[j].FieldInstance == finstance)
                                            {
                                                numericValues = Int32.Parse(data[0], NumberStyles.HexNumber);
                                                niList[j].NetType = (NetType)numericValues;
                                                niList[j].TSIInterfaceID = data[1];
                                                niList[j].TSIIPAddress = data[2];
                                                found = true;
                                                break;
                                            }
                                        }

                                        if (!found)
                                        {
                                            numericValues = Int32.Parse(data[0], NumberStyles.HexNumber);
                                            niList.Add(new NetInfoType
                                            {
                                                FieldInstance = finstance,
                                                NetType = (NetType)numericValues,
                                                TSIInterfaceID = data[1],
                                                TSIIPAddress = data[2]
                                            });
                                        }
                                        hs[object_Id] = niList;
                                    }
                                }
                            }
                            else if (object_Id == 18)
                            {
                                // IDs 18, 19 and 21 (prefixes "12", "13", "15") accumulate, with
                                // repeats joined by commas for the splits below. Example: two "13"
                                // objects "01a" and "02b" become "01a,02b".
                                string temp = (string)hs[18];
                                if (!string.IsNullOrEmpty(temp))
                                {
                                    temp += ",";
                                }
                                temp += classId;
                                hs[object_Id] = temp;
                            }
                            else if (object_Id == 19)
                            {
                                string temp = (string)hs[19];
                                if (!string.IsNullOrEmpty(temp))
                                {
                                    temp += ",";
                                }
                                temp += classId;
                                hs[object_Id] = temp;
                            }
                            else if (object_Id == 21)
                            {
                                string temp = (string)hs[21];
                                if (!string.IsNullOrEmpty(temp))
                                {
                                    temp += ",";
                                }
                                temp += classId;
                                hs[object_Id] = temp;
                            }
                            else
                            {
                                // For every other ID, the last occurrence wins.
                                hs[object_Id] = classId;
                            }
                        }

                        // The Hashtable indexer gives null for missing keys, so these are presence
                        // checks; 6, 15 and 2 come from prefixes "06", "0F" and "02".
                        if (hs[6] != null && hs[15] != null && hs[2] != null)
                        {
                            if (((string)hs[2]).StartsWith("TSI"))
                            {
                                if (udpProtocol.messageClass == UDPProtocol.MessageClass.QUERY_REPLY || udpProtocol.messageClass == UDPProtocol.MessageClass.NOTIFICATION)
                                {
                                    // Objects 8, 9, 13 and 16 are optional; when missing, the
                                    // fields are left null.
                                    tsiDiscoveryInfo = new TSIDiscoveryInfo
                                    {
                                        UnitID = (string)hs[15],
                                        IPAddress = (string)hs[6],
                                        SubnetMask = (string)hs[8],
                                        Gateway = (string)hs[9],
                                        MACAddress = (string)hs[13],
                                        NetInfoList = (List<NetInfoType>)hs[16],
                                        UDPComStatus = "UDP Communication: Successful",
                                        isUDPComError = false
                                    };

                                    // code added for other messages
                                    if (hs[17] != null)
                                    {
                                        // Object 17 needs at least 16 hex chars, the first 8 for
                                        // remaining space and the next 8 for total; a value above
                                        // 7FFFFFFF parses as a negative int.
                                        tsiDiscoveryInfo.RemainingDiskSpace = Int32.Parse(((string)hs[17]).Substring(0, 8), NumberStyles.HexNumber);
                                        tsiDiscoveryInfo.TotalDiskSpace = Int32.Parse(((string)hs[17]).Substring(8, 8), NumberStyles.HexNumber);
                                    }

                                    // Example: "0102-03" gives class 1, action 2 and one status 3,
                                    // read from chars 5 and 6 of each comma part, so every part
                                    // needs at least 7 chars.
                                    if (hs[18] != null && ((string)hs[18]).Length > 5 && ((string)hs[18])[4] == '-')
                                    {
                                        tsiDiscoveryInfo.FileControlClass = (UDPProtocol.FileControlClass)Int32.Parse(((string)hs[18]).Substring(0, 2), NumberStyles.HexNumber);
                                        tsiDiscoveryInfo.FileControlAction = (UDPProtocol.FileControlAction)Int32.Parse(((string)hs[18]).Substring(2, 2), NumberStyles.HexNumber);
                                        
                                        string[] t = ((string)hs[18]).Split(',');
                                        List<UDPProtocol.FileControlActionValidateStatus> l = new List<UDPProtocol.FileControlActionValidateStatus>();
                                        for (int i = 0; i < t.Length; i++)
                                        {
													l.Add((UDPProtocol.FileControlActionValidateStatus)Int32.Parse(t[i].Substring(5, 2), NumberStyles.HexNumber));
                                        }
                                        tsiDiscoveryInfo.FileControlValidatedStatus = l;
                                    }

                                    if (hs[22] != null) // Origin IP address
                                    {
                                        tsiDiscoveryInfo.OriginIPAddress = (string)hs[22];
                                    }

                                    // Object 21 overwrites the action and status list set from
                                    // object 18. Example: "0A01cfg1,0A02cfg2" gives action 1,
                                    // statuses 1 and 2, and names "cfg1" and "cfg2".
                                    if (hs[21] != null && ((string)hs[21]).Length > 5) // Get config directory listing
                                    {
                                        tsiDiscoveryInfo.FileControlAction = (UDPProtocol.FileControlAction)Int32.Parse(((string)hs[21]).Substring(2, 2), NumberStyles.HexNumber);
                                        
                                        string[] t = ((string)hs[21]).Split(',');
                                        List<UDPProtocol.FileControlActionValidateStatus> l = new List<UDPProtocol.FileControlActionValidateStatus>();
                                        List<string> names = new List<string>();
                                        for (int i = 0; i < t.Length; i++)
                                        {
                                            l.Add((UDPProtocol.FileControlActionValidateStatus)Int32.Parse(t[i].Substring(2, 2), NumberStyles.HexNumber));
                                            names.Add(t[i].Substring(4));
                                        }
                                        tsiDiscoveryInfo.FileControlValidatedStatus = l;
                                        tsiDiscoveryInfo.ConfigDirectoryList = names;
                                    }

                                    // code added others:
                                    if (hs[19] != null && ((string)hs[19]).Length > 2)
                                    {
                                        string[] t = ((string)hs[19]).Split(',');
                                        List<UDPProtocol.ConfigStatus> l = new List<UDPProtocol.ConfigStatus>();
                                        for (int i = 0; i < t.Length; i++)
                                        {
                                            l.Add((UDPProtocol.ConfigStatus)Int32.Parse(t[i].Substring(0, 2), NumberStyles.HexNumber));
                                        }
                                        tsiDiscoveryInfo.ConfigStatus = l;

                                        string[] s = ((string)hs[19]).Split(',');
                                        List<string> backupFilenames = new List<string>();
                                        for (int i = 0; i < s.Length; i++)
                                        {
                                            backupFilenames.Add(s[i].Substring(2));
                                        }
                                        tsiDiscoveryInfo.BackupFileNames = backupFilenames;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // An empty or missing origin passes, and only an origin that differs from the reported
            // IP drops the result.
            if (tsiDiscoveryInfo != null &&
                !string.IsNullOrEmpty(tsiDiscoveryInfo.OriginIPAddress) &&
                tsiDiscoveryInfo.OriginIPAddress != tsiDiscoveryInfo.IPAddress)
            {
                return null;
            }

            return tsiDiscoveryInfo;
        }

        /// <summary>
        /// Protected and virtual so a subclass can change how ticks are announced; does nothing
        /// without subscribers.
        /// </summary>
        protected virtual void OnElapsedTimer(ElapsedTimerEventArgs e)
        {
            if (ElapsedTimer != null)
            {
                ElapsedTimer(this, e);
            }
        }

        /// <summary>
        /// Runs on whatever thread raised it, either the timer's or the receive callback's.
        /// </summary>
        protected virtual void OnDiscoveredTSI(DiscoveredTSIEventArgs e)
        {
            if (DiscoveredTSI != null)
            {
                DiscoveredTSI(this, e);
            }
        }
    }

    /// <summary>
    /// Carries no data; it only marks a tick.
    /// </summary>
    public class ElapsedTimerEventArgs : EventArgs
    {
        public ElapsedTimerEventArgs()
        {
        }
    }

    /// <summary>
    /// Wraps either a parsed reply or the unicast failure record, told apart by isUDPComError.
    /// </summary>
    public class DiscoveredTSIEventArgs : EventArgs
    {
        private TSIDiscoveryInfo _discoveryInfo;

        public DiscoveredTSIEventArgs(TSIDiscoveryInfo t)
        {
            _discoveryInfo = t;
        }

        public TSIDiscoveryInfo TSIDiscoveryInfo
        {
            get { return _discoveryInfo; }
        }
    }

    /// <summary>
    /// Plain holder of a network name and type string, with no validation.
    /// </summary>
    public class TSINetwork
    {
        private string networkName;

        public string Name
        {
            get { return networkName; }
            set { networkName = value; }
        }
        
        private string networkType;

        public string NetworkType
        {
            get { return networkType; }
            set { networkType = value; }
        }
    }
}
