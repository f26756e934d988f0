/*
 * Lets the user view and change application settings held in the static Config class, using a
 * tabbed dialog of controls. The constructor binds the network grid straight to Config.networkList
 * and the library grid to a local list. Editing the network grid sets a dirty flag that decides
 * the rest of the flow. OK adds a trailing backslash to folder paths, saves the network XML and
 * active library list only when their dirty flags are set, and copies each control's value into
 * Config before saving the registry settings. Cancel reloads an edited network list from file, and
 * UpdateCopiedListOfTSISystems keeps a filtered snapshot of the global TSI system list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmConfiguration : Form
    {
        const int DISCOVERED_NODE = 0;
        const int UNDISCOVERED_NODE = 1;
        const int SESSION_NODE = 2;

        /// <summary>
        /// Set as soon as any network grid cell begins editing. OK then saves the configuration
        /// XML, and Cancel reloads the list from file to drop the edits.
        /// </summary>
        bool networkTableIsDirty;

        /// <summary>
        /// When true, OK builds the list of active library filenames and passes it to
        /// Config.SaveActiveLibraries; when false, the saved active list is left as it was.
        /// </summary>
        bool libraryTableIsDirty;

        int lastTSIID = 1;

        /// <summary>
        /// Cleared in the constructor. If it is true when OK is pressed, the open session is
        /// flagged as modified through frmTallySystem.SetModifiedSession.
        /// </summary>
        bool sessionDataModified;

        TSIConfigureEntry selectedTSIEntry;

        TreeNode hitTestNode;

        /// <summary>
        /// Data source of libraryGridView, whose bound columns show Active, Name, Version and
        /// Description. OK also reads each entry's Filename, which has no grid column.
        /// </summary>
        BindingList<LibraryEntry> libraryList = new BindingList<LibraryEntry>();

        BindingList<TSIConfigureEntry> discoveredTSIEntries = new BindingList<TSIConfigureEntry>();

        BindingList<TSIConfigureEntry> undiscoveredTSIEntries = new BindingList<TSIConfigureEntry>();

        /// <summary>
        /// Filled by UpdateCopiedListOfTSISystems with only those systems that have both a name and
        /// an IP address.
        /// </summary>
        BindingList<TSISystem> copyOfTSISystems = new BindingList<TSISystem>();

        TSIDiscovery tsiDiscovery = new TSIDiscovery();

        #region controls

        IContainer components;
        TabControl RemoteSessionTab;
        TabPage TSINetTab;
        TabPage startupTab;
        DataGridView networkGridView;
        Button OKButton;
        Button cancelButton;
        DataGridViewTextBoxColumn Column1;
        DataGridViewComboBoxColumn Column2;
        TabPage generalTab;
        CheckBox zeroBasedGPI;
        TabPage importTab;
        TextBox defaultTallyAreaBox;
        Label label2;
        GroupBox groupBox1;
        TextBox predefTallyTypePVW;
        Label label4;
        TextBox predefTallyTypePGM;
        Label label3;
        GroupBox groupBox2;
        CheckBox showDADevice;
        Label manualSelectLabel;
        CheckBox useActiveTSIInterface;
        NumericUpDown interfaceNumber;
        CheckBox incrementalTSIUpdate;
        FolderBrowserDialog folderBrowserDialog;
        CheckBox validateTables;
        CheckBox showFullSessionPath;
        ComboBox styleBDefaultCombo;
        ComboBox styleADefaultCombo;
        Label label10;
        Label label9;
        Button sessionFileSelect;
        TextBox startupSessionBox;
        Label label11;
        Button interfaceFileSelect;
        TextBox customInterfaceBox;
        Label label7;
        Button libraryFolderSelect;
        TextBox libraryLocationBox;
        Label label8;
        Button definitionFolderSelect;
        TextBox definitionLocationBox;
        Label label1;
        CheckBox addStatusDevicePrefix;
        CheckBox selectDefaultOnDragDrop;
        GroupBox groupBox3;
        TextBox DAImportDeviceNameBox;
        Label label12;
        TabPage libraryTab;
        Label label5;
        DataGridView libraryGridView;
        DataGridViewCheckBoxColumn Active;
        DataGridViewTextBoxColumn NameColumn;
        DataGridViewTextBoxColumn Version;
        DataGridViewTextBoxColumn DescriptionColumn;
        ComboBox layoutObjEditTypeBox;
        Label label15;
        CheckBox addDefaultNameBox;
        CheckBox nameColumnReadOnlyBox;
        TabPage TSIDiscoveryTab;
        TreeView tsiTreeView;
        Panel panel1;
        Label label18;
        Panel systemInfoPanel;
        Label label20;
        Label label19;
        Label idLabel;
        Button modifyTSIIDButton;
        Button modifyTSIIPButton;
        Label ipLabel;
        Button removeNetworkedTSI;
        Button addNetworkedTSI;
        ListBox networkedTSIListView;
        Label label23;
        Button addTSItoSessionButton;
        Button modifyTSIGatewayButton;
        Button modifyTSINetmaskButton;
        Label gatewayLabel;
        Label subnetLabel;
        Label label22;
        Label label21;
        Button removeTSIFromSessionButton;
        ImageList discoveredImageList;
        CheckBox ignoreBuildDateBox;
        RadioButton radioCommDirect;
        RadioButton radioCommBroadcast;
        Label label13;
        ComboBox tallyTextSizeCombo;
        Label label14;
        CheckBox discoveryDirectBroadcastBox;
        Label label16;
        NumericUpDown customFontSizeSelector;
        Label label17;
        Button addDiscoveredTSI;
        CheckBox autoCreateBusBox;
        TextBox libraryNotesBox;
        Label label24;
        CheckBox autoConnectOnOpenBox;
        TabPage backupTab;
        Label label25;
        NumericUpDown maxBackupSizeUpDown;
        CheckBox maxBackupSizeCheckBox;
        CheckBox minBackupSpaceCheckBox;
        Label label26;
        NumericUpDown minBackupSpaceUpDown;
        ComboBox tableSortBox;
        Label label6;
        CheckBox xmitReadOnlyBox;
        TextBox vgpiOutPrefixBox;
        Label label27;
        Button addUnknownTSIsButton;
        Glass.GlassButton discoverTSIsButton;
        CheckBox noPromptSaveCfgOnExitBox;
        CheckBox autoSetDefaultCfgOnExitBox;
        CheckBox noPromptSetDefaultCfgOnExitBox;
        CheckBox autoSaveCfgOnExitBox;
        Button wizardFolderSelect;
        TextBox wizardsLocationBox;
        Label label28;
        Button configTCRButton;
        Label label29;
        NumericUpDown UdpIntervalUpDown;
        CheckBox udpIntervalCheckBox;
        TabPage uploadTab;
        CheckBox uploadOutpuNamesCheckBox;
        CheckBox uploadInputNamesCheckBox;
        CheckBox uploadDestDefCheckBox;
        GroupBox groupBoxBackupQuery;
        RadioButton radioBtnTCPBackupQuery;
        RadioButton radioBtnUDPBackupQuery;
        RadioButton radioBtnAutoBackupQuery;
        CheckBox disableIOSelectionBox;
        GroupBox groupBox4;
        RadioButton radioBtnNormalBkup;
        RadioButton radioBtnMergeBkup;
        CheckBox TransmitShortLongNameBox;
        CheckBox legacyGPIDTspecBox;
        CheckBox configOpenCloseMsgsBox;
        Button RemoteSessionTempFolderSelect;
        Label label30;
        TextBox RemoteSessionTempFolderBox;
        TabPage diagnosticTab;
        CheckBox liveEditLogCheckBox;
        NumericUpDown liveEditLogVerbosityUpDown;
        Label label31;
        Button BackupFilesFolderSelect;
        TextBox BackupFilesLocationBox;
        Label label32;
        TabPage tabPage1;
        CheckBox SendCFGToRedisCheckBox;
        CheckBox UploadOnConfigSend_CheckBox;
        CheckBox UploadOnFileSave_Checkbox;
        CheckBox UploadOnExit_Checkbox;
        CheckBox UploadOnlyOnChange_Checkbox;
        CheckBox NoTempFileDeleteOnExitCheckBox;
        CheckBox ReadTsiListFromTc2File;
        CheckBox PromptOnTsiReboot_CheckBox;
        CheckBox ExtractUsedTemplates_CheckBox;
        CheckBox createAllSourceOverride_Checkbox;
        CheckBox EnableErrorLogMessageBoxCheckbox;
        CheckBox ShowTempFolderCheckBox;
        Label PrecheckTimeout_label;
        NumericUpDown PrecheckTimeout_NumericUpDown;
        CheckBox PrecheckTsiConnections_Checkbox;
        CheckBox PromptOnRunningConfigChange_CheckBox;
        CheckBox TSIRebootOnCurrentUpload_Checkbox;
        CheckBox CopyTemplateFilesToTSI4000_Checkbox;
        CheckBox PublishLoadOnSaveOnConfigSend_Checkbox;
        CheckBox AllowRedisContinueCommand_Checkbox;
        CheckBox NoRedisForUnknownTSIs_Checkbox;
        CheckBox KeepDialogBoxesOnTop_Checkbox;
        Label UploadDelay_Label;
        NumericUpDown UploadDelay_numericUpDown;
        Label UploadBurst_Label;
        NumericUpDown UploadBurst_numericUpDown;
        CheckBox DisablePacketStuffing_checkbox;
        ComboBox Gpi3rdPartyFirmwareSupport_comboBox;
        ComboBox RedisWebconsoleFirmwareSupport_comboBox;
        Label RedisWebconsoleSupported_label;
        Label Gpi3rdPartySupported_label;
        CheckBox LoadConfigurationDirectlyfromRedisServer_Checkbox;
        CheckBox LeanEditingSave_checkBox;
        CheckBox LeanEditing_checkBox;
        CheckBox DisableColumnSortsBox;
        CheckBox DisableNullProcessDetectBox;
        CheckBox EnableTxiTcp_Checkbox;

        #endregion

        #region constructors/destructor

        public frmConfiguration()
        {
            InitializeComponent();

            // Columns are mapped by index, so the order of the grid's designer columns must match
            // these property names. The network grid edits Config.networkList in place, which is
            // why Cancel has to reload that list rather than just close.
            networkGridView.Columns[0].DataPropertyName = "Name";
            networkGridView.Columns[1].DataPropertyName = "NetworkType";
            networkGridView.DataSource = Config.networkList;

            libraryGridView.Columns[0].DataPropertyName = "Active";
            libraryGridView.Columns[1].DataPropertyName = "Name";
            libraryGridView.Columns[2].DataPropertyName = "Version";
            libraryGridView.Columns[3].DataPropertyName = "Description";
            // Turned off before DataSource is assigned so binding creates no extra columns for
            // other LibraryEntry properties, such as Filename.
            libraryGridView.AutoGenerateColumns = false;
            libraryGridView.DataSource = libraryList;

            sessionDataModified = false;
        }

        private void frmConfiguration_Shown(object sender, EventArgs e)
        {
            // Runs once, when the dialog first appears, so the system info panel and its modify
            // buttons start out unusable.
            systemInfoPanel.Enabled = false;
        }

        #endregion

        /// <summary>
        /// The order matters: paths are fixed in their text boxes first so the later Config
        /// assignments store the corrected text, and the registry save runs only after every Config
        /// value is assigned.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            //add terminating backslash if not already there.
            if (!string.IsNullOrEmpty(definitionLocationBox.Text) && !definitionLocationBox.Text.EndsWith(@"\"))
            {
                // For example, "C:\Defs" becomes "C:\Defs\". An empty box stays empty, so "no
                // folder" is never turned into a bare "\". The same rule is applied to the four
                // folder boxes below.
                definitionLocationBox.Text += @"\";
            }
            if (!string.IsNullOrEmpty(libraryLocationBox.Text) && !libraryLocationBox.Text.EndsWith(@"\"))
            {
                libraryLocationBox.Text += @"\";
            }
            if (!string.IsNullOrEmpty(wizardsLocationBox.Text) && !wizardsLocationBox.Text.EndsWith(@"\"))
            {
                wizardsLocationBox.Text += @"\";
            }
            if (!string.IsNullOrEmpty(RemoteSessionTempFolderBox.Text) && !RemoteSessionTempFolderBox.Text.EndsWith(@"\"))
            {
                RemoteSessionTempFolderBox.Text += @"\";
            }
            if (!string.IsNullOrEmpty(BackupFilesLocationBox.Text) && !BackupFilesLocationBox.Text.EndsWith(@"\"))
            {
                BackupFilesLocationBox.Text += @"\";
            }

            //if the network file is dirty, save it.
            if (networkTableIsDirty)
            {
                // Grid edits have already reached Config.networkList through data binding, so this
                // call only persists them. Nothing is written when no cell was edited.
                Config.SaveConfigurationXML();
            }

            //if the library has been changed, save it
            if (libraryTableIsDirty)
            {
                // Collects Filename from each checked entry, in grid order. For example, with
                // three entries where only the second is unchecked, two filenames are saved. With
                // none checked, an empty array is saved.
                var activeLibraries = new List<string>();

                foreach (var libEntry in libraryList)
                {
                    if (libEntry.Active)
                    {
                        activeLibraries.Add(libEntry.Filename);
                    }
                }

                // SaveActiveLibraries takes a string array, so the collected names are copied into
                // one of the same length.
                string[] list = new string[activeLibraries.Count];

                for (int i = 0; i < activeLibraries.Count; i++)
                {
                    list[i] = activeLibraries[i];
                }

                Config.SaveActiveLibraries(list);
            }

            Config.GPIInputBeginAtZero = zeroBasedGPI.Checked;

            Config.DefinedTallyTypePGM = predefTallyTypePGM.Text;
            Config.DefinedTallyTypePST = predefTallyTypePVW.Text;
            Config.DefaultTallyArea = defaultTallyAreaBox.Text;
            // The check box asks whether to show the device, but Config stores a filter flag, so
            // checked gives FilterDADevice = false.
            Config.FilterDADevice = !showDADevice.Checked;
            Config.CreateAllSourceOverride = createAllSourceOverride_Checkbox.Checked;
            Config.UseActiveTSIForDAInterface = useActiveTSIInterface.Checked;
            // NumericUpDown.Value is a decimal, so this cast and the similar ones below drop any
            // fractional part.
            Config.DAInterfaceNumber = (int)interfaceNumber.Value;
            Config.IncrementalTSIUpdate = incrementalTSIUpdate.Checked;
            Config.DefinitionsFolder = definitionLocationBox.Text;
            Config.LibraryFolder = libraryLocationBox.Text;
            Config.WizardsFolder = wizardsLocationBox.Text;
            Config.BaseLocalTempFolder = RemoteSessionTempFolderBox.Text;
            Config.BackupFilesFolder = BackupFilesLocationBox.Text;
            Config.ValidateTables = validateTables.Checked;
            Config.ShowFullSessionPath = showFullSessionPath.Checked;
            // SelectedIndex is -1 when no item is selected, and that value is stored unchanged.
            Config.StyleADefaultIdx = styleADefaultCombo.SelectedIndex;
            Config.StyleBDefaultIdx = styleBDefaultCombo.SelectedIndex;
            Config.Gpi3rdPartyFirmwareSupport = Gpi3rdPartyFirmwareSupport_comboBox.SelectedIndex;
            Config.RedisWebconsoleFirmwareSupport = RedisWebconsoleFirmwareSupport_comboBox.SelectedIndex;
            Config.CustomInterfaceFile = customInterfaceBox.Text;
            Config.StartupSessionFile = startupSessionBox.Text;
            Config.AddStatusDevicePrefix = addStatusDevicePrefix.Checked;
            Config.SelectDefaultStyleOnDragDrop = selectDefaultOnDragDrop.Checked;
            Config.DefaultDAImportName = DAImportDeviceNameBox.Text;
            // Casting the index to the enum only works while the combo box items are listed in the
            // same order as the enum's values.
            Config.DisplayObjectOverrideMethod = (DisplayObjectOverrideTypes)layoutObjEditTypeBox.SelectedIndex;
            Config.NameColumnReadOnly = nameColumnReadOnlyBox.Checked;
            Config.AddDefaultIONameWhenUsed = addDefaultNameBox.Checked;
            Config.IgnoreOlderSavedBuildDate = ignoreBuildDateBox.Checked;
            // Only the direct radio button is read. Any other choice in its group stores false,
            // which means broadcast mode.
            Config.TSIDirectCommunicationMode = radioCommDirect.Checked;
            Config.DefaultTallyTextSize = tallyTextSizeCombo.SelectedIndex;
            Config.DirectedNICBroadcastDiscovery = discoveryDirectBroadcastBox.Checked;
            Config.CustomTallyFontSize = (int)customFontSizeSelector.Value;
            Config.CreateSwitcherBus = autoCreateBusBox.Checked;
            Config.AutoConnect = autoConnectOnOpenBox.Checked;
            Config.MinBackupFreeSpace = (int)minBackupSpaceUpDown.Value;
            Config.LiveEditLogVerbosityBitMap = (int)liveEditLogVerbosityUpDown.Value;
            Config.LiveEditLogEnable = liveEditLogCheckBox.Checked;
            Config.ErrorLogMessageBoxEnabled = EnableErrorLogMessageBoxCheckbox.Checked;
            Config.ShowTempFolder = ShowTempFolderCheckBox.Checked;
            Config.NoTempFileDeleteOnExit = NoTempFileDeleteOnExitCheckBox.Checked;
            Config.MaxBackupSize = (int)maxBackupSizeUpDown.Value;
            Config.UdpQueryInterval = (int)UdpIntervalUpDown.Value;
            Config.UseMinBackupFreeSpace = minBackupSpaceCheckBox.Checked;
            Config.UseMaxBackupSize = maxBackupSizeCheckBox.Checked;
            Config.UseUdpQueryIntval = udpIntervalCheckBox.Checked;
            Config.TableSortMethod = (TableSortMethods)tableSortBox.SelectedIndex;
            Config.TransmitReadOnlyEntries = xmitReadOnlyBox.Checked;
            Config.VGPIOutputDefaultPrefix = vgpiOutPrefixBox.Text;
            // These "no prompt" boxes are inverted into the Show... prompt flags: checked means
            // the prompt is not shown.
            Config.ShowSaveConfigOnExitPrompt = !noPromptSaveCfgOnExitBox.Checked;
            Config.ShowSetDefaultConfigOnExitPrompt = !noPromptSetDefaultCfgOnExitBox.Checked;
            Config.AutoSaveConfigOnExit = autoSaveCfgOnExitBox.Checked;
            Config.AutoSetDefaultConfigOnExit = autoSetDefaultCfgOnExitBox.Checked;
            Config.DisableIOSelection = disableIOSelectionBox.Checked;
            // Each backup radio button is stored as a separate flag, so exactly one is true when
            // one of them is selected.
            Config.MergeBkup = radioBtnMergeBkup.Checked;
            Config.NormalBkup = radioBtnNormalBkup.Checked;
            Config.SendOnlySrcWithShortLongName = TransmitShortLongNameBox.Checked;
            Config._SendCFGToRedis = SendCFGToRedisCheckBox.Checked;
            Config.ReadTsiListFromTc2File = ReadTsiListFromTc2File.Checked;
            Config.NoRedisForUnknownTSIs = NoRedisForUnknownTSIs_Checkbox.Checked;
            Config.KeepDialogBoxesOnTop = false;
            Config.AllowRedisContinueCommand = AllowRedisContinueCommand_Checkbox.Checked;
            Config.TSIRebootOnCurrentUpload = TSIRebootOnCurrentUpload_Checkbox.Checked;
            Config.UploadTc2FileOnlyOnChange = UploadOnlyOnChange_Checkbox.Checked;
            Config.UploadTc2FileOnExit = UploadOnExit_Checkbox.Checked;
            Config.UploadTc2FileOnFileSave = UploadOnFileSave_Checkbox.Checked;
            Config.UploadTc2FileOnConfigSend = UploadOnConfigSend_CheckBox.Checked;
            Config.PublishLoadOnSaveOnConfigSend = PublishLoadOnSaveOnConfigSend_Checkbox.Checked;
            Config.LoadConfigurationDirectlyfromRedisServer = LoadConfigurationDirectlyfromRedisServer_Checkbox.Checked;
            Config.DisablePacketStuffing = DisablePacketStuffing_checkbox.Checked;
            Config.PrecheckTsiConnections = PrecheckTsiConnections_Checkbox.Checked;
            Config.PrecheckTimeout = (int)PrecheckTimeout_NumericUpDown.Value;
            Config.SchedulerDelay = (int)UploadDelay_numericUpDown.Value;
            Config.SchedulerBurst = (int)UploadBurst_numericUpDown.Value;
            Config.SchedulerBurst = (int)UploadBurst_numericUpDown.Value;
            // Writes the stored burst value back into its control, so the box shows exactly what
            // Config now holds.
            UploadBurst_numericUpDown.Value = Convert.ToDecimal(Config.SchedulerBurst);
            Config.PromptOnRunningConfigChange = PromptOnRunningConfigChange_CheckBox.Checked;
            Config.PromptOnTsiReboot = PromptOnTsiReboot_CheckBox.Checked;
            Config.CopyTemplateFilesToTSI4000 = CopyTemplateFilesToTSI4000_Checkbox.Checked;
            Config.ExtractUsedTemplates = ExtractUsedTemplates_CheckBox.Checked;
            Config.LegacyGPIDTSpec = legacyGPIDTspecBox.Checked;
            Config.LeanEditing = LeanEditing_checkBox.Checked;
            Config.LeanEditingSave = LeanEditingSave_checkBox.Checked;
            Config.EnableTxiTcpFlag = EnableTxiTcp_Checkbox.Checked;
            Config.ConfigOpenCloseMsgs = configOpenCloseMsgsBox.Checked;
            // Both boxes are phrased as "disable", so their checked state is negated to give the
            // Enable... flags.
            Config.EnableColumnSorts = !DisableColumnSortsBox.Checked;
            Config.EnableNullProcessDetect = !DisableNullProcessDetectBox.Checked;
            Config.uploadDestinationDef = uploadDestDefCheckBox.Checked;
            Config.uploadInputNames = uploadInputNamesCheckBox.Checked;
            Config.uploadOutputNames = uploadOutpuNamesCheckBox.Checked;
            // Each of the three backup query radio buttons becomes its own flag. A selected button
            // makes its flag the only true one of the three.
            Config.autoBackupQuery = radioBtnAutoBackupQuery.Checked;
            Config.UDPBackupQuery = radioBtnUDPBackupQuery.Checked;
            Config.TCPBackupQuery = radioBtnTCPBackupQuery.Checked;

            // Set before Close so the code that opened the dialog with ShowDialog receives OK and
            // can tell that the settings were accepted.
            DialogResult = DialogResult.OK;

            if (sessionDataModified)
            {
                //set session modified status
                frmTallySystem.SetModifiedSession(true, false);
            }

            // Runs after all Config assignments above, so it saves the values just taken from the
            // controls.
            Config.SaveConfigRegistrySettings();

            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Nothing is written to Config on cancel. Edits already made to the bound network list
            // are dropped by reading the list again from file.
            if (networkTableIsDirty)
            {
                // The list is emptied first so it ends up holding only what is read back from
                // file, not the grid-edited rows as well.
                Config.networkList.Clear();
                Config.LoadConfigurationXML();
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Fires when editing starts, even if the value ends up unchanged. Any edit attempt
        /// therefore makes OK save the XML and Cancel reload it.
        /// </summary>
        private void networkGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            networkTableIsDirty = true;
        }

        /// <summary>
        /// When called from a thread other than the UI thread, the method posts itself to the UI
        /// thread with BeginInvoke and returns at once, so the copy happens later. This way
        /// copyOfTSISystems is only changed on the UI thread.
        /// </summary>
        private void UpdateCopiedListOfTSISystems()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(UpdateCopiedListOfTSISystems));
            }
            else
            {
                //make local copy of the list, once for the entire discovery process
                TSISystem[] sysArray = new TSISystem[TSISystemList.tsiSystemList.Count];
                // Copies the global list into a local array so the loop below works on a fixed
                // snapshot.
                TSISystemList.tsiSystemList.CopyTo(sysArray, 0);

                // The copy is rebuilt from scratch each time. For example, three systems where one
                // has an empty IP address leave two entries in copyOfTSISystems.
                copyOfTSISystems.Clear();
                foreach (TSISystem sys in sysArray)
                {
                    if (!string.IsNullOrEmpty(sys.Name) && !string.IsNullOrEmpty(sys.IPAddress))
                    {
                        copyOfTSISystems.Add(sys);
                    }
                }
            }
        }
    }
}
