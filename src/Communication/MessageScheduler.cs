using System;
using System.Collections.Generic;
using System.Threading;

namespace TallyConsoleApplication.Communication
{
    /// <summary>
    /// Per-TSI scheduler. The Schedule methods only queue a MessageRequest; the scheduler thread
    /// (MessageSchedulerRun) builds each TSIProtocol message, picks the socket (TSINet for
    /// configuration, keep-alive and clock messages, TSCNet for console registration and the
    /// status/router requests whose replies arrive there) and hands it to the MessageSend thread.
    /// </summary>
    public class MessageScheduler
    {
        public enum MessageCommand
        {
            NONE,
            CONNECT_TSI,
            DISCONNECT_TSI,
            DISCONNECT_TSC,
            REGISTER_ID,
            UNREGISTER_ID,
            REGISTER_CONSOLE,
            UNREGISTER_CONSOLE,
            PING,
            FLUSH,
            WAIT_TO_DISCONNECT,
            START_TSI_CONFIG,
            END_TSI_CONFIG,
            BACKUP_CONFIGURATION,
            GET_STATUS_REQUEST,
            REQUEST_ROUTER_CONFIG_IMPORT,
            QUERY_TSI_DATE,
            QUERY_TSI_TIME,
            SET_TSI_DATE,
            SET_TSI_TIME,
            UPDATE_DIRECT_DISPLAY,
            UPDATE_DISPLAY_UNIT,
            UPDATE_DISPLAY_UNIT_IP,
            UPDATE_DISPLAY_UNIT_ATTRIBUTE,
            UPDATE_DISPLAY_UNIT_CONTROL,
            UPDATE_GLOBAL_EXPRESSION,
            UPDATE_LCP_VARIABLE,
            UPDATE_GPIO_DEVICE_TYPES,
            UPDATE_PARALLEL_PORT_ADDRESSES,
            UPDATE_GPIOUT,
            UPDATE_GPIOUT_CONTROL,
            UPDATE_RCP_LED,
            UPDATE_RCP_LED_CONTROL,
            UPDATE_STATUS_OUTPUT_CONTROL,
            UPDATE_INTERCONNECT,
            UPDATE_PARALLEL_4212_DEVICE,
            UPDATE_PARALLEL_EMBERPLUS_DEVICE,
            UPDATE_PARALLEL_FUTURE_DEVICE,
            UPDATE_PARALLEL_GRASSVALLEY_LDK_DEVICE,
            UPDATE_PARALLEL_MODBUS_ASCII_DEVICE,
            UPDATE_PARALLEL_MODBUS_RTU_DEVICE,
            UPDATE_PARALLEL_SMPTE2110_DEVICE,
            UPDATE_VIRTUAL_GPI_DEVICE,
            UPDATE_PROPERTIES_IO,
            UPDATE_PROPERTIES_ROUTER,
            UPDATE_RESOURCE_DEVICE,
            UPDATE_RESOURCE_ITEM,
            UPDATE_RESOURCE_OUTPUT_CONTROL,
            UPDATE_STATUS_DEVICE_STATIC_VARIABLES,
            UPDATE_STATUS_DEVICE_TEXT_OVERRIDE,
            UPDATE_TALLY_AREA,
            UPDATE_TALLY_AREA_NAME,
            UPDATE_TALLY_DESTINATION,
            UPDATE_TCPIP_DEFINITION
        }

        /// <summary>
        /// Progress carried with a message. When invokeProgressBar is set, MessageSend turns
        /// msgIndex of msgTotal into the upload percentage, so msgTotal must then be non-zero.
        /// </summary>
        public struct MessageProgress
        {
            public bool invokeProgressBar;
            public int msgIndex;
            public int msgTotal;
            public ProgressState state;
        }

        public delegate void DisconnectHandler(object sender, DisconnectEventArgs e);

        /// <summary>
        /// Raised on the scheduler thread when one of the two sockets has dropped and the other
        /// one has been closed as well.
        /// </summary>
        public event DisconnectHandler Disconnect;

        // Selective upload: when allMsgSend is false, configuration updates queued between the
        // start and end markers are only sent for the groups set in selectedMsgLookup.
        public bool allMsgSend = true;
        public Dictionary<frmTallySystem.MsgGroups, bool> selectedMsgLookup;

        private const byte ETX = 3;
        private const int DISCONNECT_WAIT_TIMEOUT = 5000;

        private TSISystem _tsi;
        // The socket pair this scheduler was created for: Connect replaces the TSI's sockets
        // before it stops the old scheduler, which must still shut down its own pair.
        private Network _tsiNet;
        private Network _tscNet;
        private MessageSend _messageSender;
        private TSIProtocol _protocol = new TSIProtocol();
        private List<MessageRequest> _requestQueue = new List<MessageRequest>();
        private object _queueLock = new object();
        private AutoResetEvent _queueEvent = new AutoResetEvent(false);
        private volatile bool _quitFlag;
        private bool _configSession;
        private int _msgSendCounter;
        private int _burstCount;
        private bool _tsiNetPending;
        private bool _tscNetPending;

        public MessageScheduler(TSISystem tsi)
        {
            _tsi = tsi;
            _tsiNet = tsi.TSISocket;
            _tscNet = tsi.TSCSocket;
            _messageSender = new MessageSend(this);
        }

        /// <summary>
        /// Number of messages handed to the sender since this scheduler was created (TX counter).
        /// </summary>
        public int MsgSendCounter
        {
            get { return _msgSendCounter; }
        }

        public TSISystem GetTSISystem()
        {
            return _tsi;
        }

        /// <summary>
        /// The object passed to MessageSchedulerRun; it also gives access to the sender's
        /// progress state. The form argument is accepted for the thread start call and not kept.
        /// </summary>
        public MessageSend.MessageSendInitObject GetInitObject(frmTallySystem ts = null)
        {
            return _messageSender.GetInitObject();
        }

        /// <summary>
        /// Ends the scheduler thread and the send thread after their current pass.
        /// </summary>
        public void Stop()
        {
            _quitFlag = true;
            _messageSender.Stop();
            _queueEvent.Set();
        }

