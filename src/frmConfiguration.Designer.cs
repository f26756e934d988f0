using System.Windows.Forms;
using Glass;

namespace TallyConsoleApplication
{
	public partial class frmConfiguration
	{
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfiguration));
			this.RemoteSessionTab = new CSharpCustomTabControl.GardadexStyleTabControl();
			this.generalTab = new System.Windows.Forms.TabPage();
			this.createAllSourceOverride_Checkbox = new System.Windows.Forms.CheckBox();
			this.SendCFGToRedisCheckBox = new System.Windows.Forms.CheckBox();
			this.DisableNullProcessDetectBox = new System.Windows.Forms.CheckBox();
			this.DisableColumnSortsBox = new System.Windows.Forms.CheckBox();
			this.configOpenCloseMsgsBox = new System.Windows.Forms.CheckBox();
			this.LeanEditingSave_checkBox = new System.Windows.Forms.CheckBox();
			this.LeanEditing_checkBox = new System.Windows.Forms.CheckBox();
			this.EnableTxiTcp_Checkbox = new System.Windows.Forms.CheckBox();
			this.legacyGPIDTspecBox = new System.Windows.Forms.CheckBox();
			this.TransmitShortLongNameBox = new System.Windows.Forms.CheckBox();
			this.disableIOSelectionBox = new System.Windows.Forms.CheckBox();
			this.autoSetDefaultCfgOnExitBox = new System.Windows.Forms.CheckBox();
			this.noPromptSetDefaultCfgOnExitBox = new System.Windows.Forms.CheckBox();
			this.autoSaveCfgOnExitBox = new System.Windows.Forms.CheckBox();
			this.noPromptSaveCfgOnExitBox = new System.Windows.Forms.CheckBox();
			this.vgpiOutPrefixBox = new System.Windows.Forms.TextBox();
			this.label27 = new System.Windows.Forms.Label();
			this.xmitReadOnlyBox = new System.Windows.Forms.CheckBox();
			this.tableSortBox = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.autoConnectOnOpenBox = new System.Windows.Forms.CheckBox();
			this.autoCreateBusBox = new System.Windows.Forms.CheckBox();
			this.label17 = new System.Windows.Forms.Label();
			this.customFontSizeSelector = new System.Windows.Forms.NumericUpDown();
			this.label16 = new System.Windows.Forms.Label();
			this.discoveryDirectBroadcastBox = new System.Windows.Forms.CheckBox();
			this.tallyTextSizeCombo = new System.Windows.Forms.ComboBox();
			this.label14 = new System.Windows.Forms.Label();
			this.ignoreBuildDateBox = new System.Windows.Forms.CheckBox();
			this.nameColumnReadOnlyBox = new System.Windows.Forms.CheckBox();
			this.addDefaultNameBox = new System.Windows.Forms.CheckBox();
			this.layoutObjEditTypeBox = new System.Windows.Forms.ComboBox();
			this.label15 = new System.Windows.Forms.Label();
			this.selectDefaultOnDragDrop = new System.Windows.Forms.CheckBox();
			this.addStatusDevicePrefix = new System.Windows.Forms.CheckBox();
			this.styleBDefaultCombo = new System.Windows.Forms.ComboBox();
			this.styleADefaultCombo = new System.Windows.Forms.ComboBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.showFullSessionPath = new System.Windows.Forms.CheckBox();
			this.validateTables = new System.Windows.Forms.CheckBox();
			this.incrementalTSIUpdate = new System.Windows.Forms.CheckBox();
			this.interfaceNumber = new System.Windows.Forms.NumericUpDown();
			this.manualSelectLabel = new System.Windows.Forms.Label();
			this.useActiveTSIInterface = new System.Windows.Forms.CheckBox();
			this.showDADevice = new System.Windows.Forms.CheckBox();
			this.zeroBasedGPI = new System.Windows.Forms.CheckBox();
			this.startupTab = new System.Windows.Forms.TabPage();
			this.label31 = new System.Windows.Forms.Label();
			this.label30 = new System.Windows.Forms.Label();
			this.wizardFolderSelect = new Glass.GlassButton();
			this.wizardsLocationBox = new System.Windows.Forms.TextBox();
			this.BackupFilesFolderSelect = new Glass.GlassButton();
			this.RemoteSessionTempFolderSelect = new Glass.GlassButton();
			this.BackupFilesLocationBox = new System.Windows.Forms.TextBox();
			this.RemoteSessionTempFolderBox = new System.Windows.Forms.TextBox();
			this.label28 = new System.Windows.Forms.Label();
			this.sessionFileSelect = new Glass.GlassButton();
			this.startupSessionBox = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.interfaceFileSelect = new Glass.GlassButton();
			this.customInterfaceBox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.libraryFolderSelect = new Glass.GlassButton();
			this.libraryLocationBox = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.definitionFolderSelect = new Glass.GlassButton();
			this.definitionLocationBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.libraryTab = new System.Windows.Forms.TabPage();
			this.libraryNotesBox = new System.Windows.Forms.TextBox();
			this.label24 = new System.Windows.Forms.Label();
			this.libraryGridView = new System.Windows.Forms.DataGridView();
			this.Active = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Version = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.label5 = new System.Windows.Forms.Label();
			this.TSINetTab = new System.Windows.Forms.TabPage();
			this.networkGridView = new NetworkGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.TSIDiscoveryTab = new System.Windows.Forms.TabPage();
			this.discoverTSIsButton = new Glass.GlassButton();
			this.addUnknownTSIsButton = new Glass.GlassButton();
			this.radioCommDirect = new System.Windows.Forms.RadioButton();
			this.radioCommBroadcast = new System.Windows.Forms.RadioButton();
			this.label13 = new System.Windows.Forms.Label();
			this.systemInfoPanel = new System.Windows.Forms.Panel();
			this.configTCRButton = new Glass.GlassButton();
			this.addDiscoveredTSI = new Glass.GlassButton();
			this.removeTSIFromSessionButton = new Glass.GlassButton();
			this.modifyTSIGatewayButton = new Glass.GlassButton();
			this.modifyTSINetmaskButton = new Glass.GlassButton();
			this.gatewayLabel = new System.Windows.Forms.TextBox();
			this.subnetLabel = new System.Windows.Forms.TextBox();
			this.label22 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.addTSItoSessionButton = new Glass.GlassButton();
			this.removeNetworkedTSI = new Glass.GlassButton();
			this.addNetworkedTSI = new Glass.GlassButton();
			this.networkedTSIListView = new System.Windows.Forms.ListBox();
			this.label23 = new System.Windows.Forms.Label();
			this.idLabel = new System.Windows.Forms.TextBox();
			this.modifyTSIIDButton = new Glass.GlassButton();
			this.modifyTSIIPButton = new Glass.GlassButton();
			this.ipLabel = new System.Windows.Forms.TextBox();
			this.label20 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label18 = new System.Windows.Forms.Label();
			this.tsiTreeView = new System.Windows.Forms.TreeView();
			this.discoveredImageList = new System.Windows.Forms.ImageList(this.components);
			this.importTab = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.DAImportDeviceNameBox = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.defaultTallyAreaBox = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.predefTallyTypePVW = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.predefTallyTypePGM = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.backupTab = new System.Windows.Forms.TabPage();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.radioBtnNormalBkup = new System.Windows.Forms.RadioButton();
			this.radioBtnMergeBkup = new System.Windows.Forms.RadioButton();
			this.groupBoxBackupQuery = new System.Windows.Forms.GroupBox();
			this.radioBtnTCPBackupQuery = new System.Windows.Forms.RadioButton();
			this.radioBtnUDPBackupQuery = new System.Windows.Forms.RadioButton();
			this.radioBtnAutoBackupQuery = new System.Windows.Forms.RadioButton();
			this.udpIntervalCheckBox = new System.Windows.Forms.CheckBox();
			this.UdpIntervalUpDown = new System.Windows.Forms.NumericUpDown();
			this.label29 = new System.Windows.Forms.Label();
			this.label25 = new System.Windows.Forms.Label();
			this.maxBackupSizeUpDown = new System.Windows.Forms.NumericUpDown();
			this.maxBackupSizeCheckBox = new System.Windows.Forms.CheckBox();
			this.minBackupSpaceCheckBox = new System.Windows.Forms.CheckBox();
			this.label26 = new System.Windows.Forms.Label();
			this.minBackupSpaceUpDown = new System.Windows.Forms.NumericUpDown();
			this.uploadTab = new System.Windows.Forms.TabPage();
			this.UploadDelay_Label = new System.Windows.Forms.Label();
			this.UploadDelay_numericUpDown = new System.Windows.Forms.NumericUpDown();
			this.UploadBurst_Label = new System.Windows.Forms.Label();
			this.UploadBurst_numericUpDown = new System.Windows.Forms.NumericUpDown();
			this.uploadOutpuNamesCheckBox = new System.Windows.Forms.CheckBox();
			this.uploadInputNamesCheckBox = new System.Windows.Forms.CheckBox();
			this.DisablePacketStuffing_checkbox = new System.Windows.Forms.CheckBox();
			this.uploadDestDefCheckBox = new System.Windows.Forms.CheckBox();
			this.diagnosticTab = new System.Windows.Forms.TabPage();
			this.RedisWebconsoleFirmwareSupport_comboBox = new System.Windows.Forms.ComboBox();
			this.Gpi3rdPartyFirmwareSupport_comboBox = new System.Windows.Forms.ComboBox();
			this.RedisWebconsoleSupported_label = new System.Windows.Forms.Label();
			this.Gpi3rdPartySupported_label = new System.Windows.Forms.Label();
			this.label32 = new System.Windows.Forms.Label();
			this.ShowTempFolderCheckBox = new System.Windows.Forms.CheckBox();
			this.EnableErrorLogMessageBoxCheckbox = new System.Windows.Forms.CheckBox();
			this.liveEditLogCheckBox = new System.Windows.Forms.CheckBox();
			this.liveEditLogVerbosityUpDown = new System.Windows.Forms.NumericUpDown();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.KeepDialogBoxesOnTop_Checkbox = new System.Windows.Forms.CheckBox();
			this.NoRedisForUnknownTSIs_Checkbox = new System.Windows.Forms.CheckBox();
			this.TSIRebootOnCurrentUpload_Checkbox = new System.Windows.Forms.CheckBox();
			this.PrecheckTimeout_label = new System.Windows.Forms.Label();
			this.PrecheckTimeout_NumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.PrecheckTsiConnections_Checkbox = new System.Windows.Forms.CheckBox();
			this.CopyTemplateFilesToTSI4000_Checkbox = new System.Windows.Forms.CheckBox();
			this.ExtractUsedTemplates_CheckBox = new System.Windows.Forms.CheckBox();
			this.PromptOnRunningConfigChange_CheckBox = new System.Windows.Forms.CheckBox();
			this.PromptOnTsiReboot_CheckBox = new System.Windows.Forms.CheckBox();
			this.AllowRedisContinueCommand_Checkbox = new System.Windows.Forms.CheckBox();
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox = new System.Windows.Forms.CheckBox();
			this.PublishLoadOnSaveOnConfigSend_Checkbox = new System.Windows.Forms.CheckBox();
			this.UploadOnConfigSend_CheckBox = new System.Windows.Forms.CheckBox();
			this.UploadOnFileSave_Checkbox = new System.Windows.Forms.CheckBox();
			this.UploadOnExit_Checkbox = new System.Windows.Forms.CheckBox();
			this.UploadOnlyOnChange_Checkbox = new System.Windows.Forms.CheckBox();
			this.NoTempFileDeleteOnExitCheckBox = new System.Windows.Forms.CheckBox();
			this.ReadTsiListFromTc2File = new System.Windows.Forms.CheckBox();
			this.OKButton = new Glass.GlassButton();
			this.cancelButton = new Glass.GlassButton();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.RemoteSessionTab.SuspendLayout();
			this.generalTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.customFontSizeSelector)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.interfaceNumber)).BeginInit();
			this.startupTab.SuspendLayout();
			this.libraryTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.libraryGridView)).BeginInit();
			this.TSINetTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.networkGridView)).BeginInit();
			this.TSIDiscoveryTab.SuspendLayout();
			this.systemInfoPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.importTab.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.backupTab.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBoxBackupQuery.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UdpIntervalUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.maxBackupSizeUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.minBackupSpaceUpDown)).BeginInit();
			this.uploadTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UploadDelay_numericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.UploadBurst_numericUpDown)).BeginInit();
			this.diagnosticTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.liveEditLogVerbosityUpDown)).BeginInit();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.PrecheckTimeout_NumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// RemoteSessionTab
			// 
			this.RemoteSessionTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.RemoteSessionTab.Controls.Add(this.generalTab);
			this.RemoteSessionTab.Controls.Add(this.startupTab);
			this.RemoteSessionTab.Controls.Add(this.libraryTab);
			this.RemoteSessionTab.Controls.Add(this.TSINetTab);
			this.RemoteSessionTab.Controls.Add(this.TSIDiscoveryTab);
			this.RemoteSessionTab.Controls.Add(this.importTab);
			this.RemoteSessionTab.Controls.Add(this.backupTab);
			this.RemoteSessionTab.Controls.Add(this.uploadTab);
			this.RemoteSessionTab.Controls.Add(this.diagnosticTab);
			this.RemoteSessionTab.Controls.Add(this.tabPage1);
			this.RemoteSessionTab.Location = new System.Drawing.Point(6, 10);
			this.RemoteSessionTab.Name = "RemoteSessionTab";
			this.RemoteSessionTab.SelectedIndex = 0;
			this.RemoteSessionTab.Size = new System.Drawing.Size(702, 520);
			this.RemoteSessionTab.TabIndex = 0;
			this.RemoteSessionTab.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// generalTab
			// 
			this.generalTab.Controls.Add(this.createAllSourceOverride_Checkbox);
			this.generalTab.Controls.Add(this.SendCFGToRedisCheckBox);
			this.generalTab.Controls.Add(this.DisableNullProcessDetectBox);
			this.generalTab.Controls.Add(this.DisableColumnSortsBox);
			this.generalTab.Controls.Add(this.configOpenCloseMsgsBox);
			this.generalTab.Controls.Add(this.LeanEditingSave_checkBox);
			this.generalTab.Controls.Add(this.LeanEditing_checkBox);
			this.generalTab.Controls.Add(this.EnableTxiTcp_Checkbox);
			this.generalTab.Controls.Add(this.legacyGPIDTspecBox);
			this.generalTab.Controls.Add(this.TransmitShortLongNameBox);
			this.generalTab.Controls.Add(this.disableIOSelectionBox);
			this.generalTab.Controls.Add(this.autoSetDefaultCfgOnExitBox);
			this.generalTab.Controls.Add(this.noPromptSetDefaultCfgOnExitBox);
			this.generalTab.Controls.Add(this.autoSaveCfgOnExitBox);
			this.generalTab.Controls.Add(this.noPromptSaveCfgOnExitBox);
			this.generalTab.Controls.Add(this.vgpiOutPrefixBox);
			this.generalTab.Controls.Add(this.label27);
			this.generalTab.Controls.Add(this.xmitReadOnlyBox);
			this.generalTab.Controls.Add(this.tableSortBox);
			this.generalTab.Controls.Add(this.label6);
			this.generalTab.Controls.Add(this.autoConnectOnOpenBox);
			this.generalTab.Controls.Add(this.autoCreateBusBox);
			this.generalTab.Controls.Add(this.label17);
			this.generalTab.Controls.Add(this.customFontSizeSelector);
			this.generalTab.Controls.Add(this.label16);
			this.generalTab.Controls.Add(this.discoveryDirectBroadcastBox);
			this.generalTab.Controls.Add(this.tallyTextSizeCombo);
			this.generalTab.Controls.Add(this.label14);
			this.generalTab.Controls.Add(this.ignoreBuildDateBox);
			this.generalTab.Controls.Add(this.nameColumnReadOnlyBox);
			this.generalTab.Controls.Add(this.addDefaultNameBox);
			this.generalTab.Controls.Add(this.layoutObjEditTypeBox);
			this.generalTab.Controls.Add(this.label15);
			this.generalTab.Controls.Add(this.selectDefaultOnDragDrop);
			this.generalTab.Controls.Add(this.addStatusDevicePrefix);
			this.generalTab.Controls.Add(this.styleBDefaultCombo);
			this.generalTab.Controls.Add(this.styleADefaultCombo);
			this.generalTab.Controls.Add(this.label10);
			this.generalTab.Controls.Add(this.label9);
			this.generalTab.Controls.Add(this.showFullSessionPath);
			this.generalTab.Controls.Add(this.validateTables);
			this.generalTab.Controls.Add(this.incrementalTSIUpdate);
			this.generalTab.Controls.Add(this.interfaceNumber);
			this.generalTab.Controls.Add(this.manualSelectLabel);
			this.generalTab.Controls.Add(this.useActiveTSIInterface);
			this.generalTab.Controls.Add(this.showDADevice);
			this.generalTab.Controls.Add(this.zeroBasedGPI);
			this.generalTab.Location = new System.Drawing.Point(4, 22);
			this.generalTab.Name = "generalTab";
			this.generalTab.Padding = new System.Windows.Forms.Padding(3);
			this.generalTab.Size = new System.Drawing.Size(694, 494);
			this.generalTab.TabIndex = 3;
			this.generalTab.Text = "General";
			this.generalTab.UseVisualStyleBackColor = true;
			this.generalTab.Click += new System.EventHandler(this.generalTab_Click);
			// 
			// createAllSourceOverride_Checkbox
			// 
			this.createAllSourceOverride_Checkbox.AutoSize = true;
			this.createAllSourceOverride_Checkbox.Location = new System.Drawing.Point(20, 92);
			this.createAllSourceOverride_Checkbox.Name = "createAllSourceOverride_Checkbox";
			this.createAllSourceOverride_Checkbox.Size = new System.Drawing.Size(180, 17);
			this.createAllSourceOverride_Checkbox.TabIndex = 56;
			this.createAllSourceOverride_Checkbox.Text = "Create all source name overrides";
			this.createAllSourceOverride_Checkbox.UseVisualStyleBackColor = true;
			// 
			// SendCFGToRedisCheckBox
			// 
			this.SendCFGToRedisCheckBox.AutoSize = true;
			this.SendCFGToRedisCheckBox.Location = new System.Drawing.Point(20, 442);
			this.SendCFGToRedisCheckBox.Name = "SendCFGToRedisCheckBox";
			this.SendCFGToRedisCheckBox.Size = new System.Drawing.Size(196, 17);
			this.SendCFGToRedisCheckBox.TabIndex = 55;
			this.SendCFGToRedisCheckBox.Text = "Send configuration to TSI Database";
			this.SendCFGToRedisCheckBox.UseVisualStyleBackColor = true;
			// 
			// DisableNullProcessDetectBox
			// 
			this.DisableNullProcessDetectBox.AutoSize = true;
			this.DisableNullProcessDetectBox.Location = new System.Drawing.Point(20, 406);
			this.DisableNullProcessDetectBox.Name = "DisableNullProcessDetectBox";
			this.DisableNullProcessDetectBox.Size = new System.Drawing.Size(172, 17);
			this.DisableNullProcessDetectBox.TabIndex = 49;
			this.DisableNullProcessDetectBox.Text = "Disable Null Process Detection";
			this.DisableNullProcessDetectBox.UseVisualStyleBackColor = true;
			// 
			// DisableColumnSortsBox
			// 
			this.DisableColumnSortsBox.AutoSize = true;
			this.DisableColumnSortsBox.Location = new System.Drawing.Point(20, 388);
			this.DisableColumnSortsBox.Name = "DisableColumnSortsBox";
			this.DisableColumnSortsBox.Size = new System.Drawing.Size(126, 17);
			this.DisableColumnSortsBox.TabIndex = 49;
			this.DisableColumnSortsBox.Text = "Disable Column Sorts";
			this.DisableColumnSortsBox.UseVisualStyleBackColor = true;
			// 
			// configOpenCloseMsgsBox
			// 
			this.configOpenCloseMsgsBox.AutoSize = true;
			this.configOpenCloseMsgsBox.Location = new System.Drawing.Point(371, 356);
			this.configOpenCloseMsgsBox.Name = "configOpenCloseMsgsBox";
			this.configOpenCloseMsgsBox.Size = new System.Drawing.Size(214, 17);
			this.configOpenCloseMsgsBox.TabIndex = 49;
			this.configOpenCloseMsgsBox.Text = "Configuration open and close messages";
			this.configOpenCloseMsgsBox.UseVisualStyleBackColor = true;
			// 
			// LeanEditingSave_checkBox
			// 
			this.LeanEditingSave_checkBox.AutoSize = true;
			this.LeanEditingSave_checkBox.Location = new System.Drawing.Point(161, 424);
			this.LeanEditingSave_checkBox.Name = "LeanEditingSave_checkBox";
			this.LeanEditingSave_checkBox.Size = new System.Drawing.Size(51, 17);
			this.LeanEditingSave_checkBox.TabIndex = 48;
			this.LeanEditingSave_checkBox.Text = "Save";
			this.LeanEditingSave_checkBox.UseVisualStyleBackColor = true;
			// 
			// LeanEditing_checkBox
			// 
			this.LeanEditing_checkBox.AutoSize = true;
			this.LeanEditing_checkBox.Location = new System.Drawing.Point(20, 424);
			this.LeanEditing_checkBox.Name = "LeanEditing_checkBox";
			this.LeanEditing_checkBox.Size = new System.Drawing.Size(85, 17);
			this.LeanEditing_checkBox.TabIndex = 48;
			this.LeanEditing_checkBox.Text = "Lean Editing";
			this.LeanEditing_checkBox.UseVisualStyleBackColor = true;
			// 
			// EnableTxiTcp_Checkbox
			// 
			this.EnableTxiTcp_Checkbox.AutoSize = true;
			this.EnableTxiTcp_Checkbox.Location = new System.Drawing.Point(20, 365);
			this.EnableTxiTcp_Checkbox.Name = "EnableTxiTcp_Checkbox";
			this.EnableTxiTcp_Checkbox.Size = new System.Drawing.Size(155, 17);
			this.EnableTxiTcp_Checkbox.TabIndex = 48;
			this.EnableTxiTcp_Checkbox.Text = "Enable TXI/TCP checkbox";
			this.EnableTxiTcp_Checkbox.UseVisualStyleBackColor = true;
			// 
			// legacyGPIDTspecBox
			// 
			this.legacyGPIDTspecBox.AutoSize = true;
			this.legacyGPIDTspecBox.Location = new System.Drawing.Point(20, 345);
			this.legacyGPIDTspecBox.Name = "legacyGPIDTspecBox";
			this.legacyGPIDTspecBox.Size = new System.Drawing.Size(126, 17);
			this.legacyGPIDTspecBox.TabIndex = 48;
			this.legacyGPIDTspecBox.Text = "Legacy GPI DT spec";
			this.legacyGPIDTspecBox.UseVisualStyleBackColor = true;
			// 
			// TransmitShortLongNameBox
			// 
			this.TransmitShortLongNameBox.Enabled = false;
			this.TransmitShortLongNameBox.Location = new System.Drawing.Point(371, 371);
			this.TransmitShortLongNameBox.Name = "TransmitShortLongNameBox";
			this.TransmitShortLongNameBox.Size = new System.Drawing.Size(244, 24);
			this.TransmitShortLongNameBox.TabIndex = 50;
			this.TransmitShortLongNameBox.TabStop = false;
			this.TransmitShortLongNameBox.Text = "Transmit Short and Long Name";
			this.TransmitShortLongNameBox.Visible = false;
			// 
			// disableIOSelectionBox
			// 
			this.disableIOSelectionBox.AutoSize = true;
			this.disableIOSelectionBox.Location = new System.Drawing.Point(20, 327);
			this.disableIOSelectionBox.Name = "disableIOSelectionBox";
			this.disableIOSelectionBox.Size = new System.Drawing.Size(163, 17);
			this.disableIOSelectionBox.TabIndex = 46;
			this.disableIOSelectionBox.Text = "Disable I/O Selection pop-up";
			this.disableIOSelectionBox.UseVisualStyleBackColor = true;
			// 
			// autoSetDefaultCfgOnExitBox
			// 
			this.autoSetDefaultCfgOnExitBox.AutoSize = true;
			this.autoSetDefaultCfgOnExitBox.Location = new System.Drawing.Point(390, 333);
			this.autoSetDefaultCfgOnExitBox.Name = "autoSetDefaultCfgOnExitBox";
			this.autoSetDefaultCfgOnExitBox.Size = new System.Drawing.Size(178, 17);
			this.autoSetDefaultCfgOnExitBox.TabIndex = 45;
			this.autoSetDefaultCfgOnExitBox.Text = "Set default loaded config on exit";
			this.autoSetDefaultCfgOnExitBox.UseVisualStyleBackColor = true;
			// 
			// noPromptSetDefaultCfgOnExitBox
			// 
			this.noPromptSetDefaultCfgOnExitBox.AutoSize = true;
			this.noPromptSetDefaultCfgOnExitBox.Location = new System.Drawing.Point(371, 315);
			this.noPromptSetDefaultCfgOnExitBox.Name = "noPromptSetDefaultCfgOnExitBox";
			this.noPromptSetDefaultCfgOnExitBox.Size = new System.Drawing.Size(240, 17);
			this.noPromptSetDefaultCfgOnExitBox.TabIndex = 44;
			this.noPromptSetDefaultCfgOnExitBox.Text = "No prompt to set default loaded config on exit";
			this.noPromptSetDefaultCfgOnExitBox.UseVisualStyleBackColor = true;
			this.noPromptSetDefaultCfgOnExitBox.CheckedChanged += new System.EventHandler(this.noPromptSetDefaultCfgOnExitBox_CheckedChanged);
			// 
			// autoSaveCfgOnExitBox
			// 
			this.autoSaveCfgOnExitBox.AutoSize = true;
			this.autoSaveCfgOnExitBox.Location = new System.Drawing.Point(390, 297);
			this.autoSaveCfgOnExitBox.Name = "autoSaveCfgOnExitBox";
			this.autoSaveCfgOnExitBox.Size = new System.Drawing.Size(140, 17);
			this.autoSaveCfgOnExitBox.TabIndex = 43;
			this.autoSaveCfgOnExitBox.Text = "Auto save config on exit";
			this.autoSaveCfgOnExitBox.UseVisualStyleBackColor = true;
			// 
			// noPromptSaveCfgOnExitBox
			// 
			this.noPromptSaveCfgOnExitBox.AutoSize = true;
			this.noPromptSaveCfgOnExitBox.Location = new System.Drawing.Point(371, 278);
			this.noPromptSaveCfgOnExitBox.Name = "noPromptSaveCfgOnExitBox";
			this.noPromptSaveCfgOnExitBox.Size = new System.Drawing.Size(179, 17);
			this.noPromptSaveCfgOnExitBox.TabIndex = 42;
			this.noPromptSaveCfgOnExitBox.Text = "No prompt to save config on exit";
			this.noPromptSaveCfgOnExitBox.UseVisualStyleBackColor = true;
			this.noPromptSaveCfgOnExitBox.CheckedChanged += new System.EventHandler(this.noPromptSaveCfgOnExitBox_CheckedChanged);
			// 
			// vgpiOutPrefixBox
			// 
			this.vgpiOutPrefixBox.Location = new System.Drawing.Point(518, 240);
			this.vgpiOutPrefixBox.Name = "vgpiOutPrefixBox";
			this.vgpiOutPrefixBox.Size = new System.Drawing.Size(80, 20);
			this.vgpiOutPrefixBox.TabIndex = 41;
			// 
			// label27
			// 
			this.label27.AutoSize = true;
			this.label27.Location = new System.Drawing.Point(368, 243);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(124, 13);
			this.label27.TabIndex = 40;
			this.label27.Text = "Virtual GPI Output Prefix:";
			// 
			// xmitReadOnlyBox
			// 
			this.xmitReadOnlyBox.AutoSize = true;
			this.xmitReadOnlyBox.Location = new System.Drawing.Point(20, 309);
			this.xmitReadOnlyBox.Name = "xmitReadOnlyBox";
			this.xmitReadOnlyBox.Size = new System.Drawing.Size(239, 17);
			this.xmitReadOnlyBox.TabIndex = 39;
			this.xmitReadOnlyBox.Text = "Transmit read-only entries when updating TSI";
			this.xmitReadOnlyBox.UseVisualStyleBackColor = true;
			// 
			// tableSortBox
			// 
			this.tableSortBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tableSortBox.FormattingEnabled = true;
			this.tableSortBox.Items.AddRange(new object[] {
            "Ordered Group",
            "Ordered Sequence"});
			this.tableSortBox.Location = new System.Drawing.Point(469, 205);
			this.tableSortBox.Name = "tableSortBox";
			this.tableSortBox.Size = new System.Drawing.Size(130, 21);
			this.tableSortBox.TabIndex = 38;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(368, 208);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(98, 13);
			this.label6.TabIndex = 37;
			this.label6.Text = "Table Sort Method:";
			// 
			// autoConnectOnOpenBox
			// 
			this.autoConnectOnOpenBox.AutoSize = true;
			this.autoConnectOnOpenBox.Location = new System.Drawing.Point(20, 291);
			this.autoConnectOnOpenBox.Name = "autoConnectOnOpenBox";
			this.autoConnectOnOpenBox.Size = new System.Drawing.Size(265, 17);
			this.autoConnectOnOpenBox.TabIndex = 36;
			this.autoConnectOnOpenBox.Text = "Automatically connect to TSI after opening session";
			this.autoConnectOnOpenBox.UseVisualStyleBackColor = true;
			// 
			// autoCreateBusBox
			// 
			this.autoCreateBusBox.AutoSize = true;
			this.autoCreateBusBox.Location = new System.Drawing.Point(20, 273);
			this.autoCreateBusBox.Name = "autoCreateBusBox";
			this.autoCreateBusBox.Size = new System.Drawing.Size(258, 17);
			this.autoCreateBusBox.TabIndex = 35;
			this.autoCreateBusBox.Text = "Automatically create switcher program/preset bus";
			this.autoCreateBusBox.UseVisualStyleBackColor = true;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(387, 186);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(133, 13);
			this.label17.TabIndex = 34;
			this.label17.Text = "each NIC adapter\'s subnet";
			// 
			// customFontSizeSelector
			// 
			this.customFontSizeSelector.Location = new System.Drawing.Point(518, 79);
			this.customFontSizeSelector.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.customFontSizeSelector.Name = "customFontSizeSelector";
			this.customFontSizeSelector.Size = new System.Drawing.Size(44, 20);
			this.customFontSizeSelector.TabIndex = 33;
			this.customFontSizeSelector.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(368, 81);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(144, 13);
			this.label16.TabIndex = 32;
			this.label16.Text = "Default custom tally font size:";
			// 
			// discoveryDirectBroadcastBox
			// 
			this.discoveryDirectBroadcastBox.AutoSize = true;
			this.discoveryDirectBroadcastBox.Location = new System.Drawing.Point(371, 171);
			this.discoveryDirectBroadcastBox.Name = "discoveryDirectBroadcastBox";
			this.discoveryDirectBroadcastBox.Size = new System.Drawing.Size(201, 17);
			this.discoveryDirectBroadcastBox.TabIndex = 31;
			this.discoveryDirectBroadcastBox.Text = "TSI discovery to directly broadcast to";
			this.discoveryDirectBroadcastBox.UseVisualStyleBackColor = true;
			// 
			// tallyTextSizeCombo
			// 
			this.tallyTextSizeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tallyTextSizeCombo.FormattingEnabled = true;
			this.tallyTextSizeCombo.Items.AddRange(new object[] {
            "Normal",
            "Larger",
            "Largest"});
			this.tallyTextSizeCombo.Location = new System.Drawing.Point(518, 56);
			this.tallyTextSizeCombo.Name = "tallyTextSizeCombo";
			this.tallyTextSizeCombo.Size = new System.Drawing.Size(81, 21);
			this.tallyTextSizeCombo.TabIndex = 30;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(368, 59);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(144, 13);
			this.label14.TabIndex = 29;
			this.label14.Text = "Default monitor wall tally size:";
			// 
			// ignoreBuildDateBox
			// 
			this.ignoreBuildDateBox.AutoSize = true;
			this.ignoreBuildDateBox.Location = new System.Drawing.Point(20, 255);
			this.ignoreBuildDateBox.Name = "ignoreBuildDateBox";
			this.ignoreBuildDateBox.Size = new System.Drawing.Size(244, 17);
			this.ignoreBuildDateBox.TabIndex = 28;
			this.ignoreBuildDateBox.Text = "Ignore older build dates when opening session";
			this.ignoreBuildDateBox.UseVisualStyleBackColor = true;
			// 
			// nameColumnReadOnlyBox
			// 
			this.nameColumnReadOnlyBox.AutoSize = true;
			this.nameColumnReadOnlyBox.Location = new System.Drawing.Point(20, 237);
			this.nameColumnReadOnlyBox.Name = "nameColumnReadOnlyBox";
			this.nameColumnReadOnlyBox.Size = new System.Drawing.Size(207, 17);
			this.nameColumnReadOnlyBox.TabIndex = 26;
			this.nameColumnReadOnlyBox.Text = "Make Name field in all tables read-only";
			this.nameColumnReadOnlyBox.UseVisualStyleBackColor = true;
			// 
			// addDefaultNameBox
			// 
			this.addDefaultNameBox.AutoSize = true;
			this.addDefaultNameBox.Location = new System.Drawing.Point(20, 219);
			this.addDefaultNameBox.Name = "addDefaultNameBox";
			this.addDefaultNameBox.Size = new System.Drawing.Size(265, 17);
			this.addDefaultNameBox.TabIndex = 25;
			this.addDefaultNameBox.Text = "Add default resource I/O name to table when used";
			this.addDefaultNameBox.UseVisualStyleBackColor = true;
			// 
			// layoutObjEditTypeBox
			// 
			this.layoutObjEditTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.layoutObjEditTypeBox.FormattingEnabled = true;
			this.layoutObjEditTypeBox.Items.AddRange(new object[] {
            "Text Override",
            "Raw Control",
            "Text Override and Raw Control"});
			this.layoutObjEditTypeBox.Location = new System.Drawing.Point(371, 133);
			this.layoutObjEditTypeBox.Name = "layoutObjEditTypeBox";
			this.layoutObjEditTypeBox.Size = new System.Drawing.Size(181, 21);
			this.layoutObjEditTypeBox.TabIndex = 24;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(368, 118);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(220, 13);
			this.label15.TabIndex = 23;
			this.label15.Text = "Double-click UMDs in Monitor Wall to modify:";
			// 
			// selectDefaultOnDragDrop
			// 
			this.selectDefaultOnDragDrop.AutoSize = true;
			this.selectDefaultOnDragDrop.Location = new System.Drawing.Point(20, 201);
			this.selectDefaultOnDragDrop.Name = "selectDefaultOnDragDrop";
			this.selectDefaultOnDragDrop.Size = new System.Drawing.Size(265, 17);
			this.selectDefaultOnDragDrop.TabIndex = 20;
			this.selectDefaultOnDragDrop.Text = "Always select default style on object drag and drop";
			this.selectDefaultOnDragDrop.UseVisualStyleBackColor = true;
			// 
			// addStatusDevicePrefix
			// 
			this.addStatusDevicePrefix.AutoSize = true;
			this.addStatusDevicePrefix.Location = new System.Drawing.Point(20, 183);
			this.addStatusDevicePrefix.Name = "addStatusDevicePrefix";
			this.addStatusDevicePrefix.Size = new System.Drawing.Size(246, 17);
			this.addStatusDevicePrefix.TabIndex = 19;
			this.addStatusDevicePrefix.Text = "Add status device prefix to device name in TSI";
			this.addStatusDevicePrefix.UseVisualStyleBackColor = true;
			// 
			// styleBDefaultCombo
			// 
			this.styleBDefaultCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.styleBDefaultCombo.FormattingEnabled = true;
			this.styleBDefaultCombo.Items.AddRange(new object[] {
            "Primary",
            "Secondary",
            "Short",
            "Long",
            "Style A"});
			this.styleBDefaultCombo.Location = new System.Drawing.Point(518, 33);
			this.styleBDefaultCombo.Name = "styleBDefaultCombo";
			this.styleBDefaultCombo.Size = new System.Drawing.Size(81, 21);
			this.styleBDefaultCombo.TabIndex = 18;
			// 
			// styleADefaultCombo
			// 
			this.styleADefaultCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.styleADefaultCombo.FormattingEnabled = true;
			this.styleADefaultCombo.Items.AddRange(new object[] {
            "Primary",
            "Secondary",
            "Short",
            "Long",
            "Style B"});
			this.styleADefaultCombo.Location = new System.Drawing.Point(518, 10);
			this.styleADefaultCombo.Name = "styleADefaultCombo";
			this.styleADefaultCombo.Size = new System.Drawing.Size(81, 21);
			this.styleADefaultCombo.TabIndex = 17;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(434, 36);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(78, 13);
			this.label10.TabIndex = 16;
			this.label10.Text = "Style B default:";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(434, 13);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(78, 13);
			this.label9.TabIndex = 15;
			this.label9.Text = "Style A default:";
			// 
			// showFullSessionPath
			// 
			this.showFullSessionPath.AutoSize = true;
			this.showFullSessionPath.Location = new System.Drawing.Point(20, 165);
			this.showFullSessionPath.Name = "showFullSessionPath";
			this.showFullSessionPath.Size = new System.Drawing.Size(259, 17);
			this.showFullSessionPath.TabIndex = 14;
			this.showFullSessionPath.Text = "Show full file path of session file in application title";
			this.showFullSessionPath.UseVisualStyleBackColor = true;
			// 
			// validateTables
			// 
			this.validateTables.AutoSize = true;
			this.validateTables.Location = new System.Drawing.Point(20, 147);
			this.validateTables.Name = "validateTables";
			this.validateTables.Size = new System.Drawing.Size(192, 17);
			this.validateTables.TabIndex = 13;
			this.validateTables.Text = "Validate tables before updating TSI";
			this.validateTables.UseVisualStyleBackColor = true;
			// 
			// incrementalTSIUpdate
			// 
			this.incrementalTSIUpdate.AutoSize = true;
			this.incrementalTSIUpdate.Location = new System.Drawing.Point(20, 129);
			this.incrementalTSIUpdate.Name = "incrementalTSIUpdate";
			this.incrementalTSIUpdate.Size = new System.Drawing.Size(190, 17);
			this.incrementalTSIUpdate.TabIndex = 6;
			this.incrementalTSIUpdate.Text = "Update TSI on immediate changes";
			this.incrementalTSIUpdate.UseVisualStyleBackColor = true;
			// 
			// interfaceNumber
			// 
			this.interfaceNumber.Location = new System.Drawing.Point(179, 71);
			this.interfaceNumber.Maximum = new decimal(new int[] {
            57,
            0,
            0,
            0});
			this.interfaceNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.interfaceNumber.Name = "interfaceNumber";
			this.interfaceNumber.Size = new System.Drawing.Size(44, 20);
			this.interfaceNumber.TabIndex = 5;
			this.interfaceNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// manualSelectLabel
			// 
			this.manualSelectLabel.AutoSize = true;
			this.manualSelectLabel.Location = new System.Drawing.Point(36, 75);
			this.manualSelectLabel.Name = "manualSelectLabel";
			this.manualSelectLabel.Size = new System.Drawing.Size(137, 13);
			this.manualSelectLabel.TabIndex = 4;
			this.manualSelectLabel.Text = "Manually select interface #:";
			// 
			// useActiveTSIInterface
			// 
			this.useActiveTSIInterface.AutoSize = true;
			this.useActiveTSIInterface.Location = new System.Drawing.Point(20, 55);
			this.useActiveTSIInterface.Name = "useActiveTSIInterface";
			this.useActiveTSIInterface.Size = new System.Drawing.Size(233, 17);
			this.useActiveTSIInterface.TabIndex = 3;
			this.useActiveTSIInterface.Text = "DA device to use first active TSI interface #";
			this.useActiveTSIInterface.UseVisualStyleBackColor = true;
			// 
			// showDADevice
			// 
			this.showDADevice.AutoSize = true;
			this.showDADevice.Location = new System.Drawing.Point(20, 32);
			this.showDADevice.Name = "showDADevice";
			this.showDADevice.Size = new System.Drawing.Size(106, 17);
			this.showDADevice.TabIndex = 2;
			this.showDADevice.Text = "Show DA device";
			this.showDADevice.UseVisualStyleBackColor = true;
			// 
			// zeroBasedGPI
			// 
			this.zeroBasedGPI.AutoSize = true;
			this.zeroBasedGPI.Location = new System.Drawing.Point(20, 12);
			this.zeroBasedGPI.Name = "zeroBasedGPI";
			this.zeroBasedGPI.Size = new System.Drawing.Size(131, 17);
			this.zeroBasedGPI.TabIndex = 1;
			this.zeroBasedGPI.Text = "GPI Inputs zero-based";
			this.zeroBasedGPI.UseVisualStyleBackColor = true;
			// 
			// startupTab
			// 
			this.startupTab.Controls.Add(this.label31);
			this.startupTab.Controls.Add(this.label30);
			this.startupTab.Controls.Add(this.wizardFolderSelect);
			this.startupTab.Controls.Add(this.wizardsLocationBox);
			this.startupTab.Controls.Add(this.BackupFilesFolderSelect);
			this.startupTab.Controls.Add(this.RemoteSessionTempFolderSelect);
			this.startupTab.Controls.Add(this.BackupFilesLocationBox);
			this.startupTab.Controls.Add(this.RemoteSessionTempFolderBox);
			this.startupTab.Controls.Add(this.label28);
			this.startupTab.Controls.Add(this.sessionFileSelect);
			this.startupTab.Controls.Add(this.startupSessionBox);
			this.startupTab.Controls.Add(this.label11);
			this.startupTab.Controls.Add(this.interfaceFileSelect);
			this.startupTab.Controls.Add(this.customInterfaceBox);
			this.startupTab.Controls.Add(this.label7);
			this.startupTab.Controls.Add(this.libraryFolderSelect);
			this.startupTab.Controls.Add(this.libraryLocationBox);
			this.startupTab.Controls.Add(this.label8);
			this.startupTab.Controls.Add(this.definitionFolderSelect);
			this.startupTab.Controls.Add(this.definitionLocationBox);
			this.startupTab.Controls.Add(this.label1);
			this.startupTab.Location = new System.Drawing.Point(4, 22);
			this.startupTab.Name = "startupTab";
			this.startupTab.Size = new System.Drawing.Size(694, 494);
			this.startupTab.TabIndex = 2;
			this.startupTab.Text = "Startup";
			this.startupTab.UseVisualStyleBackColor = true;
			// 
			// label31
			// 
			this.label31.AutoSize = true;
			this.label31.Location = new System.Drawing.Point(12, 250);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(112, 13);
			this.label31.TabIndex = 38;
			this.label31.Text = "Backup Files Location";
			// 
			// label30
			// 
			this.label30.AutoSize = true;
			this.label30.Location = new System.Drawing.Point(12, 211);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(180, 13);
			this.label30.TabIndex = 38;
			this.label30.Text = "Remote Session Temp File Location:";
			// 
			// wizardFolderSelect
			// 
			this.wizardFolderSelect.Location = new System.Drawing.Point(327, 186);
			this.wizardFolderSelect.Name = "wizardFolderSelect";
			this.wizardFolderSelect.Size = new System.Drawing.Size(36, 22);
			this.wizardFolderSelect.TabIndex = 36;
			this.wizardFolderSelect.Text = "...";
			this.wizardFolderSelect.UseVisualStyleBackColor = true;
			this.wizardFolderSelect.Click += new System.EventHandler(this.wizardFolderSelect_Click);
			// 
			// wizardsLocationBox
			// 
			this.wizardsLocationBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.wizardsLocationBox.Location = new System.Drawing.Point(15, 187);
			this.wizardsLocationBox.Name = "wizardsLocationBox";
			this.wizardsLocationBox.Size = new System.Drawing.Size(306, 21);
			this.wizardsLocationBox.TabIndex = 35;
			// 
			// BackupFilesFolderSelect
			// 
			this.BackupFilesFolderSelect.Location = new System.Drawing.Point(327, 263);
			this.BackupFilesFolderSelect.Name = "BackupFilesFolderSelect";
			this.BackupFilesFolderSelect.Size = new System.Drawing.Size(36, 22);
			this.BackupFilesFolderSelect.TabIndex = 39;
			this.BackupFilesFolderSelect.Text = "...";
			this.BackupFilesFolderSelect.UseVisualStyleBackColor = true;
			this.BackupFilesFolderSelect.Click += new System.EventHandler(this.BackupFilesLocationBox_Click);
			// 
			// RemoteSessionTempFolderSelect
			// 
			this.RemoteSessionTempFolderSelect.Location = new System.Drawing.Point(327, 224);
			this.RemoteSessionTempFolderSelect.Name = "RemoteSessionTempFolderSelect";
			this.RemoteSessionTempFolderSelect.Size = new System.Drawing.Size(36, 22);
			this.RemoteSessionTempFolderSelect.TabIndex = 39;
			this.RemoteSessionTempFolderSelect.Text = "...";
			this.RemoteSessionTempFolderSelect.UseVisualStyleBackColor = true;
			this.RemoteSessionTempFolderSelect.Click += new System.EventHandler(this.RemoteSessionTempFolderSelect_Click);
			// 
			// BackupFilesLocationBox
			// 
			this.BackupFilesLocationBox.Location = new System.Drawing.Point(15, 263);
			this.BackupFilesLocationBox.Name = "BackupFilesLocationBox";
			this.BackupFilesLocationBox.Size = new System.Drawing.Size(306, 20);
			this.BackupFilesLocationBox.TabIndex = 37;
			// 
			// RemoteSessionTempFolderBox
			// 
			this.RemoteSessionTempFolderBox.Location = new System.Drawing.Point(15, 224);
			this.RemoteSessionTempFolderBox.Name = "RemoteSessionTempFolderBox";
			this.RemoteSessionTempFolderBox.Size = new System.Drawing.Size(306, 20);
			this.RemoteSessionTempFolderBox.TabIndex = 37;
			// 
			// label28
			// 
			this.label28.AutoSize = true;
			this.label28.Location = new System.Drawing.Point(12, 171);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(131, 13);
			this.label28.TabIndex = 34;
			this.label28.Text = "Wizard templates location:";
			// 
			// sessionFileSelect
			// 
			this.sessionFileSelect.Location = new System.Drawing.Point(327, 67);
			this.sessionFileSelect.Name = "sessionFileSelect";
			this.sessionFileSelect.Size = new System.Drawing.Size(36, 22);
			this.sessionFileSelect.TabIndex = 33;
			this.sessionFileSelect.Text = "...";
			this.sessionFileSelect.UseVisualStyleBackColor = true;
			this.sessionFileSelect.Click += new System.EventHandler(this.sessionFileSelect_Click);
			// 
			// startupSessionBox
			// 
			this.startupSessionBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.startupSessionBox.Location = new System.Drawing.Point(15, 67);
			this.startupSessionBox.Name = "startupSessionBox";
			this.startupSessionBox.Size = new System.Drawing.Size(306, 21);
			this.startupSessionBox.TabIndex = 32;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(12, 51);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(133, 13);
			this.label11.TabIndex = 31;
			this.label11.Text = "Startup session file to load:";
			// 
			// interfaceFileSelect
			// 
			this.interfaceFileSelect.Location = new System.Drawing.Point(327, 26);
			this.interfaceFileSelect.Name = "interfaceFileSelect";
			this.interfaceFileSelect.Size = new System.Drawing.Size(36, 22);
			this.interfaceFileSelect.TabIndex = 30;
			this.interfaceFileSelect.Text = "...";
			this.interfaceFileSelect.UseVisualStyleBackColor = true;
			this.interfaceFileSelect.Click += new System.EventHandler(this.interfaceFileSelect_Click);
			// 
			// customInterfaceBox
			// 
			this.customInterfaceBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.customInterfaceBox.Location = new System.Drawing.Point(15, 27);
			this.customInterfaceBox.Name = "customInterfaceBox";
			this.customInterfaceBox.Size = new System.Drawing.Size(306, 21);
			this.customInterfaceBox.TabIndex = 29;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(12, 11);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(174, 13);
			this.label7.TabIndex = 28;
			this.label7.Text = "Custom interface to load on startup:";
			// 
			// libraryFolderSelect
			// 
			this.libraryFolderSelect.Location = new System.Drawing.Point(327, 146);
			this.libraryFolderSelect.Name = "libraryFolderSelect";
			this.libraryFolderSelect.Size = new System.Drawing.Size(36, 22);
			this.libraryFolderSelect.TabIndex = 27;
			this.libraryFolderSelect.Text = "...";
			this.libraryFolderSelect.UseVisualStyleBackColor = true;
			this.libraryFolderSelect.Click += new System.EventHandler(this.libraryFolderSelect_Click);
			// 
			// libraryLocationBox
			// 
			this.libraryLocationBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.libraryLocationBox.Location = new System.Drawing.Point(15, 147);
			this.libraryLocationBox.Name = "libraryLocationBox";
			this.libraryLocationBox.Size = new System.Drawing.Size(306, 21);
			this.libraryLocationBox.TabIndex = 26;
			this.libraryLocationBox.TextChanged += new System.EventHandler(this.libraryLocationBox_TextChanged);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(12, 131);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(129, 13);
			this.label8.TabIndex = 25;
			this.label8.Text = "Library templates location:";
			// 
			// definitionFolderSelect
			// 
			this.definitionFolderSelect.Location = new System.Drawing.Point(327, 106);
			this.definitionFolderSelect.Name = "definitionFolderSelect";
			this.definitionFolderSelect.Size = new System.Drawing.Size(36, 22);
			this.definitionFolderSelect.TabIndex = 24;
			this.definitionFolderSelect.Text = "...";
			this.definitionFolderSelect.UseVisualStyleBackColor = true;
			this.definitionFolderSelect.Click += new System.EventHandler(this.definitionFolderSelect_Click);
			// 
			// definitionLocationBox
			// 
			this.definitionLocationBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.definitionLocationBox.Location = new System.Drawing.Point(15, 107);
			this.definitionLocationBox.Name = "definitionLocationBox";
			this.definitionLocationBox.Size = new System.Drawing.Size(306, 21);
			this.definitionLocationBox.TabIndex = 23;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 91);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(142, 13);
			this.label1.TabIndex = 22;
			this.label1.Text = "Definition templates location:";
			// 
			// libraryTab
			// 
			this.libraryTab.Controls.Add(this.libraryNotesBox);
			this.libraryTab.Controls.Add(this.label24);
			this.libraryTab.Controls.Add(this.libraryGridView);
			this.libraryTab.Controls.Add(this.label5);
			this.libraryTab.Location = new System.Drawing.Point(4, 22);
			this.libraryTab.Name = "libraryTab";
			this.libraryTab.Size = new System.Drawing.Size(694, 494);
			this.libraryTab.TabIndex = 5;
			this.libraryTab.Text = "Libraries";
			this.libraryTab.UseVisualStyleBackColor = true;
			// 
			// libraryNotesBox
			// 
			this.libraryNotesBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.libraryNotesBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.libraryNotesBox.Location = new System.Drawing.Point(15, 249);
			this.libraryNotesBox.Multiline = true;
			this.libraryNotesBox.Name = "libraryNotesBox";
			this.libraryNotesBox.ReadOnly = true;
			this.libraryNotesBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.libraryNotesBox.Size = new System.Drawing.Size(588, 112);
			this.libraryNotesBox.TabIndex = 32;
			// 
			// label24
			// 
			this.label24.AutoSize = true;
			this.label24.Location = new System.Drawing.Point(12, 233);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(72, 13);
			this.label24.TabIndex = 31;
			this.label24.Text = "Library Notes:";
			// 
			// libraryGridView
			// 
			this.libraryGridView.AllowUserToAddRows = false;
			this.libraryGridView.AllowUserToDeleteRows = false;
			this.libraryGridView.AllowUserToResizeRows = false;
			this.libraryGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.libraryGridView.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.libraryGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.libraryGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.libraryGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Active,
            this.NameColumn,
            this.Version,
            this.DescriptionColumn});
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.libraryGridView.DefaultCellStyle = dataGridViewCellStyle2;
			this.libraryGridView.Location = new System.Drawing.Point(15, 47);
			this.libraryGridView.MultiSelect = false;
			this.libraryGridView.Name = "libraryGridView";
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.libraryGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.libraryGridView.RowHeadersVisible = false;
			this.libraryGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.libraryGridView.Size = new System.Drawing.Size(588, 177);
			this.libraryGridView.TabIndex = 30;
			this.libraryGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.libraryGridView_CellValueChanged);
			this.libraryGridView.SelectionChanged += new System.EventHandler(this.libraryGridView_SelectionChanged);
			// 
			// Active
			// 
			this.Active.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
			this.Active.HeaderText = "";
			this.Active.Name = "Active";
			this.Active.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Active.Width = 5;
			// 
			// NameColumn
			// 
			this.NameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.NameColumn.HeaderText = "Name";
			this.NameColumn.Name = "NameColumn";
			this.NameColumn.ReadOnly = true;
			this.NameColumn.Width = 150;
			// 
			// Version
			// 
			this.Version.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
			this.Version.HeaderText = "Version";
			this.Version.Name = "Version";
			this.Version.ReadOnly = true;
			this.Version.Width = 69;
			// 
			// DescriptionColumn
			// 
			this.DescriptionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.DescriptionColumn.HeaderText = "Description";
			this.DescriptionColumn.Name = "DescriptionColumn";
			this.DescriptionColumn.ReadOnly = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 20);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(190, 13);
			this.label5.TabIndex = 29;
			this.label5.Text = "Select libraries to be loaded on startup:";
			// 
			// TSINetTab
			// 
			this.TSINetTab.Controls.Add(this.networkGridView);
			this.TSINetTab.Location = new System.Drawing.Point(4, 22);
			this.TSINetTab.Name = "TSINetTab";
			this.TSINetTab.Padding = new System.Windows.Forms.Padding(3);
			this.TSINetTab.Size = new System.Drawing.Size(694, 494);
			this.TSINetTab.TabIndex = 0;
			this.TSINetTab.Text = "TSI Network";
			this.TSINetTab.UseVisualStyleBackColor = true;
			// 
			// networkGridView
			// 
			this.networkGridView.AllowUserToResizeRows = false;
			this.networkGridView.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle4.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.networkGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
			this.networkGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.networkGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle5.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.networkGridView.DefaultCellStyle = dataGridViewCellStyle5;
			this.networkGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.networkGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
			this.networkGridView.Location = new System.Drawing.Point(3, 3);
			this.networkGridView.MultiSelect = false;
			this.networkGridView.Name = "networkGridView";
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle6.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.networkGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle6;
			this.networkGridView.RowHeadersVisible = false;
			this.networkGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.networkGridView.Size = new System.Drawing.Size(688, 488);
			this.networkGridView.TabIndex = 0;
			this.networkGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.networkGridView_CellBeginEdit);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.Column1.HeaderText = "Network Name";
			this.Column1.Name = "Column1";
			// 
			// Column2
			// 
			this.Column2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.Column2.HeaderText = "Network Type";
			this.Column2.Items.AddRange(new object[] {
            "Local Network",
            "Global Network"});
			this.Column2.Name = "Column2";
			this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.Column2.Width = 125;
			// 
			// TSIDiscoveryTab
			// 
			this.TSIDiscoveryTab.Controls.Add(this.discoverTSIsButton);
			this.TSIDiscoveryTab.Controls.Add(this.addUnknownTSIsButton);
			this.TSIDiscoveryTab.Controls.Add(this.radioCommDirect);
			this.TSIDiscoveryTab.Controls.Add(this.radioCommBroadcast);
			this.TSIDiscoveryTab.Controls.Add(this.label13);
			this.TSIDiscoveryTab.Controls.Add(this.systemInfoPanel);
			this.TSIDiscoveryTab.Controls.Add(this.panel1);
			this.TSIDiscoveryTab.Controls.Add(this.tsiTreeView);
			this.TSIDiscoveryTab.Location = new System.Drawing.Point(4, 22);
			this.TSIDiscoveryTab.Name = "TSIDiscoveryTab";
			this.TSIDiscoveryTab.Padding = new System.Windows.Forms.Padding(3);
			this.TSIDiscoveryTab.Size = new System.Drawing.Size(694, 494);
			this.TSIDiscoveryTab.TabIndex = 9;
			this.TSIDiscoveryTab.Text = "TSI Discovery";
			this.TSIDiscoveryTab.UseVisualStyleBackColor = true;
			// 
			// discoverTSIsButton
			// 
			this.discoverTSIsButton.BackColor = System.Drawing.Color.Gainsboro;
			this.discoverTSIsButton.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.discoverTSIsButton.ForeColor = System.Drawing.Color.Black;
			this.discoverTSIsButton.GlowColor = System.Drawing.Color.Gray;
			this.discoverTSIsButton.Image = global::TallyConsoleApplication.Properties.Resources.search;
			this.discoverTSIsButton.Location = new System.Drawing.Point(18, 15);
			this.discoverTSIsButton.Name = "discoverTSIsButton";
			this.discoverTSIsButton.Size = new System.Drawing.Size(250, 36);
			this.discoverTSIsButton.TabIndex = 9;
			this.discoverTSIsButton.Text = "Discover TSIs on Network";
			this.discoverTSIsButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.discoverTSIsButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.discoverTSIsButton.Click += new System.EventHandler(this.discoverTSIsButton_Click);
			// 
			// addUnknownTSIsButton
			// 
			this.addUnknownTSIsButton.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.addUnknownTSIsButton.Location = new System.Drawing.Point(18, 64);
			this.addUnknownTSIsButton.Name = "addUnknownTSIsButton";
			this.addUnknownTSIsButton.Size = new System.Drawing.Size(132, 23);
			this.addUnknownTSIsButton.TabIndex = 8;
			this.addUnknownTSIsButton.Text = "+ Add Undiscovered TSI";
			this.addUnknownTSIsButton.UseVisualStyleBackColor = true;
			this.addUnknownTSIsButton.Click += new System.EventHandler(this.addUnknownTSIsButton_Click);
			// 
			// radioCommDirect
			// 
			this.radioCommDirect.AutoSize = true;
			this.radioCommDirect.Location = new System.Drawing.Point(466, 50);
			this.radioCommDirect.Name = "radioCommDirect";
			this.radioCommDirect.Size = new System.Drawing.Size(78, 17);
			this.radioCommDirect.TabIndex = 7;
			this.radioCommDirect.TabStop = true;
			this.radioCommDirect.Text = "Direct-to-IP";
			this.radioCommDirect.UseVisualStyleBackColor = true;
			this.radioCommDirect.CheckedChanged += new System.EventHandler(this.radioCommDirect_CheckedChanged);
			// 
			// radioCommBroadcast
			// 
			this.radioCommBroadcast.AutoSize = true;
			this.radioCommBroadcast.Location = new System.Drawing.Point(466, 31);
			this.radioCommBroadcast.Name = "radioCommBroadcast";
			this.radioCommBroadcast.Size = new System.Drawing.Size(73, 17);
			this.radioCommBroadcast.TabIndex = 6;
			this.radioCommBroadcast.TabStop = true;
			this.radioCommBroadcast.Text = "Broadcast";
			this.radioCommBroadcast.UseVisualStyleBackColor = true;
			this.radioCommBroadcast.CheckedChanged += new System.EventHandler(this.radioCommBroadcast_CheckedChanged);
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(463, 15);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(132, 13);
			this.label13.TabIndex = 5;
			this.label13.Text = "TSI Communication Mode:";
			// 
			// systemInfoPanel
			// 
			this.systemInfoPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.systemInfoPanel.Controls.Add(this.configTCRButton);
			this.systemInfoPanel.Controls.Add(this.addDiscoveredTSI);
			this.systemInfoPanel.Controls.Add(this.removeTSIFromSessionButton);
			this.systemInfoPanel.Controls.Add(this.modifyTSIGatewayButton);
			this.systemInfoPanel.Controls.Add(this.modifyTSINetmaskButton);
			this.systemInfoPanel.Controls.Add(this.gatewayLabel);
			this.systemInfoPanel.Controls.Add(this.subnetLabel);
			this.systemInfoPanel.Controls.Add(this.label22);
			this.systemInfoPanel.Controls.Add(this.label21);
			this.systemInfoPanel.Controls.Add(this.addTSItoSessionButton);
			this.systemInfoPanel.Controls.Add(this.removeNetworkedTSI);
			this.systemInfoPanel.Controls.Add(this.addNetworkedTSI);
			this.systemInfoPanel.Controls.Add(this.networkedTSIListView);
			this.systemInfoPanel.Controls.Add(this.label23);
			this.systemInfoPanel.Controls.Add(this.idLabel);
			this.systemInfoPanel.Controls.Add(this.modifyTSIIDButton);
			this.systemInfoPanel.Controls.Add(this.modifyTSIIPButton);
			this.systemInfoPanel.Controls.Add(this.ipLabel);
			this.systemInfoPanel.Controls.Add(this.label20);
			this.systemInfoPanel.Controls.Add(this.label19);
			this.systemInfoPanel.Location = new System.Drawing.Point(274, 113);
			this.systemInfoPanel.Name = "systemInfoPanel";
			this.systemInfoPanel.Size = new System.Drawing.Size(393, 251);
			this.systemInfoPanel.TabIndex = 4;
			// 
			// configTCRButton
			// 
			this.configTCRButton.Location = new System.Drawing.Point(234, 100);
			this.configTCRButton.Name = "configTCRButton";
			this.configTCRButton.Size = new System.Drawing.Size(130, 23);
			this.configTCRButton.TabIndex = 10;
			this.configTCRButton.Text = "Configure TCR Port";
			this.configTCRButton.UseVisualStyleBackColor = true;
			this.configTCRButton.Click += new System.EventHandler(this.setTCRButton_Click);
			// 
			// addDiscoveredTSI
			// 
			this.addDiscoveredTSI.Location = new System.Drawing.Point(234, 137);
			this.addDiscoveredTSI.Name = "addDiscoveredTSI";
			this.addDiscoveredTSI.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.addDiscoveredTSI.Size = new System.Drawing.Size(130, 22);
			this.addDiscoveredTSI.TabIndex = 18;
			this.addDiscoveredTSI.Text = "Add &Listed TSIs";
			this.addDiscoveredTSI.UseVisualStyleBackColor = true;
			this.addDiscoveredTSI.Click += new System.EventHandler(this.addDiscoveredTSI_Click);
			// 
			// removeTSIFromSessionButton
			// 
			this.removeTSIFromSessionButton.Enabled = false;
			this.removeTSIFromSessionButton.Location = new System.Drawing.Point(234, 212);
			this.removeTSIFromSessionButton.Name = "removeTSIFromSessionButton";
			this.removeTSIFromSessionButton.Size = new System.Drawing.Size(130, 22);
			this.removeTSIFromSessionButton.TabIndex = 17;
			this.removeTSIFromSessionButton.Text = "&Remove from Session";
			this.removeTSIFromSessionButton.UseVisualStyleBackColor = true;
			this.removeTSIFromSessionButton.Click += new System.EventHandler(this.removeTSIFromSessionButton_Click);
			// 
			// modifyTSIGatewayButton
			// 
			this.modifyTSIGatewayButton.Location = new System.Drawing.Point(234, 78);
			this.modifyTSIGatewayButton.Name = "modifyTSIGatewayButton";
			this.modifyTSIGatewayButton.Size = new System.Drawing.Size(130, 21);
			this.modifyTSIGatewayButton.TabIndex = 16;
			this.modifyTSIGatewayButton.Text = "Modify &Gateway";
			this.modifyTSIGatewayButton.UseVisualStyleBackColor = true;
			this.modifyTSIGatewayButton.Click += new System.EventHandler(this.modifyTSIGatewayButton_Click);
			// 
			// modifyTSINetmaskButton
			// 
			this.modifyTSINetmaskButton.Location = new System.Drawing.Point(234, 56);
			this.modifyTSINetmaskButton.Name = "modifyTSINetmaskButton";
			this.modifyTSINetmaskButton.Size = new System.Drawing.Size(130, 21);
			this.modifyTSINetmaskButton.TabIndex = 15;
			this.modifyTSINetmaskButton.Text = "Modify &Netmask";
			this.modifyTSINetmaskButton.UseVisualStyleBackColor = true;
			this.modifyTSINetmaskButton.Click += new System.EventHandler(this.modifyTSINetmaskButton_Click);
			// 
			// gatewayLabel
			// 
			this.gatewayLabel.AutoSize = true;
			this.gatewayLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.gatewayLabel.Location = new System.Drawing.Point(100, 81);
			this.gatewayLabel.Name = "gatewayLabel";
			this.gatewayLabel.Size = new System.Drawing.Size(72, 15);
			this.gatewayLabel.TabIndex = 14;
			this.gatewayLabel.Text = "192.168.0.1";
			// 
			// subnetLabel
			// 
			this.subnetLabel.AutoSize = true;
			this.subnetLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.subnetLabel.Location = new System.Drawing.Point(100, 59);
			this.subnetLabel.Name = "subnetLabel";
			this.subnetLabel.Size = new System.Drawing.Size(100, 15);
			this.subnetLabel.TabIndex = 13;
			this.subnetLabel.Text = "255.255.255.255";
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label22.Location = new System.Drawing.Point(12, 81);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(59, 15);
			this.label22.TabIndex = 12;
			this.label22.Text = "Gateway:";
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label21.Location = new System.Drawing.Point(12, 59);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(84, 15);
			this.label21.TabIndex = 11;
			this.label21.Text = "Subnet Mask:";
			// 
			// addTSItoSessionButton
			// 
			this.addTSItoSessionButton.Enabled = false;
			this.addTSItoSessionButton.Location = new System.Drawing.Point(67, 212);
			this.addTSItoSessionButton.Name = "addTSItoSessionButton";
			this.addTSItoSessionButton.Size = new System.Drawing.Size(125, 22);
			this.addTSItoSessionButton.TabIndex = 10;
			this.addTSItoSessionButton.Text = "&Add to Session";
			this.addTSItoSessionButton.UseVisualStyleBackColor = true;
			this.addTSItoSessionButton.Click += new System.EventHandler(this.addTSItoSessionButton_Click);
			// 
			// removeNetworkedTSI
			// 
			this.removeNetworkedTSI.Location = new System.Drawing.Point(234, 184);
			this.removeNetworkedTSI.Name = "removeNetworkedTSI";
			this.removeNetworkedTSI.Size = new System.Drawing.Size(130, 22);
			this.removeNetworkedTSI.TabIndex = 9;
			this.removeNetworkedTSI.Text = "&Remove";
			this.removeNetworkedTSI.UseVisualStyleBackColor = true;
			this.removeNetworkedTSI.Click += new System.EventHandler(this.removeNetworkedTSI_Click);
			// 
			// addNetworkedTSI
			// 
			this.addNetworkedTSI.Location = new System.Drawing.Point(234, 160);
			this.addNetworkedTSI.Name = "addNetworkedTSI";
			this.addNetworkedTSI.Size = new System.Drawing.Size(130, 22);
			this.addNetworkedTSI.TabIndex = 8;
			this.addNetworkedTSI.Text = "Add &Unlisted TSIs";
			this.addNetworkedTSI.UseVisualStyleBackColor = true;
			this.addNetworkedTSI.Click += new System.EventHandler(this.addNetworkedTSI_Click);
			// 
			// networkedTSIListView
			// 
			this.networkedTSIListView.FormattingEnabled = true;
			this.networkedTSIListView.Location = new System.Drawing.Point(15, 137);
			this.networkedTSIListView.Name = "networkedTSIListView";
			this.networkedTSIListView.Size = new System.Drawing.Size(177, 69);
			this.networkedTSIListView.TabIndex = 7;
			// 
			// label23
			// 
			this.label23.AutoSize = true;
			this.label23.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label23.Location = new System.Drawing.Point(12, 119);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(97, 15);
			this.label23.TabIndex = 6;
			this.label23.Text = "Networked TSIs:";
			// 
			// idLabel
			// 
			this.idLabel.AutoSize = true;
			this.idLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.idLabel.Location = new System.Drawing.Point(100, 15);
			this.idLabel.Name = "idLabel";
			this.idLabel.Size = new System.Drawing.Size(14, 15);
			this.idLabel.TabIndex = 5;
			this.idLabel.Text = "2";
			// 
			// modifyTSIIDButton
			// 
			this.modifyTSIIDButton.Location = new System.Drawing.Point(234, 12);
			this.modifyTSIIDButton.Name = "modifyTSIIDButton";
			this.modifyTSIIDButton.Size = new System.Drawing.Size(130, 21);
			this.modifyTSIIDButton.TabIndex = 4;
			this.modifyTSIIDButton.Text = "Modify I&D";
			this.modifyTSIIDButton.UseVisualStyleBackColor = true;
			this.modifyTSIIDButton.Click += new System.EventHandler(this.modifyTSIIDButton_Click);
			// 
			// modifyTSIIPButton
			// 
			this.modifyTSIIPButton.Location = new System.Drawing.Point(234, 34);
			this.modifyTSIIPButton.Name = "modifyTSIIPButton";
			this.modifyTSIIPButton.Size = new System.Drawing.Size(130, 21);
			this.modifyTSIIPButton.TabIndex = 3;
			this.modifyTSIIPButton.Text = "Modify I&P";
			this.modifyTSIIPButton.UseVisualStyleBackColor = true;
			this.modifyTSIIPButton.Click += new System.EventHandler(this.modifyTSIIPButton_Click);
			// 
			// ipLabel
			// 
			this.ipLabel.AutoSize = true;
			this.ipLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ipLabel.Location = new System.Drawing.Point(100, 37);
			this.ipLabel.Name = "ipLabel";
			this.ipLabel.Size = new System.Drawing.Size(72, 15);
			this.ipLabel.TabIndex = 2;
			this.ipLabel.Text = "192.168.0.1";
			// 
			// label20
			// 
			this.label20.AutoSize = true;
			this.label20.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label20.Location = new System.Drawing.Point(12, 15);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(67, 15);
			this.label20.TabIndex = 1;
			this.label20.Text = "TSI Unit ID:";
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label19.Location = new System.Drawing.Point(12, 37);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(72, 15);
			this.label19.TabIndex = 0;
			this.label19.Text = "IP Address:";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.LightSteelBlue;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.label18);
			this.panel1.Location = new System.Drawing.Point(274, 90);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(393, 27);
			this.panel1.TabIndex = 3;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label18.ForeColor = System.Drawing.Color.MidnightBlue;
			this.label18.Location = new System.Drawing.Point(3, 5);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(154, 14);
			this.label18.TabIndex = 0;
			this.label18.Text = "TSI System Information";
			// 
			// tsiTreeView
			// 
			this.tsiTreeView.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tsiTreeView.HideSelection = false;
			this.tsiTreeView.ImageIndex = 0;
			this.tsiTreeView.ImageList = this.discoveredImageList;
			this.tsiTreeView.Location = new System.Drawing.Point(18, 90);
			this.tsiTreeView.Name = "tsiTreeView";
			this.tsiTreeView.SelectedImageIndex = 0;
			this.tsiTreeView.Size = new System.Drawing.Size(250, 274);
			this.tsiTreeView.TabIndex = 2;
			this.tsiTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tsiTreeView_AfterSelect);
			this.tsiTreeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tsiTreeView_MouseClick);
			// 
			// discoveredImageList
			// 
			this.discoveredImageList.Images.AddRange(new System.Drawing.Image[] { Properties.Resources.package, Properties.Resources.bullet_green, Properties.Resources.bullet_red, Properties.Resources.bullet_black });
			this.discoveredImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.discoveredImageList.Images.SetKeyName(0, "package.png");
			this.discoveredImageList.Images.SetKeyName(1, "bullet_green.png");
			this.discoveredImageList.Images.SetKeyName(2, "bullet_red.png");
			this.discoveredImageList.Images.SetKeyName(3, "bullet_black.png");
			// 
			// importTab
			// 
			this.importTab.Controls.Add(this.groupBox3);
			this.importTab.Controls.Add(this.groupBox2);
			this.importTab.Controls.Add(this.groupBox1);
			this.importTab.Location = new System.Drawing.Point(4, 22);
			this.importTab.Name = "importTab";
			this.importTab.Size = new System.Drawing.Size(694, 494);
			this.importTab.TabIndex = 4;
			this.importTab.Text = "Importing";
			this.importTab.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.DAImportDeviceNameBox);
			this.groupBox3.Controls.Add(this.label12);
			this.groupBox3.Location = new System.Drawing.Point(17, 149);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(391, 53);
			this.groupBox3.TabIndex = 12;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "DA Name";
			// 
			// DAImportDeviceNameBox
			// 
			this.DAImportDeviceNameBox.Location = new System.Drawing.Point(160, 18);
			this.DAImportDeviceNameBox.Name = "DAImportDeviceNameBox";
			this.DAImportDeviceNameBox.Size = new System.Drawing.Size(58, 20);
			this.DAImportDeviceNameBox.TabIndex = 9;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(21, 21);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(103, 13);
			this.label12.TabIndex = 8;
			this.label12.Text = "Name of DA device:";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.defaultTallyAreaBox);
			this.groupBox2.Location = new System.Drawing.Point(17, 11);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(391, 48);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Tally Areas";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(21, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(123, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Default Tally Area name:";
			// 
			// defaultTallyAreaBox
			// 
			this.defaultTallyAreaBox.Location = new System.Drawing.Point(160, 13);
			this.defaultTallyAreaBox.Name = "defaultTallyAreaBox";
			this.defaultTallyAreaBox.Size = new System.Drawing.Size(205, 20);
			this.defaultTallyAreaBox.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.predefTallyTypePVW);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.predefTallyTypePGM);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Location = new System.Drawing.Point(17, 65);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(391, 78);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Tally Types";
			// 
			// predefTallyTypePVW
			// 
			this.predefTallyTypePVW.Location = new System.Drawing.Point(259, 40);
			this.predefTallyTypePVW.Name = "predefTallyTypePVW";
			this.predefTallyTypePVW.Size = new System.Drawing.Size(106, 20);
			this.predefTallyTypePVW.TabIndex = 12;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(21, 43);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(223, 13);
			this.label4.TabIndex = 10;
			this.label4.Text = "Predefined tally type for PRESET (Next-to-air):";
			// 
			// predefTallyTypePGM
			// 
			this.predefTallyTypePGM.Location = new System.Drawing.Point(259, 18);
			this.predefTallyTypePGM.Name = "predefTallyTypePGM";
			this.predefTallyTypePGM.Size = new System.Drawing.Size(106, 20);
			this.predefTallyTypePGM.TabIndex = 9;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(21, 21);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(215, 13);
			this.label3.TabIndex = 8;
			this.label3.Text = "Predefined tally type for PROGRAM (On-air):";
			// 
			// backupTab
			// 
			this.backupTab.Controls.Add(this.groupBox4);
			this.backupTab.Controls.Add(this.groupBoxBackupQuery);
			this.backupTab.Controls.Add(this.udpIntervalCheckBox);
			this.backupTab.Controls.Add(this.UdpIntervalUpDown);
			this.backupTab.Controls.Add(this.label29);
			this.backupTab.Controls.Add(this.label25);
			this.backupTab.Controls.Add(this.maxBackupSizeUpDown);
			this.backupTab.Controls.Add(this.maxBackupSizeCheckBox);
			this.backupTab.Controls.Add(this.minBackupSpaceCheckBox);
			this.backupTab.Controls.Add(this.label26);
			this.backupTab.Controls.Add(this.minBackupSpaceUpDown);
			this.backupTab.Location = new System.Drawing.Point(4, 22);
			this.backupTab.Name = "backupTab";
			this.backupTab.Size = new System.Drawing.Size(694, 494);
			this.backupTab.TabIndex = 10;
			this.backupTab.Text = "Backup";
			this.backupTab.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.radioBtnNormalBkup);
			this.groupBox4.Controls.Add(this.radioBtnMergeBkup);
			this.groupBox4.Location = new System.Drawing.Point(14, 256);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(371, 72);
			this.groupBox4.TabIndex = 16;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Control Backup Method";
			// 
			// radioBtnNormalBkup
			// 
			this.radioBtnNormalBkup.AutoSize = true;
			this.radioBtnNormalBkup.Checked = true;
			this.radioBtnNormalBkup.Location = new System.Drawing.Point(6, 19);
			this.radioBtnNormalBkup.Name = "radioBtnNormalBkup";
			this.radioBtnNormalBkup.Size = new System.Drawing.Size(193, 17);
			this.radioBtnNormalBkup.TabIndex = 1;
			this.radioBtnNormalBkup.TabStop = true;
			this.radioBtnNormalBkup.Text = "Delete Existing Files Before Backup";
			this.radioBtnNormalBkup.UseVisualStyleBackColor = true;
			// 
			// radioBtnMergeBkup
			// 
			this.radioBtnMergeBkup.AutoSize = true;
			this.radioBtnMergeBkup.Location = new System.Drawing.Point(6, 42);
			this.radioBtnMergeBkup.Name = "radioBtnMergeBkup";
			this.radioBtnMergeBkup.Size = new System.Drawing.Size(143, 17);
			this.radioBtnMergeBkup.TabIndex = 0;
			this.radioBtnMergeBkup.Text = "Merge With Existing Files";
			this.radioBtnMergeBkup.UseVisualStyleBackColor = true;
			// 
			// groupBoxBackupQuery
			// 
			this.groupBoxBackupQuery.Controls.Add(this.radioBtnTCPBackupQuery);
			this.groupBoxBackupQuery.Controls.Add(this.radioBtnUDPBackupQuery);
			this.groupBoxBackupQuery.Controls.Add(this.radioBtnAutoBackupQuery);
			this.groupBoxBackupQuery.Location = new System.Drawing.Point(14, 124);
			this.groupBoxBackupQuery.Name = "groupBoxBackupQuery";
			this.groupBoxBackupQuery.Size = new System.Drawing.Size(371, 91);
			this.groupBoxBackupQuery.TabIndex = 15;
			this.groupBoxBackupQuery.TabStop = false;
			this.groupBoxBackupQuery.Text = "Backup Query Protocol";
			// 
			// radioBtnTCPBackupQuery
			// 
			this.radioBtnTCPBackupQuery.AutoSize = true;
			this.radioBtnTCPBackupQuery.Location = new System.Drawing.Point(6, 42);
			this.radioBtnTCPBackupQuery.Name = "radioBtnTCPBackupQuery";
			this.radioBtnTCPBackupQuery.Size = new System.Drawing.Size(61, 17);
			this.radioBtnTCPBackupQuery.TabIndex = 16;
			this.radioBtnTCPBackupQuery.TabStop = true;
			this.radioBtnTCPBackupQuery.Text = "TCP/IP";
			this.radioBtnTCPBackupQuery.UseVisualStyleBackColor = true;
			this.radioBtnTCPBackupQuery.Click += new System.EventHandler(this.radioBtnBackupQuery_Clicked);
			// 
			// radioBtnUDPBackupQuery
			// 
			this.radioBtnUDPBackupQuery.AutoSize = true;
			this.radioBtnUDPBackupQuery.Location = new System.Drawing.Point(6, 65);
			this.radioBtnUDPBackupQuery.Name = "radioBtnUDPBackupQuery";
			this.radioBtnUDPBackupQuery.Size = new System.Drawing.Size(48, 17);
			this.radioBtnUDPBackupQuery.TabIndex = 15;
			this.radioBtnUDPBackupQuery.TabStop = true;
			this.radioBtnUDPBackupQuery.Text = "UDP";
			this.radioBtnUDPBackupQuery.UseVisualStyleBackColor = true;
			this.radioBtnUDPBackupQuery.Click += new System.EventHandler(this.radioBtnBackupQuery_Clicked);
			// 
			// radioBtnAutoBackupQuery
			// 
			this.radioBtnAutoBackupQuery.AutoSize = true;
			this.radioBtnAutoBackupQuery.Checked = true;
			this.radioBtnAutoBackupQuery.Location = new System.Drawing.Point(6, 19);
			this.radioBtnAutoBackupQuery.Name = "radioBtnAutoBackupQuery";
			this.radioBtnAutoBackupQuery.Size = new System.Drawing.Size(90, 17);
			this.radioBtnAutoBackupQuery.TabIndex = 14;
			this.radioBtnAutoBackupQuery.TabStop = true;
			this.radioBtnAutoBackupQuery.Text = "Auto (Default)";
			this.radioBtnAutoBackupQuery.UseVisualStyleBackColor = true;
			this.radioBtnAutoBackupQuery.Click += new System.EventHandler(this.radioBtnBackupQuery_Clicked);
			// 
			// udpIntervalCheckBox
			// 
			this.udpIntervalCheckBox.AutoSize = true;
			this.udpIntervalCheckBox.Location = new System.Drawing.Point(14, 66);
			this.udpIntervalCheckBox.Name = "udpIntervalCheckBox";
			this.udpIntervalCheckBox.Size = new System.Drawing.Size(190, 17);
			this.udpIntervalCheckBox.TabIndex = 13;
			this.udpIntervalCheckBox.Text = "UDP Discovery query time interval:";
			this.udpIntervalCheckBox.UseVisualStyleBackColor = true;
			this.udpIntervalCheckBox.CheckedChanged += new System.EventHandler(this.udpQueryIntvlCBx_CheckedChanged);
			// 
			// UdpIntervalUpDown
			// 
			this.UdpIntervalUpDown.Enabled = false;
			this.UdpIntervalUpDown.Location = new System.Drawing.Point(271, 66);
			this.UdpIntervalUpDown.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
			this.UdpIntervalUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.UdpIntervalUpDown.Name = "UdpIntervalUpDown";
			this.UdpIntervalUpDown.Size = new System.Drawing.Size(59, 20);
			this.UdpIntervalUpDown.TabIndex = 12;
			this.UdpIntervalUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.UdpIntervalUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			// 
			// label29
			// 
			this.label29.AutoSize = true;
			this.label29.Location = new System.Drawing.Point(336, 71);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(49, 13);
			this.label29.TabIndex = 11;
			this.label29.Text = "Seconds";
			// 
			// label25
			// 
			this.label25.AutoSize = true;
			this.label25.Location = new System.Drawing.Point(333, 42);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(21, 13);
			this.label25.TabIndex = 8;
			this.label25.Text = "KB";
			// 
			// maxBackupSizeUpDown
			// 
			this.maxBackupSizeUpDown.Enabled = false;
			this.maxBackupSizeUpDown.Location = new System.Drawing.Point(271, 40);
			this.maxBackupSizeUpDown.Maximum = new decimal(new int[] {
            16384,
            0,
            0,
            0});
			this.maxBackupSizeUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.maxBackupSizeUpDown.Name = "maxBackupSizeUpDown";
			this.maxBackupSizeUpDown.Size = new System.Drawing.Size(59, 20);
			this.maxBackupSizeUpDown.TabIndex = 7;
			this.maxBackupSizeUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.maxBackupSizeUpDown.Value = new decimal(new int[] {
            16384,
            0,
            0,
            0});
			// 
			// maxBackupSizeCheckBox
			// 
			this.maxBackupSizeCheckBox.AutoSize = true;
			this.maxBackupSizeCheckBox.Location = new System.Drawing.Point(14, 41);
			this.maxBackupSizeCheckBox.Name = "maxBackupSizeCheckBox";
			this.maxBackupSizeCheckBox.Size = new System.Drawing.Size(196, 17);
			this.maxBackupSizeCheckBox.TabIndex = 6;
			this.maxBackupSizeCheckBox.Text = "Maximum allowable backup file size:";
			this.maxBackupSizeCheckBox.UseVisualStyleBackColor = true;
			this.maxBackupSizeCheckBox.CheckedChanged += new System.EventHandler(this.maxBackupSizeCheckBox_CheckedChanged);
			// 
			// minBackupSpaceCheckBox
			// 
			this.minBackupSpaceCheckBox.AutoSize = true;
			this.minBackupSpaceCheckBox.Location = new System.Drawing.Point(14, 18);
			this.minBackupSpaceCheckBox.Name = "minBackupSpaceCheckBox";
			this.minBackupSpaceCheckBox.Size = new System.Drawing.Size(251, 17);
			this.minBackupSpaceCheckBox.TabIndex = 5;
			this.minBackupSpaceCheckBox.Text = "Minimum required disk space on TSI to backup:";
			this.minBackupSpaceCheckBox.UseVisualStyleBackColor = true;
			this.minBackupSpaceCheckBox.CheckedChanged += new System.EventHandler(this.minBackupSpaceCheckBox_CheckedChanged);
			// 
			// label26
			// 
			this.label26.AutoSize = true;
			this.label26.Location = new System.Drawing.Point(333, 19);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(21, 13);
			this.label26.TabIndex = 4;
			this.label26.Text = "KB";
			// 
			// minBackupSpaceUpDown
			// 
			this.minBackupSpaceUpDown.Enabled = false;
			this.minBackupSpaceUpDown.Location = new System.Drawing.Point(271, 17);
			this.minBackupSpaceUpDown.Maximum = new decimal(new int[] {
            16384,
            0,
            0,
            0});
			this.minBackupSpaceUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.minBackupSpaceUpDown.Name = "minBackupSpaceUpDown";
			this.minBackupSpaceUpDown.Size = new System.Drawing.Size(59, 20);
			this.minBackupSpaceUpDown.TabIndex = 3;
			this.minBackupSpaceUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.minBackupSpaceUpDown.Value = new decimal(new int[] {
            16384,
            0,
            0,
            0});
			// 
			// uploadTab
			// 
			this.uploadTab.Controls.Add(this.UploadDelay_Label);
			this.uploadTab.Controls.Add(this.UploadDelay_numericUpDown);
			this.uploadTab.Controls.Add(this.UploadBurst_Label);
			this.uploadTab.Controls.Add(this.UploadBurst_numericUpDown);
			this.uploadTab.Controls.Add(this.uploadOutpuNamesCheckBox);
			this.uploadTab.Controls.Add(this.uploadInputNamesCheckBox);
			this.uploadTab.Controls.Add(this.DisablePacketStuffing_checkbox);
			this.uploadTab.Controls.Add(this.uploadDestDefCheckBox);
			this.uploadTab.Location = new System.Drawing.Point(4, 22);
			this.uploadTab.Name = "uploadTab";
			this.uploadTab.Size = new System.Drawing.Size(694, 494);
			this.uploadTab.TabIndex = 11;
			this.uploadTab.Text = "Configuration Upload";
			this.uploadTab.UseVisualStyleBackColor = true;
			// 
			// UploadDelay_Label
			// 
			this.UploadDelay_Label.AutoSize = true;
			this.UploadDelay_Label.Location = new System.Drawing.Point(34, 138);
			this.UploadDelay_Label.Name = "UploadDelay_Label";
			this.UploadDelay_Label.Size = new System.Drawing.Size(95, 13);
			this.UploadDelay_Label.TabIndex = 59;
			this.UploadDelay_Label.Text = "Upload Delay (mS)";
			// 
			// UploadDelay_numericUpDown
			// 
			this.UploadDelay_numericUpDown.Location = new System.Drawing.Point(163, 136);
			this.UploadDelay_numericUpDown.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
			this.UploadDelay_numericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.UploadDelay_numericUpDown.Name = "UploadDelay_numericUpDown";
			this.UploadDelay_numericUpDown.Size = new System.Drawing.Size(90, 20);
			this.UploadDelay_numericUpDown.TabIndex = 58;
			this.UploadDelay_numericUpDown.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// UploadBurst_Label
			// 
			this.UploadBurst_Label.AutoSize = true;
			this.UploadBurst_Label.Location = new System.Drawing.Point(34, 112);
			this.UploadBurst_Label.Name = "UploadBurst_Label";
			this.UploadBurst_Label.Size = new System.Drawing.Size(125, 13);
			this.UploadBurst_Label.TabIndex = 57;
			this.UploadBurst_Label.Text = "Upload Burst (Messages)";
			// 
			// UploadBurst_numericUpDown
			// 
			this.UploadBurst_numericUpDown.Location = new System.Drawing.Point(163, 110);
			this.UploadBurst_numericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.UploadBurst_numericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.UploadBurst_numericUpDown.Name = "UploadBurst_numericUpDown";
			this.UploadBurst_numericUpDown.Size = new System.Drawing.Size(90, 20);
			this.UploadBurst_numericUpDown.TabIndex = 56;
			this.UploadBurst_numericUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			// 
			// uploadOutpuNamesCheckBox
			// 
			this.uploadOutpuNamesCheckBox.AutoSize = true;
			this.uploadOutpuNamesCheckBox.Location = new System.Drawing.Point(18, 70);
			this.uploadOutpuNamesCheckBox.Name = "uploadOutpuNamesCheckBox";
			this.uploadOutpuNamesCheckBox.Size = new System.Drawing.Size(168, 17);
			this.uploadOutpuNamesCheckBox.TabIndex = 17;
			this.uploadOutpuNamesCheckBox.Text = "Upload Device Output Names";
			this.uploadOutpuNamesCheckBox.UseVisualStyleBackColor = true;
			this.uploadOutpuNamesCheckBox.Click += new System.EventHandler(this.uploadCheckBox_Clicked);
			// 
			// uploadInputNamesCheckBox
			// 
			this.uploadInputNamesCheckBox.AutoSize = true;
			this.uploadInputNamesCheckBox.Location = new System.Drawing.Point(18, 47);
			this.uploadInputNamesCheckBox.Name = "uploadInputNamesCheckBox";
			this.uploadInputNamesCheckBox.Size = new System.Drawing.Size(160, 17);
			this.uploadInputNamesCheckBox.TabIndex = 16;
			this.uploadInputNamesCheckBox.Text = "Upload Device Input Names";
			this.uploadInputNamesCheckBox.UseVisualStyleBackColor = true;
			this.uploadInputNamesCheckBox.Click += new System.EventHandler(this.uploadCheckBox_Clicked);
			// 
			// DisablePacketStuffing_checkbox
			// 
			this.DisablePacketStuffing_checkbox.AutoSize = true;
			this.DisablePacketStuffing_checkbox.Location = new System.Drawing.Point(18, 181);
			this.DisablePacketStuffing_checkbox.Name = "DisablePacketStuffing_checkbox";
			this.DisablePacketStuffing_checkbox.Size = new System.Drawing.Size(239, 17);
			this.DisablePacketStuffing_checkbox.TabIndex = 15;
			this.DisablePacketStuffing_checkbox.Text = "Disable Configuration Upload Packet Stuffing";
			this.DisablePacketStuffing_checkbox.UseVisualStyleBackColor = true;
			this.DisablePacketStuffing_checkbox.Click += new System.EventHandler(this.uploadCheckBox_Clicked);
			// 
			// uploadDestDefCheckBox
			// 
			this.uploadDestDefCheckBox.AutoSize = true;
			this.uploadDestDefCheckBox.Location = new System.Drawing.Point(18, 24);
			this.uploadDestDefCheckBox.Name = "uploadDestDefCheckBox";
			this.uploadDestDefCheckBox.Size = new System.Drawing.Size(168, 17);
			this.uploadDestDefCheckBox.TabIndex = 15;
			this.uploadDestDefCheckBox.Text = "Upload Destination Definitions";
			this.uploadDestDefCheckBox.UseVisualStyleBackColor = true;
			this.uploadDestDefCheckBox.Click += new System.EventHandler(this.uploadCheckBox_Clicked);
			// 
			// diagnosticTab
			// 
			this.diagnosticTab.Controls.Add(this.RedisWebconsoleFirmwareSupport_comboBox);
			this.diagnosticTab.Controls.Add(this.Gpi3rdPartyFirmwareSupport_comboBox);
			this.diagnosticTab.Controls.Add(this.RedisWebconsoleSupported_label);
			this.diagnosticTab.Controls.Add(this.Gpi3rdPartySupported_label);
			this.diagnosticTab.Controls.Add(this.label32);
			this.diagnosticTab.Controls.Add(this.ShowTempFolderCheckBox);
			this.diagnosticTab.Controls.Add(this.EnableErrorLogMessageBoxCheckbox);
			this.diagnosticTab.Controls.Add(this.liveEditLogCheckBox);
			this.diagnosticTab.Controls.Add(this.liveEditLogVerbosityUpDown);
			this.diagnosticTab.Location = new System.Drawing.Point(4, 22);
			this.diagnosticTab.Name = "diagnosticTab";
			this.diagnosticTab.Padding = new System.Windows.Forms.Padding(3);
			this.diagnosticTab.Size = new System.Drawing.Size(694, 494);
			this.diagnosticTab.TabIndex = 12;
			this.diagnosticTab.Text = "Diagnostic";
			this.diagnosticTab.UseVisualStyleBackColor = true;
			this.diagnosticTab.Click += new System.EventHandler(this.diagnosticTab_Click);
			// 
			// RedisWebconsoleFirmwareSupport_comboBox
			// 
			this.RedisWebconsoleFirmwareSupport_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.RedisWebconsoleFirmwareSupport_comboBox.Enabled = false;
			this.RedisWebconsoleFirmwareSupport_comboBox.FormattingEnabled = true;
			this.RedisWebconsoleFirmwareSupport_comboBox.Items.AddRange(new object[] {
            "Firmware decides",
            "Assume Supported",
            "Assume Not Supported"});
			this.RedisWebconsoleFirmwareSupport_comboBox.Location = new System.Drawing.Point(16, 188);
			this.RedisWebconsoleFirmwareSupport_comboBox.Name = "RedisWebconsoleFirmwareSupport_comboBox";
			this.RedisWebconsoleFirmwareSupport_comboBox.Size = new System.Drawing.Size(142, 21);
			this.RedisWebconsoleFirmwareSupport_comboBox.TabIndex = 7;
			// 
			// Gpi3rdPartyFirmwareSupport_comboBox
			// 
			this.Gpi3rdPartyFirmwareSupport_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Gpi3rdPartyFirmwareSupport_comboBox.FormattingEnabled = true;
			this.Gpi3rdPartyFirmwareSupport_comboBox.Items.AddRange(new object[] {
            "Firmware decides",
            "Assume Supported",
            "Assume Not Supported"});
			this.Gpi3rdPartyFirmwareSupport_comboBox.Location = new System.Drawing.Point(16, 139);
			this.Gpi3rdPartyFirmwareSupport_comboBox.Name = "Gpi3rdPartyFirmwareSupport_comboBox";
			this.Gpi3rdPartyFirmwareSupport_comboBox.Size = new System.Drawing.Size(142, 21);
			this.Gpi3rdPartyFirmwareSupport_comboBox.TabIndex = 5;
			// 
			// RedisWebconsoleSupported_label
			// 
			this.RedisWebconsoleSupported_label.AutoSize = true;
			this.RedisWebconsoleSupported_label.Location = new System.Drawing.Point(164, 191);
			this.RedisWebconsoleSupported_label.Name = "RedisWebconsoleSupported_label";
			this.RedisWebconsoleSupported_label.Size = new System.Drawing.Size(182, 13);
			this.RedisWebconsoleSupported_label.TabIndex = 8;
			this.RedisWebconsoleSupported_label.Text = "Redis Webconsole Firmware Support";
			// 
			// Gpi3rdPartySupported_label
			// 
			this.Gpi3rdPartySupported_label.AutoSize = true;
			this.Gpi3rdPartySupported_label.Location = new System.Drawing.Point(164, 142);
			this.Gpi3rdPartySupported_label.Name = "Gpi3rdPartySupported_label";
			this.Gpi3rdPartySupported_label.Size = new System.Drawing.Size(153, 13);
			this.Gpi3rdPartySupported_label.TabIndex = 6;
			this.Gpi3rdPartySupported_label.Text = "Gpi 3rd Party Firmware Support";
			// 
			// label32
			// 
			this.label32.AutoSize = true;
			this.label32.Location = new System.Drawing.Point(190, 28);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(84, 13);
			this.label32.TabIndex = 3;
			this.label32.Text = "Verbosity bitmap";
			// 
			// ShowTempFolderCheckBox
			// 
			this.ShowTempFolderCheckBox.AutoSize = true;
			this.ShowTempFolderCheckBox.Location = new System.Drawing.Point(16, 94);
			this.ShowTempFolderCheckBox.Name = "ShowTempFolderCheckBox";
			this.ShowTempFolderCheckBox.Size = new System.Drawing.Size(185, 17);
			this.ShowTempFolderCheckBox.TabIndex = 4;
			this.ShowTempFolderCheckBox.Text = "&Show temp folder name in title bar";
			this.ShowTempFolderCheckBox.UseVisualStyleBackColor = true;
			this.ShowTempFolderCheckBox.CheckedChanged += new System.EventHandler(this.liveEditLogCheckBox_Changed);
			// 
			// EnableErrorLogMessageBoxCheckbox
			// 
			this.EnableErrorLogMessageBoxCheckbox.AutoSize = true;
			this.EnableErrorLogMessageBoxCheckbox.Location = new System.Drawing.Point(16, 61);
			this.EnableErrorLogMessageBoxCheckbox.Name = "EnableErrorLogMessageBoxCheckbox";
			this.EnableErrorLogMessageBoxCheckbox.Size = new System.Drawing.Size(227, 17);
			this.EnableErrorLogMessageBoxCheckbox.TabIndex = 3;
			this.EnableErrorLogMessageBoxCheckbox.Text = "&Enable warning of error log updates on exit";
			this.EnableErrorLogMessageBoxCheckbox.UseVisualStyleBackColor = true;
			this.EnableErrorLogMessageBoxCheckbox.CheckedChanged += new System.EventHandler(this.liveEditLogCheckBox_Changed);
			// 
			// liveEditLogCheckBox
			// 
			this.liveEditLogCheckBox.AutoSize = true;
			this.liveEditLogCheckBox.Location = new System.Drawing.Point(16, 28);
			this.liveEditLogCheckBox.Name = "liveEditLogCheckBox";
			this.liveEditLogCheckBox.Size = new System.Drawing.Size(103, 17);
			this.liveEditLogCheckBox.TabIndex = 1;
			this.liveEditLogCheckBox.Text = "&Live edit logging";
			this.liveEditLogCheckBox.UseVisualStyleBackColor = true;
			this.liveEditLogCheckBox.CheckedChanged += new System.EventHandler(this.liveEditLogCheckBox_Changed);
			// 
			// liveEditLogVerbosityUpDown
			// 
			this.liveEditLogVerbosityUpDown.Enabled = false;
			this.liveEditLogVerbosityUpDown.Location = new System.Drawing.Point(125, 25);
			this.liveEditLogVerbosityUpDown.Maximum = new decimal(new int[] {
            8192,
            0,
            0,
            0});
			this.liveEditLogVerbosityUpDown.Name = "liveEditLogVerbosityUpDown";
			this.liveEditLogVerbosityUpDown.Size = new System.Drawing.Size(58, 20);
			this.liveEditLogVerbosityUpDown.TabIndex = 2;
			this.liveEditLogVerbosityUpDown.ValueChanged += new System.EventHandler(this.liveEditLogVerbosityUpDown_ValueChanged);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.KeepDialogBoxesOnTop_Checkbox);
			this.tabPage1.Controls.Add(this.NoRedisForUnknownTSIs_Checkbox);
			this.tabPage1.Controls.Add(this.TSIRebootOnCurrentUpload_Checkbox);
			this.tabPage1.Controls.Add(this.PrecheckTimeout_label);
			this.tabPage1.Controls.Add(this.PrecheckTimeout_NumericUpDown);
			this.tabPage1.Controls.Add(this.PrecheckTsiConnections_Checkbox);
			this.tabPage1.Controls.Add(this.CopyTemplateFilesToTSI4000_Checkbox);
			this.tabPage1.Controls.Add(this.ExtractUsedTemplates_CheckBox);
			this.tabPage1.Controls.Add(this.PromptOnRunningConfigChange_CheckBox);
			this.tabPage1.Controls.Add(this.PromptOnTsiReboot_CheckBox);
			this.tabPage1.Controls.Add(this.AllowRedisContinueCommand_Checkbox);
			this.tabPage1.Controls.Add(this.LoadConfigurationDirectlyfromRedisServer_Checkbox);
			this.tabPage1.Controls.Add(this.PublishLoadOnSaveOnConfigSend_Checkbox);
			this.tabPage1.Controls.Add(this.UploadOnConfigSend_CheckBox);
			this.tabPage1.Controls.Add(this.UploadOnFileSave_Checkbox);
			this.tabPage1.Controls.Add(this.UploadOnExit_Checkbox);
			this.tabPage1.Controls.Add(this.UploadOnlyOnChange_Checkbox);
			this.tabPage1.Controls.Add(this.NoTempFileDeleteOnExitCheckBox);
			this.tabPage1.Controls.Add(this.ReadTsiListFromTc2File);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(694, 494);
			this.tabPage1.TabIndex = 13;
			this.tabPage1.Text = "Remote Session";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// KeepDialogBoxesOnTop_Checkbox
			// 
			this.KeepDialogBoxesOnTop_Checkbox.AutoSize = true;
			this.KeepDialogBoxesOnTop_Checkbox.Location = new System.Drawing.Point(39, 383);
			this.KeepDialogBoxesOnTop_Checkbox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.KeepDialogBoxesOnTop_Checkbox.Name = "KeepDialogBoxesOnTop_Checkbox";
			this.KeepDialogBoxesOnTop_Checkbox.Size = new System.Drawing.Size(207, 17);
			this.KeepDialogBoxesOnTop_Checkbox.TabIndex = 56;
			this.KeepDialogBoxesOnTop_Checkbox.Text = "Keep dialog boxes and prompts on top";
			this.KeepDialogBoxesOnTop_Checkbox.UseVisualStyleBackColor = true;
			this.KeepDialogBoxesOnTop_Checkbox.Visible = false;
			// 
			// NoRedisForUnknownTSIs_Checkbox
			// 
			this.NoRedisForUnknownTSIs_Checkbox.AutoSize = true;
			this.NoRedisForUnknownTSIs_Checkbox.Location = new System.Drawing.Point(39, 360);
			this.NoRedisForUnknownTSIs_Checkbox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.NoRedisForUnknownTSIs_Checkbox.Name = "NoRedisForUnknownTSIs_Checkbox";
			this.NoRedisForUnknownTSIs_Checkbox.Size = new System.Drawing.Size(350, 17);
			this.NoRedisForUnknownTSIs_Checkbox.TabIndex = 56;
			this.NoRedisForUnknownTSIs_Checkbox.Text = "Deactivate TSI Database for .tc2 files containing TSIs not in TSIs list";
			this.NoRedisForUnknownTSIs_Checkbox.UseVisualStyleBackColor = true;
			// 
			// TSIRebootOnCurrentUpload_Checkbox
			// 
			this.TSIRebootOnCurrentUpload_Checkbox.AutoSize = true;
			this.TSIRebootOnCurrentUpload_Checkbox.Location = new System.Drawing.Point(39, 337);
			this.TSIRebootOnCurrentUpload_Checkbox.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.TSIRebootOnCurrentUpload_Checkbox.Name = "TSIRebootOnCurrentUpload_Checkbox";
			this.TSIRebootOnCurrentUpload_Checkbox.Size = new System.Drawing.Size(220, 17);
			this.TSIRebootOnCurrentUpload_Checkbox.TabIndex = 56;
			this.TSIRebootOnCurrentUpload_Checkbox.Text = "Restart system when current file changes";
			this.TSIRebootOnCurrentUpload_Checkbox.UseVisualStyleBackColor = true;
			// 
			// PrecheckTimeout_label
			// 
			this.PrecheckTimeout_label.AutoSize = true;
			this.PrecheckTimeout_label.Location = new System.Drawing.Point(323, 64);
			this.PrecheckTimeout_label.Name = "PrecheckTimeout_label";
			this.PrecheckTimeout_label.Size = new System.Drawing.Size(116, 13);
			this.PrecheckTimeout_label.TabIndex = 55;
			this.PrecheckTimeout_label.Text = "Precheck Timeout (ms)";
			// 
			// PrecheckTimeout_NumericUpDown
			// 
			this.PrecheckTimeout_NumericUpDown.Location = new System.Drawing.Point(457, 60);
			this.PrecheckTimeout_NumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.PrecheckTimeout_NumericUpDown.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.PrecheckTimeout_NumericUpDown.Name = "PrecheckTimeout_NumericUpDown";
			this.PrecheckTimeout_NumericUpDown.Size = new System.Drawing.Size(90, 20);
			this.PrecheckTimeout_NumericUpDown.TabIndex = 54;
			this.PrecheckTimeout_NumericUpDown.Value = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			// 
			// PrecheckTsiConnections_Checkbox
			// 
			this.PrecheckTsiConnections_Checkbox.AutoSize = true;
			this.PrecheckTsiConnections_Checkbox.Location = new System.Drawing.Point(304, 37);
			this.PrecheckTsiConnections_Checkbox.Name = "PrecheckTsiConnections_Checkbox";
			this.PrecheckTsiConnections_Checkbox.Size = new System.Drawing.Size(153, 17);
			this.PrecheckTsiConnections_Checkbox.TabIndex = 52;
			this.PrecheckTsiConnections_Checkbox.Text = "Precheck TSI connections";
			this.PrecheckTsiConnections_Checkbox.UseVisualStyleBackColor = true;
			this.PrecheckTsiConnections_Checkbox.CheckedChanged += new System.EventHandler(this.PromptOnTsiReboot_CheckBox_CheckedChanged);
			// 
			// CopyTemplateFilesToTSI4000_Checkbox
			// 
			this.CopyTemplateFilesToTSI4000_Checkbox.AutoSize = true;
			this.CopyTemplateFilesToTSI4000_Checkbox.Location = new System.Drawing.Point(39, 314);
			this.CopyTemplateFilesToTSI4000_Checkbox.Name = "CopyTemplateFilesToTSI4000_Checkbox";
			this.CopyTemplateFilesToTSI4000_Checkbox.Size = new System.Drawing.Size(173, 17);
			this.CopyTemplateFilesToTSI4000_Checkbox.TabIndex = 52;
			this.CopyTemplateFilesToTSI4000_Checkbox.Text = "Copy template files to TSI-4000";
			this.CopyTemplateFilesToTSI4000_Checkbox.UseVisualStyleBackColor = true;
			this.CopyTemplateFilesToTSI4000_Checkbox.CheckedChanged += new System.EventHandler(this.PromptOnTsiReboot_CheckBox_CheckedChanged);
			// 
			// ExtractUsedTemplates_CheckBox
			// 
			this.ExtractUsedTemplates_CheckBox.AutoSize = true;
			this.ExtractUsedTemplates_CheckBox.Location = new System.Drawing.Point(39, 291);
			this.ExtractUsedTemplates_CheckBox.Name = "ExtractUsedTemplates_CheckBox";
			this.ExtractUsedTemplates_CheckBox.Size = new System.Drawing.Size(223, 17);
			this.ExtractUsedTemplates_CheckBox.TabIndex = 52;
			this.ExtractUsedTemplates_CheckBox.Text = "Include used device templates in TC2 File";
			this.ExtractUsedTemplates_CheckBox.UseVisualStyleBackColor = true;
			this.ExtractUsedTemplates_CheckBox.CheckedChanged += new System.EventHandler(this.PromptOnTsiReboot_CheckBox_CheckedChanged);
			// 
			// PromptOnRunningConfigChange_CheckBox
			// 
			this.PromptOnRunningConfigChange_CheckBox.AutoSize = true;
			this.PromptOnRunningConfigChange_CheckBox.Location = new System.Drawing.Point(39, 268);
			this.PromptOnRunningConfigChange_CheckBox.Name = "PromptOnRunningConfigChange_CheckBox";
			this.PromptOnRunningConfigChange_CheckBox.Size = new System.Drawing.Size(241, 17);
			this.PromptOnRunningConfigChange_CheckBox.TabIndex = 52;
			this.PromptOnRunningConfigChange_CheckBox.Text = "Prompt before changing running configuration";
			this.PromptOnRunningConfigChange_CheckBox.UseVisualStyleBackColor = true;
			this.PromptOnRunningConfigChange_CheckBox.CheckedChanged += new System.EventHandler(this.PromptOnTsiReboot_CheckBox_CheckedChanged);
			// 
			// PromptOnTsiReboot_CheckBox
			// 
			this.PromptOnTsiReboot_CheckBox.AutoSize = true;
			this.PromptOnTsiReboot_CheckBox.Location = new System.Drawing.Point(39, 245);
			this.PromptOnTsiReboot_CheckBox.Name = "PromptOnTsiReboot_CheckBox";
			this.PromptOnTsiReboot_CheckBox.Size = new System.Drawing.Size(192, 17);
			this.PromptOnTsiReboot_CheckBox.TabIndex = 52;
			this.PromptOnTsiReboot_CheckBox.Text = "Prompt Before Rebooting TSI-4000";
			this.PromptOnTsiReboot_CheckBox.UseVisualStyleBackColor = true;
			this.PromptOnTsiReboot_CheckBox.CheckedChanged += new System.EventHandler(this.PromptOnTsiReboot_CheckBox_CheckedChanged);
			// 
			// AllowRedisContinueCommand_Checkbox
			// 
			this.AllowRedisContinueCommand_Checkbox.AutoSize = true;
			this.AllowRedisContinueCommand_Checkbox.Location = new System.Drawing.Point(39, 222);
			this.AllowRedisContinueCommand_Checkbox.Name = "AllowRedisContinueCommand_Checkbox";
			this.AllowRedisContinueCommand_Checkbox.Size = new System.Drawing.Size(219, 17);
			this.AllowRedisContinueCommand_Checkbox.TabIndex = 52;
			this.AllowRedisContinueCommand_Checkbox.Text = "Allow TSI Database \'Continue\' Command";
			this.AllowRedisContinueCommand_Checkbox.UseVisualStyleBackColor = true;
			this.AllowRedisContinueCommand_Checkbox.CheckedChanged += new System.EventHandler(this.UploadOnConfigSend_CheckBox_CheckedChanged);
			// 
			// LoadConfigurationDirectlyfromRedisServer_Checkbox
			// 
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.AutoSize = true;
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.Location = new System.Drawing.Point(39, 198);
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.Name = "LoadConfigurationDirectlyfromRedisServer_Checkbox";
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.Size = new System.Drawing.Size(281, 17);
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.TabIndex = 52;
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.Text = "Load Configuratiion Directly from TSI Database Server";
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.UseVisualStyleBackColor = true;
			this.LoadConfigurationDirectlyfromRedisServer_Checkbox.CheckedChanged += new System.EventHandler(this.UploadOnConfigSend_CheckBox_CheckedChanged);
			// 
			// PublishLoadOnSaveOnConfigSend_Checkbox
			// 
			this.PublishLoadOnSaveOnConfigSend_Checkbox.AutoSize = true;
			this.PublishLoadOnSaveOnConfigSend_Checkbox.Location = new System.Drawing.Point(39, 175);
			this.PublishLoadOnSaveOnConfigSend_Checkbox.Name = "PublishLoadOnSaveOnConfigSend_Checkbox";
			this.PublishLoadOnSaveOnConfigSend_Checkbox.Size = new System.Drawing.Size(310, 17);
			this.PublishLoadOnSaveOnConfigSend_Checkbox.TabIndex = 52;
			this.PublishLoadOnSaveOnConfigSend_Checkbox.Text = "Send TSI Database Load Comand on Config Update (Ctrl-U)";
			this.PublishLoadOnSaveOnConfigSend_Checkbox.UseVisualStyleBackColor = true;
			this.PublishLoadOnSaveOnConfigSend_Checkbox.CheckedChanged += new System.EventHandler(this.UploadOnConfigSend_CheckBox_CheckedChanged);
			// 
			// UploadOnConfigSend_CheckBox
			// 
			this.UploadOnConfigSend_CheckBox.AutoSize = true;
			this.UploadOnConfigSend_CheckBox.Location = new System.Drawing.Point(39, 152);
			this.UploadOnConfigSend_CheckBox.Name = "UploadOnConfigSend_CheckBox";
			this.UploadOnConfigSend_CheckBox.Size = new System.Drawing.Size(225, 17);
			this.UploadOnConfigSend_CheckBox.TabIndex = 52;
			this.UploadOnConfigSend_CheckBox.Text = "Upload TC2 files on Config Update (Ctrl-U)";
			this.UploadOnConfigSend_CheckBox.UseVisualStyleBackColor = true;
			this.UploadOnConfigSend_CheckBox.CheckedChanged += new System.EventHandler(this.UploadOnConfigSend_CheckBox_CheckedChanged);
			// 
			// UploadOnFileSave_Checkbox
			// 
			this.UploadOnFileSave_Checkbox.AutoSize = true;
			this.UploadOnFileSave_Checkbox.Location = new System.Drawing.Point(39, 129);
			this.UploadOnFileSave_Checkbox.Name = "UploadOnFileSave_Checkbox";
			this.UploadOnFileSave_Checkbox.Size = new System.Drawing.Size(211, 17);
			this.UploadOnFileSave_Checkbox.TabIndex = 52;
			this.UploadOnFileSave_Checkbox.Text = "Upload TC2 files On File > Save (Ctrl-S)";
			this.UploadOnFileSave_Checkbox.UseVisualStyleBackColor = true;
			// 
			// UploadOnExit_Checkbox
			// 
			this.UploadOnExit_Checkbox.AutoSize = true;
			this.UploadOnExit_Checkbox.Location = new System.Drawing.Point(39, 106);
			this.UploadOnExit_Checkbox.Name = "UploadOnExit_Checkbox";
			this.UploadOnExit_Checkbox.Size = new System.Drawing.Size(97, 17);
			this.UploadOnExit_Checkbox.TabIndex = 52;
			this.UploadOnExit_Checkbox.Text = "Upload On Exit";
			this.UploadOnExit_Checkbox.UseVisualStyleBackColor = true;
			// 
			// UploadOnlyOnChange_Checkbox
			// 
			this.UploadOnlyOnChange_Checkbox.AutoSize = true;
			this.UploadOnlyOnChange_Checkbox.Location = new System.Drawing.Point(39, 83);
			this.UploadOnlyOnChange_Checkbox.Name = "UploadOnlyOnChange_Checkbox";
			this.UploadOnlyOnChange_Checkbox.Size = new System.Drawing.Size(136, 17);
			this.UploadOnlyOnChange_Checkbox.TabIndex = 52;
			this.UploadOnlyOnChange_Checkbox.Text = "Upload only on change";
			this.UploadOnlyOnChange_Checkbox.UseVisualStyleBackColor = true;
			// 
			// NoTempFileDeleteOnExitCheckBox
			// 
			this.NoTempFileDeleteOnExitCheckBox.AutoSize = true;
			this.NoTempFileDeleteOnExitCheckBox.Location = new System.Drawing.Point(39, 60);
			this.NoTempFileDeleteOnExitCheckBox.Name = "NoTempFileDeleteOnExitCheckBox";
			this.NoTempFileDeleteOnExitCheckBox.Size = new System.Drawing.Size(188, 17);
			this.NoTempFileDeleteOnExitCheckBox.TabIndex = 52;
			this.NoTempFileDeleteOnExitCheckBox.Text = "Prevent delete of temp files on exit";
			this.NoTempFileDeleteOnExitCheckBox.UseVisualStyleBackColor = true;
			// 
			// ReadTsiListFromTc2File
			// 
			this.ReadTsiListFromTc2File.AutoSize = true;
			this.ReadTsiListFromTc2File.Location = new System.Drawing.Point(39, 37);
			this.ReadTsiListFromTc2File.Name = "ReadTsiListFromTc2File";
			this.ReadTsiListFromTc2File.Size = new System.Drawing.Size(152, 17);
			this.ReadTsiListFromTc2File.TabIndex = 53;
			this.ReadTsiListFromTc2File.Text = "Read TSI list from .TC2 file";
			this.ReadTsiListFromTc2File.UseVisualStyleBackColor = true;
			// 
			// OKButton
			// 
			this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OKButton.Location = new System.Drawing.Point(552, 536);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(73, 22);
			this.OKButton.TabIndex = 3;
			this.OKButton.Text = "&OK";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.Location = new System.Drawing.Point(631, 536);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(73, 22);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "&Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.Description = "Select location containing template files:";
			// 
			// frmConfiguration
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(716, 569);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.RemoteSessionTab);
			this.Name = "frmConfiguration";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configuration";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmConfiguration_FormClosing);
			this.Load += new System.EventHandler(this.frmConfiguration_Load);
			this.Shown += new System.EventHandler(this.frmConfiguration_Shown);
			this.RemoteSessionTab.ResumeLayout(false);
			this.generalTab.ResumeLayout(false);
			this.generalTab.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.customFontSizeSelector)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.interfaceNumber)).EndInit();
			this.startupTab.ResumeLayout(false);
			this.startupTab.PerformLayout();
			this.libraryTab.ResumeLayout(false);
			this.libraryTab.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.libraryGridView)).EndInit();
			this.TSINetTab.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.networkGridView)).EndInit();
			this.TSIDiscoveryTab.ResumeLayout(false);
			this.TSIDiscoveryTab.PerformLayout();
			this.systemInfoPanel.ResumeLayout(false);
			this.systemInfoPanel.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.importTab.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.backupTab.ResumeLayout(false);
			this.backupTab.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBoxBackupQuery.ResumeLayout(false);
			this.groupBoxBackupQuery.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.UdpIntervalUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.maxBackupSizeUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.minBackupSpaceUpDown)).EndInit();
			this.uploadTab.ResumeLayout(false);
			this.uploadTab.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.UploadDelay_numericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.UploadBurst_numericUpDown)).EndInit();
			this.diagnosticTab.ResumeLayout(false);
			this.diagnosticTab.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.liveEditLogVerbosityUpDown)).EndInit();
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.PrecheckTimeout_NumericUpDown)).EndInit();
			InitializeNewerControls();
			this.ResumeLayout(false);
		}
	}
}
