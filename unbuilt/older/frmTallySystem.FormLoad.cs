/*
 * Builds the main console form's startup state. It provides factory helpers for editable binding
 * lists, header-text builders for dynamically numbered grid columns, and the `Form1_Load`
 * sequence. `Form1_Load` runs in a fixed order: load the window, registry and configuration; build
 * the wizard menu; load the definition files, falling back to the application folder; seed the
 * tally types, timers and grid callbacks; optionally sync TSI settings; parse the command line. It
 * then opens either the command-line merge sessions or the startup session, and finally applies
 * command-line TSI active states and refreshes the menus. Fields such as `Config` values,
 * `predefinedTallyTypes` and `rcpLayoutControl` are set here before later steps and other handlers
 * read them.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Media;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Net;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Pairs a tally type display name with its fixed `TallyTypeIndex`. `Form1_Load` builds a
        /// two-element array of these from `Config` names and adds each name to the tally type
        /// table in array order.
        /// </summary>
        public struct TallyTypePredefStruct
        {
            public string TallyTypeName;
            public TallyTypeIndex DefinedTallyTypeIndex;
            /// <summary>
            /// Plain field-by-field constructor; both fields are public and stay mutable
            /// afterwards.
            /// </summary>
            public TallyTypePredefStruct(string name, TallyTypeIndex t)
            {
                TallyTypeName = name;
                DefinedTallyTypeIndex = t;
            }
        }
        // ^ Users are no longer able to create new tally types.  These two remain predefined.

        #region **** Table Initialization *****

        //
        // BindingList
        // This automated table system requires that all tables are BindingLists and have an AddNew() override.
        //
        // Usage as follows:
        //
        // 1. Create a standard BindingList object
        // 2. Call InitializeBindingList<>(ref bindingListObj);
        // 3. Override the AddNew method

        void InitializeBindingList<T>(ref SortableBindingList<T> l)
        {
            // The ref parameter lets the helper overwrite the caller's field with a fresh empty
            // list, so rows held by the previous instance are not carried over. Edit, add and
            // remove are all switched on so the grid bound to it can change rows freely.
            l = new SortableBindingList<T>();
            l.AllowEdit = true;
            l.AllowNew = true;
            l.AllowRemove = true;
        }

        /// <summary>
        /// Same as the sortable overload, for a plain `BindingList` field.
        /// </summary>
        void InitializeBindingList<T>(ref BindingList<T> l)
        {
            l = new BindingList<T>();
            l.AllowEdit = true;
            l.AllowNew = true;
            l.AllowRemove = true;
        }

        /// <summary>
        /// Same pattern for a `FilterBindingList` field: replaced with a new empty list, with edit,
        /// add and remove enabled.
        /// </summary>
        void InitializeFilterBindingList<T>(ref FilterBindingList<T> l)
        {
            l = new FilterBindingList<T>();
            l.AllowEdit = true;
            l.AllowNew = true;
            l.AllowRemove = true;
        }
        #endregion

        #region *** DynamicColumnHeaderText Overrides ***

        // Dynamic Column Text Overrides

        string DynamicColumnHeaderTextIOSpec(DynamicTableGridView tgv, string columnName)
        {
            // `ReadDynamicColumnName` decodes the grid column name into a column index, a
            // zero-based dynamic instance id and the full underlying name.
            // `ReadSwitcherRouterName` then splits that into device, level and router parts. Any
            // name that fails either parse is returned unchanged at the end.
            int dynamicID = 0;
            int columnIndex = 0;
            string FullColumnName = "";

            // Get the name of the Io device
            if (Utils.ReadDynamicColumnName(columnName, tgv.DynamicColumnPrefix, ref columnIndex, ref dynamicID, ref FullColumnName))
            {
                string deviceName = "";
                string levelString = "";
                string routerNameString = "";

                if (Utils.ReadSwitcherRouterName(FullColumnName, ref deviceName, ref levelString, ref routerNameString))
                {
                    // Device and level parsed.  Check if there are more than 1.  We need 
                    // to know hoe many to see if we pad the Input column name with an index.
                    string checkCol = Utils.MakeDynamicColumnName(tgv.DynamicColumnPrefix, columnIndex, dynamicID + 1, deviceName + (levelString == "" ? "" : "[" + levelString + "]"));

                    bool moreThanOne = false;
                    // Linear scan of every dynamic column on this grid; it stops at the first
                    // exact name match.
                    foreach (DynamicColumnInfo dci in tgv.dynamicColumnList)
                    {
                        if (dci.Name == checkCol)
                        {
                            moreThanOne = true;
                            break;
                        }
                    }

                    // Construct the header.
                    string rv = deviceName;

                    // Example: device "SW1" with level "2" gives "SW1 Level 2 Inputs"; with no
                    // level it gives "SW1 Inputs".
                    if (levelString != "")
                        rv += " Level " + levelString;

                    rv += " Inputs";

                    // modify the header text as required.
                    if ((dynamicID > 0) | moreThanOne)
                        rv += " (" + (dynamicID+1).ToString() +  ")";

                    return rv;
                }
            }

            // Not a dynamic switcher column. just return the original unmodified string.
            return columnName;
        }

        /// <summary>
        /// Unlike the IO header, a parsed tally area column is always numbered, even when it is the
        /// only one. Example: `dynamicID` 0 gives "Destinations (1)".
        /// </summary>
        string DynamicColumnHeaderTextTallyArea(DynamicTableGridView tgv, string columnName)
        {
            int dynamicID = 0;
            int columnIndex = 0;
            string FullColumnName = "";

            // Get the name of the Io device
            if (Utils.ReadDynamicColumnName(columnName, tgv.DynamicColumnPrefix, ref columnIndex, ref dynamicID, ref FullColumnName))
            {
                // Construct the header.
                return "Destinations (" + (dynamicID + 1).ToString() + ")";
            }

            // Not a dynamic tally area column. just return the original unmodified string.
            return columnName;
        }

        #endregion

        #region **** Menu and Mode Control ****

        /// <summary>
        /// Returns the static array itself, not a copy, so callers see and can change the same grid
        /// view entries.
        /// </summary>
        public static DynamicTableGridView[] GetGridViewList()
        {
            return gridViewList;
        }

        #endregion

        #region **** Form and Timer Event Handlers ****

        /// <summary>
        /// Startup handler; each block depends on state set by the ones before it, so reordering
        /// steps can leave fields or `Config` values unset when read.
        /// </summary>
        async private void Form1_Load(object sender, EventArgs e)
        {
            RestoreWindowPosition();
            // `mainFormControl` must be set before the wizard form is constructed, because it is
            // passed to that constructor.
            mainFormControl = this;
            tscTables.SetMainForm(this);

            wizardForm = new frmTallyConsoleWizardForm(mainFormControl);

            bool cmdLine = false;

            List<TSIActiveMergeEntry> activeSettingsList = new List<TSIActiveMergeEntry>();

            // Sizes the console split area to the client height minus 55 pixels for the status and
            // title bars.
            splitContainerConsole.Height = ClientSize.Height - 55; // Leave room for the status bar and title bar)

            LoadRegistrySettings();

            ProcessCleanup.Cleanup();

            // Configuration is loaded before any read of `Config.WizardsFolder`,
            // `Config.DefinitionsFolder` or the other `Config` values below.
            Config.LoadConfigurationXML();
            Config.OpenTempFolder(false);

            RefreshTitleHeader(this, "");

            wiz = new WizardNavigation();

            DirectoryInfo wizDir = new DirectoryInfo(Config.WizardsFolder);

            //
            // Wizard Setup
            //
            
            if (wizDir.Exists)
            {
                // `GetFiles` with a three-character extension pattern can also match longer
                // extensions such as ".navx". The `EndsWith` check below rejects those and logs
                // them.
                foreach (var fdir in wizDir.GetFiles("*.nav", SearchOption.AllDirectories))
                {
                    if (!fdir.Name.EndsWith(".nav", StringComparison.OrdinalIgnoreCase))
                    {
                        Trace.TraceEvent("Searching for navigation files.  Ignoring: " + fdir.FullName);
                        continue;
                    }

                    Trace.TraceEvent("Loading wizard navigation file: " + fdir.FullName);

                    // A parse error shows a message but does not stop the loop; the remaining
                    // navigation files still load. Other results are not checked here.
                    if (wiz.LoadNavigationDefinition(fdir.FullName) == LoadDefinitionResult.PARSE_ERROR)
                        MessageBox.Show("Error while parsing wizard navigation file " + fdir.Name, "Parse Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Menu entries are added in title order, regardless of the order the files were
                // found on disk.
                var sortedWizardNavigation = wiz.GetWizards().OrderBy(x => x.wizardTitle);

                try
                {
                    foreach (WizardNavigation.WizardEntry we in sortedWizardNavigation)
                    {
                        // Only add the menu entry if the html file is present.
                        if (wizardForm.GetWizardFileInfo(we.wizardHTMLFile) != null)
                        {
                            ToolStripMenuItem newMenuItem = new ToolStripMenuItem();
                            // Drops the first dash-separated segment and joins the rest with
                            // spaces. Example: "TSC-Port-Setup" becomes "Port Setup"; a title with
                            // no dash is used as is.
                            string[] wSplit = we.wizardTitle.Split(new char[] { '-' }); // Trim off 'TSC-WizardName' because it's redundant in the menu.
                            if (wSplit.Length > 1)
                            {
                                string joiner = " ";
                                newMenuItem.Text = String.Join(joiner, wSplit, 1, wSplit.Length - 1);
                            }
                            else
                            {
                                newMenuItem.Text = we.wizardTitle;
                            }
                            // The click handler reads the wizard entry back from `Tag`, so `Tag`
                            // must hold the `WizardEntry`.
                            newMenuItem.Tag = we;
                            newMenuItem.Click += new EventHandler(wizardForm.Wiz_Entry_Click);
                            wizardToolStripMenuItem.DropDownItems.Add(newMenuItem);
                        }
                    }
                }
                catch (Exception ee)
                {
                    // Any exception stops adding the remaining wizard items, but `Form1_Load`
                    // carries on.
                    Trace.WriteException(ee, false);
                }

            }
            else
            {
                Trace.LogError("No wizard files found within " + Config.WizardsFolder);
            }


            // Select an empty table
            NavigateToTable(TableType.NONE);

            // Hide the dynamic tab control.
            resourceTableTab.SizeMode = TabSizeMode.Fixed;
            // A fixed tab size of 0 by 1 hides the tab headers, so pages can only be switched from
            // code.
            resourceTableTab.ItemSize = new Size(0, 1);
            resourceTableTab.Visible = true;

            // Toggle the mode
            MVPConfigurationPanel.Visible = false;
            portConfigurationPanel.Visible = true;
            MVPConfigurationPanel.Top = portConfigurationPanel.Top;

            // We can't pass references to the static backed class CPLayoutWall, so we just duplicate the object reference.
            rcpLayoutControl = this.CPLayoutWall;
            lcpPanelLayoutControl = this.CPLayoutWall;
            lcpProfileLayoutControl = this.CPLayoutWall;

            tallyMapControl = this.tallyMapWall;


            pasteOperationActive = false;

            // The array order fixes the order in which the two tally types enter
            // `Tables.tallyTypeList` below.
            predefinedTallyTypes = new TallyTypePredefStruct[2]
            {
                new TallyTypePredefStruct(Config.DefinedTallyTypePGM, TallyTypeIndex.PROGRAM_IDX),
                new TallyTypePredefStruct(Config.DefinedTallyTypePST, TallyTypeIndex.PRESET_IDX)
            };

            rIO = new ResourceIO();
            Trace.TraceEvent("Loading " + Config.DefinitionsFolder + resourceIOListTemplateDefinition);
            // Each definition load first tries `Config.DefinitionsFolder`. Only `FILE_MISSING`
            // triggers a second try with a fixed file name in the application startup folder, and
            // a message box appears only if both attempts are missing.
            if (rIO.LoadXMLDefinition(Config.DefinitionsFolder + resourceIOListTemplateDefinition) == LoadDefinitionResult.FILE_MISSING)
            {
                Trace.LogError("Could not locate definition file in " + Config.DefinitionsFolder + ".  Falling back to application folder " + Application.StartupPath);
                Trace.LogError("Loading " + Application.StartupPath + @"\DeviceIOList.dev");
                if (rIO.LoadXMLDefinition(Application.StartupPath + @"\DeviceIOList.dev") == LoadDefinitionResult.FILE_MISSING)
                {
                    MessageBox.Show("Unable to locate definition file: " + resourceIOListTemplateDefinition + "\nPlease make sure this file exists in " + Config.DefinitionsFolder, "Load Definitions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            rd = new ResourceDeviceTemplate();
            Trace.TraceEvent("Loading " + Config.DefinitionsFolder + resourceDevTemplateDefinition);
            // Same two-step lookup for the resource device template.
            if (rd.LoadXMLDefinition(Config.DefinitionsFolder + resourceDevTemplateDefinition) == LoadDefinitionResult.FILE_MISSING)
            {
                Trace.LogError("Could not locate definition file in " + Config.DefinitionsFolder + ".  Falling back to application folder " + Application.StartupPath);
                Trace.LogError("Loading " + Application.StartupPath + @"\ResourceDevices.dev");
                if (rd.LoadXMLDefinition(Application.StartupPath + @"\ResourceDevices.dev") == LoadDefinitionResult.FILE_MISSING)
                {
                    MessageBox.Show("Unable to locate definition file: " + resourceDevTemplateDefinition + "\nPlease change the Definitions Folder in the Configuration page to the correct location and restart the application.", "Load Definitions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            sd = new StatusDeviceTemplate();
            Trace.TraceEvent("Loading " + Config.DefinitionsFolder + statusDevTemplateDefinition);
            // Same two-step lookup for the status device template.
            if (sd.LoadXMLDefinition(Config.DefinitionsFolder + statusDevTemplateDefinition) == LoadDefinitionResult.FILE_MISSING)
            {
                Trace.LogError("Could not locate definition file in " + Config.DefinitionsFolder + ".  Falling back to application folder " + Application.StartupPath);
                Trace.LogError("Loading " + Application.StartupPath + @"\StatusDevices.dev");
                if (sd.LoadXMLDefinition(Application.StartupPath + @"\StatusDevices.dev") == LoadDefinitionResult.FILE_MISSING)
                {
                    MessageBox.Show("Unable to locate definition file: " + statusDevTemplateDefinition + "\nPlease make sure this file exists in " + Config.DefinitionsFolder, "Load Definitions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            Trace.TraceEvent("Loading " + functionsDefinition);
            // Unlike the three template loads, this result is also checked for `PARSE_ERROR`,
            // which shows its own message. Any other result on the first attempt hands the parsed
            // function list to the function assistant.
            LoadDefinitionResult ret = expressionDefinition.LoadDefinition(Config.DefinitionsFolder + functionsDefinition);
            if (ret == LoadDefinitionResult.FILE_MISSING)
            {
                Trace.LogError("Could not locate function definition file in " + Config.DefinitionsFolder + ".  Falling back to application folder " + Application.StartupPath);
                Trace.LogError("Loading " + Application.StartupPath + @"\" + functionsDefinition);
                ret = expressionDefinition.LoadDefinition(Application.StartupPath + @"\" + functionsDefinition);
                if (ret == LoadDefinitionResult.FILE_MISSING)
                {
                    MessageBox.Show("Unable to locate definition file: " + functionsDefinition + "\nPlease make sure this file exists in " + Config.DefinitionsFolder, "Load Definitions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (ret == LoadDefinitionResult.PARSE_ERROR)
            {
                MessageBox.Show("Parse error with definition file: " + functionsDefinition + ".  File may be corrupted.", "Load Definitions", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // Function List Assistant setup
                funcAssist.SetFuncList(expressionDefinition.GetFunctionDefinitionList());
            }

            // Fill in initial stuff here
            for (int i = 0; i < predefinedTallyTypes.Length; i++)
            {
                TallyTypePredefStruct tts = predefinedTallyTypes[i];
                // Adds each predefined tally type by name through `Tables.Add`.
                Tables.Add(Tables.tallyTypeList, new TallyType(tts.TallyTypeName));
            }
            tmr_CheckMenuColumns.Elapsed += new System.Timers.ElapsedEventHandler(tmr_CheckMenuColumns_Elapsed);
            // The menu column check timer fires every 500 ms and is started right away.
            tmr_CheckMenuColumns.Interval = 500;
            tmr_CheckMenuColumns.Start();

            tmr_UpdateDataComStatusLbl.Elapsed += new System.Timers.ElapsedEventHandler(tmr_UpdateDataComStatusLbl_Elapsed);
            // The status label timer gets its handler and a 1000 ms interval, but it is not
            // started here.
            tmr_UpdateDataComStatusLbl.Interval = 1000;


            // TSI_Restore_Setup
            restoreProcess.FailedFTPDownload += restore_FailedFTPDownload;
            // Restore outcomes (failed download, failed restore, finished) are routed to this
            // form's handlers.
            restoreProcess.FailedRestore += restore_FailedRestore;
            restoreProcess.FinishedRestore += restore_FinishedRestore;

            //
            // !! Update Tree List. This would otherwise normally be happening during the Tree View Build.  Added here to allow 
            // !! The console to load sessions outside of an active tree list context.
            //
            portDeviceGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListAllPortNames });
            TSIGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListTSINames });
            // Some grids register several callbacks, so one edit refreshes several tree list
            // sections. Example: a source grid change refreshes source, signal and destination
            // names.
            sourceGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListSourceNames, UpdateTreeListSignalNames, UpdateTreeListDestinationNames });
            inputDefnGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListInputDefinitionNames });
            destGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListDestinationNames });
            signalGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListSignalNames });
            ParallelDeviceGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListInterfaceDeviceNames });
            UMDGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListUMDNames });
            monitorWallGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListMonitorWalls, UpdateTreeListRCPLayouts, UpdateTreeListTallyMaps });
            GPIOutGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListGPIOutputNames });
            GPIInputDefinitionGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListGPIInputUnits });
            macroEditorGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListRCPButtonGroupProperties, UpdateTreeListRCPMacroDefinitionNames });
            deviceExpGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListStatusDeviceExpressions });
            outCtrlGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListOutputControlExpressions });
            globExpGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListExtendedGlobalExpressions });
            RCPButtonGroupsGridView.SetUpdatetreeListCallback(new DynamicTableGridView.UpdateTreeListDelegate[] { UpdateTreeListRCPButtonGroups, UpdateTreeListRCPButtonGroupProperties, UpdateTreeListRCPMacroDefinitionNames });

            // New TableGridViewControls

            portDeviceGridView.SetRowOperationCallbackFunctions(portDeviceGridView_PassiveValidation, portDeviceGridView_CellChangeLogic);
            // Each grid gets a passive validation callback and a cell change callback.
            sourceGridView.SetRowOperationCallbackFunctions(sourceGridView_PassiveValidation, sourceGridView_CellChangeLogic);
            destGridView.SetRowOperationCallbackFunctions(destGridView_PassiveValidation, destGridView_CellChangeLogic);
            UMDGridView.SetRowOperationCallbackFunctions(UMDGridView_PassiveValidation, UMDGridView_CellChangeLogic);
            GPIOutGridView.SetRowOperationCallbackFunctions(GPIOutGridView_PassiveValidation, GPIOutGridView_CellChangeLogic);
            deviceExpGridView.SetRowOperationCallbackFunctions(DeviceExpGridView_PassiveValidation, DeviceExpGridView_CellChangeLogic);
            outCtrlGridView.SetRowOperationCallbackFunctions(OutputCtrlExpGridView_PassiveValidation, OutputCtrlGridView_CellChangeLogic);
            globExpGridView.SetRowOperationCallbackFunctions(GlobalExpGridView_PassiveValidation, GlobalExpGridView_CellChangeLogic);
            // From here on, grids pass null for the cell change logic and register validation
            // only.
            TSIGridView.SetRowOperationCallbackFunctions(TSIGridView_PassiveValidation, null);

            inputDefnGridView.SetRowOperationCallbackFunctions(InputDefnGridView_PassiveValidation, null);
            signalGridView.SetRowOperationCallbackFunctions(signalGridView_PassiveValidation, null);
            ParallelDeviceGridView.SetRowOperationCallbackFunctions(ParallelDeviceGridView_PassiveValidation, null);
            monitorWallGridView.SetRowOperationCallbackFunctions(MonitorWallGridView_PassiveValidation, null);
            GPIInputDefinitionGridView.SetRowOperationCallbackFunctions(GPIInputDefnGridView_PassiveValidation, null);
            macroEditorGridView.SetRowOperationCallbackFunctions(RCPMacroDefnGridView_PassiveValidation, null);
            RCPButtonGroupsGridView.SetRowOperationCallbackFunctions(RCPButtonGroupsGridView_PassiveValidation, null);
            tallyMapInputsGridView.SetRowOperationCallbackFunctions(TallyMapInputsGridView_PassiveValidation, null);
            tallyAreasListGridView.SetRowOperationCallbackFunctions(TallyAreasListGridView_PassiveValidation, null);
            tallyAreaGridView.SetRowOperationCallbackFunctions(TallyAreaEntryGridView_PassiveValidation, null);
            lcpProfileSetupGridView.SetRowOperationCallbackFunctions(lcpProfileSetupGridView_PassiveValidation, null);

            statusStrip.Invalidate();

            Trace.TraceEvent("Tally System Console 3.5 application started");
            Trace.TraceEvent("Build date: 12-09-2024 (7073)");

            // Reading `Handle` forces the window handle of `tscTables` to be created on this
            // thread. The short sleep and the `IsHandleCreated` check follow; a failure is only
            // logged, and startup continues.
            IntPtr derp = tscTables.Handle; // We have to get the handle to another thread so the IPC Initialization works correct with the other thread.  silly.
            Thread.Sleep(100);

            if (!tscTables.IsHandleCreated)
            {
                Utils.WriteErrorLog4("Handle creation failed", Utils.__FUNCTION__("Form1_Load"), Utils.__LINE__(1813), Utils.ErrorLogMode.MESSAGE);
            }


            if (Config._SendCFGToRedis == true)
            {
                // Runs only when Redis sync is enabled. The TSI list file is checked first, then
                // settings are loaded, connections tested, and the list and template files
                // refreshed from the current configs.
                CheckAndEditTSIListFile();
                TSIOpenSettings.LoadTSISettings(ref TsiSettingsList, null);
                TestTsiConnections(TsiSettingsList, this);
                TSIOpenSettings.updateTSISettingsListWithCurrentConfigs(ref TsiSettingsList, this); // No update for *s.backup file, TsiSettingsList initialized from tsisess file
                TSIOpenSettings.updateTSITemplateFiles(ref TsiSettingsList, this);  // Does not update tsi backup files.
            }

            // Index 0 of the command-line arguments is the executable path, so parsing starts at
            // 1.
            if(Environment.GetCommandLineArgs().Length > 1)
            {
                List<MergeSessionInfo> mergeSessionList = new List<MergeSessionInfo>();
                MergeType mergeOperation = MergeType.ASK_USER;
                bool readOnly = false;

                // Switches are order-sensitive. The merge mode and read-only flag current at the
                // time apply to each later session file. Example: "/ro a.ses /rw b.ses" merges a
                // read-only and b read-write.
                for(int i=1; i < Environment.GetCommandLineArgs().Length; i++)
                {
                    string argument = Environment.GetCommandLineArgs()[i];

                    Trace.TraceEvent("Command line: Found parameter '" + argument + "'");

                    // Only arguments longer than two characters starting with '/' or '-' count as
                    // switches; anything else falls through to file handling.
                    if (argument.Length > 2)
                    {
                        if (argument[0] == '/' || argument[0] == '-')
                        {
                            // Switch names are matched in lower case. Value payloads below are cut
                            // from the original argument, so their case is kept.
                            string commandString = argument.Substring(1).ToLower();

                            if (commandString == "mo")
                            {
                                mergeOperation = MergeType.OVERWRITE;
                                continue;
                            }

                            if (commandString == "ml")
                            {
                                mergeOperation = MergeType.LEAVE;
                                continue;
                            }

                            if (commandString == "ma")
                            {
                                mergeOperation = MergeType.ASK_USER;
                                continue;
                            }

                            if (commandString == "ns")
                            {
                                saveToolStripMenuItem.Enabled = false;
                                Config.DisableSaveInMenu = true;
                                continue;
                            }

                            if (commandString.StartsWith("set_tsi_ip:"))
                            {
                                string[] retString = argument.Substring(1).Substring(commandString.IndexOf(':') + 1).Split(',');
                                if (retString.Length >= 2)
                                {
                                    IPAddress ip = new IPAddress(retString[1]);
                                    // The TSI name must be non-empty and the address must pass
                                    // `IsValidAddress`; otherwise the switch is logged and
                                    // skipped.
                                    if ((retString[0] == "") || (ip.IsValidAddress() == false))
                                    {
                                        Trace.LogError("'set_tsi_ip' command line switch contains invalid parameters");
                                        continue;
                                    }
                                    else
                                    {
                                        // Stores the replacement request in fields and `Config`;
                                        // it is not applied within this method.
                                        Config.ReplaceTSIIP = true;
                                        cmdLineReplaceTSIName = retString[0];
                                        cmdLineReplaceTSIIP = retString[1];
                                        continue;
                                    }
                                }
                                else
                                {
                                    Trace.LogError("'set_tsi_ip' command line switch contains invalid parameters");
                                    continue;
                                }
                            }

                            if  (commandString.StartsWith("set_tsi_active:"))
                            {
                                // Example: "/set_tsi_active:+A,-B" queues A to become active and B
                                // inactive. Entries shorter than two characters or without a
                                // leading sign are skipped silently.
                                string[] tsiSettingCommand = argument.Substring(1).Substring(commandString.IndexOf(':') + 1).Split(',');

                                foreach (var setting in tsiSettingCommand)
                                {
                                    if (setting.Length >= 2)
                                    {
                                        if ((setting[0] == '+') || (setting[0] == '-'))
                                        {
                                            string tsiName = setting.Substring(1);

                                            TSIActiveMergeEntry.TSIActiveStates tsiState;

                                            if (setting[0] == '+')
                                                tsiState = TSIActiveMergeEntry.TSIActiveStates.SET_ACTIVE;
                                            else
                                                tsiState = TSIActiveMergeEntry.TSIActiveStates.SET_INACTIVE;

                                            activeSettingsList.Add(new TSIActiveMergeEntry(tsiName, tsiState));
                                        }
                                    }
                                }
                                continue;
                            }

                            if (commandString == "ro") // read only
                            {
                                readOnly = true;
                                continue;
                            }

                            if (commandString == "rw") // read write
                            {
                                readOnly = false;
                                continue;
                            }

                            // An unrecognized switch is logged and skipped; it is never treated as
                            // a file.
                            Trace.LogError("Unrecognized switch on the command line: " + argument);
                            continue;
                        }
                    }

                    // make sure the parameter ends in *.ini
                    int dotIndex = argument.LastIndexOf('.');

                    // Needs a dot after the first character. Arguments with no extension are
                    // ignored.
                    if (dotIndex > 0)
                    {
                        if (argument.Substring(dotIndex).ToLower() == ".ini")
                        {
                            // Only the first ".ini" argument (any case) is kept as the custom
                            // interface file; later ones are logged and ignored.
                            if (string.IsNullOrEmpty(customInterfaceFile))
                                customInterfaceFile = argument;
                            else
                                Trace.LogError("A previous custom interface file has already been applied.  Ignoring parameter '" + argument + "'");
                        }
                        else
                        {
                            // If a parameter is the wrong file type we just ignore it.
                            // Otherwise, create a session merging entry to be merged after the session is read in.
                            MergeSessionInfo msi = new MergeSessionInfo(argument, readOnly, mergeOperation);
                            // Each non-ini file becomes a merge entry carrying the read-only flag
                            // and merge mode in effect at that point.
                            mergeSessionList.Add(msi);
                        }
                    }
                }

                // some parameter files need to be loaded on start up.
                if (mergeSessionList.Count > 0)
                {
                    // Any merge entry replaces the startup session: the session is cleared and the
                    // files are merged instead. `cmdLine` then suppresses the startup session load
                    // below.
                    cmdLine = true;
                    ClearSessionData();     // Boom baby.
                    MergeMultipleSessionsCmdLine(mergeSessionList);     // Instead of loading the startup session.
                }
            }

            ControlRedisFeatures();

            SetModifiedSession(ignoreFTP: false);
            Utils.WriteDebugOutput07(Utils.__FUNCTION__("Form1_Load") + " "+Utils.__LINE__(2030) + " " + Config.StartupSessionTsiName + " " + Config.GetStartupSessionFile(false) + "cmdLine="+cmdLine.ToString(), true);
            // The startup session loads only when the command line did not supply sessions. If
            // `SetupSession` returns false, the app falls back to a cleared, unsaved session with
            // libraries loaded.
            if ((cmdLine == false) &&
                (SetupSession(Config.GetStartupSessionFile(true)) == false))
            {
                Utils.WriteDebugOutput07(Utils.__LINE__(2047), true);
                // Initial state for application
                ClearSessionData();
                LoadLibraries();
                SetActiveSession("<New Unsaved Session>", "");
                UpdateConnectionMenu();
            }

            // Handle settings specified via command line
            if(activeSettingsList.Count > 0)
            {
                foreach (TSIActiveMergeEntry ame in activeSettingsList)
                {
                    var target = TSISystemList.GetTSISystem(ame.TSIName);

                    if(target != null)
                    {
                        // Converts the stored setting back to a state; anything other than
                        // `SET_ACTIVE` makes the system inactive.
                        if (TSIActiveMergeEntry.GetActiveSetting(ame.ActiveSetting) == TSIActiveMergeEntry.TSIActiveStates.SET_ACTIVE)
                            target.Active = true;
                        else
                            target.Active = false;
                    }
                }
            }

            RefreshTitleHeader(this, string.Format("RefreshTitleHeader called from {0} {1} ", Utils.__FUNCTION__("Form1_Load"), Utils.__LINE__(2076)));
            RefreshMRUItemsInMenu();

            // Each tool strip is linked to the control it edits. The control layout strip uses
            // `rcpLayoutControl`, which is the `CPLayoutWall` set earlier.
            monitorWallToolStripControl.SetParentMonitorWallControl(monitorWallControl);
            CPLayoutEditorToolStripControl.SetParentMonitorWallControl(rcpLayoutControl);
            GetTallyMapLayoutEditorControlStrip().SetParentMonitorWallControl(tallyMapControl);

            ShowBackupSessionToTSIToolStripMenuItem();
            // The test menu item is shown only when `Config.SoftwareTestClickEnable` is true.
            testToolStripMenuItem.Visible = Config.SoftwareTestClickEnable;
        }

        #endregion

    }
}
