/*
 * Queues a complete configuration upload to one TSI on its scheduler, but only after its socket
 * has connected within four seconds and its login registration has been signalled within
 * Config.LoginTimeout. The upload starts with ScheduleStartTSIConfiguration and ends with either
 * ScheduleEndTSIConfiguration or ScheduleBackupConfiguration. In between, it walks the shared
 * Tables and PortDeviceList collections in a fixed order: global expressions, comm formats,
 * resource devices and router properties, router inputs and outputs, redirects, interconnects,
 * tally areas, destinations, display units, GPI addresses and device types, interface devices, GPI
 * outputs, control panels and LCP variables. Most schedule calls carry a one-based index and a
 * total, and most entries flagged ReadOnly are skipped unless Config.TransmitReadOnlyEntries is
 * set. Timeouts are reported through the init object's progressState, and any exception during
 * scheduling is traced and ends the method before the closing call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections;
using System.Windows.Forms;

using System.Net;
using System.Net.Sockets;
using System.Xml.Xsl;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Media;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        // send tally system interface configuration
        private void SendTSIConfigurationTask(TSISystem tsi)
        {
            Trace.TraceEvent("TSI (" + tsi.Name + "): SendTSIConfiguration task started");
            Utils.WriteDebugOutput25(String.Format("{0} {1} schedDelay={2} {3} ", Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__(), Config.SchedulerBurst, Config.SchedulerDelay));
            Utils.WriteDebugOutput19(String.Format("{0} {1} TSI={2}", Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__(), tsi.Name));
            // A null socket or a null TCPClient skips everything and only logs an error in the
            // final else branch. This method never opens the connection itself; it only waits on
            // the socket's existing async result.
            if (tsi.TSISocket != null && tsi.TSISocket.TCPClient != null)
            {
                Trace.TraceEvent("Start time waiting for TSI socket connection: " + DateTime.Now.ToString("hh:mm:ss.fffffff"));
                // Blocks the calling thread for up to 4000 ms on the connect wait handle.
                if (!tsi.TSISocket.GetAsyncResult().AsyncWaitHandle.WaitOne(4000, false)) // wait for connection success for max of 4 seconds
                {
                    // On a connect timeout, the init object's message sender is marked
                    // CONNECT_TIMEOUT and nothing is scheduled, so progressState records why the
                    // upload did not start.
                    tsi.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.CONNECT_TIMEOUT;
                    return;
                }

                // wait for login registration
                Trace.TraceEvent("Start time waiting for TSI login registration: " + DateTime.Now.ToString("hh:mm:ss.fffffff"));
                // This second gate waits on the socket's ZZREG event for Config.LoginTimeout. It
                // only runs after the connect wait has succeeded.
                if (!tsi.TSISocket.GetZZREGManualResetEvent().WaitOne(Config.LoginTimeout, false))
                {
                    Trace.TraceEvent("TSI login registration timeout at time: " + DateTime.Now.ToString("hh:mm:ss.fffffff"));
                    // A registration timeout is reported as CONNECT_REGISTER_TIMEOUT, which keeps
                    // it distinct from the connect timeout above.
                    tsi.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.CONNECT_REGISTER_TIMEOUT;
                    return;
                }
                Trace.TraceEvent("Done waiting for TSI login registration.");


                // The waits only show that the events were signalled, so the current connection
                // and login states are checked again here. If either check fails, the else branch
                // logs both states and returns without scheduling anything.
                if (tsi.TSISocket.IsConnected() && tsi.TSISocket.IsLoggedIn())
                {
                    try
                    {
                        // Copies the form's isFullTSIUpldate flag and SelectiveUpdateLookup into
                        // the init object's message scheduler before any message is queued, so
                        // every message scheduled below sees these settings.
                        tsi.scheduler.GetInitObject(null).messageScheduler.allMsgSend = isFullTSIUpldate;
                        tsi.scheduler.GetInitObject(null).messageScheduler.selectedMsgLookup = SelectiveUpdateLookup;

                        // Opens the configuration sequence. Every later Schedule call on
                        // tsi.scheduler in this method falls between this call and the closing
                        // call that tsi.Backup selects at the end.
                        tsi.scheduler.ScheduleStartTSIConfiguration();
                        // _DA_DEVICE_NAME and _DA_PORT_NAME are sent first, both with the fixed
                        // expression *_DA and each as entry 1 of 1.
                        GlobalExpression deviceNameExpression = new GlobalExpression();
                        deviceNameExpression.Name = "_DA_DEVICE_NAME";
                        deviceNameExpression.Expression = "*_DA";
                        tsi.scheduler.ScheduleUpdateGlobalExpression(deviceNameExpression, 1, 1);
                        GlobalExpression portNameExpression = new GlobalExpression();
                        portNameExpression.Name = "_DA_PORT_NAME";
                        portNameExpression.Expression = "*_DA";
                        tsi.scheduler.ScheduleUpdateGlobalExpression(portNameExpression, 1, 1);
                        // update global expressions built from device table variables
                        List<GlobalExpression> deviceGlobalExpList = new List<GlobalExpression>();
                        // The router/switch list is enumerated directly here, while later loops
                        // use GetUnfilteredList(). Null entries and entries without resource
                        // device info are skipped.
                        foreach (TopologyObject routeswitch in Tables.switcherRouterDeviceList)
                        {
                            if (routeswitch != null)
                            {
                                ResourceDeviceTemplate.ResourceDeviceInfo rdi = routeswitch.GetResourceDeviceInfo();
                                if (rdi != null)
                                {
                                    if (rdi.Port != null)
                                    {
                                        foreach (KeyValuePair<string,string> deviceAttribPair in rdi.DeviceAttribList)
                                        {
                                            string deviceAttribName = deviceAttribPair.Key;
                                            string deviceAttribValue = deviceAttribPair.Value;
                                            // Each name joins the attribute key and the port's
                                            // string form with an underscore: key IP and a port
                                            // whose ToString gives P produce IP_P. Pairs with a
                                            // null key or a null value are skipped, and a null
                                            // routeswitch.Port skips every pair even though
                                            // rdi.Port was checked.
                                            if (deviceAttribName != null && deviceAttribValue != null && routeswitch.Port != null)
                                            {
                                                GlobalExpression ge = new GlobalExpression();
                                                ge.Name = deviceAttribName + "_" + routeswitch.Port.ToString();
                                                ge.Expression = deviceAttribValue;
                                                deviceGlobalExpList.Add(ge);
                                            }
                                        }
                                        // add user name and passwords
                                        if (rdi.Port.UseUsernamePassword)
                                        {
                                            GlobalExpression ge = new GlobalExpression();
                                            ge.Name = "_LOGIN_" + routeswitch.Port.ToString();
                                            // The login expression packs the user name and
                                            // password as user;password, so UserName u and
                                            // Password p give u;p under the name _LOGIN_ followed
                                            // by the port's string form.
                                            ge.Expression = String.Format("{0};{1}", routeswitch.Port.UserName, routeswitch.Port.Password);
                                            deviceGlobalExpList.Add(ge);
                                        }

                                        // add device urls
                                        if (rdi.Port.UseDeviceUrl)
                                        {
                                            GlobalExpression ge = new GlobalExpression();
                                            ge.Name = "_URL_" + routeswitch.Port.ToString();
                                            ge.Expression = routeswitch.Port.DeviceUrl;
                                            deviceGlobalExpList.Add(ge);
                                        }
                                    }
                                    else
                                    {
                                        Utils.WriteErrorLog("Unexpected null port", Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                                        // A switcher/router whose resource device info has no port
                                        // is a hard error: it is logged and then thrown. The outer
                                        // catch then ends the whole upload before any collected
                                        // device expression is sent.
                                        throw new Exception("Unexpected null port " + Utils.__FUNCTION__("SendTSIConfigurationTask") + ":" + Utils.__LINE__());
                                    }
                                }
                            }
                        }
                        // UMD devices contribute their status device attributes. Null devices and
                        // devices whose deviceInfo is null are skipped.
                        foreach (PortDevice umdDevice in PortDeviceList.umdPortDeviceList)
                        {
                            if(umdDevice != null)
                            {
                                // The cast needs deviceInfo to be a
                                // StatusDeviceTemplate.StatusDeviceInfo or null. Any other type
                                // throws InvalidCastException, which ends the upload through the
                                // outer catch.
                                StatusDeviceTemplate.StatusDeviceInfo sdi = (StatusDeviceTemplate.StatusDeviceInfo)umdDevice.deviceInfo;
                                if (sdi != null)
                                {
                                    foreach (KeyValuePair<string,string> deviceAttribPair in sdi.DeviceAttribList)
                                    {
                                        string deviceAttribName = deviceAttribPair.Key;
                                        string deviceAttribValue = deviceAttribPair.Value;
                                        if (deviceAttribName != null && deviceAttribValue != null)
                                        {
                                            GlobalExpression ge = new GlobalExpression();
                                            ge.Name = deviceAttribName + "_";
                                            ge.Name += GetUmdNamePrefix();
                                            // UMD names add GetUmdNamePrefix() and prefer
                                            // VIPGroupName over the device's string form. Key K,
                                            // prefix X and group G give K_XG; with no group name,
                                            // the name is K_X followed by ToString().
                                            string deviceId = (!String.IsNullOrEmpty(umdDevice.VIPGroupName)) ? umdDevice.VIPGroupName : umdDevice.ToString();
                                            ge.Name += deviceId;
                                            ge.Expression = deviceAttribValue;
                                            deviceGlobalExpList.Add(ge);
                                        }
                                    }
                                    // add user name and passwords
                                    if (umdDevice.PortUsage.UseUsernamePassword)
                                    {
                                        GlobalExpression ge = new GlobalExpression();
                                        ge.Name = "_LOGIN_" + umdDevice.ToString();
                                        ge.Expression = String.Format("{0};{1}", umdDevice.UserName, umdDevice.Password);
                                        deviceGlobalExpList.Add(ge);
                                    }

                                    // add device urls
                                    if (umdDevice.PortUsage.UseDeviceUrl)
                                    {
                                        GlobalExpression ge = new GlobalExpression();
                                        ge.Name = "_URL_" + umdDevice.ToString();
                                        ge.Expression = umdDevice.DeviceUrl;
                                        deviceGlobalExpList.Add(ge);
                                    }
                                }
                            }                            
                        }
                        foreach (PortDevice gpiDevice in PortDeviceList.gpiPortDeviceList)
                        {
                            // Only GPI devices flagged DeviceIs3rdPartyGPI contribute. Their
                            // attribute names carry no UMD prefix: they are key, underscore,
                            // device string.
                            if (gpiDevice != null && gpiDevice.PortUsage.DeviceIs3rdPartyGPI)
                            {
                                StatusDeviceTemplate.StatusDeviceInfo sdi = (StatusDeviceTemplate.StatusDeviceInfo)gpiDevice.deviceInfo;
                                if (sdi != null)
                                {
                                    foreach (KeyValuePair<string, string> deviceAttribPair in sdi.DeviceAttribList)
                                    {
                                        string deviceAttribName = deviceAttribPair.Key;
                                        string deviceAttribValue = deviceAttribPair.Value;
                                        if (deviceAttribName != null && deviceAttribValue != null)
                                        {
                                            GlobalExpression ge = new GlobalExpression();
                                            ge.Name = deviceAttribName + "_" + gpiDevice.ToString();
                                            ge.Expression = deviceAttribValue;
                                            deviceGlobalExpList.Add(ge);
                                        }
                                    }
                                    // add user name and passwords
                                    if (gpiDevice.PortUsage.UseUsernamePassword)
                                    {
                                        GlobalExpression ge = new GlobalExpression();
                                        ge.Name = "_LOGIN_" + gpiDevice.ToString();
                                        ge.Expression = String.Format("{0};{1}", gpiDevice.UserName, gpiDevice.Password);
                                        deviceGlobalExpList.Add(ge);
                                    }

                                    // add device urls
                                    if (gpiDevice.PortUsage.UseDeviceUrl)
                                    {
                                        GlobalExpression ge = new GlobalExpression();
                                        ge.Name = "_URL_" + gpiDevice.ToString();
                                        ge.Expression = gpiDevice.DeviceUrl;
                                        deviceGlobalExpList.Add(ge);
                                    }
                                }
                            }
                        }

                        // Sends the combined list in collection order: router attributes first,
                        // then UMD, then GPI entries. Index i starts at 0 and the total is the
                        // list count; an empty list sends nothing.
                        for (int i = 0; i < deviceGlobalExpList.Count; i++)
                        {
                            tsi.scheduler.ScheduleUpdateGlobalExpression(deviceGlobalExpList[i], i, deviceGlobalExpList.Count);
                        }

                        // update global expressions
                        foreach (ExtendedGlobalTable etable in Tables.extendedGlobalExpList)
                        {
                            // Each extended table is numbered on its own, from 1 to its entry
                            // count. Skipped read-only entries still count toward the total, so
                            // with three entries where the second is read-only, only 1/3 and 3/3
                            // are sent.
                            for (int i = 0; i < etable.globalExpressionTableEntries.Count; i++)
                            {
                                // This is the filter used throughout: an entry is sent if it is
                                // not ReadOnly, or if Config.TransmitReadOnlyEntries asks for
                                // read-only entries as well.
                                if (!etable.globalExpressionTableEntries[i].ReadOnly || Config.TransmitReadOnlyEntries)
                                {
                                    tsi.scheduler.ScheduleUpdateGlobalExpression(etable.globalExpressionTableEntries[i], i + 1, etable.globalExpressionTableEntries.Count);
                                }
                            }
                        }
                        // Maps a zero-based interface number to the accumulated comm format string
                        // for that interface. The same five device lists are walked twice, first
                        // to blank each interface's format and then to rebuild the non-empty ones.
                        Hashtable commSection = new Hashtable();
                        BindingList < PortDevice > [] deviceList = {PortDeviceList.swrPortDeviceList,
                            PortDeviceList.rtrPortDeviceList,
                            PortDeviceList.gpiPortDeviceList,
                            PortDeviceList.umdPortDeviceList,
                            PortDeviceList.lcpPortDeviceList
                        };

                        foreach (BindingList<PortDevice> table in deviceList)
                        {
                            foreach (PortDevice device in table)
                            {
                                if (device != null && device.TSISystem != null)
                                {
                                    if(!device.ReadOnly || Config.TransmitReadOnlyEntries)
                                    {
                                        // InterfaceNumber is one-based text, so 3 becomes
                                        // tsiInterface 2 and the name _SYSVAR_COMM_FORMAT2.
                                        // Non-numeric text makes Convert.ToInt32 throw, which ends
                                        // the upload through the outer catch.
                                        int tsiInterface = Convert.ToInt32(device.TSISystem.InterfaceNumber) - 1;
                                        GlobalExpression ge = new GlobalExpression();
                                        ge.Name = "_SYSVAR_COMM_FORMAT" + tsiInterface.ToString();
                                        ge.Expression = "";
                                        // An empty expression is queued for each eligible device's
                                        // interface, once per device. Interfaces that no later
                                        // pass fills are therefore left with an empty value, and
                                        // the enumerator loop below follows with the rebuilt
                                        // values.
                                        tsi.scheduler.ScheduleUpdateGlobalExpression(ge, 1, 1);
                                    }
                                }
                            }
                        }

                        foreach (BindingList<PortDevice> table in deviceList)
                        {
                            foreach (PortDevice device in table)
                            {
                                if (device != null && device.TSISystem != null)
                                {
                                    if (!device.ReadOnly || Config.TransmitReadOnlyEntries)
                                    {
                                        int tsiInterface = Convert.ToInt32(device.TSISystem.InterfaceNumber) - 1;
                                        // Only devices with OverrideCommSettings contribute to the
                                        // comm format strings.
                                        if (device.OverrideCommSettings)
                                        {
                                            // GPI devices contribute only when UseSecondaryComm is
                                            // set, while the other device kinds contribute when
                                            // either UseComm or UseSecondaryComm is set.
                                            if (table == PortDeviceList.gpiPortDeviceList)
                                            {
                                                if (device.PortUsage.UseSecondaryComm)
                                                {
                                                    // The port number comes from the COMx name: COM5
                                                    // gives 5, and minus one gives 4, so
                                                    // TSCTables.PortIndexList[4] supplies the index. The
                                                    // primary port is used when UseComm is set,
                                                    // otherwise the secondary port.
                                                    int commPort = Convert.ToInt32((device.PortUsage.UseComm) ? device.PrimaryCOMPort.Substring("COM".Length) : device.SecondaryCOMPort.Substring("COM".Length)) - 1;
                                                    string commIndex = TSCTables.PortIndexList[commPort].ToString();
                                                    string commValue = device.CommSettings;
                                                    // concat multiple settings
                                                    if (!commSection.ContainsKey(tsiInterface))
                                                    {
                                                        // The first device on an interface stores
                                                        // index,settings, and each later device appends a
                                                        // space and its own pair. For example, 2,X followed
                                                        // by 5,Y becomes 2,X 5,Y.
                                                        commSection[tsiInterface] = commIndex + "," + commValue;
                                                    }
                                                    else
                                                    {
                                                        commSection[tsiInterface] = (string)commSection[tsiInterface] + " " + commIndex + "," + commValue;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (device.PortUsage.UseComm || device.PortUsage.UseSecondaryComm)
                                                {
                                                    int commPort = Convert.ToInt32((device.PortUsage.UseComm) ? device.PrimaryCOMPort.Substring("COM".Length) : device.SecondaryCOMPort.Substring("COM".Length)) - 1;
                                                    // Same index lookup as the GPI branch: the COM
                                                    // number minus one selects the entry in
                                                    // TSCTables.PortIndexList.
                                                    string commIndex = TSCTables.PortIndexList[commPort].ToString();
                                                    string commValue = device.CommSettings;
                                                    // concat multiple settings
                                                    if (!commSection.ContainsKey(tsiInterface))
                                                    {
                                                        commSection[tsiInterface] = commIndex + "," + commValue;
                                                    }
                                                    else
                                                    {
                                                        commSection[tsiInterface] = (string)commSection[tsiInterface] + " " + commIndex + "," + commValue;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Hashtable enumeration order is not defined, so the per-interface
                        // expressions may go out in any order. Each is sent as entry 1 of 1 under
                        // _SYSVAR_COMM_FORMAT plus the zero-based interface.
                        IDictionaryEnumerator iDictionaryEnumerator = commSection.GetEnumerator();
                        while (iDictionaryEnumerator.MoveNext())
                        {
                            GlobalExpression ge = new GlobalExpression();
                            ge.Name = "_SYSVAR_COMM_FORMAT" + iDictionaryEnumerator.Key.ToString();
                            ge.Expression = iDictionaryEnumerator.Value.ToString();
                            tsi.scheduler.ScheduleUpdateGlobalExpression(ge, 1, 1);
                        }

                        // update port properties for each device
                        int resourceDeviceUpdates = 0;
                        // Makes two passes over the same list with the same tests. Pass 0 only
                        // counts the resource device and router property messages; pass 1
                        // schedules them with a running index against that total. A condition
                        // changed in one pass must also change in the other, or the indexes will
                        // not end at the total.
                        int resourceDeviceTotal = 0;
                        // calc total updates
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < Tables.switcherRouterDeviceList.GetUnfilteredList().Count; j++)
                            {
                                // Only the Port of each unfiltered entry is used here, and entries
                                // with a null port are skipped. An exception for one entry is
                                // traced by the inner catch, so the rest of the list still
                                // proceeds.
                                PortDevice routeswitch = Tables.switcherRouterDeviceList.GetUnfilteredList()[j].Port;
                                try
                                {
                                    if (routeswitch != null)
                                    {
                                        if (!routeswitch.ReadOnly || Config.TransmitReadOnlyEntries)
                                        {
                                            if (i == 0)
                                            {
                                                resourceDeviceTotal++;
                                            }
                                            else
                                            {
                                                // The pre-increment runs before the call, so the
                                                // first message carries index 1 and the last carries
                                                // the total counted in pass 0.
                                                tsi.scheduler.ScheduleUpdateResourceDevice(routeswitch, ++resourceDeviceUpdates, resourceDeviceTotal);
                                            }
                                            // The router entry is looked up again by port name to
                                            // read its LevelNames. If none is found, the resource
                                            // device has already been counted or scheduled, and
                                            // only the property messages are skipped and logged.
                                            TopologyObject rswitch = Tables.GetSwitcherRouterEntry(routeswitch.Name);
                                            if (rswitch != null)
                                            {
                                                String configString = rswitch.LevelNames;
                                                // Router2 properties are sent when the port supports
                                                // name source, create all inputs, create all outputs
                                                // or non-volatile crosspoints.
                                                if (routeswitch.PortUsage.SupportsNameSource
                                                    || routeswitch.PortUsage.SupportsRouterCreateAllInputs
                                                    || routeswitch.PortUsage.SupportsRouterCreateAllOutputs
                                                    || routeswitch.PortUsage.SupportsRouterNonVolatileXpt)
                                                {
                                                    if (i == 0)
                                                    {
                                                        resourceDeviceTotal++;
                                                    }
                                                    else
                                                    {
                                                        tsi.scheduler.ScheduleUpdatePropertiesRouter2(routeswitch, false,
                                                                                                            routeswitch.UsedAsShortNameSource,
                                                                                                            routeswitch.UsedAsLongNameSource,
                                                                                                            routeswitch.CreatesAllInputs,
                                                                                                            routeswitch.CreatesAllOutputs,
                                                                                                            routeswitch.NonVolatile,
                                                                                                            ++resourceDeviceUpdates, resourceDeviceTotal);
                                                    }
                                                }
                                                // Router3 properties also cover configuration import
                                                // and carry the level names and router sizes, but
                                                // only when TsiFirmware reports support for this
                                                // TSI's address. One port can get both messages: a
                                                // port supporting name source on such firmware
                                                // counts 3 in total (resource device, Router2,
                                                // Router3).
                                                if (TsiFirmware.RouterConfigExportSupport(tsi.IPAddress, mainFormControl) && // does the TSI support these new features?
                                                    (routeswitch.PortUsage.SupportsNameSource ||
                                                    routeswitch.PortUsage.SupportsCfgImport ||
                                                    routeswitch.PortUsage.SupportsRouterCreateAllInputs ||
                                                    routeswitch.PortUsage.SupportsRouterCreateAllOutputs ||
                                                    routeswitch.PortUsage.SupportsRouterNonVolatileXpt))
                                                {
                                                    if (i == 0)
                                                    {
                                                        resourceDeviceTotal++;
                                                    }
                                                    else
                                                    {
                                                        tsi.scheduler.ScheduleUpdatePropertiesRouter3(routeswitch, false,
                                                                                                            routeswitch.UsedAsShortNameSource,
                                                                                                            routeswitch.UsedAsLongNameSource,
                                                                                                            routeswitch.UsedAsConfigurationSource,
                                                                                                            routeswitch.CreatesAllInputs,
                                                                                                            routeswitch.CreatesAllOutputs,
                                                                                                            routeswitch.NonVolatile,
                                                                                                            routeswitch.RouterInputSize,
                                                                                                            routeswitch.RouterOutputSize,
                                                                                                            configString,
                                                                                                            ++resourceDeviceUpdates, resourceDeviceTotal);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                Utils.WriteErrorLog("Unknown device ignored", Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Traces the failure for this entry only; the loop moves on to
                                    // the next router.
                                    Trace.WriteException(e);
                                }
                            }
                        }
                        // call remote RCP devices screens ports
                        for (int i=0; i<PortDeviceList.gpiPortDeviceList.Count; ++i)
                        {
                            // RCP devices in the GPI list are also sent as resource devices. They
                            // are numbered by their position in the whole GPI list and totalled by
                            // its full count, not by the number of RCP devices.
                            if (!PortDeviceList.gpiPortDeviceList[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                if (PortDeviceList.gpiPortDeviceList[i].Type == PortDeviceType.RCP)
                                {
                                    // update rcp screen ports
                                    tsi.scheduler.ScheduleUpdateResourceDevice(PortDeviceList.gpiPortDeviceList[i], i + 1, PortDeviceList.gpiPortDeviceList.Count);
                                }
                            }
                        }
                        // update ios from tally area 
                        foreach (TopologyObject routeswitch in Tables.switcherRouterDeviceList.GetUnfilteredList())
                        {
                            List<string> levelsList;
                            // A router without levels is treated as having one level named by the
                            // empty string, so routeswitch[""] supplies its inputs and outputs.
                            if (routeswitch.Levels.Count == 0)
                            {
                                levelsList = new List<string>();
                                levelsList.Add("");
                            }
                            else
                            {
                                levelsList = routeswitch.Levels.GetLevels();
                            }
                            foreach (string level in levelsList)
                            {
                                List<ResourceItemIO> srclist = new List<ResourceItemIO>();
                                for (int j = 0; j < routeswitch[level]._resourceItemInList.Count; j++)
                                {
                                    ResourceItemIO iop = routeswitch[level]._resourceItemInList[j];
                                    if (!iop.ReadOnly || Config.TransmitReadOnlyEntries)
                                    {
                                        // Without SendOnlySrcWithShortLongName, every eligible
                                        // input is sent as j+1 of the full input count. With it,
                                        // inputs are only collected here, and only when they have
                                        // a short or a long name.
                                        if(!Config.SendOnlySrcWithShortLongName)
                                        {
                                            tsi.scheduler.ScheduleUpdateResourceItem(ResourceItemType.INPUT, iop,
                                                routeswitch.Name, level, j + 1, routeswitch[level]._resourceItemInList.Count, Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__());
                                        }
                                        else
                                        {
                                            if(!String.IsNullOrEmpty(iop.ShortName) || !String.IsNullOrEmpty(iop.LongName) )
                                            {
                                                srclist.Add(iop);
                                            }
                                        }
                                    }
                                }
                                // Collected inputs are renumbered 1..n against the filtered count.
                                // Of five inputs where only the second and fourth have names,
                                // those two go out as 1/2 and 2/2.
                                if (Config.SendOnlySrcWithShortLongName)
                                {
                                    int index = 0;
                                    foreach (ResourceItemIO res in srclist)
                                    {
                                        index++;
                                        tsi.scheduler.ScheduleUpdateResourceItem(ResourceItemType.INPUT, res,
                                                    routeswitch.Name, level, index, srclist.Count, Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__());
                                    }
                                }
                                // Outputs are never filtered by name: every eligible output is
                                // sent with its position in the full output list.
                                for (int j = 0; j < routeswitch[level]._resourceItemOutList.Count; j++)
                                {
                                    ResourceItemIO iop = routeswitch[level]._resourceItemOutList[j];
                                    if (!iop.ReadOnly || Config.TransmitReadOnlyEntries)
                                    {
                                        tsi.scheduler.ScheduleUpdateResourceItem(ResourceItemType.OUTPUT, iop,
                                            routeswitch.Name, level, j + 1, routeswitch[level]._resourceItemOutList.Count, Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__());
                                    }
                                }
                            }

                        }
                        // Hands the form's UpdateTSIConfiguration a one-element nextOp array that
                        // wraps mainFormControl.UpdateTSIDefaultReEntryList with a null argument.
                        // This runs between the IO updates above and the redirect updates below.
                        List<TSIUpdate> nextOp = new List<TSIUpdate>();
                        nextOp.Add(new TSIUpdate(mainFormControl.UpdateTSIDefaultReEntryList, null));
                        mainFormControl.UpdateTSIConfiguration(false, nextOp.ToArray());

                        // update redirect settings
                        foreach (TopologyObject routeswitch in Tables.switcherRouterDeviceList.GetUnfilteredList())
                        {
							// Unlike the input/output loop above, routers with a null Port are
							// skipped here.
							if( routeswitch.Port != null)
							{
								List<string> levelsList;
								if (routeswitch.Levels.Count == 0)
								{
									levelsList = new List<string>();
									levelsList.Add("");
								}
								else
								{
									levelsList = routeswitch.Levels.GetLevels();
								}
								foreach (string level in levelsList)
								{
									// update redirects
									for (int i = 0; i < routeswitch[level]._resourceItemInList.Count; i++)
									{
										ResourceItemIO res = routeswitch[level]._resourceItemInList[i];
										if (!res.ReadOnly || Config.TransmitReadOnlyEntries)
										{
											// Inputs are resent only when their redirect or
											// re-entry setting was modified, and outputs below
											// only when their redirect was modified. Index and
											// total still refer to the full input or output list.
											if (res.RedirectModified || res.ReentryModified)
											{
												tsi.scheduler.ScheduleUpdatePropertiesIO(ResourceItemType.INPUT, res,
													routeswitch.Name, level, false, i + 1, routeswitch[level]._resourceItemInList.Count);
											}
										}

									}
									for (int i = 0; i < routeswitch[level]._resourceItemOutList.Count; i++)
									{
										ResourceItemIO res = routeswitch[level]._resourceItemOutList[i];
										if (!res.ReadOnly || Config.TransmitReadOnlyEntries)
										{
											if (res.RedirectModified)
											{
												tsi.scheduler.ScheduleUpdatePropertiesIO(ResourceItemType.OUTPUT, res,
													routeswitch.Name, level, false, i + 1, routeswitch[level]._resourceItemOutList.Count);
											}
										}
									}
								}
							}
                        }

                        // send configuration interconnects
                        for (int i = 0; i < Tables.interconnectList.GetUnfilteredList().Count; i++)
                        {
                            Interconnect ic = Tables.interconnectList.GetUnfilteredList()[i];
                            // Interconnects use the same ReadOnly filter, numbered by position in
                            // the unfiltered list.
                            if (!ic.ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateInterconnect(ic, false, i + 1, Tables.interconnectList.GetUnfilteredList().Count);
                            }
                        }

                        // send tally areas
                        // new default PGM and PST
                        SendLegacyTallyAreas(tsi, "PGM");
                        SendLegacyTallyAreas(tsi, "PST");
                        for (int i = 0; i < Tables.multiCRTallyAreaList.Count; i++)
                        {
                            TallyArea ta = Tables.multiCRTallyAreaList[i];
                            // Each multi-CR area gets one call with the flag true and entry number
                            // 1, then one call per entry with the flag false and entry number j+1.
                            // All of these calls are numbered as area i+1 of the area count.
                            tsi.scheduler.ScheduleUpdateTallyArea(tsi, i + 1, 1, ta, true, i + 1, Tables.multiCRTallyAreaList.Count);

                            for (int j = 0; j < ta._entryTable.Count; j++)
                            {
                                tsi.scheduler.ScheduleUpdateTallyArea(tsi, i + 1, j + 1, ta, false, i + 1, Tables.multiCRTallyAreaList.Count);
                            }
                        }

                        // update tally areas
                        for (int i = 0; i < Tables.multiCRTallyAreaList.Count; ++i)
                        {
                            TallyArea ta = Tables.multiCRTallyAreaList[i];

                            // update names
                            for (int j = 0; j < ta._entryTable.Count; j++)
                            {
                                // ScheduleUpdateTallyAreaName takes no entry index, so it is
                                // called with identical arguments once per entry of the area. An
                                // area with no entries gets no name update.
                                tsi.scheduler.ScheduleUpdateTallyAreaName(tsi, i + 1, ta, i + 1, Tables.multiCRTallyAreaList.Count);
                            }
                        }

                        // send output controls from destination table
                        for (int i = 0; i < Tables.destList.GetUnfilteredList().Count; i++)
                        {
                            Destination dest = Tables.destList.GetUnfilteredList()[i];
                            if (!dest.ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                // Destinations with an empty RawExpression are not sent, but the
                                // index still counts from the full unfiltered list.
                                if (!String.IsNullOrEmpty(dest.RawExpression))
                                {
                                    tsi.scheduler.ScheduleUpdateResourceOutputControl(Tables.destList.GetUnfilteredList()[i], i + 1, Tables.destList.GetUnfilteredList().Count);
                                }
                            }
                        }

                        // Tracks, per UMD port device, whether its screen device update is done or
                        // not needed (true) or still pending (false).
                        Hashtable useDeviceIPvsTCPIP = new Hashtable();
                        // send device and screen changes
                        for (int i = 0; i < PortDeviceList.umdPortDeviceList.Count; i++)
                        {
                            PortDevice device = PortDeviceList.umdPortDeviceList[i];
                            StatusDeviceTemplate.StatusDeviceInfo di = (StatusDeviceTemplate.StatusDeviceInfo)device.deviceInfo;
                            if (di != null && di.Port != null)
                            {
                                // The value starts as true for non-TCP/IP ports and false for
                                // TCP/IP ports, and an eligible device is sent and then set to
                                // true. A read-only TCP/IP port therefore stays false and can
                                // still be sent by the loop below when a UMD references it.
                                useDeviceIPvsTCPIP[device] = !di.Port.UseTCPIP;
                                if (!device.ReadOnly || Config.TransmitReadOnlyEntries)
                                {
                                    // Device, one-based index and total are passed together as an
                                    // object array.
                                    UpdateTSIScreenDevice(tsi, new object[] { device, i + 1, PortDeviceList.umdPortDeviceList.Count });
                                    useDeviceIPvsTCPIP[device] = true;
                                }
                            }
                        }

                        // Walks UMD devices while grid row i is not the grid's new-row
                        // placeholder. Rows[i] is read before each entry, so the grid needs at
                        // least as many rows as the entries reached.
                        for (int i = 0; i < Tables.umdDeviceList.Count && !mainFormControl.UMDGridView.Rows[i].IsNewRow; i++)
                        {
                            UMDDevice umd = Tables.umdDeviceList[i];
                            if (!umd.ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                if (umd.Port != null)
                                {
                                    StatusDeviceTemplate.StatusDeviceInfo di = (StatusDeviceTemplate.StatusDeviceInfo)umd.Port.deviceInfo;
                                    if (di != null)
                                    {
                                        // A port already handled above is not sent twice. An
                                        // unseen or still-pending port is sent once as 1 of 1 and
                                        // then marked, so several UMDs sharing one port trigger a
                                        // single screen device update.
                                        if (useDeviceIPvsTCPIP.ContainsKey(umd.Port))
                                        {
                                            if (!(bool)useDeviceIPvsTCPIP[umd.Port])
                                            {
                                                UpdateTSIScreenDevice(tsi, new object[] { umd.Port, 1, 1 });
                                                useDeviceIPvsTCPIP[umd.Port] = true;
                                            }
                                        }
                                        else
                                        {
                                            UpdateTSIScreenDevice(tsi, new object[] { umd.Port, 1, 1 });
                                            useDeviceIPvsTCPIP[umd.Port] = true;
                                        }
                                        // Screen devices are sent only if the status device table
                                        // holds an entry for their DynamicDisplayID. Other devices
                                        // use the IP variant when their port uses TCP/IP, and the
                                        // plain variant otherwise.
                                        if (di.IsScreenDevice)
                                        {
                                            StatusDeviceTemplate.StatusDeviceInfo sdi = (StatusDeviceTemplate.StatusDeviceInfo)mainFormControl.sd.GetStatusDeviceTable()[di.DynamicDisplayID];
                                            if (sdi != null)
                                            {
                                                tsi.scheduler.ScheduleUpdateDisplayUnit(Tables.umdDeviceList[i], false, false, i + 1, Tables.umdDeviceList.Count);
                                            }
                                        }
                                        else
                                        {
                                            if (di.Port != null)
                                            {
                                                if (di.Port.UseTCPIP)
                                                {
                                                    tsi.scheduler.ScheduleUpdateDisplayUnitIP(Tables.umdDeviceList[i], false, new IPAddress(umd.Port.IPAddress1), false, i + 1, Tables.umdDeviceList.Count);
                                                }
                                                else
                                                {
                                                    tsi.scheduler.ScheduleUpdateDisplayUnit(Tables.umdDeviceList[i], false, false, i + 1, Tables.umdDeviceList.Count);
                                                }
                                            }
                                        }
                                        // Control settings (with no selection) and attributes are
                                        // sent for every eligible UMD that has device info,
                                        // whichever display unit branch ran above.
                                        tsi.scheduler.ScheduleUpdateDisplayUnitControl(Tables.umdDeviceList[i], StatusDeviceControlSelection.NoSelection, i + 1, Tables.umdDeviceList.Count);
                                        tsi.scheduler.ScheduleUpdateDisplayUnitAttribute(Tables.umdDeviceList[i], i + 1, Tables.umdDeviceList.Count);
                                    }
                                }
                            }
                        }
                        // update device text overrides
                        for (int i = 0; i < Tables.umdDeviceList.Count; i++)
                        {
                            // Text overrides go out for every eligible UMD, including UMDs without
                            // a port or device info and any beyond the grid check above.
                            if (!Tables.umdDeviceList[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateStatusDeviceTextOverride(Tables.umdDeviceList[i], i + 1, Tables.umdDeviceList.Count);
                            }
                        }

                        // send gpi addresses
                        PortDeviceList.BuildBasePortAddress();

                        // send gpi addresses and parallel devices parallels are updated on a per-tsi basis
                        Dictionary<int, List<PortDevice>> parallelDevicesPerTsi = new Dictionary<int, List<PortDevice>>();
                        // PortDeviceList.BuildBasePortAddress() has just run, before any use of
                        // PortDeviceList.basePortAddressTable below. Here, GPI devices are grouped
                        // by zero-based interface (InterfaceNumber minus one), and devices without
                        // a TSI or with an empty number are left out.
                        foreach (PortDevice device in PortDeviceList.gpiPortDeviceList)
                        {
                            if (device.TSISystem != null && !String.IsNullOrEmpty(device.TSISystem.InterfaceNumber))
                            {
                                int tsiInterface = Convert.ToInt32(device.TSISystem.InterfaceNumber) - 1;
                                if (parallelDevicesPerTsi.ContainsKey(tsiInterface))
                                {
                                    List<PortDevice> deviceList2 = parallelDevicesPerTsi[tsiInterface];
                                    deviceList2.Add(device);
                                    parallelDevicesPerTsi[tsiInterface] = deviceList2;
                                }
                                else
                                {
                                    List<PortDevice> deviceList2 = new List<PortDevice>();
                                    deviceList2.Add(device);
                                    parallelDevicesPerTsi.Add(tsiInterface, deviceList2);
                                }
                            }
                        }
                        foreach (KeyValuePair<int, List<PortDevice>> kvp in parallelDevicesPerTsi)
                        {
                            // One ScheduleUpdateParallelPortAddresses call is made per interface
                            // group, with no index or total.
                            tsi.scheduler.ScheduleUpdateParallelPortAddresses(kvp.Value);
                        }

                        // send port types for parallel and virtual gpi devices organized by parallel device
                        Dictionary<int, List<PortDevice>> gpiDevicesPerTsi = new Dictionary<int, List<PortDevice>>();
                        // A second grouping by the same key builds lists with the same members in
                        // the same order, this time for device types. The debug output records
                        // whether each port started a new group or joined an existing one.
                        foreach (PortDevice device in PortDeviceList.gpiPortDeviceList)
                        {
                            if (device.TSISystem != null && !String.IsNullOrEmpty(device.TSISystem.InterfaceNumber))
                            {
                                int tsiInterface = Convert.ToInt32(device.TSISystem.InterfaceNumber) - 1;
                                if (gpiDevicesPerTsi.ContainsKey(tsiInterface))
                                {
                                    Utils.WriteDebugOutput19(String.Format("{0} {1} Adding to existing list: port {2} for tsi {3} interface {4} ",
                                        Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__(),
                                        device.Name, tsi.Name, tsiInterface));

                                    List<PortDevice> deviceList2 = gpiDevicesPerTsi[tsiInterface];
                                    deviceList2.Add(device);
                                    gpiDevicesPerTsi[tsiInterface] = deviceList2;
                                }
                                else
                                {
                                    Utils.WriteDebugOutput19(String.Format("{0} {1} Adding to new      list: port {2} for tsi {3} interface {4} ",
                                        Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__(),
                                        device.Name, tsi.Name, tsiInterface));

                                    List<PortDevice> deviceList2 = new List<PortDevice>();
                                    deviceList2.Add(device);
                                    gpiDevicesPerTsi.Add(tsiInterface, deviceList2);
                                }
                            }
                        }
                        foreach (KeyValuePair<int, List<PortDevice>> kvp in gpiDevicesPerTsi)
                        {
                            // Sends one device-type call per interface group.
                            tsi.scheduler.ScheduleUpdateGPIODeviceTypes(kvp.Value);
                        }

                        // send 4212 eprom addresses configurations
                        for (int i = 0; i < Tables.interfaceDevice4212List.Count; i++)
                        {
                            // Every interface device table is sent the same way: eligible entries
                            // are numbered i+1 of the full count and passed the base port address
                            // table built above.
                            if (!Tables.interfaceDevice4212List[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallel4212Device(Tables.interfaceDevice4212List[i], PortDeviceList.basePortAddressTable, i + 1, Tables.interfaceDevice4212List.Count);
                            }
                        }
                        for (int i = 0; i < Tables.interfaceDeviceVGPIList.Count; i++)
                        {
                            if (!Tables.interfaceDeviceVGPIList[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateVirtualGPIDevice(Tables.interfaceDeviceVGPIList[i], PortDeviceList.basePortAddressTable, i + 1, Tables.interfaceDeviceVGPIList.Count);
                            }
                        }
                        for (int i = 0; i < Tables.interfaceDeviceEmberPlusList.Count; i++)
                        {
                            if (!Tables.interfaceDeviceEmberPlusList[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelEmberPlusDevice(Tables.interfaceDeviceEmberPlusList[i], PortDeviceList.basePortAddressTable, i + 1, Tables.interfaceDeviceEmberPlusList.Count);
                            }
                        }
                        for (int i = 0; i < Tables.interfaceDeviceGrassValleyLDKList.Count; i++)
                        {
                            if (!Tables.interfaceDeviceGrassValleyLDKList[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelGrassValleyLDKDevice(Tables.interfaceDeviceGrassValleyLDKList[i], PortDeviceList.basePortAddressTable, i + 1, Tables.interfaceDeviceGrassValleyLDKList.Count);
                            }
                        }
                        for (int i = 0; i < Tables.interfaceDeviceModbusRtuList.Count; i++)
                        {
                            if (!Tables.interfaceDeviceModbusRtuList[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelModbusRtuDevice(Tables.interfaceDeviceModbusRtuList[i], PortDeviceList.basePortAddressTable, i + 1, Tables.interfaceDeviceModbusRtuList.Count);
                            }
                        }
                        for (int i = 0; i < Tables.interfaceDeviceModbusAsciiList.Count; i++)
                        {
                            if (!Tables.interfaceDeviceModbusAsciiList[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelModbusAsciiDevice(Tables.interfaceDeviceModbusAsciiList[i], PortDeviceList.basePortAddressTable, i + 1, Tables.interfaceDeviceModbusAsciiList.Count);
                            }
                        }
                        for (int i = 0; i < Tables.interfaceDeviceSmpte2110List.Count; i++)
                        {
                            if (!Tables.interfaceDeviceSmpte2110List[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelSmpte2110Device(Tables.interfaceDeviceSmpte2110List[i], PortDeviceList.basePortAddressTable, i + 1, Tables.interfaceDeviceSmpte2110List.Count);
                            }
                        }
                        for (int i = 0; i < Tables.interfaceDeviceFutureList.Count; i++)
                        {
                            if (!Tables.interfaceDeviceFutureList[i].ReadOnly || Config.TransmitReadOnlyEntries)
                            {
                                tsi.scheduler.ScheduleUpdateParallelFutureDevice(Tables.interfaceDeviceFutureList[i], PortDeviceList.basePortAddressTable, i + 1, Tables.interfaceDeviceFutureList.Count);
                            }
                        }

                        // send gpi and virtual gpi 
                        for (int i = 0; i < Tables.gpiOutList.Count; i++)
                        {
                            // Every GPI output is sent with no ReadOnly filter: first the output
                            // itself with xptChange false, then its control settings.
                            tsi.scheduler.ScheduleUpdateGPIOut(Tables.gpiOutList[i], false /*!xptChange*/, PortDeviceList.basePortAddressTable, Utils.__FUNCTION__("SendTSIConfigurationTask"), Utils.__LINE__());
                            tsi.scheduler.ScheduleUpdateGPIOutControl(Tables.gpiOutList[i], PortDeviceList.basePortAddressTable);
                        }

                        for (int i = 0; i < Tables.controlPanelList.Count; ++i)
                        {
                            // Each control panel is sent as a synthetic Destination named after
                            // its port, with output Name::Serial and read-only state copied from
                            // the port.
                            Destination dest = new Destination();
                            dest.ReadOnly = Tables.controlPanelList[i].ControlPanel.Port.ReadOnly;
                            dest.Name = Tables.controlPanelList[i].ControlPanel.Port.Name;
                            dest.DeviceOutput = dest.Name + "::" + Tables.controlPanelList[i].ControlPanel.Serial;
                            ControlExpression ce = new ControlExpression();
                            int panelAddress = Convert.ToInt32( Tables.controlPanelList[i].ControlPanel.Address);
                            int baseAddress = Convert.ToInt32( Tables.controlPanelList[i].ControlPanel.Port.GPIBaseAddress);
                            // The control expression is the panel address relative to the port's
                            // GPI base address: Address 130 and GPIBaseAddress 128 give 2, which
                            // is used as name, description and expression. Non-numeric text makes
                            // Convert.ToInt32 throw and ends the upload.
                            int relativeAddress = panelAddress - baseAddress;
                            String intest = relativeAddress.ToString();
                            ce.Name = ce.Description = intest;
                            ce.Expression = intest;
                            dest.SetControlExpression(ce);
                            // The raw expression is rebuilt only after the control expression is
                            // set. The destination is then scheduled as index 0 of 1, followed by
                            // the panel's RCP LED table and LED controls.
                            dest.UpdateRawExpression();
                            // send control profile output setting
                            tsi.scheduler.ScheduleUpdateResourceOutputControl(dest, 0, 1);
                            // send rcp led table
                            tsi.scheduler.ScheduleUpdateRCPLED(Tables.controlPanelList[i], false, PortDeviceList.basePortAddressTable);
                            tsi.scheduler.ScheduleUpdateRCPLEDControl(Tables.controlPanelList[i], PortDeviceList.basePortAddressTable);
                        }

                        // send lcp configuration variabes
                        LCPProcess.GenerateLCPConfiguration();
                        // LCPProcess.GenerateLCPConfiguration() runs just before this loop, which
                        // then reads Tables.lcpConfigurationVariablesList and numbers each
                        // variable gi+1 of the count.
                        for (int gi = 0; gi < Tables.lcpConfigurationVariablesList.Count; gi++)
                        {
                            LCPVariable ge = Tables.lcpConfigurationVariablesList[gi];
                            tsi.scheduler.ScheduleUpdateLcpVariable(ge, gi + 1, Tables.lcpConfigurationVariablesList.Count);
                        }
                        // tell the tsi scheduler that the configuration is complete
                        if (!tsi.Backup)
                        {
                            // A primary TSI ends the sequence with ScheduleEndTSIConfiguration,
                            // and a backup TSI gets ScheduleBackupConfiguration instead. Exactly
                            // one closing call follows ScheduleStartTSIConfiguration when nothing
                            // threw.
                            tsi.scheduler.ScheduleEndTSIConfiguration();

                        }
                        else
                        {
                            // otherwise do the backup which will switch ownership after the task is complete
                            tsi.scheduler.ScheduleBackupConfiguration(tsi);
                        }

                        // The remote session update to the TSI address is sent only when
                        // SendCFGToRedis and UploadTc2FileOnConfigSend are both set and
                        // Session.RequiresTSIRestart is false. It runs after the closing call is
                        // queued.
                        if (Config.SendCFGToRedis && Config.UploadTc2FileOnConfigSend && !Session.RequiresTSIRestart)
                        {
                            SendRemoteSessionUpdate(tsi.IPAddress, this);
                        }


                    }
                    catch (Exception e)
                    {
                        // Any exception from the scheduling above, including the null-port
                        // exception, is traced and ends the method, and no closing call is
                        // scheduled.
                        Trace.WriteException(e);
                    }


                }
                else
                {
                    // Reached when the connection or login check fails after both waits succeeded.
                    // The log shows the endpoint and both states, and nothing is scheduled.
                    Trace.LogError("Unable to schedule any TSI configuration commands for TSI (" + tsi.TSISocket.ConnectionIPAddress + ":" + tsi.TSISocket.ConnectionPort + ")");
                    Trace.LogError("Reason: IsConnected=" + tsi.TSISocket.IsConnected() + "     Logged in=" + tsi.TSISocket.IsLoggedIn());
                    return;
                }
            }
            else
            {
                // Reached when the TSI has no socket or the socket has no TCPClient; nothing is
                // scheduled and progressState is left unchanged.
                Trace.LogError("Unable to send TSI configuration.  TSISocket is null.");
            }
        }
    }
}
