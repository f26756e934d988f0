using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TallyConsoleApplication.SSH_handler;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Saves the session as a remote session on a TSI-4000: the session is written to the local
    /// temp folder under the name chosen (frmTallySystem.TallySystemSessionSave with remote set),
    /// then uploaded with its support files to the TC2 directory of the TSI. The TSI is picked from
    /// the TSI list; an IP address not in the list can be typed instead, which adds that address
    /// to the list and saves the session as its default configuration.
    /// </summary>
    public class frmTSISaveAs : ShadedForm
    {
        private System.ComponentModel.IContainer components = null;
        private frmTallySystem mainForm;
        private bool saveAs;
        private TsiSSH RemoteInterface = new TsiSSH();
        private List<string> remoteFiles = new List<string>();

        private Label tsiLabel;
        private ComboBox tsiComboBox;
        private Glass.GlassButton refreshButton;
        private Label filesLabel;
        private ListBox filesListBox;
        private Label fileNameLabel;
        private TextBox fileNameTextBox;
        private Glass.GlassButton saveButton;
        private Glass.GlassButton cancelButton;

        public frmTSISaveAs(frmTallySystem ts, bool isSaveAs)
        {
            InitializeComponent();

            this.MaximizeBox = false;
            this.MinimizeBox = false;

            mainForm = ts;
            saveAs = isSaveAs;
            this.Text = saveAs ? "Save As Remote Session" : "Save Remote Session";

            foreach (TSIOpenSettings tsi in frmTallySystem.TsiSettingsList.List)
            {
                tsiComboBox.Items.Add(tsi.TSIName);
            }

            // The current remote session, if any, is offered first; otherwise the first TSI
            // assumed online.
            string tsiName = Session.RemoteSessionTSIName;
            if (String.IsNullOrEmpty(tsiName))
            {
                TSIOpenSettings online = TSIOpenSettings.getFirstOnlineTsi(frmTallySystem.TsiSettingsList);
                tsiName = (online != null) ? online.TSIName : null;
            }
            if (!String.IsNullOrEmpty(tsiName))
                tsiComboBox.Text = tsiName;
            else if (tsiComboBox.Items.Count > 0)
                tsiComboBox.SelectedIndex = 0;

            string fileName = Session.RemoteSession ? Session.RemoteSessionFile : Utils.GetFileName(Session.Filename);
            if (!String.IsNullOrEmpty(fileName) && fileName != "<New Unsaved Session>")
                fileNameTextBox.Text = fileName;

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            string target = tsiComboBox.Text.Trim();
            bool knownTsi = frmTallySystem.GetTsiByName(target) != null;
            bool ipAddress = !knownTsi && PhysicalSessionFile.ValidIPv4String(target);

            refreshButton.Enabled = knownTsi;
            // A typed address is saved under the default configuration name, so no name is asked
            // for.
            fileNameTextBox.Enabled = !ipAddress;
            filesListBox.Enabled = knownTsi;
            saveButton.Enabled = ipAddress || (knownTsi && fileNameTextBox.Text.Trim().Length > 0);
        }

        /// <summary>
        /// Lists the session files already on the TSI, so a name can be picked or checked for
        /// overwriting.
        /// </summary>
        private void ListRemoteFiles(bool askToGoOnline)
        {
            filesListBox.Items.Clear();
            remoteFiles.Clear();

            TSIOpenSettings tsi = frmTallySystem.GetTsiByName(tsiComboBox.Text.Trim());
            if (tsi == null)
                return;

            if (!tsi.AssumeOnline && (!askToGoOnline || !frmTallySystem.TsiOnlineCheck(tsi.TSIName, "List the configurations on the TSI")))
                return;

            string ip = TSIRemoteSession.GetValidIPAddressForTSI(tsi);
            if (ip == null)
                return;

            Cursor previousCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                RemoteInterface.ListDirectory(ip, TsiSSH.default_tc2_directory, ref remoteFiles, mainForm);
                remoteFiles.Sort(StringComparer.OrdinalIgnoreCase);
                foreach (string file in remoteFiles)
                {
                    filesListBox.Items.Add(file);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex, false);
            }
            finally
            {
                this.Cursor = previousCursor;
            }
        }

        private void frmTSISaveAs_Shown(object sender, EventArgs e)
        {
            ListRemoteFiles(false);
            fileNameTextBox.Focus();
        }

        private void tsiComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListRemoteFiles(false);
            UpdateButtons();
        }

        private void tsiComboBox_TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void fileNameTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void filesListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (filesListBox.SelectedItem != null)
                fileNameTextBox.Text = filesListBox.SelectedItem.ToString();
        }

        private void filesListBox_DoubleClick(object sender, EventArgs e)
        {
            if (filesListBox.SelectedItem != null)
                saveButton_Click(sender, e);
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            ListRemoteFiles(true);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            string target = tsiComboBox.Text.Trim();
            TSIOpenSettings tsi = frmTallySystem.GetTsiByName(target);

            if (tsi == null)
            {
                if (!PhysicalSessionFile.ValidIPv4String(target))
                {
                    MessageBox.Show("Select a TSI from the list or enter a valid IP address.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // An address as file name makes the save register the address as a TSI and use
                // the default configuration name.
                this.DialogResult = DialogResult.OK;
                this.Hide();
                mainForm.TallySystemSessionSave(target, target, true);
                Upload();
                return;
            }

            string fileName = fileNameTextBox.Text.Trim();
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show("The file name " + fileName + " is not valid.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!String.Equals(Path.GetExtension(fileName), Constants.tc2File_default_extension, StringComparison.OrdinalIgnoreCase))
                fileName += Constants.tc2File_default_extension;

            if (!frmTallySystem.TsiOnlineCheck(tsi.TSIName, "Save the session on the TSI"))
                return;

            if (remoteFiles.Exists(f => String.Equals(f, fileName, StringComparison.OrdinalIgnoreCase)))
            {
                if (MessageBox.Show(fileName + " already exists on TSI " + tsi.TSIName + ".\nReplace it?", this.Text,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                    return;
            }

            this.DialogResult = DialogResult.OK;
            this.Hide();
            mainForm.TallySystemSessionSave(tsi.TSIName, fileName, true);
            Upload();
        }

        /// <summary>
        /// Uploads the session just written to the temp folder to the TSI of the remote session.
        /// </summary>
        private void Upload()
        {
            if (!Session.RemoteSession || String.IsNullOrEmpty(Session.RemoteSessionTSIName) ||
                !File.Exists(Utils.ConcatenatePathAndFile(Config.LocalTempFolder, Session.RemoteSessionFile)))
            {
                // The save itself failed and has already been reported.
                return;
            }

            Cursor previousCursor = mainForm.Cursor;
            mainForm.Cursor = Cursors.WaitCursor;
            bool uploaded;
            try
            {
                // As for a plain save: a TSI named by its address is uploaded by address.
                if (PhysicalSessionFile.ValidIPv4String(Session.RemoteSessionTSIName))
                    uploaded = TSIRemoteSession.SaveRemoteSessionFileToIP(Session.RemoteSessionTSIName, Session.RemoteSessionPath, Session.RemoteSessionFile, mainForm, TSIRemoteSession.RebootMode.CheckForReboot);
                else
                    uploaded = TSIRemoteSession.SaveRemoteSessionFileToTSI(Session.RemoteSessionTSIName, Session.RemoteSessionPath, Session.RemoteSessionFile, mainForm, TSIRemoteSession.RebootMode.CheckForReboot);
            }
            finally
            {
                mainForm.Cursor = previousCursor;
            }

            if (uploaded)
                frmTallySystem.SetModifiedSession(false, Session.RequiresTSIRestart);

            mainForm.ShowUploadDoneStatusMessage(mainForm, null, uploaded ? Constants.ErrorState.AllOk : Constants.ErrorState.Error);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tsiLabel = new System.Windows.Forms.Label();
            this.tsiComboBox = new System.Windows.Forms.ComboBox();
            this.refreshButton = new Glass.GlassButton();
            this.filesLabel = new System.Windows.Forms.Label();
            this.filesListBox = new System.Windows.Forms.ListBox();
            this.fileNameLabel = new System.Windows.Forms.Label();
            this.fileNameTextBox = new System.Windows.Forms.TextBox();
            this.saveButton = new Glass.GlassButton();
            this.cancelButton = new Glass.GlassButton();
            this.SuspendLayout();
            // 
            // tsiLabel
            // 
            this.tsiLabel.AutoSize = true;
            this.tsiLabel.BackColor = System.Drawing.Color.Transparent;
            this.tsiLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiLabel.ForeColor = System.Drawing.Color.White;
            this.tsiLabel.Location = new System.Drawing.Point(15, 50);
            this.tsiLabel.Name = "tsiLabel";
            this.tsiLabel.Size = new System.Drawing.Size(60, 15);
            this.tsiLabel.TabIndex = 0;
            this.tsiLabel.Text = "TSI-4000:";
            // 
            // tsiComboBox
            // 
            this.tsiComboBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.tsiComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.tsiComboBox.Font = new System.Drawing.Font("Arial", 9F);
            this.tsiComboBox.ForeColor = System.Drawing.Color.White;
            this.tsiComboBox.Location = new System.Drawing.Point(100, 46);
            this.tsiComboBox.Name = "tsiComboBox";
            this.tsiComboBox.Size = new System.Drawing.Size(215, 23);
            this.tsiComboBox.TabIndex = 1;
            this.tsiComboBox.SelectedIndexChanged += new System.EventHandler(this.tsiComboBox_SelectedIndexChanged);
            this.tsiComboBox.TextChanged += new System.EventHandler(this.tsiComboBox_TextChanged);
            // 
            // refreshButton
            // 
            this.refreshButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.refreshButton.Font = new System.Drawing.Font("Arial", 9F);
            this.refreshButton.Location = new System.Drawing.Point(325, 43);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.refreshButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.refreshButton.ShowInnerBorder = false;
            this.refreshButton.Size = new System.Drawing.Size(85, 30);
            this.refreshButton.TabIndex = 2;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // filesLabel
            // 
            this.filesLabel.AutoSize = true;
            this.filesLabel.BackColor = System.Drawing.Color.Transparent;
            this.filesLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.filesLabel.ForeColor = System.Drawing.Color.White;
            this.filesLabel.Location = new System.Drawing.Point(15, 84);
            this.filesLabel.Name = "filesLabel";
            this.filesLabel.Size = new System.Drawing.Size(150, 15);
            this.filesLabel.TabIndex = 3;
            this.filesLabel.Text = "Configurations on the TSI:";
            // 
            // filesListBox
            // 
            this.filesListBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.filesListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.filesListBox.Font = new System.Drawing.Font("Arial", 9F);
            this.filesListBox.ForeColor = System.Drawing.Color.White;
            this.filesListBox.IntegralHeight = false;
            this.filesListBox.Location = new System.Drawing.Point(15, 104);
            this.filesListBox.Name = "filesListBox";
            this.filesListBox.Size = new System.Drawing.Size(395, 200);
            this.filesListBox.TabIndex = 4;
            this.filesListBox.SelectedIndexChanged += new System.EventHandler(this.filesListBox_SelectedIndexChanged);
            this.filesListBox.DoubleClick += new System.EventHandler(this.filesListBox_DoubleClick);
            // 
            // fileNameLabel
            // 
            this.fileNameLabel.AutoSize = true;
            this.fileNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.fileNameLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.fileNameLabel.ForeColor = System.Drawing.Color.White;
            this.fileNameLabel.Location = new System.Drawing.Point(15, 319);
            this.fileNameLabel.Name = "fileNameLabel";
            this.fileNameLabel.Size = new System.Drawing.Size(68, 15);
            this.fileNameLabel.TabIndex = 5;
            this.fileNameLabel.Text = "File name:";
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.BackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            this.fileNameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fileNameTextBox.Font = new System.Drawing.Font("Arial", 9F);
            this.fileNameTextBox.ForeColor = System.Drawing.Color.White;
            this.fileNameTextBox.Location = new System.Drawing.Point(100, 316);
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.Size = new System.Drawing.Size(310, 21);
            this.fileNameTextBox.TabIndex = 6;
            this.fileNameTextBox.TextChanged += new System.EventHandler(this.fileNameTextBox_TextChanged);
            // 
            // saveButton
            // 
            this.saveButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.saveButton.Font = new System.Drawing.Font("Arial", 9F);
            this.saveButton.Location = new System.Drawing.Point(234, 352);
            this.saveButton.Name = "saveButton";
            this.saveButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.saveButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.saveButton.ShowInnerBorder = false;
            this.saveButton.Size = new System.Drawing.Size(85, 30);
            this.saveButton.TabIndex = 7;
            this.saveButton.Text = "Save";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Arial", 9F);
            this.cancelButton.Location = new System.Drawing.Point(325, 352);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.OuterBorderColor = System.Drawing.Color.Gray;
            this.cancelButton.ShineColor = System.Drawing.Color.FromArgb(33, 37, 41);
            this.cancelButton.ShowInnerBorder = false;
            this.cancelButton.Size = new System.Drawing.Size(85, 30);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // frmTSISaveAs
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackGradientColorBegin = System.Drawing.Color.FromArgb(33, 37, 41);
            this.BackGradientColorEnd = System.Drawing.Color.FromArgb(33, 37, 41);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(425, 394);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.fileNameTextBox);
            this.Controls.Add(this.fileNameLabel);
            this.Controls.Add(this.filesListBox);
            this.Controls.Add(this.filesLabel);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.tsiComboBox);
            this.Controls.Add(this.tsiLabel);
            this.Name = "frmTSISaveAs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Save As Remote Session";
            this.TitleColor = System.Drawing.Color.White;
            this.TitleGradientColorBegin = System.Drawing.Color.FromArgb(67, 74, 86);
            this.TitleGradientColorEnd = System.Drawing.Color.FromArgb(67, 74, 86);
            this.Shown += new System.EventHandler(this.frmTSISaveAs_Shown);
            this.Controls.SetChildIndex(this.tsiLabel, 0);
            this.Controls.SetChildIndex(this.tsiComboBox, 0);
            this.Controls.SetChildIndex(this.refreshButton, 0);
            this.Controls.SetChildIndex(this.filesLabel, 0);
            this.Controls.SetChildIndex(this.filesListBox, 0);
            this.Controls.SetChildIndex(this.fileNameLabel, 0);
            this.Controls.SetChildIndex(this.fileNameTextBox, 0);
            this.Controls.SetChildIndex(this.saveButton, 0);
            this.Controls.SetChildIndex(this.cancelButton, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
