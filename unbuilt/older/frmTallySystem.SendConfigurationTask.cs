/*
 * Pushes the whole tally configuration held by the console to one TSI unit by queueing messages on
 * that unit's scheduler. It first waits for the TSI socket to connect and then for the login
 * registration; if either wait times out it records the reason on the scheduler's init object and
 * returns. Once connected and logged in, it brackets the upload between a start marker and either
 * an end marker or a backup request. In between it queues global expressions, comm formats, router
 * devices and resources, tally areas, destinations, UMDs, GPI interfaces, control panels and LCP
 * variables, in a fixed order, reading the shared static tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using StackExchange.Redis;
using TallyConsoleApplication.CommMessages;
using TallyConsoleApplication.CommMessages.Tx;
using TallyConsoleApplication.ControlPanelSimulator;
using TallyConsoleApplication.DeviceSimulatorControl;
using TallyConsoleApplication.DevSim;
using TallyConsoleApplication.DevSim.EmberPlus;
using TallyConsoleApplication.DevSim.GenericTcp;
using TallyConsoleApplication.DevSim.GenericUdp;
using TallyConsoleApplication.DevSim.GpiMatrix;
using TallyConsoleApplication.DevSim.GrassValleyLdk;
using TallyConsoleApplication.DevSim.GrassValleyLdk.experimental;
using TallyConsoleApplication.DevSim.IHSIDM;
using TallyConsoleApplication.DevSim.IHSP4212;
using TallyConsoleApplication.DevSim.Jupiter;
using TallyConsoleApplication.DevSim.MechanicalPanel;
using TallyConsoleApplication.DevSim.MechanicalPanelV2;
using TallyConsoleApplication.DevSim.ModbusRtu;
using TallyConsoleApplication.DevSim.GardadexXpNet;
using TallyConsoleApplication.DevSim.GardadexXy;
using TallyConsoleApplication.DevSim.SimulatedRcp;
using TallyConsoleApplication.DevSim.VistaNet;
using TallyConsoleApplication.DevSim.VSM;
using TallyConsoleApplication.EventLogging;
using TallyConsoleApplication.ExportImport;
using TallyConsoleApplication.MessageFraming;
using TallyConsoleApplication.Messaging;
using TallyConsoleApplication.MosartDevices;
using TallyConsoleApplication.MosartDevices.DeviceCommLeds;
using TallyConsoleApplication.MosartDevices.MediatorDevice;
using TallyConsoleApplication.MosartDevices.MediatorDevice.Nodes;
using TallyConsoleApplication.RedisMessageBroker;
using TallyConsoleApplication.RedisMessageBroker.MosartFramework;
using TallyConsoleApplication.RestApiMessageBroker;
using TallyConsoleApplication.SnmpMessageBroker;
using TallyConsoleApplication.SwitcherCommStatusLeds;
using TallyConsoleApplication.SwitcherLib;
using TallyConsoleApplication.SwitcherLib.GrassValleyVistaware;
using TallyConsoleApplication.SwitcherLib.IgniteAndMediator;
using TallyConsoleApplication.SwitcherLib.GardadexCrossPointPlugin;
using TallyConsoleApplication.SwitcherLib.Shared;
using TallyConsoleApplication.SwitcherLib.Shared.Settings;
using TallyConsoleApplication.SwitcherLib.VideotekExtronPlugin;
using TallyConsoleApplication.Tc2FileLib.Parser;
using TallyConsoleApplication.TelnetLib;
using TallyConsoleApplication.TimedEvents;
using TallyConsoleApplication.TsiSingleThreaded.LoadBalancing;
using TallyConsoleApplication.TsiSingleThreaded.Mqtt;
using TallyConsoleApplication.TsiSingleThreaded.Networking;
using TallyConsoleApplication.TsiSingleThreaded.Ntp;
using TallyConsoleApplication.TsiSingleThreaded.TcpPreConnection;
using TallyConsoleApplication.TsiTally;
using TallyConsoleApplication.TSLv5_UMD_Client;
using TallyConsoleApplication.TslV5UMD_Client;
using TallyConsoleApplication.TsRestApiClasses;
using TscProtocolLibrary;
using TscProtocolLibrary.Messages;
using TSL_UMD_Client;
using File = System.IO.File;
using FileAccess = System.IO.FileAccess;
using FileStream = System.IO.FileStream;
using FileSystemWatcher = System.IO.FileSystemWatcher;
using Form = System.Windows.Forms.Form;
using FormWindowState = System.Windows.Forms.FormWindowState;
using ListBox = System.Windows.Forms.ListBox;
using MultiplexingRuleInOut = TallyConsoleApplication.RuleProcess.MultiplexingRuleInOut;
using Point = TscProtocolLibrary.Messages.Point;
using SerialPortStopBits = TscProtocolLibrary.Messages.SerialPortStopBits;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        #region code for send TSI configuration

        /// <summary>
        /// This function sends TSI configuration.
        /// </summary>
        private void SendTSIConfigurationTask(TSISystem tsi)
        {
            // Entry point of the task; tsi must be non-null because its Name is read here, before
            // any null check on its socket.
            Trace.TraceEvent("TSI (" + tsi.Name + "): SendTSIConfiguration task started");
            // Debug trace of the scheduler burst and delay settings in force for this upload;
            // nothing below reads these values directly.
            Utils.WriteDebugOutput25($"{Utils.__FUNCTION__()} {Utils.__LINE__()} schedDelay={Config.SchedulerBurst} {Config.SchedulerDelay} ");
            Utils.WriteDebugOutput19($"{Utils.__FUNCTION__()} {Utils.__LINE__()} TSI={tsi.Name}");
            // Both the socket wrapper and its TCP client must exist before any wait is attempted;
            // otherwise the method only logs at the bottom and schedules nothing.
            if (tsi.TSISocket != null && tsi.TSISocket.TCPClient != null)
            {
                // The wait handle comes from the pending asynchronous connect, so the wait below
                // ends as soon as that connect completes, successfully or not.
                WaitHandle connectedWaitHandle = tsi.TSISocket.GetAsyncResult().AsyncWaitHandle;
                Trace.TraceEvent("Start time waiting for TSI socket connection: " + DateTime.Now.ToString("hh:mm:ss.fffffff"));
                // Waits at most 4000 ms for the connect; on timeout the progress state becomes
                // CONNECT_TIMEOUT and no configuration message is queued.
                if (!connectedWaitHandle.WaitOne(4000, false))
                {
                    // The progress state is stored on the scheduler's init object so that whoever
                    // tracks the upload can report the timeout; the method then returns without a
                    // start or end marker.
                    tsi.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.CONNECT_TIMEOUT;
                    return;
                }

                Trace.TraceEvent("Start time waiting for TSI login registration: " + DateTime.Now.ToString("hh:mm:ss.fffffff"));

                // Second gate: the login registration event must be signalled within
                // Config.LoginTimeout milliseconds; a timeout sets CONNECT_REGISTER_TIMEOUT and
                // again returns before any scheduling.
                if (!tsi.TSISocket.GetZZREGManualResetEvent().WaitOne(Config.LoginTimeout, false))
                {
                    Trace.TraceEvent("TSI login registration timeout at time: " + DateTime.Now.ToString("hh:mm:ss.fffffff"));
                    tsi.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.CONNECT_REGISTER_TIMEOUT;
                    return;
                }
                Trace.TraceEvent("Done waiting for TSI login registration.");
                // A signalled registration event is not taken as proof of a session; the socket is
                // asked directly whether it is still connected and logged in before anything is
                // queued.
                if (tsi.TSISocket.IsConnected() && tsi.TSISocket.IsLoggedIn())
                {
                    // Every scheduling step below sits in one try block, so an exception at any
                    // point is traced and the remaining steps, including the end or backup marker,
                    // are not queued.
                    try
                    {
                        // The full-versus-selective flag and the selective lookup are copied onto
                        // the message scheduler before the start marker and before any message is
                        // queued.
                        tsi.scheduler.GetInitObject(null).messageScheduler.allMsgSend = isFullTSIUpldate;
                        tsi.scheduler.GetInitObject(null).messageScheduler.selectedMsgLookup = SelectiveUpdateLookup;
                        // Queues the start marker; every later Schedule call in this method is
                        // ordered after it on the same scheduler.
                        tsi.scheduler.ScheduleStartTSIConfiguration();
                        // Two fixed expressions come first, both set to "*_DA"; throughout the
                        // method the last two scheduler arguments are a 1-based position and a
                        // total, here 1 of 1.
                        GlobalExpression globalExpression = new GlobalExpression();


                        // *_DA
                        globalExpression.Name = "_DA_DEVICE_NAME";
                        globalExpression.Expression = "*_DA";
                        // Each global expression is queued one at a time; reusing the variable is
                        // possible only because a fresh GlobalExpression is created for the next
                        // one.
                        tsi.scheduler.ScheduleUpdateGlobalExpression(globalExpression, 1, 1);

                        globalExpression = new GlobalExpression();
                        globalExpression.Name = "_DA_PORT_NAME";
                        globalExpression.Expression = "*_DA";
                        tsi.scheduler.ScheduleUpdateGlobalExpression(globalExpression, 1, 1);


                        // *_SWR
                        List<GlobalExpression> globalVars = new List<GlobalExpression>();
                        // Walks every switcher or router topology entry; entries that are null or
                        // have no resource device info are skipped silently.
                        foreach (TopologyObject topologyObjectEntry in Tables.switcherRouterDeviceList)
                        {
                            if (topologyObjectEntry != null)
                            {
                                ResourceDeviceTemplate.ResourceDeviceInfo di = topologyObjectEntry.GetResourceDeviceInfo();
                                if (di != null)
                                {
                                    // A resource device info without a port is treated as a hard
                                    // error: it is logged to file and an exception is thrown,
                                    // which the outer catch traces, abandoning the rest of the
                                    // upload.
                                    if (di.Port != null)
                                    {
                                        // Each device attribute becomes a variable named after the
                                        // attribute key with the port appended; for key KEY and a
                                        // port whose string form is SW1 the name is KEY_SW1.
                                        foreach (var globalVariableSet in di.DeviceAttribList)
                                        {
                                            string globalVarName = globalVariableSet.Key;
                                            string globalVarValue = globalVariableSet.Value;

                                            // Pairs with a null key or value are dropped, as are
                                            // all attributes when the topology entry itself has no
                                            // port.
                                            if (globalVarName != null && globalVarValue != null && topologyObjectEntry.Port != null)
                                            {
                                                GlobalExpression globalVar = new GlobalExpression();
                                                globalVar.Name = globalVarName + "_" + topologyObjectEntry.Port;
                                                globalVar.Expression = globalVarValue;
                                                globalVars.Add(globalVar);
                                            }
                                        }

                                        // Credentials are sent as one variable named _LOGIN_ plus
                                        // the port, its value being the user name and password
                                        // joined by a semicolon.
                                        if (di.Port.UseUsernamePassword)
                                        {
                                            GlobalExpression globalVar = new GlobalExpression();
                                            globalVar.Name = "_LOGIN_" + topologyObjectEntry.Port;
                                            globalVar.Expression = topologyObjectEntry.Port.UserName + ";" + topologyObjectEntry.Port.Password;
                                            globalVars.Add(globalVar);
                                        }

                                        // Device URL support adds a _URL_ variable carrying the
                                        // port's DeviceUrl as its value.
                                        if (di.Port.UseDeviceUrl)
                                        {
                                            GlobalExpression globalVar = new GlobalExpression();
                                            globalVar.Name = "_URL_" + topologyObjectEntry.Port;
                                            globalVar.Expression = topologyObjectEntry.Port.DeviceUrl;
                                            globalVars.Add(globalVar);
                                        }
                                    }
                                    else
                                    {
                                        Utils.WriteErrorLog("Unexpected null port", Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                                        throw new Exception("Unexpected null port " + Utils.__FUNCTION__() + ":" + Utils.__LINE__());
                                    }
                                }
                            }
                        }


                        // ------------------- UMD
                        foreach (PortDevice port in PortDeviceList.umdPortDeviceList)
                        {
                            if (port != null)
                            {
                                // The port's deviceInfo is cast directly, so a port holding
                                // another device info type throws an InvalidCastException, which
                                // ends the upload via the outer catch.
                                StatusDeviceTemplate.StatusDeviceInfo portDeviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)port.deviceInfo;
                                if (portDeviceInfo != null)
                                {
                                    foreach (var globalVariableSet in portDeviceInfo.DeviceAttribList)
                                    {
                                        string globalVarName = globalVariableSet.Key;
                                        string globalVarValue = globalVariableSet.Value;

                                        if (globalVarName != null && globalVarValue != null)
                                        {
                                            GlobalExpression globalVar = new GlobalExpression();
                                            // The name is built in three parts: key plus
                                            // underscore, then GetUmdNamePrefix(), then the VIP
                                            // group name if one is set, otherwise the port's
                                            // string form.
                                            globalVar.Name = globalVarName + "_";
                                            globalVar.Name += GetUmdNamePrefix();
                                            string deviceName = !string.IsNullOrEmpty(port.VIPGroupName) ? port.VIPGroupName : port.ToString();
                                            globalVar.Name += deviceName;
                                            
                                            globalVar.Expression = globalVarValue;
                                            globalVars.Add(globalVar);
                                        }
                                    }

                                    // Unlike the switcher case, login and URL flags are read from
                                    // the port's PortUsage, and the values from the port itself.
                                    if (port.PortUsage.UseUsernamePassword)
                                    {
                                        GlobalExpression globalVar = new GlobalExpression();
                                        globalVar.Name = "_LOGIN_" + port;
                                        globalVar.Expression = port.UserName + ";" + port.Password;
                                        globalVars.Add(globalVar);
                                    }

                                    if (port.PortUsage.UseDeviceUrl)
                                    {
                                        GlobalExpression globalVar = new GlobalExpression();
                                        globalVar.Name = "_URL_" + port;
                                        globalVar.Expression = port.DeviceUrl;
                                        globalVars.Add(globalVar);
                                    }
                                }
                            }
                        }


                        // ------------------- 3rd PARTY GPI
                        foreach (PortDevice port in PortDeviceList.gpiPortDeviceList)
                        {
                            if (port != null && port.PortUsage.DeviceIs3rdPartyGPI)
                            {
                                StatusDeviceTemplate.StatusDeviceInfo portDeviceInfo = (StatusDeviceTemplate.StatusDeviceInfo)port.deviceInfo;
                                if (portDeviceInfo != null)
                                {
                                    foreach (var globalVariableSet in portDeviceInfo.DeviceAttribList)
                                    {
                                        string globalVarName = globalVariableSet.Key;
                                        string globalVarValue = globalVariableSet.Value;

                                        if (globalVarName != null && globalVarValue != null)
                                        {
                                            GlobalExpression globalVar = new GlobalExpression();
                                            globalVar.Name = globalVarName + "_" + port;
                                            globalVar.Expression = globalVarValue;
                                            globalVars.Add(globalVar);
                                        }
                                    }

                                    if (port.PortUsage.UseUsernamePassword)
                                    {
                                        GlobalExpression globalVar = new GlobalExpression();
                                        globalVar.Name = "_LOGIN_" + port;
                                        globalVar.Expression = port.UserName + ";" + port.Password;
                                        globalVars.Add(globalVar);
                                    }

                                    if (port.PortUsage.UseDeviceUrl)
                                    {
                                        GlobalExpression globalVar = new GlobalExpression();
                                        globalVar.Name = "_URL_" + port;
                                        globalVar.Expression = port.DeviceUrl;
                                        globalVars.Add(globalVar);
                                    }
                                }
                            }
                        }


                        // write all generated global variables
                        for (int ndx = 0; ndx < globalVars.Count; ndx++)
                        {
                            tsi.scheduler.ScheduleUpdateGlobalExpression(globalVars[ndx], ndx, globalVars.Count);
                        }


                        // send user defined global global variables
                        foreach (ExtendedGlobalTable extendedGlobalTable in Tables.extendedGlobalExpList)
                        {
                            for (int ndx = 0; ndx < extendedGlobalTable.globalExpressionTableEntries.Count; ndx++)
                            {
                                // Entries marked ReadOnly are sent only when
                                // Config.TransmitReadOnlyEntries is set; the same rule gates most
                                // of the sends below.
                                if (!extendedGlobalTable.globalExpressionTableEntries[ndx].ReadOnly || Config.TransmitReadOnlyEntries)
                                {
                                    tsi.scheduler.ScheduleUpdateGlobalExpression(extendedGlobalTable.globalExpressionTableEntries[ndx], ndx + 1, extendedGlobalTable.globalExpressionTableEntries.Count);
                                }
                            }
                        }

                        // update the common command string for each device with a 422 port
                        Hashtable communicationFormatStrings = new Hashtable();
                        int enabledDeviceCount;
                        // The five port lists are fixed in this order, and both passes below walk
                        // them in the same order, so text for one interface is concatenated in
                        // list order.
                        BindingList<PortDevice>[] devicePortList = { PortDeviceList.swrPortDeviceList,
                            PortDeviceList.rtrPortDeviceList,
                            PortDeviceList.gpiPortDeviceList,
                            PortDeviceList.umdPortDeviceList,
                            PortDeviceList.lcpPortDeviceList
                        };

                        foreach (BindingList<PortDevice> portList in devicePortList)
                        {
                            foreach (PortDevice portDevice in portList)
                            {
                                if (portDevice != null && portDevice.TSISystem != null)
                                {
                                    if (!portDevice.ReadOnly || Config.TransmitReadOnlyEntries)
                                    {
                                        // cleanup any SYSVAR values that might exist, we want to
                                        // do this for all devices, regardless of enabled or disabled status
                                        enabledDeviceCount = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
                                        // The clearing pass queues an empty value for every
                                        // eligible port's interface, so an interface that no
                                        // longer has overridden settings ends up empty rather than
                                        // keeping an old string.
                                        GlobalExpression globalVar = new GlobalExpression();
                                        globalVar.Name = "_SYSVAR_COMM_FORMAT" + enabledDeviceCount;
                                        globalVar.Expression = "";
                                        tsi.scheduler.ScheduleUpdateGlobalExpression(globalVar, 1, 1);
                                    }
                                }
                            }
                        }

                        // Second pass builds the real values; because clearing was queued first,
                        // any value set below reaches the TSI after the empty one.
                        foreach (BindingList<PortDevice> portList in devicePortList)
                        {
                            foreach (PortDevice portDevice in portList)
                            {
                                if (portDevice != null && portDevice.TSISystem != null)
                                {
                                    if (!portDevice.ReadOnly || Config.TransmitReadOnlyEntries)
                                    {
                                        enabledDeviceCount = Convert.ToInt32(portDevice.TSISystem.InterfaceNumber) - 1;
                                        // Only ports that override their comm settings contribute;
                                        // others leave their interface's variable as cleared.
                                        if (portDevice.OverrideCommSettings)
                                        {
                                            if (portList != PortDeviceList.gpiPortDeviceList && portDevice.PortUsage.UseComm || portDevice.PortUsage.UseSecondaryComm)
                                            {
                                                // The number after the first three characters of the
                                                // COM port name is taken as 1-based, e.g. "COM2"
                                                // gives index 1 into TSCTables.PortIndexList; the
                                                // primary port is used when UseComm is set,
                                                // otherwise the secondary.
                                                int serialPortIdx = Convert.ToInt32((portDevice.PortUsage.UseComm ? portDevice.PrimaryCOMPort.Substring(3) : portDevice.SecondaryCOMPort.Substring(3))) - 1;
                                                string serialPortVar = TSCTables.PortIndexList[serialPortIdx].ToString();
                                                string commSettingsValue = portDevice.CommSettings;

                                                // build the _SYSVAR_COMM_FORMAT string based on the port index (_COM_1, _COM_2, etc.) and the device index (0, 1, 2, etc.)
                                                if (!communicationFormatStrings.ContainsKey(enabledDeviceCount)) {
                                                    communicationFormatStrings[enabledDeviceCount] = serialPortVar + "," + commSettingsValue;
                                                } else {
                                                    communicationFormatStrings[enabledDeviceCount] = (string)communicationFormatStrings[enabledDeviceCount] + " " + serialPortVar + "," + commSettingsValue;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // generate a _SYSVAR variable for each device index that has been populated
                        IDictionaryEnumerator var_ch_list_enum = communicationFormatStrings.GetEnumerator();
                        while (var_ch_list_enum.MoveNext())
                        {
                            GlobalExpression globalVar = new GlobalExpression();
                            globalVar.Name = "_SYSVAR_COMM_FORMAT" + var_ch_list_enum.Key;
                            globalVar.Expression = var_ch_list_enum.Value.ToString();
                            tsi.scheduler.ScheduleUpdateGlobalExpression(globalVar, 1, 1);
                        }

                        // --------[ UPDATE RESOURCE DEVICES ]
                        int countA = 0;
                        int countB = 0;
                        // Pass 0 only counts, pass 1 schedules; both passes must take identical
                        // branches, otherwise positions and the total drift apart.
                        for (int cnt = 0; cnt < 2; cnt++)
                        {
                            for (int ndx = 0; ndx < Tables.switcherRouterDeviceList.GetUnfilteredList().Count; ndx++)
                            {
                                // Reads the port from the unfiltered list, so entries hidden by a
                                // view filter are still sent.
                                PortDevice rd = Tables.switcherRouterDeviceList.GetUnfilteredList()[ndx].Port;
                                // A failure on one device is traced and the loop moves to the next
                                // device, so one bad entry does not stop the others.
                                try
                                {
                                    if (rd != null)
                                    {
                                        if (!rd.ReadOnly || Config.TransmitReadOnlyEntries)
                                        {
                                            if (cnt == 0)
                                            {
                                                countA++;
                                            }
                                            else
                                            {
                                                // One resource device message per eligible port; the
                                                // pre-increment makes positions run 1..countA.
                                                tsi.scheduler.ScheduleUpdateResourceDevice(rd, ++countB, countA);
                                            }

                                            TopologyObject topologyObject;
                                            // The topology entry is looked up again by port name;
                                            // if none is found the device is logged as unknown and
                                            // no property messages are sent for it.
                                            if ((topologyObject = Tables.GetSwitcherRouterEntry(rd.Name)) != null)
                                            {
                                                string levelNames = topologyObject.LevelNames;
                                                // The second router properties message is added only
                                                // when the port supports at least one of name
                                                // source, create-all-inputs, create-all-outputs or
                                                // non-volatile crosspoints.
                                                if (rd.PortUsage.SupportsNameSource || rd.PortUsage.SupportsRouterCreateAllInputs || rd.PortUsage.SupportsRouterCreateAllOutputs || rd.PortUsage.SupportsRouterNonVolatileXpt)
                                                {
                                                    if (cnt == 0)
                                                    {
                                                        countA++;
                                                    }
                                                    else
                                                    {
                                                        tsi.scheduler.ScheduleUpdatePropertiesRouter2(rd,
                                                            false,
                                                            rd.UsedAsShortNameSource,
                                                            rd.UsedAsLongNameSource,
                                                            rd.CreatesAllInputs,
                                                            rd.CreatesAllOutputs,
                                                            rd.NonVolatile,
                                                            ++countB,
                                                            countA);
                                                    }
                                                }

                                                // The third properties message, which also carries
                                                // the configuration source flag, input and output
                                                // sizes and level names, depends on the TSI firmware
                                                // at tsi.IPAddress supporting router config export.
                                                if (TsiFirmware.RouterConfigExportSupport(tsi.IPAddress, mainFormControl) &&
                                                    (rd.PortUsage.SupportsNameSource ||
                                                    rd.PortUsage.SupportsCfgImport ||
                                                    rd.PortUsage.SupportsRouterCreateAllInputs ||
                                                    rd.PortUsage.SupportsRouterCreateAllOutputs ||
                                                    rd.PortUsage.SupportsRouterNonVolatileXpt))
                                                {
                                                    if (cnt == 0)
                                                    {
                                                        countA++;
                                                    }
                                                    else
                                                    {
                                                        tsi.scheduler.ScheduleUpdatePropertiesRouter3(rd, false,
                                                            rd.UsedAsShortNameSource,
                                                            rd.UsedAsLongNameSource,
                                                            rd.UsedAsConfigurationSource,
                                                            rd.CreatesAllInputs,
                                                            rd.CreatesAllOutputs,
                                                            rd.NonVolatile,
                                                            rd.RouterInputSize,
                                                            rd.RouterOutputSize,
                                                            levelNames,
                                                            ++countB, countA);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                Utils.WriteErrorLog("Unknown device ignored", Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.FILE);
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteException(e);
                                }
                            }
                        }

                        // RCP-type ports in the GPI list are sent as resource devices; the
                        // position is the index in the full GPI list and the total is that list's
                        // full count.
                        for (int ndx = 0; ndx < PortDeviceList.gpiPortDeviceList.Count; ndx++)
                        {
                            if (PortDeviceList.gpiPortDeviceList[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                if (PortDeviceList.gpiPortDeviceList[ndx].Type == PortDeviceType.RCP)
                                {
                                    tsi.scheduler.ScheduleUpdateResourceDevice(PortDeviceList.gpiPortDeviceList[ndx], ndx + 1, PortDeviceList.gpiPortDeviceList.Count);
                                }
                            }
                        }

                        // send RouterPlugin names
                        foreach (TopologyObject topologyObject in Tables.switcherRouterDeviceList.GetUnfilteredList())
                        {
                            // make sure we send an empty level for devices
                            // that don't have explicit levels defined
                            List<string> tmpLevels;
                            // With no levels defined, the single level key is the empty string, so
                            // the indexer below is called with "".
                            if (topologyObject.Levels.Count == 0)
                            {
                                tmpLevels = new List<string>();
                                tmpLevels.Add("");
                            }
                            else
                            {
                                tmpLevels = topologyObject.Levels.GetLevels();
                            }

                            foreach (string key in tmpLevels)
                            {
                                // create temp working _resourceItemIn_List to send only resources with names
                                List<ResourceItemIO> tempResourceItemInList = new List<ResourceItemIO>();
                                // The input list is reached through the level indexer; each input
                                // passing the read-only rule is either sent at once or staged for
                                // the filtered pass.
                                for (int ndx = 0; ndx < topologyObject[key]._resourceItemInList.Count; ndx++)
                                {
                                    ResourceItemIO rio = topologyObject[key]._resourceItemInList[ndx];
                                    if (rio.ReadOnly == false || Config.TransmitReadOnlyEntries)
                                    {
                                        // With the name-only option off every eligible input is
                                        // sent with its position in the full list.
                                        if (Config.SendOnlySrcWithShortLongName == false)
                                        {
                                            tsi.scheduler.ScheduleUpdateResourceItem(ResourceItemType.INPUT, rio, topologyObject.Name, key,
                                                                                     ndx + 1, topologyObject[key]._resourceItemInList.Count, Utils.__FUNCTION__(), Utils.__LINE__());
                                        }
                                        else
                                        {
                                            // With the option on, only inputs that have a short or
                                            // long name are staged.
                                            if (!String.IsNullOrEmpty(rio.ShortName) || !String.IsNullOrEmpty(rio.LongName))
                                            {
                                                tempResourceItemInList.Add(rio);
                                            }
                                        }
                                    }

                                }
                                // Write the temp list if send only resources with names
                                if (Config.SendOnlySrcWithShortLongName)
                                {
                                    int ndx = 0;
                                    foreach (ResourceItemIO rio in tempResourceItemInList)
                                    {
                                        ndx++;
                                        tsi.scheduler.ScheduleUpdateResourceItem(ResourceItemType.INPUT, rio, topologyObject.Name, key,
                                                                                 ndx, tempResourceItemInList.Count, Utils.__FUNCTION__(), Utils.__LINE__());
                                    }
                                }
                                // outputs
                                for (int ndx = 0; ndx < topologyObject[key]._resourceItemOutList.Count; ndx++)
                                {
                                    ResourceItemIO rio = topologyObject[key]._resourceItemOutList[ndx];
                                    if (rio.ReadOnly == false || Config.TransmitReadOnlyEntries)
                                    {
                                        tsi.scheduler.ScheduleUpdateResourceItem(ResourceItemType.OUTPUT, rio, topologyObject.Name, key,
                                                                                 ndx + 1, topologyObject[key]._resourceItemOutList.Count, Utils.__FUNCTION__(), Utils.__LINE__());
                                    }
                                }
                            }
                        }
                        // Send the Default ReEntry List to the TSI
                        mainFormControl.UpdateTSIConfiguration(false, new TSIUpdate(mainFormControl.UpdateTSIDefaultReEntryList, null));


                        // Send the Unity Redirect and Reentry Updates.
                        foreach (TopologyObject topologyObject in Tables.switcherRouterDeviceList.GetUnfilteredList())
                        {
                            if (topologyObject.Port != null)
                            {
                                // make sure we send an empty level for devices
                                // that don't have explicit levels defined
                                List<string> tmpLevels;
                                if (topologyObject.Levels.Count == 0)
                                {
                                    tmpLevels = new List<string>();
                                    tmpLevels.Add("");
                                }
                                else
                                {
                                    tmpLevels = topologyObject.Levels.GetLevels();
                                }

                                foreach (string key in tmpLevels)
                                {
                                    // inputs
                                    for (int ndx = 0; ndx < topologyObject[key]._resourceItemInList.Count; ndx++)
                                    {
                                        ResourceItemIO rio = topologyObject[key]._resourceItemInList[ndx];
                                        if (rio.ReadOnly == false || Config.TransmitReadOnlyEntries)
                                        {
                                            // Inputs are sent when either redirect or re-entry was
                                            // modified; unmodified inputs produce no message.
                                            if (rio.RedirectModified || rio.ReentryModified)
                                            {
                                                tsi.scheduler.ScheduleUpdatePropertiesIO(ResourceItemType.INPUT, rio,
                                                                                         topologyObject.Name, key,
                                                                                         false,
                                                                                         ndx + 1,
                                                                                         topologyObject[key]._resourceItemInList.Count);
                                            }
                                        }
                                    }

                                    // outputs
                                    for (int ndx = 0; ndx < topologyObject[key]._resourceItemOutList.Count; ndx++)
                                    {
                                        ResourceItemIO rio = topologyObject[key]._resourceItemOutList[ndx];
                                        if (rio.ReadOnly == false || Config.TransmitReadOnlyEntries)
                                        {

                                            // Outputs consider only the redirect flag; a re-entry
                                            // change on an output alone sends nothing.
                                            if (rio.RedirectModified)
                                            {
                                                tsi.scheduler.ScheduleUpdatePropertiesIO(ResourceItemType.OUTPUT, rio,
                                                                                         topologyObject.Name, key,
                                                                                         false,
                                                                                         ndx + 1,
                                                                                         topologyObject[key]._resourceItemOutList.Count);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // send interconnects
                        for (int ndx = 0; ndx < Tables.interconnectList.GetUnfilteredList().Count; ndx++)
                        {
                            Interconnect ic = Tables.interconnectList.GetUnfilteredList()[ndx];
                            if (ic.ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateInterconnect(ic, false,
                                                                         ndx + 1, Tables.interconnectList.GetUnfilteredList().Count);
                            }
                        }

                        // Program and preset legacy areas are queued before the multi-control-room
                        // areas, PGM first.
                        SendLegacyTallyAreas(tsi, "PGM");
                        SendLegacyTallyAreas(tsi, "PST");


                        // send tally areas
                        for (int ndx = 0; ndx < Tables.multiCRTallyAreaList.Count; ndx++)
                        {
                            TallyArea multiCRTallyArea = Tables.multiCRTallyAreaList[ndx];
                            tsi.scheduler.ScheduleUpdateTallyArea(tsi, ndx + 1, 1, multiCRTallyArea, true, ndx + 1, Tables.multiCRTallyAreaList.Count);
                            for (int i = 0; i < multiCRTallyArea._entryTable.Count; i++)
                            {
                                tsi.scheduler.ScheduleUpdateTallyArea(tsi, ndx + 1, i + 1, multiCRTallyArea, false, ndx + 1, Tables.multiCRTallyAreaList.Count);
                            }
                        }
                        // Name updates run in a separate pass after all areas; one call is queued
                        // per entry with identical arguments, and an area with no entries gets
                        // none.
                        for (int ndx = 0; ndx < Tables.multiCRTallyAreaList.Count; ndx++)
                        {
                            TallyArea multiCRTallyArea = Tables.multiCRTallyAreaList[ndx];
                            for (int i = 0; i < multiCRTallyArea._entryTable.Count; i++)
                            {
                                tsi.scheduler.ScheduleUpdateTallyAreaName(tsi, ndx + 1, multiCRTallyArea, ndx + 1, Tables.multiCRTallyAreaList.Count);
                            }
                        }

                        // update dest config file
                        for (int ndx = 0; ndx < Tables.destList.GetUnfilteredList().Count; ndx++)
                        {
                            Destination dest = Tables.destList.GetUnfilteredList()[ndx];
                            if (dest.ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                // Destinations without a raw expression are skipped, but the total
                                // still counts every destination in the unfiltered list.
                                if (!string.IsNullOrEmpty(dest.RawExpression))
                                {
                                    tsi.scheduler.ScheduleUpdateResourceOutputControl(Tables.destList.GetUnfilteredList()[ndx], ndx + 1, Tables.destList.GetUnfilteredList().Count);
                                }
                            }
                        }


                        // Tracks, per UMD port, whether its screen-device update is already
                        // settled, so a port shared by several UMDs is sent at most once.
                        Hashtable portDeviceToTCPMap = new Hashtable();
                        // Update Port Devices
                        for (int ndx = 0; ndx < PortDeviceList.umdPortDeviceList.Count; ndx++)
                        {
                            PortDevice pd = PortDeviceList.umdPortDeviceList[ndx];
                            StatusDeviceTemplate.StatusDeviceInfo di = (StatusDeviceTemplate.StatusDeviceInfo)(pd.deviceInfo);
                            if (di != null && di.Port != null)
                            {
                                // Starts as true for serial ports and false for TCP/IP ports; a
                                // port sent in this loop is then set to true.
                                portDeviceToTCPMap[pd] = (di.Port.UseTCPIP == false);
                                if (pd.ReadOnly == false || Config.TransmitReadOnlyEntries)
                                {
                                    // Send all devices of port type Future to the TSI, RJ-3627
                                    UpdateTSIScreenDevice(tsi, new object[] {
                                                                                pd, ndx + 1, PortDeviceList.umdPortDeviceList.Count
                                                                            });
                                    portDeviceToTCPMap[pd] = true;
                                }
                            }
                        }

                        // Walks UMDs in step with the grid rows and stops at the first index whose
                        // row is the placeholder row for a new entry.
                        for (int ndx = 0; ndx < Tables.umdDeviceList.Count && !mainFormControl.UMDGridView.Rows[ndx].IsNewRow; ndx++)
                        {
                            UMDDevice sd = Tables.umdDeviceList[ndx];
                            if (sd.ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                if (sd.Port != null)
                                {
                                    StatusDeviceTemplate.StatusDeviceInfo di = (StatusDeviceTemplate.StatusDeviceInfo)(sd.Port.deviceInfo);
                                    if (di != null)
                                    {
                                        // A port already in the map is sent only if its value is
                                        // still false, meaning a TCP/IP port not yet sent; a port
                                        // missing from the map is sent and added.
                                        if (portDeviceToTCPMap.ContainsKey(sd.Port))
                                        {
                                            if ((bool)portDeviceToTCPMap[sd.Port] == false)
                                            {
                                                // TSI job updates the PortDevice,
                                                // don't want to send extra UDX communications on UDX
                                                UpdateTSIScreenDevice(tsi, new object[] {
                                                                                            sd.Port, 1, 1
                                                                                        });
                                                portDeviceToTCPMap[sd.Port] = true;
                                            }
                                        }
                                        else
                                        {
                                            UpdateTSIScreenDevice(tsi, new object[] {
                                                                                    sd.Port, 1, 1
                                                                                });
                                            portDeviceToTCPMap[sd.Port] = true;
                                        }

                                        // Screen devices are sent as display units only if their
                                        // DynamicDisplayID is found in the status device table.
                                        if (di.IsScreenDevice)
                                        {
                                            StatusDeviceTemplate.StatusDeviceInfo di2 = (StatusDeviceTemplate.StatusDeviceInfo)(mainFormControl.sd.GetStatusDeviceTable()[di.DynamicDisplayID]);
                                            if (di2 != null)
                                            {
                                                tsi.scheduler.ScheduleUpdateDisplayUnit(Tables.umdDeviceList[ndx], false, false, ndx + 1, Tables.umdDeviceList.Count);
                                            }
                                        }
                                        else if (di.Port != null)
                                        {
                                            // Send the IP address for a UMD that has a Ros-XP style interface (TCP/IP).
                                            if (di.Port.UseTCPIP)
                                            {
                                                tsi.scheduler.ScheduleUpdateDisplayUnitIP(Tables.umdDeviceList[ndx], false,
                                                                                          new IPAddress(sd.Port.IPAddress1), false, ndx + 1,
                                                                                          Tables.umdDeviceList.Count);
                                            }
                                            else
                                            {
                                                // Send the TSI address for a UMD with a serial port provided.
                                                tsi.scheduler.ScheduleUpdateDisplayUnit(Tables.umdDeviceList[ndx], false, false, ndx + 1,
                                                                                        Tables.umdDeviceList.Count);
                                            }
                                        }

                                        // Control and attribute messages are queued for every UMD
                                        // that passed the port and device info checks, whichever
                                        // branch was taken above.
                                        tsi.scheduler.ScheduleUpdateDisplayUnitControl(Tables.umdDeviceList[ndx],
                                                                                       StatusDeviceControlSelection.NoSelection,
                                                                                       ndx + 1,
                                                                                       Tables.umdDeviceList.Count);
                                        tsi.scheduler.ScheduleUpdateDisplayUnitAttribute(Tables.umdDeviceList[ndx], ndx + 1,
                                                                                         Tables.umdDeviceList.Count);
                                    }
                                }
                            }
                        }


                        // Send the flag telling the TSI to use comment template based UMD text instead of □%ume□ style UMD text.
                        for (int ndx = 0; ndx < Tables.umdDeviceList.Count; ndx++)
                        {
                            if (Tables.umdDeviceList[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateStatusDeviceTextOverride(Tables.umdDeviceList[ndx], ndx + 1, Tables.umdDeviceList.Count);
                            }
                        }


                        // The base port address table is rebuilt here, before any of the sends
                        // below that pass PortDeviceList.basePortAddressTable.
                        PortDeviceList.BuildBasePortAddress();



                        // send General GPI ADDRESSES
                        Dictionary<int, List<PortDevice>> interface_map = new Dictionary<int, List<PortDevice>>();
                        foreach (PortDevice device in PortDeviceList.gpiPortDeviceList)
                        {
                            if (device.TSISystem != null && !string.IsNullOrEmpty(device.TSISystem.InterfaceNumber))
                            {
                                int interface_id = Convert.ToInt32(device.TSISystem.InterfaceNumber) - 1;
                                if (interface_map.ContainsKey(interface_id))
                                {
                                    List<PortDevice> list = interface_map[interface_id];
                                    list.Add(device);
                                    interface_map[interface_id] = list;
                                }
                                else
                                {
                                    List<PortDevice> list = new List<PortDevice>();
                                    list.Add(device);
                                    interface_map.Add(interface_id, list);
                                }
                            }
                        }
                        // One parallel port address message per interface group, carrying all of
                        // that interface's GPI ports.
                        foreach (KeyValuePair<int, List<PortDevice>> kvp in interface_map)
                        {
                            tsi.scheduler.ScheduleUpdateParallelPortAddresses(kvp.Value);
                        }


                        // cache the list of GPI devices
                        Dictionary<int, List<PortDevice>> gpiDevicesPerPhysicalInterface = new Dictionary<int, List<PortDevice>>();
                        foreach (PortDevice device in PortDeviceList.gpiPortDeviceList)
                        {
                            if (device.TSISystem != null && !string.IsNullOrEmpty(device.TSISystem.InterfaceNumber))
                            {
                                int interface_id = Convert.ToInt32(device.TSISystem.InterfaceNumber) - 1;

                                if (gpiDevicesPerPhysicalInterface.ContainsKey(interface_id))
                                {
                                    Utils.WriteDebugOutput19($"{Utils.__FUNCTION__()} {Utils.__LINE__()} Adding to existing list: " +
                                                             $"port {device.Name} for tsi {tsi.Name} interface {interface_id} ");
                                    List<PortDevice> list = gpiDevicesPerPhysicalInterface[interface_id];
                                    list.Add(device);
                                    gpiDevicesPerPhysicalInterface[interface_id] = list;
                                }
                                else
                                {
                                    Utils.WriteDebugOutput19($"{Utils.__FUNCTION__()} {Utils.__LINE__()} Adding to new      list: " +
                                                             $"port {device.Name} for tsi {tsi.Name} interface {interface_id} ");
                                    List<PortDevice> list = new List<PortDevice>();
                                    list.Add(device);
                                    gpiDevicesPerPhysicalInterface.Add(interface_id, list);
                                }
                            }
                        }

                        foreach (KeyValuePair<int, List<PortDevice>> kvp in gpiDevicesPerPhysicalInterface)
                        {
                            tsi.scheduler.ScheduleUpdateGPIODeviceTypes(kvp.Value);
                        }


                        // IHS DEVICES : Send 4212 Interface Parameters
                        for (int ndx = 0; ndx < Tables.interfaceDevice4212List.Count; ndx++)
                        {
                            if (Tables.interfaceDevice4212List[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallel4212Device(Tables.interfaceDevice4212List[ndx], PortDeviceList.basePortAddressTable, ndx + 1, Tables.interfaceDevice4212List.Count);
                            }
                        }
                        // IHS DEVICES : Send VGPI Device Type
                        for (int ndx = 0; ndx < Tables.interfaceDeviceVGPIList.Count; ndx++)
                        {
                            if (Tables.interfaceDeviceVGPIList[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateVirtualGPIDevice(Tables.interfaceDeviceVGPIList[ndx], PortDeviceList.basePortAddressTable, ndx + 1, Tables.interfaceDeviceVGPIList.Count);
                            }
                        }
                        // IHS DEVICES : Send Ember+ Interface Parameters
                        for (int ndx = 0; ndx < Tables.interfaceDeviceEmberPlusList.Count; ndx++)
                        {
                            if (Tables.interfaceDeviceEmberPlusList[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelEmberPlusDevice(Tables.interfaceDeviceEmberPlusList[ndx], PortDeviceList.basePortAddressTable, ndx + 1, Tables.interfaceDeviceEmberPlusList.Count);
                            }
                        }
                        // GV LDK DEVICES : Send GV LDK Interface Parameters
                        for (int ndx = 0; ndx < Tables.interfaceDeviceGrassValleyLDKList.Count; ndx++)
                        {
                            if (Tables.interfaceDeviceGrassValleyLDKList[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelGrassValleyLDKDevice(Tables.interfaceDeviceGrassValleyLDKList[ndx], PortDeviceList.basePortAddressTable, ndx + 1, Tables.interfaceDeviceGrassValleyLDKList.Count);
                            }
                        }
                        // GV Modbus : Send GV Modbus RTU Interface Parameters (raw bytes)
                            for (int ndx = 0; ndx < Tables.interfaceDeviceModbusRtuList.Count; ndx++)
                        {
                            if (Tables.interfaceDeviceModbusRtuList[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelModbusRtuDevice(Tables.interfaceDeviceModbusRtuList[ndx], PortDeviceList.basePortAddressTable, ndx + 1, Tables.interfaceDeviceModbusRtuList.Count);
                            }
                        }
                        // GV Modbus : Send GV Modbus ASCII Interface Parameters (ASCII encoded as raw bytes)
                        for (int ndx = 0; ndx < Tables.interfaceDeviceModbusAsciiList.Count; ndx++)
                        {
                            if (Tables.interfaceDeviceModbusAsciiList[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelModbusAsciiDevice(Tables.interfaceDeviceModbusAsciiList[ndx], PortDeviceList.basePortAddressTable, ndx + 1, Tables.interfaceDeviceModbusAsciiList.Count);
                            }
                        }
                        // IHS DEVICES : Send SMPTE2110 Interface Parameters
                        for (int ndx = 0; ndx < Tables.interfaceDeviceSmpte2110List.Count; ndx++)
                        {
                            if (Tables.interfaceDeviceSmpte2110List[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelSmpte2110Device(Tables.interfaceDeviceSmpte2110List[ndx], PortDeviceList.basePortAddressTable, ndx + 1, Tables.interfaceDeviceSmpte2110List.Count);
                            }
                        }

                        // FUTURE DEVICES : Send Future Interface Parameters
                        for (int ndx = 0; ndx < Tables.interfaceDeviceFutureList.Count; ndx++)
                        {
                            if (Tables.interfaceDeviceFutureList[ndx].ReadOnly == false || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelFutureDevice(Tables.interfaceDeviceFutureList[ndx], PortDeviceList.basePortAddressTable, ndx + 1, Tables.interfaceDeviceFutureList.Count);
                            }
                        }


                        //Send the General GPIO.txt and GPIOControlData files to the TSI
                        for (int ndx = 0; ndx < Tables.gpiOutList.Count; ndx++)
                        {
                            tsi.scheduler.ScheduleUpdateGPIOut(Tables.gpiOutList[ndx], false, PortDeviceList.basePortAddressTable);
                            tsi.scheduler.ScheduleUpdateGPIOutControl(Tables.gpiOutList[ndx], PortDeviceList.basePortAddressTable);
                        }

                        // Each control panel is turned into a temporary destination so its address
                        // can travel as an output control expression.
                        for (int ndx = 0; ndx < Tables.controlPanelList.Count; ndx++)
                        {
                            Destination dest = new Destination();
                            dest.ReadOnly = Tables.controlPanelList[ndx].ControlPanel.Port.ReadOnly;
                            dest.Name = Tables.controlPanelList[ndx].ControlPanel.Port.Name;
                            // The device output is the port name, then "::", then the panel serial
                            // number.
                            dest.DeviceOutput = dest.Name + "::" + Tables.controlPanelList[ndx].ControlPanel.Serial;

                            ControlExpression controlExpression = new ControlExpression();
                            int controlPanelAddress = Convert.ToInt32(Tables.controlPanelList[ndx].ControlPanel.Address);
                            int portGPIBaseAddress = Convert.ToInt32(Tables.controlPanelList[ndx].ControlPanel.Port.GPIBaseAddress);
                            // The expression holds the panel address relative to its port's GPI
                            // base; address 18 on a base of 16 gives "2".
                            int adjustedAddress = controlPanelAddress - portGPIBaseAddress;
                            string address = adjustedAddress.ToString();
                            controlExpression.Name = controlExpression.Description = address;
                            controlExpression.Expression = address;

                            dest.SetControlExpression(controlExpression);
                            dest.UpdateRawExpression();
                            // The position argument of 0 is ignored, and the total is 1; LED and
                            // LED control messages for the panel follow.
                            tsi.scheduler.ScheduleUpdateResourceOutputControl(dest, 0 /* intentionally unused */, 1);
                            tsi.scheduler.ScheduleUpdateRCPLED(Tables.controlPanelList[ndx], false, PortDeviceList.basePortAddressTable);
                            tsi.scheduler.ScheduleUpdateRCPLEDControl(Tables.controlPanelList[ndx], PortDeviceList.basePortAddressTable);
                        }

                        // LCP CONFIG
                        LCPProcess.GenerateLCPConfiguration();
                        for (int ndx = 0; ndx < Tables.lcpConfigurationVariablesList.Count; ndx++)
                        {
                            LCPVariable lcpVariable = Tables.lcpConfigurationVariablesList[ndx];
                            tsi.scheduler.ScheduleUpdateLcpVariable(lcpVariable, ndx + 1, Tables.lcpConfigurationVariablesList.Count);
                        }

                        // A primary TSI closes the upload with the end marker; a backup TSI gets a
                        // backup configuration request in its place.
                        if (!tsi.Backup)
                        {
                            tsi.scheduler.ScheduleEndTSIConfiguration();
                        }
                        else
                        {
                            tsi.scheduler.ScheduleBackupConfiguration(tsi);
                        }

                        // The remote session update is pushed only when sending to Redis and
                        // uploading the tc2 file are both enabled and no TSI restart is pending.
                        if (Config.SendCFGToRedis && Config.UploadTc2FileOnConfigSend && !Session.RequiresTSIRestart)
                        {
                            SendRemoteSessionUpdate(tsi.IPAddress, this);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.WriteException(e);
                    }
                } // if tsi.TSISocket.IsConnected
                else
                {
                    // The waits succeeded but the socket reports not connected or not logged in;
                    // the endpoint and both states are logged.
                    Trace.LogError("Unable to schedule any TSI configuration commands for TSI (" + tsi.TSISocket.ConnectionIPAddress + ":" + tsi.TSISocket.ConnectionPort + ")");
                    Trace.LogError("Reason: IsConnected=" + tsi.TSISocket.IsConnected() + "     Logged in=" + tsi.TSISocket.IsLoggedIn());
                }
            } // if tsi.TSISocket != null
            else
            {
                // Reached when either the socket wrapper or its TCP client is null; no waits and
                // no messages happen.
                Trace.LogError("Unable to send TSI configuration.  TSISocket is null.");
            }
        }
        #endregion
    }
}
