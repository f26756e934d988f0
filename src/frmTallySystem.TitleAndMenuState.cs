/*
 * Keeps the main console form's title bar, window icon, status label and File, Edit, View and
 * connection menus in step with the current session and the Redis-mode setting, and re-derives raw
 * expressions across all configuration tables. Most methods first check InvokeRequired and, when
 * called off the UI thread, re-post themselves through Invoke or BeginInvoke, so control changes
 * happen on the UI thread. Session state is shared through static Session and Config members:
 * SetActiveSession and SetModifiedSession change it, then UpdateSessionRedisStatus,
 * SetTallyConsoleIcon and RefreshTitleHeader read it to rebuild the icon and title. The
 * configuration menu handler can switch Redis mode, and it does so in a set order of disconnect,
 * mode update and reconnect. A TSI's stored backup hash is checked against an MD5 hash of the
 * local session file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Renci.SshNet;
using System.Runtime.Remoting.Channels;
using System.Reflection.Emit;
using System.Runtime.Remoting.Lifetime;
using TallyConsoleApplication;
using System.Security.Cryptography.X509Certificates;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : System.Windows.Forms.Form
    {
        /// <summary>
        /// Opens the configuration dialog and, on OK, applies the saved settings. If the Redis-mode
        /// flag changed, it tears down the connections and brings the console up again in the new
        /// mode. Cancel leaves Config and the connections as they were.
        /// </summary>
        private void configurationToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Captured before the dialog, because LoadRegistrySettings overwrites Config on OK and
            // the old value is needed to detect a change of mode.
            bool redisModeWas = Config._SendCFGToRedis;

            // Copied from Connect than Connect has been totally refactored
            Config.LoadDefaultDirectorySettings();
            // Both loads run before the dialog is constructed, so the form opens with the stored
            // directory and registry values.
            Config.LoadConfigRegistrySettings();

            newConfigForm = new frmConfiguration();

            if (newConfigForm.ShowDialog() == DialogResult.OK)
            {
                // Re-reads what the dialog saved, so Config holds the new values before the mode
                // tests below run.
                LoadRegistrySettings();
                if (Config._SendCFGToRedis)
                {
                    // Fail safe if cancel has occurred and not checked in code that it wouldn't create entry in list
                    CheckAndEditTSIListFile();
                }

                // Only a change of mode triggers the disconnect sequence; saving with the same
                // mode keeps the existing connections untouched.
                if (Config._SendCFGToRedis != redisModeWas)
                {
                    // Holds the new mode while Config is forced to false for the disconnect,
                    // because Config is the only other place the value lives.
                    bool savedRedisMode = Config._SendCFGToRedis;

                    // We need to call disconnect first before we change the redis mode or it will
                    // confuse the mode in the disconnect process messing printouts
                    // This is a bit of a dance but the order -> setredismode doing important things - double invoke
                    Config._SendCFGToRedis = false;
                    // Runs while the flag reads false, so the disconnect path takes its non-Redis
                    // route, as the comment above requires.
                    DisconnectReconnect(); /* For correct closing of sockets */
                    // The new mode is passed as an argument because Config still reads false at
                    // this point.
                    UpdateActiveTSIRedisMode(savedRedisMode);
                    // The File menu is reset to its non-current state here, before any connection
                    // in the new mode exists.
                    UpdateFileMenuItemState(false);

                    // Restored only after the disconnect and mode update, so everything from here
                    // on sees the new mode.
                    Config._SendCFGToRedis = savedRedisMode;

                    // Only entering Redis mode schedules a connection and opens the temp folder;
                    // leaving Redis mode does neither here.
                    if (Config._SendCFGToRedis)
                    {
                        DelayedConnect();
                    }

                    if (Config._SendCFGToRedis)
                    { 
                        Config.OpenTempFolder(false); 
                    }
                }
            }
        }

        // This really boils down to Session.SessionFileHasRedisTSIs - which exactly why we don't want to keep resetting it
        void SetTallyConsoleIcon(frmTallySystem ts)
        {
            // Nothing happens until mainFormControl is set. Thread marshalling goes through
            // mainFormControl, while the icon itself is set on the form passed as ts.
            if (mainFormControl != null)
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    if (ts == null)
                    {
                        // This should never happen - this is most definitely bad if so!
                        Utils.WriteErrorLog("Call with 'ts' null object", Utils.__FUNCTION__("SetTallyConsoleIcon"), Utils.__LINE__(3518), Utils.ErrorLogMode.FILE, true);
                        return;
                    }
                    // Logic explanation:
                    // If in REDIS mode show red icon if no active TSIs OR if the 'session' file contains no Redis TSIs (or no TSIs at all)
                    // If we add Redis TSIs at a later time the client must reload for this to change HOWEVER this is correct as the
                    // session file knows nothing about any Redis "options" that are in the list of options that are not in a session file
                    if (Config._SendCFGToRedis)
                    {
                        // In Redis mode the icon depends only on SessionFileHasRedisTSIs, which
                        // UpdateSessionRedisStatus computes, and not on live connection state. A
                        // session with no matching Redis TSIs gets the cancelled icon.
                        if (Session.SessionFileHasRedisTSIs)
                        {
                            ts.Icon = TallyConsoleApplication.Properties.Resources.TC3_Icon;
                        }
                        else
                        {
                            ts.Icon = TallyConsoleApplication.Properties.Resources.TC3_Cancelled_Icon;
                        }
                    }
                    else
                    {
                        // Outside Redis mode the same icon is always used, whatever the session
                        // contains.
                        ts.Icon = TallyConsoleApplication.Properties.Resources.TC2_Icon;
                    }
                }
                else
                {
                    // Invoke blocks the calling thread until the UI thread has set the icon, and
                    // the same ts is passed through.
                    mainFormControl.Invoke(new SetTallyConsoleIconDelegate(SetTallyConsoleIcon), new object[] { ts });
                }
            }
        }

        /// <summary>
        /// Rebuilds the raw expression of every input of every tally map. Unlike the grid updates
        /// below, it sends nothing to a TSI, and it does no change detection or validation.
        /// </summary>
        public void UpdateTallyMapInputRawExpressions()
        {
            if (!this.InvokeRequired)
            {
                foreach (TallyMap tallyMap in Tables.tallyMapList)
                {
                    foreach (TallyMapInput tallyMapKeyInput in tallyMap.GetTallyMapInputs())
                    {
                        tallyMapKeyInput.UpdateRawExpression();
                    }
                }
            }
            else
            {
                // Invoke rather than BeginInvoke, so a caller on another thread does not continue
                // until the rebuild is complete.
                this.Invoke(new MethodInvoker(UpdateTallyMapInputRawExpressions));
            }
        }

        /// <summary>
        /// For each UMD device, it rebuilds the raw expression. Only when the text actually changed
        /// and the grid row passes passive validation does it push that device's configuration to
        /// the TSI; unchanged or invalid rows stay local.
        /// </summary>
        public void UpdateUMDGridViewRawExpressions()
        {
            if (!this.InvokeRequired)
            {
                for (int index = 0; index < Tables.umdDeviceList.Count; index++)
                {
                    UMDDevice umdDevice = Tables.umdDeviceList[index];
                    // Captured before UpdateRawExpression so that a change can be detected. The C#
                    // string != operator compares content, so an identical rebuilt expression
                    // counts as unchanged.
                    string oldRawExpression = umdDevice.RawExpression;
                    umdDevice.UpdateRawExpression();
                    if (oldRawExpression != umdDevice.RawExpression)
                    {
                        // The loop index is used as the grid row index, so row i of UMDGridView
                        // must correspond to umdDeviceList[i] for the right row to be validated.
                        if (UMDGridView_PassiveValidation(UMDGridView, index).IsValid == true)
                        {
                            UpdateTSIConfiguration(umdDevice);
                        }
                    }
                }

            }
            else
            {
                this.Invoke(new MethodInvoker(UpdateUMDGridViewRawExpressions));
            }
        }

        /// <summary>
        /// Applies to destinations the same change-then-validate rule used for UMD devices: only a
        /// changed expression on a row that passes passive validation is sent to the TSI.
        /// </summary>
        public void UpdateDestinationGridViewRawExpressions()
        {
            if (!this.InvokeRequired)
            {
                for (int index = 0; index < Tables.destList.Count; index++)
                {
                    Destination dest = Tables.destList[index];
                    string oldRawExpression = dest.RawExpression;
                    dest.UpdateRawExpression();
                    if (oldRawExpression != dest.RawExpression)
                    {
                        // As with UMD devices, row i of destGridView is assumed to correspond to
                        // destList[i].
                        if (destGridView_PassiveValidation(destGridView, index).IsValid == true)
                        {
                            UpdateTSIConfiguration(dest);
                        }
                    }
                }

            }
            else
            {
                this.Invoke(new MethodInvoker(UpdateDestinationGridViewRawExpressions));
            }
        }

        /// <summary>
        /// Walks every GPI output of every output unit. Any output whose raw expression changed is
        /// sent to the TSI together with its owning interface unit. Unlike the UMD and destination
        /// grids, no passive validation is applied before sending.
        /// </summary>
        public void UpdateGPIOutputGridViewRawExpressions()
        {
            if (!this.InvokeRequired)
            {
                // One wrapper is reused for every output: device is set once per unit and
                // statusOutput once per output, before each UpdateTSIConfiguration call.
                UpdateStatusOutputControlWrapper updateInformation = new UpdateStatusOutputControlWrapper();
                foreach (GPIOutputUnit interfaceUnit in Tables.gpiOutList)
                {
                    // Set at unit level, so every output in this unit is reported with the same
                    // interface unit.
                    updateInformation.device = interfaceUnit.InterfaceUnit;
                    foreach (GPIOutput statusOutput in interfaceUnit.GPIOutput)
                    {
                        string oldRawExpression = statusOutput.RawExpression;
                        // Assigned before the expression is rebuilt; the wrapper therefore already
                        // points at this output whether or not a send follows.
                        updateInformation.statusOutput = statusOutput;
                        statusOutput.UpdateRawExpression();
                        if (oldRawExpression != statusOutput.RawExpression)
                        {
                            UpdateTSIConfiguration(updateInformation);
                        }
                    }
                }

            }
            else
            {
                this.Invoke(new MethodInvoker(UpdateGPIOutputGridViewRawExpressions));
            }
        }

        /// <summary>
        /// Applies to the LEDs of every control panel the same pattern as the GPI outputs: it
        /// rebuilds each LED's expression and sends only the ones that changed, paired with their
        /// panel, without grid validation.
        /// </summary>
        public void UpdateLEDOutputGridViewRawExpressions()
        {
            if (!this.InvokeRequired)
            {
                UpdateStatusOutputControlWrapper updateInformation = new UpdateStatusOutputControlWrapper();
                foreach (CPanel cPanel in Tables.controlPanelList)
                {
                    // Each LED is reported together with the control panel that owns it.
                    updateInformation.device = cPanel.ControlPanel;
                    foreach (CPanelLED panelLED in cPanel.PanelLEDs)
                    {
                        string oldRawExpression = panelLED.RawExpression;
                        updateInformation.statusOutput = panelLED;
                        panelLED.UpdateRawExpression();
                        if (oldRawExpression != panelLED.RawExpression)
                        {
                            UpdateTSIConfiguration(updateInformation);
                        }
                    }
                }

            }
            else
            {
                this.Invoke(new MethodInvoker(UpdateLEDOutputGridViewRawExpressions));
            }
        }

        /// <summary>
        /// Runs the five table updates in a fixed order. Tally maps come first, with no sends; then
        /// UMDs, destinations, GPI outputs and LEDs. On the UI thread each callee's own
        /// InvokeRequired check is false, so they run inline.
        /// </summary>
        public void UpdateAllGridViewRawExpressions()
        {
            if (!this.InvokeRequired)
            {
                UpdateTallyMapInputRawExpressions();
                UpdateUMDGridViewRawExpressions();
                UpdateDestinationGridViewRawExpressions();
                UpdateGPIOutputGridViewRawExpressions();
                UpdateLEDOutputGridViewRawExpressions();
            }
            else
            {
                this.Invoke(new MethodInvoker(UpdateAllGridViewRawExpressions));
            }
        }

        /// <summary>
        /// Static counterpart of SetActiveSession. It records the remote-session link and filename,
        /// clears the modified flag and refreshes the File menus. It skips the Redis-status and
        /// icon refresh, although the title is still rebuilt through SetModifiedSession. It
        /// dereferences mainFormControl directly, so that must already be set.
        /// </summary>
        public static void SetActiveSessionWithoutUpdates(string file, string TSIName)
        {
            if (Config._SendCFGToRedis)
            {
                // "<New Unsaved Session>" is the placeholder filename that _RefreshTitleHeader
                // assigns when Filename is empty. Switching to it drops any remote link, and logs
                // the link being cancelled if one existed.
                if (file == "<New Unsaved Session>")
                {
                    if (Session.RemoteSessionTSIName.Length > 0)
                    {
                        Utils.WriteErrorLogMessage("A remote session " + Session.RemoteSessionTSIName + ":" + Session.RemoteSessionFile + " has been cancelled", Utils.__FUNCTION__("SetActiveSessionWithoutUpdates"), Utils.__LINE__(3759));
                    }

                    Session.ClearRemoteSessionInfo(null);
                }
                else
                {
                    // A real file with no TSI name is treated as local, so its remote link is
                    // cleared. With a TSI name, the file is recorded as that TSI's remote session,
                    // with the last two arguments left empty.
                    if (Utils.StringIsPopulated(TSIName) == false)
                    {
                        Session.ClearRemoteSessionInfo(null);
                    }
                    else
                    {
                        Session.SetRemoteSessionInfo(null, TSIName, file, "", "");
                    }
                }
            }

            // Filename is set after the remote info, so the title that SetModifiedSession rebuilds
            // sees both values together.
            Session.Filename = file;
            // Marks the new session clean without flagging a TSI restart.
            frmTallySystem.SetModifiedSession(false, false);
            mainFormControl.UpdateFileSaveMenu();
            mainFormControl.UpdateFileMenuItemState(false);
        }

        /// <summary>
        /// Instance overload that passes this form as ts, so icon, title and Redis status are
        /// refreshed on it.
        /// </summary>
        public void SetActiveSession(string file, string TSIName = "")
        {
            SetActiveSession(this, file, TSIName);
        }

        // This code is verging on absurd
        public void SetActiveSession(frmTallySystem ts, string file, string TSIName = "")
        {
            // Uses the same remote-link rules as SetActiveSessionWithoutUpdates and also refreshes
            // Redis status, icon and title when ts is given. UpdateSessionRedisStatus can run
            // three times: straight after a remote link is set, after Filename changes, and
            // finally after the modified flag and File menus are reset. The last run leaves icon
            // and title matching the final state.
            if (Config._SendCFGToRedis)
            {
                if (file == "<New Unsaved Session>")
                {
                    if (Session.RemoteSessionTSIName.Length > 0)
                    {
                        Utils.WriteErrorLogMessage("A remote session " + Session.RemoteSessionTSIName + ":" + Session.RemoteSessionFile + " has been cancelled", Utils.__FUNCTION__("SetActiveSession"), Utils.__LINE__(3799));
                    }

                    Session.ClearRemoteSessionInfo(null);
                }
                else
                {
                    if (Utils.StringIsPopulated(TSIName) == false)
                    {
                        Session.ClearRemoteSessionInfo(null);
                    }
                    else
                    {
                        Session.SetRemoteSessionInfo(null, TSIName, file, "", "");
                        if (ts != null)
                        {
                            Utils.WriteDebugOutput17(String.Format("{0} {1} calling UpdateSessionRedisStatus ",
                                                    Utils.__FUNCTION__("SetActiveSession"), Utils.__LINE__(3809)), true);
                            // This runs before Session.Filename changes, so the status, icon and
                            // title built here pair the new TSI name with the previous filename;
                            // the later calls correct that.
                            ts.UpdateSessionRedisStatus(ts);
                            ts.SetTallyConsoleIcon(ts);

                            ts.RefreshTitleHeader(ts);
                        }
                    }
                }
            }

            // Set regardless of mode and of ts, so even a null ts still updates the session
            // filename and menus.
            Session.Filename = file;

            if (ts != null)
            {
                Utils.WriteDebugOutput17(String.Format("{0} {1} calling UpdateSessionRedisStatus ",
                                        Utils.__FUNCTION__("SetActiveSession"), Utils.__LINE__(3824)), true);
                // Re-evaluated now that Filename holds the new value.
                ts.UpdateSessionRedisStatus(ts);
            }
            else
            {
                Utils.WriteDebugOutput17(String.Format("{0} {1} could not call UpdateSessionRedisStatus ",
                                        Utils.__FUNCTION__("SetActiveSession"), Utils.__LINE__(3829)), true);
            }

            // Also rebuilds the title through _RefreshTitleHeader, and in Redis mode clears
            // RemoteSessionDiffers when the file is the TSI's current config.
            frmTallySystem.SetModifiedSession(false, false);
            mainFormControl.UpdateFileSaveMenu();

            mainFormControl.UpdateFileMenuItemState(false);

            if (ts != null)
            {
                // Final refresh, after the modified flag and File menu state have been reset
                // above.
                ts.UpdateSessionRedisStatus(ts);
            }
        }

        /// <summary>
        /// Static and marshalled through mainFormControl; it silently does nothing while
        /// mainFormControl is null. In Redis mode, when the open file is the TSI's current config,
        /// RemoteSessionDiffers follows modifiedState and a restart request is latched. The title
        /// is then rebuilt by calling _RefreshTitleHeader directly, which skips
        /// RefreshTitleHeader's Redis-only check, so the modified marker shows in both modes.
        /// </summary>
        public static void SetModifiedSession(bool modifiedState, bool requiresTsiRestart = false)
        {
            if (mainFormControl != null) 
            {
                if (mainFormControl.InvokeRequired == false)
                {
                    Session.Modified = modifiedState;

                    if (modifiedState == true)
                    {
                        Utils.Breakpoint();
                    }

                    // Checked only when the open file is the TSI's current configuration; edits to
                    // any other file touch only Session.Modified.
                    if (Config.SendCFGToRedis && FileIsTsiCurrentConfig(Session.RemoteSessionTSIName, Session.RemoteSessionFile) == true)
                    {
                        // The restart flag is only ever set here, never cleared, so a later
                        // SetModifiedSession(false) leaves it true.
                        if (requiresTsiRestart)
                        {
                            Session.RequiresTSIRestart = true;
                        }

                        // Worked case: editing the file that is the TSI's current config sets
                        // Differs true, and the title shows "**". A later
                        // SetModifiedSession(false) clears it, unless a restart was latched, in
                        // which case "(R) " still takes precedence.
                        Session.RemoteSessionDiffers = modifiedState;
                    }

                    mainFormControl._RefreshTitleHeader(mainFormControl, String.Format("RefreshTitleHeader called from {0} {1} ",
                        Utils.__FUNCTION__("SetModifiedSession"), Utils.__LINE__(3867)));
                }
                else
                {
                    // Invoke blocks the caller until the session flags and title have been updated
                    // on the UI thread.
                    mainFormControl.Invoke(new SetModifiedSessionDelegate(SetModifiedSession), new object[] { modifiedState, requiresTsiRestart });
                }
            }
        }

        /// <summary>
        /// Refreshes the shared TsiSettingsList from the current configurations, then the title and
        /// the save menu. Off the UI thread it uses BeginInvoke, so the caller does not wait.
        /// </summary>
        public void UpdateTSISettingsList()
        {
            if (!this.InvokeRequired)
            {
                // Passed by ref, so the callee may replace the shared list reference and not only
                // its contents.
                TSIOpenSettings.updateTSISettingsListWithCurrentConfigs(ref TsiSettingsList, this);

                RefreshTitleHeader(this);
                UpdateFileSaveMenu();
            }
            else
            {
                this.BeginInvoke(new MethodInvoker(UpdateTSISettingsList));
            }
        }

        /// <summary>
        /// Static shortcut that applies TSIOpenSettings.getFirstOnlineTsi to the shared settings
        /// list and returns its result unchanged.
        /// </summary>
        public static TSIOpenSettings getFirstOnlineTsi()
        {
            return TSIOpenSettings.getFirstOnlineTsi(TsiSettingsList);
        }

        // Gets fairly complex here - this is dependent on a 3.5 session file that does not have
        // options specifically related to SFTP / Redis / remote TSI settings and instead relies
        // on a scan of the physical (actually logical) session TSIs, what they are on and if 
        // they are Redis TSIs or not. Note the 'hybrid' mode isn't supported
        public void UpdateSessionRedisStatus(frmTallySystem ts)
        {
            // Decides SessionFileHasRedisTSIs. It is true when the session holds no TSI systems at
            // all, or when any address of any TSI settings entry equals the IP of an active TSI
            // system. Otherwise it is false. The first match ends the search, and every path
            // finishes by refreshing icon and title (when ts is given) and the File menu state.
            Utils.WriteDebugOutput17(String.Format("{0} {1} ", Utils.__FUNCTION__("UpdateSessionRedisStatus"), Utils.__LINE__(3906)), true);

            if (TSISystemList.tsiSystemList.Count == 0)
            {
                // Now in 4.0, assuming the TSIs config on disk are going to always specify the tsis then a zero sized list
                // means you are in 4.0 mode! no file access

                Utils.WriteDebugOutput17(String.Format("{0} {1} file no TSIs (assume Redis mode) ", Utils.__FUNCTION__("UpdateSessionRedisStatus"), Utils.__LINE__(3910)), true);
                
                // An empty system list is taken to mean Redis mode, and no address scan is done.
                Session.SessionFileHasRedisTSIs = true;

                if (ts != null)
                {
                    ts.SetTallyConsoleIcon(ts);
                    ts.RefreshTitleHeader(ts);
                }

                UpdateFileMenuItemState(false);
                return;
            }
            
            // Reset before the scan, so a true left over from an earlier session cannot survive
            // when no address matches.
            Session.SessionFileHasRedisTSIs = false;

            foreach (TSIOpenSettings o in TsiSettingsList.List)
            {
                string ip;
                int index = 0;
                // The loop relies on GetIPAddress advancing index and returning null when no
                // address is left, so a settings entry can contribute several addresses.
                while ((ip = o.GetIPAddress(ref index)) != null)
                {
                    foreach (TSISystem sys in TSISystemList.tsiSystemList)
                    {
                        // Inactive systems are skipped, even when their IP address matches.
                        if (sys.Active)
                        {
                            if (sys.IPAddress == ip)
                            {
                                Utils.WriteDebugOutput17(String.Format("{0} {1} file has redis TSIs ",
                                        Utils.__FUNCTION__("UpdateSessionRedisStatus"), Utils.__LINE__(3936)), true);

                                Session.SessionFileHasRedisTSIs = true;

                                if (ts != null)
                                {
                                    ts.SetTallyConsoleIcon(ts);
                                    ts.RefreshTitleHeader(ts);
                                }
                                UpdateFileMenuItemState(false);
                                return;
                            }
                        }
                    }
                }
            }

            // Reached only when no address matched, so the icon built here is the cancelled one in
            // Redis mode.
            if (ts != null)
            {
                ts.SetTallyConsoleIcon(ts);
                ts.RefreshTitleHeader(ts);
            }
            
            UpdateFileMenuItemState(false);
        }

        /// <summary>
        /// Logs and returns when ts is null, and marshals through ts.Invoke when called off the UI
        /// thread. Outside Redis mode it leaves the title as it is; SetModifiedSession calls
        /// _RefreshTitleHeader directly instead. dbgString is only passed along.
        /// </summary>
        public void RefreshTitleHeader(frmTallySystem ts, string dbgString = "")
        {
            if (ts == null)
            {
                // This should never happen - this is most definitely bad if so!
                Utils.WriteErrorLog("Call with 'ts' null object", Utils.__FUNCTION__("RefreshTitleHeader"), Utils.__LINE__(3967), Utils.ErrorLogMode.FILE, true);
                return;
            }

            if (ts.InvokeRequired == false)
            {
                if (Config._SendCFGToRedis)
                {
                    _RefreshTitleHeader(ts, dbgString);
                }
                else
                {
                    // Silent
                }
            }
            else
            {
                ts.Invoke(new RefreshTitleHeaderDlg(RefreshTitleHeader), new object[] { ts, dbgString });
            }
        }

        /// <summary>
        /// Builds the title and writes it to mainFormControl.Text, not to ts.Text; ts only receives
        /// the File menu state. An empty Filename is replaced with the placeholder and the remote
        /// link is cleared as a side effect, so this call can change the session as well as show
        /// it.
        /// </summary>
        public void _RefreshTitleHeader(frmTallySystem ts, string dbgString)
        {
            // Markers follow the prefix in order of precedence: "(R) " for restart required, then
            // "**" for differs from TSI, then "*" for modified. For example "Tally System Console
            // 3.8 - (R) TSI1: show.tsc (current)".
            string title = "Tally System Console 3.8 - ";

            if (Config._SendCFGToRedis)
            {
                // For the TSI's current config only one marker is added, chosen by precedence. For
                // any other file, and outside Redis mode, only "*" can appear.
                if (FileIsTsiCurrentConfig(Session.RemoteSessionTSIName, Session.RemoteSessionFile) == true)
                {
                    if (Session.RequiresTSIRestart == true)
                    {
                        title += "(R) ";
                    }
                    else if (Session.RemoteSessionDiffers == true)
                    {
                        title += "**";
                    }
                    else if (Session.Modified == true)
                    {
                        title += "*";
                    }
                }
                else
                {
                    if (Session.Modified == true)
                    {
                        title += "*";
                    }
                }
            }
            else
            {
                if (Session.Modified == true)
                {
                    title += "*";
                }
            }

            int index;
            // Side effect: a null or empty filename becomes the placeholder, so later checks
            // against "<New Unsaved Session>" see it as unsaved.
            if (Session.Filename == null || Session.Filename == "")
            {
                Session.ClearRemoteSessionInfo(null);
                Session.Filename = "<New Unsaved Session>";
                title += Session.Filename;
            }
            else
            {
                // A remote session is shown as its TSI name, then a colon, ahead of the file name.
                if (Session.RemoteSessionTSIName != null && Session.RemoteSessionTSIName.Length > 0)
                {
                    title += Session.RemoteSessionTSIName;
                    title += ": ";
                }

                // With full paths on, a remote session shows RemoteSessionFile and a local one
                // shows Filename. In the short form below, only Filename is ever used.
                if (Config.ShowFullSessionPath)
                {
                    if (Session.RemoteSessionTSIName != null && Session.RemoteSessionTSIName.Length > 0)
                    {
                        title += Session.RemoteSessionFile;
                    }
                    else
                    {
                        title += Session.Filename;
                    }
                }
                else
                {
                    // Keeps the text after the last backslash: "C:\shows\a.tsc" gives "a.tsc", and
                    // a name with no backslash is used whole.
                    index = Session.Filename.LastIndexOf('\\');
                    string filename;
                    if (index >= 0)
                    {
                        filename = Session.Filename.Substring(index + 1);
                    }
                    else
                    {
                        filename = Session.Filename;
                    }

                    title += filename;
                }


                // "(current)" and the File menu's current state are applied only in Redis mode
                // when the file is the TSI's current config; every other case resets that menu
                // state.
                if (Config.SendCFGToRedis && FileIsTsiCurrentConfig(Session.RemoteSessionTSIName, Session.RemoteSessionFile) == true)
                {
                    title += " (current)";
                    if (ts != null)
                    {
                        ts.UpdateFileMenuItemState(true);
                    }
                }
                else
                {
                    if (ts != null)
                    {
                        ts.UpdateFileMenuItemState(false);
                    }
                }
            }
            // The custom interface file is shown by its short name in brackets, after five spaces,
            // whichever session branch ran.
            if (!String.IsNullOrEmpty(mainFormControl.customInterfaceFile))
            {
                index = mainFormControl.customInterfaceFile.LastIndexOf('\\');
                string filename;
                if (index >= 0)
                {
                    filename = mainFormControl.customInterfaceFile.Substring(index + 1);
                }
                else
                {
                    filename = mainFormControl.customInterfaceFile;
                }

                title += "     [";
                title += filename;
                title += "]";
            }

            // The temp folder is appended only when ShowTempFolder and Redis mode are both on and
            // LocalTempFolder is set.
            if (Config.ShowTempFolder == true)
            {
                if (Config.SendCFGToRedis == true)
                {
                    if (Config.LocalTempFolder != null)
                    {
                        title += "    (" + Utils.GetTargetFolderName(Config.LocalTempFolder) + ")";
                    }
                }
            }

            mainFormControl.Text = title;
        }
        /// <summary>
        /// Summarises the current TSI connections into the status label and toggles the connect
        /// menu item between Connect (Ctrl+K) and Disconnect (Ctrl+D). The config network (CfgNet)
        /// and status network (StsNet) are counted separately. Off the UI thread it re-posts itself
        /// with BeginInvoke.
        /// </summary>
        public void UpdateConnectionMenu()
        {
            bool isConnecting = false;
            bool isCfgConnected = false;
            bool isConnectingSts = false;
            bool isStsConnected = false;
            int cfgConnectedCount = 0;
            int stsConnectedCount = 0;
            if (!this.InvokeRequired)
            {
                List<TSISystem> currentConnections = currentTSIConnections.GetCurrentConnections();
                int activeCount = TSISystemList.ActiveCount;

                foreach (TSISystem tsiSystem in currentConnections)
                {
                    // Systems missing either socket are left out of every flag and count.
                    if (tsiSystem.TSISocket != null && tsiSystem.TSCSocket != null)
                    {
                        if (tsiSystem.TSISocket.IsConnecting())
                            isConnecting = true;
                        if (tsiSystem.TSCSocket.IsConnecting())
                            isConnectingSts = true;
                        if (tsiSystem.TSISocket.IsConnected())
                        {
                            isCfgConnected = true;
                            cfgConnectedCount++;
                        }
                        if (tsiSystem.TSCSocket.IsConnected())
                        {
                            isStsConnected = true;
                            stsConnectedCount++;
                        }
                    }
                }

                // Text is cleared and then built by appending, so both "connecting" messages can
                // appear together.
                statusLabel.Image = null;
                statusLabel.Text = "";
                
                if(isConnecting)
                {
                    statusLabel.Image = null;
                    statusLabel.Text += "CfgNet connecting... ";
                    DataComsStatusVisible(true);
                }
                if (isConnectingSts)
                {
                    statusLabel.Image = null;
                    statusLabel.Text += "StsNet connecting... ";
                    DataComsStatusVisible(true);
                }

                // The connected summary is written only when neither network is still connecting.
                if (isConnecting == false && isConnectingSts == false)
                {
                    if (isCfgConnected && isStsConnected)
                    {
                        statusLabel.Image = TallyConsoleApplication.Properties.Resources.symbol_check_48x48_rgba;
                        // Worked case: 3 active and 2 config-connected gives "2 of 3 active TSIs
                        // are Connected"; 3 of 3 gives "All 3 active TSIs are Connected"; 1 of 1
                        // gives "The active TSI is connected".
                        if (activeCount == cfgConnectedCount)
                        {
                            if (cfgConnectedCount == 1)
                            {
                                statusLabel.Text += String.Format("The active TSI is connected ", cfgConnectedCount);
                            }
                            else if (cfgConnectedCount == 2)
                            {
                                statusLabel.Text += String.Format("Both active TSIs are connected ", cfgConnectedCount);
                            }
                            else
                            {
                                statusLabel.Text += String.Format("All {0} active TSIs are Connected ", activeCount);
                            }
                        }
                        else
                        {
                            if (cfgConnectedCount == 1)
                            {
                                statusLabel.Text += String.Format("One of {0} active TSIs is Connected ", activeCount);
                            }
                            else
                            {
                                statusLabel.Text += String.Format("{0} of {1} active TSIs are Connected ", cfgConnectedCount, activeCount);
                            }
                        }
                    }
                    else if (isCfgConnected)
                    {
                        // Only the config network is up; the count is of systems whose config
                        // socket is connected.
                        statusLabel.Image = TallyConsoleApplication.Properties.Resources.symbol_check_48x48_rgba;
                        statusLabel.Text += "CfgNet Connected " + cfgConnectedCount.ToString() + " TSI System(s)";
                    }
                    else if (isStsConnected)
                    {
                        statusLabel.Image = TallyConsoleApplication.Properties.Resources.symbol_check_48x48_rgba;
                        statusLabel.Text += "StsNet Connected " + stsConnectedCount.ToString() + " TSI System(s)";
                    }
                    // Appended after whichever summary was chosen, including when neither network
                    // is connected.
                    statusLabel.Text += "on port " + Config.TSIConnectionPort().ToString();
                    DataComsStatusVisible(true);
                }

                // Disconnect is offered only when both networks are connected. While the config
                // network is connecting, both items are disabled and keep their previous text and
                // shortcut.
                if (isCfgConnected && isStsConnected)
                {
                    connectTSIMenuItem.Enabled = true;
                    sendTSIMenuItem.Enabled = true;
                    connectTSIMenuItem.Text = "&Disconnect from TSI System(s)";
                    connectTSIMenuItem.ShortcutKeys =
                        Keys.D | Keys.Control;
                }
                else if (isConnecting)
                {
                    connectTSIMenuItem.Enabled = false;
                    sendTSIMenuItem.Enabled = false;
                }
                else
                {
                    // This branch also covers the case where only one of the two networks is
                    // connected, and it replaces whatever status text was built above with the
                    // no-connection message.
                    connectTSIMenuItem.Enabled = true;
                    sendTSIMenuItem.Enabled = true;
                    connectTSIMenuItem.Text = "&Connect to TSI System(s)";
                    connectTSIMenuItem.ShortcutKeys =
                        Keys.K | Keys.Control;
                    // An ImageIndex of -1 removes the image-list image from the label.
                    statusLabel.ImageIndex = -1;
                    statusLabel.Text = "No connection to TSI System(s)";
                    DataComsStatusVisible(false);
                }
            }
            else
            {
                this.BeginInvoke(new MethodInvoker(UpdateConnectionMenu));
            }
        }

        /// <summary>
        /// Sets Edit menu items from the current grid's selection. With no grid, every item is off.
        /// With a grid, Select All is always on, and copy and paste need a current cell or a
        /// complete group selection. Row commands need a current cell that is not read-only.
        /// Replication needs a row above the selection. Column commands need a selected dynamic
        /// column.
        /// </summary>
        private void UpdateEditMenu()
        {
            if (!this.InvokeRequired)
            {
                if (currentGridView != null)
                {
                    selectAllToolStripMenuItem.Enabled = true;

                    if (currentGridView.CurrentCell != null || (currentGridView.selectedCellGroupStart != null &&
                        currentGridView.selectedCellGroupEnd != null))
                    {
                        copyToolStripMenuItem.Enabled = true;
                        pasteToolStripMenuItem.Enabled = true;
                        if (currentGridView.CurrentCell == null)
                        {
                            rowsToolStripMenuItem.Enabled = false;
                            removeRowToolStripMenuItem.Enabled = false;
                            usingCommandWindowToolStripMenuItem.Enabled = false;
                            currentCellToolStripMenuItem.Enabled = false;

                            // With only a group selection, row commands stay off. Replication
                            // depends on the group's start row: a group starting on row 0 has no
                            // row above it, so replication stays disabled.
                            if (currentGridView.selectedCellGroupStart.RowIndex > 0)
                            {
                                replicatedRowToolStripMenuItem.Enabled = true;
                                nReplicatedRowsToolStripMenuItem.Enabled = true;
                            }
                            else
                            {
                                replicatedRowToolStripMenuItem.Enabled = false;
                                nReplicatedRowsToolStripMenuItem.Enabled = false;
                            }
                        }
                        else
                        {
                            rowsToolStripMenuItem.Enabled = true;
                            // A read-only current cell disables every row-level command, though
                            // the Rows menu itself stays enabled.
                            if (currentGridView.CurrentCell.ReadOnly == true)
                            {
                                removeRowToolStripMenuItem.Enabled = false;
                                usingCommandWindowToolStripMenuItem.Enabled = false;
                                currentCellToolStripMenuItem.Enabled = false;
                                replicatedRowToolStripMenuItem.Enabled = false;
                                nReplicatedRowsToolStripMenuItem.Enabled = false;
                            }
                            else
                            {
                                removeRowToolStripMenuItem.Enabled = true;
                                usingCommandWindowToolStripMenuItem.Enabled = true;
                                currentCellToolStripMenuItem.Enabled = true;
                                // Row 0 has no row above it to replicate, so replication starts
                                // from row 1.
                                if (currentGridView.CurrentCell.RowIndex > 0)
                                {
                                    replicatedRowToolStripMenuItem.Enabled = true;
                                    nReplicatedRowsToolStripMenuItem.Enabled = true;
                                }
                                else
                                {
                                    replicatedRowToolStripMenuItem.Enabled = false;
                                    nReplicatedRowsToolStripMenuItem.Enabled = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        rowsToolStripMenuItem.Enabled = false;
                        removeRowToolStripMenuItem.Enabled = false;
                        replicatedRowToolStripMenuItem.Enabled = false;
                        nReplicatedRowsToolStripMenuItem.Enabled = false;
                        usingCommandWindowToolStripMenuItem.Enabled = false;
                        currentCellToolStripMenuItem.Enabled = false;
                    }
                    // Column commands apply only at or after DynamicColumnIndex; removal
                    // additionally depends on the grid's own CanRemoveDynamicColumn check.
                    if (currentGridView.HasDynamicColumns() == true)
                    {
                        if (currentGridView.SelectedColumnIndex >= currentGridView.DynamicColumnIndex)
                        {
                            columnsToolStripMenuItem.Enabled = true;
                            if (currentGridView.CanRemoveDynamicColumn(currentGridView.SelectedColumnIndex))
                            {
                                removeColumnToolStripMenuItem.Enabled = true;
                            }
                            else
                            {
                                removeColumnToolStripMenuItem.Enabled = false;
                            }
                        }
                        else
                        {
                            columnsToolStripMenuItem.Enabled = false;
                            removeColumnToolStripMenuItem.Enabled = false;
                        }
                    }
                    else
                    {
                        columnsToolStripMenuItem.Enabled = false;
                        removeColumnToolStripMenuItem.Enabled = false;
                    }
                }
                else
                {
                    // With no grid, the column items are turned off along with everything else,
                    // including Select All.
                    copyToolStripMenuItem.Enabled = false;
                    pasteToolStripMenuItem.Enabled = false;
                    currentCellToolStripMenuItem.Enabled = false;
                    removeRowToolStripMenuItem.Enabled = false;
                    rowsToolStripMenuItem.Enabled = false;
                    columnsToolStripMenuItem.Enabled = false;
                    removeColumnToolStripMenuItem.Enabled = false;
                    replicatedRowToolStripMenuItem.Enabled = false;
                    nReplicatedRowsToolStripMenuItem.Enabled = false;
                    selectAllToolStripMenuItem.Enabled = false;
                    usingCommandWindowToolStripMenuItem.Enabled = false;
                }
            }
            else
            {
                this.BeginInvoke(new MethodInvoker(UpdateEditMenu));
            }
        }

        /// <summary>
        /// Enables the navigation arrows according to which control has focus. From the tab strip,
        /// down is enabled and right only if a grid exists. From the grid, only left is enabled.
        /// From a tree view, up is enabled and right only if a grid exists. With none of these
        /// focused, all four are disabled.
        /// </summary>
        private void UpdateViewMenu()
        {
            if (!this.InvokeRequired)
            {
                if (areaSelectionTab.Focused == true)
                {
                    navigateToLeftControlToolStripMenuItem.Enabled = false;
                    navigateToRightControlToolStripMenuItem.Enabled = (currentGridView == null ? false : true);
                    navigateToUpperControlToolStripMenuItem.Enabled = false;
                    navigateToLowerControlToolStripMenuItem.Enabled = true;
                }
                else if (currentGridView != null && currentGridView.Focused == true)
                {
                    navigateToLeftControlToolStripMenuItem.Enabled = true;
                    navigateToRightControlToolStripMenuItem.Enabled = false;
                    navigateToUpperControlToolStripMenuItem.Enabled = false;
                    navigateToLowerControlToolStripMenuItem.Enabled = false;
                }
                else
                {
                    // Checks one tree view per tab, so treeViewList must hold at least TabCount
                    // entries; the first focused one decides and the method returns.
                    for (int controlIndex = 0; controlIndex < areaSelectionTab.TabCount; controlIndex++)
                    {
                        if (treeViewList[controlIndex].Focused == true)
                        {
                            navigateToLeftControlToolStripMenuItem.Enabled = false;
                            navigateToRightControlToolStripMenuItem.Enabled = (currentGridView == null ? false : true);
                            navigateToUpperControlToolStripMenuItem.Enabled = true;
                            navigateToLowerControlToolStripMenuItem.Enabled = false;

                            return;
                        }
                    }

                    navigateToLeftControlToolStripMenuItem.Enabled = false;
                    navigateToRightControlToolStripMenuItem.Enabled = false;
                    navigateToUpperControlToolStripMenuItem.Enabled = false;
                    navigateToLowerControlToolStripMenuItem.Enabled = false;
                }
            }
            else
            {
                this.BeginInvoke(new MethodInvoker(UpdateViewMenu));
            }
        }
        /// <summary>
        /// Puts the session's file name into the three save items, with &amp; marking each access
        /// key. For example "show.tsc" gives "&amp;Save show.tsc". An empty name or the placeholder
        /// gives the generic labels. The thread check uses mainFormControl while the items changed
        /// are this form's.
        /// </summary>
        public void UpdateFileSaveMenu()
        {
            if (mainFormControl.InvokeRequired == false)
            {
                if (!String.IsNullOrEmpty(Session.Filename) && Session.Filename != "<New Unsaved Session>")
                {
                    string filename = Utils.GetFileName(Session.Filename);
                    saveToolStripMenuItem.Text = "&Save " + filename;
                    saveAsToolStripMenuItem.Text = "Save " + filename + " &As...";
                    SaveAndRebootToolStripMenuItem.Text = "Save " + filename + " and &Restart System";
                }
                else
                {
                    saveToolStripMenuItem.Text = "&Save";
                    saveAsToolStripMenuItem.Text = "Save &As...";
                    SaveAndRebootToolStripMenuItem.Text = "Save and &Restart System";
                }
            }
            else
            {
                mainFormControl.BeginInvoke(new MethodInvoker(UpdateFileSaveMenu));
            }
        }

        /// <summary>
        /// Compares an MD5 hash of the local session file with the TSI's stored backup hash and
        /// records the result in BackupFileInSync. The flag starts true and is cleared on any
        /// differing byte, or when either hash is empty. Nothing changes when the TSI has no
        /// BackupProcess. Exceptions are logged through Trace and not rethrown.
        /// </summary>
        private void CompareBackupFileWithCurrent(TSISystem tsi)
        {
            //file comparing by Checksum value.
            byte[] fileHashValue1 = new byte[] { };
            // Both start as empty arrays, so a hash that was never computed reads as length 0 in
            // the check below.
            byte[] fileHashValue2 = new byte[] { };

            try
            {
                // The placeholder session has no file on disk, so its hash stays empty and the
                // backup is then reported as not in sync.
                if (Session.Filename != "<New Unsaved Session>")
                {
                    FileInfo sessionFileLocal = new FileInfo(Session.Filename);
                    // The using block closes the file once hashing has read it.
                    using (FileStream sessionStream = sessionFileLocal.OpenRead())
                    {
                        fileHashValue1 = MD5.Create().ComputeHash(sessionStream);
                    }
                }

                if (tsi.BackupProcess != null)
                {
                    // The stored backup hash is read as-is; an empty value means the backup cannot
                    // be confirmed in sync.
                    fileHashValue2 = tsi.BackupProcess.BackupFileHashValue;
                    tsi.BackupProcess.BackupFileInSync = true;

                    if (fileHashValue2.Length != 0 && fileHashValue1.Length != 0)
                    {
                        // Every byte is compared with no early exit, and any single mismatch
                        // leaves the flag false.
                        for (int i = 0; i < fileHashValue2.Length; i++)
                        {
                            if (fileHashValue2[i] != fileHashValue1[i])
                            {
                                tsi.BackupProcess.BackupFileInSync = false;
                            }
                        }
                    }
                    else
                    {
                        tsi.BackupProcess.BackupFileInSync = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.LogError("Exception thrown when comparing current and backup file content(Checksum)." + ex.ToString());
            }
        }
    }
}
