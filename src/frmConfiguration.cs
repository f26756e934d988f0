/*
 * A settings dialog that loads its grids from shared configuration lists and, on OK, copies the
 * state of each of its controls into the static Config settings before saving them. The
 * constructor binds the network grid straight to Config.networkList and the library grid to a
 * local list of LibraryEntry items. OK first adds a trailing backslash to the folder paths, then
 * writes the network XML and the active library list only when their dirty flags are set, and
 * finally saves the registry settings. Cancel discards network grid edits by reloading that list
 * from file. A nested grid subclass handles Mono's new-row and editing behaviour, and a helper
 * rebuilds a filtered local copy of the global TSI system list on the UI thread.
 */
namespace TallyConsoleApplication
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Net;
    using System.Windows.Forms;
    using CSharpCustomTabControl;
    using Glass;
    using System.Linq;
    using System.Net.Sockets;

    public partial class frmConfiguration : ShadedForm
    {
        /// <summary>
        /// Three distinct integer codes with fixed values 0, 1 and 2, kept as constants so they
        /// cannot change at run time.
        /// </summary>
        private const int DISCOVERED_NODE = 0;
        private const int UNDISCOVERED_NODE = 1;
        private const int SESSION_NODE = 2;
        /// <summary>
        /// Starts at 1; nothing in the code shown here reads or changes it.
        /// </summary>
        private int lastTSIID = 1;
        /// <summary>
        /// Set as soon as any network grid cell enters edit mode. OK then saves the configuration
        /// XML, and Cancel reloads the list from that file.
        /// </summary>
        private bool networkTableIsDirty;
        /// <summary>
        /// When true, OK gathers the filenames of the active library entries and saves them.
        /// </summary>
        private bool libraryTableIsDirty;
        /// <summary>
        /// Cleared in the constructor; when true, OK marks the open session as modified after the
        /// settings are copied into Config.
        /// </summary>
        private bool sessionDataModified;
        private TSIConfigureEntry selectedTSIEntry;
        /// <summary>
        /// Backing list for libraryGridView. OK reads each item's Active flag and Filename from it.
        /// </summary>
        private BindingList<LibraryEntry> libraryList = new BindingList<LibraryEntry>();
        private BindingList<TSIConfigureEntry> discoveredTSIEntries = new BindingList<TSIConfigureEntry>();
        private BindingList<TSIConfigureEntry> undiscoveredTSIEntries = new BindingList<TSIConfigureEntry>();
        /// <summary>
        /// Rebuilt by UpdateCopiedListOfTSISystems, holding only the TSI systems that have both a
        /// name and an IP address.
        /// </summary>
        private BindingList<TSISystem> copyOfTSISystems = new BindingList<TSISystem>();
        private TreeNode hitTestNode;

        /// <summary>
        /// Created together with the form, so each dialog instance has its own discovery object.
        /// </summary>
        private TSIDiscovery tsiDiscovery = new TSIDiscovery();

        private IContainer components;
        private GardadexStyleTabControl RemoteSessionTab;
        private TabPage TSINetTab;
        private TabPage startupTab;
        private DataGridView networkGridView;
        private GlassButton OKButton;
        private GlassButton cancelButton;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewComboBoxColumn Column2;
        private TabPage generalTab;
        private CheckBox zeroBasedGPI;
        private TabPage importTab;
        private TextBox defaultTallyAreaBox;
        private Label label2;
        private GroupBox groupBox1;
        private TextBox predefTallyTypePVW;
        private Label label4;
        private TextBox predefTallyTypePGM;
        private Label label3;
        private GroupBox groupBox2;
        private CheckBox showDADevice;
        private Label manualSelectLabel;
        private CheckBox useActiveTSIInterface;
        private NumericUpDown interfaceNumber;
        private CheckBox incrementalTSIUpdate;
        private FolderBrowserDialog folderBrowserDialog;
        private CheckBox validateTables;
        private CheckBox showFullSessionPath;
        private ComboBox styleBDefaultCombo;
        private ComboBox styleADefaultCombo;
        private Label label10;
        private Label label9;
        private GlassButton sessionFileSelect;
        private TextBox startupSessionBox;
        private Label label11;
        private GlassButton interfaceFileSelect;
        private TextBox customInterfaceBox;
        private Label label7;
        private GlassButton libraryFolderSelect;
        private TextBox libraryLocationBox;
        private Label label8;
        private GlassButton definitionFolderSelect;
        private TextBox definitionLocationBox;
        private Label label1;
        private CheckBox addStatusDevicePrefix;
        private CheckBox selectDefaultOnDragDrop;
        private GroupBox groupBox3;
        private TextBox DAImportDeviceNameBox;
        private Label label12;
        private TabPage libraryTab;
        private Label label5;
        private DataGridView libraryGridView;
        private DataGridViewCheckBoxColumn Active;
        private DataGridViewTextBoxColumn NameColumn;
        private DataGridViewTextBoxColumn Version;
        private DataGridViewTextBoxColumn DescriptionColumn;
        private ComboBox layoutObjEditTypeBox;
        private Label label15;
        private CheckBox addDefaultNameBox;
        private CheckBox nameColumnReadOnlyBox;
        private TabPage TSIDiscoveryTab;
        private TreeView tsiTreeView;
        private Panel panel1;
        private Label label18;
        private Panel systemInfoPanel;
        private Label label20;
        private Label label19;
        private GlassButton modifyTSIIDButton;
        private GlassButton modifyTSIIPButton;
        private GlassButton removeNetworkedTSI;
        private GlassButton addNetworkedTSI;
        private ListBox networkedTSIListView;
        private Label label23;
        private GlassButton addTSItoSessionButton;
        private GlassButton modifyTSIGatewayButton;
        private GlassButton modifyTSINetmaskButton;
        private Label label22;
        private Label label21;
        private GlassButton removeTSIFromSessionButton;
        private ImageList discoveredImageList;
        private CheckBox ignoreBuildDateBox;
        private RadioButton radioCommDirect;
        private RadioButton radioCommBroadcast;
        private Label label13;
        private ComboBox tallyTextSizeCombo;
        private Label label14;
        private CheckBox discoveryDirectBroadcastBox;
        private Label label16;
        private NumericUpDown customFontSizeSelector;
        private Label label17;
        private GlassButton addDiscoveredTSI;
        private CheckBox autoCreateBusBox;
        private TextBox libraryNotesBox;
        private Label label24;
        private CheckBox autoConnectOnOpenBox;
        private TabPage backupTab;
        private Label label25;
        private NumericUpDown maxBackupSizeUpDown;
        private CheckBox maxBackupSizeCheckBox;
        private CheckBox minBackupSpaceCheckBox;
        private Label label26;
        private NumericUpDown minBackupSpaceUpDown;
        private ComboBox tableSortBox;
        private Label label6;
        private CheckBox xmitReadOnlyBox;
        private TextBox vgpiOutPrefixBox;
        private Label label27;
        private GlassButton addUnknownTSIsButton;
        private GlassButton discoverTSIsButton;
        private CheckBox noPromptSaveCfgOnExitBox;
        private CheckBox autoSetDefaultCfgOnExitBox;
        private CheckBox noPromptSetDefaultCfgOnExitBox;
        private CheckBox autoSaveCfgOnExitBox;
        private GlassButton wizardFolderSelect;
        private TextBox wizardsLocationBox;
        private Label label28;
        private GlassButton configTCRButton;
        private Label label29;
        private NumericUpDown UdpIntervalUpDown;
        private CheckBox udpIntervalCheckBox;
        private TabPage uploadTab;
        private CheckBox uploadOutpuNamesCheckBox;
        private CheckBox uploadInputNamesCheckBox;
        private CheckBox uploadDestDefCheckBox;
        private GroupBox groupBoxBackupQuery;
        private RadioButton radioBtnTCPBackupQuery;
        private RadioButton radioBtnUDPBackupQuery;
        private RadioButton radioBtnAutoBackupQuery;
        private CheckBox disableIOSelectionBox;
        private GroupBox groupBox4;
        private RadioButton radioBtnNormalBkup;
        private RadioButton radioBtnMergeBkup;
        private CheckBox TransmitShortLongNameBox;
        private CheckBox legacyGPIDTspecBox;
        private CheckBox configOpenCloseMsgsBox;
        private GlassButton RemoteSessionTempFolderSelect;
        private Label label30;
        private TextBox RemoteSessionTempFolderBox;
        private TabPage diagnosticTab;
        private CheckBox liveEditLogCheckBox;
        private NumericUpDown liveEditLogVerbosityUpDown;
        private Label label31;
        private GlassButton BackupFilesFolderSelect;
        private TextBox BackupFilesLocationBox;
        private Label label32;
        private TabPage remSessionTab;
        private CheckBox SendCFGToRedisCheckBox;
        private CheckBox UploadOnConfigSend_CheckBox;
        private CheckBox UploadOnFileSave_Checkbox;
        private CheckBox UploadOnExit_Checkbox;
        private CheckBox UploadOnlyOnChange_Checkbox;
        private CheckBox NoTempFileDeleteOnExitCheckBox;
        private CheckBox ReadTsiListFromTc2File;
        private CheckBox PromptOnTsiReboot_CheckBox;
        private CheckBox ExtractUsedTemplates_CheckBox;
        private CheckBox createAllSourceOverride_Checkbox;
        private CheckBox EnableErrorLogMessageBoxCheckbox;
        private CheckBox ShowTempFolderCheckBox;
        private Label PrecheckTimeout_label;
        private NumericUpDown PrecheckTimeout_NumericUpDown;
        private CheckBox PrecheckTsiConnections_Checkbox;
        private CheckBox PromptOnRunningConfigChange_CheckBox;
        private CheckBox TSIRebootOnCurrentUpload_Checkbox;
        private CheckBox CopyTemplateFilesToTSI4000_Checkbox;
        private CheckBox PublishLoadOnSaveOnConfigSend_Checkbox;
        private CheckBox AllowRedisContinueCommand_Checkbox;
        private CheckBox NoRedisForUnknownTSIs_Checkbox;
        private CheckBox KeepDialogBoxesOnTop_Checkbox;
        private Label UploadDelay_Label;
        private NumericUpDown UploadDelay_numericUpDown;
        private Label UploadBurst_Label;
        private NumericUpDown UploadBurst_numericUpDown;
        private CheckBox DisablePacketStuffing_checkbox;
        private CheckBox LoadConfigurationDirectlyfromRedisServer_Checkbox;
        private TabPage tsiOptionTab;
        private CheckBox UseDefaultCredentialsBox;
        private CheckBox EnableTsiControl_checkBox;
        private NumericUpDown defaultCredentialsUsageCode_NumericUpDown;
        private Label defaultCredentialsUsageCode_Label;
        private CheckBox TsiOnlineByDefault_Checkbox;
        private CheckBox TsiOnlineIfPingable_Checkbox;
        private CheckBox LeanEditing_checkBox;
        private CheckBox LeanEditingSave_checkBox;
        private CheckBox DisableNullProcessDetectBox;
        private CheckBox DisableColumnSortsBox;
        private TextBox idLabel;
        private TextBox gatewayLabel;
        private TextBox subnetLabel;
        private TextBox ipLabel;
        private CheckBox EnableTxiTcp_Checkbox;
        private CheckBox legacySdMsgFormat_Checkbox;
        private ComboBox GPIODeviceEnableFirmwareSupport_ComboBox;
        private ComboBox RedisWebconsoleFirmwareSupport_comboBox;
        private ComboBox Gpi3rdPartyFirmwareSupport_comboBox;
        private Label GPIODeviceEnableFirmwareSupport_Label;
        private Label RedisWebconsoleSupported_label;
        private Label Gpi3rdPartySupported_label;
        private CheckBox DefaultControlTypeIsBcs_CheckBox;
        private CheckBox SourceTreeShowNameOverrides_checkbox;
        private CheckBox RestartSystemOnStatusDeviceRename_Checkbox;

        #region Public Methods

        public frmConfiguration()
        {
            InitializeComponent();

            // The three caption buttons are hidden, so the dialog closes only through its own
            // buttons.
            ShowMinimizeBox = false;
            ShowMaximizeBox = false;
            ShowExitBox = false;

            frmTallySystem.mainFormControl.Controls.Remove(importTab);
            frmTallySystem.mainFormControl.Controls.Remove(backupTab);

            // Setting Parent to null detaches the import and backup pages from the control that
            // holds them, so they do not appear as tabs in this dialog.
            importTab.Parent = null;
            backupTab.Parent = null;

            // Columns are bound by position, so the designer's column order must match these
            // property names: index 0 is the name and index 1 is the network type.
            networkGridView.Columns[0].DataPropertyName = "Name";
            networkGridView.Columns[1].DataPropertyName = "NetworkType";
            // The grid edits Config.networkList directly rather than a copy, which is why Cancel
            // has to reload that list.
            networkGridView.DataSource = Config.networkList;

            libraryGridView.Columns[0].DataPropertyName = "Active";
            libraryGridView.Columns[1].DataPropertyName = "Name";
            libraryGridView.Columns[2].DataPropertyName = "Version";
            libraryGridView.Columns[3].DataPropertyName = "Description";
            // Automatic column generation is turned off before the DataSource is set. Otherwise
            // binding would add a column for each public property of LibraryEntry next to the four
            // mapped here.
            libraryGridView.AutoGenerateColumns = false;
            libraryGridView.DataSource = libraryList;

            sessionDataModified = false;
        }

        /// <summary>
        /// The system info panel starts disabled each time the form is shown.
        /// </summary>
        private void frmConfiguration_Shown(object sender, EventArgs e)
        {
            systemInfoPanel.Enabled = false;
        }

        #endregion Public Methods

        #region Form Control Methods

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Each folder path gets a trailing backslash before it is copied into Config, so
            // "C:\Defs" is stored as "C:\Defs\". An empty box stays empty, and a path that already
            // ends in a backslash is not doubled.
            if (!string.IsNullOrEmpty(definitionLocationBox.Text) && !definitionLocationBox.Text.EndsWith("\\"))
            {
                definitionLocationBox.Text += "\\";
            }

            if (!string.IsNullOrEmpty(libraryLocationBox.Text) && !libraryLocationBox.Text.EndsWith("\\"))
            {
                libraryLocationBox.Text += "\\";
            }

            if (!string.IsNullOrEmpty(wizardsLocationBox.Text) && !wizardsLocationBox.Text.EndsWith("\\"))
            {
                wizardsLocationBox.Text += "\\";
            }

            if (!string.IsNullOrEmpty(RemoteSessionTempFolderBox.Text) && !RemoteSessionTempFolderBox.Text.EndsWith("\\"))
            {
                RemoteSessionTempFolderBox.Text += "\\";
            }

            if (!string.IsNullOrEmpty(BackupFilesLocationBox.Text) && !BackupFilesLocationBox.Text.EndsWith("\\"))
            {
                BackupFilesLocationBox.Text += "\\";
            }

            // The network list was already changed in memory through the bound grid, so only the
            // file write remains to be done here.
            if (networkTableIsDirty)
            {
                Config.SaveConfigurationXML();
            }

            if (libraryTableIsDirty)
            {
                string[] activelist;
                List<string> templist = new List<string>();
                // Filenames are collected in list order and only for entries marked Active. For
                // example, with three entries where the first and third are active, a two-element
                // array is saved.
                foreach (LibraryEntry item in libraryList)
                {
                    if (item.Active)
                    {
                        templist.Add(item.Filename);
                    }
                }
                // The list is copied element by element into an exact-size array for
                // SaveActiveLibraries.
                activelist = new string[templist.Count];
                for (int i = 0; i < templist.Count; i++)
                {
                    activelist[i] = templist[i];
                }
                Config.SaveActiveLibraries(activelist);
            }

            Config.GPIInputBeginAtZero = zeroBasedGPI.Checked;
            Config.DefinedTallyTypePGM = predefTallyTypePGM.Text;
            Config.DefinedTallyTypePST = predefTallyTypePVW.Text;
            Config.DefaultTallyArea = defaultTallyAreaBox.Text;
            // Inverted mapping: a checked "show" box clears the filter flag.
            Config.FilterDADevice = !showDADevice.Checked;
            Config.CreateAllSourceOverride = createAllSourceOverride_Checkbox.Checked;
            Config.UseActiveTSIForDAInterface = useActiveTSIInterface.Checked;
            // Casting a NumericUpDown value from decimal to int drops any fraction.
            Config.DAInterfaceNumber = (int)interfaceNumber.Value;
            Config.IncrementalTSIUpdate = incrementalTSIUpdate.Checked;
            Config.DefinitionsFolder = definitionLocationBox.Text;
            Config.LibraryFolder = libraryLocationBox.Text;
            Config.WizardsFolder = wizardsLocationBox.Text;
            Config.BaseLocalTempFolder = RemoteSessionTempFolderBox.Text;
            Config.BackupFilesFolder = BackupFilesLocationBox.Text;
            Config.ValidateTables = validateTables.Checked;
            Config.ShowFullSessionPath = showFullSessionPath.Checked;
            // Combo indexes are stored as raw integers. They are -1 when nothing is selected, and
            // the item order in the designer determines what each number means.
            Config.StyleADefaultIdx = styleADefaultCombo.SelectedIndex;
            Config.StyleBDefaultIdx = styleBDefaultCombo.SelectedIndex;
            Config.GpioDeviceEnableFirmwareSupport = GPIODeviceEnableFirmwareSupport_ComboBox.SelectedIndex;
            Config.Gpi3rdPartyFirmwareSupport = Gpi3rdPartyFirmwareSupport_comboBox.SelectedIndex;
            Config.RedisWebconsoleFirmwareSupport = RedisWebconsoleFirmwareSupport_comboBox.SelectedIndex;
            Config.CustomInterfaceFile = customInterfaceBox.Text;
            Config.StartupSessionFile = startupSessionBox.Text;
            Config.AddStatusDevicePrefix = addStatusDevicePrefix.Checked;
            Config.SelectDefaultStyleOnDragDrop = selectDefaultOnDragDrop.Checked;
            Config.DefaultDAImportName = DAImportDeviceNameBox.Text;
            // The selected index is cast straight to the enum, so the combo's items must be listed
            // in the enum's declaration order.
            Config.DisplayObjectOverrideMethod = (DisplayObjectOverrideTypes)layoutObjEditTypeBox.SelectedIndex;
            Config.NameColumnReadOnly = nameColumnReadOnlyBox.Checked;
            Config.AddDefaultIONameWhenUsed = addDefaultNameBox.Checked;
            Config.IgnoreOlderSavedBuildDate = ignoreBuildDateBox.Checked;
            // Only the direct radio button is read. Broadcast mode is stored as this flag being
            // false.
            Config.TSIDirectCommunicationMode = radioCommDirect.Checked;
            Config.DefaultTallyTextSize = tallyTextSizeCombo.SelectedIndex;
            Config.DirectedNICBroadcastDiscovery = discoveryDirectBroadcastBox.Checked;
            Config.CustomTallyFontSize = (int)customFontSizeSelector.Value;
            Config.CreateSwitcherBus = autoCreateBusBox.Checked;
            Config.AutoConnect = autoConnectOnOpenBox.Checked;
            Config.MinBackupFreeSpace = (int)minBackupSpaceUpDown.Value;
            // The up-down value is cast to ulong, so only non-negative whole values produce a
            // meaningful bit map.
            Config.LiveEditLogVerbosityBitMap64_1 = (ulong)liveEditLogVerbosityUpDown.Value;
            Config.LiveEditLogEnable = liveEditLogCheckBox.Checked;
            Config.ErrorLogMessageBoxEnabled = EnableErrorLogMessageBoxCheckbox.Checked;
            Config.ShowTempFolder = ShowTempFolderCheckBox.Checked;
            Config.NoTempFileDeleteOnExit = NoTempFileDeleteOnExitCheckBox.Checked;
            Config.MaxBackupSize = (int)maxBackupSizeUpDown.Value;
            Config.UdpQueryInterval = (int)UdpIntervalUpDown.Value;
            Config.UseMinBackupFreeSpace = minBackupSpaceCheckBox.Checked;
            Config.UseMaxBackupSize = maxBackupSizeCheckBox.Checked;
            Config.UseUdpQueryIntval = udpIntervalCheckBox.Checked;
            // As with the override method above, the sort combo's item order must match the
            // TableSortMethods enum.
            Config.TableSortMethod = (TableSortMethods)tableSortBox.SelectedIndex;
            Config.TransmitReadOnlyEntries = xmitReadOnlyBox.Checked;
            Config.VGPIOutputDefaultPrefix = vgpiOutPrefixBox.Text;
            // The "no prompt" boxes are stored inverted, as prompt-enabled flags; a checked box
            // turns the prompt off.
            Config.ShowSaveConfigOnExitPrompt = !noPromptSaveCfgOnExitBox.Checked;
            Config.ShowSetDefaultConfigOnExitPrompt = !noPromptSetDefaultCfgOnExitBox.Checked;
            Config.AutoSaveConfigOnExit = autoSaveCfgOnExitBox.Checked;
            Config.AutoSetDefaultConfigOnExit = autoSetDefaultCfgOnExitBox.Checked;
            Config.DisableIOSelection = disableIOSelectionBox.Checked;
            // Both backup-mode radio buttons are stored as separate flags rather than as a single
            // choice.
            Config.MergeBkup = radioBtnMergeBkup.Checked;
            Config.NormalBkup = radioBtnNormalBkup.Checked;
            Config.SendOnlySrcWithShortLongName = TransmitShortLongNameBox.Checked;
            Config.SourceTreeShowNameOverrides = SourceTreeShowNameOverrides_checkbox.Checked;
            Config._SendCFGToRedis = SendCFGToRedisCheckBox.Checked;
            Config.ReadTsiListFromTc2File = ReadTsiListFromTc2File.Checked;           
            Config.TsiOnlineByDefault = TsiOnlineByDefault_Checkbox.Checked;
            Config.TsiOnlineIfPingable = TsiOnlineIfPingable_Checkbox.Checked;
            Config.NoRedisForUnknownTSIs = NoRedisForUnknownTSIs_Checkbox.Checked;
            Config.KeepDialogBoxesOnTop = false;
            Config.AllowRedisContinueCommand = AllowRedisContinueCommand_Checkbox.Checked;
            Config.TSIRebootOnCurrentUpload = TSIRebootOnCurrentUpload_Checkbox.Checked;
            Config.RestartSystemOnStatusDeviceRename = RestartSystemOnStatusDeviceRename_Checkbox.Checked;

            Config.UploadTc2FileOnlyOnChange = UploadOnlyOnChange_Checkbox.Checked;
            Config.UploadTc2FileOnExit = UploadOnExit_Checkbox.Checked;
            Config.UploadTc2FileOnFileSave = UploadOnFileSave_Checkbox.Checked;
            Config.UploadTc2FileOnConfigSend = UploadOnConfigSend_CheckBox.Checked;
            Config.PublishLoadOnSaveOnConfigSend = PublishLoadOnSaveOnConfigSend_Checkbox.Checked;
            Config.LoadConfigurationDirectlyfromRedisServer = LoadConfigurationDirectlyfromRedisServer_Checkbox.Checked;
            Config.DisablePacketStuffing = DisablePacketStuffing_checkbox.Checked;
            Config.PrecheckTsiConnections = PrecheckTsiConnections_Checkbox.Checked;
            // The precheck timeout is stored as a whole number, truncated from the up-down value.
            Config.PrecheckTimeout = (int)PrecheckTimeout_NumericUpDown.Value;
            Utils.WriteDebugOutput47($"reading PrecheckTsiConnections {Config.PrecheckTsiConnections} from checkbox ", Utils.__FUNCTION__("OKButton_Click"), Utils.__LINE__(254), true);
            // The upload scheduler delay and burst come from their up-down controls and are
            // truncated to int.
            Config.SchedulerDelay = (int)UploadDelay_numericUpDown.Value;
            Config.SchedulerBurst = (int)UploadBurst_numericUpDown.Value;
            Config.SchedulerBurst = (int)UploadBurst_numericUpDown.Value;
            UploadBurst_numericUpDown.Value = Convert.ToDecimal(Config.SchedulerBurst);
            Config.PromptOnRunningConfigChange = PromptOnRunningConfigChange_CheckBox.Checked;
            Config.PromptOnTsiReboot = PromptOnTsiReboot_CheckBox.Checked;
            Config.CopyTemplateFilesToTSI4000 = CopyTemplateFilesToTSI4000_Checkbox.Checked;
            Config.ExtractUsedTemplates = ExtractUsedTemplates_CheckBox.Checked;
            Config.legacySdMsgFormat = legacySdMsgFormat_Checkbox.Checked;
            Config.DefaultControlTypeIsBcs = DefaultControlTypeIsBcs_CheckBox.Checked;
            Config.defaultCredentialsUsageCode = (int)defaultCredentialsUsageCode_NumericUpDown.Value;
            Config.UseDefaultCredentials = UseDefaultCredentialsBox.Checked;
            Config.LegacyGPIDTSpec = legacyGPIDTspecBox.Checked;
            Config.ConfigOpenCloseMsgs = configOpenCloseMsgsBox.Checked;
            Config.EnableTsiControl = EnableTsiControl_checkBox.Checked;
            Config.LeanEditing = LeanEditing_checkBox.Checked;
            Config.LeanEditingSave = LeanEditingSave_checkBox.Checked;
            Config.EnableTxiTcpFlag = EnableTxiTcp_Checkbox.Checked;
            // Two more inverted mappings: a checked "disable" box stores the matching Enable flag
            // as false.
            Config.EnableColumnSorts = !DisableColumnSortsBox.Checked;
            Config.EnableNullProcessDetect = !DisableNullProcessDetectBox.Checked;

            Config.uploadDestinationDef = uploadDestDefCheckBox.Checked;
            Config.uploadInputNames = uploadInputNamesCheckBox.Checked;
            Config.uploadOutputNames = uploadOutpuNamesCheckBox.Checked;
            // Each of the three backup query radio buttons is stored as its own flag. Because they
            // are radio buttons, at most one of them is normally checked.
            Config.autoBackupQuery = radioBtnAutoBackupQuery.Checked;
            Config.UDPBackupQuery = radioBtnUDPBackupQuery.Checked;
            Config.TCPBackupQuery = radioBtnTCPBackupQuery.Checked;

            // DialogResult is set before Close so the caller sees OK once the dialog ends.
            DialogResult = DialogResult.OK;
            if (sessionDataModified)
            {
                // The session is marked modified only when session data changed while the dialog
                // was open.
                frmTallySystem.SetModifiedSession(true, false);
            }
            // The registry is written last, after every Config property above has been assigned,
            // so it receives the new values.
            Config.SaveConfigRegistrySettings();
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Nothing is copied into Config on Cancel. Edits made in the network grid are already
            // in Config.networkList in memory, so the list is read again from the saved file.
            if (networkTableIsDirty)
            {
                // The bound list is emptied first, so only what LoadConfigurationXML puts back
                // remains in it.
                Config.networkList.Clear();
                Config.LoadConfigurationXML();
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The flag is set when an edit starts, even if the value ends up unchanged, so OK saves
        /// and Cancel reloads whenever any network cell was opened for editing.
        /// </summary>
        private void networkGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            networkTableIsDirty = true;
        }

        // For Mono: on entering the new-row placeholder its grid drops the placeholder, which
        // holds the current cell, and fails moving that cell. As in the table grids
        // (DynamicTableGridView.OnUserAddedRow), only the list entry for the new row is added, and
        // it is dropped again when the row is left unedited (as DynamicTableGridView.OnRowLeave).
        class NetworkGridView : DataGridView
        {
            protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
            {
                // Type.GetType("Mono.Runtime") returns non-null only under Mono. On .NET, and on
                // an unbound grid, the base handling runs instead.
                if (Type.GetType("Mono.Runtime") != null && DataSource != null)
                {
                    CurrencyManager manager = (CurrencyManager)BindingContext[DataSource, DataMember];
                    // NewRowIndex equals the list's Count only when the placeholder sits just past
                    // the bound rows; for example, with two networks the placeholder is row 2.
                    // Only then is one entry appended and remembered as unedited. In every other
                    // case nothing is added and the base handler is skipped.
                    if (NewRowIndex == manager.Count) { manager.AddNew(); _monoUneditedNewEntry = manager.Current; }
                    return;
                }
                base.OnUserAddedRow(e);
            }
            /// <summary>
            /// Holds the entry added under Mono until the user gives it a non-empty value; it is
            /// reset to null once the entry is edited or removed.
            /// </summary>
            object _monoUneditedNewEntry;
            protected override void OnRowLeave(DataGridViewCellEventArgs e)
            {
                object entry = _monoUneditedNewEntry;
                // The row must still be in range and must hold that exact object (reference
                // equality) before its removal is scheduled.
                if (entry != null && e.RowIndex < ((IList)DataSource).Count && ((IList)DataSource)[e.RowIndex] == entry)
                {
                    // The removal is posted with BeginInvoke so it runs after the row change
                    // completes. It checks again that the entry is still unedited and that the
                    // current cell really moved to another row, so returning to the same row keeps
                    // the entry.
                    BeginInvoke(new MethodInvoker(delegate { if (_monoUneditedNewEntry == entry && CurrentCellAddress.Y != e.RowIndex) { _monoUneditedNewEntry = null; ((IList)DataSource).Remove(entry); } }));
                }
                base.OnRowLeave(e);
            }
            // For Mono: a row deleted while its cell was current moves the current cell on before the row goes, and opens
            // its editor with the text of the row one further down; the row that moved up then kept that editor, and a
            // current cell address one row too low, and leaving the grid stored the text into it. The editor is opened again
            // on its own row (the grids of closed dialogs, still bound to the list, are left as they are). The last row's cell
            // moves on to the new row, which .NET does not (it takes the row above), and entering that row added an entry while
            // the row still stood (OnUserAddedRow adds none now unless the rows are the list's and the new row), so the rows and
            // the list fell out of step; the cell goes to the row above, as on .NET.
            protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
            {
                base.OnRowsRemoved(e);
                // A current cell whose own row index differs from CurrentCellAddress.Y marks the
                // out-of-step editor. For example, with two networks and the placeholder at row 2,
                // deleting row 1 leaves the placeholder at row 1; the cell is then moved to row 0.
                // The NewRowIndex > 0 test leaves the cell where it is when no data rows remain.
                if (IsHandleCreated && CurrentCell != null && CurrentCell.RowIndex != CurrentCellAddress.Y) { CancelEdit(); CurrentCell = CurrentCell.RowIndex == NewRowIndex && NewRowIndex > 0 ? this[CurrentCell.ColumnIndex, NewRowIndex - 1] : CurrentCell; BeginEdit(true); }
            }
            // For Mono: leaving the grid (for OK, Cancel or another page) raises no RowLeave; the
            // unedited entry is dropped then, as .NET does. The open edit is ended first (Mono's own OnLeave ends it
            // only after), so a name typed into the new row but not yet stored counts as an edit and is kept.
            protected override void OnLeave(EventArgs e)
            {
                // The edit is ended only while an unedited entry is pending, so that a value still
                // in the editor can clear the pending entry through OnCellValueChanged before the
                // checks below.
                if (_monoUneditedNewEntry != null) EndEdit(DataGridViewDataErrorContexts.LeaveControl);
                object entry = _monoUneditedNewEntry;
                _monoUneditedNewEntry = null;
                // Before the entry is removed, a current cell on its row is moved up one row, or
                // cleared when it is row 0, so the current cell does not sit on a row that is
                // about to go.
                if (entry != null && CurrentCellAddress.Y == ((IList)DataSource).IndexOf(entry)) CurrentCell = CurrentCellAddress.Y > 0 ? this[CurrentCellAddress.X, CurrentCellAddress.Y - 1] : null;
                // The pending field was already cleared above, so the deferred check in OnRowLeave
                // finds no match and does not remove the entry a second time.
                if (entry != null) ((IList)DataSource).Remove(entry);
                base.OnLeave(e);
            }
            // For Mono: Esc in an edit leaves the focus with no control (Mono's CancelEdit gives it to none), so the
            // keys, and the Leave above on OK or Cancel, never came; the grid takes it back, as .NET keeps it.
            protected override bool ProcessDialogKey(Keys keyData)
            {
                bool handled = base.ProcessDialogKey(keyData);
                // Focus is taken back only under Mono and only for Escape, after the base
                // handling. The base result is returned unchanged.
                if (keyData == Keys.Escape && Type.GetType("Mono.Runtime") != null) Focus();
                return handled;
            }
            // For Mono: its grid never raises CurrentCellDirtyStateChanged, so the mark rests on the
            // value stored. Its cells are edited on entering them (EditOnEnter), and leaving one
            // untouched stores an empty value, so only a non-empty one counts as an edit.
            protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
            {
                // Header rows (index -1) are ignored. A null value converts to an empty string, so
                // storing nothing does not count as an edit, while any non-empty value in any row
                // clears the pending entry.
                if (e.RowIndex >= 0 && !string.IsNullOrEmpty(Convert.ToString(this[e.ColumnIndex, e.RowIndex].Value))) _monoUneditedNewEntry = null;
                base.OnCellValueChanged(e);
            }
            // For Mono: on creating its handle (the TSI Network tab first shown) it binds the rows again and
            // opens the first cell's editor before it adds the new-row placeholder, so a lone network's row was
            // taken for that placeholder, its editor opened empty and OK wrote the empty name over the network's.
            protected override void OnHandleCreated(EventArgs e)
            {
                base.OnHandleCreated(e);
                // RefreshEdit reloads the current cell's editor from the bound value, replacing
                // the empty text that was opened before the rows were bound.
                if (Type.GetType("Mono.Runtime") != null) RefreshEdit();
            }
        }

        #endregion Form Control Methods

        #region TSI Discovery Dialog
        void UpdateCopiedListOfTSISystems()
        {
            // Called from any thread. Off the UI thread it reposts itself with BeginInvoke and
            // returns at once, so the bound list is only changed on the thread that owns the form.
            if (!InvokeRequired)
            {
                // The global list is first copied into an array sized to its count, and the loop
                // runs over that snapshot rather than over the live list.
                TSISystem[] tempList = new TSISystem[TSISystemList.tsiSystemList.Count];

                TSISystemList.tsiSystemList.CopyTo(tempList, 0);
                copyOfTSISystems.Clear();
                foreach (TSISystem tsi in tempList)
                {
                    // Both a name and an IP address are required; for example, a system that has a
                    // name but an empty IP address is not copied.
                    if (string.IsNullOrEmpty(tsi.Name) == false && string.IsNullOrEmpty(tsi.IPAddress) == false) // filter out incomplete records
                    {
                        copyOfTSISystems.Add(tsi);
                    }
                }
            }
            else
            {
                BeginInvoke(new MethodInvoker(UpdateCopiedListOfTSISystems));
            }
        }

        #endregion TSI Discovery Dialog

    }
}
