/*
 * Runs a background loop that watches the TSI and TSC sockets of active systems and reconnects
 * when a probe fails. It also manages the F5 to F10 shortcut buttons that jump back to saved
 * editors, keeps the backup-failure label in the status bar, and starts a backup of the saved
 * session after an upload. CheckAutoConnect starts AutoConnectTask on the thread pool with the
 * shared _cts token, and AutoConnectCleanup cancels that token and awaits the same
 * _autoConnectTask, so both depend on AutoConnectState, _cts and _autoConnectTask. FuncKeyLookup,
 * created by InitFuncKeyAssignment, maps each key to an editor description, and a button's
 * foreground colour is what tells the context menu whether its key is assigned.
 * StartBackupAfterUpload saves the session, snapshots it and any merge files into the temp folder,
 * and hands them to TSIBackup, reporting results through the same handlers the backup events use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;


using Trace = TallyConsoleApplication.Trace;

using System.IO.Ports;
using System.Threading;

using StackExchange.Redis;
using System.Net.Sockets;
using Renci.SshNet;
using System.Threading.Tasks;
using System.Runtime;

namespace TallyConsoleApplication
{

    public partial class frmTallySystem : Form
    {

        /// <summary>
        /// Records the requested state and starts the monitor loop only when the AutoConnectEnable
        /// flag, Config.AutoConnect and enable are all true. A new task is created only if none
        /// exists or the previous one has completed, so repeated calls never run two loops at once.
        /// </summary>
        private static void CheckAutoConnect(frmTallySystem sys, bool enable)
        {
            // With the feature off, neither taskEnable nor AutoConnectState is changed.
            if (!AutoConnectEnable)
            {
                return;
            }

            taskEnable = enable;
            // Switching to DISCONNECT does not stop a running loop; it makes the loop skip its
            // checks on each pass while still waking every 10 seconds.
            AutoConnectState = enable ? AutoConnectStateEnum.CONNECT : AutoConnectStateEnum.DISCONNECT;
            Utils.WriteDebugOutput65("acState=" + AutoConnectState.ToString(), Utils.__FUNCTION__("CheckAutoConnect"), Utils.__LINE__());

            if (Config.AutoConnect && enable && AutoConnectState == AutoConnectStateEnum.CONNECT)
            {
                Utils.WriteDebugOutput65("", Utils.__FUNCTION__("CheckAutoConnect"), Utils.__LINE__());
                if (_autoConnectTask == null || _autoConnectTask.IsCompleted)
                {
                    Utils.WriteDebugOutput65("", Utils.__FUNCTION__("CheckAutoConnect"), Utils.__LINE__());

                    // The loop uses _cts.Token, so _cts must exist before this call; cancelling it
                    // in AutoConnectCleanup ends the loop during its delay or at the next while
                    // check.
                    _autoConnectTask = Task.Run(() => AutoConnectTask(_cts.Token));
                }
            }
        }


        /// <summary>
        /// Each pass walks the system list, probes both sockets of every active system that has
        /// TCPClient objects on both sides, and on the first dead socket tears the session down and
        /// calls connectTSIs. If nothing failed but no current connections are recorded, it
        /// reconnects the same way, which covers a first connect that never succeeded. This runs on
        /// a pool thread: UpdateConnectionMenu(true) is queued with BeginInvoke, while
        /// UpdateFileMenuItemState and UpdateConnectionMenu(false) are called directly from this
        /// thread.
        /// </summary>
        private static async Task AutoConnectTask(CancellationToken token)
        {
            Utils.WriteDebugOutput65("", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
            try
            {
                // Monitor state.
                while (!token.IsCancellationRequested)
                {
                    // Reset every pass so a reconnect in one pass does not suppress the empty-list
                    // check in the next.
                    bool needReconnect = false;

                    Utils.WriteDebugOutput65("acState=" + AutoConnectState.ToString(), Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                    Utils.WriteDebugOutput65($"TsiList={TSISystemList.tsiSystemList.Count} ", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                    // In DISCONNECT state a pass does nothing except the menu update and the
                    // 10-second wait.
                    if (AutoConnectState != AutoConnectStateEnum.DISCONNECT)
                    {
                        foreach (TSISystem value in TSISystemList.tsiSystemList)
                        {
                            // Only check systems that are active and have connected before
                            if ((value.Active == true) && (value.TSISocket != null && value.TSCSocket != null) &&
                              (value.TSISocket.TCPClient != null && value.TSCSocket.TCPClient != null))
                            {
                                // Systems missing either TCPClient are never probed here, so a
                                // system that has not connected yet is only reached through the
                                // empty-connections branch below.
                                Utils.WriteDebugOutput65($"tsi:{value.Name} actv={value.Active} TsiSoc={(value.TSISocket != null)},{(value.TSISocket.TCPClient != null)},{(value.TSISocket.TCPClient.Client != null)}", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());

                                // These states are only written to the debug log; the reconnect
                                // decision rests solely on the two live probes below.
                                var sbState = value.TSISocket.GetConnectState(); // Monitored.
                                var scState = value.TSCSocket.GetConnectState(); // Monitored. 
                                bool tsiAlive = mainFormControl.IsTSISocketConnected(value.TSISocket.TCPClient.Client);
                                bool tscAlive = mainFormControl.IsTSCSocketConnected(value.TSCSocket.TCPClient.Client);

                                Utils.WriteDebugOutput65($"Tsi: ConState={sbState} con'={tsiAlive}", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                                Utils.WriteDebugOutput65($"Tsc: ConState={scState} con'={tscAlive}", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());

                                // One dead socket is enough: losing either the TSI or the TSC link
                                // counts as losing the system.
                                if (!tsiAlive || !tscAlive)
                                {
                                    Utils.WriteDebugOutput65("reconnect triggerd", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                                    // Connection lost, clean up and force reconnect
                                    mainFormControl.DisconnectSession(Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                                    
                                    // The session is cleared first so connectTSIs starts over
                                    // rather than reusing the broken sockets.
                                    mainFormControl.connectTSIs(true, false, false, false);
                                    // BeginInvoke queues the menu update on the UI thread and
                                    // returns without waiting for it.
                                    mainFormControl.BeginInvoke((MethodInvoker)delegate 
                                    {
                                        mainFormControl.UpdateConnectionMenu(true);
                                    });

                                    mainFormControl.UpdateFileMenuItemState(true);
                                    needReconnect = true;
                                    // Only one reconnect is done per pass; the systems after this
                                    // one are probed again on the next pass, after the reconnect.
                                    break;
                                }
                            }
                        }

                        // Attempt reconnect if no reconnect was triggered above
                        if (!needReconnect)
                        {
                            Utils.WriteDebugOutput65("No reconnect attempt", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                            // Reached when every probed system was alive or none qualified; an
                            // empty connection list then triggers the same disconnect-and-connect
                            // sequence.
                            if (mainFormControl.currentTSIConnections.GetCurrentConnections().Count == 0)
                            {
                                Utils.WriteDebugOutput65("No TSI connections list: retry connection", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                                mainFormControl.DisconnectSession(Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());    // clear state.
                                mainFormControl.connectTSIs(true, false, false, false); // Retest state and connect.
                                mainFormControl.BeginInvoke((MethodInvoker)delegate 
                                {
                                    mainFormControl.UpdateConnectionMenu(true);
                                });
                                mainFormControl.UpdateFileMenuItemState(true);
                            }
                        }
                    }

                    // Monitor again in 10 seconds
                    Utils.WriteDebugOutput65("", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                    // Runs on every pass, including passes in DISCONNECT state.
                    mainFormControl.UpdateConnectionMenu(false);
                       
                    // Passing the token means cancellation interrupts the wait at once with
                    // TaskCanceledException rather than after up to 10 seconds.
                    await Task.Delay(TimeSpan.FromSeconds(10), token);
                }
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation is caught here, so the task ends in the completed state and
                // awaiting it in AutoConnectCleanup does not throw.
                Trace.WriteException(ex);
                Utils.WriteDebugOutput65("", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
            }
            catch (Exception ex)
            {
                // Any other exception ends the loop for good; afterwards AutoConnectRunning
                // returns false, and a later CheckAutoConnect(true) starts a fresh task because
                // IsCompleted is true.
                Trace.WriteException(ex);
                Utils.WriteErrorLog($"Critical error in AutoConnectTask: {ex.Message}", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
                Utils.WriteDebugOutput65($"Critical error in AutoConnectTask: {ex.Message}", Utils.__FUNCTION__("AutoConnectTask"), Utils.__LINE__());
            }
        }

        /// <summary>
        /// Method to test state of AutoConnect.
        /// </summary>
        /// <returns></returns>
        private static bool AutoConnectRunning()
        {
            // All three conditions must hold; for example, a loop still alive but switched to
            // DISCONNECT reports false.
            return (_autoConnectTask != null && !_autoConnectTask.IsCompleted && AutoConnectState == AutoConnectStateEnum.CONNECT);
        }

        /// <summary>
        /// Test the TSI connection state - by force.
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        private bool IsTSISocketConnected(Socket socket)
        {
            // hit records the marker of the last step passed, so the catch blocks can log how far
            // the probe got before it failed.
            string hit = Utils.__LINE__();
            if (socket == null)
            {
                Utils.WriteDebugOutput65("null socket found", Utils.__FUNCTION__("IsTSISocketConnected"), Utils.__LINE__());
                return false;
            }

            try
            {
                // Basic connection check
                if (!socket.Connected)
                {
                    Utils.WriteDebugOutput65("Socket not connected", Utils.__FUNCTION__("IsTSISocketConnected"), Utils.__LINE__());
                    return false;
                }

                // The protocol object only supplies the buffer for the zero-length send below.
                TallyConsoleApplication.Communication.TSIProtocol ping = new Communication.TSIProtocol();
                hit = Utils.__LINE__();

                // Test with short timeout to avoid blocking
                if (socket.Poll(1000, SelectMode.SelectRead) && socket.Available == 0)
                {
                    Utils.WriteDebugOutput65("Socket poll indicates disconnected", Utils.__FUNCTION__("IsTSISocketConnected"), Utils.__LINE__());
                    return false;
                }

                // Zero-length send of the TSI ping to probe the socket
                socket.Send(ping.Ping(), 0, SocketFlags.None);
                hit = Utils.__LINE__();

                // If we get here, check if we have any pending data (which shouldn't happen for TSI)
                if (socket.Available > 0)
                {
                    Utils.WriteDebugOutput65("", Utils.__FUNCTION__("IsTSISocketConnected"), Utils.__LINE__());
                    hit = Utils.__LINE__();

                    // Try to peek at the data, but don't consume it
                    byte[] peek = new byte[1];
                    // Peek leaves the byte in the receive buffer for the normal reader, and a
                    // zero-byte result means the peer has shut down.
                    if (socket.Receive(peek, SocketFlags.Peek) == 0)
                    {
                        hit = Utils.__LINE__();
                        Utils.WriteDebugOutput65("", Utils.__FUNCTION__("IsTSISocketConnected"), Utils.__LINE__());
                        return false; // Connection lost
                    }
                }

                hit = Utils.__LINE__();
                Utils.WriteDebugOutput65("", Utils.__FUNCTION__("IsTSISocketConnected"), Utils.__LINE__());
                // Pending data that could be peeked still counts as a live connection.
                return true;
            }
            catch (SocketException ex)
            {
                // Any socket error is treated as a lost connection, which makes AutoConnectTask
                // run its reconnect sequence.
                Utils.WriteDebugOutput65($"Socket error prog={hit} em={ex.Message}", Utils.__FUNCTION__("IsTSISocketConnected"), Utils.__LINE__());
                return false;
            }
            catch (Exception ex)
            {
                Utils.WriteDebugOutput65($"Critical error prog={hit} em={ex.Message}", Utils.__FUNCTION__("IsTSISocketConnected"), Utils.__LINE__());
                return false;
            }
        }

        /// <summary>
        /// Test the TSC connection state - by force.
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        private bool IsTSCSocketConnected(Socket socket)
        {
            // Uses the same probe sequence as IsTSISocketConnected: null check, Connected flag, 1
            // ms read poll, zero-length send, then a peek only when data is pending. It differs
            // only in passing RegisterID(1) as the send buffer, and because the count is 0, no
            // bytes are sent in either case.
            string hit = Utils.__LINE__();
            if (socket == null)
            {
                Utils.WriteDebugOutput65("null socket found", Utils.__FUNCTION__("IsTSCSocketConnected"), Utils.__LINE__());
                return false;
            }

            try
            {
                // Basic connection check
                if (!socket.Connected)
                {
                    Utils.WriteDebugOutput65("Socket not connected", Utils.__FUNCTION__("IsTSCSocketConnected"), Utils.__LINE__());
                    return false;
                }

                hit = Utils.__LINE__();
                
                TallyConsoleApplication.Communication.TSIProtocol ping = new Communication.TSIProtocol();
                hit = Utils.__LINE__();

                // Test with short timeout to avoid blocking
                if (socket.Poll(1000, SelectMode.SelectRead) && socket.Available == 0)
                {
                    hit = Utils.__LINE__();
                    Utils.WriteDebugOutput65("Socket poll indicates disconnected", Utils.__FUNCTION__("IsTSCSocketConnected"), Utils.__LINE__());
                    return false;
                }

                // Zero-length send of the register request to probe the socket
                socket.Send(ping.RegisterID(1), 0, SocketFlags.None);    // Check connection state.
                hit = Utils.__LINE__();

                // If we get here, check if we have any pending data (which shouldn't happen for TSI)
                if (socket.Available > 0)
                {
                    hit = Utils.__LINE__();
                    Utils.WriteDebugOutput65("", Utils.__FUNCTION__("IsTSCSocketConnected"), Utils.__LINE__());
                 
                    // Try to peek at the data, but don't consume it
                    byte[] peek = new byte[1];
                    // Peeking keeps the data for the regular receive path; zero bytes read means
                    // the peer closed the socket.
                    if (socket.Receive(peek, SocketFlags.Peek) == 0)
                    {
                        hit = Utils.__LINE__();
                        Utils.WriteDebugOutput65("", Utils.__FUNCTION__("IsTSCSocketConnected"), Utils.__LINE__());
                        return false; // Connection lost
                    }
                }

                hit = Utils.__LINE__();
                Utils.WriteDebugOutput65("", Utils.__FUNCTION__("IsTSCSocketConnected"), Utils.__LINE__());
                return true;
            }
            catch (SocketException exs)
            {
                // Returning false here makes the caller treat the whole system as disconnected.
                Utils.WriteDebugOutput65($"Socket error prog={hit} em={exs.Message}", Utils.__FUNCTION__("IsTSCSocketConnected"), Utils.__LINE__());
                return false;
            }
            catch (Exception exc)
            {
                Utils.WriteDebugOutput65($"Critical error prog={hit} em={exc.Message}", Utils.__FUNCTION__("IsTSCSocketConnected"), Utils.__LINE__());
                return false;
            }
        }
        /// <summary>
        /// Check if a TSI connection is active.
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        private bool old_IsTSISocketConnected(Socket socket)
        {
            // The older probe order is send, then poll, then an unconditional peek, with no null
            // or Connected check first. Only SocketException is caught, so any other exception
            // reaches the caller.
            try
            {
                // Zero-length send of the TSI ping.
                TallyConsoleApplication.Communication.TSIProtocol ping = new Communication.TSIProtocol();
                socket.Send(ping.Ping(), 0, SocketFlags.None);

                // Wait for data on socket, but with a short timeout.
                if (socket.Poll(1000, SelectMode.SelectRead) && socket.Available == 0)
                    return false;

                // Validate data is still there by testing connection.
                byte[] buff = new byte[1];
                // Unlike the newer probe, this peek runs even when Available is zero.
                if (socket.Receive(buff, SocketFlags.Peek) == 0)
                    return false;

                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Test the TSC connection state.
        /// </summary>
        /// <param name="socket"></param>
        /// <returns></returns>
        private bool old_IsTSCSocketConnected(Socket socket)
        {
            // Same older order as old_IsTSISocketConnected, with RegisterConsole supplying the
            // buffer for the zero-length send.
            try
            {
                // Zero-length send of the register console request.
                TallyConsoleApplication.Communication.TSIProtocol ping = new Communication.TSIProtocol();
                socket.Send(ping.RegisterConsole(), 0, SocketFlags.None);

                // Wait for data on socket, but with a short timeout.
                if (socket.Poll(1000, SelectMode.SelectRead) && socket.Available == 0)
                    return false;

                // Validate data is still there by testing connection.
                byte[] buff = new byte[1];
                if (socket.Receive(buff, SocketFlags.Peek) == 0)
                    return false;

                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Stop AutoConnect when we are done with the GUI and shut down.
        /// </summary>
        private static async Task AutoConnectCleanup()
        {
            // With the feature off, the token and task are left as they are.
            if (!AutoConnectEnable) 
                return;

            Console.WriteLine("Cleaning up...");
            Utils.WriteDebugOutput65("(cleanup)", Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());

            // Cancellation requested
            if (_cts != null)
            {
                // Cancelling interrupts the 10-second Task.Delay inside AutoConnectTask, whose own
                // catch turns it into a normal completion.
                _cts.Cancel();
                Utils.WriteDebugOutput65("(cancellation requested)", Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());
                
                // Wait a bit for the task to respond to cancellation
                await Task.Delay(500);
            }
            else
                Utils.WriteErrorLog("CancellationTokenSource is null", Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());

            if (_autoConnectTask != null)
            {
                try
                {
                    // Wait for the task to complete
                    if (!_autoConnectTask.IsCompleted)
                    {
                        Utils.WriteDebugOutput65("(waiting for task to complete)", Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());
                        // AutoConnectTask catches its own exceptions, so this await normally
                        // completes without throwing; the catches below log anything that still
                        // escapes.
                        await _autoConnectTask;
                    }
                }
                catch (TaskCanceledException)
                {
                    // This is expected
                    Utils.WriteDebugOutput65("(task cancelled, exiting cleanup)", Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());
                }
                catch (AggregateException ex) when (ex.InnerExceptions.All(e => e is TaskCanceledException))
                {
                    // This is also expected when cancellation is requested
                    Utils.WriteDebugOutput65("(task aggregate cancelled, ignoring)", Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());
                }
                catch (Exception ex)
                {
                    // Unexpected failures are logged, and cleanup still completes.
                    Utils.WriteErrorLog("AutoConnectTask error: " + ex.Message, Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());
                }
            }
            else
                Utils.WriteErrorLog("AutoConnectTask is null", Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());

            Utils.WriteDebugOutput65("(cleanup completed)", Utils.__FUNCTION__("AutoConnectCleanup"), Utils.__LINE__());
        }


        /// <summary>
        /// A blocking version of the cleanup: Wait holds the calling thread until the task ends,
        /// and any failure arrives wrapped in AggregateException, whose inner messages are each
        /// logged.
        /// </summary>
        private static void old_AutoConnectCleanup()
        {
            if (!AutoConnectEnable)
                return;

            Console.WriteLine("Cleaning up...");
            Utils.WriteDebugOutput65("(cleanup)", Utils.__FUNCTION__("old_AutoConnectCleanup"), Utils.__LINE__());

            // Cancellation requested
            if (_cts != null)
            { 
                _cts.Cancel();
                Utils.WriteDebugOutput65("(cancelled)", Utils.__FUNCTION__("old_AutoConnectCleanup"), Utils.__LINE__());
            }
            else
                Utils.WriteErrorLog("CancellationTokenSource is null", Utils.__FUNCTION__("old_AutoConnectCleanup"), Utils.__LINE__());

            if (_autoConnectTask != null)
            {
                try
                {
                    // Returns only after the loop has observed the cancellation and exited.
                    _autoConnectTask.Wait();
                    Utils.WriteDebugOutput65("(complete)", Utils.__FUNCTION__("old_AutoConnectCleanup"), Utils.__LINE__());
                }
                catch (AggregateException ex)
                {
                    foreach (var e in ex.InnerExceptions)
                        Utils.WriteErrorLog("AutoConnectTask error: " + e.Message, Utils.__FUNCTION__("old_AutoConnectCleanup"), Utils.__LINE__());
                }
            }
            else
                Utils.WriteErrorLog("AutoConnectTask is null", Utils.__FUNCTION__("old_AutoConnectCleanup"), Utils.__LINE__());

            Utils.WriteDebugOutput65("(returning)", Utils.__FUNCTION__("old_AutoConnectCleanup"), Utils.__LINE__());
        }

        /// <summary>
        /// Adds a Function Key to the Editor.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="fklv"></param>
        public void AddFunctionKeyOnUIThread(Keys key, FuncKeyLookupValue fklv)
        {
            // Calls made before the main form control is set are dropped silently.
            if (mainFormControl == null)
                return;

            // From a worker thread, the method re-posts itself with BeginInvoke and returns before
            // the key is actually added.
            if (!this.InvokeRequired)
            {
                if (FuncKeyLookup == null)
                    return;
                // A duplicate key keeps the first value and is only logged, because Dictionary.Add
                // would throw on it.
                if (!FuncKeyLookup.ContainsKey(key))
                    FuncKeyLookup.Add(key, fklv);
                else
                    Utils.WriteErrorLog(string.Format("Duplicate function key {0} found ", key.ToString()), Utils.__FUNCTION__("AddFunctionKeyOnUIThread"), Utils.__LINE__());
            }
            else
                this.BeginInvoke(new Action<Keys, FuncKeyLookupValue>(AddFunctionKeyOnUIThread), key, fklv);
        }

        /// <summary>
        /// Enables a Function Key 
        /// </summary>
        public void EnableFuncKeyButtonsOnUIThread()
        {
            // Dropped silently before the main form control is set; FuncKeyLookup has no null
            // check here, so InitFuncKeyAssignment must already have run.
            if (mainFormControl == null)
                return;
            if (!this.InvokeRequired)
            {
                // Each stored key is mapped to its button by name; a key outside F5 to F10 yields
                // a null button, which EnableFunctionKeyButtons ignores.
                if (FuncKeyLookup.Count > 0)
                {
                    // Enable buttons
                    foreach (KeyValuePair<Keys, FuncKeyLookupValue> pair in FuncKeyLookup)
                    {
                        Glass.GlassButton gButton = FindFuncKeyButton(pair.Key);
                        EnableFunctionKeyButtons(gButton);
                    }
                }
            }
            else
                this.BeginInvoke((MethodInvoker)EnableFuncKeyButtonsOnUIThread);
        }

        /// <summary>
        /// Builds a table-type and parameter pair describing the editor on screen and stores it
        /// under the pressed key. hasAlreadyBeenAssignedInCurrentSession starts true and is cleared
        /// when the key is already in use or another key already holds the same pair; the key is
        /// added only while the flag stays true.
        /// </summary>
        private void AssignFuncKeyToEditor(Keys keyPress, Glass.GlassButton button)
        {
            bool hasAlreadyBeenAssignedInCurrentSession = true;
            TableType currentTableType = TableType.UNKNOWN;
            string currentTableParameter = "";

            // Do nothing if editor has already been assigned to a function key in the current session
            if (!FuncKeyLookup.ContainsKey(keyPress))
            {
                // Get the TableType of the current editor
                currentTableType = GetCurrentTableType((IList)currentGridView.DataSource);
                if (_currentSelectedTreeNode != null)
                {
                    // The parameter defaults to the selected tree node's text, or stays empty when
                    // no node is selected.
                    currentTableParameter = _currentSelectedTreeNode.Text;
                }

                // For the four tally-area table types, both the type and the parameter are
                // replaced by what PlantLayoutGridviewID reports for the selected node.
                if (currentTableType == TableType.LEGACY_TALLY_AREAS
                    || currentTableType == TableType.SINGLE_CR_TALLY_AREA_LIST
                    || currentTableType == TableType.MULTI_TALLY_AREAS
                    || currentTableType == TableType.MULTI_CR_TALLY_AREA_LIST)
                {
                    // Get the currently selected plant layout's ID for the TALLY_AREAS
                    // and SINGLE_CR_TALLY_AREA_LIST case
                    PlantLayoutGridviewID(_currentSelectedTreeNode, out currentTableType, out currentTableParameter);

                }
                else if (currentTableType == TableType.RESOURCE_INPUT_ITEMS
                    || currentTableType == TableType.RESOURCE_OUTPUT_ITEMS
                    || currentTableType == TableType.RESOURCE_IO_ITEMS)
                {
                    // Resource items use the selected node's name as parameter
                    currentTableParameter = _currentSelectedTreeNode.Name;
                }

                // Tally Map Layout
                if (TitleText.StartsWith("Tally Map Layout - "))
                {
                    // A matching title overrides any earlier choice; for example, the title "Tally
                    // Map Layout - North" gives TALLY_MAPS_LAYOUT with parameter "North".
                    currentTableType = TableType.TALLY_MAPS_LAYOUT;
                    currentTableParameter = TitleText.Substring("Tally Map Layout - ".Length);
                }

                // Check if the current editor has already been assigned to a function key
                foreach (var val in FuncKeyLookup.Values)
                {
                    // Parameters are compared as strings with ==; the loop does not break, so a
                    // message appears for each entry that matches.
                    if ((val.TypeTable == currentTableType) && (val.Parameters == currentTableParameter))
                    {
                        hasAlreadyBeenAssignedInCurrentSession = false;
                        MessageBox.Show("Can not assign. \nEditor already assigned to a Function Key.", "Function Key Assignment");
                    }
                }
            }
            else
            {
                // The key is already taken, so nothing is added and no message is shown.
                hasAlreadyBeenAssignedInCurrentSession = false;
            }

            if (hasAlreadyBeenAssignedInCurrentSession)
            {
                // The window title is stored with the entry alongside the table type and
                // parameter.
                FuncKeyLookup.Add(keyPress, new FuncKeyLookupValue(currentTableType, currentTableParameter, TitleText));
                EnableFunctionKeyButtons(button);

                // The session is flagged as modified only after an entry has actually been added.
                SetModifiedSession(true, false);
            }
        }

        /// <summary>
        /// Maps F5 to F10 to the button of the same name, searching mainFormControl and all its
        /// children. The first match is cast to GlassButton; when nothing is found the result is
        /// null.
        /// </summary>
        private static Glass.GlassButton FindFuncKeyButton(Keys key)
        {
            string buttonName = "";
            switch (key)
            {
                case Keys.F5:
                    buttonName = "F5Button";
                    break;
                case Keys.F6:
                    buttonName = "F6Button";
                    break;
                case Keys.F7:
                    buttonName = "F7Button";
                    break;
                case Keys.F8:
                    buttonName = "F8Button";
                    break;
                case Keys.F9:
                    buttonName = "F9Button";
                    break;
                case Keys.F10:
                    buttonName = "F10Button";
                    break;
                default:
                    break;
            }

            Glass.GlassButton gButton = null;
            Control[] ctrls = mainFormControl.Controls.Find(buttonName, true);
            if (ctrls.Length != 0)
                gButton = (Glass.GlassButton)ctrls[0];

            return gButton;
        }

        private Keys FindFuncKey(string keyName)
        {
            // Keys.F serves as the not-found result, which contMenuFuncKeys_ItemClicked checks for
            // before acting.
            Keys key = Keys.F;
            switch (keyName)
            {
                case "F5Button":
                    key = Keys.F5;
                    break;
                case "F6Button":
                    key = Keys.F6;
                    break;
                case "F7Button":
                    key = Keys.F7;
                    break;
                case "F8Button":
                    key = Keys.F8;
                    break;
                case "F9Button":
                    key = Keys.F9;
                    break;
                case "F10Button":
                    key = Keys.F10;
                    break;
                default:
                    break;
            }

            return key;
        }

        private void DisplayEditorAssignToFuncKey(Keys keyPress)
        {
            // Keys with no stored editor do nothing.
            if (!FuncKeyLookup.ContainsKey(keyPress))
                return;

            FuncKeyLookupValue editor = FuncKeyLookup[keyPress];
            try
            {
                // Any navigation error is turned into a message box instead of propagating to the
                // key handler.
                NavigateToTable(editor.TypeTable, editor.Parameters, true);
            }
            catch (Exception)
            {
                MessageBox.Show("Error! \nCan not navigate to the editor.", "Function Key Assignment");
            }
        }

        private void contMenuFuncKeys_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ContextMenuStrip contMenu = (ContextMenuStrip)sender;
            if (contMenu == null)
                return;

            if (contMenu.SourceControl == null)
                return;

            // SourceControl is the button the menu was opened on, and its name decides which key
            // the action applies to.
            Keys keyPress = FindFuncKey(contMenu.SourceControl.Name);
            if (keyPress == Keys.F)
                return;

            Glass.GlassButton gButton = (Glass.GlassButton)contMenu.SourceControl;

            // Unassigning greys the button even when the key had no entry.
            if (e.ClickedItem == ContMenuItemUnassignKey)
            {
                // Unassign a Function key on the current session
                if (FuncKeyLookup.ContainsKey(keyPress))
                    FuncKeyLookup.Remove(keyPress);

                DisableFunctionKeyButtons(gButton);
            }
            else if (e.ClickedItem == ContMenuItemAssignKey)
            {
                // Keys that are already assigned are ignored here, before AssignFuncKeyToEditor
                // runs its own duplicate checks.
                if (FuncKeyLookup.ContainsKey(keyPress))
                    return;

                // Assign the current editor to a Function key on the current session
                AssignFuncKeyToEditor(keyPress, gButton);
            }
        }

        /// <summary>
        /// Reads assignment state from the button's foreground: White, set by
        /// EnableFunctionKeyButtons, enables only Unassign; any other colour, such as the Silver
        /// set by DisableFunctionKeyButtons, enables only Assign. Changing either colour changes
        /// which menu item is offered.
        /// </summary>
        private void contMenuFuncKeys_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip contMenu = (ContextMenuStrip)sender;
            if (contMenu == null)
                return;

            if (contMenu.SourceControl == null)
                return;

            // Update the enabled state of the items
            if (contMenu.SourceControl.ForeColor == Color.White)
            {
                ContMenuItemUnassignKey.Enabled = true;
                ContMenuItemAssignKey.Enabled = false;
            }
            else
            {
                ContMenuItemUnassignKey.Enabled = false;
                ContMenuItemAssignKey.Enabled = true;
            }
        }

        private void DisableFunctionKeyButtons(Glass.GlassButton gButton)
        {
            // Disable if key has no editor assigned
            if (gButton == null)
                return;

            // update button color
            gButton.BackColor = Color.DarkGray;
            // Silver foreground is what contMenuFuncKeys_Opening treats as an unassigned key.
            gButton.ForeColor = Color.Silver;
            gButton.InnerBorderColor = Color.White;
        }

        
        private void EnableFunctionKeyButtons(Glass.GlassButton gButton)
        {
            // No button to update
            if (gButton == null)
                return;

            // update button color
            gButton.BackColor = Color.Black;
            // White foreground is the marker contMenuFuncKeys_Opening reads as an assigned key.
            gButton.ForeColor = Color.White;
            gButton.InnerBorderColor = Color.White;
        }

        /// <summary>
        /// Greys all six buttons and then replaces FuncKeyLookup with an empty dictionary,
        /// discarding every earlier assignment so that button colours and the lookup agree.
        /// </summary>
        private void InitFuncKeyAssignment()
        {
            #region "initialize function key buttons in the UI"

            List<Glass.GlassButton> buttonsList = new List<Glass.GlassButton>();
            buttonsList.Add(F5Button);
            buttonsList.Add(F6Button);
            buttonsList.Add(F7Button);
            buttonsList.Add(F8Button);
            buttonsList.Add(F9Button);
            buttonsList.Add(F10Button);

            // Disable buttons
            foreach (var button in buttonsList)
            {
                DisableFunctionKeyButtons(button);
            }
            #endregion

            FuncKeyLookup = new Dictionary<Keys, FuncKeyLookupValue>();
        }

        /// <summary>
        /// Each call adds one to the failure count; for example, after three failed systems the
        /// label reads "Config backup failed for 3 TSI(s)...". From another thread it uses Invoke,
        /// so the caller waits until the label has been updated.
        /// </summary>
        private void AddFailedStatusToBackupStatusToolbar()
        {
            if (!this.InvokeRequired)
            {
                backupProgressLabel.Image = Properties.Resources.warning_icon;

                backupProgressLabel.BorderStyle = Border3DStyle.SunkenOuter;
                backupProgressLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;

                // The lock keeps the counter increment and the label text in step with the reset
                // in RemoveFailedBackupStatusInToolbar.
                lock (updateBackupStatusBarLock)
                {
                    backupStatusBarItemCount++;
                    backupProgressLabel.Text = "Config backup failed for " + backupStatusBarItemCount + " TSI(s)...";
                }
            }
            else
                this.Invoke((MethodInvoker)delegate
                {
                    AddFailedStatusToBackupStatusToolbar();
                });
        }

        /// <summary>
        /// Clears the icon, border sides and text, and resets the counter to 0 so the next failure
        /// shows a count of 1; the border style set on failure is left as it is.
        /// </summary>
        private void RemoveFailedBackupStatusInToolbar()
        {
            if (!this.InvokeRequired)
            {
                backupProgressLabel.Image = null;
                backupProgressLabel.BorderSides = ToolStripStatusLabelBorderSides.None;

                lock (updateBackupStatusBarLock)
                {
                    backupStatusBarItemCount = 0;
                    backupProgressLabel.Text = "";
                }
            }
            else
                this.Invoke((MethodInvoker)delegate
                {
                    RemoveFailedBackupStatusInToolbar();
                });
        }

        /// <summary>
        /// Returns the TSIBackup object when Start reports OK, and null on every other route, each
        /// of which calls backupProc_FailedBackup. On an OK start, backupProc_FinishedBackup is
        /// called right away with the text "backup Successful".
        /// </summary>
        public TSIBackup StartBackupAfterUpload(TSISystem tsi)
        {
            TSIBackup.BackupState backupState;
            OrderedDictionary backupFiles = new OrderedDictionary();
            TSIBackup backup = new TSIBackup();

            // Handlers are attached before Start so events raised during the start are received.
            backup.BackupConnect += new BackupConnectHandler(backupProc_BackupConnect);
            backup.FailedBackup += new FailedBackupHandler(backupProc_FailedBackup);
            backup.FinishedBackup += new FinishedBackupHandler(backupProc_FinishedBackup);
            backup.ProgressChanged += new ProgressChangedHandler(backupProc_ProgressChanged);

            try
            {
                Session session = new Session(mainFormControl);
                Exception ex = null;

                // When saving fails, SaveSession fills ex, which is passed on to the failure
                // handler below.
                if (session.SaveSession(Session.Filename, ref ex))
                {
                    // reset session modified flag after save.
                    SetModifiedSession(false);

                    // Create a copy of the session file so it won't be altered by subsequent backups
                    // and other actions in the application..
                    string newSessionPath = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tc2";
                    Trace.TraceEvent("Copy current session to " + newSessionPath + " prior to TSI backup");
                    // The GUID-based name keeps each snapshot distinct, because File.Copy will not
                    // overwrite an existing file.
                    File.Copy(Session.Filename, newSessionPath);

                    FileInfo fi = new FileInfo(Session.Filename);
                    // This default exception is the error reported when the session file is not
                    // found after saving.
                    Exception xys = new Exception();
                    Utils.ValidateFile(fi, "", Utils.__FUNCTION__("StartBackupAfterUpload"), Utils.__LINE__());
                    if (fi.Exists)
                    {
                        // Keys are bare file names, so two entries with the same name make
                        // OrderedDictionary.Add throw; the outer catch then reports the failure.
                        backupFiles.Add(fi.Name, newSessionPath);
                        // Every metadata entry named merge_file adds one more copied file to the
                        // backup set.
                        for (int m = 0; m < Session.metadataEntries.Count; m++)
                        {
                            if (Session.metadataEntries[m].FieldName == "merge_file")
                            {
                                string sessMergePath = MergeSessionInfo.ToMergeSessionInfoObject(Session.metadataEntries[m].Value).Filename;
                                string mergeFilePath = sessMergePath;

                                // A relative merge path is resolved against the session file's
                                // folder by briefly switching the process current directory; for
                                // example, a session in C:\Sessions with "merge\a.tc2" resolves to
                                // C:\Sessions\merge\a.tc2.
                                if (!Path.IsPathRooted(sessMergePath))
                                {
                                    string oldDir = Directory.GetCurrentDirectory();
                                    Directory.SetCurrentDirectory(fi.DirectoryName);
                                    mergeFilePath = Path.GetFullPath(sessMergePath);
                                    Directory.SetCurrentDirectory(oldDir);
                                }

                                // Create a copy of the merge file so it won't be altered by subsequent backups
                                // and other actions in the application.
                                FileInfo mergeFileInfo = new FileInfo(mergeFilePath);
                                Random rnd = new Random();
                                // A random number is prefixed so the copy keeps the original file
                                // name at its end.
                                string mergeFileCopy = Path.GetTempPath() + rnd.Next().ToString() + mergeFileInfo.Name;
                                File.Copy(mergeFilePath, mergeFileCopy);
                                backupFiles.Add(mergeFileInfo.Name, mergeFileCopy);
                            }
                        }

                        // Start the backup process.
                        backupState = backup.Start(new List<TSISystem> { tsi }, backupFiles);
                        // Any state other than OK is reported as a failure, and null is returned.
                        if (backupState != TSIBackup.BackupState.OK)
                        {
                            Trace.LogError(GetLogTimeStampHeader(tsi) + " Backup failed during initialization");

                            Exception backupError;
                            // Only the size-limit case gets its own message; Config.MaxBackupSize
                            // is expressed in KB.
                            if (backupState == TSIBackup.BackupState.ERROR_EXCEED_MAX_BCKUP_SIZE)
                            {
                                backupError = new Exception("Backup file size exceeded set limit of " + Config.MaxBackupSize + "KB");
                                Trace.LogError(GetLogTimeStampHeader(tsi) + " Failure reason: Backup file size exceeded set limit of " + Config.MaxBackupSize + "KB");
                            }
                            else
                            {
                                backupError = new Exception("Backup failed during initialization");
                            }

                            
                            backupProc_FailedBackup(this,
                                                    new FailedBackupEventArgs(tsi,
                                                        backupError,
                                                        backupState));



                            return null;
                        }
                        else
                            backupProc_FinishedBackup(this,
                                                      new FinishedBackupEventArgs(new List<TSISystem> { tsi },
                                                                                  "backup Successful"));

                        return backup;
                    }
                    else
                    {
                        // don't put modal dialogs here
                        backupProc_FailedBackup(this, new FailedBackupEventArgs(tsi, xys, TSIBackup.BackupState.ERROR));
                    }
                }
                else
                {
                    // Save failures are reported with ERROR_SAVE and logged, with a separate line
                    // for an IOException such as a locked file.
                    backupState = TSIBackup.BackupState.ERROR_SAVE;
                    Trace.WriteException(ex);
                    backupProc_FailedBackup(this, new FailedBackupEventArgs(tsi, ex, backupState));

                    // don't put modal dialogs here
                    Trace.LogError(GetLogTimeStampHeader(tsi) + " Error saving session file " + Session.Filename);
                    if (ex is IOException)
                    {
                        Trace.LogError("IO exception occurred while saving file " + Session.Filename + ".  File might be locked or in use.");
                    }
                    else
                    {
                        Trace.LogError("An unknown exception occurred while saving file " + Session.Filename);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed file copy, is reported as a general backup
                // error.
                backupProc_FailedBackup(this, new FailedBackupEventArgs(tsi, ex, TSIBackup.BackupState.ERROR));
                return null;
            }

        }

        private string GetLogTimeStampHeader(TSISystem tsi)
        {
            // Produces text such as "[10:15:30 AM - Line1]"; the time follows the current
            // culture's long time format, and an empty name shows as "<no name>".
            return string.Format("[{0} - {1}]", DateTime.Now.ToLongTimeString(), (string.IsNullOrEmpty(tsi.Name) ? "<no name>" : tsi.Name));
        }

        /// <summary>
        /// Sets the scheduler init object's message sender to BACKUP_IN_PROGRESS with the latest
        /// percent, then appends a line such as "... Backup progress: 40%" to the session log.
        /// </summary>
        private void backupProc_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            e.TSISystem.scheduler.GetInitObject().messageSender.progressState = ProgressState.BACKUP_IN_PROGRESS;
            e.TSISystem.scheduler.GetInitObject().messageSender.progressPercent = e.Progress;

            // log in the UI
            backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Backup progress: " + e.Progress + "%");
        }

        /// <summary>
        /// For every system in the event, it schedules the end-of-configuration step and runs the
        /// backup query, then appends a success line and a details line to the session log.
        /// </summary>
        private void backupProc_FinishedBackup(object sender, FinishedBackupEventArgs e)
        {
            foreach (TSISystem tsi in e.TSISystem)
            {
                // Generate the TSI schedule configuration configs post-backup
                tsi.scheduler.ScheduleEndTSIConfiguration();
                tsi.RunBackupQuery();

                // log in the UI
                backupSessionLog.AppendLine(GetLogTimeStampHeader(tsi) + " Backup successful");
                backupSessionLog.AppendLine(GetLogTimeStampHeader(tsi) + " Backup Details: " + e.FinishedBackupInfo);
            }
        }
    }
}