        /// <summary>
        /// Drops every request not yet processed. Messages already handed to the sender stay in
        /// its queue (MessageSend.FlushMessageSendQueue clears those).
        /// </summary>
        public void FlushMessageScheduler()
        {
            lock (_queueLock)
            {
                Trace.TraceEvent("Call to flush message scheduler queue");
                _requestQueue.Clear();
            }
        }

        /// <summary>
        /// Thread body. param is the MessageSendInitObject returned by GetInitObject. Starts the
        /// send thread, then processes queued requests until Stop.
        /// </summary>
        public static void MessageSchedulerRun(object param)
        {
            MessageSend.MessageSendInitObject init = (MessageSend.MessageSendInitObject)param;
            MessageScheduler scheduler = init.messageScheduler;

            // Neither thread may keep the application alive after the main form has closed.
            Thread.CurrentThread.IsBackground = true;
            Thread sendThread = new Thread(new ParameterizedThreadStart(init.messageSender.Start));
            sendThread.IsBackground = true;
            sendThread.Start(init);

            Trace.TraceEvent("MessageScheduler thread running...");
            try
            {
                scheduler.Run();
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
            }
            init.messageSender.Stop();
            scheduler.ShutdownAfterStop();
            Trace.TraceEvent("MessageScheduler thread quitting...");
        }

        #region connection and session control

        public void ScheduleRegisterID()
        {
            Enqueue(MessageCommand.REGISTER_ID, null, null, 0, 0, ProgressState.NONE);
        }

        public void ScheduleUnRegisterID()
        {
            Enqueue(MessageCommand.UNREGISTER_ID, null, null, 0, 0, ProgressState.NONE);
        }

        /// <summary>
        /// Also used as the TSCNet keep-alive.
        /// </summary>
        public void ScheduleRegisterConsole()
        {
            EnqueueKeepAlive(MessageCommand.REGISTER_CONSOLE);
        }

        public void ScheduleUnRegisterConsole()
        {
            Enqueue(MessageCommand.UNREGISTER_CONSOLE, null, null, 0, 0, ProgressState.NONE);
        }

        /// <summary>
        /// TSINet keep-alive.
        /// </summary>
        public void SchedulePing()
        {
            EnqueueKeepAlive(MessageCommand.PING);
        }

        /// <summary>
        /// Queued after the unregister messages: waits until the sender has written them, then
        /// closes both sockets and lets the TSI finish its disconnect.
        /// </summary>
        public void ScheduleWaitToDisconnectNetwork()
        {
            Enqueue(MessageCommand.WAIT_TO_DISCONNECT, null, null, 0, 0, ProgressState.NONE);
        }

        /// <summary>
        /// The TSINet socket has dropped: handled before anything else queued.
        /// </summary>
        public void ScheduleDisconnectTSINetwork()
        {
            EnqueueFirst(MessageCommand.DISCONNECT_TSI);
        }

        /// <summary>
        /// The TSCNet socket has dropped: handled before anything else queued.
        /// </summary>
        public void ScheduleDisconnectTSCNetwork()
        {
            EnqueueFirst(MessageCommand.DISCONNECT_TSC);
        }

        public void ScheduleStartTSIConfiguration()
        {
            Enqueue(MessageCommand.START_TSI_CONFIG, null, null, 0, 0, ProgressState.NONE);
            lock (_queueLock)
            {
                _configSession = true;
            }
        }

        public void ScheduleEndTSIConfiguration()
        {
            lock (_queueLock)
            {
                _configSession = false;
            }
            Enqueue(MessageCommand.END_TSI_CONFIG, null, null, 0, 0, ProgressState.NONE);
        }

        /// <summary>
        /// Ends the configuration upload with a backup of the session to the TSI instead of the
        /// end marker; the backup's finished handler queues the end marker.
        /// </summary>
        public void ScheduleBackupConfiguration(TSISystem tsi)
        {
            lock (_queueLock)
            {
                _configSession = false;
            }
            Enqueue(MessageCommand.BACKUP_CONFIGURATION, tsi, null, 0, 0, ProgressState.NONE);
        }

        #endregion

        #region clock

        public void ScheduleQueryTSIDate()
        {
            Enqueue(MessageCommand.QUERY_TSI_DATE, null, null, 0, 0, ProgressState.NONE);
        }

        public void ScheduleQueryTSITime()
        {
            Enqueue(MessageCommand.QUERY_TSI_TIME, null, null, 0, 0, ProgressState.NONE);
        }

        /// <summary>
        /// Sets the date mode only; the date fields are sent blank.
        /// </summary>
        public void ScheduleSetTSIDate(int mode)
        {
            Enqueue(MessageCommand.SET_TSI_DATE, null, new object[] { mode }, 0, 0, ProgressState.NONE);
        }

        public void ScheduleSetTSIDate(int mode, int year, int month, int day)
        {
            Enqueue(MessageCommand.SET_TSI_DATE, new DateTime(year, month, day), new object[] { mode }, 0, 0, ProgressState.NONE);
        }

        /// <summary>
        /// Sets the time mode and frame rate only; the time fields are sent blank.
        /// </summary>
        public void ScheduleSetTSITime(int mode, int fps)
        {
            Enqueue(MessageCommand.SET_TSI_TIME, null, new object[] { mode, fps }, 0, 0, ProgressState.NONE);
        }

        public void ScheduleSetTSITime(int mode, int hours, int mins, int secs, int frames, int fps)
        {
            Enqueue(MessageCommand.SET_TSI_TIME, null, new object[] { mode, fps, hours, mins, secs, frames }, 0, 0, ProgressState.NONE);
        }

        #endregion

        #region status devices

        public void ScheduleGetStatusRequest(UMDDevice umd)
        {
            Enqueue(MessageCommand.GET_STATUS_REQUEST, umd, null, 0, 0, ProgressState.NONE);
        }

        public void ScheduleUpdateDirectDisplayMessage(UMDDevice umd, object text)
        {
            Enqueue(MessageCommand.UPDATE_DIRECT_DISPLAY, umd, new object[] { text }, 0, 0, ProgressState.NONE);
        }

        public void ScheduleUpdateDisplayUnit(UMDDevice umd, bool removeDevice, bool sendAsScreenDevice, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_DISPLAY_UNIT, umd, new object[] { removeDevice, sendAsScreenDevice }, msgIndex, msgTotal, ProgressState.DISPLAY_UNIT);
        }

