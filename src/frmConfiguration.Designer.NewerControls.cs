using System.Windows.Forms;

namespace TallyConsoleApplication
{
	public partial class frmConfiguration
	{
		/// <summary>
		/// Creates the option controls that the newer code reads and writes but that
		/// InitializeComponent does not create, and places them in the dialog's tab pages.
		/// Called at the end of InitializeComponent, before the form resumes layout.
		/// </summary>
		private void InitializeNewerControls()
		{
			this.SourceTreeShowNameOverrides_checkbox = new System.Windows.Forms.CheckBox();
			this.legacySdMsgFormat_Checkbox = new System.Windows.Forms.CheckBox();
			this.GPIODeviceEnableFirmwareSupport_ComboBox = new System.Windows.Forms.ComboBox();
			this.GPIODeviceEnableFirmwareSupport_Label = new System.Windows.Forms.Label();
			this.RestartSystemOnStatusDeviceRename_Checkbox = new System.Windows.Forms.CheckBox();
			this.tsiOptionTab = new System.Windows.Forms.TabPage();
			this.DefaultControlTypeIsBcs_CheckBox = new System.Windows.Forms.CheckBox();
			this.UseDefaultCredentialsBox = new System.Windows.Forms.CheckBox();
			this.defaultCredentialsUsageCode_Label = new System.Windows.Forms.Label();
			this.defaultCredentialsUsageCode_NumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.EnableTsiControl_checkBox = new System.Windows.Forms.CheckBox();
			this.TsiOnlineByDefault_Checkbox = new System.Windows.Forms.CheckBox();
			this.TsiOnlineIfPingable_Checkbox = new System.Windows.Forms.CheckBox();
			this.generalTab.SuspendLayout();
			this.diagnosticTab.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tsiOptionTab.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.defaultCredentialsUsageCode_NumericUpDown)).BeginInit();
			// 
			// generalTab
			// 
			this.generalTab.Controls.Add(this.SourceTreeShowNameOverrides_checkbox);
			this.generalTab.Controls.Add(this.legacySdMsgFormat_Checkbox);
			// 
			// SourceTreeShowNameOverrides_checkbox
			// 
			this.SourceTreeShowNameOverrides_checkbox.AutoSize = true;
			this.SourceTreeShowNameOverrides_checkbox.Location = new System.Drawing.Point(371, 398);
			this.SourceTreeShowNameOverrides_checkbox.Name = "SourceTreeShowNameOverrides_checkbox";
			this.SourceTreeShowNameOverrides_checkbox.Size = new System.Drawing.Size(211, 17);
			this.SourceTreeShowNameOverrides_checkbox.TabIndex = 57;
			this.SourceTreeShowNameOverrides_checkbox.Text = "Show name overrides in the source tree";
			this.SourceTreeShowNameOverrides_checkbox.UseVisualStyleBackColor = true;
			// 
			// legacySdMsgFormat_Checkbox
			// 
			this.legacySdMsgFormat_Checkbox.AutoSize = true;
			this.legacySdMsgFormat_Checkbox.Location = new System.Drawing.Point(371, 418);
			this.legacySdMsgFormat_Checkbox.Name = "legacySdMsgFormat_Checkbox";
			this.legacySdMsgFormat_Checkbox.Size = new System.Drawing.Size(191, 17);
			this.legacySdMsgFormat_Checkbox.TabIndex = 58;
			this.legacySdMsgFormat_Checkbox.Text = "Legacy status device message format";
			this.legacySdMsgFormat_Checkbox.UseVisualStyleBackColor = true;
			// 
			// diagnosticTab
			// 
			this.diagnosticTab.Controls.Add(this.GPIODeviceEnableFirmwareSupport_ComboBox);
			this.diagnosticTab.Controls.Add(this.GPIODeviceEnableFirmwareSupport_Label);
			// 
			// GPIODeviceEnableFirmwareSupport_ComboBox
			// 
			this.GPIODeviceEnableFirmwareSupport_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.GPIODeviceEnableFirmwareSupport_ComboBox.FormattingEnabled = true;
			this.GPIODeviceEnableFirmwareSupport_ComboBox.Items.AddRange(new object[] {
            "Firmware decides",
            "Assume Supported",
            "Assume Not Supported"});
			this.GPIODeviceEnableFirmwareSupport_ComboBox.Location = new System.Drawing.Point(16, 237);
			this.GPIODeviceEnableFirmwareSupport_ComboBox.Name = "GPIODeviceEnableFirmwareSupport_ComboBox";
			this.GPIODeviceEnableFirmwareSupport_ComboBox.Size = new System.Drawing.Size(142, 21);
			this.GPIODeviceEnableFirmwareSupport_ComboBox.TabIndex = 9;
			// 
			// GPIODeviceEnableFirmwareSupport_Label
			// 
			this.GPIODeviceEnableFirmwareSupport_Label.AutoSize = true;
			this.GPIODeviceEnableFirmwareSupport_Label.Location = new System.Drawing.Point(164, 240);
			this.GPIODeviceEnableFirmwareSupport_Label.Name = "GPIODeviceEnableFirmwareSupport_Label";
			this.GPIODeviceEnableFirmwareSupport_Label.Size = new System.Drawing.Size(185, 13);
			this.GPIODeviceEnableFirmwareSupport_Label.TabIndex = 10;
			this.GPIODeviceEnableFirmwareSupport_Label.Text = "GPIO Device Enable Firmware Support";
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.RestartSystemOnStatusDeviceRename_Checkbox);
			// 
			// RestartSystemOnStatusDeviceRename_Checkbox
			// 
			this.RestartSystemOnStatusDeviceRename_Checkbox.AutoSize = true;
			this.RestartSystemOnStatusDeviceRename_Checkbox.Location = new System.Drawing.Point(39, 406);
			this.RestartSystemOnStatusDeviceRename_Checkbox.Name = "RestartSystemOnStatusDeviceRename_Checkbox";
			this.RestartSystemOnStatusDeviceRename_Checkbox.Size = new System.Drawing.Size(239, 17);
			this.RestartSystemOnStatusDeviceRename_Checkbox.TabIndex = 66;
			this.RestartSystemOnStatusDeviceRename_Checkbox.Text = "Restart system when a status device is renamed";
			this.RestartSystemOnStatusDeviceRename_Checkbox.UseVisualStyleBackColor = true;
			// 
			// NoTempFileDeleteOnExitCheckBox
			// 
			this.NoTempFileDeleteOnExitCheckBox.CheckedChanged += new System.EventHandler(this.NoTempFileDeleteOnExitCheckBox_Changed);
			// 
			// RemoteSessionTab
			// 
			this.RemoteSessionTab.Controls.Add(this.tsiOptionTab);
			// 
			// tsiOptionTab
			// 
			this.tsiOptionTab.Controls.Add(this.DefaultControlTypeIsBcs_CheckBox);
			this.tsiOptionTab.Controls.Add(this.UseDefaultCredentialsBox);
			this.tsiOptionTab.Controls.Add(this.defaultCredentialsUsageCode_Label);
			this.tsiOptionTab.Controls.Add(this.defaultCredentialsUsageCode_NumericUpDown);
			this.tsiOptionTab.Controls.Add(this.EnableTsiControl_checkBox);
			this.tsiOptionTab.Controls.Add(this.TsiOnlineByDefault_Checkbox);
			this.tsiOptionTab.Controls.Add(this.TsiOnlineIfPingable_Checkbox);
			this.tsiOptionTab.Location = new System.Drawing.Point(4, 22);
			this.tsiOptionTab.Name = "tsiOptionTab";
			this.tsiOptionTab.Padding = new System.Windows.Forms.Padding(3);
			this.tsiOptionTab.Size = new System.Drawing.Size(694, 494);
			this.tsiOptionTab.TabIndex = 14;
			this.tsiOptionTab.Text = "TSI Options";
			this.tsiOptionTab.UseVisualStyleBackColor = true;
			// 
			// DefaultControlTypeIsBcs_CheckBox
			// 
			this.DefaultControlTypeIsBcs_CheckBox.AutoSize = true;
			this.DefaultControlTypeIsBcs_CheckBox.Location = new System.Drawing.Point(20, 20);
			this.DefaultControlTypeIsBcs_CheckBox.Name = "DefaultControlTypeIsBcs_CheckBox";
			this.DefaultControlTypeIsBcs_CheckBox.Size = new System.Drawing.Size(161, 17);
			this.DefaultControlTypeIsBcs_CheckBox.TabIndex = 0;
			this.DefaultControlTypeIsBcs_CheckBox.Text = "Default control type is BCS";
			this.DefaultControlTypeIsBcs_CheckBox.UseVisualStyleBackColor = true;
			this.DefaultControlTypeIsBcs_CheckBox.CheckedChanged += new System.EventHandler(this.DefaultControlTypeIsBcsChanged);
			// 
			// UseDefaultCredentialsBox
			// 
			this.UseDefaultCredentialsBox.AutoSize = true;
			this.UseDefaultCredentialsBox.Location = new System.Drawing.Point(20, 43);
			this.UseDefaultCredentialsBox.Name = "UseDefaultCredentialsBox";
			this.UseDefaultCredentialsBox.Size = new System.Drawing.Size(137, 17);
			this.UseDefaultCredentialsBox.TabIndex = 1;
			this.UseDefaultCredentialsBox.Text = "Use default credentials";
			this.UseDefaultCredentialsBox.UseVisualStyleBackColor = true;
			// 
			// defaultCredentialsUsageCode_Label
			// 
			this.defaultCredentialsUsageCode_Label.AutoSize = true;
			this.defaultCredentialsUsageCode_Label.Location = new System.Drawing.Point(36, 68);
			this.defaultCredentialsUsageCode_Label.Name = "defaultCredentialsUsageCode_Label";
			this.defaultCredentialsUsageCode_Label.Size = new System.Drawing.Size(156, 13);
			this.defaultCredentialsUsageCode_Label.TabIndex = 2;
			this.defaultCredentialsUsageCode_Label.Text = "Default credentials usage code:";
			// 
			// defaultCredentialsUsageCode_NumericUpDown
			// 
			this.defaultCredentialsUsageCode_NumericUpDown.Location = new System.Drawing.Point(198, 66);
			this.defaultCredentialsUsageCode_NumericUpDown.Maximum = new decimal(new int[] {
            7,
            0,
            0,
            0});
			this.defaultCredentialsUsageCode_NumericUpDown.Name = "defaultCredentialsUsageCode_NumericUpDown";
			this.defaultCredentialsUsageCode_NumericUpDown.Size = new System.Drawing.Size(44, 20);
			this.defaultCredentialsUsageCode_NumericUpDown.TabIndex = 3;
			this.defaultCredentialsUsageCode_NumericUpDown.Value = new decimal(new int[] {
            7,
            0,
            0,
            0});
			// 
			// EnableTsiControl_checkBox
			// 
			this.EnableTsiControl_checkBox.AutoSize = true;
			this.EnableTsiControl_checkBox.Location = new System.Drawing.Point(20, 95);
			this.EnableTsiControl_checkBox.Name = "EnableTsiControl_checkBox";
			this.EnableTsiControl_checkBox.Size = new System.Drawing.Size(113, 17);
			this.EnableTsiControl_checkBox.TabIndex = 4;
			this.EnableTsiControl_checkBox.Text = "Enable TSI control";
			this.EnableTsiControl_checkBox.UseVisualStyleBackColor = true;
			// 
			// TsiOnlineByDefault_Checkbox
			// 
			this.TsiOnlineByDefault_Checkbox.AutoSize = true;
			this.TsiOnlineByDefault_Checkbox.Location = new System.Drawing.Point(20, 118);
			this.TsiOnlineByDefault_Checkbox.Name = "TsiOnlineByDefault_Checkbox";
			this.TsiOnlineByDefault_Checkbox.Size = new System.Drawing.Size(163, 17);
			this.TsiOnlineByDefault_Checkbox.TabIndex = 5;
			this.TsiOnlineByDefault_Checkbox.Text = "Initialize all TSIs as online";
			this.TsiOnlineByDefault_Checkbox.UseVisualStyleBackColor = true;
			// 
			// TsiOnlineIfPingable_Checkbox
			// 
			this.TsiOnlineIfPingable_Checkbox.AutoSize = true;
			this.TsiOnlineIfPingable_Checkbox.Location = new System.Drawing.Point(20, 141);
			this.TsiOnlineIfPingable_Checkbox.Name = "TsiOnlineIfPingable_Checkbox";
			this.TsiOnlineIfPingable_Checkbox.Size = new System.Drawing.Size(163, 17);
			this.TsiOnlineIfPingable_Checkbox.TabIndex = 6;
			this.TsiOnlineIfPingable_Checkbox.Text = "Set TSI online if it answers ping";
			this.TsiOnlineIfPingable_Checkbox.UseVisualStyleBackColor = true;
			this.generalTab.ResumeLayout(false);
			this.generalTab.PerformLayout();
			this.diagnosticTab.ResumeLayout(false);
			this.diagnosticTab.PerformLayout();
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tsiOptionTab.ResumeLayout(false);
			this.tsiOptionTab.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.defaultCredentialsUsageCode_NumericUpDown)).EndInit();
		}
	}
}
