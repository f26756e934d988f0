using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.PerformanceData;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {



        private void InitializeSessionLoad(string folder, string file, string TsiName) 
        {
        }


        /// <summary>
        /// Loads as a remote session. The four-argument call resolves to the
        /// folder/file/TSIName/remote overload with remote set to true. Remote details are recorded
        /// after the load call returns.
        /// </summary>
        public void InitializeSessionLoad(string folder, string file, string TSIName, string RemoteIP, string RemotePath, string RemoteFile)
        {
            InitializeSessionLoad(folder, file, TSIName, true);
            Session.SetRemoteSessionInfo(this, TSIName, RemoteFile, RemoteIP, RemotePath);
            Session.ValidateRemoteSession(Utils.__FUNCTION__("InitializeSessionLoad"), Utils.__LINE__());
            RefreshTitleHeader(this, "RefreshTitleHeader called from " + Utils.__FUNCTION__("InitializeSessionLoad") + " " + Utils.__LINE__() + " ");
            Utils.WriteDebugOutput01("StartupSessionTSI " + Config.StartupSessionTsiName + " " + Session.RemoteSessionTSIName + " " + Utils.__LINE__() + " " + Utils.__FUNCTION__("InitializeSessionLoad") + " ");
        }


        /// <summary>
        /// Must run on the UI thread. Off that thread it re-invokes itself synchronously through
        /// Invoke.
        /// </summary>
        private void InitializeSessionLoad(string folder, string file, string TSIName = "",  bool remote = false)
        {

            if (!InvokeRequired)
            {
                FileInfo fileInf = new FileInfo(folder + file);
                Utils.ValidateFile(fileInf, "", Utils.__FUNCTION__("InitializeSessionLoad"), Utils.__LINE__());
                // A missing file only triggers the debug breakpoint hook. Loading still goes
                // ahead.
                if (!fileInf.Exists)
                    Utils.Breakpoint();
                
                // The current session is disconnected and its data cleared before any new data
                // loads.
                DisconnectSession(Utils.__FUNCTION__("InitializeSessionLoad"), Utils.__LINE__());
                ClearSessionData();


                // A real file name becomes the active session only when sending config to Redis
                // and loading remotely. Every other case starts as "<New Unsaved Session>", and
                // ThreadedLoadSession sets the real name later.
                if (!Config._SendCFGToRedis)
                {
                    SetActiveSession("<New Unsaved Session>");
                }
                else if (!remote)
                {
                    SetActiveSession("<New Unsaved Session>");
                }
                else
                {
                    SetActiveSession(file, TSIName);
                }

                // Validation is turned off before loading. ThreadedLoadSession turns it back on at
                // the end.
                SetCellContentValidation(false);
                // The move runs before the add, so an entry already in the list is promoted before
                // AddMRUItem sees it.
                Config.MoveMRUItemToTop(folder + file);
                if (!remote)
                {
                    Utils.WriteDebugOutput02("call AddMRUItem " + folder + file + " " + Utils.__FUNCTION__("InitializeSessionLoad") + " " + Utils.__LINE__() + " ");
                    Config.AddMRUItem(folder + file);
                    RefreshMRUItemsInMenu();
                }
                else
                {
                    // Remote sessions are stored in the MRU list as a path built from the TSI name
                    // and remote file, not the local path.
                    string path = PhysicalSessionFile.SetRemoteFileInfo(Session.RemoteSessionTSIName, Session.RemoteSessionFile);
                    // An empty path raises the breakpoint hook and a notice, but it is still added
                    // to the MRU list.
                    if ( path.Length == 0 )
                    {
                        Utils.Breakpoint();
                        MessageBox.Show("zero-length filename assigned to MRU list (2) ", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    Utils.WriteDebugOutput02("call AddMRUItem " + Session.RemoteSessionTSIName + " " + Session.RemoteSessionFile + " " + path  + " " + Utils.__FUNCTION__("InitializeSessionLoad") + " " + Utils.__LINE__() + " ");
                    Config.AddMRUItem(path);  // TSI NAme AND Session Path
                    RefreshMRUItemsInMenu();
                }
                RemoveDataSources();
                NavigateToTable(TableType.NONE);
                // The load runs synchronously on the UI thread here, not on a worker thread.
                ThreadedLoadSession(folder + file);

                // If we aren't accessing the TSI by remote session we need to clear the remote connection settings otherwise we keep the remote
                // settings and allow the session to be subbed to remote files, if there are multiple remote sessions we'll keep the current behavior and pass the setting on to the opened session independent of what we say in the subsequent load for new sessions.
                if (!remote)
                {

                    Utils.WriteDebugOutput01("StartupSessionTSI " + Config.StartupSessionTsiName + " " + Session.RemoteSessionTSIName + " " + Utils.__LINE__() + " " + Utils.__FUNCTION__("InitializeSessionLoad") + " ");
                    // Only local loads drop the remote connection. Remote loads keep it so the
                    // session stays tied to remote files.
                    TSIRemoteSession.ClearRemoteSession(this);
                }


            }
            else
            {
                Invoke(new InitializeSessionLoadDelegate(this.InitializeSessionLoad), folder, file, TSIName, remote);
            }
        }



        /// <summary>
        /// FINISHED is ignored, since one session can report several partial loads for imported
        /// files. Any other status closes the progress form, and FAILED also shows the exception.
        /// </summary>
        static void session_FinishedLoad(object sender, SessionEventArgs e)
        {
            // If the session had errors during load, then display them in a message box and close the progress form.
            // Wait to close if stauts is ongoing since there can be multiple load calls for imported files.
            if (e.Status != ReadStatus.FINISHED)
            {
                // Close the progress window...
                if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                {
                    mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                }

                // if faild to load, then show exception message box...
                if (e.Status == ReadStatus.FAILED)
                {
                    mainFormControl.DisplayExceptionError(e.Exception);
                }
            }

        }
        /// <summary>
        /// Same behaviour as session_FinishedLoad. It is kept separate so the multi-file path has
        /// its own subscription.
        /// </summary>
        static void session_FinishedLoadMultiple(object sender, SessionEventArgs e)
        {

            // If the session had errors during load, then display them in a message box and close the progress form.
            // Wait to close if stauts is ongoing since there can be multiple load calls for imported files.
            if (e.Status != ReadStatus.FINISHED)
            {

                // Close the progress window...
                if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                {
                    mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                }

                // if faild to load, then show exception message box...
                if (e.Status == ReadStatus.FAILED)
                {
                    mainFormControl.DisplayExceptionError(e.Exception);
                }
            }

        }

        /// <summary>
        /// Marshals to the UI thread when needed. It removes every hidden page and makes all
        /// columns visible again.
        /// </summary>
        public void ClearColumnPagesForAllGridViews()
        {
            if (!InvokeRequired)
            {



                // One helper instance serves every grid.
                DynamicGridViewColumnNames o = new DynamicGridViewColumnNames();
                foreach (DynamicTableGridView gridView in gridViewList)
                {



                    //just clear the pages
                    gridView.ClearHiddenPages();

                    // make all columns visible, otherwise showing/hiding not working
                    foreach (DataGridViewColumn col in o.GetVisibleColumns(gridView))
                    {

                        // Columns are shown one at a time before pages are rebuilt, because hiding
                        // and showing misbehave otherwise.
                        gridView.ShowColumns(new DataGridViewColumn[] { col });

                    }

                }

            }
            else
            {
                Invoke(new MethodInvoker(() => ClearColumnPagesForAllGridViews()));
            }
        }




        public void ResetCurrentColumnPageForGridViews()
        {
            if (!InvokeRequired)
            {

                foreach (DynamicTableGridView gv in gridViewList)
                {
                    if ((gv != null))
                        gv.SelectPage(0);
                }

            }
            else
            {
                Invoke(new MethodInvoker(() => ResetCurrentColumnPageForGridViews()));
            }

        }


        /// <summary>
        /// Order matters: clear all pages, add the default pages, then move every grid to page 0.
        /// Adding pages without clearing would stack them on earlier ones.
        /// </summary>
        private void ResetDefaultColumnPagesForGridViews()
        {
            DynamicGridViewColumnNames o = new DynamicGridViewColumnNames();

            ClearColumnPagesForAllGridViews();

            // For TSI systems data tab
            TSIGridView.AddHiddenColumnPage(new int[] { TSISerialNumberColumn.Index, TsiStatusRunningColumn.Index, TsiStatusAcoStateColumn.Index, TsiControlRestartColumn.Index,
                                                        TsiControlClearRestartColumn.Index, TsiControlRebootColumn.Index, TsiControlToggleACOColumn.Index, TsiControlGangedColumn.Index, TSIFillerColumn.Index});


            // The extra TSI page exists only when TSI control is enabled, so the number of TSI
            // pages depends on configuration.
            if(Config.EnableTsiControl)
                TSIGridView.AddHiddenColumnPage(new int[] { TSIInterfaceColumn.Index, TSIAddressColumn.Index, TSISerialNumberColumn.Index, TSINetworksColumn.Index, TsiControlGangedColumn.Index});

            // For UMD Page 01
            UMDGridView.AddHiddenColumnPage(new int[] { UMDUniqueID.Index, UMDSRDisplayColumn.Index, UMDRawControlColumn.Index, UMDRawExpressionColumn.Index });
            // For UMD Page 02
            UMDGridView.AddHiddenColumnPage(new int[] { UMDUniqueID.Index, UMDDevicePortColumn.Index, UMDSerialIDColumn.Index, 
                                                        UMDControlStyleColumn.Index, UMDStyleDescColumn.Index, UMDStyleOverrideColumn.Index, UMDTallyAreaColumn.Index});

            // For GPI Outs data tab
            GPIOutGridView.AddHiddenColumnPage(new int[] { GPIOutLiveDispColumn.Index, GPIOutColorColumn.Index, GPIOutRawControlColumn.Index, GPIOutRawExpressionColumn.Index });
            // For GPI Outs Page 1
            GPIOutGridView.AddHiddenColumnPage(new int[] { GPIOutSizeColumn.Index, GPIOutAddressColumn.Index, GPIOutStyleColumn.Index, 
                                                            GPIOutStyleDescColumn.Index, GPIOutTallyAreaColumn.Index });

            // For Sources data tab (Ref,Name,Device,Port data page)
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceStyleAColumn.Index, SourceStyleBColumn.Index, SourceRedirectColumn.Index, SourcePriorityColumn.Index});
            // For Sources data tab (Tally Number page)
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceShortNameColumn.Index, SourceLongNameColumn.Index});
            // For Sources data tab (Alias page)
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceAliasColumn.Index, SourceAliasColumn.Index});


            // For Destinations data tab
            destGridView.AddHiddenColumnPage(new int[] { DestinationUniqueIDColumn.Index, DestRawControlColumn.Index, DestRawExpressionColumn.Index });
            destGridView.AddHiddenColumnPage(new int[] { DestinationUniqueIDColumn.Index, DestDeviceOutputColumn.Index, DestDeviceOutputIOColumn.Index, DestControlStyleColumn.Index, DestStyleDescColumn.Index, DestFillerColumn.Index });

            // For Resource IO List Tab
            resIOGridView.AddHiddenColumnPage(new int[] { ResourceIOUniqueIDColumn.Index});

            // For Signals Tab
            signalGridView.AddHiddenColumnPage(new int[] { SignalUniqueIDColumn.Index });

            // For Port / Devices data tab
            portDeviceGridView.AddHiddenColumnPage(new int[] { PortUniqueIDColumn.Index});

            // For GPI Input Definitions data tab (# page)
            GPIInputDefinitionGridView.AddHiddenColumnPage(new int[] { gpiInputLiveDispColumn.Index, gpiInputColorSelectColumn.Index});
            // Each AddHiddenColumnPage call adds one page. The order of the calls sets the page
            // order for that grid.
            GPIInputDefinitionGridView.AddHiddenColumnPage(new int[] { gpiInputAliasColumn.Index, gpiInputNumberColumn.Index, gpiInputAddressColumn.Index});


            ResetCurrentColumnPageForGridViews();


        }


        public void DisplayExceptionError(System.Exception e)
        {
            // Off the UI thread the call is re-posted without waiting. A null exception does
            // nothing.
            if (!mainFormControl.InvokeRequired)
            {

                if (e != null)
                {

                    Trace.WriteException(e, false, false);
                    Utils.WriteDebugOutput12("Environment Exit", Utils.__FUNCTION__("DisplayExceptionError"), Utils.__LINE__(), 8, true, true, true);
                    // The process exits with -1 after logging, so this call never returns when an
                    // exception is given.
                    System.Environment.Exit(-1);  /* force a prompt exit in this situation because there's no guarantee of stable internal state */

                }


            }
            else
            {
                // BeginInvoke returns at once, so the caller carries on before the exit happens.
                BeginInvoke(new DisplayExceptionErrorDelegate(DisplayExceptionError), e);

            }

        }



        /// <summary>
        /// Rebinds each grid to its table list on the UI thread, then returns every grid to page 0.
        /// </summary>
        public void ReassignDataSources()
        {
            if (!mainFormControl.InvokeRequired)
            {


                GetGridView(GridType.INPUT_DEFINITIONS).DataSource = Tables.inputDefinitionList;
                GetGridView(GridType.MONITOR_WALL).DataSource = Tables.monitorWallList;
                GetGridView(GridType.SIGNALS).DataSource = Tables.interconnectList;
                // The filter is set after binding so the grid picks up the current FilterDADevice
                // setting.
                Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);
                GetGridView(GridType.SOURCE).DataSource = Tables.sourceList;
                GetGridView(GridType.DESTINATION).DataSource = Tables.destList;
                Tables.destList.SetFilterEnable(Config.FilterDADevice);
                GetGridView(GridType.TSI_SYSTEMS).DataSource = TSISystemList.tsiSystemList;
                GetGridView(GridType.UMD_DEVICE).DataSource = Tables.umdDeviceList;
                GetGridView(GridType.RCP_BUTTON_GROUPS).DataSource = Tables.RCPButtonGroupList;
                GetGridView(GridType.LCP_PROFILE_SETUP).DataSource = Tables.LCPProfileList;
                // This grid is bound to the unfiltered list rather than the filtered view.
                GetGridView(GridType.OUTPUT_CONTROL).DataSource = Tables.outputControlExpList.GetUnfilteredList();

                // Reset column pages for UI tables back to page 1.
                ResetCurrentColumnPageForGridViews();

            }
            else
            {
                this.Invoke(new MethodInvoker(() => ReassignDataSources()));
            }
        }



        /// <summary>
        /// Detaches every grid from its data on the UI thread. Callers run it before lists are
        /// cleared or reloaded.
        /// </summary>
        public void RemoveDataSources()
        {
            if (!InvokeRequired)
            {

                TSIGridView.DataSource = null;
                portDeviceGridView.DataSource = null;
                ParallelDeviceGridView.DataSource = null;
                signalGridView.DataSource = null;
                sourceGridView.DataSource = null;
                destGridView.DataSource = null;
                inputDefnGridView.DataSource = null;
                resIOGridView.DataSource = null;
                GPIOutGridView.DataSource = null;
                UMDGridView.DataSource = null;
                monitorWallGridView.DataSource = null;
                tallyAreasListGridView.DataSource = null;
                tallyAreaGridView.DataSource = null;
                deviceExpGridView.DataSource = null;
                globExpGridView.DataSource = null;
                outCtrlGridView.DataSource = null;
                RCPButtonGroupsGridView.DataSource = null;
                macroEditorGridView.DataSource = null;
                tallyMapInputsGridView.DataSource = null; 




            }
            else
            {
                // Invoke waits for the UI thread to finish, so callers can rely on the grids being
                // unbound when it returns.
                Invoke(new MethodInvoker(() => RemoveDataSources()));
            }
        }
    }
}