        public void ScheduleUpdateDisplayUnitIP(UMDDevice umd, bool removeDevice, IPAddress ip, bool sendAsScreenDevice, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_DISPLAY_UNIT_IP, umd, new object[] { removeDevice, ip, sendAsScreenDevice }, msgIndex, msgTotal, ProgressState.DISPLAY_UNIT);
        }

        public void ScheduleUpdateDisplayUnitAttribute(UMDDevice umd, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_DISPLAY_UNIT_ATTRIBUTE, umd, null, msgIndex, msgTotal, ProgressState.DISPLAY_UNIT);
        }

        public void ScheduleUpdateDisplayUnitControl(UMDDevice umd, StatusDeviceControlSelection statusSelection, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_DISPLAY_UNIT_CONTROL, umd, new object[] { statusSelection }, msgIndex, msgTotal, ProgressState.DISPLAY_UNIT);
        }

        public void ScheduleUpdateStatusDeviceTextOverride(UMDDevice umd, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_STATUS_DEVICE_TEXT_OVERRIDE, umd, null, msgIndex, msgTotal, ProgressState.STATIC_VARS);
        }

        public void ScheduleUpdateStatusDeviceStaticVariables(UMDDevice umd, string variableName, string value, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_STATUS_DEVICE_STATIC_VARIABLES, umd, new object[] { variableName, value }, msgIndex, msgTotal, ProgressState.STATIC_VARS);
        }

        #endregion

        #region variables

        public void ScheduleUpdateGlobalExpression(GlobalExpression variable, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_GLOBAL_EXPRESSION, variable, null, msgIndex, msgTotal, ProgressState.GLOBAL_VARS);
        }

        public void ScheduleUpdateLcpVariable(LCPVariable variable, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_LCP_VARIABLE, variable, null, msgIndex, msgTotal, ProgressState.LCP_VARS);
        }

        #endregion

        #region GPI and parallel devices

        public void ScheduleUpdateGPIODeviceTypes(List<PortDevice> pdList)
        {
            Enqueue(MessageCommand.UPDATE_GPIO_DEVICE_TYPES, pdList, null, 0, 0, ProgressState.GPIO_DEVICE_TYPES);
        }

        public void ScheduleUpdateParallelPortAddresses(List<PortDevice> pdList)
        {
            Enqueue(MessageCommand.UPDATE_PARALLEL_PORT_ADDRESSES, pdList, null, 0, 0, ProgressState.GPIO_DEVICE_TYPES);
        }

        /// <summary>
        /// fnc and line name the caller in the trace.
        /// </summary>
        public void ScheduleUpdateGPIOut(GPIOutput gpiOut, bool removeDevice, PortAddressMapper startPortAddress, string fnc, string line)
        {
            Utils.WriteDebugOutput26(string.Format("{0} {1} caller={2}:{3} ", Utils.__FUNCTION__("ScheduleUpdateGPIOut"), Utils.__LINE__(), fnc, line), true);
            Enqueue(MessageCommand.UPDATE_GPIOUT, gpiOut, new object[] { removeDevice, gpiOut.GPIOutputUnit == null ? null : gpiOut.GPIOutputUnit.InterfaceUnit, startPortAddress }, 0, 0, ProgressState.GPIOUT);
        }

        public void ScheduleUpdateGPIOut(GPIOutput gpiOut, bool removeDevice, PortAddressMapper startPortAddress, string fnc, int line)
        {
            ScheduleUpdateGPIOut(gpiOut, removeDevice, startPortAddress, fnc, line.ToString());
        }

        /// <summary>
        /// Every output of the GPI output unit.
        /// </summary>
        public void ScheduleUpdateGPIOut(GPIOutputUnit unit, bool removeDevice, PortAddressMapper startPortAddress, string fnc, string line)
        {
            Utils.WriteDebugOutput26(string.Format("{0} {1} caller={2}:{3} ", Utils.__FUNCTION__("ScheduleUpdateGPIOut"), Utils.__LINE__(), fnc, line), true);
            foreach (GPIOutput gpiOut in unit.GPIOutput)
            {
                Enqueue(MessageCommand.UPDATE_GPIOUT, gpiOut, new object[] { removeDevice, unit.InterfaceUnit, startPortAddress }, 0, 0, ProgressState.GPIOUT);
            }
        }

        public void ScheduleUpdateGPIOutControl(GPIOutput gpiOut, PortAddressMapper startPortAddress)
        {
            Enqueue(MessageCommand.UPDATE_GPIOUT_CONTROL, gpiOut, new object[] { gpiOut.GPIOutputUnit == null ? null : gpiOut.GPIOutputUnit.InterfaceUnit, startPortAddress }, 0, 0, ProgressState.GPIOUT);
        }

        /// <summary>
        /// The output control of every output of the GPI output unit.
        /// </summary>
        public void ScheduleUpdateGPIOutControl(GPIOutputUnit unit, PortAddressMapper startPortAddress)
        {
            foreach (GPIOutput gpiOut in unit.GPIOutput)
            {
                Enqueue(MessageCommand.UPDATE_GPIOUT_CONTROL, gpiOut, new object[] { unit.InterfaceUnit, startPortAddress }, 0, 0, ProgressState.GPIOUT);
            }
        }

        public void ScheduleUpdateRCPLED(CPanelLED led, bool removeDevice, PortAddressMapper startPortAddress)
        {
            Enqueue(MessageCommand.UPDATE_RCP_LED, led, new object[] { removeDevice, led.ControlPanel == null ? null : led.ControlPanel.ControlPanel, startPortAddress }, 0, 0, ProgressState.RCP);
        }

        /// <summary>
        /// Every LED of the panel.
        /// </summary>
        public void ScheduleUpdateRCPLED(CPanel panel, bool removeDevice, PortAddressMapper startPortAddress)
        {
            foreach (CPanelLED led in panel.PanelLEDs)
            {
                Enqueue(MessageCommand.UPDATE_RCP_LED, led, new object[] { removeDevice, panel.ControlPanel, startPortAddress }, 0, 0, ProgressState.RCP);
            }
        }

        /// <summary>
        /// The output control of every LED of the panel.
        /// </summary>
        public void ScheduleUpdateRCPLEDControl(CPanel panel, PortAddressMapper startPortAddress)
        {
            foreach (CPanelLED led in panel.PanelLEDs)
            {
                Enqueue(MessageCommand.UPDATE_RCP_LED_CONTROL, led, new object[] { panel.ControlPanel, startPortAddress }, 0, 0, ProgressState.RCP);
            }
        }

        public void ScheduleUpdateStatusOutputControl(StatusIndicatorOutputs statusOutput, ParallelInterfaceDevice device, PortAddressMapper startPortAddress)
        {
            Enqueue(MessageCommand.UPDATE_STATUS_OUTPUT_CONTROL, statusOutput, new object[] { device, startPortAddress }, 0, 0, ProgressState.GPIOUT);
        }

        public void ScheduleUpdateParallel4212Device(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PARALLEL_4212_DEVICE, device, new object[] { startPortAddress }, msgIndex, msgTotal, ProgressState.PARALLEL_4212);
        }

        public void ScheduleUpdateParallelEmberPlusDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PARALLEL_EMBERPLUS_DEVICE, device, new object[] { startPortAddress }, msgIndex, msgTotal, ProgressState.PARALLEL_4212);
        }

        public void ScheduleUpdateParallelFutureDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PARALLEL_FUTURE_DEVICE, device, new object[] { startPortAddress }, msgIndex, msgTotal, ProgressState.PARALLEL_4212);
        }

        public void ScheduleUpdateParallelGrassValleyLDKDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PARALLEL_GRASSVALLEY_LDK_DEVICE, device, new object[] { startPortAddress }, msgIndex, msgTotal, ProgressState.PARALLEL_4212);
        }

        public void ScheduleUpdateParallelModbusAsciiDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PARALLEL_MODBUS_ASCII_DEVICE, device, new object[] { startPortAddress }, msgIndex, msgTotal, ProgressState.PARALLEL_4212);
        }

        public void ScheduleUpdateParallelModbusRtuDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PARALLEL_MODBUS_RTU_DEVICE, device, new object[] { startPortAddress }, msgIndex, msgTotal, ProgressState.PARALLEL_4212);
        }

        public void ScheduleUpdateParallelSmpte2110Device(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PARALLEL_SMPTE2110_DEVICE, device, new object[] { startPortAddress }, msgIndex, msgTotal, ProgressState.PARALLEL_4212);
        }

        /// <summary>
        /// deviceIndex (1-based) also selects the device code sent to the TSI.
        /// </summary>
        public void ScheduleUpdateVirtualGPIDevice(ParallelInterfaceDevice device, PortAddressMapper startPortAddress, int deviceIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_VIRTUAL_GPI_DEVICE, device, new object[] { deviceIndex, startPortAddress }, deviceIndex, msgTotal, ProgressState.PARALLEL_4212);
        }

        #endregion

        #region resources, signals and tally

        public void ScheduleUpdateResourceDevice(PortDevice portDevice, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_RESOURCE_DEVICE, portDevice, null, msgIndex, msgTotal, ProgressState.RESOURCE_DEVICE);
        }

        public void ScheduleRequestRouterConfigImport(PortDevice portDevice, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.REQUEST_ROUTER_CONFIG_IMPORT, portDevice, null, msgIndex, msgTotal, ProgressState.RESOURCE_DEVICE);
        }

        /// <summary>
        /// Router properties message, version 2 (no sizes, levels or configuration source).
        /// </summary>
        public void ScheduleUpdatePropertiesRouter2(PortDevice routerPort, bool delete, bool enableS, bool enableL,
                                                    bool createsAllInputs, bool createsAllOutputs, bool nonVolatileXpt, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PROPERTIES_ROUTER, routerPort,
                    new object[] { delete, enableS, enableL, false, createsAllInputs, createsAllOutputs, nonVolatileXpt, false, "0", "0", "" },
                    msgIndex, msgTotal, ProgressState.RESOURCE_DEVICE);
        }

        /// <summary>
        /// Router properties message for firmware that supports a router as configuration source.
        /// </summary>
        public void ScheduleUpdatePropertiesRouter3(PortDevice routerPort, bool delete, bool enableS, bool enableL, bool enableC,
                                                    bool createsAllInputs, bool createsAllOutputs, bool nonVolatileXpt,
                                                    string routerInputSize, string routerOutputSize, string levels, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PROPERTIES_ROUTER, routerPort,
                    new object[] { delete, enableS, enableL, enableC, createsAllInputs, createsAllOutputs, nonVolatileXpt, true, routerInputSize, routerOutputSize, levels },
                    msgIndex, msgTotal, ProgressState.RESOURCE_DEVICE);
        }

        /// <summary>
        /// Source (SN) or destination (DN) name. fnc and line name the caller in the trace.
        /// </summary>
        public void ScheduleUpdateResourceItem(ResourceItemType ioType, ResourceItemIO item, string deviceName, string level,
                                               int msgIndex, int msgTotal, string fnc, string line)
        {
            Utils.WriteDebugOutput26(string.Format("{0} {1} caller={2}:{3} ", Utils.__FUNCTION__("ScheduleUpdateResourceItem"), Utils.__LINE__(), fnc, line), true);
            Enqueue(MessageCommand.UPDATE_RESOURCE_ITEM, item, new object[] { ioType, deviceName, level }, msgIndex, msgTotal, ProgressState.RESOURCE_ITEM_NAME);
        }

        public void ScheduleUpdatePropertiesIO(ResourceItemType ioType, ResourceItemIO item, string deviceName, string level, bool delete,
                                               int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_PROPERTIES_IO, item, new object[] { ioType, deviceName, level, delete }, msgIndex, msgTotal, ProgressState.RESOURCE_ITEM_NAME);
        }

        public void ScheduleUpdateResourceOutputControl(Destination dest, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_RESOURCE_OUTPUT_CONTROL, dest, null, msgIndex, msgTotal, ProgressState.RESOURCE_OUTPUT_CONTROL);
        }

        /// <summary>
        /// The interconnect's signal messages; createInterconnect only marks a new entry in the
        /// trace, the messages are the same.
        /// </summary>
        public void ScheduleUpdateInterconnect(Interconnect signal, bool createInterconnect, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_INTERCONNECT, signal, new object[] { createInterconnect }, msgIndex, msgTotal, ProgressState.INTERCONNECT);
        }

        /// <summary>
        /// A null destination clears the signal named signalName.
        /// </summary>
        public void ScheduleUpdateTallyDestination(Destination dest, string signalName, TallyTypeIndex tallyTypeIndex)
        {
            Enqueue(MessageCommand.UPDATE_TALLY_DESTINATION, dest, new object[] { signalName, tallyTypeIndex }, 0, 0, ProgressState.MAPPING);
        }

        public void ScheduleUpdateTallyArea(TSISystem tsiSystem, int tallyAreaIdx, int tallyTypeIdx, TallyArea tallyArea, bool clearFlag)
        {
            ScheduleUpdateTallyArea(tsiSystem, tallyAreaIdx, tallyTypeIdx, tallyArea, clearFlag, 0, 0);
        }

        public void ScheduleUpdateTallyArea(TSISystem tsiSystem, int tallyAreaIdx, int tallyTypeIdx, TallyArea tallyArea, bool clearFlag,
                                            int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_TALLY_AREA, tallyArea, new object[] { tsiSystem, tallyAreaIdx, tallyTypeIdx, clearFlag }, msgIndex, msgTotal, ProgressState.TALLY_AREAS);
        }

        public void ScheduleUpdateTallyAreaName(TSISystem tsiSystem, int tallyAreaIdx, TallyArea tallyArea, int msgIndex, int msgTotal)
        {
            Enqueue(MessageCommand.UPDATE_TALLY_AREA_NAME, tallyArea, new object[] { tsiSystem, tallyAreaIdx }, msgIndex, msgTotal, ProgressState.TALLY_AREA_NAMES);
        }

        /// <summary>
        /// TSI IP definition (clustering): the interface's address changes from currentIP to newIP.
        /// </summary>
        public void ScheduleUpdateTCPIPDefinition(int interfaceNumber, IPAddress currentIP, IPAddress newIP)
        {
            Enqueue(MessageCommand.UPDATE_TCPIP_DEFINITION, null, new object[] { interfaceNumber, currentIP, newIP }, 0, 0, ProgressState.NONE);
        }

        #endregion

        #region queue

        private void Enqueue(MessageCommand cmd, object data, object[] parameters, int msgIndex, int msgTotal, ProgressState state)
        {
            MessageRequest request = new MessageRequest();
            request.cmd = cmd;
            request.waitForResponse = false;
            request.msgData = data;
            request.msgParameters = parameters;
            request.msgProgress.invokeProgressBar = (msgTotal > 0);
            request.msgProgress.msgIndex = msgIndex;
            request.msgProgress.msgTotal = msgTotal;
            request.msgProgress.state = state;

            lock (_queueLock)
            {
                if (!IsSelected(cmd))
                {
                    return;
                }
                _requestQueue.Add(request);
            }
            _queueEvent.Set();
        }

        /// <summary>
        /// Keep-alives go ahead of a long upload queue, and one waiting is enough.
        /// </summary>
        private void EnqueueKeepAlive(MessageCommand cmd)
        {
            lock (_queueLock)
            {
                if (_requestQueue.Exists(r => r.cmd == cmd))
                {
                    return;
                }
            }
            EnqueueFirst(cmd);
        }

        private void EnqueueFirst(MessageCommand cmd)
        {
            MessageRequest request = new MessageRequest();
            request.cmd = cmd;
            lock (_queueLock)
            {
                _requestQueue.Insert(0, request);
            }
            _queueEvent.Set();
        }

        /// <summary>
        /// Selective upload filter, applied while a configuration upload is open (between the
        /// start and end markers). Called inside _queueLock.
        /// </summary>
        private bool IsSelected(MessageCommand cmd)
        {
            if (!_configSession || allMsgSend || selectedMsgLookup == null)
            {
                return true;
            }
            frmTallySystem.MsgGroups group;
            if (!GetMessageGroup(cmd, out group))
            {
                return true;
            }
            bool selected;
            return selectedMsgLookup.TryGetValue(group, out selected) && selected;
        }

        private static bool GetMessageGroup(MessageCommand cmd, out frmTallySystem.MsgGroups group)
        {
            switch (cmd)
            {
                case MessageCommand.UPDATE_TALLY_DESTINATION:
                case MessageCommand.UPDATE_RESOURCE_OUTPUT_CONTROL:
                    group = frmTallySystem.MsgGroups.DESTINATION_DEFINTIONS;
                    return true;
                case MessageCommand.UPDATE_PROPERTIES_IO:
                    group = frmTallySystem.MsgGroups.SOURCE_DEFINITIONS;
                    return true;
                case MessageCommand.UPDATE_GPIOUT:
                case MessageCommand.UPDATE_RCP_LED:
                    group = frmTallySystem.MsgGroups.GPI_OUTPUTS;
                    return true;
                case MessageCommand.UPDATE_DISPLAY_UNIT:
                case MessageCommand.UPDATE_DISPLAY_UNIT_IP:
                case MessageCommand.UPDATE_DISPLAY_UNIT_ATTRIBUTE:
                    group = frmTallySystem.MsgGroups.UMDS;
                    return true;
                case MessageCommand.UPDATE_TALLY_AREA:
                case MessageCommand.UPDATE_TALLY_AREA_NAME:
                    group = frmTallySystem.MsgGroups.TALLY_AREA;
                    return true;
                case MessageCommand.UPDATE_GLOBAL_EXPRESSION:
                case MessageCommand.UPDATE_LCP_VARIABLE:
                    group = frmTallySystem.MsgGroups.VARIABLES_SUBROUTINES;
                    return true;
                case MessageCommand.UPDATE_RESOURCE_DEVICE:
                case MessageCommand.UPDATE_PROPERTIES_ROUTER:
                case MessageCommand.UPDATE_GPIO_DEVICE_TYPES:
                case MessageCommand.UPDATE_PARALLEL_PORT_ADDRESSES:
                case MessageCommand.UPDATE_PARALLEL_4212_DEVICE:
                case MessageCommand.UPDATE_PARALLEL_EMBERPLUS_DEVICE:
                case MessageCommand.UPDATE_PARALLEL_FUTURE_DEVICE:
                case MessageCommand.UPDATE_PARALLEL_GRASSVALLEY_LDK_DEVICE:
                case MessageCommand.UPDATE_PARALLEL_MODBUS_ASCII_DEVICE:
                case MessageCommand.UPDATE_PARALLEL_MODBUS_RTU_DEVICE:
                case MessageCommand.UPDATE_PARALLEL_SMPTE2110_DEVICE:
                case MessageCommand.UPDATE_VIRTUAL_GPI_DEVICE:
                    group = frmTallySystem.MsgGroups.DEVICE_DEFINITIONS;
                    return true;
                case MessageCommand.UPDATE_RESOURCE_ITEM:
                    group = frmTallySystem.MsgGroups.INPUT_OUTPUT_NAMES;
                    return true;
                case MessageCommand.UPDATE_STATUS_DEVICE_TEXT_OVERRIDE:
                case MessageCommand.UPDATE_STATUS_DEVICE_STATIC_VARIABLES:
                    group = frmTallySystem.MsgGroups.TEXT_OVERRIDES;
                    return true;
                case MessageCommand.UPDATE_INTERCONNECT:
                    group = frmTallySystem.MsgGroups.SIGNAL_INTERCONNECT;
                    return true;
                case MessageCommand.UPDATE_GPIOUT_CONTROL:
                case MessageCommand.UPDATE_RCP_LED_CONTROL:
                case MessageCommand.UPDATE_STATUS_OUTPUT_CONTROL:
                case MessageCommand.UPDATE_DISPLAY_UNIT_CONTROL:
                    group = frmTallySystem.MsgGroups.OUTPUT_CONTROLS;
                    return true;
                default:
                    group = frmTallySystem.MsgGroups.DESTINATION_DEFINTIONS;
                    return false;
            }
        }

        #endregion

        #region scheduler thread

        private void Run()
        {
            while (!_quitFlag)
            {
                MessageRequest request = null;
                lock (_queueLock)
                {
                    if (_requestQueue.Count > 0)
                    {
                        request = _requestQueue[0];
                        _requestQueue.RemoveAt(0);
                    }
                }

                if (request == null)
                {
                    // Queue drained: push out what the sockets still hold in their send buffers.
                    FlushPending();
                    _burstCount = 0;
                    _queueEvent.WaitOne(100);
                    continue;
                }

                try
                {
                    ProcessRequest(request);
                }
                catch (Exception e)
                {
                    Trace.WriteException(e);
                }
            }
        }

        private void ProcessRequest(MessageRequest request)
        {
            Network tsiNet = _tsiNet;
            Network tscNet = _tscNet;
            object[] p = request.msgParameters;

            switch (request.cmd)
            {
                case MessageCommand.REGISTER_ID:
                    Send(tsiNet, request, _protocol.RegisterID(tsiNet == null ? 0 : tsiNet.sessionID));
                    break;
                case MessageCommand.UNREGISTER_ID:
                    Send(tsiNet, request, _protocol.UnRegisterID(tsiNet == null ? 0 : tsiNet.sessionID));
                    break;
                case MessageCommand.REGISTER_CONSOLE:
                    Send(tscNet, request, _protocol.RegisterConsole());
                    break;
                case MessageCommand.UNREGISTER_CONSOLE:
                    Send(tscNet, request, _protocol.UnRegisterConsole());
                    break;
                case MessageCommand.PING:
                    Send(tsiNet, request, _protocol.Ping());
                    break;

                case MessageCommand.DISCONNECT_TSI:
                    // TSINet has dropped; TSCNet goes too, since the TSI cannot be used half way.
                    CloseConnection(tscNet);
                    break;
                case MessageCommand.DISCONNECT_TSC:
                    CloseConnection(tsiNet);
                    break;
                case MessageCommand.WAIT_TO_DISCONNECT:
                    WaitToDisconnect(tsiNet, tscNet);
                    break;

                case MessageCommand.START_TSI_CONFIG:
                    FlushPending();
                    // The start marker carries one mode character: 1 for a full upload, 0 for a
                    // selective one.
                    HandOver(tsiNet, request, _protocol.StartUpload("ZCFG:START" + (allMsgSend ? "1" : "0")));
                    break;
                case MessageCommand.END_TSI_CONFIG:
                    FlushPending();
                    HandOver(tsiNet, request, _protocol.StopUpload("ZCFG:END"));
                    break;
                case MessageCommand.BACKUP_CONFIGURATION:
                    FlushPending();
                    HandOver(tsiNet, request, new byte[0]);
                    break;

                case MessageCommand.QUERY_TSI_DATE:
                    Send(tsiNet, request, _protocol.QueryTSIDate());
                    break;
                case MessageCommand.QUERY_TSI_TIME:
                    Send(tsiNet, request, _protocol.QueryTSITime());
                    break;
                case MessageCommand.SET_TSI_DATE:
                    if (request.msgData == null)
                        Send(tsiNet, request, _protocol.SetTSIDate((int)p[0]));
                    else
                        Send(tsiNet, request, _protocol.SetTSIDate((int)p[0], (DateTime)request.msgData));
                    break;
                case MessageCommand.SET_TSI_TIME:
                    if (p.Length == 2)
                        Send(tsiNet, request, _protocol.SetTSITime((int)p[0], (int)p[1]));
                    else
                        Send(tsiNet, request, _protocol.SetTSITime((int)p[0], (int)p[2], (int)p[3], (int)p[4], (int)p[5], (int)p[1]));
                    break;

                case MessageCommand.GET_STATUS_REQUEST:
                    // The status replies (SR) come back on TSCNet.
                    Send(tscNet, request, _protocol.GetStatusRequest((UMDDevice)request.msgData));
                    break;
                case MessageCommand.REQUEST_ROUTER_CONFIG_IMPORT:
                    // The router IO names (ZRCFG reply) come back on TSCNet.
                    Send(tscNet, request, _protocol.RequestRouterConfigImport((PortDevice)request.msgData));
                    break;
                case MessageCommand.UPDATE_DIRECT_DISPLAY:
                    Send(tsiNet, request, _protocol.UpdateDirectDisplay((UMDDevice)request.msgData, p[0]));
                    break;
                case MessageCommand.UPDATE_DISPLAY_UNIT:
                    Send(tsiNet, request, _protocol.UpdateDisplayUnit((UMDDevice)request.msgData, (bool)p[0], (bool)p[1]));
                    break;
                case MessageCommand.UPDATE_DISPLAY_UNIT_IP:
                    Send(tsiNet, request, _protocol.UpdateDisplayUnitIP((UMDDevice)request.msgData, (bool)p[0], (IPAddress)p[1], (bool)p[2]));
                    break;
                case MessageCommand.UPDATE_DISPLAY_UNIT_ATTRIBUTE:
                    Send(tsiNet, request, _protocol.UpdateDisplayUnitDeviceAttribute((UMDDevice)request.msgData));
                    break;
                case MessageCommand.UPDATE_DISPLAY_UNIT_CONTROL:
                    Send(tsiNet, request, _protocol.UpdateDisplayUnitDeviceControl((UMDDevice)request.msgData, (StatusDeviceControlSelection)p[0]));
                    break;
                case MessageCommand.UPDATE_STATUS_DEVICE_TEXT_OVERRIDE:
                    Send(tsiNet, request, _protocol.UpdateStatusDeviceOverride((UMDDevice)request.msgData));
                    break;
                case MessageCommand.UPDATE_STATUS_DEVICE_STATIC_VARIABLES:
                    Send(tsiNet, request, _protocol.UpdateStatusDeviceStaticVariable((UMDDevice)request.msgData, (string)p[0], (string)p[1]));
                    break;

                case MessageCommand.UPDATE_GLOBAL_EXPRESSION:
                    Send(tsiNet, request, _protocol.UpdateGlobalExpressions((GlobalExpression)request.msgData));
                    break;
                case MessageCommand.UPDATE_LCP_VARIABLE:
                    Send(tsiNet, request, _protocol.UpdateLcpVariables((LCPVariable)request.msgData));
                    break;

                case MessageCommand.UPDATE_GPIO_DEVICE_TYPES:
                    Send(tsiNet, request, _protocol.UpdateParallelPortDeviceType((List<PortDevice>)request.msgData));
                    break;
                case MessageCommand.UPDATE_PARALLEL_PORT_ADDRESSES:
                    Send(tsiNet, request, _protocol.UpdateParallelPortBaseAddress((List<PortDevice>)request.msgData));
                    break;
                case MessageCommand.UPDATE_GPIOUT:
                case MessageCommand.UPDATE_RCP_LED:
                    Send(tsiNet, request, _protocol.UpdateGPIOutput((StatusIndicatorOutputs)request.msgData, (bool)p[0], (ParallelInterfaceDevice)p[1], (PortAddressMapper)p[2]));
                    break;
                case MessageCommand.UPDATE_GPIOUT_CONTROL:
                case MessageCommand.UPDATE_RCP_LED_CONTROL:
                case MessageCommand.UPDATE_STATUS_OUTPUT_CONTROL:
                    Send(tsiNet, request, _protocol.UpdateGPIOutputControl((StatusIndicatorOutputs)request.msgData, (ParallelInterfaceDevice)p[0], (PortAddressMapper)p[1]));
                    break;
                case MessageCommand.UPDATE_PARALLEL_4212_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateParallel4212Device((ParallelInterfaceDevice)request.msgData, (PortAddressMapper)p[0]));
                    break;
                case MessageCommand.UPDATE_PARALLEL_EMBERPLUS_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateParallelEmberPlusDevice((ParallelInterfaceDevice)request.msgData, (PortAddressMapper)p[0]));
                    break;
                case MessageCommand.UPDATE_PARALLEL_FUTURE_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateParallelFutureDevice((ParallelInterfaceDevice)request.msgData, (PortAddressMapper)p[0]));
                    break;
                case MessageCommand.UPDATE_PARALLEL_GRASSVALLEY_LDK_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateParallelGrassValleyLDKDevice((ParallelInterfaceDevice)request.msgData, (PortAddressMapper)p[0]));
                    break;
                case MessageCommand.UPDATE_PARALLEL_MODBUS_ASCII_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateParallelModbusAsciiDevice((ParallelInterfaceDevice)request.msgData, (PortAddressMapper)p[0]));
                    break;
                case MessageCommand.UPDATE_PARALLEL_MODBUS_RTU_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateParallelModbusRtuDevice((ParallelInterfaceDevice)request.msgData, (PortAddressMapper)p[0]));
                    break;
                case MessageCommand.UPDATE_PARALLEL_SMPTE2110_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateParallelSmpte2110Device((ParallelInterfaceDevice)request.msgData, (PortAddressMapper)p[0]));
                    break;
                case MessageCommand.UPDATE_VIRTUAL_GPI_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateVirtualGPIDevice((ParallelInterfaceDevice)request.msgData, (int)p[0], (PortAddressMapper)p[1]));
                    break;

                case MessageCommand.UPDATE_RESOURCE_DEVICE:
                    Send(tsiNet, request, _protocol.UpdateResourceDevice((PortDevice)request.msgData));
                    break;
                case MessageCommand.UPDATE_PROPERTIES_ROUTER:
                    Send(tsiNet, request, _protocol.UpdatePropertiesRouter((PortDevice)request.msgData, (bool)p[0], (bool)p[1], (bool)p[2], (bool)p[3],
                                                                            (bool)p[4], (bool)p[5], (bool)p[6], (bool)p[7], (string)p[8], (string)p[9], (string)p[10]));
                    break;
                case MessageCommand.UPDATE_RESOURCE_ITEM:
                    Send(tsiNet, request, _protocol.UpdateResourceItemName((ResourceItemIO)request.msgData, (ResourceItemType)p[0], (string)p[1], (string)p[2]));
                    break;
                case MessageCommand.UPDATE_PROPERTIES_IO:
                    Send(tsiNet, request, _protocol.UpdatePropertiesIO((ResourceItemIO)request.msgData, (ResourceItemType)p[0], (string)p[1], (string)p[2], (bool)p[3]));
                    break;
                case MessageCommand.UPDATE_RESOURCE_OUTPUT_CONTROL:
                    Send(tsiNet, request, _protocol.UpdateResourceOutputControl((Destination)request.msgData));
                    break;
                case MessageCommand.UPDATE_INTERCONNECT:
                    foreach (byte[] message in _protocol.UpdateInterconnect((Interconnect)request.msgData))
                    {
                        Send(tsiNet, request, message);
                    }
                    break;
                case MessageCommand.UPDATE_TALLY_DESTINATION:
                    Send(tsiNet, request, _protocol.UpdateTallyDestination((Destination)request.msgData, (string)p[0], (TallyTypeIndex)p[1]));
                    break;
                case MessageCommand.UPDATE_TALLY_AREA:
                    Send(tsiNet, request, _protocol.UpdateTallyArea((TSISystem)p[0], (int)p[1], (int)p[2], (TallyArea)request.msgData, (bool)p[3]));
                    break;
                case MessageCommand.UPDATE_TALLY_AREA_NAME:
                    Send(tsiNet, request, _protocol.UpdateTallyAreaName((TSISystem)p[0], (int)p[1], (TallyArea)request.msgData));
                    break;
                case MessageCommand.UPDATE_TCPIP_DEFINITION:
                    Send(tsiNet, request, _protocol.UpdateTCPIP((int)p[0], (IPAddress)p[1], (IPAddress)p[2]));
                    break;

                default:
                    Trace.LogError("MessageScheduler: unhandled request " + request.cmd.ToString());
                    break;
            }
        }

        /// <summary>
        /// Hands one built message to the sender. Only complete messages (ending with ETX) go on
        /// the wire: a builder that skipped its entry (read-only, missing port) returns an empty or
        /// unterminated buffer, which would merge with the next message.
        /// </summary>
        private void Send(Network connection, MessageRequest request, byte[] message)
        {
            if (message == null || message.Length == 0 || message[message.Length - 1] != ETX)
            {
                if (message != null && message.Length > 0)
                {
                    Trace.LogError("MessageScheduler: incomplete " + request.cmd.ToString() + " message not sent");
                }
                return;
            }

            HandOver(connection, request, message);

            // Throttle configuration uploads: after SchedulerBurst messages wait SchedulerDelay ms.
            if (request.msgProgress.invokeProgressBar && Config.SchedulerBurst > 0 && Config.SchedulerDelay > 0)
            {
                if (++_burstCount >= Config.SchedulerBurst)
                {
                    _burstCount = 0;
                    FlushPending();
                    Thread.Sleep(Config.SchedulerDelay);
                }
            }
        }

        private void HandOver(Network connection, MessageRequest request, byte[] message)
        {
            _messageSender.SendMessage(connection, request.cmd, message, request.msgProgress, request.waitForResponse);
            if (message != null && message.Length > 0)
            {
                _msgSendCounter++;
            }
            if (connection != null)
            {
                if (connection == _tsiNet)
                    _tsiNetPending = true;
                else if (connection == _tscNet)
                    _tscNetPending = true;
            }
        }

        /// <summary>
        /// Network.Send collects messages until 1000 bytes are pending; an empty message makes
        /// the send thread flush the socket, so queued traffic does not wait for more.
        /// </summary>
        private void FlushPending()
        {
            MessageProgress noProgress = new MessageProgress();
            if (_tsiNetPending && _tsiNet != null)
            {
                _messageSender.SendMessage(_tsiNet, MessageCommand.FLUSH, new byte[0], noProgress, false);
            }
            if (_tscNetPending && _tscNet != null)
            {
                _messageSender.SendMessage(_tscNet, MessageCommand.FLUSH, new byte[0], noProgress, false);
            }
            _tsiNetPending = false;
            _tscNetPending = false;
        }

        /// <summary>
        /// One socket has dropped: drop what is still queued, close the other socket and report
        /// the disconnect.
        /// </summary>
        private void CloseConnection(Network remaining)
        {
            FlushMessageScheduler();
            _messageSender.FlushMessageSendQueue();
            _tsiNetPending = _tscNetPending = false;
            if (remaining != null && remaining.IsConnected())
            {
                remaining.Disconnect();
            }
            OnDisconnect(new DisconnectEventArgs());
            FlushMessageScheduler();
        }

        /// <summary>
        /// Requested disconnect: lets the sender write the unregister messages queued before this
        /// request (up to 5 s), closes both sockets, then waits for the TSI side to finish.
        /// </summary>
        private void WaitToDisconnect(Network tsiNet, Network tscNet)
        {
            FlushPending();
            DateTime limit = DateTime.Now.AddMilliseconds(DISCONNECT_WAIT_TIMEOUT);
            while (DateTime.Now < limit)
            {
                int pending;
                lock (_messageSender.lockQueue)
                {
                    pending = _messageSender.sendQueue.Count;
                }
                if (pending == 0)
                    break;
                Thread.Sleep(10);
            }
            // The send thread may still be writing the last message it took from its queue.
            Thread.Sleep(50);

            if (tsiNet != null)
                tsiNet.Disconnect();
            if (tscNet != null)
                tscNet.Disconnect();
            // A TSI that has been reconnected meanwhile keeps its new sockets and scheduler.
            if (_tsi.scheduler == this && _tsi.TSISocket == _tsiNet)
                _tsi.WaitForDisconnect();
            else
                Stop();
        }

        /// <summary>
        /// Stop can overtake a requested disconnect (Connect queues the disconnect and stops the
        /// old scheduler at once): the unregister messages still queued are then written directly
        /// and this scheduler's sockets closed.
        /// </summary>
        private void ShutdownAfterStop()
        {
            List<MessageRequest> remaining;
            lock (_queueLock)
            {
                remaining = new List<MessageRequest>(_requestQueue);
                _requestQueue.Clear();
            }
            if (!remaining.Exists(r => r.cmd == MessageCommand.WAIT_TO_DISCONNECT))
                return;

            try
            {
                foreach (MessageRequest request in remaining)
                {
                    if (request.cmd == MessageCommand.UNREGISTER_ID && _tsiNet != null && _tsiNet.IsConnected())
                        _tsiNet.SendImmediate(_protocol.UnRegisterID(_tsiNet.sessionID));
                    else if (request.cmd == MessageCommand.UNREGISTER_CONSOLE && _tscNet != null && _tscNet.IsConnected())
                        _tscNet.SendImmediate(_protocol.UnRegisterConsole());
                }
                if (_tsiNet != null)
                    _tsiNet.Disconnect();
                if (_tscNet != null)
                    _tscNet.Disconnect();
            }
            catch (Exception e)
            {
                Trace.WriteException(e);
            }
        }

        protected virtual void OnDisconnect(DisconnectEventArgs e)
        {
            if (Disconnect != null)
                Disconnect(this, e);
        }

        #endregion
    }
}
