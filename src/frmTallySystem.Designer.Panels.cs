using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem
    {
        /// <summary>
        /// Creates the editor panels and small controls of the main form: the device (port)
        /// configuration panel with its inputs, the MultiViewer IP panel that takes its place for
        /// MultiViewer devices, the status strip, the title and table-control bars with the more
        /// columns, search and function-key (F5 to F10) controls, and wires their handlers.
        /// Called by InitializeComponent after InitializeMenus (contMenuFuncKeys must exist) and
        /// before InitializeMainLayout, which places portConfigurationPanel, MVPConfigurationPanel,
        /// statusStrip, titlePanel and tableControlPanel. The bars inside tableControlPanel
        /// (flowLayoutPanel1/2, moreColumnsPanel, searchPanel, functionKeyPanel) are placed here.
        /// The initial state matches what the code expects before a device row is selected:
        /// the device inputs are disabled (UpdateDeviceConfigurationPanel enables the ones the
        /// device's port template uses), the port panel is shown and the MVP panel hidden.
        /// </summary>
        private void InitializeEditorPanels()
        {
            // Serial settings offered by the port panel; the values are the ones PortDevice
            // accepts (commBaudRate, commDataBits, commStopBits, commParity). COM1 to COM12 are
            // the TSI serial ports (port numbers 0 to 11).
            object[] comPorts = new object[] { "COM1", "COM2", "COM3", "COM4", "COM5", "COM6", "COM7", "COM8", "COM9", "COM10", "COM11", "COM12" };
            object[] baudRates = new object[] { "9600", "19200", "38400", "57600", "76800", "115200" };
            object[] dataBits = new object[] { "5", "6", "7", "8" };
            object[] stopBits = new object[] { "1", "1.5", "2" };
            object[] parities = new object[] { "Even", "Odd", "None" };

            System.Drawing.Color panelBackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            System.Drawing.Color barBackColor = System.Drawing.Color.FromArgb(47, 50, 55);
            System.Drawing.Color buttonBackColor = System.Drawing.Color.FromArgb(67, 74, 86);
            System.Drawing.Color statusBackColor = System.Drawing.Color.FromArgb(55, 55, 70);

            // The three group boxes flow side by side, or wrap below each other when the panel is
            // narrow, so the panel stays usable whichever way the ports split container is laid out.
            FlowLayoutPanel portConfigurationFlowPanel = new FlowLayoutPanel();

            this.portConfigurationPanel = new System.Windows.Forms.Panel();
            this.deviceConfigLabel = new Glass.GlassButton();
            this.TCPIPGroupBox = new System.Windows.Forms.GroupBox();
            this.deviceAddrLabel = new System.Windows.Forms.Label();
            this.portDeviceAddress = new System.Windows.Forms.TextBox();
            this.ipAddrLabel1 = new System.Windows.Forms.Label();
            this.portIP1 = new System.Windows.Forms.TextBox();
            this.overridePort1Box = new System.Windows.Forms.CheckBox();
            this.portPortNum1 = new System.Windows.Forms.TextBox();
            this.ipAddrLabel2 = new System.Windows.Forms.Label();
            this.portIP2 = new System.Windows.Forms.TextBox();
            this.overridePort2Box = new System.Windows.Forms.CheckBox();
            this.portPortNum2 = new System.Windows.Forms.TextBox();
            this.UserName_Label = new System.Windows.Forms.Label();
            this.UserName_textBox = new System.Windows.Forms.TextBox();
            this.Password_Label = new System.Windows.Forms.Label();
            this.Password_textBox = new System.Windows.Forms.TextBox();
            this.DeviceUrl_label = new System.Windows.Forms.Label();
            this.DeviceUrl_textbox = new System.Windows.Forms.TextBox();
            this.CommGroupBox = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.portPrimaryCOM = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.portSecondaryCOM = new System.Windows.Forms.ComboBox();
            this.overrideCommBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.portBaud = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.portDataBits = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.portStopBits = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.portParity = new System.Windows.Forms.ComboBox();
            this.RDOptionsGroupBox = new System.Windows.Forms.GroupBox();
            this.shortNameSourceCheckBox = new System.Windows.Forms.CheckBox();
            this.longNameSourceCheckBox = new System.Windows.Forms.CheckBox();
            this.reentryCheckBox = new System.Windows.Forms.CheckBox();
            this.routerCfgImportCheckbox = new System.Windows.Forms.CheckBox();
            this.routerCreateAllInputsCheckBox = new System.Windows.Forms.CheckBox();
            this.routerCreateAllOutputsCheckBox = new System.Windows.Forms.CheckBox();
            this.routerNonVolatileXptCheckBox = new System.Windows.Forms.CheckBox();
            this.RouterInputSizeLabel = new System.Windows.Forms.Label();
            this.RouterInputSize_UpDownNumeric = new System.Windows.Forms.NumericUpDown();
            this.RouterOutputSizeLabel = new System.Windows.Forms.Label();
            this.RouterOutputSize_UpDownNumeric = new System.Windows.Forms.NumericUpDown();
            this.MVPConfigurationPanel = new System.Windows.Forms.Panel();
            this.MVPGroupBox = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.mvpIPEditBox = new System.Windows.Forms.TextBox();
            this.mvpIPAddButton = new System.Windows.Forms.Button();
            this.mvpIPListBox = new System.Windows.Forms.ListBox();
            this.mvpIPRemoveButton = new System.Windows.Forms.Button();
            this.mvpIPIncrementButton = new System.Windows.Forms.Button();
            this.mvpIPPasteButton = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.TSIBackupStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.TSIBackupComsLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.backupProgressLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.SSHStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.InstallProgressStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.rightAlignHelper = new System.Windows.Forms.ToolStripStatusLabel();
            this.RxDataComsLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.TxDataComsLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.HBDataComsLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.titlePanel = new System.Windows.Forms.Panel();
            this.tableControlPanel = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.moreColumnsPanel = new System.Windows.Forms.Panel();
            this.moreColumnsButton = new Glass.GlassButton();
            this.searchPanel = new System.Windows.Forms.Panel();
            this.searchBox = new System.Windows.Forms.TextBox();
            this.clearSearchButton = new Glass.GlassButton();
            this.searchButtonEx = new Glass.GlassButton();
            this.searchButton = new System.Windows.Forms.Button();
            this.functionKeyPanel = new System.Windows.Forms.Panel();
            this.acceleratorIconButton = new Glass.GlassButton();
            this.F5Button = new Glass.GlassButton();
            this.F6Button = new Glass.GlassButton();
            this.F7Button = new Glass.GlassButton();
            this.F8Button = new Glass.GlassButton();
            this.F9Button = new Glass.GlassButton();
            this.F10Button = new Glass.GlassButton();
            this.tableHelpButton = new Glass.GlassButton();

            this.portConfigurationPanel.SuspendLayout();
            portConfigurationFlowPanel.SuspendLayout();
            this.TCPIPGroupBox.SuspendLayout();
            this.CommGroupBox.SuspendLayout();
            this.RDOptionsGroupBox.SuspendLayout();
            ((ISupportInitialize)this.RouterInputSize_UpDownNumeric).BeginInit();
            ((ISupportInitialize)this.RouterOutputSize_UpDownNumeric).BeginInit();
            this.MVPConfigurationPanel.SuspendLayout();
            this.MVPGroupBox.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.tableControlPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.moreColumnsPanel.SuspendLayout();
            this.searchPanel.SuspendLayout();
            this.functionKeyPanel.SuspendLayout();

            //
            // portConfigurationPanel: device settings of the selected port device row. The
            // inputs start disabled with the group box colour, as UpdateDeviceConfigurationPanel
            // leaves them when no device is bound.
            //
            this.portConfigurationPanel.Name = "portConfigurationPanel";
            this.portConfigurationPanel.BackColor = panelBackColor;
            this.portConfigurationPanel.Dock = DockStyle.Fill;
            this.portConfigurationPanel.Size = new System.Drawing.Size(940, 235);
            this.portConfigurationPanel.TabIndex = 0;
            this.portConfigurationPanel.Controls.Add(portConfigurationFlowPanel);
            this.portConfigurationPanel.Controls.Add(this.deviceConfigLabel);
            //
            // deviceConfigLabel: caption bar of the panel.
            //
            this.deviceConfigLabel.Name = "deviceConfigLabel";
            this.deviceConfigLabel.Dock = DockStyle.Top;
            this.deviceConfigLabel.Size = new System.Drawing.Size(940, 24);
            this.deviceConfigLabel.BackColor = barBackColor;
            this.deviceConfigLabel.ForeColor = System.Drawing.Color.White;
            this.deviceConfigLabel.Text = "Device Configuration";
            this.deviceConfigLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.deviceConfigLabel.ShowInnerBorder = false;
            this.deviceConfigLabel.TabStop = false;
            //
            // portConfigurationFlowPanel
            //
            portConfigurationFlowPanel.Name = "portConfigurationFlowPanel";
            portConfigurationFlowPanel.Dock = DockStyle.Fill;
            portConfigurationFlowPanel.AutoScroll = true;
            portConfigurationFlowPanel.Padding = new Padding(3);
            portConfigurationFlowPanel.BackColor = panelBackColor;
            portConfigurationFlowPanel.TabIndex = 1;
            portConfigurationFlowPanel.Controls.Add(this.TCPIPGroupBox);
            portConfigurationFlowPanel.Controls.Add(this.CommGroupBox);
            portConfigurationFlowPanel.Controls.Add(this.RDOptionsGroupBox);
            //
            // TCPIPGroupBox: device address, primary and secondary network addresses with their
            // port overrides, and the credentials / URL of devices that log in.
            //
            this.TCPIPGroupBox.Name = "TCPIPGroupBox";
            this.TCPIPGroupBox.Text = "Network";
            this.TCPIPGroupBox.BackColor = panelBackColor;
            this.TCPIPGroupBox.ForeColor = System.Drawing.Color.White;
            this.TCPIPGroupBox.Size = new System.Drawing.Size(300, 185);
            this.TCPIPGroupBox.TabIndex = 0;
            InitPanelLabel(this.deviceAddrLabel, "deviceAddrLabel", "Device Address:", 8, 23);
            InitPanelTextBox(this.portDeviceAddress, "portDeviceAddress", 95, 20, 150, 0);
            InitPanelLabel(this.ipAddrLabel1, "ipAddrLabel1", "Primary IP:", 8, 49);
            InitPanelTextBox(this.portIP1, "portIP1", 95, 46, 105, 1);
            InitPanelCheckBox(this.overridePort1Box, "overridePort1Box", "Port", 204, 47, 46, 2);
            InitPanelTextBox(this.portPortNum1, "portPortNum1", 250, 46, 42, 3);
            InitPanelLabel(this.ipAddrLabel2, "ipAddrLabel2", "Secondary IP:", 8, 75);
            InitPanelTextBox(this.portIP2, "portIP2", 95, 72, 105, 4);
            InitPanelCheckBox(this.overridePort2Box, "overridePort2Box", "Port", 204, 73, 46, 5);
            InitPanelTextBox(this.portPortNum2, "portPortNum2", 250, 72, 42, 6);
            InitPanelLabel(this.UserName_Label, "UserName_Label", "User Name:", 8, 101);
            InitPanelTextBox(this.UserName_textBox, "UserName_textBox", 95, 98, 197, 7);
            InitPanelLabel(this.Password_Label, "Password_Label", "Password:", 8, 127);
            InitPanelTextBox(this.Password_textBox, "Password_textBox", 95, 124, 197, 8);
            this.Password_textBox.UseSystemPasswordChar = true;
            InitPanelLabel(this.DeviceUrl_label, "DeviceUrl_label", "Device URL:", 8, 153);
            InitPanelTextBox(this.DeviceUrl_textbox, "DeviceUrl_textbox", 95, 150, 197, 9);
            this.portIP1.Text = "0.0.0.0";
            this.portIP2.Text = "0.0.0.0";
            this.TCPIPGroupBox.Controls.AddRange(new Control[] {
                this.deviceAddrLabel, this.portDeviceAddress,
                this.ipAddrLabel1, this.portIP1, this.overridePort1Box, this.portPortNum1,
                this.ipAddrLabel2, this.portIP2, this.overridePort2Box, this.portPortNum2,
                this.UserName_Label, this.UserName_textBox,
                this.Password_Label, this.Password_textBox,
                this.DeviceUrl_label, this.DeviceUrl_textbox});
            //
            // CommGroupBox: serial ports and serial settings. The settings are editable only
            // while overrideCommBox is checked (overrideCommBox_CheckedChanged).
            //
            this.CommGroupBox.Name = "CommGroupBox";
            this.CommGroupBox.Text = "Serial (COM)";
            this.CommGroupBox.BackColor = panelBackColor;
            this.CommGroupBox.ForeColor = System.Drawing.Color.White;
            this.CommGroupBox.Size = new System.Drawing.Size(290, 185);
            this.CommGroupBox.TabIndex = 1;
            InitPanelLabel(this.label4, "label4", "Primary:", 8, 23);
            InitPanelComboBox(this.portPrimaryCOM, "portPrimaryCOM", comPorts, 88, 20, 0);
            InitPanelLabel(this.label5, "label5", "Secondary:", 153, 23);
            InitPanelComboBox(this.portSecondaryCOM, "portSecondaryCOM", comPorts, 222, 20, 1);
            InitPanelCheckBox(this.overrideCommBox, "overrideCommBox", "Override Default Comm Settings", 8, 50, 270, 2);
            InitPanelLabel(this.label1, "label1", "Baud Rate:", 8, 81);
            InitPanelComboBox(this.portBaud, "portBaud", baudRates, 88, 78, 3);
            InitPanelLabel(this.label7, "label7", "Data Bits:", 153, 81);
            InitPanelComboBox(this.portDataBits, "portDataBits", dataBits, 222, 78, 4);
            InitPanelLabel(this.label12, "label12", "Stop Bits:", 8, 109);
            InitPanelComboBox(this.portStopBits, "portStopBits", stopBits, 88, 106, 5);
            InitPanelLabel(this.label14, "label14", "Parity:", 153, 109);
            InitPanelComboBox(this.portParity, "portParity", parities, 222, 106, 6);
            this.CommGroupBox.Controls.AddRange(new Control[] {
                this.label4, this.portPrimaryCOM, this.label5, this.portSecondaryCOM,
                this.overrideCommBox,
                this.label1, this.portBaud, this.label7, this.portDataBits,
                this.label12, this.portStopBits, this.label14, this.portParity});
            //
            // RDOptionsGroupBox: resource device (switcher / router / UMD) options.
            //
            this.RDOptionsGroupBox.Name = "RDOptionsGroupBox";
            this.RDOptionsGroupBox.Text = "Device Options";
            this.RDOptionsGroupBox.BackColor = panelBackColor;
            this.RDOptionsGroupBox.ForeColor = System.Drawing.Color.White;
            this.RDOptionsGroupBox.Size = new System.Drawing.Size(315, 185);
            this.RDOptionsGroupBox.TabIndex = 2;
            InitPanelCheckBox(this.shortNameSourceCheckBox, "shortNameSourceCheckBox", "Short Name Source", 8, 20, 150, 0);
            InitPanelCheckBox(this.longNameSourceCheckBox, "longNameSourceCheckBox", "Long Name Source", 8, 44, 150, 1);
            InitPanelCheckBox(this.reentryCheckBox, "reentryCheckBox", "Default Re-Entries", 8, 68, 150, 2);
            InitPanelCheckBox(this.routerCfgImportCheckbox, "routerCfgImportCheckbox", "Configuration Source", 8, 92, 150, 3);
            InitPanelCheckBox(this.routerCreateAllInputsCheckBox, "routerCreateAllInputsCheckBox", "Create All Inputs", 160, 20, 150, 4);
            InitPanelCheckBox(this.routerCreateAllOutputsCheckBox, "routerCreateAllOutputsCheckBox", "Create All Outputs", 160, 44, 150, 5);
            InitPanelCheckBox(this.routerNonVolatileXptCheckBox, "routerNonVolatileXptCheckBox", "Non-Volatile Xpt", 160, 68, 150, 6);
            // Router sizes: the TSI protocol sends sizes of 4096 or more as 2048, so the inputs
            // stop at 4095. PortDevice defaults both to 2048.
            InitPanelLabel(this.RouterInputSizeLabel, "RouterInputSizeLabel", "Router Input Size:", 8, 127);
            this.RouterInputSize_UpDownNumeric.Name = "RouterInputSize_UpDownNumeric";
            this.RouterInputSize_UpDownNumeric.Location = new System.Drawing.Point(130, 124);
            this.RouterInputSize_UpDownNumeric.Size = new System.Drawing.Size(65, 20);
            this.RouterInputSize_UpDownNumeric.Minimum = 1;
            this.RouterInputSize_UpDownNumeric.Maximum = 4095;
            this.RouterInputSize_UpDownNumeric.Value = 2048;
            this.RouterInputSize_UpDownNumeric.Enabled = false;
            this.RouterInputSize_UpDownNumeric.BackColor = panelBackColor;
            this.RouterInputSize_UpDownNumeric.TabIndex = 7;
            InitPanelLabel(this.RouterOutputSizeLabel, "RouterOutputSizeLabel", "Router Output Size:", 8, 153);
            this.RouterOutputSize_UpDownNumeric.Name = "RouterOutputSize_UpDownNumeric";
            this.RouterOutputSize_UpDownNumeric.Location = new System.Drawing.Point(130, 150);
            this.RouterOutputSize_UpDownNumeric.Size = new System.Drawing.Size(65, 20);
            this.RouterOutputSize_UpDownNumeric.Minimum = 1;
            this.RouterOutputSize_UpDownNumeric.Maximum = 4095;
            this.RouterOutputSize_UpDownNumeric.Value = 2048;
            this.RouterOutputSize_UpDownNumeric.Enabled = false;
            this.RouterOutputSize_UpDownNumeric.BackColor = panelBackColor;
            this.RouterOutputSize_UpDownNumeric.TabIndex = 8;
            this.RDOptionsGroupBox.Controls.AddRange(new Control[] {
                this.shortNameSourceCheckBox, this.longNameSourceCheckBox, this.reentryCheckBox, this.routerCfgImportCheckbox,
                this.routerCreateAllInputsCheckBox, this.routerCreateAllOutputsCheckBox, this.routerNonVolatileXptCheckBox,
                this.RouterInputSizeLabel, this.RouterInputSize_UpDownNumeric,
                this.RouterOutputSizeLabel, this.RouterOutputSize_UpDownNumeric});

            //
            // MVPConfigurationPanel: shown instead of portConfigurationPanel for MultiViewer
            // devices (UMD devices whose LegacyDeviceIndex is TALLY_MAP_INPUTS_TAB). It is a
            // sibling of portConfigurationPanel, not a child: the code hides one and shows the
            // other, and Form1_Load moves it to portConfigurationPanel.Top. Hidden at start.
            //
            this.MVPConfigurationPanel.Name = "MVPConfigurationPanel";
            this.MVPConfigurationPanel.BackColor = panelBackColor;
            this.MVPConfigurationPanel.Dock = DockStyle.Fill;
            this.MVPConfigurationPanel.AutoScroll = true;
            this.MVPConfigurationPanel.Size = new System.Drawing.Size(940, 235);
            this.MVPConfigurationPanel.TabIndex = 1;
            this.MVPConfigurationPanel.Visible = false;
            this.MVPConfigurationPanel.Controls.Add(this.MVPGroupBox);
            //
            // MVPGroupBox: the device's list of MultiViewer IP addresses (MVPIPAddressList).
            //
            this.MVPGroupBox.Name = "MVPGroupBox";
            this.MVPGroupBox.Text = "MultiViewer IP Addresses";
            this.MVPGroupBox.BackColor = panelBackColor;
            this.MVPGroupBox.ForeColor = System.Drawing.Color.White;
            this.MVPGroupBox.Location = new System.Drawing.Point(6, 6);
            this.MVPGroupBox.Size = new System.Drawing.Size(360, 205);
            this.MVPGroupBox.TabIndex = 0;
            InitPanelLabel(this.label8, "label8", "IP Address:", 10, 23);
            this.mvpIPEditBox.Name = "mvpIPEditBox";
            this.mvpIPEditBox.Location = new System.Drawing.Point(85, 20);
            this.mvpIPEditBox.Size = new System.Drawing.Size(150, 20);
            this.mvpIPEditBox.TabIndex = 0;
            InitPanelButton(this.mvpIPAddButton, "mvpIPAddButton", "Add", 245, 18, 1);
            this.mvpIPListBox.Name = "mvpIPListBox";
            this.mvpIPListBox.Location = new System.Drawing.Point(10, 50);
            this.mvpIPListBox.Size = new System.Drawing.Size(225, 145);
            this.mvpIPListBox.IntegralHeight = false;
            this.mvpIPListBox.TabIndex = 2;
            InitPanelButton(this.mvpIPRemoveButton, "mvpIPRemoveButton", "Remove", 245, 50, 3);
            InitPanelButton(this.mvpIPIncrementButton, "mvpIPIncrementButton", "Increment", 245, 80, 4);
            InitPanelButton(this.mvpIPPasteButton, "mvpIPPasteButton", "Paste", 245, 110, 5);
            this.MVPGroupBox.Controls.AddRange(new Control[] {
                this.label8, this.mvpIPEditBox, this.mvpIPAddButton,
                this.mvpIPListBox, this.mvpIPRemoveButton, this.mvpIPIncrementButton, this.mvpIPPasteButton});
            //
            // statusStrip: connection state on the left (statusLabel), the TSI backup state,
            // the configuration backup failures and the SSH state; rightAlignHelper springs to
            // push the Rx / Tx / heartbeat counters to the right end. The counters are hidden
            // until DataComsStatusVisible(true).
            //
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.BackColor = statusBackColor;
            this.statusStrip.ForeColor = System.Drawing.Color.White;
            this.statusStrip.Dock = DockStyle.Bottom;
            this.statusStrip.Size = new System.Drawing.Size(1280, 24);
            this.statusStrip.ShowItemToolTips = true;
            this.statusStrip.TabIndex = 0;
            this.statusStrip.Items.AddRange(new ToolStripItem[] {
                this.statusLabel,
                this.TSIBackupStatusLabel,
                this.TSIBackupComsLabel,
                this.backupProgressLabel,
                this.SSHStatusLabel,
                this.InstallProgressStatusLabel,
                this.rightAlignHelper,
                this.RxDataComsLabel,
                this.TxDataComsLabel,
                this.HBDataComsLabel});
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.BackColor = statusBackColor;
            this.statusLabel.ForeColor = System.Drawing.Color.White;
            this.statusLabel.ImageAlign = ContentAlignment.MiddleLeft;
            this.statusLabel.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.statusLabel.Text = "No connection to TSI System(s)";
            // TSIBackupStatusLabel and backupProgressLabel are clickable (they open the backup
            // validation / backup log windows); their mouse handlers restore this back colour.
            this.TSIBackupStatusLabel.Name = "TSIBackupStatusLabel";
            this.TSIBackupStatusLabel.BackColor = statusBackColor;
            this.TSIBackupStatusLabel.ForeColor = System.Drawing.Color.White;
            this.TSIBackupStatusLabel.BorderStyle = Border3DStyle.SunkenOuter;
            this.TSIBackupStatusLabel.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.TSIBackupStatusLabel.Text = "";
            this.TSIBackupStatusLabel.ToolTipText = "TSI backup validation";
            this.TSIBackupComsLabel.Name = "TSIBackupComsLabel";
            this.TSIBackupComsLabel.BackColor = statusBackColor;
            this.TSIBackupComsLabel.ForeColor = System.Drawing.Color.White;
            this.TSIBackupComsLabel.Text = "";
            this.backupProgressLabel.Name = "backupProgressLabel";
            this.backupProgressLabel.BackColor = statusBackColor;
            this.backupProgressLabel.ForeColor = System.Drawing.Color.White;
            this.backupProgressLabel.BorderStyle = Border3DStyle.SunkenOuter;
            this.backupProgressLabel.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.backupProgressLabel.Text = "";
            this.backupProgressLabel.ToolTipText = "Configuration backup log";
            this.SSHStatusLabel.Name = "SSHStatusLabel";
            this.SSHStatusLabel.BackColor = statusBackColor;
            this.SSHStatusLabel.ForeColor = System.Drawing.Color.White;
            this.SSHStatusLabel.BorderStyle = Border3DStyle.SunkenOuter;
            this.SSHStatusLabel.Text = "...";
            this.InstallProgressStatusLabel.Name = "InstallProgressStatusLabel";
            this.InstallProgressStatusLabel.BackColor = statusBackColor;
            this.InstallProgressStatusLabel.ForeColor = System.Drawing.Color.White;
            this.InstallProgressStatusLabel.Text = "";
            this.rightAlignHelper.Name = "rightAlignHelper";
            this.rightAlignHelper.BackColor = statusBackColor;
            this.rightAlignHelper.Spring = true;
            this.rightAlignHelper.Text = "";
            this.RxDataComsLabel.Name = "RxDataComsLabel";
            this.RxDataComsLabel.BackColor = statusBackColor;
            this.RxDataComsLabel.ForeColor = System.Drawing.Color.White;
            this.RxDataComsLabel.Text = "Rx: 00000";
            this.RxDataComsLabel.Visible = false;
            this.TxDataComsLabel.Name = "TxDataComsLabel";
            this.TxDataComsLabel.BackColor = statusBackColor;
            this.TxDataComsLabel.ForeColor = System.Drawing.Color.White;
            this.TxDataComsLabel.Text = "Tx: 00000";
            this.TxDataComsLabel.Visible = false;
            this.HBDataComsLabel.Name = "HBDataComsLabel";
            this.HBDataComsLabel.BackColor = statusBackColor;
            this.HBDataComsLabel.ForeColor = System.Drawing.Color.White;
            this.HBDataComsLabel.Text = "HB: 00000";
            this.HBDataComsLabel.Visible = false;

            //
            // titlePanel: the table title bar above tableControlPanel; titlePanel_Paint draws
            // TitleText. ShowTitlePanels / HideTitlePanels and frmTallySystem_Resize set its
            // visibility and width.
            //
            this.titlePanel.Name = "titlePanel";
            this.titlePanel.BackColor = panelBackColor;
            this.titlePanel.Size = new System.Drawing.Size(1000, 40);
            this.titlePanel.TabIndex = 0;
            //
            // tableControlPanel: the bar between the title and the tables, with the more columns
            // button, the text search and the function-key buttons on the left and the table help
            // button on the right. resourceTableTab is placed at its Bottom.
            //
            this.tableControlPanel.Name = "tableControlPanel";
            this.tableControlPanel.BackColor = barBackColor;
            this.tableControlPanel.Size = new System.Drawing.Size(1000, 34);
            this.tableControlPanel.TabIndex = 1;
            this.tableControlPanel.Controls.Add(this.flowLayoutPanel1);
            this.tableControlPanel.Controls.Add(this.flowLayoutPanel2);
            //
            // flowLayoutPanel1: left part of the bar.
            //
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.BackColor = barBackColor;
            this.flowLayoutPanel1.Dock = DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = FlowDirection.LeftToRight;
            this.flowLayoutPanel1.WrapContents = false;
            this.flowLayoutPanel1.Padding = new Padding(0, 2, 0, 0);
            this.flowLayoutPanel1.TabIndex = 0;
            this.flowLayoutPanel1.Controls.Add(this.moreColumnsPanel);
            this.flowLayoutPanel1.Controls.Add(this.searchPanel);
            this.flowLayoutPanel1.Controls.Add(this.functionKeyPanel);
            //
            // flowLayoutPanel2: right part of the bar.
            //
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.BackColor = barBackColor;
            this.flowLayoutPanel2.Dock = DockStyle.Right;
            this.flowLayoutPanel2.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel2.WrapContents = false;
            this.flowLayoutPanel2.Padding = new Padding(0, 2, 0, 0);
            this.flowLayoutPanel2.Size = new System.Drawing.Size(40, 34);
            this.flowLayoutPanel2.TabIndex = 1;
            this.flowLayoutPanel2.Controls.Add(this.tableHelpButton);
            //
            // moreColumnsPanel / moreColumnsButton: pages through the column pages of the
            // current grid. Disabled with "(0/0)" until ShowGridViewPageStatus reports pages.
            //
            this.moreColumnsPanel.Name = "moreColumnsPanel";
            this.moreColumnsPanel.BackColor = barBackColor;
            this.moreColumnsPanel.Size = new System.Drawing.Size(180, 28);
            this.moreColumnsPanel.TabIndex = 0;
            this.moreColumnsPanel.Controls.Add(this.moreColumnsButton);
            this.moreColumnsButton.Name = "moreColumnsButton";
            this.moreColumnsButton.BackColor = buttonBackColor;
            this.moreColumnsButton.ForeColor = System.Drawing.Color.White;
            this.moreColumnsButton.Location = new System.Drawing.Point(2, 1);
            this.moreColumnsButton.Size = new System.Drawing.Size(175, 26);
            this.moreColumnsButton.Text = "  More Columns (0/0) >";
            this.moreColumnsButton.Enabled = false;
            this.moreColumnsButton.TabIndex = 0;
            //
            // searchPanel: text search in the current grid. clearSearchButton shows only while
            // the box holds text (searchBox_TextChanged).
            //
            this.searchPanel.Name = "searchPanel";
            this.searchPanel.BackColor = barBackColor;
            this.searchPanel.Size = new System.Drawing.Size(245, 28);
            this.searchPanel.TabIndex = 1;
            this.searchPanel.Controls.Add(this.searchBox);
            this.searchPanel.Controls.Add(this.clearSearchButton);
            this.searchPanel.Controls.Add(this.searchButtonEx);
            this.searchPanel.Controls.Add(this.searchButton);
            this.searchBox.Name = "searchBox";
            this.searchBox.Location = new System.Drawing.Point(4, 4);
            this.searchBox.Size = new System.Drawing.Size(180, 20);
            this.searchBox.TabIndex = 0;
            this.clearSearchButton.Name = "clearSearchButton";
            this.clearSearchButton.BackColor = buttonBackColor;
            this.clearSearchButton.Image = Properties.Resources.delete_16x16;
            this.clearSearchButton.Location = new System.Drawing.Point(188, 2);
            this.clearSearchButton.Size = new System.Drawing.Size(24, 24);
            this.clearSearchButton.TabIndex = 1;
            this.clearSearchButton.Visible = false;
            this.searchButtonEx.Name = "searchButtonEx";
            this.searchButtonEx.BackColor = buttonBackColor;
            this.searchButtonEx.Image = Properties.Resources.search_blue;
            this.searchButtonEx.Location = new System.Drawing.Point(216, 2);
            this.searchButtonEx.Size = new System.Drawing.Size(24, 24);
            this.searchButtonEx.TabIndex = 2;
            // searchButton is the older search button (the 001 copy's field); searchButtonEx
            // replaced it in the bar, so it is kept hidden. Both run the same search.
            this.searchButton.Name = "searchButton";
            this.searchButton.Location = new System.Drawing.Point(216, 2);
            this.searchButton.Size = new System.Drawing.Size(24, 24);
            this.searchButton.Text = "Search";
            this.searchButton.TabIndex = 3;
            this.searchButton.Visible = false;
            //
            // functionKeyPanel: F5 to F10 jump to the editor assigned to that key. The buttons
            // are found by Name (FindFuncKeyButton / FindFuncKey), and contMenuFuncKeys assigns
            // or unassigns the current editor. InitFuncKeyAssignment gives them the unassigned
            // look (DisableFunctionKeyButtons) that is also set here.
            //
            this.functionKeyPanel.Name = "functionKeyPanel";
            this.functionKeyPanel.BackColor = barBackColor;
            this.functionKeyPanel.Size = new System.Drawing.Size(340, 28);
            this.functionKeyPanel.TabIndex = 2;
            this.acceleratorIconButton.Name = "acceleratorIconButton";
            this.acceleratorIconButton.BackColor = barBackColor;
            this.acceleratorIconButton.Image = Properties.Resources.keyboard_plus;
            this.acceleratorIconButton.Location = new System.Drawing.Point(2, 1);
            this.acceleratorIconButton.Size = new System.Drawing.Size(26, 26);
            this.acceleratorIconButton.ShowInnerBorder = false;
            this.acceleratorIconButton.TabStop = false;
            this.functionKeyPanel.Controls.Add(this.acceleratorIconButton);
            Glass.GlassButton[] functionKeyButtons = new Glass.GlassButton[] { this.F5Button, this.F6Button, this.F7Button, this.F8Button, this.F9Button, this.F10Button };
            for (int i = 0; i < functionKeyButtons.Length; i++)
            {
                Glass.GlassButton functionKeyButton = functionKeyButtons[i];
                functionKeyButton.Name = "F" + (i + 5) + "Button";
                functionKeyButton.Text = "F" + (i + 5);
                functionKeyButton.BackColor = System.Drawing.Color.DarkGray;
                functionKeyButton.ForeColor = System.Drawing.Color.Silver;
                functionKeyButton.InnerBorderColor = System.Drawing.Color.White;
                functionKeyButton.Location = new System.Drawing.Point(32 + i * 51, 1);
                functionKeyButton.Size = new System.Drawing.Size(48, 26);
                functionKeyButton.ContextMenuStrip = this.contMenuFuncKeys;
                functionKeyButton.TabIndex = i;
                functionKeyButton.Click += new EventHandler(this.FunctionButton_Click);
                functionKeyButton.MouseEnter += new EventHandler(this.FunctionKeyButton_MouseEnter);
                this.functionKeyPanel.Controls.Add(functionKeyButton);
            }
            //
            // tableHelpButton: opens the help topic of the table shown.
            //
            this.tableHelpButton.Name = "tableHelpButton";
            this.tableHelpButton.BackColor = buttonBackColor;
            this.tableHelpButton.Image = Properties.Resources.help;
            this.tableHelpButton.Size = new System.Drawing.Size(26, 26);
            this.tableHelpButton.TabIndex = 0;

            //
            // Event wiring. Each handler below is a frmTallySystem partial method named after its
            // control; the DeviceUrl_textBox_* handlers serve DeviceUrl_textbox, and the router
            // size handlers (routerInputSizeValueChanged / routerOutputSizeValueChanged) serve the
            // two up-down inputs.
            //
            this.portDeviceAddress.KeyPress += new KeyPressEventHandler(this.portDeviceAddress_KeyPress);
            this.portDeviceAddress.TextChanged += new EventHandler(this.portDeviceAddress_TextChanged);
            this.portDeviceAddress.Validating += new CancelEventHandler(this.portDeviceAddress_Validating);
            this.portIP1.KeyPress += new KeyPressEventHandler(this.portIP1_KeyPress);
            this.portIP1.TextChanged += new EventHandler(this.portIP1_TextChanged);
            this.portIP1.Validating += new CancelEventHandler(this.portIP1_Validating);
            this.overridePort1Box.CheckedChanged += new EventHandler(this.overridePort1Box_CheckedChanged);
            this.overridePort1Box.MouseClick += new MouseEventHandler(this.overridePort1Box_MouseClick);
            this.portPortNum1.KeyPress += new KeyPressEventHandler(this.portPortNum1_KeyPress);
            this.portPortNum1.TextChanged += new EventHandler(this.portPortNum1_TextChanged);
            this.portIP2.KeyPress += new KeyPressEventHandler(this.portIP2_KeyPress);
            this.portIP2.TextChanged += new EventHandler(this.portIP2_TextChanged);
            this.portIP2.Validating += new CancelEventHandler(this.portIP2_Validating);
            this.overridePort2Box.CheckedChanged += new EventHandler(this.overridePort2Box_CheckedChanged);
            this.overridePort2Box.MouseClick += new MouseEventHandler(this.overridePort2Box_MouseClick);
            this.portPortNum2.KeyPress += new KeyPressEventHandler(this.portPortNum2_KeyPress);
            this.portPortNum2.TextChanged += new EventHandler(this.portPortNum2_TextChanged);
            this.UserName_textBox.KeyPress += new KeyPressEventHandler(this.UserName_textBox_KeyPress);
            this.UserName_textBox.TextChanged += new EventHandler(this.UserName_textBox_TextChanged);
            this.UserName_textBox.Validating += new CancelEventHandler(this.UserName_textBox_Validating);
            this.Password_textBox.KeyPress += new KeyPressEventHandler(this.Password_textBox_KeyPress);
            this.Password_textBox.TextChanged += new EventHandler(this.Password_textBox_TextChanged);
            this.Password_textBox.Validating += new CancelEventHandler(this.Password_textBox_Validating);
            this.DeviceUrl_textbox.KeyPress += new KeyPressEventHandler(this.DeviceUrl_textBox_KeyPress);
            this.DeviceUrl_textbox.TextChanged += new EventHandler(this.DeviceUrl_textBox_TextChanged);
            this.DeviceUrl_textbox.Validating += new CancelEventHandler(this.DeviceUrl_textBox_Validating);
            this.portPrimaryCOM.KeyDown += new KeyEventHandler(this.portPrimaryCOM_KeyDown);
            this.portPrimaryCOM.SelectionChangeCommitted += new EventHandler(this.portPrimaryCOM_SelectionChangeCommitted);
            this.portPrimaryCOM.Validating += new CancelEventHandler(this.portPrimaryCOM_Validating);
            this.portSecondaryCOM.KeyDown += new KeyEventHandler(this.portSecondaryCOM_KeyDown);
            this.portSecondaryCOM.SelectionChangeCommitted += new EventHandler(this.portSecondaryCOM_SelectionChangeCommitted);
            this.portSecondaryCOM.Validating += new CancelEventHandler(this.portSecondaryCOM_Validating);
            this.overrideCommBox.CheckedChanged += new EventHandler(this.overrideCommBox_CheckedChanged);
            this.overrideCommBox.MouseClick += new MouseEventHandler(this.overrideCommBox_MouseClick);
            this.portBaud.SelectionChangeCommitted += new EventHandler(this.portBaud_SelectionChangeCommitted);
            this.portDataBits.SelectionChangeCommitted += new EventHandler(this.portDataBits_SelectionChangeCommitted);
            this.portStopBits.SelectionChangeCommitted += new EventHandler(this.portStopBits_SelectionChangeCommitted);
            this.portParity.SelectionChangeCommitted += new EventHandler(this.portParity_SelectionChangeCommitted);
            this.shortNameSourceCheckBox.MouseClick += new MouseEventHandler(this.shortNameSourceCheckBox_MouseClick);
            this.longNameSourceCheckBox.MouseClick += new MouseEventHandler(this.longNameSourceCheckBox_MouseClick);
            this.reentryCheckBox.MouseClick += new MouseEventHandler(this.reentryCheckBox_MouseClick);
            this.routerCreateAllInputsCheckBox.MouseClick += new MouseEventHandler(this.routerCreateAllInputsCheckBox_MouseClick);
            this.routerCreateAllOutputsCheckBox.MouseClick += new MouseEventHandler(this.routerCreateAllOutputsCheckBox_MouseClick);
            this.routerNonVolatileXptCheckBox.MouseClick += new MouseEventHandler(this.routerNonVolatileXptCheckBox_MouseClick);
            this.RouterInputSize_UpDownNumeric.ValueChanged += new EventHandler(this.routerInputSizeValueChanged);
            this.RouterOutputSize_UpDownNumeric.ValueChanged += new EventHandler(this.routerOutputSizeValueChanged);
            this.mvpIPEditBox.KeyDown += new KeyEventHandler(this.mvpIPEditBox_KeyDown);
            this.mvpIPAddButton.Click += new EventHandler(this.mvpIPAddButton_Click);
            this.mvpIPRemoveButton.Click += new EventHandler(this.mvpIPRemoveButton_Click);
            this.mvpIPIncrementButton.Click += new EventHandler(this.mvpIPIncrementButton_Click);
            this.mvpIPPasteButton.Click += new EventHandler(this.mvpIPPasteButton_Click);
            this.TSIBackupStatusLabel.Click += new EventHandler(this.TSIBackupStatusLabel_Click);
            this.TSIBackupStatusLabel.MouseDown += new MouseEventHandler(this.TSIBackupStatusLabel_MouseDown);
            this.TSIBackupStatusLabel.MouseEnter += new EventHandler(this.TSIBackupStatusLabel_MouseEnter);
            this.TSIBackupStatusLabel.MouseLeave += new EventHandler(this.TSIBackupStatusLabel_MouseLeave);
            this.backupProgressLabel.Click += new EventHandler(this.backupProgressLabel_Click);
            this.backupProgressLabel.MouseDown += new MouseEventHandler(this.backupProgressLabel_MouseDown);
            this.backupProgressLabel.MouseEnter += new EventHandler(this.backupProgressLabel_MouseEnter);
            this.backupProgressLabel.MouseLeave += new EventHandler(this.backupProgressLabel_MouseLeave);
            this.titlePanel.Paint += new PaintEventHandler(this.titlePanel_Paint);
            this.tableControlPanel.Paint += new PaintEventHandler(this.tableControlPanel_Paint);
            this.moreColumnsButton.Click += new EventHandler(this.moreColumnsButton_Click);
            this.searchBox.KeyDown += new KeyEventHandler(this.searchBox_KeyDown);
            this.searchBox.TextChanged += new EventHandler(this.searchBox_TextChanged);
            this.clearSearchButton.Click += new EventHandler(this.clearSearchButton_Click);
            this.searchButtonEx.Click += new EventHandler(this.searchButtonEx_Click);
            this.searchButton.Click += new EventHandler(this.searchButton_Click);
            this.tableHelpButton.Click += new EventHandler(this.tableHelpButton_Click);
            this.tableHelpButton.MouseEnter += new EventHandler(this.tableHelpButton_MouseEnter);

            this.functionKeyPanel.ResumeLayout(false);
            this.searchPanel.ResumeLayout(false);
            this.searchPanel.PerformLayout();
            this.moreColumnsPanel.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.tableControlPanel.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.MVPGroupBox.ResumeLayout(false);
            this.MVPGroupBox.PerformLayout();
            this.MVPConfigurationPanel.ResumeLayout(false);
            ((ISupportInitialize)this.RouterOutputSize_UpDownNumeric).EndInit();
            ((ISupportInitialize)this.RouterInputSize_UpDownNumeric).EndInit();
            this.RDOptionsGroupBox.ResumeLayout(false);
            this.RDOptionsGroupBox.PerformLayout();
            this.CommGroupBox.ResumeLayout(false);
            this.CommGroupBox.PerformLayout();
            this.TCPIPGroupBox.ResumeLayout(false);
            this.TCPIPGroupBox.PerformLayout();
            portConfigurationFlowPanel.ResumeLayout(false);
            this.portConfigurationPanel.ResumeLayout(false);

            // Small setters shared by the panel inputs. The device inputs start disabled with
            // the group box colour, like UpdateDeviceConfigurationPanel leaves them.
            void InitPanelLabel(Label label, string name, string text, int x, int y)
            {
                label.Name = name;
                label.Text = text;
                label.AutoSize = true;
                label.Location = new System.Drawing.Point(x, y);
            }

            void InitPanelTextBox(TextBox textBox, string name, int x, int y, int width, int tabIndex)
            {
                textBox.Name = name;
                textBox.Location = new System.Drawing.Point(x, y);
                textBox.Size = new System.Drawing.Size(width, 20);
                textBox.TabIndex = tabIndex;
                textBox.Enabled = false;
                textBox.BackColor = panelBackColor;
            }

            void InitPanelComboBox(ComboBox comboBox, string name, object[] items, int x, int y, int tabIndex)
            {
                comboBox.Name = name;
                comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
                comboBox.Items.AddRange(items);
                comboBox.Location = new System.Drawing.Point(x, y);
                comboBox.Size = new System.Drawing.Size(60, 21);
                comboBox.TabIndex = tabIndex;
                comboBox.Enabled = false;
                comboBox.BackColor = panelBackColor;
                // For Mono: a DropDownList combo box raises no TextChanged when its item changes,
                // so the bound Text is written here.
                comboBox.SelectedIndexChanged += (s, e) => { foreach (Binding b in comboBox.DataBindings) b.WriteValue(); };
            }

            void InitPanelCheckBox(CheckBox checkBox, string name, string text, int x, int y, int width, int tabIndex)
            {
                checkBox.Name = name;
                checkBox.Text = text;
                checkBox.Location = new System.Drawing.Point(x, y);
                checkBox.Size = new System.Drawing.Size(width, 20);
                checkBox.TabIndex = tabIndex;
                checkBox.Enabled = false;
                checkBox.BackColor = panelBackColor;
            }

            void InitPanelButton(Button button, string name, string text, int x, int y, int tabIndex)
            {
                button.Name = name;
                button.Text = text;
                button.FlatStyle = FlatStyle.Flat;
                button.BackColor = buttonBackColor;
                button.ForeColor = System.Drawing.Color.White;
                button.Location = new System.Drawing.Point(x, y);
                button.Size = new System.Drawing.Size(100, 24);
                button.TabIndex = tabIndex;
                button.UseVisualStyleBackColor = false;
            }
        }
    }
}
